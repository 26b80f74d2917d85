/*
 * Converts SurfaceConditionMethod values to localized display text, with a generic fallback for
 * other values. FromStaFile maps the UInt32 codes it is given to those values.
 */
using System;
using TalteVan.Globals.Persistence;
using TalteVan.Globals;

namespace TalteVan.Framework.Data.Stationary
{
	public static class SurfaceConditionMethodExtensions
	{
		public static String Translate(this SurfaceConditionMethod enumValue)
		{
			switch (enumValue)
			{
				case SurfaceConditionMethod.OpenWater: return Localization.Lang.Enum_Stationary_SurfaceConditionMethod_OpenWater;
				case SurfaceConditionMethod.Ice: return Localization.Lang.Enum_Stationary_SurfaceConditionMethod_Ice;
				case SurfaceConditionMethod.IceAndSlush: return Localization.Lang.Enum_Stationary_SurfaceConditionMethod_IceAndSlush;
				default: return GlobalUtilities.DefaultTranslate(enumValue);
			}
		}

		public static SurfaceConditionMethod FromStaFile(UInt32 value)
		{
			// Codes 0, 1 and 2 map to OpenWater, Ice and IceAndSlush. Any other code throws
			// NotImplementedException rather than returning a default, so callers must expect the
			// exception for unknown codes.
			switch (value)
			{
				case 0: return SurfaceConditionMethod.OpenWater;
				case 1: return SurfaceConditionMethod.Ice;
				case 2: return SurfaceConditionMethod.IceAndSlush;
				default: throw new NotImplementedException();
			}
		}
	}
}
