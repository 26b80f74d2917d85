using System;
using TalteVan.Framework;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.UI.Appearance;
using TalteVan.UI.Controls;
using TalteVan.UI.Core;

namespace TalteVan.UI.Tools
{
	/// <summary>
	/// Helper class to translate enums
	/// </summary>
	public static class EnumTranslator
	{
		#region Public Methods
		/// <summary>
		/// Translate an enum based on the translations of the app constants
		/// </summary>
		/// <param name="value">The enum to translate. The enum must not be null</param>
		/// <returns>The translated description for the enum. If the enum does not have a valid translation
		/// then the enum name will be returned in PascalCase with spaces separating words</returns>
		/// <exception cref="ArgumentException">Thrown if the value is not an enum</exception>
		public static string Translate(object value)
		{
			// Null fails this check too, so null also throws ArgumentException.
			if (!(value is Enum))
			{
				throw new ArgumentException();
			}

			// Each known enum type uses its own Translate extension; a new enum needs a branch
			// here or it falls through to the generic name.
			if (value is ThemeKind)
			{
				return ((ThemeKind)value).Translate();
			}
			if (value is UnitType)
			{
				return ((UnitType)value).Translate();
			}
			if (value is WadingRod)
			{
				return ((WadingRod)value).Translate();
			}
			if (value is FileNamingConvention)
			{
				return ((FileNamingConvention)value).Translate();
			}
			if (value is DataFoldersOrganization)
			{
				return ((DataFoldersOrganization)value).Translate();
			}
			if (value is GpsMode)
			{
				return ((GpsMode)value).Translate();
			}
			if (value is DataCollectionMode)
			{
				return ((DataCollectionMode)value).Translate();
			}
			if (value is DischargeEquation)
			{
				return ((DischargeEquation)value).Translate();
			}
			if (value is DischargeUncertainty)
			{
				return ((DischargeUncertainty)value).Translate();
			}
			if (value is DischargeReference)
			{
				return ((DischargeReference)value).Translate();
			}
			if (value is VelocityMethod)
			{
				return ((VelocityMethod)value).Translate();
			}
			if (value is StationType)
			{
				return ((StationType)value).Translate();
			}
			if (value is DischargeStationsControlChartType)
			{
				return ((DischargeStationsControlChartType)value).Translate();
			}
			if (value is BoundaryAvoidanceStatus)
			{
				return ((BoundaryAvoidanceStatus)value).Translate();
			}
			if (value is BeeperUsage)
			{
				return ((BeeperUsage)value).Translate();
			}
			// Fallback for enums without a translation, e.g. a value named "FooBar" gives "Foo
			// Bar".
			return GlobalUtilities.ConvertPascalCaseToStringWithSpaces(value.ToString());
		}
		#endregion
	}
}
