/*
 * Builds the About dialog's version label once, from the executing assembly's version, and exposes
 * it read-only.
 */
namespace Talrarel.Ctd.Dialogs.About
{
    using System;
    using System.Globalization;
    using Globals.Localization;
    using System.Reflection;
    
    public class AboutDialogModel
    {
        private readonly string _versionText;

        public AboutDialogModel()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // The build number counts days after the base date: build 0 gives that date itself,
            // build 7 one week later.
            var releaseDateTime = new System.DateTime(2000, 1, 1).AddDays((double) version.Build);
            _versionText = "v" + version.Major + "." + version.Minor + " " + Lang.Dialogs_About_VersionFrom + " " + releaseDateTime.ToString("d", CultureInfo.CurrentCulture);
        }

        public string VersionText
        {
            get { return _versionText; }
        }
    }
}
