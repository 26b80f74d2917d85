/*
 * Keeps two copies of an opened FlowTracker file: raw lists and a configuration cloned once from
 * the file, and edited lists that the user changes. LoadOpenedFile fills both, and takes the
 * edited side from a saved .ft.edited file when one can be read. Every edit passes through
 * ApplyCurrentPointData into the rows and then through UpdateStationInformation. That method
 * rebuilds a DataFile from the used rows on copies of the raw stations, recalculates it, copies
 * the results back into the rows, and refreshes the change texts, summary, warnings and charts.
 * Point details from a sound speed recalculation are kept so that SaveEditedData writes them with
 * the file.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Win32;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// The files view's data: the file as recorded (raw) and the working copy the user edits, the
    /// recalculation of that copy, and saving it beside the raw file as .ft.edited.
    /// </summary>
    public partial class FilesViewTabModel
    {
        /// <summary>Appended to the raw file's name for the saved edited data (x.ft.edited).</summary>
        public const string EditedFileExtension = ".edited";

        /// <summary>Appended to the raw file's name for the saved edit settings (x.ft.edits).</summary>
        public const string EditsFileExtension = ".edits";

        /// <summary>
        /// Point details by point Id, taken from the last sound speed recalculation or from the
        /// loaded edited file. SaveEditedData prefers these to the raw file's details, and each
        /// load clears them.
        /// </summary>
        private readonly Dictionary<Guid, PointMeasurementDetails> _editedPointDictionary = new Dictionary<Guid, PointMeasurementDetails>();
        /// <summary>
        /// The beam check provider that matches the dictionary's source. When it is null, saving
        /// uses the raw file's beam checks.
        /// </summary>
        private Func<BeamCheckSummary, BeamCheck> _editedBeamCheckProvider;
        private bool _continueWithChanges;
        /// <summary>
        /// When true, the next UpdateStationInformation takes the full recalculation path even if
        /// the sound speed settings equal the recorded ones, and then clears the flag.
        /// </summary>
        private bool _reprocessSoundSpeedChange;
        private bool _isBusy;
        private bool _useFlowTracker2Calculations;
        private bool _fileEditingIsUnLocked;
        private bool _configurationHasChanged;
        private bool _showConfigurationChangesPanel;
        private bool _somethingChangedShowOriginalData;
        private List<FilesViewEditedStationData> _editedStationDataGridList;
        private DataCollectionConfiguration _editedConfiguration;
        private DataFileProperties _editedProperties;
        private DataFile _dataFileEdited;

        #region Raw and edited data

        /// <summary>
        /// Holds the file last built and computed by UpdateStationInformation, or the file read
        /// from .ft.edited; SaveEditedData writes this object.
        /// </summary>
        public DataFile DataFileEdited
        {
            get { return _dataFileEdited; }
            private set { SetProperty(ref _dataFileEdited, value); }
        }

        /// <summary>
        /// Cloned at load, so changes to EditedConfiguration never reach it; the configuration
        /// change text compares against it.
        /// </summary>
        public DataCollectionConfiguration RawConfiguration { get; private set; }

        /// <summary>
        /// GetSummaryOfChanges compares edited rows with these rows by index, which works because
        /// GetEditedStationData lays the edited rows out in this order.
        /// </summary>
        public List<FilesViewEditedStationData> RawStationDataGridList { get; private set; }

        public List<SupplementalDataRecord> RawSupplementalDataRecords { get; private set; }

        public DataCollectionConfiguration EditedConfiguration
        {
            get { return _editedConfiguration; }
            set { SetProperty(ref _editedConfiguration, value); }
        }

        public DataFileProperties EditedProperties
        {
            get { return _editedProperties; }
            set { SetProperty(ref _editedProperties, value); }
        }

        public List<FilesViewEditedStationData> EditedStationDataGridList
        {
            get { return _editedStationDataGridList; }
            set { SetProperty(ref _editedStationDataGridList, value); }
        }

        /// <summary>
        /// Null when the file has no supplemental data list.
        /// </summary>
        public List<SupplementalDataRecord> EditedSupplementalDataRecords { get; set; }

        public bool HasSupplementalData { get; set; }

        public bool IsFlowTracker1File { get; private set; }

        /// <summary>
        /// False for a FlowTracker1 file until its editing is enabled: its data then keeps the
        /// FlowTracker1 results and is not recalculated.
        /// </summary>
        public bool UseFlowTracker2Calculations
        {
            get { return _useFlowTracker2Calculations; }
            set { SetProperty(ref _useFlowTracker2Calculations, value); }
        }

        public bool FileEditingIsUnLocked
        {
            get { return _fileEditingIsUnLocked; }
            set { SetProperty(ref _fileEditingIsUnLocked, value); }
        }

        public bool ConfigurationHasChanged
        {
            get { return _configurationHasChanged; }
            set { SetProperty(ref _configurationHasChanged, value); }
        }

        public bool WarningSettingHasChanged { get; set; }

        public bool ShowConfigurationChangesPanel
        {
            get { return _showConfigurationChangesPanel; }
            set { SetProperty(ref _showConfigurationChangesPanel, value); }
        }

        public bool SomethingChangedShowOriginalData
        {
            get { return _somethingChangedShowOriginalData; }
            set { SetProperty(ref _somethingChangedShowOriginalData, value); }
        }

        public bool IsBusy
        {
            get { return _isBusy; }
            set { SetProperty(ref _isBusy, value); }
        }

        /// <summary>
        /// False while no configuration is loaded.
        /// </summary>
        public bool IsDischargeFile
        {
            get { return EditedConfiguration != null && EditedConfiguration.DataCollectionMode == DataCollectionMode.Discharge; }
        }

        /// <summary>A file without stations holds only its settings, as a template does.</summary>
        public bool IsTemplateFile
        {
            get { return FlowTrackerDataFile != null && FlowTrackerDataFile.Stations.Count == 0; }
        }

        #endregion

        #region Loading

        /// <summary>
        /// Fills the raw lists from the opened file and the edited ones from the saved .ft.edited
        /// beside it, or from the raw file when there is none (or it can't be read).
        /// </summary>
        private void LoadOpenedFile()
        {
            IsFlowTracker1File = FlowTrackerDataFile.Properties.CalculationsEngine == CalculationsEngine.FlowTracker1;
            // A FlowTracker1 file starts locked and without recalculation, but a readable
            // .ft.edited file can switch the calculations on again below.
            UseFlowTracker2Calculations = !IsFlowTracker1File;
            FileEditingIsUnLocked = false;
            // The raw lists are built before the edited file is read, because GetEditedStationData
            // takes its row order and station numbers from RawStationDataGridList.
            RawConfiguration = GetConfiguration(FlowTrackerDataFile);
            RawStationDataGridList = GetStationData(FlowTrackerDataFile);
            RawSupplementalDataRecords = GetSupplementalData(FlowTrackerDataFile);
            HasSupplementalData = RawSupplementalDataRecords != null && RawSupplementalDataRecords.Count > 0;
            // Details and beam checks from a previously opened file are dropped before anything
            // new is read.
            _editedPointDictionary.Clear();
            _editedBeamCheckProvider = null;
            _reprocessSoundSpeedChange = false;

            var editedLoaded = false;
            if (File.Exists(FileNameAndPath + EditedFileExtension))
            {
                try
                {
                    GetEditedStationData();
                    editedLoaded = true;
                }
                catch (Exception)
                {
                    // As when reloading the saved edits: an unreadable edited file leaves the raw
                    // data to work on.
                }
            }
            // With no edited file, or when reading it threw, the four edited members are cloned
            // from the raw file. DataFileEdited is left for UpdateStationInformation below to set.
            if (!editedLoaded)
            {
                EditedStationDataGridList = GetStationData(FlowTrackerDataFile);
                EditedSupplementalDataRecords = GetSupplementalData(FlowTrackerDataFile);
                EditedProperties = GetDataFileProperties(FlowTrackerDataFile);
                EditedConfiguration = GetConfiguration(FlowTrackerDataFile);
            }

            var handheld = FlowTrackerDataFile.HandheldInfo;
            // The first point that carries probe info supplies the probe serial number and
            // firmware version; when no point does, both are empty strings.
            var probe = FlowTrackerDataFile.Stations.SelectMany(s => s.PointMeasurements).Select(p => p.ProbeInfo).FirstOrDefault(p => p != null);
            SerialNumber = handheld.SerialNumber;
            SoftwareVersion = handheld.SoftwareVersion;
            ProbeSerialNumber = probe == null ? "" : probe.SerialNumber;
            FirmwareVersion = probe == null ? "" : probe.FirmwareVersion;
            // The sensor type comes from the details of the file's first point only, so a file
            // without points, or a first point without probe info, gives an empty string.
            var firstPoint = FlowTrackerDataFile.Stations.SelectMany(s => s.PointMeasurements).FirstOrDefault();
            var firstDetails = firstPoint == null ? null : FlowTrackerDataFileComplete.GetPointMeasurementDetailsIgnoreErrors(firstPoint);
            SensorType = firstDetails == null || firstDetails.ProbeInfo == null ? "" : firstDetails.ProbeInfo.InstrumentType;

            // The change flags are reset, and UpdateStationInformation then builds and computes
            // the edited file so the rows hold calculated values before the warnings and the first
            // row are shown.
            ConfigurationHasChanged = false;
            WarningSettingHasChanged = false;
            UpdateDisplayedSettings();
            UpdateStationInformation();
            StationWarnings = GetWarnings();
            if (StationsCount > 0)
            {
                // The editor gets clones of the first edited and raw rows, so changes made in the
                // editor stay off the grid rows until ApplyCurrentPointData copies them back.
                SelectedDataGridRow = 0;
                CurrentPointId = EditedStationDataGridList[0].Id;
                CurrentPointData = EditedStationDataGridList[0].Clone();
                CurrentPointRawData = RawStationDataGridList[0].Clone();
                UpdateTimeSeriesFromArray();
            }
        }

        /// <summary>
        /// Reads the saved .ft.edited beside the raw file into the edited lists. Its rows follow the
        /// raw rows; a raw station the edited file left out comes back unused. Throws when the file
        /// can't be read.
        /// </summary>
        private void GetEditedStationData()
        {
            var editedComplete = new DataFileComplete(FileNameAndPath + EditedFileExtension);
            var edited = editedComplete.GetDataFile();
            // ToDictionary throws on duplicate row Ids, and that also sends LoadOpenedFile back to
            // the raw data.
            var editedRows = GetStationData(edited).ToDictionary(r => r.Id);
            var rows = new List<FilesViewEditedStationData>();
            // Raw rows A, B and C with edited rows A and C give edited A, an unused copy of B, and
            // edited C. An edited row with no raw match is dropped, and the raw station numbers
            // are kept.
            foreach (var raw in RawStationDataGridList)
            {
                FilesViewEditedStationData row;
                if (editedRows.TryGetValue(raw.Id, out row))
                {
                    row.StationNumber = raw.StationNumber;
                }
                else
                {
                    row = raw.Clone();
                    row.UseStation = false;
                }
                rows.Add(row);
            }

            _editedPointDictionary.Clear();
            // Details come from the edited file itself, so after a reload saving writes the same
            // sound speed corrected details again.
            foreach (var point in edited.Stations.SelectMany(s => s.PointMeasurements))
            {
                _editedPointDictionary[point.Id] = editedComplete.GetPointMeasurementDetailsIgnoreErrors(point);
            }
            // The method group keeps editedComplete referenced, so later saves can still read beam
            // checks from it.
            _editedBeamCheckProvider = editedComplete.GetBeamCheckIgnoreErrors;

            EditedStationDataGridList = rows;
            EditedSupplementalDataRecords = GetSupplementalData(edited);
            EditedProperties = GetDataFileProperties(edited);
            EditedConfiguration = GetConfiguration(edited);
            // The engine recorded in the edited file decides whether later updates recalculate,
            // whatever the raw file's engine is.
            UseFlowTracker2Calculations = edited.Properties.CalculationsEngine == CalculationsEngine.FlowTracker2;
            DataFileEdited = edited;
        }

        /// <summary>
        /// One row per point measurement of each station, or one for a station without points.
        /// Every row starts used and unchanged.
        /// </summary>
        private static List<FilesViewEditedStationData> GetStationData(DataFile dataFile)
        {
            var rows = new List<FilesViewEditedStationData>();
            var general = dataFile.Configuration.DataCollectionMode == DataCollectionMode.General;
            for (var i = 0; i < dataFile.Stations.Count; i++)
            {
                var station = dataFile.Stations[i];
                // A single null entry gives a station without points one row, whose Id is the
                // station's own Id.
                var points = station.PointMeasurements.Count == 0 ? new PointMeasurement[] { null } : station.PointMeasurements.ToArray();
                foreach (var point in points)
                {
                    // Location and Depth are each copied into two fields (Location and LocationX,
                    // Depth and Depth1). BuildEditedDataFile later reads one or the other
                    // depending on the mode and the discharge equation.
                    var row = new FilesViewEditedStationData
                    {
                        Id = point == null ? station.Id : point.Id,
                        StationId = station.Id,
                        Point = point,
                        StationNumber = i + 1,
                        UseStation = true,
                        CreationTime = station.CreationTime,
                        Location = station.Location,
                        LocationX = station.Location,
                        LocationY = station.LocationY,
                        Depth = station.Depth,
                        Depth1 = station.Depth,
                        Depth2 = station.Depth2,
                        DepthFractional = point == null ? double.NaN : point.FractionalDepth,
                        StationType = station.StationType,
                        VelocityMethod = station.VelocityMethod,
                        ManualVelocity = station.ManualVelocity,
                        CorrectionFactor = station.CorrectionFactor,
                        IceThickness = station.IceThickness,
                        WaterSurfaceToBottomOfIce = station.WaterSurfaceToBottomOfIce,
                        WaterSurfaceToBottomOfSlush = station.WaterSurfaceToBottomOfSlush,
                        Comment = station.Comment,
                        Latitude = station.Gps == null ? double.NaN : station.Gps.Latitude,
                        Longitude = station.Gps == null ? double.NaN : station.Gps.Longitude,
                        Altitude = station.Gps == null ? double.NaN : station.Gps.Altitude,
                        NumberOfSatellites = station.Gps == null ? 0 : station.Gps.NumberOfSatellites,
                        FixQuality = station.Gps == null ? 0 : station.Gps.FixQuality,
                        Hdop = station.Gps == null ? double.NaN : station.Gps.Hdop
                    };
                    // Calculated values are filled in after the station values, so a new row
                    // already shows the results stored in the file.
                    SetCalculatedValues(row, station, point, general);
                    rows.Add(row);
                }
            }
            return rows;
        }

        /// <summary>Copies what the calculations gave for the station and point into the row.</summary>
        private static void SetCalculatedValues(FilesViewEditedStationData row, Station station, PointMeasurement point, bool general)
        {
            var stationCalculations = station.Calculations;
            var pointCalculations = point == null ? null : point.Calculations;
            // Without point calculations the velocity is XyzData.UndefinedValue, and its
            // components go straight into the row.
            var velocity = pointCalculations == null ? XyzData.UndefinedValue : pointCalculations.Velocity;
            row.Velocity = velocity.X;
            row.Velocity1 = velocity.X;
            row.Velocity2 = velocity.Y;
            row.Vx = velocity.X;
            row.Vy = velocity.Y;
            row.Vz = velocity.Z;
            // Mean velocity, area, width and discharge always come from the station. SNR, tilt,
            // angle, error, samples, spikes and boundary avoidance use the point's values when it
            // has calculations, and the station's otherwise.
            row.MeanStationVelocity = stationCalculations.MeanVelocityInVertical.X;
            row.Area = stationCalculations.Area;
            row.Width = stationCalculations.Width;
            row.Discharge = stationCalculations.Discharge;
            var snr = pointCalculations == null ? stationCalculations.Snr : pointCalculations.Snr;
            // SNR is the mean over the beams, so beams at 10, 12 and 14 give 12; an undefined SNR
            // becomes NaN.
            row.Snr = snr.IsUndefined ? double.NaN : Enumerable.Range(0, snr.GetBeamCount()).Average(b => snr.GetItem(b));
            // Temperature falls back to the station's value when the row has no point or the point
            // has no temperature statistics.
            row.Temperature = point == null || point.SampleStatistics.Temperature == null ? stationCalculations.Temperature : point.SampleStatistics.Temperature.Average;
            row.DepthMeasured = point == null || point.SampleStatistics.ProbeDepth == null ? double.NaN : point.SampleStatistics.ProbeDepth.Average;
            // Average pressure depth repeats the probe depth average, so it is NaN when the row
            // has no point or no probe depth statistics.
            row.AveragePressureDepth = row.DepthMeasured;
            row.Tilt = pointCalculations == null ? stationCalculations.Tilt : pointCalculations.Tilt;
            row.VelocityAngle = pointCalculations == null ? stationCalculations.VelocityAngle : pointCalculations.FlowAngle;
            row.VelocityStandardError = (pointCalculations == null ? stationCalculations.VelocityStandardError : pointCalculations.VelocityStandardError).X;
            row.Samples = pointCalculations == null ? stationCalculations.Samples : pointCalculations.Samples;
            row.Spikes = pointCalculations == null ? stationCalculations.Spikes : pointCalculations.Spikes;
            row.BoundaryAvoidance = (pointCalculations == null ? stationCalculations.BoundaryAvoidance : pointCalculations.BoundaryAvoidance).Translate();
            // Station and point warning flags are combined with a bitwise OR, then each set flag
            // is translated and joined with ", ".
            var warnings = stationCalculations.Warnings | (pointCalculations == null ? QualityControlWarnings.None : pointCalculations.Warnings);
            row.Warnings = string.Join(", ", warnings.ToList().Select(w => w.Translate()));
            // In General mode the area, width and discharge are set to NaN whatever the
            // calculations gave.
            if (general)
            {
                row.Area = double.NaN;
                row.Width = double.NaN;
                row.Discharge = double.NaN;
            }
        }

        private static List<SupplementalDataRecord> GetSupplementalData(DataFile dataFile)
        {
            // Records are cloned so edits never reach the file's own list; a null list stays null.
            return dataFile.SupplementalData == null ? null : dataFile.SupplementalData.Select(r => r.Clone()).ToList();
        }

        private static DataFileProperties GetDataFileProperties(DataFile dataFile)
        {
            return dataFile.Properties.Clone();
        }

        /// <summary>
        /// The configuration is cloned so edits leave the opened file's object untouched.
        /// </summary>
        private static DataCollectionConfiguration GetConfiguration(DataFile dataFile)
        {
            return dataFile.Configuration.Clone();
        }

        #endregion

        #region Recalculation

        /// <summary>
        /// Builds the edited file from the edited settings and rows and, with the FlowTracker2
        /// calculations, computes it again (through the sound speed correction when salinity,
        /// temperature or sound speed differ from the recorded ones). Then refreshes the rows,
        /// the summary and the charts from it.
        /// </summary>
        public void UpdateStationInformation()
        {
            // Does nothing before a file and its edited rows are loaded.
            if (FlowTrackerDataFile == null || EditedStationDataGridList == null)
                return;

            // Without the FlowTracker2 calculations (a FlowTracker1 file not yet unlocked) the
            // data stays as recorded, with its own results.
            var dataFile = UseFlowTracker2Calculations ? BuildEditedDataFile() : FlowTrackerDataFile.Clone();
            if (UseFlowTracker2Calculations)
            {
                // The full recalculation with details runs when it was requested or when salinity,
                // temperature or sound speed differ from the recorded values. Only then do the
                // point details change, so only then are the stored details replaced.
                if (_reprocessSoundSpeedChange || !SameSoundSpeedSettings(EditedConfiguration, RawConfiguration))
                {
                    // Both providers start as the raw file's and are passed by ref; the helper's
                    // returned providers are the ones used next.
                    Func<PointMeasurement, PointMeasurementDetails> details = FlowTrackerDataFileComplete.GetPointMeasurementDetailsIgnoreErrors;
                    Func<BeamCheckSummary, BeamCheck> beamChecks = FlowTrackerDataFileComplete.GetBeamCheckIgnoreErrors;
                    CalculationsHelper.DataFileRecalculateAllPlusDetails(ref dataFile, ref details, ref beamChecks);
                    foreach (var point in dataFile.Stations.SelectMany(s => s.PointMeasurements))
                    {
                        // Each point's details are read through the provider the helper returned
                        // and kept, so saving writes exactly these details.
                        _editedPointDictionary[point.Id] = details(point);
                    }
                    _editedBeamCheckProvider = beamChecks;
                    _reprocessSoundSpeedChange = false;
                }
                else
                {
                    // Changes that don't touch sound speed only need the calculations redone, and
                    // the stored point details stay as they were.
                    CalculationsHelper.DataFileRecalculateAll(dataFile);
                }
            }
            DataFileEdited = dataFile;

            var general = dataFile.Configuration.DataCollectionMode == DataCollectionMode.General;
            var stations = dataFile.Stations.ToDictionary(s => s.Id);
            // Rows of unused stations, or of stations not built into the file, are skipped and
            // keep their previous calculated values.
            foreach (var row in EditedStationDataGridList)
            {
                Station station;
                if (!row.UseStation || !stations.TryGetValue(row.StationId, out station))
                    continue;
                // For a station without points, no point has the row's Id (the station's Id), so
                // point is null and the station's values fill the row.
                var point = station.PointMeasurements.FirstOrDefault(p => p.Id == row.Id);
                row.Point = point;
                SetCalculatedValues(row, station, point, general);
            }
            // The rows were changed in place on the same list object, so the change notification
            // is raised by hand for the bindings to refresh.
            NotifyPropertyChanged(nameof(EditedStationDataGridList));

            ConfigurationChanges = GetConfigurationChanges();
            SummaryOfChanges = GetSummaryOfChanges();
            // The configuration panel shows only when some setting differs; the original-data flag
            // also turns on when only station values changed.
            ShowConfigurationChangesPanel = !string.IsNullOrEmpty(ConfigurationChanges);
            SomethingChangedShowOriginalData = ShowConfigurationChangesPanel || !string.IsNullOrEmpty(SummaryOfChanges);
            UpdateSummaryValues();
            StationWarnings = GetWarnings();
            UpdateVelocityChartData();
        }

        /// <summary>
        /// The edited settings and properties with the used stations: each a copy of the raw
        /// station (with its point measurements) holding the row's edited values.
        /// </summary>
        private DataFile BuildEditedDataFile()
        {
            // The edited properties and configuration are cloned again, so the built file never
            // shares objects with the edit state.
            var dataFile = new DataFile(EditedProperties.Clone(), EditedConfiguration.Clone())
            {
                HandheldInfo = FlowTrackerDataFile.HandheldInfo
            };
            // File warnings, beam checks and air pressure measurements are carried over unchanged
            // from the raw file.
            dataFile.Calculations.Warnings = FlowTrackerDataFile.Calculations.Warnings;
            dataFile.BeamChecks.AddRange(FlowTrackerDataFile.BeamChecks);
            dataFile.AirPressureMeasurements.AddRange(FlowTrackerDataFile.AirPressureMeasurements);
            // Supplemental records are cloned in only when the new file has a list and edited
            // records exist.
            if (dataFile.SupplementalData != null && EditedSupplementalDataRecords != null)
            {
                dataFile.SupplementalData.AddRange(EditedSupplementalDataRecords.Select(r => r.Clone()));
            }

            var rawStations = FlowTrackerDataFile.Stations.ToDictionary(s => s.Id);
            var general = dataFile.Configuration.DataCollectionMode == DataCollectionMode.General;
            // Only used rows count. They are grouped by station because a station has one row per
            // point, and every row of a station holds the same station values, so the first row
            // stands for the station.
            foreach (var rows in EditedStationDataGridList.Where(r => r.UseStation).GroupBy(r => r.StationId))
            {
                Station raw;
                // A row whose station is not among the raw stations is skipped, so only recorded
                // stations can appear in the built file.
                if (!rawStations.TryGetValue(rows.Key, out raw))
                    continue;
                var row = rows.First();
                // Cloning the raw station keeps its point measurements and recorded data; only the
                // editable values below are replaced.
                var station = raw.Clone();
                // General mode takes LocationX, and the other modes take Location.
                station.Location = general ? row.LocationX : row.Location;
                station.LocationY = row.LocationY;
                // A discharge file that uses the Japanese equation takes Depth1; any other file
                // takes Depth.
                station.Depth = !general && dataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.Japanese ? row.Depth1 : row.Depth;
                station.Depth2 = row.Depth2;
                station.StationType = row.StationType;
                station.VelocityMethod = row.VelocityMethod;
                station.ManualVelocity = row.ManualVelocity;
                station.CorrectionFactor = row.CorrectionFactor;
                station.IceThickness = row.IceThickness;
                station.WaterSurfaceToBottomOfIce = row.WaterSurfaceToBottomOfIce;
                station.WaterSurfaceToBottomOfSlush = row.WaterSurfaceToBottomOfSlush;
                station.Comment = row.Comment;
                dataFile.Stations.Add(station);
            }
            return dataFile;
        }

        private static bool SameSoundSpeedSettings(DataCollectionConfiguration a, DataCollectionConfiguration b)
        {
            return Same(a.Salinity, b.Salinity) && Same(a.Temperature, b.Temperature) && Same(a.SoundSpeed, b.SoundSpeed);
        }

        private static bool Same(double a, double b)
        {
            // NaN matches only NaN, and other values match within 1e-9, so 35 and 35.0000000001
            // count as the same.
            return double.IsNaN(a) ? double.IsNaN(b) : Math.Abs(a - b) <= 1e-9;
        }

        /// <summary>Lines naming each setting whose edited value differs from the recorded one.</summary>
        private string GetConfigurationChanges()
        {
            var changes = new StringBuilder();
            // Each setting whose raw and edited values differ adds the line "name: raw -> edited",
            // with both values converted to display units and shown with the unit name.
            Action<string, Measurement, double, double> add = (name, measurement, raw, edited) =>
            {
                if (!Same(raw, edited))
                    changes.AppendLine(name + ": " + measurement.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(raw) + " -> " + measurement.ConvertToDisplayUnitAndFormatWithUnitNameShowNaN(edited));
            };
            var r = RawConfiguration;
            var e = EditedConfiguration;
            add(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Salinity, Measurements.Salinity, r.Salinity, e.Salinity);
            add(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Temperature, Measurements.Temperature, r.Temperature, e.Temperature);
            add(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_SoundSpeed, Measurements.SoundSpeed, r.SoundSpeed, e.SoundSpeed);
            add(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_MountingCorrection, Measurements.FractionPercent, r.MountingCorrection, e.MountingCorrection);
            add(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SnrThreshold, Measurements.Snr, r.QualityControl.SnrThreshold, e.QualityControl.SnrThreshold);
            add(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_StdErrorThreshold, Measurements.WaterSpeed, r.QualityControl.StdErrorThreshold, e.QualityControl.StdErrorThreshold);
            add(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SpikeThreshold, Measurements.FractionPercent, r.QualityControl.SpikeThreshold, e.QualityControl.SpikeThreshold);
            add(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_VelocityAngle, Measurements.Angle, r.QualityControl.VelocityAngleForWarning, e.QualityControl.VelocityAngleForWarning);
            add(Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_TiltAngle, Measurements.Angle, r.QualityControl.TiltAngleForWarning, e.QualityControl.TiltAngleForWarning);
            // The warning lines, and the discharge equation line further down, are compared only
            // when the raw configuration has a Discharge section.
            if (r.Discharge != null)
            {
                add(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeCaution, Measurements.FractionPercent, r.Discharge.MaxStationDischargeForCaution, e.Discharge.MaxStationDischargeForCaution);
                add(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeWarning, Measurements.FractionPercent, r.Discharge.MaxStationDischargeForWarning, e.Discharge.MaxStationDischargeForWarning);
                add(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDepthChangeWarning, Measurements.FractionPercent, r.Discharge.MaxDepthChangeForWarning, e.Discharge.MaxDepthChangeForWarning);
                add(Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxSpacingChangeWarning, Measurements.FractionPercent, r.Discharge.MaxSpacingChangeForWarning, e.Discharge.MaxSpacingChangeForWarning);
            }
            // Averaging time is compared as a TimeSpan and shown in seconds without a unit, for
            // example "…: 40 -> 60".
            if (r.AveragingTime != e.AveragingTime)
                changes.AppendLine(Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_AveragingTime + ": " + r.AveragingTime.TotalSeconds + " -> " + e.AveragingTime.TotalSeconds);
            if (r.Discharge != null && r.Discharge.DischargeEquation != e.Discharge.DischargeEquation)
                changes.AppendLine(Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeEquationType + ": " + r.Discharge.DischargeEquation.Translate() + " -> " + e.Discharge.DischargeEquation.Translate());
            // TrimEnd removes the final line break, so a file with no changes gives an empty
            // string and the panel stays hidden.
            return changes.ToString().TrimEnd();
        }

        /// <summary>Lines naming each station whose edited values differ from the recorded ones.</summary>
        private string GetSummaryOfChanges()
        {
            var changes = new StringBuilder();
            // Rows are compared by index, which relies on both lists being in the same order; the
            // shorter list bounds the loop.
            for (var i = 0; i < EditedStationDataGridList.Count && i < RawStationDataGridList.Count; i++)
            {
                var edited = EditedStationDataGridList[i];
                var raw = RawStationDataGridList[i];
                var fields = new List<string>();
                // Only the editable fields are compared; calculated values such as velocity or
                // discharge never count as changes.
                if (!edited.UseStation) fields.Add(Lang.PC_OpenFile_FileTab_StationTable_UseStation);
                if (!Same(edited.Location, raw.Location) || !Same(edited.LocationX, raw.LocationX) || !Same(edited.LocationY, raw.LocationY)) fields.Add(Lang.PC_OpenFile_FileTab_StationTable_Location);
                if (!Same(edited.Depth, raw.Depth) || !Same(edited.Depth1, raw.Depth1) || !Same(edited.Depth2, raw.Depth2)) fields.Add(Lang.PC_OpenFile_FileTab_StationTable_Depth);
                if (edited.StationType != raw.StationType) fields.Add(Lang.PC_OpenFile_FileTab_StationTable_StationType);
                if (edited.VelocityMethod != raw.VelocityMethod) fields.Add(Lang.PC_OpenFile_FileTab_StationTable_VelocityMethod);
                if (!Same(edited.ManualVelocity, raw.ManualVelocity)) fields.Add(Lang.PC_OpenFile_FileTab_StationTable_ManualVelocity);
                if (!Same(edited.CorrectionFactor, raw.CorrectionFactor)) fields.Add(Lang.PC_OpenFile_FileTab_StationTable_CorrectionFactor);
                if (!Same(edited.IceThickness, raw.IceThickness) || !Same(edited.WaterSurfaceToBottomOfIce, raw.WaterSurfaceToBottomOfIce) || !Same(edited.WaterSurfaceToBottomOfSlush, raw.WaterSurfaceToBottomOfSlush)) fields.Add(Lang.PC_OpenFile_FileTab_StationTable_IceThickness);
                // A line is written only from a station's first row, so a station with three point
                // rows and a changed depth is reported once.
                if (fields.Count > 0 && (i == 0 || EditedStationDataGridList[i - 1].StationId != edited.StationId))
                    changes.AppendLine(Lang.PC_OpenFile_FileTab_StationTable_StationNumber + " " + edited.StationNumber + ": " + string.Join(", ", fields));
            }
            return changes.ToString().TrimEnd();
        }

        #endregion

        #region Edits, reload and save

        /// <summary>The editor's values (in display units) become the selected row's, and all is computed again.</summary>
        public void ApplyCurrentPointData()
        {
            // Does nothing when no row is loaded into the editor.
            if (CurrentPointData == null)
                return;
            var edited = CurrentPointData;
            // Every row of the selected station gets the editor's values, since station values are
            // kept on each row; lengths and velocities go back to base units.
            foreach (var row in EditedStationDataGridList.Where(r => r.StationId == edited.StationId))
            {
                row.UseStation = edited.UseStation;
                row.Location = Measurements.Distance.ConvertFromDisplayUnit(edited.Location);
                row.LocationX = Measurements.Distance.ConvertFromDisplayUnit(edited.LocationX);
                row.LocationY = Measurements.Distance.ConvertFromDisplayUnit(edited.LocationY);
                row.Depth = Measurements.Depth.ConvertFromDisplayUnit(edited.Depth);
                row.Depth1 = Measurements.Depth.ConvertFromDisplayUnit(edited.Depth1);
                row.Depth2 = Measurements.Depth.ConvertFromDisplayUnit(edited.Depth2);
                row.IceThickness = Measurements.Depth.ConvertFromDisplayUnit(edited.IceThickness);
                row.WaterSurfaceToBottomOfIce = Measurements.Depth.ConvertFromDisplayUnit(edited.WaterSurfaceToBottomOfIce);
                row.WaterSurfaceToBottomOfSlush = Measurements.Depth.ConvertFromDisplayUnit(edited.WaterSurfaceToBottomOfSlush);
                row.ManualVelocity = Measurements.WaterSpeed.ConvertFromDisplayUnit(edited.ManualVelocity);
                // The correction factor has no unit, and it is copied as it is together with type,
                // method and comment.
                row.CorrectionFactor = edited.CorrectionFactor;
                row.StationType = edited.StationType;
                row.VelocityMethod = edited.VelocityMethod;
                row.Comment = edited.Comment;
                // A station marked as changed stays marked as changed, even if the editor's copy
                // is not marked.
                row.StationHasChanged = edited.StationHasChanged || row.StationHasChanged;
            }
            UpdateStationInformation();
        }

        public void ReloadRawDataAndConfiguration()
        {
            OpenFirmwareFile();
        }

        public void ReloadLastSavedEditedDataFile()
        {
            OpenFirmwareFileForEdits();
        }

        public void EnableEditingOfFlowTracker1File()
        {
            EnableFlowTracker1FileEditing();
        }

        public void SaveEditedDataToFile()
        {
            HandleSaveConfigurationQuestionMsgBox();
        }

        public void SaveEditedDataAndLockFile()
        {
            // Locking only clears the flag; the saved edited data stays loaded.
            SaveEditedData();
            FileEditingIsUnLocked = false;
        }

        /// <summary>
        /// Computes the edits and writes them beside the raw file as .ft.edited, with each point's
        /// details (sound speed corrected where the settings changed) and the beam checks.
        /// </summary>
        public void SaveEditedData()
        {
            // Recomputes first, so DataFileEdited and the stored point details match the current
            // rows when they are written.
            UpdateStationInformation();
            var path = FileNameAndPath + EditedFileExtension;
            // Any earlier edited file is deleted before DataFileComplete.Create writes the new
            // one.
            if (File.Exists(path))
                File.Delete(path);
            // Beam checks come from the recalculation's provider when there is one, and a check
            // that provider returns null for falls back to the raw file's.
            var beamChecks = _editedBeamCheckProvider ?? FlowTrackerDataFileComplete.GetBeamCheckIgnoreErrors;
            DataFileComplete.Create(path, DataFileEdited,
                pm => GetEditedPointDetails(pm),
                bc => beamChecks(bc) ?? FlowTrackerDataFileComplete.GetBeamCheckIgnoreErrors(bc));
        }

        private PointMeasurementDetails GetEditedPointDetails(PointMeasurement pointMeasurement)
        {
            PointMeasurementDetails details;
            // Stored details win; a point with no entry, or with a null entry, gets the raw file's
            // details.
            if (_editedPointDictionary.TryGetValue(pointMeasurement.Id, out details) && details != null)
                return details;
            return FlowTrackerDataFileComplete.GetPointMeasurementDetailsIgnoreErrors(pointMeasurement);
        }

        /// <summary>
        /// A FlowTracker1 file becomes editable: its raw data and settings are computed with the
        /// FlowTracker2 calculations from now on.
        /// </summary>
        private void ReloadFlowTracker1DataAndConfigurationToAllowEditing()
        {
            // The edited lists restart from the raw file, which drops earlier edits and any loaded
            // .ft.edited data, and UpdateStationInformation then computes them with the
            // FlowTracker2 calculations.
            UseFlowTracker2Calculations = true;
            EditedStationDataGridList = GetStationData(FlowTrackerDataFile);
            EditedSupplementalDataRecords = GetSupplementalData(FlowTrackerDataFile);
            EditedProperties = GetDataFileProperties(FlowTrackerDataFile);
            EditedConfiguration = GetConfiguration(FlowTrackerDataFile);
            UpdateDisplayedSettings();
            UpdateStationInformation();
            // The file is set unlocked only after its data has been computed.
            FileEditingIsUnLocked = true;
        }

        #endregion

        #region Templates

        /// <summary>
        /// Asks where to save the edited settings: as a template (true) or as a row of the CSV the
        /// template maker reads (false).
        /// </summary>
        public void SaveTemplateFile(bool asTemplate)
        {
            if (EditedConfiguration == null)
                return;
            // The suggested name is the opened file's name without its extension, and the filter
            // offers only the chosen format.
            var dialog = new SaveFileDialog
            {
                FileName = Path.GetFileNameWithoutExtension(FileName),
                Filter = asTemplate
                    ? Lang.PC_OpenFile_TemplateFile + "|*" + ConfigurationTemplatesManager.TemplateFileExtension
                    : Lang.PC_OpenFile_CsvFile + "|*.csv"
            };
            // Cancelling or closing the dialog saves nothing.
            if (dialog.ShowDialog(AppContext.MainWindow) != true)
                return;
            if (asTemplate)
                SaveTemplate(dialog.FileName);
            else
                SaveTemplateAsCsv(dialog.FileName);
        }

        /// <summary>The edited settings and site details as a template (a data file without stations).</summary>
        public void SaveTemplate(string path)
        {
            // A template is a DataFile with no stations, which is the shape IsTemplateFile
            // recognises.
            var template = new DataFile(EditedProperties.Clone(), EditedConfiguration.Clone());
            template.Serialize().Save(path);
        }

        /// <summary>
        /// The edited settings as a header line and one row in the column order, separator and
        /// display units the template maker reads.
        /// </summary>
        public void SaveTemplateAsCsv(string path)
        {
            // The separator is the first character of the culture's list separator, for example
            // "," or ";". An empty list separator would give the '\0' character.
            var separator = CultureInfo.CurrentCulture.TextInfo.ListSeparator.FirstOrDefault().ToString();
            var c = EditedConfiguration;
            var p = EditedProperties;
            // Numbers are written in the current culture, so their decimal separator matches that
            // culture's conventions.
            Func<Measurement, double, string> display = (m, v) => m.ConvertToDisplayUnit(v).ToString(CultureInfo.CurrentCulture);
            var header = new List<string>
            {
                Lang.PC_OpenFile_TemplateFile, Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Title,
                Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_SiteName, Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_SiteNumber,
                Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_Operator, Lang.PC_OpenFile_FileTab_DischargeMeasurementSummary_SiteDetails_Comment,
                Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_AveragingTime, Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Salinity,
                Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_Temperature, Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_SoundSpeed,
                Lang.PC_OpenFile_FileTab_Settings_DataCollectionSettings_MountingCorrection, Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SnrThreshold,
                Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_StdErrorThreshold, Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_SpikeThreshold,
                Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_VelocityAngle, Lang.PC_OpenFile_FileTab_Settings_QualityControlSettings_TiltAngle
            };
            // The first cell is the file name without its extension. Averaging time and salinity
            // are written without unit conversion, and an unset (NaN) temperature or sound speed
            // becomes an empty cell.
            var row = new List<string>
            {
                Path.GetFileNameWithoutExtension(path), c.DataCollectionMode.Translate(), p.SiteName, p.SiteNumber, p.Operator, p.Comment,
                c.AveragingTime.TotalSeconds.ToString(CultureInfo.CurrentCulture), c.Salinity.ToString(CultureInfo.CurrentCulture),
                double.IsNaN(c.Temperature) ? "" : display(Measurements.Temperature, c.Temperature),
                double.IsNaN(c.SoundSpeed) ? "" : display(Measurements.SoundSpeed, c.SoundSpeed),
                display(Measurements.FractionPercent, c.MountingCorrection), display(Measurements.Snr, c.QualityControl.SnrThreshold),
                display(Measurements.WaterSpeed, c.QualityControl.StdErrorThreshold), display(Measurements.FractionPercent, c.QualityControl.SpikeThreshold),
                display(Measurements.Angle, c.QualityControl.VelocityAngleForWarning), display(Measurements.Angle, c.QualityControl.TiltAngleForWarning)
            };
            // Discharge files get the discharge settings plus one column per velocity method,
            // whose cells hold the values' ToString text.
            if (c.DataCollectionMode == DataCollectionMode.Discharge)
            {
                var d = c.Discharge;
                header.AddRange(new[]
                {
                    Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeEquationType, Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeUncertainty,
                    Lang.PC_OpenFile_FileTab_Settings_DischargeSettings_DischargeReference, Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeCaution,
                    Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDischargeWarning, Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxDepthChangeWarning,
                    Lang.PC_OpenFile_FileTab_Settings_WarningSettings_MaxSpacingChangeWarning, VelocityMethod.TwoTenthsSixTenthsEightTenths.Translate(),
                    VelocityMethod.Kreps.Translate(), VelocityMethod.FivePoint.Translate(), VelocityMethod.SixPoint.Translate(), VelocityMethod.VerticalVelocityCurve.Translate()
                });
                row.AddRange(new[]
                {
                    d.DischargeEquation.Translate(), d.DischargeUncertainty.Translate(), d.DischargeReference.Translate(),
                    display(Measurements.FractionPercent, d.MaxStationDischargeForCaution), display(Measurements.FractionPercent, d.MaxStationDischargeForWarning),
                    display(Measurements.FractionPercent, d.MaxDepthChangeForWarning), display(Measurements.FractionPercent, d.MaxSpacingChangeForWarning),
                    d.VelocityMethods.TwoTenthsSixTenthsEightTenths.ToString(), d.VelocityMethods.Kreps.ToString(), d.VelocityMethods.FivePoint.ToString(),
                    d.VelocityMethods.SixPoint.ToString(), d.VelocityMethods.VerticalVelocityCurve.ToString()
                });
            }
            // The file is written as the header line and one data row, replacing any existing
            // file.
            File.WriteAllLines(path, new[] { string.Join(separator, header), string.Join(separator, row) });
        }

        #endregion
    }
}
