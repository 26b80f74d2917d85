using CALDAREX;
using CALDAREX.Collections;
using CALDAREX.Peldetro;

namespace CALDAREX.Ydf {
	public static class YdfFieldInfoArrayExtensions {

		/// <summary>
		/// Sample Size in bits
		/// </summary>
		/// <param name="fields">The fields.</param>
		/// <returns></returns>
		public static int SampleSizeInBits(this YdfFieldInfo[] fields) {
			int n = fields.Length;
			int totalByteSize = 0;

			for( int i = 0; i < n; ++i ) {
				YdfFieldInfo field = fields[i];

				// Adds bits, not bytes, despite the variable name. A 12-bit field with 3 elements
				// contributes 36.
				totalByteSize += ( field.BitCount * field.ElementCount );
			}

			return totalByteSize;
		}

		/// <summary>
		/// Sample Size in bytes
		/// </summary>
		/// <param name="fields">The fields.</param>
		/// <returns></returns>
		public static int SampleSizeInBytes(this YdfFieldInfo[] fields) {
			int n = fields.Length;
			int totalBitSize = 0;

			for( int i = 0; i < n; ++i ) {
				YdfFieldInfo field = fields[i];

				totalBitSize += ( field.BitCount * field.ElementCount );
			}

			// The total must be a whole number of bytes. For example, 36 bits throws, while 40
			// bits gives 5.
			if( ( totalBitSize & 7 ) != 0 )
				throw new C4Exception(ErrorCode.Ydf_InvalidFormat);

			return totalBitSize >> 3;
		}
	}
}
