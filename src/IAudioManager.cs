/*
 * Declares the contract for an audio service that keeps one current background-music source and
 * lists of sound-effect and voice-over sources. It plays, pauses, resumes and stops these by name,
 * by library entry or by theme tag. Sound-effect calls return UniTask so callers can await them.
 * Music and voice-over calls return void, and callers pass optional lists of actions to run at
 * transition points.
 */
using Cysharp.Threading.Tasks;
using System;

namespace Architecture
{
    using System.Collections.Generic;

    public interface IAudioManager
    {
        AudioSourceMono CurrentBGM { get; set; }
        List<AudioSourceMono> CurrentSfx { get; set; }
        List<AudioSourceMono> CurrentVO { get; set; }

        void AssignCurrentBGMSource(AudioSourceMono audioSourceMono, bool putCurrentOnPause = false, bool instantPauseCurrent = true);

        AudioSourceMono CreateNewSource(string sourceName);
        void PauseBGM();
        /// <summary>
        /// Play a voice over by manually specifying the sound name.
        /// </summary>
        /// <param name="soundName">Sound name.</param>
        void PlayAudioVO(string soundName, bool onlyOneVoiceOver = true);

        /// <summary>
        /// Play a voice over by using sound preset called from GameAudioDatabase.
        /// </summary>
        /// <param name="ale">Sound Preset Name.</param>
        void PlayAudioVO(AudioLibraryEntry ale, bool onlyOneVoiceOver = true, int transitionMs = 0);

        UniTask PlaySFXAsync(string soundName, bool loop = false);
        /// <summary>
        /// Unlike the other two PlaySFXAsync overloads, this one gives loop no default, so every
        /// caller must pass it.
        /// </summary>
        UniTask PlaySFXAsync(AudioLibraryEntryReference audio, bool loop);
        UniTask PlaySFXAsync(AudioLibraryEntry ale, bool loop = false);
        UniTask StopSFXAsync(string soundName, int transitionMs = 0);
        void PlayBGM(string soundNameOrId, bool loop = true, int transitionMs = 0, List<Action> onPrevBgmSilenced = null, List<Action> onNewBgmTransitionComplete = null);
        void PlayBGM(AudioLibraryEntry soundPresetData, bool loop = true, int transitionMs = 0, List<Action> onPrevBgmSilenced = null, List<Action> onNewBgmTransitionComplete = null);
        void PlayBGMFromThemeTag(string themeTag);
        void ResumeBGM();
        void SetBGMThemeTag(string themeTag);
        /// <summary>
        /// The stop fade defaults to 1000 ms, while PlayBGM and StopSFXAsync default their
        /// transitions to 0.
        /// </summary>
        void StopBGM(int transitionTimeMs = 1000, List<Action> onTransitionComplete = null);
        UniTask StopAllSFXAsync();
    }
}
