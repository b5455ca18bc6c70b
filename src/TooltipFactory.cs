/*
 * Builds ready-made tooltip containers: a name and a description, optionally preceded by an image,
 * given by library name or by sprite, or by a video id. Collection initializers add the entries to
 * the container's existing list in the order written. Unlike the builder, empty entries are not
 * removed and text sizes stay 0, so the prefab font size is used.
 */
using UnityEngine;

namespace Architecture
{
    public static class TooltipFactory
    {
        public static TooltipDataContainer CreateSimpleTooltip(string name, string description)
        {
            return new TooltipDataContainer()
                   {
                       TooltipDataItems =
                       {
                               new StringTooltipItemDataItem(name),
                               new StringTooltipItemDataItem(description)
                       }
                   };
        }
        
        /// <summary>
        /// The image comes first, above name and description; the popup resolves the name through
        /// its image library.
        /// </summary>
        public static TooltipDataContainer CreateSimpleTooltipWithImage(string name, string description, string image)
        {
            return new TooltipDataContainer()
                   {
                           TooltipDataItems =
                           {
                                   new ImageTooltipItemDataItem(image),
                                   new StringTooltipItemDataItem(name),
                                   new StringTooltipItemDataItem(description)
                           }
                   };
        }
        
        public static TooltipDataContainer CreateSimpleTooltipWithImage(string name, string description, Sprite image)
        {
            return new TooltipDataContainer()
                   {
                           TooltipDataItems =
                           {
                                   new ImageTooltipItemDataItem(image),
                                   new StringTooltipItemDataItem(name),
                                   new StringTooltipItemDataItem(description)
                           }
                   };
        }
        
        public static TooltipDataContainer CreateSimpleTooltipWithVideo(string name, string description, string videoID)
        {
            return new TooltipDataContainer()
                   {
                           TooltipDataItems =
                           {
                                   new VideoTooltipItemDataItem(videoID),
                                   new StringTooltipItemDataItem(name),
                                   new StringTooltipItemDataItem(description)
                           }
                   };
        }

        /// <summary>
        /// Same as TooltipBuilder.Create; entries added through it get the builder's default size
        /// and empty-entry filtering.
        /// </summary>
        public static TooltipBuilder CreateBuilder()
        {
            return new TooltipBuilder();
        }
    }
}
