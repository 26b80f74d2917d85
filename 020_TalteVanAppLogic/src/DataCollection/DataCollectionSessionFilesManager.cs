using System;
using System.IO;
using System.Linq;
using TalteVan.AppLogic.Tools;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Globals;

namespace TalteVan.AppLogic.DataCollection
{
    /// <summary>
    /// Keeps the session being recorded in a fixed working folder, so that a session left open by
    /// an interrupted run is found again on the next start. Finishing packs it into the recorded
    /// files folder, named after the site as the settings ask.
    /// </summary>
    public static class DataCollectionSessionFilesManager
    {
        private static bool _isLookedUp;
        private static Framework.Data.SessionStorage.DataSession _dataSession;

        /// <summary>
        /// The session being recorded, or null. The first read reopens a session left in the
        /// working folder.
        /// </summary>
        public static Framework.Data.SessionStorage.DataSession DataSession
        {
            get
            {
                if (!_isLookedUp)
                {
                    _isLookedUp = true;
                    _dataSession = OpenLeftOverSession();
                }
                return _dataSession;
            }
        }

        public static bool IsDataCollectionAllowed => DataSession == null && PlatformUtilities.IsDataStorageLocationConfigured;

        public static void NewDataCollectionSession(DataCollectionProcess process)
        {
            if (DataSession != null)
                throw new InvalidOperationException("A data collection session is already open");

            var path = GetWorkingPath(process);
            PortableIO.DeleteDirectoryIfPresent(path, true);
            PortableIO.CreateDirectoryIfMissing(GetWorkingFolder());
            switch (process)
            {
                case DataCollectionProcess.MovingBoat:
                    _dataSession = MovingBoatDataSession.CreateRealTimeSession(path);
                    break;
                case DataCollectionProcess.Stationary:
                    _dataSession = StationaryDataSession.CreateRealTimeSession(path, AppLogicContext.Connection.ConnectionDriver.AdcpSessionInfo);
                    break;
                default:
                    throw new NotImplementedException();
            }
        }

        public static void DiscardDataCollectionSession()
        {
            var session = DataSession;
            _dataSession = null;
            if (session == null)
                return;
            var path = session.SessionPath;
            if (!session.IsDisposed)
                session.Dispose();
            PortableIO.DeleteDirectoryIfPresent(path, true);
        }

        /// <summary>
        /// Packs the session into the recorded files folder and returns the file written. With
        /// overridePath the file goes to the application's own data folder instead, for when the
        /// recorded files folder cannot be written.
        /// </summary>
        public static string FinishDataCollectionSession(bool overridePath = false)
        {
            var session = DataSession ?? throw new InvalidOperationException("No data collection session");
            var siteInformation = GetSiteInformation(session);
            var folder = overridePath
                ? PortableIO.PathCombine(PlatformUtilities.InternalDataFolder, "RecordedFiles")
                : PortableIO.PathCombine(AppLogicUtilities.GetRecordedFilesStorageFolderForProcess(session.Process),
                    AppLogicSettings.DataFoldersOrganization.GetFolderName(siteInformation));
            PortableIO.CreateDirectoryIfMissing(folder);

            var extension = session.Process.GetPackedFileExtension();
            var existing = PortableIO.DirectoryGetFiles(folder, "*" + extension);
            var path = PortableIO.PathCombine(folder, AppLogicSettings.FileNamingConvention.GetFileName(siteInformation) + extension)
                .GetUniqueFileName(existing, false);

            var workingPath = session.SessionPath;
            session.SaveAs(path);
            session.Dispose();
            _dataSession = null;
            PortableIO.DeleteDirectoryIfPresent(workingPath, true);
            return path;
        }

        public static void FinishNoRealtimeSessionDataCollection()
        {
            FinishDataCollectionSession();
        }

        private static SiteInformation GetSiteInformation(Framework.Data.SessionStorage.DataSession session)
        {
            switch (session)
            {
                case MovingBoatDataSession movingBoatSession:
                    return movingBoatSession.GetTransectSetupTemplate().SiteInformation;
                case StationaryDataSession stationarySession:
                    return stationarySession.GetStationarySetup().SiteInformation;
                default:
                    return SiteInformation.Blank;
            }
        }

        private static string GetWorkingFolder() => PortableIO.PathCombine(PlatformUtilities.InternalDataFolder, "DataCollection");

        private static string GetWorkingPath(DataCollectionProcess process) => PortableIO.PathCombine(GetWorkingFolder(), process.ToString());

        private static Framework.Data.SessionStorage.DataSession OpenLeftOverSession()
        {
            foreach (var process in GlobalUtilities.EnumGetValues<DataCollectionProcess>())
            {
                var path = GetWorkingPath(process);
                if (!PortableIO.FileExists(PortableIO.PathCombine(path, "DataSessionProperties.json")))
                    continue;
                try
                {
                    return process == DataCollectionProcess.MovingBoat
                        ? (Framework.Data.SessionStorage.DataSession)MovingBoatDataSession.OpenRealTimeSession(path)
                        : StationaryDataSession.OpenRealTimeSession(path);
                }
                catch (Exception e) when (PlatformUtilities.IsCommonException(e))
                {
                    PortableIO.DeleteDirectoryIfPresent(path, true);
                }
            }
            return null;
        }
    }
}
