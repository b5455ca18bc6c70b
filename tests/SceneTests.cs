/*
 * Tests scene transitions, payload passing and camera handling against a live engine host.
 * SceneHostTest builds a fresh container with audio, action-blocker, scene, camera and payload
 * services, registers code-built Boot, Extra, Game and Loading scenes, then loads Boot. Scene
 * hooks, loading-screen events and unloads all append to the shared static Log, and loading events
 * also stamp At with their time. Tests advance the host with Frames.Step, Run and RunUntil and
 * compare the whole Log sequence, so adding or moving any Log call changes every expected list.
 * CameraTests reuses the same host to build camera and canvas objects through the container.
 */
using System;
using System.Collections.Generic;
using Architecture.SceneManagement;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Zenject;

namespace Architecture.Tests
{
    /// <summary>
    /// Every derived test starts with Boot already loaded, because the constructor blocks until
    /// Boot is valid. That is why each expected sequence begins with "Boot self-init".
    /// </summary>
    public abstract class SceneHostTest : EngineTest
    {
        /// <summary>
        /// Static so the nested LoggedScene and the sceneUnloaded lambda can reach it without a
        /// test instance. The constructor clears it so entries from an earlier test never appear in
        /// a sequence assertion.
        /// </summary>
        protected static readonly List<string> Log = new List<string>();
        /// <summary>
        /// Maps each loading event key ("covering", "covered", "uncovering", "uncovered") to
        /// Time.time when it fired. The tests use it to measure cover and uncover durations.
        /// </summary>
        protected readonly Dictionary<string, float> At = new Dictionary<string, float>();
        protected readonly DiContainer Container = new DiContainer();
        protected readonly SceneSystem System;
        protected Slider LoadingSlider;

        /// <summary>
        /// Writes one Log line per lifecycle hook, prefixed with the GameObject name. The init line
        /// appends the string payload, which is taken and cleared. With no string payload the value
        /// is null, so the text ends in a space that TrimEnd removes: "Game init", not "Game init
        /// ".
        /// </summary>
        public class LoggedScene : SceneController
        {
            [Inject] private PayloadController _payload;

            protected override void OnBaseSelfInitialization() => Log.Add(name + " self-init");
            protected override void OnBaseInitializeScene() => Log.Add($"{name} init {_payload.GetPayloadAndClear<string>()}".TrimEnd());
            public override void ActivateScene() => Log.Add(name + " activated");
            public override void DeactivateScene() => Log.Add(name + " deactivated");
        }

        /// <summary>
        /// Kept as its own type so tests can check the active controller with Assert.IsType.
        /// </summary>
        public class GameScene : LoggedScene
        {
        }

        protected SceneHostTest()
        {
            Log.Clear();
            // Resets the static delegate so callbacks subscribed in an earlier test cannot fire in
            // this one.
            GlobalActionBlocker.ActionsFinished = null;
            var library = ScriptableObject.CreateInstance<BaseAudioLibrary>();
            library.OnValidate();
            Container.BindInstance(library).BindSingle<AudioManager>().BindSingle<GlobalActionBlocker>()
                .BindSingle<SceneSystem>().BindSingle<CameraManager>().BindSingle<PayloadController>();
            Container.InjectLoadedScenes();
            Container.Initialize();
            // Resolved only after Initialize, so the test drives the same instance the other bound
            // services were built with.
            System = Container.Resolve<SceneSystem>();
            // Each factory runs when its scene loads and creates the root object carrying the
            // controller. The object's name becomes the Log prefix.
            SceneManager.Register("Boot", () => new GameObject("Boot").AddComponent<LoggedScene>());
            SceneManager.Register("Extra", () => new GameObject("Extra").AddComponent<LoggedScene>());
            SceneManager.Register("Game", () => new GameObject("Game").AddComponent<GameScene>());
            // INSTANT is the default, so covering and uncovering never appear in most sequences. A
            // test that re-registers with COVERED replaces this factory before its transition.
            RegisterLoading(LoadingSceneType.INSTANT);
            SceneManager.LoadSceneAsync("Boot");
            Frames.RunUntil(() => SceneManager.GetSceneByName("Boot").IsValid());
            // Subscribed only after Boot has loaded, so only unloads caused by the tests are
            // logged.
            SceneManager.sceneUnloaded += scene => Log.Add("unloaded " + scene.name);
        }

