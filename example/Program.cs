// The host's part, as a game made with Unity does it: an installer binds the project's services, the
// scenes are registered, frames are ticked, and one scene transition runs from boot to game.
using System;
using Architecture;
using Architecture.SceneManagement;
using Cysharp.Threading.Tasks;
using MessagePipe;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;

namespace Example
{
    /// <summary>
    /// Overrides only deactivation, so the log shows when the boot scene is deactivated.
    /// </summary>
    public class BootSceneController : SceneController
    {
        public override void DeactivateScene() => Console.WriteLine("boot scene deactivated");
    }

    public class GameSceneController : SceneController
    {
        /// <summary>
        /// Overrides initialization and activation only, so the log shows both hooks firing for the
        /// game scene.
        /// </summary>
        protected override void OnBaseInitializeScene() => Console.WriteLine("game scene initialized");

        public override void ActivateScene() => Console.WriteLine("game scene activated");
    }

    public static class Program
    {
        public static int Main()
        {
            Frames.Reset();
            var container = new DiContainer();
            var audioLibrary = ScriptableObject.CreateInstance<BaseAudioLibrary>();
            // Unity calls OnValidate only in the Editor, so it is run here by hand before the
            // library is bound.
            audioLibrary.OnValidate();
            // BindMessageBroker puts in one broker per window signal, so every resolver of that
            // signal's publisher or subscriber gets the same broker.
            container.BindInstance(audioLibrary).BindSingle<AudioManager>()
                .BindSingle<GlobalActionBlocker>().BindSingle<SceneSystem>().BindSingle<CameraManager>()
                .BindSingle<PayloadController>().BindInstance(ScriptableObject.CreateInstance<WindowsStock>())
                .BindMessageBroker<PushWindowSignal>().BindMessageBroker<SwitchWindowSignal>().BindSingle<WindowManager>();
            container.InjectLoadedScenes();
            container.Initialize();

            SceneManager.Register("Boot", () => new GameObject("Boot").AddComponent<BootSceneController>());
            SceneManager.Register("Loading", () => new GameObject("Loading").AddComponent<LoadingSceneController>());
            SceneManager.Register("Game", () => new GameObject("Game").AddComponent<GameSceneController>());
            SceneManager.sceneLoaded += (scene, _) => Console.WriteLine($"scene loaded: {scene.name}");
            SceneManager.sceneUnloaded += scene => Console.WriteLine($"scene unloaded: {scene.name}");

            SceneManager.LoadSceneAsync("Boot");
            // The load is not awaited; frames are ticked until Boot is a valid scene, so the
            // transition starts from a loaded boot scene.
            Frames.RunUntil(() => SceneManager.GetSceneByName("Boot").IsValid());

            var sceneSystem = container.Resolve<SceneSystem>();
            var progress = new StatusProgress<string>(step => Console.WriteLine($"progress: {step}"));
            // Delay adds Time.deltaTime only from the frame after it is called, so at 1/60 s per
            // frame this action ends about 30 frames after it is called.
            var loadAction = new LoadAction(() => UniTask.Delay(TimeSpan.FromSeconds(0.5)), "Loading save data");
            var transition = sceneSystem.TransitionSceneAsync("Game", LoadSceneMode.Single, progress, loadAction);
            // Frames are ticked until the transition leaves Pending or the 5000 limit is hit; the
            // message below calls the second case a time-out.
            bool done = Frames.RunUntil(() => transition.Status != UniTaskStatus.Pending, 5000);

            // A null GetScene() gives a null name, which string.Join writes as an empty entry.
            var active = string.Join(", ", sceneSystem.ActiveScenes.ConvertAll(s => s.GetScene()?.name));
            Console.WriteLine($"transition {(done ? "finished" : "timed out")} after {Time.frameCount} frames; active scenes: {active}");
            // A transition that finished but faulted or was cancelled still gives exit code 1.
            return done && transition.Status == UniTaskStatus.Succeeded ? 0 : 1;
        }
    }
}
