/*
 * Forwards each event-system pointer enter to the inspector-assigned onEnter event, doing nothing
 * when it is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Architecture
{
    public class PointerEnterPasser : MonoBehaviour, IPointerEnterHandler {
        public PointerEvent onEnter;
        
        public void OnPointerEnter(PointerEventData eventData) {
            onEnter?.Invoke(eventData);
        }
    }
}
