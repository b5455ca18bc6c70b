/*
 * Forwards each event-system drag event to the PointerEvent assigned in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Architecture
{
    public class DragPasser : MonoBehaviour, IDragHandler
    {
        public PointerEvent drag;

        public void OnDrag(PointerEventData eventData)
        {
            drag.Invoke(eventData);
        }
    }
}
