using UnityEngine;

namespace Architecture
{
    // Based on ModVal system. Has Max val leaving. Has CurrentVal with ModVal system inside.
    // In HP context: FloatModVal CurrentVal = CurrentHealth / and maxVal = MaxHealth
    // Abstract cuz can be applied to Energy bar / Hp bar / Adamantium bar / etc.
    [System.Serializable]
    public abstract class BarValue<T> : IBarValue
    {
        /// <summary>
        /// Current and max are separate modifier stacks; nothing here clamps current to max, so a
        /// subclass must enforce that range itself.
        /// </summary>
        public FloatModVal CurrentVal { get => _currentVal; set => _currentVal = value; }
        public FloatModVal MaxVal { get => _maxVal; set => _maxVal = value; }
        /// <summary>
        /// Plain delegate properties: assigning with "=" replaces every existing listener, so
        /// subscribers should use "+=".
        /// </summary>
        public System.Action ValueChanged { get => _valueChanged; set => _valueChanged = value; }
        public System.Action ValueExtinguished { get => _valueExtinguished; set => _valueExtinguished = value; }
        public System.Action ValueMaximized { get => _valueMaximized; set => _valueMaximized = value; }

        private FloatModVal _currentVal = new FloatModVal();
        private FloatModVal _maxVal = new FloatModVal();
        private System.Action _valueChanged;
        private System.Action _valueExtinguished;
        private System.Action _valueMaximized;
    }
}
