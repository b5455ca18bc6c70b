/*
 * Ordered list of tooltip entries that the popup renders top to bottom. RemoveNullItems filters
 * out entries that report themselves empty.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Architecture
{
    [Serializable]
    public class TooltipDataContainer
    {
        public List<TooltipItemDataItem> TooltipDataItems = new List<TooltipItemDataItem>();

        public void RemoveNullItems()
        {
            for (int i = 0; i < TooltipDataItems.Count; i++)
            {
                var tooltipDataItem = TooltipDataItems[i];

                if (tooltipDataItem.IsNull())
                {
                    TooltipDataItems.Remove(tooltipDataItem);
                    // Steps back so the entry that slid into index i is checked too; for [a,
                    // empty, b], b moves to index 1 and is still tested.
                    i--;
                }
            }
        }

        public void AddItem(TooltipItemDataItem item)
        {
            TooltipDataItems.Add(item);
        }
    }
}
