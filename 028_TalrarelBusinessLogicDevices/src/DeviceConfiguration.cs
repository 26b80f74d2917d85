/*
 * Holds one instrument's configuration in memory and moves it between three places: a live session
 * (read by the RealtimeSession constructor, written back by SaveToDevice), a recorded data file
 * (the YdfDataSession constructor), and a property-bag settings file (the string constructor and
 * SaveToFile). Device reads go through ReadConfigurationFromSensorInfo, which pulls fields from
 * the IQSetup, Info and Setup structures and falls back to fixed defaults wherever the firmware
 * version is below that field's gate; SaveToDevice writes under matching gates and sends IQSetup
 * before Setup. Serialize is the one list of persisted members, shared by SaveToFile, Clone and
 * IsEqual, and the private PropertyBag constructor reads the same keys back.
 * RecalculateSmartPageStatuses derives the page statuses from the current settings, and
 * HasSmartPageStatusChanges compares five of them with the values the device stored.
 */
namespace Talrarel.BusinessLogic.Devices
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using Talrarel.Globals;
    using Talrarel.Globals.Localization;
    using Talrarel.Globals.Persistence;
    using Components3;
    using Taltevan.C3;
    using Talrarel.Framework;
    using Talrarel.Framework.Units;

    /// <summary>
    /// This class is used to store the device configuration and to perform some checks on this configuration.
    /// </summary>
    public class DeviceConfiguration
    {
        #region Constants

        //If a value exceeds this value on device, we assume that it is not set in the device
        internal const double InvalidValueMetersOnSubmit = 200000;
        internal const double InvalidValueMetersBottomRange = 200000;
        
        /// <summary>
        /// Upper bounds on irregular channel points and pipe points; MaxNumberOfIrregularPipePoints
        /// also serves as the non-elite default for RecordSubsampleProfiles, giving 100.
        /// </summary>
        public const int MaxNumberOfIrregularPoints = 200;
        public const int MaxNumberOfIrregularPipePoints = 100;
        public const int MaxNumberOfAreaEquations = 8;

        internal const int UndefinedAreaEquationType = 255;

        /// <summary>
        /// Fixes the channel count in every analog-output loop: the device read and write both go
        /// through indices 0 to 3 and expose channel numbers 1 to 4, and the file read always
        /// builds an array of exactly this length.
        /// </summary>
        public const int NumberOfAnalogOutputChannels = 4;

        /// <summary>
        /// Number of beam records read from the Info structure's beamInfo array; the file
        /// constructor's default tables and its beam loop use a literal 5 rather than this
        /// constant, so both have to change together.
        /// </summary>
        public const int NumberofBeams = 5;

        /// <summary>
        /// Firmware gates compared against InstrumentVersion: pipe option bytes are read only from
        /// version 130, and velocity cell configurations are reported configurable from 201; both
        /// properties that use them treat an unknown version of 0 as the newest firmware.
        /// </summary>
        public const int MinimumPipeFirmwareVersion = 130;
        public const int MinimumUserCellConfigurationsFirmwareVersion = 201;

        public const double IqMaximumRange = 5;

        #endregion

        #region Instrument

        //Read only members
        public IqType IqType { get; private set; }
        /// <summary>
        /// Filled only by a sensor-info read; Serialize writes none of SerialNumber,
        /// FirmwareVersion or InstrumentVersion, so a configuration loaded from a settings file or
        /// produced by Clone has them null or 0.
        /// </summary>
        public string SerialNumber { get; private set; }
        public string FirmwareVersion { get; private set; }
        /// <summary>
        /// Raw firmware number behind every version gate in the read; 0 means it could not be
        /// determined, which IsPipeFirmware and IsVelocityCellConfigurable treat as current
        /// firmware.
        /// </summary>
        public UInt16 InstrumentVersion { get; private set; }
        /// <summary>
        /// Read from the Info structure's applicationOptions byte, where any non-zero value counts
        /// as enabled. It picks the Plus label in InstrumentName, the RecordSubsampleProfiles
        /// default, and whether the output coordinate system can be selected.
        /// </summary>
        public bool IsEliteOptionEnabled { get; private set; }
        public bool IsPipeOptionEnabled { get; private set; }
        /// <summary>
        /// Every device read sets this to true, and a settings file without the key also gives
        /// true.
        /// </summary>
        public bool IsAnalogOutputOptionEnabled { get; private set; }
        /// <summary>
        /// Device flag from basicSetup.standardSettingsChanged; while it is false,
        /// RecalculateSmartPageStatuses reports both the standard settings and the data collection
        /// schedule as not verified. It is not serialized, so a loaded or cloned copy starts false.
        /// </summary>
        public bool StandardSettingsChanged { get; set; }

        #endregion

        #region Standard Settings

        public string FileName { get; set; }
        public string SiteName { get; set; }
        public string OperatorName { get; set; }
        public string Comments { get; set; }
        public string EstimatedBatteryLife { get; set; }
        /// <summary>
        /// Both values are in the device's time unit, named by BaseUnits.Time;
        /// RecalculateSmartPageStatuses marks the schedule invalid when SampleDuration exceeds
        /// SampleInterval, for example 180 against 120, while equal values pass.
        /// </summary>
        public int SampleDuration { get; set; }
        public int SampleInterval { get; set; }

        //Max file size is stored on the device in MB but configured with a 10 MB granularity
        public int MaxFileSize { get; set; }

        /// <summary>
        /// True only when the firmware stores a maximum file size (version 192 and later);
        /// otherwise MaxFileSize is fixed at 1000 and SaveToDevice does not write it.
        /// </summary>
        public bool ShowMaxFileSize { get; set; }

        /// <summary>
        /// Read from the device only from firmware 50, otherwise set to 12 and 0; SaveToDevice
        /// writes both from firmware 48.
        /// </summary>
        public double BatteryVoltage { get; set; }

        public double BatteryCapacity { get; set; }

        public AlignSampleToHour AlignSampleToHour { get; set; }

        public double WaterSalinity { get; set; }

        #region Recorder Settings

        public double WaterUserSensorDepth { get; set; }
        /// <summary>
        /// Instrument to beam coordinate transformation.
        /// </summary>
        /// <remarks>Also known as data coordinates.</remarks>
        public IqCoordinateSystem OutputCoordinateSystem { get; set; }

        /// <summary>
        /// Set to true if the device supports output coordinate selection.
        /// </summary>
        public bool IsOutputCoordinateSystemEnabled { get; set; }

        /// <summary>
        /// Combined from the device's separate startSampleDate and startSampleTime fields on read
        /// and split back into them on save; only firmware 2201 and later carry these fields, and
        /// older firmware leaves the value at the code's fixed epoch.
        /// </summary>
        public DateTime DeployStartingDateTime { get; set; }
        

        /// <summary>
        /// True only for firmware 2201 and later; it is not serialized, so loaded or cloned copies
        /// report false.
        /// </summary>
        public bool IsDeployable { get; set; }

        #endregion
        #endregion

        #region Channel Shape

        /// <summary>
        /// Persisted only through Serialize and the file constructor; neither the device read nor
        /// the device write touches it.
        /// </summary>
        public string FilePathLocal { get; set; }
        public bool ChannelShapeChanged { get; set; }
        public ChannelShapeConfiguration ChannelShapeConfiguration { get; set; }
        /// <summary>
        /// Forwards to ChannelShapeConfiguration, so it throws if that member has not been set yet.
        /// </summary>
        public ChannelType ChannelType
        {
            get { return this.ChannelShapeConfiguration.ChannelType; }
        }

        #endregion

        #region Flow Settings

        /// <summary>
        /// Mirrors flowSetup.flowSettingsChanged; once the channel definition is valid and the
        /// mean-velocity settings pass their checks, false here yields the not-verified flow
        /// status.
        /// </summary>
        public bool FlowSettingsChanged { get; set; }

        public FlowSettingsConfiguration FlowSettingsConfiguration { get; set; }

        /// <summary>
        /// Temperature and sound-speed settings exist on the device only from firmware 2201; below
        /// that the read fixes Measured mode at 20 and Computed speed at 0, and
        /// IsTemperatureEnabled and IsSoundSpeedEnabled report false.
        /// </summary>
        public IqTemperatureMode WaterTemperatureMode { get; set; }

        public double WaterTemperature { get; set; }

        public bool IsTemperatureEnabled { get; set; }

        public IqSoundSpeedMode WaterSoundSpeedMode { get; set; }

        /// <summary>
        /// Whole-number fixed speed, with 0 paired with Computed mode. On save, Computed mode or
        /// any value not above 0 writes 0 to fixedSoundSpeed; on read a stored value above 0
        /// selects Fixed and is truncated, so 1480.7 becomes 1480.
        /// </summary>
        public int WaterSoundSpeed { get; set; }

        public bool IsSoundSpeedEnabled { get; set; }

        /// <summary>
        /// Device value advancedSetup.RecordSubSampleProfiles; when a settings file lacks the key
        /// the default is RecordSubsampleProfilesDefaultValue, 1 with the elite option and 100
        /// without.
        /// </summary>
        public int RecordSubsampleProfiles { get; set; }

        public int SubSampleInterval { get; set; }

        public bool RecordAdpFile { get; set; }

        /// <summary>
        /// True for firmware below 2211; from 2211 it is true when either the Setup or the IQSetup
        /// recorder byte equals 1, so only both being something other than 1 disables it, and
        /// saving writes the same 1 or 0 to both.
        /// </summary>
        public bool IsRecorderEnabled { get; set; }

        /// <summary>
        /// From firmware 2222 this mirrors flowSetup.disableBeams: only the exact value 34 reads as
        /// true, any other byte as false, and saving writes 34 or 0; older firmware always gives
        /// false.
        /// </summary>
        public bool DisableSkewBeams { get; set; }

        /// <summary>
        /// IsIndexing is the device's current indexing flag; IsIndexingEnabled only says whether
        /// the firmware has the indexing fields (2201 and later), and SaveToDevice writes the
        /// indexing values under that same version gate.
        /// </summary>
        public bool IsIndexing { get; set; }
        public bool IsIndexingEnabled { get; set; }

        public DateTime IndexStartTime { get; set; }

        /// <summary>
        /// The Original values are the pre-indexing duration, interval, output format and sample
        /// alignment stored in indexingModeInfo, kept apart from the Index values used for indexing
        /// mode; without the fields they default to 60, Ycp and DoNotAlign.
        /// </summary>
        public int OriginalSampleDuration { get; set; }

        public int OriginalSampleInterval { get; set; }

        public RealTimeOutputType OriginalRealTimeOutputType { get; set; }

        public AlignSampleToHour OriginalAlignSampleToHour { get; set; }

        public int IndexDuration { get; set; }

        public int IndexInterval { get; set; }

        /// <summary>
        /// Read from indexingTimeSpanMinutes and written back to the same field, so it counts
        /// minutes.
        /// </summary>
        public int IndexTimeSpan { get; set; }

        /// <summary>
        /// Warning and quality thresholds. From firmware 160 they come from advancedSetup, all
        /// unsigned integers except the two temperature limits, which are singles; below 160 the
        /// fixed defaults 30, 6, 5, 0.2, 80, -10 and 30 are used.
        /// </summary>
        public double VerticalBeamPercentGood { get; set; }
        public int MaxHoursNoPressureAdjust { get; set; }
        public int MaxMinutesContinuosVolumeIsSaved { get; set; }
        public double MaximumSystemTiltWarning { get; set; }
        public double MaximumSystemTiltChangeWarning { get; set; }
        public double MaximumTemperatureWarning { get; set; }
        public double MinimumTemperatureWarning { get; set; }
        public double MaximumBeamSnrDifferenceWarning { get; set; }
        /// <summary>
        /// Water detection method and SNR exist from firmware 195; older firmware gets method 0 and
        /// SNR 120. SaveToDevice sends both as a byte, so a value above 255 wraps, for example 300
        /// is sent as 44.
        /// </summary>
        public int WaterDetectionMethod { get; set; }
        public int WaterDetectionSnr { get; set; }
        #endregion

        #region Real-Time Output Settings

        /// <summary>
        /// Cast straight from the integer in basicSetup.outputFormat, so an unexpected number
        /// becomes an unnamed enum value rather than an error.
        /// </summary>
        public RealTimeOutputType RealTimeOutputType { get; set; }
        /// <summary>
        /// Device flag from basicSetup.realTimeSettingsChanged; it alone decides the real-time
        /// output status, which is not verified while this is false and OK otherwise.
        /// </summary>
        public bool RealTimeOutputSettingsChanged { get; set; }

        #endregion

        #region Unit System Configuration

        /// <summary>
        /// Built from the framework base units and then replaced by GetUnitsConfiguration with the
        /// device's choices; the analog output channels receive this object, so it has to be set
        /// before they are built.
        /// </summary>
        public UnitsConfiguration UnitsConfiguration { get; set; }

        #endregion

        #region Modbus Settings

        /// <summary>
        /// Stored as plain integers on the device and cast to and from the enums without range
        /// checks in either direction.
        /// </summary>
        public int ModbusAddress { get; set; }
        public ModbusBaudRate ModbusBaudRate { get; set; }
        public ModbusParity ModbusParity { get; set; }
        public ModbusFloatFormat ModbusFloatFormat { get; set; }

        #endregion

        #region SDI-12 Settings

        /// <summary>
        /// SDI-12 Address represented as one character.
        /// Special case: Empty string will be saved to SDI-12 Address as '\0'.
        /// </summary>
        public string Sdi12Address { get; set; }
        /// <summary>
        /// Available from firmware 2204; older firmware gets Default with
        /// ShowSdiOutputFormatOptions false, and SaveToDevice then skips the field.
        /// </summary>
        public Sdi12OutputFormat Sdi12OutputFormat { get; set; }

        /// <summary>
        /// Used to hide some UI controls, when the instrument does not support SDI-12 Output Format settings, added in version 4.0
        /// </summary>
        public bool ShowSdiOutputFormatOptions { get; set; }

        #endregion

        #region Analog Output Settings

        public AnalogOutputType AnalogOutputType { get; set; }
        /// <summary>
        /// Holds exactly NumberOfAnalogOutputChannels entries after any read; SaveToDevice requires
        /// entry i to carry channel number i + 1 and throws InvalidOperationException otherwise.
        /// </summary>
        public AnalogOutputChannelConfiguration[] AnalogOutputChannels { get; set; }

        #endregion

        #region Beam Info Structures

        /// <summary>
        /// Five entries numbered 1 to 5. From the device they come from the Info structure; from a
        /// settings file, entries the file lacks are filled from fixed tables chosen by instrument
        /// type.
        /// </summary>
        public BeamInfoConfiguration[] BeamInfo { get; set; }
        #endregion

        #region Operational Status

        //Specifies the percentage of free space on the internal storage
        public double? FreeSpacePercent { get; private set; }

        /// <summary>
        /// Six computed page statuses, all rewritten by RecalculateSmartPageStatuses. Five have an
        /// _original twin holding the value read from the device; the data collection schedule
        /// status has none, so it takes no part in HasSmartPageStatusChanges and is not written to
        /// the device.
        /// </summary>
        public SmartPageStatus SmartPageSystemInfoStatus { get; private set; }
        public SmartPageStatus SmartPageStandardSettingsStatus { get; private set; }
        public SmartPageStatus SmartPageDataCollectionScheduleStatus { get; private set; }
        public SmartPageStatus SmartPageChannelShapeStatus { get; private set; }
        public SmartPageStatus SmartPageFlowSettingsStatus { get; private set; }
        public SmartPageStatus SmartPageRealTimeOutputSettingsStatus { get; private set; }

        /// <summary>
        /// Snapshots taken in ReadConfigurationFromSensorInfo before its recalculation; for a
        /// configuration loaded from a settings file they stay at their type defaults.
        /// </summary>
        SmartPageStatus _originalSmartPageSystemInfoStatus;
        SmartPageStatus _originalSmartPageStandardSettingsStatus;
        SmartPageStatus _originalSmartPageChannelShapeStatus;
        SmartPageStatus _originalSmartPageFlowSettingsStatus;
        SmartPageStatus _originalSmartPageRealTimeOutputSettingsStatus;

        /// <summary>
        /// Additional instrument state (sensor technology etc)
        /// </summary>
        public IqState IqState { get; private set; }

        #endregion

        #region Iq Box

        /// <summary>
        /// Filled by ReadIqBoxConfiguration only in the two sensor constructors and only when an
        /// iqState value is available; otherwise they keep their type defaults, with
        /// FlowDisplayStatus null.
        /// </summary>
        public ushort IqBoxVersion { get; private set; }
        public ushort IqBoxFlags { get; private set; }

        public bool IsIqBoxPresent { get; private set; }
        public bool IsIqBoxHas4To20 { get; private set; }

        public string FlowDisplayStatus { get; private set; }

        #endregion

        #region Properties

        /// <summary>
        /// True as soon as any one of the five recomputed statuses differs from the value the
        /// device stored, meaning the device's copy no longer matches the current computation.
        /// </summary>
        public bool HasSmartPageStatusChanges
        {
            get
            {
                return this._originalSmartPageSystemInfoStatus != this.SmartPageSystemInfoStatus ||
                       this._originalSmartPageStandardSettingsStatus != this.SmartPageStandardSettingsStatus ||
                       this._originalSmartPageChannelShapeStatus != this.SmartPageChannelShapeStatus ||
                       this._originalSmartPageFlowSettingsStatus != this.SmartPageFlowSettingsStatus ||
                       this._originalSmartPageRealTimeOutputSettingsStatus != this.SmartPageRealTimeOutputSettingsStatus;
            }
        }

        /// <summary>
        /// True when the sensor info carries a Setup structure; it is not serialized, so loaded or
        /// cloned copies report false.
        /// </summary>
        public bool HasSetupStructure { get; private set; }

        public bool IsPipeFirmware
        {
            get
            {
                // cannot detect firmware version -> suppose it is latest firmware
                if (InstrumentVersion == 0)
                    return true;

                // For example 129 gives false and 130 gives true.
                return InstrumentVersion >= MinimumPipeFirmwareVersion;
            }
        }

        /// <summary>
        /// True if Cell Configurations 0, 6, 7 are supported.
        /// </summary>
        public bool IsVelocityCellConfigurable
        {
            get
            {
                if (InstrumentVersion == 0)
                    return true;

                // For example 200 gives false and 201 gives true.
                return InstrumentVersion >= MinimumUserCellConfigurationsFirmwareVersion;
            }
        }

        /// <summary>
        /// Open-channel instruments are labelled by the elite option, Plus when it is enabled and
        /// Std otherwise; every other type goes through IqTypeTranslator.
        /// </summary>
        public string InstrumentName
        {
            get
            {
                switch (IqType)
                {
                    case IqType.OpenChannel:
                        if (!IsEliteOptionEnabled)
                            return Lang.Common_IQStd;
                        else
                            return Lang.Common_IQPlus;
                    default:
                        return IqTypeTranslator.Translate(IqType);
                }
            }
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Live-device path: the sensor info is parsed first, then free space is measured and the
        /// statuses recomputed with it, because the parse already ran the recalculation while
        /// FreeSpacePercent was still null.
        /// </summary>
        public DeviceConfiguration(RealtimeSession realTimeSession)
        {
            ReadConfigurationFromSensorInfo(realTimeSession.sensorInfo);
            FreeSpacePercent = GetFreeSpacePercent(realTimeSession);
            RecalculateSmartPageStatuses();

            // Queries the device for IqState with a 3000 timeout; a null result returns before
            // ReadIqBoxConfiguration, leaving the IqBox members at their defaults. The IqState
            // property was already set from the sensor info's iqState structure during the parse.
            PeldetroFixedValue iqstate = realTimeSession.ycp.GetVarValue("IqState", null, 3000);

            if (iqstate == null)
                return;

            UInt16 firmwareVersion = realTimeSession.sensorInfo.SystemInfo.InstrumentVersion;
            // This object feeds only the IqBox members and is not stored.
            IqState iqstateObject = new IqState(iqstate, firmwareVersion);

            ReadIqBoxConfiguration(iqstateObject, firmwareVersion);
        }

        /// <summary>
        /// Constructor reading device configuration from data file
        /// </summary>
        /// <param name="dataSession"></param>
        public DeviceConfiguration(YdfDataSession dataSession)
        {
            // Data-file path: the same parse, but no free-space figure exists, so FreeSpacePercent
            // stays null and the system info status comes out OK.
            ReadConfigurationFromSensorInfo(dataSession.SensorInfo);

            // The IqBox data comes from the recorded iqState structure rather than a live query;
            // when it is absent the constructor returns early, as the live one does.
            PeldetroFixedValue iqstate = dataSession.SensorInfo.get_Structures("iqState");
            if (iqstate == null)
                return;

            UInt16 firmwareVersion = dataSession.SensorInfo.SystemInfo.InstrumentVersion;
            IqState iqstateObject = new IqState(iqstate, firmwareVersion);

            ReadIqBoxConfiguration(iqstateObject, firmwareVersion);
        }

        //Initializes IqBox fields: IsIqBoxPresent, IsIqBoxHas4To20, FlowDisplayStatus.
        private void ReadIqBoxConfiguration(IqState iqState, ushort uFirmwareVersion)
        {
            // Every member is reset first, so firmware that is too old or a box that reports no
            // flags leaves a consistent not-present state.
            IqBoxVersion = 0;
            IqBoxFlags = 0;

            IsIqBoxPresent = false;
            IsIqBoxHas4To20 = false;

            FlowDisplayStatus = Lang.SystemInformationSection_NotPresent;

            // Firmware below 104 skips the IqBox fields entirely; an unknown version of 0
            // therefore also reports no IqBox.
            if (uFirmwareVersion >= 104) //SAFE ALSO FOR UINT 0
            {
                IqBoxVersion = iqState.IqBoxVersion;
                IqBoxFlags = iqState.IqBoxFlags;

                // Any non-zero flag value marks the box present; only exactly 3 also sets
                // IsIqBoxHas4To20, so flags 1 or 2 keep the standard display text.
                if (IqBoxFlags >= 1)
                {
                    IsIqBoxPresent = true;

                    IsIqBoxHas4To20 = (IqBoxFlags == 3);

                    //Display Status for System Information Section on Device page.
                    FlowDisplayStatus = string.Format(Lang.SystemInformationSection_StandardDisplayPresent, (double)IqBoxVersion / 100);
                    // The version shown is IqBoxVersion divided by 100, so 105 displays as 1.05;
                    // the analog-output text replaces the standard text only when IsIqBoxHas4To20
                    // holds.
                    if (IsIqBoxHas4To20)
                    {
                        FlowDisplayStatus = string.Format(Lang.SystemInformationSection_AnalogOutputPresent,
                                        (double)IqBoxVersion / 100);
                    }
                }
            }
        }

        /// <summary>
        /// Reads every member from a sensor info's structures. The type checks come first and throw
        /// NonfatalApplicationException, so nothing else is read for unknown or unsupported
        /// instruments. Each firmware-gated block either reads the device field or assigns a fixed
        /// default. The smart-page snapshots are captured before the closing
        /// RecalculateSmartPageStatuses call, which needs ChannelShapeConfiguration and
        /// FlowSettingsConfiguration already built.
        /// </summary>
        private void ReadConfigurationFromSensorInfo(YssSensorInfo sensorInfo)
        {
            this.IqType = GetIqTypeFromSensorInfo(sensorInfo);

            if (this.IqType == IqType.Unknown)
            {
                throw new NonfatalApplicationException(Lang.Exceptions_ErrorReadingInstrumentType);
            }

            if (!GlobalUtilities.CheckInstrumentIsSupported(this.IqType.ToString()))
            {
                throw new NonfatalApplicationException(Lang.Exceptions_Wronginstrumenttype);
            }

            this.SerialNumber = sensorInfo.SystemInfo.SerialNumber;

            // Versions under 1000 are divided by 100 with two decimals and larger ones by 1000
            // with three: 195 shows as 1.95 and 2201 as 2.201, using the current culture's decimal
            // separator.
            if (sensorInfo.SystemInfo.InstrumentVersion < 1000)
                this.FirmwareVersion = (sensorInfo.SystemInfo.InstrumentVersion / 100.0).ToString("F2", NumberFormatInfo.CurrentInfo);
            else
                this.FirmwareVersion = (sensorInfo.SystemInfo.InstrumentVersion / 1000.0).ToString("F3", NumberFormatInfo.CurrentInfo);

            this.InstrumentVersion = sensorInfo.SystemInfo.InstrumentVersion;

            // The Info structure is dereferenced without a null check, and the option byte is read
            // as a boolean where any non-zero value enables the option.
            this.IsEliteOptionEnabled =
                0 != (byte)sensorInfo.get_Structures("Info").Get("applicationOptions.enableIqElite", "", ScriptDataType.Uint8);

            this.IsAnalogOutputOptionEnabled = true;

            // Pipe option bytes are read only from firmware 130; an unknown version of 0 therefore
            // reports the pipe option as disabled, even though IsPipeFirmware returns true for
            // that version.
            if (this.InstrumentVersion >= MinimumPipeFirmwareVersion)                
            {
                this.IsPipeOptionEnabled =
                    0 != (byte)sensorInfo.get_Structures("Info").Get("applicationOptions.enableIqPipe", "", ScriptDataType.Uint8);
            }
            else
            {
                this.IsPipeOptionEnabled = false;
            }

            PeldetroFixedValue iqSetup = sensorInfo.get_Structures("IQSetup");

            this.StandardSettingsChanged =
                0 != (int)iqSetup.Get("basicSetup.standardSettingsChanged", "", ScriptDataType.Uint32);

            this.FileName = (string)iqSetup.Get("basicSetup.fileName", "", ScriptDataType.String);

            this.SiteName = (string)iqSetup.Get("basicSetup.siteName", "", ScriptDataType.String);

            // Only OperatorName goes through DbNullReplace, which turns a DBNull from the
            // structure into an empty string; the other text fields are cast directly.
            this.OperatorName = (string)GlobalUtilities.DbNullReplace(iqSetup.Get("basicSetup.operatorName", "", ScriptDataType.String), "");

            this.Comments = (string)iqSetup.Get("basicSetup.userComments", "", ScriptDataType.String);

            // Duration and interval are read in the unit named by BaseUnits.Time.IqUnitName, the
            // same unit SaveToDevice writes them in.
            this.SampleDuration =
                (int)iqSetup.Get("basicSetup.flowSampleDuration", BaseUnits.Time.IqUnitName, ScriptDataType.Uint32);
            this.SampleInterval =
                (int)iqSetup.Get("basicSetup.flowSampleInterval", BaseUnits.Time.IqUnitName, ScriptDataType.Uint32);

            if (sensorInfo.SystemInfo.InstrumentVersion >= 192)
            {
                // The device stores megabytes while the setting counts tens of megabytes: 1000 MB
                // becomes 100, 15 becomes 1 after integer division, and anything under 20 ends up
                // as 1. SaveToDevice multiplies by 10 again, so 15 MB goes back as 10.
                this.MaxFileSize =
                    (int)iqSetup.Get("basicSetup.maxFileSizeMB", "", ScriptDataType.Uint32);

                this.MaxFileSize /= 10;

                if (this.MaxFileSize <= 1)
                    this.MaxFileSize = 1;

                this.ShowMaxFileSize = true;
            }
            else
            {
                // Without the field the size is fixed at 1000 and hidden.
                this.MaxFileSize = 1000;
                this.ShowMaxFileSize = false;
            }

            if (sensorInfo.SystemInfo.InstrumentVersion >= 50)
            {
                this.BatteryVoltage = (double)iqSetup.Get("basicSetup.batteryVoltage", "", ScriptDataType.Single);
                this.BatteryCapacity = (double)iqSetup.Get("basicSetup.batteryCapacity", "", ScriptDataType.Single);
            }
            else
            {
                this.BatteryVoltage = 12;
                this.BatteryCapacity = 0;
            }
            this.AlignSampleToHour = (AlignSampleToHour)(int)iqSetup.Get("basicSetup.alignFlowSampleToHour", "", ScriptDataType.Uint32);

            // Salinity is read and written in the unit named by BaseUnits.Salinity.IqUnitName.
            this.WaterSalinity =
                (double)iqSetup.Get("basicSetup.userSalinity", BaseUnits.Salinity.IqUnitName, ScriptDataType.Single);

            this.RecordSubsampleProfiles =
                (int)iqSetup.Get("advancedSetup.RecordSubSampleProfiles", "", ScriptDataType.Uint32);

            this.SubSampleInterval =
                (int)iqSetup.Get("advancedSetup.flowSubSampleInterval", "", ScriptDataType.Uint32);

            this.RecordAdpFile =
                0 != (byte)iqSetup.Get("advancedSetup.RecordAdpFile", "", ScriptDataType.Uint8);

            this.RealTimeOutputType =
                (RealTimeOutputType)(int)iqSetup.Get("basicSetup.outputFormat", "", ScriptDataType.Uint32);

            if (sensorInfo.SystemInfo.InstrumentVersion >= 160)
            {
                // These device fields are unsigned integers that pass through int, so the double
                // properties hold whole numbers on this path; only the two temperature limits are
                // read as singles.
                this.VerticalBeamPercentGood = (int)iqSetup.Get("advancedSetup.minimumVbPercentGood",
                    "", ScriptDataType.Uint32);
                this.MaxHoursNoPressureAdjust = (int)iqSetup.Get("advancedSetup.maxHoursNoPressureAdjust",
                    "", ScriptDataType.Uint32);
                this.MaximumSystemTiltWarning = (int)iqSetup.Get("advancedSetup.maxTiltWarning",
                    "", ScriptDataType.Uint32);
                this.MaximumSystemTiltChangeWarning = (int)iqSetup.Get("advancedSetup.maxTiltChangeDeg01",
                    "", ScriptDataType.Uint32);
                this.MaximumTemperatureWarning = (double)iqSetup.Get("advancedSetup.maxTemperatureWarning",
                    "", ScriptDataType.Single);
                this.MinimumTemperatureWarning = (double)iqSetup.Get("advancedSetup.minTemperatureWarning",
                    "", ScriptDataType.Single);
                this.MaximumBeamSnrDifferenceWarning = (int)iqSetup.Get("advancedSetup.snrDifferenceWarning",
                    "", ScriptDataType.Uint32);
            }
            else
            {
                this.VerticalBeamPercentGood = 30;
                this.MaxHoursNoPressureAdjust = 6;
                this.MaximumSystemTiltWarning = 5;
                this.MaximumSystemTiltChangeWarning = 0.2;
                this.MaximumTemperatureWarning = 80;
                this.MinimumTemperatureWarning = -10;
                this.MaximumBeamSnrDifferenceWarning = 30;
            }

            if (sensorInfo.SystemInfo.InstrumentVersion >= 195)
            {
                this.WaterDetectionMethod = (int)iqSetup.Get("advancedSetup.waterDetectionMethod",
                    "", ScriptDataType.Uint32);
                this.WaterDetectionSnr = (int)iqSetup.Get("advancedSetup.waterDetectionSnr",
                   "", ScriptDataType.Uint32);
            }
            else
            {
                this.WaterDetectionMethod = 0; //SNR
                this.WaterDetectionSnr = 120;
            }

            // Firmware 2201 gates the indexing, output coordinate, deploy start, temperature and
            // sound-speed settings; every field here has a default in the else branch and a
            // matching write in SaveToDevice under the same gate.
            if (sensorInfo.SystemInfo.InstrumentVersion >= 2201)
            {
                this.IsIndexingEnabled = true;
                //indexing and related fields
                byte isindexing = (byte)iqSetup.Get("indexingModeInfo.isIndexing", "", ScriptDataType.Uint8);
                this.IsIndexing = isindexing > 0;

                this.OriginalRealTimeOutputType =
                    (RealTimeOutputType)(byte)iqSetup.Get("indexingModeInfo.preIndexingOutputFormat", "", ScriptDataType.Uint8);
                this.OriginalAlignSampleToHour =
                    (AlignSampleToHour)(byte)iqSetup.Get("indexingModeInfo.preIndexingAlignSample", "", ScriptDataType.Uint8);

                //timespan and time of day:
                this.IndexStartTime =
                    (DateTime)iqSetup.Get("indexingModeInfo.indexStartTime", "", ScriptDataType.Date);

                this.IndexTimeSpan = (int)iqSetup.Get("indexingModeInfo.indexingTimeSpanMinutes", "", ScriptDataType.Uint32);

                //normal op param:
                this.OriginalSampleDuration =
                    (int)iqSetup.Get("indexingModeInfo.preIndexingDuration", BaseUnits.Time.IqUnitName, ScriptDataType.Uint32);
                this.OriginalSampleInterval =
                    (int)iqSetup.Get("indexingModeInfo.preIndexingInterval", BaseUnits.Time.IqUnitName, ScriptDataType.Uint32);

                //indexing mode op param:
                this.IndexDuration = (int)iqSetup.Get("indexingModeInfo.indexingDuration", BaseUnits.Time.IqUnitName, ScriptDataType.Uint32);
                this.IndexInterval = (int)iqSetup.Get("indexingModeInfo.indexingInterval", BaseUnits.Time.IqUnitName, ScriptDataType.Uint32);

                this.OutputCoordinateSystem = (IqCoordinateSystem)(byte)iqSetup.Get("basicSetup.outputCoordSys", "", ScriptDataType.Uint8);

                //deploy start date and time
                //deployDateAndTime: need to take UTC offset and time adjust into account when displaying.

                DateTime deployTime = (DateTime)iqSetup.Get("basicSetup.startSampleTime", "", ScriptDataType.Date);
                DateTime deployDate = (DateTime)iqSetup.Get("basicSetup.startSampleDate", "", ScriptDataType.Date);

                // The date field supplies the day and the time field holds the time of day counted
                // from the epoch, so subtracting the epoch leaves a plain offset to add. For a
                // start two days and six hours after the epoch, deployDate is the epoch plus two
                // days, deployTime the epoch plus six hours, and the sum is the epoch plus two
                // days and six hours.
                this.DeployStartingDateTime = deployDate.Add(deployTime.Subtract(new DateTime(2000, 1, 1, 0, 0, 0)));
                // Output coordinate selection is offered only with the elite option.
                this.IsOutputCoordinateSystemEnabled = this.IsEliteOptionEnabled;
                this.IsDeployable = true;

                // WaterTemperatureMode and WaterTemperature
                this.WaterTemperatureMode = (IqTemperatureMode)(byte)iqSetup.Get("advancedSetup.useMeasuredTemperature", "", ScriptDataType.Uint8);
                double rawUserTemperature = (double)iqSetup.Get("advancedSetup.userTemperature", "", ScriptDataType.Single);

                // The stored user temperature goes through the temperature type's
                // ConvertFromBaseUnit before it is kept.
                this.WaterTemperature = TemperatureMeasurementType.Instance.BaseUnit.ConvertFromBaseUnit(rawUserTemperature);
                this.IsTemperatureEnabled = true;

                // WaterSoundSpeedMode and fixed speed
                double fixedSoundSpeed = (double)iqSetup.Get("advancedSetup.fixedSoundSpeed", "", ScriptDataType.Single);
                if (fixedSoundSpeed <= 0)
                {
                    this.WaterSoundSpeedMode = IqSoundSpeedMode.Computed;
                    this.WaterSoundSpeed = 0;
                }
                else
                {
                    this.WaterSoundSpeedMode = IqSoundSpeedMode.Fixed;
                    this.WaterSoundSpeed = (int)fixedSoundSpeed;
                }
                this.IsSoundSpeedEnabled = true;
            }
            else
            {
                this.IsIndexingEnabled = false;
                this.IsIndexing = false;
                this.OriginalRealTimeOutputType = Devices.RealTimeOutputType.Ycp;
                this.OriginalAlignSampleToHour = Devices.AlignSampleToHour.DoNotAlign;
                this.IndexStartTime = new DateTime(2010, 1, 1, 0, 0, 0);
                this.OriginalSampleDuration = 60;
                this.OriginalSampleInterval = 60;
                this.IndexDuration = 60;
                this.IndexInterval = 60;
                this.IndexTimeSpan = 60;
                this.OutputCoordinateSystem = Devices.IqCoordinateSystem.Xyz;
                this.IsOutputCoordinateSystemEnabled = false;
                DeployStartingDateTime = new DateTime(2000, 1, 1, 0, 0, 0);
                this.IsDeployable = false;
                
                this.WaterTemperatureMode = Devices.IqTemperatureMode.Measured;
                this.WaterTemperature = 20;
                this.IsTemperatureEnabled = false;

                this.WaterSoundSpeedMode = Devices.IqSoundSpeedMode.Computed;
                this.WaterSoundSpeed = 0;
                this.IsSoundSpeedEnabled = false;
            }

            if (sensorInfo.SystemInfo.InstrumentVersion >= 2207)
            {
                MaxMinutesContinuosVolumeIsSaved = (int)iqSetup.Get("basicSetup.minBeforeLastVolReset",
                    "", ScriptDataType.Uint32);
            }
            else
            {
                MaxMinutesContinuosVolumeIsSaved = 60;
            }

            //Flow and System Settings
            this.ChannelShapeChanged =
                0 != (int)iqSetup.Get("flowSetup.channelShapeChanged", "", ScriptDataType.Uint32);

            // Both sub-configurations parse their own parts of IQSetup using the firmware version;
            // they have to exist before RecalculateSmartPageStatuses at the end of this method,
            // which validates the channel through them.
            this.ChannelShapeConfiguration =
                new ChannelShapeConfiguration(iqSetup, sensorInfo.SystemInfo.InstrumentVersion);

            this.FlowSettingsChanged =
                0 != (int)iqSetup.Get("flowSetup.flowSettingsChanged", "", ScriptDataType.Uint32);

            this.FlowSettingsConfiguration =
                new FlowSettingsConfiguration(iqSetup, sensorInfo.SystemInfo.InstrumentVersion);

            //Output Settings
            this.RealTimeOutputSettingsChanged =
                0 != (int)iqSetup.Get("basicSetup.realTimeSettingsChanged", "", ScriptDataType.Uint32);

            //Units
            this.UnitsConfiguration = new UnitsConfiguration(
                Talrarel.Framework.Units.LengthMeasurementType.Instance.BaseUnit,
                Talrarel.Framework.Units.VelocityMeasurementType.Instance.BaseUnit,
                Talrarel.Framework.Units.FlowMeasurementType.Instance.BaseUnit,
                Talrarel.Framework.Units.VolumeMeasurementType.Instance.BaseUnit,
                Talrarel.Framework.Units.AreaMeasurementType.Instance.BaseUnit,
                Talrarel.Framework.Units.TemperatureMeasurementType.Instance.BaseUnit,
                Talrarel.Framework.Units.SoundSpeedMeasurementType.Instance.BaseUnit,
                Talrarel.Framework.Units.PressureMeasurementType.Instance.BaseUnit);

            // GetUnitsConfiguration returns a new object that replaces the base-unit one; the
            // analog channels built below receive this result.
            this.UnitsConfiguration = this.UnitsConfiguration.GetUnitsConfiguration(iqSetup, sensorInfo.SystemInfo.InstrumentVersion);


            //Modbus Communication
            this.ModbusAddress =
                (int)iqSetup.Get("modbusSetup.address", "", ScriptDataType.Uint32);
            this.ModbusBaudRate =
                (ModbusBaudRate)(int)iqSetup.Get("modbusSetup.baudRate", "", ScriptDataType.Uint32);
            this.ModbusParity =
                (ModbusParity)(int)iqSetup.Get("modbusSetup.parity", "", ScriptDataType.Uint32);
            this.ModbusFloatFormat =
                (ModbusFloatFormat)(int)iqSetup.Get("modbusSetup.inverseFloat", "", ScriptDataType.Uint32);

            //SDI-12 Communication
            //Read SDI-12 Address as Int, convert to char
            this.Sdi12Address = ((char)(int)iqSetup.Get("sdi12Setup.address", "", ScriptDataType.Uint32)).ToString(CultureInfo.InvariantCulture);

            if (sensorInfo.SystemInfo.InstrumentVersion >= 2204)
            {
                this.Sdi12OutputFormat =
                    (Sdi12OutputFormat)(byte)iqSetup.Get("basicSetup.outputSdi12Format", "", ScriptDataType.Uint8);
                ShowSdiOutputFormatOptions = true;
            }
            else
            {
                this.Sdi12OutputFormat = Devices.Sdi12OutputFormat.Default;
                ShowSdiOutputFormatOptions = false;
            }

            //Analog Output Settings
            this.AnalogOutputType =
                (AnalogOutputType)(int)iqSetup.Get("aoSetup.aoType", "", ScriptDataType.Uint32);

            // Channels are read by index 0 to 3 from the dataVariable, minValue and maxValue
            // arrays and numbered 1 to 4; indices are formatted with the invariant culture so the
            // key text never depends on locale.
            var analogOutputChannels = new List<AnalogOutputChannelConfiguration>();

            for (int channel = 0; channel < NumberOfAnalogOutputChannels; channel++)
            {
                var dataVariable =
                    (AnalogOutputVariable)(int)iqSetup.Get("aoSetup.dataVariable[" + channel.ToString(CultureInfo.InvariantCulture.NumberFormat) + "]",
                                                                            "",
                                                                            ScriptDataType.Uint32);

                double minValue =
                    (double)iqSetup.Get("aoSetup.minValue[" + channel.ToString(CultureInfo.InvariantCulture.NumberFormat) + "]",
                                                         "",
                                                         ScriptDataType.Single);
                double maxValue =
                    (double)iqSetup.Get("aoSetup.maxValue[" + channel.ToString(CultureInfo.InvariantCulture.NumberFormat) + "]",
                                                         "",
                                                         ScriptDataType.Single);

                analogOutputChannels.Add(new AnalogOutputChannelConfiguration(channel + 1,
                                                                              dataVariable,
                                                                              minValue,
                                                                              maxValue,
                                                                              this.UnitsConfiguration));
            }

            this.AnalogOutputChannels = analogOutputChannels.ToArray();

            //Beam Info
            PeldetroFixedValue info = sensorInfo.get_Structures("Info");
            var beams = new List<BeamInfoConfiguration>();

            for (int i = 0; i < NumberofBeams; i++)
            {
                double beamOffset1 =
                    (double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].beamOffset[0]", "m", ScriptDataType.Single);
                double beamOffset2 =
                    (double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].beamOffset[1]", "m", ScriptDataType.Single);
                double beamOffset3 =
                    (double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].beamOffset[2]", "m", ScriptDataType.Single);
                double beamAzimuth =
                    (double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].beamAzimuth", "rad", ScriptDataType.Single);
                double beamElevation =
                    (double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].beamElevation", "rad", ScriptDataType.Single);
                double maximumRange =
                    (double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].maximumRange", "m", ScriptDataType.Single);
                double frequency =
                    (double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].systemFrequency", "Hz", ScriptDataType.Single);

                //default SNR conversion
                double snrScale = 0.1;
                double snrOffset = 0;
                // From firmware 2201 each beam may carry its own SNR scale and offset. A scale
                // whose magnitude is 0.0001 or less is treated as unset and the defaults 0.1 and 0
                // are kept, including the offset; otherwise both values read replace them. For
                // example a scale of 0 keeps 0.1 and 0, while 0.05 is used with its own offset.
                if (sensorInfo.SystemInfo.InstrumentVersion >= 2201)
                {
                    double readSnrScale =
                        (double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].snrScale", "", ScriptDataType.Single);

                    double readSnrOffset =
                        (double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].snrOffset", "", ScriptDataType.Single);

                    //test for valid data
                    if (Math.Abs(readSnrScale) > 0.0001)
                    {
                        snrScale = readSnrScale;
                        snrOffset = readSnrOffset;
                    }
                }

                // Beam numbers start at 1, and the frequency is passed before the three offsets.
                beams.Add(new BeamInfoConfiguration(i + 1,
                                                    frequency,                                                    
                                                    beamOffset1,
                                                    beamOffset2,
                                                    beamOffset3,
                                                    beamAzimuth,
                                                    beamElevation,
                                                    maximumRange,
                                                    snrScale,
                                                    snrOffset));
            }

            this.BeamInfo = beams.ToArray();

            // Each status is assigned to both the public property and its _original twin in one
            // chained assignment, so right after this block they agree; the
            // RecalculateSmartPageStatuses call below then overwrites only the public ones.
            this.SmartPageSystemInfoStatus =
                this._originalSmartPageSystemInfoStatus =
                (SmartPageStatus)(byte)(int)iqSetup.Get("smartPageStatus.systemInfo", "", ScriptDataType.Uint32);
            this.SmartPageStandardSettingsStatus =
                this._originalSmartPageStandardSettingsStatus =
                (SmartPageStatus)(byte)(int)iqSetup.Get("smartPageStatus.standardSettings", "", ScriptDataType.Uint32);
            this.SmartPageChannelShapeStatus =
                this._originalSmartPageChannelShapeStatus =
                (SmartPageStatus)(byte)(int)iqSetup.Get("smartPageStatus.channelShape", "", ScriptDataType.Uint32);
            this.SmartPageFlowSettingsStatus =
                this._originalSmartPageFlowSettingsStatus =
                (SmartPageStatus)(byte)(int)iqSetup.Get("smartPageStatus.flowParameters", "", ScriptDataType.Uint32);
            this.SmartPageRealTimeOutputSettingsStatus =
                this._originalSmartPageRealTimeOutputSettingsStatus =
                (SmartPageStatus)(byte)(int)iqSetup.Get("smartPageStatus.realTimeOutput", "", ScriptDataType.Uint32);


            // IqState is set only when the structure exists; otherwise it stays null.
            PeldetroFixedValue iqstate = sensorInfo.get_Structures("iqState");
            if (iqstate != null)
            {
                this.IqState = new IqState(iqstate, sensorInfo.SystemInfo.InstrumentVersion);
            }

            this.HasSetupStructure = (sensorInfo.get_Structures("Setup") != null);
            //determine if recorder enabled:
            if (sensorInfo.SystemInfo.InstrumentVersion < 2211)
            {
                this.IsRecorderEnabled = true;
            }
            else
            {
                // From firmware 2211 the Setup structure is dereferenced without a null check, so
                // it has to be present for this read.
                PeldetroFixedValue setup = sensorInfo.get_Structures("Setup");
                byte yscriSetting = (byte)setup.Get("daqSetup.recorderEnabled", "", ScriptDataType.Uint8);
                byte yiqSetting = (byte)iqSetup.Get("advancedSetup.recorderEnabled", "", ScriptDataType.Uint8);
                if ((yscriSetting == 1) || (yiqSetting == 1))
                {
                    this.IsRecorderEnabled = true;
                }
                else // unless both are false do we consider it disabled
                {
                    this.IsRecorderEnabled = false;
                }
            }

            //read disable skew beams. 
            if (sensorInfo.SystemInfo.InstrumentVersion < 2222)
            {
                this.DisableSkewBeams = false;
            }
            else
            {
                PeldetroFixedValue setup = sensorInfo.get_Structures("Setup");
                byte ydisableSetting = (byte)iqSetup.Get("flowSetup.disableBeams", "", ScriptDataType.Uint8);
                //flag value 34 means the skew beams are disabled
                if (ydisableSetting == 34)
                {
                    this.DisableSkewBeams = true;
                }
                else
                {
                    this.DisableSkewBeams = false;
                }
            }

            // Recomputes the statuses from the values just read; HasSmartPageStatusChanges then
            // compares these with the device snapshots taken above.
            RecalculateSmartPageStatuses();

            //Older firmware has a defect where the status would not update if the channel shape was changing
            if (sensorInfo.SystemInfo.InstrumentVersion < 2201)
            {
                // Only the exact pair of channel shape invalid and flow OK is changed: the invalid
                // mark moves onto the flow status and channel shape becomes OK.
                if (this._originalSmartPageChannelShapeStatus == SmartPageStatus.ChannelSettingsInvalidChannelDefinition && 
                    this._originalSmartPageFlowSettingsStatus == SmartPageStatus.CommonOk)
                {
                    this.SmartPageChannelShapeStatus = SmartPageStatus.CommonOk;
                    this.SmartPageFlowSettingsStatus = SmartPageStatus.ChannelSettingsInvalidChannelDefinition;
                }
            }
        }

        /// <summary>
        /// Loads a settings file written by SaveToFile; keys the file lacks fall back to the
        /// defaults in the private constructor.
        /// </summary>
        public DeviceConfiguration(string filePath)
            : this(PropertyBag.OpenExisting(filePath))
        {
        }

        /// <summary>
        /// Reads each member by key with a default, so older or partial files still load. It reads
        /// none of the device-only members and does not run RecalculateSmartPageStatuses, so the
        /// statuses, change flags and instrument identity stay at their type defaults. Clone also
        /// builds its copy through here.
        /// </summary>
        private DeviceConfiguration(PropertyBag serializationInfo)
        {
            this.IqType = serializationInfo.GetEnum<IqType>("IqType", IqType.OpenChannel);
            this.IsEliteOptionEnabled = serializationInfo.GetBoolean("IsEliteOptionEnabled");
            this.IsPipeOptionEnabled = serializationInfo.GetBoolean("IsPipeOptionEnabled", false);
            this.IsAnalogOutputOptionEnabled = serializationInfo.GetBoolean("IsAnalogOutputOptionEnabled", true);
            this.FileName = serializationInfo.GetString("FileName", "");
            this.SiteName = serializationInfo.GetString("SiteName", "");
            this.OperatorName = serializationInfo.GetString("OperatorName", "");
            this.Comments = serializationInfo.GetString("Comments", "");
            this.SampleDuration = serializationInfo.GetInt32("SampleDuration", 2 * 60);
            this.SampleInterval = serializationInfo.GetInt32("SampleInterval", 15 * 60);
            this.MaxFileSize = serializationInfo.GetInt32("MaxFileSize", 1000);
            this.BatteryVoltage = serializationInfo.GetDouble("BatteryVoltage", 12);
            this.BatteryCapacity = serializationInfo.GetDouble("BatteryCapacity", 0);
            this.AlignSampleToHour = serializationInfo.GetEnum<AlignSampleToHour>("AlignSampleToHour", AlignSampleToHour.DoNotAlign);
            this.WaterSalinity = serializationInfo.GetDouble("WaterSalinity", 0);
            // The default depends on IsEliteOptionEnabled, so that key has to be read first.
            this.RecordSubsampleProfiles =
                serializationInfo.GetInt32("RecordSubsampleProfiles", this.RecordSubsampleProfilesDefaultValue);
            // The fallback is the property's current value, which at this point in construction is
            // still false.
            this.RecordAdpFile = serializationInfo.GetBoolean("RecordAdpFile", this.RecordAdpFile);
            this.RealTimeOutputType = serializationInfo.GetEnum<RealTimeOutputType>("RealTimeOutputType", RealTimeOutputType.Ycp);
            this.ShowMaxFileSize = serializationInfo.GetBoolean("ShowMaxFileSize", true);
            this.VerticalBeamPercentGood = serializationInfo.GetDouble("VerticalBeamPercentGood", 30);
            this.MaxHoursNoPressureAdjust = serializationInfo.GetInt32("MaxHoursNoPressureAdjust", 6);
            this.MaxMinutesContinuosVolumeIsSaved = serializationInfo.GetInt32("MaxMinutesContinuosVolumeIsSaved", 60);
            this.MaximumSystemTiltWarning = serializationInfo.GetDouble("MaximumSystemTiltWarning", 5);
            this.MaximumSystemTiltChangeWarning = serializationInfo.GetDouble("MaximumSystemTiltChangeWarning", 20);
            this.MaximumTemperatureWarning = serializationInfo.GetDouble("MaximumTemperatureWarning", 80);
            this.MinimumTemperatureWarning = serializationInfo.GetDouble("MinimumTemperatureWarning", -10);
            this.MaximumBeamSnrDifferenceWarning = serializationInfo.GetDouble("MaximumBeamSnrDifferenceWarning", 30);
            this.WaterDetectionMethod = serializationInfo.GetInt32("WaterDetectionMethod", 0);
            this.WaterDetectionSnr = serializationInfo.GetInt32("WaterDetectionSnr", 120);

            this.IsIndexingEnabled = serializationInfo.GetBoolean("IsIndexingEnabled", false);
            this.IsIndexing = serializationInfo.GetBoolean("IsIndexing", false);
            this.OriginalRealTimeOutputType = serializationInfo.GetEnum<RealTimeOutputType>("OriginalRealTimeOutputType", RealTimeOutputType.Ycp);
            OriginalAlignSampleToHour = serializationInfo.GetEnum<AlignSampleToHour>("OriginalAlignSampleToHour", AlignSampleToHour.DoNotAlign);
            // Dates are stored in the round-trip format, so the time of day survives a file round
            // trip; files holding only a long date string come back as midnight. Parsing
            // uses the current culture, so a file written under another culture may fail to parse.
            this.IndexStartTime = DateTime.Parse(serializationInfo.GetString("IndexStartTime", new DateTime(2010, 1, 1, 0, 0, 0).ToLongDateString()));
            this.OriginalSampleDuration = serializationInfo.GetInt32("OriginalSampleDuration", 60);
            this.OriginalSampleInterval = serializationInfo.GetInt32("OriginalSampleInterval", 60);
            this.IndexDuration = serializationInfo.GetInt32("IndexDuration", 60);
            this.IndexInterval = serializationInfo.GetInt32("IndexInterval", 60);
            this.IndexTimeSpan = serializationInfo.GetInt32("IndexTimeSpan", 60);
            this.OutputCoordinateSystem = serializationInfo.GetEnum<IqCoordinateSystem>("OutputCoordinateSystem", IqCoordinateSystem.Xyz);
            // The deploy start is read under the key DeployStartDateTime, matching Serialize
            // rather than the property name.
            this.DeployStartingDateTime =
                DateTime.Parse(serializationInfo.GetString("DeployStartDateTime", (new DateTime(2010, 1, 1, 0,0,0)).ToLongDateString()));
            this.WaterTemperatureMode = serializationInfo.GetEnum<IqTemperatureMode>("WaterTemperatureMode", IqTemperatureMode.Measured);
            this.WaterTemperature = serializationInfo.GetDouble("WaterTemperature", WaterTemperature);
            this.IsTemperatureEnabled = serializationInfo.GetBoolean("IsTemperatureEnabled", true);
            this.WaterSoundSpeedMode = serializationInfo.GetEnum<IqSoundSpeedMode>("WaterSoundSpeedMode", IqSoundSpeedMode.Computed);
            this.WaterSoundSpeed = serializationInfo.GetInt32("WaterSoundSpeed", 0);
            this.IsSoundSpeedEnabled = serializationInfo.GetBoolean("IsSoundSpeedEnabled", true);
            this.FilePathLocal = serializationInfo.GetString("FilePathLocal", "");
            IsRecorderEnabled = serializationInfo.GetBoolean("IsRecorderEnabled", true);
            DisableSkewBeams = serializationInfo.GetBoolean("DisableSkewBeams", false);

            // Nested property bags hold the channel and flow settings; if either lookup throws
            // PersistenceException, both are rebuilt from the top-level bag, so a flat file layout
            // still loads. A failure in the second constructor also rebuilds the first one from
            // the top level.
            try
            {
                this.ChannelShapeConfiguration = new ChannelShapeConfiguration(serializationInfo.GetPropertyBag("ChannelShapeConfiguration"));
                this.FlowSettingsConfiguration = new FlowSettingsConfiguration(serializationInfo.GetPropertyBag("FlowSettingsConfiguration"));
            }
            catch (PersistenceException)
            {
                this.ChannelShapeConfiguration = new ChannelShapeConfiguration(serializationInfo);
                this.FlowSettingsConfiguration = new FlowSettingsConfiguration(serializationInfo);
            }
            
            // UnitsConfiguration has to be built before the analog channels below, which receive
            // it.
            this.UnitsConfiguration = new UnitsConfiguration(serializationInfo.GetPropertyBag("UnitsConfiguration", null));
            this.ModbusAddress = serializationInfo.GetInt32("ModbusAddress", 1);
            this.ModbusBaudRate = serializationInfo.GetEnum<ModbusBaudRate>("ModbusBaudRate", ModbusBaudRate.BaudRate0);
            this.ModbusParity = serializationInfo.GetEnum<ModbusParity>("ModbusParity", ModbusParity.None);
            this.ModbusFloatFormat = serializationInfo.GetEnum<ModbusFloatFormat>("ModbusFloatFormat", ModbusFloatFormat.IeeeStandardFloatingPoint);
            this.Sdi12Address = serializationInfo.GetString("Sdi12Address", "");
            this.Sdi12OutputFormat = serializationInfo.GetEnum<Sdi12OutputFormat>("Sdi12OutputFormat", Sdi12OutputFormat.Default);
            this.ShowSdiOutputFormatOptions = serializationInfo.GetBoolean("ShowSdiOutputFormatOptions", false);
            this.AnalogOutputType = serializationInfo.GetEnum<AnalogOutputType>("AnalogOutputType", AnalogOutputType.Current);
            this.AnalogOutputChannels = new AnalogOutputChannelConfiguration[NumberOfAnalogOutputChannels];

            // A stored list shorter than four leaves the trailing channels as NoOutput with range
            // 0 to 1; stored entries beyond the fourth are ignored.
            IList<PropertyBag> analogOutputChannels = serializationInfo.GetPropertyBagList("AnalogOutputChannels", new PropertyBag[0]);

            for (int channel = 0; channel < NumberOfAnalogOutputChannels; channel++)
            {
                this.AnalogOutputChannels[channel] = channel >= analogOutputChannels.Count ?
                                                        new AnalogOutputChannelConfiguration(channel + 1, AnalogOutputVariable.NoOutput, 0, 1, this.UnitsConfiguration) :
                                                        new AnalogOutputChannelConfiguration(channel + 1, analogOutputChannels[channel], this.UnitsConfiguration);
            }

            double[] beamOffset1s;
            double[] beamOffset2s;
            double[] beamOffset3s;
            double[] beamAzimuths;
            double[] beamElevations;
            double[] maximumRanges;
            double[] frequencies;
            double[] snrScales;
            double[] snrOffsets;
            // Default beam geometry by type, used only for beam indices the file does not provide:
            // pipe instruments get one set of tables, every other type the other. Each array holds
            // five entries indexed by beam.
            if (this.IqType == IqType.Pipe)
            {
                //0, 1, 2, 3 -> gamma 120 degrees (2.1), 4 (gamma 180, no angle change)
                beamOffset1s = new double[5] { -0.027, 0.207, -0.039, -0.039, 0 };
                beamOffset2s = new double[5] {  0.000, 0,      0.021, -0.021, 0 };
                beamOffset3s = new double[5] { -0.005, -0.005, -0.016, -0.016, 0 };
                beamAzimuths = new double[5] { 3.142,  0,      2.356, 3.927,  0 }; 
                beamElevations = new double[5] { 0.436, 0.436, 0.646, 0.646,  0 };
                maximumRanges = new double[5] { 5, 5, 5, 5, 6 };
                frequencies = new double[5] { 3000000, 3000000, 3000000, 3000000, 3000000 };

                snrScales = new double[5] { 0.1, 0.1, 0.1, 0.1, 0.1 };
                snrOffsets = new double[5];
            }
            else
            {
                beamOffset1s = new double[5] { -0.028, 0.193, -0.015, -0.015, 0 };
                beamOffset2s = new double[5] { 0, 0, 0.038, -0.038, 0 };
                beamOffset3s = new double[5] { -0.006, -0.006, -0.011, -0.011, 0 };
                beamAzimuths = new double[5] { 3.142, 0, 2.094, 4.189, 0 };
                beamElevations = new double[5] { 0.436, 0.436, 1.047, 1.047, 0 };
                maximumRanges = new double[5] { 5, 5, 5, 5, 6 };
                frequencies = new double[5] { 3000000, 3000000, 3000000, 3000000, 3000000 };

                snrScales = new double[5] { 0.1, 0.1, 0.1, 0.1, 0.1 };
                snrOffsets = new double[5];
            }

            // Always five beams, whatever the file lists; entries past the fifth are ignored.
            this.BeamInfo = new BeamInfoConfiguration[5];

            IList<PropertyBag> beamInfos = serializationInfo.GetPropertyBagList("BeamInfo", new PropertyBag[0]);

            for (int beamIndex = 0; beamIndex < 5; beamIndex++)
            {
                this.BeamInfo[beamIndex] = beamIndex >= beamInfos.Count ?
                                           new BeamInfoConfiguration(beamIndex + 1,
                                                                     frequencies[beamIndex],
                                                                     beamOffset1s[beamIndex],
                                                                     beamOffset2s[beamIndex],
                                                                     beamOffset3s[beamIndex],
                                                                     beamAzimuths[beamIndex],
                                                                     beamElevations[beamIndex],
                                                                     maximumRanges[beamIndex],
                                                                     snrScales[beamIndex],
                                                                     snrOffsets[beamIndex]) :
                                           new BeamInfoConfiguration(beamIndex + 1, beamInfos[beamIndex]);
            }
        }

        #endregion

        #region Save Configuration On Device

        /// <summary>
        /// Writes this configuration into the live session's IQSetup and Setup structures and sends
        /// them. Free space and statuses are refreshed first so the statuses written are current.
        /// Each field is written only under its firmware gate; IQSetup is sent with a 10000 timeout
        /// and then Setup with 5000, either failure throws IOException, and Setup is not sent if
        /// IQSetup failed.
        /// </summary>
        public void SaveToDevice(RealtimeSession realTimeSession)
        {
            this.FreeSpacePercent = GetFreeSpacePercent(realTimeSession);
            RecalculateSmartPageStatuses();

            // Here an unsupported type throws IOException, and the check uses the type reported by
            // the ycp session.
            if (!GlobalUtilities.CheckInstrumentIsSupported(realTimeSession.ycp.SystemInfo.InstrumentType))
            {
                throw new IOException(Lang.Exceptions_Wronginstrumenttype);
            }

            PeldetroFixedValue iqSetup = realTimeSession.sensorInfo.get_Structures("IQSetup");
            // Both structures come from the session's sensor info and are modified in place; they
            // are what SetVarValue sends at the end.
            PeldetroFixedValue setup = realTimeSession.sensorInfo.get_Structures("Setup");

            // Boolean flags are sent as 1 or 0.
            iqSetup.Set("basicSetup.standardSettingsChanged", "", (this.StandardSettingsChanged ? 1 : 0));
            iqSetup.Set("basicSetup.fileName", "", this.FileName);
            iqSetup.Set("basicSetup.siteName", "", this.SiteName);
            iqSetup.Set("basicSetup.operatorName", "", this.OperatorName);
            iqSetup.Set("basicSetup.userComments", "", this.Comments);
            iqSetup.Set("basicSetup.flowSampleDuration", BaseUnits.Time.IqUnitName, this.SampleDuration);
            iqSetup.Set("basicSetup.flowSampleInterval", BaseUnits.Time.IqUnitName, this.SampleInterval);
            if (realTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 192)
            {
                // MaxFileSize counts tens of megabytes, so 100 is written as 1000 MB.
                iqSetup.Set("basicSetup.maxFileSizeMB", "", this.MaxFileSize * 10);
            }
            if (realTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 48)
            {
                iqSetup.Set("basicSetup.batteryVoltage", "", BatteryVoltage);
                iqSetup.Set("basicSetup.batteryCapacity", "", BatteryCapacity);
            }
            iqSetup.Set("basicSetup.alignFlowSampleToHour", "", AlignSampleToHour);

            iqSetup.Set("basicSetup.userSalinity", BaseUnits.Salinity.IqUnitName, this.WaterSalinity);

            iqSetup.Set("advancedSetup.RecordSubSampleProfiles", "", this.RecordSubsampleProfiles);
            iqSetup.Set("advancedSetup.RecordAdpFile", "", (this.RecordAdpFile ? 1 : 0));

            iqSetup.Set("basicSetup.outputFormat", "", (int)this.RealTimeOutputType);

            iqSetup.Set("advancedSetup.minimumVbPercentGood", "", (int)this.VerticalBeamPercentGood);
            iqSetup.Set("advancedSetup.maxTiltWarning", "", (int)this.MaximumSystemTiltWarning);
            iqSetup.Set("advancedSetup.maxTiltChangeDeg01", "", (int)this.MaximumSystemTiltChangeWarning);
            iqSetup.Set("advancedSetup.maxTemperatureWarning", "", this.MaximumTemperatureWarning);
            iqSetup.Set("advancedSetup.minTemperatureWarning", "", this.MinimumTemperatureWarning);
            iqSetup.Set("advancedSetup.snrDifferenceWarning", "", (int)this.MaximumBeamSnrDifferenceWarning);
            iqSetup.Set("advancedSetup.maxHoursNoPressureAdjust", "", this.MaxHoursNoPressureAdjust);

            iqSetup.Set("basicSetup.minBeforeLastVolReset", "", this.MaxMinutesContinuosVolumeIsSaved);

            if (realTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 195)
            {
                iqSetup.Set("advancedSetup.waterDetectionMethod", "", (byte)WaterDetectionMethod);
                iqSetup.Set("advancedSetup.waterDetectionSnr", "", (byte)WaterDetectionSnr);
            }

            //In-water indexing is enabled
            if (realTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2201)
            {
                if (this.IsIndexing)
                {
                    iqSetup.Set("indexingModeInfo.isIndexing", "", (byte)1);
                }
                else
                {
                    iqSetup.Set("indexingModeInfo.isIndexing", "", (byte)0);
                }

                // Pre-indexing output format and alignment are written as single bytes, the same
                // width the read uses.
                iqSetup.Set("indexingModeInfo.preIndexingOutputFormat", "", (byte)OriginalRealTimeOutputType);
                iqSetup.Set("indexingModeInfo.preIndexingAlignSample", "", (byte)OriginalAlignSampleToHour);

                //Maintain our .NET-centric UST, while adapting to the C++ device DateTime, 200001010000.
                var indexStartTime = (long)(IndexStartTime - new DateTime(2000, 1, 1, 0, 0, 0)).TotalSeconds * 1000000;
                // The cast applies to TotalSeconds before the multiply, so fractional seconds are
                // dropped: a start 90.6 seconds after the epoch gives 90 and then 90,000,000
                // microseconds.
                iqSetup.Set("indexingModeInfo.indexStartTime", "", indexStartTime);

                //set op param for Normal (outside indexing window)
                iqSetup.Set("indexingModeInfo.preIndexingDuration", "", OriginalSampleDuration);
                iqSetup.Set("indexingModeInfo.preIndexingInterval", "", OriginalSampleInterval);

                //Set op params for "inside indexing window"
                iqSetup.Set("indexingModeInfo.indexingDuration", "", IndexDuration);
                iqSetup.Set("indexingModeInfo.indexingInterval", "", IndexInterval);
                iqSetup.Set("indexingModeInfo.indexingTimeSpanMinutes", "", IndexTimeSpan);

                // The output coordinate system is a byte on the device, matching the read.
                iqSetup.Set("basicSetup.outputCoordSys", "", (byte)OutputCoordinateSystem);
                //deployDateAndTime:

                var d1 = DeployStartingDateTime 
                    - new DateTime(2000, 1, 1, DeployStartingDateTime.Hour, DeployStartingDateTime.Minute, DeployStartingDateTime.Second);

                // With d1 above, the start splits into whole days and time of day: subtracting the
                // epoch taken at the same time of day leaves only whole days, and d2 is the time
                // since midnight. For a start two days and six hours after the epoch, d1 is
                // 172,800 s and d2 is 21,600 s, sent as 172,800,000,000 and 21,600,000,000
                // microseconds.
                var d2 = DeployStartingDateTime 
                    - new DateTime(DeployStartingDateTime.Year, DeployStartingDateTime.Month, DeployStartingDateTime.Day, 0, 0, 0);

                //note:  May run into Daylight savings time bugs, but this is the way C3 worked for setting dates/deploy times.
                //seconds to microseconds 01/01/2000 00:00
                var dateMicroseconds = (long)d1.TotalSeconds * 1000000;
                
                //seconds to microseconds
                var timeOfDayMicroseconds = (long)d2.TotalSeconds * 1000000;
                
                // startSampleTime gets timeOfDayMicroseconds (time of day since midnight) and
                // startSampleDate gets dateMicroseconds (date since 2000-01-01 at that time of day).
                // The read path adds startSampleTime minus 2000-01-01 onto
                // startSampleDate, so this assignment order is what a round trip depends on;
                // change both sides together or neither.
                iqSetup.Set("basicSetup.startSampleTime", "", timeOfDayMicroseconds);
                iqSetup.Set("basicSetup.startSampleDate", "", dateMicroseconds);
                

                //temperature, watersound
                //temperatureMode
                iqSetup.Set("advancedSetup.useMeasuredTemperature", "", (byte)WaterTemperatureMode);
                iqSetup.Set("advancedSetup.userTemperature", "", WaterTemperature);

                //watersound
                if (WaterSoundSpeedMode == IqSoundSpeedMode.Computed || WaterSoundSpeed <= 0)
                {
                    // 0 is the value the read interprets as Computed mode, so the mode survives a
                    // round trip.
                    iqSetup.Set("advancedSetup.fixedSoundSpeed", "", 0);
                }
                else
                {
                    iqSetup.Set("advancedSetup.fixedSoundSpeed", "", WaterSoundSpeed);
                }
            }

            iqSetup.Set("flowSetup.channelShapeChanged", "", (this.ChannelShapeChanged ? 1 : 0));

            // The sub-configurations and the units write their own fields using the ycp session's
            // firmware version.
            this.ChannelShapeConfiguration.SaveToStructure(iqSetup, realTimeSession.ycp.SystemInfo.InstrumentVersion);

            iqSetup.Set("flowSetup.flowSettingsChanged", "", (this.FlowSettingsChanged ? 1 : 0));

            this.FlowSettingsConfiguration.SaveToStructure(iqSetup, realTimeSession.ycp.SystemInfo.InstrumentVersion);
            
            iqSetup.Set("basicSetup.realTimeSettingsChanged", "", (this.RealTimeOutputSettingsChanged ? 1 : 0));

            this.UnitsConfiguration.WriteToDeviceStructures(iqSetup, realTimeSession.ycp.SystemInfo.InstrumentVersion);

            iqSetup.Set("modbusSetup.address", "", this.ModbusAddress);
            iqSetup.Set("modbusSetup.baudRate", "", (int)this.ModbusBaudRate);
            iqSetup.Set("modbusSetup.parity", "", (int)this.ModbusParity);
            iqSetup.Set("modbusSetup.inverseFloat", "", (int)this.ModbusFloatFormat);
            //Save Sdi12 address as int
            iqSetup.Set("sdi12Setup.address", "", Sdi12Address.Length == 1 ? Sdi12Address[0] : 0);

            // The address just above is sent as the character code of a one-character string, and
            // an empty or longer string both give 0; the read turns the code back into a
            // one-character string. The output format is written only from firmware 2204.
            if (realTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2204)
            {
                iqSetup.Set("basicSetup.outputSdi12Format", "", (byte)this.Sdi12OutputFormat);
            }

            iqSetup.Set("aoSetup.aoType", "", (int)this.AnalogOutputType);

            for (int channel = 0; channel < NumberOfAnalogOutputChannels; channel++)
            {
                // Checks the array length and numbering before writing each channel; a missing or
                // misnumbered entry throws before anything is sent, though earlier fields are
                // already set in the local structures.
                if (channel >= this.AnalogOutputChannels.Length || channel + 1 != this.AnalogOutputChannels[channel].ChannelNumber)
                {
                    throw new InvalidOperationException();
                }

                AnalogOutputChannelConfiguration analogOutputChannel = this.AnalogOutputChannels[channel];

                iqSetup.Set("aoSetup.dataVariable[" + channel.ToString(CultureInfo.InvariantCulture.NumberFormat) + "]",
                                                                        "",
                                                                        analogOutputChannel.DataVariable);

                iqSetup.Set("aoSetup.minValue[" + channel.ToString(CultureInfo.InvariantCulture.NumberFormat) + "]",
                                                                        "",
                                                                        analogOutputChannel.MinValue);

                iqSetup.Set("aoSetup.maxValue[" + channel.ToString(CultureInfo.InvariantCulture.NumberFormat) + "]",
                                                                        "",
                                                                        analogOutputChannel.MaxValue);
            }

            // Statuses go out as a byte widened to int, the inverse of the read; the data
            // collection schedule status has no device field.
            iqSetup.Set("smartPageStatus.systemInfo", "", (int)(byte)this.SmartPageSystemInfoStatus);
            iqSetup.Set("smartPageStatus.standardSettings", "", (int)(byte)this.SmartPageStandardSettingsStatus);
            iqSetup.Set("smartPageStatus.channelShape", "", (int)(byte)this.SmartPageChannelShapeStatus);
            iqSetup.Set("smartPageStatus.flowParameters", "", (int)(byte)this.SmartPageFlowSettingsStatus);
            iqSetup.Set("smartPageStatus.realTimeOutput", "", (int)(byte)this.SmartPageRealTimeOutputSettingsStatus);


            //advanced and above only
            if (realTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2211)
            {
                // The recorder setting is written to both structures, matching the read, which
                // treats either one as enabling.
                iqSetup.Set("advancedSetup.recorderEnabled", "", (this.IsRecorderEnabled) ? 1 : 0);
                setup.Set("daqSetup.recorderEnabled", "", (this.IsRecorderEnabled) ? 1 : 0);
            }
            if (realTimeSession.sensorInfo.SystemInfo.InstrumentVersion >= 2222)
            {
                //disable skew beams.  Used to store value in flag as well.
                iqSetup.Set("flowSetup.disableBeams", "", (this.DisableSkewBeams) ? 34 : 0);
            }

            bool iqSettingsSaved = realTimeSession.ycp.SetVarValue("IQSetup", iqSetup, 10000);

            if (!iqSettingsSaved)
            {
                throw new IOException(Lang.Exceptions_Errorupdatingdevice);
            }

            bool systemSettingsSaved = realTimeSession.ycp.SetVarValue("Setup", setup, 5000);

            if (!systemSettingsSaved)
            {
                throw new IOException(Lang.Exceptions_Errorupdatingdevice);
            }
        }

        #endregion

        #region Save and Load Configuration From File

        /// <summary>
        /// Persists the members listed in Serialize to a property-bag file that the string
        /// constructor reads back.
        /// </summary>
        public void SaveToFile(string filePath)
        {
            PropertyBag settingsToStore = Serialize();

            settingsToStore.SaveToFile(filePath);
        }
        #endregion

        #region Clone and Check Similarity

        /// <summary>
        /// Creates copy of this object.
        /// </summary>
        /// <returns></returns>
        /// <remarks>Current implementation is slow.</remarks>
        public DeviceConfiguration Clone()
        {
            // Deep copy by going through text serialization.
            return new DeviceConfiguration(PropertyBag.DeserializeFromString(Serialize().SerializeToString()));
        }

        /// <summary>
        /// The single list of persisted members, shared by SaveToFile, Clone and IsEqual; a member
        /// has to appear here and in the private constructor under the same key to survive a file
        /// round trip or a clone. Dates are written in round-trip format with the invariant
        /// culture.
        /// </summary>
        private PropertyBag Serialize()
        {
            var serializationInfo = new PropertyBag();

            serializationInfo.AddValue("IqType", this.IqType);
            serializationInfo.AddValue("IsEliteOptionEnabled", this.IsEliteOptionEnabled);
            serializationInfo.AddValue("IsPipeOptionEnabled", this.IsPipeOptionEnabled);
            serializationInfo.AddValue("IsAnalogOutputOptionEnabled", this.IsAnalogOutputOptionEnabled);
            serializationInfo.AddValue("FileName", this.FileName);
            serializationInfo.AddValue("SiteName", this.SiteName);
            serializationInfo.AddValue("OperatorName", this.OperatorName);
            serializationInfo.AddValue("Comments", this.Comments);
            serializationInfo.AddValue("SampleDuration", this.SampleDuration);
            serializationInfo.AddValue("SampleInterval", this.SampleInterval);
            serializationInfo.AddValue("MaxFileSize", this.MaxFileSize);
            serializationInfo.AddValue("BatteryVoltage", this.BatteryVoltage);
            serializationInfo.AddValue("BatteryCapacity", this.BatteryCapacity);
            serializationInfo.AddValue("AlignSampleToHour", this.AlignSampleToHour);
            serializationInfo.AddValue("WaterSalinity", this.WaterSalinity);
            serializationInfo.AddValue("RecordSubsampleProfiles", this.RecordSubsampleProfiles);
            serializationInfo.AddValue("RecordAdpFile", this.RecordAdpFile);
            serializationInfo.AddValue("RealTimeOutputType", this.RealTimeOutputType);
            serializationInfo.AddValue("VerticalBeamPercentGood", this.VerticalBeamPercentGood);
            serializationInfo.AddValue("MaximumSystemTiltWarning", this.MaximumSystemTiltWarning);
            serializationInfo.AddValue("MaximumSystemTiltChangeWarning", this.MaximumSystemTiltChangeWarning);
            serializationInfo.AddValue("MaximumTemperatureWarning", this.MaximumTemperatureWarning);
            serializationInfo.AddValue("MinimumTemperatureWarning", this.MinimumTemperatureWarning);
            serializationInfo.AddValue("MaximumBeamSnrDifferenceWarning", this.MaximumBeamSnrDifferenceWarning);
            serializationInfo.AddValue("WaterDetectionMethod", this.WaterDetectionMethod);
            serializationInfo.AddValue("WaterDetectionSnr", this.WaterDetectionSnr);
            serializationInfo.AddValue("MaxHoursNoPressureAdjust", this.MaxHoursNoPressureAdjust);
            serializationInfo.AddValue("MaxMinutesContinuosVolumeIsSaved", this.MaxMinutesContinuosVolumeIsSaved);

            // IsIndexingEnabled is written so a loaded or cloned copy keeps it.
            serializationInfo.AddValue("IsIndexingEnabled", this.IsIndexingEnabled);
            serializationInfo.AddValue("IsIndexing", this.IsIndexing);

            serializationInfo.AddValue("OriginalRealTimeOutputType", this.OriginalRealTimeOutputType);
            serializationInfo.AddValue("OriginalAlignSampleToHour", this.OriginalAlignSampleToHour);
            serializationInfo.AddValue("IndexStartTime", this.IndexStartTime.ToString("o", CultureInfo.InvariantCulture));
            serializationInfo.AddValue("OriginalSampleDuration", this.OriginalSampleDuration);
            serializationInfo.AddValue("OriginalSampleInterval", this.OriginalSampleInterval);
            serializationInfo.AddValue("IndexDuration", this.IndexDuration);
            serializationInfo.AddValue("IndexInterval", this.IndexInterval);
            serializationInfo.AddValue("IndexTimeSpan", this.IndexTimeSpan);
            serializationInfo.AddValue("OutputCoordinateSystem", this.OutputCoordinateSystem);
            serializationInfo.AddValue("DeployStartDateTime", this.DeployStartingDateTime.ToString("o", CultureInfo.InvariantCulture));
            serializationInfo.AddValue("WaterTemperatureMode", this.WaterTemperatureMode);
            serializationInfo.AddValue("WaterTemperature", this.WaterTemperature);
            serializationInfo.AddValue("IsTemperatureEnabled", this.IsTemperatureEnabled);
            serializationInfo.AddValue("WaterSoundSpeedMode", this.WaterSoundSpeedMode);
            serializationInfo.AddValue("WaterSoundSpeed", this.WaterSoundSpeed);
            serializationInfo.AddValue("IsSoundSpeedEnabled", this.IsSoundSpeedEnabled);

            serializationInfo.AddValue("ChannelShapeConfiguration", this.ChannelShapeConfiguration.Serialize());
            serializationInfo.AddValue("FlowSettingsConfiguration", this.FlowSettingsConfiguration.Serialize());

            serializationInfo.AddValue("ModbusAddress", this.ModbusAddress);
            serializationInfo.AddValue("ModbusBaudRate", this.ModbusBaudRate);
            serializationInfo.AddValue("ModbusParity", this.ModbusParity);
            serializationInfo.AddValue("ModbusFloatFormat", this.ModbusFloatFormat);

            serializationInfo.AddValue("Sdi12Address", this.Sdi12Address);
            serializationInfo.AddValue("Sdi12OutputFormat", this.Sdi12OutputFormat);
            serializationInfo.AddValue("ShowSdiOutputFormatOptions", this.ShowSdiOutputFormatOptions);

            serializationInfo.AddValue("AnalogOutputType", this.AnalogOutputType);
            // Channels and beams are stored as lists of nested bags, read back by index in the
            // private constructor.
            serializationInfo.AddValue("AnalogOutputChannels", this.AnalogOutputChannels.Select(c => c.Serialize()).ToList());

            serializationInfo.AddValue("BeamInfo", this.BeamInfo.Select(b => b.Serialize()).ToList());
            
            serializationInfo.AddValue("UnitsConfiguration", this.UnitsConfiguration.Serialize());

            serializationInfo.AddValue("ShowMaxFileSize", this.ShowMaxFileSize);
            serializationInfo.AddValue("FilePathLocal", this.FilePathLocal);
            serializationInfo.AddValue("IsRecorderEnabled", this.IsRecorderEnabled);
            serializationInfo.AddValue("DisableSkewBeams", this.DisableSkewBeams);

            return serializationInfo;
        }

        /// <summary>
        /// Currently implementation may be slow because of serialization
        /// </summary>
        /// <param name="unknownDeviceConfiguration"></param>
        /// <returns></returns>
        public bool IsEqual(DeviceConfiguration unknownDeviceConfiguration)
        {
            // Equality is by serialized contents, so members Serialize omits, such as the change
            // flags, the statuses and the serial number, never affect the result.
            PropertyBag serializedOther = unknownDeviceConfiguration.Serialize();
            PropertyBag serializedThis = this.Serialize();

            return serializedThis.ContentsEqual(serializedOther);
        }

        #endregion

        #region Utilities

        /// <summary>
        /// Values whose magnitude exceeds 199999 are treated as not set and become NaN: 200000 or
        /// -250000 give NaN, while 199999 passes through unchanged.
        /// </summary>
        public static double InvalidMetersToNaN(double value)
        {
            if (Math.Abs(value) > 199999)
                return double.NaN;

            return value;
        }

        /// <summary>
        /// Inverse for submission: NaN becomes InvalidValueMetersOnSubmit (200000), which
        /// InvalidMetersToNaN maps back to NaN.
        /// </summary>
        internal static double NaNToInvalidMeters(double value)
        {
            if (double.IsNaN(value))
                return InvalidValueMetersOnSubmit;

            return value;
        }

        #endregion

        #region Helper properties

        /// <summary>
        /// Elite instruments default to 1, others to MaxNumberOfIrregularPipePoints, 100.
        /// </summary>
        public int RecordSubsampleProfilesDefaultValue
        {
            get
            {
                return IsEliteOptionEnabled ? 1 : MaxNumberOfIrregularPipePoints;
            }
        }

        #endregion

        #region Smart Page Logic

        /// <summary>
        /// Derives all six page statuses from the current settings. It reads FreeSpacePercent, the
        /// change flags and the file and site names, and validates the channel through
        /// DeviceConfigurationHelper, so ChannelShapeConfiguration and FlowSettingsConfiguration
        /// must be set. Within each page the first failing check decides the status.
        /// </summary>
        public void RecalculateSmartPageStatuses()
        {
            // A null FreeSpacePercent, as with a data file or settings file, counts as OK. For
            // example 4 gives the under-5 status, 7 the under-10 status, and 10 gives OK.
            if (this.FreeSpacePercent != null && this.FreeSpacePercent < 5)
            {
                this.SmartPageSystemInfoStatus = SmartPageStatus.SystemInfoRecorderUnder5Percent;
            }
            else if (this.FreeSpacePercent != null && this.FreeSpacePercent < 10)
            {
                this.SmartPageSystemInfoStatus = SmartPageStatus.SystemInfoRecorderUnder10Percent;
            }
            else
            {
                this.SmartPageSystemInfoStatus = SmartPageStatus.CommonOk;
            }

            // A blank file name is reported before a blank site name, and the unverified flag only
            // counts once both are filled; whitespace-only names count as blank.
            if (string.IsNullOrWhiteSpace(this.FileName))
                this.SmartPageStandardSettingsStatus = SmartPageStatus.StandardSettingsFileNameNotSpecified;
            else if (string.IsNullOrWhiteSpace(this.SiteName))
                this.SmartPageStandardSettingsStatus = SmartPageStatus.StandardSettingsSiteNameNotSpecified;
            else if (!this.StandardSettingsChanged)
                this.SmartPageStandardSettingsStatus = SmartPageStatus.CommonSettingsNotVerified;
            else
                this.SmartPageStandardSettingsStatus = SmartPageStatus.CommonOk;



            // An invalid schedule outranks the not-verified state; equal duration and interval are
            // valid.
            if (this.SampleDuration > this.SampleInterval)
                this.SmartPageDataCollectionScheduleStatus = SmartPageStatus.FlowIntervalDurationSettingsNotValid;
            else if (!this.StandardSettingsChanged)
                this.SmartPageDataCollectionScheduleStatus = SmartPageStatus.CommonSettingsNotVerified;
            else
                this.SmartPageDataCollectionScheduleStatus = SmartPageStatus.CommonOk;

            // Validity depends on channel type: equation channels need CheckAreaEquations to
            // return null, irregular and irregular-pipe channels must pass the size, points and
            // inside-channel checks, and all other types only the inside-channel check.
            bool isChannelDefinitionValid;
            if (this.ChannelShapeConfiguration.ChannelType == ChannelType.Equation)
            {
                //Validate Area equations
                isChannelDefinitionValid = (DeviceConfigurationHelper.CheckAreaEquations(this) == null);
            }
            else if (this.ChannelShapeConfiguration.ChannelType == ChannelType.Irregular
                     || this.ChannelShapeConfiguration.ChannelType == ChannelType.IrregularPipe)
            {
                //Validate Irregular Shape settings
                double maximumIrregularShapePointElevationWaterLevel;
                // The && chain stops at the first failure, so the later checks do not run once one
                // fails.
                isChannelDefinitionValid = 
                    (DeviceConfigurationHelper.CheckIrregularChannelSize(this) == null) &&
                    (DeviceConfigurationHelper.CheckIrregularChannelPoints(this, out maximumIrregularShapePointElevationWaterLevel) == null) &&
                    DeviceConfigurationHelper.CheckInstrumentInsideIrregularShapedChannel(this);
            }
            else //ChannelType.Regular || ChannelType.RegularPipe
            {
                isChannelDefinitionValid = DeviceConfigurationHelper.CheckInstrumentInsideRegularShapedChannel(this);
            }

            // This assignment stands only when the channel is invalid; for a valid channel the
            // block below overwrites it with the mean-velocity checks.
            if (!isChannelDefinitionValid)
                this.SmartPageFlowSettingsStatus = SmartPageStatus.ChannelSettingsInvalidChannelDefinition;
            else if (!this.ChannelShapeChanged)
                this.SmartPageFlowSettingsStatus = SmartPageStatus.CommonSettingsNotVerified;
            else
                this.SmartPageFlowSettingsStatus = SmartPageStatus.CommonOk;

            //Older firmware has a defect where the status would not update if the channel shape was changing;
            //this is checked where the configuration is read in.

            this.SmartPageChannelShapeStatus = SmartPageStatus.CommonOk;


            // For a valid channel, an unsupported mean-velocity equation type is reported first,
            // then an Index equation whose coefficient and stage coefficient are both 0, then the
            // unverified flag; only past all three is the flow status OK.
            if (isChannelDefinitionValid)
            {
                if (!DeviceConfigurationHelper.IsMeanVelocityEquationTypeSupported(this))
                {
                    this.SmartPageFlowSettingsStatus = SmartPageStatus.FlowSettingsMeanVelocityEquationTypeNotValid;
                }
                else if ((FlowSettingsConfiguration.MeanVelocityEquationType == MeanVelocityEquationType.Index) &&
                    (FlowSettingsConfiguration.MeanVelocityEquationCoefficient == 0) && (FlowSettingsConfiguration.MeanVelocityEquationStageCoefficient == 0))
                {
                    this.SmartPageFlowSettingsStatus = SmartPageStatus.FlowSettingsMeanVelocityParametersInvalid;
                }
                else if (!this.FlowSettingsChanged)
                {
                    this.SmartPageFlowSettingsStatus = SmartPageStatus.CommonSettingsNotVerified;
                }
                else
                {
                    this.SmartPageFlowSettingsStatus = SmartPageStatus.CommonOk;
                }
            }

            if (!this.RealTimeOutputSettingsChanged)
                this.SmartPageRealTimeOutputSettingsStatus = SmartPageStatus.CommonSettingsNotVerified;
            else
                this.SmartPageRealTimeOutputSettingsStatus = SmartPageStatus.CommonOk;
        }

        /// <summary>
        /// Integer percentage of free space, rounded down: 3 free of 40 gives 300 / 40 = 7. A
        /// missing file-system object or a total of 0 returns 0, which RecalculateSmartPageStatuses
        /// treats as under 5 percent.
        /// </summary>
        private static int GetFreeSpacePercent(RealtimeSession realTimeSession)
        {
            return realTimeSession.yfs == null || realTimeSession.yfs.TotalSpace == 0 ? 0 :
                (int)((100ul * realTimeSession.yfs.FreeSpace) / realTimeSession.yfs.TotalSpace);
        }

        /// <summary>
        /// Maps the instrument subtype string to IqType. The subtype comes from SystemInfo, or from
        /// the IdentificationInfo structure when that is blank; a blank result, Std, Plus or Elite
        /// all mean an open-channel instrument. Comparisons are exact and case-sensitive, so any
        /// other text, or a null sensorInfo, gives Unknown.
        /// </summary>
        public static IqType GetIqTypeFromSensorInfo(YssSensorInfo sensorInfo)
        {
            if (sensorInfo != null)
            {
                string instrumentSubType = sensorInfo.SystemInfo.InstrumentSubType;
                if (string.IsNullOrWhiteSpace(instrumentSubType))
                {
                    var identificationInfo = sensorInfo.get_Structures("IdentificationInfo");
                    if (identificationInfo != null)
                    {
                        instrumentSubType = (string)GlobalUtilities.DbNullReplace(identificationInfo.Get("instrumentSubType", "", ScriptDataType.String), "");
                    }
                }
                if (string.IsNullOrWhiteSpace(instrumentSubType) || instrumentSubType == "Std" || instrumentSubType == "Plus" || instrumentSubType == "Elite")
                    return IqType.OpenChannel;
                else if (instrumentSubType == "Pipe")
                    return IqType.Pipe;
                else if (instrumentSubType == "SL3000")
                    return IqType.SL3000;
                else if (instrumentSubType == "SL1500")
                    return IqType.SL1500;
                else if (instrumentSubType == "SL500")
                    return IqType.SL500;
            }

            return IqType.Unknown;
        }

        #endregion
    }
}
