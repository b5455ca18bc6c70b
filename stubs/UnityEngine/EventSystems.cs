// Stand-in for UnityEngine.EventSystems: the pointer handler interfaces, PointerEventData, RaycastResult,
// and an EventSystem whose RaycastAll finds the active UI graphics under a screen position.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }

    public interface IPointerExitHandler : IEventSystemHandler
    {
        void OnPointerExit(PointerEventData eventData);
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class EventSystem : MonoBehaviour
    {
        private static readonly List<EventSystem> Enabled = new List<EventSystem>();

        static EventSystem() => Frames.OnReset += Enabled.Clear;

        /// <summary>The EventSystem most recently enabled (null when none is).</summary>
        public static EventSystem current => Enabled.Count > 0 ? Enabled[Enabled.Count - 1] : null;

        private void OnEnable() => Enabled.Add(this);

        private void OnDisable() => Enabled.Remove(this);

        /// <summary>Adds every active, enabled Graphic on a RectTransform whose screen rect (world x/y at
        /// the pivot, sizeDelta in size) holds the position, topmost first: children above parents, later
        /// siblings above earlier ones.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            var roots = GameObject.All.Where(g => g.transform.parent == null && g.IsLive).ToList();
            var hits = roots.SelectMany(r => r.SelfAndDescendants()).Where(g => IsHit(g, eventData.position)).ToList();
            for (int i = hits.Count - 1; i >= 0; i--) raycastResults.Add(new RaycastResult { gameObject = hits[i] });
        }

        private static bool IsHit(GameObject go, Vector2 point)
        {
            if (!(go.transform is RectTransform rt) || !go.activeInHierarchy) return false;
            if (!go.GetComponents<Graphic>().Any(g => g.enabled)) return false;
            var p = rt.position;
            var screenRect = new Rect(p.x - rt.sizeDelta.x * rt.pivot.x, p.y - rt.sizeDelta.y * rt.pivot.y, rt.sizeDelta.x, rt.sizeDelta.y);
            return screenRect.Contains(point);
        }
    }
}
