using UnityEngine;
using UnityEngine.EventSystems;

namespace Architecture
{
    /// <summary>
    /// Forwards drop events to listeners configured in the inspector.
    /// </summary>
    public class OnDropPasser : MonoBehaviour, IDropHandler, IDragHandler
    {
        public PointerEvent onDrop;

        public void OnDrop(PointerEventData eventData)
        {
            onDrop?.Invoke(eventData);
        }

        // implementing or you will might also get OnDrag() events 
        public void OnDrag(PointerEventData eventData)
        { }
    }
}
