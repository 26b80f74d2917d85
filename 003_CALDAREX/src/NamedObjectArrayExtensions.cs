/*
 * Case-insensitive linear lookups by name over NamedObject arrays. Each returns the first match in
 * array order, and they differ only when nothing matches: null, KeyNotFoundException, or -1.
 */
using System.Collections.Generic;

namespace CALDAREX
{
	public static class NamedObjectArrayExtensions
	{
        /// <summary>
        /// string.Compare with ignoreCase true follows the current culture's comparison rules.
        /// </summary>
        public static T GetByNameOrNull<T>(this T[] a, string name) where T : NamedObject
        {
            int count = a.Length;

            for (int i = 0; i < count; i++)
            {
                if (string.Compare(a[i].name, name, true) == 0)
                {
                    return a[i];
                }
            }
            return null;
        }
        public static T GetByName<T>(this T[] a, string name) where T : NamedObject
		{
			int count = a.Length;

			for (int i = 0; i < count; i++)
			{
				if (string.Compare(a[i].name, name, true) == 0)
				{
					return a[i];
				}
			}
            throw new KeyNotFoundException();
        }
        public static int IndexOfName<T>(this T[] a, string name) where T : NamedObject
        {
            int count = a.Length;

            for (int i = 0; i < count; i++)
            {
                if (string.Compare(a[i].name, name, true) == 0)
                {
                    return i;
                }
            }
            return -1;
        }
	}
}
