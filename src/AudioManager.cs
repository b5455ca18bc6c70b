/*
 * Plays background music, sound effects and voice-over. Each sound gets a GameObject carrying an
 * AudioSource and an AudioSourceMono, set up from entries found by name or ID in the injected
 * audio library. Background music goes through a queue: PlayBGM records the entry and loop flag,
 * then stops the current track, and PlayNextQueuedBGM starts the queued entry on one reused source
 * once that stop completes. Finished events from that source decide what follows a non-looping
 * track: resuming a paused track, replaying it, or picking another from the theme tag. Construct
 * and Initialize must run before any play call, since PlayBGM appends to the history list that
 * Initialize creates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using JetBrains.Annotations;
using UnityEngine;
using Zenject;
using Sequence = DG.Tweening.Sequence;

namespace Architecture
{
    public class AudioManager : IAudioManager, IInitializable
    {
        private IAudioLibrary _audioLibrary;

        [Inject]
        public void Construct(IAudioLibrary audioLibrary)
        {
            _audioLibrary = audioLibrary;
        }
        public void Initialize()
        {
            // Resets the tracked sources. CurrentVO can be set to null because its getter builds a
            // new list on first read, but _historyBGM has no such getter and must be created here.
            _currentSfx = new ();
            _historyBGM = new ();
            CurrentBGM = null;
            CurrentVO = null;
        }

        public AudioSourceMono CurrentBGM { get; set; }
        private AudioSourceMono _pausedBGM;
        private AudioSourceMono _defaultBgmAudioSourceMono;
        /// <summary>
        /// Created on first read, so no BGM GameObject exists until music plays; after
        /// AssignCurrentBGMSource, the assigned source is returned instead.
        /// </summary>
        private AudioSourceMono defaultBgmAudioSourceMono
        {
            get
            {
                if (_defaultBgmAudioSourceMono == null)
                {
                    _defaultBgmAudioSourceMono = CreateNewSource("default bgm audio source mono");
                }

                return _defaultBgmAudioSourceMono;
            }
        }


        private List<AudioSourceMono> _currentSfx;
        /// <summary>
        /// Reads never return null: the getter creates an empty list when the field is unset, and
        /// CurrentVO below works the same way.
        /// </summary>
        public List<AudioSourceMono> CurrentSfx
        {
            get => _currentSfx ??= new List<AudioSourceMono>();
            set => _currentSfx = value;
        }

        private List<AudioSourceMono> _currentVo;
        public List<AudioSourceMono> CurrentVO
        {
            get => _currentVo ??= new List<AudioSourceMono>();
            set => _currentVo = value;
        }
        
        /// <summary>
        /// Every entry passed to PlayBGM is appended and never removed; the last item is the clip
        /// to avoid when the next theme track is picked.
        /// </summary>
        private List<AudioLibraryEntry> _historyBGM;
        /// <summary>
        /// Entry waiting for the current track to stop. PlayNextQueuedBGM plays it and clears it,
        /// so if two PlayBGM calls overlap, the later entry and callbacks are played and the second
        /// queued call finds nothing to do.
        /// </summary>
        private AudioLibraryEntry _queueBGM;
        private bool queueBGMShouldLoop;
        private List<Action> _onQueuedBgmTransitionComplete;

        /// <summary>
        /// Replaces the source that future BGM plays on. Unless it is paused here, the current
        /// track stays CurrentBGM, and the next PlayBGM fades and destroys it.
        /// </summary>
        public void AssignCurrentBGMSource(AudioSourceMono audioSourceMono, bool putCurrentOnPause = false,
            bool instantPauseCurrent = true)
        {
            // CurrentBGM must be non-null when pausing; it is kept in _pausedBGM and resumed once
            // a non-looping BGM finishes, and is no longer current so the next PlayBGM doesn't stop it.
            if (putCurrentOnPause)
            {
                _pausedBGM = CurrentBGM;
                _pausedBGM.Pause(instantPauseCurrent);
                CurrentBGM = null;
            }

            // Unsubscribe from the old source first so finished events from a replaced source
            // don't trigger BGM logic. The new source is subscribed by PlayNextQueuedBGM once a
            // track plays on it: while idle it reports finished.
            if (_defaultBgmAudioSourceMono != null)
            {
                _defaultBgmAudioSourceMono.OnFinishedPlaying -= OnBGMFinishedPlaying;
            }

            _defaultBgmAudioSourceMono = audioSourceMono;
        }

        /// <summary>
        /// When set, a finished non-looping BGM is followed by a random track from this theme
        /// instead of a replay.
        /// </summary>
        private string _currentBGMThemeTag;

        public void SetBGMThemeTag(string themeTag)
        {
            _currentBGMThemeTag = themeTag;
        }

        public void PauseBGM()
        {
            if (CurrentBGM != null)
            {
                CurrentBGM.Pause();
            }
        }

        public void ResumeBGM()
        {
            if (CurrentBGM != null)
            {
                CurrentBGM.Resume();
            }
        }

        public void PlayBGMFromThemeTag(string themeTag)
        {
            // pick new song from lib
            var audioClipForTheme = _audioLibrary.GetRandomSoundFromThemeTag(themeTag,_historyBGM.Count > 0 ? _historyBGM?.Last()?.GetData() : null);
            if (audioClipForTheme == null)
            {
                
                // When the tag yields no entry, this falls back to a random entry whose mixer
                // group name contains "bgm".
                audioClipForTheme = _audioLibrary.GetRandomBGMSoundPresetFromMixerName("bgm");
            }
            PlayBGM(audioClipForTheme);
        }

        public void PlayBGM(string soundNameOrId, bool loop = true, int transitionMs = 0,
            List<Action> onPrevBgmSilenced = null, List<Action> onNewBgmTransitionComplete = null)
        {
            var ale = GetAudioLibraryEntry(soundNameOrId);
            PlayBGM(ale, loop, transitionMs, onPrevBgmSilenced, onNewBgmTransitionComplete);
        }

        /// <summary>
        /// The queued track starts only after the current one is silenced. PlayNextQueuedBGM is
        /// appended after the caller's onPrevBgmSilenced actions, so those run first, all at once
        /// when no BGM is current.
        /// </summary>
        public void PlayBGM(AudioLibraryEntry soundPresetData, bool loop = true, int transitionMs = 0,
            List<Action> onPrevBgmSilenced = null, List<Action> onNewBgmTransitionComplete = null)
        {
            if (soundPresetData == null)
            {
                Debug.LogWarning("sound preset is null while trying to play bgm");
                return;
            }
            _historyBGM.Add(soundPresetData);
            _queueBGM = soundPresetData;
            queueBGMShouldLoop = loop;
            _onQueuedBgmTransitionComplete = onNewBgmTransitionComplete;
            var actions = new List<Action>();
            if (onPrevBgmSilenced != null)
            {
                actions.AddRange(onPrevBgmSilenced);
            }

            actions.Add(PlayNextQueuedBGM);
            // With the default transitionMs of 0, the old track is cut on the next frame. With
            // 1000, it fades out over one second before the new one starts.
            StopBGM(transitionMs, actions);
        }

        private void OnBGMFinishedPlaying()
        {
            // Only non-looping tracks are handled; AudioSourceMono.Update never reports a looping
            // source as finished anyway.
            if (CurrentBGM.IsLoop() == false)
            {
                if (_pausedBGM != null)
                {
                    // The ended source would report finished again each frame and restart the resumed one.
                    CurrentBGM.OnFinishedPlaying -= OnBGMFinishedPlaying;
                    CurrentBGM = _pausedBGM;
                    _pausedBGM = null;
                    CurrentBGM.PlayAsync().Forget();
                }
                else
                {
                    if (string.IsNullOrEmpty(_currentBGMThemeTag))
                    {
                        // With no theme set, the same track starts again on the same source.
                        CurrentBGM.PlayAsync().Forget();
                    }
                    else
                    {
                        // Picks the next theme track while avoiding the last played clip. PlayBGM
                        // then stops this source and reuses it for the new track.
                        var audioClipForTheme = _audioLibrary.GetRandomSoundFromThemeTag(_currentBGMThemeTag,
                            _historyBGM?.Last()?.Data);
                        if(audioClipForTheme == null)
                        {
                            audioClipForTheme = _audioLibrary.GetRandomBGMSoundPresetFromMixerName("bgm");
                        }
                        PlayBGM(audioClipForTheme);
                    }
                }
            }
        }

        private void PlayNextQueuedBGM()
        {
            if (_queueBGM == null)
                return;
            // Every track plays on this one shared source, so switching tracks reconfigures the
            // same GameObject instead of creating another.
            CurrentBGM = defaultBgmAudioSourceMono;
            CurrentBGM.gameObject.GetComponent<AudioSourceMono>()
                .SetDontDestroy(true);
            CurrentBGM.SetupPreset(_queueBGM);
            // Must stay false, because the finished event from this same source drives the next
            // track.
            CurrentBGM.destroyOnFinishedPlaying = false;
            // Removing before adding leaves exactly one subscription however many tracks play on
            // this source.
            CurrentBGM.OnFinishedPlaying -= OnBGMFinishedPlaying;
            CurrentBGM.OnFinishedPlaying +=
                OnBGMFinishedPlaying;
            // A 4 ms transition is below PlayAsync's 50 ms threshold, so the track starts at once
            // and the completion callbacks run immediately.
            CurrentBGM.PlayAsync(4, queueBGMShouldLoop, _onQueuedBgmTransitionComplete)
                .Forget();
            _queueBGM = null;
        }

        /// <summary>
        /// stops bgm. <inheritdoc cref="AudioSourceMono.StopAndDestroyAsync"/>
        /// </summary>
        public void StopBGM(int transitionTimeMs = 1000, List<Action> onTransitionComplete = null)
        {
            // With no current BGM, the callbacks run synchronously, including a queued
            // PlayNextQueuedBGM, so the first PlayBGM starts music at once.
            if (CurrentBGM == null)
            {
                onTransitionComplete?.ForEach(e => e?.Invoke());
                return;
            }

            CurrentBGM.StopAndDestroyAsync(transitionTimeMs, onTransitionComplete).Forget();
        }

        public async UniTask PlaySFXAsync(string soundName, bool loop = false)
        {
            var ale = GetAudioLibraryEntry(soundName);
            await PlaySFXAsync(ale, loop);
        }

        public async UniTask PlaySFXAsync(AudioLibraryEntryReference audio, bool loop)
        {
            // Picks one entry from the reference; nothing plays when that entry or its clip is
            // missing.
            var ale = audio.GetRandom();
            if (ale == null || ale.Data == null)
            {
                Debug.LogWarning("Cannot create sfx source mono with missing sound");
                return;
            }

            await PlaySFXAsync(ale, loop);
        }

        public async UniTask PlaySFXAsync(AudioLibraryEntry ale, bool loop = false)
        {
            if (ale == null)
            {
                Debug.LogWarning("Cannot create sfx source mono with missing sound");
                return;
            }

            // Each call makes a new GameObject that is destroyed when the clip ends. The await
            // lasts until the source stops playing or is destroyed, so with loop set it waits
            // until the sound is stopped.
            var newAudioSourceMono = CreateNewSource(ale.Name);
            CurrentSfx.Add(newAudioSourceMono);
            newAudioSourceMono.SetupPreset(ale);
            // Removal is hooked both to the explicit Destroy and to Unity's OnDestroy, so the
            // source leaves CurrentSfx however the GameObject goes away. List.Remove ignores an
            // absent item, so the source is removed once even when both fire.
            newAudioSourceMono.DestroyInit += () => _currentSfx.Remove(newAudioSourceMono);
            newAudioSourceMono.FromUnityOnDestroyCallback += () => _currentSfx.Remove(newAudioSourceMono);
            newAudioSourceMono.destroyOnFinishedPlaying = true;
            await newAudioSourceMono.PlayAsync(0, loop);
        }

        /// <summary>
        /// stops a sfx
        /// </summary>
        /// <param name="soundName"></param>
        /// <param name="transitionMs"></param>
        public async UniTask StopSFXAsync(string soundName, int transitionMs = 0)
        {
            // Preset names are matched ignoring case. ToList takes a snapshot of the matches
            // before the sources start removing themselves from _currentSfx.
            await UniTask.WhenAll(_currentSfx
                .Where(e => e.preset.Name.Equals(soundName, StringComparison.OrdinalIgnoreCase))
                .ToList()
                .Select(e => e.StopAndDestroyAsync(transitionMs)));
        }

        /// <summary>
        /// stops all currently playing sfx
        /// </summary>
        public async UniTask StopAllSFXAsync()
        {
            // Each source stops a frame later. A non-looping one is then reported finished by its
            // Update and destroys itself, since SFX sources have destroyOnFinishedPlaying set. A
            // looping one stays in CurrentSfx, stopped.
            await UniTask.WhenAll(CurrentSfx.Select(e => e.StopAsync()));
        }

        public void PlayAudioVO(string soundName, bool onlyOneVoiceOver = true)
        {
            PlayAudioVO(GetAudioLibraryEntry(soundName), onlyOneVoiceOver);
        }

        public void PlayAudioVO(AudioLibraryEntry ale, bool onlyOneVoiceOver = true, int transitionMs = 0)
        {
            if (ale == null)
                return;
            if (ale.Data == null)
                return;
            // With onlyOneVoiceOver, every current voice-over is stopped without waiting and
            // dropped from the list before the new one starts. The list is not pruned when a
            // voice-over ends on its own, so it can hold destroyed sources; these compare equal to
            // null and are skipped.
            if (CurrentVO?.Count > 0 && onlyOneVoiceOver)
            {
                CurrentVO.ForEach(e =>
                {
                    if (e != null)
                    {
                        e.StopAsync(transitionMs);
                    }
                });
                CurrentVO.Clear();
            }

            var asm = CreateNewSource(ale.Name);
            CurrentVO.Add(asm);
            asm.SetupPreset(ale);
            asm.destroyOnFinishedPlaying = true;
            asm.PlayAsync().Forget();
        }

        #region Private Methods

        [CanBeNull]
        private AudioLibraryEntry GetAudioLibraryEntry(string clipNameOrId)
        {
            if (_audioLibrary == null)
                Debug.LogError("audio library wasn't set in audio manager");
            AudioLibraryEntry ale = _audioLibrary?.GetSoundPresetByName(clipNameOrId);
            if (ale == null)
            {
                ale = _audioLibrary?.GetLibraryEntryByID(clipNameOrId);
            }

            if (ale == null)
            {
                Debug.LogWarning("cant find preset " + " in audio library of name " + clipNameOrId);
            }

            return ale;
        }

        #endregion

        public AudioSourceMono CreateNewSource(string sourceName)
        {
            // AudioSource is added first because AudioSourceMono.Awake, which runs during
            // AddComponent, fetches it from the same GameObject.
            var gameObject = new GameObject(sourceName);
            gameObject.AddComponent<AudioSource>();
            return gameObject.AddComponent<AudioSourceMono>();
        }
    }
}
