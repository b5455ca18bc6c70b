/*
 * Declares a destroyable object with a Destroy call and two settable parameterless callbacks.
 */
using System;

namespace Architecture
{
    public interface IDestroyable
    {
        Action DestroyInit { get; set; }
        Action FromUnityOnDestroyCallback { get; set; }
        void Destroy();
    }
}
