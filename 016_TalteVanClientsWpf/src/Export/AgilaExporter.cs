/*
 * Writes moving-boat ADCP measurements as space-separated text files, one per measurement, in a
 * folder named after the session with an _AGILA suffix. ExportToAgila picks the measurements and
 * stops the whole export if any is not in the ENU coordinate system. It then builds an
 * AgilaExporter per measurement on a worker thread and writes the lines that Export returns.
 * Export emits three header lines, then six fixed lines and one line per depth cell for each
 * sample, and formats every number with one cloned NumberFormatInfo. Two running distance totals
 * carry from sample to sample within one Export call, and absent fields and NaN values print as
 * the same placeholder.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using System.Windows;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.Clients.Wpf;
using TalteVan.Clients.Wpf.Export;
using TalteVan.Clients.Wpf.Screens.Settings;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using MeasurementTypeImplementations = TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Clients.Wpf.Export
{
    /// <summary>
    /// Turns one measurement's samples into text lines and returns them without writing anything;
    /// ExportToAgila writes the file. The distance totals are locals of Export, so nothing carries
    /// over from one Export call to the next.
    /// </summary>
    internal class AgilaExporter
    {
        /// <summary>
        /// Written for every field that has no source data, and also set as the NaNSymbol of the
        /// export's number format. A NaN produced by any conversion therefore prints as this same
        /// text and can't be told apart from an absent field.
        /// </summary>
        private const string NaNSymbol = "-32768";

        private readonly MovingBoatDataSessionModel _dataSession;

        public AgilaExporter(MovingBoatDataSessionModel dataSession)
        {
            _dataSession = dataSession;
        }

        /// <summary>
        /// Returns 3 header lines plus 6 fixed lines and one line per cell for each sample. For
        /// example, 2 samples of 10 cells each give 3 + 2 × (6 + 10) = 35 lines. Samples are read
        /// from selectedAdcpMeasurement.Samples as they stand, so the caller must load them first,
        /// as ExportToAgila does.
        /// </summary>
        public List<string> Export(MovingBoatAdcpMeasurementModel selectedAdcpMeasurement)
        {
            // The culture's NumberFormatInfo may be read-only and is shared by the rest of the
            // app, so a clone is changed instead. The clone keeps the culture's negative sign and
            // other settings and changes only the two properties set here.
            var numberFormat = (NumberFormatInfo)CultureInfo.CurrentCulture.NumberFormat.Clone();
            numberFormat.NaNSymbol = NaNSymbol;

            // Without the override the culture's own separator is used, so the same value prints
            // as 1,50 under a comma culture and 1.50 under a period culture. Only
            // NumberDecimalSeparator is changed, which is the separator the F and general formats
            // below use.
            if (WpfSettings.ExportOverrideDecimalSeparator)
            {
                switch (WpfSettings.ExportOverrideDecimalSeparatorCharacter)
                {
                    case OverrideDecimalSeparatorCharacter.Period:
                        numberFormat.NumberDecimalSeparator = ".";
                        break;
                    case OverrideDecimalSeparatorCharacter.Comma:
                        numberFormat.NumberDecimalSeparator = ",";
                        break;
                    // Any enum value other than Period or Comma also gets a comma.
                    default:
                        numberFormat.NumberDecimalSeparator = ",";
                        break;
                }
            }

            List<string> returnedLines = new List<string>();

            // Running distances, one from bottom-track velocity and one from GGA velocity, both
            // reset by the Idle rule inside the loop.
            double cumulativeDistanceTransect = 0.0d;
            double cumulativeDistanceGga = 0.0d;
            // This starts as TransectSection, so an Idle first sample resets totals that are already
            // zero. It is the previous sample's type and is updated on 141 for every sample.
            MovingBoatSampleType previousSampleType = MovingBoatSampleType.TransectSection;
            // Header line one is the stored site comments text and line two is empty. Line three
            // holds the transducer depth as its third field, with placeholders in the other six.
            string output = selectedAdcpMeasurement.TransectSetup.SiteInformation.Comments;
            returnedLines.Add(output);
            output = "";
            returnedLines.Add(output);

            output += $"{numberFormat.NaNSymbol}";
            output += $" {numberFormat.NaNSymbol}";
            // The transducer depth is multiplied by 100 directly rather than passed through the
            // unit classes used elsewhere. It is printed with the depth display decimals, so 0.25
            // gives 25 with 0 decimals, or 25.00 with 2.
            output += " " + (selectedAdcpMeasurement.TransectSetup.SystemConfiguration.TransducerDepth * 100).ToString("F" + Units.Measurements.Depth.DisplayDecimals, numberFormat);
            output += $" {numberFormat.NaNSymbol}";
            output += $" {numberFormat.NaNSymbol}";
            output += $" {numberFormat.NaNSymbol}";
            output += $" {numberFormat.NaNSymbol}";

            returnedLines.Add(output);

            // Each sample's lines carry no labels, so a field is identified only by its line and
            // its position in that line.
            foreach (MovingBoatSampleModel sample in selectedAdcpMeasurement.Samples)
            {
                DateTime sampleTime = sample.RiverData.RawDataSample.SampleTime;

                // Each date and time part uses a two-digit custom format. ff gives the two leading
                // fraction digits without rounding, so 14:05:09.375 gives 14 05 09 37.
                string yy = sampleTime.ToString("yy");
                string MM = sampleTime.ToString("MM");
                string dd = sampleTime.ToString("dd");
                string HH = sampleTime.ToString("HH");
                string mm = sampleTime.ToString("mm");
                string ss = sampleTime.ToString("ss");
                string ff = sampleTime.ToString("ff");
                string ensemble = selectedAdcpMeasurement.DisplayData.Parameters.SampleNumber.GetTextData(sample, true);
                int error = 1;

                // The width of 2 adds no padding because every part is already two characters. The
                // ensemble text goes in unpadded, followed by an error value that is 1 for every
                // sample.
                output = $"{yy,2} {MM,2} {dd,2} {HH,2} {mm,2} {ss,2} {ff,2} {ensemble} {error}";
                // Most fields follow one pattern. GetTimeSeriesData gives a value in the user's
                // display unit, ConvertFromDisplayUnit returns it to the base unit, and the target
                // unit's ConvertFromBaseUnit fixes the unit written, here degrees. This keeps the
                // file independent of display settings. Pitch, roll and heading read channel 0
                // only.
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.AngleMeasurementType.DegreeUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Angle, selectedAdcpMeasurement.DisplayData.Parameters.Pitch.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.Angle.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.AngleMeasurementType.DegreeUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Angle, selectedAdcpMeasurement.DisplayData.Parameters.Roll.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.Angle.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.AngleMeasurementType.DegreeUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Angle, selectedAdcpMeasurement.DisplayData.Parameters.Heading.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.Angle.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.TemperatureMeasurementType.CelsiusUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Temperature, selectedAdcpMeasurement.DisplayData.Parameters.Temperature.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.Temperature.DisplayDecimals, numberFormat)}";
                returnedLines.Add(output);

                // Row 2 of BottomVelocity, columns 0 to 2, is written negated and in centimetres
                // per second. It is converted straight from the base unit, with no display-unit
                // step, because it comes from the raw river data rather than from a display
                // parameter.
                output = $"{MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(sample.RiverData.RiverMoving.BottomVelocity[2, 0] * -1).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                output += $" {MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(sample.RiverData.RiverMoving.BottomVelocity[2, 1] * -1).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                output += $" {MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(sample.RiverData.RiverMoving.BottomVelocity[2, 2] * -1).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                output += $" {numberFormat.NaNSymbol}";
                output += $" {numberFormat.NaNSymbol}";
                output += $" {numberFormat.NaNSymbol}";
                output += $" {numberFormat.NaNSymbol}";
                output += $" {numberFormat.NaNSymbol}";
                // The four bottom-track beam ranges (channels 0 to 3) come first, then the
                // vertical beam range, all in metres with depth decimals.
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Depth, selectedAdcpMeasurement.DisplayData.Parameters.BottomTrackBeamRange.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.Depth.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Depth, selectedAdcpMeasurement.DisplayData.Parameters.BottomTrackBeamRange.GetTimeSeriesData(sample, 1))).ToString("F" + Units.Measurements.Depth.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Depth, selectedAdcpMeasurement.DisplayData.Parameters.BottomTrackBeamRange.GetTimeSeriesData(sample, 2))).ToString("F" + Units.Measurements.Depth.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Depth, selectedAdcpMeasurement.DisplayData.Parameters.BottomTrackBeamRange.GetTimeSeriesData(sample, 3))).ToString("F" + Units.Measurements.Depth.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Depth, selectedAdcpMeasurement.DisplayData.Parameters.VerticalBeamRange.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.Depth.DisplayDecimals, numberFormat)}";
                returnedLines.Add(output);

                // Dividing by Duration and multiplying by it again cancels, so for a positive
                // duration the distance is the horizontal length of row 2's first two components.
                // For example, 3 and 4 over 2 s give velocities −1.5 and −2, a root of 2.5, and 5
                // after the multiply. With a zero duration the quotient is infinite or NaN and the
                // product is NaN, so the total prints as the placeholder until the next reset.
                double velEast = sample.RiverData.RiverMoving.BottomVelocity[2, 0] * -1 / sample.RiverData.RiverMoving.Duration.TotalSeconds;
                double velNorth = sample.RiverData.RiverMoving.BottomVelocity[2, 1] * -1 / sample.RiverData.RiverMoving.Duration.TotalSeconds;
                double distanceEnsemble = Math.Sqrt((velEast * velEast) + (velNorth * velNorth)) * sample.RiverData.RiverMoving.Duration.TotalSeconds;
                double distanceEnsembleValue = ((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(distanceEnsemble);
                // The running distance restarts when a sample of type TransectSection is followed by
                // an Idle one. Because the check runs before the add, the Idle sample's own
                // distance becomes the first term of the new total. The same rule, with the same
                // order, is repeated for the GGA total on 139.
                if (previousSampleType == MovingBoatSampleType.TransectSection && sample.SampleType == MovingBoatSampleType.Idle)
                    cumulativeDistanceTransect = 0.0d;
                cumulativeDistanceTransect += distanceEnsembleValue;

                // The total is written after the add, so each sample's line already includes its
                // own distance.
                output = $"{cumulativeDistanceTransect.ToString("F" + Units.Measurements.Distance.DisplayDecimals, numberFormat)}";
                // Integration time uses the general format with no fixed decimal count, so it
                // prints as many digits as the value needs.
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.TimeSpanMeasurementType.SecondUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.TimeSpan, selectedAdcpMeasurement.DisplayData.Parameters.TotalDuration.GetTimeSeriesData(sample, 0))).ToString(numberFormat)}"; // Integration Time
                output += $" {numberFormat.NaNSymbol}"; // Satellites
                output += $" {numberFormat.NaNSymbol}"; // GPS Quality
                output += $" {numberFormat.NaNSymbol}"; // HDOP
                returnedLines.Add(output);

                // Latitude and longitude in decimal degrees come first, then the two GGA velocity
                // components negated and in centimetres per second.
                output = $"{((IUnitOfMeasurement)MeasurementTypeImplementations.GpsPositionMeasurementType.DecimalDegrees).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.GpsPosition, selectedAdcpMeasurement.DisplayData.Parameters.Latitude.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.GpsPosition.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.GpsPositionMeasurementType.DecimalDegrees).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.GpsPosition, selectedAdcpMeasurement.DisplayData.Parameters.Longitude.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.GpsPosition.DisplayDecimals, numberFormat)}";
                output += $" {MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(sample.RiverData.RiverMoving.GpsGgaVelocity[0] * -1).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                output += $" {MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(sample.RiverData.RiverMoving.GpsGgaVelocity[1] * -1).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                // These components are not negated, unlike the bottom-track ones, but the sign
                // makes no difference once they are squared. The duration cancels the same way, so
                // a zero GgaDuration also gives NaN.
                double velEastGga = sample.RiverData.RiverMoving.GpsGgaVelocity[0] / sample.RiverData.RiverMoving.GpsGgaDuration.TotalSeconds;
                double velNorthGga = sample.RiverData.RiverMoving.GpsGgaVelocity[1] / sample.RiverData.RiverMoving.GpsGgaDuration.TotalSeconds;
                double distanceEnsembleGga = Math.Sqrt((velEastGga * velEastGga) + (velNorthGga * velNorthGga)) * sample.RiverData.RiverMoving.GpsGgaDuration.TotalSeconds;
                // Each sample's GGA distance is converted to metres, like the bottom-track
                // total on 119.
                double distanceEnsembleValueGga = ((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(distanceEnsembleGga);
                if (previousSampleType == MovingBoatSampleType.TransectSection && sample.SampleType == MovingBoatSampleType.Idle)
                    cumulativeDistanceGga = 0.0d;
                // This must stay after both reset checks, because the GGA check on 139 has to
                // compare against the previous sample's type, not the current one. It holds
                // the previous sample's type whether or not that sample was valid.
                previousSampleType = sample.SampleType;
                // The update of the previous type comes before this add, which is harmless because
                // the reset check has already run.
                cumulativeDistanceGga += distanceEnsembleValueGga;
                // The GGA total is appended to the same line as the positions, while the
                // bottom-track total starts its own line.
                output += $" {cumulativeDistanceGga.ToString("F" + Units.Measurements.Distance.DisplayDecimals, numberFormat)}";
                output += $" {numberFormat.NaNSymbol}"; // Magnetic Course
                returnedLines.Add(output);

                // Middle, top and bottom discharge come first, in cubic metres per second,
                // followed by the two edges.
                output = $"{((IUnitOfMeasurement)MeasurementTypeImplementations.FlowMeasurementType.CubicMetersPerSecondUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Discharge, selectedAdcpMeasurement.DisplayData.Parameters.MiddleDischarge.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.Discharge.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.FlowMeasurementType.CubicMetersPerSecondUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Discharge, selectedAdcpMeasurement.DisplayData.Parameters.TopDischarge.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.Discharge.DisplayDecimals, numberFormat)}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.FlowMeasurementType.CubicMetersPerSecondUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Discharge, selectedAdcpMeasurement.DisplayData.Parameters.BottomDischarge.GetTimeSeriesData(sample, 0))).ToString("F" + Units.Measurements.Discharge.DisplayDecimals, numberFormat)}";
                double firstEdgeDischarge = 0;
                double firstEdgeDistance = 0;
                double secondEdgeDischarge = 0;
                double secondEdgeDistance = 0;
                // Edges are written in the order they are traversed. A LeftBank start puts the
                // left discharge and bank distance first, and any other StartEdge value puts the
                // right bank first. Bank distances come from the transect setup and are converted
                // directly from the base unit, so they repeat unchanged on every sample.
                if (selectedAdcpMeasurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank)
                {
                    firstEdgeDischarge = ((IUnitOfMeasurement)MeasurementTypeImplementations.FlowMeasurementType.CubicMetersPerSecondUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Discharge, selectedAdcpMeasurement.DisplayData.Parameters.LeftDischarge.GetTimeSeriesData(sample, 0)));
                    firstEdgeDistance = ((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(selectedAdcpMeasurement.TransectSetup.EdgeConfiguration.LeftBank.DistanceToBank);
                    secondEdgeDischarge = ((IUnitOfMeasurement)MeasurementTypeImplementations.FlowMeasurementType.CubicMetersPerSecondUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Discharge, selectedAdcpMeasurement.DisplayData.Parameters.RightDischarge.GetTimeSeriesData(sample, 0)));
                    secondEdgeDistance = ((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(selectedAdcpMeasurement.TransectSetup.EdgeConfiguration.RightBank.DistanceToBank);
                }
                else
                {
                    firstEdgeDischarge = ((IUnitOfMeasurement)MeasurementTypeImplementations.FlowMeasurementType.CubicMetersPerSecondUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Discharge, selectedAdcpMeasurement.DisplayData.Parameters.RightDischarge.GetTimeSeriesData(sample, 0)));
                    firstEdgeDistance = ((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(selectedAdcpMeasurement.TransectSetup.EdgeConfiguration.RightBank.DistanceToBank);
                    secondEdgeDischarge = ((IUnitOfMeasurement)MeasurementTypeImplementations.FlowMeasurementType.CubicMetersPerSecondUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Discharge, selectedAdcpMeasurement.DisplayData.Parameters.LeftDischarge.GetTimeSeriesData(sample, 0)));
                    secondEdgeDistance = ((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(selectedAdcpMeasurement.TransectSetup.EdgeConfiguration.LeftBank.DistanceToBank);
                }
                output += $" {firstEdgeDischarge.ToString("F" + Units.Measurements.Discharge.DisplayDecimals, numberFormat)}";     // Exterior Top Discharge
                output += $" {firstEdgeDistance.ToString("F" + Units.Measurements.Distance.DisplayDecimals, numberFormat)}";     // Exterior Top EDT
                output += $" {secondEdgeDischarge.ToString("F" + Units.Measurements.Discharge.DisplayDecimals, numberFormat)}";     // Exterior Bottom Discharge
                output += $" {secondEdgeDistance.ToString("F" + Units.Measurements.Distance.DisplayDecimals, numberFormat)}";    // Exterior Bottom EDT
                output += $" {numberFormat.NaNSymbol}";
                output += $" {numberFormat.NaNSymbol}";
                returnedLines.Add(output);

                // The cell count stays a double, is printed in general format and also bounds the
                // cell loop. A NaN count gives no cell lines because the comparison is false, and
                // a fractional count such as 10.5 gives 11.
                double noCells = selectedAdcpMeasurement.DisplayData.Parameters.Cells.GetTimeSeriesData(sample, 0);

                output = $"{noCells.ToString(numberFormat)}";
                // This line names units by their abbreviation instead of giving values:
                // centimetres here, and decibels after the track reference.
                output += $" {MeasurementTypeImplementations.LengthMeasurementType.CentimeterUnit.Abbreviation}";
                // Any track reference text that contains BT collapses to BT. Other text has its
                // spaces removed, so A B becomes AB and the field stays a single space-separated
                // token.
                output += $" {(selectedAdcpMeasurement.DisplayData.Parameters.TrackReferenceText.GetTextData(sample, true).Contains("BT") ? "BT" : selectedAdcpMeasurement.DisplayData.Parameters.TrackReferenceText.GetTextData(sample, true).Replace(" ", string.Empty))}";
                output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.SnrMeasurementType.DecibelUnit).Abbreviation}";
                output += $" {numberFormat.NaNSymbol}";
                output += $" {numberFormat.NaNSymbol}";
                returnedLines.Add(output);

                // Profiles are fetched once per sample, before the cell loop. Every Cells array
                // indexed below must hold at least noCells entries, or the indexing throws out of
                // Export. Velocity and SNR are read for beams 0 to 3, correlation for beam 0 only.
                var speed = selectedAdcpMeasurement.DisplayData.Parameters.Speed.GetProfileData(selectedAdcpMeasurement, sample, 0);
                var direction = selectedAdcpMeasurement.DisplayData.Parameters.Direction.GetProfileData(selectedAdcpMeasurement, sample, 0);
                var profile0 = selectedAdcpMeasurement.DisplayData.Parameters.ProfileVelocity.GetProfileData(selectedAdcpMeasurement, sample, 0);
                var profile1 = selectedAdcpMeasurement.DisplayData.Parameters.ProfileVelocity.GetProfileData(selectedAdcpMeasurement, sample, 1);
                var profile2 = selectedAdcpMeasurement.DisplayData.Parameters.ProfileVelocity.GetProfileData(selectedAdcpMeasurement, sample, 2);
                var profile3 = selectedAdcpMeasurement.DisplayData.Parameters.ProfileVelocity.GetProfileData(selectedAdcpMeasurement, sample, 3);
                var snr0 = selectedAdcpMeasurement.DisplayData.Parameters.Snr.GetProfileData(selectedAdcpMeasurement, sample, 0);
                var snr1 = selectedAdcpMeasurement.DisplayData.Parameters.Snr.GetProfileData(selectedAdcpMeasurement, sample, 1);
                var snr2 = selectedAdcpMeasurement.DisplayData.Parameters.Snr.GetProfileData(selectedAdcpMeasurement, sample, 2);
                var snr3 = selectedAdcpMeasurement.DisplayData.Parameters.Snr.GetProfileData(selectedAdcpMeasurement, sample, 3);
                var corr0 = selectedAdcpMeasurement.DisplayData.Parameters.Correlation.GetProfileData(selectedAdcpMeasurement, sample, 0);
                var dischargePerCell = selectedAdcpMeasurement.DisplayData.Parameters.DischargePerCell.GetProfileData(selectedAdcpMeasurement, sample, 0);

                for (int cell = 0; cell < noCells; cell++)
                {
                    // Cell size and start depend only on the sample, though they are read on every
                    // pass. Depth grows linearly from the start: with start 0.5 and size 0.25,
                    // cell 0 is at 0.5 and cell 2 at 1.0. The values are converted as distances
                    // but printed with depth decimals.
                    double cellSize = ((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Distance, selectedAdcpMeasurement.DisplayData.Parameters.CellSize.GetTimeSeriesData(sample, 0)));
                    double cellStart = ((IUnitOfMeasurement)MeasurementTypeImplementations.LengthMeasurementType.MeterUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Distance, selectedAdcpMeasurement.DisplayData.Parameters.CellStart.GetTimeSeriesData(sample, 0)));
                    double cellDepth = cell * cellSize + cellStart;
                    output = $"{cellDepth.ToString("F" + Units.Measurements.Depth.DisplayDecimals, numberFormat)}";

                    // After the depth, each cell line holds speed, direction, four beam
                    // velocities, four SNR values, beam 0 correlation as a percentage and the
                    // cell's discharge, all converted with the same pattern as the sample fields.
                    output += $" {MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.WaterSpeed, speed.Cells[cell])).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                    output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.AngleMeasurementType.DegreeUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Angle, direction.Cells[cell])).ToString("F" + Units.Measurements.Angle.DisplayDecimals, numberFormat)}";
                    output += $" {MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.WaterSpeed, profile0.Cells[cell])).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                    output += $" {MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.WaterSpeed, profile1.Cells[cell])).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                    output += $" {MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.WaterSpeed, profile2.Cells[cell])).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                    output += $" {MeasurementTypeImplementations.SpeedMeasurementType.CentimetersPerSecondUnit.ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.WaterSpeed, profile3.Cells[cell])).ToString("F" + Units.Measurements.WaterSpeed.DisplayDecimals, numberFormat)}";
                    output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.SnrMeasurementType.DecibelUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Snr, snr0.Cells[cell])).ToString("F" + Units.Measurements.Snr.DisplayDecimals, numberFormat)}";
                    output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.SnrMeasurementType.DecibelUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Snr, snr1.Cells[cell])).ToString("F" + Units.Measurements.Snr.DisplayDecimals, numberFormat)}";
                    output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.SnrMeasurementType.DecibelUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Snr, snr2.Cells[cell])).ToString("F" + Units.Measurements.Snr.DisplayDecimals, numberFormat)}";
                    output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.SnrMeasurementType.DecibelUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Snr, snr3.Cells[cell])).ToString("F" + Units.Measurements.Snr.DisplayDecimals, numberFormat)}";
                    output += $" {MeasurementTypeImplementations.FractionMeasurementType.PercentUnit.ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.FractionPercent, corr0.Cells[cell])).ToString("F" + Units.Measurements.FractionPercent.DisplayDecimals, numberFormat)}";
                    output += $" {((IUnitOfMeasurement)MeasurementTypeImplementations.FlowMeasurementType.CubicMetersPerSecondUnit).ConvertFromBaseUnit(MeasurementExtensions.ConvertFromDisplayUnit(Units.Measurements.Discharge, dischargePerCell.Cells[cell])).ToString("F" + Units.Measurements.Discharge.DisplayDecimals, numberFormat)}";
                    returnedLines.Add(output);
                }
            }
            return returnedLines;
        }

        /// <summary>
        /// Exports every measurement in the session, or only the selected one. On success it
        /// returns the full export folder path; on any failure it shows an error box over window
        /// and returns null.
        /// </summary>
        public static async Task<string> ExportToAgila(Window window, MovingBoatDataSessionModel dataSession, bool exportAll, bool skipFilesThatArePresent)
        {
            try
            {
                ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel> adcpMeasurementsToExport;
                if (exportAll)
                {
                    adcpMeasurementsToExport = dataSession.AdcpMeasurements;
                }
                else
                {
                    // A single selection is wrapped in a one-item read-only collection so both
                    // cases share the loops below. If nothing is selected the item is null, the
                    // ENU check throws, and the export ends in the error box.
                    ObservableCollection<MovingBoatAdcpMeasurementModel> localCollection = new ObservableCollection<MovingBoatAdcpMeasurementModel>
                    {
                        dataSession.SelectedAdcpMeasurement,
                    };
                    adcpMeasurementsToExport = new ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel>(localCollection);
                }

                // Every measurement is checked before the folder is created or any file is
                // written, so one non-ENU measurement stops the export with nothing written.
                foreach (var adcpMeasurement in adcpMeasurementsToExport)
                {
                    if (adcpMeasurement.TransectSetup.SystemConfiguration.CoordinateSystem != CoordinateSystem.Enu)
                    {
                        throw new InvalidOperationException(TalteVan.Localization.Lang.Exports_AgilaExport_EnuError);
                    }
                }

                // A temporary session uses its suggested save-as folder. If that is null, or the
                // session is not temporary, the folder holding the session file is used instead.
                string rootOutputDirectory = dataSession.RawSession.IsTemporarySession ? dataSession.RawSession.TemporarySessionSuggestedSaveAsDestinationFolder : null;
                if (rootOutputDirectory == null) rootOutputDirectory = Path.GetDirectoryName(dataSession.RawSession.SessionPath);

                // Create Folder if missing
                string exportPath = PortableIO.PathCombine(rootOutputDirectory ?? "", (dataSession.RawSession.IsTemporarySession ? "" : Path.GetFileNameWithoutExtension(dataSession.RawSession.SessionPath)) + "_AGILA");
                PortableIO.CreateDirectoryIfMissing(exportPath);

                // run on another thread
                WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(TalteVan.Localization.Lang.Common_Exporting);
                // The blocking status starts before this try, and the finally clears it whether
                // writing succeeds or throws. An exception still reaches the outer catch after the
                // status is cleared.
                try
                {
                    // The loop runs on a thread-pool thread. await rethrows the task's exception
                    // unwrapped, so the error box shows the original message.
                    await Task.Run
                    (
                        () =>
                        {
                            // Export Transects
                            foreach (MovingBoatAdcpMeasurementModel adcpMeasurement in adcpMeasurementsToExport)
                            {
                                // Transect measurements get no prefix, and other types are
                                // prefixed with their type name and an underscore.
                                string downloadType = adcpMeasurement.AdcpMeasurementType == AdcpMeasurementType.Transect ? "" : adcpMeasurement.AdcpMeasurementType + "_";
                                // The path is made full and its extension forced to .txt.
                                // Path.ChangeExtension replaces whatever follows the last dot, so
                                // a display name such as Run.2 gives Run.txt.
                                string safeFilePath = Path.ChangeExtension(Path.GetFullPath(PortableIO.PathCombine(exportPath, downloadType + adcpMeasurement.AdcpMeasurementDisplayName)), ".txt");

                                // Samples that are not already loaded are loaded through
                                // PlatformUtilities.DispatcherInvoke rather than on this worker
                                // thread, and Export reads them right after.
                                PlatformUtilities.DispatcherInvoke(delegate
                                {
                                    if (adcpMeasurementsToExport.Count > 0 && !adcpMeasurement.SamplesLoaded) adcpMeasurement.LoadSamples();
                                    return;
                                });

                                // Each measurement gets its own exporter and Export call, so its
                                // file starts both distance totals at zero.
                                AgilaExporter exportParameters = new AgilaExporter(dataSession);
                                List<string> exportedLines = exportParameters.Export(adcpMeasurement);

                                // File.WriteAllLines writes UTF-8 without a byte order mark and
                                // replaces any existing file with the same name.
                                File.WriteAllLines(safeFilePath, exportedLines);
                            }
                        }
                    );
                }
                finally
                {
                    WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
                }

                // done
                return Path.GetFullPath(exportPath);
            }
            catch (Exception ex)
            {
                // Every failure, including the ENU check, a missing selection and a write error,
                // is wrapped in an IOException whose message puts the localized export-failed text
                // before the original message. The caller gets null rather than an exception.
                await WpfUtilities.ShowErrorMessageBox(window, new IOException(TalteVan.Localization.Lang.Wpf_Main_ToolBar_ExportFailed + ": " + ex.Message));
                return null;
            }
        }
    }
}