        /// <summary>
        /// Builds the Loading scene root: the controller, an Animator, a Slider and a spinner that
        /// starts inactive. LoadingSlider is reassigned on each build, so it always points at the
        /// newest loading screen. Covering and uncovering log animator.playedState, which the
        /// sequences expect to read "Cover" and "Uncover". Covered and uncovered log
        /// spinner.activeSelf, so "covered True" and "uncovered False" show the spinner turned on
        /// by covering and off by uncovering.
        /// </summary>
        protected void RegisterLoading(LoadingSceneType type) => SceneManager.Register("Loading", () =>
        {
            var root = new GameObject("Loading");
            var loading = root.AddComponent<LoadingSceneController>();
            loading.LoadingSceneType = type;
            var spinner = new GameObject("Spinner");
            spinner.SetActive(false);
            var animator = root.AddComponent<Animator>();
            LoadingSlider = root.AddComponent<Slider>();
            // Set takes alternating field names and values. The 0.5 cover and 0.25 uncover times
            // are the durations the first scene test measures through At.
            Set(loading, "ProgressSlider", LoadingSlider, "VisibilityObjectsOnEndLoad", new List<GameObject> { spinner },
                "Animators", new List<Animator> { animator }, "CoverAnimationTime", 0.5f, "UncoverAnimationTime", 0.25f,
                "CoveringAnimationHash", "Cover", "UncoveringAnimationHash", "Uncover");
            On(loading.CoveringUE, "covering", () => animator.playedState);
            On(loading.FullyCoveredUE, "covered", () => spinner.activeSelf);
            On(loading.UnCoveringUE, "uncovering", () => animator.playedState);
            On(loading.FullyUncoveredUE, "uncovered", () => spinner.activeSelf);

            void On(UnityEvent unityEvent, string key, Func<object> state) =>
                unityEvent.AddListener(() => { Log.Add($"{key} {state()}"); At[key] = Time.time; });
        });

        /// <summary>
        /// Steps up to 600 times and only asserts that the task left Pending. A faulted or canceled
        /// task also passes, so callers check Status themselves when it matters.
        /// </summary>
        protected static void Finish(UniTask transition) =>
            Assert.True(Frames.RunUntil(() => transition.Status != UniTaskStatus.Pending, 600));
    }

    public class SceneTests : SceneHostTest
    {
        [Fact]
        public void SingleTransitionCoversLoadsRunsActionsThenSwapsScenes()
        {
            // Replaces the Loading factory so the cover and uncover animation events fire in this
            // test.
            RegisterLoading(LoadingSceneType.COVERED);
            // Consumed by Game's init hook, which is why the log reads "Game init save 3".
            Container.Resolve<PayloadController>().AddPayload("save 3");
            // Logs each action's name as it is reported, so "progress A" comes before "ran A".
            var progress = new StatusProgress<string>(name => Log.Add("progress " + name));
            var transition = System.TransitionSceneAsync("Game", LoadSceneMode.Single, progress,
                new LoadAction(async () =>
                {
                    // Keeps action A running across frames. Its log line then shows that both the
                    // blocker and the transition flag are set while actions run.
                    await UniTask.Delay(100);
                    Log.Add($"ran A {GlobalActionBlocker.InProgress} {System.IsSceneTransitioning}");
                }, "A"),
                new LoadAction(() => { Log.Add("ran B"); return UniTask.CompletedTask; }, "B"));
            // A second request while the first is still pending comes back already Succeeded.
            // Extra never loads, as the later IsValid check confirms.
            Assert.Equal(UniTaskStatus.Succeeded, System.TransitionSceneAsync("Extra", LoadSceneMode.Single).Status);
            Finish(transition);

            // Expected order: the old scene deactivates before covering, and Game initializes
            // before the actions run. In Single mode Boot unloads after the actions but before
            // uncovering. Game activates last, after Loading has unloaded.
            Assert.Equal(new[]
            {
                "Boot self-init", "Boot deactivated", "covering Cover", "covered True",
                "Game init save 3", "progress A", "ran A True True", "progress B", "ran B", "unloaded Boot",
                "uncovering Uncover", "uncovered False", "unloaded Loading", "Game activated"
            }, Log);
            // The ranges bracket the 0.5 and 0.25 animation times, leaving slack for frame
            // granularity.
            Assert.InRange(At["covered"] - At["covering"], 0.49f, 0.55f);
            Assert.InRange(At["uncovered"] - At["uncovering"], 0.24f, 0.3f);
            Assert.Equal(1f, LoadingSlider.value);
            Assert.False(SceneManager.GetSceneByName("Extra").IsValid());
            Assert.False(System.IsSceneTransitioning || GlobalActionBlocker.InProgress);
            Assert.IsType<GameScene>(Assert.Single(System.ActiveScenes).SceneController);
        }

