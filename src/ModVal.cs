/*
 * Base for a value that keeps a list of modifiers apart from its base. Subclasses define how the
 * modifiers combine and how the base changes. Only SetValue raises OnChanged; adding or removing
 * modifiers does not.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using UnityEngine;

namespace Architecture
{
    [System.Serializable]
    public abstract class ModVal<T> : IModVal<T>
    {
        public T Value;
        public System.Action<T> OnChanged { get => _onChanged; set => _onChanged = value; }
        public List<T> Modifiers { get => _modifiers; set => _modifiers = value; }

        [SerializeField]
        private List<T> _modifiers = new List<T>();
        protected System.Action<T> _onChanged;

        public abstract T GetModifiedValue();
        public abstract T GetAddedModifiersCombinedValue();
        public abstract void ModifyValue(T amount);

        public void AddModifier(T value)
        {
            Modifiers.Add(value);
        }

        public virtual T GetValue()
        {
            return Value;
        }

        public void RemoveModifier(T value)
        {
            // List.Remove drops only the first equal entry, so a modifier added twice needs two
            // removals.
            Modifiers.Remove(value);
        }

        public virtual void SetValue(T value)
        {
            Value = value;
            OnChanged?.Invoke(value);
        }
    }
}
