/*
 * Extension methods for DepthReference that give a localized name, map to the calculations
 * library's DepthReference, and decode a RIV-file byte. VerticalBeam and BottomTrack are handled.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
	public static class DepthReferenceExtensions
    {
		public static string Translate(this DepthReference enumValue)
		{
    		switch (enumValue)
    		{
	    		case DepthReference.VerticalBeam:
		    		return Lang.Enum_DepthReference_VerticalBeam;

				case DepthReference.BottomTrack:
					return Lang.Enum_DepthReference_BottomTrack;

			    default:
				    return ((System.Enum)enumValue).DefaultTranslate();
		    }
		}

		/// <summary>
		/// Any value other than VerticalBeam or BottomTrack throws NotImplementedException.
		/// </summary>
		public static TalteVan.Framework.Calculations.DepthReference ToCalculationsType(this DepthReference enumValue)
		{
			switch (enumValue)
			{
				case DepthReference.VerticalBeam:
					return TalteVan.Framework.Calculations.DepthReference.VerticalBeam;
				
				case DepthReference.BottomTrack:
					return TalteVan.Framework.Calculations.DepthReference.BottomTrack;

				default:
					throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Byte 0 is VerticalBeam and 1 is BottomTrack. Any other byte throws.
		/// </summary>
		public static DepthReference FromRivFile(byte value)
		{
			switch (value)
			{
				case 0:
					return DepthReference.VerticalBeam;
				
				case 1:
					return DepthReference.BottomTrack;

				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
