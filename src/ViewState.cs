using UnityEngine;

namespace Architecture
{
    public enum ViewState
    {
        /// <summary>
        /// CLOSED is 0, so a default-initialized state counts as closed.
        /// </summary>
        OPENING = 1,
        OPENED = 2,
        CLOSED = 0,
        CLOSING = 3,
    }
}
