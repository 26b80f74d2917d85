namespace CALDAREX.Ydf {
    public static class YdfObjectArrayExtensions {
        /// <summary>
        /// Linear search that returns the first element with a matching sin, or default when none
        /// matches.
        /// </summary>
        public static T GetBySinOrNull<T>(this T[] a, ushort sin) where T : IYdfObject {
            for (int n = a.Length, i = 0; i < n; i++) {
                if (a[i].Sin == sin) {
                    return a[i];
                }
            }
            return default;
        }

        public static int IndexOfSin<T>(this T[] a, ushort sin) where T : IYdfObject {
            for (int n = a.Length, i = 0; i < n; i++) {
                if (a[i].Sin == sin) {
                    return i;
                }
            }
            return -1;
        }
    }
}
