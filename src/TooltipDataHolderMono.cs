/*
 * Supplies tooltip content for a GameObject from inspector defaults plus values set at runtime.
 * Sprite, title and description each have their own mode. CHANGE shows the runtime value when
 * present and falls back to the default, while ADD combines both. GetTooltip turns the result into
 * title, description and image entries through a builder, whose Build drops the empty ones.
 */
using UnityEngine;
using Object = UnityEngine.Object;

namespace Architecture
{
    public class TooltipDataHolderMono : MonoBehaviour, ITooltipable
    {
        public TooltipDataInfoType SpriteType = TooltipDataInfoType.CHANGE;
    
        [SerializeField] private Sprite DefaultSprite;
        [SerializeField] private Sprite RuntimeSprite;

        public TooltipDataInfoType TitleType       = TooltipDataInfoType.CHANGE;
        [SerializeField]
        private string            DefaultTitle;
        [SerializeField]
        private string            RuntimeTitle;

        public TooltipDataInfoType DescriptionType       = TooltipDataInfoType.CHANGE;
        [SerializeField]
        private string             DefaultDescription;
        [SerializeField]
        private string             RuntimeDescription;

        public void SetSprite(Sprite sprite)
        {
            RuntimeSprite = sprite;
        }

        public void SetTitle(string title)
        {
            RuntimeTitle = title;
        }

        public void SetDescription(string desc)
        {
            RuntimeDescription = desc;
        }

        public TooltipDataContainer GetTooltip()
        {
            var builder = new TooltipBuilder();
            // Title and description get the builder's size 25; an empty result is removed by
            // Build, so a tooltip with no description shows only its title.
            builder.AddStringItem(GetTitle());
            builder.AddStringItem(GetDescription());

            if (SpriteType == TooltipDataInfoType.CHANGE)
            {
                if (RuntimeSprite != null)
                {
                    builder.AddImageItem(RuntimeSprite);    
                }
                else if (DefaultSprite != null)
                {
                    builder.AddImageItem(DefaultSprite);    
                }
            }
            else
            {
                // Every mode other than CHANGE adds both sprites, default first. A missing sprite
                // yields an entry with neither sprite nor name, which Build drops.
                builder.AddImageItem(DefaultSprite);    
                builder.AddImageItem(RuntimeSprite);
            }

            return builder.Build();
        }

        public string GetTitle()
        {
            if (TitleType == TooltipDataInfoType.ADD)
            {
                // This is plain concatenation with no separator, and a null part counts as empty,
                // so "Sword" plus " +1" gives "Sword +1".
                return DefaultTitle + RuntimeTitle;
            }
            
            if (!string.IsNullOrEmpty(RuntimeTitle))
            {
                return RuntimeTitle;
            }

            if (!string.IsNullOrEmpty(DefaultTitle))
            {
                return DefaultTitle;
            }

            return "";
        }

        public string GetDescription()
        {
            if (DescriptionType == TooltipDataInfoType.ADD)
            {
                return DefaultDescription + RuntimeDescription;
            }
            
            if (!string.IsNullOrEmpty(RuntimeDescription))
            {
                return RuntimeDescription;
            }

            if (!string.IsNullOrEmpty(DefaultDescription))
            {
                return DefaultDescription;
            }

            return "";
        }

        public GameObject GetGameObject()
        {
            return gameObject;
        }
    }
}
