/*
 * Describes one audio library entry: an AudioClip held by the base entry, plus the mixer group,
 * pitch and volume that AudioSourceMono.SetupPreset copies onto a Unity AudioSource. Both null
 * checks report the entry as incomplete when its clip or its mixer group is missing.
 */
using UnityEngine;
using UnityEngine.Audio;

namespace Architecture
{
    [System.Serializable]
    public class AudioLibraryEntry: BaseLibraryEntry<AudioClip>
    {
        public AudioMixerGroup MixerGroup;
        public float Pitch;
        public float Volume = 0.5f;
        
        public AudioLibraryEntry(object data) : base(data)
        {
            // Pitch is set to 1, normal playback speed, because the field would otherwise start at
            // 0.
            Pitch = 1;
        }

        public override string GetDefaultCreationDataTypeName()
        {
            return Data.name;
        }

        public override bool HasNullProperties()
        {
            if (base.HasNullProperties())
            {
                return true;
            }

            if (MixerGroup == null)
            {
                return true;
            }

            return false;
        }

        public override bool HasNullPropertiesInternal()
        {
            if (Data == null)
            {
                return true;
            }

            if (MixerGroup == null)
            {
                return true;
            }

            return false;
        }
    }
}
