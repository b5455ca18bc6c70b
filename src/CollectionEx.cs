/*
 * Extension that reports whether a non-generic collection holds at least one element of type T.
 */
using System.Collections;
using System.Linq;

namespace Architecture
{
    public static class CollectionEx
    {
        public static bool ContainsType<T>(this ICollection collection)
        {
            return collection.OfType<T>().Any();
        }
    }
}
