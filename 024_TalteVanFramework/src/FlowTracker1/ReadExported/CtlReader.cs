using System;
using System.Globalization;
using System.IO;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    /// <summary>
    /// Reads a FlowTracker1 CTL file.
    /// </summary>
    public class CtlReader
    {
        /// <summary>
        /// The constructor starts in this section, so any key/value lines before the first
        /// recognised header are read as overview lines.
        /// </summary>
        private enum Section
        {
            Overview,
            HardwareConfiguration,
            UserSetup,
            ProbeConfiguration
        }

        public string FileName { get; private set; }
        public int FileSizeBytes { get; private set; }
        public int NumberOfBursts { get; private set; }
        public DateTime TimeOfFirstBurst { get; private set; }
        public DateTime TimeOfLastBurst { get; private set; }
        public string SystemType { get; private set; }
        public string SerialNumber { get; private set; }
        public int SystemFrequency { get; private set; }
        public string SoftwareVer { get; private set; }
        public double CpuFirmwareVersion { get; private set; }
        public string CpuBoardRev { get; private set; }
        public bool RecorderInstalled { get; private set; }
        public bool TemperatureInstalled { get; private set; }
        public double DefaultTemperature { get; private set; }
        public double DefaultSalinity { get; private set; }
        public string TemperatureMode { get; private set; }
        public double DefaultSoundSpeed { get; private set; }
        public string AveragingInterval { get; private set; }
        public int SampleInterval { get; private set; }
        public int SamplesPerBurst { get; private set; }
        public string CoordinateSystem { get; private set; }
        public string OutputFormat { get; private set; }
        public string KeypadMode { get; private set; }
        public double MountingCorrection { get; private set; }
        public string MountingCorrectionSoftwareComment { get; private set; }
        public string AdvSerialNumber { get; private set; }
        public string AdvProbeType { get; private set; }
        public int AdvNumberOfBeams { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="flowTracker1FilePath">FT1 file path. The extension of this path is changed to .ctl before
        /// the file is read.</param>
        public CtlReader(string flowTracker1FilePath)
        {
            // Create the path to the CTL file.
            var fileName = Path.ChangeExtension(flowTracker1FilePath, ".ctl");
            // Lines before the first section header are treated as overview lines.
            var section = Section.Overview;
            // Stays zero when the file has no Mounting_Correction line.
            MountingCorrection = 0;

            // Parse the CTL file.
            string trimmedLine;
            string[] tokens;
            // File.ReadLines streams the file lazily and throws if the .ctl file does not exist.
            foreach (var ln in File.ReadLines(fileName))
            {
                if (string.IsNullOrEmpty(ln)) continue;

                // The trimmed line is used both for splitting and for header matching, so headers
                // with leading or trailing spaces still match exactly.
                trimmedLine = ln.Trim();

                // Split the line into tokens.
                tokens = trimmedLine.Split(new [] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // Check for a new section.
                if (IsNewSection(trimmedLine, ref section)) continue;

                // Blank lines have 0 tokens.
                if (tokens.Length <= 1) continue;

                switch (section)
                {
                    case Section.Overview:
                        ParseLineOverview(tokens);
                        break;
                    case Section.HardwareConfiguration:
                        ParseLineHardwareConfiguration(tokens);
                        break;
                    case Section.UserSetup:
                        ParseLineUserSetup(tokens);
                        break;
                    case Section.ProbeConfiguration:
                        ParseLineProbeConfiguration(tokens);
                        break;
                }
            }
        }

        /// <summary>
        /// Parse a line from the Overview section of the CTL file.
        /// </summary>
        /// <param name="tokens">Array of values which represent a line in the file. Array items are whitespace separated values
        /// in the line of text.</param>
        /// <see cref="ParseLineOverview(string[])"/>
        private void ParseLineOverview(string[] tokens)
        {
            // Unknown keys are ignored, so extra lines in a section do not stop the import.
            switch (tokens[0])
            {
                case "File_Name":
                    // Joins the remaining tokens with single spaces so names containing spaces
                    // survive the split; runs of spaces collapse to one.
                    FileName = string.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
                    break;

                case "File_Size":
                    FileSizeBytes = Util.ExpectInteger(tokens[1]);
                    break;

                case "Number_of_bursts":
                    NumberOfBursts = Util.ExpectInteger(tokens[1]);
                    break;

                case "Time_of_first_burst":
                {
                    // Date and time arrive as two tokens, e.g. "2004/07/15" and "13:05:22"; any
                    // other shape leaves the property at DateTime.MinValue.
                    if (tokens.Length != 3) break;

                    var dateTimeString = tokens[1] + " " + tokens[2];
                    const string format = "yyyy/MM/dd HH:mm:ss";
                    // ParseExact throws FormatException when the text does not match the pattern
                    // exactly.
                    TimeOfFirstBurst = DateTime.ParseExact(dateTimeString, format, CultureInfo.InvariantCulture);
                    break;
                }

                case "Time_of_last_burst":
                {
                    if (tokens.Length != 3) break;

                    var dateTimeString = tokens[1] + " " + tokens[2];
                    const string format = "yyyy/MM/dd HH:mm:ss";
                    TimeOfLastBurst = DateTime.ParseExact(dateTimeString, format, CultureInfo.InvariantCulture);
                    break;
                }
            }
        }

        /// <summary>
        /// Parse a line from the Hardware Configuration section of the CTL file.
        /// </summary>
        /// <param name="tokens">Array of values which represent a line in the file. Array items are whitespace separated values
        /// in the line of text.</param>
        /// <see cref="ParseLineHardwareConfiguration(string[])"/>
        private void ParseLineHardwareConfiguration(string[] tokens)
        {
            switch (tokens[0])
            {
                case "System_Type":
                    SystemType = tokens[1];
                    break;
                // The same key appears in the probe section; which property it fills depends only
                // on the current section.
                case "Serial_#":
                    SerialNumber = tokens[1];
                    break;
                case "System_Frequency":
                    SystemFrequency = Util.ExpectInteger(tokens[1]);
                    break;
                case "Software_Ver":
                    SoftwareVer = string.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
                    break;
                case "CPU_Firmware_Version":
                    CpuFirmwareVersion = Util.ExpectDouble(tokens[1]);
                    break;
                case "CPU_Board_Rev":
                    CpuBoardRev = tokens[1];
                    break;
                case "Recorder_Installed":
                    // Only the exact text "Yes" counts as true; any other value, including a
                    // different case, gives false.
                    RecorderInstalled = tokens[1] == "Yes";
                    break;
                case "Temperature_Installed":
                    TemperatureInstalled = tokens[1] == "Yes";
                    break;
            }
        }

        /// <summary>
        /// Parse a line from the User Setup section of the CTL file.
        /// </summary>
        /// <param name="tokens">Array of values which represent a line in the file. Array items are whitespace separated values
        /// in the line of text.</param>
        /// <see cref="ParseLineUserSetup(string[])"/>
        private void ParseLineUserSetup(string[] tokens)
        {
            // Index of the % character in Mounting_Correction.
            int index;
            double value;
            string units;
            switch (tokens[0])
            {
                case "Default_Temperature":
                    // A value without a unit token is skipped instead of failing, leaving the
                    // default of zero.
                    if (tokens.Length != 3) break;

                    value = Util.ExpectDouble(tokens[1]);
                    units = tokens[2];
                    // Only these two units are accepted; any other unit aborts the whole read.
                    if (units != "degF" && units != "degC") throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Default_Temperature.");

                    // DefaultTemperature property must be in base units (Celsius).
                    DefaultTemperature = units == "degC" ?
                        ((IUnitOfMeasurement)MeasurementTypeImplementations.TemperatureMeasurementType.CelsiusUnit).ConvertToBaseUnit(value) :
                        MeasurementTypeImplementations.TemperatureMeasurementType.FahrenheitUnit.ConvertToBaseUnit(value);
                    break;
                case "Default_Salinity":
                    DefaultSalinity = Util.ExpectDouble(tokens[1]);
                    break;
                case "Temperature_Mode":
                    TemperatureMode = tokens[1];
                    // Values other than these two abort the read; the text is stored before the
                    // check.
                    if (TemperatureMode != "MEASURED" && TemperatureMode != "USER") throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedValue + " Temperature_Mode.");

                    break;
                case "Default_Sound_Speed":
                    // Same shape rule as Default_Temperature: value plus unit, otherwise ignored.
                    if (tokens.Length != 3) break;

                    value = Util.ExpectDouble(tokens[1]);
                    units = tokens[2];
                    if (units != "m/s" && units != "ft/s") throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedUnits + " Default_Sound_Speed.");

                    // DefaultSoundSpeed property must be in base units (m/s).
                    DefaultSoundSpeed = units == "m/s" ?
                        ((IUnitOfMeasurement)MeasurementTypeImplementations.SpeedMeasurementType.MetersPerSecondUnit).ConvertToBaseUnit(value) :
                        MeasurementTypeImplementations.SpeedMeasurementType.FeetPerSecondUnit.ConvertToBaseUnit(value);
                    break;
                case "Averaging_Interval":
                    AveragingInterval = string.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
                    break;
                case "Sample_Interval":
                    SampleInterval = Util.ExpectInteger(tokens[1]);
                    break;
                case "Samples_Per_Burst":
                    SamplesPerBurst = Util.ExpectInteger(tokens[1]);
                    break;
                case "Coordinate_System":
                    CoordinateSystem = tokens[1];
                    break;
                case "Output_Format":
                    OutputFormat = tokens[1];
                    break;
                case "Keypad_Mode":
                    KeypadMode = string.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
                    break;
                case "Mounting_Correction":
                    index = tokens[1].IndexOf('%');
                    // The value must carry a percent sign, e.g. "2.5%" gives 2.5; the number is
                    // the text before the first '%'.
                    if (tokens[1].IndexOf('%') == -1) throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormat + " Mounting_Correction");

                    MountingCorrection = Util.ExpectDouble(tokens[1].Substring(0, index));
                    // Everything after the percentage token is kept as free text; with nothing
                    // after it this is an empty string.
                    MountingCorrectionSoftwareComment = string.Join(" ", new ArraySegment<string>(tokens, 2, tokens.Length - 2));
                    break;
            }
        }

        /// <summary>
        /// Parse a line from the Probe Configuration section of the CTL file.
        /// </summary>
        /// <param name="tokens">Array of values which represent a line in the file. Array items are whitespace separated values
        /// in the line of text.</param>
        /// <see cref="ParseLineUserSetup(string[])"/>
        private void ParseLineProbeConfiguration(string[] tokens)
        {
            // Keys here share names with the hardware section, e.g. Serial_#, and are kept apart
            // only by the section state.
            switch (tokens[0])
            {
                case "Serial_#":
                    AdvSerialNumber = tokens[1];
                    break;
                case "Probe_Type":
                    AdvProbeType = string.Join(" ", new ArraySegment<string>(tokens, 1, tokens.Length - 1));
                    break;
                case "Number_of_Beams":
                    AdvNumberOfBeams = Util.ExpectInteger(tokens[1]);
                    break;
            }
        }

        /// <summary>
        /// Determine if the specified line is the start of a new section.
        /// </summary>
        /// <param name="line">Current line in CTL file.</param>
        /// <param name="section">Section to change if <paramref name="line"/> is the start of a new section.</param>
        /// <returns>TRUE if <paramref name="line"/> is the start of a new section, else FALSE.</returns>
        private static bool IsNewSection(string line, ref Section section)
        {
            // A header line repeating the current section returns false, so the caller treats it
            // as a data line.
            var prevSection = section;

            // Determine the section of the CTL file we're parsing.
            switch (line)
            {
                // Matching is exact on the whole trimmed line; there is no header back to
                // Overview.
                case "FlowTracker_Handheld_ADV_Hardware_Configuration":
                    section = Section.HardwareConfiguration;
                    break;
                case "FlowTracker_Handheld_ADV_User_Setup":
                    section = Section.UserSetup;
                    break;
                case "Adv_Probe_Configuration":
                    section = Section.ProbeConfiguration;
                    break;
            }

            // A new section will be signified by a change in the section variable (which hasn't changed if prevSection == section.
            return prevSection != section;
        }
    }
}
