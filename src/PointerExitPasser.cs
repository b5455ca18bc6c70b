/*
 * Forwards each event-system pointer exit to the inspector-assigned onExit event, doing nothing
 * when null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Architecture
{
    public class PointerExitPasser : MonoBehaviour, IPointerExitHandler {
        public PointerEvent onExit;
        
        public void OnPointerExit(PointerEventData eventData) {
            onExit?.Invoke(eventData);
        }
    }
}
