/*
 * Three layer priorities; as enum values Bot is 0, Mid 1 and Top 2, so numeric comparisons follow
 * the declaration order.
 */
namespace Architecture
{
    public enum LayerPriority
    {
        Bot,
        Mid,
        Top,
    }
}
