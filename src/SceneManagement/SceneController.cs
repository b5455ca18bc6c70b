/*
 * Base for per-scene controllers. It registers with the scene system in Awake, unregisters on
 * destroy, and forwards Unity callbacks to virtual Base hooks. Initialization runs once, either
 * explicitly through InitializeScene or by itself from Start. Self-initialization waits for the
 * global action blocker to report its actions finished if the blocker is in progress. Both paths
 * share the startedInitialize flag, so whichever runs first is the only one that runs.
 */
using UnityEngine;
using Zenject;

namespace Architecture.SceneManagement
{
    public abstract class SceneController : MonoBehaviour
    {
        public bool startedInitialize;
        public float awakeTime;

        private bool _firstUpdate;

        [Inject]
        private SceneSystem _sceneSystem;

        protected void Awake()
        {
            _sceneSystem.AddSceneControllerToActive(this);
            awakeTime = Time.time;
            BaseAwake();
        }

        protected virtual void BaseAwake()
        {

        }

        protected void Start()
        {
            // If InitializeScene ran before Start, self-initialization is skipped.
            if (startedInitialize == false)
            {
                if (GlobalActionBlocker.InProgress == false)
                {
                    StartSelfInitialization();
                }
                else
                {
                    // Deferred here: OnActionsFinished unsubscribes itself and starts
                    // self-initialization unless InitializeScene ran in the meantime.
                    GlobalActionBlocker.ActionsFinished += OnActionsFinished;
                }
            }

            BaseStart();
        }

        protected virtual void BaseStart()
        {

        }

        private void OnDestroy()
        {
            // Removing a handler that was never added does nothing, so this runs in every case.
            GlobalActionBlocker.ActionsFinished -= OnActionsFinished;
            _sceneSystem.RemoveSceneControllerFromActive(this);
            BaseDestroy();
        }

        protected virtual void BaseDestroy()
        {

        }

        private void OnActionsFinished()
        {
            GlobalActionBlocker.ActionsFinished -= OnActionsFinished;
            if (startedInitialize == false)
            {
                StartSelfInitialization();
            }
        }

        protected void Update()
        {
            if (_firstUpdate == false)
            {
                // The flag is set before the hook, so OnFirstUpdate runs once even if it throws.
                _firstUpdate = true;
                OnFirstUpdate();
            }

            BaseUpdate();
        }

        protected virtual void BaseUpdate()
        {

        }

        protected virtual void OnFirstUpdate()
        {

        }

        public void InitializeScene()
        {
            if (startedInitialize) { return; }
            startedInitialize = true;
            OnBaseInitializeScene();
        }

        protected virtual void OnBaseInitializeScene()
        {

        }

        public virtual void ActivateScene()
        {

        }

        private void StartSelfInitialization()
        {
            if (startedInitialize) { return; }
            startedInitialize = true;
            OnBaseSelfInitialization();
        }

        protected virtual void OnBaseSelfInitialization()
        {

        }

        public virtual void DeactivateScene()
        {

        }
    }
}
