/*
 * Chooses between two raycast sources: physics or the event system.
 */
namespace Architecture
{
    public enum RaycastType
    {
        PHYSICS,
        EVENT_SYSTEM
    }
}
