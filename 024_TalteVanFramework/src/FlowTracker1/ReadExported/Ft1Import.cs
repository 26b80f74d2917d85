/*
 * Builds a DataFile from four exported files that share the base name of the given path and differ
 * only by the extensions .dis, .dat, .sum and .ctl, each read through its own reader. FillDataFile
 * is protected, so filling is driven from a derived class. It first cross-checks the readers with
 * Verify, then fills properties, configuration, handheld info, stations with their point
 * measurements, supplemental data, beam checks and section results, in that order. Point
 * measurement details go into a dictionary keyed by point measurement Id, and
 * PointMeasurementDetailsProvider serves them back when WriteDataFileComplete writes the result.
 * The CTL keypad string selects general or discharge handling throughout, and warnings from the
 * imported beam checks are merged with a SMART QC post-section pass at the end.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.QualityControl;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    /// <summary>
    /// Both constructors are protected, so instances come only from derived classes that also
    /// decide when to call FillDataFile.
    /// </summary>
    public abstract class Ft1Import
    {
        /// <summary>
        /// Null until FillDataFile runs; WriteDataFileComplete does nothing while it is null.
        /// </summary>
        public DataFile DataFile { get; protected set; }
        /// <summary>
        /// Snapshot of the flags derived from the last FT1 beam check and the mean boundary status,
        /// taken in FillDataFile before the post-section pass so AddFlowTracker2QualityControl can
        /// merge the user-settable ones back.
        /// </summary>
        public QualityControlWarnings ImportedWarnings { get; protected set; }
        /// <summary>
        /// Supplies the header, per-station point measurements, beam checks, supplemental data and
        /// uncertainties; its overview's unit system is also handed to the SUM and DAT readers.
        /// </summary>
        public DisReader Dis { get; private set; }
        public SumReader Sum { get; private set; }
        /// <summary>
        /// Source of instrument settings and of the keypad mode string that CollectionMode turns
        /// into general or discharge handling everywhere in this class.
        /// </summary>
        public CtlReader Ctl { get; private set; }
        /// <summary>
        /// Raw per-sample records; FillPointMeasurement groups them by MeasurementNumber to form
        /// each point measurement's samples, start time and end time.
        /// </summary>
        public DatReader Dat { get; private set; }

        /// <summary>
        /// Keyed by the Guid of each PointMeasurement created in FillPointMeasurement, and
        /// recreated empty at the start of every FillDataFile, so details from an earlier fill do
        /// not carry over.
        /// </summary>
        protected Dictionary<Guid, PointMeasurementDetails> PointMeasurementDetailsDictionary;

        protected Ft1Import(string wadFileName)
        {
            try
            {
                // An empty string means all four exported files exist; otherwise it lists the
                // absent ones.
                var missingExportedFileList = MissingExportedFileList(wadFileName);
                if (String.IsNullOrEmpty(missingExportedFileList))
                {
                    // DIS is read first because the SUM and DAT readers both need its overview's
                    // unit system.
                    Dis = new DisReader(wadFileName);
                    Sum = new SumReader(wadFileName, Dis.Overview.UnitSystem);
                    Ctl = new CtlReader(wadFileName);
                    Dat = new DatReader(wadFileName, Dis.Overview.UnitSystem);
                }
                else
                {
                    // The message is the list of missing files, for example "DAT, CTL"; the catch
                    // below wraps it like any reader failure.
                    throw new FileNotFoundException(missingExportedFileList);
                }
            }
            catch (Exception ex)
            {
                // Every failure, including the missing-file case above, reaches the caller as an
                // IOException whose inner exception is the original one.
                throw new IOException("Import failed", ex);
            }
        }

        /// <summary>
        /// Takes already-built readers without touching the file system; any of them may be null,
        /// which ImportSucceeded reports.
        /// </summary>
        protected Ft1Import(DisReader dis, SumReader sum, CtlReader ctl, DatReader dat)
        {
            Dis = dis;
            Sum = sum;
            Ctl = ctl;
            Dat = dat;
        }

        public bool ImportSucceeded()
        {
            // True only when all four readers are non-null. The file-based constructor either sets
            // all four or throws, so a false result can only come from the reader-based
            // constructor.
            return (Dis != null && Sum != null && Ctl != null && Dat != null);
        }

        /// <summary>
        /// Implements the DataFile PointMeasurementDetailsProvider function.
        /// </summary>
        /// <param name="pointMeasurement"></param>
        /// <returns></returns>
        public PointMeasurementDetails PointMeasurementDetailsProvider(PointMeasurement pointMeasurement)
        {
            // Plain dictionary lookup: an Id not registered by FillPointMeasurement during the
            // latest FillDataFile throws KeyNotFoundException, and a call before any fill finds
            // the dictionary still null.
            return PointMeasurementDetailsDictionary[pointMeasurement.Id];
        }

        public void WriteDataFileComplete(string outputFileName)
        {
            // Nothing is written until FillDataFile has built a DataFile.
            if (DataFile == null) return;

            if (File.Exists(outputFileName))
            {
                // If an existing output file cannot be deleted, the method throws without writing.
                if (!GlobalUtilities.TryDeleteFile(outputFileName))
                    throw new IOException("Cannot replace existing file " + outputFileName);
            }

            // PointMeasurementDetailsProvider is passed as a delegate, so the writer fetches each
            // point measurement's samples and diagnostics from the dictionary filled during
            // import.
            DataFileComplete.Create(outputFileName, DataFile, PointMeasurementDetailsProvider, null);
        }

        #region Protected Functions
        // Use when SMART QC causes FT1 files to show warnings from cutting logic that FT2 files
        // would not. This modifies parameters in the header to one that gives consistent results, and
        // copies the warnings generated when the file was loaded from the FT1 DLL.
        protected void AddFlowTracker2QualityControl()
        {
            // Only these six flags from the import are carried over; for example imported
            // NoiseLevel and BoundaryInterference are both kept, while any other imported flag is
            // dropped.
            const QualityControlWarnings userSettableWarnings = QualityControlWarnings.BoundaryInterference |
                QualityControlWarnings.LowSnr | QualityControlWarnings.SnrDiffersBetweenBeams |
                QualityControlWarnings.NoiseLevel | QualityControlWarnings.PeakPosition | QualityControlWarnings.PeakShape;

            // Set before the post-section pass is called, so that pass runs with an SNR threshold
            // of 4.
            DataFile.Configuration.QualityControl.SnrThreshold = 4;
            SmartQCCalculations.PostSection(DataFile, true);
            // OR-merge: flags raised by the pass stay set and the masked imported flags are added
            // on top, so this step can add warnings but never clears one.
            DataFile.Calculations.Warnings |= (ImportedWarnings & userSettableWarnings);
        }

        protected DataCollectionMode CollectionMode()
        {
            // Exact, case-sensitive match on the CTL keypad text; any other text, including
            // "KEYPAD GENERAL", gives General, and Verify rejects text that is neither of the two
            // values.
            return (Ctl.KeypadMode.Equals("KEYPAD DISCHARGE") ? DataCollectionMode.Discharge : DataCollectionMode.General);
        }

        protected void FillBeamCheckSummary()
        {
            // Each DIS beam check becomes one summary, in the reader's order, with the result
            // built using DateTimeKind.Utc.
            foreach (var bcr in Dis.BeamCheckResults)
            {
                var beamCheckResult = new FlowTracker1BeamCheckResult(bcr, DateTimeKind.Utc);
                DataFile.BeamChecks.Add(new BeamCheckSummary(beamCheckResult));
            }
        }

        protected void FillCalculations()
        {
            // Works from the names of the settable public properties, so a value is written only
            // when its property is settable and listed in the switch; every other property keeps
            // what the DataFile constructor gave it.
            var propList = GlobalUtilities.GetSettablePublicProperties<DataFileCalculations>();

            foreach (var prop in propList)
            {
                // only change the ones that are settable and map to FT1 parameters
                switch (prop)
                {
                    case "Warnings":
                        // Rebuilds the flags from scratch out of the last beam check and the mean
                        // boundary status.
                        FillDataFileWarningsFromFlowTracker1();
                        break;
                    case "Area":
                        DataFile.Calculations.Area = Dis.Overview.TotalArea;
                        break;
                    case "Discharge":
                        DataFile.Calculations.Discharge = Dis.Overview.TotalDischarge;
                        break;
                    case "Width":
                        DataFile.Calculations.Width = Dis.Overview.TotalWidth;
                        break;
                    case "Velocity":
                        // General mode keeps the X and Y mean components; discharge mode has a
                        // single mean velocity, stored as X. Components without a source are NaN.
                        DataFile.Calculations.Velocity = (CollectionMode() == DataCollectionMode.General
                            ? new XyzData(Dis.Overview.MeanVelocityVx, Dis.Overview.MeanVelocityVy, double.NaN)
                            : new XyzData(Dis.Overview.MeanVelocity, double.NaN, double.NaN));
                        break;
                    case "VelocityStandardError":
                        // Only one mean standard error exists in the overview, so it is stored as
                        // the X component.
                        DataFile.Calculations.VelocityStandardError = new XyzData(Dis.Overview.MeanVerr, double.NaN, double.NaN);
                        break;
                    case "Depth":
                        DataFile.Calculations.Depth = Dis.Overview.MeanDepth;
                        break;
                    case "Snr":
                        DataFile.Calculations.Snr = Dis.Overview.MeanSnr;
                        break;
                    case "Temperature":
                        DataFile.Calculations.Temperature = Dis.Overview.MeanTemp;
                        break;
                    case "UncertaintyIso":
                        DataFile.Calculations.UncertaintyIso = Dis.UncertaintyIso;
                        break;
                    case "UncertaintyIve":
                        DataFile.Calculations.UncertaintyIve = Dis.UncertaintyIve;
                        break;
                }
            }
        }

        protected DataCollectionConfiguration FillConfiguration()
        {
            var collectionMode = CollectionMode();
            var config = new DataCollectionConfiguration(collectionMode);
            var propList = GlobalUtilities.GetSettablePublicProperties<DataCollectionConfiguration>();

            foreach (var prop in propList)
            {
                // only change the ones that are settable and map to FT1 parameters
                switch (prop)
                {
                    case "AveragingTime":
                        // SamplesPerBurst is used as a count of whole seconds: a value of 40 gives
                        // an averaging time of 40 seconds.
                        config.AveragingTime = new TimeSpan(0, 0, Ctl.SamplesPerBurst);
                        break;
                    case "SamplingRate":
                        // Copied unchanged; FillPointMeasurementDetails, by contrast, uses the
                        // reciprocal of this CTL value as the sample rate it stores.
                        config.SamplingRate = Ctl.SampleInterval;
                        break;
                    case "Salinity":
                        config.Salinity = Ctl.DefaultSalinity;
                        break;
                    case "Temperature":
                        // In MEASURED mode the user defaults are not applied, so temperature here
                        // and sound speed below stay NaN; any other mode takes the CTL defaults.
                        config.Temperature = (Ctl.TemperatureMode == "MEASURED" ? double.NaN : Ctl.DefaultTemperature);
                        break;
                    case "SoundSpeed":
                        config.SoundSpeed = (Ctl.TemperatureMode == "MEASURED" ? double.NaN : Ctl.DefaultSoundSpeed);
                        break;
                    case "MountingCorrection":
                        // The CTL gives percent; the configuration holds a fraction.
                        config.MountingCorrection = Ctl.MountingCorrection / 100;
                        break;
                }
            }

            if (collectionMode == DataCollectionMode.Discharge)
            {
                // Discharge-only settings live on config.Discharge and are filled only when the
                // keypad mode selected discharge.
                var dischargePropList = GlobalUtilities.GetSettablePublicProperties<DischargeConfiguration>();

                foreach (var prop in dischargePropList)
                {
                    switch (prop)
                    {
                        case "DischargeEquation":
                            config.Discharge.DischargeEquation = Dis.Overview.DischargeEquation;
                            break;
                        case "DischargeUncertainty":
                            // Always ISO, whatever the file contains.
                            config.Discharge.DischargeUncertainty = DischargeUncertainty.Iso;
                            break;
                        case "DischargeReference":
                            // Rule: If we have point-gage supplemental data, then change it to PointGage
                            config.Discharge.DischargeReference = (Dis.SupplementalData.Any() ? DischargeReference.Rated : DischargeReference.Measured);
                            break;
                        default:
                            // do nothing with other configuration parameters when importing
                            break;
                    }
                }
            }

            return config;
        }

        protected void FillDataFile(double utcOffsetHours)
        {
            // Runs before any state changes, so a cross-file mismatch throws an IOException and
            // leaves DataFile and the details dictionary as they were.
            Verify();

            PointMeasurementDetailsDictionary = new Dictionary<Guid, PointMeasurementDetails>();
            // Properties and configuration are built first because the DataFile constructor takes
            // them; every later step fills this DataFile in place.
            DataFile = new DataFile(FillProperties(utcOffsetHours), FillConfiguration());
            // Must precede FillStations, because FillPointMeasurementDetails copies
            // DataFile.HandheldInfo into each point measurement's details.
            FillHandheldInfo();
            FillStations();
            FillSupplementalData();
            FillBeamCheckSummary();
            FillCalculations();
            // Taken after FillCalculations has written the FT1-derived flags and before the
            // post-section pass, which reads this snapshot.
            ImportedWarnings = DataFile.Calculations.Warnings;
            AddFlowTracker2QualityControl();
        }

        protected void FillHandheldInfo()
        {
            // The firmware version uses the round-trip "R" format with invariant culture, so the
            // decimal separator is a period on any machine; the same string fills both
            // firmware-version arguments.
            var handheldInfo = new HandheldInfo(Ctl.SerialNumber, "n/a", "FT1 " + Ctl.CpuBoardRev,
                Ctl.CpuFirmwareVersion.ToString("R", NumberFormatInfo.InvariantInfo),
                Ctl.CpuFirmwareVersion.ToString("R", NumberFormatInfo.InvariantInfo), null);
            DataFile.HandheldInfo = handheldInfo;
        }

        protected virtual PointMeasurementDetails FillPointMeasurementDetails(DisPointMeasurement pIn,
                            DatSample[] datSamples, ProbeInfo probeInfo, int bas)
        {
            var averageTemperature = double.NaN;
            var averageBatt = double.NaN;
            var averageSoundSpeed = double.NaN;

            // General mode matches SUM rows by station only; discharge mode also requires the
            // fractional depth to match, with double.Epsilon as tolerance.
            var sumPms = (CollectionMode() == DataCollectionMode.General
                ? Sum.PointMeasurements.Where(m => m.Station == pIn.Station).ToList()
                : Sum.PointMeasurements.Where(m => m.Station == pIn.Station
                 && GlobalUtilities.DoublesAreEqual(m.FractionalDepth, pIn.FractionalDepth, double.Epsilon)).ToList());

            if (sumPms.Any())
            {
                // Only the first matching SUM row supplies temperature and battery, and sound
                // speed is derived from the CTL default salinity and that temperature. With no
                // matching row all three stay NaN.
                averageTemperature = sumPms.First().Temp;
                averageBatt = sumPms.First().Batt;
                averageSoundSpeed = SoundSpeedCorrection.GetSoundSpeedMps(Ctl.DefaultSalinity, averageTemperature);
            }

            // USER mode replaces temperature and sound speed with the CTL defaults, while battery
            // still comes from the SUM row.
            if (Ctl.TemperatureMode == "USER")
            {
                averageTemperature = Ctl.DefaultTemperature;
                averageSoundSpeed = Ctl.DefaultSoundSpeed;
            }

            var samples = new List<Sample>();
            // One SensorData instance is shared by every sample of this point measurement.
            var sensor = new SensorData(averageTemperature, averageSoundSpeed, double.NaN, averageBatt, XyzData.UndefinedValue);

            foreach (var ds in datSamples)
            {
                // measurement dates and times are presented in the time zone set on the device
                var sampleTime = DateTime.SpecifyKind((new DateTime(ds.Year, ds.Month, ds.Day, ds.Hour,
                                                ds.Minute, ds.Second)), DateTimeKind.Utc);
                XyzData velocity;
                BeamData snr;
                // With three beams the Z velocity and the third SNR are taken; any other beam
                // count leaves both NaN.
                if (Ctl.AdvNumberOfBeams == 3)
                {
                    velocity = new XyzData(ds.VelX, ds.VelY, ds.VelZ);
                    snr = new BeamData(ds.Snr1, ds.Snr2, ds.Snr3);
                }
                else
                {
                    velocity = new XyzData(ds.VelX, ds.VelY, double.NaN);
                    snr = new BeamData(ds.Snr1, ds.Snr2, double.NaN);
                }
                var adv = new AdvData(velocity, snr, BeamData.UndefinedValue);
                var sample = new Sample(sampleTime, adv, sensor);
                samples.Add(sample);
            }

            // Wrapped as a read-only collection before being handed to the details object.
            var sampleList = new ReadOnlyCollection<Sample>(samples.ToArray());

            // The diagnostics sample carries no measured values: the minimum date, undefined
            // velocity and beam values, one all-NaN beam-statistics entry, and boundary data built
            // from the FT1 boundary code bas.
            var blankDate = DateTime.SpecifyKind(DateTime.MinValue, DateTimeKind.Utc);
            var dsSensor = new SensorData(double.NaN, double.NaN, double.NaN, double.NaN, XyzData.UndefinedValue);
            var dsAdv = new AdvData(XyzData.UndefinedValue, BeamData.UndefinedValue, BeamData.UndefinedValue);
            var dsSnr = new[] { DummyDiagnosticsBeamData() };
            var dd = new DiagnosticsSample(blankDate, dsAdv, dsSensor, FlowTracker1Reader.GetFakeBoundaryDataFromFt1BoundaryQc(bas), new double[0], dsSnr);

            // Sample rate is 1 / SampleInterval in floating point: an interval of 0.5 gives 2, and
            // an interval of 0 gives positive infinity rather than an exception.
            var pm = new PointMeasurementDetails(Guid.NewGuid(), 1d / Ctl.SampleInterval, sampleList, dd,
                        DataFile.HandheldInfo, probeInfo, null, double.NaN, null);

            return pm;
        }

        protected DataFileProperties FillProperties(double utcOffsetHours)
        {
            var properties = new DataFileProperties();
            var propList = GlobalUtilities.GetSettablePublicProperties<DataFileProperties>();

            foreach (var prop in propList)
            {
                // only change the ones that are settable and map to FT1 parameters
                switch (prop)
                {
                    case "StartTime":
                        // The DIS start time is only labelled UTC, not converted.
                        properties.StartTime = DateTime.SpecifyKind(Dis.Overview.StartDateAndTime, DateTimeKind.Utc);
                        break;
                    case "EndTime":
                        DateTime endTime;
                        // End time falls back in three steps: the last DAT sample, then the last
                        // DIS point measurement, then the start time itself.
                        if (Dat.DatSamples.Any())
                        {
                            endTime = new DateTime(Dat.DatSamples.Last().Year, Dat.DatSamples.Last().Month,
                                Dat.DatSamples.Last().Day, Dat.DatSamples.Last().Hour, Dat.DatSamples.Last().Minute, Dat.DatSamples.Last().Second);
                        }
                        else if (Dis.PointMeasurements.Any())
                        {
                            var dt = Dis.Overview.StartDateAndTime;
                            // Start's calendar day plus the last point's clock time plus one
                            // second per sample: a clock of 10:15:00 with NPts 40 gives 10:15:40
                            // on that day.
                            endTime = dt.Date.Add(Dis.PointMeasurements.Last().Clock).AddSeconds(Dis.PointMeasurements.Last().NPts);
                        }
                        else
                        {
                            endTime = Dis.Overview.StartDateAndTime;
                        }

                        properties.EndTime = DateTime.SpecifyKind(endTime, DateTimeKind.Utc);
                        break;
                    case "SiteName":
                        properties.SiteName = Dis.Overview.SiteName;
                        break;
                    case "Operator":
                        properties.Operator = Dis.Overview.Operators;
                        break;
                    case "LocalTimeUtcOffset":
                        // Splits fractional hours into whole hours, minutes and seconds with
                        // floor: 5.75 gives 5 h 45 min, while -3.5 gives hours -4 and minutes 30,
                        // which TimeSpan sums to -3 h 30 min.
                        var hours = (int)Math.Floor(utcOffsetHours);
                        var minutes = (int)Math.Floor((utcOffsetHours - hours) * 60);
                        var seconds = (int)Math.Floor(((utcOffsetHours - hours) * 60 - minutes) * 60);

                        properties.LocalTimeUtcOffset = new TimeSpan(hours, minutes, seconds);
                        break;
                    case "CalculationsEngine":
                        // always fill the calculations engine property
                        properties.CalculationsEngine = CalculationsEngine.FlowTracker1;
                        break;
                }
            }

            return properties;
        }

        protected void FillStations()
        {
            // Station indices run from 0 through NumberOfStations inclusive: with NumberOfStations
            // 3 the loop visits 0, 1, 2 and 3.
            for (var iStation = 0; iStation < Dis.Overview.NumberOfStations + 1; iStation++)
            {
                // Indices without DIS rows are skipped, so a station's position in
                // DataFile.Stations need not equal its FT1 station number.
                var disPms = Dis.PointMeasurements.Where(pm => pm.Station == iStation).ToList();
                if (!disPms.Any())
                    continue; // no point measurements for this station

                // create the station
                var station = new Station();
                var sumPms = Sum.PointMeasurements.Where(pm => pm.Station == iStation).ToList();

                // Set before the property loop so the ManualVelocity and BoundaryAvoidance cases
                // see it.
                station.VelocityMethod = CollectionMode() == DataCollectionMode.General
                                             ? VelocityMethod.None
                                             : GuessStationVelocityMethod(disPms);
                foreach (var prop in GlobalUtilities.GetSettablePublicProperties<Station>())
                {
                    switch (prop)
                    {
                        case "CreationTime":
                            // Creation time is the DIS start date plus the first DIS row's clock
                            // time, labelled UTC.
                            station.CreationTime = DateTime.SpecifyKind(Dis.Overview.StartDateAndTime.Date.Add(disPms[0].Clock),
                                                                        DateTimeKind.Utc);
                            break;
                        case "Location":
                            // General mode uses Loc1 and discharge mode uses Loc, taking the first
                            // SUM row when the station has one and the first DIS row otherwise.
                            station.Location = (CollectionMode() == DataCollectionMode.General
                                ? sumPms.Any() ? sumPms[0].Loc1 : disPms[0].Loc1
                                : sumPms.Any() ? sumPms[0].Loc : disPms[0].Loc);
                            break;
                        case "LocationY":
                            station.LocationY = disPms[0].Loc2;
                            break;
                        case "Depth":
                            // When Depth2 is NaN the plain Depth is used; otherwise Depth1.
                            station.Depth = (double.IsNaN(disPms[0].Depth2) ? disPms[0].Depth : disPms[0].Depth1);
                            break;
                        case "Depth2": // depth2 only appears in FT1 files with the ICE parameter
                            station.Depth2 = disPms[0].Depth2;
                            break;
                        case "StationType":
                            station.StationType = GuessStationType(disPms, iStation, Dis.Overview.NumberOfStations);
                            break;
                        case "ManualVelocity":
                            // A station becomes manual entry either because the velocity method
                            // was already ManualEntry or because, in discharge mode, none was
                            // found yet the first DIS row carries a nonzero velocity; either way
                            // that velocity is stored.
                            if (station.VelocityMethod == VelocityMethod.ManualEntry ||
                                (CollectionMode() == DataCollectionMode.Discharge && station.VelocityMethod == VelocityMethod.None && !(GlobalUtilities.DoublesAreEqual(disPms[0].Vel, 0.0))))
                            {
                                station.VelocityMethod = VelocityMethod.ManualEntry;
                                station.ManualVelocity = disPms[0].Vel;
                            }
                            break;
                        case "IceThickness":
                            // Both ice properties take the same DIS IceD value.
                            station.IceThickness = disPms[0].IceD;
                            break;
                        case "WaterSurfaceToBottomOfIce":
                            station.WaterSurfaceToBottomOfIce = disPms[0].IceD;
                            break;
                        case "CorrectionFactor":
                            station.CorrectionFactor = disPms[0].CorrFact;
                            break;
                    }
                }

                // parse point measurement details (start at 0 to verify the last/empty measurements)
                for (var ipm = 0; ipm < disPms.Count; ipm++)
                {
                    // Rows without samples produce no point measurement; only rows with NPts > 0
                    // need SUM rows and DAT samples.
                    if (disPms[ipm].NPts > 0)
                    {
                        if (!sumPms.Any())
                        {
                            // Reached when a station has sampled DIS rows but no SUM rows at all.
                            throw new IOException("Missing point measurements");
                        }

                        // General mode takes the first SUM row of the station; discharge mode
                        // takes the first whose fractional depth matches, and First throws
                        // InvalidOperationException when none does.
                        var datMeasurementNumber = (CollectionMode() == DataCollectionMode.General
                            ? sumPms.First().MeasurementNumber
                            : sumPms.First(m => GlobalUtilities.DoublesAreEqual(m.FractionalDepth, disPms[ipm].FractionalDepth)).MeasurementNumber);

                        // The previous DIS row, or null for the first, lets FillPointMeasurement
                        // detect a repeated depth at the same station.
                        station.PointMeasurements.Add(FillPointMeasurement(disPms[ipm], datMeasurementNumber,
                            ((ipm > 0) ? disPms[ipm - 1] : null)));
                    }
                }

                foreach (var prop in GlobalUtilities.GetSettablePublicProperties<StationCalculations>())
                {
                    switch (prop)
                    {
                        case "MeanVelocityInVertical":
                            // not recorded with FT1 data
                            station.Calculations.MeanVelocityInVertical = XyzData.UndefinedValue;
                            break;
                        case "MeanPanelVelocity":
                            // Station results come from the first DIS row; the mean panel velocity
                            // is stored as X only.
                            station.Calculations.MeanPanelVelocity = new XyzData(disPms[0].MeanV, double.NaN, double.NaN);
                            break;
                        case "Area":
                            station.Calculations.Area = disPms[0].Area;
                            break;
                        case "Discharge":
                            station.Calculations.Discharge = disPms[0].Flow;
                            break;
                        case "FractionOfTotalDischarge":
                            // expect 0-1, not percentage
                            station.Calculations.FractionOfTotalDischarge = disPms[0].PercentQ / 100.0;
                            break;
                        case "BoundaryAvoidance":
                            // Bank, island-edge and manual-entry stations get Undefined; others
                            // map the first DIS row's boundary code. This uses the station type
                            // set above, and the edge override after the loop does not recompute
                            // it.
                            station.Calculations.BoundaryAvoidance = ((station.StationType.IsBankOrIsland() || station.VelocityMethod == VelocityMethod.ManualEntry)
                                                                       ? BoundaryAvoidanceStatus.Undefined
                                                                       : BoundaryIntToBoundaryAvoidanceStatus(disPms[0].Bnd));
                            break;
                    }
                }

                DataFile.Stations.Add(station);
            }

            // With more than one station the first and last are forced to bank types by the DIS
            // start edge and their velocity method cleared, replacing the values set above; a
            // single station keeps its own.
            if (DataFile.Stations.Count > 1)
            {
                // Starting at the left bank makes the first station LeftBank and the last
                // RightBank; any other start edge gives the reverse.
                if (Dis.Overview.StartEdge == EdgeOrigin.LeftBank)
                {
                    DataFile.Stations[0].StationType = StationType.LeftBank;
                    DataFile.Stations.Last().StationType = StationType.RightBank;
                }
                else
                {
                    DataFile.Stations[0].StationType = StationType.RightBank;
                    DataFile.Stations.Last().StationType = StationType.LeftBank;
                }

                DataFile.Stations[0].VelocityMethod = VelocityMethod.None;
                DataFile.Stations.Last().VelocityMethod =VelocityMethod.None;
            }
        }

        protected void FillSupplementalData()
        {
            foreach (var sd in Dis.SupplementalData)
            {
                // The record returned by Clone has its Time kind set to UTC, without conversion,
                // before being added.
                SupplementalDataRecord record = sd.Clone();
                record.Time = DateTime.SpecifyKind(record.Time, DateTimeKind.Utc);
                DataFile.SupplementalData.Add(record);
            }
        }

        protected void Verify()
        {
            // Header values must agree between DIS and CTL; strings compare exactly, with null and
            // empty treated as equal.
            VerifyString(Dis.Overview.FileName, Ctl.FileName);
            VerifyString(Dis.Overview.SerialNumber, Ctl.SerialNumber);
            VerifyString(Dis.Overview.SoftwareVer, Ctl.SoftwareVer);
            VerifyDouble(Dis.Overview.CpuFirmwareVersion, Ctl.CpuFirmwareVersion, "CpuFirmwareVersion");
            VerifyDouble(Dis.Overview.MountingCorrection, Ctl.MountingCorrection, "MountingCorrection");
            VerifyString(Dis.Overview.MountingCorrectionSoftwareComment, Ctl.MountingCorrectionSoftwareComment);

            // CollectionMode comes from KeypadMode, so the discharge branch always passes; the
            // general branch rejects any keypad text other than exactly "KEYPAD GENERAL".
            if (CollectionMode() == DataCollectionMode.Discharge)
            {
                VerifyString(Ctl.KeypadMode, "KEYPAD DISCHARGE");
            }
            else
            {
                VerifyString(Ctl.KeypadMode, "KEYPAD GENERAL");
            }

            if (Dis.Overview.DischargeEquation != DischargeEquation.Japanese)
            {
                // if not the Japanese equation, the point measurement data must align between DIS and SUM files
                for (var ipm = 0; ipm < Sum.PointMeasurements.Count(); ipm++)
                {
                    var spm = Sum.PointMeasurements[ipm];
                    // SUM rows whose station is -1 are not compared.
                    if (spm.Station == -1) continue;

                    // Rows are matched by station in general mode and by station and fractional
                    // depth in discharge mode; only the first DIS match is compared.
                    var disPms = (CollectionMode() == DataCollectionMode.General
                        ? Dis.PointMeasurements.Where(m => m.Station == spm.Station).ToList()
                        : Dis.PointMeasurements.Where(m => m.Station == spm.Station &&
                            GlobalUtilities.DoublesAreEqual(m.FractionalDepth, spm.FractionalDepth)).ToList());

                    if (disPms == null || !disPms.Any())
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_NoDisFileMatchForSumEntry);
                    }

                    var dpm = disPms.First();
                    // Depth, counts, velocities and temperature must match through DoublesAreEqual
                    // or exactly; locations and measured depth use the 0.005 tolerance of
                    // VerifyRoundedDouble.
                    VerifyDouble(dpm.Depth, spm.Depth, "Depth");
                    VerifyRoundedDouble(dpm.Loc, spm.Loc, "Loc");
                    VerifyRoundedDouble(dpm.Loc1, spm.Loc1, "Loc1");
                    VerifyRoundedDouble(dpm.Loc2, spm.Loc2, "Loc2");
                    VerifyRoundedDouble(dpm.MeasD, spm.MeasD, "MeasD");
                    VerifyInt(dpm.NPts, spm.NPts, "Npts");
                    VerifyInt(dpm.Spike, spm.Spike, "Spike");
                    if (CollectionMode() == DataCollectionMode.General)
                    {
                        VerifyDouble(dpm.VelX, spm.VelX, "VelX");
                        VerifyDouble(dpm.VelY, spm.VelY, "VelY");
                        VerifyDouble(dpm.VelZ, spm.VelZ, "VelZ");
                    }
                    else
                    {
                        // In discharge mode the single DIS velocity is compared against the SUM X
                        // velocity.
                        VerifyDouble(dpm.Vel, spm.VelX, "Vel");
                    }
                    VerifyDouble(dpm.Temp, spm.Temp, "Temp");
                }
            }
        }
        #endregion

        #region Internal Functions
        /// <summary>
        /// Codes 0, 1, 2 and 3 map to Best, Good, Fair and Poor; any other value, such as -1 or 4,
        /// gives Undefined.
        /// </summary>
        protected static BoundaryAvoidanceStatus BoundaryIntToBoundaryAvoidanceStatus(int bnd)
        {
            switch (bnd)
            {
                case 0:
                    return BoundaryAvoidanceStatus.Best;
                case 1:
                    return BoundaryAvoidanceStatus.Good;
                case 2:
                    return BoundaryAvoidanceStatus.Fair;
                case 3:
                    return BoundaryAvoidanceStatus.Poor;
                default:
                    return BoundaryAvoidanceStatus.Undefined;
            }
        }

        protected static DiagnosticsBeamData DummyDiagnosticsBeamData()
        {
            // NaN statistics with an empty array; FillPointMeasurementDetails uses it as the only
            // beam entry of its diagnostics sample.
            return new DiagnosticsBeamData(new BeamStatistics(double.NaN, double.NaN, double.NaN), new double[0]);
        }
        #endregion
        #region Private Functions
        private void FillDataFileWarningsFromFlowTracker1()
        {
            // Starts from None, so repeated calls do not accumulate flags.
            DataFile.Calculations.Warnings = QualityControlWarnings.None;

            // Only the most recent beam check counts; with none recorded, no beam-check flags are
            // set.
            if (Dis.BeamCheckResults.Any())
            {
                if (!Dis.BeamCheckResults.Last().NoiseLevelPassed)
                {
                    DataFile.Calculations.Warnings |= QualityControlWarnings.NoiseLevel;
                }

                if (!Dis.BeamCheckResults.Last().SnrPassed)
                {
                    // A failed SNR check raises two flags at once.
                    DataFile.Calculations.Warnings |= (QualityControlWarnings.LowSnr |
                                                       QualityControlWarnings.SnrDiffersBetweenBeams);
                }

                if (!Dis.BeamCheckResults.Last().PeakLocationPassed)
                {
                    DataFile.Calculations.Warnings |= QualityControlWarnings.PeakPosition;
                }

                if (!Dis.BeamCheckResults.Last().PeakShapePassed)
                {
                    DataFile.Calculations.Warnings |= QualityControlWarnings.PeakShape;
                }
            }

            // Any mean boundary other than Best, including Undefined, adds BoundaryInterference.
            // Example: a last beam check failing only the noise test with a Good mean boundary
            // gives NoiseLevel and BoundaryInterference.
            if (Dis.Overview.MeanBoundary != BoundaryAvoidanceStatus.Best)
            {
                DataFile.Calculations.Warnings |= QualityControlWarnings.BoundaryInterference;
            }
        }

        private PointMeasurement FillPointMeasurement(DisPointMeasurement pIn, int datMeasurementNumber, DisPointMeasurement prevDisPointMeasurement)
        {
            // At least one DAT sample must carry the measurement number, because dats[0] below
            // throws IndexOutOfRangeException on an empty array.
            var dats = Dat.DatSamples.Where(m => m.MeasurementNumber == datMeasurementNumber)
                .ToArray();
            // SUM rows are chosen as in FillPointMeasurementDetails, except that discharge mode
            // uses the default DoublesAreEqual tolerance here.
            var sums = (CollectionMode() == DataCollectionMode.General
                ? Sum.PointMeasurements.Where(m => m.Station == pIn.Station)
                .ToArray()
                : Sum.PointMeasurements.Where(
                    m => m.Station == pIn.Station && GlobalUtilities.DoublesAreEqual(m.FractionalDepth, pIn.FractionalDepth))
                    .ToArray());

            SumPointMeasurement sum = null;
            if (sums.Any())
            {
                sum = sums[0];

                // Special exception for the Japanese equation EQ_3 that has two point measurements at 0.2, 1 second apart, with the first being zero
                if (prevDisPointMeasurement != null && Dis.Overview.DischargeEquation == DischargeEquation.Japanese &&
                     sums.Length == 2 && prevDisPointMeasurement.Station == pIn.Station &&
                    GlobalUtilities.DoublesAreEqual(prevDisPointMeasurement.FractionalDepth, pIn.FractionalDepth))
                {
                    sum = sums[1]; // use second row as data is there and row one is empty
                }
            }

            // sample times and point measurement time shown in the time zone the device sampled in and not converted to UTC
            var startTime = DateTime.SpecifyKind(new DateTime(dats[0].Year, dats[0].Month, dats[0].Day,
                                    dats[0].Hour, dats[0].Minute, dats[0].Second), DateTimeKind.Utc);
            // Built the same way as the start time, from the last DAT sample of the group.
            var endTime = DateTime.SpecifyKind(new DateTime(dats.Last().Year, dats.Last().Month, dats.Last().Day,
                                    dats.Last().Hour, dats.Last().Minute, dats.Last().Second), DateTimeKind.Utc);
            var version = Ctl.CpuFirmwareVersion;
            var fwVersion = version.ToString("R", CultureInfo.InvariantCulture);
            var handheldSummary = new HandheldInfoSummary(fwVersion, WadingRod.Unknown, Dis.Overview.UnitSystem);
            var adv = new PropertyBag();
            // The CTL system frequency is multiplied by 1000 before it is stored: 10 becomes
            // 10000.
            adv.SetDouble("systemFrequency (Hz)", Ctl.SystemFrequency * 1000);
            var active = new PropertyBag();
            active.SetPropertyBag("advInfo", adv);
            var instrument = new PropertyBag();
            // The frequency sits in a bag named "advInfo" inside a bag named "Info" inside the bag
            // given to ProbeInfo.
            instrument.SetPropertyBag("Info", active);
            // One all-NaN BeamStatistics entry per beam: three beams give three entries.
            var probeInfo = new ProbeInfo(Ctl.AdvProbeType, Ctl.AdvSerialNumber, Ctl.CpuFirmwareVersion.ToString("R", CultureInfo.InvariantCulture),
                                Ctl.AdvNumberOfBeams, Enumerable.Range(0, Ctl.AdvNumberOfBeams)
                                .Select(idx => new BeamStatistics(double.NaN, double.NaN, double.NaN))
                                .ToArray(), false, XyzData.UndefinedValue, double.NaN, double.NaN, instrument);

            // The FT1 boundary code is passed so the diagnostics sample carries boundary data
            // derived from it.
            var details = FillPointMeasurementDetails(pIn, dats, probeInfo, pIn.Bnd);

            var pm = new PointMeasurement(pIn.FractionalDepth, pIn.MeasD, startTime, endTime, details, handheldSummary);
            // Registering under the new Id is what lets PointMeasurementDetailsProvider serve
            // these details when the file is written.
            PointMeasurementDetailsDictionary[pm.Id] = details;

            // replacing results with FT1 parameters as QC flags are tricky
            foreach (var prop in GlobalUtilities.GetSettablePublicProperties<PointMeasurementCalculations>())
            {
                switch (prop)
                {
                    case "Velocity":
                        // Without a SUM row the DIS values are used according to the collection
                        // mode; with one, the SUM values are used and the beam count decides
                        // whether Z is kept.
                        if (sum == null)
                        {
                            pm.Calculations.Velocity = (CollectionMode() == DataCollectionMode.General
                                ? new XyzData(pIn.VelX, pIn.VelY, pIn.VelZ)
                                : new XyzData(pIn.Vel, double.NaN, double.NaN));
                        }
                        else
                        {
                            pm.Calculations.Velocity = (Ctl.AdvNumberOfBeams == 3
                                ? new XyzData(sum.VelX, sum.VelY, sum.VelZ)
                                : new XyzData(sum.VelX, sum.VelY, double.NaN));
                        }
                        break;
                    case "VelocityStandardError":
                        if (sum == null)
                        {
                            pm.Calculations.VelocityStandardError = (CollectionMode() == DataCollectionMode.General
                                ? new XyzData(pIn.VxErr, pIn.VyErr, pIn.VzErr)
                                : new XyzData(pIn.VErr, double.NaN, double.NaN));
                        }
                        else
                        {
                            pm.Calculations.VelocityStandardError = (Ctl.AdvNumberOfBeams == 3
                                ? new XyzData(sum.VxErr, sum.VyErr, sum.VzErr)
                                : new XyzData(sum.VxErr, sum.VyErr, double.NaN));
                        }
                        break;
                    case "FlowAngle":
                        // Flow angle always comes from the DIS row.
                        pm.Calculations.FlowAngle = pIn.Angle;
                        break;
                    case "Snr":
                        if (sum == null)
                        {
                            pm.Calculations.Snr = (CollectionMode() == DataCollectionMode.General
                                ? new BeamData(pIn.Snr1, pIn.Snr2, pIn.Snr3)
                                : new BeamData(pIn.Snr, double.NaN, double.NaN));
                        }
                        else
                        {
                            pm.Calculations.Snr = (Ctl.AdvNumberOfBeams == 3
                                ? new BeamData(sum.Snr1, sum.Snr2, sum.Snr3)
                                : new BeamData(sum.Snr1, sum.Snr2, double.NaN));
                        }

                        break;
                    case "SnrStandardDeviation":
                        // Without a SUM row there are no amplitude standard deviations, so all
                        // three are NaN.
                        pm.Calculations.SnrStandardDeviation = (sum == null
                            ? new BeamData(double.NaN, double.NaN, double.NaN)
                            : (Ctl.AdvNumberOfBeams == 3
                                   ? new BeamData(sum.Asd1, sum.Asd2, sum.Asd3)
                                   : new BeamData(sum.Asd1, sum.Asd2, double.NaN)));
                        break;
                    case "Samples":
                        // Sample and spike counts and boundary status always come from the DIS
                        // row.
                        pm.Calculations.Samples = pIn.NPts;
                        break;
                    case "Spikes":
                        pm.Calculations.Spikes = pIn.Spike;
                        break;
                    case "BoundaryAvoidance":
                        pm.Calculations.BoundaryAvoidance = BoundaryIntToBoundaryAvoidanceStatus(pIn.Bnd);
                        break;
                }
            }

            return pm;
        }

        private static StationType GuessStationType(List<DisPointMeasurement> disPms,
                                                            int iStation, int numStations)
        {
            // Default is open water. A lone DIS row with no samples and zero velocity marks an
            // edge: index 0 is LeftBank, index numStations RightBank, any other IslandEdge.
            // Otherwise a positive ice depth on the first row gives Ice.
            var stationType = StationType.OpenWater;
            if (disPms.Count == 1 && GlobalUtilities.DoublesAreEqual(disPms[0].NPts, 0) && GlobalUtilities.DoublesAreEqual(disPms[0].Vel, 0))
            {
                stationType = (iStation == 0
                                   ? StationType.LeftBank
                                   : ((iStation == numStations) ? StationType.RightBank : StationType.IslandEdge));
            }
            else if (disPms[0].IceD > 0)
            {
                stationType = StationType.Ice;
            }

            return stationType;
        }

		private static VelocityMethod GetStationVelocityMethod(List<SumPointMeasurement> sumPms)
		{
            var velocityMethod = VelocityMethod.None;
            
            if (sumPms.Any())
			{
                var sums = sumPms.Where(pm => pm.NPts > 0).ToArray();
                var distinctMethods = sums.Select(m => m.Method).Distinct().ToArray();
                if (distinctMethods.Length > 1)
                {
                    throw new IOException(Lang.PC_Ft1Import_Issues_StationWithMultipleMethods);
                }
                switch (distinctMethods[0])
                {
                    case 0:
                        velocityMethod = VelocityMethod.None;
                        break;
                    case 1:
                    case 6:
                        velocityMethod = VelocityMethod.SixTenths;
                        break;
                    case 2:
                    case 3:
                    case 8:
                    case 9:
                        velocityMethod = VelocityMethod.TwoTenthsEightTenths;
                        break;
                    case 4:
                    case 5:
                        velocityMethod = VelocityMethod.TwoTenthsSixTenthsEightTenths;
                        break;
                    case 7:
                        velocityMethod = VelocityMethod.FiveTenths;
                        break;
                    case 10:
                    case 11:
                        velocityMethod = VelocityMethod.Kreps;
                        break;
                    case 12:
                    case 13:
                        velocityMethod = VelocityMethod.FivePoint;
                        break;
                    case 14:
                        velocityMethod = VelocityMethod.VerticalVelocityCurve;
                        break;
                    case 15:
                        velocityMethod = VelocityMethod.ManualEntry;
                        break;
                }
            }

            return velocityMethod;
		}

        private static VelocityMethod GuessStationVelocityMethod(List<DisPointMeasurement> disPms)
        {
            if (!disPms.Any())
            {
                throw new IOException(Lang.PC_Ft1Import_Issues_StationPointMeasurementsAreMissing);
            }
            VelocityMethod velocityMethod;
            // Only rows with samples count, and the method is recognised from the set of distinct
            // fractional depths; Distinct uses exact equality while the checks below use
            // DoublesAreEqual.
            var validPms = disPms.Where(pm => pm.NPts > 0).ToArray();
            var distinctFractionalDepths = validPms.Select(m => m.FractionalDepth).Distinct()
                .ToArray();
            // Example: sampled depths 0.8, 0.2, 0.2 give distinct {0.8, 0.2}, sorted to {0.2,
            // 0.8}, which is TwoTenthsEightTenths. Four distinct depths, or more than six, fall to
            // the default VerticalVelocityCurve.
            switch (distinctFractionalDepths.Count())
            {
                case 0:
                    // No sampled rows: a first row at depth 0 means no method when its velocity is
                    // zero and manual entry otherwise; any other depth throws.
                    if (GlobalUtilities.DoublesAreEqual(disPms[0].FractionalDepth, 0))
                    {
                        velocityMethod = (GlobalUtilities.DoublesAreEqual(disPms[0].Vel, 0) ? VelocityMethod.None : VelocityMethod.ManualEntry);
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFractionalDepthZeroPoints);
                    }
                    break;
                case 1:
                    if (GlobalUtilities.DoublesAreEqual(validPms[0].FractionalDepth, 0.6))
                    {
                        velocityMethod = VelocityMethod.SixTenths;
                    }
                    else if (GlobalUtilities.DoublesAreEqual(validPms[0].FractionalDepth, 0.5))
                    {
                        velocityMethod = VelocityMethod.FiveTenths;
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFractionalDepthOnePoint);
                    }
                    break;
                case 2:
                    var depths2 = validPms.Select(pm => pm.FractionalDepth).Distinct().ToArray();
                    // Sorting makes the position checks independent of the order in which depths
                    // were measured.
                    Array.Sort(depths2);
                    if (GlobalUtilities.DoublesAreEqual(depths2[0], 0.2)
                        && GlobalUtilities.DoublesAreEqual(depths2[1], 0.8))
                    {
                        velocityMethod = VelocityMethod.TwoTenthsEightTenths;
                    }
                    else if (GlobalUtilities.DoublesAreEqual(depths2[0], 0) && GlobalUtilities.DoublesAreEqual(depths2[1], 0.62))
                    {
                        velocityMethod = VelocityMethod.Kreps;
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFractionalDepthTwoPoints);
                    }
                    break;
                case 3:
                    var depths3 = validPms.Select(pm => pm.FractionalDepth).Distinct().ToArray();
                    Array.Sort(depths3);
                    if (GlobalUtilities.DoublesAreEqual(depths3[0], 0.2) && GlobalUtilities.DoublesAreEqual(depths3[1], 0.6)
                        && GlobalUtilities.DoublesAreEqual(depths3[2], 0.8))
                    {
                        velocityMethod = VelocityMethod.TwoTenthsSixTenthsEightTenths;
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFractionalDepthThreePoints);
                    }
                    break;
                case 5:
                    var depths5 = validPms.Select(pm => pm.FractionalDepth).Distinct().ToArray();
                    Array.Sort(depths5);
                    // Five or six distinct depths that are not the standard set still import, as
                    // VerticalVelocityCurve, rather than throwing.
                    if (GlobalUtilities.DoublesAreEqual(depths5[0], 0) && GlobalUtilities.DoublesAreEqual(depths5[1], 0.2)
                        && GlobalUtilities.DoublesAreEqual(depths5[2], 0.6) && GlobalUtilities.DoublesAreEqual(depths5[3], 0.8)
                        && GlobalUtilities.DoublesAreEqual(depths5[4], 1))
                    {
                        velocityMethod = VelocityMethod.FivePoint;
                    }
                    else
                    {
                        velocityMethod = VelocityMethod.VerticalVelocityCurve;
                    }
                    break;
                case 6:
                    var depths6 = validPms.Select(pm => pm.FractionalDepth).Distinct().ToArray();
                    Array.Sort(depths6);
                    if (GlobalUtilities.DoublesAreEqual(depths6[0], 0) && GlobalUtilities.DoublesAreEqual(depths6[1], 0.2)
                        && GlobalUtilities.DoublesAreEqual(depths6[2], 0.4) && GlobalUtilities.DoublesAreEqual(depths6[3], 0.6)
                        && GlobalUtilities.DoublesAreEqual(depths6[4], 0.8) && GlobalUtilities.DoublesAreEqual(depths6[5], 1))
                    {
                        velocityMethod = VelocityMethod.SixPoint;
                    }
                    else
                    {
                        velocityMethod = VelocityMethod.VerticalVelocityCurve;
                    }
                    break;
                default:
                    velocityMethod = VelocityMethod.VerticalVelocityCurve;
                    break;
            }

            return velocityMethod;
        }

		private static string MissingExportedFileList(string fileName)
		{
			// Each missing file adds its extension in capitals, in the fixed order DIS, DAT, SUM,
			// CTL, and the names are joined with ", ": missing DAT and CTL gives "DAT, CTL", and
			// nothing missing gives an empty string.
			var missingFiles = new List<string>();
			// Path.ChangeExtension replaces whatever extension the input has, so all four names
			// share the base name of the given path.
			if (!File.Exists(Path.ChangeExtension(fileName, ".dis")))
			{
				missingFiles.Add("DIS");
			}
			if (!File.Exists(Path.ChangeExtension(fileName, ".dat")))
			{
				missingFiles.Add("DAT");
			}
			if (!File.Exists(Path.ChangeExtension(fileName, ".sum")))
			{
				missingFiles.Add("SUM");
			}
			if (!File.Exists(Path.ChangeExtension(fileName, ".ctl")))
			{
				missingFiles.Add("CTL");
			}
			var missingFileList = "";
			if (missingFiles.Any())
			{
				missingFileList = missingFileList + missingFiles[0];
				for (int iFile = 1; iFile < missingFiles.Count; iFile++)
				{
					missingFileList = missingFileList + ", " + missingFiles[iFile];
				}
			}
			return missingFileList;
		}

		private static void VerifyDouble(double v1, double v2, string description)
        {
            // Both NaN counts as a match; otherwise DoublesAreEqual decides, and a mismatch throws
            // an IOException naming the field and both values.
            if (double.IsNaN(v1) && double.IsNaN(v2))
            {
                // these can be the same and probably are close to FLT_MAX
                return;
            }

            if (!GlobalUtilities.DoublesAreEqual(v1, v2))
            {
                throw new IOException(Lang.PC_Ft1Import_Issues_MismatchedContent + " " + description + " " + v1 +
                        " " + Lang.PC_Ft1Import_Issues_Versus + " " + v2 + ".");
            }
        }

        private static void VerifyRoundedDouble(double v1, double v2, string description)
        {
            // Computed before the NaN check; if only one side is NaN the difference is NaN, the <=
            // test below is false, and the method throws.
            var difference = Math.Abs(v2-v1);

            if (double.IsNaN(v1) && double.IsNaN(v2))
            {
                // these can be the same and probably are close to FLT_MAX
                return;
            }

            // Example: 1.234 against 1.23 differs by 0.004 and passes; 1.24 against 1.23 differs
            // by about 0.01 and throws.
            if (!(difference <= 0.005001)) // just beyond to account for floating point precision
            {
                throw new IOException(Lang.PC_Ft1Import_Issues_MismatchedContent + " " + description + " " + v1 +
                        " " + Lang.PC_Ft1Import_Issues_Versus + " " + v2 + ".");
            }
        }

        private static void VerifyInt(int v1, int v2, string description)
        {
            // An exact integer match is required.
            if (v1 != v2)
            {
                throw new IOException(Lang.PC_Ft1Import_Issues_MismatchedContent + " " + description + " " + v1 +
                        " " + Lang.PC_Ft1Import_Issues_Versus + " " + v2 + ".");
            }
        }

        private static void VerifyString(string v1, string v2)
        {
            // Null and empty are interchangeable, so null against "" passes.
            if (String.IsNullOrEmpty(v1) && String.IsNullOrEmpty(v2))
            {
                return; // OK : same
            }

            // string.Equals here is ordinal and case-sensitive, so "abc" against "ABC" throws; the
            // message carries both values but no field name.
            if (String.IsNullOrEmpty(v1) || String.IsNullOrEmpty(v2) || !v1.Equals(v2))
            {
                throw new IOException(Lang.PC_Ft1Import_Issues_MismatchedContent + " " + v1 + 
                        " " + Lang.PC_Ft1Import_Issues_Versus + " " + v2 + ".");
            }
        }
        #endregion
    }
}
