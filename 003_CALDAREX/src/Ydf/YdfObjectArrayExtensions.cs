/*
 * Linear lookup of the first element whose sin equals the given value, returning null when none
 * matches; every array element must be non-null.
 */
using CALDAREX.Collections;

namespace CALDAREX.Ydf
{
    public static class YdfObjectArrayExtensions
    {
        public static T GetBySinOrNull<T>(this T[] a, ushort sin) where T : YdfObject
        {
            int l = a.Length;
            for (int i=0;i<l;i++)
            {
                if(a[i].sin == sin)
                {
                    return a[i];
                }
            }
            return null;
        }
	}

}
