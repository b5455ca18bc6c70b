/*
 * View states. CLOSED is 0, so a default-valued state reads as CLOSED.
 */
using UnityEngine;

namespace Architecture
{
    public enum ViewState
    {
        OPENING = 1,
        OPENED = 2,
        CLOSED = 0,
        CLOSING = 3,
    }
}
