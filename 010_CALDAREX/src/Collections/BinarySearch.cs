/*
 * Searches a sorted array with a caller comparer whose sign says whether the element is below or
 * above the term, returning a matching index or -1.
 */
using System;

namespace CALDAREX.Collections
{
	public class BinarySearch
	{
		public static int Search<TElement, TSearchTerm>(TElement[] array, TSearchTerm termToSearchFor, Func<TElement, TSearchTerm, int> compareFunc)
		{
			int last = array.Length - 1;
			int first = 0;

			// array must be sorted
			while (first <= last)
			{
				int middle = (last + first) / 2;

				int result = compareFunc(array[middle], termToSearchFor);
				if (result == 0)
					return middle;

				if (result < 0)
					first = middle + 1;
				else
					last = middle - 1;

			}

			return -1;
		}
	}
}
