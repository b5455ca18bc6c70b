/*
 * Declares an interactable object whose callback takes a GameObject.
 */
using System;
using UnityEngine;

namespace Architecture
{
    public interface IInteractable
    {
        Action<GameObject> OnInteracted { get; set; }
        void Interact();
    }
}
