/*
 * Declares an object that can report a string identifier.
 */
namespace Architecture
{
    public interface IId
    {
        string GetID();
    }
}
