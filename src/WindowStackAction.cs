/*
 * Stack action for a window: none, or close the other windows.
 */
namespace Architecture
{
    public enum WindowStackAction
    {
        NONE,
        CLOSE_OTHER
    }
}
