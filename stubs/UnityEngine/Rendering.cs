// Stand-in for Unity's cameras and URP (Camera, RenderPipelineManager, UniversalAdditionalCameraData),
// LayerMask, SortingLayer and GUI: cameras draw nothing but raise endCameraRendering each frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        static Camera() => Frames.OnRender += RenderAll;

        /// <summary>The first enabled camera on an active object tagged "MainCamera".</summary>
        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        /// <summary>Screen x/y are world x/y: the ray starts at the camera's depth and runs along +z.</summary>
        public Ray ScreenPointToRay(Vector3 pos) => new Ray(new Vector3(pos.x, pos.y, transform.position.z), Vector3.forward);

        private static bool IsBase(Camera c) =>
            c.GetComponent<UniversalAdditionalCameraData>()?.renderType != CameraRenderType.Overlay;

        // Base cameras first, then overlays: those in a base's stack in stack order, then the rest.
        private static void RenderAll()
        {
            var cams = Object.FindObjectsOfType<Camera>().Where(c => c.enabled).ToList();
            var bases = cams.Where(IsBase).ToList();
            var stacked = bases.SelectMany(b => b.GetComponent<UniversalAdditionalCameraData>()?.cameraStack ?? new List<Camera>());
            var overlays = stacked.Where(cams.Contains).Concat(cams.Where(c => !IsBase(c))).Distinct();
            foreach (var cam in bases.Concat(overlays).ToList())
            {
                if (!cam || !cam.isActiveAndEnabled) continue;
                try { RenderPipelineManager.RaiseEndCameraRendering(cam); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }

    public static class GUI
    {
        static GUI() => Frames.OnReset += () => LastTextArea = null;

        /// <summary>Host: the text the last TextArea call showed.</summary>
        public static string LastTextArea { get; private set; }

        public static string TextArea(Rect position, string text) => LastTextArea = text;
    }

    public struct LayerMask
    {
        private static readonly string[] BuiltIn = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI" };

        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(BuiltIn, layerName);
    }

    public struct SortingLayer
    {
        private static string[] _names = { "Default" };

        static SortingLayer() => Frames.OnReset += () => _names = new[] { "Default" };

        public string name { get; private set; }
        public int id { get; private set; }
        public int value { get; private set; }

        public static SortingLayer[] layers => _names.Select((n, i) => new SortingLayer { name = n, id = i, value = i }).ToArray();

        /// <summary>Host: sets the project's sorting layers in order; "Default" is kept first if not named.</summary>
        public static void SetLayers(params string[] names) => _names = names.Contains("Default") ? names.ToArray() : names.Prepend("Default").ToArray();
    }
}

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
    }

    public static class RenderPipelineManager
    {
        static RenderPipelineManager() => Frames.OnReset += () => endCameraRendering = null;

        public static event Action<ScriptableRenderContext, Camera> endCameraRendering;

        internal static void RaiseEndCameraRendering(Camera cam) => endCameraRendering?.Invoke(new ScriptableRenderContext(), cam);
    }
}

namespace UnityEngine.Rendering.Universal
{
    public enum CameraRenderType
    {
        Base,
        Overlay
    }

    public class UniversalAdditionalCameraData : MonoBehaviour
    {
        public CameraRenderType renderType;
        public List<Camera> cameraStack = new List<Camera>();
    }

    public static class CameraExtensions
    {
        /// <summary>The camera's URP data, added when missing.</summary>
        public static UniversalAdditionalCameraData GetUniversalAdditionalCameraData(this Camera camera) =>
            camera.GetComponent<UniversalAdditionalCameraData>() ?? camera.gameObject.AddComponent<UniversalAdditionalCameraData>();
    }
}
