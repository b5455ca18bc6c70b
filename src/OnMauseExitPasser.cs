/*
 * Raises the inspector UnityEvent when Unity reports the mouse leaving this object's collider.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Architecture
{
    public class OnMauseExitPasser : MonoBehaviour {

        public UnityEvent events;

        private void OnMouseExit() {
            events?.Invoke();
        }
    }
}
