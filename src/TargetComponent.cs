/*
 * Selects which transform component is targeted: local position or local scale.
 */
namespace Architecture
{
    public enum TargetComponent
    {
        LocalPosition,
        LocalScale
    }
}
