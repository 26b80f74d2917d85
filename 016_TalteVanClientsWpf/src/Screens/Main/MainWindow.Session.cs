using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Win32;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Clients.Wpf.Screens.Stationary.DataEditing;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Localization;
using TalteVan.Framework.Data.Stationary;
using Station = TalteVan.Framework.Data.Stationary.Station;
using StationType = TalteVan.Framework.Data.Stationary.StationType;

namespace TalteVan.Clients.Wpf.Screens.Main
{
    public partial class MainWindow
    {
        /// <summary>
        /// Saves the post-processing session to its file, keeping its lock state; an error is
        /// shown.
        /// </summary>
        public async Task SessionSave()
        {
            var dataSession = ViewModel.DataSession;
            if (dataSession == null || dataSession.IsDataCollection)
                return;

            try
            {
                dataSession.Save(dataSession.RawSession.Properties.IsLocked);
                ViewModel.UpdateWindowTitle();
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageBox(Lang.DataSession_SaveChangesError + ex.Message);
            }
        }

        /// <summary>
        /// Saves the post-processing session to a new file of its kind, which it then belongs to.
        /// </summary>
        public async Task SessionSaveAs()
        {
            var dataSession = ViewModel.DataSession;
            if (dataSession == null || dataSession.IsDataCollection)
                return;

            var process = dataSession.IsStationary ? DataCollectionProcess.Stationary : DataCollectionProcess.MovingBoat;
            var dialog = new SaveFileDialog
            {
                Filter = process.Translate() + " " + Lang.Common_Files + "|*" + process.GetPackedFileExtension(),
                FileName = System.IO.Path.GetFileNameWithoutExtension(dataSession.GetSessionDisplayName())
            };
            if (dialog.ShowDialog(this) != true)
                return;

            try
            {
                dataSession.SaveAs(dialog.FileName);
                ViewModel.UpdateWindowTitle();
            }
            catch (Exception ex)
            {
                await this.ShowErrorMessageBox(Lang.DataSession_SaveChangesError + ex.Message);
            }
        }

        /// <summary>
        /// Starts a real-time measurement of the given type in the moving-boat data collection
        /// session. Replacing drops the measurement in progress first, so it is collected again as
        /// the new type. Unless asked not to, the first step (preview) starts at once; otherwise
        /// it waits for the go command.
        /// </summary>
        public void AddRealTimeAdcpMeasurement(AdcpMeasurementType adcpMeasurementType, bool replaceCurrentMeasurement = false, bool startSamplingAutomatically = true)
        {
            if (!(ViewModel?.DataSession is MovingBoatDataSessionModel dataSession) || !dataSession.IsDataCollection)
                return;

            if (dataSession.RealTimeAdcpMeasurement != null)
            {
                if (!replaceCurrentMeasurement)
                    return;
                dataSession.DiscardRealtimeAdcpMeasurement();
            }

            dataSession.AddRealTimeAdcpMeasurement(adcpMeasurementType);
            if (startSamplingAutomatically)
                ProcessGoCommand();
        }

        public void StationaryAddStation() => StationaryAddStation(null, null);

        public void StationaryAddStation(StationType stationType) => StationaryAddStation(stationType, null);

        public void StationaryAddStation(Station template) => StationaryAddStation(null, template);

        /// <summary>
        /// Adds a station to the stationary data collection session: the configuration dialog
        /// opens with the template (or the session's defaults for the type), and once the instrument
        /// is ready the station is added and its data collection starts (banks and islands have
        /// none).
        /// </summary>
        private async void StationaryAddStation(StationType? stationType, Station template)
        {
            // As the station dialog's Add end edge does: a station or preview just ended may hold
            // the instrument a little longer, so wait up to 3 seconds for it to be released.
            var endTime = DateTime.UtcNow.AddSeconds(3);
            while (DateTime.UtcNow < endTime && (AppLogicContext.Connection.ConnectionDriver?.IsSamplingOrUtilitiesOperationInProgress ?? false))
                await Task.Delay(20);

            if (!(ViewModel?.DataSession is StationaryDataSessionModel dataSession) || !dataSession.IsDataCollection)
                return;

            // The instrument samples in preview while the station is set up: the ready check
            // below reads those samples, and the station's data collection carries on from them.
            dataSession.DataCollectionMode = StationaryDataCollectionMode.PreviewSampling;
            var newStation = template ?? dataSession.GetNewStationDefaults(stationType ?? StationType.OpenWater);
            var allStations = dataSession.Stations.Select(st => st.Station).ToList();
            var station = await new StationaryStationConfigurationDialog(newStation, true, true, allStations,
                dataSession.StationarySetup.SystemConfiguration.GpsProjectionLine, false,
                dataSession.StationarySetup.SystemConfiguration.DischargeMethod).ShowAsync(this);
            if (station == null)
            {
                dataSession.DataCollectionMode = StationaryDataCollectionMode.NotSampling;
                return;
            }

            if (!dataSession.CheckConditionsAcceptableToStartDataCollection(station, out var statusMessage, out var depthLock, out var profileTypeLock))
            {
                dataSession.DataCollectionMode = StationaryDataCollectionMode.NotSampling;
                await this.ShowErrorMessageBox(statusMessage);
                return;
            }

            dataSession.AddStation(station, depthLock, profileTypeLock);
        }
    }
}
