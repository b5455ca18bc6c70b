using UnityEngine;
using UnityEngine.Audio;

namespace Architecture
{
    /// <summary>
    /// Contract for a library of audio clips: entries looked up by preset name, random entries
    /// picked by theme tag or mixer name, theme clip collections by tag, and the audio mixer.
    /// </summary>
    public interface IAudioLibrary : IBaseDataLibrary<AudioClip, AudioLibraryEntry>
    {
        AudioLibraryEntry GetRandomSoundFromThemeTag(string tag, AudioClip previousAvoid = null);
        SoundThemeClipCollection GetSoundThemeClipCollectionsByTag(string tag);
        AudioLibraryEntry GetSoundPresetByName(string presetName, bool getDefaultLibraryEntryOnNull = false);
        AudioLibraryEntry GetRandomBGMSoundPresetFromMixerName(string mixerName);
        AudioMixer GetAudioMixer();
    }
}
