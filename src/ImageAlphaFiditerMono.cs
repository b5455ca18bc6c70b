/*
 * Makes an Image's alpha pulse between lowestX255 and highestX255, given on a 0 to 255 scale. Each
 * cycle aims at the bound farther from the current alpha and moves toward it a little every frame.
 * When that finishes, the method calls itself again, so the alpha keeps alternating until the
 * token is cancelled, the object is deactivated or destroyed, or StopFigit cancels _cts, the
 * current cycle's linked source (a newer cycle cancels it too).
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;

namespace Architecture
{
    [RequireComponent(typeof(Image))]
    public class ImageAlphaFiditerMono : MonoBehaviour
    {
        public bool figitOnStart = true;

        [SerializeField]
        private Image _image;

        public bool setStarting;
        
        [Range(0, 255)]
        public int startingX255;
        
        [Range(0, 255)]
        public int lowestX255;
        
        [Range(0, 255)]
        public int highestX255;
       
        public float speedAnimation;

        private CancellationTokenSource _cts;
        private float alphaTargetNormalized;

        /// <summary>
        /// Read by the transition loop. While it is false, TransitionAlpha does not step.
        /// </summary>
        private bool Transitioning => !_cts.IsNullOrCanceled();

        private void Start()
        {
            if(figitOnStart)
                StartFidgit(this.GetCancellationTokenOnDestroy()).Forget();
        }

        private bool IsCloserToLowest()
        {
            float currentAlpha = _image.color.a;
            // Example: alpha 0.5 with lowest 51 (0.2) and highest 204 (0.8) gives distances of 0.3
            // and 0.3. Since 0.3 is not less than 0.3 the result is false, and the target becomes
            // the lowest value.
            float distanceToLowest = Mathf.Abs(currentAlpha - ToNormalizedColor(lowestX255));
            float distanceToHighest = Mathf.Abs(currentAlpha - ToNormalizedColor(highestX255));
            return distanceToLowest < distanceToHighest;
        }

        public bool IsAlphaEquals(float target)
        {
            return Mathf.Approximately(_image.color.a, target);
        }


        public async UniTask ShowAndStart(CancellationToken token)
        {
            gameObject.SetActive(true);
            await StartFidgit(token);
        }

        /// <summary>
        /// The starting alpha is applied on the first cycle only; later cycles go on from where the
        /// last one ended.
        /// </summary>
        private async UniTask StartFidgit(CancellationToken token, bool firstCycle = true)
        {
            if(this.IsNull() || this.GetCancellationTokenOnDestroy().IsNullOrCanceled())
                return;
            
            if(gameObject == null || !gameObject.activeSelf || token.IsNullOrCanceled() || this.GetCancellationTokenOnDestroy().IsNullOrCanceled())
                return;
        
            if (setStarting && firstCycle)
            {
                _image.color = _image.color.GetColorWithNewAlpha(ToNormalizedColor(startingX255));
            }
            SetOppositeTarget();
        
            // A local copy is kept so that, after awaiting, _cts is cleared only if no newer cycle
            // has replaced it.
            CancellationTokenSource cycleCts = _cts = _cts.RefreshAndLinkWithEx(this.GetCancellationTokenOnDestroy(), token);
            await TransitionAlpha(alphaTargetNormalized, cycleCts.Token);
        
            if(_cts == cycleCts)
                _cts = null;
        
            if (this.IsNull())
            {
                return;
            }
            
            if(!gameObject.activeSelf || this.GetCancellationTokenOnDestroy().IsNullOrCanceled() || cycleCts.IsCancellationRequested)
                return;

            // The next cycle is started with Forget, so a caller awaiting ShowAndStart resumes
            // after the first leg only.
            StartFidgit(token, false).Forget();
        }

        private void SetOppositeTarget()
        {
            alphaTargetNormalized = IsCloserToLowest()
                ? ToNormalizedColor(highestX255) 
                : ToNormalizedColor(lowestX255);
        }

        public void StopFigit(bool finish = true)
        {
            // Passing false does nothing.
            if(finish)
                _cts?.Cancel();
        }

        private void SetImageColor(Color color)
        {
            _image.color = color;
        }

        private void SetImageAlpha(float alphaNormalized)
        {
            _image.color = _image.color.GetColorWithNewAlpha(alphaNormalized);
        }

        private async UniTask TransitionAlpha(float targetNormalized, CancellationToken token)
        {
            // The loop stops when Mathf.Approximately matches the target, or when the cycle is
            // cancelled, the Image is missing or the token is cancelled. Example: speed 0.5 at 60
            // fps moves about 0.0083 per frame, so going from 0.2 to 0.8 takes about 72 frames.
            while (!IsAlphaEquals(targetNormalized) && Transitioning && _image != null && _image.gameObject != null && !token.IsNullOrCanceled())
            {
                SetImageAlpha(Mathf.MoveTowards(_image.color.a, targetNormalized,
                    Time.deltaTime * speedAnimation));
                
                await UniTask.DelayFrame(1);
            }
        
            // One more frame passes after every leg, including a cancelled one, before the caller
            // continues.
            await UniTask.DelayFrame(1);
        }

        private float ToNormalizedColor(int value)
        {
            // Maps 0 to 255 onto 0 to 1. For example, 255 becomes 1.0 and 51 becomes 0.2.
            return value / 255f;
        }
    }
}
