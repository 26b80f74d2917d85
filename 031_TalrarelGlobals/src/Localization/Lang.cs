/*
 * Declares a static class whose public static readonly string fields hold the English text the
 * program shows: help popup titles, shared captions, window titles, status, busy, warning,
 * validation and exception messages, enum display names and unit names. #region blocks group the
 * text by screen. Because the fields are static readonly rather than const, callers read each
 * value from Lang at run time instead of compiling the literal into their own code. Some values
 * are composite format strings whose {n} placeholders need matching arguments, and some are
 * fragments meant to be joined to other text. There are no methods; three translation fields at
 * the end have no initializer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using System.Xml.Serialization;

namespace Talrarel.Globals.Localization
{
    public static partial class Lang
    {
        #region Help Popup Section

        #region Software Settings
/// <summary>
/// Each field in Lang is static readonly, so its initializer runs once, in textual order, when the
/// type is initialized, before any field is first read. Ordinary code elsewhere cannot reassign it.
/// These help titles are separate from the Settings_ labels further down that use similar words.
/// For example, the baud rate title here is "Maximum Baud rate", while Settings_MaximumBaudRate
/// reads "Maximum Baud Rate:". Editing one leaves the other as it was.
/// </summary>
public static  readonly string HelpPopup_SoftwareSettings_GraphicalAndTabularDisplaySettings = "Graphical and Tabular Display Settings";
public static  readonly string HelpPopup_SoftwareSettings_MaximumBaudRate = "Maximum Baud rate";
/// <summary>
/// The folder title and the verify and maximum titles below have their own window labels among the
/// Settings_ fields. Keep a pair in step by editing both fields.
/// </summary>
public static  readonly string HelpPopup_SoftwareSettings_IQDataFolder = "IQ Data Folder";
public static  readonly string HelpPopup_SoftwareSettings_ProfileDataExport = "Profile Data Export";
public static  readonly string HelpPopup_SoftwareSettings_VerifySystemClock = "Verify System Clock";
public static  readonly string HelpPopup_SoftwareSettings_MaximumTimeDifference = "Maximum Time Difference";
public static  readonly string HelpPopup_SoftwareSettings_VerifySiteMemory = "Verify Site Memory";
public static  readonly string HelpPopup_SoftwareSettings_MaximumIdleTime = "Maximum Idle Time";
public static  readonly string HelpPopup_SoftwareSettings_CheckPressureCalibration = "Check Pressure Calibration";
        #endregion

        #region Standard Settings Help Strings
/// <summary>
/// Help titles for the standard settings. This one has no space in "FileName", while
/// SiteDetailsSection_Filename reads "Filename". They are independent fields, so matching wording
/// has to be written into each one.
/// </summary>
public static  readonly string HelpPopup_StandardSettings_FileName = "FileName";
public static  readonly string HelpPopup_StandardSettings_SiteName = "Site Name";
public static  readonly string HelpPopup_StandardSettings_OperatorName = "Operator Name";
public static  readonly string HelpPopup_StandardSettings_Comments = "Comments";
/// <summary>
/// Duration and interval are separate titles. The rule linking the two values appears only as text
/// in ValidationError_SampleDurationSampleInterval, not in these fields.
/// </summary>
public static  readonly string HelpPopup_StandardSettings_SampleDuration = "Sample Duration";
public static  readonly string HelpPopup_StandardSettings_SampleInterval = "Sample Interval";
public static  readonly string HelpPopup_StandardSettings_AlignSampleToHour = "Align Sample To Hour";
public static  readonly string HelpPopup_StandardSettings_WaterSalinity = "Water Salinity";
public static  readonly string HelpPopup_StandardSettings_MaxFileSize = "Max File Size";
/// <summary>
/// Help title for the days-remaining estimate. The footer and editor show their own "Days
/// remaining:" labels, with a colon, in FooterSection_DaysRemaining and
/// StandardSettingsEditor_Daysremaining.
/// </summary>
public static  readonly string HelpPopup_StandardSettings_RecorderDaysRemaining = "Recorder Days Remaining";
public static  readonly string HelpPopup_StandardSettings_RecordAdpFile = "Record ADP File";
        #endregion

        #region Channel Shape Help Strings
/// <summary>
/// Help titles for the channel shape settings. Open-channel and pipe variants, such as "Survey
/// Data" and "Survey Data (Pipe)", are kept as separate fields, so the wording for each shape can
/// change on its own.
/// </summary>
public static  readonly string HelpPopup_ChannelShape_ChannelType = "Channel Type";
public static  readonly string HelpPopup_ChannelShape_SurveyOrigin = "Survey Origin";
public static  readonly string HelpPopup_ChannelShape_InstrumentY = "Instrument Y";
public static  readonly string HelpPopup_ChannelShape_InstrumentZ = "Instrument Z";
/// <summary>
/// The slash is plain characters inside one caption. It joins two setting names in a single title,
/// not two fields.
/// </summary>
public static  readonly string HelpPopup_ChannelShape_InstrumentZStageAreaEquation = "Instrument Z / Stage Area Equation";
public static  readonly string HelpPopup_ChannelShape_SurveyData = "Survey Data";
public static  readonly string HelpPopup_ChannelShape_SurveyDataPipe = "Survey Data (Pipe)";
public static  readonly string HelpPopup_ChannelShape_ChannelDepth = "Channel Depth";
public static  readonly string HelpPopup_ChannelShape_BottomWidth = "Bottom Width";
public static  readonly string HelpPopup_ChannelShape_TopWidth = "Top Width";
public static  readonly string HelpPopup_ChannelShape_PipeDiameter = "Pipe Diameter";
public static  readonly string HelpPopup_ChannelShape_PipeHeight = "Pipe Height";
public static  readonly string HelpPopup_ChannelShape_PipeWidth = "Pipe Width";
/// <summary>
/// The same words are the display name of a channel type in Enum_ChannelType_Stageareaequation. The
/// two fields are separate, so renaming one does not rename the other.
/// </summary>
public static  readonly string HelpPopup_ChannelShape_StageAreaEquation = "Stage Area Equation";
        #region New for OI-59
/// <summary>
/// Orientation and velocity cell help titles. The three Skew titles below put "(Skew)" directly
/// before the word with no space. The matching ChannelShapeSection_ labels put a space there and
/// add "(m)", so help title and label differ by design of their text.
/// </summary>
public static  readonly string HelpPopup_ChannelShape_IqOrientation = "IQ Orientation";
public static  readonly string HelpPopup_ChannelShape_IqVelocityCells = "Velocity Cells";
public static  readonly string HelpPopup_ChannelShape_NumberOfCells = "Number of Cells";
public static  readonly string HelpPopup_ChannelShape_BlankingDistance = "Blanking Distance";
public static  readonly string HelpPopup_ChannelShape_CellSize = "Cell Size";
/// <summary>
/// The skew variants repeat the three cell titles above with a prefix. Each prefixed field must be
/// edited along with its plain partner if the base wording changes.
/// </summary>
public static  readonly string HelpPopup_ChannelShape_NumberOfCellsSkew = "(Skew)Number of Cells";
public static  readonly string HelpPopup_ChannelShape_BlankingDistanceSkew = "(Skew)Blanking Distance";
public static  readonly string HelpPopup_ChannelShape_CellSizeSkew = "(Skew)Cell Size";
        #endregion

        #endregion

        #region Flow Settings Help Strings
/// <summary>
/// Help titles for flow settings. Several thresholds come as two fields: one names the on/off
/// choice ("Use ...") and the other names the value it enables.
/// </summary>
public static  readonly string HelpPopup_FlowSettings_InitializeVolume = "Initialize Volume";
public static  readonly string HelpPopup_FlowSettings_InitialVolumeValue = "Initial Volume Value";
public static  readonly string HelpPopup_FlowSettings_UseFlowThreshold = "Use Flow Threshold";
public static  readonly string HelpPopup_FlowSettings_FlowThreshold = "Flow Threshold";
public static  readonly string HelpPopup_FlowSettings_UseVelocityThreshold = "Use Velocity Threshold";
public static  readonly string HelpPopup_FlowSettings_VelocityThreshold = "Velocity Threshold";
public static  readonly string HelpPopup_FlowSettings_UseStageThreshold = "Use Stage Threshold";
public static  readonly string HelpPopup_FlowSettings_StageThreshold = "Stage Threshold";
/// <summary>
/// There are two equation type titles: this general one and the variant on the next line whose text
/// names the standard model. They are separate fields with separate text.
/// </summary>
public static  readonly string HelpPopup_FlowSettings_EquationType = "Equation Type";
public static  readonly string HelpPopup_FlowSettings_EquationTypeIqStd = "IQ/STD Equation Type";
public static  readonly string HelpPopup_FlowSettings_ReverseFlow = "Reverse Flow";
public static  readonly string HelpPopup_FlowSettings_VelocityFilter = "Velocity Filter";
        #region OI-55
/// <summary>
/// The flow reset sample follows the same two-field pattern as the thresholds above: one title for
/// the toggle and one for the sample value.
/// </summary>
public static  readonly string HelpPopup_FlowSettings_UseFlowResetSample = "Use Flow Reset Sample";
public static  readonly string HelpPopup_FlowSettings_FlowResetSample = "Flow Reset Sample";
        #endregion

        #endregion

        #region Real Time Data Help Strings
/// <summary>
/// Help titles for real-time data and outputs. The protocol titles below write "ModBus" with a
/// capital B, while the RealTimeOutputSection_ labels write "Modbus". Each field keeps the spelling
/// it holds.
/// </summary>
public static  readonly string HelpPopup_RealTimeData_Depth = "Depth";
public static  readonly string HelpPopup_RealTimeData_Velocity = "Velocity";
public static  readonly string HelpPopup_RealTimeData_Flow = "Flow";
public static  readonly string HelpPopup_RealTimeData_Volume = "Volume";
public static  readonly string HelpPopup_RealTimeData_Temperature = "Temperature";
public static  readonly string HelpPopup_RealTimeData_SoundSpeed = "Sound Speed";
public static  readonly string HelpPopup_RealTimeData_Pressure = "Pressure";
public static  readonly string HelpPopup_RealTimeData_Area = "Area";
public static  readonly string HelpPopup_RealTimeData_CoordinateSystem = "Coordinate System";
public static  readonly string HelpPopup_RealTimeData_OutputType = "Output Type";
/// <summary>
/// The analog variable, minimum and maximum titles pair with RealTimeOutputEditor_Datavariable,
/// Minvalue and Maxvalue. Those are the editor labels, with colons, in separate fields.
/// </summary>
public static  readonly string HelpPopup_RealTimeData_AnalogDataVariable = "Analog Data Variable";
public static  readonly string HelpPopup_RealTimeData_AnalogMinValue = "Analog Min Value";
public static  readonly string HelpPopup_RealTimeData_AnalogMaxValue = "Analog Max Value";
public static  readonly string HelpPopup_RealTimeData_ModbusAddress = "ModBus Address";
public static  readonly string HelpPopup_RealTimeData_ModbusBaudRate = "ModBus Baud Rate";
public static  readonly string HelpPopup_RealTimeData_ModbusParity = "ModBus Parity";
public static  readonly string HelpPopup_RealTimeData_ModbusOutputFormat = "ModBus Output Format";
public static  readonly string HelpPopup_RealTimeData_Sdi12Address = "SDI-12 Address";
public static  readonly string HelpPopup_RealTimeData_Sdi12OutputFormat = "SDI-12 Output Format";
/// <summary>
/// Built from six adjacent string literals joined with +. Every operand is a constant, so the
/// compiler folds them into a single literal and there is no run-time concatenation. Nothing adds
/// separators at the joins: each fragment's leading and trailing spaces and punctuation end up in
/// the text exactly as written. Unlike the titles around it, this is a full warning body.
/// </summary>
public static  readonly string HelpPopup_RealTimeData_Sdi12Profile2WarningMessage = "Profile2 SDI-12 output format returns an array of velocity values." +
" This will adversely impact the cached SDI-12 Flow data, which is a one sample only memory." +
" Use the Profile2 SDI-12 output format only in unbuffered mode requesting SDI-12 Flow data only." +
" Do not enable the SDI-12 Flow data cache and recorder " +
" If using the SDI-12 Flow data cache and recorder simultaneously," +
" select the default SDI-12 output format instead.";

        #endregion

        #region Recalculation Flow Help Strings
/// <summary>
/// This is the only help title for flow recalculation. RecalculateFlow_UseSiteMemory shows the same
/// words in lower case as the window's own label.
/// </summary>
public static  readonly string HelpPopup_RecalculateFlow_UseSiteMemory = "Use Site Memory";
        #endregion

        #region Set System Clock Help Strings
/// <summary>
/// The clock help titles write "Date/Time" with a slash. The SetClockEditor_ labels spell out "Date
/// and Time", so the two sets differ unless both are edited.
/// </summary>
public static  readonly string HelpPopup_SetSystemClock_SystemDateTime = "System Date/Time";
public static  readonly string HelpPopup_SetSystemClock_ReferenceDateTime = "Reference Date/Time";
        #endregion

        #region Data Statistics Help Strings
/// <summary>
/// Min/max pairs for the statistics range. The same words appear again in
/// DataStatistics_MinSampleNumber and its siblings, which are separate fields.
/// </summary>
public static  readonly string HelpPopup_DataStatistics_MinSampleNumber = "Min Sample Number";
public static  readonly string HelpPopup_DataStatistics_MaxSampleNumber = "Max Sample Number";
public static  readonly string HelpPopup_DataStatistics_MinDateTime = "Min Date/Time";
public static  readonly string HelpPopup_DataStatistics_MaxDateTime = "Max Date/Time";
        #endregion

        #region Estimated Battery Life Help Strings
/// <summary>
/// Help titles for the battery estimate. Parameter_BatteryVoltageVolts and
/// Parameter_BatteryCapacityAmpHours are the labels that carry units in parentheses.
/// </summary>
public static  readonly string HelpPopup_EstimatedBatteryLife_BatteryVoltage = "Battery Voltage";
public static  readonly string HelpPopup_EstimatedBatteryLife_BatteryCapacity = "Battery Capacity";
public static  readonly string HelpPopup_EstimatedBatteryLife_EstimatedBatteryLife = "Estimated Battery Life";
        #endregion

        #region Modify System Configuration Settings Help Strings

/// <summary>
/// Help titles for the advanced configuration settings. Their wording differs from the window
/// labels in the ModifySystemConfigurationSettings_ fields. For example, "VB PercentGood" here
/// pairs with "Minimum VB percentGood" there, so help and label text are edited separately.
/// </summary>
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_VBpercentGood = "VB PercentGood";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_MaximumTiltWarning = "Maximum Tilt Warning";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_MaximumTiltChangeWarning = "Maximum Tilt Change Warning";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_MaximumTemperatureWarning = "Maximum Temperature Warning";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_MinimumTemperatureWarning = "Minimum Temperature Warning";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_MaximumSnrDifferenceWarning = "Maximum SNR Difference Warning";
/// <summary>
/// The field name is used exactly as it stands. Any code that reads it must use this spelling, not
/// the pattern of its neighbours.
/// </summary>
public static  readonly string HelpPopup_ModifySystemCongigurationSettings_WaterDetectionMethod = "Water Detection Method";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_WaterDetectionSnr = "Water Detection SNR";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_MaxHoursNoPressureAdjust = "Max Hours No Pressure Adjust";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_MaxMinutesContinuousVolumeIsValid = "Max Minutes Continuous Volume Is Valid";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_RecordMultiCellData = "Record Multi-Cell Data";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_WaterTemperatureMode = "Water Temperature Mode";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_UserTemperature = "User Temperature";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_WaterSoundSpeedMode = "Water Sound Speed Mode";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_UserSoundSpeed = "User Sound Speed";
/// <summary>
/// The same words appear as the temperature section label in
/// TemperatureSalinitySeciont_UseIceDetection. That is a separate field.
/// </summary>
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_UseIceDetection= "Use Ice Detection";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_DisableRecorder = "Disable Recorder";
/// <summary>
/// The window label ModifySystemConfiguratinSettings_DisableSkewBeams adds a parenthesised beam
/// list that this help title lacks.
/// </summary>
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_DisableSkewBeams = "Disable Skew Beams";
public static  readonly string HelpPopup_ModifySystemConfigurationSettings_CorrelationFilterThreshold = "Correlation Filter Threshold";
        #endregion
        #endregion

        #region Common
/// <summary>
/// Generic captions shared across screens. Each is read wherever its field is referenced, so one
/// edit here changes every such place.
/// </summary>
public static  readonly string Common_Ok = "OK";
public static  readonly string Common_Close = "Close";
public static  readonly string Common_Cancel = "Cancel";
public static  readonly string Common_Save = "Save";
public static  readonly string Common_Start = "Start";
public static  readonly string Common_Stop = "Stop";
public static  readonly string Common_Yes = "Yes";
public static  readonly string Common_No = "No";
public static  readonly string Common_Default = "Default";
public static  readonly string Common_Unknown = "Unknown";
/// <summary>
/// Holds the short form "N/A". Common_NotSpecified and Common_Unknown are separate wordings for
/// other cases.
/// </summary>
public static  readonly string Common_NotAvailable = "N/A";
public static  readonly string Common_NoNewData = "No new data";
public static  readonly string Common_RibbonTab_Home = "Home";
public static  readonly string Common_File = "File";
public static  readonly string Common_Files = "Files";
public static  readonly string Common_NotSpecified = "Not Specified";
public static  readonly string Common_Language = "Language";
public static  readonly string Common_EnterPassword = "Enter Password";
/// <summary>
/// Full sentences with their own end punctuation sit beside one-word captions in this region.
/// Appending another period when composing a message would double it.
/// </summary>
public static  readonly string Common_IncorrectNumberFormat = "Number is not in a correct format.";
public static  readonly string Common_ContactTechSupport = "Please contact Technical Support";
/// <summary>
/// Error! and Warning! carry an exclamation mark inside the text. A caller that adds punctuation
/// would repeat it.
/// </summary>
public static  readonly string Common_Error = "Error!";
public static  readonly string Common_Warning = "Warning!";
public static  readonly string Common_FixValidationErrors = "Fix validation error(s) and try again.";
public static  readonly string Common_NotAValidDate = "Not a valid date";
public static  readonly string Common_ErrorReadingFile = "Error Reading File";
public static  readonly string Common_FormatRecorder = "Format Recorder";
public static  readonly string Common_NoSamples = "No Samples";
public static  readonly string Common_Help = "Help";
/// <summary>
/// Sentence-case status lines, unlike the title-case captions around them. The trailing "..." in
/// Common_Status_PleaseWait is part of the text.
/// </summary>
public static  readonly string Common_Status_FinishedSuccessfully = "Finished successfully";
public static  readonly string Common_Status_PleaseWait = "Please wait...";
public static  readonly string Common_Change = "Change";
public static  readonly string Common_Connect = "Connect";
/// <summary>
/// Auto Detect and Manual name two ways to connect. Common_Connect is the button caption that
/// precedes them.
/// </summary>
public static  readonly string Common_ConnectAutoDetect = "Auto Detect";
public static  readonly string Common_ConnectManual = "Manual";
/// <summary>
/// One-letter compass abbreviations. Nothing here ties them to the sign of a coordinate, so
/// choosing between N and S, or E and W, is left to the code that formats a position.
/// </summary>
public static  readonly string Common_NorthAbbreviation = "N";
public static  readonly string Common_SouthAbbreviation = "S";
public static  readonly string Common_EastAbbreviation = "E";
public static  readonly string Common_WestAbbreviation = "W";
public static  readonly string Common_Disconnect = "Disconnect";
        #region OI-59
/// <summary>
/// Captions naming kinds of files. They hold only a description, with no extension or wildcard
/// pattern, so any filter text built from them has to supply its own pattern.
/// </summary>
public static  readonly string Common_BeamCheckFile = "BeamCheck File";
        #endregion
public static  readonly string Common_SystemConfigurationFile = "System Configuration File";
public static  readonly string Common_GeoFile = "GEO File";
public static  readonly string Common_CsvFile = "CSV File";
public static  readonly string Common_IqConfigurationFile = "IQ Configuration File";
        #region OI-90
public static  readonly string Common_IqFirmwareFile = "IQ Firmware File";
        #endregion
/// <summary>
/// The field name is shorter than its text, which adds "Compressed". The text, not the name, is
/// what is shown.
/// </summary>
public static  readonly string Common_IqDataFile = "Compressed IQ Data File";
        #region OI-87 Download New Firmware
/// <summary>
/// The only file caption that names its extension, ".hex", inside the text.
/// </summary>
public static  readonly string Common_FlowDisplayFirmwareFile = "Flow Display .hex firmware file";
        #endregion
public static  readonly string Common_Units = "Units";
/// <summary>
/// Holds the same word as Common_Cancel but in a separate field. An edit to one does not carry over
/// to the other.
/// </summary>
public static  readonly string Common_CancelMessage = "Cancel";
public static  readonly string Common_Refresh = "Refresh";
public static  readonly string Common_Name = "Name";
/// <summary>
/// These three hold model designations. PlanDeployment_NewStandardPlan, NewPlusPlan and NewPipePlan
/// repeat the same texts in separate fields, so renaming a model means editing both sets.
/// </summary>
public static  readonly string Common_IQPlus = "SL2500";
public static  readonly string Common_IQStd = "SL1000";
public static  readonly string Common_IQPipe = "SL2500 Pipe";
public static  readonly string Common_Blank = "Blank";
/// <summary>
/// Beam captions written with no space before the digit ("Beam1"). The Parameter_ and
/// Enum_IndexVelocityType_ beam fields put a space there ("Beam 1").
/// </summary>
public static  readonly string Common_Beam1 = "Beam1";
public static  readonly string Common_Beam2 = "Beam2";
public static  readonly string Common_Beam3 = "Beam3";
public static  readonly string Common_Beam4 = "Beam4";
public static  readonly string Common_Beam5 = "Beam5";
/// <summary>
/// Calibrate Pressure is the action; Pressure Calibration on the next line is the noun form.
/// Settings_PressureCalibration repeats the noun in another field.
/// </summary>
public static  readonly string Common_CalibratePressure = "Calibrate Pressure";
public static  readonly string Common_PressureCalibration = "Pressure Calibration";
public static  readonly string Common_AllFiles = "All files";
        #region MultiUser Feature
public static  readonly string Common_Export = "Export";
/// <summary>
/// A full sentence with a closing period, so it can stand alone as a message body after an export.
/// </summary>
public static  readonly string Common_Export_Success = "The files have been exported successfully.";
        #endregion
public static  readonly string Common_Print = "Print";
        #region PinShot - Move Ribbon
/// <summary>
/// Three captions for where the ribbon is placed. The three choices sit side by side as separate
/// fields.
/// </summary>
public static  readonly string Common_ShowAboveTheRibbon = "Show Above the Ribbon";
public static  readonly string Common_ShowBelowTheRibbon = "Show Below the Ribbon";
public static  readonly string Common_MinimizeTheRibbon = "Minimize the Ribbon";
        #endregion
/// <summary>
/// File list captions. Common_Files and DataManagement_Files both hold "Files" as independent
/// fields.
/// </summary>
public static  readonly string Common_OpenDatabase = "Open Database";
public static  readonly string Common_SelectedFiles = "Selected Files";
public static  readonly string Common_AddFiles = "Add Files";
public static  readonly string Common_ClearFiles = "Clear Files";
/// <summary>
/// "Version from" is used as a prefix. Dialogs_About_VersionFrom holds only "from" in a separate
/// field.
/// </summary>
public static  readonly string Common_VersionFrom = "Version from";
/// <summary>
/// Time units come as singular and plural fields. Choosing Common_Day for one and Common_Days for
/// more is up to the code that shows a duration; these fields hold no count logic.
/// </summary>
public static  readonly string Common_Day = "Day";
public static  readonly string Common_Days = "Days";
public static  readonly string Common_Hour = "Hour";
public static  readonly string Common_Hours = "Hours";
public static  readonly string Common_Minute = "Minute";
public static  readonly string Common_Minutes = "Minutes";
public static  readonly string Common_Second = "Second";
public static  readonly string Common_Seconds = "Seconds";
        #endregion

        #region About
public static  readonly string About_Title = "Settings";
        #endregion

        #region Fluidity
/// <summary>
/// Main window captions and status lines. Main_Message_TheApplicationWillNowRestart states why the
/// restart happens, while MainWindow_Message_TheApplicationWillNowRestart near the end does not.
/// They are independent fields.
/// </summary>
public static  readonly string Main_Quit = "Quit";
public static  readonly string Main_Message_TheApplicationWillNowRestart = "The application will now restart so the language can be used";
/// <summary>
/// On and off states are two fields with parallel wording. The status shown depends on which field
/// is read.
/// </summary>
public static  readonly string Main_Status_ServiceModeIsOn = "Service mode is on";
public static  readonly string Main_Status_ServiceModeIsOff = "Service mode is off";
public static  readonly string Main_Status_NoComPortAvailable = "No port was available";
/// <summary>
/// Ends with a question, so it reads as a yes/no prompt. The next field states the same lack of
/// ports as a plain sentence with advice.
/// </summary>
public static  readonly string Main_Status_NoComPortsFound = "No COM ports found, configure COM ports?";
public static  readonly string Main_Status_NoComPorstFoundReset = "No COM ports found. Reset to re-enumerate ports.";
/// <summary>
/// Gives two courses of action in one sentence, with no trailing period, unlike the port messages
/// just above.
/// </summary>
public static  readonly string Main_Status_Unableopenport = "Could not open port, configure COM ports or check connections";
//OI-100
public static  readonly string Main_Status_ResetSystemSuccess = "The Flow Cell was successfully Reset.";
/// <summary>
/// Language file captions. Main_Language_LanguageFileExists only states the fact, while
/// MainWindow_Language_LanguageFileExists also asks whether to continue. Use the field whose
/// wording fits a plain notice or a confirm prompt.
/// </summary>
public static  readonly string Main_LanguageFile = "Language file";
public static  readonly string Main_ImportLanguageFile = "Import Language File";
public static  readonly string Main_RunTranslator = "Run Translator";
public static  readonly string Main_Language_LanguageFileExists = "Language file already exists";
public static  readonly string Main_Language_ErrorImportingLanguageFile = "Error importing language file";
public static  readonly string Main_Maintenance = "Maintenance";
/// <summary>
/// The three manual and notes captions differ only in their last words. Each names its document by
/// full title.
/// </summary>
public static  readonly string Main_IQUserManual = "Flow Pro Suite User Manual";
public static  readonly string Main_IQTechnicalManual = "Flow Pro Suite Technical Manual";
public static  readonly string Main_IQSoftwareReleaseNotes = "Flow Pro Suite Release Notes";
public static  readonly string Main_OpenBeamCheckFile = "Open BeamCheck File";
        #endregion

        #region Connect Screen
public static  readonly string Connect_Searching = "Searching...";
/// <summary>
/// Composite format string. {0} receives the port, so "COM3" gives "Searching on port COM3 using
/// SERIAL and ANALOG all baud rates...". Formatting with no argument makes String.Format throw a
/// FormatException.
/// </summary>
public static  readonly string Connect_SearchingOnPort = "Searching on port {0} using SERIAL and ANALOG all baud rates...";
/// <summary>
/// A yes/no question, so it reads as a prompt rather than a status line.
/// </summary>
public static  readonly string Connect_QuickScanDidNotFindAnyDevicesRunFullScan = "Quick scan did not find any devices, run full scan?";
        #endregion

        #region System Configuration Window
/// <summary>
/// Title for the configuration window. SystemConfiguration_StartDataCollectionMessage and the
/// deploy pieces below belong to the same window.
/// </summary>
public static  readonly string SystemConfiguration_Title = "Flow Pro Suite";
        #region OI-46 / OK / OI-35
/// <summary>
/// Begins in lower case. Shown on its own, the message starts with a small letter; it reads as
/// intended only after preceding text.
/// </summary>
public static  readonly string SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing = "flow collection needs to be stopped before continuing";
/// <summary>
/// A question about starting collection, phrased for a yes/no answer.
/// </summary>
public static  readonly string SystemConfiguration_StartDataCollectionMessage = "Do you want to begin data collection with the Flow instrument?";

        #region Refactor 1.16.12.12

/// <summary>
/// The deploy message pieces in this group are meant to be joined. Several start with ", " or a
/// space and only read correctly after another piece. Of those that hold placeholders, this one and
/// the free-space sentence have none.
/// </summary>
public static readonly string SystemConfiguration_DeployMessageSummaryDispalyFailed = "Unable to obtain recorder status";
public static readonly string SystemConfiguration_DeployMessageStartTimeHasPassed = "Start time has already passed";
/// <summary>
/// {0:0.00} rounds to two decimals and always prints both digits. For example, 12.346 gives "12.35
/// megabytes free" and 7 gives "7.00 megabytes free". The decimal separator comes from the culture
/// used when formatting.
/// </summary>
public static readonly string SystemConfiguration_DeployMessageFreeMegabytes = "{0:0.00} megabytes free";
/// <summary>
/// Starts with ", " so it continues the free-megabytes piece above. For example, "7.00 megabytes
/// free" followed by this reads "7.00 megabytes free, Free space is sufficient".
/// </summary>
public static readonly string SystemConfiguration_DeployMessageFreeSpaceSufficient = ", Free space is sufficient";
/// <summary>
/// Same two-decimal format as the megabytes piece. 30.5 gives "30.50 days of operation" and 1 gives
/// "1.00 days of operation".
/// </summary>
public static readonly string SystemConfiguration_DeployMessageDaysOfOperation = "{0:0.00} days of operation";
/// <summary>
/// Two placeholders with no format specifier. Each argument is written with its own ToString, so
/// whatever is passed for {0} and {1} appears as is. For example, "10:00" and 3 give ", data
/// collection starts at 10:00, 3 days from now.".
/// </summary>
public static readonly string SystemConfiguration_DeployMessageDataCollectionStartsAt = ", data collection starts at {0}, {1} days from now.";
/// <summary>
/// Split mid-word across two literals. The compiler joins constant literals with nothing between
/// them, so the word reads whole. The "%" sits outside the braces, so the value prints as given; a
/// "%" inside the format would multiply it by 100. For example, 87.456 for {1} gives "87.46%".
/// </summary>
public static readonly string SystemConfiguration_DeployMessageSamplingBeginsAfter = " Sampling begins after {0} warmup; battery has a pas" +
                                                                                     "sing state of health of {1:0.00}%.";
/// <summary>
/// {1:0.##} prints up to two decimals and drops trailing zeros: 3.5 gives "3.5", 3 gives "3" and
/// 2.456 gives "2.46". {0} takes the file name as passed.
/// </summary>
public static readonly string SystemConfiguration_DeployMessageDataWillBeRecordedToFile = " Data will be recorded to file {0}." +
                                                                                          "The current free space is {1:0.##} Mbytes. Do you want to collect and record data?";
/// <summary>
/// Ends with a question, so it is a prompt whose answer decides whether collection goes ahead when
/// the instrument cannot be reached again.
/// </summary>
public static readonly string SystemConfiguration_DeployMessageReconnectToCheck = "Unable to reconnect to an instrument to check other settings, " +
                                                                                  "do you want to collect and record data?";



    #endregion
        #endregion
        #endregion

        #region Data Download Screen
/// <summary>
/// Download screen captions. DataDownload_File and Common_File hold the same word as separate
/// fields.
/// </summary>
public static  readonly string DataDownload_Title = "Download Data";
public static  readonly string DataDownload_NewFiles = "New Files";
public static  readonly string DataDownload_Downloadselected = "Download Selected";
public static  readonly string DataDownload_Downloadall = "Download All";
public static  readonly string DataDownload_Format = "Format";
public static  readonly string DataDownload_File = "File";
public static  readonly string DataDownload_Creationtime = "Creation Time";
public static  readonly string DataDownload_Size = "Size";
public static  readonly string DataDownload_Notes = "Notes";
public static  readonly string DataDownload_Downloading = "Downloading";
/// <summary>
/// Ends with "..." to show the cancel is still under way. DataDownload_Downloading has no ellipsis.
/// </summary>
public static  readonly string DataDownload_Canceling = "Canceling...";
public static  readonly string DataDownload_Error = "Error";

/// <summary>
/// Ends with a colon, so the list of errors is expected to follow it.
/// </summary>
public static  readonly string DataDownload_Errorsoccured = "The following errors occurred:";
public static  readonly string DataDownload_Success = "Download finished successfully.";
/// <summary>
/// A two-line literal joined at compile time. {0} takes a count, so 2 gives "2 of the files were
/// partially downloaded because the recorder appeared to be offline. Please re-attempt download."
/// </summary>
public static  readonly string DataDownload_partiallydownloaded = "{0} of the files were partially downloaded because the recorder appeared" +
                                                                  " to be offline. Please re-attempt download.";
        #endregion

        #region Beam Check Screen
/// <summary>
/// Beam check captions. Start and Stop repeat Common_Start and Common_Stop in separate fields, so
/// this screen's wording can differ from the shared captions.
/// </summary>
public static  readonly string BeamCheck_Title = "Beam Check";
public static  readonly string BeamCheck_Beams = "Beams";
public static  readonly string BeamCheck_Functions = "Functions";
public static  readonly string BeamCheck_XAxis = "X-Axis";
public static  readonly string BeamCheck_Start = "Start";
/// <summary>
/// Pause and Resume are a pair of captions for the two states of one action. Each is its own field.
/// </summary>
public static  readonly string BeamCheck_Pause = "Pause";
public static  readonly string BeamCheck_Stop = "Stop";
public static  readonly string BeamCheck_Resume = "Resume";
public static  readonly string BeamCheck_Failedstartfile = "Failed start file";
public static  readonly string BeamCheck_Averaging = "Averaging";
public static  readonly string BeamCheck_RecordFile = "Record File";
public static  readonly string BeamCheck_RecordingCount = "Recording Count";
public static  readonly string BeamCheck_AveragingCount = "Averaging Count";
public static  readonly string BeamCheck_SelectRange = "Select Range";
        #region PR-73
/// <summary>
/// Caption for the ping count shown on the beam check screen.
/// </summary>
public static  readonly string BeamCheck_PingNumber = "Ping Number";
        #endregion
        #endregion

        #region Beam Check Input Editor
/// <summary>
/// Captions for the sample-range editor. First and Last Sample also appear as
/// DataStatistics_FirstSample and LastSample, in separate fields.
/// </summary>
public static  readonly string BeamCheckInputEditor_Title = "Beam Check Input Editor";
public static  readonly string BeamCheckInputEditor_SelectSampleRange = "Select Sample Range";
public static  readonly string BeamCheckInputEditor_FirstSample = "First Sample";
public static  readonly string BeamCheckInputEditor_LastSample = "Last Sample";
        #endregion

        #region Data Management Screen
/// <summary>
/// Data management captions. There are three export kinds (plain, multi-cell and the matrix tool
/// format), each with its own field.
/// </summary>
public static  readonly string DataManagement_Title = "Data Management";
public static  readonly string DataManagement_FitToView = "Fit to View";
/// <summary>
/// Copy and Save are two captions for the same screenshot, differing only in the first word.
/// </summary>
public static  readonly string DataManagement_CopyScreenShot = "Copy Screenshot";
public static  readonly string DataManagement_SaveScreenShot = "Save Screenshot";
public static  readonly string DataManagement_ConfigureYScales = "Configure Y Scales";
public static  readonly string DataManagement_Chart = "Chart";
public static  readonly string DataManagement_SelectFields = "Select Fields";
public static  readonly string DataManagement_SelectAll = "Select All";
public static  readonly string DataManagement_DeselectAll = "Deselect All";
public static  readonly string DataManagement_ResetSorting = "Reset Sorting";
public static  readonly string DataManagement_DataExport = "Data Export";
public static  readonly string DataManagement_MultiCellDataExport = "Multi-Cell Data Export";
public static  readonly string DataManagement_MatlabExport = "Matlab Export";
public static  readonly string DataManagement_TabularData = "Tabular Data";
public static  readonly string DataManagement_Processing = "Processing";
public static  readonly string DataManagement_DataStatistics = "Data Statistics";
public static  readonly string DataManagement_RecalculateFlow = "Recalculate Flow";
public static  readonly string DataManagement_Charts = "Charts";
public static  readonly string DataManagement_TimeSeries = "Time Series";
/// <summary>
/// Axis captions. Left and right vertical axes pair with the ChartYScaleConfiguration_ labels,
/// which are held separately.
/// </summary>
public static  readonly string DataManagement_Leftverticalaxis = "Left Vertical Axis";
public static  readonly string DataManagement_Rightverticalaxis = "Right Vertical Axis";
public static  readonly string DataManagement_Horizontalaxis = "Horizontal Axis";
public static  readonly string DataManagement_Profile = "Profile";
public static  readonly string DataManagement_Subsamplefield = "Subsample Field";
public static  readonly string DataManagement_BeamDataDisplay = "Beam Data Display";
public static  readonly string DataManagement_VelocityDisplay = "Velocity Display";
/// <summary>
/// Position words for the velocity display. The X and Z in the field names are in the names only;
/// the shown text has no axis letter.
/// </summary>
public static  readonly string DataManagement_VerticalZ = "Vertical";
public static  readonly string DataManagement_LeftSideX = "Left Side";
public static  readonly string DataManagement_CenterX = "Center";
public static  readonly string DataManagement_RightSideX = "Right Side";
public static  readonly string DataManagement_Sortfilesby = "Sort Files By";
public static  readonly string DataManagement_Files = "Files";
public static  readonly string DataManagement_Showsystemconfiguration = "Show System Configuration";
public static  readonly string DataManagement_Samples = "Samples";
/// <summary>
/// Operator filter captions. "(All)" and "(Selected)" are parts of the texts, not values added at
/// run time.
/// </summary>
public static  readonly string DataManagement_OperatorsAll = "Operators (All)";
public static  readonly string DataManagement_Operator = "Operator";
public static  readonly string DataManagement_OperatorsSelected = "Operators (Selected)";
/// <summary>
/// Lower-case sentence caption for an action on the current selection, unlike the title-case
/// captions above.
/// </summary>
public static  readonly string DataManagement_ClearSelectedFilesFromView = "Clear selected files from view";
public static  readonly string DataManagement_RemoveFile = "Remove file";

        #region OI-56 Data Statistics Window
/// <summary>
/// Statistics window choices: whole file or a subset, then a sample-number or date/time range. The
/// min and max words repeat the HelpPopup_DataStatistics_ texts in separate fields.
/// </summary>
public static readonly string DataStatistics_FullFile = "Full File";
public static readonly string DataStatistics_SubsetFile = "Subset File";

       #region First/Last Sample
public static readonly string DataStatistics_FirstSample = "First Sample";
public static readonly string DataStatistics_LastSample = "Last Sample";
/// <summary>
/// User Input and All Samples are the two ways to choose a sample range here. The range labels
/// follow on the next lines.
/// </summary>
public static readonly string DataStatistics_UserInput = "User Input";
public static readonly string DataStatistics_AllSamples = "All Samples";
public static readonly string DataStatistics_SelectSampleNumberRange = "Select sample number range";
public static readonly string DataStatistics_MinSampleNumber = "Min Sample Number";
public static readonly string DataStatistics_MaxSampleNumber = "Max Sample Number";
       #endregion

       #region DateTime
/// <summary>
/// Date/time range captions. The rule that min must not exceed max appears only as text in
/// ValidationError_MinMaxDateTime.
/// </summary>
public static readonly string DataStatistics_SelectDateTimeRange = "Select date/time range";
public static readonly string DataStatistics_MinDateTime = "Min Date/Time";
public static readonly string DataStatistics_MaxDateTime = "Max Date/Time";
       #endregion
        #endregion
        #region OI-56 Statistics View
/// <summary>
/// Statistics view column headers and result captions. The three volume captions cover start, end
/// and the amount delivered between them.
/// </summary>
public static readonly string StatisticsView_Title = "Statistics";
public static readonly string StatisticsView_FieldName = "Field Name";
public static readonly string StatisticsView_Mean = "Mean";
public static readonly string StatisticsView_StandardDeviation = "Standard Deviation";
public static readonly string StatisticsView_Minimum = "Minimum";
public static readonly string StatisticsView_Maximum = "Maximum";
public static readonly string StatisticsView_VolumeatStart = "Volume at Start";
public static readonly string StatisticsView_VolumeatEnd = "Volume at End";
public static readonly string StatisticsView_VolumeDelivered = "Volume Delivered";
/// <summary>
/// A caption that reads as the start of a line, with no colon or time attached.
/// </summary>
public static readonly string StatisticsView_StatisticalanalysisGenerated = "Statistical analysis generated";
public static readonly string StatisticsView_TaltevanIq = "Hydrova Flow";
public static readonly string StatisticsView_IqDataFile = "Flow Data File";
        #endregion
        #endregion

        #region Plan Deployment Screen
/// <summary>
/// Plan deployment captions. The three plan fields hold the same model texts as Common_IQStd,
/// IQPlus and IQPipe.
/// </summary>
public static  readonly string PlanDeployment_Title = "Create new plan deployment";
public static  readonly string PlanDeployment_NewStandardPlan = "SL1000";
public static  readonly string PlanDeployment_NewPlusPlan = "SL2500";
public static  readonly string PlanDeployment_NewPipePlan = "SL2500 Pipe";
/// <summary>
/// Choice to open a saved plan instead of creating one.
/// </summary>
public static  readonly string PlanDeployment_OpenExisting = "Open existing";
        #endregion

        #region Dialogs
/// <summary>
/// Instruction text that quotes a button caption in lower case. If the caption in
/// Dialogs_ErrorReport_CopyErrorReportToClipboard is reworded, this quoted text does not follow it.
/// </summary>
public static  readonly string Dialogs_ErrorReport_SendErrorReportEmail = "Please send an email to support@company.example with a description of the error and attach the current system configuration file. Then click the 'Copy error report to clipboard' button and paste the error report into the email message.";
public static  readonly string Dialogs_ErrorReport_CopyErrorReportToClipboard = "Copy Error Report to Clipboard";
/// <summary>
/// {0} follows the colon. Passing "abc" gives "Error while trying to send email. Error report
/// copied to clipboard: abc".
/// </summary>
public static  readonly string Dialogs_ErrorReport_EmailError = "Error while trying to send email. Error report copied to clipboard: {0}";

        #endregion

        #region Warning Message Box
/// <summary>
/// Warning message bodies. Most are full sentences with closing punctuation and are held as
/// separate fields even when their wording overlaps.
/// </summary>
public static  readonly string WarningMessage_ExistingConfiguration = "An existing configuration file has been loaded.";
/// <summary>
/// Names the expected settings file inside the text. Any other accepted file name would need the
/// text edited too.
/// </summary>
public static  readonly string WarningMessage_NotASettingsFile = "The selected file is not a valid Svsettings.xml file." +
                                                                 " Please select a valid file and try again.";
/// <summary>
/// Pairs with WarningMessage_ConfigurationLoadSuccess below: one reports settings that were not
/// applied, the other reports a full apply.
/// </summary>
public static  readonly string WarningMessage_ConfigurationLoadFailed = "The loaded configuration file contains some settings" +
                                                                        " which were not applied, they did not match the current device configuration.";
        #region Refactor 1.16.12.12
public static readonly string WarningMessage_ConfigurationLoadSuccess = "The loaded configuration file was redrawn and applied to the located device.";
        #endregion
/// <summary>
/// Four literals folded into one at compile time. Each later fragment brings its own leading space
/// so the sentences join correctly. It ends in a question, so it is a confirm prompt.
/// </summary>
public static  readonly string WarningMessage_FirmwareUpgrade = "The Flow firmware and system configuration settings" +
                                                                " will be upgraded. The software will scan the system" +
                                                                " to upgrade software and to reload the system configuration file." +
                                                                " This will take a few minutes. Do you want to continue?";
/// <summary>
/// Warning1 and Warning2 are two halves of one notice. Warning2 starts with a space so that it
/// reads on directly after Warning1 when the two are joined.
/// </summary>
public static  readonly string WarningMessage_FirmwareUpgrade_LongFormat_Warning1 = "The firmware will only display recorded Burst data samples extracted from the current instrument memory, not downloaded from the instrument file.";

public static  readonly string WarningMessage_FirmwareUpgrade_LongFormat_Warning2 = " To view recorded Burst data samples retrieved from the instrument file, use the optional side-loader upgrade utility available on the Hydrova website.";
/// <summary>
/// Holds "\n" escapes that become real line breaks. Traced through, the text is the opening
/// sentence, an empty line, " Burst format" with a leading space, "AVG format", and a final line
/// break.
/// </summary>
public static  readonly string WarningMessage_FirmwareUpgradeWrongFile = "Please select the correct type of IQ firmware file.\n" +
                                                                         "\n Burst format\n" +
                                                                         "AVG format\n";
public static  readonly string WarningMessage_SelectedFileIsNotAnIqFile = "The IQ firmware file is incorrect. It is not a Flow firmware file.";
/// <summary>
/// A two-fragment question, so it asks before overwriting rather than reporting.
/// </summary>
public static  readonly string WarningMessage_OverwriteConfiguration = "The configuration file selected already exists." +
                                                                       " Are you sure that you would like to overwrite the existing configuration file?";
/// <summary>
/// Also a yes/no question, about replacing a backup file rather than the configuration file above.
/// </summary>
public static  readonly string WarningMessage_BackupConfigurationFileExits = "A backup system configuration file already exists. Would you like to overwrite the existing system configuration file?";
/// <summary>
/// Four fragments folded into one literal. It tells the user to use the Reset button, whose caption
/// is not held in this text.
/// </summary>
public static  readonly string WarningMessage_SystemReset = "Resetting IQ software and configuration in the recorder" +
                                                            " is only for the rare occasions when technical support" +
                                                            " recommends it. Click the Reset button if you would" +
                                                            " like to proceed.";
/// <summary>
/// A long instruction that names a later step in the Maintenance ribbon. If that menu is renamed,
/// this text must be edited by hand.
/// </summary>
public static  readonly string WarningMessage_SystemResetFailed = "Unable to reset the Flow display software. Please reconnect the Flow with the instrument" +
                                                                  " and try again." +
                                                                  " If the Reset button fails again then please try the ComPort Reset utility located in" +
                                                                  " Maintenance ribbon menu. If this still fails then please contact Hydrova Technical Support.";
/// <summary>
/// Ends in a question, so it is a confirm prompt before calibration settings are replaced.
/// </summary>
public static  readonly string WarningMessage_FactoryDefaults = "Resetting to factory defaults causes the softwares" +
                                                                " calibration settings to be replaced with the factory" +
                                                                " defaults. This should usually only be done when advised by" +
                                                                " technical support. Would you like to proceed?";

/// <summary>
/// Two fragments. The second starts with a space so the sentences are separated.
/// </summary>
public static  readonly string WarningMessage_SendCommandFailed = "Unable to send command to the recorder." +
                                                                  " Please cancel out of this screen and try again.";

/// <summary>
/// Capital letters are kept for emphasis. The text asks for confirmation before every recorded file
/// is deleted.
/// </summary>
public static  readonly string WarningMessage_FormatRecorder = "You are about to PERMANENTLY delete all of the recorded data files!" +
                                                               " Are you sure you want to format the Flow recorder?";
/// <summary>
/// The export checks use two texts: one for files not chosen and one for fields not chosen.
/// </summary>
public static  readonly string WarningMessage_SelectExportFiles = "Please select files to export";
public static  readonly string WarningMessage_SelectExportFields = "One or more fields must be selected for export";
        #region Refactor 1.16.12.12
/// <summary>
/// Statistics checks use three texts: none chosen, more than one chosen, and a bad range. Each
/// matches a separate condition.
/// </summary>
public static  readonly string WarningMessage_SelectStatisticsFiles = "Please select a file or files to compute statistics.";
public static  readonly string WarningMessage_SelectSingleStatisticsFile = "Please select a single file to perform statistical analysis.";
public static  readonly string WarningMessage_SelectStatisticsRange = "Please select a range, and ensure that it is valid.";
        #endregion
/// <summary>
/// {0} follows the colon. Passing "not found" gives "Error displaying help file: not found".
/// </summary>
public static  readonly string WarningMessage_ErrorDisplayingHelpFile = "Error displaying help file: {0}";
public static  readonly string WarningMessage_SpecifyDestinationFolder = "Please select a valid destination folder.";
public static  readonly string WarningMessage_NoFilesSelected = "No files selected for download.";

/// <summary>
/// The plain and the manual-port variants start with the same sentence. The second adds the advice
/// to choose the port by hand.
/// </summary>
public static  readonly string WarningMessage_Unabledetectinstrument = "Unable to detect the instrument.";
public static  readonly string WarningMessage_UnableDetectInstrumentManualComPort = "Unable to detect the instrument." +
                                                                                   " Please try to manually select the COM port.";
/// <summary>
/// The initializer sits on the next line but is still one literal.
/// </summary>
public static  readonly string WarningMessage_FirmwareUpgradefinishedsuccessfully =
    "The IQ firmware upgrade finished successfully.";
        #region OI-81

/// <summary>
/// Success message for the factory-defaults upgrade. It is held apart from
/// WarningMessage_FirmwareUpgradefinishedsuccessfully.
/// </summary>
public static  readonly string WarningMessage_FirmwareFactoryDefaultsSuccessful = "Factory defaults upgrade was successful.";
/// <summary>
/// Two placeholders. {0} takes the current firmware version and {1} is inserted directly before
/// "synchronization" with no space, so whatever is passed for {1} is joined to that word as is.
/// </summary>
public static  readonly string WarningMessage_FirmwareIsOld = "The instrument's current firmware version is {0}.  This version does not support redeploy to a new device, with {1}synchronization and the user will have to upgrade the firmware. This action will load the firmware associated with the configuration file versus the one currently on the instrument. Do you want to proceed?";
/// <summary>
/// A single long literal that gives three courses of action in one message.
/// </summary>
public static  readonly string WarningMessage_FirmwareVersionNotDetected = "The Flow was unable to resolve its firmware revision during a connection attempt.  Reset communications through Configure COM Ports, verify connection with Flow and try again, or contact us to locate an inexpensive RS422 cable.";
/// <summary>
/// Four fragments folded at compile time. Each later fragment starts with or ends in a space, so
/// the words are separated at the joins.
/// </summary>
public static  readonly string WarningMessage_FirmwareUpgradeDownloadFilesCheck =
    "After upgrading the firmware please check the instrument's recorded file index to" +
    " determine if any files need to be downloaded. Instruments with larger recorded data files" +
    " or file indexes may need additional attention and time. Advise caution and remember that " +
    " normal recorder operation may need to be restarted.";
        #endregion

        #region OI-87 Download New Firmware
/// <summary>
/// Message body for the protocol bus notice. WarningMessage_FirmwareUpgradeDisconnectSdi12Caption
/// on the next line is its caption, held separately so title and body can change on their own.
/// </summary>
public static  readonly string WarningMessage_FirmwareUpgradeDisconnectSdi12 = "For instruments operating in SDI-12 mode please disconnect the SDI-12" +
                                                                               " bus from the instrument while performing a firmware upgrade.";
public static  readonly string WarningMessage_FirmwareUpgradeDisconnectSdi12Caption = "Notice to User";
        #endregion
        #region Real-Time Data

/// <summary>
/// Shown while a view is closing. The text asks the user to wait rather than reporting a result.
/// </summary>
public static  readonly string WarningMessage_RealTimeDataView = "Please wait while real-time data view is closed.";
        #endregion

        #region OI-11 OI-40 OI-41 OI-42
/// <summary>
/// Two velocity indexing warnings: one says indexing cannot start, the other says the output mode
/// will change.
/// </summary>
public static  readonly string WarningMessage_VelocityIndexingCannotStart = "Velocity indexing cannot start.";
public static  readonly string WarningMessage_VelocityIndexingSdi12WillChange = "Instrument appears to be in SDI-12 mode and will switch to Serial.";
        #endregion

        #region OI-24
/// <summary>
/// A short message with an exclamation mark. Main_Status_ResetSystemSuccess holds the success text.
/// </summary>
public static  readonly string WarningMessage_ResetSystemFailed = "Reset Failed!";
        #endregion
        #region OI-40
/// <summary>
/// Field name used exactly as it stands. The text reports lost communications in one sentence.
/// </summary>
public static  readonly string WarningMessage_ConnecionLost = "Communications with the instrument have been lost.";
        #endregion

        #region Issue 13
/// <summary>
/// Gives the user two steps to try, in order, in one sentence.
/// </summary>
public static  readonly string WarningMessage_DataCollectionFailedToStart = "Data collection failed to start. Please try the start deployment command again later and cycle the power if the problem persists.";
        #endregion

        #region OI-14
/// <summary>
/// Two related texts: this short one and the longer
/// WarningMessage_InstrumentIsIndexingButNotSampling with advice to cycle power.
/// </summary>
public static  readonly string WarningMessage_InstrumentIsIndexingOnStartUp = "Instrument is Indexing but not sampling/recording.";
        #endregion
        #region OI-15
/// <summary>
/// Three fragments folded into one. The second and third start with a space so the sentences join
/// correctly.
/// </summary>
public static  readonly string WarningMessage_InstrumentIsIndexingButNotSampling = "It appears the instrument is in Index mode but not sampling/recording." +
                                                                                   " The software is unable to initialize VI mode please try to cycle the power to the" +
                                                                                   " instrument and try again.";
        #endregion

        #region OI-29
/// <summary>
/// Checks for the profile-related exports: one file chosen, at least one sample with a profile, and
/// a missing header.
/// </summary>
public static  readonly string WarningMessage_SelectSingleIQPlusFile = "Please select a single IQ+ file.";
public static  readonly string WarningMessage_RecordOneProfileData = "Please record at least one sample with a profile.";
public static  readonly string WarningMessage_NoHeaderStructure = "No header structure";
        #endregion
        #region OI-30
/// <summary>
/// Recalculate Flow checks: wrong file type, more than one file, and a channel type of None.
/// </summary>
public static  readonly string WarningMessage_RecalculateFlowIqStandard = "Selected file(s) is not an IQ Std file. Please select the IQ Std file(s) and try again.";
public static  readonly string WarningMessage_RecalculateFlowSingleIqFile = "Please select the desired file to extract its IQ+ or IQ STD file setting";
public static  readonly string WarningMessage_RecalculateFlowChannelNone = "Cannot perform operation on this file because its channel type is set to None";
        #endregion

        #region OI-38
/// <summary>
/// Matrix export and profile export checks, each with a single-file message beside a file-type
/// message.
/// </summary>
public static  readonly string WarningMessage_MatlabExportIqStandard = "IQ Standard files are supported.";
public static  readonly string WarningMessage_MatlabExportSingleIqFile = "Please select only one IQ file to export to Matlab1.";
        #endregion
        #region OI-51
public static  readonly string WarningMessage_ProfileExportIqStandard = "IQ STD file is not supported.";
public static  readonly string WarningMessage_ProfileExportSingleIqFile = "Please select only one IQ file for Profile Export.";
        #endregion

        #region Refactor 1.16.12.12
/// <summary>
/// Recorder warnings. The free-space wording overlaps Enum_SmartPageStatus_Recorderfreespaceunder5,
/// which has no period; the two are separate fields.
/// </summary>
public static readonly string WarningMessage_RecorderSpaceUnder5Percent = "Recorder free space under 5%.";
public static readonly string WarningMessage_RecorderSpaceFull = "Recorder free space is full.";
public static readonly string WarningMessage_RecorderErrorPresent = "Recorder is reporting an error, check the recorder and reformat.";
public static readonly string WarningMessage_RecorderIsDisabled = "Recorder has been manually disabled.";

/// <summary>
/// A single literal explaining how volume is computed for short sample durations. It warns rather
/// than blocks.
/// </summary>
public static readonly string WarningMessage_FastSamplingEnabled = "Flow Data Collection could not be verified. If Data Collection is started with sample durations below 60 seconds, cumulative volume will be based on the average flow rate across the sample duration.";
/// <summary>
/// Holds two "\n" escapes, so it shows as three lines: the validity notice, the request to check
/// two tabs, and the note about closing the window.
/// </summary>
public static readonly string WarningMessage_InvalidChannelShape = "Channel Shape does not appear valid.\nPlease verify the configuration settings on the Cross-Section tab, and on the Flow Settings tab.\nClosing the window will attempt to initiate data collection.";
/// <summary>
/// Three fragments. The baud rate figure is literal text and does not follow any configured value.
/// </summary>
public static readonly string WarningMessage_ChangeMaximumBaudRate = "Please select a baud rate for software to have a faster" +
                                                                     " response time when communicating with the instrument. The" +
                                                                     " maximum baud rate supported by USB and Bluetooth is 921600.";
/// <summary>
/// {0} follows the semicolon. Passing "recorder full" gives "Data collection did not start;
/// recorder full".
/// </summary>
public static readonly string WarningMessage_DataCollectionDidNotStart = "Data collection did not start; {0}";
/// <summary>
/// {0} takes the configured rate. Passing 19200 gives "The maximum baud rate is set to 19200 which
/// may result in very slow communications. ..." with the rest unchanged.
/// </summary>
public static readonly string WarningMessage_LowMaximumBaudRateWarning = "The maximum baud rate is set to {0} which may result in very slow communications.  It is recommended that you select a higher maximum baud rate in the settings window.";
/// <summary>
/// Limits one calibration option to connections other than the serial port, as stated in the text.
/// </summary>
public static readonly string WarningMessage_ManualPressureAdjustmentNotSupported = "Manual pressure adjustment is not supported over Serial port";

        #endregion

        #endregion

        #region Firmware Upgrade Progress Bar
/// <summary>
/// Progress bar captions for the two long-running jobs, upgrade and download.
/// </summary>
public static  readonly string FirmwareUpgrade_UpgradeFirmware = "Upgrade Firmware";
public static  readonly string FirmwareUpgrade_DownloadData = "Download Files";
        #endregion

        #region Busy Message for BusyWindow
/// <summary>
/// Busy messages. Most end in "...", but the reset, zeroing, start and stop messages further down
/// do not.
/// </summary>
public static  readonly string BusyMessage_LoadConfiguration = "Loading configuration...";
public static  readonly string BusyMessage_Formatting = "Formatting...";
public static  readonly string BusyMessage_Communicating = "Communicating...";
public static  readonly string BusyMessage_CheckingRecorderStatus = "Checking recorder status...";
public static  readonly string BusyMessage_IntializingViMode = "Initializing velocity indexing mode...";
public static  readonly string BusyMessage_Exportingprofiledata =  "Exporting profile data...";
public static  readonly string BusyMessage_Scanningfoldersandfiles = "Scanning folders and files...";
public static  readonly string BusyMessage_Startingfirmware = "Starting firmware...";
public static  readonly string BusyMessage_Resettingdevice = "Resetting device...";
public static  readonly string BusyMessage_Resettingfactorydefaults = "Resetting to factory defaults...";
public static  readonly string BusyMessage_Upgradingfirmware = "Upgrading firmware...";
        #region OI-73 / OI-100
/// <summary>
/// The baud figure is literal text. It is not linked to the reset caption
/// SystemConfigurationRibbon_ComPortReset, which names the same figure separately.
/// </summary>
public static  readonly string BusyMessage_Resettingsystem9600 = "Resetting the system at 9600 baud";
        #endregion
public static  readonly string BusyMessage_Checkingcommunicationwithdevice = "Checking communication with device...";
public static  readonly string BusyMessage_Calibratingpressuresensor = "Calibrating pressure sensor...";

        #region Refactor 1.16.12.12
/// <summary>
/// Two pressure steps, zeroing in air and adjusting in water. They match the two CalibratePressure_
/// success messages.
/// </summary>
public static readonly string BusyMessage_ZeroingPressureSensor = "Zeroing Pressure Sensor";
public static readonly string BusyMessage_AdjustingPressureSensorInWater = "Adjusting Pressure Sensor in Water";
        #endregion
/// <summary>
/// Start and stop busy messages with parallel wording, each in its own field.
/// </summary>
public static  readonly string BusyMessage_Startingthesystem = "Starting the system";
public static  readonly string BusyMessage_Stoppingthesystem = "Stopping the system";
        #endregion

        #region Status Message
/// <summary>
/// Status line texts for done and starting. The trailing period and ellipsis are part of the text.
/// </summary>
public static  readonly string StatusMessage_Done = "Done.";
public static  readonly string StatusMessage_Startoperation = "Starting operation...";
        #endregion
        #region Validation Message

/// <summary>
/// Validation messages. Ordering rules such as min not above max are stated only as text here; the
/// checks that apply them are not in Lang.
/// </summary>
public static readonly string ValidationError_MinMaxStage = "Min stage must be less than or equal to max stage";
/// <summary>
/// A single word with no sentence around it.
/// </summary>
public static readonly string ValidationError_Constant = "Constant";
public static readonly string ValidationError_Instrumentnotinsidechannel = "Instrument not inside channel";
public static readonly string ValidationError_Pointcoordinatesnotvalid = "Point coordinates not valid";
public static readonly string ValidationError_VelocityCellsBeyondRange = "Velocity cells detected which are beyond instrument range";
/// <summary>
/// Starts with a capital and has no period, unlike the full sentences elsewhere in this file.
/// </summary>
public static readonly string ValidationError_nonzeroequationparametersrequired = "Non zero equation parameters required";
public static readonly string ValidationError_IncorrectMeanVelocityEquationTypeForChannelType = "Incorrect mean velocity equation type for channel type";
public static readonly string ValidationError_IncorrectIntervalDurationSettings = "Incorrect interval duration settings";
public static readonly string ValidationError_MinMaxValue = "Minimum value must be less than or equal to maximum value";
/// <summary>
/// States the rule that duration must not exceed interval. It pairs with the help titles for sample
/// duration and sample interval.
/// </summary>
public static readonly string ValidationError_SampleDurationSampleInterval = "Sample duration cannot exceed sample interval";
public static readonly string ValidationError_ValueRequired = "Value required";
public static readonly string ValidationError_NotValidDateTime = "Not a valid date/time";
public static readonly string ValidationError_NotValidNumber = "Not a valid number";
/// <summary>
/// {0} takes the bound. Passing 5 gives "Value must be greater than 5"; ValidationError_LesserThan
/// with 5 gives "Value must be less than 5".
/// </summary>
public static readonly string ValidationError_GreaterThan = "Value must be greater than {0}";
public static readonly string ValidationError_LesserThan = "Value must be less than {0}";
/// <summary>
/// {0} takes a character count. Passing 3 gives "Must contain a minimum of 3 characters";
/// ValidationError_MaxLength with 30 gives "Must contain a maximum of 30 characters".
/// </summary>
public static readonly string ValidationError_MinLength = "Must contain a minimum of {0} characters";
public static readonly string ValidationError_MaxLength = "Must contain a maximum of {0} characters";
public static readonly string ValidationError_NotValidString = "Not a valid string";
        #region Refactor 1.16.12.12
/// <summary>
/// Four more validation texts. The three min/max and first/last messages state the same ordering
/// rule for samples, dates and ranges.
/// </summary>
public static readonly string ValidationError_FileNameCannotBeAReservedWord = "File name cannot be a reserved word";
public static readonly string ValidationError_MinMaxSampleNumber = "Min sample number must be less than or equal to max sample number";
public static readonly string ValidationError_MinMaxDateTime = "Min date/time must be less than or equal to max date/time";
public static readonly string ValidationError_FirstLastSample = "First sample must be less than or equal to last sample";
        #endregion
        #endregion

        #region Exceptions

/// <summary>
/// Exception message texts. These are only strings; nothing in Lang throws them.
/// </summary>
public static  readonly string Exceptions_Invalidfile = "Invalid file";
/// <summary>
/// The version number is literal text and is not tied to any check.
/// </summary>
public static  readonly string Exceptions_Version5geofileformatsupported = "Version 5 Geo file format is supported only";
public static  readonly string Exceptions_Unsupportedchanneltype = "Unsupported channel type";
public static  readonly string Exceptions_Invalidfiletype = "Invalid file type";
public static  readonly string Exceptions_DifferentConfigurationFile = "The selected file appears to be a different device type.";
/// <summary>
/// The quoted type names are plain characters. Renaming a type does not change this text.
/// </summary>
public static  readonly string Exceptions_TargetVisibility = "Target must be of type 'Visibility'";

public static  readonly string Exceptions_TargetBoolean = "Target must be of type 'Boolean'";
/// <summary>
/// States that only one direction of a conversion is supported. The text names the method but does
/// not supply it.
/// </summary>
public static  readonly string Exceptions_ConvertBackNotImplemented = "ConvertBack is not implemented.";
public static  readonly string Exceptions_Elementdisplaynamesproblem = "The element's display names contain a problem";
public static  readonly string Exceptions_Erroropeningfile = "Error opening file";
/// <summary>
/// The counts in this text and the next are literal. They do not follow any limit applied by the
/// code that checks survey points, so changing a limit means editing the text too.
/// </summary>
public static  readonly string Exceptions_IrregularPoints = "There are more than 40 custom survey points";
public static  readonly string Exceptions_IrregularPipePoints = "There are more than 99 custom pipe survey points";
        #region Connect Exceptions
public static  readonly string Exceptions_Cannotconnect = "Cannot connect";
/// <summary>
/// The same argument index appears twice, so one argument is inserted at both places. Passing "X"
/// gives "Recorder error? XXFormat Recorder?".
/// </summary>
public static  readonly string Exceptions_RecorderErrorAskToFormatRecorder = "Recorder error? {0}{0}Format Recorder?";
/// <summary>
/// {0} takes the file count. Passing 500 gives "This instrument has 500 files and can take 40
/// seconds or more to initialize. Please wait ...". The seconds figure is fixed text.
/// </summary>
public static  readonly string Exceptions_StartupMessageLargeNumberOfFiles = "This instrument has {0} files and can take 40 seconds or more to initialize. " +
                                                                             "Please wait while the software finishes the initialization process.";
/// <summary>
/// Connect-time read errors, one per item the software reads.
/// </summary>
public static  readonly string Exceptions_ErrorReadingDeviceConfiguration = "Error reading device configuration";
public static  readonly string Exceptions_ErrorReadingFileInformation = "Error reading file information";
public static  readonly string Exceptions_ErrorSettingPressureOffset = "Error setting pressure offset";
public static  readonly string Exceptions_ErrorResettingFirmware = "Error resetting firmware";
public static  readonly string Exceptions_ErrorReadingFileNameFromRecorder = "Error reading file name from recorder.";
public static  readonly string Exceptions_ErrorReadingInstrumentType = "Error reading instrument type from instrument.";
/// <summary>
/// Names a button by description only. If the button's caption changes, this text still reads as
/// written.
/// </summary>
public static  readonly string Exceptions_ErrorSystemNotResponding = "System was unable to communicate with the instrument. Please try to reset the ComPort using the button provided.";
public static  readonly string Exceptions_RecorderError = "Recorder error";
        #endregion
public static  readonly string Exceptions_ErrorUpdatingSetup = "Error updating setup";
        #region Refactor 1.16.12.12
/// <summary>
/// A short exception text about a device change.
/// </summary>
public static readonly string Exceptions_Devicechanged = "Device changed";
        #endregion
public static  readonly string Exceptions_Wronginstrumenttype = "Wrong instrument type";
        #region Refactor 1.16.12.12
/// <summary>
/// Two wrong-instrument texts: the general one above and this one, which states the required kind.
/// </summary>
public static readonly string Exceptions_WrongInstrumentSL = "Instrument must be a Flow.";
        #endregion
public static  readonly string Exceptions_Errorupdatingdevice = "Error updating device";
public static  readonly string Exceptions_Invalidsamplenumbers = "Invalid sample numbers";
/// <summary>
/// Field lookup errors: one for a duplicate index and one for a missing field. Neither carries a
/// placeholder for the field name.
/// </summary>
public static  readonly string Exceptions_Duplicatefieldindex = "Duplicate index for field";
public static  readonly string Exceptions_Fieldnotfound = "Field not found";
public static  readonly string Exceptions_Noprofiles = "This file does not have the profile enabled";
public static  readonly string Exceptions_Invalidmeasurementtype = "Invalid measurement type";
public static  readonly string Exceptions_Invalidunits = "Invalid Units";
/// <summary>
/// A full sentence for refusing to save an invalid value.
/// </summary>
public static  readonly string Exceptions_InvalidEntry = "Cannot save an invalid entry.";
        #endregion

        #region Enums
/// <summary>
/// Display text for enumeration members, named Enum_&lt;enum&gt;_&lt;member&gt;. Text and member
/// name need not match: Enum_AlignSampleToHour_DeployStartDateTime shows "Data Collection Start
/// Time".
/// </summary>
public static  readonly string Enum_Averaging_Enabled = "Enabled";
public static  readonly string Enum_Averaging_Disabled = "Disabled";
/// <summary>
/// Three alignment choices written as full phrases. The fourth choice, a start time, follows a few
/// lines below.
/// </summary>
public static  readonly string Enum_AlignSampleToHour_Donotalign = "Do not align";
public static  readonly string Enum_AlignSampleToHour_Samplestartsatthetopofanhour = "Sample starts at the top of an hour";
public static  readonly string Enum_AlignSampleToHour_Sampleendsatthetopofanhour = "Sample ends at the top of an hour";
public static  readonly string Enum_IqCoordinateSystem_Xyz = "XYZ";
public static  readonly string Enum_IqCoordinateSystem_Beam = "Beam";
/// <summary>
/// Temperature and sound speed mode names. The matching mode labels sit among the Parameter_
/// fields.
/// </summary>
public static  readonly string Enum_IqTemperatureMode_Measured = "Measured";
public static  readonly string Enum_IqTemperatureMode_User = "User";
public static  readonly string Enum_IqSoundSpeedMode_Computed = "Computed";
public static  readonly string Enum_IqSoundSpeedMode_Fixed = "Fixed";

        #region OI-21
public static  readonly string Enum_AlignSampleToHour_DeployStartDateTime = "Data Collection Start Time";
        #endregion

/// <summary>
/// Analog output texts: "No data" for the variable and Current or Voltage for the output type.
/// </summary>
public static  readonly string Enum_AnalogOutputVariable_NoData = "No data";
public static  readonly string Enum_AnalogOutputType_Current = "Current";
public static  readonly string Enum_AnalogOutputType_Voltage = "Voltage";
/// <summary>
/// The two area equation forms, shown by name only.
/// </summary>
public static  readonly string Enum_AreaEquationType_Quadratic = "Quadratic";
public static  readonly string Enum_AreaEquationType_Power = "Power";
/// <summary>
/// Channel type display names. The geometry kinds are listed with None last. The stage area
/// equation name repeats the help title HelpPopup_ChannelShape_StageAreaEquation as a separate
/// field.
/// </summary>
public static  readonly string Enum_ChannelType_Irregularopenchannel = "Irregular open channel";
public static  readonly string Enum_ChannelType_Trapezoidalopenchannel = "Trapezoidal open channel";
public static  readonly string Enum_ChannelType_Trapezoidalculvert = "Trapezoidal culvert";
public static  readonly string Enum_ChannelType_Roundpipe = "Round pipe";
public static  readonly string Enum_ChannelType_Ellipticalpipe = "Elliptical pipe";
public static  readonly string Enum_ChannelType_Irregularpipe = "Irregular pipe";
public static  readonly string Enum_ChannelType_Stageareaequation = "Stage Area Equation";
public static  readonly string Enum_ChannelType_None = "None";
        #region New for OI-59
/// <summary>
/// Orientation names, lower case after the first word.
/// </summary>
public static  readonly string Enum_IqOrientation_UpLooking = "Up looking";
public static  readonly string Enum_IqOrientation_DownLooking = "Down looking";
       #endregion

public static  readonly string Enum_RealTimeOutputType_SonTekbinary = "Hydrova Format";
/// <summary>
/// Output type names. The interface standard appears in parentheses inside each text.
/// </summary>
public static  readonly string Enum_RealTimeOutputType_ASCIIoutputRS232 = "ASCII Output (RS-232)";
public static  readonly string Enum_RealTimeOutputType_Analogoutput420mA = "Analog Output (4-20mA)";
public static  readonly string Enum_RealTimeOutputType_SDI12output = "SDI-12 Output";
public static  readonly string Enum_RealTimeOutputType_Modbusoutput = "ModBus Output";
/// <summary>
/// Protocol output format names. Profile2 is the format the long warning in
/// HelpPopup_RealTimeData_Sdi12Profile2WarningMessage refers to.
/// </summary>
public static  readonly string Enum_Sdi12OutputFormat_Default = "Default";
public static  readonly string Enum_Sdi12OutputFormat_Profile = "Profile";
public static  readonly string Enum_Sdi12OutputFormat_Profile2 = "Profile2";
/// <summary>
/// Velocity choices for indexing. Beam words here include a space before the digit, unlike
/// Common_Beam1 through Common_Beam5.
/// </summary>
public static  readonly string Enum_IndexVelocityType_MainVx = "Main Vx";
public static  readonly string Enum_IndexVelocityType_MainVz = "Main Vz";
public static  readonly string Enum_IndexVelocityType_Vxbeam3 = "Vx beam 3";
public static  readonly string Enum_IndexVelocityType_Vxbeam4 = "Vx beam 4";
public static  readonly string Enum_IndexVelocityType_AverageofallVx = "Average of all Vx";
public static  readonly string Enum_IndexVelocityType_Beam1velocity = "Beam 1 velocity";
public static  readonly string Enum_IndexVelocityType_Beam2velocity = "Beam 2 velocity";
public static  readonly string Enum_IndexVelocityType_Beam3velocity = "Beam 3 velocity";
public static  readonly string Enum_IndexVelocityType_Beam4velocity = "Beam 4 velocity";
public static  readonly string Enum_IndexVelocityType_VxObs1 = "Vx Obs1";
public static  readonly string Enum_IndexVelocityType_VxObs2 = "Vx Obs2";
/// <summary>
/// Dashboard status texts. The under-5 and under-10 free-space texts differ only in the number
/// written in the text.
/// </summary>
public static  readonly string Enum_SmartPageStatus_Notspecified = "Not specified";
public static  readonly string Enum_SmartPageStatus_Recorderfreespaceunder5 = "Recorder free space under 5%";
public static  readonly string Enum_SmartPageStatus_Filenamenotspecified = "File name not specified";
public static  readonly string Enum_SmartPageStatus_Indexvelocitycoefficients = "Index velocity coefficients not verified";
public static  readonly string Enum_SmartPageStatus_Invalidchannelconfiguration = "Invalid channel configuration";
public static  readonly string Enum_SmartPageStatus_verifycurrentsettings = "Display / tabular settings not verified";
public static  readonly string Enum_SmartPageStatus_Recorderfreespaceunder10 = "Recorder free space under 10%";
public static  readonly string Enum_SmartPageStatus_Sitenamenotspecified = "Site name not specified";
public static  readonly string Enum_SmartPageStatus_sectionOK = "OK to collect data";
/// <summary>
/// The field name says unknown error code, while the text says "Invalid error code"; the text is
/// what is shown.
/// </summary>
public static  readonly string Enum_SmartPageStatus_Unknownerrorcode = "Invalid error code";
public static  readonly string Enum_BeamCheckXAxis_SNR = "SNR";
public static  readonly string Enum_BeamCheckXAxis_Amplitude = "Amplitude";
/// <summary>
/// The two banks a survey can start from.
/// </summary>
public static  readonly string Enum_SurveyOrigin_LeftBank = "Left Bank";
public static  readonly string Enum_SurveyOrigin_RightBank = "Right Bank";
/// <summary>
/// Mean velocity equation choices. Three "Theoretical" variants differ only in how many beams the
/// text names.
/// </summary>
public static  readonly string Enum_MeanVelocityEquationType_Theoretical = "Theoretical";
public static  readonly string Enum_MeanVelocityEquationType_Index = "Index";
public static  readonly string Enum_MeanVelocityEquationType_Theoretical_No_Skew = "Theoretical no skew";
public static  readonly string Enum_MeanVelocityEquationType_Theoretical_Beam1Only = "Theoretical with beam 1 only";
public static  readonly string Enum_MeanVelocityEquationType_Theoretical_Beam2Only = "Theoretical with beam 2 only";
/// <summary>
/// Parity choices. None appears again in other enum groups as separate fields.
/// </summary>
public static  readonly string Enum_ModbusParity_None = "None";
public static  readonly string Enum_ModbusParity_Odd = "Odd";
public static  readonly string Enum_ModbusParity_Even = "Even";
/// <summary>
/// Float byte-order choices, named in words only.
/// </summary>
public static  readonly string Enum_ModbusFloatFormat_IEEEstandardfloatingpoint = "IEEE standard floating point";
public static  readonly string Enum_ModbusFloatFormat_Inversefloatingpoint = "Inverse floating point";
/// <summary>
/// Three choices for scanning low baud rates: always, ask when nothing is found, or never.
/// </summary>
public static  readonly string Enum_ScanBaudRatesBelow57600_Always = "Always";
public static  readonly string Enum_ScanBaudRatesBelow57600_Askifnodevicesfound = "Ask if no devices found";
        #region OI-100 - rename
public static  readonly string Enum_ScanBaudRatesBelow57600_Never = "Never";
public static  readonly string Enum_ProfileDataExport_GoodCellsOnly = "Good cells only = 1";
public static  readonly string Enum_ProfileDataExport_AllCells = "All cells = 0";
        #endregion
/// <summary>
/// Background choices. Settings_Background is the label that precedes them.
/// </summary>
public static  readonly string Enum_SystemConfigurationViewBackground_None = "None";
public static  readonly string Enum_SystemConfigurationViewBackground_Image = "Image";
public static  readonly string Enum_SystemConfigurationViewBackground_Sketch = "Sketch";
/// <summary>
/// Volume start choices: carry on, start from a given value, or reset.
/// </summary>
public static  readonly string Enum_FlowInitializeVolume_Continuous =  "Continuous";
public static  readonly string Enum_FlowInitializeVolume_Initialize = "Initialize";
public static  readonly string Enum_FlowInitializeVolume_Reset = "Reset";
/// <summary>
/// Instrument type display names. Three of them are model designations written as plain text.
/// </summary>
public static  readonly string Enum_IqType_OpenChannel = "Open Channel";
public static  readonly string Enum_IqType_Pipe = "Pipe";
public static  readonly string Enum_IqType_SL3000 = "SL3000";
public static  readonly string Enum_IqType_SL1500 = "SL1500";
public static  readonly string Enum_IqType_SL500 = "SL500";
        #region OI-59
/// <summary>
/// Cell placement choices: automatic or manual.
/// </summary>
public static  readonly string Enum_IqVelocityCells_SmartPulse = "Smart Pulse";
public static  readonly string Enum_IqVelocityCells_Manual = "Manual";
        #endregion

        #endregion

        #region Units

/// <summary>
/// Each unit has a full-name field and a matching _Abbreviation field. Some abbreviations hold XML
/// numeric character references such as "&amp;#176;". C# keeps these as the literal characters
/// ampersand, hash, digits and semicolon, so they show that way unless the text passes through an
/// XML parser that decodes entities.
/// </summary>
public static  readonly string Units_Angle_Degree = "Degree";
public static  readonly string Units_Angle_Degree_Abbreviation = "&#176;";
public static  readonly string Units_Area_SquareMeter = "Square Meter";
public static  readonly string Units_Area_SquareMeter_Abbreviation = "m&#178;";
public static  readonly string Units_Area_SquareFoot = "Square Foot";
public static  readonly string Units_Area_SquareFoot_Abbreviation = "ft&#178;";
/// <summary>
/// Flow rate units, each with a full name and an abbreviation. The abbreviations use a slash
/// between volume and time, and some contain character references in the same way as the area
/// units.
/// </summary>
public static  readonly string Units_Flow_CubicMetersPerSecond = "Cubic Meters Per Second";
public static  readonly string Units_Flow_CubicMetersPerSecond_Abbreviation = "m&#179;/s";
public static  readonly string Units_Flow_LitersPerSecond = "Liters Per Second";
public static  readonly string Units_Flow_LitersPerSecond_Abbreviation = "L/s";
public static  readonly string Units_Flow_CubicMetersPerHour = "Cubic Meters Per Hour";
public static  readonly string Units_Flow_CubicMetersPerHour_Abbreviation = "m&#179;/h";
public static  readonly string Units_Flow_MegalitersPerDay = "Megaliters Per Day";
public static  readonly string Units_Flow_MegalitersPerDay_Abbreviation = "ML/d";
public static  readonly string Units_Flow_CubicFeetPerSecond = "Cubic Feet Per Second";
public static  readonly string Units_Flow_CubicFeetPerSecond_Abbreviation = "ft&#179;/s";
public static  readonly string Units_Flow_UsGallonsPerMinute = "US Gallons Per Minute";
public static  readonly string Units_Flow_UsGallonsPerMinute_Abbreviation = "US gal/min";
public static  readonly string Units_Flow_UkGallonsPerMinute = "UK Gallons Per Minute";
public static  readonly string Units_Flow_UkGallonsPerMinute_Abbreviation = "UK gal/min";
public static  readonly string Units_Flow_MillionUsGallonsPerDay = "Million US Gallons Per Day";
public static  readonly string Units_Flow_MillionUsGallonsPerDay_Abbreviation = "MG/d";
public static  readonly string Units_Flow_MillionUkGallonsPerDay = "Million UK Gallons Per Day";
public static  readonly string Units_Flow_MillionUkGallonsPerDay_Abbreviation = "MGD/d";
public static  readonly string Units_Flow_AcreFeetPerDay = "Acre Feet Per Day";
public static  readonly string Units_Flow_AcreFeetPerDay_Abbreviation = "ac-ft/d";
public static  readonly string Units_Flow_AcreFeetPerHour = "Acre Feet Per Hour";
public static  readonly string Units_Flow_AcreFeetPerHour_Abbreviation = "ac-ft/h";
/// <summary>
/// Length units. Each pair is two separate fields, so changing a name does not change its
/// abbreviation.
/// </summary>
public static  readonly string Units_Length_Centimeter = "Centimeter";
public static  readonly string Units_Length_Centimeter_Abbreviation = "cm";
public static  readonly string Units_Length_Fathom = "Fathom";
public static  readonly string Units_Length_Fathom_Abbreviation = "ft";
public static  readonly string Units_Length_Foot = "Foot";
public static  readonly string Units_Length_Foot_Abbreviation = "ft";
public static  readonly string Units_Length_Inch = "Inch";
public static  readonly string Units_Length_Inch_Abbreviation = "in";
public static  readonly string Units_Length_Meter = "Meter";
public static  readonly string Units_Length_Meter_Abbreviation = "m";
public static  readonly string Units_Length_Millimeter = "Millimeter";
public static  readonly string Units_Length_Millimeter_Abbreviation = "mm";
public static  readonly string Units_Length_Yard = "Yard";
public static  readonly string Units_Length_Yard_Abbreviation = "yd";
public static  readonly string Units_Length_Kilometer = "Kilometer";
public static  readonly string Units_Length_Kilometer_Abbreviation = "km";
public static  readonly string Units_Length_Mile = "Mile";
public static  readonly string Units_Length_Mile_Abbreviation = "mi";
/// <summary>
/// The percent sign is a plain character here. Used as a custom numeric format, "%" would scale the
/// value by 100; as display text it does nothing.
/// </summary>
public static  readonly string Units_Fraction_Percent = "Percent";
public static  readonly string Units_Fraction_Percent_Abbreviation = "%";
/// <summary>
/// Pressure units. The water-column abbreviations contain a character reference in the middle of
/// the text.
/// </summary>
public static  readonly string Units_Pressure_Decibar = "Decibar";
public static  readonly string Units_Pressure_Decibar_Abbreviation = "dbar";
public static  readonly string Units_Pressure_Bar = "Bar";
public static  readonly string Units_Pressure_Bar_Abbreviation = "bar";
public static  readonly string Units_Pressure_PoundForcePerSquareInch = "Pound Force Per Square Inch";
public static  readonly string Units_Pressure_PoundForcePerSquareInch_Abbreviation = "psi";
public static  readonly string Units_Pressure_Pascal = "Pascal";
public static  readonly string Units_Pressure_Pascal_Abbreviation = "Pa";
public static  readonly string Units_Pressure_MeterWater = "Meter of Water";
public static  readonly string Units_Pressure_MeterWater_Abbreviation = "m H&#8322;0";
public static  readonly string Units_Pressure_FootWater = "Foot of Water";
public static  readonly string Units_Pressure_FootWater_Abbreviation = "ft H&#8322;0";
/// <summary>
/// Temperature abbreviations put a character reference before the letter for the two degree scales.
/// Kelvin's abbreviation is a single plain letter.
/// </summary>
public static  readonly string Units_Temperature_Celsius = "Celsius";
public static  readonly string Units_Temperature_Celsius_Abbreviation = "&#176;C";
public static  readonly string Units_Temperature_Fahrenheit = "Fahrenheit";
public static  readonly string Units_Temperature_Fahrenheit_Abbreviation = "&#176;F";
public static  readonly string Units_Temperature_Kelvin = "Kelvin";
public static  readonly string Units_Temperature_Kelvin_Abbreviation = "K";
/// <summary>
/// Velocity units. The knots name carries its explanation in parentheses inside the text.
/// </summary>
public static  readonly string Units_Velocity_MetersPerSecond = "Meters Per Second";
public static  readonly string Units_Velocity_MetersPerSecond_Abbreviation = "m/s";
public static  readonly string Units_Velocity_CentimetersPerSecond = "Centimeters Per Second";
public static  readonly string Units_Velocity_CentimetersPerSecond_Abbreviation = "cm/s";
public static  readonly string Units_Velocity_MillimetersPerSecond = "Millimeters Per Second";
public static  readonly string Units_Velocity_MillimetersPerSecond_Abbreviation = "mm/s";
public static  readonly string Units_Velocity_KilometersPerHour = "Kilometers Per Hour";
public static  readonly string Units_Velocity_KilometersPerHour_Abbreviation = "km/h";
public static  readonly string Units_Velocity_FeetPerSecond = "Feet Per Second";
public static  readonly string Units_Velocity_FeetPerSecond_Abbreviation = "ft/s";
public static  readonly string Units_Velocity_InchesPerSecond = "Inches Per Second";
public static  readonly string Units_Velocity_InchesPerSecond_Abbreviation = "in/s";
public static  readonly string Units_Velocity_YardsPerSecond = "Yards Per Second";
public static  readonly string Units_Velocity_YardsPerSecond_Abbreviation = "yd/s";
public static  readonly string Units_Velocity_MilesPerHour = "Miles Per Hour";
public static  readonly string Units_Velocity_MilesPerHour_Abbreviation = "mi/hr";
public static  readonly string Units_Velocity_Knots = "Knots (Nautical Miles Per Hour)";
public static  readonly string Units_Velocity_Knots_Abbreviation = "kt";
public static  readonly string Units_Velocity_FurlongsPerFortnight = "Furlongs Per Fortnight";
public static  readonly string Units_Velocity_FurlongsPerFortnight_Abbreviation = "fur/fortnight";
/// <summary>
/// Volume units. The cubic abbreviations use the same character references as the flow units.
/// </summary>
public static  readonly string Units_Volume_CubicMeter = "Cubic Meter";
public static  readonly string Units_Volume_CubicMeter_Abbreviation = "m&#179;";
public static  readonly string Units_Volume_Liter = "Liter";
public static  readonly string Units_Volume_Liter_Abbreviation = "L";
public static  readonly string Units_Volume_Megaliter = "Megaliter";
public static  readonly string Units_Volume_Megaliter_Abbreviation = "ML";
public static  readonly string Units_Volume_AcreFoot = "Acre Foot";
public static  readonly string Units_Volume_AcreFoot_Abbreviation = "ac-ft";
public static  readonly string Units_Volume_CubicFoot = "Cubic Foot";
public static  readonly string Units_Volume_CubicFoot_Abbreviation = "ft&#179;";
public static  readonly string Units_Volume_UsGallon = "US Gallon";
public static  readonly string Units_Volume_UsGallon_Abbreviation = "US gal";
public static  readonly string Units_Volume_UkGallon = "UK Gallon";
public static  readonly string Units_Volume_UkGallon_Abbreviation = "UK gal";
public static  readonly string Units_Volume_MillionUsGallon = "Million US Gallon";
public static  readonly string Units_Volume_MillionUsGallon_Abbreviation = "MG";
public static  readonly string Units_Volume_MillionUkGallon = "Million UK Gallon";
public static  readonly string Units_Volume_MillionUkGallon_Abbreviation = "MGD";
        #endregion

        #region MISC
/// <summary>
/// Name for the status code value, listed among the units although it names no unit.
/// </summary>
public static  readonly string Units_SystemStatus_ErrorCodes = "Status Code";
public static  readonly string Units_SystemStatus_ErrorCodes_Abbreviation = "";
        #endregion


        #region Realtime Display
/// <summary>
/// Labels for real-time and parameter displays. Where a unit appears in parentheses, as in
/// "(Volts)", "(m)", "(deg)" or "(sec)", it is fixed in the text itself and does not change with
/// any unit setting.
/// </summary>
public static  readonly string Parameter_BatteryVoltageVolts = "Battery Voltage (Volts)";
public static  readonly string Parameter_BatteryCapacityAmpHours = "Battery Capacity (Amp-Hours)";
public static  readonly string Parameter_BatteryVoltage = "Battery Voltage";
        #region Refactor 1.16.12.12
public static  readonly string Parameter_MaxFileSize = "Max File Size (MB)";
public static  readonly string Parameter_DateTime = "Date / Time";
public static  readonly string Parameter_DateTime_LastSample = "Last Sample Time";
public static  readonly string Parameter_SampleNumber = "Sample number";
public static  readonly string Parameter_SampleTime = "Sample Time";
public static  readonly string Parameter_SystemInWater = "System In Water";
public static  readonly string Parameter_SampleStartTime = "Sample start time";
public static  readonly string Parameter_PingTime = "Ping Time";
/// <summary>
/// Noise labels, one for the vertical beam and one per numbered beam. The beam number is part of
/// each text, not inserted at run time.
/// </summary>
public static  readonly string Parameter_NoiseVB = "Noise (VB)";
public static  readonly string Parameter_NoiseBeam1 = "Noise (Beam 1)";
public static  readonly string Parameter_NoiseBeam2 = "Noise (Beam 2)";
public static  readonly string Parameter_NoiseBeam3 = "Noise (Beam 3)";
public static  readonly string Parameter_NoiseBeam4 = "Noise (Beam 4)";
/// <summary>
/// Pressure Depth fixes "(m)" in the text. Parameter_Depth and Parameter_Depthverticalbeam have no
/// unit.
/// </summary>
public static  readonly string Parameter_PressureDepth = "Pressure Depth (m)";
public static  readonly string Parameter_Depth = "Depth";
public static  readonly string Parameter_Depthverticalbeam = "Depth (vertical beam)";
public static  readonly string Parameter_Temperature = "Temperature";
public static  readonly string Parameter_SoundSpeed = "Sound Speed";
public static  readonly string Parameter_Pitchdeg = "Pitch (deg)";
public static  readonly string Parameter_Rolldeg = "Roll (deg)";
public static  readonly string Parameter_Pitch = "Pitch";
public static  readonly string Parameter_Roll = "Roll";
/// <summary>
/// Flow, velocity and volume labels. Parameter_Velocity and Parameter_VelocityGeneral hold the same
/// word as separate fields.
/// </summary>
public static  readonly string Parameter_FlowRate = "Flow Rate";
public static  readonly string Parameter_Stage = "Stage";
public static  readonly string Parameter_Velocity = "Velocity";
public static  readonly string Parameter_Flow = "Flow";
public static  readonly string Parameter_Volume = "Volume";
public static  readonly string Parameter_Area = "Area";
public static  readonly string Parameter_Velocitybeam = "Velocity (beam)";
public static  readonly string Parameter_Velocitymean = "Velocity (mean)";
public static  readonly string Parameter_VelocityBeam1 = "Velocity (Beam 1)";
public static  readonly string Parameter_VelocityBeam2 = "Velocity (Beam 2)";
public static  readonly string Parameter_VelocityGeneral = "Velocity";
/// <summary>
/// Velocity component labels. The letters in parentheses name the components each value is built
/// from.
/// </summary>
public static  readonly string Parameter_VelocityX = "Velocity X";
public static  readonly string Parameter_VelocityY = "Velocity Y";
public static  readonly string Parameter_VelocityZ = "Velocity Z";
public static  readonly string Parameter_VelocityXZ = "Velocity (XZ)";
public static  readonly string Parameter_VelocityXY = "Velocity (XY)";
/// <summary>
/// The only velocity label that explains itself in a full phrase in parentheses.
/// </summary>
public static  readonly string Parameter_VelocityXOneBeam = "Velocity X (one beam not averaged with another beam)";
public static  readonly string Parameter_VelocityXY_X = "Velocity X (XY)";
public static  readonly string Parameter_VelocityXY_Y = "Velocity Y (XY)";
public static  readonly string Parameter_VelocityXYZ = "Velocity (XYZ)";
public static  readonly string Parameter_Speed = "Speed (deg)";
public static  readonly string Parameter_Direction = "Direction (deg)";
public static  readonly string Parameter_Vmean = "Vmean";
public static  readonly string Parameter_Meanvelocity = "Mean velocity";
public static  readonly string Parameter_Standarddeviationvel = "Standard deviation (vel)";
public static  readonly string Parameter_Flowsamplenumber = "Flow Sample Number";
public static  readonly string Parameter_Flowsampletime = "Flow Sample Time";
/// <summary>
/// Sample duration and interval labels with "(sec)" in the text. Parameter_Sampledurationsec and
/// Parameter_Sampleintervalsec below hold similar wording in lower case.
/// </summary>
public static  readonly string Parameter_Flowsampleduration = "Flow Sample Duration (sec)";
public static  readonly string Parameter_Flowsampleinterval = "Flow Sample Interval (sec)";
/// <summary>
/// Volume labels in two sets: the longer "(with positive flow only)" style and the shorter
/// "(positive)" style, each in its own field.
/// </summary>
public static  readonly string Parameter_VolumeTotal = "Volume (total)";
public static  readonly string Parameter_VolumePositiveFlowOnly = "Volume (with positive flow only)";
public static  readonly string Parameter_VolumeNegativeFlowOnly = "Volume (with negative flow only)";
public static  readonly string Parameter_Volumepositive = "Volume (positive)";
public static  readonly string Parameter_Volumenegative = "Volume (negative)";
public static  readonly string Parameter_Powerlawexponent = "Power law exponent";
public static  readonly string Parameter_BestPowerLawExponent = "Best Power Law Exponent";
/// <summary>
/// Pressure adjust label in title case. Parameter_Pressureadjustvalueold holds similar words in
/// lower case.
/// </summary>
public static  readonly string Parameter_PressureAdjustValue = "Pressure Adjust Value";
public static  readonly string Parameter_Watersalinityppt = "Water salinity (ppt)";
public static  readonly string Parameter_WaterTemperatureMode = "Temperature Mode";
public static  readonly string Parameter_WaterUserTemperature = "User Temperature";
public static  readonly string Parameter_WaterSoundSpeedMode = "Sound Speed Mode";
public static  readonly string Parameter_WaterFixedSoundSpeed = "Fixed Sound Speed";
public static  readonly string Parameter_HeadingOffset = "Heading Offset";
public static  readonly string Parameter_Sampledurationsec = "Sample duration (sec)";
public static  readonly string Parameter_Sampleintervalsec = "Sample interval (sec)";
/// <summary>
/// Device information labels. Both are written in sentence case.
/// </summary>
public static  readonly string Parameter_Serialnumber = "Serial number";
public static  readonly string Parameter_Firmwareversion = "Firmware version";
public static  readonly string Parameter_DepthZ = "Depth (Z)";
public static  readonly string Parameter_WidthY = "Width (Y)";
/// <summary>
/// Holds "none" in lower case, unlike the capitalised "None" in the Enum_ fields.
/// </summary>
public static  readonly string Parameter_None = "none";
public static  readonly string Parameter_Horizontalskew = "Horizontal skew";
public static  readonly string Parameter_VBpercentgood = "VB percent good";
/// <summary>
/// Signal quality labels. Parameter_Snrdb and Parameter_AmplitudeCounts add units to the same words
/// in other fields.
/// </summary>
public static  readonly string Parameter_Snr = "SNR";
public static  readonly string Parameter_Amplitude = "Amplitude";
public static  readonly string Parameter_Correlation = "Correlation";
public static  readonly string Parameter_Signalstrength = "Signal strength";
public static  readonly string Parameter_Noise = "Noise";
public static  readonly string Parameter_Pressureuncorrected = "Pressure (uncorrected)";
public static  readonly string Parameter_Pressureadjustvalueold = "Pressure adjust value";
public static  readonly string Parameter_Range = "Range";
public static  readonly string Parameter_YLocation = "Y Location";
public static  readonly string Parameter_Snrdb = "SNR (dB)";
public static  readonly string Parameter_AmplitudeCounts = "Amplitude (counts)";
public static  readonly string Parameter_SystemStatus = "System Status";

        #region OI-59
/// <summary>
/// Labels for cell end and velocity index values.
/// </summary>
public static  readonly string Parameter_CellEnd = "Cell End";
public static  readonly string Parameter_VelocityIndex = "Velocity Index";
        #endregion

        #region OI-118 Add new data output parameters
/// <summary>
/// Labels for two further output values: the over-pressure state and the ice score.
/// </summary>
public static  readonly string Parameter_OverPressureState = "Over-Pressure State";
public static  readonly string Parameter_IceScore = "Ice Score";
        #endregion
        #endregion

        #endregion

        #region Calibrate Pressure Window
/// <summary>
/// Calibrate Pressure window captions. Calibrate and Do Not Calibrate are the two answers to the
/// recommendation text below.
/// </summary>
public static  readonly string CalibratePressure_Repeat = "Repeat";
public static  readonly string CalibratePressure_TryManualPressureCalibration = "Try Manual Pressure Calibration";
public static  readonly string CalibratePressure_Exit = "Exit";
public static  readonly string CalibratePressure_Calibrate = "Calibrate";
public static  readonly string CalibratePressure_DoNotCalibrate = "Do Not Calibrate";
public static  readonly string CalibratePressure_ZeroPressureOffset = "Zero Pressure Offset";
public static  readonly string CalibratePressure_ManualPressureAdjustment = "Manual Pressure Adjustment";
/// <summary>
/// A question with no question mark. Callers that need one must add it.
/// </summary>
public static  readonly string CalibratePressure_IsSystemUnderwater = "Is the system underwater";
public static  readonly string CalibratePressure_ManualPressureDepth = "Manual Pressure Depth";
/// <summary>
/// Four fragments. The "\n" escape starts a new line, and the next fragment's two leading spaces
/// put "  Then manually" at the start of that line.
/// </summary>
public static  readonly string CalibratePressure_ManualMessage = "If the flow display instrument is under water and the software has" +
                                                                 " selected No then you should cancel out of the Calibrate Pressure " +
                                                                 "window.\n  Then manually set the pressure sensor depth to match the" +
                                                                 " depth that the transducer face is under the water.";
/// <summary>
/// Two calibration step names: zeroing and in-water adjustment. They match
/// BusyMessage_ZeroingPressureSensor and BusyMessage_AdjustingPressureSensorInWater.
/// </summary>
public static  readonly string CalibratePressure_ZeroPressureSensor = "Zero pressure sensor";
public static  readonly string CalibratePressure_AdjustPressureInWater = "Adjust pressure in water";
public static  readonly string CalibratePressure_NotCalibrated = "Pressure not calibrated?";
/// <summary>
/// Three fragments describing what calibration changes and what it leaves alone.
/// </summary>
public static  readonly string CalibratePressure_DiffMessage = "Calibrating the pressure involves subtracting the" +
                                                               " measured pressure from the Pressure Depth value" +
                                                               " without changing the sensor bias.";
/// <summary>
/// Ends on "greater than" with no value or period, so it reads complete only when a value is
/// appended after it.
/// </summary>
public static  readonly string CalibratePressure_RecommendCalibrationInformation = "The instrument is recommending you to calibrate pressure since the difference between measured and set pressure depths is greater than";
/// <summary>
/// Success texts: a general one and one for each of the in-air and in-water steps.
/// </summary>
public static  readonly string CalibratePressure_Success = "Pressure calibration finished successfully.";
public static  readonly string CalibratePressure_FailedResponse = "The Flow display did not acknowledge our pressure calibration request.";
public static  readonly string CalibratePressure_SuccessInAir = "Zero Pressure calibration finished successfully.";
public static  readonly string CalibratePressure_SuccessInWater = "In Water Pressure calibration finished successfully.";
/// <summary>
/// Failure reasons. Each names one condition under which calibration did not proceed.
/// </summary>
public static  readonly string CalibratePressure_ErrorNotReliableVb = "Pressure calibration has failed because the instrument does not" +
                                                                      " have reliable Vb measurements.";
public static  readonly string CalibratePressure_ErrorNotValidVb = "Pressure calibration has failed because the instrument determined the" +
                                                                   " Vertical beam is not reliable and should not be calibrated.";
public static  readonly string CalibratePressure_ErrorFullPipe = "Pressure calibration has failed because the instrument determined" +
                                                                 " it is calibrated in this channel type.";
public static  readonly string CalibratePressure_ErrorDownLooking = "Pressure calibration has failed because the instrument is Down Looking.";


        #endregion

        #region Recorder Check Window
/// <summary>
/// Recorder check captions. Three choices: start with recording, start without recording, or do not
/// start.
/// </summary>
public static  readonly string RecorderCheck_Title = "Recorder";
public static  readonly string RecorderCheck_StartDataCollection = "Start Data Collection";
public static  readonly string RecorderCheck_StartDataCollectionWithoutRecording = "Start Data Collection Without Recording";
public static  readonly string RecorderCheck_DoNotStartDataCollection = "Do Not Start Data Collection";
        #endregion

        #region Channel Shape Check
/// <summary>
/// Channel shape check captions. The start and don't-start captions repeat the recorder check texts
/// in separate fields.
/// </summary>
public static  readonly string ChannelShapeCheck_Title = "Channel Shape";
public static  readonly string ChannelShapeCheck_StartDataCollection = "Start Data Collection";
public static  readonly string ChannelShapeCheck_DoNotStartDataCollection = "Do Not Start Data Collection";
        #endregion

        #region Chart Y Scale Configuration Window
/// <summary>
/// Y-scale errors, one per axis and per check. Each left-axis text has a right-axis twin that
/// differs only in the side named.
/// </summary>
public static  readonly string ChartYScaleConfiguration_Error_LeftYMinMax = "The left Y axis minimum must be less than or equal to the left Y axis maximum.";
public static  readonly string ChartYScaleConfiguration_Error_LeftYMax = "The left Y axis maximum must be a valid decimal number.";
public static  readonly string ChartYScaleConfiguration_Error_LeftYMin = "The left Y axis minimum must be a valid decimal number.";
public static  readonly string ChartYScaleConfiguration_Error_RightYMinMax = "The right Y axis minimum must be less than or equal to the right Y axis maximum.";
public static  readonly string ChartYScaleConfiguration_Error_RightYMax = "The right Y axis maximum must be a valid decimal number.";
public static  readonly string ChartYScaleConfiguration_Error_RightYMin = "The right Y axis minimum must be a valid decimal number.";
/// <summary>
/// Y-scale labels. Min and max for each side, plus a toggle caption for automatic scaling per side.
/// </summary>
public static  readonly string ChartYScaleConfiguration_Title = "Configure Y Scale";
public static  readonly string ChartYScaleConfiguration_LeftYMin = "Left Y Scale Minimum";
public static  readonly string ChartYScaleConfiguration_RightYMin = "Right Y Scale Minimum";
public static  readonly string ChartYScaleConfiguration_LeftYMax = "Left Y Scale Maximum";
public static  readonly string ChartYScaleConfiguration_RightYMax = "Right Y Scale Maximum";
public static  readonly string ChartYScaleConfiguration_Automatic_Left_Axis = "Automatic Left Axis";
public static  readonly string ChartYScaleConfiguration_Automatic_Right_Axis = "Automatic Right Axis";
        #endregion

        #region Chart Y Scale Configuration Window
/// <summary>
/// XY-scale labels, with min and max per axis and an automatic toggle per axis.
/// </summary>
public static  readonly string ChartXYScaleConfiguration_Title = "Adjust X and Y Scale";
public static  readonly string ChartXYScaleConfiguraiton_XaxisMinimum = "X Scale Minimum";
public static  readonly string ChartXYScaleConfiguration_XaxisMaximum = "X Scale Maximum";
public static  readonly string ChartXYScaleConfiguration_YaxisMinimum = "Y Scale Minimum";
public static  readonly string ChartXYScaleConfiguration_YaxisMaximum = "Y Scale Maximum";
public static  readonly string ChartXYScaleConfiguration_UseAutoScalingOnXaxis = "Automatic X Axis";
public static  readonly string ChartXYScaleConfiguration_UseAutoScalingOnYaxis = "Automatic Y Axis";
/// <summary>
/// Scale error caption and the two missing-value texts.
/// </summary>
public static  readonly string ChartXYScaleConfiguration_ScaleConfigurationError = "Scale Configuration Error";
public static  readonly string ChartXYScaleConfiguration_MinimumValueMissing = "Minimum Value Missing";
public static  readonly string ChartXYScaleConfiguration_MaximumValueMissing = "Maximum Value Missing";

        #endregion

        #region ComPortList Window
/// <summary>
/// Port window captions. Each title is a separate field even where windows are related.
/// </summary>
public static  readonly string ComportList_Title = "Selected Ports";
        #endregion

        #region ComPort Box
public static  readonly string ComportBox_Title = "Port Settings";
        #endregion

        #region ComPort Number Text Box Label
/// <summary>
/// Ends with a colon, as a label before an input box.
/// </summary>
public static  readonly string ComportNumber_TextBoxLabel = "Comport Number:";
        #endregion

        #region Csv ImportWizard
/// <summary>
/// CSV import captions. The Y and Z labels name the columns the importer can map, and "(Bottom Z)",
/// "(Top Z)" and "Invert (Z)" set apart the height kinds.
/// </summary>
public static  readonly string CsvImportWizard_Title = "CSV Import Wizard";
public static  readonly string CsvImportWizard_EmptyFile = "This CSV file is empty.";
public static  readonly string CsvImportWizard_FileContents = "File Contents:";
public static  readonly string CsvImportWizard_FieldNames = "Field Names:";
public static  readonly string CsvImportWizard_ImportType = "Import Type:";
public static  readonly string CsvImportWizard_Width_Y = "Width (Y)";
public static  readonly string CsvImportWizard_Height_Z = "Height (Z)";
public static  readonly string CsvImportWizard_Height_Bottom_Z = "Height (Bottom Z)";
public static  readonly string CsvImportWizard_Height_Top_Z = "Height (Top Z)";
public static  readonly string CsvImportWizard_Invert_Z = "Invert (Z)";
        #region OI-53
/// <summary>
/// Warns that some rows will be skipped. The number of rows is not included.
/// </summary>
public static  readonly string CsvImportWizard_RowsToBeSkippedDueToConversionError = "There are rows to be skipped due to conversion error";
        #endregion
        #endregion

        #region Estimate Battery Life Window
/// <summary>
/// Battery estimate captions. The days text is lower case and meant to follow a number.
/// </summary>
public static  readonly string EstimateBatteryLife_Title = "Estimate Battery Life";
public static  readonly string EstimateBatteryLife_Calculate = "Calculate";
public static  readonly string EstimateBatteryLife_Description = "Please specify the new battery parameters:";
public static  readonly string EstimateBatteryLife_Days = "days";
        #endregion


        #region Real Time Beam Display Window
/// <summary>
/// Title of the real-time window, held apart from RealTimeDisplay-style labels elsewhere.
/// </summary>
public static  readonly string RealTimeDisplay_Title = "Real-time Data";
        #endregion
        #region Velocity Indexing Window
/// <summary>
/// Velocity indexing captions and messages. They describe the states the window moves through, from
/// settings check to start, sampling, restore and restart.
/// </summary>
public static  readonly string VelocityIndexingDisplay_Title = "Velocity Indexing";
public static  readonly string VelocityIndexingDisplay_ChartSelection = "Chart Selection";
public static  readonly string VelocityIndexingDisplay_InstrumentStatus = "Instrument Status";
public static  readonly string VelocityIndexingDisplay_SamplesRemaining = "Samples Remaining";
public static  readonly string VelocityIndexingDisplay_TimeRemaining = "Time Remaining";
public static  readonly string VelocityIndexingDisplay_IndexSampleDuration = "VI Sample Duration";
public static  readonly string VelocityIndexingDisplay_IndexSampleInterval = "VI Sample Interval";
public static  readonly string VelocityIndexingDisplay_IndexTimeSpan = "VI Time Span";
/// <summary>
/// Lower-case unit words with "(s)" that cover both one and many, so no singular/plural choice is
/// needed.
/// </summary>
public static  readonly string VelocityIndexingDisplay_IndexMinutes = "minute(s)";
public static  readonly string VelocityIndexingDisplay_IndexSeconds = "sec(s)";
/// <summary>
/// The unit "(m)" is fixed in the axis label.
/// </summary>
public static  readonly string VelocityIndexingDisplay_ChartXLabelDistance = "Distance from bank (m)";
public static  readonly string VelocityIndexingDisplay_CloseButtonToolTip = "Attempts to close the velocity indexing window.";
public static  readonly string VelocityIndexingDisplay_Sampling = "Sampling in process...";
public static  readonly string VelocityIndexingDisplay_IdleNotSampline = "Idle/Not in sampling process.";
/// <summary>
/// A yes/no question shown at the end of the indexing points.
/// </summary>
public static  readonly string VelocityIndexingDispaly_EndOfVelocityIndexing = "End of velocity indexing points, would you like to stop data collection?";
public static  readonly string VelocityIndexingDisplay_VelocityIndexingCancelled = "Velocity indexing cancelled.";
/// <summary>
/// Saving, indexing and restore messages, each a short sentence with a period.
/// </summary>
public static  readonly string VelocityIndexingDisplay_SavingConfiguration = "Saving configuration before start.";
public static  readonly string VelocityIndexingDisplay_IndexingConfiguration = "Starting indexing process.";
public static  readonly string VelocityIndexingDisplay_RestoreConfiguration = "Starting restore process.";
public static  readonly string VelocityIndexingDisplay_LostConfiguration = "Restore process cancelled, configuration for restart may be lost.";
public static  readonly string VelocityIndexingDisplay_CloseDisplayAutomatically = "Closing the velocity indexing display automatically after this dialog box closes";
public static  readonly string VelocityIndexingDisplay_AutomaticallyRestartSampling = "Automatically restarting sampling after this dialog box closes.";
/// <summary>
/// Six literals with + at the start of each continuation line. They are still folded into one
/// constant, and each fragment brings its own leading space.
/// </summary>
public static  readonly string VelocityIndexingDisplay_StopDataCollectionWarning = "Before the sampling process can begin"
                                                                                 + " the SDI-12 interface must be disconnected and the recorder must be able to format"
                                                                                 + " (active settings will be persisted in instrument memory). Please stop"
                                                                                 + " any current sampling process."
                                                                                 + " Do not disconnect power, and please close this tool and start flow collection."
                                                                                 + " You can open this window again after flow collection starts.";
/// <summary>
/// Restart messages that report progress, success and failure in separate fields.
/// </summary>
public static  readonly string VelocityIndexingDisplay_Restarting = "Restarting...";
public static  readonly string VelocityIndexingDisplay_WindowWillClose = "The window will close soon";
public static  readonly string VelocityIndexingDisplay_SystemRestartedSuccessfully = "System restarted successfully.";
public static  readonly string VelocityIndexingDisplay_SystemSDI12Restart = "System SDI-12 restart failed.";
/// <summary>
/// Settings check messages: in progress, failed and OK.
/// </summary>
public static  readonly string VelocityIndexingDisplay_CheckingSystemSettings = "Checking System Settings";
public static  readonly string VelocityIndexingDisplay_SystemSettingsCheckFailed = "System Settings Checked failed.";
public static  readonly string VelocityIndexingDisplay_SystemSettingsCheckOk = "System Settings Checked Ok.";
public static  readonly string VelocityIndexingDisplay_StartingSystemPleaseWait = "Starting System, Please wait...";
/// <summary>
/// The two outcomes of restoring the original settings.
/// </summary>
public static  readonly string VelocityIndexingDisplay_OriginalSettingsSuccessfullyRestored = "Original setting were successfully restored.";
public static  readonly string VelocityIndexingDisplay_ProblemRestoringOriginalSettings = "There was a problem in restoring original settings.";
public static  readonly string VelocityIndexingDisplay_InstrumentWillNotRestart = "Instrument did not restart in velocity indexing mode.";
/// <summary>
/// The initializer starts on the next line but is one literal. It points to the port reset utility
/// by description.
/// </summary>
public static  readonly string VelocityIndexingDisplay_SystemDidNotRestartWarning =
    "Restart of the system did not complete successfully. Please attempt to use ComPort Reset utility or contact technical support.";
        #region Issue 6
/// <summary>
/// Short text for indexing mode not starting.
/// </summary>
public static  readonly string VelocityIndexingDisplay_VelocityIndexingDidNotStart = "Velocity indexing mode did not start.";
        #endregion
/// <summary>
/// Field name used as it stands. The lost-connection text and the OK-to-disconnect text close out
/// this window's messages.
/// </summary>
public static  readonly string VelocityIndxingDisplay_LostConnection = "Lost connection with instrument";
public static  readonly string VelocityIndexingDisplay_OkToDisconnect = "OK to disconnect";
        #endregion

        #region Recorder File Configuration Viewer Window
/// <summary>
/// Title of the file configuration viewer.
/// </summary>
public static  readonly string RecorderFileConfigurationViewer_Title =  "Viewing File Configuration";
        #endregion

        #region Recalculate Flow Window
/// <summary>
/// Recalculate Flow window captions. New Settings, Revert and Exit are the window's actions.
/// </summary>
public static  readonly string RecalculateFlow_Title = "Recalculate Flow";
public static  readonly string RecalculateFlow_NewSettings = "New Settings";
public static  readonly string RecalculateFlow_Revert = "Revert";
public static  readonly string RecalculateFlow_Exit = "Exit";
public static  readonly string RecalculateFlow_UseSiteMemory = "Use site memory";
        #endregion

        #region Reset and Upgrade Firmware Window
/// <summary>
/// Reset and upgrade window captions. The description is three fragments, each later one starting
/// with a space.
/// </summary>
public static  readonly string ResetAndFirmwareUpgrade_Title = "Reset and Upgrade Firmware";
public static  readonly string ResetAndFirmwareUpgrade_Description = "Hardware reset is only for rare occasions" +
                                                                     " when there is trouble communicating with the instrument. Firmware upgrades" +
                                                                     " overwrite the existing instrument firmware with newer firmware.";
/// <summary>
/// Start failed, start and upgrade captions for the firmware actions.
/// </summary>
public static  readonly string ResetAndFirmwareUpgrade_StartFirmwareFailed = "Start flow firmware failed.";
public static  readonly string ResetAndFirmwareUpgrade_StartIQFirmware = "Start IQ Firmware";
public static  readonly string ResetAndFirmwareUpgrade_UpgradeIQFirmware = "Upgrade IQ Firmware";
        #endregion

        #region Instrument Recovery Window
/// <summary>
/// Recovery window messages, named for the steps: check cables, check power, begin, select port,
/// disconnect power, reconnect power and wait for connection. The order they are shown in is not
/// set here.
/// </summary>
public static  readonly string RecoverInstrument_Title = "Instrument Recovery Window";
public static  readonly string RecoverInstrument_IntroMessage = "This window will enable you to recover a damaged instrument.";
/// <summary>
/// Two fragments. The second starts with a space so "usable" and "if" stay apart.
/// </summary>
public static  readonly string RecoverInstrument_AlreadyConnectedMessage = "Please note that this interface may not be usable" +
                                                                           " if currently connected to a flow display.";
public static  readonly string RecoverInstrument_CheckCablesAndWiresMessage = "Please check the cables and wires connecting your computer" +
                                                                              " to the instrument before continuing.";
public static  readonly string RecoverInstrument_CheckPowerMessage = "Please check the power connection of the instrument" +
                                                                     " before continuing.";
public static  readonly string RecoverInstrument_BeginRecoveryMessage = "Are you ready to begin recovery process" +
                                                                        " of the instrument?";
public static  readonly string RecoverInstrument_SelectComPortMessage = "Please select the com port for the recovery" +
                                                                        " process.";
public static  readonly string RecoverInstrument_DisconnectPowerMessage = "Please disconnect the power from the Flow" +
                                                                          " display.";
public static  readonly string RecoverInstrument_ReconnectPowerMessage = "Please reconnect the power of the Flow display.";
public static  readonly string RecoverInstrument_ConnectToInstrumentMessage = "Please wait while the software is" +
                                                                              " establishing communication with the instrument.";
        #endregion

        #region OI-87 Download New Firmware Window
/// <summary>
/// Bootload window captions. Failed and Instructions are the two texts shown when entering bootload
/// mode does not work.
/// </summary>
public static  readonly string FlowDisplayFirmwareUpgrade_Title = "Flow Display Firmware Upgrade";
public static  readonly string FlowDisplayFirmwareUpgrade_Failed = "Could not switch the flow display into bootload mode.";
public static  readonly string FlowDisplayFirmwareUpgrade_Instructions = "If above command does not start the firmware please try removing and reseating" +
                                                                         " the bootload jumper to enter bootload mode.";
public static  readonly string FlowDisplayFirmwareUpgrade_Close = "Close";
        #endregion

        #region OI-87 Flow Display Calibration Settings
/// <summary>
/// Calibration window captions. Each output level appears twice: as a plain value such as "4 mA"
/// and as a button caption with one decimal such as "4.0 mA".
/// </summary>
public static  readonly string FlowDisplayCalibration_Title = "Flow Display Calibration";
public static  readonly string FlowDisplayCalibration_Instruction = "Simulate each output level by clicking on the appropriate button" +
                                                                    " and verify the output with the attached measuring device.";
/// <summary>
/// Minimum, maximum and mid-range level names. Each pairs with one of the plain values that follow.
/// </summary>
public static  readonly string FlowDisplayCalibration_OutputMinCurrentLevel = "4-20 output minimum current level";
public static  readonly string FlowDisplayCalibration_Output4mA = "4 mA";
public static  readonly string FlowDisplayCalibration_OutputMaxCurrentLevel = "4-20 output maximum current level";
public static  readonly string FlowDisplayCalibration_Output20mA = "20 mA";
public static  readonly string FlowDisplayCalibration_OutputMidRangeCurrentLevel = "4-20 output mid-range current level";
public static  readonly string FlowDisplayCalibration_Output12mA = "12 mA";
/// <summary>
/// Button captions with one decimal, held apart from the plain level texts above.
/// </summary>
public static  readonly string FlowDisplayCalibration_Output4mAButton = "4.0 mA";
public static  readonly string FlowDisplayCalibration_Output20mAButton = "20.0 mA";
public static  readonly string FlowDisplayCalibration_Output12mAButton = "12.0 mA";

        #endregion

        #region Reset Site Memory window
/// <summary>
/// Reset Site Memory captions. Title, the don't-reset choice, a manual-path message and a confirm
/// prompt.
/// </summary>
public static  readonly string ResetSiteMemory_Title = "Reset Site Memory";
public static  readonly string ResetSiteMemory_DoNotReset = "Do not reset Site Memory";
/// <summary>
/// Two fragments. The second starts with a space so the sentence reads on.
/// </summary>
public static  readonly string ResetSiteMemory_ManualMessage =  "If you would like to keep site memory then cancel out of Reset Site Memory and" +
                                                                " adjust instrument depth to the surface of the water.";
/// <summary>
/// A confirm prompt in three fragments, ending in a question.
/// </summary>
public static  readonly string ResetSiteMemory_Message = "Resetting site memory would change the pressure offset.  You should ONLY" +
                                                         "perform the site memory reset when the system is NOT under water.  Do you want" +
                                                         " to proceed with resetting the site memory?";
/// <summary>
/// Three fragments describing what the reset changes. The second and third start with a space.
/// </summary>
public static  readonly string ResetSiteMemory_DiffMessage = "Resetting site memory changes the pressure sensor bias" +
                                                             " on the recorder so that it reads zero depth. This should" +
                                                             " only be done when the flow display is out of the water.";
public static  readonly string ResetSiteMemory_Success  = "Site memory reset successfully";
        #endregion

        #region Set System Clock Window
/// <summary>
/// Clock messages. The two "DifferBy" texts differ in how many placeholders they take.
/// </summary>
public static  readonly string SetSystemClock_ConsiderResettingClock = "Consider Resetting Clock";
/// <summary>
/// {0} takes the day figure, and "\n" breaks the line before the question. Passing 2 gives "The
/// system clock differs from the reference clock by 2 days." then, on a new line, the question.
/// </summary>
public static  readonly string SetSystemClock_DifferByTime = "The system clock differs from the reference clock by {0} days.\nSet the flow display clock to the same as the computer's clock?";
/// <summary>
/// Two placeholders before the line break. Passing 2 and "3 hours" gives "... by 2 days, 3 hours."
/// then the question on the next line.
/// </summary>
public static  readonly string SetSystemClock_DifferByDays = "The system clock differs from the reference clock by {0} days, {1}.\nSet the flow display clock to the same as the computer's clock?";
public static  readonly string SetSystemClock_Success = "System clock set successfully";
/// <summary>
/// The failure text also explains that some recorders lack clock correction.
/// </summary>
public static  readonly string SetSystemClock_Failed = "Could not set the system clock. Some recorders do not support clock correction.";
        #endregion

        #region Settings Window
/// <summary>
/// Settings window captions. Several end with a colon and act as labels, while others are headings.
/// Each is separate from the HelpPopup_SoftwareSettings_ titles.
/// </summary>
public static  readonly string Settings_Title = "Settings";
public static  readonly string Settings_Main = "Main";
public static  readonly string Settings_SpecifyFolder = "Please specify folder:";
public static  readonly string Settings_SelectFolder = "Select Folder";
public static  readonly string Settings_Background = "Background:";
public static  readonly string Settings_DisplaySettings = "Display Settings";
public static  readonly string Settings_DefaultValues = "Default values:";
public static  readonly string Settings_MaximumBaudRate = "Maximum Baud Rate:";
/// <summary>
/// The baud figure in this label is literal. It is not linked to the Enum_ScanBaudRatesBelow57600_
/// choices except by matching text.
/// </summary>
public static  readonly string Settings_ScanBelow57600 = "Scan below 57600:";
public static  readonly string Settings_ProfileExport = "Profile Export";
public static  readonly string Settings_VerifySystemClock = "Verify System Clock";
public static  readonly string Settings_MaximumTimeDifference = "Maximum Time Difference";
public static  readonly string Settings_VerifySiteMemory = "Verify Site Memory";
public static  readonly string Settings_MaximumIdleTime = "Maximum Idle Time";
public static  readonly string Settings_PressureCalibration = "Pressure Calibration";
public static  readonly string Settings_IQFolder = "IQ Folder:";
/// <summary>
/// Units label ending in a colon, followed by the two default sets, metric and English.
/// </summary>
public static  readonly string Settings_Units_Description = "Units that will be automatically used in new plans:";
public static  readonly string Settings_Units_DefaultMetric = "Visual SL Metric defaults";
public static  readonly string Settings_Units_DefaultEnglish = "Visual SL English defaults";
        #endregion

        #region Configuration Section Headers
        #region Velocity configuration section
/// <summary>
/// Cell configuration section labels. Lengths carry "(m)" fixed in the text.
/// </summary>
public static  readonly string VelocityConfigurationSection_Title = "Cell Configuration";
public static  readonly string VelocityConfigurationSection_SlCellStart = "Blanking Distance (m)";
public static  readonly string VelocityConfigurationSection_SlCellEnd = "Cell End (m)";
public static  readonly string VelocityConfigurationSection_SideLookingNumberOfCells = "Number of Range Cells";
public static  readonly string VelocityConfigurationSection_SideLookingBlankingDistance = "Blanking Distance (m)";
public static  readonly string VelocityConfigurationSection_SideLookingMultiCellBeginDistance = "Cell Start (m)";
public static  readonly string VelocityConfigurationSection_SideLookingCellSize = "Cell Size (m)";
/// <summary>
/// Toggle captions for reverse flow, the velocity filter, the SNR filter and automatic pulse.
/// </summary>
public static  readonly string VelocityConfigurationSection_UseReverseFlow = "Reverse Flow";
public static  readonly string VelocityConfigurationSection_UseVelocityFilter = "Velocity Filter";
public static  readonly string VelocityConfigurationSection_UseSnrFilter = "Use SNR Filter";
public static  readonly string VelocityConfigurationSection_EnableSmartPulse = "Use Smart Pulse";
        #endregion
        #region Cross section configuration section
/// <summary>
/// Cross-section labels. Axis letters in parentheses name the dimension each value measures.
/// </summary>
public static  readonly string ChannelShapeSection_Title = "Cross-Section";
public static  readonly string ChannelShapeSection_Geometrytype = "Geometry Type";
public static  readonly string ChannelShapeSection_Surveyorigin = "Survey Origin";
public static  readonly string ChannelShapeSection_Channeldepth = "Channel Depth (Z)";
public static  readonly string ChannelShapeSection_Topwidth = "Top Width (Y)";
public static  readonly string ChannelShapeSection_Bottomwidth = "Bottom Width (Y)";
public static  readonly string ChannelShapeSection_Pipediameter = "Pipe Diameter (Y)";
public static  readonly string ChannelShapeSection_Pipewidth = "Pipe Width (Y)";
public static  readonly string ChannelShapeSection_Pipeheight = "Pipe Height (Z)";
public static  readonly string ChannelShapeSection_InstrumentY = "Instrument Y";
public static  readonly string ChannelShapeSection_InstrumentZ = "Instrument Z";
/// <summary>
/// Channel check texts for an invalid type and an oversize pipe.
/// </summary>
public static  readonly string ChannelShapeSection_ChannelTypeNotValid = "Channel type not valid";
public static  readonly string ChannelShapeSection_PipeExceedsSizeRequirements = "Pipe exceeds size requirements";
/// <summary>
/// Orientation and cell labels. These are the window labels that pair with the help titles in the
/// HelpPopup_ChannelShape_ group.
/// </summary>
public static  readonly string ChannelShapeSection_IqOrientation = "IQ Orientation";
public static  readonly string ChannelShapeSection_IqVelocityCells = "Velocity Cells";
public static  readonly string ChannelShapeSection_NumberOfCells = "Number of Cells";
public static  readonly string ChannelShapeSection_BlankingDistance = "Blanking Distance (m)";
public static  readonly string ChannelShapeSection_CellSize = "Cell Size (m)";
public static  readonly string ChannelShapeSection_NumberOfCellsSkew = "(Skew) Number of Cells";
public static  readonly string ChannelShapeSection_BlankingDistanceSkew = "(Skew) Blanking Distance (m)";
public static  readonly string ChannelShapeSection_CellSizeSkew = "(Skew) Cell Size (m)";

        #endregion
        #region Flow configuration section
/// <summary>
/// Flow configuration labels. Several repeat cross-section labels with a trailing colon added, in
/// separate fields.
/// </summary>
public static  readonly string FlowConfigurationSection_Title = "Flow Settings";
public static  readonly string FlowConfigurationSection_MeanVelocityEquationType = "Mean Velocity Equation Type";
public static  readonly string FlowConfigurationSection_RememberTotalVolume = "Remember Total Volume";
public static  readonly string FlowConfigurationSection_VelocityThreshold = "Velocity Threshold";
public static  readonly string FlowConfigurationSection_FlowThreshold = "Flow Threshold";
public static  readonly string FlowConfigurationSection_StageThreshold = "Stage Threshold";
public static  readonly string FlowConfigurationSection_Geometrytype = "Geometry Type:";
public static  readonly string FlowConfigurationSection_Surveyorigin = "Survey Origin:";
public static  readonly string FlowConfigurationSection_Channeldepth = "Channel Depth (Z):";
public static  readonly string FlowConfigurationSection_Topwidth = "Top Width (Y):";
public static  readonly string FlowConfigurationSection_Bottomwidth = "Bottom Width (Y):";
public static  readonly string FlowConfigurationSection_Pipediameter = "Pipe Diameter (Y):";
public static  readonly string FlowConfigurationSection_Pipewidth = "Pipe Width (Y)";
public static  readonly string FlowConfigurationSection_Pipeheight = "Pipe Height (Z):";
/// <summary>
/// Instrument position labels with no colon, unlike the geometry labels just above.
/// </summary>
public static  readonly string FlowConfigurationSection_InstrumentY = "Instrument Y";
public static  readonly string FlowConfigurationSection_InstrumentZ = "Instrument Z";
public static  readonly string FlowConfigurationSection_ChannelTypeNotValid = "Channel type not valid";
public static  readonly string FlowConfigurationSection_IqOrientation = "IQ Orientation";

        #region Flow Settings Section
/// <summary>
/// Flow Settings section labels. They overlap FlowConfigurationSection_ wording, but the threshold
/// labels here add "(Q)" and "(Z)".
/// </summary>
public static  readonly string FlowSettingsSection_Title = "Flow Settings";
public static  readonly string FlowSettingsSection_MeanVelocityEquationType = "Mean Velocity Equation Type";
public static  readonly string FlowSettingsSection_RememberTotalVolume = "Remember Total Volume";
public static  readonly string FlowSettingsSection_VelocityThreshold = "Velocity Threshold";
public static  readonly string FlowSettingsSection_FlowThreshold = "Flow Threshold (Q)";
public static  readonly string FlowSettingsSection_StageThreshold = "Stage Threshold (Z)";
public static  readonly string FlowSettingsSection_UseReverseFlow = "Reverse Flow";
public static  readonly string FlowSettingsSection_UseVelocityFilter = "Velocity Filter";
        #region Refactor 1.16.12.12
/// <summary>
/// Flow reset labels: the toggle and the sample number.
/// </summary>
public static readonly string FlowSettingsSection_UseResetFlowSample = "Flow Reset";
public static readonly string FlowSettingsSection_ResetFlowSample = "Flow Reset Sample";
        #endregion

        #endregion

        #endregion

        #region Footer section
/// <summary>
/// Footer captions. Start and Stop Flow Collection are separate fields from the Common_ and
/// RecorderCheck_ start texts.
/// </summary>
public static  readonly string FooterSection_PrintConfiguration = "Print Configuration";
public static  readonly string FooterSection_ExportConfiguration = "Export Configuration";
public static  readonly string FooterSection_StartDataCollection = "Start Flow Collection";
public static  readonly string FooterSection_StopDataCollection = "Stop Flow Collection";
public static  readonly string FooterSection_DaysRemaining = "Days remaining:";
public static  readonly string FooterSection_Recorder = "Recorder";
/// <summary>
/// Two fragments for a tooltip. The second starts with a space so the sentences are separated.
/// </summary>
public static  readonly string FooterSection_StartDaqButtonDisabledTooltip = "Data Collection can only be started if none of the warnings on the Smart Pages Dashboard are present." +
                                                                             " Review these warnings, correct them, and retry.";
        #endregion
        #region Refactor 1.16.12.12
/// <summary>
/// Instrument status section title and its flow rate label.
/// </summary>
public static readonly string IqStateSection_Title = "Instrument status";
public static readonly string IqStateSection_FlowRate = "Flow Rate";
        #endregion
        #region Temperature salinity configuration section
/// <summary>
/// Section title, and a toggle label that repeats
/// HelpPopup_ModifySystemConfigurationSettings_UseIceDetection in another field.
/// </summary>
public static  readonly string TemperatureSalinitySection_Title =  "Temp/Salinity Configuration";
public static  readonly string TemperatureSalinitySeciont_UseIceDetection = "Use Ice Detection";
        #endregion
        #region Real time output section
/// <summary>
/// Output section labels, each ending with a colon. "Modbus" is written here with a lower-case b.
/// </summary>
public static  readonly string RealTimeOutputSection_Title = "Real-time Output";
public static  readonly string RealTimeOutputSection_OutputCoordinateSystem = "Coordinate System:";
public static  readonly string RealTimeOutputSection_Outputtype = "Output Type:";
public static  readonly string RealTimeOutputSection_Modbusaddress = "Modbus address:";
public static  readonly string RealTimeOutputSection_Modbusbaudrate = "Modbus baud rate:";
public static  readonly string RealTimeOutputSection_Modbusparity = "Modbus parity:";
public static  readonly string RealTimeOutputSection_Modbusoutputformat = "Modbus output format:";
public static  readonly string RealTimeOutputSection_SDI12address = "SDI-12 address:";
public static  readonly string RealTimeOutputSection_SDI12format = "SDI-12 format:";
public static  readonly string RealTimeOutputSection_Channel = "Channel";
        #endregion
        #region Site details section
/// <summary>
/// Site details labels. They pair with the HelpPopup_StandardSettings_ titles of the same names.
/// </summary>
public static  readonly string SiteDetailsSection_Title = "Site Details";
public static  readonly string SiteDetailsSection_Filename = "Filename";
public static  readonly string SiteDetailsSection_Sitename = "Site Name";
public static  readonly string SiteDetailsSection_Operatorname = "Operator Name";
public static  readonly string SiteDetailsSection_Comments = "Comments";
        #endregion
        #region Data collection schedule section
/// <summary>
/// Data acquisition labels. The record toggles name three kinds of data.
/// </summary>
public static  readonly string DataCollectionScheduleSection_Title = "Data Acquisition";
public static  readonly string DataCollectionScheduleSection_RecordMultiCelldata = "Record 1D Cell Data";
public static  readonly string DataCollectionScheduleSection_RecordBeamCheckData = "Record Beam Check Data";
public static  readonly string DataCollectionScheduleSection_RecordExtendedDiagnosticsData = "Record Extended Diagnostics Data";
public static  readonly string DataCollectionScheduleSection_Alignsampletohour = "Align sample to hour:";
/// <summary>
/// Recorder life label, followed by its lower-case days word.
/// </summary>
public static  readonly string DataCollectionScheduleSection_Recorderlife = "Recorder life:";
public static  readonly string DataCollectionScheduleSection_days = "days";
        #endregion
        #region Refactor 1.16.12.12
/// <summary>
/// Area equation editor labels. The stage limits carry "(m)" in the text.
/// </summary>
public static readonly string AreaEquationEditor_Stagelimits = "Stage limits (m)";
public static readonly string AreaEquationEditor_Minstage = "Min stage";
public static readonly string AreaEquationEditor_Maxstage = "Max stage";
public static readonly string AreaEquationEditor_Equationformat = "Equation format:";
public static readonly string AreaEquationEditor_Type = "Type:";

/// <summary>
/// Channel shape editor captions. The three survey point actions append, insert and delete; the
/// equation actions add, edit and delete.
/// </summary>
public static readonly string ChannelShapeEditor_Importchannelinfo = "Import Channel Info";
public static readonly string ChannelShapeEditor_DefaultMultiCellSettings = "Default Multi-Cell Settings";
public static readonly string ChannelShapeEditor_Instrumentnotdrawntoscale = "Instrument not drawn to scale";
public static readonly string ChannelShapeEditor_Channeltype = "Channel type:";
public static readonly string ChannelShapeEditor_Appendsurveypoint = "Append Survey Point";
public static readonly string ChannelShapeEditor_Insertsurveypoint = "Insert Survey Point";
public static readonly string ChannelShapeEditor_Deletesurveypoint = "Delete Survey Point";
public static readonly string ChannelShapeEditor_Stageareaequations = "Stage-Area Equations:";
public static readonly string ChannelShapeEditor_Deleteequation = "Delete Equation";
public static readonly string ChannelShapeEditor_Editequation = "Edit Equation";
public static readonly string ChannelShapeEditor_Addequation = "Add Equation";
/// <summary>
/// Bottom and top labels with the axis letter in parentheses.
/// </summary>
public static readonly string ChannelShapeEditor_bottom = "Bottom (Z)";
public static readonly string ChannelShapeEditor_Ztop = "Top (Z)";
public static readonly string ChannelShapeEditor_SurveyData = "Survey Data";
public static readonly string ChannelShapeEditor_VelocitySettings = "Velocity Settings";
public static readonly string ChannelShapeEditor_MulitCellSettings = "Multi-Cell Settings";
        #endregion

        #region OI-100
/// <summary>
/// Two more editor captions for the channel and flow settings tabs.
/// </summary>
public static  readonly string ChannelShapeEditor_ChannelSettings = "Channel Settings";
        #endregion
public static  readonly string ChannelShapeEditor_FlowSettings = "Flow Settings";
        #endregion
        #region Refactor 1.16.12.12
/// <summary>
/// Flow settings editor labels. The offset carries "(m/s)" in the text, while the coefficients have
/// no unit.
/// </summary>
public static readonly string FlowSettingsEditor_Equationtype = "Equation Type:";
public static readonly string FlowSettingsEditor_Velocitytype = "Velocity Type:";
public static readonly string FlowSettingsEditor_Velocityoffset = "V offset (m/s)";
public static readonly string FlowSettingsEditor_Velocitycoefficient = "V coefficient";
public static readonly string FlowSettingsEditor_Stagecoefficient = "Stage coefficient";
public static readonly string FlowSettingsEditor_VelocityEquation = "Velocity Equation:";
/// <summary>
/// Volume labels: a group heading, then the initialize choice and the starting value.
/// </summary>
public static readonly string FlowSettingsEditor_Totalvolume = "Total Volume";
public static readonly string FlowSettingsEditor_Initializevolume = "Initialize Volume:";
public static readonly string FlowSettingsEditor_Initialvolumevalue = "Initial Volume Value:";
/// <summary>
/// Threshold labels in toggle/value pairs, each value label ending with a colon.
/// </summary>
public static readonly string FlowSettingsEditor_Usevelocitythreshold = "Use Velocity Threshold";
public static readonly string FlowSettingsEditor_Velocitythreshold = "Velocity Threshold:";
public static readonly string FlowSettingsEditor_Useflowthreshold = "Use Flow Threshold";
public static readonly string FlowSettingsEditor_Flowthreshold = "Flow Threshold (Q):";
public static readonly string FlowSettingsEditor_Usestagethreshold = "Use Stage Threshold";
public static readonly string FlowSettingsEditor_Stagethreshold = "Stage Threshold (Z):";
public static readonly string FlowSettingsEditor_Reverseflow = "Reverse Flow";
public static readonly string FlowSettingsEditor_VelocityFilter = "Velocity Filter";

/// <summary>
/// Real-time output editor labels. Title and Configuration hold the same text in separate fields.
/// </summary>
public static readonly string RealTimeOutputEditor_Title = "Real-time Output Configuration";
public static readonly string RealTimeOutputEditor_ChannelNumber = "Channel Number:";
public static readonly string RealTimeOutputEditor_Datavariable = "Data variable:";
public static readonly string RealTimeOutputEditor_Minvalue = "Min Value:";
public static readonly string RealTimeOutputEditor_Maxvalue = "Max Value:";
public static readonly string RealTimeOutputEditor_CoordinateSystem = "Output Coordinate System";
public static readonly string RealTimeOutputEditor_Configuration = "Real-time Output Configuration";

/// <summary>
/// Clock editor labels. The reset and don't-change choices match the two answers to the clock
/// prompt.
/// </summary>
public static readonly string SetClockEditor_Title = "Set System Clock";
public static readonly string SetClockEditor_ResetClock = "Reset Clock";
public static readonly string SetClockEditor_DoNotChangeClock = "Do Not Change Clock";
public static readonly string SetClockEditor_SystemDateTime = "System Date and Time";
/// <summary>
/// Ends with a space after "is", so text appended directly reads on. Appending "2 minutes" gives
/// "The difference between PC and Flow display dates/times is 2 minutes".
/// </summary>
public static readonly string SetClockEditor_DifferencePCIQTime = "The difference between PC and Flow display dates/times is ";
public static readonly string SetClockEditor_PCDateTime = "PC Date and Time";
public static readonly string SetClockEditor_ReferenceDateTime = "Reference Date and Time";

/// <summary>
/// Standard settings editor labels. Days remaining and battery labels end with colons.
/// </summary>
public static readonly string StandardSettingsEditor_General = "General";
public static readonly string StandardSettingsEditor_Daysremaining = "Days remaining:";
public static readonly string StandardSettingsEditor_Battery = "Battery:";
public static readonly string StandardSettingsEditor_BatteryVoltagevolts = "Battery voltage (volts):";
        #endregion
        #region System information section
/// <summary>
/// System information labels. Status values are in separate fields for collecting, idle and
/// recorder error.
/// </summary>
public static  readonly string SystemInformationSection_Title = "System Information";
public static  readonly string SystemInformationSection_Datafiles = "Data Files";
public static  readonly string SystemInformationSection_Status = "Status";
public static  readonly string SystemInformationSection_Collectingdata = "Flow Collection in Process";
public static  readonly string SystemInformationSection_Idlenotcollectingdata = "Idle";
public static  readonly string SystemInformationSection_RecorderError = "Recorder Error!";
public static  readonly string SystemInformationSection_ViewLiveData = "View Live Data";
public static  readonly string SystemInformationSection_VelocityIndexingMode = "Index Velocity Coefficients";
public static  readonly string SystemInformationSection_Downloaddata = "Download Data";
/// <summary>
/// Labels ending with a colon, each followed by a value or state text.
/// </summary>
public static  readonly string SystemInformationSection_AvailableRecorderSpace = "Available recorder space:";
public static  readonly string SystemInformationSection_FlowDisplay = "Flow Display:";
/// <summary>
/// Display module states. Module present, analog present and not-in-use states are each one field.
/// </summary>
public static  readonly string SystemInformationSection_NotPresent = "Module Detected, Not in use";
public static  readonly string SystemInformationSection_StandardDisplayPresent = "Flow Display Module Present";
public static  readonly string SystemInformationSection_AnalogOutputPresent = "Analog Present";
        #endregion
        #region Refactor 1.16.12.12
/// <summary>
/// An extra module state for when recording is switched off.
/// </summary>
public static readonly string SystemInformationSection_NotRecording = "Module Detected, Recording data is turned off";
        #endregion

        #region Refactor 1.16.415

/// <summary>
/// Status control labels. The battery label carries "(days):" in the text.
/// </summary>
public static readonly string SystemStatusDisplayControl_Batterylife = "Battery Life (days):";
public static readonly string SystemStatusDisplayControl_Printing = "Printing...";
        #region Refactor 1.16.12.12
public static readonly string SystemStatusDisplayControl_Systemconfiguration = "System Configuration";
        #endregion
        #endregion

        #region System Configuration Window
/// <summary>
/// Caption used for the upgrade window title.
/// </summary>
public static  readonly string Caption_FirmwareUpgrade = "Firmware Upgrade";
        #endregion
        #region SystemConfiguration Ribbon
/// <summary>
/// Ribbon captions. Load and save settings appear in two wordings, one with an ellipsis, each in
/// its own field.
/// </summary>
public static readonly string SystemConfigurationRibbon_LoadSettings = "Load Settings";
public static readonly string SystemConfigurationRibbon_SaveSettings = "Save Settings";
public static readonly string SystemConfigurationRibbon_Saveas = "Save as...";
public static readonly string SystemConfigurationRibbon_Utilities = "Utilities";
public static readonly string SystemConfigurationRibbon_FlowDisplayUpgrade = "Flow Display Upgrade";
public static readonly string SystemConfigurationRibbon_Firmwareupgrade = "Firmware Upgrade";
/// <summary>
/// Success text with an exclamation mark, separate from
/// WarningMessage_FirmwareUpgradefinishedsuccessfully.
/// </summary>
public static readonly string SystemConfigurationRibbon_FirmwareUpgradeSuccess = "Firmware upgrade successful!";
public static readonly string SystemConfigurationRibbon_AdvancedUtilities = "Advanced Utilities";
public static readonly string SystemConfigurationRibbon_Factorydefaults = "Factory Defaults";
public static readonly string SystemConfigurationRibbon_Directconnection = "Direct Connection";
public static readonly string SystemConfigurationRibbon_Loadconfiguration = "Load Configuration...";
public static readonly string SystemConfigurationRibbon_Saveconfiguration = "Save Configuration...";
public static readonly string SystemConfigurationRibbon_Modifyconfiguration = "Modify Configuration...";
        #region OI-7
/// <summary>
/// The enable caption and the already-enabled notice.
/// </summary>
public static readonly string SystemConfigurationRibbon_EnableExtendedDiagnosticsRecording = "Enable Extended Diagnostics Recording";
public static readonly string SystemConfigurationRibbon_ExtendedDiagnosticsRecordingAlreadyEnabled = "Extended Diagnostics Recording is already enabled.";
        #endregion

/// <summary>
/// The two reset captions name their baud rates as literal text in parentheses.
/// </summary>
public static readonly string SystemConfigurationRibbon_SystemReset = "Instrument Communication Reset (600 Baud)";
public static readonly string SystemConfigurationRibbon_ComPortReset = "COM Port Reset (9600 Baud)";
public static readonly string SystemConfigurationRibbon_Operations = "Operations";
public static readonly string SystemConfigurationRibbon_4To20mACalibration = "4-20mA Calibration";
        #endregion

        #region Device Configuration/Shared
/// <summary>
/// Survey point limits written as text. The numbers are not linked to the checks that use them, so
/// changing a limit also needs the text edited.
/// </summary>
public static readonly string DeviceConfiguration_Minimumsurveypositions = "Minimum survey positions is 2 points";
public static readonly string DeviceConfiguration_Maximumsurveypositions = "Maximum survey positions is 40 points";
public static readonly string DeviceConfiguration_Minimumpoints = "Minimum pipe survey positions is 3 points";
public static readonly string DeviceConfiguration_Maximumpoints = "Maximum pipe survey positions is 100 points";
/// <summary>
/// Channel check texts: too wide, too deep, no equations, too many equations, bad stages and all
/// constants zero.
/// </summary>
public static readonly string DeviceConfiguration_Channeltoowide = "Channel too wide";
public static readonly string DeviceConfiguration_Channeltoodeep = "Channel too deep";
public static readonly string DeviceConfiguration_Noequationsdefined = "No equations defined";
public static readonly string DeviceConfiguration_Toomanyequations = "Too many equations";
public static readonly string DeviceConfiguration_Mixmaxstagesnotvalid = "Mix/Max stages not valid";
public static readonly string DeviceConfiguration_Allconstantszero = "All constants zero";
/// <summary>
/// Ordering rules for stage equations and survey points. Ascending and descending are two texts,
/// chosen by the code that runs the check.
/// </summary>
public static readonly string DeviceConfiguration_StageEquationsNotConsecutive = "Defined stage equations are not consecutive";
public static readonly string DeviceConfiguration_YAscendingOrder = "Surveypoints must have y positions in ascending order.";
public static readonly string DeviceConfiguration_YDescendingOrder = "Surveypoints must have y positions in descending order.";
public static readonly string DeviceConfiguration_YMustNotBeIdentical = "Surveypoints must not have identical y positions unless they are corner points.";
/// <summary>
/// Two long literals on the cell checks. They differ in whether cells land outside the channel or
/// get interpolated because of the chosen cell size.
/// </summary>
public static readonly string DeviceConfiguration_VelocityCellsOutsideChannel = "Current configuration settings would cause our velocity cells to land outside of your channel shape. Please verify Sampling Settings, Xsection (survey points + sl positioning) and or Velocity settings.";
public static readonly string DeviceConfiguration_VelocityCellsPastInstrumentRange = "Current configuration settings would cause some velocity cells to be interpolated because of the chosen cell size. Please verify Sampling Settings, Xsection (survey points + sl positioning) and or Velocity settings.";
        #endregion

        #region Modify System Configuration Settings Window

/// <summary>
/// Modify Configuration window labels. The warning below is three fragments and ends with a
/// question, so it is a confirm prompt.
/// </summary>
public static  readonly string ModifySystemConfigurationSettings_Title = "Modify Configuration";
public static  readonly string ModifySystemConfigurationSettings_Warning = "Changing any of these settings will invalidate your" +
                                                                           " factory settings. Only change these settings at the" +
                                                                           " direction of technical support. Would you like to proceed?";
/// <summary>
/// Success and cancel captions for the window.
/// </summary>
public static  readonly string ModifySystemConfigurationSettings_Success = "Settings modify successful";
public static  readonly string ModifySystemConfigurationSettings_Cancel = "Cancel";
/// <summary>
/// Window labels for the advanced settings. Their wording is longer than the matching
/// HelpPopup_ModifySystemConfigurationSettings_ titles.
/// </summary>
public static  readonly string ModifySystemConfigurationSettings_VBpercentGood = "Minimum VB percentGood";
public static  readonly string ModifySystemConfigurationSettings_MaximumTiltWarning = "Maximum Pitch or Roll Warning";
public static  readonly string ModifySystemConfigurationSettings_MaximumTiltChangeWarning = "Max Change Tilt Magnitude Warning";
public static  readonly string ModifySystemConfigurationSettings_MaximumTemperatureWarning = "Maximum Temperature Warning";
public static  readonly string ModifySystemConfigurationSettings_MinimumTemperatureWarning = "Minimum Temperature Warning";
public static  readonly string ModifySystemConfigurationSettings_MaximumSnrDifferenceWarning = "Maximum SNR Beam Difference Warning";
public static  readonly string ModifySystemConfigurationSettings_WaterDetectionMethod = "Water Detection Method";
public static  readonly string ModifySystemConfigurationSettings_WaterDetectionSnr = "Water Detection SNR";
public static  readonly string ModifySystemConfigurationSettings_MaxHoursNoPressureAdjust = "Maximum Time without Pressure Adjust";
public static  readonly string ModifySystemConfigurationSettings_MaxMinutesContinuousVolumeIsValid = "Max Time Continuous Volume is Valid";
public static  readonly string ModifySystemConfigurationSettings_RecordMultiCellData = "Record Cell Data";
public static  readonly string ModifySystemConfigurationSettings_DisableRecorder = "Disable Recorder";
/// <summary>
/// Field name used exactly as it stands. The beam list in the text is literal.
/// </summary>
public static  readonly string ModifySystemConfiguratinSettings_DisableSkewBeams = "Disable Skew Beams (Beams 3,4,and 5 only)";
public static  readonly string ModifySytemConfigurationSettings_CorrelationFilterThreshold = "Cell Correlation Filter Threshold";
        #endregion

        #region OI-100 - Status Codes
/// <summary>
/// Status code texts. StatusCode_AllClear is the no-bits text, and StatusCode_Bit0 through
/// StatusCode_Bit13 hold one text per bit index. Bits 2 and 13 hold "[unused]" so every index up to
/// 13 still has a field. Nothing here maps a code value to these fields.
/// </summary>
public static  readonly string StatusCode_AllClear = "All Clear";
public static  readonly string StatusCode_Bit0 = "Data item type error";
public static  readonly string StatusCode_Bit1 = "Data range error";
public static  readonly string StatusCode_Bit2 = "[unused]";
public static  readonly string StatusCode_Bit3 = "RPI header size";
public static  readonly string StatusCode_Bit4 = "CRC error";
public static  readonly string StatusCode_Bit5 = "Recorder time error";
public static  readonly string StatusCode_Bit6 = "VPS initialization error";
public static  readonly string StatusCode_Bit7 = "Flash error";
public static  readonly string StatusCode_Bit8 = "Bus error";
public static  readonly string StatusCode_Bit9 = "Analog range setting error";
public static  readonly string StatusCode_Bit10 = "Pressure sensor error";
public static  readonly string StatusCode_Bit11 = "Compass error";
public static  readonly string StatusCode_Bit12 = "Velocity scale change";
public static  readonly string StatusCode_Bit13 = "[unused]";
/// <summary>
/// Two placeholders. Passing 4 and "10" gives "Bit 4 Ox10:". The characters before {1} are literal.
/// </summary>
public static  readonly string StatusCode_GenericErrorHeader = "Bit {0} Ox{1}:";
/// <summary>
/// Text for a status value that cannot be read as a code.
/// </summary>
public static  readonly string StatusCode_Invalid = "Invalid Status";
/// <summary>
/// Lookup tool captions: ribbon text, input label, dialog title, button and information line.
/// </summary>
public static  readonly string StatusCodeLookup_RibbonText = "Status Code Look-up Tool";
public static  readonly string StatusCodeLookup_TextBoxLabel = "Enter A Status Code";
public static  readonly string StatusCodeLookup_DialogTitle = "Status Code Look-up";
public static  readonly string StatusCodeLookup_LookupButtonText = "Lookup";
public static  readonly string StatusCodeLookup_Information = "Information of Flow system status code";
        #endregion

        #region Batteries
/// <summary>
/// Battery type names shown in a list. One of them includes a voltage in its text.
/// </summary>
public static  readonly string Batteries_Alkaline = "Alkaline";
public static  readonly string Batteries_NiMhRechargeable = "NiMH Rechargeable";
public static  readonly string Batteries_EnergizerUltimateLithium1Point5Volts = "Energizer Ultimate Lithium 1.5V";
        #endregion

        #region CastAway-CTD
/// <summary>
/// Captions for device, cast, file, import, export, map and backup screens. Several repeat Common_
/// words already defined above, in separate fields.
/// </summary>
public static  readonly string Common_All = "All";
public static  readonly string Common_CastAwayFirmwareFiles = "CastAway-CTD firmware files";
public static  readonly string Common_CastType = "Cast type";
/// <summary>
/// Two sentences in one literal. It ends with a question and acts as a confirm prompt.
/// </summary>
public static  readonly string Common_CastTypeChangeMessage = "Changing the cast type changes how the file is processed. Do you want to continue?";
public static  readonly string Common_CastType_Cast = "Cast";
public static  readonly string Common_CastType_Invalid = "Invalid";
public static  readonly string Common_CastType_SpotSample = "Spot sample";
/// <summary>
/// Date filter words. "and newer" and "and older" are lower case, meant to follow a date.
/// </summary>
public static  readonly string Common_Dates = "Dates";
public static  readonly string Common_Dates_AndNewer = "and newer";
public static  readonly string Common_Dates_AndOlder = "and older";
public static  readonly string Common_Device = "Device";
public static  readonly string Common_Devices = "Devices";
/// <summary>
/// Parenthesised lower-case text, meant to stand for a device that does not appear in a list.
/// </summary>
public static  readonly string Common_Devices_NotListed = "(not listed)";
public static  readonly string Common_FileName = "File name";
public static  readonly string Common_GraphType = "Graph type";
public static  readonly string Common_ImportFiles = "Import files";
/// <summary>
/// Three-letter coordinate abbreviations.
/// </summary>
public static  readonly string Common_LatitudeAbbreviation = "Lat";
public static  readonly string Common_LongitudeAbbreviation = "Lon";
/// <summary>
/// Ends without a colon or name, so the provider is meant to follow it.
/// </summary>
public static  readonly string Common_MapMessage_MapDataProvidedBy = "Map data provided by";
public static  readonly string Common_Message_CannotRemoveExistingFile = "The existing file cannot be removed.";
public static  readonly string Common_Message_DoYouWantToContinue = "Do you want to continue?";
public static  readonly string Common_NotAssigned = "Not assigned";
public static  readonly string Common_SelectFirmwareFile = "Select firmware file";
public static  readonly string Common_SingleFile = "Single file";
public static  readonly string Common_ZipFiles = "ZIP files";
/// <summary>
/// Ends with a colon, so the version is meant to follow.
/// </summary>
public static  readonly string Devices_Message_CurrentFirmwareVersion = "Current firmware version:";
/// <summary>
/// Device messages. Add, remove, offline, reset and upgrade each have their own sentence.
/// </summary>
public static  readonly string Devices_Message_DeviceRemovedSuccessfully = "The device was removed.";
public static  readonly string Devices_Message_DeviceWentOffline = "The device went offline.";
public static  readonly string Devices_Message_DoYouWantToResetFactoryDefaults = "Do you want to reset the device to its factory defaults?";
public static  readonly string Devices_Message_DoYouWantToUpgradeTheFirmware = "Do you want to upgrade the firmware?";
public static  readonly string Devices_Message_FirmwareUpgradeInfo = "The firmware will be upgraded. Do not disconnect the device until the upgrade has finished.";
public static  readonly string Devices_Message_NewDeviceAddedSuccessfully = "The new device was added.";
public static  readonly string Devices_Message_RemoveDevice = "Remove device";
public static  readonly string Devices_Message_ThisWillDeleteAllFilesOnDevice = "This will delete all files on device";
/// <summary>
/// Upgrade warnings in two parts: the risk, and the recommended order of download then format.
/// </summary>
public static  readonly string Devices_Message_UpgradeWarning = "The device holds files. They may be lost during the firmware upgrade.";
public static  readonly string Devices_Message_UpgradeWarningFormatRecommended = "Downloading the files and formatting the device memory first is recommended.";
/// <summary>
/// Holds only "from", unlike Common_VersionFrom, which holds "Version from".
/// </summary>
public static  readonly string Dialogs_About_VersionFrom = "from";
/// <summary>
/// Custom map errors. The allowed name characters are listed in the next text.
/// </summary>
public static  readonly string Dialogs_CustomMaps_Error_MapNameAlreadyExists = "A map with this name already exists.";
public static  readonly string Dialogs_CustomMaps_Error_MapNameNotCorrect = "The map name may hold only letters, digits, spaces, '-' and '_'.";
public static  readonly string Dialogs_CustomMaps_Error_NoCustomMapsDefined = "No custom maps are defined.";
public static  readonly string Dialogs_CustomMaps_Error_SpecifyMapName = "Please enter a map name.";
public static  readonly string Dialogs_CustomMaps_Error_SpecifyUrl = "Please enter the address.";
/// <summary>
/// The braces here are literal text, not placeholders. Passing this string as a format to
/// String.Format throws FormatException, because {X} is not a numeric index. The same holds for the
/// other map address texts that contain {Q}, {S}, {X}, {Y} or {Z}.
/// </summary>
public static  readonly string Dialogs_CustomMaps_Error_UrlIncompleteXyzCombination = "The address must hold all of {X}, {Y} and {Z}.";
public static  readonly string Dialogs_CustomMaps_Error_UrlInvalidParameterOrBrackets = "The address holds an unknown parameter or a stray bracket.";
public static  readonly string Dialogs_CustomMaps_Error_UrlInvalidQxyzCombination = "The address must not hold {Q} together with {X}, {Y} or {Z}.";
public static  readonly string Dialogs_CustomMaps_Error_UrlMustStartWithHttpHttps = "The address must start with http:// or https://.";
/// <summary>
/// Ends with a colon, so the repeated parameter is meant to follow.
/// </summary>
public static  readonly string Dialogs_CustomMaps_Error_UrlParameterUsedMultipleTimes = "The address holds this parameter more than once:";
public static  readonly string Dialogs_CustomMaps_Error_UrlSParameterUsedAndNotSpecified = "The address holds {S}, but no subdomains are given.";
public static  readonly string Dialogs_CustomMaps_Error_UrlSubtomainsPecifiedAndSParameterNotUsed = "Subdomains are given, but the address does not hold {S}.";
public static  readonly string Dialogs_CustomMaps_Error_UrlXyzqNotSpecified = "The address must hold {X}, {Y} and {Z}, or {Q}.";
/// <summary>
/// Delete prompts and their error texts. One covers a map whose cache folder stayed behind after
/// the map was removed.
/// </summary>
public static  readonly string Dialogs_CustomMaps_Message_AskDeleteCustomMap = "Do you want to delete this custom map?";
public static  readonly string Dialogs_CustomMaps_Message_AskRemoveOldCachedFiles = "The map tiles cached under this name will be removed. Continue?";
public static  readonly string Dialogs_CustomMaps_Message_ErrorDeletingMapCacheFolderButMapRemoved = "The map was removed, but its cache folder could not be deleted.";
public static  readonly string Dialogs_CustomMaps_Message_ErrorRemovingOldCachedFiles = "The cached map tiles could not be removed.";
public static  readonly string Dialogs_CustomMaps_Title = "Custom maps";
/// <summary>
/// Backup dialog texts for in progress and nothing to back up.
/// </summary>
public static  readonly string Dialogs_DataBackup_Message_DataBackupInProgress = "The data backup is in progress.";
public static  readonly string Dialogs_DataBackup_Message_NoFilesToBackup = "There are no files to back up.";
public static  readonly string Dialogs_DataBackup_Title = "Data backup";
/// <summary>
/// The two export packaging choices, folder or ZIP file.
/// </summary>
public static  readonly string Dialogs_Export_ExportPackaging_Folder = "Folder";
public static  readonly string Dialogs_Export_ExportPackaging_ZipFile = "ZIP file";
public static  readonly string Dialogs_Export_Message_NothingToExport = "There is nothing to export.";
/// <summary>
/// Import merge states: already imported, already imported with other data, new, and still
/// checking.
/// </summary>
public static  readonly string Dialogs_Import_FileMergeStatus_Existing = "Already imported";
public static  readonly string Dialogs_Import_FileMergeStatus_ExistingWithDifferentRaw = "Already imported, with other data";
public static  readonly string Dialogs_Import_FileMergeStatus_New = "New";
public static  readonly string Dialogs_Import_FileMergeStatus_Undetermined = "Checking...";
/// <summary>
/// Import messages, including a partial import after cancelling.
/// </summary>
public static  readonly string Dialogs_Import_Message_CanceledByUserAndFilesPartiallyImported = "Canceled; some files were imported.";
public static  readonly string Dialogs_Import_Message_ImportInProgress = "The import is in progress.";
public static  readonly string Dialogs_Import_Message_NothingToImport = "There is nothing to import.";
/// <summary>
/// Project assignment choices on import: existing project, new project, or keep the projects from
/// the files.
/// </summary>
public static  readonly string Dialogs_Import_ProjectSettings_AssignToExistingProject = "Assign to an existing project";
public static  readonly string Dialogs_Import_ProjectSettings_AssignToNewProject = "Assign to a new project";
public static  readonly string Dialogs_Import_ProjectSettings_ImportProjectInformation = "Keep the projects stored in the files";
/// <summary>
/// Mark and purge texts. Purge removes for good what marking only flags, and the confirm text says
/// so.
/// </summary>
public static  readonly string Dialogs_MarkAllSelectedFilesAsDeleted_Confirmation = "Do you want to mark all selected files as deleted?";
public static  readonly string Dialogs_MarkAllSelectedFilesAsDeleted_Title = "Mark files as deleted";
public static  readonly string Dialogs_Projects_CanceledByUser = "Canceled by the user.";
public static  readonly string Dialogs_PurgeDeletedFiles_ConfirmPurge = "All files marked as deleted will be removed for good. Do you want to continue?";
public static  readonly string Dialogs_PurgeDeletedFiles_NoFilesToPurge = "No files are marked as deleted.";
public static  readonly string Dialogs_PurgeDeletedFiles_Title = "Purge deleted files";
/// <summary>
/// Chart axis sync choices and two chart errors on which values can be charted for raw samples.
/// </summary>
public static  readonly string Dialogs_Settings_Charts_AxisSynchronization_CommonAxisOnly = "Common axis only";
public static  readonly string Dialogs_Settings_Charts_AxisSynchronization_None = "None";
public static  readonly string Dialogs_Settings_Charts_ErrorMessage_DepthIsNotValidForRaw = "Depth cannot be charted for raw samples.";
public static  readonly string Dialogs_Settings_Charts_ErrorMessage_TimeIsOnlyValidForRaw = "Time can be charted for raw samples only.";
/// <summary>
/// Map coordinate display choices: hidden, one line or two lines.
/// </summary>
public static  readonly string Dialogs_Settings_Map_MapCoordinatesDisplay_Hidden = "Hidden";
public static  readonly string Dialogs_Settings_Map_MapCoordinatesDisplay_OneLine = "One line";
public static  readonly string Dialogs_Settings_Map_MapCoordinatesDisplay_TwoLines = "Two lines";
public static  readonly string Dialogs_Settings_Title = "Settings";
/// <summary>
/// Main window device captions, and image texts that guard against removing or loading an image
/// twice.
/// </summary>
public static  readonly string MainWindow_Devices_AddDevice = "Add device";
public static  readonly string MainWindow_Devices_RemoveDevice = "Remove device";
public static  readonly string MainWindow_GeoImages_DeleteGeoImage = "Do you want to remove this image from the map?";
public static  readonly string MainWindow_GeoImages_ImageAlreadyLoaded = "This image is already on the map.";
/// <summary>
/// Main window language texts. This set asks questions, where the Main_ set above states facts.
/// </summary>
public static  readonly string MainWindow_LanguageFile = "Language file";
public static  readonly string MainWindow_Language_DoYouWantToImportLanguageFile = "Do you want to import the language file";
public static  readonly string MainWindow_Language_ErrorImportingLanguageFile = "Error importing the language file.";
public static  readonly string MainWindow_Language_LanguageFileExists = "A custom language file with this name already exists and will be replaced. Continue?";
/// <summary>
/// Main window messages for a busy scan, a help file error and quitting.
/// </summary>
public static  readonly string MainWindow_Message_DatabaseScanStillInProgress = "The database scan is still in progress. Please try again in a moment.";
public static  readonly string MainWindow_Message_ErrorDisplayingHelpFile = "The help file cannot be shown.";
public static  readonly string MainWindow_Message_QuitApplication = "Do you want to quit the application?";
public static  readonly string MainWindow_Message_TheApplicationWillNowRestart = "The application will now restart.";
/// <summary>
/// Repair texts for device changed, none found, repair prompt, more than one found, and wait for
/// the current repair.
/// </summary>
public static  readonly string MainWindow_RepairDevice_ActiveDeviceHasChanged = "The connected device has changed.";
public static  readonly string MainWindow_RepairDevice_DeviceNotFound = "No device without firmware was found.";
public static  readonly string MainWindow_RepairDevice_DoYouWantToRepairDevice = "A device without firmware is connected. Do you want to repair it?";
public static  readonly string MainWindow_RepairDevice_MultipleDevicesFound = "More than one device without firmware is connected. Please connect only one.";
public static  readonly string MainWindow_RepairDevice_PleaseWaitForTheCurrentRepairOperationToFinish = "Please wait for the current repair to finish.";
/// <summary>
/// Sample list kinds: raw, processed, down cast, up cast, and both casts together.
/// </summary>
public static  readonly string Common_SampleListType_Raw = "Raw";
public static  readonly string Common_SampleListType_Processed = "Processed";
public static  readonly string Common_SampleListType_Down = "Down cast";
public static  readonly string Common_SampleListType_Up = "Up cast";
public static  readonly string Common_SampleListType_DownAndUp = "Down and up casts";
/// <summary>
/// Measurement names. Several repeat Parameter_ and Common_ words in separate fields with their own
/// capitalisation.
/// </summary>
public static  readonly string Common_Measurement_Time = "Time";
public static  readonly string Common_Measurement_Pressure = "Pressure";
public static  readonly string Common_Measurement_Depth = "Depth";
public static  readonly string Common_Measurement_Temperature = "Temperature";
public static  readonly string Common_Measurement_Conductivity = "Conductivity";
public static  readonly string Common_Measurement_SpecificConductance = "Specific conductance";
public static  readonly string Common_Measurement_Salinity = "Salinity";
public static  readonly string Common_Measurement_SoundSpeed = "Sound speed";
public static  readonly string Common_Measurement_Density = "Density";
        #endregion

        #region Translation
        /// <summary>
        /// A private string-to-string map declared without an initializer. It holds null unless a
        /// static constructor of Lang assigns it, and readonly blocks assignment from code outside
        /// Lang's constructors.
        /// </summary>
        private static readonly Dictionary<string, string> SavedOriginalValues;
        /// <summary>
        /// Public and readonly with no initializer here, so it reads as null unless a static
        /// constructor of Lang sets it. Callers should allow for null before using it as a path.
        /// </summary>
        public static readonly string CurrentTranslationLanguageFilePath;
        /// <summary>
        /// The current translation, of type Translation. Like the path above it has no initializer,
        /// so it is null unless a static constructor sets it.
        /// </summary>
        public static readonly Translation CurrentTranslation;
        #endregion
    }
}
