/*
 * Pairs an audio library entry with the source it plays on; the constructor applies the entry's
 * clip, mixer group, volume and pitch to that source at once.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Architecture
{
    [System.Serializable]
    public class Sound
    {
        public AudioMixerGroup MixerGroup;

        public float Volume = .5f;
        public float MaxVolume = 1f;
        public float Pitch;

        public AudioSourceMono AudioSourceMono;
        public AudioLibraryEntry preset;

        public Sound(AudioLibraryEntry preset, AudioSourceMono mono)
        {
            this.AudioSourceMono = mono;
            this.preset = preset;
            this.AudioSourceMono.SetupPreset(preset);
        }
    }
}
