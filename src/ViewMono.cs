using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;

namespace Architecture
{
    public class ViewMono : MonoBehaviour
    {
        public GameObject BlockerImagePanel;
        public GameObject Panel;
        [Header("Animation player mono will play from stopped position.")]
        public AnimationPlayerMono OpenAnimationPlayerMono;
        public AnimationPlayerMono CloseAnimationPlayerMono;
        private AnimationPlayerMono CurrentAnimationPlayerMono;
        public bool ActiveOnClose;
        [Space]
        public bool ExecuteStateOnAwake;
        public ViewState CurrentState;
        private CancellationTokenSource _cts;
        /// <summary>
        /// The first argument is nullable, but SetCurrentState always passes the prior state.
        /// </summary>
        public System.Action<ViewState?, ViewState> StateChanged;

        // In case that switch state is requested in given state, view can change for requested state after the current state is finished.
        private ViewState _startingState;
        /// <summary>
        /// Tracks the latest request so an older transition stops before committing.
        /// </summary>
        private ViewState _targetState;

        [SerializeField] private bool onEnableOffset = false;
        [SerializeField] private Vector3 Offset;

        private void Awake()
        {
            // A view may start in either state, so no request is in flight yet.
            _targetState = CurrentState;

            if (ExecuteStateOnAwake)
            {
                if (IsOpened())
                {
                    OpenInstantly();
                }
                else
                {
                    CloseInstantly();
                }
            }
        }

        private void OnEnable()
        {
            if (onEnableOffset)
            {
                ApplyOffset();
            }
        }

        private void ApplyOffset()
        {
            // Adds on every enable, so repeated enabling keeps shifting the panel.
            Panel.transform.localPosition += Offset;
        }

        /// <summary>
        /// Instantly switch to OPEN state
        /// </summary>
        public void OpenInstantly()
        {
            // Instant skips the player, so the state is reached within the call.
            SwitchStateToCoreAsync(ViewState.OPENED, instant: true).Forget();
        }

        /// <summary>
        /// Instantly switch to CLOSED state
        /// </summary>
        public void CloseInstantly()
        {
            SwitchStateToCoreAsync(ViewState.CLOSED, instant: true).Forget();
        }

        /// <summary>
        /// Instantly switch to opposite state (If OPENED, then CLOSED / if CLOSED or INTRANSITION then OPENED)
        /// </summary>
        public void SwitchStateInstantly()
        {
            if (IsOpened())
            {
                CloseInstantly();
            }
            else
            {
                OpenInstantly();
            }
        }

        /// <summary>
        /// Play CLOSE animation and set CLOSED state at the end of the animation
        /// </summary>
        public void CloseWithAnimation()
        {
            // Fire-and-forget; the returned task is discarded.
            CloseAsync(default);
        }

        /// <summary>
        /// Play OPEN animation and set OPENED state at the end of the animation
        /// </summary>
        public void OpenWithAnimation()
        {
            OpenAsync(default);
        }

        /// <summary>
        /// Play animation of Closing or Opening based on current state (If OPENED, then CLOSED / if CLOSED or INTRANSITION then OPENED)
        /// </summary>
        public async UniTask SwitchStateAsync()
        {
            if (IsOpened())
            {
                await CloseAsync(default);
            }
            else
            {
                await OpenAsync(default);
            }
        }

        /// <summary>
        /// Converge to OPENING state and wait until animation is finished
        /// </summary>
        public async UniTask OpenAsync(CancellationToken cancellationToken = default)
        {
            await SwitchStateToCoreAsync(ViewState.OPENED).AttachExternalCancellation(cancellationToken);
        }

        /// <summary>
        /// Converge to CLOSING state and wait until animation is finished
        /// </summary>
        public async UniTask CloseAsync(CancellationToken cancellationToken = default)
        {
            await SwitchStateToCoreAsync(ViewState.CLOSED).AttachExternalCancellation(cancellationToken);
        }

