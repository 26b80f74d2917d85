/*
 * Builds MATLAB MAT-file content for moving-boat ADCP measurements and writes it to disk, together
 * with system-test text files and copies of stored compass calibrations. Export walks the
 * measurement's parameters grouped by group name, turns every parameter marked for MATLAB export
 * into a named array inside one structure per group, and adds a parallel "Units" structure. It
 * then appends fixed structures for transformation matrices, setup, site information, processing
 * and hardware. The static ExportToMatlab and ExportStationaryDataToMatlab methods choose output
 * paths, run that work off the UI thread, and build each exporter and load samples through the
 * dispatcher before exporting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using CALDAREX;
using csmatio.io;
using csmatio.types;
using SharpKml.Engine;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.MovingBoat;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.AppLogic.Tools;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.Clients.Wpf.Export
{
    /// <summary>
    /// Holds one measurement plus the parameter set and sample collection to export; Export can be
    /// called once the constructor has captured these three.
    /// </summary>
    public class MatlabExporter
    {
        /// <summary>
        /// Source of setup, site, summary, system information and raw session properties used by
        /// the non-parameter structures and by the sample time conversion.
        /// </summary>
        private readonly MovingBoatAdcpMeasurementModel _selectedAdcpMeasurement;
        private readonly StationModel _stationModel;

        /// <summary>
        /// Parameters enumerated by Export; only those with UseParameterInMatlabExport set produce
        /// output fields.
        /// </summary>
        private readonly MovingBoatParameters _exportParameters;
        /// <summary>
        /// Samples read by Export; they are copied into a list at the start of each export so every
        /// helper indexes the same rows.
        /// </summary>
        private readonly ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> _exportSamples;

        /// <summary>
        /// Exports the measurement with its own display parameters and its own samples.
        /// </summary>
        public MatlabExporter(MovingBoatAdcpMeasurementModel selectedAdcpMeasurement)
        {
            _selectedAdcpMeasurement = selectedAdcpMeasurement;
            _exportParameters = _selectedAdcpMeasurement.DisplayData.Parameters;
            _exportSamples = _selectedAdcpMeasurement.Samples;
        }
        /// <summary>
        /// Exports the measurement with a caller-chosen parameter set and sample collection, which
        /// may differ from the measurement's own.
        /// </summary>
        public MatlabExporter(MovingBoatAdcpMeasurementModel selectedAdcpMeasurement, MovingBoatParameters movingBoatParameters, ObservableAppendOnlyThreadSafeCollection<MovingBoatSampleModel> exportSamples)
        {
            _selectedAdcpMeasurement = selectedAdcpMeasurement;
            _exportParameters = movingBoatParameters;
            _exportSamples = exportSamples;
        }

        /// <summary>
        /// Returns one MLArray per parameter group, sorted by group name, followed by the
        /// Transformation_Matrices, Setup, SiteInfo, Processing and SystemHW structures in that
        /// order.
        /// </summary>
        public List<MLArray> Export()
        {
            // ToList makes a fixed snapshot, so the row count and row order stay the same across
            // all helper calls in this export.
            var measurementSamples = _exportSamples.ToList();

            // Latitudes and longitudes are collected while the GPS group is walked and are
            // consumed later in the same group by the UTM parameter.
            var matlabOutputData = new List<MLArray>();
            var latitudes = new List<double>();
            var longitudes = new List<double>();

            // Define a Parameter group structure
            var groupOrderedByName = _exportParameters.GroupBy(p => p.Group.InvariantName).OrderBy(g => g.Key).ToArray();
            // Group names become structure names with spaces replaced by underscores, for example
            // "Summary Data" becomes "Summary_Data".
            foreach (var parameterGroup in groupOrderedByName)
            {
                // Each group is a 1×1 structure whose fields are the group's parameters; a sibling
                // 1×1 "Units" structure holds one text unit per field.
                var matlabParameterGroup = new MLStructure(parameterGroup.Key.Replace(" ", "_"), new[] { 1, 1 });
                var matlabParameterUnitsGroup = new MLStructure("Units", new[] { 1, 1 });
                // Write each required parameter as a named array
                foreach (var parameter in parameterGroup.OrderBy(p => p.InvariantName))
                {
                    // Parameters within a group are visited in name order; this order matters in
                    // the GPS group, where "Latitude" and "Longitude" sort before "UTM" and so are
                    // filled before UTM reads them.
                    if (parameter.UseParameterInMatlabExport)
                    {
                        var parameterType = parameter.ParameterType;
                        // Field names replace spaces, hyphens and slashes with underscores, so
                        // "Depth-Avg/Cell" becomes "Depth_Avg_Cell".
                        var parameterInvariantName = parameter.InvariantName.Replace(" ", "_");
                        parameterInvariantName = parameterInvariantName.Replace("-", "_");
                        parameterInvariantName = parameterInvariantName.Replace("/", "_");
                        switch (parameterType)
                        {
                            // Time-series parameters produce a samples-by-elements array; the raw
                            // GPS group instead uses as many columns as the largest GPS record
                            // count.
                            case MovingBoatParameterType.TimeSeries:
                                // The UTM parameter has no array from GetDataArray; its field is
                                // built below from the collected latitudes and longitudes.
                                if (parameter.InvariantName != "UTM")
                                {
                                    matlabParameterGroup[parameterInvariantName, 0] = GetDataArray(measurementSamples, parameter, parameterGroup.Key == "RawGPSData");
                                }
                                //Is it a filtered compass sensor group?
                                if (parameterGroup.Key == "Compass" && parameter.InvariantName == "Pitch")
                                {
                                    // Adds scalar Minimum_Pitch and Maximum_Pitch fields, taken
                                    // from element 0 of every sample and converted to the angle
                                    // display unit, with matching units.
                                    matlabParameterGroup["Minimum_Pitch", 0] = new MLDouble("", new double[1] {Measurements.Angle.ConvertToDisplayUnit(GetDataArrayMinimumValue(measurementSamples, parameter))},1);
                                    matlabParameterGroup["Maximum_Pitch", 0] = new MLDouble("", new double[1] {Measurements.Angle.ConvertToDisplayUnit(GetDataArrayMaximumValue(measurementSamples, parameter))}, 1);
                                    matlabParameterUnitsGroup["Minimum_Pitch", 0] = new MLChar("", Measurements.Angle.DisplayUnit.InvariantAbbreviation ?? "");
                                    matlabParameterUnitsGroup["Maximum_Pitch", 0] = new MLChar("", Measurements.Angle.DisplayUnit.InvariantAbbreviation ?? "");
                                }
                                //Is it a filtered compass sensor group?
                                if (parameterGroup.Key == "Compass" && parameter.InvariantName == "Roll")
                                {
                                    // Same scalar minimum and maximum treatment as pitch, applied
                                    // to the Roll parameter of the Compass group.
                                    matlabParameterGroup["Minimum_Roll", 0] = new MLDouble("", new double[1] {Measurements.Angle.ConvertToDisplayUnit(GetDataArrayMinimumValue(measurementSamples, parameter))}, 1);
                                    matlabParameterGroup["Maximum_Roll", 0] = new MLDouble("", new double[1] {Measurements.Angle.ConvertToDisplayUnit(GetDataArrayMaximumValue(measurementSamples, parameter))}, 1);
                                    matlabParameterUnitsGroup["Minimum_Roll", 0] = new MLChar("", Measurements.Angle.DisplayUnit.InvariantAbbreviation ?? "");
                                    matlabParameterUnitsGroup["Maximum_Roll", 0] = new MLChar("", Measurements.Angle.DisplayUnit.InvariantAbbreviation ?? "");
                                }

                                //Get latitudes and longitudes
                                if (parameterGroup.Key == "GPS" && parameter.InvariantName == "Latitude")
                                {
                                    // Only element 0 of each sample row is kept, giving one
                                    // latitude per sample in sample order.
                                    var latitudes1 = GetDataArrayNonMatlab(measurementSamples, parameter, parameterGroup.Key == "RawGPSData");
                                    for (var ii = 0; ii < latitudes1.Length; ii++)
                                    {
                                        latitudes.Add(latitudes1[ii][0]);
                                    }
                                }
                                if (parameterGroup.Key == "GPS" && parameter.InvariantName == "Longitude")
                                {
                                    // Only element 0 of each sample row is kept, giving one
                                    // longitude per sample, aligned by index with the latitudes
                                    // list.
                                    var longitudes1 = GetDataArrayNonMatlab(measurementSamples, parameter, parameterGroup.Key == "RawGPSData");
                                    for (var ii = 0; ii < longitudes1.Length; ii++)
                                    {
                                        longitudes.Add(longitudes1[ii][0]);
                                    }
                                }
                                // Needs Latitude and Longitude from this group to have run first;
                                // if either was not exported, its list is empty and the UTM array
                                // has zero rows.
                                if (parameterGroup.Key == "GPS" && parameter.InvariantName == "UTM")
                                {
                                    // Pairs are taken up to the shorter list, so 120 latitudes and
                                    // 118 longitudes give 118 UTM rows.
                                    var length = Math.Min(latitudes.Count, longitudes.Count);
                                    var utmArray = new double[length][];
                                    int longZone; string latZone;
                                    double firstLongitude, firstLatitude;
                                    // The zone is fixed from the first non-NaN latitude and
                                    // longitude; if all values are NaN, FirstOrDefault supplies 0
                                    // for that coordinate.
                                    UtmConverter.LatLonToUtm(11, latitudes.FirstOrDefault(lat => !double.IsNaN(lat)), longitudes.FirstOrDefault(lon => !double.IsNaN(lon)), out firstLatitude, out firstLongitude, out longZone, out latZone);

                                    // Every point is converted in that single zone, so all rows
                                    // share one grid even if later points lie across a zone
                                    // boundary.
                                    for (var ii = 0; ii < length; ii++)
                                    {
                                        UtmConverter.LatLonToUtm(11, latitudes[ii],
                                            longitudes[ii], longZone, latZone, out var utmX, out var utmY);
                                        // Each row holds the UTM x and y from the converter,
                                        // giving a length-by-2 array.
                                        utmArray[ii] = new double[2] { utmX, utmY };
                                    }

                                    matlabParameterGroup[parameterInvariantName, 0] = new MLDouble("", utmArray);
                                }
                                break;
                            // Profile parameters produce a three-dimensional array of cells by
                            // elements by samples.
                            case MovingBoatParameterType.Profile:
                                //array[NumberCells][NumberParameterElements][NumberOfSamples]
                                matlabParameterGroup[parameterInvariantName, 0] = GetProfileDataArray(measurementSamples, _selectedAdcpMeasurement, parameter);
                                break;
                            case MovingBoatParameterType.Text:
                                // Sample number, bottom-track use and disabled beams are numeric;
                                // every other text type is written as one character string per
                                // sample.
                                switch (parameter.TextParameterType)
                                {
                                    case MovingBoatTextParameterType.SampleNumber:
                                    case MovingBoatTextParameterType.UseBottomTrack:
                                    case MovingBoatTextParameterType.DisabledBeams:
                                        //Number array
                                        matlabParameterGroup[parameterInvariantName, 0] = GetTextDoubleArray(measurementSamples, parameter);
                                        break;
                                    default:
                                        //Char array
                                        matlabParameterGroup[parameterInvariantName, 0] = GetTextArray(measurementSamples, parameter);
                                        break;
                                }
                                break;
                            default:
                                // Any parameter type other than time series, profile or text stops
                                // the export with an exception.
                                throw new ArgumentOutOfRangeException();
                        }
                        // A parameter without a measurement gets an empty unit string; a unit
                        // abbreviated "C" in any case is written as "degC".
                        var parameterDisplayUnitAbbreviation = parameter.Measurement?.DisplayUnit.InvariantAbbreviation ?? "";
                        if (parameterDisplayUnitAbbreviation.Equals("C", StringComparison.OrdinalIgnoreCase))
                        {
                            parameterDisplayUnitAbbreviation = "degC";
                        }
                        // Every exported parameter gets a units entry under its field name,
                        // including text parameters, whose unit is usually empty.
                        matlabParameterUnitsGroup[parameterInvariantName, 0] = new MLChar("", parameterDisplayUnitAbbreviation);
                    }
                }

                //Add area and discharge to summary groups
                if (parameterGroup.Key.StartsWith("Summary") && _selectedAdcpMeasurement.Summary != null)
                {
                    matlabParameterGroup["Area", 0] = new MLDouble("", new []{Measurements.Area.ConvertToDisplayUnit(_selectedAdcpMeasurement.Summary.Area)}, 1);
                    matlabParameterUnitsGroup["Area", 0] = new MLChar("", Measurements.Area.DisplayUnit.InvariantAbbreviation ?? "");
                }

                //Add GPS_Compass_Heading and Time fields to the System group
                if (parameterGroup.Key.StartsWith("System"))
                {
                    // FirmwareVersion here is the instrument version divided by 100 as a double,
                    // so 250 is written as 2.5.
                    matlabParameterGroup["SerialNumber", 0] = new MLChar("", _selectedAdcpMeasurement.TransectSetup.SystemInformation.SerialNumber);
                    matlabParameterGroup["FirmwareVersion", 0] =
                        new MLDouble("",
                            new[] {(_selectedAdcpMeasurement.TransectSetup.SystemInformation.InstrumentVersion/100.0)}, 1);
                    // GPS_Compass_Heading is a samples-by-1 column of zeros; Time is samples-by-1
                    // seconds since 2000-01-01 in display time, with an empty unit.
                    matlabParameterGroup["GPS_Compass_Heading"] = GetEmptyDataArray(measurementSamples);
                    matlabParameterUnitsGroup["GPS_Compass_Heading", 0] = new MLChar("", Measurements.Angle.DisplayUnit.InvariantAbbreviation ?? "");
                    matlabParameterGroup["Time", 0] = GetSampleTimeDataArray(measurementSamples);
                    matlabParameterUnitsGroup["Time", 0] = new MLChar("", "");
                }

                //Don't add Units to the gps sensor group
                if (parameterGroup.Key != "RawGPSData")
                {
                    matlabParameterGroup["Units", 0] = matlabParameterUnitsGroup;
                }
                matlabOutputData.Add(matlabParameterGroup);
            }

            // The five fixed structures are appended after all parameter groups, in this order.
            var transformationMatrixGroup = GetTransformationMatrixMatlabStructure(_selectedAdcpMeasurement);
            matlabOutputData.Add(transformationMatrixGroup);

            var setupMatlabStructure = GetSetupMatlabStructure(_selectedAdcpMeasurement);
            matlabOutputData.Add(setupMatlabStructure);

            var siteGroup = GetSiteInformationMatlabStructure(_selectedAdcpMeasurement);
            matlabOutputData.Add(siteGroup);

            var processingGroup = GetProcessingMatlabStructure();
            matlabOutputData.Add(processingGroup);

            var systemHwGroup = GetSystemHwMatlabStructure(_selectedAdcpMeasurement);
            matlabOutputData.Add(systemHwGroup);

            return matlabOutputData;
        }

        /// <summary>
        /// Wraps the 4×4×3 beam transformation array as "Matrix" and the beam-set frequencies as
        /// "Frequency" in one 1×1 structure.
        /// </summary>
        private static MLStructure GetTransformationMatrixMatlabStructure(MovingBoatAdcpMeasurementModel measurement)
        {
            var transformationMatrix = new MLStructure("Transformation_Matrices", new[] { 1, 1 });
            var matrixGroup = GetTransformationMatrixArray(measurement);
            var frequencyGroup = GetFrequencyMatrixArray(measurement);
            transformationMatrix["Matrix", 0] = matrixGroup;
            transformationMatrix["Frequency", 0] = frequencyGroup;
            return transformationMatrix;
        }

        /// <summary>
        /// Builds the "Setup" structure of scalar fields from the transect's system, edge and
        /// extrapolation configuration, each converted to its display unit, plus a parallel "Units"
        /// structure.
        /// </summary>
        private static MLStructure GetSetupMatlabStructure(MovingBoatAdcpMeasurementModel measurement)
        {
            var transectSetup = measurement.TransectSetup;
            var setupMatLabStructure = new MLStructure("Setup", new[] {1, 1});
            var systemConfiguration = transectSetup.SystemConfiguration;
            // Defaults mean measured temperature is used and no fixed sound speed; the two checks
            // below change these flags when an override is set, where NaN means no override.
            double displayTemperatureOverride = 1;
            double displaySoundSpeedOverriden = 0;
            double measurementTemperature = 0;
            double measurementFixedSoundSpeed = 0;

            // A sound speed override wins: useFixedSoundSpeed becomes 1, useMeasuredTemperature 0,
            // and the override is written as fixedSoundSpeed.
            if (!double.IsNaN(systemConfiguration.SoundSpeedOverride))
            {
                displaySoundSpeedOverriden = 1;
                displayTemperatureOverride = 0;
                measurementFixedSoundSpeed = Measurements.SoundSpeed.ConvertToDisplayUnit(systemConfiguration.SoundSpeedOverride);
            }

            // A temperature override is written only when no sound speed override is set; then
            // both flags are 0 and userTemperature carries the override.
            if (!double.IsNaN(systemConfiguration.TemperatureOverride) && double.IsNaN(systemConfiguration.SoundSpeedOverride))
            {
                displaySoundSpeedOverriden = 0;
                displayTemperatureOverride = 0;
                measurementTemperature = Measurements.Temperature.ConvertToDisplayUnit(systemConfiguration.TemperatureOverride);
            }

            setupMatLabStructure["sensorDepth"] = new MLDouble("", new double[]
            {
                Measurements.Depth.ConvertToDisplayUnit(
               systemConfiguration.TransducerDepth)
            }, 1);
            setupMatLabStructure["screeningDistance"] = new MLDouble("", new double[]
            {
                Measurements.Distance.ConvertToDisplayUnit(
                              systemConfiguration.ScreeningDistance)
            }, 1);
            setupMatLabStructure["userSalinity"] = new MLDouble("", new double[]
            {
                Measurements.Salinity.ConvertToDisplayUnit(
                    systemConfiguration.Salinity)
            }, 1);
            setupMatLabStructure["userTemperature"] = new MLDouble("", new double[]
            {
                measurementTemperature
            }, 1);
            setupMatLabStructure["useMeasuredTemperature"] = new MLDouble("", new double[]
            {
                displayTemperatureOverride
            }, 1);
            setupMatLabStructure["fixedSoundSpeed"] = new MLDouble("", new double[]
            {
                measurementFixedSoundSpeed
            }, 1);
            setupMatLabStructure["useFixedSoundSpeed"] = new MLDouble("", new double[]
            {
                displaySoundSpeedOverriden
            }, 1);
            setupMatLabStructure["magneticDeclination"] = new MLDouble("", new double[]
            {
                Measurements.Angle.ConvertToDisplayUnit(systemConfiguration.MagneticDeclination)
            }, 1);
            setupMatLabStructure["offsetX"] = new MLDouble("", new double[]
            {
                Measurements.Distance.ConvertToDisplayUnit(systemConfiguration.GpsOffsetX)
            }, 1);
            setupMatLabStructure["offsetY"] = new MLDouble("", new double[]
            {
                Measurements.Distance.ConvertToDisplayUnit(systemConfiguration.GpsOffsetY)
            }, 1);
            // Enumerations are exported as their integer values after mapping to the calculation
            // types, since the fields are numeric.
            setupMatLabStructure["coordinateSystem"] = new MLDouble("", new double[]
            {
                (int) systemConfiguration.CoordinateSystem.ToCalculationsType()
            }, 1);
            setupMatLabStructure["trackReference"] = new MLDouble("", new double[]
            {
                (int) systemConfiguration.TrackReference.ToCalculationsType()
            }, 1);
            setupMatLabStructure["depthReference"] = new MLDouble("", new double[]
            {
                (int) systemConfiguration.DepthReference.ToCalculationsType()
            }, 1);
            // velocityReference is taken from TrackReference, the same source as trackReference.
            setupMatLabStructure["velocityReference"] = new MLDouble("", new double[]
            {
                (int) systemConfiguration.TrackReference.ToCalculationsType()
            }, 1);
            // transectAzimuth and RatedDischarge are single zero values, because a new double
            // array starts filled with zeros.
            setupMatLabStructure["transectAzimuth"] = new MLDouble("", new double[1], 1);
            setupMatLabStructure["RatedDischarge"] = new MLDouble("", new double[1], 1);

            var edgeConfiguration = transectSetup.EdgeConfiguration;
            // Edges_0 fields come from the left bank and Edges_1 fields from the right bank.
            setupMatLabStructure["startEdge"] = new MLDouble("", new double[]
            {
                edgeConfiguration.StartEdge.ToCalculationsType()
            }, 1);
            setupMatLabStructure["Edges_0__DistanceToBank"] = new MLDouble("", new double[]
            {
                Measurements.Distance.ConvertToDisplayUnit(
                    edgeConfiguration.LeftBank.DistanceToBank)
            }, 1);
            setupMatLabStructure["Edges_0__EstimatedQ"] = new MLDouble("", new double[]
            {
                Measurements.Discharge.ConvertToDisplayUnit(
                    edgeConfiguration.LeftBank.EstimatedFlow)
            }, 1);
            setupMatLabStructure["Edges_0__Method"] = new MLDouble("", new double[]
            {
                edgeConfiguration.LeftBank.EdgeMethod.ToCalculationsType()
            }, 1);
            setupMatLabStructure["Edges_0__EdgeProfiles"] = new MLDouble("", new double[]
            {
                edgeConfiguration.LeftBank.NumberOfEdgeProfiles
            }, 1);
            // Boolean flags are stored as 1.0 for true and 0.0 for false.
            setupMatLabStructure["Edges_0__ShowEdgeDialog"] = new MLDouble("", new double[]
            {
                edgeConfiguration.LeftBank.ShowEdgeDialog ? 1.0d : 0.0d
            }, 1);
            setupMatLabStructure["Edges_0__UserEdgeCoefficient"] = new MLDouble("", new double[]
            {
                edgeConfiguration.LeftBank.UserEdgeCoefficient
            }, 1);
            setupMatLabStructure["Edges_1__DistanceToBank"] = new MLDouble("", new double[]
            {
                Measurements.Distance.ConvertToDisplayUnit(
                    edgeConfiguration.RightBank.DistanceToBank)
            }, 1);
            setupMatLabStructure["Edges_1__EstimatedQ"] = new MLDouble("", new double[]
            {
                Measurements.Discharge.ConvertToDisplayUnit(
                    edgeConfiguration.RightBank.EstimatedFlow)
            }, 1);
            setupMatLabStructure["Edges_1__Method"] = new MLDouble("", new double[]
            {
                edgeConfiguration.RightBank.EdgeMethod.ToCalculationsType()
            }, 1);
            setupMatLabStructure["Edges_1__EdgeProfiles"] = new MLDouble("", new double[]
            {
                edgeConfiguration.RightBank.NumberOfEdgeProfiles
            }, 1);
            setupMatLabStructure["Edges_1__ShowEdgeDialog"] = new MLDouble("", new double[]
            {
                edgeConfiguration.RightBank.ShowEdgeDialog ? 1.0d : 0.0d
            }, 1);
            setupMatLabStructure["Edges_1__UserEdgeCoefficient"] = new MLDouble("", new double[]
            {
                edgeConfiguration.RightBank.UserEdgeCoefficient
            }, 1);

            var extrapolationConfiguration = transectSetup.ExtrapolationConfiguration;
            // Top and bottom extrapolation each export fit type, profile range type, exponent,
            // cell count and profile fraction; fractions are converted to the percent display
            // unit.
            setupMatLabStructure["extrapolation_Top_nFitType"] = new MLDouble("", new double[]
            {
                (int) extrapolationConfiguration.TopExtrapolation.Method.ToExtrapolationType()
            }, 1);
            setupMatLabStructure["extrapolation_Top_nEntireProfil"] = new MLDouble("", new double[]
            {
                (int) extrapolationConfiguration.TopExtrapolation.ProfilePart.ProfilePartType.ToProfileRangeType()
            }, 1);
            setupMatLabStructure["extrapolation_Top_dExponent"] = new MLDouble("", new double[]
            {
                extrapolationConfiguration.TopExtrapolation.Coefficient
            }, 1);
            setupMatLabStructure["extrapolation_Top_nCells"] = new MLDouble("", new double[]
            {
                extrapolationConfiguration.TopExtrapolation.ProfilePart.NumberOfCells
            }, 1);
            setupMatLabStructure["extrapolation_Top_nPercentage"] = new MLDouble("", new double[]
            {
                Measurements.FractionPercent.ConvertToDisplayUnit(extrapolationConfiguration.TopExtrapolation.ProfilePart.ProfileFraction)
            }, 1);
            setupMatLabStructure["extrapolation_Bottom_nFitType"] = new MLDouble("", new double[]
            {
                (int) extrapolationConfiguration.BottomExtrapolation.Method.ToExtrapolationType()
            }, 1);
            setupMatLabStructure["extrapolation_Bottom_nEntirePro"] = new MLDouble("", new double[]
            {
                (int) extrapolationConfiguration.BottomExtrapolation.ProfilePart.ProfilePartType.ToProfileRangeType()
            }, 1);
            setupMatLabStructure["extrapolation_Bottom_dExponent"] = new MLDouble("", new double[]
            {
                extrapolationConfiguration.BottomExtrapolation.Coefficient
            }, 1);
            setupMatLabStructure["extrapolation_Bottom_nCells"] = new MLDouble("", new double[]
            {
                extrapolationConfiguration.BottomExtrapolation.ProfilePart.NumberOfCells
            }, 1);
            setupMatLabStructure["extrapolation_Bottom_nPercentag"] = new MLDouble("", new double[]
            {
                Measurements.FractionPercent.ConvertToDisplayUnit(extrapolationConfiguration.BottomExtrapolation.ProfilePart.ProfileFraction)
            }, 1);
            // Bottom discard exports its type as an integer, its cell count and its fraction as a
            // percent.
            setupMatLabStructure["extrapolation_nDiscardType"] = new MLDouble("", new double[]
            {
                (int) extrapolationConfiguration.BottomDiscard.ProfilePartType.ToDiscardCellType()
            }, 1);
            setupMatLabStructure["extrapolation_nDiscardCells"] = new MLDouble("", new double[]
            {
                extrapolationConfiguration.BottomDiscard.NumberOfCells
            }, 1);
            setupMatLabStructure["extrapolation_dDiscardPercent"] = new MLDouble("", new double[]
            {
                Measurements.FractionPercent.ConvertToDisplayUnit(
                    extrapolationConfiguration.BottomDiscard.ProfileFraction)
            }, 1);
            // Heading corrections are fixed at zero and headingSource at 1, independent of the
            // measurement.
            setupMatLabStructure["headingCorrection"] = new MLDouble("", new double[1], 1);
            setupMatLabStructure["hdtHeadingCorrection"] = new MLDouble("", new double[1], 1);
            setupMatLabStructure["headingSource"] = new MLDouble("", new double[]
            {
                1.0d
            }, 1);


            // Every setup field has a unit entry; codes, counts and flags get an empty string.
            var setupMatLabStructureUnitsGroup = new MLStructure("Units", new[] { 1, 1 });
            setupMatLabStructureUnitsGroup["sensorDepth"] = new MLChar("", Measurements.Depth.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["screeningDistance"] = new MLChar("", Measurements.Depth.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["userSalinity"] = new MLChar("", Measurements.Salinity.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["userTemperature"] = new MLChar("", Measurements.Temperature.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["useMeasuredTemperature"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["fixedSoundSpeed"] = new MLChar("", Measurements.SoundSpeed.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["useFixedSoundSpeed"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["magneticDeclination"] = new MLChar("", Measurements.Angle.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["offsetX"] = new MLChar("", Measurements.Distance.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["offsetY"] = new MLChar("", Measurements.Distance.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["coordinateSystem"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["trackReference"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["depthReference"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["velocityReference"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["transectAzimuth"] = new MLChar("", Measurements.Angle.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["startEdge"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["Edges_0__DistanceToBank"] = new MLChar("", Measurements.Distance.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["Edges_0__EstimatedQ"] = new MLChar("", Measurements.Discharge.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["Edges_0__Method"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["Edges_0__EdgeProfiles"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["Edges_0__ShowEdgeDialog"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["Edges_1__DistanceToBank"] = new MLChar("", Measurements.Distance.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["Edges_1__EstimatedQ"] = new MLChar("", Measurements.Discharge.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["Edges_1__Method"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["Edges_1__EdgeProfiles"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["Edges_1__ShowEdgeDialog"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_Top_nFitType"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_Top_nEntireProfil"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_Top_dExponent"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_Top_nCells"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_Top_nPercentage"] = new MLChar("", Measurements.FractionPercent.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["extrapolation_Bottom_nFitType"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_Bottom_nEntirePro"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_Bottom_dExponent"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_Bottom_nCells"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_Bottom_nPercentag"] = new MLChar("", Measurements.FractionPercent.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["extrapolation_nDiscardType"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_nDiscardCells"] = new MLChar("", "");
            setupMatLabStructureUnitsGroup["extrapolation_dDiscardPercent"] = new MLChar("", Measurements.FractionPercent.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["headingCorrection"] = new MLChar("", Measurements.Angle.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["hdtHeadingCorrection"] = new MLChar("", Measurements.Angle.DisplayUnit.InvariantAbbreviation);
            setupMatLabStructureUnitsGroup["headingSource"] = new MLChar("", "");
            setupMatLabStructure["Units", 0] = setupMatLabStructureUnitsGroup;

            return setupMatLabStructure;
        }

        /// <summary>
        /// Builds "SiteInfo" from the transect's site information; a null text value is written as
        /// an empty string.
        /// </summary>
        private static MLStructure GetSiteInformationMatlabStructure(MovingBoatAdcpMeasurementModel measurement)
        {
            var siteInformation = measurement.TransectSetup.SiteInformation;
            var siteInformationMatLabStructure = new MLStructure("SiteInfo", new[] { 1, 1 });
            siteInformationMatLabStructure["Site_Name"] = new MLChar("", siteInformation.SiteName ?? "");
            siteInformationMatLabStructure["Station_Number"] = new MLChar("", siteInformation.StationNumber ?? "");
            siteInformationMatLabStructure["Location"] = new MLChar("", siteInformation.Location ?? "");
            siteInformationMatLabStructure["Party"] = new MLChar("", siteInformation.Operator ?? "");
            siteInformationMatLabStructure["Boat_Motor"] = new MLChar("", siteInformation.Vessel ?? "");
            siteInformationMatLabStructure["Meas_Number"] = new MLChar("", siteInformation.MeasurementNumber ?? "");
            siteInformationMatLabStructure["GaugeHeightInformation"] = new MLChar("", siteInformation.GaugeHeightInformation ?? "");
            siteInformationMatLabStructure["Comments"] = new MLChar("", siteInformation.Comments ?? "");
            // IsSubsection is written as the boolean's text, "True" or "False".
            siteInformationMatLabStructure["IsSubsection"] = new MLChar("", measurement.TransectSetup.IsSubsection.ToString());

            return siteInformationMatLabStructure;
        }

        /// <summary>
        /// Builds a constant "Processing" structure: Screening.MinCellSnr is 1 and
        /// Corrections.HeadingCorrection is 0.
        /// </summary>
        private static MLStructure GetProcessingMatlabStructure()
        {
            var processingMatLabStructure = new MLStructure("Processing", new[] { 1, 1 });

            var screeningMatLabStructure = new MLStructure("Screening", new[] { 1, 1 });
            screeningMatLabStructure["MinCellSnr"] = new MLDouble("", new double[1] { 1d }, 1);

            var correctionsMatLabStructure = new MLStructure("Corrections", new[] { 1, 1 });
            correctionsMatLabStructure["HeadingCorrection"] = new MLDouble("", new double[1], 1);

            processingMatLabStructure["Screening", 0] = screeningMatLabStructure;
            processingMatLabStructure["Corrections", 0] = correctionsMatLabStructure;

            return processingMatLabStructure;
        }

        /// <summary>
        /// Builds "SystemHW" with constant Int32 frequencies F0, F1 and F2 and the firmware version
        /// split into major and revision parts.
        /// </summary>
        private static MLStructure GetSystemHwMatlabStructure(MovingBoatAdcpMeasurementModel measurement)
        {
            var systemHwMatLabStructure = new MLStructure("SystemHW", new[] { 1, 1 });

            //Frequencies
            var frequencyMatLabStructure = new MLStructure("Frequency", new[] { 1, 1 });
            frequencyMatLabStructure["F0", 0] = new MLInt32("", new[] { 3000 }, 1);
            frequencyMatLabStructure["F1", 0] = new MLInt32("", new[] { 3000 }, 1);
            frequencyMatLabStructure["F2", 0] = new MLInt32("", new[] { 0 }, 1);

            systemHwMatLabStructure["Frequency", 0] = frequencyMatLabStructure;

            int firmwareInteger = measurement.TransectSetup.SystemInformation.InstrumentVersion;

            // The instrument version is split at the hundreds: 250 gives version 2 from integer
            // division, and revision 50 from the fractional part 0.5 rounded to two places and
            // times 100.
            var firmwareVersionEval = firmwareInteger / 100;
            var frimwareRevisionEval = (int)(Math.Round((firmwareInteger / 100.0) % 1, 2) * 100);

            systemHwMatLabStructure["FirmwareVersion", 0] = new MLInt32("", new[] { firmwareVersionEval }, 1);
            systemHwMatLabStructure["FirmwareRevision", 0] = new MLInt32("", new[] { frimwareRevisionEval }, 1);

            return systemHwMatLabStructure;
        }

        /// <summary>
        /// Returns a samples-by-1 structure array whose element at each row holds that sample's
        /// text for the parameter as a character array.
        /// </summary>
        private static MLStructure GetTextArray(IList<MovingBoatSampleModel> samples, MovingBoatParameter parameter)
        {
            //Return char array
            var numberSamples = samples.Count;
            var textDataArray = new MLStructure("", new[] {numberSamples, 1});

            for (var row = 0; row < numberSamples; row++)
            {
                var sample = samples[row];
                textDataArray["", row] = new MLChar("", parameter.GetTextData(sample, true));
            }

            return textDataArray;
        }

        /// <summary>
        /// Returns a samples-by-elements double array for text parameters that carry numbers.
        /// </summary>
        private static MLDouble GetTextDoubleArray(IList<MovingBoatSampleModel> samples, MovingBoatParameter parameter)
        {
            //Return double array
            var numberSamples = samples.Count;
            var textDataArray = new double[numberSamples][];
            for (var row = 0; row < numberSamples; row++)
            {
                var sample = samples[row];
                var numberElements = parameter.ElementCount;
                textDataArray[row] = new double[numberElements];
                for (var column = 0; column < numberElements; column++)
                {
                    // No value and SampleTime leave the cell at zero; bottom-track use is stored
                    // as 0 or 1; any other text type throws.
                    switch (parameter.TextParameterType)
                    {
                        case null:
                            break;
                        case MovingBoatTextParameterType.SampleTime:
                            break;
                        case MovingBoatTextParameterType.SampleNumber:
                            textDataArray[row][column] = sample.SampleNumber;
                            break;
                        case MovingBoatTextParameterType.UseBottomTrack:
                            textDataArray[row][column] = Convert.ToInt16(sample.UseBottomTrack);
                            break;
                        case MovingBoatTextParameterType.DisabledBeams:
                            textDataArray[row][column] = sample.DisabledBeamIndex;
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                    
                }
            }
            
            return new MLDouble("", textDataArray);
        }

        /// <summary>
        /// Returns a samples-by-1 array of zeros, used as a placeholder column with one row per
        /// sample.
        /// </summary>
        private static MLDouble GetEmptyDataArray(IList<MovingBoatSampleModel> samples)
        {
            var numberSamples = samples.Count;
            const int debugElementCount = 1;
            var dataArray = new double[numberSamples][];
            for (var row = 0; row < numberSamples; row++)
            {
                dataArray[row] = new double[debugElementCount];
                for (var column = 0; column < debugElementCount; column++)
                {
                    dataArray[row][column] = 0;
                }
            }
            return new MLDouble("", dataArray);
        }

        /// <summary>
        /// Returns a samples-by-elements array of time-series values, where each cell holds
        /// GetTimeSeriesData for that sample and element index.
        /// </summary>
        private static MLDouble GetDataArray(IList<MovingBoatSampleModel> samples, MovingBoatParameter parameter, bool rawGpsStructure)
        {
            var numberSamples = samples.Count;
            var dataArray = new double[numberSamples][];
            // In raw GPS mode the width is the largest GPS record count over all samples, so the
            // rows line up in one rectangular array.
            var numberParameterElements = rawGpsStructure ? samples.Select(sample => sample.RiverData.RawDataSample.GpsRecords.Count).Max() : parameter.ElementCount;
            for (var row = 0; row < numberSamples; row++)
            {
                var sample = samples[row];
                dataArray[row] = new double[numberParameterElements];
                for (var column = 0; column < numberParameterElements; column++)
                {
                    if (rawGpsStructure)
                    {
                        var columnLength = sample.RiverData.RawDataSample.GpsRecords.Count;
                        // A sample with fewer GPS records than the width is padded with NaN; with
                        // counts 3 and 5, the first row's columns 3 and 4 are NaN.
                        if (column >= columnLength)
                        {
                            dataArray[row][column] = double.NaN;
                            continue;
                        }
                    }

                    dataArray[row][column] = parameter.GetTimeSeriesData(sample, column);
                }
            }
            return new MLDouble("", dataArray);
        }

        /// <summary>
        /// Same values and padding rules as GetDataArray, returned as a jagged array for the
        /// latitude and longitude collection instead of an MLDouble.
        /// </summary>
        private static double[][] GetDataArrayNonMatlab(IList<MovingBoatSampleModel> samples, MovingBoatParameter parameter, bool rawGpsStructure)
        {
            var numberSamples = samples.Count;
            var dataArray = new double[numberSamples][];
            var numberParameterElements = rawGpsStructure ? samples.Select(sample => sample.RiverData.RawDataSample.GpsRecords.Count).Max() : parameter.ElementCount;
            for (var row = 0; row < numberSamples; row++)
            {
                var sample = samples[row];
                dataArray[row] = new double[numberParameterElements];
                for (var column = 0; column < numberParameterElements; column++)
                {
                    if (rawGpsStructure)
                    {
                        var columnLength = sample.RiverData.RawDataSample.GpsRecords.Count;
                        if (column >= columnLength)
                        {
                            dataArray[row][column] = double.NaN;
                            continue;
                        }
                    }

                    dataArray[row][column] = parameter.GetTimeSeriesData(sample, column);
                }
            }
            return dataArray;
        }

        /// <summary>
        /// Returns the largest element-0 value over all samples; with no samples it returns
        /// double.MinValue.
        /// </summary>
        private double GetDataArrayMaximumValue(IList < MovingBoatSampleModel> samples, MovingBoatParameter parameter)
        {
            var numberSamples = samples.Count;
            var maximumValue = double.MinValue;
            for (var row = 0; row < numberSamples; row++)
            {
                var sample = samples[row];
                var timeSeriesData = parameter.GetTimeSeriesData(sample, 0);
                // A NaN value never compares greater, so NaN samples are passed over.
                if (timeSeriesData > maximumValue)
                    maximumValue = timeSeriesData;
            }
            return maximumValue;
        }

        /// <summary>
        /// Returns the smallest element-0 value over all samples; with no samples it returns
        /// double.MaxValue, and NaN values are passed over.
        /// </summary>
        private double GetDataArrayMinimumValue(IList<MovingBoatSampleModel> samples, MovingBoatParameter parameter)
        {
            var numberSamples = samples.Count;
            var minimumValue = double.MaxValue;
            for (var row = 0; row < numberSamples; row++)
            {
                var sample = samples[row];
                var timeSeriesData = parameter.GetTimeSeriesData(sample, 0);
                if (timeSeriesData < minimumValue)
                    minimumValue = timeSeriesData;
            }
            return minimumValue;
        }

        /// <summary>
        /// Returns a samples-by-1 array of each sample time in display time, as seconds since
        /// 2000-01-01.
        /// </summary>
        private MLDouble GetSampleTimeDataArray(IList<MovingBoatSampleModel> samples)
        {
            var numberSamples = samples.Count;
            var timeDataArray = new double[numberSamples][];
            const int debugElementCount = 1;
            for (var row = 0; row < numberSamples; row++)
            {
                var sample = samples[row];
                timeDataArray[row] = new double[debugElementCount];
                for (var column = 0; column < debugElementCount; column++)
                {
                    // Ticks count 100-nanosecond steps, so dividing the tick difference by 1E7
                    // gives seconds: a display time of 2000-01-01 00:01:00 gives 60; a null
                    // conversion gives 0.
                    timeDataArray[row][column] = (UnitsUtilities.ConvertUtcTimeToDisplayTime(sample.SampleTime, _selectedAdcpMeasurement.DataSession.RawSession.Properties.DataCollectionLocalTimeUtcOffset)?.Ticks - new DateTime(2000, 1, 1).Ticks)/1E7 ?? 0;
                }
            }
            return new MLDouble("", timeDataArray);
        }

        /// <summary>
        /// Returns a 3-D array sized largest cell count by parameter elements by samples, with NaN
        /// outside each profile's valid cells.
        /// </summary>
        private static MLDouble GetProfileDataArray(IList<MovingBoatSampleModel> samples, MovingBoatAdcpMeasurementModel measurement, MovingBoatParameter parameter)
        {
            //array[NumberCells][NumberParameterElements][NumberOfSamples]
            var numberSamples = samples.Count;

            //Get the max ensemble profile range so the returned profile arrays are all the same size.
            var maxEnsembleProfileRange = 0;

            // The cell dimension is the largest NumberOfCells over all samples, so samples with
            // fewer cells are padded with NaN.
            for (var row = 0; row < numberSamples; row++)
            {
                maxEnsembleProfileRange = Math.Max(maxEnsembleProfileRange, samples[row].RiverData.RiverMoving.PResult.NumberOfCells);
            }
            var numberParameterElements = parameter.ElementCount;
            var matrixDims = new[] { maxEnsembleProfileRange,  numberParameterElements, numberSamples };
            var matrix = new MLDouble("", matrixDims);

            for (var row = 0; row < numberSamples; row++)
            {
                var sample = samples[row];
                for (var column = 0; column < maxEnsembleProfileRange; column++)
                {
                    for (var elementIndex = 0; elementIndex < numberParameterElements; elementIndex++)
                    {
                        // Profile data is fetched for every cell position, so the same sample and
                        // element are requested once per cell.
                        var parameterProfileData = parameter.GetProfileData(measurement, sample, elementIndex);
                        var parameterCells = parameterProfileData.Cells;
                        var parameterBeginProfileRange = parameterProfileData.FirstValidCellIndex;
                        var parameterValidCellCount = parameterProfileData.ValidCellCount;
                        // The valid range is inclusive: first valid index 2 with 5 valid cells
                        // covers cells 2 through 6.
                        var parameterEndProfileRange = parameterBeginProfileRange + parameterValidCellCount - 1;
                        //Add to the correct cell in the matrix
                        if (column < parameterCells.Count)
                        {
                            // The second index runs over elements and samples together: with 3
                            // elements, sample 2, element 1 lands in column 7.
                            matrix.Set(column >= parameterBeginProfileRange && column <= parameterEndProfileRange
                                ? parameterCells[column]
                                : double.NaN, column, elementIndex + row * numberParameterElements);
                        }
                        else
                        {
                            // Cell positions past this sample's own cell list are set to NaN.
                            matrix.Set(double.NaN, column, elementIndex + row * numberParameterElements);
                        }
                    }
                }
            }
            return matrix;
        }
        
        /// <summary>
        /// Returns a 4×4×3 array of beam transformation matrices.
        /// </summary>
        private static MLDouble GetTransformationMatrixArray(MovingBoatAdcpMeasurementModel measurement)
        {
            //array[4][4][TotalMatrixNumber]
            var matrixDims = new[] { 4, 4,3 };
            var matrix = new MLDouble("", matrixDims);
            var instrumentMatrixIndex = 0;

            // Without a river system the matrix comes from the stationary session, and only the
            // first 4×4 slice is written.
            if (measurement.GetRiverSystem() == null)
            {
                //Stationary series...only need the 4x4
                var stationaryMatrix = measurement.StationarySession.AdcpSessionInfo.RiverSystem.Beam2XyzMatrix[instrumentMatrixIndex];
                for (var row = 0; row < 4; row++)
                {
                    for (var column = 0; column < 4; column++)
                    {
                        matrix.Set(stationaryMatrix[row, column], row, column);
                    }
                }

                return matrix;
            }
            //QRev matlab format demands three 4x4 transformation matrices
            for (var matrixNumber = 0; matrixNumber < 3; matrixNumber++)
            {
                for (var row = 0; row < 4; row++)
                {
                    for (var column = 0; column < 4; column++)
                    {
                        matrix.Set(measurement.GetRiverSystem().InstrumentMatrix[instrumentMatrixIndex], row, (column + matrixNumber*4));
                        instrumentMatrixIndex++;
                    }
                }
            }
            return matrix;
        }

        /// <summary>
        /// Returns the beam-set frequencies as an n-by-1 column divided by 1000, or a 1×1×1 default
        /// when there is no river system.
        /// </summary>
        private static MLDouble GetFrequencyMatrixArray(MovingBoatAdcpMeasurementModel measurement)
        {
            if (measurement.GetRiverSystem() == null)
            {
                var stationaryDefaultMatrix = new MLDouble("", new[] {1, 1, 1});
                return stationaryDefaultMatrix;
            }
            var numberMatrices = measurement.GetRiverSystem().BeamSetFrequencies.Count;
            var matrixDims = new[] { numberMatrices, 1 };
            var matrix = new MLDouble("", matrixDims);
            // The outer loop runs once; it fills the single column, so a stored 1000 becomes 1.
            for (var column = 0; column < 1; column++)
            {
                for (var row = 0; row < numberMatrices; row++)
                {
                    //Convert to Khz
                    matrix.Set(measurement.GetRiverSystem().BeamSetFrequencies[row] /1000d , row, column);
                }
            }

            return matrix;
        }

        /// <summary>
        /// Writes one MAT file per measurement into a folder named after the session or the
        /// data-collection file name plus "_Matlab", then system-test files and compass
        /// calibrations; returns the folder's full path, or null after showing an error.
        /// </summary>
        public static async Task<string> ExportToMatlab(Window window, MovingBoatDataSessionModel dataSession, bool exportAll, bool skipFilesThatArePresent, bool intermediateMatlabExport, bool? isDataCollectionOverride = null)
        {
            try
            {
                ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel> adcpMeasurements;
                
                // The override, when given, replaces the session's own data-collection flag for
                // choosing the output folder and file name.
                var isDataCollection = isDataCollectionOverride ?? dataSession.IsDataCollection;


                // A temporary session uses its suggested save-as folder; otherwise, or when that
                // folder is null, the folder holding the session file is used.
                var fileDialogParentFolder = dataSession.RawSession.IsTemporarySession ? dataSession.RawSession.TemporarySessionSuggestedSaveAsDestinationFolder : null;
                if (fileDialogParentFolder == null)
                    fileDialogParentFolder = Path.GetDirectoryName(dataSession.RawSession.SessionPath);

                var qrevOutputDirectory = fileDialogParentFolder;
                // During data collection with at least one measurement, output goes to the
                // recorded-files folder for moving-boat data, in a subfolder named from the
                // last measurement's site information.
                if (isDataCollection && dataSession.AdcpMeasurements.Count > 0)
                {
                    qrevOutputDirectory = PortableIO.PathCombine(
                        Path.GetFullPath(
                            AppLogicUtilities.GetRecordedFilesStorageFolderForProcess(
                                DataCollectionProcess
                                    .MovingBoat)),
                        AppLogicSettings.DataFoldersOrganization.GetFolderName(dataSession
                            .AdcpMeasurements.Last()
                            .TransectSetup.SiteInformation));
                }

                // A temporary session has no base file name, so the folder name starts with
                // "_Matlab".
                var matlabOutputFilename = dataSession.RawSession.IsTemporarySession
                    ? ""
                    : Path.GetFileNameWithoutExtension(dataSession.RawSession.SessionPath);

                if (isDataCollection)
                {
                    // During data collection the base name comes from the file naming convention
                    // applied to the last measurement's site information.
                    matlabOutputFilename = AppLogicSettings.FileNamingConvention.GetFileName(dataSession.AdcpMeasurements.Last().TransectSetup.SiteInformation);
                }

                var combinedPathWithQRev = PortableIO.PathCombine(
                    qrevOutputDirectory ?? "",
                    matlabOutputFilename + "_Matlab");

                // Intermediate exports write to a separate "_Matlab_Incomplete" folder, so the
                // finished "_Matlab" folder is not mixed with partial output.
                if (intermediateMatlabExport)
                {
                    combinedPathWithQRev += "_Incomplete";
                }
                PortableIO.CreateDirectoryIfMissing(combinedPathWithQRev);
                MatlabExporter matlabExporter = null;
                // Without exportAll only the selected measurement is exported, wrapped in a
                // read-only collection so both paths share one type.
                if (exportAll)
                    adcpMeasurements = dataSession.AdcpMeasurements;
                else
                {
                    var oc = new ObservableCollection<MovingBoatAdcpMeasurementModel>
                    {
                        dataSession.SelectedAdcpMeasurement
                    };
                    adcpMeasurements = new ReadOnlyObservableCollection<MovingBoatAdcpMeasurementModel>(oc);
                }

                // The UI-blocking busy state is ended in the finally block, so it is cleared
                // whether the export finishes or throws.
                WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_Exporting, false);
                try
                {
                    // The export runs on a worker thread; an exception there is rethrown by the
                    // await and reaches the outer catch.
                    await Task.Run(() =>
                    {
                        // The loop runs indices 0 to Count; index Count is skipped unless Count is
                        // 0, so an empty list still gets one pass that writes a "Temporary_" file
                        // named after the session title.
                        for (var i = 0; i <= adcpMeasurements.Count; i++)
                        {
                            if (i > 0 && i > adcpMeasurements.Count - 1)
                                continue;
                            string adcpPrefixForGroup;
                            string matlabOutputFilenameIncludingPrefix;
                            //Check for no measurements
                            if (adcpMeasurements.Count == 0)
                            {
                                adcpPrefixForGroup = "Temporary_";
                                matlabOutputFilenameIncludingPrefix = Path.ChangeExtension(Path.GetFullPath(PortableIO.PathCombine(combinedPathWithQRev,
                                    adcpPrefixForGroup + dataSession.Title)), ".mat");
                            }
                            else
                            {
                                // Transect measurements get no prefix, and other types are prefixed
                                // with their type name and an underscore.
                                adcpPrefixForGroup = adcpMeasurements[i].AdcpMeasurementType == AdcpMeasurementType.Transect
                                    ? ""
                                    : adcpMeasurements[i].AdcpMeasurementType + "_";
                                matlabOutputFilenameIncludingPrefix = Path.ChangeExtension(Path.GetFullPath(PortableIO.PathCombine(combinedPathWithQRev,
                                    adcpPrefixForGroup + adcpMeasurements[i].AdcpMeasurementDisplayName)), ".mat");
                            }

                            //Ensure the sample are loaded before exporting
                            PlatformUtilities.DispatcherInvoke(() =>
                            {
                                if (adcpMeasurements.Count > 0 && !adcpMeasurements[i].SamplesLoaded)
                                {
                                    adcpMeasurements[i].LoadSamples();
                                }

                                matlabExporter = adcpMeasurements.Count > 0 ? new MatlabExporter(adcpMeasurements[i]) : null;
                            });

                            // An existing file is kept only when skipFilesThatArePresent is set;
                            // otherwise it is written again.
                            if (!PortableIO.FileExists(matlabOutputFilenameIncludingPrefix) || !skipFilesThatArePresent)
                            {
                                // With no measurement, an empty list is written, producing a MAT
                                // file with no variables.
                                var matlabOutputData = matlabExporter?.Export() ?? new List<MLArray>();
                                new MatFileWriter(matlabOutputFilenameIncludingPrefix, matlabOutputData, false);
                            }

                            if (adcpMeasurements.Count > 0)
                                ExportSystemTestFile(combinedPathWithQRev, adcpMeasurements[i], skipFilesThatArePresent);
                        }

                        // Compass calibrations are copied once for the whole session, after all
                        // measurements.
                        ExportCompassCalibrations(combinedPathWithQRev, dataSession, skipFilesThatArePresent);
                    });
                }
                finally
                {
                    WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
                }
                
                return Path.GetFullPath(combinedPathWithQRev);
            }
            catch (Exception exc)
            {
                await WpfUtilities.ShowErrorMessageBox(window, new IOException
                    (Lang.Wpf_Main_ToolBar_ExportFailed + ": " + exc.Message));
                return null;
            }
        }

        /// <summary>
        /// Writes one MAT file for a single measurement at the given folder and file name with a
        /// ".mat" extension, returning that file path, or null after showing an error.
        /// </summary>
        public static async Task<string> ExportStationaryDataToMatlab(Window window, MovingBoatAdcpMeasurementModel movingBoatAdcpMeasurementModel, string stationaryInputFileName, string stationaryInputFilePath, bool exportAll, bool skipFilesThatArePresent, bool? isDataCollectionOverride = null)
        {
            MatlabExporter matlabExporter = null;
            string matlabOutputFilenameWithExtension;
            string directoryPath;
            try
            {

                directoryPath = stationaryInputFilePath;
                var matlabOutputFilename = stationaryInputFileName;
                // The file name is combined with the given folder and any existing extension is
                // replaced with ".mat".
                var matlabOutputFilenameIncludingPrefix = Path.GetFullPath(PortableIO.PathCombine(directoryPath, matlabOutputFilename));
                matlabOutputFilenameWithExtension = Path.ChangeExtension(matlabOutputFilenameIncludingPrefix, ".mat");
                
                WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_Exporting, false);
                try
                {
                
                    await Task.Run(() =>
                    {
                        // Each pass over the measurement's samples builds an exporter over the
                        // whole measurement on the dispatcher and writes the same file, unless
                        // skipping is on and the file already exists.
                        foreach (var sample in movingBoatAdcpMeasurementModel.Samples)
                        {
                            PlatformUtilities.DispatcherInvoke(() =>
                            {
                                
                                matlabExporter = new MatlabExporter(movingBoatAdcpMeasurementModel, movingBoatAdcpMeasurementModel.DisplayData.Parameters, movingBoatAdcpMeasurementModel.Samples);
                            });

                            if (!PortableIO.FileExists(matlabOutputFilenameWithExtension) || !skipFilesThatArePresent)
                            {
                                var matlabOutputData = matlabExporter?.Export();
                                new MatFileWriter(matlabOutputFilenameWithExtension, matlabOutputData, false);
                            }

                            // The system-test file is written to the same folder as the MAT file,
                            // under a SystemTest subfolder.
                            ExportSystemTestFile(directoryPath, movingBoatAdcpMeasurementModel, skipFilesThatArePresent);
                        }

                        // Calibrations are copied from the measurement's own data session into a
                        // CompassCal subfolder of the output folder.
                        ExportCompassCalibrations(directoryPath, movingBoatAdcpMeasurementModel.DataSession, skipFilesThatArePresent);
                    });
                }
                finally
                {
                    WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
                }
                
                return matlabOutputFilenameWithExtension;
            }
            catch (Exception exc)
            {
                await WpfUtilities.ShowErrorMessageBox(window, new IOException
                    (Lang.Wpf_Main_ToolBar_ExportFailed + ": " + exc.Message));
                return null;
            }
        }

        /// <summary>
        /// Writes a text summary of the transect's system test to
        /// SystemTest/SystemTest&lt;yyyyMMddHHmmss&gt;.txt under the given folder, only when a test
        /// was performed.
        /// </summary>
        private static void ExportSystemTestFile(string qrevFolder, MovingBoatAdcpMeasurementModel adcpMeasurement, bool skipFilesThatArePresent)
        {
            SystemTest systemTest = adcpMeasurement.TransectSetup.SystemTest;
            if(systemTest.SystemTestPerformed)
            {
                // The header has the serial number, PASS or FAIL, and a battery voltage line with
                // one decimal in invariant format, so 12.34 is written as "12.3"; the battery line
                // is left out when that check was not performed.
                string systemTestResults = "Serial Number: " + adcpMeasurement.AdcpSessionInfo.SystemInfo.SerialNumber + "\r\n\r\n" +
                                           "System Test: " + (systemTest.AllPerformedChecksPassed ? "PASS" : "FAIL") + "\r\n\r\n" +
                                           (systemTest.Battery == SystemTestItemResult.NotPerformed ? "" : "Battery voltage is " + systemTest.BatteryVoltage.ToString("F1", System.Globalization.NumberFormatInfo.InvariantInfo) + " volts\r\n");
                // When every performed check passed, one working-condition line is added for each
                // of compass, storage device and temperature sensor that passed.
                if (systemTest.AllPerformedChecksPassed)
                {
                    systemTestResults += (systemTest.Compass != SystemTestItemResult.Passed ? "" : "Compass is in working condition\r\n") +
                                        (systemTest.DataStorageDevice != SystemTestItemResult.Passed ? "" : "SD card is in working condition\r\n") +
                                        (systemTest.TemperatureSensor != SystemTestItemResult.Passed ? "" : "Temperature sensor is in working condition\r\n");
                }
                else
                {
                    // Otherwise the items are checked in the order battery, compass, storage
                    // device, temperature; only the first failed one is considered, and a failed
                    // battery adds no further line.
                    if(systemTest.Battery == SystemTestItemResult.Failed)
                    {

                    }
                    else if (systemTest.Compass == SystemTestItemResult.Failed)
                    {
                        systemTestResults += "Compass is not in working condition\r\n";
                    }
                    else if (systemTest.DataStorageDevice == SystemTestItemResult.Failed)
                    {
                        systemTestResults += "SD card is not in working condition\r\n";
                    }
                    else if (systemTest.TemperatureSensor == SystemTestItemResult.Failed)
                    {
                        systemTestResults += "Temperature sensor is not in working condition\r\n";
                    }
                }


                // The file name uses the test time converted to display time with the session's
                // UTC offset, formatted as year to second with the invariant culture.
                var sysTestFilename = Path.Combine(qrevFolder, "SystemTest", "SystemTest" + UnitsUtilities.ConvertUtcTimeToDisplayTime(systemTest.TestTime, adcpMeasurement.DataSession.RawSession.Properties.DataCollectionLocalTimeUtcOffset).ToString("yyyyMMddHHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo) + ".txt");
                // With skipping on, an existing system-test file for that time is kept and nothing
                // is written.
                if (skipFilesThatArePresent && PortableIO.FileExists(sysTestFilename))
                    return;
                GlobalUtilities.CreateFolderForFileIfNeeded(sysTestFilename);
                File.WriteAllText(sysTestFilename, systemTestResults);
            }
        }

        /// <summary>
        /// Copies every stored compass calibration entry of the raw session into a CompassCal
        /// subfolder, keeping each entry's file name.
        /// </summary>
        private static void ExportCompassCalibrations(string qrevFolder, MovingBoatDataSessionModel dataSession, bool skipFilesThatArePresent)
        {
            var compassCalibrations = dataSession.RawSession.ListFiles("/CompassCalibrations");
            foreach (var calibration in compassCalibrations)
            {
                var calibrationKmlFile = dataSession.RawSession.GetBinary(calibration);
                var saveKmlFile = Path.Combine(qrevFolder, "CompassCal", Path.GetFileName(calibration));
                // With skipping on, a calibration file already present is left as is and the next
                // one is processed.
                if (skipFilesThatArePresent && PortableIO.FileExists(saveKmlFile))
                    continue;
                // The CompassCal folder is created before the first write, so the copy works on a
                // fresh output folder.
                GlobalUtilities.CreateFolderForFileIfNeeded(saveKmlFile);
                File.WriteAllBytes(saveKmlFile, calibrationKmlFile);
            }

        }
    }
}
