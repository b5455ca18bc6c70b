/*
 * Drives a loading-screen cover. Covering shows the end-of-load objects and uncovering hides them,
 * either at once or by playing animator states and waiting a set time. The cover state moves
 * through COVERING to COVERED, or through UNCOVERING to UNCOVERED. Timed transitions raise Unity
 * events at their start and end; instant ones raise an event only at the end. When a progress
 * slider is assigned, it mirrors the scene system's loading progress while this object is enabled.
 */
using Cysharp.Threading.Tasks;
using System;
using System.Collections.Generic;
using UE = UnityEngine.Events;
using UI = UnityEngine.UI;
using UnityEngine;
using Zenject;

namespace Architecture.SceneManagement
{
    public class LoadingSceneController : SceneController
    {
        public LoadingSceneType LoadingSceneType = LoadingSceneType.INSTANT;
        public LoadingSceneCoverState LoadingSceneCoverState;

        [SerializeField] private UI.Slider ProgressSlider;
        [SerializeField] private List<GameObject> VisibilityObjectsOnEndLoad;
        [SerializeField] private List<Animator> Animators;
        [SerializeField] private float CoverAnimationTime;
        [SerializeField] private float UncoverAnimationTime;
        [SerializeField] private string CoveringAnimationHash;
        [SerializeField] private string UncoveringAnimationHash;
        public UE.UnityEvent CoveringUE;
        public UE.UnityEvent UnCoveringUE;
        public UE.UnityEvent FullyCoveredUE;
        public UE.UnityEvent FullyUncoveredUE;

        [Inject]
        private AudioManager _audioManager;
        [Inject]
        private SceneSystem _sceneSystem;

        private void OnEnable()
        {
            // The same slider check guards subscribing and unsubscribing, so the handler is
            // removed only if it was added, provided the slider is not reassigned in between.
            if (ProgressSlider != null)
            {
                _sceneSystem.SceneLoadingProgress += OnProgressChanged;
            }
        }

        private void OnDisable()
        {
            if (ProgressSlider != null)
            {
                _sceneSystem.SceneLoadingProgress -= OnProgressChanged;
            }
        }

        private void OnProgressChanged(float progress)
        {
            if (ProgressSlider != null)
            {
                ProgressSlider.value = progress;
            }
        }

        public async UniTask CoverAsync()
        {
            // Any type other than INSTANT takes the timed path.
            if (LoadingSceneType == LoadingSceneType.INSTANT)
            {
                InstantCover();
            }
            else
            {
                await TimedCover();
            }
        }

        private void InstantCover()
        {
            VisibilityObjectsOnEndLoad.ForEach(e => e.SetActive(true));
            LoadingSceneCoverState = LoadingSceneCoverState.COVERED;
            FullyCoveredUE?.Invoke();
        }

        private async UniTask TimedCover()
        {
            LoadingSceneCoverState = LoadingSceneCoverState.COVERING;
            // The animators start and the objects appear before the await, so both happen in the
            // same frame.
            Animators.ForEach(e => e.Play(this.CoveringAnimationHash));
            VisibilityObjectsOnEndLoad.ForEach(e => e.SetActive(true));
            CoveringUE?.Invoke();
            await AnimCoverTimer();
            // COVERED is set only after the full delay, so awaiting CoverAsync returns once the
            // cover counts as complete.
            LoadingSceneCoverState = LoadingSceneCoverState.COVERED;
            FullyCoveredUE?.Invoke();
        }

        public async UniTask UncoverAsync()
        {
            if (LoadingSceneType == LoadingSceneType.INSTANT)
            {
                InstantUncover();
            }
            else
            {
                await TimedUnCover();
            }
        }

        private void InstantUncover()
        {
            VisibilityObjectsOnEndLoad.ForEach(e => e.SetActive(false));
            LoadingSceneCoverState = LoadingSceneCoverState.UNCOVERED;
            FullyUncoveredUE?.Invoke();
        }

        private async UniTask TimedUnCover()
        {
            LoadingSceneCoverState = LoadingSceneCoverState.UNCOVERING;
            Animators.ForEach(e => e.Play(this.UncoveringAnimationHash));
            VisibilityObjectsOnEndLoad.ForEach(e => e.SetActive(false));
            UnCoveringUE?.Invoke();
            await AnimUncoverTimer();
            LoadingSceneCoverState = LoadingSceneCoverState.UNCOVERED;
            FullyUncoveredUE?.Invoke();
        }

        private async UniTask AnimUncoverTimer()
        {
            // A zero or negative time falls back to one second: 0 waits 1 s, while 0.4 waits 0.4
            // s. The delay follows scaled game time.
            await UniTask.Delay(TimeSpan.FromSeconds(UncoverAnimationTime > 0f ? UncoverAnimationTime : 1f));
        }

        private async UniTask AnimCoverTimer()
        {
            await UniTask.Delay(TimeSpan.FromSeconds(CoverAnimationTime > 0f ? CoverAnimationTime : 1f));
        }
    }
}
