/*
 * Wraps one Unity AudioSource with play, stop, pause and resume operations that can fade the
 * volume over time, and reports when a non-looping clip has ended. Fades run as UniTask loops tied
 * to _transCts: each new fade replaces it through RefreshEx, and cancelling it aborts the fade.
 * Update polls the source every frame and raises OnFinishedPlaying once per play, then destroys
 * the GameObject if destroyOnFinishedPlaying is set. Callbacks waiting on a fade gather in
 * OnTransVolumeComplete and are cleared after they run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine;

namespace Architecture
{
    public class AudioSourceMono : MonoBehaviour, IDestroyable
    {
        [SerializeField] private AudioSource audioSource;

        /// <summary>
        /// Non-null and not cancelled while a fade runs. IsTransVolume reads it, and Update skips
        /// finished checks during a fade.
        /// </summary>
        private CancellationTokenSource _transCts;
        public Action OnFinishedPlaying;
        public Action EndReached;
        public bool destroyOnFinishedPlaying = false;

        public AudioLibraryEntry preset;

        public Action OnTransVolumeComplete;
        /// <summary>
        /// The volume the running fade heads for; FinishTransitionVolume jumps straight to it.
        /// </summary>
        private float _targetTransVolume;
        private float _transitionMs;

        public bool IsTransVolume => !_transCts.IsNullOrCanceled();

        /// <summary>
        /// Set by StopAndDestroyAsync and cleared by PlayAsync, so a restart during the stop
        /// cancels the destroy.
        /// </summary>
        private bool destroying = false;
        private bool RequestedPause;
        private bool finishedRaised;

        /// <summary>
        /// Checked in priority order: a pending destroy outranks everything, and a missing clip
        /// counts as not playing even when paused. PlayAsync waits for NOT_PLAYING, so a paused or
        /// destroying source keeps its caller waiting.
        /// </summary>
        public AudioSourceState SourceState
        {
            get
            {
                if (destroying)
                    return AudioSourceState.DESTROYING;
                
                if (audioSource == null || audioSource.clip == null)
                    return AudioSourceState.NOT_PLAYING;
                if (RequestedPause)
                    return AudioSourceState.PAUSED;
                if (audioSource.isPlaying)
                    return AudioSourceState.PLAYING;
                return AudioSourceState.NOT_PLAYING;
            }
        }

        #region MonoBehaviour

        private void Awake()
        {
            audioSource = GetComponent<AudioSource>();
        }

        public void SetupPreset(AudioLibraryEntry audioLibraryEntry)
        {
            // The preset is kept because fades and Resume use its Volume as full volume.
            preset = audioLibraryEntry;
            audioSource.outputAudioMixerGroup = audioLibraryEntry.MixerGroup;
            audioSource.clip = audioLibraryEntry.Data;
            audioSource.volume = audioLibraryEntry.Volume;
            audioSource.pitch = audioLibraryEntry.Pitch;
        }

        public void SetDontDestroy(bool val)
        {
            // Passing false does nothing, so it never undoes an earlier call.
            if (val)
            {
                DontDestroyOnLoad(gameObject);
            }
        }

        private void Update()
        {
            // While fading or paused, the source may be silent on purpose, so silence is not
            // treated as finished.
            if (IsTransVolume || RequestedPause)
            {
                return;
            }
            if (audioSource != null && audioSource.isPlaying == false)
            {
                // A looping source that stopped playing is not treated as finished, and a stopped
                // one is reported once until it plays again.
                if (IsLoop() == true || finishedRaised)
                    return;
                finishedRaised = true;
                FinishTransitionVolume(true);
                OnFinishedPlaying?.Invoke();
                if (destroyOnFinishedPlaying)
                {
                    // A listener may already have destroyed this object; Unity's null check then
                    // holds and Destroy is skipped.
                    if (this == null || gameObject == null)
                        return;
                    Destroy();
                }
            }
        }

        #endregion

        public async UniTask StopAndDestroyAsync(int transitionMs = 0, List<Action> onTransitionComplete = null)
        {
            // Set before the stop so SourceState reports DESTROYING throughout.
            destroying = true;
            await StopAsync(transitionMs, onTransitionComplete);
            // PlayAsync clears the flag, so a source restarted by a callback during the stop is
            // kept. This is how PlayNextQueuedBGM reuses the shared BGM source.
            if (destroying == false)
                return;
            if (this == null || gameObject == null)
                return;
            Destroy();
        }
        
        internal async UniTask StopAsync(int transitionMs = 0, List<Action> onTransitionComplete = null)
        {
            // Waits one frame first, so even an instant stop takes effect on the next frame.
            await UniTask.DelayFrame(1);
            // Below 50 ms the stop is instant and callbacks fire at once; otherwise the source is
            // stopped and they are run when the fade completes.
            if (transitionMs<50)
            {
                if (audioSource != null)
                {
                    audioSource.Stop();
                }
                _targetTransVolume = 0;
                _transitionMs = transitionMs;
                // Cancels any running fade so it cannot push the volume back up after the stop.
                _transCts?.Cancel();
                onTransitionComplete?.ForEach(e => e?.Invoke());
            }
            else
            {
                onTransitionComplete?.ForEach(e =>
                {
                    // Removing before adding keeps the same action from being registered twice.
                    OnTransVolumeComplete -= e;
                    OnTransVolumeComplete += e;
                });
                _targetTransVolume = 0;
                _transitionMs = transitionMs;
                _transCts = _transCts.RefreshEx();
                // Fades from the current volume to 0, stops the source, then runs the callbacks;
                // with 1000 ms this takes one second.
                await TransitionVolumeCoroutineAsync(0, transitionMs, _transCts.Token, true);
            }
        }
        
        public async UniTask PlayAsync(int transitionMs = 0, bool loop = false, List<Action> onTransitionComplete = null)
        {
            // Clears the destroy, pause and finished flags so a source that was stopping, paused
            // or already reported finished plays as new.
            destroying = false;
            RequestedPause = false;
            finishedRaised = false;
            audioSource.loop = loop;
            if (transitionMs<50)
            {
                audioSource.Play();
                onTransitionComplete?.ForEach(e => e?.Invoke());
            }
            else
            {
                onTransitionComplete?.ForEach(e =>
                {
                    OnTransVolumeComplete -= e;
                    OnTransVolumeComplete += e;
                });
                audioSource.Play();
                // Set after Play so the fade rises from silence: with 2000 ms and a preset volume
                // of 0.5, the volume is 0.25 after one second.
                audioSource.volume = 0;
                
                _transCts = _transCts.RefreshEx();
                TransitionVolumeCoroutineAsync(preset.Volume,transitionMs, _transCts.Token).Forget();
            }

            // Completes when playback ends, or is cancelled when the GameObject is destroyed.
            await UniTask.WaitUntil(() => SourceState == AudioSourceState.NOT_PLAYING, cancellationToken:this.GetCancellationTokenOnDestroy());
        }

        /// <summary>
        /// Holds the clip where it is; a non-instant pause first fades the volume out, as StopBGM
        /// does by default.
        /// </summary>
        public void Pause(bool instant = true)
        {
            // Set first, so Update stops looking for a finished clip during the fade.
            RequestedPause = true;
            if (instant)
                audioSource.Pause();
            else
                PauseAfterFadeAsync().Forget();
        }

        private async UniTask PauseAfterFadeAsync()
        {
            _transCts = _transCts.RefreshEx();
            await TransitionVolumeCoroutineAsync(0, 1000, _transCts.Token);
            // Resume clears the flag, so the pause is skipped if Resume came during the fade.
            if (RequestedPause)
            {
                audioSource.Pause();
                // Held at the preset's volume again, so a later PlayAsync (a BGM that ends and resumes
                // the paused one) is heard.
                audioSource.volume = preset.Volume;
            }
        }

        /// <summary>
        /// Goes on from where the pause held the clip, at the preset's volume.
        /// </summary>
        public void Resume()
        {
            RequestedPause = false;
            _transCts?.Cancel();
            // Restores full volume, since a fading pause may have lowered it.
            audioSource.volume = preset.Volume;
            audioSource.UnPause();
        }

        private void FinishTransitionVolume(bool triggerTransitionCompleteEvent)
        {
            // Only acts while a fade is running: it snaps to the target, cancels the fade and
            // optionally fires its callbacks.
            if (IsTransVolume)
            {
                audioSource.volume = _targetTransVolume;
                _transCts?.Cancel();
                _transCts = null;
                if (triggerTransitionCompleteEvent)
                {
                    OnTransVolumeComplete?.Invoke();
                    OnTransVolumeComplete = null;
                }
            }
        }
        
        private async UniTask TransitionVolumeCoroutineAsync(float target, int overMs, CancellationToken token, bool stopAtEnd = false)
        {
            _targetTransVolume = target;
            // A fade of 50 ms or less jumps straight to the target; exactly 50 ms jumps here,
            // while StopAsync and PlayAsync treat 50 as a fade.
            if (overMs > 50)
            {
                var startVolume = audioSource.volume;
                // Holds the duration in seconds: 1500 ms gives 1.5, and t grows by each frame's
                // deltaTime until it reaches that.
                float timeStep = (overMs / 1000f);
                for (float t = 0; t < timeStep; t += Time.deltaTime)
                {
                    if(token.IsNullOrCanceled())
                        return;
                    // From 0.5 down to 0 over 1.5 s, the volume at t = 0.75 is 0.25.
                    audioSource.volume = Mathf.Lerp(startVolume, target, t / timeStep);
                    await UniTask.Yield(PlayerLoopTiming.Update, token);
                    if(audioSource.IsNull())
                        return;
                }

                // If the fade is cancelled after its last step, the volume and callbacks are left
                // to whoever cancelled it.
                if(token.IsNullOrCanceled())
                    return;
            }

            audioSource.volume = target;
            // A finished fade-out stops the source before the callbacks, which may play it again.
            if (stopAtEnd)
                audioSource.Stop();
            // The fade is over: cleared before the callbacks, which may start a new fade.
            _transCts = null;
            OnTransVolumeComplete?.Invoke();
            OnTransVolumeComplete = null;
        }

        internal void SetLoop(bool loop)
        {
            audioSource.loop = loop;
        }

        public bool IsLoop()
        {
            return audioSource.loop;
        }

        public float GetVolume()
        {
            return audioSource.volume;
        }

        public AudioSource GetAudioSource()
        {
            return audioSource;
        }

        #region IDestroyable

        /// <summary>
        /// DestroyInit fires before the explicit Destroy; FromUnityOnDestroyCallback fires from
        /// Unity's OnDestroy, which also runs when a scene unloads.
        /// </summary>
        public Action DestroyInit { get; set; }
        public Action FromUnityOnDestroyCallback { get; set; }

        public void Destroy()
        {
            DestroyInit?.Invoke();
            Destroy(gameObject);
        }

        private void OnDestroy()
        {
            FromUnityOnDestroyCallback?.Invoke();
        }

        #endregion
    }
}
