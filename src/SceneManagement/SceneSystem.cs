/*
 * Moves the game between Unity scenes behind a loading scene and keeps a list of SceneInformation
 * entries for the registered scene controllers. TransitionSceneAsync drives the flow. It blocks
 * global actions and may deactivate the current scenes, then loads the loading scene to cover the
 * screen. It loads the target scene additively and runs the load actions in order. It then either
 * unloads the old scenes and activates the new one, or, if an action threw, unloads everything not
 * present before and reactivates the previous scenes. Scenes are found through the SceneController
 * on their root objects, and the target is matched by its controller's type name, not the scene
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Architecture.Exceptions;
using Architecture.Result;
using Cysharp.Threading.Tasks;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Architecture.SceneManagement
{
    public class SceneSystem : IGlobalActionBlockerActionProvider, IInitializable, IDisposable
    {
        [Inject] private GlobalActionBlocker _globalActionBlocker;
        /// <summary>
        /// Compared by exact type in UnloadAllExceptScenesAsync, so only controllers of exactly
        /// LoadingSceneController count as the loading scene there.
        /// </summary>
        private readonly Type LoadingSceneControllerType = typeof(LoadingSceneController);

        /// <summary>
        /// Receives the active-scenes entry of the unloaded scene, which can be null when no entry
        /// matched.
        /// </summary>
        public Action<SceneInformation> SceneUnloaded;
        /// <summary>
        /// Receives the entry returned by LoadSceneAsync, which is null when no active-scenes entry
        /// matches the loaded scene.
        /// </summary>
        public Action<SceneInformation> SceneLoaded;
        /// <summary>
        /// Raised once per polled frame while any scene loads, including the loading scene, with
        /// Unity's AsyncOperation progress from 0 to 1.
        /// </summary>
        public Action<float> SceneLoadingProgress;

        public Action<IGlobalActionBlockerActionProvider> Started { get; set; }
        public Action<IGlobalActionBlockerActionProvider> Finished { get; set; }
        public bool IsSceneTransitioning { get; private set; }
        /// <summary>
        /// Static, so every SceneSystem instance shares it; it holds the operation of the scene
        /// currently loading.
        /// </summary>
        private static AsyncOperation _newLoadedSceneAO;
        public List<SceneInformation> _activeScenes;

        /// <summary>
        /// Created lazily, so after Dispose clears the list the next access starts again from an
        /// empty one.
        /// </summary>
        public List<SceneInformation> ActiveScenes
        {
            get
            {
                _activeScenes ??= new List<SceneInformation>();
                return _activeScenes;
            }
        }

        /// <summary>
        /// Used both as the loading scene's name and as a case-insensitive substring searched for
        /// in controller type names.
        /// </summary>
        private const string LoadingSceneName = "Loading";

        public void Initialize()
        {
        }

        public void Dispose()
        {
            _activeScenes = null;
        }

        /// <summary>
        /// Ignores a controller that is already listed, compared by reference, so each controller
        /// has at most one entry.
        /// </summary>
        public void AddSceneControllerToActive(SceneController sceneController)
        {
            if (IsActiveScenesContainSceneController(sceneController))
            {
                return;
            }

            ActiveScenes.Add(new SceneInformation
            {
                SceneController = sceneController
            });
        }

        public bool IsActiveScenesContainSceneController(SceneController sceneController)
        {
            return ActiveScenes.Any(scene => scene.SceneController == sceneController);
        }

        public void RemoveSceneControllerFromActive(SceneController sceneController)
        {
            ActiveScenes?.RemoveAll(e => e.SceneController == sceneController);
        }

        /// <summary>
        /// A call made while a transition runs returns at once and is not queued. The target is
        /// always loaded additively; loadSceneMode only decides whether old scenes are deactivated
        /// first and unloaded on success. progress receives each load action's public name before
        /// it runs, and the exception message if one fails.
        /// </summary>
        public async UniTask TransitionSceneAsync(string newSceneName,
            LoadSceneMode loadSceneMode,
            StatusProgress<string> progress = null,
            params LoadAction[] actionsDuringLoad)
        {
            // Avoid dual trigger
            if (IsSceneTransitioning)
            {
                return;
            }

            _globalActionBlocker.AddAction(this);
            Started?.Invoke(this);
            IsSceneTransitioning = true;
            try
            {
                await UniTask.DelayFrame(1);

                if (loadSceneMode == LoadSceneMode.Single)
                {
                    DeactivateAllScenes();
                }

                // Snapshot taken before the cover and the target load; on failure every scene not in
                // it, including the newly loaded one, is unloaded and these are reactivated.
                var scenesBefore = new List<SceneInformation>(ActiveScenes);

                await CoverWithLoadingAsync();

                //Load Scene and check actions
                var loadedSceneInfo = await LoadSceneAsync(newSceneName);

                // Runs after the target scene is loaded and initialized but before it is activated,
                // while the loading cover is still shown.
                var actionResult = await RunLoadActionAsync(progress, actionsDuringLoad);

                //Unload and Deactivate stuff & Cover before show new scene
                if (actionResult.Success)
                {
                    if (loadSceneMode == LoadSceneMode.Single)
                    {
                        // Keeps only the new scene; the loading scene is skipped here and removed
                        // afterwards by UncoverAndUnloadLoadingAsync.
                        await UnloadAllExceptScenesAsync(new List<SceneInformation>() { loadedSceneInfo });
                    }

                    await UncoverAndUnloadLoadingAsync();

                    ActivateScene(loadedSceneInfo.GetScene().Value);
                }
                else
                {
                    await UnloadAllExceptScenesAsync(scenesBefore);
                    await UncoverAndUnloadLoadingAsync();
                    // Previous scenes are reactivated only after the loading scene is gone, as the new
                    // scene is on the success path.
                    scenesBefore.ForEach(e => ActivateScene(e.GetScene().Value));
                }
            }
            finally
            {
                // Reached on failure too, so the blocker is released and later transitions run.
                IsSceneTransitioning = false;
                Finished?.Invoke(this);
            }
        }

        /// <summary>
        /// Awaits each action in turn and stops at the first exception, so later actions never run.
        /// A null or empty array returns OKResult at once. On failure the ErrorResult message is
        /// the action's public name plus " failed." and the inner message is the exception message:
        /// an action named Fetch that throws "timeout" gives "Fetch failed." and "timeout".
        /// </summary>
        private static async UniTask<Result.Result> RunLoadActionAsync(StatusProgress<string> progress,
            LoadAction[] actionsDuringLoad)
        {
            // Declared outside the local function so the catch block knows which action was
            // running when the exception was thrown.
            LoadAction currentLoadAction = null;
            return actionsDuringLoad.IsNullOrEmpty() ? new OKResult() : await RunActionsAsync();

            async UniTask<Result.Result> RunActionsAsync()
            {
                try
                {
                    foreach (var loadAction in actionsDuringLoad)
                    {
                        currentLoadAction = loadAction;

                        progress?.Report(loadAction._publicActionName);
                        await loadAction.Run();
                    }

                    return new OKResult();
                }
                catch (Exception e)
                {
                    progress?.Report(e.Message);
                    return new ErrorResult(currentLoadAction?._publicActionName + " failed.", e.Message);
                }
            }
        }

        /// <summary>
        /// Loads the loading scene through the same path as any target scene. It awaits the cover
        /// only when that scene's controller is a LoadingSceneController that passes the IsNull
        /// check; otherwise the transition continues uncovered.
        /// </summary>
        private async UniTask CoverWithLoadingAsync()
        {
            if ((await LoadLoadingSceneAsync()).SceneController is LoadingSceneController loadingSceneController &&
                !loadingSceneController.IsNull())
            {
                await loadingSceneController.CoverAsync();
            }
        }

        /// <summary>
        /// Awaits the uncover before unloading, and attempts the unload only when a scene named
        /// Loading is present.
        /// </summary>
        private async UniTask UncoverAndUnloadLoadingAsync()
        {
            if (GetLoadingSceneControllerFromHierarchy() is { } loadingSceneController &&
                !loadingSceneController.IsNull())
            {
                await loadingSceneController.UncoverAsync();
            }

            if (IsLoadingScenePresent())
            {
                await UnloadLoadingSceneAsync();
            }
        }

        /// <summary>
        /// Waits 200 ms before starting and again after initializing, always loads additively, and
        /// polls once per frame until the operation is done. The scene is then found by controller
        /// type name, its controller is initialized, and its active-scenes entry is looked up and
        /// returned.
        /// </summary>
        private async UniTask<SceneInformation> LoadSceneAsync(string newSceneName)
        {
            await UniTask.Delay(TimeSpan.FromMilliseconds(200));
            _newLoadedSceneAO = SceneManager.LoadSceneAsync(newSceneName, LoadSceneMode.Additive);
            _newLoadedSceneAO.allowSceneActivation = true;

            while (_newLoadedSceneAO.isDone == false)
            {
                await UniTask.DelayFrame(1);
                SceneLoadingProgress?.Invoke(_newLoadedSceneAO.progress);
            }

            await UniTask.Yield();

            var loadedScene = GetMostRecentSceneByName(newSceneName);
            InitializeScene(loadedScene);
            var info = GetSceneInformationFromActiveScenes(loadedScene);

            await UniTask.Delay(TimeSpan.FromMilliseconds(200));

            SceneLoaded?.Invoke(info);

            return info;
        }

        private void DeactivateAllScenes()
        {
            foreach (SceneInformation activeScene in ActiveScenes)
            {
                activeScene.SceneController.DeactivateScene();
            }
        }

        /// <summary>
        /// Returns a new list of active entries whose controller is not in except, compared by
        /// reference; except must not be null.
        /// </summary>
        [CanBeNull]
        private List<SceneInformation> GetActiveScenesFiltered(List<SceneInformation> except)
        {
            var filteredScenes = new List<SceneInformation>();
            foreach (var sceneInfo in ActiveScenes)
            {
                var exist = except.Any(e => e.SceneController == sceneInfo.SceneController);
                if (!exist)
                {
                    filteredScenes.Add(sceneInfo);
                }
            }

            return filteredScenes;
        }

        /// <summary>
        /// Compares by controller reference. Loading-scene entries are unloaded only when
        /// unloadLoadingScene is true, whatever except holds, and a null except removes every other
        /// scene. Targets are collected before any unload starts, so ActiveScenes is fully
        /// enumerated first. The loaded ones then unload in parallel, and the method returns when
        /// all have finished.
        /// </summary>
        private async UniTask UnloadAllExceptScenesAsync([CanBeNull] List<SceneInformation> except, bool unloadLoadingScene = false)
        {
            // EX: {A,B,C} - {C} => [A,B]
            except ??= new List<SceneInformation>();
            var toUnloadScenes = new List<SceneInformation>();
            var allTasks = new List<UniTask>();
            foreach (var sceneInformation in ActiveScenes)
            {
                if (sceneInformation.SceneController.GetType() == LoadingSceneControllerType)
                {
                    if (unloadLoadingScene)
                        toUnloadScenes.Add(sceneInformation);
                }
                else if (except.Any(e => e.SceneController == sceneInformation.SceneController) == false)
                    toUnloadScenes.Add(sceneInformation);
            }

            toUnloadScenes.ForEach(sceneInformation =>
            {
                if (sceneInformation.IsLoaded()) allTasks.Add(UnloadScene(sceneInformation));
            });

            await UniTask.WhenAll(allTasks);
        }

        /// <summary>
        /// Passing null as the exception list unloads every listed scene but the loading one, or
        /// that one too when the flag is set.
        /// </summary>
        private async UniTask UnloadAllScenesAsync(bool unloadLoadingScene = false) { await UnloadAllExceptScenesAsync(null, unloadLoadingScene); }

        /// <summary>
        /// Does nothing when no root object of the scene holds a controller.
        /// </summary>
        private static void InitializeScene(Scene currentScene) =>
            GetSceneControllerBySceneFromHierarchy(currentScene)?.InitializeScene();

        private void ActivateScene(Scene sceneToActivate) =>
            GetSceneControllerBySceneFromHierarchy(sceneToActivate)?.ActivateScene();

        public bool IsRunning
        {
            get
            {
                return IsSceneTransitioning;
            }
        }

        /// <summary>
        /// Collects every loaded scene with its controller, optionally dropping those whose
        /// controller type name contains Loading, and returns the one with the largest awakeTime.
        /// Last throws InvalidOperationException when no scene qualifies.
        /// </summary>
        private static Scene GetMostRecentScene(bool excludeLoading = true)
        {
            var active = new Dictionary<Scene, SceneController>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                Scene current = SceneManager.GetSceneAt(i);
                var sceneController = GetSceneControllerBySceneFromHierarchy(current);
                if (excludeLoading)
                {
                    if (!sceneController.GetType().Name.Contains(LoadingSceneName, StringComparison.InvariantCultureIgnoreCase))
                        active.Add(current, sceneController);
                }
                else
                {
                    active.Add(current, sceneController);
                }
            }

            return active.OrderBy(e => e.Value.awakeTime).Select(m => m.Key).Last();
        }

        /// <summary>
        /// Matches when the controller's type name contains sceneName, ignoring case, not the
        /// scene's own name, so LoadingSceneController matches Loading. Scenes without a controller
        /// are skipped, and when several match, the last one enumerated wins. With no match it
        /// returns default(Scene), which is not a valid scene, so later controller lookups on it
        /// warn and yield null.
        /// </summary>
        [CanBeNull]
        private static Scene GetMostRecentSceneByName(string sceneName)
        {
            var active = new Dictionary<Scene, SceneController>();
            for (int i = 0; i < SceneManager.sceneCount; i++)
            {
                var current = SceneManager.GetSceneAt(i);
                var sceneController = GetSceneControllerBySceneFromHierarchy(current);
                if (sceneController == null)
                    continue;
                if (sceneController.GetType().Name.Contains(sceneName, StringComparison.InvariantCultureIgnoreCase))
                {
                    active.Add(current, sceneController);
                }
            }

            var returnOrdered = new List<Scene>();

            active.ToList().ForEach(e => { returnOrdered.Add(e.Key); });

            if (returnOrdered.Count > 0)
                return returnOrdered.Last();

            return default(Scene);
        }

        /// <summary>
        /// FindObjectsOfType searches every loaded scene, not only root objects, and returns only
        /// active SceneController objects.
        /// </summary>
        private static List<SceneController> GetAllSceneControllers()
        {
            var controllers = UnityEngine.Object.FindObjectsOfType<SceneController>();
            return controllers.ToList();
        }

        /// <summary>
        /// Returns the controller on the first root object that has one; child objects are not
        /// searched. An invalid scene, or one without such a root, logs a warning and yields null.
        /// </summary>
        [CanBeNull]
        private static SceneController GetSceneControllerBySceneFromHierarchy(Scene scene)
        {
            if (scene.IsValid())
            {
                foreach (GameObject gameObject in scene.GetRootGameObjects())
                {
                    if (gameObject.GetComponent<SceneController>() is { } controller)
                    {
                        return controller;
                    }
                }

                Debug.LogWarning($"SceneController Not Found on root game-objects in scene {scene.name}");
            }
            else
            {
                Debug.LogWarning($"Trying to GetSceneController from invalid scene. {scene.name}. It may be not yet loaded");
            }

            return null;
        }

        [CanBeNull]
        private SceneInformation GetSceneInformationFromActiveScenes(Scene scene) =>
            ActiveScenes.Find(e => e.GetScene() == scene);

        /// <summary>
        /// The explicit cast throws InvalidCastException if the scene named Loading has a
        /// controller of another type; a null controller passes through as null.
        /// </summary>
        [CanBeNull]
        private LoadingSceneController GetLoadingSceneControllerFromHierarchy() =>
            (LoadingSceneController)GetSceneControllerBySceneFromHierarchy(SceneManager.GetSceneByName(LoadingSceneName));

        private async UniTask<SceneInformation> LoadLoadingSceneAsync() => await LoadSceneAsync(LoadingSceneName);

        /// <summary>
        /// Warns and returns when no loading controller is found. The entry is looked up while the
        /// scene is still loaded, and SceneUnloaded receives it even when it is null.
        /// </summary>
        private async UniTask UnloadLoadingSceneAsync()
        {
            Scene? loadingScene = GetLoadingSceneControllerFromHierarchy()?.gameObject.scene;

            if (!loadingScene.HasValue || !loadingScene.Value.IsValid())
            {
                Debug.LogWarning("There is no loading scene to unload");
                return;
            }

            SceneInformation loadingSceneInfo = GetSceneInformationFromActiveScenes(loadingScene.Value);
            await SceneManager.UnloadSceneAsync(LoadingSceneName);
            SceneUnloaded?.Invoke(loadingSceneInfo);
        }

        /// <summary>
        /// Unloads only if still loaded, so a scene that is already gone raises no SceneUnloaded
        /// event.
        /// </summary>
        private async UniTask UnloadScene(SceneInformation sceneInformation)
        {
            if (sceneInformation.IsLoaded())
            {
                await SceneManager.UnloadSceneAsync(sceneInformation.GetScene().Value);
                SceneUnloaded?.Invoke(sceneInformation);
            }
        }

        /// <summary>
        /// True only when a scene named Loading is in the scene manager's list; otherwise
        /// GetSceneByName returns an invalid scene.
        /// </summary>
        public bool IsLoadingScenePresent() => SceneManager.GetSceneByName(LoadingSceneName).IsValid();
    }
}
