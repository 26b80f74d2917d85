/*
 * Reads the .dis file that sits beside a FlowTracker1 file, one line at a time, treating it as a
 * series of sections that begin with header lines. The constructor keeps the current section in a
 * small state machine (IsNewDisSection). It passes each data line's tokens to that section's
 * parser: overview lines go to DisOverviewReader, beam-check, supplemental and uncertainty lines
 * go to private helpers, and table rows become DisPointMeasurement objects. The table's column
 * header is kept as a DisColumnIndex for the rows after it, and the overview's unit system is
 * passed to the parsers that convert values.
 */
namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    using Data;
    using Data.Calculations;
    using Handheld;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Globals;

    public class DisReader
    {
        /// <summary>
        /// States of the section parser; reading starts in Overview. PrePointMeasurement lasts from
        /// the "St " column header until a line starting with "() ".
        /// </summary>
        private enum DisSection
        {
            Overview,
            UncertaintyIso,
            UncertaintyIve,
            SupplementalData,
            BeamCheck,
            PrePointMeasurement,
            PointMeasurement
        }

        /// <summary>
        /// Set whenever a "St " header is seen. PointMeasurement can only be reached from
        /// PrePointMeasurement, so the index exists before any row uses it.
        /// </summary>
        private DisColumnIndex disColumnIndex;

        public DisReader(string flowTracker1FilePath)
        {
            // Only the extension changes, so "data\run1.ft" becomes "data\run1.dis".
            string disFile = Path.ChangeExtension(flowTracker1FilePath, ".dis");
            DisSection section = DisSection.Overview;
            Overview = new DisOverviewReader();
            UncertaintyIso = new DischargeUncertaintyCalculations();
            UncertaintyIve = new DischargeUncertaintyCalculations();
            BeamCheckResults = new List<FlowTracker1BeamCheckResult>();
            SupplementalData = new List<SupplementalDataRecord>();
            PointMeasurements = new List<DisPointMeasurement>();

            foreach (string lineRaw in File.ReadLines(disFile))
            {
                if (string.IsNullOrWhiteSpace(lineRaw))
                {
                    continue;
                }

                string line = lineRaw.Trim();
                // Runs of spaces count as one separator, so column alignment does not matter; tabs
                // are not separators.
                string[] tokens = line.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                
                // Header lines are never parsed as data. The "St " header is the exception in that
                // it also builds the column index, and the "() " line that opens the table is
                // skipped the same way.
                if (IsNewDisSection(line, ref section))
                {
                    if (section == DisSection.PrePointMeasurement)
                    {
                        disColumnIndex = new DisColumnIndex(tokens);
                    }
                    continue;
                }

                switch (section)
                {
                    case DisSection.Overview:
                        // Overview lines come first in the file, so Overview.UnitSystem is already
                        // known when later sections read it.
                        Overview.ParseLine(tokens);
                        break;
                    case DisSection.SupplementalData:
                        ParseLineSupplementalDataSection(tokens, Overview.UnitSystem);
                        break;
                    case DisSection.BeamCheck:
                        ParseLineBeamCheckSection(tokens);
                        break;
                    case DisSection.UncertaintyIso:
                    case DisSection.UncertaintyIve:
                        ParseLineUncertaintySection(section, tokens);
                        break;
                    case DisSection.PointMeasurement:
                        PointMeasurements.Add(new DisPointMeasurement(tokens, Overview.UnitSystem, disColumnIndex));
                        break;
                    // Lines between the column header and the "() " line are ignored.
                    case DisSection.PrePointMeasurement:
                        break;
                    default:
                        break;
                }
            }

            // Only a shortfall fails: an overview count of 20 with 18 rows throws, while extra
            // rows are accepted.
            if (Overview.NumberOfStations > PointMeasurements.Count)
            {
                throw new IOException(Localization.Lang.PC_Ft1Import_Issues_MoreStationsThanExpected);
            }
        }

        /// <summary>
        /// Its UnitSystem is read by the supplemental and point-measurement parsers while the file
        /// is still being read.
        /// </summary>
        public DisOverviewReader Overview { get; private set; }

        public DischargeUncertaintyCalculations UncertaintyIso { get; private set; }

        public DischargeUncertaintyCalculations UncertaintyIve { get; private set; }

        public List<FlowTracker1BeamCheckResult> BeamCheckResults { get; private set; }

        public List<SupplementalDataRecord> SupplementalData { get; private set; }

        /// <summary>
        /// One entry per table row, in file order.
        /// </summary>
        public IList<DisPointMeasurement> PointMeasurements { get; private set; }

        /// <summary>
        /// Each beam-check record starts with a three-token timestamp line. After that, one-token
        /// lines are comments and two-token lines are values, and both go to the latest record.
        /// </summary>
        private void ParseLineBeamCheckSection(string[] tokens)
        {
            // Lines that come before the first timestamp are skipped, which also keeps Last() from
            // running on an empty list.
            if (!BeamCheckResults.Any() && tokens.Length != 3)
            {
                return;
            }

            if (tokens.Length == 1)
            {
                BeamCheckResults.Last().AddComment(tokens[0]);
            }
            else if (tokens.Length == 2)
            {
                BeamCheckResults.Last().Parse(tokens);
            }
            else if (tokens.Length == 3)
            {
                string time = tokens[0] + " " + tokens[1] + " " + tokens[2];
                // Month, day and hour may have one digit; "tt" requires an AM or PM marker under
                // the invariant culture.
                string format = "M/d/yyyy h:mm:ss tt";
                DateTime dateTime;
                bool success = DateTime.TryParseExact(time, format, CultureInfo.InvariantCulture, DateTimeStyles.None, out dateTime);

                if (success)
                {
                    BeamCheckResults.Add(new FlowTracker1BeamCheckResult(dateTime));
                }
                else
                {
                    throw new IOException(Localization.Lang.PC_Ft1Import_Issues_UnexpectedBeamCheckTimeFormat);
                }
            }
            else
            {
                throw new IOException(Localization.Lang.PC_Ft1Import_Issues_UnexpectedBeamCheckFormat);
            }
        }

        /// <summary>
        /// Fills a SupplementalDataRecord by position: tokens 1 and 2 give the time, 4 the gauge
        /// height, 5 the rated discharge and 6 onward the comment. Tokens 0 and 3 are not read.
        /// </summary>
        private void ParseLineSupplementalDataSection(string[] tokens, UnitType unitSystem)
        {
            if (tokens.Length < 1)
            {
                throw new IOException(Localization.Lang.PC_Ft1Import_Issues_UnexpectedSupplementalData);
            }

            // These first tokens mark the section's column-title lines, which carry no values.
            if (tokens[0] == "Gauge_Height_Change" || tokens[0] == "Record")
            {
                return;
            }

            if (tokens.Length < 6)
            {
                throw new IOException(Localization.Lang.PC_Ft1Import_Issues_UnexpectedSupplementalData);
            }

            SupplementalDataRecord sd = new SupplementalDataRecord();

            // Only public settable properties named here are set; any others keep their defaults.
            foreach (var propName in GlobalUtilities.GetSettablePublicProperties<SupplementalDataRecord>())
            {
                switch (propName)
                {
                    case "Time":
                        string time = tokens[1] + " " + tokens[2];
                        string format = "yyyy/MM/dd HH:mm:ss";
                        // A mismatch raises FormatException from ParseExact, not the IOException
                        // used elsewhere.
                        sd.Time = DateTime.ParseExact(time, format, CultureInfo.InvariantCulture);
                        break;
                    case "GaugeHeight":
                        // "()" marks a missing reading and becomes NaN instead of being converted.
                        sd.GaugeHeight = tokens[4] == "()" ? double.NaN : Util.ExpectDouble(tokens[4], unitSystem, Util.PhysicalType.Length);
                        break;
                    case "RatedDischarge":
                        sd.RatedDischarge = tokens[5] == "()" ? double.NaN : Util.ExpectDouble(tokens[5], unitSystem, Util.PhysicalType.Flow);
                        break;
                    case "Temperature":
                        sd.Temperature = double.NaN;
                        break;
                    case "Salinity":
                        sd.Salinity = double.NaN;
                        break;
                    case "Comment":
                        if (tokens.Length > 6)
                        {
                            // Rejoins the remaining tokens with single spaces, so tokens "bank"
                            // and "eroded" become "bank eroded".
                            sd.Comment = string.Join(" ", new ArraySegment<string>(tokens, 6, tokens.Length - 6));
                        }
                        break;
                    default:
                        break;
                }
            }

            SupplementalData.Add(sd);
        }
        
        /// <summary>
        /// Expects name, number and "%" on each line, including "#_Stations". The number is
        /// converted from percent to the fraction type's base unit and stored under the matching
        /// property.
        /// </summary>
        private void ParseLineUncertaintySection(DisSection section, string[] tokens)
        {
            if (tokens.Length != 3)
            {
                throw new IOException(Localization.Lang.PC_Ft1Import_Issues_UnexpectedFormat + " Uncertainty.");
            }

            string propertyName = tokens[0];
            double value = Util.ExpectDouble(tokens[1]);
            string units = tokens[2];

            if (units != "%")
            {
                throw new IOException(Localization.Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Uncertainty.");
            }

            // The same parser serves both uncertainty sections, and the current section picks the
            // target object.
            DischargeUncertaintyCalculations uncertainty = section == DisSection.UncertaintyIso ? UncertaintyIso : UncertaintyIve;

            if (uncertainty == null)
            {
                return;
            }

            value = Units.MeasurementTypeImplementations.FractionMeasurementType.PercentUnit.ConvertToBaseUnit(value);

            // Unknown names are dropped without an error.
            switch (propertyName)
            {
                case "Overall":
                    uncertainty.Overall = value;
                    break;
                case "Accuracy":
                    uncertainty.Accuracy = value;
                    break;
                case "Depth":
                    uncertainty.Depth = value;
                    break;
                case "Velocity":
                    uncertainty.Velocity = value;
                    break;
                case "Width":
                    uncertainty.Width = value;
                    break;
                case "Method":
                    uncertainty.Method = value;
                    break;
                case "#_Stations":
                    uncertainty.NumberOfStations = value;
                    break;
            }
        }

        /// <summary>
        /// Four titles must match the whole trimmed line. Header prefixes are checked only when the
        /// line is not one of those titles. It returns true only when the section changes, so a
        /// header line for the section already current is handed on as data.
        /// </summary>
        private static bool IsNewDisSection(string line, ref DisSection section)
        {
            DisSection sectionOld = section;

            switch (line)
            {
                case "Automatic_Quality_Control_Test_(BeamCheck)":
                    section = DisSection.BeamCheck;
                    break;
                case "Discharge_Uncertainty_(ISO)":
                    section = DisSection.UncertaintyIso;
                    break;
                case "Discharge_Uncertainty_(Statistical)":
                    section = DisSection.UncertaintyIve;
                    break;
                case "Supplemental_Data":
                    section = DisSection.SupplementalData;
                    break;
                default:
                    // This works from any section, so a second "St " header starts a new table and
                    // replaces the column index.
                    if (line.StartsWith("St "))
                    {
                        section = DisSection.PrePointMeasurement;
                    }
                    else if (line.StartsWith("() ") && section == DisSection.PrePointMeasurement)
                    {
                        section = DisSection.PointMeasurement;
                    }
                    break;
            }

            return sectionOld != section;
        }
    }
}
