/*
 * Turns a FlowTracker1 data file, already loaded as a tree of PropertyBag nodes, into the
 * framework's DataFile, Station and ProbeInfo objects. Each builder loops over the settable public
 * properties of its target type and sets each one from a named file field, a fixed value or NaN. A
 * property with no matching case throws NotImplementedException, so a property added to those
 * types needs a case here. Coded integers from the file are mapped to enums, and an unknown code
 * throws IOException. Two public helpers turn a stored boundary avoidance status into a synthetic
 * BoundaryData.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Data.Probe.Diagnostics;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Units;

namespace TalteVan.Framework.FlowTracker1
{
    public static class FlowTracker1Reader
    {
        /// <summary>
        /// Static, so every caller shares one lookup table keyed by point measurement Id. It is
        /// read through PointMeasurementDetailsProvider.
        /// </summary>
        private static readonly Dictionary<Guid, PointMeasurementDetails>
            PointMeasurementDetailsDictionary = new Dictionary<Guid, PointMeasurementDetails>();

        /// <summary>
        /// Returns the entry stored under the measurement's Id. A missing key raises
        /// KeyNotFoundException, and it is caught along with any other exception, such as one from
        /// a null argument, so the caller gets null.
        /// </summary>
        private static PointMeasurementDetails PointMeasurementDetailsProvider(PointMeasurement pointMeasurement)
        {
            try
            {
                return PointMeasurementDetailsDictionary[pointMeasurement.Id];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads Structures/SystemInformation and Structures/Setup and builds, in order: the file
        /// properties, the collection mode, the collection and quality control settings, and the
        /// discharge settings (Discharge mode only). It then creates the DataFile and appends the
        /// rows of Tables/GaugeHeight. timeOffset is the local-to-UTC offset in hours and may be
        /// fractional or negative.
        /// </summary>
        private static DataFile ParseDataFilePropertiesAndConfiguration(PropertyBag ydfData, double timeOffset)
        {
            PropertyBag ydfSystemInformation = ydfData.GetPropertyBag("Structures").GetPropertyBag("SystemInformation");
            PropertyBag ydfSetup = ydfData.GetPropertyBag("Structures").GetPropertyBag("Setup");

            DataFileProperties dataFileProperties = new DataFileProperties();
            // Cases run in the order the helper yields the property names. Values that depend on
            // each other, such as EndTime copying StartTime, rely on that order.
            foreach (string propertyName in GlobalUtilities.GetSettablePublicProperties<DataFileProperties>())
            {
                switch (propertyName)
                {
                    case "SiteName":
                        dataFileProperties.SiteName = ydfSetup.GetString("SiteName");
                        break;
                    case "SiteNumber":
                        dataFileProperties.SiteNumber = null; // For discharge files older than v1.5 this had no equivalent field
                        break;
                    case "Operator":
                        dataFileProperties.Operator = ydfSetup.GetString("Operator");
                        break;
                    case "StartTime":
                        // StartTime is still DateTime.MinValue here, so this only shifts MinValue
                        // by the offset. A negative offset leaves it at MinValue, since it cannot
                        // move below MinValue.
                        if (timeOffset > 0)
                        {
                            dataFileProperties.StartTime = dataFileProperties.StartTime.AddHours(timeOffset);
                        }
                        //There is not an equivalent field this has been left as DateTime.MinValue
                        break;
                    // EndTime takes StartTime as it stands when this case runs. It includes the
                    // offset shift only if the StartTime case has already run.
                    case "EndTime":
                        //Not available for legacy FlowTracker. Always equal to file start time.
                        //This converts our not-available-value (DateTime.Min) to something valid.
                        //If it was available, it would not be DateTime.Min.

                        dataFileProperties.EndTime = dataFileProperties.StartTime;
                        break;
                    case "Comment":
                        // Only the setup's CommentLine3 is copied. Other comment lines are not
                        // read here.
                        dataFileProperties.Comment = ydfSetup.GetString("CommentLine3");
                        break;
                    case "LocalTimeUtcOffset":
                        // Math.Floor splits the hours into whole hours, minutes and seconds, and
                        // it also works for negative offsets. For 5.75, the hours are 5, minutes
                        // floor(0.75*60)=45 and seconds 0. For -3.5, the hours are floor(-3.5)=-4
                        // and minutes (0.5*60)=30, giving TimeSpan(-4,30,0), which is -3:30.
                        int hoursOffset = (int) Math.Floor(timeOffset);

                        //ReSharper disable PossibleLossOfFraction
                        int minutesOffset = (int) Math.Floor((timeOffset - hoursOffset)*60);
                        // Seconds come from the fraction of a minute that remains. For 5.7525
                        // hours: 5 h, floor(45.15)=45 min, floor(0.15*60)=9 s.
                        int secondsOffset = (int)Math.Floor((((timeOffset - hoursOffset)*60) - minutesOffset)*60);
                        //ReSharper restore PossibleLossOfFraction

                        TimeSpan offset = new TimeSpan(hoursOffset, minutesOffset, secondsOffset);

                        dataFileProperties.LocalTimeUtcOffset = offset;
                        break;
                    case "CalculationsEngine":
                        // Only FT1 files can hit this code path here.
                        dataFileProperties.CalculationsEngine = Data.Calculations.CalculationsEngine.FlowTracker1;
                        break;
                    default:
                        throw new NotImplementedException(propertyName);
                }
            }

            // Data Collection configuration.
            int ydf_keypadMode = ydfSetup.GetInt("KeypadMode");
            DataCollectionMode mode;
            // KeypadMode 1 means Discharge and 2 means General. Any other value stops the whole
            // load with IOException before the configuration exists.
            switch (ydf_keypadMode)
            {
                case 1:
                    mode = DataCollectionMode.Discharge;
                    break;
                case 2:
                    mode = DataCollectionMode.General;
                    break;
                default:
                    throw new IOException("Unsupported FT1 DataCollectionMode (KeypadMode)");
            }

            // The mode given here is read back later through DataCollectionMode to decide whether
            // the discharge section runs.
            DataCollectionConfiguration dataCollectionConfiguration = new DataCollectionConfiguration(mode);

            // This one interval, in seconds, is used for both AveragingTime and SamplingRate.
            double ydf_averagingInterval = ydfSetup.GetDouble("AveragingInterval (s)");

            foreach (string propertyName in GlobalUtilities.GetSettablePublicProperties<DataCollectionConfiguration>())
            {
                switch (propertyName)
                {
                    case "AveragingTime":
                        // Averaging time is the interval times SamplesPerBurst. A 0.5 s interval
                        // with 40 samples gives 20 s.
                        dataCollectionConfiguration.AveragingTime =
                            TimeSpan.FromSeconds(ydf_averagingInterval*ydfSetup.GetInt("SamplesPerBurst"));
                        break;
                    case "SamplingRate":
                        // The rate is the inverse of the interval, so 0.5 s gives 2.0. A zero
                        // interval gives PositiveInfinity rather than an exception, because this
                        // is double division.
                        dataCollectionConfiguration.SamplingRate = 1.0/ydf_averagingInterval;
                        break;
                    case "MountingCorrection":
                        dataCollectionConfiguration.MountingCorrection = 0;
                        // FT1 mounting correction is always 0.
                        break;
                    case "Salinity":
                        // UserSalinity (ppt) is assigned directly, with no unit conversion call.
                        dataCollectionConfiguration.Salinity = ydfSetup.GetDouble("UserSalinity (ppt)");
                        break;
                    case "SoundSpeed":
                        // No FT1 field is read for sound speed or temperature. NaN marks them as
                        // not available, as it does for Temperature below.
                        dataCollectionConfiguration.SoundSpeed = double.NaN;
                        break;
                    case "Temperature":
                        dataCollectionConfiguration.Temperature = double.NaN;
                        break;
                    default:
                        throw new NotImplementedException(propertyName);
                }
            }

            // Quality Control
            foreach (string propertyName in GlobalUtilities.GetSettablePublicProperties<QualityControlConfiguration>())
            {
                // The quality control values are written into the QualityControl object held by
                // the collection configuration, not into a separate instance.
                switch (propertyName)
                {
                    case "SnrThreshold":
                        // The 4.0 assigned after this loop replaces this value, so the file's
                        // SNRThreshold does not reach the result.
                        dataCollectionConfiguration.QualityControl.SnrThreshold = ydfSetup.GetDouble("SNRThreshold (dB)");
                        break;
                    case "SpikeThreshold":
                        // MaxSpikePercent is an integer percentage, so 15 becomes 0.15. Dividing
                        // by 100.0 keeps this floating point, where integer division would give 0.
                        dataCollectionConfiguration.QualityControl.SpikeThreshold = ydfSystemInformation.GetInt("MaxSpikePercent") / 100.0;
                        break;
                    case "StdErrorThreshold":
                        // The file stores the threshold in m/s. It is converted to the speed
                        // type's base unit so it compares with other speeds in the framework.
                        dataCollectionConfiguration.QualityControl.StdErrorThreshold = MeasurementTypeImplementations.SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(ydfSetup.GetDouble("StdErrorThreshold (m/s)"));
                        break;
                    case "VelocityAngleForWarning":
                        // The integer MaxVelocityAngle is assigned as is, with no unit conversion.
                        dataCollectionConfiguration.QualityControl.VelocityAngleForWarning = ydfSystemInformation.GetInt("MaxVelocityAngle");
                        break;
                    case "TiltAngleForWarning":
                        //ie the 10V is 5 degrees from vertical)
                        dataCollectionConfiguration.QualityControl.TiltAngleForWarning = 5;
                        break;
                    default:
                        throw new NotImplementedException(propertyName);
                }
            }

            //Tx not available. Hard-coded for now
            dataCollectionConfiguration.QualityControl.SnrThreshold = 4.0;

            // Discharge fields are read only in Discharge mode. In General mode this section is
            // skipped and nothing here writes to Discharge.
            if (dataCollectionConfiguration.DataCollectionMode == DataCollectionMode.Discharge)
            {
                // Discharge Configuration.
                int ydf_dischargeMethod = ydfSetup.GetInt("DischargeMethod");
                DischargeEquation equation;
                // DischargeMethod 0, 1 and 2 map to MidSection, MeanSection and Japanese. Any
                // other code throws IOException before any discharge property is set.
                switch (ydf_dischargeMethod)
                {
                    case 0:
                        equation = DischargeEquation.MidSection;
                        break;
                    case 1:
                        equation = DischargeEquation.MeanSection;
                        break;
                    case 2:
                        equation = DischargeEquation.Japanese;
                        break;
                    default:
                        throw new IOException("Unsupported FT1 DischargeMethod");
                }

                int ydf_dischargeReference = ydfSetup.GetInt("DischargeReference");
                DischargeReference dischargeReference;
                // DischargeReference 0 means Rated and 1 means Measured. Other codes throw.
                switch (ydf_dischargeReference)
                {
                    case 0:
                        dischargeReference = DischargeReference.Rated;
                        break;
                    case 1:
                        dischargeReference = DischargeReference.Measured;
                        break;
                    default:
                        throw new IOException("Unsupported FT1 DischargeReference");
                }

                // The uncertainty method comes from SystemInformation, not Setup, and must be 0
                // (Ive) or 1 (Iso), or the load fails.
                int ydf_dischargeUncertainty = ydfSystemInformation.GetInt("UncertaintyMethod");
                DischargeUncertainty dischargeUncertainty;
                switch (ydf_dischargeUncertainty)
                {
                    case 0:
                        dischargeUncertainty = DischargeUncertainty.Ive;
                        break;
                    case 1:
                        dischargeUncertainty = DischargeUncertainty.Iso;
                        break;
                    default:
                        throw new IOException("Unsupported FT1 DischargeUncertainty");
                }

                // The three codes decoded above are applied here. As in the other loops, each
                // DischargeConfiguration property needs a case.
                foreach (string propertyName in GlobalUtilities.GetSettablePublicProperties<DischargeConfiguration>())
                {
                    switch (propertyName)
                    {
                        case "PreferredUnderIceMethod":

                            //Not implemented in FT1.  This is ONLY the preference associated with the under-ice method.
                            //Even in FT2 there are other preferred methods as well.  However, in FT1, DischargeMethod
                            //defines what method is used across the board, whether ice above or below.
                            break;
                        case "DischargeEquation":
                            dataCollectionConfiguration.Discharge.DischargeEquation = equation;
                            break;
                        case "DischargeReference":
                            dataCollectionConfiguration.Discharge.DischargeReference = dischargeReference;
                            break;
                        case "DischargeUncertainty":
                            // The Japanese equation forces DischargeUncertainty.None whatever the
                            // file says. The file's code must still be valid, or the switch above
                            // has already thrown.
                            dataCollectionConfiguration.Discharge.DischargeUncertainty =
                                equation != DischargeEquation.Japanese
                                    ? dischargeUncertainty
                                    : DischargeUncertainty.None;
                            break;
                        case "MaxDepthChangeForWarning":
                            // Percent fields are converted to the fraction type's base unit
                            // through PercentUnit rather than divided by hand.
                            dataCollectionConfiguration.Discharge.MaxDepthChangeForWarning =
                                MeasurementTypeImplementations.FractionMeasurementType.PercentUnit.ConvertToBaseUnit(ydfSetup.GetDouble("MaxDepthChange (%)"));
                            break;
                        case "MaxSpacingChangeForWarning":
                            dataCollectionConfiguration.Discharge.MaxSpacingChangeForWarning =
                                MeasurementTypeImplementations.FractionMeasurementType.PercentUnit.ConvertToBaseUnit(ydfSetup.GetDouble("MaxLocationChange (%)"));
                            break;
                        case "MaxStationDischargeForCaution":
                            //ie 50%
                            dataCollectionConfiguration.Discharge.MaxStationDischargeForCaution =
                                MeasurementTypeImplementations.FractionMeasurementType.PercentUnit.ConvertToBaseUnit(
                                    ydfSetup.GetDouble("MaxSectionQ (%)")) / 2;
                            break;
                        case "MaxStationDischargeForWarning":
                            dataCollectionConfiguration.Discharge.MaxStationDischargeForWarning =
                                MeasurementTypeImplementations.FractionMeasurementType.PercentUnit.ConvertToBaseUnit(ydfSetup.GetDouble("MaxSectionQ (%)"));
                            break;
                        case "SixTenthsMethodDepth":
                            // Any failure reading SixTenthsMethodDepth (m), such as a missing
                            // field, falls back to 0.5 m converted to the base length unit.
                            try { dataCollectionConfiguration.Discharge.SixTenthsMethodDepth = MeasurementTypeImplementations.LengthMeasurementType.MeterUnit.ConvertToBaseUnit(ydfSetup.GetDouble("SixTenthsMethodDepth (m)")); }
                            catch (Exception) { dataCollectionConfiguration.Discharge.SixTenthsMethodDepth = MeasurementTypeImplementations.LengthMeasurementType.MeterUnit.ConvertToBaseUnit(0.5); }
                            break;
                        default:
                            throw new NotImplementedException(propertyName);
                    }
                }

                // MethodsDisplayed is a bit mask. Each flag is tested with a mask of one shifted
                // bit, and bit 1 is not read by any case below.
                int ydf_methodsDisplayed = ydfSetup.GetInt("MethodsDisplayed");
                //Bit 0: 0.2 + 0.6 + 0.8 (This method is always on, and it can’t be turned off)
                //Bit 1: 0.2 + 0.8 (Bit 15 must be on for it to work)
                //Bit 2: 0.5 (Kreps)
                //Bit 3: 0.2 + 0.8 (5 point)
                //Bit 4: Vertical Velocity Curve

                foreach (string propertyName in GlobalUtilities.GetSettablePublicProperties<VelocityMethodsConfiguration>())
                {
                    // A mask of 21 (16+4+1) sets bits 0, 2 and 4. That gives 0.2+0.6+0.8 true,
                    // Kreps true, FivePoint false and VerticalVelocityCurve true. SixPoint is
                    // false for every mask.
                    switch (propertyName)
                    {
                        case "TwoTenthsSixTenthsEightTenths":
                            dataCollectionConfiguration.Discharge.VelocityMethods.TwoTenthsSixTenthsEightTenths = (ydf_methodsDisplayed & (1 << 0)) != 0 ? true : false;
                            break;
                        case "Kreps":
                            dataCollectionConfiguration.Discharge.VelocityMethods.Kreps = (ydf_methodsDisplayed & (1 << 2)) != 0 ? true : false;
                            break;
                        case "FivePoint":
                            dataCollectionConfiguration.Discharge.VelocityMethods.FivePoint = (ydf_methodsDisplayed & (1 << 3)) != 0 ? true : false;
                            break;
                        case "SixPoint":
                            //Six point method came with the Dec. 2010 version of software, firmware, and FT1/FT2
                            //FT1 is only available until the 2008 version.  This means
                            //that it predates the six point method.
                            dataCollectionConfiguration.Discharge.VelocityMethods.SixPoint = false;
                            break;
                        case "VerticalVelocityCurve":
                            dataCollectionConfiguration.Discharge.VelocityMethods.VerticalVelocityCurve = (ydf_methodsDisplayed & (1 << 4)) != 0 ? true : false;
                            break;
                        default:
                            throw new NotImplementedException(propertyName);
                    }
                }
            }

            // Build Object.
            DataFile dataFile = new DataFile(dataFileProperties, dataCollectionConfiguration);

            // Each GaugeHeight row becomes one SupplementalDataRecord, appended to the file in
            // table order. An empty table adds none.
            IList<PropertyBag> ydfGageHeights = ydfData.GetPropertyBag("Tables").GetPropertyBagList("GaugeHeight");
            foreach (var ydfGageHeight in ydfGageHeights)
            {
                SupplementalDataRecord supplementalData = new SupplementalDataRecord();
                foreach (string propertyName in GlobalUtilities.GetSettablePublicProperties<SupplementalDataRecord>())
                {
                    switch (propertyName)
                    {
                        case "Time":
                            // The record time is taken from SampleTime as stored. Unlike
                            // StartTime, it gets no offset adjustment.
                            supplementalData.Time = ydfGageHeight.GetDateTime("SampleTime");
                            break;
                        case "GaugeHeight":
                            // Gauge height is stored in millimetres and converted to the base
                            // length unit.
                            supplementalData.GaugeHeight =
                                MeasurementTypeImplementations.LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(ydfGageHeight.GetDouble("GaugeHeight (mm)"));
                            break;
                        case "RatedDischarge":
                            // Rated flow is stored in m3/s and converted with the volume type's
                            // cubic metre unit.
                            supplementalData.RatedDischarge =
                                MeasurementTypeImplementations.VolumeMeasurementType.CubicMeterUnit.ConvertToBaseUnit(ydfGageHeight.GetDouble("RatedFlow (m3/s)"));
                            break;
                        case "Salinity":
                            // FT1 gauge rows carry no salinity or temperature, so both are NaN.
                            supplementalData.Salinity = double.NaN;
                            break;
                        case "Temperature":
                            supplementalData.Temperature = double.NaN;
                            break;
                        case "Comment":
                            // The remaining comment entries are joined end to end with no
                            // separator. With no entries the comment is an empty string, not null.
                            var comments = ydfGageHeight.GetPropertyBagList("Comments");
                            string commentString = "";
                            foreach (var comment in comments)
                            {
                                if (comment.ToString().Contains("0")) continue;
                                commentString += comment;
                            }
                            supplementalData.Comment = commentString;
                            break;
                        default:
                            throw new NotImplementedException(propertyName);
                    }
                }

                // Records are added only after all of their fields are set, so a
                // NotImplementedException leaves no half-built record in the list.
                dataFile.SupplementalData.Add(supplementalData);
            }

            return dataFile;
        }

        /// <summary>
        /// Builds one Station from a station node. Depths are read in millimetres and converted,
        /// station type and velocity method are derived from the Method and EdgeOfWater codes, and
        /// each settable Station property is then filled. dataFile must already hold its
        /// configuration, because the mode and the discharge equation change how depths and
        /// locations are set.
        /// </summary>
        private static Station ParseStation(PropertyBag ydfStation, DataFile dataFile, bool isFirstOrLastStation)
        {
            Station station = new Station();

            // Read Properties from YDF.
            double iceThickness = MeasurementTypeImplementations.LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(ydfStation.GetDouble("IceDepth (mm)"));
            double actualDepth = MeasurementTypeImplementations.LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(ydfStation.GetDouble("WaterDepth (mm)"));
            double secondaryDepth = MeasurementTypeImplementations.LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(ydfStation.GetDouble("WaterDepth2 (mm)"));
            // A zero second depth means none and becomes NaN. The exception is Discharge mode with
            // the Japanese equation, which keeps 0.
            if (secondaryDepth == 0)
            {
                if (dataFile.Configuration.DataCollectionMode == DataCollectionMode.General ||
                    dataFile.Configuration.Discharge.DischargeEquation != DischargeEquation.Japanese)
                {
                    secondaryDepth = double.NaN;
                }
            }
            // supplementalDepth is passed as the iceThickness argument of
            // ParseStationTypeAndVelocityMethod. There any nonzero value turns an open-water
            // station into Ice.
            double supplementalDepth = MeasurementTypeImplementations.LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(ydfStation.GetDouble("IceDepth (mm)"));


            // Read Drived Properties from YDF.
            VelocityMethod velocityMethod;
            StationType stationType;
            bool increasingFractionalDepths;
            // The type and method are decided before the property loop, because IceThickness,
            // WaterSurfaceToBottomOfIce and ManualVelocity depend on them.
            ParseStationTypeAndVelocityMethod(ydfStation, isFirstOrLastStation, actualDepth, secondaryDepth,
                supplementalDepth, out stationType, out velocityMethod, out increasingFractionalDepths);

            // Build Object.
            foreach (string propertyName in GlobalUtilities.GetSettablePublicProperties<Station>())
            {
                switch (propertyName)
                {
                    case "CreationTime":
                        // continue moves to the next property name and leaves CreationTime as the
                        // Station constructor set it.
                        continue;
                    case "Location":
                        station.Location =
                            MeasurementTypeImplementations.LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(ydfStation.GetDouble("Location1 (mm)"));
                        break;
                    case "LocationY":
                        // A second location is read only outside Discharge mode. Discharge
                        // stations get NaN.
                        station.LocationY = dataFile.Configuration.DataCollectionMode != DataCollectionMode.Discharge
                            ? MeasurementTypeImplementations.LengthMeasurementType.MillimeterUnit.ConvertToBaseUnit(ydfStation.GetDouble("Location2 (mm)"))
                            : double.NaN;
                        break;
                    case "StationType":
                        station.StationType = stationType;
                        break;
                    case "VelocityMethod":
                        station.VelocityMethod = velocityMethod;
                        break;
                    case "Depth":
                        station.Depth = actualDepth;
                        break;
                    case "Depth2":
                        station.Depth2 = secondaryDepth;
                        break;
                    case "CorrectionFactor":
                        // CorrectionFactor is stored as a decimal fraction and converted to the
                        // fraction type's base unit.
                        station.CorrectionFactor =
                            MeasurementTypeImplementations.FractionMeasurementType.DecimalFractionUnit.ConvertToBaseUnit(ydfStation.GetDouble("CorrectionFactor"));
                        break;
                    case "Comment":
                        station.Comment = null;
                        break;
                    case "IceThickness":
                        // Ice-only measurements are kept only for Ice stations and are NaN
                        // otherwise. An open-water method with a nonzero ice depth has already
                        // been turned into Ice, so it keeps them.
                        station.IceThickness = stationType == StationType.Ice ? iceThickness : double.NaN;
                        break;
                    case "WaterSurfaceToBottomOfIce":
                        station.WaterSurfaceToBottomOfIce = stationType == StationType.Ice ? supplementalDepth : double.NaN;
                        break;
                    case "WaterSurfaceToBottomOfSlush":
                        station.WaterSurfaceToBottomOfSlush = double.NaN;
                        break;
                    case "ManualVelocity":
                        // Manual entry stations start with a velocity of 0. Every other method
                        // gets NaN.
                        station.ManualVelocity = velocityMethod == VelocityMethod.ManualEntry ? 0 : double.NaN;
                        break;
                    case "Gps":
                        station.Gps = null;
                        break;
                    default:
                        throw new NotImplementedException(propertyName);
                }
            }

            return station;
        }

        /// <summary>
        /// Maps the station's Method code (0 to 15) to a station type and velocity method, and
        /// reports whether depths were sampled in increasing order. Increasing and decreasing
        /// variants of one method share a single VelocityMethod, so direction is carried only by
        /// increasingFractionalDepths. Codes above 15 or below 0 throw IOException.
        /// </summary>
        private static void ParseStationTypeAndVelocityMethod(PropertyBag ydfStation, bool isFirstOrLastStation,
            double depth1, double depth2, double iceThickness, out StationType stationType, out VelocityMethod velocityMethod, out bool increasingFractionalDepths)
        {
            int ydfEowSide = ydfStation.GetInt("EdgeOfWater");
            int ydfMethod = ydfStation.GetInt("Method");

            switch (ydfMethod)
            {
                case 0: //None
                    // With code 0 at the first or last station, EdgeOfWater 0 gives LeftBank and
                    // any other value gives RightBank.
                    if (isFirstOrLastStation)
                    {
                        stationType = ydfEowSide == 0 ? StationType.LeftBank : StationType.RightBank;
                    }
                    else
                    {
                        // An interior station with code 0 becomes IslandEdge whatever depth2
                        // holds.
                        if (double.IsNaN(depth2) || depth2 == 0)
                        {
                            stationType = StationType.IslandEdge;
                        }
                        else
                        {
                            stationType = StationType.IslandEdge;
                        }
                    }
                    velocityMethod = VelocityMethod.None;
                    break;
                // Codes 1 to 5 and 10 to 15 are open water, and codes 6 to 9 are under ice, before
                // the ice thickness check below.
                case 1: //0.6
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.SixTenths;
                    break;
                case 2: //Increasing: 0.2 + 0.8
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.TwoTenthsEightTenths;
                    break;
                case 3: //Upper: 0.2 + 0.8
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.TwoTenthsEightTenths;
                    break;
                case 4: //Increasing: 0.2 + 0.6 + 0.8
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.TwoTenthsSixTenthsEightTenths;
                    break;
                case 5: //Upper: 0.2 + 0.6 + 0.8
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.TwoTenthsSixTenthsEightTenths;
                    break;
                case 6: //0.6 Under ice
                    stationType = StationType.Ice;
                    velocityMethod = VelocityMethod.SixTenths;
                    break;
                case 7: //0.5 Under ice
                    stationType = StationType.Ice;
                    velocityMethod = VelocityMethod.FiveTenths;
                    break;
                case 8: //Increasing Fractional Depths 0.2 + 0.8 Under ice
                    stationType = StationType.Ice;
                    velocityMethod = VelocityMethod.TwoTenthsEightTenths;
                    break;
                case 9: //Decreasing Fractional Depths 0.2 + 0.8 Under ice
                    stationType = StationType.Ice;
                    velocityMethod = VelocityMethod.TwoTenthsEightTenths;
                    break;
                case 10: //Increasing Fractional Depths 0.5 Open Water (Kreps Method)
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.Kreps;
                    break;
                case 11: //Decreasing Fractional Depths 0.5 Open Water (Kreps Method)
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.Kreps;
                    break;
                case 12: //Increasing Fractional Depths 5-point Open Water
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.FivePoint;
                    break;
                case 13: //Decreasing Fractional Depths 5-point Open Water
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.FivePoint;
                    break;
                case 14: //Vertical Velocity Curve Open Water
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.VerticalVelocityCurve;
                    break;
                case 15: //Manual Discharge
                    stationType = StationType.OpenWater;
                    velocityMethod = VelocityMethod.ManualEntry;
                    break;
                default:
                    throw new IOException("Unsupported FT1 Method");
            }

            // Use a use-supplied ice thickness value to indicate that the velocity method was switched mid-station
            // in the edit utility.
            if (stationType == StationType.OpenWater && iceThickness != 0)
            {
                stationType = StationType.Ice;
            }

            // The flag is false for codes 3, 5, 9, 10 and 12 and true for every other code. Codes
            // without a direction, such as 0 or 15, come out true.
            increasingFractionalDepths = !(
                    ydfMethod == 3 ||
                    ydfMethod == 5 ||
                    ydfMethod == 9 ||
                    ydfMethod == 10 ||
                    ydfMethod == 12);
        }

        /// <summary>
        /// Builds the probe description from SystemInformation. The integer firmware version is
        /// divided by 10 and formatted with two decimals, so 35 becomes "3.50". Exactly three
        /// BeamStatistics are made from the NominalNoise keys "0 (count)", "1 (count)" and "2
        /// (count)", whatever NumberOfBeams says, with their other two values NaN. The whole
        /// Structures bag is passed as the final argument.
        /// </summary>
        private static ProbeInfo ParseProbeInfo(PropertyBag ydfData)
        {
            PropertyBag structures = ydfData.GetPropertyBag("Structures");
            PropertyBag systemInformation = structures.GetPropertyBag("SystemInformation");

            PropertyBag ydfNominalNoise = systemInformation.GetPropertyBag("NominalNoise");

            return new ProbeInfo(
                "FT1",
                systemInformation.GetString("SerialNumber"),
                (systemInformation.GetInt("FirmwareVersion") / 10.0).ToString("0.00", NumberFormatInfo.InvariantInfo),
                systemInformation.GetInt("NumberOfBeams"),
                Enumerable.Range(0, 3).Select(
                    ix => new BeamStatistics(
                        ydfNominalNoise.GetInt(ix.ToString(NumberFormatInfo.InvariantInfo) + " (count)"),
                        double.NaN, double.NaN)).ToArray(),
                false,
                XyzData.UndefinedValue, double.NaN, double.NaN,
                structures);
        }

        /// <summary>
        /// Only returns valid values for TRDI and FT1 reader, when Calculations.BoundaryAvoidanceStatus
        /// was saved instead of BoundaryData.
        /// </summary>
        public static BoundaryData GetFakeBoundaryDataFromFt1BoundaryQc(int bas)
        {
            //What FT2 call distanceToBed is more like dinstanceFromTransducerToBed which then gets adjusted based
            //on actual sample depth for FT1.  However the ADCP is more like this unadjusted number.  But we do not
            //have that information when vectrino's are off anyway.
            //default values for ice
            double distanceToSidelobe = double.NaN;
            double distanceToBed = double.NaN;
            double sidelobeRadius = double.NaN;

            // Status codes 0 to 3 all give distanceToSidelobe 0 and distanceToBed 1, with sidelobe
            // radius 0, 0.01, 0.02 or 0.04. Any other code, such as one for ice, leaves all three
            // values NaN.
            switch (bas)
            {
                case 0:
                    //Best
                    distanceToSidelobe = 0.0;
                    distanceToBed = 1.0;
                    sidelobeRadius = 0.0;
                    break;
                case 1:
                    //Good               
                    distanceToSidelobe = 0.0;
                    distanceToBed = 1.0;
                    sidelobeRadius = 0.01;
                    break;
                case 2:
                    //Fair
                    distanceToSidelobe = 0.0;
                    distanceToBed = 1.0;
                    sidelobeRadius = 0.02;
                    break;
                case 3:
                    //Bad 
                    distanceToSidelobe = 0.0;
                    distanceToBed = 1.0;
                    sidelobeRadius = 0.04;
                    break;
                default:
                    break;
            }

            // A BoundaryData is returned for every input. Callers must check for NaN rather than
            // null.
            var bd = new BoundaryData(distanceToSidelobe, distanceToBed, sidelobeRadius);
            return bd;
        }

        /// <summary>
        /// Only returns valid values for TRDI and FT1 reader, when Calculations.BoundaryAvoidanceStatus
        /// was saved instead of BoundaryData.
        /// </summary>
        public static BoundaryData GetFakeBoundaryDataFromFt1BoundaryQc(Data.Calculations.BoundaryAvoidanceStatus bas)
        {
            //What FT2 call distanceToBed is more like dinstanceFromTransducerToBed which then gets adjusted based
            //on actual sample depth for FT1.  However the ADCP is more like this unadjusted number.  But we do not
            //have that information when vectrino's are off anyway.
            //default values for ice
            double distanceToSidelobe = double.NaN;
            double distanceToBed = double.NaN;
            double sidelobeRadius = double.NaN;

            // Same mapping as the integer overload, keyed by enum member. Best, Good, Fair and
            // Poor give radius 0, 0.01, 0.02 and 0.04, and any other member gives all NaN.
            switch (bas)
            {
                case Data.Calculations.BoundaryAvoidanceStatus.Best:
                    distanceToSidelobe = 0.0;
                    distanceToBed = 1.0;
                    sidelobeRadius = 0.0;
                    break;
                case Data.Calculations.BoundaryAvoidanceStatus.Good:
                    distanceToSidelobe = 0.0;
                    distanceToBed = 1.0;
                    sidelobeRadius = 0.01;
                    break;
                case Data.Calculations.BoundaryAvoidanceStatus.Fair:
                    distanceToSidelobe = 0.0;
                    distanceToBed = 1.0;
                    sidelobeRadius = 0.02;
                    break;
                case Data.Calculations.BoundaryAvoidanceStatus.Poor:
                    distanceToSidelobe = 0.0;
                    distanceToBed = 1.0;
                    sidelobeRadius = 0.04;
                    break;
                default:
                    break;
            }

            // Every input yields a new BoundaryData. Unrecognised statuses come back with all
            // three values NaN.
            return new BoundaryData(distanceToSidelobe, distanceToBed, sidelobeRadius);
        }
    }
}