        [Fact]
        public void FailingLoadActionUnloadsTheNewSceneAndReactivatesTheOld()
        {
            // Action B throws, so action C must never run, and no "ran C" line is expected.
            var progress = new StatusProgress<string>(name => Log.Add("progress " + name));
            var transition = System.TransitionSceneAsync("Game", LoadSceneMode.Single, progress,
                new LoadAction(() => UniTask.CompletedTask, "A"),
                new LoadAction(() => throw new InvalidOperationException("disk gone"), "B"),
                new LoadAction(() => { Log.Add("ran C"); return UniTask.CompletedTask; }, "C"));
            Finish(transition);

            // The exception message reaches progress as "disk gone". Game is unloaded and Boot is
            // activated again. There are no covering or uncovering lines because Loading is still
            // INSTANT.
            Assert.Equal(new[]
            {
                "Boot self-init", "Boot deactivated", "covered True", "Game init",
                "progress A", "progress B", "progress disk gone", "unloaded Game", "uncovered False",
                "unloaded Loading", "Boot activated"
            }, Log);
            Assert.False(System.IsSceneTransitioning || GlobalActionBlocker.InProgress);
        }

        [Fact]
        public void TransitionToAnUnknownSceneFailsAndLeavesLaterTransitionsRunning()
        {
            // Nowhere has no registered factory. The task must fault and clear both flags, and the
            // next transition must still succeed.
            var failed = System.TransitionSceneAsync("Nowhere", LoadSceneMode.Additive);
            Finish(failed);
            Assert.Equal(UniTaskStatus.Faulted, failed.Status);
            Assert.False(System.IsSceneTransitioning || GlobalActionBlocker.InProgress);

            Finish(System.TransitionSceneAsync("Game", LoadSceneMode.Single));
            Assert.Contains("Game activated", Log);
        }

        [Fact]
        public void AdditiveTransitionKeepsOldScenesAndReleasesWhatWaitedOnTheBlocker()
        {
            var transition = System.TransitionSceneAsync("Game", LoadSceneMode.Additive, null,
                new LoadAction(async () =>
                {
                    // Called inside a running action while the blocker is in progress, so the
                    // callback is held until everything finishes.
                    GlobalActionBlocker.ActivateOrSubscribeToAllFinished(() => Log.Add("all finished"));
                    // Loads Extra additively from inside the action. The sequence shows "Extra
                    // self-init" only after "Game activated", so that scene's self-initialization
                    // comes after the transition ends.
                    await SceneManager.LoadSceneAsync("Extra", LoadSceneMode.Additive);
                    await UniTask.DelayFrame(2);
                    Log.Add("extra loaded");
                }, "A"));
            Finish(transition);
            // Called after the transition, when nothing is blocking, so the callback is expected
            // to run immediately and be logged last.
            GlobalActionBlocker.ActivateOrSubscribeToAllFinished(() => Log.Add("at once"));

            Assert.Equal(new[]
            {
                "Boot self-init", "covered True", "Game init", "extra loaded", "uncovered False",
                "unloaded Loading", "Game activated", "Extra self-init", "all finished", "at once"
            }, Log);
            // Additive mode keeps Boot, so the active scenes are Boot, Game and Extra.
            Assert.Equal(3, System.ActiveScenes.Count);
        }

        [Fact]
        public void PayloadsAreFoundByAssignableTypeAndReplacedByExactType()
        {
            var payload = Container.Resolve<PayloadController>();
            // An ArgumentException "a" and an Exception "b" are stored first.
            payload.AddPayload(new ArgumentException("a"));
            payload.AddPayload(new Exception("b"));
            // Removes only the exact-type Exception "b" before adding "c". The ArgumentException
            // "a" survives because its type differs.
            payload.AddPayloadAndCleanPreviousTypes(new Exception("c"));

            // Lookup matches by assignable type and returns the earliest match, "a", without
            // removing it. The clearing call then takes "a", the next takes "c", and after that
            // nothing is left. An absent string gives null.
            Assert.Equal("a", payload.GetPayload<Exception>().Message);
            Assert.Equal("a", payload.GetPayloadAndClear<Exception>().Message);
            Assert.Equal("c", payload.GetPayloadAndClear<Exception>().Message);
            Assert.Null(payload.GetPayload<Exception>());
            Assert.Null(payload.GetPayloadAndClear<string>());
        }
    }

