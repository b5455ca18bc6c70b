/*
 * Moves a target transform's local position with one DOTween tweener at a time. PlayAsync computes
 * the end point, either absolute or offset from the current position, and creates the tween. It
 * then waits until the tween completes, the owner is destroyed or the token cancels, and finally
 * kills and clears the tween. A second PlayAsync while a tween exists waits on that tween instead
 * of starting another. Skip and stop clear the tweener, so the next play builds a new one.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System.Threading;
using UnityEngine;

namespace Architecture
{
    public class DOTweenAnimationPlayerMono : AnimationPlayerMono
    {
        public Transform traformTarget;
        public DOTweenAnimationPlayerMonoType type;
        public bool Relative;
        public Vector3 targetPosition;
        public float duration;

        private Vector3 _tweenStartingPosition;
        private Vector3 _tweenTargetPosition;

        private Tweener _tweener;

        public override bool Animating => gameObject != null && _tweener != null && (_tweener.IsComplete() == false);

        private bool _starting;

        private void SetTargetFromCurrent()
        {
            if (traformTarget == null)
            {
                Debug.LogError("Target transform can't be null");
            }
            targetPosition = traformTarget.localPosition;
        }

        private void SetCurrentFromTarget()
        {
            if (traformTarget == null)
            {
                Debug.LogError("Target transform can't be null");
            }
            traformTarget.localPosition = targetPosition;
        }

        public override async UniTask PlayAsync(CancellationToken token)
        {
            // A call made while a tween exists does not restart it. It waits until that tween
            // stops playing or is cleared, then returns without moving anything itself.
            if (_tweener != null)
            {
                await UniTask.WaitUntil(() => _tweener == null || !_tweener.IsPlaying() || TaskEx.IsNullOrCanceled(this.GetCancellationTokenOnDestroy()));
                return;
            }

            if (traformTarget == null)
            {
                Debug.Log("Target is null", this);
                return;
            }

            if (TaskEx.IsNullOrCanceled(this.GetCancellationTokenOnDestroy()))
            {
                return;
            }

            _tweenStartingPosition = traformTarget.localPosition;
            // With Relative on, targetPosition is an offset: a start of (1,0,0) plus (0,2,0) ends
            // at (1,2,0). Otherwise it is the absolute local end point.
            _tweenTargetPosition = Relative ? _tweenStartingPosition + targetPosition : targetPosition;

            // AutoKill is off so IsComplete stays readable after finishing; SetLink kills it with
            // the target, and the wait's end kills it otherwise.
            _tweener = traformTarget.DOLocalMove(_tweenTargetPosition, duration).SetLink(traformTarget.gameObject).SetAutoKill(false);

            try
            {
                // If the caller's token cancels, this await throws, and the finally block kills
                // the tween where it is.
                await UniTask.WaitUntil(() => TaskEx.IsNullOrCanceled(this.GetCancellationTokenOnDestroy()) || _tweener == null || _tweener.IsComplete()).AttachExternalCancellation(token);
            }
            finally
            {
                _tweener?.Kill();
                _tweener = null;
            }
        }

        private void OnDestroy()
        {
            // Completing on destroy jumps the target to its end point, so the pending wait in
            // PlayAsync sees IsComplete.
            _tweener?.Complete();
        }

        public override void SkipAnimation()
        {
            // Places the target on the end point computed by the last PlayAsync, then kills the
            // tweener with completion.
            traformTarget.localPosition = _tweenTargetPosition;

            _tweener?.Kill(true);
            _tweener = null;
        }

        public override void StopAnimation(bool complete)
        {
            // Kill(true) takes the target to its end; Kill(false) leaves it where it stopped, which
            // the next play starts from.
            _tweener?.Kill(complete);
            _tweener = null;
        }
    }
}
