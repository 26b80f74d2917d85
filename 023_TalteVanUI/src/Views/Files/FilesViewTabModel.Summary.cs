/*
 * Builds what the files view shows from the edited data file and from FlowTrackerDataFile: summary
 * values, unit names, chart series and the selected point's sample series. UpdateSummaryValues
 * takes totals from the edited file's calculations and works out wetted perimeter, average
 * velocity and maxima for both files, so the view can show each pair side by side.
 * UpdateVelocityChartData builds location-based series from the used rows of
 * EditedStationDataGridList and then refreshes the per-station charts. UpdateTimeSeriesFromArray
 * builds time series for the row whose Id equals CurrentPointId. Values pass through the
 * Measurements display units, and NaN entries are dropped from series instead of being plotted.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// What the files view shows of the edited data: the summary, the units, the selected point,
    /// the warnings and the chart series.
    /// </summary>
    public partial class FilesViewTabModel
    {
        /// <summary>
        /// -1 is not a valid row index, so the model starts with no row selected.
        /// </summary>
        private int _selectedDataGridRow = -1;
        private FilesViewEditedStationData _currentPointData;
        private FilesViewEditedStationData _currentPointRawData;
        private string _currentStation;
        private double _defaultDataGridWidth = 900;
        private double _defaultDataGridHeight = 400;
        /// <summary>
        /// Left null until the TimeSeriesChartSettings getter first reads it; after that the same
        /// list is kept.
        /// </summary>
        private List<FilesViewTimeSeriesChartSettings> _timeSeriesChartSettings;

        #region Selection

        public int SelectedDataGridRow
        {
            get { return _selectedDataGridRow; }
            set { SetProperty(ref _selectedDataGridRow, value); }
        }

        /// <summary>
        /// A plain property that raises no change notification; UpdateTimeSeriesFromArray looks up
        /// the row by this Id, so set it before calling that method.
        /// </summary>
        public Guid CurrentPointId { get; set; }

        public FilesViewEditedStationData CurrentPointData
        {
            get { return _currentPointData; }
            set { SetProperty(ref _currentPointData, value); }
        }

        public FilesViewEditedStationData CurrentPointRawData
        {
            get { return _currentPointRawData; }
            set { SetProperty(ref _currentPointRawData, value); }
        }

        public string CurrentStation
        {
            get { return _currentStation; }
            set { SetProperty(ref _currentStation, value); }
        }

        #endregion

        #region File and system information

        public string FileName
        {
            // Null until a file is opened; Path.GetFileName drops the directory, so a path such as
            // C:\data\a.ft.edited gives a.ft.edited.
            get { return FileNameAndPath == null ? null : Path.GetFileName(FileNameAndPath); }
        }

        public string SerialNumber { get; set; }

        public string FirmwareVersion { get; set; }

        public string SoftwareVersion { get; private set; }

        public string ProbeSerialNumber { get; private set; }

        public string SensorType { get; private set; }

        public string MeasurementStartTime
        {
            // The stored start time is treated as UTC and shifted by the file's
            // LocalTimeUtcOffset, then formatted in the current culture; the stop time below works
            // the same way.
            get { return EditedProperties == null ? null : UnitsUtilities.ConvertUtcTimeToDisplayTime(EditedProperties.StartTime, EditedProperties.LocalTimeUtcOffset).ToString(CultureInfo.CurrentCulture); }
        }

        public string MeasurementStopTime
        {
            get { return EditedProperties == null ? null : UnitsUtilities.ConvertUtcTimeToDisplayTime(EditedProperties.EndTime, EditedProperties.LocalTimeUtcOffset).ToString(CultureInfo.CurrentCulture); }
        }

        public string AveragingInterval
        {
            // Passes the averaging time as a number of seconds, for example 40 for a 40-second
            // interval, and lets the TimeSpan measurement pick the unit and format.
            get { return EditedConfiguration == null ? null : Measurements.TimeSpan.ConvertToDisplayUnitAndFormat(EditedConfiguration.AveragingTime.TotalSeconds); }
        }

        public double StartLocationLatitude
        {
            // NaN rather than 0 when no station has a GPS record, so a missing position is not
            // read as a real coordinate.
            get { return FirstGps == null ? double.NaN : FirstGps.Latitude; }
        }

        public double StartLocationLongitude
        {
            get { return FirstGps == null ? double.NaN : FirstGps.Longitude; }
        }

        private GpsRecord FirstGps
        {
            // Takes the first station, in Stations order, whose Gps is not null; for example, if
            // only the third station has a fix, its record is used.
            get { return DataFileEdited == null ? null : DataFileEdited.Stations.Select(s => s.Gps).FirstOrDefault(g => g != null); }
        }

        public bool ShowAirPressureMeasurements
        {
            // False when no file is open, because the null check runs first.
            get { return FlowTrackerDataFile != null && FlowTrackerDataFile.AirPressureMeasurements.Count > 0; }
        }

        #endregion

        #region Summary

        /// <summary>
        /// All summary properties are set only by UpdateSummaryValues; their private setters raise
        /// nothing, so bindings see new values through the notification at the end of that method.
        /// </summary>
        public int StationsCount { get; private set; }
        public double TotalDischarge { get; private set; }
        public double TotalArea { get; private set; }
        public double TotalWidth { get; private set; }
        public double WettedPerimeter { get; private set; }
        public double WettedPerimeterOriginal { get; private set; }
        public double MeanDepth { get; private set; }
        public double MeanSnr { get; private set; }
        public double MeanTemperature { get; private set; }
        public double MeanVelocity { get; private set; }
        public double AverageVelocity { get; private set; }
        public double AverageVelocityOriginal { get; private set; }
        public double MaxDepth { get; private set; }
        public double MaxDepthOriginal { get; private set; }
        public double MaxVelocity { get; private set; }
        public double MaxVelocityOriginal { get; private set; }
        public DischargeUncertaintyCalculations IsoDischargeUncertainty { get; private set; }
        public DischargeUncertaintyCalculations IveDischargeUncertainty { get; private set; }
        public string ConfigurationChanges { get; private set; }
        public string SummaryOfChanges { get; private set; }
        public List<string> StationWarnings { get; private set; }

        /// <summary>The used rows, as the summary grid and the report list them.</summary>
        public List<FilesViewEditedStationData> MeasurementSummaryList { get; private set; }

        /// <summary>
        /// DataFileEdited, FlowTrackerDataFile and EditedStationDataGridList are dereferenced
        /// without checks, so all three must be set before this runs. Each "Original" value is
        /// computed the same way as its partner but from FlowTrackerDataFile, so the edited and
        /// opened values can be compared.
        /// </summary>
        private void UpdateSummaryValues()
        {
            var edited = DataFileEdited;
            var calculations = edited.Calculations;
            StationsCount = edited.Stations.Count;
            TotalDischarge = calculations.Discharge;
            TotalArea = calculations.Area;
            TotalWidth = calculations.Width;
            MeanDepth = calculations.Depth;
            MeanSnr = calculations.Snr;
            MeanTemperature = calculations.Temperature;
            // Only the X component of the file's mean velocity vector is kept.
            MeanVelocity = calculations.Velocity.X;
            IsoDischargeUncertainty = calculations.UncertaintyIso;
            IveDischargeUncertainty = calculations.UncertaintyIve;
            WettedPerimeter = WettedPerimeterOf(edited);
            WettedPerimeterOriginal = WettedPerimeterOf(FlowTrackerDataFile);
            AverageVelocity = AverageVelocityOf(edited);
            AverageVelocityOriginal = AverageVelocityOf(FlowTrackerDataFile);
            MaxDepth = MaxOf(edited.Stations.Select(s => s.Depth));
            MaxDepthOriginal = MaxOf(FlowTrackerDataFile.Stations.Select(s => s.Depth));
            MaxVelocity = MaxOf(edited.Stations.Select(s => s.Calculations.MeanVelocityInVertical.X));
            MaxVelocityOriginal = MaxOf(FlowTrackerDataFile.Stations.Select(s => s.Calculations.MeanVelocityInVertical.X));
            // A snapshot of the used rows at this moment; later edits to the grid list are not
            // reflected until this method runs again.
            MeasurementSummaryList = EditedStationDataGridList.Where(r => r.UseStation).ToList();
            // A null property name, under the INotifyPropertyChanged convention, asks bindings to
            // refresh every property, which covers all the private-set summary values above.
            NotifyPropertyChanged(null);
        }

        /// <summary>The length of the bed line from station to station (location against depth).</summary>
        private static double WettedPerimeterOf(DataFile dataFile)
        {
            // Stations missing a location or a depth are dropped first, so the line joins their
            // valid neighbours directly. The sum adds the straight distance between each pair of
            // neighbours: (0,0) to (3,4) adds 5, then (3,4) to (6,4) adds 3, giving 8. With fewer
            // than two valid stations the loop does not run and the result is 0.
            var stations = dataFile.Stations.Where(s => !double.IsNaN(s.Location) && !double.IsNaN(s.Depth)).ToList();
            double sum = 0;
            for (var i = 1; i < stations.Count; i++)
            {
                sum += Math.Sqrt(Math.Pow(stations[i].Location - stations[i - 1].Location, 2) + Math.Pow(stations[i].Depth - stations[i - 1].Depth, 2));
            }
            return sum;
        }

        private static double AverageVelocityOf(DataFile dataFile)
        {
            // In General mode the average of the X component of the general velocity summary is
            // used; in any other mode the discharge summary's Average is used.
            return dataFile.Configuration.DataCollectionMode == DataCollectionMode.General
                ? CalculationsHelper.GetOnDemandGeneralDataFileVelocitySummary(dataFile).X.Average
                : CalculationsHelper.GetOnDemandDischargeDataFileVelocitySummary(dataFile).Average;
        }

        private static double MaxOf(IEnumerable<double> values)
        {
            // NaN values are removed; DefaultIfEmpty then makes an empty or all-NaN input return
            // NaN instead of letting Max throw InvalidOperationException. For example, {1.2, NaN,
            // 0.8} gives 1.2.
            return values.Where(v => !double.IsNaN(v)).DefaultIfEmpty(double.NaN).Max();
        }

        /// <summary>The file's warnings, then one line per used row that has any.</summary>
        private List<string> GetWarnings()
        {
            var warnings = new List<string>();
            // All file-level warnings are translated and joined with ", " into a single line.
            if (DataFileEdited != null && DataFileEdited.Calculations.Warnings != QualityControlWarnings.None)
            {
                warnings.Add(string.Join(", ", DataFileEdited.Calculations.Warnings.ToList().Select(w => w.Translate())));
            }
            if (EditedStationDataGridList != null)
            {
                // Each used row that has warnings becomes one line of the form "<station label>
                // <number> (<depth fraction>): <warnings>"; the bracketed fraction is left out
                // when DepthFractional is NaN. If neither source is present, the list comes back
                // empty.
                warnings.AddRange(EditedStationDataGridList.Where(r => r.UseStation && !string.IsNullOrEmpty(r.Warnings))
                    .Select(r => Lang.PC_OpenFile_FileTab_StationTable_StationNumber + " " + r.StationNumber
                                 + (double.IsNaN(r.DepthFractional) ? "" : " (" + r.DepthFractional.ToString(CultureInfo.CurrentCulture) + ")")
                                 + ": " + r.Warnings));
            }
            return warnings;
        }

        #endregion

        #region Units and layout

        /// <summary>
        /// Each unit name is read from the current display unit on every get, so after a units
        /// change a property-change notification is enough to update the labels. Tilt and velocity
        /// angle both use the Angle measurement.
        /// </summary>
        public string AreaUnits { get { return Measurements.Area.DisplayUnit.Name; } }
        public string AveragingTimeUnits { get { return Measurements.TimeSpan.DisplayUnit.Name; } }
        public string DepthUnits { get { return Measurements.Depth.DisplayUnit.Name; } }
        public string DischargeUnits { get { return Measurements.Flow.DisplayUnit.Name; } }
        public string DistanceUnits { get { return Measurements.Distance.DisplayUnit.Name; } }
        public string PercentUnits { get { return Measurements.FractionPercent.DisplayUnit.Name; } }
        public string SalinityUnits { get { return Measurements.Salinity.DisplayUnit.Name; } }
        public string SnrUnits { get { return Measurements.Snr.DisplayUnit.Name; } }
        public string SoundSpeedUnits { get { return Measurements.SoundSpeed.DisplayUnit.Name; } }
        public string TemperatureUnits { get { return Measurements.Temperature.DisplayUnit.Name; } }
        public string TiltUnits { get { return Measurements.Angle.DisplayUnit.Name; } }
        public string VelocityAngleUnits { get { return Measurements.Angle.DisplayUnit.Name; } }
        public string VelocityUnits { get { return Measurements.WaterSpeed.DisplayUnit.Name; } }

        public double DefaultChartColumnWidth { get { return 100; } }

        public double DefaultDataGridWidth
        {
            get { return _defaultDataGridWidth; }
            set { SetProperty(ref _defaultDataGridWidth, value); }
        }

        public double DefaultDataGridHeight
        {
            get { return _defaultDataGridHeight; }
            set { SetProperty(ref _defaultDataGridHeight, value); }
        }

        /// <summary>Tells the bindings that the settings and what is shown with them may have changed.</summary>
        private void UpdateDisplayedSettings()
        {
            // Uses the same refresh-everything notification as UpdateSummaryValues, so unit names,
            // chart titles and formatted values are all read again.
            NotifyPropertyChanged(null);
        }

        #endregion

        #region Charts

        public bool UpdateVelocityChart { get; set; }

        /// <summary>
        /// Built on every read from the localized label and the current unit name, so a units
        /// change shows up after a notification.
        /// </summary>
        public string VelocitychartTitle { get { return Lang.PC_OpenFile_FileTab_StationTable_Velocity + " (" + VelocityUnits + ")"; } }

        public string LocationchartTitle { get { return Lang.PC_OpenFile_FileTab_StationTable_Location + " (" + DistanceUnits + ")"; } }

        /// <summary>Stations running from right to left are drawn with the location axis reversed.</summary>
        public bool IsXAxisReversed { get; private set; }

        /// <summary>Mean velocity in the vertical against location, one pair per used station.</summary>
        public List<KeyValuePair<double, double>> VelocityxVsLocation { get; private set; }

        public List<KeyValuePair<double, double>> VelocityXpointVsLocation { get; private set; }

        public List<KeyValuePair<double, double>> VelocityYpointVsLocation { get; private set; }

        public List<double> VelocityZavg { get; private set; }

        /// <summary>The bed line (location, negative depth) of the edited stations.</summary>
        public List<KeyValuePair<double, double>> DepthVsLocation { get; private set; }

        public List<KeyValuePair<int, double>> TemperatureChartData { get; private set; }
        public List<KeyValuePair<int, double>> TiltChartData { get; private set; }
        public List<KeyValuePair<int, double>> BatteryChartData { get; private set; }
        public List<KeyValuePair<int, double>> AreaChartData { get; private set; }
        public List<KeyValuePair<int, double>> WidthChartData { get; private set; }
        public List<KeyValuePair<int, double>> SnrChartData { get; private set; }
        public List<KeyValuePair<int, double>> SamplesChartData { get; private set; }
        public List<KeyValuePair<int, double>> SpikesChartData { get; private set; }
        public List<KeyValuePair<int, double>> VelocityStandardErrorChartData { get; private set; }
        public List<KeyValuePair<int, double>> VelocityAngleChartData { get; private set; }

        public List<FilesViewTimeSeriesChartSettings> TimeSeriesChartSettings
        {
            // Created from the defaults on first read and reused afterwards.
            get { return _timeSeriesChartSettings ?? (_timeSeriesChartSettings = FilesViewTimeSeriesChartSettings.ResetChartsToDefaults()); }
        }

        private void UpdateVelocityChartData()
        {
            // A station can appear in several rows. Grouping by StationId and keeping the first
            // row gives one entry per station, so station-level values such as location, mean
            // velocity and depth are counted once. For example, a station with three point rows
            // gives one velocity pair.
            var used = EditedStationDataGridList.Where(r => r.UseStation).ToList();
            var stations = used.GroupBy(r => r.StationId).Select(g => g.First()).ToList();
            VelocityxVsLocation = stations.Where(r => !double.IsNaN(r.MeanStationVelocity))
                .Select(r => new KeyValuePair<double, double>(Measurements.Distance.ConvertToDisplayUnit(r.Location), Measurements.WaterSpeed.ConvertToDisplayUnit(r.MeanStationVelocity))).ToList();
            // Only rows with a point and non-NaN Vx and Vy are kept, so the X and Y point series
            // have the same length and line up index by index.
            var points = used.Where(r => r.Point != null && !double.IsNaN(r.Vx) && !double.IsNaN(r.Vy)).ToList();
            VelocityXpointVsLocation = points.Select(r => new KeyValuePair<double, double>(Measurements.Distance.ConvertToDisplayUnit(r.Location), Measurements.WaterSpeed.ConvertToDisplayUnit(r.Vx))).ToList();
            VelocityYpointVsLocation = points.Select(r => new KeyValuePair<double, double>(Measurements.Distance.ConvertToDisplayUnit(r.Location), Measurements.WaterSpeed.ConvertToDisplayUnit(r.Vy))).ToList();
            // Unlike the other series, these Vz values stay in their stored units and carry no
            // location.
            VelocityZavg = used.Where(r => !double.IsNaN(r.Vz)).Select(r => r.Vz).ToList();
            // Reversed only when there are at least two stations and the last lies at a smaller
            // location than the first, as when locations run from 20 down to 0; a single station
            // is never reversed.
            IsXAxisReversed = stations.Count > 1 && stations.Last().Location < stations.First().Location;
            // Depth is negated so the bed is drawn below zero: a depth of 1.5 in display units
            // becomes -1.5.
            DepthVsLocation = stations.Where(r => !double.IsNaN(r.Depth))
                .Select(r => new KeyValuePair<double, double>(Measurements.Distance.ConvertToDisplayUnit(r.Location), -Measurements.Depth.ConvertToDisplayUnit(r.Depth))).ToList();
            if (VelocityxVsLocation.Count == 0)
                VelocityxVsLocation = null;
            // The sensor, area and diagnostic charts are rebuilt from the same grid list.
            UpdateSensorCharts();
            UpdateAreaCharts();
            UpdateDiagnosticCharts();
        }

        /// <summary>
        /// Starts from the used rows, optionally keeping one row per station. Each value is
        /// converted to display units unless measurement is null, which leaves counts such as
        /// samples and spikes as they are. Pairs whose converted value is NaN are dropped. The key
        /// is StationNumber, so when perStation is false, several point rows of one station share a
        /// key.
        /// </summary>
        private List<KeyValuePair<int, double>> ChartData(Func<FilesViewEditedStationData, double> value, Measurement measurement, bool perStation)
        {
            var rows = EditedStationDataGridList.Where(r => r.UseStation);
            if (perStation)
                rows = rows.GroupBy(r => r.StationId).Select(g => g.First());
            return rows.Select(r => new KeyValuePair<int, double>(r.StationNumber, measurement == null ? value(r) : measurement.ConvertToDisplayUnit(value(r))))
                .Where(p => !double.IsNaN(p.Value)).ToList();
        }

        public void UpdateSensorCharts()
        {
            // Each of these three methods returns without change when there is no grid list, so
            // its series keep their previous values.
            if (EditedStationDataGridList == null)
                return;
            TemperatureChartData = ChartData(r => r.Temperature, Measurements.Temperature, false);
            TiltChartData = ChartData(r => r.Tilt, Measurements.Angle, false);
            // NaN when the row has no point or no battery statistics, and ChartData then drops
            // that row.
            BatteryChartData = ChartData(r => r.Point == null || r.Point.SampleStatistics.BatteryVoltage == null ? double.NaN : r.Point.SampleStatistics.BatteryVoltage.Average, Measurements.Voltage, false);
            NotifyPropertyChanged(nameof(TemperatureChartData));
            NotifyPropertyChanged(nameof(TiltChartData));
            NotifyPropertyChanged(nameof(BatteryChartData));
        }

        public void UpdateAreaCharts()
        {
            if (EditedStationDataGridList == null)
                return;
            // Area and width are per-station values, so only one row per station is plotted.
            AreaChartData = ChartData(r => r.Area, Measurements.Area, true);
            WidthChartData = ChartData(r => r.Width, Measurements.Distance, true);
            NotifyPropertyChanged(nameof(AreaChartData));
            NotifyPropertyChanged(nameof(WidthChartData));
        }

        public void UpdateDiagnosticCharts()
        {
            if (EditedStationDataGridList == null)
                return;
            SnrChartData = ChartData(r => r.Snr, Measurements.Snr, false);
            // Samples and spikes are counts, so no measurement conversion is applied.
            SamplesChartData = ChartData(r => r.Samples, null, false);
            SpikesChartData = ChartData(r => r.Spikes, null, false);
            VelocityStandardErrorChartData = ChartData(r => r.VelocityStandardError, Measurements.WaterSpeed, false);
            VelocityAngleChartData = ChartData(r => r.VelocityAngle, Measurements.Angle, false);
            NotifyPropertyChanged(nameof(SnrChartData));
            NotifyPropertyChanged(nameof(SamplesChartData));
            NotifyPropertyChanged(nameof(SpikesChartData));
            NotifyPropertyChanged(nameof(VelocityStandardErrorChartData));
            NotifyPropertyChanged(nameof(VelocityAngleChartData));
        }

        #endregion

        #region Point time series

        // Each series holds (seconds from the point's first sample, value in display units); the
        // running average is the mean of the samples up to each one.
        public List<KeyValuePair<double, double>> PointTemperatures { get; private set; }
        public List<KeyValuePair<double, double>> PointTemperaturesAverage { get; private set; }
        public List<KeyValuePair<double, double>> PointPressures { get; private set; }
        public List<KeyValuePair<double, double>> PointPressuresAverage { get; private set; }
        public List<KeyValuePair<double, double>> PointSoundSpeeds { get; private set; }
        public List<KeyValuePair<double, double>> PointSoundSpeedsAverage { get; private set; }
        public List<KeyValuePair<double, double>> PointVoltages { get; private set; }
        public List<KeyValuePair<double, double>> PointVoltagesAverage { get; private set; }
        public List<KeyValuePair<double, double>> PointPitch { get; private set; }
        public List<KeyValuePair<double, double>> PointPitchAverage { get; private set; }
        public List<KeyValuePair<double, double>> PointRoll { get; private set; }
        public List<KeyValuePair<double, double>> PointRollAverage { get; private set; }
        public List<KeyValuePair<double, double>> PointVelocitiesX { get; private set; }
        public List<KeyValuePair<double, double>> PointVelocitiesY { get; private set; }
        public List<KeyValuePair<double, double>> PointVelocitiesZ { get; private set; }
        public List<KeyValuePair<double, double>> PointSnrBeam1 { get; private set; }
        public List<KeyValuePair<double, double>> PointSnrBeam2 { get; private set; }
        public List<KeyValuePair<double, double>> PointSnrBeam3 { get; private set; }

        /// <summary>Fills the point charts' series from the samples of the selected point.</summary>
        public void UpdateTimeSeriesFromArray()
        {
            // If no row matches, the row has no point, or no details are found, the sample list is
            // empty and every series becomes an empty list instead of keeping the previous point's
            // data.
            var row = EditedStationDataGridList == null ? null : EditedStationDataGridList.FirstOrDefault(r => r.Id == CurrentPointId);
            PointMeasurementDetails details = null;
            if (row != null && row.Point != null)
                details = GetEditedPointDetails(row.Point);
            var samples = details == null ? new List<Sample>() : details.Samples.ToList();
            // Times are measured from the first sample in the list's order: samples at 10:00:00
            // and 10:00:01.5 get keys 0 and 1.5.
            var start = samples.Count == 0 ? DateTime.MinValue : samples[0].Time;
            // Converts each sample with the given function and drops NaN results, so a series can
            // skip some sample times.
            Func<Func<Sample, double>, List<KeyValuePair<double, double>>> series = value =>
                samples.Select(s => new KeyValuePair<double, double>((s.Time - start).TotalSeconds, value(s))).Where(p => !double.IsNaN(p.Value)).ToList();

            PointTemperatures = series(s => Measurements.Temperature.ConvertToDisplayUnit(s.Sensors.Temperature));
            PointPressures = series(s => Measurements.Pressure.ConvertToDisplayUnit(s.Sensors.Pressure));
            PointSoundSpeeds = series(s => Measurements.SoundSpeed.ConvertToDisplayUnit(s.Sensors.SoundSpeed));
            PointVoltages = series(s => Measurements.Voltage.ConvertToDisplayUnit(s.Sensors.Voltage));
            PointPitch = series(s => Measurements.Angle.ConvertToDisplayUnit(Pitch(s.Sensors.Accelerometer)));
            PointRoll = series(s => Measurements.Angle.ConvertToDisplayUnit(Roll(s.Sensors.Accelerometer)));
            PointVelocitiesX = series(s => Measurements.WaterSpeed.ConvertToDisplayUnit(s.Adv.Velocity.X));
            PointVelocitiesY = series(s => Measurements.WaterSpeed.ConvertToDisplayUnit(s.Adv.Velocity.Y));
            PointVelocitiesZ = series(s => Measurements.WaterSpeed.ConvertToDisplayUnit(s.Adv.Velocity.Z));
            // The beams Beam0, Beam1 and Beam2 fill PointSnrBeam1, PointSnrBeam2 and
            // PointSnrBeam3, in that order.
            PointSnrBeam1 = series(s => Measurements.Snr.ConvertToDisplayUnit(s.Adv.Snr.Beam0));
            PointSnrBeam2 = series(s => Measurements.Snr.ConvertToDisplayUnit(s.Adv.Snr.Beam1));
            PointSnrBeam3 = series(s => Measurements.Snr.ConvertToDisplayUnit(s.Adv.Snr.Beam2));
            // Running averages are made only for the six sensor series, from the series that
            // already have NaN values removed; the velocity and SNR series have none.
            PointTemperaturesAverage = RunningAverage(PointTemperatures);
            PointPressuresAverage = RunningAverage(PointPressures);
            PointSoundSpeedsAverage = RunningAverage(PointSoundSpeeds);
            PointVoltagesAverage = RunningAverage(PointVoltages);
            PointPitchAverage = RunningAverage(PointPitch);
            PointRollAverage = RunningAverage(PointRoll);
            NotifyPropertyChanged(null);
        }

        private static List<KeyValuePair<double, double>> RunningAverage(List<KeyValuePair<double, double>> values)
        {
            var result = new List<KeyValuePair<double, double>>();
            double sum = 0;
            // The mean of the values so far, placed at each value's key: 2, 4, 6 give 2, 3, 4.
            for (var i = 0; i < values.Count; i++)
            {
                sum += values[i].Value;
                result.Add(new KeyValuePair<double, double>(values[i].Key, sum / (i + 1)));
            }
            return result;
        }

        /// <summary>Pitch (about the probe's Y axis) in degrees from the accelerometer.</summary>
        private static double Pitch(XyzData accelerometer)
        {
            // atan2 of X against the length of the Y–Z component, converted from radians to
            // degrees: (0,0,1) gives 0 and (1,0,0) gives 90.
            return Math.Atan2(accelerometer.X, Math.Sqrt(accelerometer.Y * accelerometer.Y + accelerometer.Z * accelerometer.Z)) * 180 / Math.PI;
        }

        /// <summary>Roll (about the probe's X axis) in degrees from the accelerometer.</summary>
        private static double Roll(XyzData accelerometer)
        {
            // The same as pitch with X and Y swapped: (0,1,1) gives atan2(1, 1), which is 45.
            return Math.Atan2(accelerometer.Y, Math.Sqrt(accelerometer.X * accelerometer.X + accelerometer.Z * accelerometer.Z)) * 180 / Math.PI;
        }

        #endregion
    }
}
