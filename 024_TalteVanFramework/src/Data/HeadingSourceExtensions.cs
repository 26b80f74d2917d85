/*
 * Extension methods for HeadingSource that give a localized name, map to the calculations
 * library's HeadingSource, and decode a RIV-file byte.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
	public static class HeadingSourceExtensions
    {
		public static string Translate(this HeadingSource enumValue)
		{
    		switch (enumValue)
    		{
	    		case HeadingSource.InternalCompass:
		    		return Lang.Enum_HeadingSource_InternalCompass;

		    	case HeadingSource.GpsCompass:
		    		return Lang.Enum_HeadingSource_GpsCompass;

			    default:
				    return ((System.Enum)enumValue).DefaultTranslate();
		    }
		}

		public static TalteVan.Framework.Calculations.HeadingSource ToCalculationsType(this HeadingSource enumValue)
		{
			switch (enumValue)
			{
				case HeadingSource.InternalCompass:
					return TalteVan. Framework.Calculations.HeadingSource.InternalCompass;
				
				case HeadingSource.GpsCompass:
					// The GPS compass maps to the calculations value named Hdt.
					return TalteVan.Framework.Calculations.HeadingSource.Hdt;

				default:
					throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Bytes 0 and 1 both mean InternalCompass and 2 means GpsCompass. Any other byte throws.
		/// </summary>
		public static HeadingSource FromRivFile(byte value)
		{
			switch (value)
			{
				case 0:
				case 1:
					return HeadingSource.InternalCompass;
				
				case 2:
					return HeadingSource.GpsCompass;

				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
