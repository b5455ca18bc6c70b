/*
 * Declares a factory that returns a T built from an object name string.
 */
namespace Architecture
{
    public interface IObjectInstantiator<T>
    {
        T InstantiateObject(string objectName);
    }
}
