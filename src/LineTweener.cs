/*
 * After a fixed 150 ms pause, moves the transform in a straight line at constant speed toward a
 * target, in world or local space depending on worldPosition. OnTweenFinished is raised when the
 * target is reached. A token source, created on each enable and cancelled in OnDisable, ends any
 * tween that is running.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace Architecture
{
    public class LineTweener : MonoBehaviour, IObjectTweener
    {
        [SerializeField]
        private float speed;

        public bool worldPosition;

        private Vector3 target;

        private Action _onTweenFinished;
        
        public Action OnTweenFinished
        {
            get => _onTweenFinished;
            set => _onTweenFinished = value;
        }

        CancellationTokenSource _cancellationTokenSource;

        void OnEnable()
        {
            _cancellationTokenSource = new CancellationTokenSource();
        }
        private void OnDisable()
        {
            // OnEnable makes a new source, so tweens asked for after re-enabling run again.
            _cancellationTokenSource?.Cancel();
        }
        public async Task TweenToAsync(Vector3 targetPosition)
        {
            // Taken now, so a tween cancelled by a disable stays cancelled after re-enabling.
            var token = _cancellationTokenSource.Token;
            await Task.Delay(150);

            target = targetPosition;

            // MoveTowards clamps at the target, so the position eventually compares equal and the
            // loop exits.
            while (target != (worldPosition ? transform.position : transform.localPosition))
            {
                if(token.IsCancellationRequested)
                    return;
                
                if (worldPosition)
                {
                    transform.position =
                        Vector3.MoveTowards(transform.position, target, Time.deltaTime * speed);
                }
                else
                {
                    transform.localPosition =
                        Vector3.MoveTowards(transform.localPosition, target, Time.deltaTime * speed);
                }
                
                await Task.Yield();
            }
            
            OnTweenFinished?.Invoke();
        }
    }
}
