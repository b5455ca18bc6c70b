/*
 * Base of every tooltip entry; IsNull marks the entries that Build drops.
 */
using System;

namespace Architecture
{
    [Serializable]
    public abstract class TooltipItemDataItem
    {
        public abstract bool IsNull();
    }
}
