/*
 * Extension methods that turn a StationType into display text and classify it. The five known
 * values map to localized strings, with a generic fallback for any other value. Two predicates
 * test for the left or right bank, one of them also accepting the island edge, and GetOtherBank
 * swaps one bank for the other.
 */
using System;
using TalteVan.Globals.Persistence;
using TalteVan.Globals;

namespace TalteVan.Framework.Data.Stationary
{
	public static class StationTypeExtensions
	{
		public static String Translate(this StationType enumValue)
		{
			switch (enumValue)
			{
				case StationType.OpenWater: return Localization.Lang.Stationary_Enums_StationType_OpenWater;
				case StationType.Ice: return Localization.Lang.Stationary_Enums_StationType_Ice;
				case StationType.IslandEdge: return Localization.Lang.Stationary_Enums_StationType_IslandEdge;
				case StationType.LeftBank: return Localization.Lang.Stationary_Enums_StationType_LeftBank;
				case StationType.RightBank: return Localization.Lang.Stationary_Enums_StationType_RightBank;
				default: return GlobalUtilities.DefaultTranslate(enumValue);
			}
		}

		public static bool IsBank(this StationType enumValue)
		{
			return enumValue == StationType.LeftBank || enumValue == StationType.RightBank;
		}

		public static bool IsBankOrIsland(this StationType enumValue)
		{
			return enumValue == StationType.LeftBank || enumValue == StationType.RightBank || enumValue == StationType.IslandEdge;
		}

		public static StationType GetOtherBank(this StationType enumValue)
		{
			// Only LeftBank and RightBank have an opposite. Every other value throws here instead
			// of reaching the ternary below, which would otherwise return LeftBank for it.
			if (!IsBank(enumValue))
				throw new ArgumentException("Not a bank");
			return (enumValue == StationType.LeftBank) ? StationType.RightBank : StationType.LeftBank;
		}
	}
}
