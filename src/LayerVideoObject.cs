/*
 * Plays a video clip and destroys its own GameObject when the clip reaches its end, or when Escape
 * is pressed after playback starts. The finished callback runs before destruction, and OnDestroy
 * then passes the GameObject to the destroyed callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Architecture
{
    public class LayerVideoObject : MonoBehaviour, ILayerVideoPlaceProvider
    {
        [SerializeField]
        private VideoPlayer videoPlayer;

        private bool startedPlaying;

        public System.Action OnVideoFinishedPlaying { get => _onVideoFinishedPlaying; set => _onVideoFinishedPlaying = value; }
        public System.Action<GameObject> OnLayerObjectDestroyed { get => _onLayerObjectDestroyed; set => _onLayerObjectDestroyed = value; }

        private System.Action _onVideoFinishedPlaying;
        private System.Action<GameObject> _onLayerObjectDestroyed;
        public GameObject GetGameObject() { return this.gameObject; }

        public void Awake()
        {
            // Subscribing in Awake means the end-of-clip event is caught for any clip assigned
            // later.
            videoPlayer.loopPointReached += OnVideoFinished;
        }

        private void OnDestroy()
        {
            OnLayerObjectDestroyed?.Invoke(this.gameObject);
        }

        private void OnVideoFinished(VideoPlayer source)
        {
            OnVideoFinishedPlaying?.Invoke();
            Destroy(this.gameObject);
        }

        public void SetVideoAndPlay(VideoClip videoClip)
        {
            videoPlayer.clip = videoClip;
            videoPlayer.Play();

            startedPlaying = true;
        }

        public void Update()
        {
            // Escape counts only after SetVideoAndPlay. Stopping first and then taking the same
            // finish path gives the same callbacks as a natural end.
            if (startedPlaying != false && Input.GetKeyDown(KeyCode.Escape))
            {
                videoPlayer.Stop();
                OnVideoFinished(videoPlayer);
            }
        }

        public System.Type GetLayerObjectType()
        {
            return typeof(ILayerVideoPlaceProvider);
        }
    }
}
