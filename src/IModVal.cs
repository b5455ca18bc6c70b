using System;
using System.Collections.Generic;

namespace Architecture
{
    /// <summary>
    /// IModifiableValue interface that supports modifications and uses generics
    /// </summary>
    /// <typeparam name="T">The type of the value to modify</typeparam>
    public interface IModVal<T>
    {
        /// <summary>
        /// Get the value
        /// </summary>
        public T GetValue();

        /// <summary>
        /// Set the value
        /// </summary>
        public void SetValue(T value);

        /// <summary>
        /// Modify the value by an amount
        /// </summary>
        /// <param name="amount">The amount to modify the value by</param>
        public void ModifyValue(T amount);


        /// <summary>
        /// Event that gets called when the value changes
        /// </summary>
        public Action<T> OnChanged { get; set; }

        /// <summary>
        /// Modifiers applied to the value
        /// </summary>
        public List<T> Modifiers { get; set; }

        /// <summary>
        /// Add a modifier to the value
        /// </summary>
        /// <param name="value">The modifier to add</param>
        public void AddModifier(T value);

        /// <summary>
        /// Remove a modifier from the value
        /// </summary>
        /// <param name="value">The modifier to remove</param>
        public void RemoveModifier(T value);

        /// <summary>
        /// Get the value with modifiers applied
        /// </summary>
        public T GetModifiedValue();
    }
}
