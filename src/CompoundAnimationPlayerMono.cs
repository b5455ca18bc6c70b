/*
 * Plays one animation through either an Animator or a DOTween animation component, chosen by the
 * handling type field. For the Animator type, PlayAsync starts the named state and waits a fixed
 * real-time delay. For the DOTween type, it restarts tweens by id and waits until Animating turns
 * false, giving up after five seconds. Skip and stop act on whichever backend the type selects.
 */
using Cysharp.Threading.Tasks;
using DG.Tweening;
using System;
using System.Threading;
using UnityEngine;

namespace Architecture
{
    public class CompoundAnimationPlayerMono : AnimationPlayerMono
    {
        public AnimationPlayerHandlingType AnimationPlayerHandlingType;
        [Space]
        public DOTweenAnimation DoTweenAnimation;
        public string DoTweenId;
        [Space]
        public Animator Animator;
        public string AnimationHashTrigger;
        public float AnimationSecTimer;

        /// <summary>
        /// Only the DOTween type can report true here; for the Animator type this is always false.
        /// </summary>
        public override bool Animating => IsDoTweenType() && DoTweenAnimation.tween != null && DoTweenAnimation.tween.IsComplete() == false;

        public bool IsDoTweenType() { return (AnimationPlayerHandlingType == AnimationPlayerHandlingType.DO_TWEEN); }

        public bool IsAnimatorType() { return (AnimationPlayerHandlingType == AnimationPlayerHandlingType.ANIMATOR); }

        public void AnimationCompletedCallback()
        {

        }

        public override async UniTask PlayAsync(CancellationToken token)
        {
            if (IsAnimatorType() && Animator != null)
            {
                Animator.Play(AnimationHashTrigger);
                // A real-time delay ignores Time.timeScale, so it still runs out while the game is
                // paused. Cancelling the token ends the wait with an OperationCanceledException.
                await UniTask.Delay(TimeSpan.FromSeconds(AnimationSecTimer), DelayType.Realtime, cancellationToken: token);
            }
            else if (IsDoTweenType() && DoTweenAnimation != null)
            {
                DoTweenAnimation.DORestartById(DoTweenId);
                try
                {
                    // The five-second timeout caps a wait on a tween that never completes. The
                    // TimeoutException is caught below, so PlayAsync returns normally.
                    await UniTask.WaitUntil(IsFinishedAnimating, cancellationToken: token).Timeout(TimeSpan.FromSeconds(5));
                }
                catch (TimeoutException e)
                {

                    Console.WriteLine(e);
                }
            }
        }

        public override void SkipAnimation()
        {
            if (IsAnimatorType())
            {
                // Plays the state from its end, so the final pose shows at once.
                Animator.Play(AnimationHashTrigger, -1, 1f);
            }

            else if (IsDoTweenType())
            {
                DoTweenAnimation.DOComplete(true);
            }
        }

        /// <summary>
        /// Only the DOTween type is handled; the Animator type is left playing.
        /// </summary>
        public override void StopAnimation(bool complete)
        {
            if (IsDoTweenType() && DoTweenAnimation != null)
            {
                // Kill leaves the target where it stopped, unless complete takes it to the end first.
                if (complete)
                {
                    DoTweenAnimation.DOComplete(true);
                }

                DoTweenAnimation.DOKill();
            }
        }
    }
}
