/*
 * Declares a place with a parameterless call to fill in a line.
 */
namespace Architecture
{
    public interface IReadableLinePlace
    {
        void PopulateLine();
    }
}
