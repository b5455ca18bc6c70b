/*
 * Collects tooltip entries in call order and hands back the container after dropping empty
 * entries. Build returns the builder's own container, so items added later still land in it.
 */
using UnityEngine;

namespace Architecture
{
    public class TooltipBuilder
    {
        TooltipDataContainer Container = new TooltipDataContainer();

        /// <summary>
        /// Defaults to size 25, unlike direct construction, where 0 keeps the prefab font size.
        /// </summary>
        public void AddStringItem(string text, float size = 25)
        {
            Container.AddItem(new StringTooltipItemDataItem(text, size));
        }

        public void AddVideoItem(string text)
        {
            Container.AddItem(new VideoTooltipItemDataItem(text));
        }

        public void AddImageItem(string text)
        {
            Container.AddItem(new ImageTooltipItemDataItem(text));
        }

        public void AddImageItem(Sprite sprite)
        {
            Container.AddItem(new ImageTooltipItemDataItem(sprite));
        }

        public TooltipDataContainer Build()
        {
            Container.RemoveNullItems();
            return Container;
        }

        public static TooltipBuilder Create()
        {
            return new TooltipBuilder();
        }
    }
}
