/*
 * Mirrors a ViewMono's state onto the toggle on the same GameObject: CLOSED turns it off, OPENED
 * turns it on, and other states leave it as it is. It subscribes in Awake and unsubscribes in
 * OnDestroy, so _viewMono must be set before Awake.
 */
using UnityEngine;

namespace Architecture {
[RequireComponent(typeof(ToggleTextSpriteMonoUI))]
    public class ViewStateToToggleTextSpriteMonoNotifier : MonoBehaviour {
        [SerializeField] private ViewMono _viewMono;
        private ToggleTextSpriteMonoUI _toggleTextSpriteMonoUI;

        private void OnValidate() {
            if (_viewMono == null) {
                Debug.LogError("view is null", this);
            }
        }

        private void Awake() {
            _toggleTextSpriteMonoUI = GetComponent<ToggleTextSpriteMonoUI>();
            _viewMono.StateChanged += StateChanged;
        }

        private void StateChanged(ViewState? oldstate, ViewState newstate) {
            switch (newstate) {
                case ViewState.CLOSED:
                    // Each mirrored change also raises the toggle's stateChanged.
                    _toggleTextSpriteMonoUI.SetOff();
                    break;
                case ViewState.OPENED:
                    _toggleTextSpriteMonoUI.SetOn();
                    break;
            }
        }

        private void OnDestroy() {
            _viewMono.StateChanged -= StateChanged;
        }
    }
}
