// Stand-in for Unity's audio (AudioClip, AudioSource, AudioListener; UnityEngine.Audio's AudioMixer and
// AudioMixerGroup): no sound, but a source plays its clip out in simulated time.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public float pitch = 1f;
        public bool loop;
        public Audio.AudioMixerGroup outputAudioMixerGroup;
        [NonSerialized] private bool _playing;
        [NonSerialized] private bool _paused;
        [NonSerialized] private float _time;

        /// <summary>True from Play until a non-looping clip has played out, Stop or Pause.</summary>
        public bool isPlaying => _playing && !_paused;

        public void Play()
        {
            _time = 0f;
            _paused = false;
            _playing = clip != null;
        }

        public void Stop()
        {
            _playing = _paused = false;
            _time = 0f;
        }

        public void Pause() => _paused = _playing;

        public void UnPause() => _paused = false;

        private void Update()
        {
            if (!isPlaying) return;
            _time += Time.deltaTime * pitch;
            if (_time < clip.length) return;
            if (loop && clip.length > 0f) _time %= clip.length;
            else Stop();
        }
    }

    public class AudioListener : Behaviour
    {
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }

    public class AudioMixerGroup : Object
    {
    }
}
