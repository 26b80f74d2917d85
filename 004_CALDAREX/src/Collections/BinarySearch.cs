/*
 * Binary search over an array sorted in the order compareFunc defines; returns the index of an
 * element that compares equal to the search term, or -1 when none does or the array is empty.
 */
using System;

namespace CALDAREX.Collections
{
    public class BinarySearch
    {
        public static int Search<T,TTerm>(T[]array, TTerm searchFor, Func<T,TTerm,int> compareFunc)
        {
            int high = array.Length - 1;
            int low = 0;
            while (low <= high)
            {
                int mid = (high + low) / 2;
                int comr = compareFunc(array[mid], searchFor);
                if (comr == 0) return mid; 
                // A negative result means the middle element sorts before the term, so the search
                // continues in the upper half.
                if (comr < 0)
                    low = mid + 1;
                else
                    high = mid - 1;
            }
            return -1;// not found;
        }
    }
}
