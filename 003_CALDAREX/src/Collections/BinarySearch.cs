/*
 * Generic binary search over an array sorted by compareFunc, which must return a negative value
 * when the element sorts before the term. It returns the index of a matching element, or -1 when
 * there is none.
 */
using System;

namespace CALDAREX.Collections
{
    public class BinarySearch
    {
        public static int Search<T, TTerm>(T[] array, TTerm searchFor, Func<T, TTerm, int> compareFunc)
        {
            int right = array.Length - 1;
            int left = 0;

            while (left <= right)
            {
                int middle = (right + left) / 2;
                int comp = compareFunc.Invoke(array[middle], searchFor);
                if (comp == 0)
                    return middle;

                if (comp < 0) left = middle + 1;
                else right = middle - 1;
            }

            return (-1);
        }

    }
}
