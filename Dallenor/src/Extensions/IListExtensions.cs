using System.Collections.Generic;

namespace Dallenor.Extensions
{
    public static class IListExtensions
    {
        /// <summary>
        /// Tells where an element lies against the sought position: negative before it, positive
        /// after it, 0 at it.
        /// </summary>
        public delegate int Comparator<T>(T element);

        /// <summary>
        /// Searches a list sorted for the comparator. Returns the index of a matching element, or
        /// -(insertion point + 1) when none matches, like Java's Collections.binarySearch.
        /// </summary>
        public static int BinarySearch<T>(this IList<T> list, Comparator<T> comparator)
        {
            int low = 0;
            int high = list.Count - 1;
            while (low <= high)
            {
                int mid = (low + high) / 2;
                int c = comparator(list[mid]);
                if (c < 0)
                {
                    low = mid + 1;
                }
                else if (c > 0)
                {
                    high = mid - 1;
                }
                else
                {
                    return mid;
                }
            }
            return -(low + 1);
        }
    }
}
