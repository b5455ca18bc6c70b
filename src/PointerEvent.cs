/*
 * A serializable UnityEvent carrying PointerEventData, which lets the passer components expose it
 * in the inspector.
 */
using System;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace Architecture
{
    [Serializable] public class PointerEvent : UnityEvent<PointerEventData> { }
}
