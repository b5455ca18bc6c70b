/*
 * Limits how many windows a layer holds: single, double or multi.
 */
namespace Architecture
{
    public enum WindowLayerSizeLimitation
    {
        SINGLE,
        DOUBLE,
        MULTI
    }
}
