/*
 * Each time the component is enabled, it waits delayMs milliseconds and then activates target. The
 * wait is tied to this component's destroy token, so destroying the object cancels the pending
 * activation.
 */
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Architecture
{
    public class DelayedShowMono : MonoBehaviour
    {
        [SerializeField]
        private GameObject target;
        // ms
        [Range(500, 500000)]
        public int delayMs;

        /// <summary>
        /// Every enable starts its own delay. Disabling does not cancel earlier ones, so an enable,
        /// disable and enable sequence leaves two waits pending.
        /// </summary>
        private void OnEnable()
        {
            Delay().Forget();
        }

        private async UniTask Delay()
        {
            await UniTask.Delay(System.TimeSpan.FromMilliseconds(delayMs), cancellationToken: this.GetCancellationTokenOnDestroy());
            if(this.GetCancellationTokenOnDestroy().IsCancellationRequested)
                return;
            
            target?.SetActive(true);
        }
    }
}
