using System;
using System.Globalization;
using System.IO;
using System.Text;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Export
{
	/// <summary>Static combined export text helper class.</summary>
	public static class ExportText
	{
		/// <summary>Export date/time format. Example 2012-05-21 13:26:12.</summary>
		public const string DateTimeFormat = "yyyy-MM-dd HH:mm:ss"; // ex: 2012-05-21 13:26:12

		/// <summary>Export time format. Example 13:26:12.</summary>
		public const string TimeFormat = "HH:mm:ss"; // ex: 13:26:12

		/// <summary>Get a separator of the correct format (localized or not).</summary>
		/// <param name="localize">True if should use the current culture list separator.</param>
		/// <returns>Separator.</returns>
		public static string GetSeparator(bool localize)
		{
			if (!localize)
			{
				// Without localization, a comma is used so files parse the same way in every
				// culture.
				return ",";
			}
			// Some cultures use ";" as the list separator, for example where the comma is the
			// decimal mark.
			return CultureInfo.CurrentCulture.TextInfo.ListSeparator;
		}

		/// <summary>Get the additional software build string to attach a software version (conditionally localized).</summary>
		/// <param name="localize">True to localize.</param>
		/// <returns>String, ex: "Desktop_Software_Build_Version,2.0".</returns>
		public static string GetSoftwareBuildString(bool localize)
		{
			string software = localize
					? Lang.PC_Export_Desktop_Software_Build_Version
					: "Desktop_Software_Build_Version";
			// The separator before the version is never localized, whatever the localize flag
			// says. The result is, for example, "Desktop_Software_Build_Version,2.0".
			software = software + ExportText.GetSeparator(false) + "2.0";
			return software;
		}

		/// <summary>Potentially write a result file (common exceptions are ignored).</summary>
		/// <param name="outputFileName">Full path output file name.</param>
		/// <param name="result">Text to write.</param>
		public static void WriteFileIfWritable(string outputFileName, StringBuilder result)
		{
			// Attempt to write .txt file
			try
			{
				if (!string.IsNullOrEmpty(outputFileName))
				{
					// If the directory exists
					var folder = Path.GetDirectoryName(outputFileName);
					// A relative name with no folder part or a missing folder is skipped; the
					// method never creates directories.
					if (!string.IsNullOrEmpty(folder) && Directory.Exists(folder))
					{
						// Write txt file if does not exist or is not read-only
						if (!File.Exists(outputFileName)
							|| (File.GetAttributes(outputFileName) & FileAttributes.ReadOnly) != FileAttributes.ReadOnly)
						{
							// Existing files are overwritten, not appended to.
							File.WriteAllText(outputFileName, result.ToString(), Encoding.UTF8);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Some things it's OK to ignore. For example external storage might fail on some devices or in some test scenarios.
				if (!GlobalUtilities.IsCommonException(ex))
				{
					throw;
				}
			}
		}
	}
}
