/*
 * Extension methods for the CoordinateSystem enum. They give a localized display name, map to the
 * calculations library's CoordinateSystem, and decode a RIV-file byte. Beam, Xyz and Enu are
 * handled by all three methods.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
	public static class CoordinateSystemExtensions
    {
		/// <summary>
		/// Values without a dedicated string fall back to DefaultTranslate instead of throwing.
		/// </summary>
		public static string Translate(this CoordinateSystem enumValue)
		{
    		switch (enumValue)
    		{
	    		case CoordinateSystem.Beam:
		    		return Lang.Enum_CoordinateSystem_Beam;

			    case CoordinateSystem.Xyz:
				    return Lang.Enum_CoordinateSystem_Xyz;

				case CoordinateSystem.Enu:
					return Lang.Enum_CoordinateSystem_Enu;
			    
			    default:
				    return ((System.Enum)enumValue).DefaultTranslate();
		    }
		}

		/// <summary>
		/// Any value other than Beam, Xyz or Enu throws NotImplementedException.
		/// </summary>
		public static TalteVan.Framework.Calculations.CoordinateSystem ToCalculationsType(this CoordinateSystem enumValue)
		{
			switch (enumValue)
			{
				case CoordinateSystem.Beam:
					return TalteVan.Framework.Calculations.CoordinateSystem.Beam;
				
				case CoordinateSystem.Xyz:
					return TalteVan.Framework.Calculations.CoordinateSystem.Xyz;
				
				case CoordinateSystem.Enu:
					return TalteVan. Framework.Calculations.CoordinateSystem.Enu;

				default:
					throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Byte codes 0, 1 and 2 map to Beam, Xyz and Enu. Any other byte throws.
		/// </summary>
		public static CoordinateSystem FromRivFile(byte value)
		{
			switch (value)
			{
				case 0:
					return CoordinateSystem.Beam;
				
				case 1:
					return CoordinateSystem.Xyz;
				
				case 2:
					return CoordinateSystem.Enu;

				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
