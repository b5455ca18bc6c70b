// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour, MonoBehaviour,
// Transform, RectTransform, ScriptableObject): Unity's null rules, hierarchy, components and the life cycle
// that Frames drives. Plain working code written from how src/ calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        private static int _nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] private readonly int _id = Interlocked.Increment(ref _nextId);

        public virtual string name { get; set; }

        public int GetInstanceID() => _id;

        internal static bool IsDead(Object o) => ReferenceEquals(o, null) || o.destroyed;

        public static bool operator ==(Object a, Object b)
        {
            bool deadA = IsDead(a), deadB = IsDead(b);
            if (deadA || deadB) return deadA && deadB && (ReferenceEquals(a, null) || ReferenceEquals(b, null) || ReferenceEquals(a, b));
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => !IsDead(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;

        public override int GetHashCode() => _id;

        /// <summary>
        /// This prints the short type name, as in "Cube (GameObject)". Unity prints the full type
        /// name, as in "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        public static void Destroy(Object obj, float t = 0f)
        {
            if (IsDead(obj)) return;
            if (t > 0f) Frames.DestroyLater(obj, Time.time + t);
            else Frames.DestroyAtEndOfFrame(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsDead(obj)) return;
            if (obj is GameObject go) go.DestroyNow();
            else if (obj is Component c) c.DestroyNow();
            else obj.destroyed = true;
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (IsDead(go)) return;
            go = go.transform.root.gameObject;
            go.MoveToScene(SceneManager.DontDestroyOnLoadScene);
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, true);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object =>
            (T)Clone(original, parent, instantiateInWorldSpace);

        private static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if (IsDead(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            if (original is ScriptableObject so)
            {
                var copy = (ScriptableObject)Cloning.CloneSerializable(so, new Dictionary<object, object>());
                copy.name = so.name + "(Clone)";
                return copy;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>();
            GameObject clone;
            using (Frames.SuspendWake())
            {
                clone = Cloning.CloneHierarchy(source, map);
                clone.name = source.name + "(Clone)";
                if (parent != null) clone.transform.SetParent(parent, worldSpace);
                else clone.MoveToScene(SceneManager.SceneForNewObjects);
            }
            Frames.Wake(clone);
            return original is GameObject ? clone : (Object)map[original];
        }

        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType(typeof(T)).Cast<T>().ToArray();

        public static Object[] FindObjectsOfType(Type type)
        {
            var found = new List<Object>();
            foreach (var go in GameObject.All.ToList())
            {
                if (IsDead(go) || !go.IsLive || !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) found.Add(go);
                found.AddRange(go.Components.Where(c => type.IsInstanceOfType(c)));
            }
            return found.ToArray();
        }

    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            Cloning.FillDefaults(so);
            so.name = "";
            Frames.Invoke(so, "Awake");
            Frames.Invoke(so, "OnEnable");
            return so;
        }
    }

    public class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        internal SceneData sceneData;
        internal bool isAsset;
        private bool _activeSelf = true;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AddComponentInternal(typeof(Transform), false);
            sceneData = SceneManager.SceneForNewObjects;
            sceneData?.roots.Add(this);
            if (sceneData == null) isAsset = true;
            All.Add(this);
            foreach (var type in components) AddComponent(type);
        }

        /// <summary>Host helper: a prefab asset, an object that lives in no scene and never wakes.</summary>
        public static GameObject CreatePrefab(string name)
        {
            using (Frames.SuspendWake())
            {
                var go = new GameObject(name);
                go.MoveToScene(null);
                return go;
            }
        }

        public Transform transform => (Transform)Components[0];
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub. In Unity, setting a tag that is not
        /// defined in the project's tag list throws.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;
        public bool activeInHierarchy => _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => new Scene(transform.root.gameObject.sceneData);
        public bool CompareTag(string t) => tag == t;

        internal bool IsLive
        {
            get
            {
                var root = transform.root.gameObject;
                return !root.isAsset && root.sceneData != null && root.sceneData.loaded;
            }
        }

        internal void SetActiveSilently(bool value) => _activeSelf = value;

        public void SetActive(bool value)
        {
            if (_activeSelf == value) return;
            _activeSelf = value;
            Frames.Wake(this);
        }

        /// <summary>Calls the named method on every component of this object, as the engine's messages do.</summary>
        public void SendMessage(string methodName)
        {
            foreach (var c in Components.ToList()) Frames.Invoke(c, methodName);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType) => AddComponentInternal(componentType, true);

        private Component AddComponentInternal(Type type, bool wake)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in req.Types ?? Array.Empty<Type>())
                {
                    if (required != null && GetComponent(required) == null) AddComponentInternal(required, false);
                }
            }
            if (type == typeof(Transform) && Components.Count > 0 && transform is RectTransform) return transform;
            Component component;
            if (typeof(Transform).IsAssignableFrom(type) && Components.Count > 0)
            {
                if (!(transform is RectTransform) && type == typeof(RectTransform))
                {
                    var rect = new RectTransform();
                    rect.gameObject = this;
                    rect.CopyFrom(transform);
                    Components[0] = rect;
                    return rect;
                }
                return transform;
            }
            component = (Component)Activator.CreateInstance(type, true);
            Cloning.FillDefaults(component);
            component.gameObject = this;
            Components.Add(component);
            if (wake) Frames.Wake(this);
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => Components.FirstOrDefault(c => !IsDead(c) && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => Components.Where(c => !IsDead(c) && c is T).Cast<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            SelfAndDescendants().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.GetComponents<T>()).ToArray();

        internal IEnumerable<GameObject> SelfAndDescendants()
        {
            yield return this;
            foreach (var child in transform.children.ToList())
            {
                foreach (var g in child.gameObject.SelfAndDescendants()) yield return g;
            }
        }

        internal void MoveToScene(SceneData target)
        {
            sceneData?.roots.Remove(this);
            sceneData = target;
            isAsset = target == null;
            target?.roots.Add(this);
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            var all = SelfAndDescendants().ToList();
            foreach (var go in all)
            {
                foreach (var c in go.Components.ToList()) Frames.Disable(c);
            }
            foreach (var go in all)
            {
                foreach (var c in go.Components.ToList()) c.DestroyCallbacks();
            }
            foreach (var go in all)
            {
                go.destroyed = true;
                foreach (var c in go.Components) c.destroyed = true;
                All.Remove(go);
            }
            transform.parent?.children.Remove(transform);
            sceneData?.roots.Remove(this);
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject _gameObject;
        [NonSerialized] internal bool awoken;
        [NonSerialized] internal bool enabledNotified;
        [NonSerialized] internal bool started;
        [NonSerialized] internal CancellationTokenSource destroyCancellation;

        public GameObject gameObject
        {
            get => _gameObject;
            internal set => _gameObject = value;
        }

        public Transform transform => gameObject?.transform;
        public override string name { get => gameObject?.name; set => gameObject.name = value; }
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);

        internal void DestroyNow()
        {
            if (destroyed) return;
            Frames.Disable(this);
            DestroyCallbacks();
            destroyed = true;
            gameObject.Components.Remove(this);
        }

        internal void DestroyCallbacks()
        {
            if (awoken) Frames.Invoke(this, "OnDestroy");
            Frames.StopAll(this);
            destroyCancellation?.Cancel();
        }
    }

    public class Behaviour : Component
    {
        private bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (gameObject != null) Frames.Wake(gameObject);
            }
        }

        public bool isActiveAndEnabled => enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the the game object '{name}' is inactive!");
                return null;
            }
            return Frames.StartCoroutine(this, routine);
        }

        public void StopCoroutine(Coroutine routine) => Frames.StopCoroutine(routine);

        public void Invoke(string methodName, float time) => Frames.AddInvoke(this, methodName, time, -1f);

        public void InvokeRepeating(string methodName, float time, float repeatRate) => Frames.AddInvoke(this, methodName, time, repeatRate);

        public void CancelInvoke() => Frames.CancelInvoke(this, null);

        public void CancelInvoke(string methodName) => Frames.CancelInvoke(this, methodName);

    }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal readonly List<Transform> children = new List<Transform>();
        [NonSerialized] private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Vector3 position
        {
            // World position here is the parent's position plus localPosition, with no scale or
            // rotation. In Unity the parent's scale and rotation apply: under a parent at the
            // origin scaled by 2, a localPosition of (1, 0, 0) lies at world x = 2 in Unity but at
            // x = 1 here.
            get => _parent == null ? localPosition : _parent.position + localPosition;
            set => localPosition = _parent == null ? value : value - _parent.position;
        }

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public Transform root => _parent == null ? this : _parent.root;
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        /// <summary>
        /// Find here matches only direct children by exact name. Unity's Transform.Find also
        /// accepts a path such as "a/b" that walks down through descendants.
        /// </summary>
        public Transform Find(string n) => children.FirstOrDefault(c => c.name == n);
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        public void SetParent(Transform newParent) => SetParent(newParent, true);

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == _parent) return;
            var world = position;
            var formerScene = root.gameObject.sceneData;
            if (_parent != null) _parent.children.Remove(this);
            else gameObject.sceneData?.roots.Remove(gameObject);
            _parent = newParent;
            if (newParent != null)
            {
                newParent.children.Add(this);
                gameObject.sceneData = null;
            }
            else
            {
                gameObject.MoveToScene(formerScene);
            }
            // Only the world position is kept. With worldPositionStays, Unity also adjusts
            // rotation and localScale so the world rotation and scale stay the same.
            if (worldPositionStays) position = world;
            Frames.Wake(gameObject);
        }

        internal void CopyFrom(Transform other)
        {
            localPosition = other.localPosition;
            localScale = other.localScale;
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        /// <summary>
        /// rect is built from sizeDelta and pivot alone, and anchoredPosition is plain
        /// localPosition. In Unity both depend on the anchors too, and anchors that sit apart add
        /// the parent's size to the rect; this stub has no anchors.
        /// </summary>
        public Rect rect => new Rect(-sizeDelta.x * pivot.x, -sizeDelta.y * pivot.y, sizeDelta.x, sizeDelta.y);
    }
}
