/*
 * IInteractable component whose Interact raises the inspector UnityEvent and then the
 * code-assigned OnInteracted callback with this GameObject.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Architecture
{
    public class InteractablePasser : MonoBehaviour, IInteractable
    {
        public UnityEvent events;


        #region IInteractable

        public Action<GameObject> OnInteracted
        {
            get => _onInteracted;
            set => _onInteracted = value;
        }

        public void Interact()
        {
            events?.Invoke();
            // Runs after the inspector events, so those listeners act first.
            OnInteracted?.Invoke(gameObject);
        }

        private Action<GameObject> _onInteracted;

        #endregion
    }
}
