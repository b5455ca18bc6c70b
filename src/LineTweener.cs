/*
 * After a fixed 150 ms pause, moves the transform in a straight line at constant speed toward a
 * target, in world or local space depending on worldPosition. OnTweenFinished is raised when the
 * target is reached. A single token source, created in Start and cancelled in OnDisable, ends any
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

        void Start()
        {
            _cancellationTokenSource = new CancellationTokenSource();
        }
        private void OnDisable()
        {
            // The source is created only in Start, so once it is cancelled here, every later tween
            // returns on its first check.
            _cancellationTokenSource?.Cancel();
        }
        public async Task TweenToAsync(Vector3 targetPosition)
        {
            await Task.Delay(150);

            target = targetPosition;

            // MoveTowards clamps at the target, so the position eventually compares equal and the
            // loop exits.
            while (target != (worldPosition ? transform.position : transform.localPosition))
            {
                if(_cancellationTokenSource.Token.IsCancellationRequested)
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
