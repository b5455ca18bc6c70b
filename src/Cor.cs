/*
 * A Cor runs one coroutine on its owner MonoBehaviour, or on the shared CoroutinesDelegator
 * instance when there is no owner. The coroutine invokes OnValidateSetup, then checks
 * ValidateMethod every frame. OnValidateTick runs after each failed check, and OnValidatePassed
 * runs once the check returns true. ValidateMethod has no null guard and must be assigned before
 * Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Architecture
{
    //operates as a replacement for coroutines.

    public class Cor
    {
        /// <summary>
        /// Static, so all Cor instances share the delegator after the first lookup.
        /// </summary>
        private static CoroutinesDelegator _corDelegator;
            
        private Coroutine Coroutine;

        public Action OnValidateSetup;
        public Func<bool> ValidateMethod;
        public Action OnValidateTick;
        public Action OnValidatePassed;
        public Action OnStop;

        private MonoBehaviour _coroutineOwner;
        private bool _passed;

        private CoroutinesDelegator CorDelegator
        {
            get
            {
                if (_corDelegator == null)
                {
                    _corDelegator = CoroutinesDelegator.instance;
                }

                return _corDelegator;
            }
        }
        
        public bool IsWorking => Coroutine != null;
        
        private MonoBehaviour CoroutineOwner
        {
            get
            {
                // Unity's bool conversion treats a destroyed owner as false, so coroutines then
                // run on the delegator.
                if (_coroutineOwner)
                {
                    return _coroutineOwner;
                }

                return CorDelegator;
            }
        }

        public Cor(MonoBehaviour owner = null)
        {
            _coroutineOwner = owner;
        }

        public void Start()
        {
            // Restarting first stops any earlier run, which invokes OnStop if a coroutine handle
            // is held.
            Stop();
            _passed = false;
            
            Coroutine = CoroutineOwner.StartCoroutine(CoroutinePhase());
            // A predicate already true ends the coroutine inside StartCoroutine, before the handle
            // was held, so its stop is made here.
            if (_passed) Stop();
        }

        private IEnumerator CoroutinePhase()
        {
            OnValidateSetup?.Invoke();
            
            // If the predicate is already true on the first check, no tick runs and
            // OnValidatePassed follows OnValidateSetup directly.
            while (!ValidateMethod())
            {
                OnValidateTick?.Invoke();
                yield return null;
            }
            
            OnValidatePassed?.Invoke();

            _passed = true;
            Stop();
        }

        public void Stop()
        {
            if (IsWorking)
            {
                if (CoroutineOwner != null)
                {
                    CoroutineOwner.StopCoroutine(Coroutine);
                }
                OnStop?.Invoke();
                Coroutine = null;
            }
        }
    }
}
