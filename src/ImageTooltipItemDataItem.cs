/*
 * Tooltip image entry given either by a name, looked up later in an image library, or by a sprite
 * directly. It counts as empty only when it has neither.
 */
using System;
using UnityEngine;

namespace Architecture
{
    [Serializable]
    public class ImageTooltipItemDataItem: TooltipItemDataItem
    {
        public string imageName;
        public Sprite sprite;

        public ImageTooltipItemDataItem(string imageName)
        {
            this.imageName = imageName;
        }

        public ImageTooltipItemDataItem(Sprite image)
        {
            this.sprite = image;
        }

        public Sprite GetSprite()
        {
            return sprite;
        }

        public override bool IsNull()
        {
            return string.IsNullOrEmpty(imageName) && sprite == null;
        }
    }
}
