/*
 * Collects the summary block of an exported discharge file one line at a time. Each call to
 * ParseLine takes a line already split into tokens, matches the first token against a fixed set of
 * labels and stores the value in the matching property. State builds up across calls, so one
 * instance is fed every summary line in turn, and a later line with the same label overwrites the
 * earlier value. Measured quantities carry their unit in the next token and are converted through
 * the Units measurement types, so metric and English files give comparable numbers. A value that
 * doesn't fit the expected shape or unit raises an IOException whose message ends with the label.
 */
using System;
using System.IO;
using System.Globalization;
using TalteVan.Localization;
using TalteVan.Framework.Handheld;
using TalteVan.Framework.FlowCalculations;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data.Calculations;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    public class DisOverviewReader
    {
        #region Constructor

        /// <summary>
        /// The two velocity components start as NaN, so a caller can tell a file with no
        /// Mean_Velocity_Vx or Mean_Velocity_Vy line from one that reports zero; the other numeric
        /// properties keep their default of 0 until their line is read.
        /// </summary>
        public DisOverviewReader()
        {
            MeanVelocityVx = double.NaN;
            MeanVelocityVy = double.NaN;
            MountingCorrection = 0.0;
        }

        #endregion

        #region Public Properties

        public String FileName { get; private set; }
        public DateTime StartDateAndTime { get; private set; }
        public String SiteName { get; private set; }
        public String Operators { get; private set; }
        public String SensorType { get; private set; }
        public String SerialNumber { get; private set; }
        public String SoftwareVer { get; private set; }
        public Double CpuFirmwareVersion { get; private set; }
        /// <summary>
        /// Holds the figure written before the '%' sign, so "0.60%" is stored as 0.60, not 0.006.
        /// </summary>
        public Double MountingCorrection { get; private set; }
        /// <summary>
        /// Holds the words after the percentage, joined with single spaces; when the line carries
        /// only the percentage, it holds no text.
        /// </summary>
        public String MountingCorrectionSoftwareComment { get; private set; }
		public String AveragingInterval { get; private set; }
        public UnitType UnitSystem { get; private set; }
        public DischargeEquation DischargeEquation { get; private set; }
        public EdgeOrigin StartEdge { get; private set; }
        public Int32 NumberOfStations { get; private set; }
        public Double TotalWidth { get; private set; }
        public Double TotalArea { get; private set; }
        public Double TotalDischarge { get; private set; }
        public Double MeanVelocityVx { get; private set; }
        public Double MeanVelocityVy { get; private set; }
        public Double MeanDepth { get; private set; }
        public Double MeanVelocity { get; private set; }
        public Double MeanSnr { get; private set; }
        public Double MeanVerr { get; private set; }
        public Double MeanTemp { get; private set; }
        /// <summary>
        /// Stays at the enum default when no Mean_Bnd line is read, or when its code and word match
        /// none of the four cases.
        /// </summary>
        public BoundaryAvoidanceStatus MeanBoundary { get; private set; }

        #endregion

        #region Public Methods

        /// <summary>
        /// Handles one tokenized summary line and relies on tokens[0] being the label, with the
        /// value starting at tokens[1]. Lines with fewer than two tokens, and labels not listed
        /// below, are ignored without error, so blank or unrelated rows can be passed straight
        /// through.
        /// </summary>
        public void ParseLine(String[] tokens)
        {
            // A null array or a label with no value returns here and leaves every property as it
            // was.
            if (tokens == null || tokens.Length < 2)
            {
                return;
            }

            String label = tokens[0];

            // Labels are matched exactly and case-sensitively, so "site_name" would fall through
            // and be ignored.
            switch (label)
            {
                case "File_Name":
                    // Free-text values can contain spaces and arrive spread over several tokens;
                    // joining everything after the label rebuilds them, e.g. tokens File_Name,
                    // Test, River, 1 give "Test River 1".
                    FileName = String.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
                    break;
                case "Start_Date_and_Time":
                    // The date and the time must be exactly two tokens; any extra token, such as a
                    // zone suffix, makes four and is rejected.
                    if (tokens.Length != 3)
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormat + " Start_Date_and_Time.");
                    }
                    else
                    {
                        String date = tokens[1] + " " + tokens[2]; //tokens[1] = Date, tokens[2]=Time
                        String format = "yyyy/MM/dd HH:mm:ss";
                        // The pattern fixes slashes, a 24-hour clock and seconds. InvariantCulture
                        // makes the parse independent of the machine locale, and text that doesn't
                        // fit the pattern throws ParseExact's FormatException rather than the
                        // IOException used elsewhere.
                        StartDateAndTime = DateTime.ParseExact(date, format, CultureInfo.InvariantCulture);
                    }
                    break;

                case "Site_Name":
                    SiteName = String.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
                    break;
                case "Operator(s)":
                    Operators = String.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
                    break;
                case "Sensor_Type":
                    // Sensor type and serial number must be a single token, unlike the free-text
                    // fields, so a value spread over more than one token is rejected.
                    if (tokens.Length == 2)
                    {
                        SensorType = tokens[1];
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormat + " Sensor_Type.");
                    }
                    break;
                case "Serial_#":
                    if (tokens.Length == 2)
                    {
                        SerialNumber = tokens[1];
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormat + " Serial_#.");
                    }
                    break;
                case "Software_Ver":
                    SoftwareVer = String.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
                    break;
                case "CPU_Firmware_Version":
                    // Only tokens[1] is read; any further tokens on the line are ignored.
                    CpuFirmwareVersion = Util.ExpectDouble(tokens[1]);
                    break;
                case "Mounting_Correction":
                    // Expected: "0.60% because of bla bla"
                    Int32 indexOfPercentage = tokens[1].IndexOf('%');
                    // The percent sign must sit in the same token as the number; "0.60 %" arrives
                    // as two tokens and is rejected.
                    if (tokens[1].IndexOf('%') != -1)
                    {
                        // The substring up to the '%' keeps only the number: "0.60%" yields "0.60"
                        // and a MountingCorrection of 0.60.
                        MountingCorrection = Util.ExpectDouble(tokens[1].Substring(0, indexOfPercentage));
                        // The explanation starts at tokens[2]; when there is none, the segment
                        // count is 0 and the join yields no text.
                        MountingCorrectionSoftwareComment = String.Join(" ", new ArraySegment<string>(tokens, 2, tokens.Length - 2));
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormat + " Mounting_Correction.");
                    }
                    break;
				case "Averaging_Interval":
					AveragingInterval = String.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
					break;
                case "Unit_System":
                    // Only the exact words Metric and English are accepted. The value is only
                    // stored: the measured fields below choose their conversion from their own
                    // unit token, not from UnitSystem.
                    if (tokens[1] == "Metric")
                    {
                        UnitSystem = UnitType.Metric;
                    }
                    else if (tokens[1] == "English")
                    {
                        UnitSystem = UnitType.English;
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormat + " Unit_System.");
                    }
                    break;
                case "Discharge_Equation":
                    // Maps the three hyphenated names to the enum; any other spelling, including a
                    // different case, throws.
                    switch (tokens[1])
                    {
                        case "Mid-Section":
                            DischargeEquation = DischargeEquation.MidSection;
                            break;
                        case "Mean-Section":
                            DischargeEquation = DischargeEquation.MeanSection;
                            break;
                        case "Japanese":
                            DischargeEquation = DischargeEquation.Japanese;
                            break;
                        default:
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormat + " Discharge_Equation.");
                    }
                    break;
                case "Start_Edge":
                    // LEW maps to the left bank and REW to the right bank; no other code is
                    // accepted.
                    if (tokens[1] == "LEW")
                    {
                        StartEdge = EdgeOrigin.LeftBank;
                    }
                    else if (tokens[1] == "REW")
                    {
                        StartEdge = EdgeOrigin.RightBank;
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormat + " Start_Edge.");
                    }
                    break;
                case "#_Stations":
                    NumberOfStations = Util.ExpectInteger(tokens[1]);
                    break;
                case "Mean_Velocity_Vx":
                    {
                        // Measured values need three tokens: the label, the value and the unit.
                        // The check at the top only guarantees two, so a line with a number but no
                        // unit fails on tokens[2] with IndexOutOfRangeException rather than the
                        // IOException.
                        Double v = Util.ExpectDouble(tokens[1]);
                        String unit = tokens[2];
                        if (unit == "m/s" || unit == "ft/s")
                        {
                            // Each spelling has its own unit object whose ConvertToBaseUnit is
                            // applied, so a file in m/s and one in ft/s end up in the same base
                            // speed unit.
                            MeanVelocityVx = unit == "m/s" ? Units.MeasurementTypeImplementations.SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(v) : Units.MeasurementTypeImplementations.SpeedMeasurementType.FeetPerSecondUnit.ConvertToBaseUnit(v);
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Mean_Velocity_Vx.");
                        }
                    }
                    break;
                case "Mean_Velocity_Vy":
                    {
                        Double v = Util.ExpectDouble(tokens[1]);
                        String unit = tokens[2];
                        if (unit == "m/s" || unit == "ft/s")
                        {
                            MeanVelocityVy = unit == "m/s" ? Units.MeasurementTypeImplementations.SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(v) : Units.MeasurementTypeImplementations.SpeedMeasurementType.FeetPerSecondUnit.ConvertToBaseUnit(v);
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Mean_Velocity_Vy.");
                        }
                    }
                    break;
                case "Total_Width":
                    {
                        Double v = Util.ExpectDouble(tokens[1]);
                        String unit = tokens[2];
                        if (unit == "m" || unit == "ft")
                        {
                            // Total_Width and Mean_Depth share the length conversion; "m" and "ft"
                            // are the only accepted spellings.
                            TotalWidth = unit == "m" ? Units.MeasurementTypeImplementations.LengthMeasurementType.MeterUnit.ConvertToBaseUnit(v) : Units.MeasurementTypeImplementations.LengthMeasurementType.FootUnit.ConvertToBaseUnit(v);
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Total_Width.");
                        }
                    }
                    break;
                case "Total_Area":
                    {
                        Double v = Util.ExpectDouble(tokens[1]);
                        String unit = tokens[2];
                        if (unit == "m^2" || unit == "ft^2")
                        {
                            // Area units are written with a caret, "m^2" or "ft^2"; any other
                            // form, such as "sq ft", is rejected.
                            TotalArea = unit == "m^2" ? Units.MeasurementTypeImplementations.AreaMeasurementType.SquareMeterUnit.ConvertToBaseUnit(v) : Units.MeasurementTypeImplementations.AreaMeasurementType.SquareFootUnit.ConvertToBaseUnit(v);
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Total_Area.");
                        }
                    }
                    break;
                case "Total_Discharge":
                    {
                        Double v = Util.ExpectDouble(tokens[1]);
                        String unit = tokens[2];
                        // English discharge is labelled "cfs", not "ft^3/s", so the accepted pair
                        // isn't symmetric.
                        if (unit == "m^3/s" || unit == "cfs")
                        {
                            TotalDischarge = unit == "m^3/s" ? Units.MeasurementTypeImplementations.FlowMeasurementType.CubicMetersPerSecondUnit.ConvertToBaseUnit(v) : Units.MeasurementTypeImplementations.FlowMeasurementType.CubicFeetPerSecondUnit.ConvertToBaseUnit(v);
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Total_Discharge.");
                        }
                    }
                    break;
                case "Mean_Depth":
                    {
                        Double v = Util.ExpectDouble(tokens[1]);
                        String unit = tokens[2];
                        if (unit == "m" || unit == "ft")
                        {
                            MeanDepth = unit == "m" ? Units.MeasurementTypeImplementations.LengthMeasurementType.MeterUnit.ConvertToBaseUnit(v) : Units.MeasurementTypeImplementations.LengthMeasurementType.FootUnit.ConvertToBaseUnit(v);
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Mean_Depth.");
                        }
                    }
                    break;
                case "Mean_Velocity":
                    {
                        Double v = Util.ExpectDouble(tokens[1]);
                        String unit = tokens[2];
                        if (unit == "m/s" || unit == "ft/s")
                        {
                            MeanVelocity = unit == "m/s" ? Units.MeasurementTypeImplementations.SpeedMeasurementType.MetersPerSecondUnit.ConvertToBaseUnit(v) : Units.MeasurementTypeImplementations.SpeedMeasurementType.FeetPerSecondUnit.ConvertToBaseUnit(v);
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Mean_Velocity.");
                        }
                    }
                    break;
                case "Mean_SNR":
                    {
                        Double v = Util.ExpectDouble(tokens[1]);
                        String unit = tokens[2];
                        if (unit == "dB")
                        {
                            // The dB figure has no metric or English variant and is stored as
                            // read.
                            MeanSnr = v;
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Mean_SNR.");
                        }
                    }
                    break;
                case "Mean_Verr":
                    {
                        Double v = Util.ExpectDouble(tokens[1]);
                        String unit = tokens[2];
                        if (unit == "m/s" || unit == "ft/s")
                        {
                            MeanVerr = unit == "m/s" ? v : Units.MeasurementTypeImplementations.SpeedMeasurementType.FeetPerSecondUnit.ConvertToBaseUnit(v);
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Mean_Verr.");
                        }
                    }
                    break;
                case "Mean_Temp":
                    {
                        Double v = Util.ExpectDouble(tokens[1]);
                        // The temperature unit spans two tokens, "deg" and a letter, so this case
                        // reads tokens[3] and needs four tokens in all; a reading of 12.5 deg C
                        // goes through CelsiusUnit.
                        String unit = tokens[2] + " " + tokens[3];
                        if (unit == "deg F" || unit == "deg C")
                        {
                            MeanTemp = unit == "deg C" ? Units.MeasurementTypeImplementations.TemperatureMeasurementType.CelsiusUnit.ConvertToBaseUnit(v) : Units.MeasurementTypeImplementations.TemperatureMeasurementType.FahrenheitUnit.ConvertToBaseUnit(v);
                        }
                        else
                        {
                            throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Mean_Temp.");
                        }
                    }
                    break;
                case "Mean_Bnd":
                    // The rating is written as a code and a word, e.g. "1 Good", and both must
                    // match. "1 Fair" or a lone "1" followed by other text matches no case and
                    // leaves MeanBoundary unchanged without error.
                    if (tokens.Length >= 3)
                    {
                        String unit = tokens[1] + " " + tokens[2];
                        switch (unit)
                        {
                            case "0 Best":
                                MeanBoundary = BoundaryAvoidanceStatus.Best;
                                break;
                            case "1 Good":
                                MeanBoundary = BoundaryAvoidanceStatus.Good;
                                break;
                            case "2 Fair":
                                MeanBoundary = BoundaryAvoidanceStatus.Fair;
                                break;
                            case "3 Poor":
                                MeanBoundary = BoundaryAvoidanceStatus.Poor;
                                break;
                        }
                    }
                    else
                    {
                        throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Mean_Bnd.");
                    }
                    break;
                // This label changes no property, the same as any label not listed.
                case "Boundary_Condition_(Bnd)":
                    break;
            }
        }

        #endregion
    }
}
