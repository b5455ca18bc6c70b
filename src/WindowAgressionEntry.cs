/*
 * Three ways a window enters the layer stack, named by their layer rules.
 */
namespace Architecture
{
    public enum WindowAgressionEntry
    {
        JOIN_CURRENT_OR_NEW_LAYER,
        NEW_LAYER,
        POP_LAYER_STACK_OR_CREATE_LAYER
    }
}
