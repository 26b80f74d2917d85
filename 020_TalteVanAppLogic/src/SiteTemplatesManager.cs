/*
 * Keeps site templates as files named after the template plus the process's extension, in a folder
 * per data collection process under the user data folder, and lists, loads, saves, deletes and
 * renames them by name. The name "Default", compared case-insensitively, is reserved. It is left
 * out of folder listings and loads as the process's blank setup, and CheckNotDefault makes save,
 * delete and rename throw an IOException for it. Loading by name reads a PropertyBag from the
 * template's path and then dispatches on the process to the matching Deserialize.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;

namespace TalteVan.AppLogic
{
    /// <summary>
    /// Site templates (the setup a new data collection starts from) are kept one file per template
    /// in a folder per data collection process. The default template is built in and cannot be
    /// saved, renamed or deleted.
    /// </summary>
    public static class SiteTemplatesManager
    {
        private const string DefaultTemplateName = "Default";

        public static string GetDefaultTemplateName() => DefaultTemplateName;

        /// <summary>
        /// The folder name comes from the enum's ToString, so each process has its own subfolder of
        /// "SiteTemplates".
        /// </summary>
        public static string GetSiteTemplateFolder(DataCollectionProcess process) =>
            PortableIO.PathCombine(PlatformUtilities.GetUserDataFolder(), "SiteTemplates", process.ToString());

        /// <summary>
        /// Names sorted alphabetically; the default template is listed first when asked for.
        /// </summary>
        public static IList<string> GetSiteTemplates(DataCollectionProcess process, bool includeDefaultTemplate)
        {
            var folder = GetSiteTemplateFolder(process);
            // A missing folder yields an empty list rather than an error. A file that happens to
            // be named "default" is dropped so that the built-in entry never appears twice, and
            // the sort ignores case.
            var names = PortableIO.DirectoryExists(folder)
                ? PortableIO.DirectoryGetFiles(folder, "*" + process.GetSiteTemplateFileExtension()).Select(Path.GetFileNameWithoutExtension)
                    .Where(n => !n.Equals(DefaultTemplateName, StringComparison.CurrentCultureIgnoreCase))
                    .OrderBy(n => n, StringComparer.CurrentCultureIgnoreCase).ToList()
                : new List<string>();
            // The built-in entry is inserted at index 0, after sorting, so it always comes first.
            if (includeDefaultTemplate)
                names.Insert(0, DefaultTemplateName);
            return names;
        }

        public static ISiteTemplate LoadSiteTemplate(DataCollectionProcess process, string name)
        {
            // Any process other than MovingBoat gets the stationary blank setup here, without
            // going through the switch below.
            if (name.Equals(DefaultTemplateName, StringComparison.CurrentCultureIgnoreCase))
                return process == DataCollectionProcess.MovingBoat ? (ISiteTemplate)TransectSetup.Blank : StationarySetup.Blank;
            return LoadSiteTemplate(process, new PropertyBag(GetSiteTemplatePath(process, name)));
        }

        public static ISiteTemplate LoadSiteTemplate(DataCollectionProcess process, PropertyBag propertyBag)
        {
            switch (process)
            {
                case DataCollectionProcess.MovingBoat:
                    return TransectSetup.Deserialize(propertyBag);
                case DataCollectionProcess.Stationary:
                    return StationarySetup.Deserialize(propertyBag);
                default:
                    // Only MovingBoat and Stationary have a deserializer; any other process value
                    // throws.
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// The cast holds because the MovingBoat process returns either TransectSetup.Blank or
        /// TransectSetup.Deserialize.
        /// </summary>
        public static TransectSetup LoadMovingBoatTemplate(string name) =>
            (TransectSetup)LoadSiteTemplate(DataCollectionProcess.MovingBoat, name);

        public static void SaveSiteTemplate(DataCollectionProcess process, string name, ISiteTemplate template)
        {
            CheckNotDefault(name);
            // The folder may not exist yet when the first template of a process is saved.
            PortableIO.CreateDirectoryIfMissing(GetSiteTemplateFolder(process));
            template.Serialize().Save(GetSiteTemplatePath(process, name));
        }

        public static void DeleteSiteTemplate(DataCollectionProcess process, string name)
        {
            CheckNotDefault(name);
            PortableIO.FileDelete(GetSiteTemplatePath(process, name));
        }

        public static void RenameSiteTemplate(DataCollectionProcess process, string name, string newName)
        {
            CheckNotDefault(name);
            // The target name is checked as well, so a rename cannot replace or shadow the
            // built-in template.
            CheckNotDefault(newName);
            PortableIO.FileMove(GetSiteTemplatePath(process, name), GetSiteTemplatePath(process, newName), false, false);
        }

        private static string GetSiteTemplatePath(DataCollectionProcess process, string name) =>
            PortableIO.PathCombine(GetSiteTemplateFolder(process), name + process.GetSiteTemplateFileExtension());

        private static void CheckNotDefault(string name)
        {
            // The same case-insensitive comparison as the listing and loading code, so "DEFAULT"
            // is rejected too.
            if (name.Equals(DefaultTemplateName, StringComparison.CurrentCultureIgnoreCase))
                throw new IOException("The default template cannot be changed");
        }
    }
}
