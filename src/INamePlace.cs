/*
 * Declares a place that can be filled with a name string or hide it.
 */
namespace Architecture
{
    public interface INamePlace
    {
        void PopulateName(string name);
        void HideName();
    }
}
