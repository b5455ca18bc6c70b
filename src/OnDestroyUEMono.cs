/*
 * Raises a UnityEvent set in the Inspector when this object is destroyed.
 */
using UnityEngine;
using UnityEngine.Events;

namespace Architecture
{
    public class OnDestroyUEMono : MonoBehaviour
    {
        public UnityEvent destroyTriggeredUe;
        private void OnDestroy()
        {
            destroyTriggeredUe?.Invoke();
        }
    }
}