    public class CameraTests : SceneHostTest
    {
        /// <summary>
        /// Logs enable and disable, so the screenshot test can see the UI camera's object turned
        /// off and back on.
        /// </summary>
        public class Probe : MonoBehaviour
        {
            private void OnEnable() => Log.Add("probe on");
            private void OnDisable() => Log.Add("probe off");
        }

        /// <summary>
        /// The z offset sets the overlay's stacking order: lower z comes earlier in the base
        /// camera's stack. Injecting the object gives the CamController its container dependencies.
        /// </summary>
        private CamController Cam(string name, CameraRenderType type, string tag = "default", float z = 0f)
        {
            var go = new GameObject(name);
            go.transform.localPosition = new Vector3(0f, 0f, z);
            go.AddComponent<UniversalAdditionalCameraData>().renderType = type;
            var controller = go.AddComponent<CamController>();
            controller.CameraTag = tag;
            Container.InjectGameObject(go);
            return controller;
        }

        /// <summary>
        /// Builds a canvas whose assigner picks a camera by the given CamController tag.
        /// </summary>
        private Canvas CanvasFor(string cameraTag)
        {
            var go = new GameObject("Canvas " + cameraTag);
            var canvas = go.AddComponent<Canvas>();
            go.AddComponent<CanvasCameraAssignerMono>().AssignTagFromCameraController = cameraTag;
            Container.InjectGameObject(go);
            return canvas;
        }

        private static List<Camera> Stack(CamController cam) => cam.GetCamera().GetUniversalAdditionalCameraData().cameraStack;

        [Fact]
        public void FirstBaseCameraPersistsAndOverlaysStackByDepth()
        {
            // This overlay exists before any base camera, so the test also checks that overlays
            // created earlier are stacked later.
            var early = Cam("early", CameraRenderType.Overlay, "hud", 5f);
            Frames.Step();
            var main = Cam("main", CameraRenderType.Base);
            // A second base camera. The test expects the first one to stay and this one to be
            // destroyed.
            var second = Cam("second", CameraRenderType.Base);
            var near = Cam("near", CameraRenderType.Overlay, "world", 1f);
            Frames.Step();

            var cameras = Container.Resolve<CameraManager>();
            Assert.Same(main, cameras.GetBaseCamControllerCurrent());
            // The kept base camera is moved to the DontDestroyOnLoad scene.
            Assert.Equal("DontDestroyOnLoad", main.gameObject.scene.name);
            // Compared with == null because Unity's overloaded equality reports destroyed objects
            // as null.
            Assert.True(second.gameObject == null);
            // Sorted by z: near (1) comes before early (5).
            Assert.Equal(new[] { near.GetCamera(), early.GetCamera() }, Stack(main));
            // "HUD" finds the controller tagged "hud", so tag lookup ignores case.
            Assert.Same(early, cameras.TryGetStackCameraOfControllerTag("HUD"));

            // A destroyed overlay must drop out of the stack after one step.
            UnityEngine.Object.Destroy(near.gameObject);
            Frames.Step();
            Assert.Equal(new[] { early.GetCamera() }, Stack(main));
        }

        [Fact]
        public void RootMainCameraOfANewSceneGoesWhenABaseExists()
        {
            var main = Cam("main", CameraRenderType.Base);
            GameObject sceneCamera = null;
            // Replaces the Game factory with one that also adds a root camera tagged MainCamera.
            // After the transition that camera must be destroyed, while the existing base camera
            // survives.
            SceneManager.Register("Game", () =>
            {
                new GameObject("Game").AddComponent<GameScene>();
                sceneCamera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
            });
            Finish(System.TransitionSceneAsync("Game", LoadSceneMode.Single));

            Assert.True(sceneCamera == null);
            Assert.True(main != null);
        }

