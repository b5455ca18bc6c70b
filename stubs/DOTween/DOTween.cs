// Stand-in for DOTween and DOTween Pro's DOTweenAnimation (DG.Tweening): linear tweens advanced each frame
// after async continuations, before LateUpdate.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal Object target;
        internal GameObject link;
        internal bool autoKill = true;
        private readonly float _duration;
        private float _elapsed;
        private int _startFrame;
        private bool _complete;
        internal bool killed;

        protected Tween(Object target, float duration)
        {
            this.target = target;
            _duration = duration;
            _startFrame = Time.frameCount;
            Tweens.Active.Add(this);
        }

        /// <summary>Sets the target to the value at the given fraction (0 start, 1 end) of the tween.</summary>
        internal abstract void Apply(float fraction);

        public bool IsComplete() => !killed && _complete;

        public bool IsPlaying() => !killed && !_complete;

        /// <summary>Rewinds to the start value and plays again.</summary>
        public void Restart()
        {
            if (killed) return;
            _elapsed = 0f;
            _startFrame = Time.frameCount;
            _complete = false;
            Apply(0f);
        }

        public void Complete()
        {
            if (killed || _complete) return;
            Apply(1f);
            _complete = true;
            if (autoKill) Kill();
        }

        public void Kill(bool complete = false)
        {
            if (killed) return;
            if (complete) Complete();
            killed = true;
            Tweens.Active.Remove(this);
        }

        private static bool Destroyed(Object o) => !ReferenceEquals(o, null) && o.destroyed;

        internal void Tick()
        {
            if (Destroyed(target) || Destroyed(link))
            {
                Kill();
                return;
            }
            if (_complete || _startFrame == Time.frameCount) return;
            _elapsed += Time.deltaTime;
            if (_elapsed >= _duration) Complete();
            else Apply(_elapsed / _duration);
        }
    }

    public class Tweener : Tween
    {
        private readonly Vector3 _from;
        private readonly Vector3 _to;
        private readonly Action<Vector3> _setter;

        internal Tweener(Object target, Vector3 from, Vector3 to, float duration, Action<Vector3> setter) : base(target, duration)
        {
            _from = from;
            _to = to;
            _setter = setter;
        }

        internal override void Apply(float fraction) => _setter(Vector3.Lerp(_from, _to, fraction));
    }

    public sealed class Sequence : Tween
    {
        private Sequence() : base(null, 0f)
        {
        }

        internal override void Apply(float fraction)
        {
        }
    }

    /// <summary>Keeps the live tweens and advances them each frame.</summary>
    internal static class Tweens
    {
        internal static readonly List<Tween> Active = new List<Tween>();

        static Tweens()
        {
            Frames.OnLateTick += () => Active.ToList().ForEach(t => t.Tick());
            Frames.OnReset += Active.Clear;
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>Moves the local position from where it is now to endValue.</summary>
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false) =>
            new Tweener(target, target.localPosition, endValue, duration, v => target.localPosition = v);
    }

    public static class TweenSettingsExtensions
    {
        /// <summary>Kills the tween when the object is destroyed.</summary>
        public static T SetLink<T>(this T t, GameObject gameObject) where T : Tween
        {
            t.link = gameObject;
            return t;
        }

        /// <summary>With autoKill (the default) the tween is killed once complete.</summary>
        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            t.autoKill = autoKillOnCompletion;
            return t;
        }
    }

    /// <summary>DOTween Pro's inspector-made tween, as a local move of the target to endValueV3. It stands
    /// for one set up to be restarted: its tween is made on the first restart (taking its start value
    /// then), is not killed on completion, and each later restart rewinds it to that start.</summary>
    public class DOTweenAnimation : MonoBehaviour
    {
        public string id;
        public Component target;
        public Vector3 endValueV3;
        public float duration = 1f;
        public bool isRelative;
        [NonSerialized] public Tween tween;

        public void DORestartById(string id)
        {
            if (this.id != id) return;
            if (tween != null && !tween.killed)
            {
                tween.Restart();
                return;
            }
            var t = target != null ? target.transform : transform;
            var end = isRelative ? t.localPosition + endValueV3 : endValueV3;
            tween = t.DOLocalMove(end, duration).SetLink(gameObject).SetAutoKill(false);
        }

        public void DOComplete(bool withCallbacks = false) => tween?.Complete();

        /// <summary>Kills the tween where it is; the next restart makes a new one from there.</summary>
        public void DOKill()
        {
            tween?.Kill();
            tween = null;
        }

        private void OnDestroy() => tween?.Kill();
    }
}
