/*
 * Extension methods for ExtrapolationMethod: a localized name, a mapping to ProfileExtrapolation's
 * extrapolation type, and decoders for DIS and RIV file codes. Both decoders read code 3 as
 * PowerFit, so neither of them ever yields NoSlip.
 */
using TalteVan.Framework.Calculations;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
	public static class ExtrapolationMethodExtensions
    {
		/// <summary>
		/// Values without a dedicated string fall back to DefaultTranslate instead of throwing.
		/// </summary>
		public static string Translate(this ExtrapolationMethod enumValue)
		{
			switch (enumValue)
			{
				case ExtrapolationMethod.Constant:
					return Lang.Enum_ExtrapolationMethod_Constant;

				case ExtrapolationMethod.PowerFit:
					return Lang.Enum_ExtrapolationMethod_PowerFit;
				
				case ExtrapolationMethod.ThreePointSlope:
					return Lang.Enum_ExtrapolationMethod_ThreePointSlope;

				case ExtrapolationMethod.NoSlip:
					return Lang.Enum_ExtrapolationMethod_NoSlip;

				default:
					return ((System.Enum) enumValue).DefaultTranslate();
			}
		}

		/// <summary>
		/// NoSlip has no type of its own here and is calculated as PowerFit. Any value outside the
		/// four listed cases throws.
		/// </summary>
		public static ProfileExtrapolation.ExtrapolationType ToExtrapolationType(this ExtrapolationMethod enumValue)
		{
    		switch (enumValue)
    		{
	    		case ExtrapolationMethod.Constant: 
		    		return ProfileExtrapolation.ExtrapolationType.Constant;
				case ExtrapolationMethod.PowerFit: 
		    		return ProfileExtrapolation.ExtrapolationType.PowerFit;
				case ExtrapolationMethod.ThreePointSlope: 
		    		return ProfileExtrapolation.ExtrapolationType.ThreePointSlope;
				case ExtrapolationMethod.NoSlip: 
		    		return ProfileExtrapolation.ExtrapolationType.PowerFit;
				default: 
		    		throw new System.NotImplementedException();
		    }
		}

		/// <summary>
		/// Codes 0 to 2 map to Constant, PowerFit and ThreePointSlope, and code 3 also maps to
		/// PowerFit. Any larger value throws.
		/// </summary>
		public static ExtrapolationMethod FromDisFile(uint value)
		{
			switch (value)
			{
				case 0:
					return ExtrapolationMethod.Constant;
				
				case 1:
					return ExtrapolationMethod.PowerFit;
				
				case 2:
					return ExtrapolationMethod.ThreePointSlope;
				
				case 3:
					return ExtrapolationMethod.PowerFit;
				
				default:
					throw new System.NotImplementedException();
			}
		}

		/// <summary>
		/// Same code table as FromDisFile, but it takes a byte.
		/// </summary>
		public static ExtrapolationMethod FromRivFile(byte value)
		{
			switch (value)
			{
				case 0:
					return ExtrapolationMethod.Constant;
				
				case 1:
					return ExtrapolationMethod.PowerFit;
				
				case 2:
					return ExtrapolationMethod.ThreePointSlope;
				
				case 3:
					return ExtrapolationMethod.PowerFit;
				
				default:
					throw new System.NotImplementedException();
			}
		}
	}
}
