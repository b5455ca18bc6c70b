/*
 * Raises the inspector UnityEvent when Unity reports the mouse entering this object's collider.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Architecture
{
    public class OnMauseEnterPasser : MonoBehaviour {
        
        public UnityEvent events;

        private void OnMouseEnter() {
            events?.Invoke();
        }
    }
}
