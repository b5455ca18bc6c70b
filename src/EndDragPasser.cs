/*
 * Forwards each end-of-drag event from the event system to the inspector-assigned onEndDrag event.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Architecture
{
    public class EndDragPasser : MonoBehaviour, IEndDragHandler
    {
        public PointerEvent onEndDrag;
        
        public void OnEndDrag(PointerEventData eventData) {
            onEndDrag.Invoke(eventData);
        }
    }
}
