/*
 * The out modifier lets a holder of a derived type stand in for a holder of a base type.
 */
namespace Architecture
{
    public interface IReferenceHolder<out T>
    {
        T GetReference();
    }
}
