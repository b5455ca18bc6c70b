/*
 * Declares a selectable object with a CanSelect check, a selected-state query, select and deselect
 * calls, and callbacks that take a GameObject.
 */
using System;
using UnityEngine;

namespace Architecture
{
    public interface ISelectable
    {
        Action<GameObject> Selected { get; set; }
        Action<GameObject> Deselected { get; set; }
        bool CanSelect();
        bool IsSelected();
        void Select();
        void Deselect();
    }
}
