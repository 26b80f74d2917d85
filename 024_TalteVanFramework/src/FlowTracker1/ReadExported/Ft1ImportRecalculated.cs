/*
 * Imports FlowTracker1 exports like the as-is reader, but then recomputes the results. The
 * constructor fills DataFile and runs CalculationsHelper.DataFileRecalculateAll when
 * FlowCalculationsMain.ValidationWillPass accepts it. Otherwise it adds ValidationFailed to the
 * calculation warnings and leaves the stored values in place. The override of
 * FillPointMeasurementDetails builds each measurement's samples from raw DatSample rows.
 * Temperature, battery and sound speed come from the matching summary row or from user-set control
 * values.
 */
using System.Collections.Generic;
using System.Linq;
using TalteVan.Framework.Configuration;

using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.FlowTracker1;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    public class Ft1ImportRecalculated : Ft1Import, IDataFileCompleteReader
    {
        public Ft1ImportRecalculated(string wadFileName, double utcOffsetHours)
        : base(wadFileName)
        {
            // Must come first, because validation and recalculation both work on the DataFile this
            // fills.
            FillDataFile(utcOffsetHours);

            if (FlowCalculationsMain.ValidationWillPass(DataFile))
                CalculationsHelper.DataFileRecalculateAll(DataFile);
            else
                DataFile.Calculations.Warnings = DataFile.Calculations.Warnings | Data.Calculations.QualityControlWarnings.ValidationFailed;
        }
        /// <summary>
        /// Builds details from raw samples. The result gets a fresh Guid on each call. Its second
        /// argument is the reciprocal of Ctl.SampleInterval, so an interval of 0.5 gives 2.0.
        /// </summary>
        protected override PointMeasurementDetails FillPointMeasurementDetails(DisPointMeasurement pIn, DatSample[] datSamples, ProbeInfo probeInfo, int boundaryAvoidanceStatusIndex)
        {
            // These stay NaN when no summary row matches and the temperature mode is not USER.
            double temp = double.NaN, batt = double.NaN, soundSpeed = double.NaN;
            // In General mode a station has one summary row, so matching by station suffices;
            // otherwise a station may hold several depths, so the fractional depth must match too.
            List<SumPointMeasurement> sumMeasurements =
                (CollectionMode() == DataCollectionMode.General)
                    ? Sum.PointMeasurements.Where(m => m.Station == pIn.Station).ToList()
                    : Sum.PointMeasurements.Where(m => m.Station == pIn.Station &&
                                                       TalteVan.Globals.GlobalUtilities.DoublesAreEqual(m.FractionalDepth, pIn.FractionalDepth)).ToList();

            if (sumMeasurements.Any())
            {
                // If several rows match, only the first one supplies temperature and battery.
                temp = sumMeasurements.First().Temp;
                batt = sumMeasurements.First().Batt;
                // Sound speed is derived from the control file's default salinity and the summary
                // temperature.
                soundSpeed = SoundSpeedCorrection.GetSoundSpeedMps(Ctl.DefaultSalinity, temp);
            }

            // User mode replaces temperature and sound speed after the summary lookup, but battery
            // still comes from the summary row.
            if (Ctl.TemperatureMode == "USER")
            {
                temp = Ctl.DefaultTemperature;
                soundSpeed = Ctl.DefaultSoundSpeed;
            }

            List<Sample> samples = new List<Sample>();
            // One SensorData instance is shared by every sample of this measurement.
            SensorData sd = new SensorData(temp, soundSpeed, double.NaN, batt, XyzData.UndefinedValue);
            foreach (DatSample ds in datSamples)
            {
                // The clock fields are labelled UTC as read; no offset is applied here.
                var dsTime = System.DateTime.SpecifyKind(new System.DateTime(ds.Year, ds.Month, ds.Day, ds.Hour, ds.Minute, ds.Second), System.DateTimeKind.Utc);
                XyzData vel;
                BeamData snr;
                // With three beams the Z velocity and third SNR are kept; any other beam count
                // stores NaN for both.
                if (Ctl.AdvNumberOfBeams == 3)
                {
                    vel = new XyzData(ds.VelX, ds.VelY, ds.VelZ);
                    snr = new BeamData(ds.Snr1, ds.Snr2, ds.Snr3);
                }
                else
                {
                    vel = new XyzData(ds.VelX, ds.VelY, double.NaN);
                    snr = new BeamData(ds.Snr1, ds.Snr2, double.NaN);
                }
                samples.Add(new Sample(dsTime, new AdvData(vel, snr, BeamData.UndefinedValue), sd));
            }

            //PointMeasurementDetails
            System.Collections.ObjectModel.ReadOnlyCollection<Sample> readOnlyCollectionOfSample = new System.Collections.ObjectModel.ReadOnlyCollection<Sample>(samples.ToArray());

            //DiagnosticsSample
            System.DateTime diagnosticsTime = System.DateTime.SpecifyKind(System.DateTime.MinValue, System.DateTimeKind.Utc);
            // Diagnostics carry no sensor readings: every value is NaN and the time is
            // DateTime.MinValue.
            sd = new SensorData(double.NaN, double.NaN, double.NaN, double.NaN, XyzData.UndefinedValue);
            // Boundary data is built from the FlowTracker1 boundary QC status at the given index.
            var boundaryData = FlowTracker1Reader.GetFakeBoundaryDataFromFt1BoundaryQc(boundaryAvoidanceStatusIndex);
            double[] varPrio = new double[0];
            var diag = new DiagnosticsSample(diagnosticsTime, new AdvData(XyzData.UndefinedValue, BeamData.UndefinedValue, BeamData.UndefinedValue), sd, boundaryData, varPrio, new DiagnosticsBeamData[] { Ft1Import.DummyDiagnosticsBeamData() });


            //PointMeasurementDetails value above, then DiagnosticsSample, then HandheldInfo, then ProbeInfo, then DataCollectionConfiguration, then SNR threshold, then Gps 
            return new PointMeasurementDetails(
                System.Guid.NewGuid(),
                1.0 / Ctl.SampleInterval,
                readOnlyCollectionOfSample,
                diag,
                DataFile.HandheldInfo,
                probeInfo,
                null,
                double.NaN,
                null);
        }
        /* INTERFACE IDataFileCompleteReader */
        public DataFile GetDataFile()
        {
            return DataFile;
        }

        public PointMeasurementDetails GetPointMeasurementDetails(PointMeasurement pointMeasurement)
        {
            PointMeasurementDetails result;
            if (PointMeasurementDetailsDictionary.TryGetValue(pointMeasurement.Id, out result))
                return result;

            // Unlike the as-is reader, an unknown Id yields null rather than an exception.
            return null;
        }

        public BeamCheck GetBeamCheck(BeamCheckSummary beamCheckSummary)
        {
            return null;  //Ft1 probe does not support Beam Check
        }

        public bool CheckHandheldSignatureIsValid()
        {
            return false;
        }

    }
}
