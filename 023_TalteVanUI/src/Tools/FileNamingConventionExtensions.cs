/*
 * Turns a file-naming choice into either a localized label or a concrete base file name built from
 * the data file's site name or site number and the current local time. Translate maps each value
 * to its text and uses DefaultTranslate for anything else. GetFileName assembles the parts in the
 * chosen order, then replaces dots and alters reserved-name prefixes so the result can be used as
 * a file name on the device.
 */
using System;
using System.Globalization;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Globals;
using Lang = TalteVan.Localization.Lang;


namespace TalteVan.UI.Tools
{
	public static class FileNamingConventionExtensions
	{
		public static string Translate(this FileNamingConvention enumValue)
		{
			switch (enumValue)
			{
				case FileNamingConvention.SiteName:
					return Lang.HH_Enums_FileNamingConvention_SiteName;

				case FileNamingConvention.SiteNameDate:
					return Lang.HH_Enums_FileNamingConvention_SiteNameDate;

				case FileNamingConvention.SiteNameDateTime:
					return Lang.HH_Enums_FileNamingConvention_SiteNameDateTime;

				case FileNamingConvention.DateSiteName:
					return Lang.HH_Enums_FileNamingConvention_DateSiteName;

				case FileNamingConvention.DateTimeSiteName:
					return Lang.HH_Enums_FileNamingConvention_DateTimeSiteName;

				case FileNamingConvention.SiteNumber:
					return Lang.HH_Enums_FileNamingConvention_SiteNumber;

				case FileNamingConvention.SiteNumberDate:
					return Lang.HH_Enums_FileNamingConvention_SiteNumberDate;

				case FileNamingConvention.SiteNumberDateTime:
					return Lang.HH_Enums_FileNamingConvention_SiteNumberDateTime;

				case FileNamingConvention.DateSiteNumber:
					return Lang.HH_Enums_FileNamingConvention_DateSiteNumber;

				case FileNamingConvention.DateTimeSiteNumber:
					return Lang.HH_Enums_FileNamingConvention_DateTimeSiteNumber;

				default:
					return enumValue.DefaultTranslate();
			}
		}

		public static string GetFileName(this FileNamingConvention enumValue, DataFile dataFile)
		{
			string result;

			// Blank or whitespace-only site fields become "---"; any other value is trimmed.
			string siteName   = (GlobalUtilities.StringIsNullOrWhiteSpace(dataFile.Properties.SiteName)   ? "---" : dataFile.Properties.SiteName.Trim());
			string siteNumber = (GlobalUtilities.StringIsNullOrWhiteSpace(dataFile.Properties.SiteNumber) ? "---" : dataFile.Properties.SiteNumber.Trim());
			
			// A single clock reading feeds both formats, so the date and date-time parts always
			// agree, and invariant formatting keeps the digits and separators independent of the
			// device culture.
			DateTime localNow = UIUtilities.UtcToLocalTime(DateTime.UtcNow);

			string date = localNow.ToString ("yyyyMMdd",        DateTimeFormatInfo.InvariantInfo);
			string more = localNow.ToString ("yyyyMMdd-HHmmss", DateTimeFormatInfo.InvariantInfo);
			
			switch (enumValue)
			{
				case FileNamingConvention.SiteName:           result = siteName;          break;
				// For site name "River.A" this gives "River.A_yyyyMMdd", which the dot replacement
				// below turns into "River_A_yyyyMMdd".
				case FileNamingConvention.SiteNameDate:       result = siteName + "_" + date; break;
				case FileNamingConvention.SiteNameDateTime:   result = siteName + "_" + more; break;
				case FileNamingConvention.DateSiteName:       result = date + "_" + siteName; break;
				case FileNamingConvention.DateTimeSiteName:   result = more + "_" + siteName; break;

				case FileNamingConvention.SiteNumber:           result = siteNumber;          break;
				case FileNamingConvention.SiteNumberDate:       result = siteNumber + "_" + date; break;
				case FileNamingConvention.SiteNumberDateTime:   result = siteNumber + "_" + more; break;
				case FileNamingConvention.DateSiteNumber:       result = date + "_" + siteNumber; break;
				case FileNamingConvention.DateTimeSiteNumber:   result = more + "_" + siteNumber; break;

				default:
					// Unlisted conventions fall back to the timestamp alone, in the same shape as
					// more.
					result = localNow.ToString("yyyyMMdd-HHmmss", DateTimeFormatInfo.InvariantInfo);
					break;
			}

			// dot names are weird with RapidCE, so replace dots with underscores
			result = result.Replace(".", "_");

			// reserved device file names must not be used as file names
			// solution: if the file name begins with one of these names, insert under ("_")
			// after second character. ex: com1_lolnames.dat -> co_m1_lolnames.dat
			if (GlobalUtilities.GetReservedFileNames().Any(n => result.StartsWith(n, StringComparison.OrdinalIgnoreCase)))
			{
				// StartsWith ignores case, so "COM1..." and "com1..." both get the underscore, and
				// because dots are replaced first, the check sees the final name.
				result = result.Insert(2, @"_");
			}

			return result;
		}
	}
}
