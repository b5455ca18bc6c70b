/*
 * Drives the transform's local scale toward one, plus an optional offset from offsetVal. Every
 * LateUpdate recomputes that target, and when it differs from the current tween target a new tween
 * starts through a Cor hosted on this component. Each tick either snaps to the target, Lerps
 * toward it or uses MoveTowards, depending on smooth and lerp. OnTweenFinished fires once the
 * scale matches.
 */
using System;
using UnityEngine;

namespace Architecture
{
    public class ScaleTweenerMono : MonoBehaviour
    {
        [SerializeField]
        private bool smooth;

        [SerializeField]
        private bool lerp;

        [SerializeField]
        private float speed;
        
        [Space(20)]
        [SerializeField]
        private bool ApplyOffset;
        [SerializeField]
        private bool ApplyOffsetModifiers;

        public Vector3ModVal offsetVal;
        
        Cor cor;
        Vector3 tweenTarget;
        private Action _onTweenFinished;
        
        public Action OnTweenFinished
        {
            get => _onTweenFinished;
            set => _onTweenFinished = value;
        }

        void Awake()
        {

        }

        void LateUpdate()
        {
            var targetScale = new Vector3(1f, 1f, 1f);

            if (ApplyOffset)
            {
                targetScale += offsetVal.GetModifiedValue();
            }

            // The check is against the last tween target, not the actual scale. An unchanged
            // target therefore lets the running tween continue instead of restarting it every
            // frame.
            if (tweenTarget != targetScale)
            {
                TweenTo(targetScale);
            }
        }

        public void TweenTo(Vector3 targetPosition)
        {
            cor?.Stop();

            // The previous Cor is stopped and replaced, so only one tween ticks at a time.
            cor = new Cor(this);
            tweenTarget = targetPosition;
            
            cor.ValidateMethod += () => tweenTarget == transform.localScale;

            cor.OnValidateTick += () =>
            {
                if (smooth)
                {
                    if (lerp)
                    {
                        // Covers a fixed fraction of the remaining gap each frame. For example,
                        // speed 10 at 0.02 s covers 20%. The loop still ends because Vector3
                        // equality tolerates a tiny difference.
                        transform.localScale =
                            Vector3.Lerp(transform.localScale, tweenTarget, Time.deltaTime * speed);
                    }
                    else
                    {
                        transform.localScale =
                            Vector3.MoveTowards(transform.localScale, tweenTarget, Time.deltaTime * speed);
                    }
                }
                else
                {
                    // Without smoothing, the target is reached on the first tick, and the next
                    // check passes.
                    transform.localScale = tweenTarget;
                }
            };

            cor.OnValidatePassed += () =>
            {
                OnTweenFinished?.Invoke();
                cor?.Stop();
            };
            
            cor?.Start();
        }
    }
}