        private async UniTask SwitchStateToCoreAsync(ViewState newTargetState, bool instant = false)
        {
            // Only resting states may be targets; transition states are set internally.
            if (newTargetState == ViewState.OPENING || newTargetState == ViewState.CLOSING)
            {
                Debug.LogWarning($"Can't switch state to {System.Enum.GetName(typeof(ViewState), newTargetState)}");
                return;
            }

            if (newTargetState == CurrentState)
            {
                return;
            }

            // A repeated request for the in-flight target just waits for it, unless it is instant.
            if (newTargetState == _targetState && !instant)
            {
                await UniTask.WaitUntil(() => CurrentState == _targetState || TaskEx.IsNullOrCanceled(this.GetCancellationTokenOnDestroy()));
                return;
            }

            _targetState = newTargetState;

            if (CurrentAnimationPlayerMono != null)
            {
                // Stopped without completing so the next animation starts from the current pose.
                CurrentAnimationPlayerMono.StopAnimation(complete: false);
            }

            SetCurrentState((newTargetState == ViewState.OPENED) ? ViewState.OPENING : ViewState.CLOSING);

            if (newTargetState == ViewState.OPENED)
            {
                if (BlockerImagePanel != null)
                {
                    // Panel and blocker are shown before opening so the animation is visible.
                    BlockerImagePanel.SetActive(true);
                }

                Panel.SetActive(true);
            }

            CurrentAnimationPlayerMono = CurrentState == ViewState.OPENING ? OpenAnimationPlayerMono : CloseAnimationPlayerMono;

            if (CurrentAnimationPlayerMono != null && !instant)
            {
                await CurrentAnimationPlayerMono.PlayAsync(default);
            }

            // A newer request replaced the target during the await; let that one finish.
            if (_targetState != newTargetState) { return; }

            if (newTargetState == ViewState.CLOSED)
            {
                if (BlockerImagePanel != null)
                {
                    BlockerImagePanel.SetActive(false);
                }

                // Hidden after closing ends; ActiveOnClose keeps the panel visible.
                Panel.SetActive(ActiveOnClose);
            }

            SetCurrentState(_targetState);
            CurrentAnimationPlayerMono = null;
        }

        /// <summary>
        /// Return true if view is in OPEN state or view start to change current state to OPEN / else False
        /// </summary>
        /// <returns></returns>
        public bool IsOpened()
        {
            // An inactive object counts as closed whatever CurrentState holds.
            if (gameObject.activeInHierarchy == false) { return false; }

            switch (CurrentState)
            {
                case ViewState.OPENING:
                    return true;
                case ViewState.OPENED:
                    return true;
                case ViewState.CLOSED:
                    return false;
                case ViewState.CLOSING:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Return true if view is in currently playing animation of switching state to OPEN or CLOSE
        /// Return false if view is in already OPEN or CLOSED state
        /// </summary>
        /// <returns></returns>
        public bool IsAnimating()
        {
            return CurrentState switch
            {
                ViewState.OPENING => true,
                ViewState.CLOSING => true,
                _ => false,
            };
        }

        /// <summary>
        /// Skip current animation and converge to targeting state
        /// </summary>
        public void SkipAnimation()
        {
            _cts?.Cancel();

            if (OpenAnimationPlayerMono?.Animating == true)
            {
                OpenAnimationPlayerMono.SkipAnimation();
            }

            if (CloseAnimationPlayerMono?.Animating == true)
            {
                CloseAnimationPlayerMono.SkipAnimation();
            }

            // Jumps state without running the close-time panel deactivation.
            SetCurrentState(_targetState);
        }

        private void SetCurrentState(ViewState newState)
        {
            // Equal states are dropped so listeners never see a no-op change.
            if (newState == CurrentState) { return; }

            var oldState = CurrentState;
            CurrentState = newState;
            StateChanged?.Invoke(oldState, newState);
        }
    }
}
