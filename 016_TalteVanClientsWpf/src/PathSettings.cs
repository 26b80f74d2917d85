using TalteVan.AppLogic;

namespace TalteVan.Clients.Wpf
{
    /// <summary>
    /// Folders remembered between the program's file dialogs, kept in the local settings.
    /// </summary>
    public static class PathSettings
    {
        /// <summary>The folder a stationary report or export was last saved to; null at first.</summary>
        public static string StationaryDataPath
        {
            get => AppLogicSettings.LocalSettings.GetString(nameof(StationaryDataPath), null);
            set
            {
                AppLogicSettings.LocalSettings.SetString(nameof(StationaryDataPath), value);
                AppLogicSettings.Save();
            }
        }
    }
}
