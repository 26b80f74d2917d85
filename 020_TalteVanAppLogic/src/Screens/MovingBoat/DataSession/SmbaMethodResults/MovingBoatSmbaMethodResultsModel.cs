/*
 * Builds the SMBA results view for a moving-boat session. The constructor walks the session's ADCP
 * measurements in order. Each transect gets an includable row, and each SMBA measurement is run
 * through one shared SmbaMethod calculator whose results become a row and a chart line. Toggling a
 * row's IsIncluded feeds back into the warning text and the chart layer visibility.
 * UpdateMovingBedCorrectionParameters averages the included SMBA rows into a moving-bed correction
 * written onto each included transect's setup. ExportCsv writes every SMBA row to a file. The
 * constructor also advances the session's active station index.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaDataCollection;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.Tools;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.Framework.UI.Charting.Drawing;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Globals.Tools;
using TalteVan.Localization;
using TalteVan.Units;
using TrackReference = TalteVan.Framework.Data.TrackReference;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.SmbaMethodResults
{
    public class MovingBoatSmbaMethodResultsModel : ModelBase
    {
        private string _smbaMethodWarnings;
        private bool _smbaCorrectionRecommended;

        /// <summary>
        /// Shared calculator reused for every SMBA measurement. Each
        /// CreateSmbaMethodStatisticalParameters call overwrites its results, so its properties
        /// must be read right after that call and before the next measurement.
        /// </summary>
        readonly SmbaMethod _smbaMethod;
        readonly MovingBoatDataSessionModel _dataSession;

        public MovingBoatSmbaMethodResultsModel(MovingBoatDataSessionModel dataSession)
        {
            _smbaMethod = new SmbaMethod();
            SmbaMethodFiles = new ObservableCollection<MovingBoatSmbaMethodResultsSmbaFileModel>();
            TransectFiles = new ObservableCollection<MovingBoatSmbaMethodResultsTransectFileModel>();

            _dataSession = dataSession;

            ChartConfiguration chartConfig = new ChartConfiguration(
                new AxisConfiguration(Lang.SmbaMethodResults_Duration, true, Visibility.Visible,
                    Visibility.Visible, Measurements.TimeSpan, false, 1),
                new AxisConfiguration(Lang.SmbaMethodResults_MovingBedVelocity, true,
                    Visibility.Visible, Visibility.Visible, Measurements.WaterSpeed, false, 0.001),
                false, true);

            MovingBedVelocityChart = new ChartModel(chartConfig,
                IntSize.Zero, new Range(0.0, 100.0), new Range(0.0, 10.0), new Range(0.0, 100.0));

            MovingBedVelocityChart.AddFrameElement(new Legend(MovingBedVelocityChart)
            {
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top
            });
            
            // One point array per SMBA measurement, in the same order as the chart layers and
            // SmbaMethodFiles.
            List<XyData[]> chartData = new List<XyData[]>();
            int durationOffset = 0;
            var colors = Colors.DefaultMultiLineColors;

            // Picks line colors cyclically. With 5 colors, the sixth layer (index 5) reuses color
            // 0 because 5 % 5 = 0.
            int chartLayerIndex = 0;
            // Measurement types other than Transect and Smba add no row and no layer.
            foreach (MovingBoatAdcpMeasurementModel measurement in dataSession.AdcpMeasurements)
            {
                switch (measurement.AdcpMeasurementType)
                {
                    case AdcpMeasurementType.Transect:
                        TransectFiles.Add(new MovingBoatSmbaMethodResultsTransectFileModel(
                            measurement.AdcpMeasurementId));
                        break;
                    case AdcpMeasurementType.Smba:
                        // Must run before the row below is built, because the row reads the
                        // calculator's freshly computed properties.
                        CreateSmbaMethodStatisticalParameters(measurement);

                        SmbaMethodFiles.Add(new MovingBoatSmbaMethodResultsSmbaFileModel(
                            measurement.AdcpMeasurementId,
                            _smbaMethod.DistanceMovedUpStream,
                            _smbaMethod.DurationOfTest,
                            _smbaMethod.MeanMbVelocity,
                            _smbaMethod.MeanNearBedVelocity,
                            _smbaMethod.MeanWaterVelocity,
                            _smbaMethod.MeanRange,
                            _smbaMethod.PotentialError));

                        //Create chart for SMBA assessment
                        chartData.Add(Enumerable.Range(0, _smbaMethod.MbVelocityArray.Count - durationOffset)
                            .Select(duration => new XyData(duration, 
                                Measurements.WaterSpeed.ConvertToDisplayUnit(
                                    _smbaMethod.MbVelocityArray[duration + durationOffset]))).ToArray());

                        // Points are taken from MbVelocityArray starting at durationOffset and are
                        // re-indexed from 0. For example, if the previous SMBA left 120 entries
                        // and this one leaves 300, the layer plots 180 points, x 0 to 179, from
                        // entries 120 to 299. Storing the count here sets the start point for the
                        // next SMBA.
                        durationOffset = _smbaMethod.MbVelocityArray.Count;

                        // Exactly one layer per SMBA row, added in the same order as the rows.
                        // UpdateMovingBedVelocityChart relies on layer i matching row i.
                        MovingBedVelocityChart.AddLayer(new SimpleLineLayer(
                            measurement.Title,
                            VerticalAxisSide.Left)
                        {
                            LineColor = colors[chartLayerIndex % colors.Count]
                        });

                        // The data is set through the platform dispatcher. The action targets the
                        // most recently added layer and advances chartLayerIndex to the next data
                        // slot.
                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            ((SimpleLineLayer) MovingBedVelocityChart.Layers.Last()).SetData(
                                chartData[chartLayerIndex++]);
                        });

                        // Subscribing after the row is added means any later IsIncluded toggle
                        // recomputes the warnings and the layer visibility.
                        SmbaMethodFiles.Last().PropertyChanged += MovingBoatSmbaMethodResultsModelPropertyChanged;

                        break;
                }
            }

            // Runs once every row exists. All rows start included, so the first warning text
            // covers every SMBA.
            CreateSmbaMethodWarnings();

            // Station progress is only tracked while a collection run is active. Because the
            // settings type is immutable, a copy with the index plus one replaces it.
            if(dataSession.ActiveSmbaDataCollectionSettings != null)
            {
                dataSession.ActiveSmbaDataCollectionSettings = new SmbaDataCollectionSettings(
                    dataSession.ActiveSmbaDataCollectionSettings.NumberOfSmbaStations,
                    dataSession.ActiveSmbaDataCollectionSettings.NumberOfSamplesPerStation,
                    dataSession.ActiveSmbaDataCollectionSettings.CurrentStationIndex + 1);

                if(dataSession.ActiveSmbaDataCollectionSettings.CurrentStationIndex >=
                   dataSession.ActiveSmbaDataCollectionSettings.NumberOfSmbaStations) //index is 0-based, so job is done if incremented index == #stations after measurement added
                {
                    // For example, with 3 stations, a previous index of 2 becomes 3, which is >=
                    // 3, so the user is offered an additional station.
                    GoToNextStationLabel = Lang.SmbaMethodResults_AddAdditionalStation;
                }
                else
                {
                    // For example, with 3 stations, a previous index of 0 becomes 1, so the label
                    // reads station 2 through CurrentStationNumber.
                    GoToNextStationLabel = Lang.SmbaMethodResults_GoToStation + " " +
                        dataSession.ActiveSmbaDataCollectionSettings.CurrentStationNumber;
                }
            }
        }

        /// <summary>
        /// Walks rows and layers by the same index. Visibility is only written when it differs from
        /// the row's IsIncluded.
        /// </summary>
        public void UpdateMovingBedVelocityChart()
        {
            for (int i = 0; i < SmbaMethodFiles.Count; i++)
            {
                if (SmbaMethodFiles[i].IsIncluded && !MovingBedVelocityChart.Layers[i].IsVisible)
                {
                    MovingBedVelocityChart.Layers[i].IsVisible = true;
                }
                else if (!SmbaMethodFiles[i].IsIncluded && MovingBedVelocityChart.Layers[i].IsVisible)
                {
                    MovingBedVelocityChart.Layers[i].IsVisible = false;
                }
            }
        }

        public MovingBoatDataSessionModel DataSession => _dataSession;
        public ChartModel MovingBedVelocityChart { get; set; }
        public string SmbaMethodWarnings
        {
            get => _smbaMethodWarnings;
            set => SetProperty(ref _smbaMethodWarnings, value);
        }

        public bool SmbaCorrectionRecommended
        {
            get => _smbaCorrectionRecommended;
            set => SetProperty(ref _smbaCorrectionRecommended, value);
        }

        public ObservableCollection<MovingBoatSmbaMethodResultsSmbaFileModel> SmbaMethodFiles { get; }
        public ObservableCollection<MovingBoatSmbaMethodResultsTransectFileModel> TransectFiles { get; }
        
        /// <summary>
        /// Assigned only in the constructor. It stays null when the session has no active SMBA
        /// collection settings.
        /// </summary>
        public string GoToNextStationLabel { get; }

        /// <summary>
        /// Only IsIncluded changes, as tested through IsNullOrValue, trigger a recompute of the
        /// warnings and the chart visibility.
        /// </summary>
        private void MovingBoatSmbaMethodResultsModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "IsIncluded"))
            {
                CreateSmbaMethodWarnings();
                UpdateMovingBedVelocityChart();
            }
        }

        /// <summary>
        /// Applies an SMBA-based moving-bed correction to each transect whose row is included. It
        /// averages the moving-bed and near-bed velocities of the included SMBA rows.
        /// </summary>
        public void UpdateMovingBedCorrectionParameters()
        {
            foreach(var measurement in _dataSession.AdcpMeasurements)
            {
                if (measurement.AdcpMeasurementType == AdcpMeasurementType.Transect)
                {
                    MovingBoatSmbaMethodResultsTransectFileModel[] transects =
                        TransectFiles.Where(t => t.MeasurementId == measurement.AdcpMeasurementId).ToArray();

                    // A transect is touched only when exactly one row carries its id and that row
                    // is included.
                    if (transects.Length == 1 && transects[0].IsIncluded)
                    {
                        double mbVelocitySum = 0;
                        double nearBedVelocitySum = 0;
                        List<string> selectedMeasurements = new List<string>();

                        foreach (var smbaFile in SmbaMethodFiles)
                        {
                            if (smbaFile.IsIncluded)
                            {
                                selectedMeasurements.Add(smbaFile.MeasurementId);

                                if(smbaFile.MeanMovingBedVelocity >= 0) //Discounts negative moving bed velocities from the average
                                {
                                    mbVelocitySum += smbaFile.MeanMovingBedVelocity;
                                }

                                // Near-bed velocities are summed regardless of sign. A negative
                                // moving-bed row adds nothing to its sum but still counts in the
                                // divisor below, so rows 0.10 and -0.05 give 0.10 / 2 = 0.05.
                                nearBedVelocitySum += smbaFile.MeanNearBedVelocity;
                            }
                        }

                        // Divides by the included row count. For example, with included rows 0.10
                        // and 0.20 out of 3 rows, the average is 0.15. With no included rows, the
                        // average is 0.
                        double averageMbVelocity = mbVelocitySum / Math.Max(selectedMeasurements.Count, 1);
                        double averageNearBedVelocity = nearBedVelocitySum / Math.Max(selectedMeasurements.Count, 1);

                        if (!measurement.SamplesLoaded)
                        {
                            measurement.LoadSamples();
                        }

                        // The correction records the ids of the included SMBA rows, so changing
                        // the selection changes its serialized form.
                        MovingBedCorrection newMovingBedCorrection = new MovingBedCorrection(
                            MovingBedCorrectionType.Smba, 
                            averageMbVelocity, 
                            averageNearBedVelocity,
                            selectedMeasurements);

                        //If track reference hasn't been set yet or moving bed correction selection changed, update transect setup
                        if (measurement.TransectSetup.SystemConfiguration.TrackReference !=
                                TrackReference.BottomTrack ||
                            measurement.TransectSetup.SystemConfiguration.MovingBedCorrection?.Serialize().ToString() !=
                            newMovingBedCorrection.Serialize().ToString())
                        {
                            // Forces bottom-track reference and swaps in the new correction. The
                            // whole TransectSetup is then replaced with a clone carrying the
                            // changed configuration.
                            SystemConfiguration newSystemConfig = measurement.TransectSetup.SystemConfiguration
                                .CloneWithChanges
                                (
                                    trackReference: TrackReference.BottomTrack,
                                    movingBedCorrection: newMovingBedCorrection
                                );

                            measurement.TransectSetup =
                                measurement.TransectSetup.CloneWithChanges(systemConfiguration: newSystemConfig);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Ensures samples are loaded and the measurement uses bottom-track reference without a
        /// moving-bed correction. It then feeds every sample's RiverData to the shared calculator,
        /// whose properties hold the results afterwards.
        /// </summary>
        private void CreateSmbaMethodStatisticalParameters(MovingBoatAdcpMeasurementModel smbaMeasurement)
        {
            if (!smbaMeasurement.SamplesLoaded)
            {
                smbaMeasurement.LoadSamples();
            }

            //Update to BT track reference (SMBA method takes in StreamPro BT vels)
            //check if track reference is set to BT already (will be set once MB correction is applied)
            if (smbaMeasurement.TransectSetup.SystemConfiguration.TrackReference != TrackReference.BottomTrack)
            {
                SystemConfiguration newSystemConfig = smbaMeasurement.TransectSetup.SystemConfiguration
                    .CloneWithChanges
                    (
                        trackReference: TrackReference.BottomTrack,
                        movingBedCorrection: null
                    );

                smbaMeasurement.TransectSetup =
                    smbaMeasurement.TransectSetup.CloneWithChanges(systemConfiguration: newSystemConfig);

            }

            ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> samplesList = smbaMeasurement.Samples;

            // Copies each sample's RiverData in sample order into a plain array for the
            // calculator.
            var riverDataArray = new RiverData[samplesList.Count];
            for (int i = 0; i < samplesList.Count; i++)
            {
                riverDataArray[i] = samplesList[i].RiverData;
            }

            RiverUserSetup riverUserSetup = MovingBoatCalculationsHelper.GetUserSetupFromTransectSetup(smbaMeasurement.TransectSetup);
            _smbaMethod.CalculateSmbaMethodStatisticalParameters(riverDataArray, riverUserSetup);
        }

        /// <summary>
        /// Rebuilds the warning text from the included rows only and resets
        /// SmbaCorrectionRecommended first, so excluding the offending rows clears the
        /// recommendation.
        /// </summary>
        private void CreateSmbaMethodWarnings()
        {
            StringBuilder smbaWarningBuilder = new StringBuilder();
            SmbaCorrectionRecommended = false;

            // PotentialError is treated as a fraction, and anything above 1 percent triggers the
            // correction warning. For example, 0.015 gives 1.5 > 1, while 0.01 gives exactly 1 and
            // does not.
            if (SmbaMethodFiles.Any(smbaFile => smbaFile.PotentialError*100.0 > 1 && smbaFile.IsIncluded))
            {
                SmbaCorrectionRecommended = true;
                smbaWarningBuilder.Append(Lang.SmbaMethodResults_Warnings_CorrectionRecommended);
            }

            if (!SmbaCorrectionRecommended)
            {
                smbaWarningBuilder.Append(Lang.SmbaMethodResults_Warnings_NoCorrectionRecommended);
            }

            SmbaMethodWarnings = smbaWarningBuilder.ToString();
        }

        /// <summary>
        /// Writes a header naming each column with its current display unit abbreviation, then one
        /// line per SMBA row. StreamWriter(path) creates the file or overwrites an existing one.
        /// </summary>
        public void ExportCsv(string path)
        {
            using (StreamWriter smbaCsv = new StreamWriter(path))
            {
                smbaCsv.WriteLine(GlobalUtilities.QuoteCsvFieldValueIfNeeded(Lang.SmbaMethodResults_MeasurementName) + "," +
                    GlobalUtilities.QuoteCsvFieldValueIfNeeded($"{Lang.SmbaMethodResults_DistanceMovedUpstream} ({Measurements.Distance.DisplayUnit.Abbreviation})") + "," +
                    GlobalUtilities.QuoteCsvFieldValueIfNeeded($"{Lang.SmbaMethodResults_DurationOfTest} ({Measurements.TimeSpan.DisplayUnit.Abbreviation})") + "," +
                    GlobalUtilities.QuoteCsvFieldValueIfNeeded($"{Lang.SmbaMethodResults_MeanMovingBedVelocity} ({Measurements.WaterSpeed.DisplayUnit.Abbreviation})") + "," +
                    GlobalUtilities.QuoteCsvFieldValueIfNeeded($"{Lang.SmbaMethodResults_MeanNearBedBedVelocity} ({Measurements.WaterSpeed.DisplayUnit.Abbreviation})") + "," +
                    GlobalUtilities.QuoteCsvFieldValueIfNeeded($"{Lang.SmbaMethodResults_MeanWaterVelocity} ({Measurements.WaterSpeed.DisplayUnit.Abbreviation})") + "," +
                    GlobalUtilities.QuoteCsvFieldValueIfNeeded($"{Lang.SmbaMethodResults_MeanRangeFromTransducer} ({Measurements.Depth.DisplayUnit.Abbreviation})") + "," +
                    GlobalUtilities.QuoteCsvFieldValueIfNeeded($"{Lang.SmbaMethodResults_PotentialError} ({Measurements.FractionPercent.DisplayUnit.Abbreviation})"));

                foreach (var smbaFile in SmbaMethodFiles)
                {
                    // Every SMBA row is written whether or not it is included. Values are
                    // converted to display units, and each field is quoted by
                    // QuoteCsvFieldValueIfNeeded.
                    smbaCsv.WriteLine(GlobalUtilities.QuoteCsvFieldValueIfNeeded(AdcpMeasurementStorageInfo.GetDisplayNameFromId(smbaFile.MeasurementId)) + "," +
                        GlobalUtilities.QuoteCsvFieldValueIfNeeded(Measurements.Distance.ConvertToDisplayUnitAndFormat(smbaFile.DistanceMovedUpstream)) + "," +
                        GlobalUtilities.QuoteCsvFieldValueIfNeeded(Measurements.TimeSpan.ConvertToDisplayUnitAndFormat(smbaFile.DurationOfTest)) + "," +
                        GlobalUtilities.QuoteCsvFieldValueIfNeeded(Measurements.WaterSpeed.ConvertToDisplayUnitAndFormat(smbaFile.MeanMovingBedVelocity)) + "," +
                        GlobalUtilities.QuoteCsvFieldValueIfNeeded(Measurements.WaterSpeed.ConvertToDisplayUnitAndFormat(smbaFile.MeanNearBedVelocity)) + "," +
                        GlobalUtilities.QuoteCsvFieldValueIfNeeded(Measurements.WaterSpeed.ConvertToDisplayUnitAndFormat(smbaFile.MeanWaterVelocity)) + "," +
                        GlobalUtilities.QuoteCsvFieldValueIfNeeded(Measurements.Distance.ConvertToDisplayUnitAndFormat(smbaFile.MeanRangeFromTransducer)) + "," +
                        GlobalUtilities.QuoteCsvFieldValueIfNeeded(Measurements.FractionPercent.ConvertToDisplayUnitAndFormat(smbaFile.PotentialError)));
                }
            }
        }
    }
}