        [Fact]
        public void CanvasFollowsTheBaseOrTheStackCameraOfItsTag()
        {
            // The canvases are created before any camera exists, so assignment must also happen
            // once cameras appear.
            var baseCanvas = CanvasFor("base");
            var hudCanvas = CanvasFor("hud");
            var main = Cam("main", CameraRenderType.Base);
            var hudLow = Cam("hud low", CameraRenderType.Overlay, "hud", 1f);
            var hudHigh = Cam("hud high", CameraRenderType.Overlay, "hud", 2f);
            Cam("world", CameraRenderType.Overlay, "world", 3f);
            Frames.Step();

            Assert.Same(main.GetCamera(), baseCanvas.worldCamera);
            // The hud canvas takes the hud overlay with the highest z, hud high (2) rather than
            // hud low (1).
            Assert.Same(hudHigh.GetCamera(), hudCanvas.worldCamera);

            UnityEngine.Object.Destroy(hudHigh.gameObject);
            UnityEngine.Object.Destroy(main.gameObject);
            Frames.Step();
            // Once hud high is gone, the canvas falls back to the remaining hud overlay.
            Assert.Same(hudLow.GetCamera(), hudCanvas.worldCamera);

            var next = Cam("next", CameraRenderType.Base);
            Frames.Step();
            // Created after the new base camera exists, to check that late canvases get it as
            // well.
            var late = CanvasFor("base");
            Frames.Step();
            Assert.Same(next.GetCamera(), baseCanvas.worldCamera);
            Assert.Same(next.GetCamera(), late.worldCamera);
        }

        [Fact]
        public void ScreenshotIsTakenAfterAnOverlayRendersWithUICamerasHidden()
        {
            Cam("main", CameraRenderType.Base);
            var ui = Cam("ui", CameraRenderType.Overlay, "ui", 1f);
            // Putting the camera on the UI layer is what makes it count as a UI camera.
            ui.gameObject.layer = LayerMask.NameToLayer("UI");
            ui.gameObject.AddComponent<Probe>();
            var uiOff = Cam("ui off", CameraRenderType.Overlay, "ui", 1.5f);
            uiOff.gameObject.layer = LayerMask.NameToLayer("UI");
            Cam("world", CameraRenderType.Overlay, "world", 2f);
            // A plain camera with no CamController and no URP data, placed in the scene as an
            // extra camera.
            new GameObject("preview", typeof(Camera));
            Frames.Step();
            // Disabled only after a step, so this overlay is set up but not rendering when the
            // screenshot runs.
            uiOff.GetCamera().enabled = false;
            RenderPipelineManager.endCameraRendering += (_, cam) => { if (cam == ui.GetCamera()) Log.Add("ui rendered"); };
            // Cleared so the sequence check below sees only what the screenshot does.
            Log.Clear();

            var shot = ScreenshotURP.TakeScreenshotTexture2DFromNonBaseRenderTypeAsync(true);
            // Must finish within 5 steps.
            Assert.True(Frames.RunUntil(() => shot.Status != UniTaskStatus.Pending, 5));
            var texture = shot.GetAwaiter().GetResult();

            Assert.Equal((Screen.width, Screen.height), (texture.width, texture.height));
            // The UI camera's object is turned off and back on before it renders, the disabled UI
            // overlay stays active, and no exception entries appear in Logs.
            Assert.Equal(new[] { "probe off", "probe on", "ui rendered" }, Log);
            Assert.True(uiOff.gameObject.activeSelf);
            Assert.DoesNotContain(Logs, l => l.type == LogType.Exception);
        }

        [Fact]
        public void ScreenshotWithoutOverlayGivesNullAfterASecondAndTakesNothingLater()
        {
            Cam("main", CameraRenderType.Base);
            // Only a UI overlay exists, with no other overlay to shoot from.
            var ui = Cam("ui", CameraRenderType.Overlay, "ui", 1f);
            ui.gameObject.layer = LayerMask.NameToLayer("UI");
            ui.gameObject.AddComponent<Probe>();
            Frames.Step();
            var shot = ScreenshotURP.TakeScreenshotTexture2DFromNonBaseRenderTypeAsync(true);
            Assert.True(Frames.RunUntil(() => shot.Status != UniTaskStatus.Pending, 3000));

            // With no suitable overlay the result is null, and an error starting with
            // "TakeScreenshot error" is logged.
            Assert.Null(shot.GetAwaiter().GetResult());
            Assert.Contains(Logs, l => l.type == LogType.Error && l.message.StartsWith("TakeScreenshot error"));
            Log.Clear();
            // Adding a usable overlay afterwards must not restart the abandoned request, so no
            // probe entries appear.
            Cam("world", CameraRenderType.Overlay, "world", 2f);
            Frames.Run(3);
            Assert.Empty(Log);
        }
    }
}
