/*
 * Abstract ISelectable base whose Select and Deselect only raise the matching callback with this
 * GameObject. Subclasses decide selection state and eligibility, and may override both methods to
 * add work.
 */
using System;
using UnityEngine;

namespace Architecture
{
    public abstract class SelectableController : MonoBehaviour , ISelectable
    {
        #region Implementation of ISelectable

        public Action<GameObject> Selected { get; set; }
        public Action<GameObject> Deselected { get; set; }

        public virtual void Deselect()
        {
            Deselected?.Invoke(gameObject);
        }

        public virtual void Select()
        {
            Selected?.Invoke(gameObject);
        }

        public abstract bool IsSelected();

        public abstract bool CanSelect();

        #endregion
    }
}
