namespace CALDAREX.Ydf {
	public static class YdfObjectArrayExtensions {
		/// <summary>
		/// Linear search that returns the first element with a matching sin. A null array yields
		/// null.
		/// </summary>
		public static T GetBySinOrNull<T>(this T[] a, ushort sin)
			where T : YdfObject {

			if( a == null )
				return null;

			int n = a.Length;

			for( int i = 0; i < n; ++i ) {
				if( a[i].sin == sin )
					return a[i];
			}

			return null;
		}
	}
}
