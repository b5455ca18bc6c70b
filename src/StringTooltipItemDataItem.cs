/*
 * Tooltip text entry with an optional font size, where 0 keeps the prefab's size. Null or empty
 * text makes it count as empty.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Architecture
{
    [Serializable]
    public class StringTooltipItemDataItem : TooltipItemDataItem
    {
        public string text;
        public float  size;

        public StringTooltipItemDataItem(string text, float size = 0)
        {
            this.text = text;
            this.size = size;
        }

        public override bool IsNull()
        {
            return string.IsNullOrEmpty(text);
        }
    }
}
