/*
 * A ScriptableObject asset holding the audio entries plus theme collections that group clips under
 * a tag. It answers lookups by name, by theme tag with a random pick, and by mixer group name.
 * OnValidate logs an error for each theme clip with no matching entry, because a theme pick is
 * mapped back to an entry through the clip's name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;

namespace Architecture
{
    [CreateAssetMenu(fileName = "AudioLibrary", menuName = "SO/Library/BaseAudioLibrary")]
    public class BaseAudioLibrary : BaseDataLibrary<AudioClip, AudioLibraryEntry>, IAudioLibrary
    {
        public AudioMixer audioMixer;
        public float transitionDefaultSpeed = 4;
        public List<SoundThemeClipCollection> soundThemeClipCollections;

        public override void OnValidate()
        {
            base.OnValidate();
            soundThemeClipCollections.ForEach(st =>
            {
                st.audioClips
                    .Where(cc => this.entriesInitializedList.Any(sp => sp.Data == cc) == false)
                    .ToList()
                    .ForEach(r => Debug.LogError(r.name + " clip from sountThemeClipCollection not assigned in initializedEntries"));
            });
        }

        public AudioLibraryEntry GetRandomSoundFromThemeTag(string tag,AudioClip previousAvoid = null)
        {
            var soundThemeClipCollectionsByTag = GetSoundThemeClipCollectionsByTag(tag);
            if (soundThemeClipCollectionsByTag == null)
            {
                return null;
            }
            // The previous clip is passed to GetRandomDifferent to avoid a repeat. The pick then
            // needs an entry named after the clip for the lookup to find it.
            var randomSoundFromThemeTag =
                Randomizer.GetRandomDifferent(soundThemeClipCollectionsByTag.audioClips, previousAvoid);
            return GetSoundPresetByName(randomSoundFromThemeTag.name);
        }

        public SoundThemeClipCollection GetSoundThemeClipCollectionsByTag(string tag)
        {
            // Tags are compared ignoring case, so "Forest" matches "forest"; the first matching
            // collection wins.
            return soundThemeClipCollections.Find(e =>
                e.stringTag.ToLowerInvariant() == tag.ToLowerInvariant());
        }

        public AudioLibraryEntry GetSoundPresetByName(string presetName, bool getDefaultLibraryEntryOnNull = false)
        {
            return GetLibraryEntryByName(presetName, getDefaultLibraryEntryOnNull);
        }

        public AudioLibraryEntry GetRandomBGMSoundPresetFromMixerName(string mixerName)
        {
            // Matches mixer group names containing the text, ignoring case, so "bgm" also matches
            // "MainBGM". Ordering by fresh GUIDs shuffles the matches, and FirstOrDefault gives
            // null when none match.
            var randomMusicSoundPreset = entriesInitializedList
                .Where(e => e.MixerGroup.name.ToLowerInvariant().Contains(mixerName.ToLowerInvariant()))
                .ToList()
                .OrderBy(x => Guid.NewGuid())
                .FirstOrDefault();
            return randomMusicSoundPreset;
        }

        public AudioMixer GetAudioMixer()
        {
            return audioMixer;
        }
    }
}
