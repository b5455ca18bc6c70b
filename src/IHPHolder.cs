/*
 * Declares a float hit-point holder that can be read, set, damaged and healed, with a settable
 * maximum, empty and full checks, and three parameterless callbacks for change, extinguished and
 * maximized.
 */
using System;

namespace Architecture
{
    public interface IHPHolder
    {
        Action ValueChanged { get; set; }
        Action ValueExtinguished { get; set; }
        Action ValueMaximized { get; set; }
        float GetHpValue();
        void TakeDamage(float value);
        void SetHpValue(float value);
        void Heal(float value);
        void SetMaxHpValue(float value, bool healMax);
        float GetMapHpValue();
        bool IsZero();
        bool IsFull();
    }
}
