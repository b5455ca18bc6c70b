/*
 * Declares an on/off switch with explicit setters, a toggle, a state query and a change callback.
 */
using System;

namespace Architecture
{
    public interface ISwitch
    {
        Action stateChanged { get; set; }
        void SetOn();
        void SetOff();
        void Switch();
        bool IsOn();
    }
}
