/*
 * Exports one recorded flow data file to a MATLAB .mat file written next to it. Export first opens
 * the file only to check that its flow table has samples. It then reopens the file with workspace
 * changes applied and reads per-sample flow fields and per-subsample profile fields through
 * GetTableFieldData, in the fixed units held by the static unit fields. It reshapes them into
 * jagged arrays, builds beam profiles, cell locations and transformed velocities, and adds setup
 * structures built by the helper methods. Shared state is limited to readonly fields and SyncRoot,
 * which serialises accessor creation.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Taltevan.C3;
using Taltevan.C3.Export;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Units;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using csmatio.io;
using csmatio.types;
using Components3;

namespace Talrarel.BusinessLogic.Export
{
    /// <summary>
    /// Manage exporting Iq data to a Matlab data (*.mat) file.
    /// </summary>
    public static class MatlabExporter
    {
        /// <summary>
        /// Fixed units that exported values are converted to, whatever units the device was
        /// configured with. Export passes each ConversionString to GetTableFieldData, and
        /// GetUnitsSetupMatlabStructure writes the same strings into Data_Units, so changing one of
        /// these fields changes both the numbers and their labels. Depth and range use meters,
        /// profile geometry uses millimeters and velocity uses millimeters per second.
        /// </summary>
        static readonly IUnitOfMeasurement DepthUnits = LengthMeasurementType.Instance.MeterUnit;
        static readonly IUnitOfMeasurement ProfileDepthUnits = LengthMeasurementType.Instance.MillimeterUnit;
        static readonly IUnitOfMeasurement VelocityUnits = VelocityMeasurementType.Instance.MillimetersPerSecondUnit;
        static readonly IUnitOfMeasurement FlowUnits = FlowMeasurementType.Instance.CubicMetersPerSecondUnit;
        static readonly IUnitOfMeasurement VolumeUnits = VolumeMeasurementType.Instance.CubicMeterUnit;
        static readonly IUnitOfMeasurement AreaUnits = AreaMeasurementType.Instance.SquareMeterUnit;
        static readonly IUnitOfMeasurement TemperatureUnits = TemperatureMeasurementType.Instance.CelsiusUnit;
        static readonly IUnitOfMeasurement SoundSpeedUnits = SoundSpeedMeasurementType.Instance.MetersPerSecondUnit;
        static readonly IUnitOfMeasurement PressureUnits = PressureMeasurementType.Instance.DecibarUnit;

        /// <summary>
        /// Thirty fixed names followed by seven PrfHeader and Profile templates formatted for
        /// indexes 0 to 3, grouped by index, for 58 entries in all. For example, index 2 turns
        /// "PrfHeader-{0}.CellSize" into "PrfHeader-2.CellSize". InvariantCulture keeps the digit
        /// formatting independent of the user's culture.
        /// </summary>
        static readonly string[] MatlabExportFilter =
            new[]
                {
                    "System_ID",
                    "IQSetup",
                    "IQState", 
                    "FlowData.SampleNumber",
                    "FlowData.SampleTime",
                    "FlowData.Depth",
                    "FlowData.Stage",
                    "FlowData.Area",
                    "FlowData.Flow",
                    "FlowData.Vel_Mean",
                    "FlowData.Volume_Total",
                    "FlowData.Volume_Positive",
                    "FlowData.Volume_Negative",
                    "FlowData.Vel",
                    "FlowData.VelXYZ",
                    "FlowData.VelStd",
                    "FlowData.SoundSpeed",
                    "FlowData.SNR",
                    "FlowData.NoiseLevel",
                    "FlowData.Range",
                    "FlowData.Temp",
                    "FlowData.Pressure",
                    "FlowData.PressOffsetAdjust", 
                    "FlowData.AdjustedPressure", 
                    "FlowData.Batt",
                    "FlowData.Pitch",
                    "FlowData.Roll",
                    "FlowData.VbPercentGood",
                    "FlowData.HorizontalSkew",
                    "FlowData.SystemInWater"
            }.Concat(Enumerable.Range(0, 4).Select(i => from s in new[] { "PrfHeader-{0}.PingMethod", "PrfHeader-{0}.BlankingDistance", "PrfHeader-{0}.PulseLength", "PrfHeader-{0}.CellSize", "Profile-{0}.Amp", "Profile-{0}.VelStd", "Profile-{0}.Vel" } select string.Format(System.Globalization.CultureInfo.InvariantCulture, s, i))
                .SelectMany(a => a)).ToArray();

        /// <summary>
        /// Readonly data member used to synchronize access to the table field accessors.
        /// </summary>
        private static readonly object SyncRoot = new object();

        /// <summary>
        /// Export the C3 data session to a Matlab (*.mat) data file.
        /// </summary>
        /// <param name="filePath">
        /// The full path and file name to export Matlab data file to.
        /// </param>
        public static void Export(string filePath, bool isServiceModeExport, OperationStatusHandler statusHandler, bool exportGoodCellsOnly)
        {
            var exporter = new Taltevan.C3.Export.MatlabExporter();
            exporter.StatusHandler = statusHandler;

            // Stays 0 unless the validation below finds a flow table; afterwards it sizes the two
            // extension arrays passed to the workspace loader.
            int sampleCount = 0;
            try
            {
                // Make sure the file has data
                var dataSession = new YdfDataSessionClass();
                // This session is used only for the sample check. A failed open throws unless the
                // session state is C3Failed, in which case the code goes on to look up the table.
                if (!dataSession.OpenDirectFile(filePath, 0x200000u, null) && dataSession.SessionState != eYdfSessionState.C3Failed)
                    throw new IOException();
                // A missing flowData table counts as zero samples, which the next check turns into
                // an exception.
                var ydfTable = dataSession.get_Tables("flowData");
                if (ydfTable != null)
                    sampleCount = (int) ydfTable.SampleCount;
                else
                    sampleCount = 0;

                // Files with no flow samples are rejected here, before the workspace loader or the
                // second session is started.
                if (sampleCount == 0)
                {
                    throw new IOException(Lang.Common_NoSamples);
                }
                // Reached only when the check passes; when anything above throws, control jumps to
                // the catch and this close does not run.
                dataSession.Close();

            }
            catch (Exception)
            {
                // Every exception from the check, including the localized no-samples IOException,
                // is replaced by a new parameterless IOException, so callers see the IOException
                // type rather than the original message.
                throw new IOException();
            }
            
            // One entry per validated sample. Both arrays go to
            // OpenFileAndApplyWorkspaceFileChanges together with a fresh token source that this
            // method never cancels.
            var extFlags = new byte[sampleCount];
            var extensionFieldData = new double[sampleCount];

            // Opens the file again with workspace edits applied. The tables, the IQSetup structure
            // and the device configuration below all come from this source rather than from the
            // first session.
            var dsSourceFile = DeviceFileData.OpenFileAndApplyWorkspaceFileChanges(filePath, new CancellationTokenSource(), extFlags, extensionFieldData);

            // A second session over the same path that wraps the opened source. It supplies the
            // iqState structure and the instrument version, and it is the object closed in the
            // finally block at the end of Export.
            var dataSession2 = new DataSession();
            dataSession2.OpenYdfSession(filePath, dsSourceFile);
            dataSession2.YdfSession.GetFieldNames(true);
            // Configuration read from the opened source. It feeds reverse flow, the instrument
            // position, the salinity for the sound-speed fallback, and every setup structure.
            var deviceConfiguration = new DeviceConfiguration(dsSourceFile);
            
            // The file's IQSetup structure is passed to the advanced and flow setup builders for
            // values that they read by path instead of from the device configuration.
            var src = dsSourceFile.SensorInfo.get_Structures("IQSetup"); 
            
            // FlowSubData holds one row per subsample: profile headers, good-cell counts and beam
            // profiles. FlowData holds one row per flow sample. Their sample counts bound the two
            // groups of loops below.
            var currentTable = dsSourceFile.get_Tables("FlowSubData");
            var flowTable = dsSourceFile.get_Tables("FlowData");

            // These counts are the outer lengths of the jagged arrays, so every variable in a
            // group gets the same number of rows as the table it was read from.
            var flowSamples = flowTable.SampleCount;

            var flowSubsamples = currentTable.SampleCount;

            var reverseFlow = deviceConfiguration.FlowSettingsConfiguration.UseReverseFlow ? (byte) 1 : (byte) 0;
            // Instrument Z from the channel shape, converted from the base unit to DepthUnits. The
            // same value is written to every row of FlowData_InstrumentHeight.
            var z1 = DepthUnits.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z);
            var orientation = deviceConfiguration.ChannelShapeConfiguration.IqOrientation;
            
            // Sign passed to GetTransformationMatrix. When UseReverseFlow is true, reverseFlow is
            // 1 and this becomes -1, which flips the X row and the beam 2 and 3 factors; otherwise
            // it stays 1.
            double reverseFlowDouble = 1;
            if (reverseFlow > 0)
            {
                reverseFlowDouble = -1;
            }

            // Computed once from the beam geometry in the source's Info structure and used for
            // every subsample. This runs before the wrapping try below, so a failure here reaches
            // the caller without the MATLAB EXPORT prefix.
            double[,] TransformationMatrix = GetTransformationMatrix(dsSourceFile, reverseFlowDouble);

            // Looked up on the second session's sensor info, whereas IQSetup comes from the
            // workspace-applied source.
            var iqStateStructure = dataSession2.SensorInfo.get_Structures("iqState");
            IqState iqState = null;
            // With no iqState structure in the file, iqState stays null and no System_IqState
            // structure is written.
            if (iqStateStructure != null)
            {
                var version = dataSession2.SensorInfo.SystemInfo.InstrumentVersion;
                iqState = new IqState(iqStateStructure, version);
            }

            // Everything from here to the file write is inside this try. Any exception is rethrown
            // as a NonfatalApplicationException carrying the original message, and the second
            // session is closed either way.
            try
            {
                // Assemble the ML types
                var matStructure = MatlabExportFilter;

                // Items are handed to the writer in the order they are added: flow data, subsample
                // headers, profiles, and then the units, state, ID and setup structures.
                var mlArrayList = new List<MLArray>();

                // Units data
                var unitsStructure = GetUnitsSetupMatlabStructure();

                // Iq State

                var iqStateMatlabStructure = iqState != null ? GetIQStateMatlabStucture(iqState) : null;

                // System ID
                
                var systemId = GetSystemIdMatlabStructure(deviceConfiguration);

                // Basic Setup

                var basicSetup = GetBasicSetupMatlabStructure(deviceConfiguration);
                

                // Advanced Setup
                var advancedSetup = GetAdvancedSetupMatlabStructure(deviceConfiguration, src);

                // Indexing Mode 
                var indexingModeInfo = GetIndexingModeInfoMatlabStructure(deviceConfiguration);

                // Flow Setup
                var flowSetup = GetFlowSetupMatlabStructure(deviceConfiguration, src);
                
                // The configured real-time output units, the Modbus settings and the SDI-12
                // settings join the other setup structures as fields of System_IqSetup below.
                var realTimeOutputUnits = GetRealTimeOutputUnitsMatlabStructure(deviceConfiguration);

                var modbusSetup = GetModbusSetupMatlabStructure(deviceConfiguration);

                var sdi12Setup = GetSdi12SetupMatlabStructure(deviceConfiguration);
               

                // System IQ Structure

                var iqSetup = new MLStructure("System_IqSetup", new[] { 1, 1 });

                iqSetup["basicSetup"] =  basicSetup;
                iqSetup["advancedSetup"] = advancedSetup;
                iqSetup["indexingModeInfo"] = indexingModeInfo;
                iqSetup["flowSetup"] = flowSetup;
                iqSetup["unitsSetup"] = realTimeOutputUnits;
                iqSetup["modbusSetup"] = modbusSetup;
                iqSetup["sdi12Setup"] = sdi12Setup;

                // Flow table arrays as returned by GetTableFieldData and cast to two dimensions,
                // indexed [sample, element]. The element counts passed below (1, 2, 4 or 5) set
                // their widths and must match the inner array sizes in the copy loop.
                double[,] sampleNumber2D;
                double[,] sampleTime2D;
                double[,] depth2D;
                double[,] stage2D;
                double[,] area2D;
                double[,] flow2D;
                double[,] meanVelocity2D;
                double[,] totalVolume2D;
                double[,] positiveVolume2D;
                double[,] negativeVolume2D;
                double[,] velocity2D;
                double[,] velocityXYZ2D;
                double[,] velocityObs2D;
                double[,] velocityStd2D;
                double[,] correlationScore2D;
                double[,] amplitude2D;
                double[,] signalToNoise2D;
                double[,] noiseLevel2D;
                double[,] range2D;
                double[,] waterTemp2D;
                double[,] soundSpeed2D;
                double[,] pressure2D;
                double[,] pressOffsetAdjust2D;
                double[,] adjustedPressure2D;
                double[,] batteryVoltage2D;
                double[,] pitch2D;
                double[,] roll2D;
                double[,] vbPercentGood2D;
                double[,] horizontalSkew2D;
                double[,] systemInWater2D;

                // Subsample table arrays. Ping methods and good-cell counts are read as int with
                // bad value 0, and the geometry fields as double with NaN. Each PrfHeader index k
                // holds one header value per subsample.
                int[,] numberOfGoodCells2D;
                int[,] pingMethod2D_0;
                double[,] blankingDistance2D_0;
                double[,] pulseLength2D_0;
                double[,] pulseSeparation2D_0;
                double[,] cellSize2D_0;
                double[,] velAmbiguity2D_0;
                int[,] pingMethod2D_1;
                double[,] blankingDistance2D_1;
                double[,] pulseLength2D_1;
                double[,] pulseSeparation2D_1;
                double[,] cellSize2D_1;
                double[,] velAmbiguity2D_1;
                int[,] pingMethod2D_2;
                double[,] blankingDistance2D_2;
                double[,] pulseLength2D_2;
                double[,] pulseSeparation2D_2;
                double[,] cellSize2D_2;
                double[,] velAmbiguity2D_2;
                int[,] pingMethod2D_3;
                double[,] blankingDistance2D_3;
                double[,] pulseLength2D_3;
                double[,] pulseSeparation2D_3;
                double[,] cellSize2D_3;
                double[,] velAmbiguity2D_3;

                // An empty units string is passed for fields read without a unit conversion. NaN
                // is the bad value passed to the array conversion for every double field in this
                // method.
                sampleNumber2D = (double[,]) GetTableFieldData<double>(flowTable, "SampleNumber", 1, "", double.NaN);
                sampleTime2D = (double[,]) GetTableFieldData<double>(flowTable, "SampleTime", 1, "", double.NaN);
                // Depth, stage and range are read in DepthUnits, which matches the labels written
                // to Data_Units.
                depth2D = 
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Depth", 1,
                                              DepthUnits.ConversionString, double.NaN);
                stage2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Stage", 1,
                                              DepthUnits.ConversionString,
                                              double.NaN);
                area2D = (double[,])
                         GetTableFieldData<double>(flowTable, "Area", 1,
                                                   AreaUnits.ConversionString,
                                                   double.NaN);
                flow2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Flow", 1,
                                              FlowUnits.ConversionString,
                                              double.NaN);
                meanVelocity2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Vel_Mean", 1,
                                              VelocityUnits.ConversionString,
                                              double.NaN);
                totalVolume2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Volume_Total", 1,
                                              VolumeUnits.ConversionString,
                                              double.NaN);
                positiveVolume2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Volume_Positive",
                                              1,
                                              VolumeUnits.ConversionString,
                                              double.NaN);
                negativeVolume2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Volume_Negative",
                                              1,
                                              VolumeUnits.ConversionString,
                                              double.NaN);
                // Vel, VelXYZ, VelStd, CorScore, Amp and SNR are read four elements wide, so the
                // copy loop reads columns 0 to 3 of each.
                velocity2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Vel", 4,
                                              VelocityUnits.ConversionString,
                                              double.NaN);
                velocityXYZ2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "VelXYZ", 4,
                                              VelocityUnits.ConversionString,
                                              double.NaN);
                // VelOBS is two elements wide. The copy loop checks this result for null and then
                // falls back on VelXYZ columns 2 and 3.
                velocityObs2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "VelOBS", 2,
                                              VelocityUnits.ConversionString,
                                              double.NaN);
                velocityStd2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "VelStd", 4,
                                              VelocityUnits.ConversionString,
                                              double.NaN);
                correlationScore2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "CorScore", 4, "",
                                              double.NaN);
                amplitude2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Amp", 4, "",
                                              double.NaN);
                signalToNoise2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "SNR", 4, "",
                                              double.NaN);
                // NoiseLevel is the only five-element flow field; its inner arrays in the copy
                // loop are sized 5 to match.
                noiseLevel2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "NoiseLevel", 5,
                                              "",
                                              double.NaN);
                range2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Range", 1,
                                              DepthUnits.ConversionString,
                                              double.NaN);
                waterTemp2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Temp", 1,
                                              TemperatureUnits.ConversionString,
                                              double.NaN);
                // The copy loop checks this result for null and then computes sound speed from
                // temperature, salinity and depth instead.
                soundSpeed2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "SoundSpeed", 1,
                                              SoundSpeedUnits.ConversionString,
                                              double.NaN);
                // Pressure, the pressure offset adjustment and the adjusted pressure all use
                // PressureUnits, which is decibar.
                pressure2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Pressure", 1,
                                              PressureUnits.ConversionString,
                                              double.NaN);
                pressOffsetAdjust2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "pressOffsetAdjust", 1,
                                              PressureUnits.ConversionString,
                                              double.NaN);
                adjustedPressure2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "adjustedPressure", 1,
                                              PressureUnits.ConversionString,
                                              double.NaN);
                batteryVoltage2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Batt", 1, "",
                                              double.NaN);
                // Pitch and roll pass the literal unit string "deg" instead of a unit object's
                // ConversionString.
                pitch2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Pitch", 1, "deg",
                                              double.NaN);
                roll2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable, "Roll", 1, "deg",
                                              double.NaN);
                vbPercentGood2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable,
                                              "VbPercentGood", 1, "",
                                              double.NaN);
                horizontalSkew2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable,
                                              "HorizontalSkew", 1, "",
                                              double.NaN);
                systemInWater2D =
                    (double[,])
                    GetTableFieldData<double>(flowTable,
                                              "SystemInWater", 1, "",
                                              double.NaN);

                // Good-cell counts per subsample, four columns. Columns 0 and 1 bound beams 0 and
                // 1, and columns 2 and 3 bound beams 2 and 3, in the profile loop. A bad value
                // reads as 0, which leaves that beam pair's cells all NaN in good-cells mode.
                numberOfGoodCells2D =
                    (int[,])GetTableFieldData<int>(currentTable,
                                                   "UswFlow." +
                                                   "NumberGoodCells",
                                                   4, "", 0);

                // Header 0 fields from the subsample table. PingMethod is an int read with bad
                // value 0. The lengths use ProfileDepthUnits (millimeters), so they line up with
                // the cell-location arithmetic later.
                pingMethod2D_0 =
                    (int[,])
                    GetTableFieldData<int>(currentTable,
                                           "PrfHeader-0." + "PingMethod", 1,
                                           "", 0);
                blankingDistance2D_0 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-0." + "BlankingDistance",
                                              1, ProfileDepthUnits.ConversionString,
                                              double.NaN);
                pulseLength2D_0 =
                    (double[,])
                    GetTableFieldData<double>(currentTable, "PrfHeader-0." + "PulseLength", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                // Pulse separation is converted with ProfileDepthUnits, like the other header
                // lengths.
                pulseSeparation2D_0 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-0." +
                                              "PulseSeparation", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                cellSize2D_0 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-0." + "CellSize", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                // Velocity ambiguity is converted with VelocityUnits, the same unit used for the
                // profile velocities.
                velAmbiguity2D_0 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-0." +
                                              "VelAmbiguity", 1, VelocityUnits.ConversionString,
                                              double.NaN);

                // Headers 1 to 3 repeat the header 0 reads with a different index in the field
                // name. The profile loop pairs header 0 with 1 and header 2 with 3 when it takes
                // the larger blanking distance and cell size.
                pingMethod2D_1 =
                    (int[,])
                    GetTableFieldData<int>(currentTable, "PrfHeader-1." + "PingMethod", 1, "", 0);
                blankingDistance2D_1 =
                    (double[,])
                    GetTableFieldData<double>(currentTable, "PrfHeader-1." + "BlankingDistance",
                                              1, ProfileDepthUnits.ConversionString,
                                              double.NaN);
                pulseLength2D_1 =
                    (double[,])
                    GetTableFieldData<double>(currentTable, "PrfHeader-1." + "PulseLength", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                pulseSeparation2D_1 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-1." +
                                              "PulseSeparation", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                cellSize2D_1 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-1." + "CellSize", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                velAmbiguity2D_1 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-1." +
                                              "VelAmbiguity", 1, VelocityUnits.ConversionString,
                                              double.NaN);

                pingMethod2D_2 =
                    (int[,])
                    GetTableFieldData<int>(currentTable, "PrfHeader-2." + "PingMethod", 1, "", 0);
                blankingDistance2D_2 =
                    (double[,])
                    GetTableFieldData<double>(currentTable, "PrfHeader-2." + "BlankingDistance",
                                              1, ProfileDepthUnits.ConversionString,
                                              double.NaN);
                pulseLength2D_2 =
                    (double[,])
                    GetTableFieldData<double>(currentTable, "PrfHeader-2." + "PulseLength", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                pulseSeparation2D_2 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-2." +
                                              "PulseSeparation", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                cellSize2D_2 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-2." + "CellSize", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                velAmbiguity2D_2 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-2." +
                                              "VelAmbiguity", 1, VelocityUnits.ConversionString,
                                              double.NaN);

                pingMethod2D_3 =
                    (int[,])
                    GetTableFieldData<int>(currentTable, "PrfHeader-3." + "PingMethod", 1, "", 0);
                blankingDistance2D_3 =
                    (double[,])
                    GetTableFieldData<double>(currentTable, "PrfHeader-3." + "BlankingDistance",
                                              1, ProfileDepthUnits.ConversionString,
                                              double.NaN);
                pulseLength2D_3 =
                    (double[,])
                    GetTableFieldData<double>(currentTable, "PrfHeader-3." + "PulseLength", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                pulseSeparation2D_3 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-3." +
                                              "PulseSeparation", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                cellSize2D_3 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-3." + "CellSize", 1,
                                              ProfileDepthUnits.ConversionString,
                                              double.NaN);
                velAmbiguity2D_3 =
                    (double[,])
                    GetTableFieldData<double>(currentTable,
                                              "PrfHeader-3." +
                                              "VelAmbiguity", 1, VelocityUnits.ConversionString,
                                              double.NaN);
                // The following loops convert the two dimensional arrays into
                // jagged arrays which MLDouble will use

                var sampleNumber = new double[flowSamples][];
                var sampleTime = new double[flowSamples][];
                var depth = new double[flowSamples][];
                var stage = new double[flowSamples][];
                var area = new double[flowSamples][];
                var flow = new double[flowSamples][];
                var meanVelocity = new double[flowSamples][];
                var totalVolume = new double[flowSamples][];
                var positiveVolume = new double[flowSamples][];
                var negativeVolume = new double[flowSamples][];
                var velocity = new double[flowSamples][];
                var velocityXYZ = new double[flowSamples][];
                var velocityObs = new double[flowSamples][];
                var velocityStd = new double[flowSamples][];
                var correlationScore = new double[flowSamples][];
                var amplitude = new double[flowSamples][];
                var signalToNoise = new double[flowSamples][];
                var noiseLevel = new double[flowSamples][];
                var range = new double[flowSamples][];
                var waterTemp = new double[flowSamples][];
                var soundSpeed = new double[flowSamples][];
                var pressure = new double[flowSamples][];
                var pressOffsetAdjust = new double[flowSamples][];
                var adjustedPressure = new double[flowSamples][];
                var batteryVoltage = new double[flowSamples][];
                var pitch = new double[flowSamples][];
                var roll = new double[flowSamples][];
                var vbPercentGood = new double[flowSamples][];
                var horizontalSkew = new double[flowSamples][];
                var systemInWater = new double[flowSamples][];
                // No table field backs this array; the loop below fills each row with z1.
                var instrumentPositionY = new double[flowSamples][];

                // Builds one inner array per flow sample, sized to the element count used in the
                // matching read, and copies the values across. Single-element fields copy column 0
                // only. VelOBS and SoundSpeed are the two fields that have a fallback when their
                // read returned null.
                for (int row = 0; row < flowSamples; row++)
                {
                    sampleNumber[row] = new double[1];
                    sampleTime[row] = new double[1];
                    depth[row] = new double[1];
                    stage[row] = new double[1];
                    area[row] = new double[1];
                    flow[row] = new double[1];
                    meanVelocity[row] = new double[1];
                    totalVolume[row] = new double[1];
                    positiveVolume[row] = new double[1];
                    negativeVolume[row] = new double[1];
                    velocity[row] = new double[4];
                    velocityXYZ[row] = new double[4];
                    velocityObs[row] = new double[2];
                    velocityStd[row] = new double[4];
                    correlationScore[row] = new double[4];
                    amplitude[row] = new double[4];
                    signalToNoise[row] = new double[4];
                    noiseLevel[row] = new double[5];
                    range[row] = new double[1];
                    waterTemp[row] = new double[1];
                    soundSpeed[row] = new double[1];
                    pressure[row] = new double[1];
                    pressOffsetAdjust[row] = new double[1];
                    adjustedPressure[row] = new double[1];
                    batteryVoltage[row] = new double[1];
                    pitch[row] = new double[1];
                    roll[row] = new double[1];
                    vbPercentGood[row] = new double[1];
                    horizontalSkew[row] = new double[1];
                    systemInWater[row] = new double[1];
                    instrumentPositionY[row] = new double[1];

                    sampleNumber[row][0] = sampleNumber2D[row, 0];
                    sampleTime[row][0] = sampleTime2D[row, 0];
                    depth[row][0] = depth2D[row, 0];
                    stage[row][0] = stage2D[row, 0];
                    area[row][0] = area2D[row, 0];
                    flow[row][0] = flow2D[row, 0];
                    meanVelocity[row][0] = meanVelocity2D[row, 0];
                    totalVolume[row][0] = totalVolume2D[row, 0];
                    positiveVolume[row][0] = positiveVolume2D[row, 0];
                    negativeVolume[row][0] = negativeVolume2D[row, 0];
                    velocity[row][0] = velocity2D[row, 0];
                    velocity[row][1] = velocity2D[row, 1];
                    velocity[row][2] = velocity2D[row, 2];
                    velocity[row][3] = velocity2D[row, 3];

                    velocityXYZ[row][0] = velocityXYZ2D[row, 0];
                    velocityXYZ[row][1] = velocityXYZ2D[row, 1];
                    velocityXYZ[row][2] = velocityXYZ2D[row, 2];
                    velocityXYZ[row][3] = velocityXYZ2D[row, 3];

                    // When VelOBS was not read, its two columns take VelXYZ columns 2 and 3
                    // instead. For a VelXYZ row (a, b, c, d) the exported VelOBS row is (c, d).
                    if (velocityObs2D != null)
                    {
                        velocityObs[row][0] = velocityObs2D[row, 0];
                    } else
                    {
                        velocityObs[row][0] = velocityXYZ2D[row, 2];
                    }

                    if (velocityObs2D != null)
                    {
                        velocityObs[row][1] = velocityObs2D[row, 1];
                    } else
                    {
                        velocityObs[row][1] = velocityXYZ2D[row, 3];
                    }
                    
                    velocityStd[row][0] = velocityStd2D[row, 0];
                    velocityStd[row][1] = velocityStd2D[row, 1];
                    velocityStd[row][2] = velocityStd2D[row, 2];
                    velocityStd[row][3] = velocityStd2D[row, 3];

                    correlationScore[row][0] = correlationScore2D[row, 0];
                    correlationScore[row][1] = correlationScore2D[row, 1];
                    correlationScore[row][2] = correlationScore2D[row, 2];
                    correlationScore[row][3] = correlationScore2D[row, 3];

                    amplitude[row][0] = amplitude2D[row, 0];
                    amplitude[row][1] = amplitude2D[row, 1];
                    amplitude[row][2] = amplitude2D[row, 2];
                    amplitude[row][3] = amplitude2D[row, 3];

                    signalToNoise[row][0] = signalToNoise2D[row, 0];
                    signalToNoise[row][1] = signalToNoise2D[row, 1];
                    signalToNoise[row][2] = signalToNoise2D[row, 2];
                    signalToNoise[row][3] = signalToNoise2D[row, 3];

                    noiseLevel[row][0] = noiseLevel2D[row, 0];
                    noiseLevel[row][1] = noiseLevel2D[row, 1];
                    noiseLevel[row][2] = noiseLevel2D[row, 2];
                    noiseLevel[row][3] = noiseLevel2D[row, 3];
                    noiseLevel[row][4] = noiseLevel2D[row, 4];

                    range[row][0] = range2D[row, 0];

                    waterTemp[row][0] = waterTemp2D[row, 0];

                    // A sound speed read from the file is copied as it is; otherwise it is derived
                    // per sample from the already converted temperature and depth.
                    if (soundSpeed2D != null)
                        soundSpeed[row][0] = soundSpeed2D[row, 0];
                    else
                    {
                        // temp1 is in degrees Celsius and fiftyDepth is in meters, because both
                        // arrays were read with TemperatureUnits and DepthUnits above.
                        double temp1 = waterTemp2D[row, 0];
                        double fiftyDepth = depth2D[row,0];

                        // Polynomial in temperature, plus a salinity term centered on 35 and a
                        // depth term. For 10 °C, salinity 35 and depth 0: 1449.2 + 10·(4.6 +
                        // 10·(−0.055 + 10·0.00029)) = 1449.2 + 40.79 = 1489.99. With salinity 30
                        // and depth 2 the salinity term adds (1.34 − 0.1)·(−5) = −6.2 and the
                        // depth term adds 0.032, giving 1483.822.
                        double c = 1449.2 + temp1*(4.6 + temp1*(-0.055 + temp1*0.00029)) + (1.34 - 0.01*temp1)*(deviceConfiguration.WaterSalinity - 35) + 0.016*fiftyDepth;
                        // The formula result is treated as a base-unit value and converted to
                        // SoundSpeedUnits, the same unit used for sound speeds read from the file.
                        soundSpeed[row][0] = SoundSpeedUnits.ConvertFromBaseUnit(c);
                    }
                        
                    pressure[row][0] = pressure2D[row, 0];
                    pressOffsetAdjust[row][0] = pressOffsetAdjust2D[row, 0];
                    adjustedPressure[row][0] = adjustedPressure2D[row, 0];

                    batteryVoltage[row][0] = batteryVoltage2D[row, 0];
                    pitch[row][0] = pitch2D[row, 0];
                    roll[row][0] = roll2D[row, 0];
                    vbPercentGood[row][0] = vbPercentGood2D[row, 0];
                    horizontalSkew[row][0] = horizontalSkew2D[row, 0];
                    systemInWater[row][0] = systemInWater2D[row, 0];
                    instrumentPositionY[row][0] = z1;

                }

                #region Profile.VAL, .VALSTD, .CORR, .TA

                // Running maxima of the good-cell counts over all subsamples. They start at
                // double.MinValue, so the first row always replaces them. In good-cells mode they
                // set one common row width for every profile, so each profile variable keeps rows
                // of equal length.
                double maxCellsVadp = double.MinValue;
                double maxCellsAdoppler = double.MinValue;
                // The loop variable walks rows (subsamples), not columns. Columns 0 and 1 feed
                // maxCellsAdoppler and columns 2 and 3 feed maxCellsVadp. For rows (12, 15, 8, 9)
                // and (14, 10, 11, 7), the results are 15 and 11.
                for (int columnIndex = 0; columnIndex < numberOfGoodCells2D.GetLength(0); columnIndex++)
                {
                    if (numberOfGoodCells2D[columnIndex, 0] > maxCellsAdoppler)
                        maxCellsAdoppler = numberOfGoodCells2D[columnIndex, 0];
                    if (numberOfGoodCells2D[columnIndex, 1] > maxCellsAdoppler)
                        maxCellsAdoppler = numberOfGoodCells2D[columnIndex, 1];
                    if (numberOfGoodCells2D[columnIndex, 2] > maxCellsVadp)
                        maxCellsVadp = numberOfGoodCells2D[columnIndex, 2];
                    if (numberOfGoodCells2D[columnIndex, 3] > maxCellsVadp)
                        maxCellsVadp = numberOfGoodCells2D[columnIndex, 3];
                }
                // Subsample header arrays for the output. Int ping methods and counts are widened
                // to double because MLDouble holds doubles.
                var numberOfGoodCells = new double[flowSubsamples][];
                var pingMethod_0 = new double[flowSubsamples][];
                var blankingDistance_0 = new double[flowSubsamples][];
                var pulseLength_0 = new double[flowSubsamples][];
                var pulseSeparation_0 = new double[flowSubsamples][];
                var cellSize_0 = new double[flowSubsamples][];
                var pingMethod_1 = new double[flowSubsamples][];
                var blankingDistance_1 = new double[flowSubsamples][];
                var pulseLength_1 = new double[flowSubsamples][];
                var pulseSeparation_1 = new double[flowSubsamples][];
                var cellSize_1 = new double[flowSubsamples][];
                var pingMethod_2 = new double[flowSubsamples][];
                var blankingDistance_2 = new double[flowSubsamples][];
                var pulseLength_2 = new double[flowSubsamples][];
                var pulseSeparation_2 = new double[flowSubsamples][];
                var cellSize_2 = new double[flowSubsamples][];
                var pingMethod_3 = new double[flowSubsamples][];
                var blankingDistance_3 = new double[flowSubsamples][];
                var pulseLength_3 = new double[flowSubsamples][];
                var pulseSeparation_3 = new double[flowSubsamples][];
                var cellSize_3 = new double[flowSubsamples][];

                // Beam profiles. Beams 0 and 1 share one row width and beams 2 and 3 share
                // another; both widths are set per subsample in the loop below.
                var profile_0_vel = new double[flowSubsamples][];
                var profile_0_stdev = new double[flowSubsamples][];
                var profile_0_correlation = new double[flowSubsamples][];
                var profile_0_amplitude = new double[flowSubsamples][];
                var profile_1_vel = new double[flowSubsamples][];
                var profile_1_stdev = new double[flowSubsamples][];
                var profile_1_correlation = new double[flowSubsamples][];
                var profile_1_amplitude = new double[flowSubsamples][];
                var profile_2_vel = new double[flowSubsamples][];
                var profile_2_stdev = new double[flowSubsamples][];
                var profile_2_correlation = new double[flowSubsamples][];
                var profile_2_amplitude = new double[flowSubsamples][];
                var profile_3_vel = new double[flowSubsamples][];
                var profile_3_stdev = new double[flowSubsamples][];
                var profile_3_correlation = new double[flowSubsamples][];
                var profile_3_amplitude = new double[flowSubsamples][];

                // Velocities derived with the transformation matrix: X and Z from beams 0 and 1,
                // XL from beam 2 and XR from beam 3.
                var profile_x_vel = new double[flowSubsamples][];
                var profile_z_vel = new double[flowSubsamples][];
                var profile_xl_vel = new double[flowSubsamples][];
                var profile_xr_vel = new double[flowSubsamples][];

                // Distance of each exported cell along the beams, in ProfileDepthUnits. There is
                // one series for beams 0 and 1 (center) and one for beams 2 and 3 (skew).
                var profile_cell_location_center = new double[flowSubsamples][];
                var profile_cell_location_skew = new double[flowSubsamples][];

                // Copies each header value into a one-element row. The good-cell counts keep all
                // four columns.
                for (int row = 0; row < flowSubsamples; row++)
                {

                    numberOfGoodCells[row] = new double[4];
                    pingMethod_0[row] = new double[1];
                    blankingDistance_0[row] = new double[1];
                    pulseLength_0[row] = new double[1];
                    pulseSeparation_0[row] = new double[1];
                    cellSize_0[row] = new double[1];
                    pingMethod_1[row] = new double[1];
                    blankingDistance_1[row] = new double[1];
                    pulseLength_1[row] = new double[1];
                    pulseSeparation_1[row] = new double[1];
                    cellSize_1[row] = new double[1];
                    pingMethod_2[row] = new double[1];
                    blankingDistance_2[row] = new double[1];
                    pulseLength_2[row] = new double[1];
                    pulseSeparation_2[row] = new double[1];
                    cellSize_2[row] = new double[1];
                    pingMethod_3[row] = new double[1];
                    blankingDistance_3[row] = new double[1];
                    pulseLength_3[row] = new double[1];
                    pulseSeparation_3[row] = new double[1];
                    cellSize_3[row] = new double[1];

                    // Good-cell counts are widened to double here, four per subsample.
                    numberOfGoodCells[row][0] = numberOfGoodCells2D[row, 0];
                    numberOfGoodCells[row][1] = numberOfGoodCells2D[row, 1];
                    numberOfGoodCells[row][2] = numberOfGoodCells2D[row, 2];
                    numberOfGoodCells[row][3] = numberOfGoodCells2D[row, 3];
                    pingMethod_0[row][0] = pingMethod2D_0[row, 0];
                    blankingDistance_0[row][0] = blankingDistance2D_0[row, 0];
                    pulseLength_0[row][0] = pulseLength2D_0[row, 0];
                    pulseSeparation_0[row][0] = pulseSeparation2D_0[row, 0];
                    cellSize_0[row][0] = cellSize2D_0[row, 0];
                    pingMethod_1[row][0] = pingMethod2D_1[row, 0];
                    blankingDistance_1[row][0] = blankingDistance2D_1[row, 0];
                    pulseLength_1[row][0] = pulseLength2D_1[row, 0];
                    pulseSeparation_1[row][0] = pulseSeparation2D_1[row, 0];
                    cellSize_1[row][0] = cellSize2D_1[row, 0];
                    pingMethod_2[row][0] = pingMethod2D_2[row, 0];
                    blankingDistance_2[row][0] = blankingDistance2D_2[row, 0];
                    pulseLength_2[row][0] = pulseLength2D_2[row, 0];
                    pulseSeparation_2[row][0] = pulseSeparation2D_2[row, 0];
                    cellSize_2[row][0] = cellSize2D_2[row, 0];
                    pingMethod_3[row][0] = pingMethod2D_3[row, 0];
                    blankingDistance_3[row][0] = blankingDistance2D_3[row, 0];
                    pulseLength_3[row][0] = pulseLength2D_3[row, 0];
                    pulseSeparation_3[row][0] = pulseSeparation2D_3[row, 0];
                    cellSize_3[row][0] = cellSize2D_3[row, 0];

                }
                // Row width for the profile arrays, reassigned for each subsample and each beam
                // pair below. The blank, length and maxCell variables are scratch values reused
                // across iterations.
                int samples = 100;
                double blank0;
                double pl0;
                double blank2;
                double pl2;
                int maxCell;

                // One pass per subsample builds both beam pairs. Each pass reads this row's
                // profiles for all four beams from the subsample table.
                for (int rowIndex = 0; rowIndex < flowSubsamples; rowIndex ++)
                {
                    #region Beam 0
                    
                    // The reset is needed because the beam 2 block below sets samples to 80.
                    // Without it, every subsample after the first would give beams 0 and 1 only 80
                    // cells.
                    samples = 100;

                    // All four flags are set, and the same array is reused for every beam. Below,
                    // FieldValues[0] to [3] are read as velocity, velocity standard deviation,
                    // correlation and amplitude for each cell.
                    var profile0Filter = new[] { true, true, true, true};
                    var beam0 = new ProfileDataPerBeam(currentTable, rowIndex, 0, profile0Filter);
                    var beam1 = new ProfileDataPerBeam(currentTable, rowIndex, 1, profile0Filter);
                    // Only cells that both beams have are exported. With CellCount 30 and 28,
                    // columns 0 to 27 get data and the rest of the row is NaN.
                    int beam01CellCount = Math.Min(beam0.CellCount, beam1.CellCount);
                    
                    // In good-cells mode, the row width becomes the largest count seen in columns
                    // 0 or 1 over the whole file, instead of 100. Outside that mode the width
                    // stays 100, and stored cells past 100 are not exported.
                    if (exportGoodCellsOnly)
                    {
                        samples = (int) maxCellsAdoppler;
                    }

                    // Every array of this beam pair gets the same width for this row, so each
                    // matrix stays rectangular across subsamples.
                    profile_1_vel[rowIndex] = new double[samples];
                    profile_1_stdev[rowIndex] = new double[samples];
                    profile_1_correlation[rowIndex] = new double[samples];
                    profile_1_amplitude[rowIndex] = new double[samples];

                    profile_0_vel[rowIndex] = new double[samples];
                    profile_0_stdev[rowIndex] = new double[samples];
                    profile_0_correlation[rowIndex] = new double[samples];
                    profile_0_amplitude[rowIndex] = new double[samples];

                    profile_x_vel[rowIndex] = new double[samples];
                    profile_z_vel[rowIndex] = new double[samples];
                    
                    profile_cell_location_center[rowIndex] = new double[samples];

                    for (int column = 0; column < samples; column++)
                    {
                        // maxCell is this row's cutoff. In good-cells mode it is the smaller
                        // good-cell count of beams 0 and 1; otherwise it is the smaller stored
                        // cell count. Columns at or past it are filled with NaN. For counts 12 and
                        // 15 with width 15, columns 12 to 14 are NaN.
                        if (exportGoodCellsOnly)
                        {
                            maxCell = Math.Min(numberOfGoodCells2D[rowIndex, 0],
                                               numberOfGoodCells2D[rowIndex, 1]);
                        } else
                        {
                            maxCell = beam01CellCount;
                        }

                        if (column < maxCell)
                        {
                            // Velocity and its standard deviation are converted from the base unit
                            // to VelocityUnits; correlation and amplitude are copied without
                            // conversion.
                            profile_0_vel[rowIndex][column] = VelocityUnits.ConvertFromBaseUnit(
                                beam0.FieldValues[0][column]);
                            profile_0_stdev[rowIndex][column] =
                                VelocityUnits.ConvertFromBaseUnit(beam0.FieldValues[1][column]);
                            profile_0_correlation[rowIndex][column] = beam0.FieldValues[2][column];
                            profile_0_amplitude[rowIndex][column] = beam0.FieldValues[3][column];

                            profile_1_vel[rowIndex][column] =
                                VelocityUnits.ConvertFromBaseUnit(beam1.FieldValues[0][column]);
                            profile_1_stdev[rowIndex][column] =
                                VelocityUnits.ConvertFromBaseUnit(beam1.FieldValues[1][column]);
                            profile_1_correlation[rowIndex][column] = beam1.FieldValues[2][column];
                            profile_1_amplitude[rowIndex][column] = beam1.FieldValues[3][column];

                            // The larger blanking distance and the larger cell size of headers 0
                            // and 1 define the cell grid shared by both beams.
                            blank0 = Math.Max(blankingDistance2D_0[rowIndex, 0], blankingDistance2D_1[rowIndex, 0]);
                            pl0 = Math.Max(cellSize2D_0[rowIndex, 0], cellSize2D_1[rowIndex, 0]);

                            // Cell n lies at blank + size + n·size. With blank 200 and size 100
                            // (millimeters), cells 0, 1 and 2 sit at 300, 400 and 500. The same
                            // formula fills padded NaN cells, so the location row covers the full
                            // width.
                            profile_cell_location_center[rowIndex][column] = blank0 + pl0 + column * pl0;

                            // X and Z are set to NaN when both beam velocities are missing for
                            // this cell.
                            if (double.IsNaN(profile_0_vel[rowIndex][column]) && double.IsNaN(profile_1_vel[rowIndex][column]))
                            {
                                profile_x_vel[rowIndex][column] = double.NaN;
                                profile_z_vel[rowIndex][column] = double.NaN;
                            } else
                            {
                                // X and Z are the first two rows of the transformation matrix
                                // applied to the beam 0 and beam 1 velocities, which are already
                                // in VelocityUnits.
                                profile_x_vel[rowIndex][column] = (TransformationMatrix[0, 0] * profile_0_vel[rowIndex][column]) + (TransformationMatrix[0, 1] * profile_1_vel[rowIndex][column]);
                                profile_z_vel[rowIndex][column] = (TransformationMatrix[1, 0] * profile_0_vel[rowIndex][column]) + (TransformationMatrix[1, 1] * profile_1_vel[rowIndex][column]);
                            }
                            
                        }
                        else
                        {
                            // Cells past the cutoff hold NaN in every beam series and derived
                            // series; only the location gets a number.
                            profile_0_vel[rowIndex][column] = double.NaN;
                            profile_0_stdev[rowIndex][column] = double.NaN;
                            profile_0_correlation[rowIndex][column] = double.NaN;
                            profile_0_amplitude[rowIndex][column] = double.NaN;

                            profile_1_vel[rowIndex][column] = double.NaN;
                            profile_1_stdev[rowIndex][column] = double.NaN;
                            profile_1_correlation[rowIndex][column] = double.NaN;
                            profile_1_amplitude[rowIndex][column] = double.NaN;

                            profile_x_vel[rowIndex][column] = double.NaN;
                            profile_z_vel[rowIndex][column] = double.NaN;

                            blank0 = Math.Max(blankingDistance2D_0[rowIndex, 0], blankingDistance2D_1[rowIndex, 0]);
                            pl0 = Math.Max(cellSize2D_0[rowIndex, 0], cellSize2D_1[rowIndex, 0]);

                            profile_cell_location_center[rowIndex][column] = blank0 + pl0 + column * pl0;
                        }
                    }

                    #endregion
                    #region Beam 2

                    // Beams 2 and 3 default to 80 cells per row instead of 100.
                    samples = 80;

                    
                    var beam2 = new ProfileDataPerBeam(currentTable, rowIndex, 2, profile0Filter);
                    var beam3 = new ProfileDataPerBeam(currentTable, rowIndex, 3, profile0Filter);
                    int beam23CellCount = Math.Min(beam2.CellCount, beam3.CellCount);
                    
                    // In good-cells mode, beams 2 and 3 use the largest count from columns 2 or 3
                    // across all subsamples.
                    if (exportGoodCellsOnly)
                        samples = (int) maxCellsVadp;

                    profile_2_vel[rowIndex] = new double[samples];
                    profile_2_stdev[rowIndex] = new double[samples];
                    profile_2_correlation[rowIndex] = new double[samples];
                    profile_2_amplitude[rowIndex] = new double[samples];

                    profile_3_vel[rowIndex] = new double[samples];
                    profile_3_stdev[rowIndex] = new double[samples];
                    profile_3_correlation[rowIndex] = new double[samples];
                    profile_3_amplitude[rowIndex] = new double[samples];

                    profile_xl_vel[rowIndex] = new double[samples];
                    profile_xr_vel[rowIndex] = new double[samples];

                    profile_cell_location_skew[rowIndex] = new double[samples];

                    for (int column = 0; column < samples; column++)
                    {
                        if (exportGoodCellsOnly)
                        {
                            // Cutoff for beams 2 and 3. It is chosen the same way as for beams 0
                            // and 1, but from good-cell columns 2 and 3 or from the smaller of the
                            // two stored cell counts.
                            maxCell = Math.Min(numberOfGoodCells2D[rowIndex, 2],
                                               numberOfGoodCells2D[rowIndex, 3]);
                        } else
                        {
                            maxCell = beam23CellCount;
                        }
                        
                        if (column < maxCell )
                        {
                            profile_2_vel[rowIndex][column] =
                                VelocityUnits.ConvertFromBaseUnit(beam2.FieldValues[0][column]);
                            profile_2_stdev[rowIndex][column] =
                                VelocityUnits.ConvertFromBaseUnit(beam2.FieldValues[1][column]);
                            profile_2_correlation[rowIndex][column] = beam2.FieldValues[2][column];
                            profile_2_amplitude[rowIndex][column] = beam2.FieldValues[3][column];

                            profile_3_vel[rowIndex][column] =
                                VelocityUnits.ConvertFromBaseUnit(beam3.FieldValues[0][column]);
                            profile_3_stdev[rowIndex][column] =
                                VelocityUnits.ConvertFromBaseUnit(beam3.FieldValues[1][column]);
                            profile_3_correlation[rowIndex][column] = beam3.FieldValues[2][column];
                            profile_3_amplitude[rowIndex][column] = beam3.FieldValues[3][column];

                            // Headers 2 and 3 set the skew cell grid, using the larger blanking
                            // distance and the larger cell size of the two.
                            blank2 = Math.Max(blankingDistance2D_2[rowIndex, 0], blankingDistance2D_3[rowIndex, 0]);
                            pl2 = Math.Max(cellSize2D_2[rowIndex, 0], cellSize2D_3[rowIndex, 0]);

                            profile_cell_location_skew[rowIndex][column] = blank2 + pl2 + column*pl2;
                            if (double.IsNaN(profile_2_vel[rowIndex][column]) && double.IsNaN(profile_3_vel[rowIndex][column]))
                            {
                                profile_xl_vel[rowIndex][column] = double.NaN;
                                profile_xr_vel[rowIndex][column] = double.NaN;
                            } else
                            {

                                // Each skew beam is scaled separately by its own diagonal entry of
                                // the matrix, which already includes the reverse-flow sign. Beam 2
                                // gives XL and beam 3 gives XR.
                                profile_xl_vel[rowIndex][column] = TransformationMatrix[2, 2] * profile_2_vel[rowIndex][column];
                                profile_xr_vel[rowIndex][column] = TransformationMatrix[3, 3] * profile_3_vel[rowIndex][column];

                            }
                            
                        }
                        else
                        {
                            profile_2_vel[rowIndex][column] = double.NaN;
                            profile_2_stdev[rowIndex][column] = double.NaN;
                            profile_2_correlation[rowIndex][column] = double.NaN;
                            profile_2_amplitude[rowIndex][column] = double.NaN;

                            profile_3_vel[rowIndex][column] = double.NaN;
                            profile_3_stdev[rowIndex][column] = double.NaN;
                            profile_3_correlation[rowIndex][column] = double.NaN;
                            profile_3_amplitude[rowIndex][column] = double.NaN;

                            profile_xl_vel[rowIndex][column] = double.NaN;
                            profile_xr_vel[rowIndex][column] = double.NaN;

                            blank2 = Math.Max(blankingDistance2D_2[rowIndex, 0], blankingDistance2D_3[rowIndex, 0]);
                            pl2 = Math.Max(cellSize2D_2[rowIndex, 0], cellSize2D_3[rowIndex, 0]);

                            profile_cell_location_skew[rowIndex][column] = blank2 + pl2 + column*pl2;

                        }
                    }

                    #endregion
                }
                #endregion

                // Each jagged array becomes one named double matrix, with one row per sample or
                // subsample. The variable names use underscores and in places differ from the
                // table field names, for example FlowData_AMP for Amp and
                // FlowData_CorrelationScore for CorScore.
                MLDouble sampleNumber_for = new MLDouble("FlowData_SampleNumber", sampleNumber);
                MLDouble sampleTime_for = new MLDouble("FlowData_SampleTime", sampleTime);
                MLDouble depth_for = new MLDouble("FlowData_Depth", depth);
                MLDouble stage_for = new MLDouble("FlowData_Stage", stage);
                MLDouble area_for = new MLDouble("FlowData_Area", area);
                MLDouble flow_for = new MLDouble("FlowData_Flow", flow);
                MLDouble meanVelocity_for = new MLDouble("FlowData_Vel_Mean",
                                                         meanVelocity);
                MLDouble totalVolume_for = new MLDouble("FlowData_Volume_Total",
                                                        totalVolume);
                MLDouble positiveVolume_for = new MLDouble(
                    "FlowData_Volume_Positive", positiveVolume);
                MLDouble negativeVolume_for = new MLDouble(
                    "FlowData_Volume_Negative", negativeVolume);
                MLDouble velocity_for = new MLDouble("FlowData_Vel", velocity);
                MLDouble velocityXYZ_for = new MLDouble("FlowData_VelXYZ",
                                                        velocityXYZ);
                MLDouble velocityObs_for = new MLDouble("FlowData_VelOBS",
                                                        velocityObs);
                MLDouble velocityStd_for = new MLDouble("FlowData_VelStd",
                                                        velocityStd);
                MLDouble correlationScore_for = new MLDouble(
                    "FlowData_CorrelationScore", correlationScore);
                MLDouble amplitude_for = new MLDouble("FlowData_AMP", amplitude);
                MLDouble signalToNoise_for = new MLDouble("FlowData_SNR",
                                                          signalToNoise);
                MLDouble noiseLevel_for = new MLDouble("FlowData_NoiseLevel",
                                                       noiseLevel);
                MLDouble range_for = new MLDouble("FlowData_Range", range);
                MLDouble waterTemp_for = new MLDouble("FlowData_Temp",
                                                      waterTemp);
                MLDouble soundSpeed_for = new MLDouble("FlowData_SoundSpeed",
                                                       soundSpeed);
                MLDouble pressure_for = new MLDouble("FlowData_Pressure",
                                                     pressure);
                MLDouble pressOffsetAdjust_for = new MLDouble("FlowData_PressOffsetAdjust", pressOffsetAdjust);
                MLDouble adjustedPressure_for = new MLDouble("FlowData_AdjustedPressure", adjustedPressure);
                MLDouble batteryVoltage_for = new MLDouble("FlowData_Batt",
                                                           batteryVoltage);
                MLDouble pitch_for = new MLDouble("FlowData_Pitch", pitch);
                MLDouble roll_for = new MLDouble("FlowData_Roll", roll);
                MLDouble vbPercentGood_for = new MLDouble(
                    "FlowData_VbPercentGood", vbPercentGood);
                MLDouble horizontalSkew_for = new MLDouble(
                    "FlowData_HorizontalSkew", horizontalSkew);
                MLDouble systemInWater_for = new MLDouble(
                    "FlowData_SystemInWater", systemInWater);
                // Written from z1, the converted instrument Z position, under the name
                // FlowData_InstrumentHeight.
                MLDouble iqInstrumentPositionY_for = new MLDouble("FlowData_InstrumentHeight", instrumentPositionY);

                // FlowSubData variables have one row per subsample. NumberOfGoodCells keeps four
                // columns; each header value has one.
                MLDouble numberOfGoodCells_for = new MLDouble(
                    "FlowSubData_NumberOfGoodCells", numberOfGoodCells);
                MLDouble pingMethod_0_for = new MLDouble(
                    "FlowSubData_PrfHeader_0_PingMethod", pingMethod_0);
                MLDouble blankingDistance_0_for = new MLDouble(
                    "FlowSubData_PrfHeader_0_BlankingDistance", blankingDistance_0);
                MLDouble pulseLength_0_for = new MLDouble(
                    "FlowSubData_PrfHeader_0_PulseLength", pulseLength_0);
                MLDouble pulseSeparation_0_for = new MLDouble(
                    "FlowSubData_PrfHeader_0_PulseSeparation", pulseSeparation_0);
                MLDouble cellSize_0_for = new MLDouble(
                    "FlowSubData_PrfHeader_0_CellSize", cellSize_0);
                MLDouble pingMethod_1_for = new MLDouble(
                    "FlowSubData_PrfHeader_1_PingMethod", pingMethod_1);
                MLDouble blankingDistance_1_for = new MLDouble(
                    "FlowSubData_PrfHeader_1_BlankingDistance", blankingDistance_1);
                MLDouble pulseLength_1_for = new MLDouble(
                    "FlowSubData_PrfHeader_1_PulseLength", pulseLength_1);
                MLDouble pulseSeparation_1_for = new MLDouble(
                    "FlowSubData_PrfHeader_1_PulseSeparation", pulseSeparation_1);
                MLDouble cellSize_1_for = new MLDouble(
                    "FlowSubData_PrfHeader_1_CellSize", cellSize_1);
                MLDouble pingMethod_2_for = new MLDouble(
                    "FlowSubData_PrfHeader_2_PingMethod", pingMethod_2);
                MLDouble blankingDistance_2_for = new MLDouble(
                    "FlowSubData_PrfHeader_2_BlankingDistance", blankingDistance_2);
                MLDouble pulseLength_2_for = new MLDouble(
                    "FlowSubData_PrfHeader_2_PulseLength", pulseLength_2);
                MLDouble pulseSeparation_2_for = new MLDouble(
                    "FlowSubData_PrfHeader_2_PulseSeparation", pulseSeparation_2);
                MLDouble cellSize_2_for = new MLDouble(
                    "FlowSubData_PrfHeader_2_CellSize", cellSize_2);
                MLDouble pingMethod_3_for = new MLDouble(
                    "FlowSubData_PrfHeader_3_PingMethod", pingMethod_3);
                MLDouble blankingDistance_3_for = new MLDouble(
                    "FlowSubData_PrfHeader_3_BlankingDistance", blankingDistance_3);
                MLDouble pulseLength_3_for = new MLDouble(
                    "FlowSubData_PrfHeader_3_PulseLength", pulseLength_3);
                MLDouble pulseSeparation_3_for = new MLDouble(
                    "FlowSubData_PrfHeader_3_PulseSeparation", pulseSeparation_3);
                MLDouble cellSize_3_for = new MLDouble(
                    "FlowSubData_PrfHeader_3_CellSize", cellSize_3);

                // Profile variables have one row per subsample and one column per exported cell.
                // Outside good-cells mode they are 100 wide for beams 0 and 1 and 80 wide for
                // beams 2 and 3.
                MLDouble profile_0_vel_for = new MLDouble(
                    "Profile_0_Vel", profile_0_vel);
                MLDouble profile_0_stdev_for = new MLDouble(
                    "Profile_0_VelStd", profile_0_stdev);
                MLDouble profile_0_correlation_for = new MLDouble(
                    "Profile_0_Correlation", profile_0_correlation);
                MLDouble profile_0_amplitude_for = new MLDouble(
                    "Profile_0_Amp", profile_0_amplitude);
                MLDouble profile_1_vel_for = new MLDouble(
                    "Profile_1_Vel", profile_1_vel);
                MLDouble profile_1_stdev_for = new MLDouble(
                    "Profile_1_VelStd", profile_1_stdev);
                MLDouble profile_1_correlation_for = new MLDouble(
                    "Profile_1_Correlation", profile_1_correlation);
                MLDouble profile_1_amplitude_for = new MLDouble(
                    "Profile_1_Amp", profile_1_amplitude);
                MLDouble profile_2_vel_for = new MLDouble(
                    "Profile_2_Vel", profile_2_vel);
                MLDouble profile_2_stdev_for = new MLDouble(
                    "Profile_2_VelStd", profile_2_stdev);
                MLDouble profile_2_correlation_for = new MLDouble(
                    "Profile_2_Correlation", profile_2_correlation);
                MLDouble profile_2_amplitude_for = new MLDouble(
                    "Profile_2_Amp", profile_2_amplitude);
                MLDouble profile_3_vel_for = new MLDouble(
                    "Profile_3_Vel", profile_3_vel);
                MLDouble profile_3_stdev_for = new MLDouble(
                    "Profile_3_VelStd", profile_3_stdev);
                MLDouble profile_3_correlation_for = new MLDouble(
                    "Profile_3_Correlation", profile_3_correlation);
                MLDouble profile_3_amplitude_for = new MLDouble(
                    "Profile_3_Amp", profile_3_amplitude);

                // The derived X and Z series share the width of beams 0 and 1; XL and XR share the
                // width of beams 2 and 3.
                MLDouble profile_x_vel_for = new MLDouble(
                    "Profile_X_Vel", profile_x_vel);
                MLDouble profile_z_vel_for = new MLDouble(
                    "Profile_Z_Vel", profile_z_vel);
                MLDouble profile_xl_vel_for = new MLDouble(
                    "Profile_XL_Vel", profile_xl_vel);
                MLDouble profile_xr_vel_for = new MLDouble(
                    "Profile_XR_Vel", profile_xr_vel);

                MLDouble profile_cell_location_center_for = new MLDouble(
                    "Profile_Cell_Location_Center", profile_cell_location_center);
                MLDouble profile_cell_location_skew_for = new MLDouble(
                    "Profile_Cell_Location_Skew", profile_cell_location_skew);

                // Add the ML data types to the array which will
                // be passed to the Matlab export writer
                mlArrayList.Add(sampleNumber_for);
                mlArrayList.Add(sampleTime_for);
                mlArrayList.Add(depth_for);
                mlArrayList.Add(stage_for);
                mlArrayList.Add(area_for);
                mlArrayList.Add(flow_for);
                mlArrayList.Add(meanVelocity_for);
                mlArrayList.Add(totalVolume_for);
                mlArrayList.Add(positiveVolume_for);
                mlArrayList.Add(negativeVolume_for);
                mlArrayList.Add(velocity_for);
                mlArrayList.Add(velocityXYZ_for);
                mlArrayList.Add(velocityObs_for);
                mlArrayList.Add(velocityStd_for);
                mlArrayList.Add(correlationScore_for);
                mlArrayList.Add(amplitude_for);
                mlArrayList.Add(signalToNoise_for);
                mlArrayList.Add(noiseLevel_for);
                mlArrayList.Add(range_for);
                mlArrayList.Add(waterTemp_for);
                mlArrayList.Add(soundSpeed_for);
                mlArrayList.Add(pressure_for);
                mlArrayList.Add(pressOffsetAdjust_for);
                mlArrayList.Add(adjustedPressure_for);
                mlArrayList.Add(batteryVoltage_for);
                mlArrayList.Add(pitch_for);
                mlArrayList.Add(roll_for);
                mlArrayList.Add(vbPercentGood_for);
                mlArrayList.Add(horizontalSkew_for);
                mlArrayList.Add(systemInWater_for);
                mlArrayList.Add(iqInstrumentPositionY_for);

                mlArrayList.Add(numberOfGoodCells_for);
                mlArrayList.Add(pingMethod_0_for);
                mlArrayList.Add(blankingDistance_0_for);
                mlArrayList.Add(pulseLength_0_for);
                mlArrayList.Add(pulseSeparation_0_for);
                mlArrayList.Add(cellSize_0_for);
                mlArrayList.Add(pingMethod_1_for);
                mlArrayList.Add(blankingDistance_1_for);
                mlArrayList.Add(pulseLength_1_for);
                mlArrayList.Add(pulseSeparation_1_for);
                mlArrayList.Add(cellSize_1_for);
                mlArrayList.Add(pingMethod_2_for);
                mlArrayList.Add(blankingDistance_2_for);
                mlArrayList.Add(pulseLength_2_for);
                mlArrayList.Add(pulseSeparation_2_for);
                mlArrayList.Add(cellSize_2_for);
                mlArrayList.Add(pingMethod_3_for);
                mlArrayList.Add(blankingDistance_3_for);
                mlArrayList.Add(pulseLength_3_for);
                mlArrayList.Add(pulseSeparation_3_for);
                mlArrayList.Add(cellSize_3_for);

                mlArrayList.Add(profile_0_vel_for);
                mlArrayList.Add(profile_0_stdev_for);
                mlArrayList.Add(profile_0_correlation_for);
                mlArrayList.Add(profile_0_amplitude_for);
                mlArrayList.Add(profile_1_vel_for);
                mlArrayList.Add(profile_1_stdev_for);
                mlArrayList.Add(profile_1_correlation_for);
                mlArrayList.Add(profile_1_amplitude_for);
                mlArrayList.Add(profile_2_vel_for);
                mlArrayList.Add(profile_2_stdev_for);
                mlArrayList.Add(profile_2_correlation_for);
                mlArrayList.Add(profile_2_amplitude_for);
                mlArrayList.Add(profile_3_vel_for);
                mlArrayList.Add(profile_3_stdev_for);
                mlArrayList.Add(profile_3_correlation_for);
                mlArrayList.Add(profile_3_amplitude_for);

                mlArrayList.Add(profile_x_vel_for);
                mlArrayList.Add(profile_z_vel_for);
                mlArrayList.Add(profile_xl_vel_for);
                mlArrayList.Add(profile_xr_vel_for);

                mlArrayList.Add(profile_cell_location_center_for);
                mlArrayList.Add(profile_cell_location_skew_for);

                // Add the units and setup
                mlArrayList.Add(unitsStructure);
                // System_IqState is added only when the file holds an iqState structure; the
                // units, ID and setup structures are always added.
                if (iqStateMatlabStructure != null)
                    mlArrayList.Add(iqStateMatlabStructure);
                mlArrayList.Add(systemId);
                mlArrayList.Add(iqSetup);

                // Write out the data file
                new MatFileWriter(Path.ChangeExtension(filePath, "mat"), mlArrayList, false);
            }
            catch (Exception exception)
            {
                // Throw a custom exception so the UI can display
                // something more meaningful
                throw new NonfatalApplicationException("MATLAB EXPORT: " + exception.Message);
            }
            finally
            {
                // Runs whether or not the export succeeded. The first session was closed in the
                // validation block; this closes the second.
                dataSession2.Close();
            }
        }

        /// <summary>
        /// Reads a field for every sample in the table, starting at sample 0.
        /// </summary>
        internal static object GetTableFieldData<T>(YdfTable table, string fieldName, int elementCount, string units, T badValue)
        {
            return GetTableFieldData<T>(table, fieldName, 0, table.SampleCount, elementCount, units, badValue);
        }

        /// <summary>
        /// Reads elementCount values per sample for sampleCount samples, starting at
        /// startSampleIndex, converted to the given units string. The result is returned as an
        /// object that callers cast to T[,]. Returns null when the table gives no accessor for the
        /// field, and throws IOException when the array read fails.
        /// </summary>
        internal static object GetTableFieldData<T>(YdfTable table, string fieldName, uint startSampleIndex, uint sampleCount, int elementCount, string units, T badValue)
        {
            byte type;

            // Only double, int, long and DateTime are supported. T selects the FastArray element
            // type, and any other type throws NotSupportedException before the table is touched.
            if (typeof(T) == typeof(double))
                type = (byte) FastArrayType.FAT_DOUBLE;
            else if (typeof(T) == typeof(int))
                type = (byte) FastArrayType.FAT_INT;
            else if (typeof(T) == typeof(long))
                type = (byte) FastArrayType.FAT_LONGINT;
            else if (typeof(T) == typeof(DateTime))
                type = (byte) FastArrayType.FAT_TIME;
            else
                throw new NotSupportedException();

            YdfFastAccessor accessor;

            // Only accessor creation is serialised; the array read below runs outside the lock.
            lock (SyncRoot)
            {
                accessor = table.GetAccessor(fieldName, -1, units, type);
            }

            // A null accessor is passed on to the caller as a null result; Export tests for this
            // only on VelOBS and SoundSpeed.
            if (accessor == null) return null;

            var data = new FastArray();
            // Sized sampleCount by elementCount, with the accessor's target bad value as the bad
            // value.
            data.Init(sampleCount, (uint) (elementCount == 0 ? 0 : elementCount), 0, type, accessor.TargetBadValue);

            // A failed read is reported with the localized field-not-found text followed by the
            // field name.
            if (!table.GetArray(accessor, startSampleIndex, sampleCount, data))
                throw new IOException(Lang.Exceptions_Fieldnotfound + " " + fieldName + ".");

            // For doubles whose array bad value is 0.0, the caller's bad value is replaced by
            // default(double), so ToSafeArray receives 0.0 rather than NaN, which every double
            // read in Export passes.
            if (typeof(T) == typeof(double))
            {
                if (0.0 == (Double) data.BadValue)
                    badValue = default(T);
            }

            // The FastArray is converted with the chosen bad value and returned as object.
            return data.ToSafeArray(badValue);
        }

        /// <summary>
        /// Builds a 4x4 matrix that turns the beam 0 and 1 velocities into X and Z and scales beams
        /// 2 and 3, with reverseFlow (1 or -1) folded in. All entries not set below stay 0.
        /// </summary>
        internal static double[,] GetTransformationMatrix(YdfDataSession c3Session, double reverseFlow)
        {
            // Beam geometry is read from the Info structure in radians, so the trigonometry needs
            // no further conversion.
            var Info = c3Session.SensorInfo.get_Structures("Info");

            double beam0EleSin = Math.Sin((double)Info.Get("beamInfo[0].beamElevation", "rad", (byte)FastArrayType.FAT_DOUBLE));
            double beam0EleCos = Math.Cos((double)Info.Get("beamInfo[0].beamElevation", "rad", (byte)FastArrayType.FAT_DOUBLE));
            // The Azi variables hold the cosine of the azimuth, not the angle, and the formulas
            // below use them as cosines.
            double beam0Azi = Math.Cos((double)Info.Get("beamInfo[0].beamAzimuth", "rad", (byte)FastArrayType.FAT_DOUBLE));

            double beam1EleSin = Math.Sin((double)Info.Get("beamInfo[1].beamElevation", "rad", (byte)FastArrayType.FAT_DOUBLE));
            double beam1EleCos = Math.Cos((double)Info.Get("beamInfo[1].beamElevation", "rad", (byte)FastArrayType.FAT_DOUBLE));
            double beam1Azi = Math.Cos((double)Info.Get("beamInfo[1].beamAzimuth", "rad", (byte)FastArrayType.FAT_DOUBLE));

            // Up to the reverseFlow factor, xzDenom is the determinant of the 2x2 matrix whose
            // rows are (sin elev·cos azi, cos elev) for beams 0 and 1; yzDenom is the negative of
            // that determinant. When both beams have the same geometry the determinant is 0, and
            // the coefficients become infinite or NaN.
            double xzDenom = reverseFlow * ((beam0EleSin * beam0Azi * beam1EleCos) - (beam1EleSin * beam1Azi * beam0EleCos));
            double yzDenom = (beam0EleCos * beam1EleSin * beam1Azi) - (beam1EleCos * beam0EleSin * beam0Azi);

            var DC = new double[4, 4];

            // Rows 0 and 1 are the inverse of that 2x2 matrix, with row 0 also multiplied by
            // reverseFlow. Example: beam 0 at elevation 0 and beam 1 at 90°, both azimuth cosines
            // 1, give X equal to the beam 1 velocity and Z equal to the beam 0 velocity when
            // reverseFlow is 1.
            DC[0, 0] = beam1EleCos / xzDenom;
            DC[0, 1] = -beam0EleCos / xzDenom;
            DC[1, 0] = (beam1EleSin * beam1Azi) / yzDenom;
            DC[1, 1] = -(beam0EleSin * beam0Azi) / yzDenom;

            // Beams 2 and 3 get only a diagonal factor, reverseFlow / (sin elev · cos azi). With
            // elevation 30° and azimuth 0 that is 1 / 0.5 = 2, or -2 when reverseFlow is -1.
            for (int i = 2; i < 4; i++)
            {
                DC[i, i] = (reverseFlow * 1) /
                          (Math.Sin(
                              (double) Info.Get(
                                  "beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].beamElevation", "rad", (byte)FastArrayType.FAT_DOUBLE)) *
                           (Math.Cos(
                               (double) Info.Get(
                                   "beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) +
                                   "].beamAzimuth", "rad", (byte)FastArrayType.FAT_DOUBLE))));
            }
            return DC;
        }

        /// <summary>
        /// Copies the decoded device state into a 1x1 System_IqState structure, one scalar or one
        /// string per field.
        /// </summary>
        internal static MLStructure GetIQStateMatlabStucture(IqState iqState)
        {
            var iqStateStructure = new MLStructure("System_IqState", new[] { 1, 1 });
            iqStateStructure["flowSampleNumber"] = new MLDouble("", new double[] { iqState.FlowSampleNumber }, 1);
            // Dates are written with ToShortDateString, so only the date part reaches the file, in
            // the current culture's format.
            iqStateStructure["flowSampleTime"] = new MLChar("", iqState.FlowSampleTime.ToShortDateString());
            iqStateStructure["flowSampleDuration"] = new MLDouble("", new double[] { iqState.FlowSampleDuration }, 1);
            iqStateStructure["flowSampleInterval"] = new MLDouble("", new double[] { iqState.FlowSampleInterval }, 1);
            iqStateStructure["flow"] = new MLDouble("", new double[] { iqState.FlowRate }, 1);
            iqStateStructure["volumeTotal"] = new MLDouble("", new double[] { iqState.VolumeTotal }, 1);
            iqStateStructure["volumePositive"] = new MLDouble("", new double[] { iqState.VolumePositive }, 1);
            iqStateStructure["volumeNegative"] = new MLDouble("", new double[] { iqState.VolumeNegative }, 1);
            iqStateStructure["bestFilteredM"] = new MLDouble("", new double[] { iqState.BestPowerLawExponent }, 1);
            iqStateStructure["pressureOffsetAdjust"] = new MLDouble("", new double[] { iqState.PressureAdjustValue }, 1);
            // The filtered fit coefficients and skew adjustments are written as 0 rather than read
            // from the state.
            iqStateStructure["horizFitCoeffFilt[0]"] = new MLDouble("", new double[] { 0 }, 1);
            iqStateStructure["horizFitCoeffFilt[1]"] = new MLDouble("", new double[] { 0 }, 1);
            iqStateStructure["horizFitCoeffFilt[2]"] = new MLDouble("", new double[] { 0 }, 1);
            iqStateStructure["lastPressAdjust"] = new MLChar("", iqState.LastPressAdjustTime.ToShortDateString());
            iqStateStructure["skewAdjustFilt[0]"] = new MLDouble("", new double[] { 0 }, 1);
            iqStateStructure["skewAdjustFilt[1]"] = new MLDouble("", new double[] { 0 }, 1);
            iqStateStructure["iqBoxVersion"] = new MLDouble("", new double[] { iqState.IqBoxVersion }, 1);
            iqStateStructure["iqBoxFlags"] = new MLDouble("", new double[] { iqState.IqBoxFlags }, 1);
            iqStateStructure["overPressureState"] = new MLDouble("", new double[] { iqState.OverPressureState }, 1);
            return iqStateStructure;
        }

        /// <summary>
        /// Identity strings for System_Id. InstrumentSubType and InstrumentFamilyFriendlyName both
        /// come from InstrumentName.
        /// </summary>
        internal static MLStructure GetSystemIdMatlabStructure(DeviceConfiguration DeviceConfiguration)
        {
            var systemId = new MLStructure("System_Id", new[] { 1, 1 });
            // The instrument type and family are constant strings.
            systemId["InstrumentType"] = new MLChar("", "IQ");
            systemId["InstrumentVersion"] = new MLChar("", DeviceConfiguration.FirmwareVersion);
            systemId["SerialNumber"] = new MLChar("", DeviceConfiguration.SerialNumber);
            systemId["InstrumentSubType"] = new MLChar("",
                                                       DeviceConfiguration.InstrumentName);
            systemId["InstrumentFamily"] = new MLChar("", "Taltevan");
            systemId["InstrumentFamilyFriendlyName"] = new MLChar("",
                DeviceConfiguration.InstrumentName);
            return systemId;
        }

        /// <summary>
        /// Builds the basicSetup structure from the device configuration; Export stores it as a
        /// field of System_IqSetup.
        /// </summary>
        internal static MLStructure GetBasicSetupMatlabStructure(DeviceConfiguration DeviceConfiguration)
        {
            var basicSetup = new MLStructure("basicSetup", new[] {1, 1});
            // The file name is written without its directory or extension. The other names and
            // comments are written as entered.
            basicSetup["fileName"] =
                new MLChar("", Path.GetFileNameWithoutExtension(DeviceConfiguration.FileName));
            basicSetup["siteName"] =
                new MLChar("", DeviceConfiguration.SiteName);
            basicSetup["userComments"] =
                new MLChar("", DeviceConfiguration.Comments);
            basicSetup["operatorName"] =
                new MLChar("", DeviceConfiguration.OperatorName);
            basicSetup["flowSampleDuration"] =
                new MLDouble("", new double[] { DeviceConfiguration.SampleDuration }, 1);
            basicSetup["flowSampleInterval"] =
                new MLDouble("", new double[] { DeviceConfiguration.SampleInterval }, 1);
            basicSetup["userSalinity"] = new MLDouble("", new double[] { DeviceConfiguration.WaterSalinity }, 1);
            // Enum settings are written as their integer values, converted to double.
            basicSetup["outputFormat"] = new MLDouble("",
                                                      new double[] {(int) DeviceConfiguration.RealTimeOutputType}, 1);
            // outputMode, maxTimeDriftCounterLimit and spare are written as fixed zeros.
            basicSetup["outputMode"] = new MLDouble("", new double[] { 0 }, 1);
            basicSetup["outputCoordSys"] = new MLDouble("",
                                                      new double[] { (int)DeviceConfiguration.OutputCoordinateSystem }, 1);
            basicSetup["outputSdi12Format"] = new MLDouble("",
                                                    new double[] { (int)DeviceConfiguration.Sdi12OutputFormat }, 1);
            basicSetup["alignFlowSampleToHour"] = new MLDouble("",
                                                    new double[] { (int)DeviceConfiguration.AlignSampleToHour }, 1);
            basicSetup["standardSettingsChanged"] = new MLDouble("",
                        new[]{System.Convert.ToDouble(DeviceConfiguration.StandardSettingsChanged)}, 1);
            basicSetup["realTimeSettingsChanged"] = new MLDouble("",
                        new[]{System.Convert.ToDouble(DeviceConfiguration.RealTimeOutputSettingsChanged)}, 1);
            basicSetup["maxTimeDriftCounterLimit"] = new MLDouble("", new[] { 0.0 }, 1);
            basicSetup["spare"] = new MLDouble("", new[] { 0.0 }, 1);
            // The deploy start is split into a short date string and a time-of-day string such as
            // 08:30:00.
            basicSetup["startSampleDate"] = new MLChar("", DeviceConfiguration.DeployStartingDateTime.ToShortDateString());
            basicSetup["startSampleTime"] = new MLChar("", DeviceConfiguration.DeployStartingDateTime.TimeOfDay.ToString());
            basicSetup["batteryVoltage"] = new MLDouble("", new double[] { DeviceConfiguration.BatteryVoltage }, 1);
            basicSetup["batteryCapacity"] = new MLDouble("", new double[] { DeviceConfiguration.BatteryCapacity }, 1);
            basicSetup["maxFileSizeMB"] = new MLDouble("", new double[] { DeviceConfiguration.MaxFileSize }, 1);
            basicSetup["minBeforeLastVolReset"] = new MLDouble("", new double[] { DeviceConfiguration.MaxMinutesContinuosVolumeIsSaved }, 1);
            return basicSetup;
        }

        /// <summary>
        /// Builds advancedSetup from the device configuration and the file's IQSetup structure.
        /// IQSetup reads without a surrounding try let a failed Get end the export, which Export
        /// reports as a NonfatalApplicationException. The one guarded read falls back to 0.
        /// </summary>
        internal static MLStructure GetAdvancedSetupMatlabStructure(DeviceConfiguration DeviceConfiguration, PeldetroFixedValue iqSetup)
        {
            var advancedSetup = new MLStructure("advancedSetup", new[] {1, 1});
            advancedSetup["recorderEnabled"] =
                new MLDouble("", new[] { System.Convert.ToDouble(DeviceConfiguration.IsRecorderEnabled) }, 1);
            advancedSetup["recordAdpFile"] = new MLDouble("", new[]
            {
                System.Convert.ToDouble(DeviceConfiguration.RecordAdpFile)
            }, 1);
            advancedSetup["recordSubSampleProfiles"] = new MLDouble("",
                                                                   new double[]
                                                                       {
                                                                           DeviceConfiguration
                                                                           .RecordSubsampleProfiles
                                                                       }, 1);
            advancedSetup["useMeasuredTemperature"] = new MLDouble("",
                new double[] { (int)DeviceConfiguration.WaterTemperatureMode }, 1);
            advancedSetup["userTemperature"] =
                new MLDouble("", new double[] {DeviceConfiguration.WaterTemperature}, 1);
            advancedSetup["fixedSoundSpeed"] = new MLDouble("",
                                                                 new double[]
                                                                     {DeviceConfiguration.WaterSoundSpeed}, 1);

            // The subsample duration is written as the subsample interval minus 2, so an interval
            // of 10 gives 8.
            advancedSetup["flowSubSampleDuration"] = new MLDouble("",
                                                                   new[]
                                                                       {DeviceConfiguration.SubSampleInterval - 2.0}, 1);
            advancedSetup["flowSubSampleInterval"] = new MLDouble("",
                                                                  new double[]
                                                                      {DeviceConfiguration.SubSampleInterval}, 1);

            // The ADP duration and interval are fixed at 1000, and pingInterval at 0.
            advancedSetup["adpSampleDuration"] =
                new MLDouble("", new[] { 1000.0 }, 1);
            advancedSetup["adpSampleInterval"] =
                new MLDouble("", new[] { 1000.0 }, 1);

            advancedSetup["pingInterval"] = new MLDouble("", new double[] { 0 }, 1);

            // IQSetup values are fetched by dotted path with an empty units string and an explicit
            // FastArray type, then cast to the matching C# type.
            var enable = (byte)iqSetup.Get("advancedSetup.enableAdvancedTiming", "", (byte)FastArrayType.FAT_BYTE);
            advancedSetup["enableAdvancedTiming"] = new MLDouble("", new double[] {enable}, 1);

            advancedSetup["minimumVbPercentGood"] = new MLDouble("",
                 new double[] { DeviceConfiguration.VerticalBeamPercentGood }, 1);

            // The four indexed entries of each of PcOnDepth, PcOffDepth, BbOnDepth and BbOffDepth
            // are written together as one four-element array.
            int onDepth0 = (int)iqSetup.Get("advancedSetup.PcOnDepth[0]", "", (byte)FastArrayType.FAT_INT);
            int onDepth1 = (int)iqSetup.Get("advancedSetup.PcOnDepth[1]", "", (byte)FastArrayType.FAT_INT);
            int onDepth2 = (int)iqSetup.Get("advancedSetup.PcOnDepth[2]", "", (byte)FastArrayType.FAT_INT);
            int onDepth3 = (int)iqSetup.Get("advancedSetup.PcOnDepth[3]", "", (byte)FastArrayType.FAT_INT);

            advancedSetup["PcOnDepth"] = new MLDouble("", new double[] { onDepth0, onDepth1, onDepth2, onDepth3 }, 4);

            int offDeph0 = (int)iqSetup.Get("advancedSetup.PcOffDepth[0]", "", (byte)FastArrayType.FAT_INT);
            int offDeph1 = (int)iqSetup.Get("advancedSetup.PcOffDepth[1]", "", (byte)FastArrayType.FAT_INT);
            int offDeph2 = (int)iqSetup.Get("advancedSetup.PcOffDepth[2]", "", (byte)FastArrayType.FAT_INT);
            int offDeph3 = (int)iqSetup.Get("advancedSetup.PcOffDepth[3]", "", (byte)FastArrayType.FAT_INT);

            advancedSetup["PcOffDepth"] = new MLDouble("", new double[] { offDeph0, offDeph1, offDeph2, offDeph3 }, 4);

            int onDepthBb0 = (int)iqSetup.Get("advancedSetup.BbOnDepth[0]", "", (byte)FastArrayType.FAT_INT);
            int onDepthBb1 = (int)iqSetup.Get("advancedSetup.BbOnDepth[1]", "", (byte)FastArrayType.FAT_INT);
            int onDepthBb2 = (int)iqSetup.Get("advancedSetup.BbOnDepth[2]", "", (byte)FastArrayType.FAT_INT);
            int onDepthBb3 = (int)iqSetup.Get("advancedSetup.BbOnDepth[3]", "", (byte)FastArrayType.FAT_INT);

            advancedSetup["BbOnDepth"] = new MLDouble("", new double[] { onDepthBb0, onDepthBb1, onDepthBb2, onDepthBb3 }, 4);

            int offDeph_Bb0 = (int)iqSetup.Get("advancedSetup.BbOffDepth[0]", "", (byte)FastArrayType.FAT_INT);
            int offDeph_Bb1 = (int)iqSetup.Get("advancedSetup.BbOffDepth[1]", "", (byte)FastArrayType.FAT_INT);
            int offDeph_Bb2 = (int)iqSetup.Get("advancedSetup.BbOffDepth[2]", "", (byte)FastArrayType.FAT_INT);
            int offDeph_Bb3 = (int)iqSetup.Get("advancedSetup.BbOffDepth[3]", "", (byte)FastArrayType.FAT_INT);

            advancedSetup["BbOffDepth"] = new MLDouble("", new double[] { offDeph_Bb0, offDeph_Bb1, offDeph_Bb2, offDeph_Bb3 }, 4);

            var enSummaryInterval =
                (byte)iqSetup.Get("advancedSetup.enableDummyOutputData", "", (byte)FastArrayType.FAT_BYTE);
            advancedSetup["enableDummyOutputData"] =
                new MLDouble("", new double[] { enSummaryInterval }, 1);

            advancedSetup["maxHoursNoPressureAdjust"] = new MLDouble("",
                new double[] { DeviceConfiguration.MaxHoursNoPressureAdjust }, 1);

            // Read as a double with no unit conversion.
            double batWarningVoltage = (double)iqSetup.Get("advancedSetup.batteryWarningVoltage", "", (byte)FastArrayType.FAT_DOUBLE);
            advancedSetup["batteryWarningVoltage"] =
                new MLDouble("", new double[] { batWarningVoltage }, 1); 
            var recorderLifeWarning =
                (byte)iqSetup.Get("advancedSetup.recorderLifeWarning", "", (byte)FastArrayType.FAT_BYTE);
            advancedSetup["recorderLifeWarning"] =
                new MLDouble("", new double[] { recorderLifeWarning }, 1);

            advancedSetup["snrDifferenceWarning"] = new MLDouble("",
                new double[] { DeviceConfiguration.MaximumBeamSnrDifferenceWarning }, 1);

            advancedSetup["maxTiltWarning"] = new MLDouble("",
                new double[] { DeviceConfiguration.MaximumSystemTiltWarning }, 1);
            advancedSetup["minTemperatureWarning"] = new MLDouble("",
                new double[] { DeviceConfiguration.MinimumTemperatureWarning }, 1);

            advancedSetup["maxTemperatureWarning"] = new MLDouble("",
                new double[] { DeviceConfiguration.MaximumTemperatureWarning }, 1);
            advancedSetup["maxTiltChangeDeg01"] = new MLDouble("",
                new double[] { DeviceConfiguration.MaximumSystemTiltChangeWarning }, 1);

            advancedSetup["waterDetectionMethod"] = new MLDouble("", new double[] { DeviceConfiguration.WaterDetectionMethod }, 1);
            advancedSetup["waterDetectionSnr"] = new MLDouble("", new double[] { DeviceConfiguration.WaterDetectionSnr }, 1);

            // Add new cell count value
            advancedSetup["cellCount"] = new MLDouble("", new double[] { DeviceConfiguration.ChannelShapeConfiguration.NumberOfCells }, 1);

            // Add new cell count value
            advancedSetup["cellCountSkew"] = new MLDouble("", new double[] { DeviceConfiguration.ChannelShapeConfiguration.NumberOfCellsSkew }, 1);

            // useLastSampleVolInfo is the only guarded IQSetup read in this method; if Get throws,
            // 0 is written instead.
            try
            {
                var useLastSampleVolInfo =
                    (byte)iqSetup.Get("advancedSetup.useLastSampleVolInfo", "", (byte)FastArrayType.FAT_BYTE);
                advancedSetup["useLastSampleVolInfo"] = new MLDouble("", new double[] { useLastSampleVolInfo }, 1);
            } catch (Exception)
            {
                advancedSetup["useLastSampleVolInfo"] = new MLDouble("", new double[] { 0 }, 1);
            }
            
            // Add new blanking distance
            advancedSetup["blankingDistance"] = new MLDouble("", new double[] { DeviceConfiguration.ChannelShapeConfiguration.BlankingDistance }, 1);
            

            // Add new cell size
            advancedSetup["cellSize"] = new MLDouble("", new double[] { DeviceConfiguration.ChannelShapeConfiguration.CellSize }, 1);

            // Add new blanking distance
            advancedSetup["blankingDistanceSkew"] = new MLDouble("", new double[] { DeviceConfiguration.ChannelShapeConfiguration.BlankingDistanceSkew }, 1);

            // Add new cell size
            advancedSetup["cellSizeSkew"] = new MLDouble("", new double[] { DeviceConfiguration.ChannelShapeConfiguration.CellSizeSkew }, 1);

            return advancedSetup;
        }

        /// <summary>
        /// Writes the indexing-mode settings, including the pre-indexing duration, interval, output
        /// format and alignment, as indexingModeInfo.
        /// </summary>
        internal static MLStructure GetIndexingModeInfoMatlabStructure(DeviceConfiguration DeviceConfiguration)
        {
            var indexingMode = new MLStructure("indexingModeInfo", new[] { 1, 1 });
            
            indexingMode["indexStartTime"] = new MLChar("", DeviceConfiguration.IndexStartTime.ToString());
            indexingMode["preIndexingDuration"] = new MLDouble("", new double[] { DeviceConfiguration.OriginalSampleDuration }, 1);
            indexingMode["preIndexingInterval"] = new MLDouble("", new double[] { DeviceConfiguration.OriginalSampleInterval }, 1);
            indexingMode["indexingDuration"] = new MLDouble("", new double[] { DeviceConfiguration.IndexDuration }, 1);
            indexingMode["indexingInterval"] = new MLDouble("", new double[] { DeviceConfiguration.IndexInterval }, 1);
            indexingMode["indexingTimeSpanMinutes"] = new MLDouble("", new double[] { DeviceConfiguration.IndexTimeSpan }, 1);
            indexingMode["isIndexing"] = new MLDouble("", new[] { System.Convert.ToDouble(DeviceConfiguration.IsIndexing) }, 1);
            indexingMode["preIndexingOutputFormat"] = new MLDouble("", new double[] { (int)DeviceConfiguration.OriginalRealTimeOutputType }, 1);
            indexingMode["preIndexingAlignSample"] = new MLDouble("", new double[] { (int)DeviceConfiguration.OriginalAlignSampleToHour }, 1);

            return indexingMode;
        }

        /// <summary>
        /// Builds flowSetup in this order: channel type and geometry, survey points padded to 200,
        /// area equations padded to 8, mean-velocity settings and thresholds, and then IQSetup
        /// values. Most of the IQSetup values have fallbacks.
        /// </summary>
        internal static MLStructure GetFlowSetupMatlabStructure(DeviceConfiguration DeviceConfiguration, PeldetroFixedValue iqSetup)
        {
            var flowSetup = new MLStructure("flowSetup", new[] {1, 1});
            flowSetup["channelType"] = new MLDouble("", new double[]
            {
                (int) DeviceConfiguration.ChannelType
            }, 1);
            flowSetup["equationType"] = new MLDouble("", new double[]
            {
                (int)
                DeviceConfiguration.FlowSettingsConfiguration
                .MeanVelocityEquationType
            }, 1);
            flowSetup["surveyOrigin"] = new MLDouble("", new double[]
            {
                (int)
                DeviceConfiguration.ChannelShapeConfiguration.SurveyOrigin
            }, 1);
            // The real number of survey points, which lets a reader tell data slots from padding
            // in channel_Y and channel_Z.
            flowSetup["surveyPointCount"] = new MLDouble("",
                                                         new double[]
                                                             {
                                                                 DeviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape
                                                                     .Length
                                                             }, 1);
            // Exactly 200 single-element rows, giving fixed-size matrices however many points the
            // shape has; points past 200 are not written.
            double[][] channelY = new double[200][];
            double[][] channelZ = new double[200][];
            double[][] channelZ2 = new double[200][];

             for(int i=0;i<200;i++)
            {
                channelY[i] = new double[] { 0 };
                channelZ[i] = new double[] { 0 };
                channelZ2[i] = new double[] { 0 };
                // Slots within the shape copy the matching point's Y, Z and Z2.
                if (DeviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape.Length > i)
                {
                    channelY[i][0] = DeviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape[i].Y;
                    channelZ[i][0] = DeviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape[i].Z;
                    channelZ2[i][0] = DeviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape[i].Z2;
                } else
                {
                    // Slots past the shape's points get 200000000 in every coordinate.
                    channelY[i][0] = 200000000;
                    channelZ[i][0] = 200000000;
                    channelZ2[i][0] = 200000000;
                }
            }


            // The instrument position is written from the configuration as stored, without the
            // DepthUnits conversion that Export applies to z1.
            flowSetup["instrument_Y"] = new MLDouble("",
                                                     new[]
                                                         {
                                                             DeviceConfiguration.ChannelShapeConfiguration
                                                             .ChannelInstrumentPosition.Y
                                                         }, 1);
            flowSetup["instrument_Z"] = new MLDouble("",
                                                     new[]
                                                         {
                                                             DeviceConfiguration.ChannelShapeConfiguration
                                                             .ChannelInstrumentPosition.Z
                                                         }, 1);
            flowSetup["channel_Y"] = new MLDouble("", channelY);
            flowSetup["channel_Z"] = new MLDouble("", channelZ);

            flowSetup["bottomWidth"] = new MLDouble("",
                                                    new[]
                                                        {
                                                            DeviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth
                                                        }, 1);
            flowSetup["topWidth"] = new MLDouble("",
                                                 new[]
                                                     {
                                                         DeviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth
                                                     }, 1);
            flowSetup["channelDepth"] = new MLDouble("",
                                                     new[]
                                                         {
                                                             DeviceConfiguration.ChannelShapeConfiguration.ChannelDepth
                                                         }, 1);
            flowSetup["pipeDiameter"] = new MLDouble("",
                                                     new[]
                                                         {
                                                             DeviceConfiguration.ChannelShapeConfiguration.ChannelPipeDiameter
                                                         }, 1);
            flowSetup["pipeHeight"] = new MLDouble("",
                                                   new[]
                                                       {
                                                           DeviceConfiguration.ChannelShapeConfiguration.ChannelPipeHeight
                                                       }, 1);
            flowSetup["pipeWidth"] = new MLDouble("",
                                                  new[]
                                                      {
                                                          DeviceConfiguration.ChannelShapeConfiguration.ChannelPipeWidth
                                                      }, 1);

            // Nested areaEquation structure, with eight slots in each field.
            var areaEquation = new MLStructure("areaEquation", new[] { 1, 1 });
            double[][] equationType = new double[8][];
            double[][] minStage = new double[8][];
            double[][] maxStage = new double[8][];
            double[][] constantA = new double[8][];
            double[][] constantB = new double[8][];
            double[][] constantC = new double[8][];

            // The six arrays are filled in step. Each slot holds either the i-th configured
            // equation or the padding values.
            for (int i = 0; i < 8; i++)
            {
                equationType[i] = new double[] { 0 };
                minStage[i] = new double[] { 0 };
                maxStage[i] = new double[] { 0 };
                constantA[i] = new double[] { 0 };
                constantB[i] = new double[] { 0 };
                constantC[i] = new double[] { 0 };
                if(DeviceConfiguration.ChannelShapeConfiguration.AreaEquations.Length > i)
                {
                    equationType[i][0] = Convert.ToDouble(DeviceConfiguration.ChannelShapeConfiguration.AreaEquations[i].EquationType);
                    minStage[i][0] = DeviceConfiguration.ChannelShapeConfiguration.AreaEquations[i].MinStage;
                    maxStage[i][0] = DeviceConfiguration.ChannelShapeConfiguration.AreaEquations[i].MaxStage;
                    constantA[i][0] = DeviceConfiguration.ChannelShapeConfiguration.AreaEquations[i].ConstantA;
                    constantB[i][0] = DeviceConfiguration.ChannelShapeConfiguration.AreaEquations[i].ConstantB;
                    constantC[i][0] = DeviceConfiguration.ChannelShapeConfiguration.AreaEquations[i].ConstantC;
                } else
                {
                    // Slots past the configured equations get equation type 0xFF and zeros for the
                    // stage limits and constants.
                    equationType[i][0] = 0xFF;
                    minStage[i][0] = 0;
                    maxStage[i][0] = 0;
                    constantA[i][0] = 0;
                    constantB[i][0] = 0;
                    constantC[i][0] = 0;
                }
            }
            areaEquation["equationType"] = new MLDouble("", equationType);
            areaEquation["minStage"] = new MLDouble("", minStage);
            areaEquation["maxStage"] = new MLDouble("", maxStage);
            areaEquation["constantA"] = new MLDouble("", constantA);
            areaEquation["constantB"] = new MLDouble("", constantB);
            areaEquation["constantC"] = new MLDouble("", constantC);
            flowSetup["areaEquation"] = areaEquation;

            flowSetup["velocityOffset"] = new MLDouble("",
                                                       new[]
                                                           {
                                                               DeviceConfiguration.FlowSettingsConfiguration.
                                                               MeanVelocityEquationOffset
                                                           }, 1);
            flowSetup["velocityCoeff"] = new MLDouble("",
                                                      new[]
                                                          {
                                                              DeviceConfiguration.FlowSettingsConfiguration.
                                                              MeanVelocityEquationCoefficient
                                                          }, 1);
            flowSetup["stageCoeff"] = new MLDouble("",
                                                   new[]
                                                       {
                                                           DeviceConfiguration.FlowSettingsConfiguration.
                                                           MeanVelocityEquationStageCoefficient
                                                       }, 1);
            // The velocity range, the first and last velocity cell, and boundaryRangeCalculation
            // are fixed at 0.
            flowSetup["velocityStartRange"] = new MLDouble("", new[] { 0.0 }, 1);
            flowSetup["velocityEndRange"] = new MLDouble("", new[] { 0.0 }, 1);
            // velocityType takes the same MeanVelocityEquationType value as equationType above.
            flowSetup["velocityType"] = new MLDouble("", new double[]
            {
                (int) DeviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationType
            }, 1);
            flowSetup["velocitySource"] = new MLDouble("", new double[]
            {
                (int) DeviceConfiguration.FlowSettingsConfiguration.IndexVelocityType
            }, 1);
            flowSetup["velocityFirstCell"] = new MLDouble("", new[] { 0.0 }, 1);
            flowSetup["velocityLastCell"] = new MLDouble("", new[] { 0.0 }, 1);

            flowSetup["initializeVolume"] = new MLDouble("",
                                                         new double[]
                                                             {
                                                                 (int)
DeviceConfiguration.FlowSettingsConfiguration.
FlowInitializeVolume
                                                             }, 1);
            // Threshold switches are written as 1 or 0; the threshold values themselves are
            // written further down.
            flowSetup["useFlowThreshold"] = new MLDouble("",
                new[] { Convert.ToDouble(DeviceConfiguration.FlowSettingsConfiguration.UseFlowThreshold) }, 1);
            flowSetup["useVelocityThreshold"] = new MLDouble("",
                new[] { Convert.ToDouble(DeviceConfiguration.FlowSettingsConfiguration.UseVelocityThreshold) }, 1);
            flowSetup["boundaryRangeCalculation"] = new MLDouble("", new[] { 0.0 }, 1);
            flowSetup["initialVolumeValue"] = new MLDouble("",
                                                         new[]
                                                             {
DeviceConfiguration.FlowSettingsConfiguration.
InitialVolumeValue
                                                             }, 1);

            flowSetup["flowThreshold"] = new MLDouble("", new[] { DeviceConfiguration.FlowSettingsConfiguration.FlowThreshold }, 1);
            flowSetup["velocityThreshold"] = new MLDouble("", new[] { DeviceConfiguration.FlowSettingsConfiguration.VelocityThreshold }, 1);
            // If validFlowSetup cannot be read it is written as 1, unlike the other fallbacks in
            // this method, which use 0.
            try
            {
                var iqSetupValid = (byte)iqSetup.Get("flowSetup.validFlowSetup", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["validFlowSetup"] = new MLDouble("", new double[] { iqSetupValid }, 1);
            } catch (Exception)
            {
                flowSetup["validFlowSetup"] = new MLDouble("", new double[] {1}, 1);
            }
            
            flowSetup["channelShapeChanged"] = new MLDouble("", new[] { Convert.ToDouble(DeviceConfiguration.ChannelShapeChanged) }, 1);
            flowSetup["flowSettingsChanged"] = new MLDouble("", new[] { Convert.ToDouble(DeviceConfiguration.FlowSettingsChanged) }, 1);

            // The three power-fit values are read together. If any Get throws, all three are
            // written as 0, including any that were already read.
            try
            {
                var minCellsPowerFit = (byte)iqSetup.Get("flowSetup.minCellsPowerFit", "", (byte)FastArrayType.FAT_BYTE);
                var minDepthPowerFit = (double)iqSetup.Get("flowSetup.minDepthPowerFit", "",
                                                (byte)FastArrayType.FAT_DOUBLE);
                var minVelPowerFit = (double)iqSetup.Get("flowSetup.minVelPowerFit", "",
                                                (byte)FastArrayType.FAT_DOUBLE);
                flowSetup["minCellsPowerFit"] = new MLDouble("", new double[] { minCellsPowerFit }, 1);
                flowSetup["minDepthPowerFit"] = new MLDouble("", new double[] { minDepthPowerFit }, 1);
                flowSetup["minVelPowerFit"] = new MLDouble("", new double[] { minVelPowerFit }, 1);
            } catch (Exception)
            {
                flowSetup["minCellsPowerFit"] = new MLDouble("", new double[] { 0 }, 1);
                flowSetup["minDepthPowerFit"] =  new MLDouble("", new double[] { 0 }, 1);
                flowSetup["minVelPowerFit"] =    new MLDouble("", new double[] { 0 }, 1);
            }
            

            flowSetup["useStageThreshold"] = new MLDouble("", new[] { Convert.ToDouble(DeviceConfiguration.FlowSettingsConfiguration.UseStageThreshold) }, 1);
            flowSetup["iqOrientation"] = new MLDouble("", new double[] { (int)DeviceConfiguration.ChannelShapeConfiguration.IqOrientation }, 1);

            flowSetup["useSmartPulse"] = new MLDouble("", new[] { Convert.ToDouble(DeviceConfiguration.FlowSettingsConfiguration.UseSmartPulse) }, 1);
            flowSetup["useVelocityFilter"] = new MLDouble("", new[] { Convert.ToDouble(DeviceConfiguration.FlowSettingsConfiguration.UseVelocityFilter) }, 1);

            flowSetup["stageThreshold"] = new MLDouble("", new[] { DeviceConfiguration.FlowSettingsConfiguration.StageThreshold }, 1);
            // maxChannelZ has no fallback, so a failed read here ends the export through Export's
            // catch.
            var maxChannelZ = (double)iqSetup.Get("flowSetup.maxChannelZ", "", (byte)FastArrayType.FAT_DOUBLE);
            flowSetup["maxChannelZ"] = new MLDouble("", new[] { maxChannelZ }, 1);
            flowSetup["flowResetSample"] = new MLDouble("", new double[] { DeviceConfiguration.FlowSettingsConfiguration.FlowResetSample }, 1);
            flowSetup["useFlowResetSample"] = new MLDouble("", new[] { Convert.ToDouble(DeviceConfiguration.FlowSettingsConfiguration.UseFlowResetSample) }, 1);
            // Reverse flow is written here as a setting; Export applies the same flag to the
            // profile transformation.
            flowSetup["useReverseFlow"] = new MLDouble("", new[] { Convert.ToDouble(DeviceConfiguration.FlowSettingsConfiguration.UseReverseFlow) }, 1);

            // Add in our new flow setup parameters
            try
            {
                var useVbMaxFilter = (byte)iqSetup.Get("flowSetup.useVbMaxFilter", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["useVbMaxFilter"] = new MLDouble("", new double[] { useVbMaxFilter }, 1);
            } catch (Exception)
            {
                flowSetup["useVbMaxFilter"] = new MLDouble("", new double[] { 0 }, 1);
            }

            // Add in our new flow setup parameters
            try
            {
                var usePressureDepth = (byte)iqSetup.Get("flowSetup.usePressureDepth", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["usePressureDepth"] = new MLDouble("", new double[] { usePressureDepth }, 1);
            } catch (Exception)
            {
                flowSetup["usePressureDepth"] = new MLDouble("", new double[] { 0 }, 1);
            }

            flowSetup["useIceDetection"] = new MLDouble("",
                new[] { Convert.ToDouble(DeviceConfiguration.FlowSettingsConfiguration.UseIceDetection) }, 1);
            // The ice settings form one group with one fallback. iceReductionRatio is read as a
            // float and the others as bytes. If any read fails, all eight are written as 0.
            try
            {
                var iceMaxTemperatureDegC = (byte)iqSetup.Get("flowSetup.iceMaxTemperatureDegC", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["iceMaxTemperatureDegC"] = new MLDouble("", new double[] { iceMaxTemperatureDegC }, 1);

                var iceMinVbPercentGood = (byte)iqSetup.Get("flowSetup.iceMinVbPercentGood", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["iceMinVbPercentGood"] = new MLDouble("", new double[] { iceMinVbPercentGood }, 1);

                var iceMinDepth = (byte)iqSetup.Get("flowSetup.iceMinDepth", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["iceMinDepth"] = new MLDouble("", new double[] { iceMinDepth }, 1);

                var iceMinAmpCellSpread = (byte)iqSetup.Get("flowSetup.iceMinAmpCellSpread", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["iceMinAmpCellSpread"] = new MLDouble("", new double[] { iceMinAmpCellSpread }, 1);

                var iceStdDevWidth = (byte)iqSetup.Get("flowSetup.iceStdDevWidth", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["iceStdDevWidth"] = new MLDouble("", new double[] { iceStdDevWidth }, 1);

                var iceVelocityRatio = (byte)iqSetup.Get("flowSetup.iceVelocityRatio", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["iceVelocityRatio"] = new MLDouble("", new double[] { iceVelocityRatio }, 1);

                var iceMinDetectionScore = (byte)iqSetup.Get("flowSetup.iceMinDetectionScore", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["iceMinDetectionScore"] = new MLDouble("", new double[] { iceMinDetectionScore }, 1);

                var iceReductionRatio = (float)iqSetup.Get("flowSetup.iceReductionRatio", "", (byte)FastArrayType.FAT_FLOAT);
                flowSetup["iceReductionRatio"] = new MLDouble("", new double[] { iceReductionRatio }, 1);
            } catch (Exception)
            {
                flowSetup["iceMaxTemperatureDegC"] = new MLDouble("", new double[] { 0 }, 1);
                flowSetup["iceMinVbPercentGood"] = new MLDouble("", new double[] { 0 }, 1);
                flowSetup["iceMinDepth"] = new MLDouble("", new double[] { 0 }, 1);
                flowSetup["iceMinAmpCellSpread"] = new MLDouble("", new double[] { 0 }, 1);
                flowSetup["iceStdDevWidth"] = new MLDouble("", new double[] { 0 }, 1);
                flowSetup["iceVelocityRatio"] = new MLDouble("", new double[] { 0 }, 1);
                flowSetup["iceMinDetectionScore"] = new MLDouble("", new double[] { 0 }, 1);
                flowSetup["iceReductionRatio"] = new MLDouble("", new double[] { 0 }, 1);
            }

            // Each of the remaining optional settings has its own fallback to 0, so one missing
            // value does not affect the others.
            try
            {
                var AdvancedFiltering = (byte)iqSetup.Get("flowSetup.advancedFiltering", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["advancedFiltering"] = new MLDouble("", new double[] { AdvancedFiltering }, 1);
            } catch (Exception)
            {
                flowSetup["advancedFiltering"] = new MLDouble("", new double[] { 0 }, 1);
            }

            try
            {
                var list = (byte)iqSetup.Get("flowSetup.disableBeams", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["disableBeams"] = new MLDouble("", new double[] { list }, 1);
            } catch (Exception)
            {
                flowSetup["disableBeams"] = new MLDouble("", new double[] { 0 }, 1);
            }

            try
            {
                var correlation = (byte)iqSetup.Get("flowSetup.pcCorrelationFilter", "", (byte)FastArrayType.FAT_BYTE);
                flowSetup["pcCorrelationFilter"] = new MLDouble("", new double[] { correlation }, 1);
            } catch (Exception)
            {
                flowSetup["pcCorrelationFilter"] = new MLDouble("", new double[] { 0 }, 1);
            }
             

            return flowSetup;
        }
        /// <summary>
        /// Unit strings of the device's configured real-time output. These are not the fixed export
        /// units used for the data variables.
        /// </summary>
        internal static MLStructure GetRealTimeOutputUnitsMatlabStructure(DeviceConfiguration DeviceConfiguration)
        {
            var realTimeOutputUnits = new MLStructure("unitsSetup", new[] { 1, 1 });

            realTimeOutputUnits["depthUnits"] =
                new MLChar("", DeviceConfiguration.UnitsConfiguration.DepthUnits.ConversionString);

            realTimeOutputUnits["velocityUnits"] =
                new MLChar("",
                           DeviceConfiguration.UnitsConfiguration.VelocityUnits.
                               ConversionString);

            realTimeOutputUnits["flowUnits"] =
                new MLChar("",
                           DeviceConfiguration.UnitsConfiguration.FlowUnits.ConversionString);

            realTimeOutputUnits["volumeUnits"] =
                new MLChar("",
                           DeviceConfiguration.UnitsConfiguration.VolumeUnits.ConversionString);

            realTimeOutputUnits["areaUnits"] =
                new MLChar("",
                           DeviceConfiguration.UnitsConfiguration.AreaUnits.ConversionString);

            realTimeOutputUnits["temperatureUnits"] =
                new MLChar("",
                           DeviceConfiguration.UnitsConfiguration.TemperatureUnits.
                               ConversionString);

            realTimeOutputUnits["soundSpeedUnits"] =
                new MLChar("",
                           DeviceConfiguration.UnitsConfiguration.SoundSpeedUnits.
                               ConversionString);

            realTimeOutputUnits["pressureUnits"] =
                new MLChar("",
                           DeviceConfiguration.UnitsConfiguration.PressureUnits.
                               ConversionString);
            return realTimeOutputUnits;
        }

        /// <summary>
        /// Modbus settings, with the address as a number and the enum values written as integers.
        /// </summary>
        internal static MLStructure GetModbusSetupMatlabStructure(DeviceConfiguration DeviceConfiguration)
        {
            var modbusSetup = new MLStructure("modbusSetup", new[] { 1, 1 });
            modbusSetup["address"] = new MLDouble("", new double[] { DeviceConfiguration.ModbusAddress }, 1);
            modbusSetup["baudRate"] = new MLDouble("", new double[] { (int)DeviceConfiguration.ModbusBaudRate }, 1);
            modbusSetup["parity"] = new MLDouble("", new double[] { (int)DeviceConfiguration.ModbusParity }, 1);
            modbusSetup["inverseFloat"] = new MLDouble("", new double[] { (int)DeviceConfiguration.ModbusFloatFormat }, 1);
            return modbusSetup;
        }

        /// <summary>
        /// The SDI-12 address is written as a character string.
        /// </summary>
        internal static MLStructure GetSdi12SetupMatlabStructure(DeviceConfiguration DeviceConfiguration)
        {
            var sdi12Setup = new MLStructure("sdi12Setup", new[] { 1, 1 });
            sdi12Setup["address"] = new MLChar("", DeviceConfiguration.Sdi12Address);
            return sdi12Setup;
        }

        /// <summary>
        /// Data_Units maps export variable names to unit strings taken from the static unit fields,
        /// so the labels agree with the conversions Export passed to GetTableFieldData.
        /// </summary>
        internal static MLStructure GetUnitsSetupMatlabStructure()
        {
            var unitsStructure = new MLStructure("Data_Units", new[] { 1, 1 });

            // Fields with no unit get an empty string.
            unitsStructure["FlowData_SampleNumber"] = new MLChar("", "");
            unitsStructure["FlowData_SampleTime"] = new MLChar("", "");
            unitsStructure["FlowData_Depth"] = new MLChar("", DepthUnits.ConversionString);
            unitsStructure["FlowData_Stage"] = new MLChar("", DepthUnits.ConversionString);
            unitsStructure["FlowData_Area"] = new MLChar("", AreaUnits.ConversionString);
            unitsStructure["FlowData_Flow"] = new MLChar("", FlowUnits.ConversionString);
            unitsStructure["FlowData_Vel_Mean"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["FlowData_Volume_Total"] = new MLChar("", VolumeUnits.ConversionString);
            unitsStructure["FlowData_Volume_Positive"] = new MLChar("", VolumeUnits.ConversionString);
            unitsStructure["FlowData_Volume_Negative"] = new MLChar("", VolumeUnits.ConversionString);
            unitsStructure["FlowData_Vel"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["FlowData_VelXYZ"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["FlowData_VelStd"] = new MLChar("", VelocityUnits.ConversionString);
            // SNR, noise, battery, tilt and percentage fields use literal unit text.
            unitsStructure["FlowData_SNR"] = new MLChar("", "dB");
            unitsStructure["FlowData_NoiseLevel"] = new MLChar("", "counts");
            unitsStructure["FlowData_Range"] = new MLChar("", DepthUnits.ConversionString);
            unitsStructure["FlowData_Temp"] = new MLChar("", TemperatureUnits.ConversionString);
            unitsStructure["FlowData_SoundSpeed"] = new MLChar("", SoundSpeedUnits.ConversionString);
            unitsStructure["FlowData_Pressure"] = new MLChar("", PressureUnits.ConversionString);
            unitsStructure["FlowData_PressOffsetAdjust"] = new MLChar("", PressureUnits.ConversionString);
            unitsStructure["FlowData_AdjustedPressure"] = new MLChar("", PressureUnits.ConversionString);
            unitsStructure["FlowData_Batt"] = new MLChar("", "V");
            unitsStructure["FlowData_Pitch"] = new MLChar("", "deg");
            unitsStructure["FlowData_Roll"] = new MLChar("", "deg");
            unitsStructure["FlowData_VbPercentGood"] = new MLChar("", "%");
            unitsStructure["FlowData_HorizontalSkew"] = new MLChar("", "");
            unitsStructure["FlowData_SystemInWater"] = new MLChar("", "%");
            unitsStructure["FlowData_InstrumentHeight"] = new MLChar("", DepthUnits.ConversionString);

            // Header units use the millimeter ProfileDepthUnits, the same unit the header lengths
            // were read in.
            unitsStructure["FlowSubData_PrfHeader_0_PingMethod"] = new MLChar("", "");
            unitsStructure["FlowSubData_PrfHeader_0_Blanking"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_0_PulseLength"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_0_CellSize"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_1_PingMethod"] = new MLChar("", "");
            unitsStructure["FlowSubData_PrfHeader_1_Blanking"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_1_PulseLength"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_1_CellSize"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_2_PingMethod"] = new MLChar("", "");
            unitsStructure["FlowSubData_PrfHeader_2_Blanking"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_2_PulseLength"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_2_CellSize"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_3_PingMethod"] = new MLChar("", "");
            unitsStructure["FlowSubData_PrfHeader_3_Blanking"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_3_PulseLength"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["FlowSubData_PrfHeader_3_CellSize"] = new MLChar("", ProfileDepthUnits.ConversionString);

            // Amplitude has no unit string. Profile velocities use VelocityUnits and cell
            // locations use ProfileDepthUnits.
            unitsStructure["Profile_0_Amp"] = new MLChar("", "");
            unitsStructure["Profile_0_VelStd"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_0_Vel"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_1_Amp"] = new MLChar("", "");
            unitsStructure["Profile_1_VelStd"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_1_Vel"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_2_Amp"] = new MLChar("", "");
            unitsStructure["Profile_2_VelStd"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_2_Vel"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_3_Amp"] = new MLChar("", "");
            unitsStructure["Profile_3_VelStd"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_3_Vel"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_X_Vel"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_XL_Vel"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_XR_Vel"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_Z_Vel"] = new MLChar("", VelocityUnits.ConversionString);
            unitsStructure["Profile_Cell_Location_Center"] = new MLChar("", ProfileDepthUnits.ConversionString);
            unitsStructure["Profile_Cell_Location_Skew"] = new MLChar("", ProfileDepthUnits.ConversionString);

            return unitsStructure;
        }
    }
}
