using System;
using System.IO;
using TalteVan.Framework.FlowTracker1.ReadExported;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.UI.Views.FlowTracker1Import
{
    public partial class FlowTracker1ImportDialogModel
    {
        /// <summary>
        /// Imports one FlowTracker1 file (the .wad and the .dat/.sum/.ctl/.dis exported beside it)
        /// into a .ft file beside it, once per chosen engine: the FlowTracker1 engine keeps the
        /// recorded results, the FlowTracker2 engine computes them again from the samples. An
        /// existing .ft file is kept unless overwriting is chosen. Each outcome is logged, newest
        /// first.
        /// </summary>
        public void ProcessFile(string wadPath)
        {
            if (UseFlowTracker1Engine)
                ImportWith(wadPath, "_FT1", path => new Ft1ImportAsIs(path, UtcOffsetHours));
            if (UseFlowTracker2Engine)
                ImportWith(wadPath, "_FT2", path => new Ft1ImportRecalculated(path, UtcOffsetHours));
        }

        private void ImportWith(string wadPath, string suffix, Func<string, Ft1Import> import)
        {
            string ftPath = Path.Combine(Path.GetDirectoryName(wadPath), Path.GetFileNameWithoutExtension(wadPath) + suffix + ".ft");
            string message;
            try
            {
                if (File.Exists(ftPath) && !OverwriteExistingFiles)
                {
                    message = Path.GetFileName(ftPath) + ": " + Lang.SS_Enums_DownloadConflictResolution_Skip;
                }
                else
                {
                    import(wadPath).WriteDataFileComplete(ftPath);
                    message = Path.GetFileName(wadPath) + " -> " + Path.GetFileName(ftPath);
                }
            }
            catch (Exception ex)
            {
                if (!GlobalUtilities.IsCommonException(ex))
                    throw;
                message = Path.GetFileName(wadPath) + ": " + Lang.SS_Common_Error + " (" + ex.Message + ")";
            }
            // A single file is imported on the UI thread, a folder on a worker.
            if (AppContext.Dispatcher.CheckAccess())
                Log.Insert(0, message);
            else
                AppContext.Dispatcher.BeginInvoke((Action)(() => Log.Insert(0, message)));
        }
    }
}
