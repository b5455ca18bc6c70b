using System;

namespace Architecture
{
    /// <summary>
    /// Bounded stat bar whose current value stays between zero and the maximum. Listeners hear each
    /// change, emptying and filling.
    /// </summary>
    public interface IBarValue
    {
        Action ValueChanged { get; set; }
        Action ValueExtinguished { get; set; }
        Action ValueMaximized { get; set; }

        /// <summary>
        /// The value of primitive float with flat and/or percentage penalties and bonuses
        /// </summary>
        FloatModVal MaxVal { get; set; }

        /// <summary>
        /// Invalid values clamped between max val and zero
        /// </summary>
        FloatModVal CurrentVal { get; set; }
    }
}
