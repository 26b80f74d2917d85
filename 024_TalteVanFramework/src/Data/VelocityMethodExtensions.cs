/*
 * Maps each VelocityMethod value to a localized display string. It groups methods with simple
 * predicates and gives the fractional depths at which each method takes its readings.
 */
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Data
{
	public static class VelocityMethodExtensions
	{
		public static string Translate(this VelocityMethod enumValue)
		{
			switch (enumValue)
			{
				case VelocityMethod.None: return Lang.SS_Enums_VelocityMethod_None;
				case VelocityMethod.DepthOnly: return Lang.SS_Enums_VelocityMethod_DepthOnly;
				case VelocityMethod.ManualEntry: return Lang.SS_Enums_VelocityMethod_ManualEntry;
				case VelocityMethod.SixTenths: return Lang.SS_Enums_VelocityMethod_SixTenths;
				case VelocityMethod.TwoTenthsEightTenths: return Lang.SS_Enums_VelocityMethod_TwoTenthsEightTenths;
				case VelocityMethod.TwoTenthsSixTenthsEightTenths: return Lang.SS_Enums_VelocityMethod_TwoTenthsSixTenthsEightTenths;
				case VelocityMethod.FiveTenths: return Lang.SS_Enums_VelocityMethod_FiveTenths;
				case VelocityMethod.Kreps: return Lang.SS_Enums_VelocityMethod_Kreps;
				case VelocityMethod.FivePoint: return Lang.SS_Enums_VelocityMethod_FivePoint;
				case VelocityMethod.SixPoint: return Lang.SS_Enums_VelocityMethod_SixPoint;
				// VerticalVelocityCurve is shown with the MultiPoint text. Any value not listed
				// falls through to GlobalUtilities.DefaultTranslate.
				case VelocityMethod.VerticalVelocityCurve: return Lang.SS_Enums_VelocityMethod_MultiPoint;
			}
			return GlobalUtilities.DefaultTranslate(enumValue);
		}

		/// <summary>
		/// True only for SixTenths, TwoTenthsEightTenths and TwoTenthsSixTenthsEightTenths.
		/// FiveTenths, although also a single-depth method, is not included.
		/// </summary>
		public static bool IsPt2Pt6Pt8(this VelocityMethod velocityMethod)
		{
			return velocityMethod == VelocityMethod.SixTenths || velocityMethod == VelocityMethod.TwoTenthsEightTenths
			       || velocityMethod == VelocityMethod.TwoTenthsSixTenthsEightTenths;
		}

		public static bool IsKreps(this VelocityMethod velocityMethod)
		{
			return velocityMethod == VelocityMethod.Kreps;
		}

		public static bool IsFivePoint(this VelocityMethod velocityMethod)
		{
			return velocityMethod == VelocityMethod.FivePoint;
		}

		public static bool IsSixPoint(this VelocityMethod velocityMethod)
		{
			return velocityMethod == VelocityMethod.SixPoint;
		}

		public static bool IsVerticalVelocityCurve(this VelocityMethod velocityMethod)
		{
			return velocityMethod == VelocityMethod.VerticalVelocityCurve;
		}

		public static bool IsNoneOrDepthOnly(this VelocityMethod velocityMethod)
		{
			return velocityMethod == VelocityMethod.None || velocityMethod == VelocityMethod.DepthOnly;
		}

		/// <summary>
		/// Returns a new array on each call, so callers may change it. The fractions run from 0.0
		/// to 1.0 of the depth, for example 0.2 and 0.8 for TwoTenthsEightTenths.
		/// </summary>
		public static double[] GetFractionalDepthsForVelocityMethod(this VelocityMethod velocityMethod)
		{
			switch (velocityMethod)
			{
				case VelocityMethod.SixTenths:
					return new[] { 0.6 };
				case VelocityMethod.TwoTenthsEightTenths:
					return new[] { 0.2, 0.8 };
				case VelocityMethod.TwoTenthsSixTenthsEightTenths:
					return new[] { 0.2, 0.6, 0.8 };
				case VelocityMethod.FiveTenths:
					return new[] { 0.5 };
				case VelocityMethod.Kreps:
					return new[] { 0.0, 0.62 };
				case VelocityMethod.FivePoint:
					return new[] { 0.0, 0.2, 0.6, 0.8, 1.0 };
				case VelocityMethod.SixPoint:
					return new[] { 0.0, 0.2, 0.4, 0.6, 0.8, 1.0 };
				case VelocityMethod.VerticalVelocityCurve:
					// An empty array for VerticalVelocityCurve means no fixed depths. This is
					// distinct from null, which None, DepthOnly, ManualEntry and any other
					// unlisted value return.
					return new double[0];
			}
			return null;
		}
	}
}
