/*
 * Runs named tween presets on this object's own transform. Awake gives every preset a
 * back-reference to this component and the transform, then raises the awake event. Animate(name)
 * restarts every preset whose identifier matches. A running preset moves local scale or local
 * position toward targetValue once per yield and raises completed when it gets there. Presets that
 * share a corIdentifier cancel each other. Destroy raises DestroyInit before destroying the
 * GameObject, and OnDestroy stops and disposes every preset.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;

namespace Architecture
{
    public class AnimateCommon : MonoBehaviour, IDestroyable
    {
        public UnityEvent awake;

        public List<PredefinedAnimationAnimateCommon> predefinedAnimations;

        private void Awake()
        {
            predefinedAnimations.ForEach(e =>
            {
                e.transform = transform;
                // Stop reaches sibling presets through parent, so presets are not usable until
                // this Awake has run.
                e.parent = this;
            });
            
            awake?.Invoke();
        }

        public void Animate(string predefinedAnimation)
        {
            foreach (var e in predefinedAnimations)
            {
                // Every preset with a matching identifier starts, not just the first. Duplicate
                // identifiers therefore run together.
                if (predefinedAnimation.Equals(e.identifier))
                {
                    StartAnimation(e);
                }
            }
        }

        private void StartAnimation(PredefinedAnimationAnimateCommon predefinedAnimation)
        {
            predefinedAnimation.Stop();
            predefinedAnimation.Start();
        }

        public Action DestroyInit { get; set; }
        public Action FromUnityOnDestroyCallback { get; set; }
        
        public void Destroy()
        {
            DestroyInit?.Invoke();
            Destroy(gameObject);
        }
        
        private void OnDestroy()
        {
            FromUnityOnDestroyCallback?.Invoke();
            predefinedAnimations.ForEach(e =>
            {
                e.Stop();
                e.Dispose();
            });
        }
    }

    [System.Serializable]
    public class PredefinedAnimationAnimateCommon
    {
        public AnimateCommon parent;
        
        public string identifier;
        
        /// <summary>
        /// Presets with equal corIdentifier form a group, and stopping one stops every other
        /// member.
        /// </summary>
        public string corIdentifier;

        public TargetComponent component;
        
        public Transform transform;
        
        public Vector3 targetValue;

        public float speed;

        public UnityEvent completed;

        private CancellationTokenSource _cts;
        
        public PredefinedAnimationAnimateCommon()
        {
            _cts = new CancellationTokenSource();
        }

        public void Stop()
        {
            // Only members not yet cancelled (or disposed) are stopped in turn, which ends the
            // mutual recursion while an idle member still stops its running siblings.
            _cts.Cancel();
            parent.predefinedAnimations.ForEach(e =>
            {
                if(e.corIdentifier == corIdentifier && e._cts?.IsCancellationRequested == false)
                    e.Stop();
            });
        }
        public void Start()
        {
            Stop();
            
            // A cancelled source cannot be reset, so each run gets a new one. Animate is not
            // awaited and runs on its own.
            _cts = new CancellationTokenSource();
            
            Animate(_cts.Token);
        }
        public void Dispose()
        {
            Stop();
            _cts.Dispose();
            _cts = null;
        }
        private async Task Animate(CancellationToken token)
        {
            switch (component)
            {
                case TargetComponent.LocalScale:
                    while (transform != null && transform.localScale != targetValue)
                    {
                        if(token.IsCancellationRequested)
                            return;
                        
                        if (transform != null)
                            transform.localScale = Vector3.MoveTowards(transform.localScale, targetValue, Time.deltaTime * speed);
                        await Task.Yield();
                    }
                    
                    break;
                case TargetComponent.LocalPosition:
                    while (transform != null && transform.localPosition != targetValue)
                    {
                        if(token.IsCancellationRequested)
                            return;
                        
                        transform.localPosition = Vector3.MoveTowards(transform.localPosition, targetValue, Time.deltaTime * speed);
                        await Task.Yield();
                    }
                    
                    break;
            }
            
            // Cancellation returns before this line, so completed does not fire then. It does fire
            // when the transform has become null, and at once for an enum value with no case.
            completed?.Invoke();
        }
    }
}
