/*
 * Two kinds of tooltip data info: change or add.
 */
namespace Architecture
{
    public enum TooltipDataInfoType
    {
        CHANGE,
        ADD
    }
}
