/*
 * Tooltip entry for a video referenced by id; it counts as empty when the id is null or empty.
 */
using System;
using UnityEngine;

namespace Architecture
{
    [Serializable]
    public class VideoTooltipItemDataItem: TooltipItemDataItem
    {
        public string videoID;

        public VideoTooltipItemDataItem(string videoID)
        {
            this.videoID = videoID;
        }

        public void GetSprite()
        {
        
        }

        public override bool IsNull()
        {
            return string.IsNullOrEmpty(videoID);
        }
    }
}
