/*
 * Forwards each event-system pointer click to the inspector-assigned onClick event, doing nothing
 * when it is null.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Architecture
{
    public class PointerClickPasser : MonoBehaviour, IPointerClickHandler
    {
        public PointerEvent onClick;
        
        public void OnPointerClick(PointerEventData eventData) {
            onClick?.Invoke(eventData);
        }
    }
}
