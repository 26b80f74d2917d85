/*
 * Turns instrument session metadata into a PropertyBag holding an "InstrumentInfo" entry and a
 * "SensorConfiguration" tree. The metadata comes either from a recorded data session or live from
 * a connected instrument. The tree is built by walking Peldetro structures recursively. Each
 * simple value is stored under its name plus any unit suffix, typed by GetOutputType, and doubles
 * are rounded to a precision derived from the unit multiplier. Other methods read values back out
 * of that bag (site text from the RiverSiteInfo raw bytes, compass calibration data), and
 * exception classifiers and a retry loop are provided for code that calls the C4 library.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CALDAREX.Peldetro;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.Data;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Framework.Tools;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;
using Lang = TalteVan.Localization.Lang;

namespace TalteVan.Framework.HardwareDriver.C4Lib
{
    #region C4Helper
    public static class C4Helper
    {
        #region Public Methods

        /// <summary>
        /// Parse data from a data session.
        /// </summary>
        /// <param name="dataSession">Data session.</param>
        /// <returns>Property bag.</returns>
        /// <exception cref="IOException">Parsing error.</exception>
        public static PropertyBag ParseAdcpRawSessionInfo(CALDAREX.SessionModel.DataSession dataSession)
        {
            // Exceptions for which IsCommonException is true become an IOException with a fixed
            // message and no inner exception; any other exception propagates unchanged.
            try
            {
                var sensorConfiguration = ParseStructures(dataSession.SensorConfiguration);
                // Only the compass flag is passed on below, where it is stored inside the
                // SystemInformation.
                GetHasCompassHasAccelerometer(sensorConfiguration, out var hasCompass, out var hasAccelerometer);

                PropertyBag rawAdcpSessionInfo = new PropertyBag();
                // InstrumentInfo is stored as a serializable SystemInformation object.
                // ParseSiteInformationFromRivFile and the time adjustment below read it back
                // through GetPropertyBag("InstrumentInfo") with keys such as InstrumentVersion and
                // InstrumentType.
                rawAdcpSessionInfo.SetSerializable("InstrumentInfo", ParseInstrumentInfo(dataSession.InstrumentInfo, hasCompass));
                rawAdcpSessionInfo.SetPropertyBag("SensorConfiguration", sensorConfiguration);
                // Must run after both entries are set, because it reads InstrumentType from
                // InstrumentInfo and rewrites time values inside SensorConfiguration in place. The
                // live-instrument overload below does not apply it.
                WorkaroundForOldRiverFileTimesInRawAdcpSessionInfo(rawAdcpSessionInfo);
                return rawAdcpSessionInfo;
            }
            catch (Exception ex) when (ex.IsCommonException())
            {
                throw new IOException("Could not parse YDFF data");
            }
        }

        /// <summary>
        /// Reads Sensor Info from adcp system.
        /// </summary>
        /// <param name="ycpMaster">Ycp master instance.</param>
        /// <returns>Property bag containing and System Information => SensorConfiguration.</returns>
        public static PropertyBag ParseAdcpRawSessionInfo(CALDAREX.Ycp.YcpMaster ycpMaster)
        {
            try
            {
                CALDAREX.Yss.YssSensorInfo sensorInfo = null;
                Exception lastException = null;
                // Up to three attempts, each with a fresh YssMaster around the same YcpMaster. The
                // first success breaks out. Common and C4 exceptions are remembered instead of
                // thrown, so only the last one survives; exceptions of any other type escape at
                // once.
                for (var i = 0; i < 3; i++)
                {
                    try
                    {
                        sensorInfo = new CALDAREX.Yss.YssMaster(ycpMaster).GetSensorInfo();
                        break;
                    }
                    catch (Exception ex) when (ex.IsCommonOrC4Exception())
                    {
                        lastException = ex;
                    }
                }

                // sensorInfo is still null in two cases. If all three attempts threw, the last
                // exception is rethrown. If GetSensorInfo returned null without throwing, a
                // generic IOException is thrown.
                if (sensorInfo == null)
                {
                    throw lastException ?? new IOException("Error getting SensorInfo");
                }
                else if (sensorInfo.SensorConfiguration == null)
                {
                    // Sensor info that arrives without a sensor configuration is reported with the
                    // localized Common_InstrumentIsInYBootWaitOrRecoverFirmware message.
                    throw new IOException(Lang.Common_InstrumentIsInYBootWaitOrRecoverFirmware);
                }

                var sensorConfiguration = ParseStructures(sensorInfo.SensorConfiguration);
                GetHasCompassHasAccelerometer(sensorConfiguration, out var hasCompass, out var hasAccelerometer);

                PropertyBag rawAdcpSessionInfo = new PropertyBag();
                rawAdcpSessionInfo.SetSerializable("InstrumentInfo", ParseInstrumentInfo(sensorInfo.SystemInfo, hasCompass));
                rawAdcpSessionInfo.SetPropertyBag("SensorConfiguration", sensorConfiguration);
                return rawAdcpSessionInfo;
            }
            catch (CALDAREX.C4Exception ex)
            {
                // Any C4Exception raised in the block, including one rethrown from the retry loop,
                // becomes an IOException that keeps the original as inner exception and prefixes
                // the localized Common_Error text. Common exceptions that are not C4Exception pass
                // through unwrapped.
                throw new IOException(Lang.Common_Error + " " + ex.Message, ex);
            }
        }

        /// <summary>
        /// Reads from the sensor configuration whether the instrument has a compass and an accelerometer.
        /// Both are assumed present when the instrument options are missing.
        /// </summary>
        /// <param name="sensorConfiguration">Sensor configuration.</param>
        /// <param name="hasCompass">True if the instrument has a compass.</param>
        /// <param name="hasAccelerometer">True if the instrument has an accelerometer.</param>
        public static void GetHasCompassHasAccelerometer(PropertyBag sensorConfiguration, out bool hasCompass, out bool hasAccelerometer)
        {
            // Both lookups pass null as the default and use ?., so a missing Info or
            // instrumentOptions bag ends up as null here.
            var instrumentOptions = sensorConfiguration.GetPropertyBag("Info", null)?.GetPropertyBag("instrumentOptions", null);
            // With no instrument options at all, both sensors are reported present.
            if (instrumentOptions == null)
            {
                hasAccelerometer = true;
                hasCompass = true;
                return;
            }

            // A missing accelerometer key counts as present, since the default is 1. The compass
            // key is read without a default. For both, any non-zero value means present.
            hasAccelerometer = instrumentOptions.GetInt("accelerometer", 1) != 0;
            hasCompass = instrumentOptions.GetInt("compass") != 0;
        }

        /// <summary>
        /// Maps session-model instrument info to SystemInformation, taking the display name from
        /// InstrumentFullName and narrowing InstrumentVersion to Int32.
        /// </summary>
        private static SystemInformation ParseInstrumentInfo(CALDAREX.SessionModel.InstrumentInfo instrumentInfo, bool hasCompass)
        {
            var instrumentFullName = instrumentInfo.InstrumentFullName;
            return new SystemInformation(instrumentInfo.InstrumentFamily, instrumentInfo.InstrumentType, instrumentInfo.InstrumentSubType, instrumentFullName, (Int32)instrumentInfo.InstrumentVersion, instrumentInfo.SerialNumber, hasCompass);
        }

        /// <summary>
        /// Same mapping for live system info; here the display name comes from
        /// InstrumentFriendlyName.
        /// </summary>
        private static SystemInformation ParseInstrumentInfo(CALDAREX.Ycp.YcpSystemInfo systemInfo, bool hasCompass)
        {
            var instrumentFullName = systemInfo.InstrumentFriendlyName;
            return new SystemInformation(systemInfo.InstrumentFamily, systemInfo.InstrumentType, systemInfo.InstrumentSubType, instrumentFullName, (Int32)systemInfo.InstrumentVersion, systemInfo.SerialNumber, hasCompass);
        }

        /// <summary>
        /// Extension method that adds one bag entry per top-level structure, keyed by the
        /// structure's type name. Top-level values that are not structures are skipped, and the
        /// members of each structure are handled recursively by ParseStructuresProcessItem.
        /// </summary>
        internal static PropertyBag ParseStructures(this PeldetroStructureList structures)
        {
            PropertyBag structuresBag = new PropertyBag();

            foreach (PeldetroValue structure in structures)
            {
                if (!structure.IsStructure)
                    continue;

                ParseStructuresProcessItem(structuresBag, ((PeldetroStructureType)structure.Type).TypeName, structure);
            }

            return structuresBag;
        }

        private static void ParseStructuresProcessItem(PropertyBag propertyBag, String name, PeldetroValue value)
        {
            // A null value is stored as a null string so that the key still exists in the bag.
            if (value.IsNull)
            {
                propertyBag.SetString(name, null);
                return;
            }

            if (value.IsSimpleValue)
            {
                // Example: a value named depth with unit m is stored under "depth (m)", so any
                // reader must use the suffixed key. A blank unit name adds no suffix.
                var outputName = name + (String.IsNullOrWhiteSpace(value.Type.UnitName) ? "" : " (" + value.Type.UnitName + ")");
                // hasBadData is passed as false, so only the unit multiplier and the unit name
                // decide whether integers are widened to double.
                var outputType = GetOutputType(value.Type.DataType, value.Type.UnitName, value.Type.UnitMultiplier, false);
                // The rounding function is computed once per value but used only by the Double
                // case below.
                Func<double, double> doubleRoundingFunction = GetDoubleRoundingFunc(value.Type.UnitMultiplier);

                switch (outputType)
                {
                    case OutputType.Integer: propertyBag.SetInt(outputName, value.Get<int>(value.Type.UnitName)); break;
                    case OutputType.Long: propertyBag.SetLong(outputName, value.Get<long>(value.Type.UnitName)); break;
                    // Float values are widened to double without rounding.
                    case OutputType.Float: propertyBag.SetDouble(outputName, value.Get<float>(value.Type.UnitName)); break;
                    // Only Double results are rounded, to the precision derived from the unit
                    // multiplier.
                    case OutputType.Double: propertyBag.SetDouble(outputName, doubleRoundingFunction(value.Get<double>(value.Type.UnitName))); break;
                    // The clock value is kept unchanged and only labelled UTC. The RS adjustment
                    // later depends on that label.
                    case OutputType.DateTime: propertyBag.SetDateTime(outputName, DateTime.SpecifyKind(value.Get<DateTime>(value.Type.UnitName), DateTimeKind.Utc)); break;
                    case OutputType.String: propertyBag.SetString(outputName, value.Get<String>(value.Type.UnitName)); break;
                    default: throw new NotImplementedException();
                }
            }
            else
            {
                // A composite value becomes a nested bag keyed by member names, and the recursion
                // goes to any depth.
                var structureBag = new PropertyBag();
                for (var i = 0; i < value.Count; i++)
                {
                    ParseStructuresProcessItem(structureBag, value.Name(i), value[i]);
                }
                propertyBag.SetPropertyBag(name, structureBag);
            }
        }

        /// <summary>
        /// Parses Raw ADCP Session Info to retrieve site information for RiverSurveyor files.
        /// </summary>
        /// <param name="rawSessionInfo">RiverSurveyor File Header Raw Session Info.</param>
        /// <param name="isStationary">If it is a stationary.</param>
        /// <returns>Site information object.</returns>
        public static SiteInformation ParseSiteInformationFromRivFile(PropertyBag rawSessionInfo, bool isStationary)
        {
            try
            {
                // Versions above 150 double every byte offset and length. Example: character
                // offset 25 maps to byte 50, or to byte 100 when the version is above 150.
                var instrumentVersion = rawSessionInfo.GetPropertyBag("InstrumentInfo").GetInt("InstrumentVersion");
                int sizeMultiplier = instrumentVersion > 150 ? 2 : 1;
                // rawBytes is stored as an int array; each element is cast to a byte before
                // decoding.
                var riverSurveyorSiteInformationBuffer = rawSessionInfo.GetPropertyBag("SensorConfiguration").GetPropertyBag("RiverSiteInfo").GetIntArray("rawBytes").Select(item => (Byte)item).ToArray();
                // Local function that decodes UTF-16 little-endian text at a character offset, at
                // two bytes per character times sizeMultiplier, and trims NUL padding at both
                // ends. It captures the sizeMultiplier variable itself, so changing that variable
                // later changes the calls that follow.
                string parseStringFromBuffer(int offset, int characterCount) => System.Text.Encoding.Unicode.GetString(riverSurveyorSiteInformationBuffer, offset * 2 * sizeMultiplier, characterCount * 2 * sizeMultiplier).Trim('\0');

                // Non-stationary layout: fields packed back to back over 25+10+25+25+15+10+50 =
                // 160 characters. This layout has no vessel field, so vessel stays empty.
                string siteName = parseStringFromBuffer(0, 25);
                string siteNumber = parseStringFromBuffer(25, 10);
                string managerName = parseStringFromBuffer(35, 25);
                string channelNumber = parseStringFromBuffer(60, 25);
                string deploymentMethod = parseStringFromBuffer(85, 15);
                string crew = parseStringFromBuffer(100, 10);
                string medium = parseStringFromBuffer(110, 50);
                string vessel = "";
                if (isStationary)
                {
                    // Resetting the captured variable makes every stationary field use plain
                    // two-byte characters whatever the instrument version. Those fields run back
                    // to back from character 0 to 470, that is 940 bytes.
                    sizeMultiplier = 1;
                    siteName = parseStringFromBuffer(0, 50);
                    siteNumber = parseStringFromBuffer(50, 20);
                    managerName = parseStringFromBuffer(70, 50);
                    channelNumber = parseStringFromBuffer(120, 25);
                    deploymentMethod = parseStringFromBuffer(145, 30);
                    crew = parseStringFromBuffer(175, 20);
                    vessel = parseStringFromBuffer(195, 25);
                    medium = parseStringFromBuffer(220, 250);
                }

                return new SiteInformation(siteName, siteNumber, managerName, channelNumber,
                    deploymentMethod, crew, vessel, medium);
            }
#pragma warning disable CA1031 // Do not catch general exception types
            catch
#pragma warning restore CA1031 // Do not catch general exception types
            {
                // Any exception gives a SiteInformation with the localized file-read error as site
                // name and every other field empty. Examples are a missing key, or an offset
                // beyond the buffer, which makes GetString throw.
                return new SiteInformation(Lang.Common_FileReadError, "", "", "", "", "", "", "");
            }
        }

        private enum OutputType { Integer, Long, Float, Double, DateTime, String }

        /// <summary>
        /// Decides how a simple value is stored. ShortReal becomes Float. Real and Time64 become
        /// Double whatever the units. 32- and 64-bit integers become Long, 8- and 16-bit integers
        /// and Char become Integer, and either is widened to Double when hasUnits holds. Every
        /// other type falls through to String.
        /// </summary>
        private static OutputType GetOutputType(PeldetroDataType peldetroDataType, string unitName, double unitMultiplier, bool hasBadData)
        {
            // Masks off the bits outside TypeMask and keeps the low byte, so only the base type is
            // compared below.
            var type = (PeldetroDataType)(byte)(peldetroDataType & PeldetroDataType.TypeMask);

            //If bad data is possible, a unit multiplier is provided (not 1), or there is a unit name which isn't "count(s)", numeric data is sent back as a double.
            bool hasUnits = hasBadData || (unitMultiplier != 1.0) || (!String.IsNullOrWhiteSpace(unitName) && new[] { "Count", "Counts" }.All(un => !un.Equals(unitName, StringComparison.OrdinalIgnoreCase)));

            if (type == PeldetroDataType.ShortReal) return OutputType.Float;
            if ((type == PeldetroDataType.Real) || (type == PeldetroDataType.Time64)) return OutputType.Double;

            //With no units, integer data can remain as Integers or Long.
            if ((type == PeldetroDataType.Long) || (type == PeldetroDataType.DWord) || (type == PeldetroDataType.Int64) || (type == PeldetroDataType.QWord) || (type == PeldetroDataType.Real)) return hasUnits ? OutputType.Double : OutputType.Long;
            // Example: a Word with unit Counts and multiplier 1 stays Integer. The same Word with
            // unit mm, or with multiplier 0.001, becomes Double.
            if ((type == PeldetroDataType.Char) || (type == PeldetroDataType.Byte) || (type == PeldetroDataType.Short) || (type == PeldetroDataType.Word)) return hasUnits ? OutputType.Double : OutputType.Integer;
            if (type == PeldetroDataType.Time64) return hasUnits ? OutputType.Double : OutputType.DateTime;

            //If last chance, use a string for any unconverted data, or bytes.
            return OutputType.String;
        }

        /// <summary>
        /// Rounding applies only when the multiplier lies strictly between 0.0000009 and 0.11, with
        /// round(|log10(m)|) + 2 digits. Example: m = 0.01 gives 2 + 2 = 4 digits, so 1.234567
        /// becomes 1.2346, and m = 0.001 gives 5 digits. A multiplier of 1 or NaN leaves values
        /// unchanged.
        /// </summary>
        private static Func<double, double> GetDoubleRoundingFunc(double unitMultiplier)
        {
            var roundingNeeded = !Double.IsNaN(unitMultiplier) && unitMultiplier > 0.0000009 && unitMultiplier < 0.11;
            var roundingDigits = roundingNeeded ? (int)Math.Round(Math.Abs(Math.Log10(unitMultiplier))) + 2 : 0;
            return (number) => roundingNeeded ? Math.Round(number, roundingDigits) : number;
        }

        /// <summary>
        /// Replaces river ADCP session raw info, this call is required for proper time conversion.
        /// </summary>
        /// <param name="rawAdcpSessionInfo">Raw Adcp Session Info.</param>
        private static void WorkaroundForOldRiverFileTimesInRawAdcpSessionInfo(PropertyBag rawAdcpSessionInfo)
        {
            // Relabels a stored time as local clock time of the running machine and converts it to
            // UTC, so the result depends on that machine's time zone. A missing bag, or a value
            // read as DateTime.MinValue, is left alone.
            void adjustOldRiverTimes(PropertyBag propertyBag, string propertyName)
            {
                if (propertyBag == null)
                    return;

                var dateTime = propertyBag.GetDateTime(propertyName, DateTime.MinValue);
                if (dateTime == DateTime.MinValue)
                    return;

                propertyBag.SetDateTime(propertyName, DateTime.SpecifyKind(dateTime, DateTimeKind.Local).ToUniversalTime());
            }

            var instrumentInfo = rawAdcpSessionInfo.GetPropertyBag("InstrumentInfo", null);
            var instrumentType = instrumentInfo?.GetString("InstrumentType", "") ?? "";
            // Only an InstrumentType equal to RS, ignoring case, is adjusted. A missing
            // InstrumentInfo or type reads as an empty string and returns here.
            if (!instrumentType.Equals("RS", StringComparison.OrdinalIgnoreCase))
                return;

            // Three fixed fields are shifted: the start and end gauge-height observation times in
            // RiverUserSetup and calibrationTime in CompassCalInfo. Each is rewritten in place, so
            // running this twice on one bag would shift the times twice.
            adjustOldRiverTimes(rawAdcpSessionInfo.GetPropertyBag("SensorConfiguration", null)?.GetPropertyBag("RiverUserSetup", null), "startGaugeHeightObservationTime");
            adjustOldRiverTimes(rawAdcpSessionInfo.GetPropertyBag("SensorConfiguration", null)?.GetPropertyBag("RiverUserSetup", null), "endGaugeHeightObservationTime");
            adjustOldRiverTimes(rawAdcpSessionInfo.GetPropertyBag("SensorConfiguration", null)?.GetPropertyBag("CompassCalInfo", null), "calibrationTime");
        }

        /// <summary>
        /// Converts from short to double.  Bad Data Values will return NaN.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <returns>Converted value.</returns>
        public static Double ShortWithBadDataToDouble(short value)
        {
            // A short that BadValue.IsBad flags becomes NaN; any other value converts exactly.
            return CALDAREX.Ydf.BadValue.IsBad(value) ? Double.NaN : (Double)value;
        }

        /// <summary>
        /// Converts from ushort to double.  Short Bad Data Values will return NaN.
        /// </summary>
        /// <param name="value">Value to convert.</param>
        /// <returns>Converted value.</returns>
        public static Double UShortWithBadDataToDouble(UInt16 value)
        {
            return CALDAREX.Ydf.BadValue.IsBad(value) ? Double.NaN : (Double)value;
        }

        public static bool IsC4Exception(this Exception ex)
        {
            return ex as CALDAREX.C4Exception != null;
        }

        public static bool IsC4TimeoutException(this Exception ex)
        {
            // Matches TIMEOUT anywhere in the message, ignoring case. Exceptions that are not
            // C4Exception give false.
            return (ex as CALDAREX.C4Exception)?.Message.ToUpperInvariant().Contains("TIMEOUT") ?? false;
        }

        public static bool IsCommonOrC4Exception(this Exception ex)
        {
            return ex.IsCommonException() || ex.IsC4Exception();
        }

        public static bool IsCommonOrC4TimeoutException(this Exception ex)
        {
            // Unlike IsCommonOrC4Exception, C4 errors without TIMEOUT in the message are not
            // matched.
            return ex.IsCommonException() || ex.IsC4TimeoutException();
        }

        /// <summary>
        /// Retry action with multiple attempts, until success or ran out of attempts on C4Exception. Returns true if successful, false if not.
        /// </summary>
        /// <param name="action">Action to run.</param>
        /// <param name="numberOfTries">Number of tries before giving up. Default is 5.</param>
        /// <param name="delayMilliseconds">Not used.</param>
        /// <returns>True if action was successful, false otherwise.</returns>
        public static bool RetryOnC4Exception(Action action, Int32 numberOfTries = 5, Int32 delayMilliseconds = 200)
        {
            // Attempts run back to back with no wait. Only a C4Exception leads to another try, and
            // any other exception propagates. If numberOfTries is zero or less, the action never
            // runs and false is returned.
            for (int retry = 0; retry < numberOfTries; retry++)
            {
                try
                {
                    action();
                    return true; // Successful
                }
                catch (CALDAREX.C4Exception)
                {
                    // Try again.
                }

            }

            return false; //Failure after retrying!
        }

        public static CompassCalibrationInfo GetCompassCalibrationInfoFromAdcpSessionInfo(AdcpSessionInfo adcpSessionInfo, Boolean nullIfNotFound = false)
        {
            // A null adcpSessionInfo makes the ?. chain yield null, which takes the not-found
            // branch. CompassCalInfo is looked up with a null default.
            var calibrationInfo = adcpSessionInfo?.RawData.GetPropertyBag("SensorConfiguration")?.GetPropertyBag("CompassCalInfo", null);
            if (calibrationInfo == null)
            {
                if (nullIfNotFound)
                    return null;
                throw new IOException(Lang.Common_FileReadError);
            }

            try
            {
                var calibrationTime = calibrationInfo.GetDateTime("calibrationTime");
                // Duration is stored as a DateTime counted from the fixed UTC base in the code,
                // and subtracting that base gives the TimeSpan. Example: a stored value 90 seconds
                // after the base yields 90 seconds.
                var calibrationDuration = calibrationInfo.GetDateTime("calibrationDuration") - new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                var meanMagneticField = (Double)calibrationInfo.GetInt("meanMagneticField");
                var calibrationError = calibrationInfo.GetValueWithUnits("calibrationError", MeasurementTypes.Angle);

                // Reads 36 chart entries keyed "0" to "35". Invariant formatting keeps the keys
                // independent of culture.
                var calibrationErrorDistributionChart = Enumerable.Range(0, 36).Select(ix => calibrationInfo.GetPropertyBag("errorDistributionChart").GetValueWithUnits(ix.ToString(System.Globalization.NumberFormatInfo.InvariantInfo), MeasurementTypes.Angle)).ToArray().ToList().AsReadOnly();

                var pitchRange = new Range(calibrationInfo.GetValueWithUnits("pitchMin", MeasurementTypes.Angle), calibrationInfo.GetValueWithUnits("pitchMax", MeasurementTypes.Angle));
                var rollRange = new Range(calibrationInfo.GetValueWithUnits("rollMin", MeasurementTypes.Angle), calibrationInfo.GetValueWithUnits("rollMax", MeasurementTypes.Angle));

                return new CompassCalibrationInfo(calibrationTime, calibrationDuration, calibrationInfo.GetInt("sampleCount"), meanMagneticField, calibrationError, calibrationErrorDistributionChart, pitchRange, rollRange);
            }
            catch (PersistenceException)
            {
                // Only a PersistenceException from the reads above is mapped. As with a missing
                // bag, nullIfNotFound chooses between returning null and throwing an IOException.
                if (nullIfNotFound)
                    return null;
                throw new IOException(Lang.Common_FileReadError);
            }
        }
        #endregion
    }
    #endregion
}
