using Cysharp.Threading.Tasks;
using System.Threading;
using UnityEngine;

namespace Architecture
{
    /// <summary>
    /// Base for players that ViewMono awaits while opening or closing.
    /// </summary>
    public abstract class AnimationPlayerMono : MonoBehaviour
    {
        public abstract bool Animating { get; }
        private CancellationTokenSource _cts;

        /// <summary>
        /// Animation Play Async logic.
        /// </summary>
        /// <returns></returns>
        public abstract UniTask PlayAsync(CancellationToken token);

        /// <summary>
        /// Skip to finished position.
        /// </summary>
        public abstract void SkipAnimation();

        /// <summary>
        /// Animation can be stopped or completed. Play animation when u calling play async.
        /// </summary>
        /// <param name="complete">When true, animation will apply to end state. (not reseting to base state when animated object is DOTween)</param>
        public abstract void StopAnimation(bool complete);

        /// <summary>
        /// Both helpers read Animating; IsFinishedAnimating serves as a WaitUntil predicate.
        /// </summary>
        public bool IsAnimating() { return Animating; }

        public bool IsFinishedAnimating() { return Animating == false; }
    }
}
