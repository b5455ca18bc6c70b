// Stand-in for Unity's scene management (UnityEngine.SceneManagement): scenes are host data, registered
// by name with a builder of their root objects; no scene files. A load builds the roots, lets the host's
// container inject them, wakes them, and completes its AsyncOperation over a few frames.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    internal sealed class SceneData
    {
        private static int _nextHandle;
        internal readonly int handle = ++_nextHandle;
        internal readonly List<GameObject> roots = new List<GameObject>();
        internal string name;
        internal bool loaded;
    }

    public readonly struct Scene : IEquatable<Scene>
    {
        internal readonly SceneData data;

        internal Scene(SceneData data) => this.data = data;

        public string name => data?.name;
        public int handle => data?.handle ?? 0;
        public bool isLoaded => data != null && data.loaded;
        /// <summary>
        /// IsValid here is the same as isLoaded, so a scene is invalid once unloaded and there is
        /// no valid-but-loading state, unlike Unity, where a scene can be valid before it has
        /// finished loading.
        /// </summary>
        public bool IsValid() => isLoaded;
        public GameObject[] GetRootGameObjects() => data?.roots.Where(g => !g.destroyed).ToArray() ?? Array.Empty<GameObject>();
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object obj) => obj is Scene other && Equals(other);
        public override int GetHashCode() => handle;
        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> Builders = new Dictionary<string, Action>();
        private static readonly List<SceneData> Loaded = new List<SceneData>();
        private static readonly List<(AsyncOperation op, Action step)> Operations = new List<(AsyncOperation, Action)>();
        private static SceneData _active;
        private static SceneData _building;
        internal static SceneData DontDestroyOnLoadScene;

        /// <summary>Raised for the host's container after a loaded scene's objects are built and before they wake.</summary>
        public static event Action<Scene> sceneBuilt;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        internal static SceneData SceneForNewObjects => _building ?? _active;

        /// <summary>Host: a scene that can be loaded by name; the builder makes its root objects.</summary>
        public static void Register(string sceneName, Action builder) => Builders[sceneName] = builder;

        public static int sceneCount => Loaded.Count;
        public static Scene GetSceneAt(int index) => new Scene(Loaded[index]);
        public static Scene GetSceneByName(string sceneName) => new Scene(Loaded.LastOrDefault(s => s.name == sceneName));

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!Builders.TryGetValue(sceneName, out var builder))
            {
                Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            var op = new AsyncOperation();
            int frames = 0;
            Operations.Add((op, () =>
            {
                if (++frames < 4 || !op.allowSceneActivation)
                {
                    op.progress = Math.Min(0.9f, frames * 0.3f);
                    return;
                }
                var data = new SceneData { name = sceneName };
                _building = data;
                try { builder(); }
                finally { _building = null; }
                data.loaded = true;
                if (mode == LoadSceneMode.Single)
                {
                    foreach (var old in Loaded.ToList()) Unload(old);
                }
                Loaded.Add(data);
                if (mode == LoadSceneMode.Single || _active == null) _active = data;
                var scene = new Scene(data);
                sceneBuilt?.Invoke(scene);
                foreach (var root in data.roots.ToList()) Frames.Wake(root);
                sceneLoaded?.Invoke(scene, mode);
                op.Complete();
            }));
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            // Only a scene that is not loaded is refused. The last loaded scene can still be
            // unloaded, which leaves no active scene for new objects, unlike Unity, which declines
            // to unload the last loaded scene.
            if (!scene.isLoaded) throw new ArgumentException("Scene to unload is invalid");
            var op = new AsyncOperation();
            Operations.Add((op, () =>
            {
                Unload(scene.data);
                op.Complete();
            }));
            return op;
        }

        private static void Unload(SceneData data)
        {
            if (!data.loaded) return;
            foreach (var root in data.roots.ToList()) Object.DestroyImmediate(root);
            data.loaded = false;
            Loaded.Remove(data);
            if (_active == data) _active = Loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(new Scene(data));
        }

        internal static void Tick()
        {
            foreach (var operation in Operations.ToList())
            {
                if (operation.op.isDone) Operations.Remove(operation);
                else operation.step();
            }
        }

        internal static void Reset()
        {
            Loaded.Clear();
            Operations.Clear();
            _building = null;
            sceneBuilt = null;
            sceneLoaded = null;
            sceneUnloaded = null;
            _active = new SceneData { name = "Main", loaded = true };
            Loaded.Add(_active);
            DontDestroyOnLoadScene = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        }
    }
}
