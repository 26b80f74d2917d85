/*
 * Stores configuration templates as files in one folder per data collection mode, each named after
 * the template plus the template extension. A reserved default name, the localized word for
 * default lowercased inside parentheses, never has a file behind it. Load builds a fresh, empty
 * data file for that name, while Save and DeleteTemplate reject it. The static constructor creates
 * every per-mode folder before any member is used, so listing never meets a missing folder.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.Framework.Utilities
{
    public static class ConfigurationTemplatesManager
    {
        public static readonly string StorageFolder = Path.Combine(GlobalConstants.ApplicationSettingsFolder, "ConfigurationTemplates");
        private static readonly string DefaultTemplate = "(" + Lang.SS_Common_Default.ToLower(CultureInfo.InvariantCulture) + ")";
        /// <summary>
        /// PutCommand checks upload names against this same value to send uploaded templates to
        /// Save.
        /// </summary>
        public static string TemplateFileExtension = ".ft_template";

        static ConfigurationTemplatesManager()
        {
            foreach (DataCollectionMode mode in GlobalUtilities.EnumGetValues<DataCollectionMode>())
            {
                GlobalUtilities.CreateFolderIfMissing(Path.Combine(StorageFolder, mode.ToString()));
            }
        }

        public static string[] GetExistingTemplates(DataCollectionMode templateType, bool includeDefaultTemplate)
        {
            // When requested, the default name comes first, followed by the stored file names
            // without their extension in default string order. Example: files b and a, with the
            // default included, give [default name, a, b].
            return (includeDefaultTemplate ? new[] { DefaultTemplate } : new string[0])
                .Concat(Directory.GetFiles(Path.Combine(StorageFolder, templateType.ToString()), "*" + TemplateFileExtension)
                .Select(f => Path.GetFileNameWithoutExtension(f))
                .OrderBy(f => f))
                .ToArray();
        }

        public static void DeleteTemplate(DataCollectionMode templateType, string name)
        {
            if (IsDefaultTemplate(name))
                throw new ArgumentException();

            GlobalUtilities.TryDeleteFile(GetFullPath(templateType, name));
        }

        /// <summary>
        /// The target folder comes from the data file's own collection mode, not from a mode the
        /// caller passes in.
        /// </summary>
        public static void Save(string name, DataFile dataFile)
        {
            if (IsDefaultTemplate(name))
                throw new ArgumentException();

            // Copy (doing this because the data file has already been created for the user when this is saved, we don't want to save that information since it may be the wrong data collection type - think of HCP and switching to another manufacturer... we don't want a mix of HCP and ADV in one file!)
            dataFile = new DataFile(dataFile.Properties.Clone(), dataFile.Configuration);

            // Clear unnecessary properties
            dataFile.Properties.Comment = null;

            dataFile.Serialize().Save(GetFullPath(dataFile.Configuration.DataCollectionMode, name));
        }

        public static DataFile Load(DataCollectionMode templateType, string name)
        {
            if (IsDefaultTemplate(name))
                return new DataFile(new DataFileProperties { }, new DataCollectionConfiguration(templateType));

            // Start and end times are reset to the current UTC time, so a loaded template does not
            // carry the times stored in its file.
            var dataFile = new DataFile(new Globals.Persistence.PropertyBag(GetFullPath(templateType, name)));
            dataFile.Properties.StartTime = DateTime.UtcNow;
            dataFile.Properties.EndTime = dataFile.Properties.StartTime;
            return dataFile;
        }

        private static string GetFullPath(DataCollectionMode templateType, string name)
        {
            return GlobalUtilities.PathCombine(StorageFolder, templateType.ToString(), name + TemplateFileExtension);
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so a name that differs only in case counts
        /// as an ordinary template.
        /// </summary>
        public static bool IsDefaultTemplate(string name)
        {
            return name == DefaultTemplate;
        }
    }
}
