/*
 * Sequence helpers: a take-while that keeps the matching element, a null-or-empty check, and
 * reverse iteration over an IList by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Architecture
{
    public static class IEnumerableEx
    {
        public static IEnumerable<T> TakeUntilIncluding<T>(this IEnumerable<T> list, Func<T, bool> predicate)
        {
            foreach (var el in list)
            {
                // Yielded before the test, so the first matching element is included: for 1,2,3,4
                // and x == 2 the result is 1,2.
                yield return el;
                if (predicate.Invoke(el))
                {
                    break;
                }
            }
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> source)
        {
            // Count() walks the whole sequence when the source is not a collection.
            return source == null || source.Count() == 0;
        }
        
        /// <summary>
        /// A faster version of Enumerable.Reverse. Use this method if the list's underlying type implements IList.
        /// https://codereview.stackexchange.com/questions/220331/why-is-reverse-so-slow
        /// </summary>
        public static IEnumerable<T> FastReverse<T>(this IList<T> items)
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                yield return items[i];
            }
        }
    }
}
