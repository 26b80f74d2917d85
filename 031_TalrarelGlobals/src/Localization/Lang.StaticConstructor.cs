/*
 * Gives the static Lang class its built-in English UI strings, then overlays a translation chosen
 * at startup. The static constructor runs in three phases whose order matters. First it assigns
 * every field below a literal. Next it snapshots all fields listed by TranslationFields into
 * SavedOriginalValues and asks LangOperations for a language file path. It parses that file (or
 * null) into CurrentTranslation. Finally it writes each non-null translated value back onto the
 * field whose name equals the entry's Id. Because it is a static constructor, this happens once,
 * before the first use of any Lang member, so readers only see the post-overlay text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using System.Xml;
using System.Text;
using System.Xml.XPath;
using System.Xml.Linq;
using Microsoft.Win32;

namespace Talrarel.Globals.Localization
{
    public static partial class Lang
    {
        /// <summary>
        /// The runtime runs this once, before the first access to any static member of Lang from
        /// any of its partial parts. An exception that escapes it leaves the type unusable: every
        /// later access to Lang throws TypeInitializationException. So the English defaults, the
        /// snapshot and the overlay below must not fail on ordinary input.
        /// </summary>
        static Lang()
        {
            // Each assignment in this block is the English fallback that stays in place when a
            // translation has no usable value for it. The field name doubles as the key the
            // overlay loop matches on (Id == field.Name), so renaming a field detaches it from
            // existing language files and its English text shows again. Help popup texts put a
            // title line first, then "\n\n", then the body.
            HelpPopup_SoftwareSettings_GraphicalAndTabularDisplaySettings = "Graphical and Tabular Display Settings\n\nPressing this button returns all graphical and tabular display settings to their default values.  This includes the number of graphs and which variables are shown, plus which values are shown in the tabular data display.";
            // The default baud rate and the suggested lower rates are plain text here; nothing
            // ties them to a setting. The same default figure appears again in
            // WarningMessage_LowMaximumBaudRateWarning, so both strings have to be kept in step by
            // hand.
            HelpPopup_SoftwareSettings_MaximumBaudRate = "Maximum Baud Rate\n\nThis setting determines the maximum baud rate at which the software will communicate and download data from the IQ.  When connecting to the system, the software runs tests to determine the maximum effective baud rate that can be achieved.  In most cases, the maximum baud rate can be left at the default value of 460800, and the software will automatically determine the best baud rate to use.\n\nIf you are experiencing communication problems with the IQ, particularly when using a long cable (30 m/100 ft or more), you can try to set a lower maximum baud rate to see if this helps. In general, settings of 57600 / 38400 / 19200 may be good values to try.  Note that a lower maximum baud rate will significantly increase the time required to download data files.";
            // The folder this help text describes is labelled by Settings_IQFolder and prompted
            // for by Settings_SelectFolder and Settings_SpecifyFolder; each is a separate id and
            // is translated separately.
            HelpPopup_SoftwareSettings_IQDataFolder = "IQ Data Folder\n\nThe IQ software stores and accesses all downloaded data from a common data folder.  This setting specifies that data folder location and name.\n\nWithin this folder, the IQ software follows a specific structure for how files from different systems and sites are stored.  We recommend that you do not manually move any files into or within this folder, but instead allow the IQ software to automatically control the data file organization.";
            // The two option names quoted in the body match the
            // Enum_ProfileDataExport_GoodCellsOnly and Enum_ProfileDataExport_AllCells texts. If
            // one side is reworded or translated differently, the help no longer names the choices
            // the user sees.
            HelpPopup_SoftwareSettings_ProfileDataExport = "Profile Export Data\n\nThis option determines how much data is included when exporting profile data.\n\nGood Cells Only exports only data for those cells determined to be valid.  This is determined by the measured depth and the shape of the channel.\n\nAll Cells exports all profile data that was recorded.  Many of these cells may be past the surface or the walls of the channel and may not represent valid data.";
            // This text and the next one each describe the same clock comparison. The threshold it
            // mentions is the setting labelled by Settings_MaximumTimeDifference, whose label
            // gives the unit as seconds.
            HelpPopup_SoftwareSettings_VerifySystemClock = "Verify System Clock\n\nIf this option is selected, the software will automatically compare the system clock to the PC clock each time you connect to the system.  If the time difference between the two clocks is greater than the value specified by Maximum Time Difference, the software will notify the user of the difference in time and will allow them to reset the clock if desired.";
            // Nearly repeats the comparison sentence of the previous entry. Translators see the
            // two as independent ids, so a wording change has to be made in both.
            HelpPopup_SoftwareSettings_MaximumTimeDifference = "Maximum Time Difference\n\nIf Verify System Clock is set to Yes, the system clock is compared to the PC clock each time you connect to the system.  If the time difference between the two clocks is greater than the value specified by Maximum Time Difference, the software will notify the user of the difference in time and will allow them to reset the clock if desired.";
            // The quotation marks around "learn" are non-ASCII characters. Language files are read
            // as UTF-8 further down, so translations can carry such characters too.
            HelpPopup_SoftwareSettings_VerifySiteMemory = "Verify Site Memory\n\nThe IQ maintains a record of the flow conditions for the current measurement site.  This record  includes the total volume of water delivered and details about the vertical and horizontal distribution of velocity within the canal.  These parameters help the system perform the most accurate flow calculations possible.  When an instrument is first installed at a new site, it takes the system a short period of time (~5-30 minutes) to “learn” the conditions at the new site.\n\nIf the IQ is moved to a new site, or if the conditions at a given site change (perhaps due to cleaning of the channel, or a long time span when the canal is not used), the site memory should be reset to allow the system to quickly adapt to the new conditions.\n\nThis parameter enables/disables several features that attempt to automatically determine if the site memory should be reset.  If this parameter is enabled, the software will ask if you wish to reset the site memory if anything occurs that would suggest site memory might need to be reset.";
            // The default idle period is stated in the text. The matching label is
            // Settings_MaximumIdleTime, and ResetSiteMemory_DiffMessage reports the elapsed idle
            // days through its {0} placeholder.
            HelpPopup_SoftwareSettings_MaximumIdleTime = "Maximum Idle Time\n\nOne thing that may indicate the site memory needs to be reset is if the system has been idle for an extended period of time.  This parameter specifies what that period of time is; the default value is 30 days.\n\nIf the IQ has not collected data for a period of time greater than this value, the software will ask the user if they wish to reset the site memory.  If channel conditions have changed during that period, the user should reset the site memory.  If channel conditions have not changed significantly, the user should not reset the site memory.";
            // The one-day limit is stated only in this text. CalibratePressure_DiffMessage is the
            // prompt that reports the actual number of days through {0}.
            HelpPopup_SoftwareSettings_CheckPressureCalibration = "Check Pressure Calibration\n\nIf this option is selected, the software will automatically check the pressure sensor to be sure it has been reliably calibrated for changing atmospheric conditions.  If the pressure sensor has not been calibrated for more than 1 day, you will be prompted to perform the pressure sensor calibration.";
            // The length limit, the allowed characters and the timestamp pattern appear here as
            // prose only. The related validation messages (ValidationError_MaxLength,
            // ValidationError_NotValidString, ValidationError_FileNameCannotBeAReservedWord) carry
            // their own wording or a {0} limit. For example, if the maximum-length message is
            // formatted with 10, it reads "Maximum allowed length is 10.".
            HelpPopup_StandardSettings_FileName = "File Name\n\nThis determines the file name under which data is stored to the internal recorder. The user can select up to 10 letters or numbers; spaces or symbols are not allowed. The system automatically adds a date and time stamp to the file name, which avoids duplicate file names.\n\nFor example, if the user sets file name TEST, the data file names will look like TEST_YYYYMMDD_HHMMSS (for year, month, day, hour, minute, second).\n\nIf file name is left blank, the serial number of the system will be appended to the beginning of the file name.";
            // States a 32-character limit. Formatting ValidationError_MaxLength with 32 would
            // produce "Maximum allowed length is 32.", which matches this text.
            HelpPopup_StandardSettings_SiteName = "Site Name\n\nThis is normally a short description of installation site.  Up to 32 characters are allowed.\n\nIf a site name is provided, data files can be organized and viewed based upon the site name.";
            // Same 32-character limit as the site name. The label for this field is
            // SiteDetailsSection_Operatorname.
            HelpPopup_StandardSettings_OperatorName = "Operator Name\n\nThis is usually the name of the person configuring the IQ and setting up the site.  Up to 32 characters are allowed.\n\nIf an operator name is provided, data files can be organized and viewed based upon the operator name.";
            // The comment limit of 120 characters lives only in this sentence; the label is
            // SiteDetailsSection_Comments.
            HelpPopup_StandardSettings_Comments = "Comments\n\nUp to 120 characters are allowed. This is typically a short description of the details of the deployment.";
            // The 10-second floor here matches the threshold named in
            // WarningMessage_FastSamplingEnabled. The field label is Parameter_Sampledurationsec.
            HelpPopup_StandardSettings_SampleDuration = "Sample Duration (seconds)\n\nThis determines the period of time (in seconds) that the system averages data for each sample. Settings as short as 10 seconds are allowed; however, we do not recommend settings less than 30 seconds. We suggest using the largest value possible based on the required data output rate and power limiations.\n\nSettings of 60 to 900 seconds (1 to 15 minutes) are common.  Longer averaging times will reduce the amount of variability (noise) in flow data.";
            // The rule that the interval must be at least the duration is the same one reported by
            // ValidationError_IncorrectIntervalDurationSettings and
            // ValidationError_SampleDurationSampleInterval.
            HelpPopup_StandardSettings_SampleInterval = "Sample Interval (seconds)\n\nThis determines the period of time (in seconds) from the start of one sample to the start of the next; it must be greater than or equal to the sample duration. Setting this value greater than the sample duration will reduce total power consumption, as the system enters a low power state between samples.\n\nWhen interfacing with an external data logger using SDI-12, the data logger will control the exact timing between samples, and the setting of this sample interval is ignored. For proper recorder life calculations, sample interval should match the time between samples as programmed into the data logger.";
            // The three alignment modes described in the body correspond to the
            // Enum_AlignSampleToHour_* display texts further down. Those are separate ids, so
            // their wording is translated independently of this help.
            HelpPopup_StandardSettings_AlignSampleToHour = "Align Sample To Hour\n\nThis setting determines how the timing of data is related to the start of each hour.\n\nDo Not Align means that data collection is started immediately upon the user request, and is not specifically aligned to the start of each hour.\n\nSample Starts at the Top of the Hour means that the timing of samples is set so that a sample will start at the top of the next hour  (i.e. 9:00:00). Based on the sample interval and duration, it starts the first sample at the first time that ensures that a sample will start at the top of the next hour.\n\nSample Ends at the Top of the Hour means that the timing of samples is set so that a sample will end at the top of the next hour (i.e. 9:00:00).  Based on the sample interval and duration, it starts the first sample at the first time that ensures that a sample will end at the top of the next hour.";
            // The ppt unit used here matches the label Parameter_Watersalinityppt.
            HelpPopup_StandardSettings_WaterSalinity = "Water salinity\n\nUser input salinity is used to calculate sound speed, which is required for system operation. Salinity should be input with the best possible accuracy (ideally within 1 ppt) to ensure accurate sound speed data.\n\nMost freshwater can be considered 0 ppt. Typical values for sea water are 30-35 ppt.";
            // The allowed range of 1 to 1000 MB is stated only as text. The field label is
            // Parameter_MaxFileSize.
            HelpPopup_StandardSettings_MaxFileSize = "Maximum file size (MB)\n\nThis setting determines the maximum size of a recorded file in megabytes (MB).  When the current data file size reaches the specified limit, the instrument will close the current file and begin recording to a new file while maintaining the continuity of the sample numbers.  This setting is useful at remote sites to avoid recording large data files or if connection speeds are slow. Smaller files will download more quickly. The maximum file size in megabytes can be an integer value from 1 to 1000.  Download times are approximately 10 seconds per MB at the maximum baud rate and about 10 minutes per MB at the lowest baud rate.";
            // The value this help explains is labelled by StandardSettingsEditor_Daysremaining.
            // The footer shows the same quantity with FooterSection_DaysRemaining.
            HelpPopup_StandardSettings_RecorderDaysRemaining = "Recorder Days Remaining\n\nBased on current instrument settings and the amount of free space on the recorder, this displays how long the system can run before the recorder runs out of free space.\n\nWhen the recorder is full, data collection will continue and real time data (i.e. via an external data logger) will still be available, but data will no longer be stored to the instrument recorder. The system will give a warning if you restart data collection when the recorder is full.";
            // The file extension is quoted inside the sentence; a translation has to keep it
            // unchanged, because it names a real file type and not a word.
            HelpPopup_StandardSettings_RecordAdpFile = "Record Extended Diagnostics Data\n\nThis setting will create a separate file on the recorder with a file extension '.YDFF'.  The size of this file will grow very rapidly.  Recording one to two minutes of data with this option enabled is usually sufficient for troubleshooting.  This diagnostic data file is not viewable using this software.  Only technical support has the tools to view this file.";
            // The channel type names in the body correspond to the Enum_ChannelType_* texts,
            // except the "None" choice, which is not described. The limit of 200 survey points is
            // also the subject of Exceptions_IrregularPoints and
            // DeviceConfiguration_Maximumpoints.
            HelpPopup_ChannelShape_ChannelType = "Channel Type\n\nSeveral channel types are supported for flow calculations.\n\nIrregular Open Channel can be an open channel of any shape defined by up to 200 user supplied survey points.\n\nTrapezoidal Open Channel is a regularly shaped open channel defined by three paramters:  width at the bottom of the channel, width at the top of the channel, and channel depth.\n\nTrapezoidal Culvert is the same as Trapezoidal Open Channel, except that the channel is closed with a solid top.  The most common example of this is a rectangular culvert that might pass under a road or bridge.\n\nRound Pipe is a circular pipe defined by a diameter.\n\nElliptical Pipe is an oval shaped pipe defined by a height and a width.\n\nIrregular Pipe is any closed channel shape constructed with up to 200 user defined survey points.\n\nStage/Area Equation is a set of 1 or more user supplied equations that relates the measured stage to the cross sectional area.";
            // Left Bank and Right Bank match Enum_SurveyOrigin_LeftBank and
            // Enum_SurveyOrigin_RightBank.
            HelpPopup_ChannelShape_SurveyOrigin = "Survey Origin\n\nWhen providing channel survey data for an irregular open channel, this specifies the origin of the horizontal (Y) survey data.\n\nLeft Bank indicates that smaller Y values are towards the left side of the channel when looking downstream.\n\nRight Bank indicates that smaller Y values are towards the right side of the channel when looking downstream.";
            // This text and the next one are identical. Because lookup is by field name, a
            // translation must supply both ids; supplying only one leaves the other in English.
            HelpPopup_ChannelShape_InstrumentY = "Instrument Y/Z\n\nThis specifies the location of the instrument within the channel. Y is the horizontal location across the width of the channel and Z is the vertical location.\n\nThe instrument location is always specified as the top of the instrument's vertical beam.\n\nFor an irregular open channel, instrument location is given relative to the same Y/Z origin as all other survey data.\n\nFor a trapezoidal open channel or a trapezoidal culvert, the bottom center of the channel is defined as the origin (Y=0, Z=0).  If the IQ is installed at the origin (channel bottom center), then Instrument Y=0 and Instrument Z=0.029 m (0.094 ft) which is the distance from the bottom of the channel to the top of the vertical beam.  For all trapezoidal channels, Y values are negative moving toward the left bank and Y values are positive moving toward the right bank (when looking downstream).";
            // Duplicate of HelpPopup_ChannelShape_InstrumentY, kept as its own id so each field
            // can show its own popup.
            HelpPopup_ChannelShape_InstrumentZ = "Instrument Y/Z\n\nThis specifies the location of the instrument within the channel. Y is the horizontal location across the width of the channel and Z is the vertical location.\n\nThe instrument location is always specified as the top of the instrument's vertical beam.\n\nFor an irregular open channel, instrument location is given relative to the same Y/Z origin as all other survey data.\n\nFor a trapezoidal open channel or a trapezoidal culvert, the bottom center of the channel is defined as the origin (Y=0, Z=0).  If the IQ is installed at the origin (channel bottom center), then Instrument Y=0 and Instrument Z=0.029 m (0.094 ft) which is the distance from the bottom of the channel to the top of the vertical beam.  For all trapezoidal channels, Y values are negative moving toward the left bank and Y values are positive moving toward the right bank (when looking downstream).";
            // Stage is described as water depth plus Instrument Z. The stage/area help and the
            // Enum_ChannelType_Stageareaequation choice refer to this same stage value.
            HelpPopup_ChannelShape_InstrumentZStageAreaEquation = "Instrument Z\n\nThis specifies the height of the instrument within the channel.  Instrument height is always specified as the top of the instrument's vertical beam.\n\nThe IQ measures water depth above the vertical beam; Stage is computed as this water depth plus Instrument Z.  This computed Stage value is used in the Stage/Area equation(s). ";
            // The 3-to-200 point range for open channels differs from the 3-to-100 location range
            // given for irregular pipes in the next entry. DeviceConfiguration_Maximumpoints takes
            // its limit through {0} rather than baking it into the text.
            HelpPopup_ChannelShape_SurveyData = "Survey Data\n\nAn irregular open channel must be defined by user supplied survey points. A minimum of 3 and a maximum of 200 survey points are allowed.\n\nY is the horizontal location across the width of the channel and Z is the vertical location.\n\nThe setting of survey origin determines whether lower Y values are near the left or right bank of the channel (when looking downstream).";
            // Each pipe survey location has three values, matching the CsvImportWizard_Width_Y,
            // CsvImportWizard_Height_Bottom_Z and CsvImportWizard_Height_Top_Z column names used
            // for import.
            HelpPopup_ChannelShape_SurveyDataPipe = "Survey Data\n\nAn irregular pipe must be defined by user supplied survey points. A minimum of 3 and a maximum of 100 survey locations are allowed.  Each survey location has 3 values:  Y, Z bottom, and Z top.\n\nY is the horizontal location across the width of the pipe, Z bottom is the vertical height at the bottom of the pipe, and Z top is the vertical height at the top of the pipe.\n\nThe setting of survey origin determines whether lower Y values are near the left or right side of the pipe (when looking downstream).";
            // The trapezoid dimension help texts that follow each explain one field of the
            // ChannelShapeSection_* labels of the same name.
            HelpPopup_ChannelShape_ChannelDepth = "Channel Depth\n\nThis defines the vertical depth of a trapezoidal channel (in units of m, ft, etc) from the bottom to the top of the channel bank.";
            HelpPopup_ChannelShape_BottomWidth = "Bottom Width\n\nThis defines the width of a trapezoidal channel (in units of m, ft, etc) at the channel bottom.";
            HelpPopup_ChannelShape_TopWidth = "Top Width\n\nThis defines the width of a trapezoidal channel (in units of m, ft, etc) at the top of the channel bank.";
            // The pipe dimension help texts pair with ChannelShapeSection_Pipediameter,
            // ChannelShapeSection_Pipeheight and ChannelShapeSection_Pipewidth.
            HelpPopup_ChannelShape_PipeDiameter = "Pipe Diameter\n\nThe inside diameter of a round pipe (in units of m, ft, etc).";
            HelpPopup_ChannelShape_PipeHeight = "Pipe Height\n\nThe inside height of an elliptical pipe, as measured in the middle of the pipe.";
            HelpPopup_ChannelShape_PipeWidth = "Pipe Width\n\nThe inside width of an elliptical pipe, as measured in the middle of the pipe.";
            // The two formats named here are the Enum_AreaEquationType_Quadratic and
            // Enum_AreaEquationType_Power texts. The min/max stage requirement is what
            // ValidationError_MinMaxStage and DeviceConfiguration_Mixmaxstagesnotvalid report.
            HelpPopup_ChannelShape_StageAreaEquation = "Stage/Area Equation\n\nA set of 1 or more equations defining the mathematical relationship between stage and area. Two equation formats, Quadratic and Power, are supported. Min and max stage values must be defined for each equation.";
            // The two orientations match Enum_IqOrientation_UpLooking and
            // Enum_IqOrientation_DownLooking. CalibratePressure_ErrorDownLooking refers to the
            // down-looking case.
            HelpPopup_ChannelShape_IqOrientation = "IQ Orientation\n\nIn a closed conduit, the IQ can either be installed on the bottom looking up, or on the top looking down. Naturally, installation on the top will only work if the channel is always completely full. This settings tells the IQ how it is installed, and is critical to accurate data collection and analysis. The location/orientation of the instrument will be shown accordingly, so check carefully to be sure you have the correct setting.";
            // The two configuration modes correspond to the Enum_IqVelocityCells_* texts.
            HelpPopup_ChannelShape_IqVelocityCells = "IQ Velocity Cells\n\nThe velocity cell measurements can be automatically configured using SmartPulse or manually configured.";
            // The center and skew settings come as three parallel pairs (count, blanking distance,
            // cell size). The skew texts reuse the center wording with "skew" swapped in, but each
            // is a separate id.
            HelpPopup_ChannelShape_NumberOfCells = "Number of cells (center)\n\nThis setting defines how many center beam velocity cells are recorded. There can be up to 128 cells. ";
            HelpPopup_ChannelShape_BlankingDistance = "Blanking distance (center)\n\nThe center beam blanking distance is the distance between the transducer and the first velocity cell.  No velocity data is recorded within the blanking distance.";
            HelpPopup_ChannelShape_CellSize = "Cell size (center)\n\nThis is the size of the center beam velocity cells.  When defining the cell size it is important to understand that smaller cells are not necessarily better.  The standard deviation of velocity samples will typically increase as the cell size decreases.  Acoustic velocity measurements are improved by averaging over time and distance.  You may want to consider increasing the sample duration if you require smaller cell sizes.";
            // Skew counterpart of the center cell count; the 128-cell limit is repeated as text in
            // both entries.
            HelpPopup_ChannelShape_NumberOfCellsSkew = "Number of cells (skew)\n\nThis setting defines how many skew beam velocity cells are recorded. There can be up to 128 cells. ";
            HelpPopup_ChannelShape_BlankingDistanceSkew = "Blanking distance (skew)\n\nThe skew beam blanking distance is the distance between the transducer and the first velocity cell.  No velocity data is recorded within the blanking distance.";
            HelpPopup_ChannelShape_CellSizeSkew = "Cell size (skew)\n\nThis is the size of the skew beam velocity cells.  When defining the cell size it is important to understand that smaller cells are not necessarily better.  The standard deviation of velocity samples will typically increase as the cell size decreases.  Acoustic velocity measurements are improved by averaging over time and distance.  You may want to consider increasing the sample duration if you require smaller cell sizes.";
            // Continuous, Initialize and Reset here match the Enum_FlowInitializeVolume_* texts.
            // The Initial Volume Value mentioned is explained by the next entry.
            HelpPopup_FlowSettings_InitializeVolume = "Initialize Volume\n\nThis setting determines the starting value for total volume calculations each time data collection is started.\n\nContinuous: this is the default setting. With this setting, volume continues to accumulate from the last measured value when data collection is stopped and re-started; this includes an estimate of the volume of water for the period that was not measured.\n\nInitalize: with this setting, the user provides an initial volume amount (the Initial Volume Value) and the instrument accumulates volume from that point. After starting data collection, the instrument automatically switches to the Continuous setting, so that volume will continue to accumulate whenever data collection is stopped and started.\n\nWhen installing the instrument at a new site, the system would typically be set for Initialize with an Initial Volume Value of 0, so that the accumulated volume represents only data from the new site.\n\nReset: with this setting, the volume value starts at 0 each time data collection is stopped and re-started.";
            HelpPopup_FlowSettings_InitialVolumeValue = "Initial Volume Value\n\nWhen using the Initialize setting above, this specifies the starting value for total volume calculations. The units match the total volume output units setting.";
            // The three thresholds (flow, velocity, stage) each come as a pair: a "Use" help and a
            // value help. The example numbers in each body are illustrative text only.
            HelpPopup_FlowSettings_UseFlowThreshold = "Use Flow Threshold\n\nWhen this option is selected, flow rate and total volume data are only accumulated when the magnitude of the measured flow rate exceeds the flow threshold below. For example, if Use Flow Threshold is enabled and a flow threshold of 2.0 cubic meters per second has been set, we only calculate flow rate and total volume if the flow is greater than 2.0 cubic meters per second. ";
            HelpPopup_FlowSettings_FlowThreshold = "Flow Threshold\n\nThis specifies the minimum flow rate threshold used when Use Flow Threshold has been selected.";
            HelpPopup_FlowSettings_UseVelocityThreshold = "Use Velocity Threshold\n\nWhen this option is selected, flow rate and total volume data are only accumulated when the magnitude of the mean velocity exceeds the velocity threshold below. For example, if Use Velocity Threshold is enabled and a velocity threshold of 0.5 m/s has been set, we only calculate flow rate and total volume if the velocity is greater than 0.5 m/s. ";
            HelpPopup_FlowSettings_VelocityThreshold = "Velocity Threshold\n\nThis specifies the minimum velocity threshold used when Use Velocity Threshold has been selected.";
            // Stage threshold pair; the same structure as the flow and velocity threshold pairs
            // above.
            HelpPopup_FlowSettings_UseStageThreshold = "Use Stage Threshold\n\nWhen this option is selected, flow rate and total volume data are only accumulated when the measured stage exceeds the stage threshold below. For example, if Use Stage Threshold is enabled and a stage threshold of 3.5 m has been set, we only calculate flow rate and total volume if the stage is greater than 3.5 m. ";
            HelpPopup_FlowSettings_StageThreshold = "Stage Threshold\n\nThis specifies the minimum stage threshold used when Use Stage Threshold has been selected.";
            // This text and the next are two variants of the same help. The second is this one
            // without the Index paragraph, and nothing in this constructor picks between them.
            HelpPopup_FlowSettings_EquationType = "Mean-Velocity Calculation Method\n\nThis parameter is required for internal flow calculations in the system.  This parameter defines the relationship between velocity as measured by the system and mean velocity in the channel.\n\nTheoretical: A power law based theory, using the location of the measured velocity data within the overall channel geometry, is used to determine the relationship between measured velocity and mean channel velocity.  See the instrument manual for additional details.\n\nIndex: An empirically determined, user-supplied index relationship can be used to relate system velocity to mean velocity in the channel. This requires three index coefficients to define the relationship between measured and mean velocity.\n\nTheoretical (Center Beams Only):  This method is identical to the Theoretical method except that only the center beam data is used to compute flow.  This method can provide improved flow measurements in very narrow channels or if a complex upstream channel geometry is disturbing the flow.";
            // Variant without the Index method; the method names it uses match
            // Enum_MeanVelocityEquationType_Theoretical and
            // Enum_MeanVelocityEquationType_Theoretical_No_Skew.
            HelpPopup_FlowSettings_EquationTypeIqStd = "Mean-Velocity Calculation Method\n\nThis parameter is required for internal flow calculations in the system.  This parameter defines the relationship between velocity as measured by the system and mean velocity in the channel.\n\nTheoretical: A power law based theory, using the location of the measured velocity data within the overall channel geometry, is used to determine the relationship between measured velocity and mean channel velocity.  See the instrument manual for additional details.\n\nTheoretical (Center Beams Only):  This method is identical to the Theoretical method except that only the center beam data is used to compute flow.  This method can provide improved flow measurements in very narrow channels or if a complex upstream channel geometry is disturbing the flow.";
            HelpPopup_FlowSettings_ReverseFlow = "Reverse Flow\n\nSelect this option to reverse the sign (+/-) on measured velocities and the direction of flow. This option should be selected when the front of the instrument is looking downstream.";
            HelpPopup_FlowSettings_VelocityFilter = "Velocity Filter\n\nSelect this option to use intelligent velocity filtering to remove poor quality velocity and flow data.  This option is recommended in areas of turbulent flow.";
            // The on/off help and the sample-count help form a pair, mirrored by the
            // FlowSettingsSection_UseResetFlowSample and FlowSettingsSection_ResetFlowSample
            // labels.
            HelpPopup_FlowSettings_UseFlowResetSample = "Use Reset Flow Volume\n\nWhen this option is selected, flow volume totals will be reset to zero after the specified number of samples.";
            // The worked figure in the text, resetting after every 10 samples, means samples 10,
            // 20, 30 and so on end a volume period.
            HelpPopup_FlowSettings_FlowResetSample = "Reset Flow Volume\n\nThis specifies the number of samples to collect before resetting the accumulated flow volumes. Total Flow, Positive Flow, and Negative Flow will be zeroed after this number of samples.  For example, if this value is 10, the volumes will reset to zero after every 10 samples.";
            // The unit help texts that follow each explain one category whose choices are the
            // Units_* entries, for example Units_Length_* for depth.
            HelpPopup_RealTimeData_Depth = "Depth\n\nThis specifies the units used for any length or distance variable, including water depth and channel dimensions.";
            HelpPopup_RealTimeData_Velocity = "Velocity\n\nThis specifies the units used for water velocity.";
            HelpPopup_RealTimeData_Flow = "Flow\n\nThis specifies the units used for the computed flow rate value.";
            HelpPopup_RealTimeData_Volume = "Volume\n\nThis specifies the units used for the computed total water volume.";
            HelpPopup_RealTimeData_Temperature = "Temperature\n\nThis specifies the units used for water temperature.";
            HelpPopup_RealTimeData_SoundSpeed = "Sound Speed\n\nThis specifies the units used for the speed of sound in water.";
            HelpPopup_RealTimeData_Pressure = "Pressure\n\nThis specifies the units used for the measured water pressure.";
            HelpPopup_RealTimeData_Area = "Area\n\nThis specifies the units used for the calculated cross sectional area of the channel.";
            // The XYZ and BEAM choices mentioned here are the Enum_IqCoordinateSystem_Xyz and
            // Enum_IqCoordinateSystem_Beam texts.
            HelpPopup_RealTimeData_CoordinateSystem = "Output Coordinate System\n\nThis setting only applies to the real time ASCII and SDI-12 output for the IQ Plus and IQ Pipe.  The velocities will be output in the selected coordinate system (XYZ or BEAM).";
            // Each output type described here corresponds to one Enum_RealTimeOutputType_* text.
            // The serial parameters quoted for ASCII output are fixed prose.
            HelpPopup_RealTimeData_OutputType = "Output Type\n\nThe IQ supports a number of different methods of real time data output for integration with an external data logger.\n\nTalteVan Binary is a proprietary communications protocol used by the IQ Software and the system. This is the default setting for viewing live data in the software.\n\nASCII output (RS232) outputs data over the IQ RS232 serial port (9600 baud,  8 data bits, 1 stop bit, no parity) using standard ASCII characters.\n\nAnalog output (4-20 mA) configures the system to control up to 4 analog signals generated by the IQ Flow Display (when the display is equipped with the analog output option).  Each analog signal (4-20 mA) is proportional to a single IQ data variable.\n\nSDI-12 configures the system to interface to an SDI-12 data logger.\n\nModbus configures the system to act as a Modbus slave device over the IQ RS232 serial port.";
            // The analog variable and min/max helps belong to the per-channel grid labelled by
            // RealTimeOutputEditor_Datavariable, RealTimeOutputEditor_Minvalue and
            // RealTimeOutputEditor_Maxvalue.
            HelpPopup_RealTimeData_AnalogDataVariable = "Analog Data Variable\n\nEach external analog output device generates a signal proportional to an IQ data value; this specifies what data value is used for each converter.";
            // This text and the next are identical, so both ids need their own translation entry.
            HelpPopup_RealTimeData_AnalogMinValue = "Analog Min and Max Value\n\nThe min and max values are used to specify the range of values covered by the analog signal.\n\nFor 4-20 mA converters, the min value will generate an output of 4 mA while the max value will generate an output of 20 mA.";
            HelpPopup_RealTimeData_AnalogMaxValue = "Analog Min and Max Value\n\nThe min and max values are used to specify the range of values covered by the analog signal.\n\nFor 4-20 mA converters, the min value will generate an output of 4 mA while the max value will generate an output of 20 mA.";
            // The address range 1 to 247 is stated only in this help text.
            HelpPopup_RealTimeData_ModbusAddress = "Modbus Address\n\nEach instrument in a Modbus data collection network must have a unique address from 1 to 247.";
            // The default and supported baud range are prose only. The parity and float-format
            // helps that follow name the Enum_ModbusParity_* and Enum_ModbusFloatFormat_* choices.
            HelpPopup_RealTimeData_ModbusBaudRate = "Modbus Baud Rate\n\nThis specifies the baud rate for serial communication used when collecting data in a Modbus data collection network.  The default value for Modbus is 19200; values from 300 to 115200 are supported.  For longer cable runs (greater than 15 m / 50 feet), be sure to use a low enough baud rate for reliable communications.";
            HelpPopup_RealTimeData_ModbusParity = "Modbus Parity\n\nThis specifies the parity for serial communication used when collecting data in a Modbus data collection network.  The default setting is EVEN; settings of EVEN, ODD and NONE are supported.";
            HelpPopup_RealTimeData_ModbusOutputFormat = "Modbus Output Format\n\nAll Modbus data are output as floating point numbers; this setting determines how the data inside the floating point number are formatted.\n\nIEEE Standard Floating Point uses a format specified by the IEEE standard; this is the default setting for most Modbus data collection platforms.\n\nInverse Floating Point uses an alternative format that is needed for some Modbus system configurations.";
            // The allowed characters give 10 digits plus 26 lower-case plus 26 upper-case letters,
            // so 62 distinct addresses.
            HelpPopup_RealTimeData_Sdi12Address = "SDI-12 Address\n\nEach instrument in a SDI-12 data collection network must have a unique address.  Address values from 0 to 9, lower case a to z, and upper case A to Z are allowed.";
            // The three format names match Enum_Sdi12OutputFormat_Default, _Profile and _Profile2.
            // The cell counts for the second profile format add up to 8 + 9 + 8 = 25 cells.
            HelpPopup_RealTimeData_Sdi12OutputFormat = "SDI-12 Output Format\n\n IQ Plus and IQ Pipe systems with firmware versions 2.3 and higher are capable of outputting SDI-12 data in different formats. These formats are described in the User's Manual. The Default output format includes many of the measured parameters.  The Profile output format includes both parameters and profile data.  The Profile 2 output format can be used with firmware 3.101 and higher.  The Profile 2 output includes the first 8 cells, the middle 9 cells, and the top 8 cells of the velocity profile along with some diagnostic data.";
            // Unlike the other HelpPopup entries, this one has no title line and no "\n\n"
            // separator; it reads as a standalone warning.
            HelpPopup_RealTimeData_Sdi12Profile2WarningMessage = "The SDI-12 Profile 2 output format can only be used with firmware version 3.011 and higher.  Please select another option or upgrade the firmware to enable this feature.";
            // Explains the checkbox labelled by RecalculateFlow_UseSiteMemory.
            HelpPopup_RecalculateFlow_UseSiteMemory = "Use Site Memory\n\nIf this box is checked, the site memory stored at the start of each data file will be used for flow calculations.  If not checked, flow calculations will be done without any preliminary knowledge of the flow conditions in the channel.\n\nIf the IQ was moved to this channel immediately prior to this data file, this box should not be checked.\n\nIf the IQ was collecting data in this channel prior to this data file, and there were no significant changes in flow conditions prior to this data file, the box should remain checked.";
            // The two clock helps describe the SetClockEditor_SystemDateTime and
            // SetClockEditor_ReferenceDateTime fields.
            HelpPopup_SetSystemClock_SystemDateTime = "System Date and Time\n\nThis is the reading of the IQ clock at the time this dialog was opened.";
            HelpPopup_SetSystemClock_ReferenceDateTime = "Reference Date and Time\n\nThis is initially set to the PC clock reading at the time the dialog was opened.  If you un-select Use PC Time, you can manually enter a date and time to be sent to the IQ clock.";
            // The sample-number helps and the date-time helps form two min/max pairs. The two
            // date-time texts are identical, each under its own id.
            HelpPopup_DataStatistics_MinSampleNumber = "Data Statistics: Min Sample Number\n\nKey statistical values can be calculated for a range of IQ data.  Min sample number represents the first sample number to be used in this range of data.";
            HelpPopup_DataStatistics_MaxSampleNumber = "Data Statistics: Max Sample Number\n\nKey statistical values can be calculated for a range of IQ data.  Max sample number represents the last sample number to be used in this range of data.";
            // Same text as HelpPopup_DataStatistics_MaxDateTime; the range is explained as after
            // Min and before Max.
            HelpPopup_DataStatistics_MinDateTime = "Data Statistics: Min Date Time\n\nKey statistical values can be calculated for a range of IQ data.  All samples after the Min Date Time and before the Max Date Time will be used for these calculations.";
            HelpPopup_DataStatistics_MaxDateTime = "Data Statistics: Max Date Time\n\nKey statistical values can be calculated for a range of IQ data.  All samples after the Min Date Time and before the Max Date Time will be used for these calculations.";
            // The supply range 7 to 15 VDC is prose only. RecoverInstrument_CheckPowerMessage
            // separately asks for at least 10 volts.
            HelpPopup_EstimatedBatteryLife_BatteryVoltage = "Battery Voltage\n\nThis is the nominal voltage of the battery that will be used to power the IQ during data collection.  The IQ operates from a supply voltage between 7-15 VDC.\n\nIf the supply is less the 7 V, the IQ will not operate reliably.  A supply of greater than 15 V may result in damage to the IQ electronics.";
            HelpPopup_EstimatedBatteryLife_BatteryCapacity = "Battery capacity\n\nThis is the expected capacity, in amp-hours, of the battery that will be used to power the IQ during data collection.\n\nBattery life calculations assume the battery has a full charge.  If the battery has not been fully charged, the battery life will be reduced.";
            // Explains the result shown under EstimateBatteryLife_Days.
            HelpPopup_EstimatedBatteryLife_EstimatedBatteryLife = "Estimated battery life\n\nBattery life is calculated based on the user supplied battery voltage and capacity, and the conditions at the site.  This value is an estimate only, and actual results may vary.\n\nA number of factors, including the level of charge in the battery and cold weather, may significantly decrease battery life below the expected values shown here. Battery life will also be affected by the presence of a flow display; if a display is currently installed, this is taken into account in the battery life calculations.";
            // The ModifySystemConfigurationSettings help texts that follow pair with the
            // ModifySystemConfigurationSettings_* labels further down. The first several have no
            // title line; the later ones use the title-plus-"\n\n" form.
            HelpPopup_ModifySystemConfigurationSettings_VBpercentGood = "A vertical beam depth measurement is valid if the percentage of good pings exceeds this limit.";
            HelpPopup_ModifySystemConfigurationSettings_MaximumTiltWarning = "A tilt warning code will be issued when the pitch or roll of the system exceeds this value.";
            HelpPopup_ModifySystemConfigurationSettings_MaximumTiltChangeWarning = "A tilt change warning code will be issued if the pitch or roll of the system changes by this much at any time during a deployment.";
            HelpPopup_ModifySystemConfigurationSettings_MaximumTemperatureWarning = "A temperature warning code will be issued if the measured temperature exceeds this value.";
            HelpPopup_ModifySystemConfigurationSettings_MinimumTemperatureWarning = "A temperature warning code will be issued if the measured temperature is below this value.";
            HelpPopup_ModifySystemConfigurationSettings_MaximumSnrDifferenceWarning = "A beam burial warning code will be issued if the difference between beam SNRs is more than this value.";
            // The id is spelled HelpPopup_ModifySystemCongigurationSettings_WaterDetectionMethod.
            // Lookups and translation files must use that exact spelling, because the overlay
            // matches names character for character.
            HelpPopup_ModifySystemCongigurationSettings_WaterDetectionMethod = "The default setting is zero (0).";
            HelpPopup_ModifySystemConfigurationSettings_WaterDetectionSnr = "The default setting is 120 dB.";
            // The hour and minute limits described here correspond to the MaxHoursNoPressureAdjust
            // and MaxMinutesContinuousVolumeIsValid labels.
            HelpPopup_ModifySystemConfigurationSettings_MaxHoursNoPressureAdjust = "After this many hours, a warning code will be issued when using pressure for depth.";
            HelpPopup_ModifySystemConfigurationSettings_MaxMinutesContinuousVolumeIsValid = "After this many minutes, the continuous volume totals will be reset to zero when starting a new file. If a new file is started within this time frame, the volume totals will carry over from one file to the next including an estimate of volumes computed while the system was off.";
            // Value 1 records profiles every sample, N every N samples, and 0 never. With 100, a
            // 1000-sample file would carry profile data for 10 samples, too few for the
            // recalculation that WarningMessage_RecordOneProfileData (with its {0} for the
            // setting) refuses.
            HelpPopup_ModifySystemConfigurationSettings_RecordMultiCellData = "Record Multi Cell Data\n\nThis setting determines the interval at which detailed velocity and SNR profile data is recorded. A value of 1 indicates profile data is recorded with each sample. A value of N indicates profile data is recorded with every N samples (i.e. every 100 samples). A value of 0 indicates profile data is not recorded.\n\nIn order to recalculate flow for recorded data, the IQ software needs to have profile data for every sample. To have the option to recalculate flow, this parameter must be set to a value of 1.\n\nThe recording of profile data has a significant impact on file size and recorder life. This impact should be considered when setting this parameter";
            // The temperature and sound-speed helps describe two modes each. These match
            // Enum_IqTemperatureMode_* and Enum_IqSoundSpeedMode_*, and the fixed sound-speed mode
            // overrides the temperature settings.
            HelpPopup_ModifySystemConfigurationSettings_WaterTemperatureMode = "Temperature mode\n\nThe water temperature mode determines if the temperature is measured or if it is set to a constant value.  For most applications, the temperature mode should be MEASURED.  You can use the USER setting if there is a problem with the temperature sensor or if a fixed temperature value is required.";
            HelpPopup_ModifySystemConfigurationSettings_UserTemperature = "User Temperature\n\nThe User Temperature is applied in place of the real time sound speed computation when the Temperature Mode setting is USER.  This will result in a constant sound speed value based on the this temperature and the salinity setting. This setting should only be used when there is a temperature sensor failure or if a constant temperature and sound speed are required.";
            HelpPopup_ModifySystemConfigurationSettings_WaterSoundSpeedMode = "Sound speed mode\n\nThe sound speed mode determines if the sound speed is computed in real time using the measured temperature and salinity setting or if a constant sound speed is used.  For most applications, the sound speed mode should be COMPUTED.  You can use the FIXED setting if there is a problem with the temperature sensor or if a fixed sound speed is required.  If the FIXED setting is used, this will override the temperature mode setting.";
            // Rounding to the nearest integer means, for example, an entered 1481.6 would be
            // applied as 1482.
            HelpPopup_ModifySystemConfigurationSettings_UserSoundSpeed = "Fixed Sound Speed\n\nThe Fixed Sound Speed value is applied in place of the real time sound speed computation when the Sound Speed Mode setting is FIXED.  If the Sound Speed Mode is FIXED, this will override the temperature mode, user temperature, and salinity settings.  This will result in a constant sound speed value for all measurments. This setting should only be used when there is a temperature sensor failure or a constant sound speed is required. The FIXED sound speed will be rounded to the nearest integer.";
            HelpPopup_ModifySystemConfigurationSettings_UseIceDetection = "Ice Detection\n\nThis feature is currently under development and may not give accurate ice detection results.  Ice detection scores greater than 100 indicate the possibility of surface ice.";
            HelpPopup_ModifySystemConfigurationSettings_DisableRecorder = "Disable Recorder\n\nThis setting disables the system recorder.  If the recorder is disabled, no data will be recorded during data collection.  Real-time data (TalteVan Binary, ASCII, Analog, SDI-12) will be reported, but none of the data will be recorded.";
            HelpPopup_ModifySystemConfigurationSettings_DisableSkewBeams = "Disable Skew Beams\n\nThis setting disables the skew beams (beams 3 and 4).  If the skew beams are disabled, no velocity data will be recorded from these beams during data collection.";
            // The default of 40 and "zero disables" are prose only; the label is
            // ModifySytemConfigurationSettings_CorrelationFilterThreshold.
            HelpPopup_ModifySystemConfigurationSettings_CorrelationFilterThreshold = "Velocity Correlation Threshold\n\nThis setting controls the velocity profile filtering.  The default value is 40, lower values decrease the level of filtering and zero disables the filter.";
            // Common_ entries are short shared captions and button texts. The overlay translates
            // each once for every screen that reads the same field.
            Common_Ok = "OK";
            Common_Close = "Close";
            Common_Cancel = "Cancel";
            Common_Save = "Save";
            Common_Start = "Start";
            Common_Stop = "Stop";
            Common_Yes = "Yes";
            Common_No = "No";
            Common_Default = "Default";
            Common_Unknown = "Unknown";
            // Shown where a value is unavailable; Common_Unknown and Common_NotSpecified are
            // separate, so each case can be translated differently.
            Common_NotAvailable = "N/a";
            Common_NoNewData = "no new files";
            Common_RibbonTab_Home = "Home";
            // Singular and plural forms are separate ids, here and in the time-unit pairs below. A
            // translation supplies both forms, and choosing between them by count is left to
            // callers.
            Common_File = "new file";
            Common_Files = "new files";
            Common_NotSpecified = "(not specified)";
            Common_Language = "Language";
            Common_EnterPassword = "Enter password";
            Common_IncorrectNumberFormat = "Incorrect number format.";
            // Holds the support contact text. ModifySystemConfigurationSettings_Warning appends
            // this string by concatenation further down, copying this English value at that
            // moment.
            Common_ContactTechSupport = "Please contact TalteVan Technical Support for further assistance: +1-555-0100 or support@vendor.example";
            Common_Error = "Error";
            Common_Warning = "Warning";
            Common_FixValidationErrors = "Please fix all validation errors first.";
            Common_NotAValidDate = "Not a valid date.";
            Common_ErrorReadingFile = "Error reading file";
            Common_FormatRecorder = "Format Recorder";
            Common_NoSamples = "No samples";
            Common_Help = "Help";
            Common_Status_FinishedSuccessfully = "Finished successfully";
            Common_Status_PleaseWait = "Please wait...";
            Common_Change = "Change";
            Common_Connect = "Connect";
            // Auto Detect and Manual are the two connection modes under Common_Connect.
            Common_ConnectAutoDetect = "Auto Detect";
            Common_ConnectManual = "Manual";
            Common_Disconnect = "Disconnect";
            // The file-type names that follow name kinds of files the program opens or saves.
            Common_BeamCheckFile = "BeamCheck file";
            Common_SystemConfigurationFile = "System configuration file";
            Common_GeoFile = "Geo file";
            Common_CsvFile = "Csv file";
            Common_IqConfigurationFile = "IQ configuration file";
            Common_IqFirmwareFile = "IQ firmware file";
            Common_IqDataFile = "IQ data file";
            Common_FlowDisplayFirmwareFile = "Flow Display firmware file";
            Common_Units = "Units";
            Common_CancelMessage = "Are you sure you want to cancel?";
            Common_Refresh = "Refresh";
            Common_Name = "Name";
            // The three model names are product captions and usually stay the same in every
            // language.
            Common_IQPlus = "IQ Plus";
            Common_IQStd = "IQ Std";
            Common_IQPipe = "IQ Pipe";
            Common_Blank = "(blank)";
            // Beam captions are numbered 1 through 5 as separate ids rather than one formatted
            // string.
            Common_Beam1 = "Beam 1";
            Common_Beam2 = "Beam 2";
            Common_Beam3 = "Beam 3";
            Common_Beam4 = "Beam 4";
            Common_Beam5 = "Beam 5";
            Common_CalibratePressure = "Calibrate Pressure";
            Common_PressureCalibration = "Pressure Calibration";
            Common_AllFiles = "All files";
            Common_Export = "Export";
            // Contains a {0} placeholder for the exported file. A translation that drops it loses
            // the name, and one that adds {1} makes string.Format throw FormatException when only
            // one argument is given.
            Common_Export_Success = "Successfully exported file: {0}";
            Common_Print = "Print";
            // The three ribbon placement captions form one group of menu choices.
            Common_ShowAboveTheRibbon = "Show Above the Ribbon";
            Common_ShowBelowTheRibbon = "Show Below the Ribbon";
            Common_MinimizeTheRibbon = "Minimize the Ribbon";
            Common_OpenDatabase = "Open database";
            Common_SelectedFiles = "Selected files";
            Common_AddFiles = "Add files";
            Common_ClearFiles = "Clear files";
            // "from" is a bare fragment with no placeholder, so its position in any sentence is
            // fixed by whoever joins it.
            Common_VersionFrom = "from";
            // Time unit words come in singular/plural pairs for day, hour, minute and second.
            Common_Day = "day";
            Common_Days = "days";
            Common_Hour = "hour";
            Common_Hours = "hours";
            Common_Minute = "minute";
            Common_Minutes = "minutes";
            Common_Second = "second";
            Common_Seconds = "seconds";
            // Main_ entries belong to the application shell: quit, restart notice, service-mode
            // status and COM-port status lines.
            About_Title = "About";
            Main_Quit = "Quit";
            Main_Message_TheApplicationWillNowRestart = "The application will now restart to apply your changes.";
            Main_Status_ServiceModeIsOn = "'Service Mode' is ON";
            Main_Status_ServiceModeIsOff = "'Service Mode' is now OFF.";
            // The COM-port status lines differ by case: none available, none found for connection,
            // and none found for a reset.
            Main_Status_NoComPortAvailable = "No COM port available";
            Main_Status_NoComPortsFound = "No COM ports found, please enter COM port number for connection";
            Main_Status_NoComPorstFoundReset = "No COM ports found for reset, please enter COM port number";
            Main_Status_Unableopenport = "Unable to open the port";
            Main_Status_ResetSystemSuccess = "Reset the system successfully.";
            // The language file entries label the import and translator actions.
            // Main_Language_LanguageFileExists warns that an import replaces a custom file of the
            // same name.
            Main_LanguageFile = "Language file";
            Main_ImportLanguageFile = "Import language file";
            Main_RunTranslator = "Run translator";
            Main_Language_LanguageFileExists = "A custom language file with this name already exists and will be replaced with the imported file. Continue?";
            Main_Language_ErrorImportingLanguageFile = "Error importing language file.";
            Main_Maintenance = "Maintenance";
            // The three manual names label help documents; WarningMessage_ErrorDisplayingHelpFile
            // is the message for when opening one fails.
            Main_IQUserManual = "IQ User's Manual";
            Main_IQTechnicalManual = "IQ Technical Manual";
            Main_IQSoftwareReleaseNotes = "IQ Software Release Notes";
            Main_OpenBeamCheckFile = "Open Beam Check File";
            // Searching messages for device detection. Connect_SearchingOnPort ends directly after
            // "COM" with no trailing space, so appending a port number 3 would give "...on COM3".
            Connect_Searching = "Searching for connected devices...";
            Connect_SearchingOnPort = "Searching for connected devices on COM";
            // Offers the slower full scan after the quick scan finds nothing.
            Connect_QuickScanDidNotFindAnyDevicesRunFullScan = "Quick scan did not find any devices. Do you want to run the full scan?";
            // SystemConfiguration_ entries serve the configuration page and the deployment
            // summary.
            SystemConfiguration_Title = "System configuration";
            SystemConfiguration_DataCollectionNeedsToBeStoppedBeforeContinuing = "Data collection needs to be stopped for this operation to proceed. Do you want to stop data collection now?";
            // Quotes the 'Start Data Collection' button, the 'Idle (not collecting data)' status
            // and the 'Refresh' button. Those captions are separate fields
            // (FooterSection_StartDataCollection, SystemInformationSection_Idlenotcollectingdata,
            // Common_Refresh), so translating them does not update these quotes.
            SystemConfiguration_StartDataCollectionMessage = "The IQ is currently configured for SDI-12 data collection and sampling will begin after a valid measurement command is received from your data logger or SDI-12 network.\n\nIf you are finished configuring the IQ for this site, we highly recommend that you disconnect from the software and disconnect the RS232 cable from the serial port on the cable adapter.\n\nBecause your IQ is now under SDI-12 control, all sampling activity will be controlled by SDI-12 commands over the SDI-12 serial line, not by the IQ or by the software 'Start Data Collection' button.\n\nIf you would like to check the sampling status of your IQ, please wait until it has received a valid SDI-12 measurement command before reconnecting with the IQ software.\n\nIf you do not wait long enough, the IQ status will remain 'Idle (not collecting data)' until an SDI-12 measurement command is received and the software connection is refreshed manually by clicking the 'Refresh' button or by reconnecting to the IQ.";
            SystemConfiguration_DeployMessageSummaryDispalyFailed = "Cannot display deployment summary...Failed to read device time.";
            SystemConfiguration_DeployMessageStartTimeHasPassed = "The Deployment Start Time has already passed, data collection will begin immediately.";
            // These deployment-summary pieces are sentence fragments without placeholders. Word
            // order is fixed by whoever joins them, and a translation can only change each piece.
            SystemConfiguration_DeployMessageFreeMegabytes = "free Mbytes left on recorder";
            SystemConfiguration_DeployMessageFreeSpaceSufficient = "Free space is sufficient for";
            SystemConfiguration_DeployMessageDaysOfOperation = "days of operation";
            SystemConfiguration_DeployMessageDataCollectionStartsAt = "Data collection will start at";
            SystemConfiguration_DeployMessageSamplingBeginsAfter = "Sampling will begin after";
            SystemConfiguration_DeployMessageDataWillBeRecordedToFile = "Data will be recorded to file";
            SystemConfiguration_DeployMessageReconnectToCheck = "We recommend disconnecting and reconnecting to check the deployment status.";
            // DataDownload_ entries label the download dialog's columns, buttons and progress or
            // result lines.
            DataDownload_Title = "Download data";
            // Same text as Common_Files, kept under its own id for this dialog.
            DataDownload_NewFiles = "new files";
            DataDownload_Downloadselected = "Download selected";
            DataDownload_Downloadall = "Download all";
            DataDownload_Format = "Format";
            DataDownload_File = "File";
            DataDownload_Creationtime = "Creation time";
            DataDownload_Size = "Size";
            DataDownload_Notes = "Notes";
            DataDownload_Downloading = "Downloading";
            DataDownload_Canceling = "Canceling";
            // Ends with a colon, ready for error detail to follow it.
            DataDownload_Error = "Error:";
            DataDownload_Errorsoccured = "Errors occured.";
            DataDownload_Success = "All files downloaded successfully.";
            // Parenthesised suffix added to a file's status when its download was not completed.
            DataDownload_partiallydownloaded = "(partially downloaded)";
            // BeamCheck_ entries serve the beam check view. Start/Stop here duplicate Common_Start
            // and Common_Stop but are separate ids.
            BeamCheck_Title = "Beam Check";
            BeamCheck_Beams = "Beams";
            BeamCheck_Functions = "Functions";
            BeamCheck_XAxis = "X-Axis";
            BeamCheck_Start = "Start";
            BeamCheck_Pause = "Pause";
            BeamCheck_Stop = "Stop";
            BeamCheck_Resume = "Resume";
            // Ends with a colon, ready for the file name that failed to start.
            BeamCheck_Failedstartfile = "Failed to start file:";
            BeamCheck_Averaging = "Averaging";
            BeamCheck_RecordFile = "Record File";
            // Recording, averaging and ping counters each take one {0} argument, such as 12 giving
            // "Ping # = 12".
            BeamCheck_RecordingCount = "Recording ({0})";
            BeamCheck_AveragingCount = "Averaging ({0})";
            BeamCheck_SelectRange = "Select Range";
            BeamCheck_PingNumber = "Ping # = {0}";
            // Captions for the dialog that picks a sample range to average;
            // ValidationError_FirstLastSample guards its two fields.
            BeamCheckInputEditor_Title = "Data Range for Averaging";
            BeamCheckInputEditor_SelectSampleRange = "Select Sample Range";
            BeamCheckInputEditor_FirstSample = "First Sample";
            BeamCheckInputEditor_LastSample = "Last Sample";
            // DataManagement_ entries cover the data viewer: chart and screenshot commands, export
            // kinds, processing tools and axis names.
            DataManagement_Title = "View data";
            DataManagement_FitToView = "Fit to view";
            DataManagement_CopyScreenShot = "Copy screenshot";
            DataManagement_SaveScreenShot = "Save screenshot";
            DataManagement_ConfigureYScales = "Configure Y scales";
            DataManagement_Chart = "Chart";
            DataManagement_SelectFields = "Select Fields";
            DataManagement_SelectAll = "Select All";
            DataManagement_DeselectAll = "Deselect All";
            DataManagement_ResetSorting = "Reset Sorting";
            DataManagement_DataExport = "Data Export";
            DataManagement_MultiCellDataExport = "Multi Cell Data Export";
            // Labels the export whose restrictions are described by
            // WarningMessage_MatlabExportIqStandard and WarningMessage_MatlabExportSingleIqFile.
            DataManagement_MatlabExport = "MATLAB Export";
            DataManagement_TabularData = "Tabular Data";
            DataManagement_Processing = "Processing";
            DataManagement_DataStatistics = "Data Statistics";
            DataManagement_RecalculateFlow = "Recalculate Flow";
            DataManagement_Charts = "Charts";
            DataManagement_TimeSeries = "Time Series";
            DataManagement_Leftverticalaxis = "Left vertical axis";
            DataManagement_Rightverticalaxis = "Right vertical axis";
            DataManagement_Horizontalaxis = "Horizontal axis";
            DataManagement_Profile = "Profile";
            DataManagement_Subsamplefield = "Subsample field";
            DataManagement_BeamDataDisplay = "Beam Data Display";
            DataManagement_VelocityDisplay = "Velocity Display";
            // These four display names use the dotted "Group.Member" form, and they repeat the
            // Enum_IndexVelocityType_MainVz, Vxbeam3, MainVx and Vxbeam4 texts as separate ids.
            DataManagement_VerticalZ = "Velocity (XZ).Z-Center";
            DataManagement_LeftSideX = "Velocity (XZ).X-Left";
            DataManagement_CenterX = "Velocity (XZ).X-Center";
            DataManagement_RightSideX = "Velocity (XZ).X-Right";
            DataManagement_Sortfilesby = "Sort files by";
            DataManagement_Files = "files";
            DataManagement_Showsystemconfiguration = "Show system configuration";
            DataManagement_Samples = "Samples";
            // "all" versus "{0} selected" are the two forms of the operator filter caption. The
            // second takes the selected count as its only argument, so 3 gives "Operators: 3
            // selected".
            DataManagement_OperatorsAll = "Operators: all";
            DataManagement_Operator = "Operator:";
            DataManagement_OperatorsSelected = "Operators: {0} selected";
            // Confirmation asked before removing selected files from the viewer.
            DataManagement_ClearSelectedFilesFromView = "Would you like to clear the selected files?";
            DataManagement_RemoveFile = "Remove file";
            // DataStatistics_ entries describe which samples fed the statistics: the whole file or
            // a chosen range.
            DataStatistics_FullFile = "Statistics are for full data file.";
            DataStatistics_SubsetFile = "Statistics are from a subset of the data file.";
            // Label for the first sample used in statistics, ending in a colon so the number
            // follows.
            DataStatistics_FirstSample = "First sample used for statistics:";
            DataStatistics_LastSample = "Last sample used for statistics:";
            DataStatistics_UserInput = "Data Range for Statistical Analysis";
            // The range choices are all samples, a sample-number range, or a date-time range.
            // Their min/max labels pair with the HelpPopup_DataStatistics_* texts and the
            // ValidationError_MinMax* checks.
            DataStatistics_AllSamples = "All Samples";
            DataStatistics_SelectSampleNumberRange = "Select Sample Number Range";
            DataStatistics_MinSampleNumber = "Min Sample Number";
            DataStatistics_MaxSampleNumber = "Max Sample Number";
            DataStatistics_SelectDateTimeRange = "Select Date Time Range";
            DataStatistics_MinDateTime = "Min Date Time";
            DataStatistics_MaxDateTime = "Max Date Time";
            // StatisticsView_ entries head the statistics table columns and the volume summary
            // rows.
            StatisticsView_Title = "Statistics View";
            StatisticsView_FieldName = "Field Name";
            StatisticsView_Mean = "Mean";
            StatisticsView_StandardDeviation = "Standard Deviation";
            StatisticsView_Minimum = "Minimum";
            StatisticsView_Maximum = "Maximum";
            StatisticsView_VolumeatStart = "Volume at Start";
            StatisticsView_VolumeatEnd = "Volume at End";
            // Volume delivered is shown beside the start and end volumes, the two readings the
            // statistics report.
            StatisticsView_VolumeDelivered = "Volume Delivered";
            StatisticsView_StatisticalanalysisGenerated = "Statistical analysis, Generated";
            // Report heading text; a product name usually stays unchanged in translation.
            StatisticsView_TaltevanIq = "TalteVan IQ (Intelligent Flow)";
            StatisticsView_IqDataFile = "IQ data file";
            // Plan-a-deployment captions: three new-plan kinds plus opening an existing plan.
            PlanDeployment_Title = "Plan a deployment";
            PlanDeployment_NewStandardPlan = "New 'Standard' deployment";
            PlanDeployment_NewPlusPlan = "New 'Plus' deployment";
            PlanDeployment_NewPipePlan = "New 'Pipe' deployment";
            PlanDeployment_OpenExisting = "Open existing";
            // Error report dialog texts. The email failure message ends with ": " so the
            // destination can be appended right after it.
            Dialogs_ErrorReport_SendErrorReportEmail = "Send error report by email";
            Dialogs_ErrorReport_CopyErrorReportToClipboard = "Copy error report to clipboard";
            Dialogs_ErrorReport_EmailError = "Error opening the default email client. The error report has been copied to the clipboard - please paste it in a new email and send it to: ";
            // WarningMessage_ entries are prompts and warnings shown in message boxes; many end in
            // a question that the box's buttons answer.
            WarningMessage_ExistingConfiguration = "The existing configuration will be replaced with the configuration in the specified file. Continue?";
            WarningMessage_NotASettingsFile = "The selected file is not an IQ settings file.";
            WarningMessage_ConfigurationLoadFailed = "The configuration from the selected file did not load properly, please try again.";
            WarningMessage_ConfigurationLoadSuccess = "The configuration file was loaded successfully.";
            WarningMessage_FirmwareUpgrade = "The firmware will be upgraded to the selected file.";
            // The two factory-format warnings use "\n" line breaks and banner lines of "=" to lay
            // out the box, so translations need their own line breaks.
            WarningMessage_FirmwareUpgrade_LongFormat_Warning1 = "  ====== WARNING ======\n\nA COMPLETE FACTORY FORMAT WILL OCCUR.\nALL RECORDER DATA WILL BE ERASED.\n\n  ====== WARNING ======\n\nClick OK to proceed.\nClick Cancel to abort.";
            WarningMessage_FirmwareUpgrade_LongFormat_Warning2 = "  ====== WARNING ======\n\nFULL FACTORY FORMAT WILL OCCUR.\nTHIS PROCESS MAY TAKE SIGNIFICANT TIME.\n\nDO NOT DISCONNECT THE IQ SYSTEM DURING THIS PROCESS. CONFIRM YOU HAVE SUFFICIENT POWER BEFORE PROCEEDING.\n\n  ====== WARNING ======\n\nClick OK to proceed.\nClick Cancel to abort.";
            // Shown when the chosen firmware file does not belong to the connected instrument.
            WarningMessage_FirmwareUpgradeWrongFile = "The selected file is not firmware for this instrument.";
            WarningMessage_SelectedFileIsNotAnIqFile = "The selected file is not an IQ data file";
            WarningMessage_OverwriteConfiguration = "The current IQ configuration will be overwritten. Some or all of your current settings could be lost. Continue?";
            WarningMessage_BackupConfigurationFileExits = "A backup version of the configuration for this instrument is available, would you like to load this configuration?";
            WarningMessage_SystemReset = "This will perform a reset of the system connected to your PC.  Do you wish to continue?";
            WarningMessage_SystemResetFailed = "Failed to reset the system. Try again.";
            // The factory defaults confirmation; ModifySystemConfigurationSettings_Success points
            // users back to this function.
            WarningMessage_FactoryDefaults = "This will reset all system configuration parameters to the factory default settings. Continue?";
            WarningMessage_SendCommandFailed = "Failed to send the command. Try again.";
            WarningMessage_FormatRecorder = "All data on the recorder will be erased. Continue?";
            WarningMessage_SelectExportFiles = "Nothing to export - select some files and try again.";
            WarningMessage_SelectExportFields = "Nothing to export - select the table fields you would like to export and try again.";
            WarningMessage_SelectStatisticsFiles = "Select some file to do statistics and try again.";
            WarningMessage_SelectSingleStatisticsFile = "Data statistics can only be calculated for a single data file.  Please select a single file for viewing and try again.";
            WarningMessage_SelectStatisticsRange = "Select the range correctly and try again.";
            // Shown when the help documents cannot be opened.
            WarningMessage_ErrorDisplayingHelpFile = "There was an error displaying the help file. Please make sure that a PDF viewer is installed and correctly configured and try again?";
            WarningMessage_SpecifyDestinationFolder = "You need to specify the destination folder for the downloaded files first.";
            WarningMessage_NoFilesSelected = "There are currently no files selected for viewing, please select a file to open.";
            // Detection failure prompts: one offers a system reset, the other a manual COM port.
            WarningMessage_Unabledetectinstrument = "Unable to detect any instrument connected to your PC. Do you wish to reset a system?";
            WarningMessage_UnableDetectInstrumentManualComPort = "Unable to detect any instrument connected to your PC. Would you like to try manually connecting to a COM port?";
            WarningMessage_FirmwareUpgradefinishedsuccessfully = "Firmware upgrade finished successfully. Resetting to factory defaults.";
            WarningMessage_FirmwareFactoryDefaultsSuccessful = "Factory defaults successful.  Please reconnect to restart firmware.";
            WarningMessage_FirmwareIsOld = "Your IQ firmware is outdated. Please upgrade your system to the latest firmware.";
            WarningMessage_FirmwareVersionNotDetected = "The firmware version of the instrument was not detected. Please reconnect to restart firmware.";
            // Built by concatenating WarningMessage_FirmwareUpgrade with a note. It must come
            // after that field's assignment, and it copies the English text now, before the
            // overlay. A translated WarningMessage_FirmwareUpgrade therefore never reaches this
            // field; only an entry for this id itself changes it.
            WarningMessage_FirmwareUpgradeDownloadFilesCheck = WarningMessage_FirmwareUpgrade + "\n\nNote: There appear to be new data files on the recorder. We recommend downloading all data before upgrading the firmware.";
            // The SDI-12 disconnect message and its caption are a pair for one message box.
            WarningMessage_FirmwareUpgradeDisconnectSdi12 = "Data Output type is currently set to SDI-12. During firmware upgrade, communication over the SDI-12 data line should be stopped. Please disconnect the SDI-12 data line or disable the data logger before proceeding.\n\nOnce you have disconnected the SDI-12 data line or disable the data logger, click OK.";
            WarningMessage_FirmwareUpgradeDisconnectSdi12Caption = "Disconnect SDI-12 Data Line";
            // Contains an en dash, a non-ASCII character that the UTF-8 file reading preserves in
            // translations too.
            WarningMessage_RealTimeDataView = "The real time data view is only available when the Real Time Data – Output Type is set to TalteVan Binary.";
            WarningMessage_VelocityIndexingCannotStart = "Velocity Index can not start while the instrument is collecting data.  Please stop data collection before starting Velocity Indexing.";
            // Describes the temporary switch of output type while indexing runs and the switch
            // back afterwards.
            WarningMessage_VelocityIndexingSdi12WillChange = "The current Real Time Data Output type is SDI-12. Velocity Indexing is not possible over SDI-12 mode. When Velocity Indexing is active, the output type will temporarily change to ASCII. After Velocity Indexing is over, the instrument will revert to SDI-12 mode.";
            WarningMessage_ResetSystemFailed = "System reset failed. Check all cables and power supplies.\n\nIf you are unable to connect, use Recover Instrument function under the main water drop icon.";
            WarningMessage_ConnecionLost = "Connection to the instrument has been lost. Please check all cables and reconnect.";
            WarningMessage_DataCollectionFailedToStart = "The scheduled data collection failed to start. Please reconfigure the deployment settings and restart the system.";
            // The two indexing-at-startup warnings cover indexing with sampling and indexing
            // without sampling.
            WarningMessage_InstrumentIsIndexingOnStartUp = "Velocity Indexing is currently active. If you would like to continue Velocity Indexing, select OK. If you would like to stop and return to your original configuration settings, select CANCEL.";
            WarningMessage_InstrumentIsIndexingButNotSampling = "The instrument is currently in Velocity Indexing Mode, but is not collecting data. This can be caused by a problem reloading the original configuration or power loss. You will need to start data collection manually. Click OK to restore the original configuration.";
            WarningMessage_SelectSingleIQPlusFile = "Please select a single IQ Plus or IQ Pipe file and try again.";
            // {0} receives the file's recorded multi-cell setting. With a setting of 5, the
            // message states Record Profile Data is set to 5.
            WarningMessage_RecordOneProfileData = "The Recalculate Flow function requires profile data to be recorded for every sample (meaning Record Profile Data is set to 1). This data file has Record Profile Data set to {0}, so it is not possible to recalculate flow from the recorded data.";
            WarningMessage_NoHeaderStructure = "Please delete the existing IQ data file from your PC and redownload the file.";
            // The Recalculate Flow, MATLAB Export and Profile Export warnings come in parallel
            // pairs: a wrong-system message and a single-file message for each function.
            WarningMessage_RecalculateFlowIqStandard = "The selected data file is from an IQ Standard system. The Recalculate Flow function is only available for data files from IQ Plus and IQ Pipe systems.";
            WarningMessage_RecalculateFlowSingleIqFile = "The Recalculate Flow function can only be applied to a single file at a time; you currently have multiple files selected. Please select a single IQ data file and try again.";
            WarningMessage_RecalculateFlowChannelNone = "The Recalculate Flow function is not supported for channel type NONE";
            WarningMessage_MatlabExportIqStandard = "The selected data file is from an IQ Standard system. The MATLAB Export function is only available for data files from IQ Plus and IQ Pipe systems.";
            WarningMessage_MatlabExportSingleIqFile = "The MATLAB Export function can only be applied to a single file at a time; you currently have multiple files selected. Please select a single IQ data file and try again.";
            WarningMessage_ProfileExportIqStandard = "The selected data file is from an IQ Standard system. The Profile Export function is only available for data files from IQ Plus and IQ Pipe systems.";
            WarningMessage_ProfileExportSingleIqFile = "The Profile Export function can only be applied to a single file at a time; you currently have multiple files selected. Please select a single IQ data file and try again.";
            // {0} is a day count, giving for example "...last for about 7 days."
            WarningMessage_RecorderSpaceUnder5Percent = "Free space on the IQ recorder is less than 5%; with current settings, this recorder space will last for about {0} days. You may want to download all data files and format the recorder before proceeding.";
            WarningMessage_RecorderSpaceFull = "The IQ recorder is full. We strongly recommend that you first download all data and format the recorder before starting data collection. If you continue with data collection, no data will be stored to the internal recorder.";
            // Repeats the support contact details as its own literal instead of reusing
            // Common_ContactTechSupport, so the two must be edited separately.
            WarningMessage_RecorderErrorPresent = "The recorder is currently reporting an error. Please try the following to clear the recorder error:\n\n 1) Briefly start and stop data collection with binary output\n 2) Format the recorder\n 3) Contact TalteVan Technical Support \n    (+1-555-0100 or support@vendor.example)";
            WarningMessage_RecorderIsDisabled = "The recorder is currently disabled. Velocity and flow will be reported in real-time but will NOT be recorded or be available for download.";
            // The 10-second threshold matches the recommended minimum given in
            // HelpPopup_StandardSettings_SampleDuration.
            WarningMessage_FastSamplingEnabled = "The sample duration and/or sample interval are less than 10 seconds. This activates a fast-sampling test mode, which may produce noisy velocity data. No flow data will be computed during this setting; only velocity will be recorded. The minimum recommended sample interval and duration is 10 seconds";
            WarningMessage_InvalidChannelShape = "The IQ does not have a valid channel shape. If you start data collection, the IQ will not report flow or total volume. The IQ will still accurately report depth and velocity. Do you want to continue? ";
            WarningMessage_ChangeMaximumBaudRate = "Please disconnect and reconnect for change in maximum baud rate to take into effect.";
            WarningMessage_DataCollectionDidNotStart = "Data collection did not start, please try again. If this problem continues to occur, please download all of your data files, and format the recorder before continuing.";
            // States both the slow rate and the default as text; these must match
            // HelpPopup_SoftwareSettings_MaximumBaudRate by hand.
            WarningMessage_LowMaximumBaudRateWarning = "The Maximum Baud Rate setting is currently 9600.  This baud rate setting is very slow and is not recommended. Please click on the settings icon and increase the maximum baud rate setting. For most cases it is best to use the default maximum baud rate of 460800.";
            WarningMessage_ManualPressureAdjustmentNotSupported = "The current version of firmware on this instrument does not support manual pressure sensor adjustments underwater. Please upgrade to the latest firmware to enable this feature.";
            // Button captions for the firmware upgrade prompt: upgrade or download data first.
            FirmwareUpgrade_UpgradeFirmware = "Upgrade Firmware";
            FirmwareUpgrade_DownloadData = "Download Data";
            // BusyMessage_ entries are progress captions shown while a long operation runs; most
            // have no placeholder.
            BusyMessage_LoadConfiguration = "Loading IQ configuration file";
            BusyMessage_Formatting = "Formatting";
            BusyMessage_Communicating = "Communicating with the device";
            BusyMessage_CheckingRecorderStatus = "Checking recorder status";
            BusyMessage_IntializingViMode = "Initializing Velocity Indexing Mode...";
            // {0} names what is being exported, such as a file.
            BusyMessage_Exportingprofiledata = "Exporting {0} profile data";
            BusyMessage_Scanningfoldersandfiles = "Scanning folders and files.";
            BusyMessage_Startingfirmware = "Starting firmware";
            BusyMessage_Resettingdevice = "Resetting the device";
            BusyMessage_Resettingfactorydefaults = "Resetting to factory defaults";
            BusyMessage_Upgradingfirmware = "Upgrading firmware";
            // The baud rate is written into the caption text itself.
            BusyMessage_Resettingsystem9600 = "Resetting system @ 9600...";
            BusyMessage_Checkingcommunicationwithdevice = "Checking the communication with the device";
            BusyMessage_Calibratingpressuresensor = "Calibrating pressure sensor";
            BusyMessage_ZeroingPressureSensor = "Zeroing pressure sensor offset in air.";
            BusyMessage_AdjustingPressureSensorInWater = "Adjusting pressure sensor offset in water.";
            BusyMessage_Startingthesystem = "Starting the system";
            BusyMessage_Stoppingthesystem = "Stopping the system";
            // StatusMessage_Done takes a success value as {0}, so passing true gives "Done:
            // success = True" under string.Format.
            StatusMessage_Done = "Done: success = {0}";
            StatusMessage_Startoperation = "Start operation:";
            // ValidationError_ entries are messages for invalid input in editors.
            ValidationError_MinMaxStage = "MinStage must be less than MaxStage.";
            ValidationError_Constant = "At least one of the constants needs to be non zero.";
            ValidationError_Instrumentnotinsidechannel = "Instrument not inside channel.";
            ValidationError_Pointcoordinatesnotvalid = "Point coordinates not valid.";
            ValidationError_VelocityCellsBeyondRange = "The center and skew velocity cells cannot extend beyond the beam range.";
            ValidationError_nonzeroequationparametersrequired = "At least one non-zero equation parameter is required.";
            ValidationError_IncorrectMeanVelocityEquationTypeForChannelType = "The selected Mean Velocity Equation Type is not supported by your instrument for the currently specified Channel Type.";
            ValidationError_IncorrectIntervalDurationSettings = "The flow sample interval must be equal to or greater than the flow sample duration.";
            ValidationError_MinMaxValue = "MinValue should be less than MaxValue";
            ValidationError_SampleDurationSampleInterval = "'Sample duration' should not be larger than 'sample interval'.";
            ValidationError_ValueRequired = "A value is required.";
            ValidationError_NotValidDateTime = "Not valid date/time.";
            ValidationError_NotValidNumber = "Not a valid number.";
            // The {0} bound follows the symbol, so formatting with 10 gives "Must be >= 10", and
            // LesserThan with 10 gives "Must be <= 10".
            ValidationError_GreaterThan = "Must be >= {0}";
            ValidationError_LesserThan = "Must be <= {0}";
            // The length messages take the limit as {0}; with 32 the max version reads "Maximum
            // allowed length is 32.".
            ValidationError_MinLength = "Minimum allowed length is {0}.";
            ValidationError_MaxLength = "Maximum allowed length is {0}.";
            ValidationError_NotValidString = "String contains invalid characters.";
            // Lists the reserved device names inside the message text; the text itself does no
            // checking.
            ValidationError_FileNameCannotBeAReservedWord = "File name cannot be a reserved word (COM1-COM9, LPT1-LPT9, CON, PRN, AUX, NUL)";
            ValidationError_MinMaxSampleNumber = "Minimum SampleNumber must be less than Maximum SampleNumber.";
            ValidationError_MinMaxDateTime = "Minimum DateTime must be less than Maximum DateTime.";
            ValidationError_FirstLastSample = "First Sample must be less than Last Sample.";
            // Exceptions_ entries are texts for thrown or reported errors, from file parsing to
            // device communication.
            Exceptions_Invalidfile = "Invalid file.";
            Exceptions_Version5geofileformatsupported = "Version 5 geo file format is only supported.";
            Exceptions_Unsupportedchanneltype = "Unsupported channel type.";
            Exceptions_Invalidfiletype = "Invalid file type.";
            Exceptions_DifferentConfigurationFile = "Specified configuration file is not for an instrument with the same options (Plus).";
            // These three are converter messages about target types and ConvertBack.
            Exceptions_TargetVisibility = "The target must be a Visibility";
            Exceptions_TargetBoolean = "The target must be a boolean";
            Exceptions_ConvertBackNotImplemented = "ConvertBack not implemented.";
            Exceptions_Elementdisplaynamesproblem = "Element display names problem";
            Exceptions_Erroropeningfile = "Error opening file.";
            Exceptions_IrregularPoints = "Too many irregular points.";
            Exceptions_IrregularPipePoints = "Too many irregular pipe points.";
            Exceptions_Cannotconnect = "Cannot connect";
            // Ends with a question offering to format the recorder, so the caller's message box
            // needs yes/no choices.
            Exceptions_RecorderErrorAskToFormatRecorder = "There was problem accessing the system recorder. Do you want to format the recorder now?";
            Exceptions_StartupMessageLargeNumberOfFiles = "There are numerous files on the recorder, which may increase the time required to connect to the instrument.";
            Exceptions_ErrorReadingDeviceConfiguration = "Error reading device configuration.";
            Exceptions_ErrorReadingFileInformation = "Error reading file information from system recorder.";
            Exceptions_ErrorSettingPressureOffset = "There was a problem setting the pressure offset. Please try again or contact technical support if this problem persists.";
            Exceptions_ErrorResettingFirmware = "A firmware reset was unsuccessful.  If the system fails to connect, please disconnect and try a system reset.";
            Exceptions_ErrorReadingFileNameFromRecorder = "Error reading file name from recorder.  Please download all data and format recorder.";
            Exceptions_ErrorReadingInstrumentType = "Error detecting instrument type.  Try reducing the maximum baud rate setting and reconnecting.";
            Exceptions_ErrorSystemNotResponding = "Time out error, system not responding. The software is connected to the instrument, but it is not responding. This may be caused by a corrupted file or a system level error. Please download all necessary data files and format the recorder.\n\nIf a recorder format does not fix this issue, use Recover Instrument under the main water drop icon.";
            // Laid out with "\n" and "\t" numbered steps; a translation must keep its own breaks
            // and tabs for the list to line up.
            Exceptions_RecorderError = "There is a problem accessing the recorder.\n\nTo clear the error, please try:\n\t(1) Change data output type to TalteVan Binary\n\t(2) Start data collection\n\t(3) Let data collection record a few samples\n\t(4) Stop data collection\n\t(5) Change data output type back to original setting\n\n +If you still see a recorder error or were unable to start the system, try formatting the recorder. Download any necessary files before formatting the recorder.";
            Exceptions_ErrorUpdatingSetup = "Error updating Setup Configuration.";
            Exceptions_Devicechanged = "Device changed.";
            Exceptions_Wronginstrumenttype = "Wrong instrument type.";
            Exceptions_WrongInstrumentSL = "SL instruments will not work with IQ software.";
            Exceptions_Errorupdatingdevice = "Error updating device configuration.";
            Exceptions_Invalidsamplenumbers = "Invalid sample numbers";
            Exceptions_Duplicatefieldindex = "Duplicate field index.";
            // Ends with a colon so the missing field's name can follow it.
            Exceptions_Fieldnotfound = "Field not found:";
            Exceptions_Noprofiles = "No profiles";
            Exceptions_Invalidmeasurementtype = "Invalid measurement type(s).";
            Exceptions_Invalidunits = "Invalid units (no corresponding IQ unit.)";
            Exceptions_InvalidEntry = "Invalid entry";
            // Enum_ entries are display texts for enumeration values, named Enum_<type>_<member>;
            // the order of ids here has no effect on display order.
            Enum_Averaging_Enabled = "Enabled";
            Enum_Averaging_Disabled = "Disabled";
            Enum_AlignSampleToHour_Donotalign = "Do not align";
            Enum_AlignSampleToHour_Samplestartsatthetopofanhour = "Sample starts at the top of an hour";
            Enum_AlignSampleToHour_Sampleendsatthetopofanhour = "Sample ends at the top of an hour";
            // Coordinate system, temperature mode and sound-speed mode texts; the help popups
            // above describe these choices by the same words.
            Enum_IqCoordinateSystem_Xyz = "XYZ";
            Enum_IqCoordinateSystem_Beam = "Beam";
            Enum_IqTemperatureMode_Measured = "Measured";
            Enum_IqTemperatureMode_User = "User";
            Enum_IqSoundSpeedMode_Computed = "Computed";
            Enum_IqSoundSpeedMode_Fixed = "Fixed";
            // A fourth alignment mode, listed apart from the three Enum_AlignSampleToHour entries
            // above.
            Enum_AlignSampleToHour_DeployStartDateTime = "Deployment starts at specific date/time";
            // "No output" is the analog variable choice for an unused channel; current and voltage
            // are the analog output kinds.
            Enum_AnalogOutputVariable_NoData = "No output";
            Enum_AnalogOutputType_Current = "Current";
            Enum_AnalogOutputType_Voltage = "Voltage";
            Enum_AreaEquationType_Quadratic = "Quadratic";
            Enum_AreaEquationType_Power = "Power";
            // Eight channel types including None. WarningMessage_RecalculateFlowChannelNone refers
            // to that last one.
            Enum_ChannelType_Irregularopenchannel = "Irregular open channel";
            Enum_ChannelType_Trapezoidalopenchannel = "Trapezoidal open channel";
            Enum_ChannelType_Trapezoidalculvert = "Trapezoidal culvert";
            Enum_ChannelType_Roundpipe = "Round pipe";
            Enum_ChannelType_Ellipticalpipe = "Elliptical pipe";
            Enum_ChannelType_Irregularpipe = "Irregular pipe";
            Enum_ChannelType_Stageareaequation = "Stage/area equation";
            Enum_ChannelType_None = "None";
            Enum_IqOrientation_UpLooking = "Bottom mounted, looking up";
            Enum_IqOrientation_DownLooking = "Top mounted, looking down";
            Enum_RealTimeOutputType_SonTekbinary = "TalteVan binary";
            // The output type texts, including the binary type just above, are the choices the
            // output-type help describes.
            Enum_RealTimeOutputType_ASCIIoutputRS232 = "ASCII output (RS232)";
            Enum_RealTimeOutputType_Analogoutput420mA = "Analog output (4-20 mA)";
            Enum_RealTimeOutputType_SDI12output = "SDI-12 output";
            Enum_RealTimeOutputType_Modbusoutput = "Modbus output";
            Enum_Sdi12OutputFormat_Default = "SDI-12 Default";
            Enum_Sdi12OutputFormat_Profile = "SDI-12 Profile";
            Enum_Sdi12OutputFormat_Profile2 = "SDI-12 Profile 2";
            // Index velocity names use the same "Group.Member" convention as the
            // Parameter_Velocity* texts, so "Velocity (beam).1" appears both here and as
            // Parameter_VelocityBeam1.
            Enum_IndexVelocityType_MainVx = "Velocity (XZ).X-Center";
            Enum_IndexVelocityType_MainVz = "Velocity (XZ).Z-Center";
            Enum_IndexVelocityType_Vxbeam3 = "Velocity (XZ).X-Left";
            Enum_IndexVelocityType_Vxbeam4 = "Velocity (XZ).X-Right";
            Enum_IndexVelocityType_AverageofallVx = "Average of all Vx";
            Enum_IndexVelocityType_Beam1velocity = "Velocity (beam).1";
            Enum_IndexVelocityType_Beam2velocity = "Velocity (beam).2";
            Enum_IndexVelocityType_Beam3velocity = "Velocity (beam).3";
            Enum_IndexVelocityType_Beam4velocity = "Velocity (beam).4";
            Enum_IndexVelocityType_VxObs1 = "Velocity (XZ).X-Center(Beam 1 Only)";
            Enum_IndexVelocityType_VxObs2 = "Velocity (XZ).X-Center(Beam 2 Only)";
            // Status texts for configuration page sections. The recorder-space thresholds of 5%
            // and 10% are written into the texts.
            Enum_SmartPageStatus_Notspecified = "Not specified";
            Enum_SmartPageStatus_Recorderfreespaceunder5 = "Recorder free space is under 5%";
            Enum_SmartPageStatus_Filenamenotspecified = "'File name' not specified";
            Enum_SmartPageStatus_Indexvelocitycoefficients = "Index velocity coefficients are not valid; no flow calculations will be performed.";
            Enum_SmartPageStatus_Invalidchannelconfiguration = "Invalid channel configuration.";
            Enum_SmartPageStatus_verifycurrentsettings = "Click here to verify the current settings and change the status to green";
            Enum_SmartPageStatus_Recorderfreespaceunder10 = "Recorder free space is under 10%";
            Enum_SmartPageStatus_Sitenamenotspecified = "'Site name' not specified";
            Enum_SmartPageStatus_sectionOK = "This section is OK";
            Enum_SmartPageStatus_Unknownerrorcode = "Unknown error code";
            // X-axis choices for the beam check chart labelled BeamCheck_XAxis.
            Enum_BeamCheckXAxis_SNR = "SNR";
            Enum_BeamCheckXAxis_Amplitude = "Amplitude";
            Enum_SurveyOrigin_LeftBank = "Left Bank";
            Enum_SurveyOrigin_RightBank = "Right Bank";
            // Mean-velocity methods; the two single-beam variants pair with
            // Enum_IndexVelocityType_VxObs1 and VxObs2.
            Enum_MeanVelocityEquationType_Theoretical = "Theoretical";
            Enum_MeanVelocityEquationType_Index = "Index";
            Enum_MeanVelocityEquationType_Theoretical_No_Skew = "Theoretical (Center Beams Only)";
            Enum_MeanVelocityEquationType_Theoretical_Beam1Only = "Theoretical (Beam 1 Only)";
            Enum_MeanVelocityEquationType_Theoretical_Beam2Only = "Theoretical (Beam 2 Only)";
            // Parity and float-format choices for the Modbus settings.
            Enum_ModbusParity_None = "None";
            Enum_ModbusParity_Odd = "Odd";
            Enum_ModbusParity_Even = "Even";
            Enum_ModbusFloatFormat_IEEEstandardfloatingpoint = "IEEE standard floating point";
            Enum_ModbusFloatFormat_Inversefloatingpoint = "Inverse floating point";
            // Choices for the setting labelled Settings_ScanBelow57600.
            Enum_ScanBaudRatesBelow57600_Always = "Always";
            Enum_ScanBaudRatesBelow57600_Askifnodevicesfound = "Ask if no devices found";
            Enum_ScanBaudRatesBelow57600_Never = "Never";
            // Profile export choices named in HelpPopup_SoftwareSettings_ProfileDataExport.
            Enum_ProfileDataExport_GoodCellsOnly = "Good Cells Only";
            Enum_ProfileDataExport_AllCells = "All Cells";
            // Background choices for the view labelled Settings_Background.
            Enum_SystemConfigurationViewBackground_None = "None";
            Enum_SystemConfigurationViewBackground_Image = "Image";
            Enum_SystemConfigurationViewBackground_Sketch = "Sketch";
            Enum_FlowInitializeVolume_Continuous = "Continuous";
            Enum_FlowInitializeVolume_Initialize = "Initialize";
            Enum_FlowInitializeVolume_Reset = "Reset";
            // Instrument type display names; Exceptions_WrongInstrumentSL is shown when one of the
            // latter kinds connects.
            Enum_IqType_OpenChannel = "Open Channel";
            Enum_IqType_Pipe = "Pipe";
            Enum_IqType_SL3000 = "SL3000-3G";
            Enum_IqType_SL1500 = "SL1500-3G";
            Enum_IqType_SL500 = "SL500-3G";
            Enum_IqVelocityCells_SmartPulse = "SmartPulse";
            Enum_IqVelocityCells_Manual = "Manual";
            // Units_ entries give each unit a full name and a matching _Abbreviation id, grouped
            // by quantity (angle, area, flow, length, fraction, pressure, temperature, velocity,
            // volume).
            Units_Angle_Degree = "Degree";
            Units_Angle_Degree_Abbreviation = "deg";
            Units_Area_SquareMeter = "Square meters";
            // The superscript two and three are non-ASCII characters that survive because language
            // files are read as UTF-8.
            Units_Area_SquareMeter_Abbreviation = "m²";
            Units_Area_SquareFoot = "Square feet";
            Units_Area_SquareFoot_Abbreviation = "ft²";
            // Flow units: every full name is followed by its abbreviation id, and translations
            // supply the two separately.
            Units_Flow_CubicMetersPerSecond = "Cubic meters per second";
            Units_Flow_CubicMetersPerSecond_Abbreviation = "m³/s";
            Units_Flow_LitersPerSecond = "Liters per second";
            Units_Flow_LitersPerSecond_Abbreviation = "L/s";
            Units_Flow_CubicMetersPerHour = "Cubic meters per hour";
            Units_Flow_CubicMetersPerHour_Abbreviation = "m³/hr";
            Units_Flow_MegalitersPerDay = "Megaliters per day";
            Units_Flow_MegalitersPerDay_Abbreviation = "ML/day";
            Units_Flow_CubicFeetPerSecond = "Cubic feet per second";
            Units_Flow_CubicFeetPerSecond_Abbreviation = "ft³/s";
            Units_Flow_UsGallonsPerMinute = "US gallons per minute";
            Units_Flow_UsGallonsPerMinute_Abbreviation = "US gallons/min";
            Units_Flow_UkGallonsPerMinute = "UK gallons per minute";
            Units_Flow_UkGallonsPerMinute_Abbreviation = "UK gallons/min";
            Units_Flow_MillionUsGallonsPerDay = "Million US gallons per day";
            Units_Flow_MillionUsGallonsPerDay_Abbreviation = "Million US gallons/day";
            Units_Flow_MillionUkGallonsPerDay = "Million UK gallons per day";
            Units_Flow_MillionUkGallonsPerDay_Abbreviation = "Million UK gallons/day";
            Units_Flow_AcreFeetPerDay = "Acre feet per day";
            Units_Flow_AcreFeetPerDay_Abbreviation = "acre ft/day";
            Units_Flow_AcreFeetPerHour = "Acre feet per hour";
            Units_Flow_AcreFeetPerHour_Abbreviation = "acre ft/hour";
            // Length units, from centimeters to miles, each with its abbreviation.
            Units_Length_Centimeter = "Centimeters";
            Units_Length_Centimeter_Abbreviation = "cm";
            Units_Length_Fathom = "Fathoms";
            Units_Length_Fathom_Abbreviation = "fms";
            Units_Length_Foot = "Feet";
            Units_Length_Foot_Abbreviation = "ft";
            Units_Length_Inch = "Inches";
            Units_Length_Inch_Abbreviation = "in";
            Units_Length_Meter = "Meters";
            Units_Length_Meter_Abbreviation = "m";
            Units_Length_Millimeter = "Millimeters";
            Units_Length_Millimeter_Abbreviation = "mm";
            Units_Length_Yard = "Yards";
            Units_Length_Yard_Abbreviation = "yd";
            Units_Length_Kilometer = "Kilometers";
            Units_Length_Kilometer_Abbreviation = "km";
            Units_Length_Mile = "Miles";
            Units_Length_Mile_Abbreviation = "miles";
            Units_Fraction_Percent = "Percent";
            Units_Fraction_Percent_Abbreviation = "%";
            // Pressure units; the water-column units use a subscript two character in the
            // abbreviation.
            Units_Pressure_Decibar = "Decibar";
            Units_Pressure_Decibar_Abbreviation = "dbar";
            Units_Pressure_Bar = "Bar";
            Units_Pressure_Bar_Abbreviation = "bar";
            Units_Pressure_PoundForcePerSquareInch = "Pound Force per Square Inch";
            Units_Pressure_PoundForcePerSquareInch_Abbreviation = "psi";
            Units_Pressure_Pascal = "Pascal";
            Units_Pressure_Pascal_Abbreviation = "Pa";
            Units_Pressure_MeterWater = "Meters of water";
            Units_Pressure_MeterWater_Abbreviation = "m H₂O";
            Units_Pressure_FootWater = "Feet of water";
            Units_Pressure_FootWater_Abbreviation = "ft H₂O";
            // Temperature units and their degree-sign abbreviations.
            Units_Temperature_Celsius = "Celsius";
            Units_Temperature_Celsius_Abbreviation = "°C";
            Units_Temperature_Fahrenheit = "Fahrenheit";
            Units_Temperature_Fahrenheit_Abbreviation = "°F";
            Units_Temperature_Kelvin = "Kelvin";
            Units_Temperature_Kelvin_Abbreviation = "°K";
            // Velocity units, each with its abbreviation, following the same name/abbreviation
            // pairing.
            Units_Velocity_MetersPerSecond = "Meters per second";
            Units_Velocity_MetersPerSecond_Abbreviation = "m/s";
            Units_Velocity_CentimetersPerSecond = "Centimeters per second";
            Units_Velocity_CentimetersPerSecond_Abbreviation = "cm/s";
            Units_Velocity_MillimetersPerSecond = "Millimeters per second";
            Units_Velocity_MillimetersPerSecond_Abbreviation = "mm/s";
            Units_Velocity_KilometersPerHour = "Kilometers per hour";
            Units_Velocity_KilometersPerHour_Abbreviation = "km/h";
            Units_Velocity_FeetPerSecond = "Feet per second";
            Units_Velocity_FeetPerSecond_Abbreviation = "ft/s";
            Units_Velocity_InchesPerSecond = "Inches per second";
            Units_Velocity_InchesPerSecond_Abbreviation = "in/s";
            Units_Velocity_YardsPerSecond = "Yards per second";
            Units_Velocity_YardsPerSecond_Abbreviation = "yd/s";
            Units_Velocity_MilesPerHour = "Miles per hour";
            Units_Velocity_MilesPerHour_Abbreviation = "mph";
            Units_Velocity_Knots = "Knots";
            Units_Velocity_Knots_Abbreviation = "kn";
            Units_Velocity_FurlongsPerFortnight = "Furlongs per fortnight";
            Units_Velocity_FurlongsPerFortnight_Abbreviation = "furlongs/fortnight";
            // Volume units. Several gallon abbreviations equal their full names, so the
            // abbreviation gives no shorter form.
            Units_Volume_CubicMeter = "Cubic meters";
            Units_Volume_CubicMeter_Abbreviation = "m³";
            Units_Volume_Liter = "Liters";
            Units_Volume_Liter_Abbreviation = "L";
            Units_Volume_Megaliter = "Megaliters";
            Units_Volume_Megaliter_Abbreviation = "ML";
            Units_Volume_AcreFoot = "Acre feet";
            Units_Volume_AcreFoot_Abbreviation = "acre ft";
            Units_Volume_CubicFoot = "Cubic feet";
            Units_Volume_CubicFoot_Abbreviation = "ft³";
            Units_Volume_UsGallon = "US gallons";
            Units_Volume_UsGallon_Abbreviation = "US gallons";
            Units_Volume_UkGallon = "UK gallons";
            Units_Volume_UkGallon_Abbreviation = "UK gallons";
            Units_Volume_MillionUsGallon = "Million US gallons";
            Units_Volume_MillionUsGallon_Abbreviation = "Million US gallons";
            Units_Volume_MillionUkGallon = "Million UK gallons";
            Units_Volume_MillionUkGallon_Abbreviation = "Million UK gallons";
            // Status codes are treated as a unit so they can sit in unit-labelled columns.
            Units_SystemStatus_ErrorCodes = "Status codes";
            Units_SystemStatus_ErrorCodes_Abbreviation = "status codes";
            // Parameter_ entries name measured or configured quantities as column and axis
            // captions.
            Parameter_BatteryVoltageVolts = "Battery Voltage (V)";
            Parameter_BatteryCapacityAmpHours = "Battery Capacity (amp-hours)";
            Parameter_BatteryVoltage = "Battery voltage";
            Parameter_MaxFileSize = "Maximum file size (MB)";
            Parameter_DateTime = "Date/Time";
            Parameter_DateTime_LastSample = "Date/Time of Last Sample";
            Parameter_SampleNumber = "Sample number";
            Parameter_SampleTime = "Sample time";
            Parameter_SystemInWater = "System in water";
            Parameter_SampleStartTime = "Start time";
            // Noise captions run over the vertical beam and beams 1 through 4.
            Parameter_PingTime = "Ping time";
            Parameter_NoiseVB = "Vertical beam noise";
            Parameter_NoiseBeam1 = "Beam 1 noise";
            Parameter_NoiseBeam2 = "Beam 2 noise";
            Parameter_NoiseBeam3 = "Beam 3 noise";
            Parameter_NoiseBeam4 = "Beam 4 noise";
            // Depth appears as plain, pressure-based and vertical-beam variants under separate
            // ids.
            Parameter_PressureDepth = "Depth (pressure)";
            Parameter_Depth = "Depth";
            Parameter_Depthverticalbeam = "Depth (vertical beam)";
            Parameter_Temperature = "Temperature";
            Parameter_SoundSpeed = "Sound speed";
            Parameter_Pitchdeg = "Pitch (deg)";
            Parameter_Rolldeg = "Roll (deg)";
            Parameter_Pitch = "Pitch";
            Parameter_Roll = "Roll";
            Parameter_FlowRate = "Flow Rate";
            Parameter_Stage = "Stage";
            // Parameter_Velocity and Parameter_VelocityGeneral hold the same text under two ids,
            // each translated separately.
            Parameter_Velocity = "Velocity";
            Parameter_Flow = "Flow";
            Parameter_Volume = "Volume";
            Parameter_Area = "Area";
            Parameter_Velocitybeam = "Velocity (beam)";
            Parameter_Velocitymean = "Velocity (mean)";
            // Dotted names follow the "Group.Member" form; Parameter_VelocityX and
            // Parameter_VelocityXY_X share the same text.
            Parameter_VelocityBeam1 = "Velocity (beam).1";
            Parameter_VelocityBeam2 = "Velocity (beam).2";
            Parameter_VelocityGeneral = "Velocity";
            Parameter_VelocityX = "Velocity (XY).X";
            Parameter_VelocityY = "Velocity (XY).Y";
            Parameter_VelocityZ = "Z-Velocity";
            Parameter_VelocityXZ = "Velocity (XZ)";
            Parameter_VelocityXY = "Velocity (XY)";
            Parameter_VelocityXOneBeam = "Velocity (X-OBS)";
            Parameter_VelocityXY_X = "Velocity (XY).X";
            Parameter_VelocityXY_Y = "Velocity (XY).Y";
            Parameter_VelocityXYZ = "Velocity (XYZ)";
            Parameter_Speed = "Speed";
            Parameter_Direction = "Direction";
            Parameter_Vmean = "V_mean";
            Parameter_Meanvelocity = "Mean velocity";
            Parameter_Standarddeviationvel = "Standard deviation (vel)";
            Parameter_Flowsamplenumber = "Flow sample number";
            Parameter_Flowsampletime = "Flow sample time";
            Parameter_Flowsampleduration = "Flow sample duration";
            Parameter_Flowsampleinterval = "Flow sample interval";
            // The total, positive-only and negative-only volumes match the three totals that
            // HelpPopup_FlowSettings_FlowResetSample says are zeroed.
            Parameter_VolumeTotal = "Volume (total)";
            Parameter_VolumePositiveFlowOnly = "Volume (positive flow only)";
            Parameter_VolumeNegativeFlowOnly = "Volume (negative flow only)";
            Parameter_Volumepositive = "Volume (positive)";
            Parameter_Volumenegative = "Volume (negative)";
            Parameter_Powerlawexponent = "Power law exponent";
            Parameter_BestPowerLawExponent = "Best power law exponent";
            Parameter_PressureAdjustValue = "Pressure adjust value";
            // Temperature-mode and sound-speed labels pair with the
            // ModifySystemConfigurationSettings help texts above.
            Parameter_Watersalinityppt = "Water salinity (ppt)";
            Parameter_WaterTemperatureMode = "Temperature mode";
            Parameter_WaterUserTemperature = "User Temperature";
            Parameter_WaterSoundSpeedMode = "Sound speed mode";
            Parameter_WaterFixedSoundSpeed = "Fixed Sound speed";
            Parameter_HeadingOffset = "Heading offset (degrees)";
            Parameter_Sampledurationsec = "Sample duration (sec)";
            Parameter_Sampleintervalsec = "Sample interval (sec)";
            Parameter_Serialnumber = "Serial number";
            Parameter_Firmwareversion = "Firmware version";
            Parameter_DepthZ = "Depth / Z";
            Parameter_WidthY = "Width / Y";
            Parameter_None = "(none)";
            Parameter_Horizontalskew = "Horizontal skew";
            Parameter_VBpercentgood = "VB percent good";
            Parameter_Snr = "SNR";
            Parameter_Amplitude = "Amplitude";
            Parameter_Correlation = "Correlation";
            Parameter_Signalstrength = "Signal strength";
            Parameter_Noise = "Noise";
            Parameter_Pressureuncorrected = "Pressure (uncorrected)";
            Parameter_Pressureadjustvalueold = "Pressure adjust value-old";
            Parameter_Range = "Range";
            Parameter_YLocation = "Y-Location";
            // The unit sits in parentheses inside the caption text, so a translation moves it
            // along with the words.
            Parameter_Snrdb = "SNR (dB)";
            Parameter_AmplitudeCounts = "Amplitude (Counts)";
            Parameter_SystemStatus = "System status";
            Parameter_CellEnd = "Cell End";
            Parameter_VelocityIndex = "Index Velocity";
            Parameter_OverPressureState = "Overpressure State";
            Parameter_IceScore = "Ice Score";
            // CalibratePressure_ entries cover the calibration dialog buttons, prompts, results
            // and error lines.
            CalibratePressure_Repeat = "Repeat Pressure Calibration";
            CalibratePressure_TryManualPressureCalibration = "Try Manual Pressure Calibration";
            CalibratePressure_Exit = "Exit";
            CalibratePressure_Calibrate = "Calibrate Pressure Sensor";
            CalibratePressure_DoNotCalibrate = "Do Not Calibrate";
            CalibratePressure_ZeroPressureOffset = "Zero Pressure in Air";
            CalibratePressure_ManualPressureAdjustment = "Adjust Pressure in Water";
            // The underwater question and the depth prompt serve the in-water adjustment path.
            CalibratePressure_IsSystemUnderwater = "Is the instrument underwater or submerged?";
            CalibratePressure_ManualPressureDepth = "Please enter the depth from the top of the vertical beam to the water surface.";
            // This text and CalibratePressure_NotCalibrated are identical, under two separate ids.
            CalibratePressure_ManualMessage = "Do you want to calibrate the pressure sensor?";
            CalibratePressure_ZeroPressureSensor = "This function zeros the pressure sensor offset, which should only be performed with the system in air. If the system is underwater, use Pressure Calibration or Adjust Pressure in Water. Would you like to zero the pressure offset in air?";
            CalibratePressure_AdjustPressureInWater = "This function manually configures the pressure sensor offset, which requires the system depth. If you do not know the measured depth of the instrument, estimate the depth measured from the top of the vertical beam to the water surface.\n\nThe instrument will use the depth to compute a pressure sensor offset to remove the atmospheric pressure influence. After data collection begins, the instrument will automatically recalibrate the pressure sensor offset using the vertical beam.\n\nWould you like to continue?";
            CalibratePressure_NotCalibrated = "Do you want to calibrate the pressure sensor?";
            // {0} is the number of days since the last calibration; 3 gives "It has been 3 days
            // since...".
            CalibratePressure_DiffMessage = "It has been {0} days since the last pressure calibration. Do you want to calibrate the pressure sensor?";
            // Contains hard "\n" breaks in mid-sentence, so the text wraps where these breaks
            // stand; a translation must place its own.
            CalibratePressure_RecommendCalibrationInformation = "Since atmospheric conditions can change with time, we recommend\ncalibrating the pressure sensor prior to starting a deployment.\nThis can be performed with the system in air or in water with\nat least 0.1 m or 0.3 ft of stable water on top.";
            CalibratePressure_Success = "Adjust Pressure In Air command has been sent successfully.";
            // The depth limit is given in both metric and imperial units in the text.
            CalibratePressure_FailedResponse = "Pressure sensor calibration failed. Calibration requires the system to be dry in the air OR in stable conditions with sufficiently deep water (> 0.1 m / 0.3 ft).\n\nConsider repeating the calibration. If calibration continues to fail, you may need to relocate the sensor.";
            CalibratePressure_SuccessInAir = "Pressure calibration successful (in air)";
            CalibratePressure_SuccessInWater = "Pressure calibration successful (in water)";
            // Error lines for calibration failures, each starting with "Error:".
            CalibratePressure_ErrorNotReliableVb = "Error: Vertical beam data not reliable enough for calibration.";
            CalibratePressure_ErrorNotValidVb = "Error: No valid vertical beam samples.";
            CalibratePressure_ErrorFullPipe = "Error: Cannot perform pressure calibration in full or nearly full pipe.";
            CalibratePressure_ErrorDownLooking = "Error: Cannot perform pressure calibration in water with DOWN looking system.";
            // Recorder and channel-shape check dialogs each offer starting normally, starting with
            // a reduced function, or not starting.
            RecorderCheck_Title = "Recorder";
            RecorderCheck_StartDataCollection = "Start data collection";
            RecorderCheck_StartDataCollectionWithoutRecording = "Start data collection without recording";
            RecorderCheck_DoNotStartDataCollection = "Do not start data collection";
            ChannelShapeCheck_Title = "Channel Shape";
            ChannelShapeCheck_StartDataCollection = "Start IQ without flow calculations";
            ChannelShapeCheck_DoNotStartDataCollection = "Do not start IQ";
            // Y-scale validation messages: a missing min, a missing max, or a min not below max,
            // for each of the two axes.
            ChartYScaleConfiguration_Error_LeftYMinMax = "Left Y min should be less than left Y max.";
            ChartYScaleConfiguration_Error_LeftYMax = "Enter Left Y max.";
            ChartYScaleConfiguration_Error_LeftYMin = "Enter Left Y min.";
            ChartYScaleConfiguration_Error_RightYMinMax = "Right Y min should be less than right Y max.";
            ChartYScaleConfiguration_Error_RightYMax = "Enter Right Y max.";
            ChartYScaleConfiguration_Error_RightYMin = "Enter Right Y min.";
            // Labels for the Y-scale dialog; the automatic-scaling checkboxes switch off the
            // manual min/max fields.
            ChartYScaleConfiguration_Title = "Configure default chart Y scales";
            ChartYScaleConfiguration_LeftYMin = "Left Y min";
            ChartYScaleConfiguration_RightYMin = "Right Y min";
            ChartYScaleConfiguration_LeftYMax = "Left Y max";
            ChartYScaleConfiguration_RightYMax = "Right Y max";
            ChartYScaleConfiguration_Automatic_Left_Axis = "Use Automatic Scaling for Left Axis";
            ChartYScaleConfiguration_Automatic_Right_Axis = "Use Automatic Scaling for Right Axis";
            // XY-axis dialog labels and errors.
            ChartXYScaleConfiguration_Title = "Configure chart axes";
            // This id is spelled ChartXYScaleConfiguraiton_XaxisMinimum; translation files must
            // use that exact spelling to reach it.
            ChartXYScaleConfiguraiton_XaxisMinimum = "X-axis minimum";
            ChartXYScaleConfiguration_XaxisMaximum = "X-axis maximum";
            ChartXYScaleConfiguration_YaxisMinimum = "Y-axis minimum";
            ChartXYScaleConfiguration_YaxisMaximum = "Y-axis maximum";
            ChartXYScaleConfiguration_UseAutoScalingOnXaxis = "Use automatic scaling on X-axis";
            ChartXYScaleConfiguration_UseAutoScalingOnYaxis = "Use automatic scaling on Y-axis";
            ChartXYScaleConfiguration_ScaleConfigurationError = "Axis minimum should be less than axis maximum";
            ChartXYScaleConfiguration_MinimumValueMissing = "Please enter an axis minimum value";
            ChartXYScaleConfiguration_MaximumValueMissing = "Please enter an axis maximum value";
            // COM port list and manual-number dialogs.
            ComportList_Title = "Select a COM Port";
            ComportBox_Title = "Enter a COM Port Number";
            ComportNumber_TextBoxLabel = "COM Port Number:";
            // CSV import wizard captions; the Y/Z column names cover open channel points and pipe
            // top/bottom pairs.
            CsvImportWizard_Title = "Csv import";
            CsvImportWizard_EmptyFile = "File is empty.";
            CsvImportWizard_FileContents = "File contents:";
            CsvImportWizard_FieldNames = "Field names on first line";
            CsvImportWizard_ImportType = "Import type";
            CsvImportWizard_Width_Y = "Width (Y)";
            CsvImportWizard_Height_Z = "Height (Z)";
            CsvImportWizard_Height_Bottom_Z = "Height Bottom (Z)";
            CsvImportWizard_Height_Top_Z = "Height Top (Z)";
            CsvImportWizard_Invert_Z = "Invert Z";
            // Uses "\r\n" rather than the "\n" used elsewhere and takes the skipped-row count as
            // {0}, so 2 gives "...conversion errors: 2." and then Continue? on the next line.
            CsvImportWizard_RowsToBeSkippedDueToConversionError = "Number of rows to be skipped due to conversion errors: {0}.\r\nContinue?";
            // Battery life dialog; its inputs match Parameter_BatteryVoltageVolts and
            // Parameter_BatteryCapacityAmpHours.
            EstimateBatteryLife_Title = "Estimate Battery Life";
            EstimateBatteryLife_Calculate = "Calculate";
            EstimateBatteryLife_Description = "Input the nominal voltage and capacity of the battery that will be used to power the IQ.  Estimated battery life will be calculated based on the current operating parameters.";
            EstimateBatteryLife_Days = "Estimated Battery Life (days)";
            // VelocityIndexingDisplay_ entries serve the indexing window: chart and timing labels,
            // status lines, restore progress and warnings.
            RealTimeDisplay_Title = "Real Time Display";
            VelocityIndexingDisplay_Title = "Velocity Indexing Mode";
            VelocityIndexingDisplay_ChartSelection = "Chart Selection";
            VelocityIndexingDisplay_InstrumentStatus = "Instrument Status";
            VelocityIndexingDisplay_SamplesRemaining = "Samples Remaining";
            VelocityIndexingDisplay_TimeRemaining = "Time Remaining";
            VelocityIndexingDisplay_IndexSampleDuration = "Sample Duration";
            VelocityIndexingDisplay_IndexSampleInterval = "Sample Interval";
            VelocityIndexingDisplay_IndexTimeSpan = "Indexing Time Span";
            // Minute and second unit suffixes shown beside the indexing time fields.
            VelocityIndexingDisplay_IndexMinutes = "(min)";
            VelocityIndexingDisplay_IndexSeconds = "(sec)";
            VelocityIndexingDisplay_ChartXLabelDistance = "Distance";
            VelocityIndexingDisplay_CloseButtonToolTip = "The CLOSE button will close this window but Velocity Indexing will continue to run. Use the STOP button if you would like to cancel Velocity Indexing and return the instrument to its original settings.";
            VelocityIndexingDisplay_Sampling = "Sampling";
            VelocityIndexingDisplay_IdleNotSampline = "Idle not sampling";
            // This id is spelled VelocityIndexingDispaly_EndOfVelocityIndexing; lookups and
            // language files must match that spelling.
            VelocityIndexingDispaly_EndOfVelocityIndexing = "Velocity Indexing time has expired";
            VelocityIndexingDisplay_VelocityIndexingCancelled = "Velocity Indexing was cancelled";
            // Save, switch and restore captions trace the configuration swap that indexing
            // performs.
            VelocityIndexingDisplay_SavingConfiguration = "Saving configuration";
            VelocityIndexingDisplay_IndexingConfiguration = "Changing to Velocity Indexing configuration";
            VelocityIndexingDisplay_RestoreConfiguration = "Restoring original configuration";
            VelocityIndexingDisplay_LostConfiguration = "ERROR, configuration was lost, restoring default settings.";
            VelocityIndexingDisplay_CloseDisplayAutomatically = "Close display automatically when finished";
            // Its exact wording is quoted inside VelocityIndexingDisplay_InstrumentWillNotRestart
            // below, and the two are translated separately.
            VelocityIndexingDisplay_AutomaticallyRestartSampling = "Automatically start sampling when finished";
            VelocityIndexingDisplay_StopDataCollectionWarning = "Data collection must be stopped to begin Velocity Indexing; collection will automatically resume when Velocity Indexing is complete.\n\nStop data collection to begin Velocity Indexing Sampling?";
            VelocityIndexingDisplay_Restarting = "Restarting data collection with original settings";
            VelocityIndexingDisplay_WindowWillClose = "Window will close in a few minutes";
            VelocityIndexingDisplay_SystemRestartedSuccessfully = "System restarted successfully";
            VelocityIndexingDisplay_SystemSDI12Restart = "System is ready for SDI-12 commands.";
            VelocityIndexingDisplay_CheckingSystemSettings = "Checking system settings";
            VelocityIndexingDisplay_SystemSettingsCheckFailed = "System settings check FAILED";
            VelocityIndexingDisplay_SystemSettingsCheckOk = "System settings check OK";
            VelocityIndexingDisplay_StartingSystemPleaseWait = "System is now starting, please wait";
            VelocityIndexingDisplay_OriginalSettingsSuccessfullyRestored = "Original data collection settings successfully restored.";
            VelocityIndexingDisplay_ProblemRestoringOriginalSettings = "There was a problem restoring the original settings.";
            // The restart-warning lines are the failure counterparts of the success lines just
            // above.
            VelocityIndexingDisplay_SystemDidNotRestartWarning = "WARNING!! System did not restart, check all settings and restart manually";
            // Contains escaped double quotes around the checkbox caption, which must match
            // VelocityIndexingDisplay_AutomaticallyRestartSampling to make sense.
            VelocityIndexingDisplay_InstrumentWillNotRestart = "The current Velocity Indexing settings will return the instrument to idle (not sampling) after the indexing time finishes. If you would like the instrument to restart sampling, cancel this warning and check \"Automatically start sampling when finished\" before continuing. If you do NOT want the instrument to restart, select OK.";
            VelocityIndexingDisplay_VelocityIndexingDidNotStart = "There was a problem starting Velocity Indexing. Please try again. If this problem continues to occur, please exit Velocity Indexing, download all of your data files, and format the recorder before continuing.";
            // This id is spelled VelocityIndxingDisplay_LostConnection; matching by field name
            // requires that exact form.
            VelocityIndxingDisplay_LostConnection = "WARNING!! The connection to the instrument was lost while Velocity Indexing.";
            VelocityIndexingDisplay_OkToDisconnect = "Velocity Indexing has successfully started.  It is now OK to close this dialog and disconnect your computer.  The instrument will continue sampling and will return to its original sampling configuration after Velocity Indexing is complete.";
            RecorderFileConfigurationViewer_Title = "Recorded file system configuration";
            // Recalculate-flow dialog: three action choices plus the site memory checkbox.
            RecalculateFlow_Title = "Recalculate flow";
            RecalculateFlow_NewSettings = "Recalculate flow with new settings";
            RecalculateFlow_Revert = "Revert to original flow calculations";
            RecalculateFlow_Exit = "Exit without changes";
            RecalculateFlow_UseSiteMemory = "Use site memory";
            ResetAndFirmwareUpgrade_Title = "Reset And Firmware Upgrade";
            // Both messages take the port number as {0}; with 4 they say "...detected on port
            // number 4...".
            ResetAndFirmwareUpgrade_Description = "A system was detected on port number {0} during its initialization period. \nDo you wish to start the IQ firmware, or perform a firmware upgrade?";
            ResetAndFirmwareUpgrade_StartFirmwareFailed = "A system was detected on port number {0} during its initialization period. \nFailed to start the firmware. Do you want to upgrade the firmware?";
            ResetAndFirmwareUpgrade_StartIQFirmware = "Start IQ firmware";
            ResetAndFirmwareUpgrade_UpgradeIQFirmware = "Upgrade IQ firmware";
            // Recover-instrument steps, shown one dialog at a time. The wait times and voltage are
            // written into the text.
            RecoverInstrument_Title = "Recover instrument";
            RecoverInstrument_IntroMessage = "The following dialogs will guide you through the process of reestablishing communications with an IQ instrument.  Would you like to continue?";
            RecoverInstrument_AlreadyConnectedMessage = "It appears you are already connected with an IQ system. The recovery process cannot continue if the COM Port is in use. Disconnect from the instrument and restart the Instrument Recovery process.";
            RecoverInstrument_CheckCablesAndWiresMessage = "Please make sure that all cables and wires are secure and properly connected.";
            RecoverInstrument_CheckPowerMessage = "Please confirm that power is on, properly connected, and at least 10 volts.";
            RecoverInstrument_BeginRecoveryMessage = "We will now begin the recovery process. Select OK to continue or CANCEL to quit.";
            RecoverInstrument_SelectComPortMessage = "Please select the COM Port that the IQ is connected to.";
            RecoverInstrument_DisconnectPowerMessage = "Please disconnect power to the instrument (turn the power off) and click OK.";
            RecoverInstrument_ReconnectPowerMessage = "Please wait 20 to 30 seconds, and then reconnect power to the instrument (turn the power on). After you have reconnected the power, click OK to continue.";
            RecoverInstrument_ConnectToInstrumentMessage = "Please wait 5 seconds, and then click the OK button to connect to the instrument.";
            FlowDisplayFirmwareUpgrade_Title = "Flow Display Firmware Upgrade";
            FlowDisplayFirmwareUpgrade_Failed = "Firmware upgrade failed";
            // Steps are laid out with "\n\t" and numbered by hand; the block character is
            // non-ASCII and read correctly from UTF-8 language files.
            FlowDisplayFirmwareUpgrade_Instructions = "To upgrade the flow display firmware, the display must be placed in upgrade mode:\n\t1. Disconnect power from flow display and wait 5 seconds.\n\t2. Disconnect IQ cable from flow display.\n\t3. While holding down both flow display buttons, connect power to the display.\n\t4. Two rows of solid blocks (∎) on the display will indicate it is in upgrade mode. If you do not see these blocks, repeat above steps.\n\t5. In upgrade mode, click OK to begin the upgrade.";
            // Closing instructions use the same "\n\t" numbered layout as the upgrade
            // instructions.
            FlowDisplayFirmwareUpgrade_Close = "The flow display upgrade is now complete.\n\t1. Disconnect power from flow display and wait 5 seconds\n\t2. Reconnect IQ cable\n\t3. Reconnect power and continue normal operation";
            FlowDisplayCalibration_Title = "Flow Display Calibration";
            // Explains the 5-second delay that the three button messages below repeat.
            FlowDisplayCalibration_Instruction = "This dialog is used to calibrate the optional 4-20 mA output channels on the flow display. By collecting data at known levels on the user’s data acquisition system, you can calibrate the output current levels.\n\nIt takes 5 seconds from the time any button is pressed until the flow display starts outputting the given current level.";
            // Three current levels (min 4 mA, mid 12 mA, max 20 mA) each have a caption, a button
            // text and a pressed message.
            FlowDisplayCalibration_OutputMinCurrentLevel = "Output Min Current Level";
            FlowDisplayCalibration_Output4mA = "Output 4 mA";
            FlowDisplayCalibration_OutputMaxCurrentLevel = "Output Max Current Level";
            FlowDisplayCalibration_Output20mA = "Output 20 mA";
            FlowDisplayCalibration_OutputMidRangeCurrentLevel = "Output Mid Range Current Level";
            FlowDisplayCalibration_Output12mA = "Output 12 mA";
            FlowDisplayCalibration_Output4mAButton = "Output 4 mA button was pressed and the corresponding values will be set in 5 seconds";
            FlowDisplayCalibration_Output20mAButton = "Output 20 mA button was pressed and the corresponding values will be set in 5 seconds";
            FlowDisplayCalibration_Output12mAButton = "Output 12 mA button was pressed and the corresponding values will be set in 5 seconds";
            // Reset Site Memory dialog: the manual prompt, the prompt after flow settings change,
            // and the idle prompt with {0} days.
            ResetSiteMemory_Title = "Reset Site Memory";
            ResetSiteMemory_DoNotReset = "Do Not Reset";
            ResetSiteMemory_ManualMessage = "This function clears all memory related to the flow conditions at a site. This include total volume and parameters relating to flow conditions in the channel. This should be done whenever a system is installed at a new site. Continue?";
            ResetSiteMemory_Message = "You have changed one or more parameters that affect flow calculations. If you are moving this instrument to a new site or if the channel conditions have changed significantly, reset the site memory.\n\nIMPORTANT: Resetting site memory will also reset the volume calculations to start from 0. If you do not wish to restart volume calculations, do NOT reset site memory.";
            // {0} is the idle day count; 45 gives "It has been 45 days since the system last
            // collected data."
            ResetSiteMemory_DiffMessage = "It has been {0} days since the system last collected data. If the flow conditions have changed, you may want to reset the site memory to allow the IQ to learn the new flow conditions.\n\nIMPORTANT: Resetting site memory will also reset the volume calculations to start from 0. If you do not wish to restart volume calculations, do NOT reset site memory.";
            ResetSiteMemory_Success = "Initialize Site Reset command has been sent successfully.";
            SetSystemClock_ConsiderResettingClock = "Do you want to reset the system clock?";
            // Built by concatenating SetSystemClock_ConsiderResettingClock, which must be assigned
            // first. The copy is the English text at this moment, so translating only the question
            // leaves this sentence's ending in English.
            SetSystemClock_DifferByTime = "The system clock differs from the PC clock by {0}. " + SetSystemClock_ConsiderResettingClock;
            // Takes {0} days and {1} for the remainder and also appends the English question.
            // Formatting with 2 and a time text gives "...by 2 days, <time>. Do you want to reset
            // the system clock?".
            SetSystemClock_DifferByDays = "The system clock differs from the PC clock by {0} days, {1}. " + SetSystemClock_ConsiderResettingClock;
            SetSystemClock_Success = "System Clock has been reset";
            SetSystemClock_Failed = "Failed to set System Clock.";
            // Settings_ entries label the settings page; most pair with a
            // HelpPopup_SoftwareSettings_* text above.
            Settings_Title = "Settings";
            Settings_Main = "Main";
            Settings_SpecifyFolder = "Please specify a correct folder for the downloaded files.";
            Settings_SelectFolder = "Select downloaded files folder";
            Settings_Background = "System configuration view background";
            Settings_DisplaySettings = "Graphical and Tabular Display Settings";
            Settings_DefaultValues = "Set to Default Values";
            Settings_MaximumBaudRate = "Maximum baud rate";
            Settings_ScanBelow57600 = "Scan baud rates below 57600";
            Settings_ProfileExport = "Profile Data Export";
            Settings_VerifySystemClock = "Verify System Clock";
            Settings_MaximumTimeDifference = "Max Time Difference (seconds)";
            Settings_VerifySiteMemory = "Verify Site Memory";
            Settings_MaximumIdleTime = "Max Idle Time (days)";
            Settings_PressureCalibration = "Check Pressure Calibration";
            Settings_IQFolder = "IQ data folder";
            // The units note says these units do not apply to serial or Modbus output; the metric
            // and English default buttons follow it.
            Settings_Units_Description = "These units settings are for data viewed in the IQ software and the Real Time Display window. These settings are not applied to the RS232 Serial / Modbus output data. To change the units of output data sent to the serial port, see the Output Settings section on the System Configuration page.";
            Settings_Units_DefaultMetric = "Set default Metric units";
            Settings_Units_DefaultEnglish = "Set default English units";
            // Velocity configuration section labels for side-looking multi-cell settings and
            // filters.
            VelocityConfigurationSection_Title = "Velocity configuration";
            VelocityConfigurationSection_SlCellStart = "Integrated velocity cell begin";
            VelocityConfigurationSection_SlCellEnd = "Integrated velocity cell end";
            VelocityConfigurationSection_SideLookingNumberOfCells = "Number of multi-cells";
            VelocityConfigurationSection_SideLookingBlankingDistance = "Multi-cell blanking distance";
            VelocityConfigurationSection_SideLookingMultiCellBeginDistance = "Multi-cell begin distance";
            VelocityConfigurationSection_SideLookingCellSize = "Multi-cell size";
            VelocityConfigurationSection_UseReverseFlow = "Use Reverse Flow";
            VelocityConfigurationSection_UseVelocityFilter = "Use Velocity Filter";
            VelocityConfigurationSection_UseSnrFilter = "Use SNR to adjust sample volume";
            VelocityConfigurationSection_EnableSmartPulse = "Use SmartPulse";
            // ChannelShapeSection_ labels; FlowConfigurationSection_ below repeats many of the
            // same texts under its own ids.
            ChannelShapeSection_Title = "Channel shape";
            ChannelShapeSection_Geometrytype = "Geometry type";
            ChannelShapeSection_Surveyorigin = "Survey origin";
            ChannelShapeSection_Channeldepth = "Channel depth";
            ChannelShapeSection_Topwidth = "Top width";
            ChannelShapeSection_Bottomwidth = "Bottom width";
            ChannelShapeSection_Pipediameter = "Pipe diameter";
            ChannelShapeSection_Pipewidth = "Pipe width";
            ChannelShapeSection_Pipeheight = "Pipe height";
            ChannelShapeSection_InstrumentY = "Instrument Y";
            ChannelShapeSection_InstrumentZ = "Instrument Z";
            ChannelShapeSection_ChannelTypeNotValid = "The selected channel type is not supported by your instrument.";
            // Uses two apostrophes as an inch mark and states the recommended size range in text;
            // StatusCode_Bit11 gives the short form of the same warning.
            ChannelShapeSection_PipeExceedsSizeRequirements = "One or more pipe dimensions are outside of the recommended limits of 0.46 m (18'') to 1.83 m (72'').  Theoretical flow calculations may not be accurate for this configuration.  A velocity index may be necessary for accurate flow data in this pipe.";
            ChannelShapeSection_IqOrientation = "IQ Orientation";
            ChannelShapeSection_IqVelocityCells = "IQ Velocity Cells";
            ChannelShapeSection_NumberOfCells = "Number of cells (center)";
            ChannelShapeSection_BlankingDistance = "Blanking distance (center)";
            ChannelShapeSection_CellSize = "Cell size (center)";
            ChannelShapeSection_NumberOfCellsSkew = "Number of cells (skew)";
            ChannelShapeSection_BlankingDistanceSkew = "Blanking distance (skew)";
            ChannelShapeSection_CellSizeSkew = "Cell size (skew)";
            // Flow configuration labels duplicate the channel shape and flow settings texts, so
            // every copy needs its own translation entry.
            FlowConfigurationSection_Title = "Flow configuration";
            FlowConfigurationSection_MeanVelocityEquationType = "Mean velocity equation type";
            FlowConfigurationSection_RememberTotalVolume = "Remember total volume";
            FlowConfigurationSection_VelocityThreshold = "Velocity threshold";
            FlowConfigurationSection_FlowThreshold = "Flow threshold";
            FlowConfigurationSection_StageThreshold = "Stage threshold";
            FlowConfigurationSection_Geometrytype = "Geometry type";
            FlowConfigurationSection_Surveyorigin = "Survey origin";
            FlowConfigurationSection_Channeldepth = "Channel depth";
            FlowConfigurationSection_Topwidth = "Top width";
            FlowConfigurationSection_Bottomwidth = "Bottom width";
            FlowConfigurationSection_Pipediameter = "Pipe diameter";
            FlowConfigurationSection_Pipewidth = "Pipe width";
            FlowConfigurationSection_Pipeheight = "Pipe height";
            FlowConfigurationSection_InstrumentY = "Instrument Y";
            FlowConfigurationSection_InstrumentZ = "Instrument Z";
            FlowConfigurationSection_ChannelTypeNotValid = "The selected channel type is not supported by your instrument.";
            FlowConfigurationSection_IqOrientation = "Orientation";
            // Flow settings section labels; the last pair matches the reset-volume helps above.
            FlowSettingsSection_Title = "Flow settings";
            FlowSettingsSection_MeanVelocityEquationType = "Mean velocity equation type";
            FlowSettingsSection_RememberTotalVolume = "Remember total volume";
            FlowSettingsSection_VelocityThreshold = "Velocity threshold";
            FlowSettingsSection_FlowThreshold = "Flow threshold";
            FlowSettingsSection_StageThreshold = "Stage threshold";
            FlowSettingsSection_UseReverseFlow = "Use Reverse Flow";
            FlowSettingsSection_UseVelocityFilter = "Use Velocity Filter";
            FlowSettingsSection_UseResetFlowSample = "Use Reset Flow Volume";
            FlowSettingsSection_ResetFlowSample = "Reset Flow Volume";
            // Footer captions. The disabled-button tooltip has a hard "\n" break.
            FooterSection_PrintConfiguration = "Print Configuration";
            FooterSection_ExportConfiguration = "Export configuration";
            FooterSection_StartDataCollection = "Start Data Collection";
            FooterSection_StopDataCollection = "Stop Data Collection";
            FooterSection_DaysRemaining = "days remaining";
            FooterSection_Recorder = "Recorder";
            FooterSection_StartDaqButtonDisabledTooltip = "Real Time Data Output is set to SDI-12. All sampling activity\nis currently controlled by SDI-12 commands from data logger.";
            // Small section titles for state, temperature/salinity and output settings.
            IqStateSection_Title = "IQ state";
            IqStateSection_FlowRate = "Flow rate";
            TemperatureSalinitySection_Title = "Temperature salinity settings";
            // This id is spelled TemperatureSalinitySeciont_UseIceDetection and must be matched
            // that way.
            TemperatureSalinitySeciont_UseIceDetection = "Use ice detection";
            // Output section labels, mirroring the RealTimeOutputEditor_ and help texts for Modbus
            // and SDI-12.
            RealTimeOutputSection_Title = "Output settings";
            RealTimeOutputSection_OutputCoordinateSystem = "Output Coordinate System";
            RealTimeOutputSection_Outputtype = "Output type";
            RealTimeOutputSection_Modbusaddress = "Modbus address";
            RealTimeOutputSection_Modbusbaudrate = "Modbus baud rate";
            RealTimeOutputSection_Modbusparity = "Modbus parity";
            RealTimeOutputSection_Modbusoutputformat = "Modbus output format";
            RealTimeOutputSection_SDI12address = "SDI-12 address";
            RealTimeOutputSection_SDI12format = "SDI-12 output format";
            RealTimeOutputSection_Channel = "Channel";
            // Site details labels; the help popups for these fields give their length limits.
            SiteDetailsSection_Title = "Site details";
            SiteDetailsSection_Filename = "File name";
            SiteDetailsSection_Sitename = "Site name";
            SiteDetailsSection_Operatorname = "Operator name";
            SiteDetailsSection_Comments = "Comments";
            // Data collection schedule labels; the recorder life figure is shown with the "days"
            // word below.
            DataCollectionScheduleSection_Title = "Data collection schedule";
            DataCollectionScheduleSection_RecordMultiCelldata = "Record Multi Cell Data";
            DataCollectionScheduleSection_RecordBeamCheckData = "Record diagnostic beam check data";
            DataCollectionScheduleSection_RecordExtendedDiagnosticsData = "Record extended diagnostics data";
            DataCollectionScheduleSection_Alignsampletohour = "Align sample to hour";
            DataCollectionScheduleSection_Recorderlife = "Recorder life";
            DataCollectionScheduleSection_days = "days";
            // Stage-area equation editor labels; min/max stage pairs with
            // ValidationError_MinMaxStage.
            AreaEquationEditor_Stagelimits = "Stage limits";
            AreaEquationEditor_Minstage = "Min stage";
            AreaEquationEditor_Maxstage = "Max stage";
            AreaEquationEditor_Equationformat = "Equation format";
            AreaEquationEditor_Type = "Type";
            // Channel shape editor commands and section names for survey points and equations.
            ChannelShapeEditor_Importchannelinfo = "Import channel info";
            ChannelShapeEditor_DefaultMultiCellSettings = "Default Multi-cell settings";
            ChannelShapeEditor_Instrumentnotdrawntoscale = "Instrument not drawn to scale";
            ChannelShapeEditor_Channeltype = "Channel type";
            ChannelShapeEditor_Appendsurveypoint = "Append point";
            ChannelShapeEditor_Insertsurveypoint = "Insert point";
            ChannelShapeEditor_Deletesurveypoint = "Delete point";
            ChannelShapeEditor_Stageareaequations = "Stage-area equations";
            ChannelShapeEditor_Deleteequation = "Delete equation";
            ChannelShapeEditor_Editequation = "Edit equation";
            ChannelShapeEditor_Addequation = "Add equation";
            ChannelShapeEditor_bottom = "bottom";
            ChannelShapeEditor_Ztop = "Z top";
            ChannelShapeEditor_SurveyData = "Survey data";
            ChannelShapeEditor_VelocitySettings = "Velocity settings";
            ChannelShapeEditor_MulitCellSettings = "Multi-cell settings";
            ChannelShapeEditor_ChannelSettings = "Channel settings";
            ChannelShapeEditor_FlowSettings = "Flow settings";
            // Index flow editor labels; the three coefficients appear together in the equation
            // string below.
            FlowSettingsEditor_Equationtype = "Equation type";
            FlowSettingsEditor_Velocitytype = "Velocity type";
            FlowSettingsEditor_Velocityoffset = "Velocity offset";
            FlowSettingsEditor_Velocitycoefficient = "Velocity coefficient";
            FlowSettingsEditor_Stagecoefficient = "Stage coefficient";
            // A displayed formula, not evaluated here. With offset 0.02, velocity 1.0, velocity
            // coefficient 0.9, stage 2 and stage coefficient 0.05 it reads 0.02 + 1.0*(0.9 + 0.1)
            // = 1.02.
            FlowSettingsEditor_VelocityEquation = "V_mean = VelocityOffset + Velocity*(VelocityCoeff + Stage*StageCoeff)";
            // Volume initialization and threshold labels, in the same pairing as the flow-settings
            // help popups.
            FlowSettingsEditor_Totalvolume = "Total volume";
            FlowSettingsEditor_Initializevolume = "Initialize volume";
            FlowSettingsEditor_Initialvolumevalue = "Initial volume value";
            FlowSettingsEditor_Usevelocitythreshold = "Use velocity threshold";
            FlowSettingsEditor_Velocitythreshold = "Velocity threshold";
            FlowSettingsEditor_Useflowthreshold = "Use flow threshold";
            FlowSettingsEditor_Flowthreshold = "Flow threshold";
            FlowSettingsEditor_Usestagethreshold = "Use stage threshold";
            FlowSettingsEditor_Stagethreshold = "Stage threshold";
            FlowSettingsEditor_Reverseflow = "Reverse flow direction";
            FlowSettingsEditor_VelocityFilter = "Use Velocity Filter";
            // Real-time output editor labels, including the per-channel analog grid columns.
            RealTimeOutputEditor_Title = "Real time data (Units selection/Modbus/SDI-12/Analog)";
            RealTimeOutputEditor_ChannelNumber = "Channel";
            RealTimeOutputEditor_Datavariable = "Data variable";
            RealTimeOutputEditor_Minvalue = "Min value";
            RealTimeOutputEditor_Maxvalue = "Max value";
            RealTimeOutputEditor_CoordinateSystem = "Coordinate System";
            RealTimeOutputEditor_Configuration = "Configuration";
            // Set-clock dialog labels; the two buttons pair with SetSystemClock_Success and
            // SetSystemClock_Failed.
            SetClockEditor_Title = "Set System Clock";
            SetClockEditor_ResetClock = "Reset Clock";
            SetClockEditor_DoNotChangeClock = "Do Not Change Clock";
            SetClockEditor_SystemDateTime = "System Date Time";
            SetClockEditor_DifferencePCIQTime = "Difference Between PC and IQ Time";
            SetClockEditor_PCDateTime = "PC Date Time";
            SetClockEditor_ReferenceDateTime = "Reference Date Time";
            // Standard settings editor group and battery labels.
            StandardSettingsEditor_General = "General";
            StandardSettingsEditor_Daysremaining = "Days remaining";
            StandardSettingsEditor_Battery = "Battery";
            StandardSettingsEditor_BatteryVoltagevolts = "Battery Voltage (volts)";
            // System information section labels: status, live data, indexing, download and
            // recorder space.
            SystemInformationSection_Title = "System information";
            SystemInformationSection_Datafiles = "Data files";
            SystemInformationSection_Status = "Status";
            SystemInformationSection_Collectingdata = "Collecting data";
            SystemInformationSection_Idlenotcollectingdata = "Idle (not collecting data)";
            SystemInformationSection_RecorderError = "RECORDER ERROR";
            SystemInformationSection_ViewLiveData = "View Live Data";
            SystemInformationSection_VelocityIndexingMode = "Velocity Indexing Mode";
            SystemInformationSection_Downloaddata = "Download data";
            SystemInformationSection_AvailableRecorderSpace = "Available recorder space";
            SystemInformationSection_FlowDisplay = "Flow Display";
            SystemInformationSection_NotPresent = "Not present";
            // Both display-present texts take the display version as {0}; "2.1" gives "Standard
            // display present (ver 2.1)".
            SystemInformationSection_StandardDisplayPresent = "Standard display present (ver {0})";
            SystemInformationSection_AnalogOutputPresent = "Display with 4-20 mA present (ver {0})";
            SystemInformationSection_NotRecording = "RECORDER DISABLED (NOT RECORDING)";
            // Status display and ribbon captions for utilities, settings files and advanced
            // operations.
            SystemStatusDisplayControl_Batterylife = "Battery life";
            SystemStatusDisplayControl_Printing = "Printing";
            SystemStatusDisplayControl_Systemconfiguration = "System configuration";
            SystemConfigurationRibbon_LoadSettings = "Load Settings";
            SystemConfigurationRibbon_SaveSettings = "Save Settings";
            SystemConfigurationRibbon_Saveas = "Save as...";
            SystemConfigurationRibbon_Utilities = "Utilities";
            SystemConfigurationRibbon_FlowDisplayUpgrade = "Flow display upgrade";
            SystemConfigurationRibbon_Firmwareupgrade = "Firmware upgrade";
            SystemConfigurationRibbon_FirmwareUpgradeSuccess = "Firmware upgrade successful.";
            SystemConfigurationRibbon_AdvancedUtilities = "Advanced Utilities";
            SystemConfigurationRibbon_Factorydefaults = "Factory defaults";
            SystemConfigurationRibbon_Directconnection = "Direct connection";
            SystemConfigurationRibbon_Loadconfiguration = "Load configuration";
            SystemConfigurationRibbon_Saveconfiguration = "Save configuration";
            SystemConfigurationRibbon_Modifyconfiguration = "Modify configuration";
            SystemConfigurationRibbon_EnableExtendedDiagnosticsRecording = "Enable extended diagnostics recording";
            // Points users to the Standard Settings editor when the diagnostics recording is
            // already on.
            SystemConfigurationRibbon_ExtendedDiagnosticsRecordingAlreadyEnabled = "Extended diagnostics recording is already enabled. Please use the Standard Settings editor to change this setting.";
            SystemConfigurationRibbon_SystemReset = "System reset";
            SystemConfigurationRibbon_ComPortReset = "COM port reset";
            SystemConfigurationRibbon_Operations = "Operations";
            SystemConfigurationRibbon_4To20mACalibration = "4-20 mA Calibration";
            // DeviceConfiguration_ messages report channel definition errors; the maximums take
            // their limit as {0}.
            DeviceConfiguration_Minimumsurveypositions = "Minimum 2 survey positions required.";
            DeviceConfiguration_Maximumsurveypositions = "Maximum number of survey positions is {0}.";
            DeviceConfiguration_Minimumpoints = "Minimum 3 points required.";
            DeviceConfiguration_Maximumpoints = "Maximum number of points allowed is {0}.";
            DeviceConfiguration_Channeltoowide = "Channel too wide.";
            DeviceConfiguration_Channeltoodeep = "Channel too deep.";
            DeviceConfiguration_Noequationsdefined = "No equations defined.";
            DeviceConfiguration_Toomanyequations = "Too many equations.";
            DeviceConfiguration_Mixmaxstagesnotvalid = "Min/max stages not valid.";
            DeviceConfiguration_Allconstantszero = "All constants are 0.";
            // Explains that stage ranges must not overlap, one equation per stage value.
            DeviceConfiguration_StageEquationsNotConsecutive = "Equation stages not consecutive. Each equation must be defined for an independent range of stage values. The range of stage values should line up with no overlap so only one equation is used for each stage.";
            // The three Y-order messages take the offending Y location as {0}; a value of 4.5
            // gives "...at Y location (4.5)...".
            DeviceConfiguration_YAscendingOrder = "The order of survey points must have Y locations either all in ascending order or all in descending order. The survey points begin with locations in ascending Y order, but at Y location ({0}) the Y location decreases. This must be corrected to provide a valid channel definition.";
            DeviceConfiguration_YDescendingOrder = "The order of survey points must have Y locations either all in ascending order or all in descending order. The survey points begin with locations in descending Y order, but at Y location ({0}) the Y location increases. This must be corrected to provide a valid channel definition.";
            DeviceConfiguration_YMustNotBeIdentical = "All survey points must have a unique Y location; you cannot enter multiple points at the same Y location. There are currently multiple points at the Y location of ({0}). This must be corrected to provide a valid channel definition.";
            // Cell placement errors: one for cells outside the channel, one for cells past the
            // instrument's range.
            DeviceConfiguration_VelocityCellsOutsideChannel = "One or more of the velocity cells is outside of the defined channel. Please correct the location of the cells by reducing the number of cells, the cell size, or the blanking distance.";
            DeviceConfiguration_VelocityCellsPastInstrumentRange = "One or more of the velocity cells is beyond the range of the instrument. Please correct the location of the cells by reducing the number of cells, the cell size, or the blanking distance.";
            Caption_FirmwareUpgrade = "Firmware Upgrade";
            ModifySystemConfigurationSettings_Title = "Modify system configurations settings";
            // Concatenates Common_ContactTechSupport after the warning, so that field must already
            // hold its English text here. A translated contact line reaches this warning only
            // through this id's own translation entry.
            ModifySystemConfigurationSettings_Warning = "WARNING! These system settings should not be changed without guidance from TalteVan Technical Support. Changing these settings can result in data loss and deactivation of system warnings.\n\n" + Common_ContactTechSupport;
            // Names the Factory Defaults function as the way back, matching
            // SystemConfigurationRibbon_Factorydefaults.
            ModifySystemConfigurationSettings_Success = "WARNING!! The system settings have been changed.  Changing these settings can result in loss of data and deactivation of system warnings.  To undo these settings, please use the Factory Defaults function.";
            ModifySystemConfigurationSettings_Cancel = "System settings were not changed.";
            // Labels for the advanced settings form; each pairs with a
            // HelpPopup_ModifySystemConfigurationSettings_* text above.
            ModifySystemConfigurationSettings_VBpercentGood = "Minimum percent good for valid vertical beam depth";
            ModifySystemConfigurationSettings_MaximumTiltWarning = "Maximum system tilt warning (deg)";
            ModifySystemConfigurationSettings_MaximumTiltChangeWarning = "Maximum system tilt change warning (deg)";
            ModifySystemConfigurationSettings_MaximumTemperatureWarning = "Maximum temperature warning (deg)";
            ModifySystemConfigurationSettings_MinimumTemperatureWarning = "Minimum temperature warning (deg)";
            ModifySystemConfigurationSettings_MaximumSnrDifferenceWarning = "Maximum beam SNR difference warning (dB)";
            ModifySystemConfigurationSettings_WaterDetectionMethod = "Water detection method";
            ModifySystemConfigurationSettings_WaterDetectionSnr = "Water detection SNR (dB)";
            ModifySystemConfigurationSettings_MaxHoursNoPressureAdjust = "Maximum number of hours pressure is valid for depth";
            ModifySystemConfigurationSettings_MaxMinutesContinuousVolumeIsValid = "Maximum number of minutes continuous volume is valid";
            ModifySystemConfigurationSettings_RecordMultiCellData = "Record multi cell data";
            ModifySystemConfigurationSettings_DisableRecorder = "Disable recorder (do not record data)";
            // The ids ModifySystemConfiguratinSettings_DisableSkewBeams and
            // ModifySytemConfigurationSettings_CorrelationFilterThreshold are spelled as they
            // stand, and translation entries must use the same forms.
            ModifySystemConfiguratinSettings_DisableSkewBeams = "Disable skew beams (do not record skew beam data)";
            ModifySytemConfigurationSettings_CorrelationFilterThreshold = "Velocity correlation filter threshold";
            // Status code texts are numbered Bit0 through Bit13, fourteen in all. If a code is
            // read as a bit mask, a value of 5 (binary 101) would point to Bit0 and Bit2.
            StatusCode_AllClear = "All clear";
            StatusCode_Bit0 = "High tilt values - check IQ mount";
            StatusCode_Bit1 = "Tilt values have changed; IQ may have moved";
            StatusCode_Bit2 = "Recorder space low – less than 14 days remaining";
            StatusCode_Bit3 = "No valid depth data; check for debris or burial";
            StatusCode_Bit4 = "One or more beams may be buried";
            StatusCode_Bit5 = "Low battery voltage";
            StatusCode_Bit6 = "Internal recorder is full";
            StatusCode_Bit7 = "Stage is outside defined channel; no flow data will be reported";
            StatusCode_Bit8 = "Invalid temperature data; IQ may need repair";
            StatusCode_Bit9 = "Low SNR warning";
            StatusCode_Bit10 = "Velocity sample filtered - turbulent or low flow detected";
            StatusCode_Bit11 = "Pipe size warning - dimensions are outside recommended range";
            StatusCode_Bit12 = "Vertical beam range exceeded - water depth from pressure only";
            StatusCode_Bit13 = "Poor vertical beam and pressure quality - Flow data may not be accurate";
            // A prefix string rather than a message; it is meant to have something appended after
            // its trailing underscore.
            StatusCode_GenericErrorHeader = "UndefinedError_";
            StatusCode_Invalid = "Invalid code";
            // Status code lookup dialog texts; the information text uses "\r\n\r\n" and a
            // trademark sign, both kept intact by UTF-8 reading.
            StatusCodeLookup_RibbonText = "Status code";
            StatusCodeLookup_TextBoxLabel = "Status code:";
            StatusCodeLookup_DialogTitle = "Status code lookup";
            StatusCodeLookup_LookupButtonText = "Lookup status code";
            StatusCodeLookup_Information = "As part of its SmartQC™ functions, the IQ outputs a status code that warns the user of potential problems.  This dialog allows you to interpret those status codes to determine what problems, if any, may be present. \r\n\r\nInput the status code below and click the appropriate button to see the associated message(s).";

            // The snapshot of English defaults must be taken after every assignment above and
            // before the overlay, or it would hold translated text. Keys compare
            // case-insensitively, so Add throws ArgumentException if two field names differ only
            // in letter case, and that escapes the static constructor.
            SavedOriginalValues = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            // Walks the same TranslationFields sequence that the test-file branch and the overlay
            // use below, so every name looked up later was added here.
            foreach (FieldInfo field in TranslationFields)
            {
                // GetValue(null) reads a static field. The (string) cast throws
                // InvalidCastException if a listed field holds a non-string, while a null value is
                // stored as null.
                SavedOriginalValues.Add(field.Name, (string)field.GetValue(null));
            }

            // The chosen path is kept in CurrentTranslationLanguageFilePath and may be null, in
            // which case no file is read.
            CurrentTranslationLanguageFilePath = LangOperations.GetBestLanguageFile();
            // Only IOException is caught, which includes FileNotFoundException and
            // DirectoryNotFoundException. UnauthorizedAccessException and other types are not
            // caught and leave the static constructor.
            try
            {
                // The test file is recognised by its name alone: the folder and extension are
                // ignored and letter case does not matter, so "lang_test_file.txt" and
                // "LANG_TEST_FILE.xml" both match.
                if (!string.IsNullOrEmpty(CurrentTranslationLanguageFilePath)
                    && Path.GetFileNameWithoutExtension(CurrentTranslationLanguageFilePath).ToUpperInvariant() == "LANG_TEST_FILE")
                {
                    // The test translation is built from the snapshot instead of from a file. Each
                    // field gets an entry with its own name, its English text and the literal
                    // "???" as the third argument, under language "en".
                    CurrentTranslation = new Translation("en", TranslationFields
                        .Select(f => new TranslatedField(f.Name, SavedOriginalValues[f.Name], "???"))
                        .ToList());
                }
                else
                {
                    // A null path passes null to ParseTranslationData; otherwise the whole file is
                    // read as UTF-8 text and parsed.
                    CurrentTranslation = ParseTranslationData(CurrentTranslationLanguageFilePath == null
                        ? null
                        : File.ReadAllText(CurrentTranslationLanguageFilePath, Encoding.UTF8));
                }
            }
            catch (IOException)
            {
                // After a read failure, parsing falls back to null input as if no file was chosen.
                // CurrentTranslationLanguageFilePath still holds the failed path.
                CurrentTranslation = ParseTranslationData(null);
            }

            // Overlay pass: it writes only onto the live fields, so SavedOriginalValues keeps the
            // English snapshot for later use.
            foreach (FieldInfo field in TranslationFields)
            {
                // Searches the whole translation for each field, so the cost grows with fields
                // times entries. The match uses exact, case-sensitive string equality (unlike the
                // dictionary), and when two entries share an Id the first one wins.
                TranslatedField translated = CurrentTranslation.FirstOrDefault(f => f.Id == field.Name);
                // A missing entry or a null TranslatedValue leaves the English default in place.
                // An empty string is not null, so it would replace the field with empty text.
                if (translated != null && translated.TranslatedValue != null)
                {
                    // SetValue(null, ...) writes the static field. Strings built earlier by
                    // concatenation are not rebuilt, so they change only if their own ids carry a
                    // translated value.
                    field.SetValue(null, translated.TranslatedValue);
                }
            }
        }
    }
}
