/*
 * Moves an item within a list; newIndex counts positions after the removal, so moving 0 to 2 in
 * [a, b, c] gives [b, c, a].
 */
using System.Collections.Generic;

namespace Utilities
{
    public static class ListExtensions
    {
        public static void Move<T>(this IList<T> list, int oldIndex, int newIndex)
        {
            T item = list[oldIndex];
            list.RemoveAt(oldIndex);
            try
            {
                list.Insert(newIndex, item);
            }
            catch
            {
                // Puts the item back at its old place before rethrowing, so a bad newIndex leaves
                // the list as it was.
                list.Insert(oldIndex, item);
                throw;
            }
        }
    }
}
