/*
 * Null-or-empty checks for sequences: a non-generic form for plain IEnumerable and a generic form
 * using LINQ Any.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace WpfMvvmCore.Behaviours.DragDropBehaviour.Utilities
{
    internal static class EnumerableExtensions
    {
        public static bool IsNullOrEmpty (this IEnumerable lst)
        {
            if (lst == null)
            {
                return true;
            }
            // A single MoveNext call suffices: false means no first element exists.
            return lst.GetEnumerator().MoveNext() == false;
        }

        public static bool IsNullOrEmpty<T>(this IEnumerable<T> lst)
        {
            if (lst == null)
            {
                return true;
            }
            return lst.Any() == false;
        }
    }
}
