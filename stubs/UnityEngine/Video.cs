// Stand-in for Unity's video (UnityEngine.Video's VideoClip and VideoPlayer): nothing is drawn; a player
// plays its clip out in simulated time and then raises loopPointReached.
using System;

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        public VideoClip(string name = null, double length = 0)
        {
            this.name = name;
            this.length = length;
        }

        public double length { get; }
    }

    public class VideoPlayer : Behaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public VideoClip clip;
        [NonSerialized] private double _time;

        public event EventHandler loopPointReached;

        [field: NonSerialized] public bool isPlaying { get; private set; }

        public void Play()
        {
            if (clip == null) return;
            _time = 0;
            isPlaying = true;
        }

        public void Stop() => isPlaying = false;

        private void Update()
        {
            if (!isPlaying) return;
            _time += Time.deltaTime;
            if (_time < clip.length) return;
            isPlaying = false;
            loopPointReached?.Invoke(this);
        }
    }
}
