/*
 * Supplies the program's English display texts as public static readonly string fields of the
 * partial static class Lang, one field for each label, message, enum caption, unit name or export
 * header, which callers read by field name. The class has no methods and no mutable state: each
 * field is set once by its initializer, all from string literals except two that are read from
 * NativeStrings. Field names are underscore-separated paths made of a prefix (HH_, PC_, SS_,
 * Common_, Enum_, Units_, Parameters_ and others), then a screen or group, then an item. Because
 * Lang is partial, every field name must be unique across all of its parts.
 */
using System;

namespace TalteVan.Localization
{
    public static partial class Lang
    {
        /// <summary>
        /// Three theme captions under the HH_Enums_DisplayTheme_ path. The PC_Enums_DisplayTheme_
        /// fields near the end of the file hold only Dark and Light, so Grayscale exists for this
        /// group alone. These are static readonly fields, not const, so their values are read at
        /// run time. They therefore cannot appear where C# requires a compile-time constant, such
        /// as a switch case label or an attribute argument; code that needs that must compare the
        /// strings in ordinary if statements.
        /// </summary>
        public static readonly string HH_Enums_DisplayTheme_Dark = "Dark";
        public static readonly string HH_Enums_DisplayTheme_Light = "Light";
        public static readonly string HH_Enums_DisplayTheme_Grayscale = "Grayscale";

        /// <summary>
        /// Ten file-naming captions built from two identifiers (site name in this group, site
        /// number in the next) crossed with five layouts: identifier alone, identifier then date,
        /// identifier then date and time, date then identifier, and date and time then identifier.
        /// The short "DT" is explained only by the legend in
        /// HH_ApplicationSettings_FileNamingConvention, which reads "(D=date, T=time)". If either
        /// the captions or that legend changes, the other must be kept in step. Caption and key
        /// also differ, for example SiteNameDateTime shows as Name_DT.
        /// </summary>
        public static readonly string HH_Enums_FileNamingConvention_SiteName = "Name";
        public static readonly string HH_Enums_FileNamingConvention_SiteNameDate = "Name_Date";
        public static readonly string HH_Enums_FileNamingConvention_SiteNameDateTime = "Name_DT";
        public static readonly string HH_Enums_FileNamingConvention_DateSiteName = "Date_Name";
        public static readonly string HH_Enums_FileNamingConvention_DateTimeSiteName = "DT_Name";

        /// <summary>
        /// Mirrors the site-name group above entry for entry and in the same order, with "Number"
        /// in place of "Name". A layout added to one group without its twin would leave the two
        /// lists of five unequal, and a user would find the new option for one identifier only.
        /// </summary>
        public static readonly string HH_Enums_FileNamingConvention_SiteNumber = "Number";
        public static readonly string HH_Enums_FileNamingConvention_SiteNumberDate = "Number_Date";
        public static readonly string HH_Enums_FileNamingConvention_SiteNumberDateTime = "Number_DT";
        public static readonly string HH_Enums_FileNamingConvention_DateSiteNumber = "Date_Number";
        public static readonly string HH_Enums_FileNamingConvention_DateTimeSiteNumber = "DT_Number";

        /// <summary>
        /// Three folder grouping captions. The label of the setting they belong to,
        /// HH_ApplicationSettings_DataFoldersOrganization, says the choice applies to new files
        /// only, so these words name where later files go and say nothing about moving older ones.
        /// The key segment reads DataFoldersOrganization while the screen label says "Folder
        /// Naming".
        /// </summary>
        public static readonly string HH_Enums_DataFoldersOrganization_SiteName = "Site Name";
        public static readonly string HH_Enums_DataFoldersOrganization_SiteNumber = "Site Number";
        public static readonly string HH_Enums_DataFoldersOrganization_Month = "Month";

        /// <summary>
        /// The key ending in AlwaysOn shows the word "Automatic". A maintainer tracing a caption a
        /// user reports seeing must therefore search by text and then follow the key, because the
        /// key and the visible word do not match here. The other two keys, Disabled and Manual,
        /// show the same word as their key.
        /// </summary>
        public static readonly string HH_Enums_GpsMode_Disabled = "Disabled";
        public static readonly string HH_Enums_GpsMode_Manual = "Manual";
        public static readonly string HH_Enums_GpsMode_AlwaysOn = "Automatic";
        
        /// <summary>
        /// Two chart-type captions under the DischargeStationsControlChartType path. The
        /// HH_DischargeStationsControl_ fields further down hold that control's short column
        /// headers ("Depth", "%Q", "Vel"), while these two spell the words out in full.
        /// </summary>
        public static readonly string HH_Enums_DischargeStationsControlChartType_Discharge = "Discharge";
        public static readonly string HH_Enums_DischargeStationsControlChartType_Velocity = "Velocity";

        /// <summary>
        /// The Bluetooth entry two lines down is declared as HH_ConnectionType_Bluetooth, without
        /// the Enums_ segment its two neighbours carry, and the HH_BeeperUsage_ group below drops
        /// that segment too. Code must use each key exactly as declared. A name guessed from the
        /// neighbouring pattern, such as HH_Enums_ConnectionType_Bluetooth, names no field and
        /// fails to compile.
        /// </summary>
        public static readonly string HH_Enums_ConnectionType_None = "None";
        public static readonly string HH_Enums_ConnectionType_Usb = "USB";
        public static readonly string HH_ConnectionType_Bluetooth = "Bluetooth";

        /// <summary>
        /// Three beeper usage levels, written from least to most sound: Never, Major Events,
        /// Always. Unlike the HH_Enums_ groups above, these keys have no Enums_ segment. The
        /// setting they belong to is labelled by HH_UserInterfaceSettings_UseBeeper.
        /// </summary>
        public static readonly string HH_BeeperUsage_Never = "Never";
        public static readonly string HH_BeeperUsage_MajorEvents = "Major Events";
        public static readonly string HH_BeeperUsage_Always = "Always";

        /// <summary>
        /// Labels for the system information screen. Each is a bare caption with no colon and no
        /// value slot, so the serial number, firmware version or beam count shown beside it has to
        /// be supplied and placed by the caller. The first three items have sentence-case twins
        /// among the Common_ and PC_Export_ fields, for example Common_SerialNumber and
        /// PC_Export_AdvSerialNumber.
        /// </summary>
        public static readonly string HH_About_Title = "System Information";
        public static readonly string HH_About_SerialNumber = "Serial Number";
        public static readonly string HH_About_FactoryFirmware = "Factory Firmware";
        public static readonly string HH_About_UpgradedFirmware = "Upgraded Firmware";
        public static readonly string HH_About_ProbeFirmware = "Probe Firmware";
        public static readonly string HH_About_ProbeInfo = "Probe Info";
        public static readonly string HH_About_NumberOfBeams = "Number of Beams";

        public static readonly string HH_Communication_Title = "Communication";
        /// <summary>
        /// The + joins four literal lines into one string. Every piece but the last ends in \r\n, a
        /// carriage return and line feed, so each numbered step starts on a new line and no line
        /// break follows the last step. Step 2 uses typographic quotation marks, not straight ones,
        /// so the source file must be saved in an encoding that keeps those characters. The step
        /// numbers are part of the text, so inserting a step means renumbering the later lines by
        /// hand.
        /// </summary>
        public static readonly string HH_Communication_AwaitingConnectionInstructions = "1. Open FlowTracker2 desktop software\r\n" +
                                                                                        "2. Select “Device” menu option\r\n" +
                                                                                        "3. Is USB cable connected or Bluetooth enabled\r\n" +
                                                                                        "4. Select communication medium";
        /// <summary>
        /// A bare fragment with no {0} slot. Whatever name follows "Connected to" has to be joined
        /// on by the caller, including the space between them.
        /// </summary>
        public static readonly string HH_Communication_ConnectedTo = "Connected to";

        /// <summary>
        /// Home screen texts. HH_Home_BackButton holds the shorter "Home" while the title holds the
        /// full heading. The key ending in StartNewDataCollection shows only "Measurement", so the
        /// visible word and the key describe the same entry in different terms.
        /// </summary>
        public static readonly string HH_Home_Title = "FlowTracker2";
        public static readonly string HH_Home_BackButton = "Home";
        public static readonly string HH_Home_MenuItem = "Go to Home Screen";
        public static readonly string HH_Home_StartNewDataCollection = "Measurement";

        /// <summary>
        /// Template screen texts. NoExistingTemplates tells the user to press 'New Template', which
        /// is the exact text of HH_ConfigurationTemplates_NewTemplate_Title below. Renaming that
        /// title without also changing this message would point users to a caption that no longer
        /// exists. MaxNumberOfTemplatesReached gives no number, so the limit itself is not recorded
        /// in these texts.
        /// </summary>
        public static readonly string HH_ConfigurationTemplates_Templates = "Templates";
        public static readonly string HH_ConfigurationTemplates_NoExistingTemplates = "Currently there are no user templates defined - please use the 'New Template' button to create the first template";
        public static readonly string HH_ConfigurationTemplates_MaxNumberOfTemplatesReached = "The maximum number of templates has been reached. Please delete one of the existing templates to be able to add a new one.";
        /// <summary>
        /// Ends with no colon, no full stop and no placeholder, so the name of the template being
        /// deleted is not part of this string and must be shown next to it separately.
        /// </summary>
        public static readonly string HH_ConfigurationTemplates_DeleteConfirmation = "The following template will be permanently deleted";
        /// <summary>
        /// The user-facing statement that an unreadable template was removed from the list; the
        /// text commits to that outcome, so it stays accurate only while a failed template load
        /// really leads to removal.
        /// </summary>
        public static readonly string HH_ConfigurationTemplates_CorruptedTemplateRemoved = "The template file could not be loaded and has been removed from the list";
        public static readonly string HH_ConfigurationTemplates_NewTemplate_Title = "New Template";
        public static readonly string HH_ConfigurationTemplates_NewTemplate_TemplateName = "Template Name";
        /// <summary>
        /// The parenthesised note explains the base template as the source the new template copies
        /// its settings from. Common_CopySettingsFrom in the app-logic group holds the same idea in
        /// sentence case under its own key.
        /// </summary>
        public static readonly string HH_ConfigurationTemplates_NewTemplate_BaseTemplate = "Base Template (copy settings from)";
        public static readonly string HH_ConfigurationTemplates_RenameTemplate_Title = "Rename Template";
        public static readonly string HH_ConfigurationTemplates_RenameTemplate_NewName = "New Name";

        /// <summary>
        /// Beam check captions. Record, Recording and StopRecording give the action, its
        /// in-progress state and the way to end it. "samples" is a lowercase fragment with no
        /// number slot, so any sample count must be written before it by the caller, for instance a
        /// count of 40 followed by a space and this word.
        /// </summary>
        public static readonly string HH_BeamCheck_Title = "Beam Check";
        public static readonly string HH_BeamCheck_NoDataCollected = "No data collected";
        public static readonly string HH_BeamCheck_FileSavedTo = "The following BeamCheck file has been recorded";
        public static readonly string HH_BeamCheck_Record = "Record";
        public static readonly string HH_BeamCheck_Recording = "Recording";
        public static readonly string HH_BeamCheck_Averaging = "Averaging";
        public static readonly string HH_BeamCheck_StopRecording = "Stop Recording";
        public static readonly string HH_BeamCheck_Samples = "samples";

        public static readonly string HH_RawData_Title = "Raw Data";

        public static readonly string HH_AutomatedBeamCheck_Title = "Automated BeamCheck";
        /// <summary>
        /// The same \r\n layout as the communication instructions: three numbered steps joined with
        /// +, the last without a trailing line break. As there, the numbering is literal text, so
        /// adding or removing a step means renumbering the lines that follow by hand.
        /// </summary>
        public static readonly string HH_AutomatedBeamCheck_Instructions = "1. Place ADV probe in the region of the measurement area\r\n" +
                                                                           "2. The probe should be submerged and well away from any underwater obstacles\r\n" +
                                                                           "3. Keep the wading rod vertical and steady during measurement";
        /// <summary>
        /// Result captions for the automated check. PC_Export_AdvNoiseLevel, PC_Export_AdvPeakLevel
        /// and PC_Export_AdvPeakPosition further down carry sentence-case export forms of three of
        /// these. The SNR caption matches the text of Measurements_Snr and several other "SNR"
        /// fields that have their own keys.
        /// </summary>
        public static readonly string HH_AutomatedBeamCheck_NoiseLevel = "Noise Level";
        public static readonly string HH_AutomatedBeamCheck_Snr = "SNR";
        public static readonly string HH_AutomatedBeamCheck_PeakLevel = "Peak Level";
        public static readonly string HH_AutomatedBeamCheck_PeakPosition = "Peak Position";
        public static readonly string HH_AutomatedBeamCheck_AutomatedBeamCheckTestPassed = "Automated BeamCheck test passed";

        /// <summary>
        /// User interface settings labels. Language here and Common_Language further down hold the
        /// same word under separate keys, so changing one leaves the other as it was. The theme
        /// setting is labelled "Color Scheme" although its key and the HH_Enums_DisplayTheme_
        /// captions say Theme.
        /// </summary>
        public static readonly string HH_UserInterfaceSettings_Title = "User Interface";
        public static readonly string HH_UserInterfaceSettings_Language = "Language";
        public static readonly string HH_UserInterfaceSettings_Theme = "Color Scheme";
        public static readonly string HH_UserInterfaceSettings_FontSize = "Font Size";
        public static readonly string HH_UserInterfaceSettings_ClearType = "Font Smoothing (ClearType)";
        public static readonly string HH_UserInterfaceSettings_UseBeeper = "Use Beeper";
        
        /// <summary>
        /// Three font sizes in rising order. DeleteCustomTranslation is worded as a question ending
        /// in "?", so it reads as a confirmation prompt rather than a statement. The key stays
        /// under the UserInterfaceSettings path even though the text concerns translation files,
        /// which relates it to the Language label above.
        /// </summary>
        public static readonly string HH_UserInterfaceSettings_FontSize_Normal = "Normal";
        public static readonly string HH_UserInterfaceSettings_FontSize_Large = "Large";
        public static readonly string HH_UserInterfaceSettings_FontSize_ExtraLarge = "Extra Large";
        public static readonly string HH_UserInterfaceSettings_DeleteCustomTranslation = "Delete custom translation?";

        /// <summary>
        /// Application settings labels. Several are shortened, "W.Rod" for wading rod and "Cal."
        /// for calibration, and two carry parenthesised notes. The file-naming note is the only
        /// place the "D" and "T" of the naming captions are explained.
        /// ProbeOffsetFromWadingRodBottom has a shorter twin,
        /// HH_Utilities_PressureSensorCharts_ProbeOffsetFromWadingRodBottom, which shows "Probe
        /// Offset WRB".
        /// </summary>
        public static readonly string HH_ApplicationSettings_Title = "Application Settings";
        public static readonly string HH_ApplicationSettings_Units = "Units";
        public static readonly string HH_ApplicationSettings_WadingRod = "Wading Rod";
        public static readonly string HH_ApplicationSettings_FileNamingConvention = "File Naming (D=date, T=time)";
        public static readonly string HH_ApplicationSettings_DataFoldersOrganization = "Folder Naming (for new files only)";
        public static readonly string HH_ApplicationSettings_GpsMode = "GPS";
        public static readonly string HH_ApplicationSettings_UsePressureSensor = "Use Pressure Sensor";
        public static readonly string HH_ApplicationSettings_ProbeOffsetFromWadingRodBottom = "Probe Offset From W.Rod Bottom";
        public static readonly string HH_ApplicationSettings_AirPressureCalibrationPeriod = "Air Pressure Cal. Period";

        /// <summary>
        /// The title and the back-button caption differ: "Device Configuration" against
        /// "Configuration". The same pattern recurs for other screens, where the BackButton field
        /// holds a shorter word than the matching Title.
        /// </summary>
        public static readonly string HH_DeviceConfiguration_Title = "Device Configuration";
        public static readonly string HH_DeviceConfiguration_BackButton = "Configuration";

        /// <summary>
        /// Settings labels in three blocks keyed DataCollection_, QualityControl_ and Discharge_,
        /// each with its own _Title. Measured and Calculated read as option words rather than
        /// setting names, yet they share the DataCollection_ path with the setting labels around
        /// them.
        /// </summary>
        public static readonly string HH_Configuration_Title = "Settings";
        public static readonly string HH_Configuration_DataCollection_Title = "Data Collection Settings";
        public static readonly string HH_Configuration_DataCollection_AveragingTime = "Averaging Time";
        public static readonly string HH_Configuration_DataCollection_SamplingRate = "Sampling Rate";
        public static readonly string HH_Configuration_DataCollection_Salinity = "Salinity";
        public static readonly string HH_Configuration_DataCollection_Temperature = "Temperature";
        public static readonly string HH_Configuration_DataCollection_SoundSpeed = "Sound Speed";
        public static readonly string HH_Configuration_DataCollection_Measured = "Measured";
        public static readonly string HH_Configuration_DataCollection_Calculated = "Calculated";
        public static readonly string HH_Configuration_DataCollection_MountingCorrection = "Mounting Correction";
        /// <summary>
        /// Quality control threshold labels. None of them carries a number or a unit, so a
        /// threshold's value and its unit abbreviation, taken from the Units_ fields or elsewhere,
        /// must be shown beside the label. The texts match the
        /// PC_Export_ConfigurationQualityControl_ export labels only by meaning, since those spell
        /// each one out in full.
        /// </summary>
        public static readonly string HH_Configuration_QualityControl_Title = "Quality Control Settings";
        public static readonly string HH_Configuration_QualityControl_SnrThreshold = "SNR Threshold";
        public static readonly string HH_Configuration_QualityControl_StdErrorThreshold = "Std Error Threshold";
        public static readonly string HH_Configuration_QualityControl_SpikeThreshold = "Spike Threshold";
        public static readonly string HH_Configuration_QualityControl_VelocityAngleForWarning = "Velocity Angle for Warning";
        public static readonly string HH_Configuration_QualityControl_TiltAngleForWarning = "Tilt Angle for Warning";
        /// <summary>
        /// Discharge settings labels. "Q" in the caution and warning labels is the same shorthand
        /// for discharge used by "Rated Q" in the HH_DataFileReview_ labels and "%Q" in the report
        /// headers. The SixTenthsMethodDepth label writes the fraction as "0.6".
        /// </summary>
        public static readonly string HH_Configuration_Discharge_Title = "Discharge Settings";
        public static readonly string HH_Configuration_Discharge_DischargeEquation = "Discharge Equation";
        public static readonly string HH_Configuration_Discharge_DischargeUncertainty = "Discharge Uncertainty";
        public static readonly string HH_Configuration_Discharge_DischargeReference = "Discharge Reference";
        public static readonly string HH_Configuration_Discharge_MaxStationDischargeForCaution = "Max Station Q for Caution";
        public static readonly string HH_Configuration_Discharge_MaxStationDischargeForWarning = "Max Station Q for Warning";
        public static readonly string HH_Configuration_Discharge_MaxDepthChangeForWarning = "Max Depth Change for Warning";
        public static readonly string HH_Configuration_Discharge_MaxSpacingChangeForWarning = "Max Spacing Change for Warning";
        public static readonly string HH_Configuration_Discharge_SixTenthsMethodDepth = "0.6 Method Depth";

        /// <summary>
        /// The five method-group captions. The key ending in MultiPointMethods shows "Vertical
        /// Velocity Curve", which is also the wording of
        /// PC_Export_Measurement_VelocityMethod_VerticalVelocityCurve, while
        /// SS_Enums_VelocityMethod_MultiPoint shows "Multi point". Pt2Pt6Pt8 in the first key lists
        /// the depths in the order 2, 6, 8, but the text orders them 0.2/0.8/0.6.
        /// </summary>
        public static readonly string HH_Configuration_VelocityMethods_Title = "Displayed Velocity Methods";
        public static readonly string HH_Configuration_VelocityMethods_Pt2Pt6Pt8Methods = "0.2/0.8/0.6 Methods";
        public static readonly string HH_Configuration_VelocityMethods_KrepsMethods = "Kreps Methods";
        public static readonly string HH_Configuration_VelocityMethods_FivePointMethods = "5-Point Methods";
        public static readonly string HH_Configuration_VelocityMethods_SixPointMethods = "6-Point Methods";
        public static readonly string HH_Configuration_VelocityMethods_MultiPointMethods = "Vertical Velocity Curve";

        /// <summary>
        /// GPS averaging progress texts. RecordsTotal and HighQuality are lowercase fragments with
        /// no number slots, so any record counts must be placed before them by the caller.
        /// WaitingForGpsTime covers the wait that comes before any location can be averaged.
        /// </summary>
        public static readonly string HH_GpsWaitView_CollectingGpsData = "Averaging GPS locations";
        public static readonly string HH_GpsWaitView_CollectingGpsData_RecordsTotal = "records total";
        public static readonly string HH_GpsWaitView_CollectingGpsData_HighQuality = "high quality";
        public static readonly string HH_GpsWaitView_WaitingForGpsTime = "Waiting for GPS time";
        /// <summary>
        /// Record and Update share the "GPS location" ending and give separate captions for a first
        /// capture and a later replacement of the same location.
        /// </summary>
        public static readonly string HH_GpsWaitView_RecordGpsLocation = "Record GPS location";
        public static readonly string HH_GpsWaitView_UpdateGpsLocation = "Update GPS location";

        /// <summary>
        /// Utilities screens. The system clock title is reused under two paths, SystemClock_ and
        /// ChangeSystemClock_. The change-clock labels name a local date, a local time and an
        /// offset from UTC, so these three labels together describe one clock setting.
        /// </summary>
        public static readonly string HH_Utilities_Title = "Utilities";
        public static readonly string HH_Utilities_SystemClock_Title = "System Clock";
        public static readonly string HH_Utilities_SystemClock_SyncWithGpsTime = "Sync with GPS Time";
        public static readonly string HH_Utilities_ChangeSystemClock_Title = "Change System Clock";
        public static readonly string HH_Utilities_ChangeSystemClock_OffsetFromUtc = "Offset From UTC";
        public static readonly string HH_Utilities_ChangeSystemClock_LocalDate = "Local Date";
        public static readonly string HH_Utilities_ChangeSystemClock_LocalTime = "Local Time";
        /// <summary>
        /// The only message in this group that asks the user to act on the clock. It is a complete
        /// sentence, unlike the bare labels around it, and carries no date slot.
        /// </summary>
        public static readonly string HH_Utilities_SystemClock_NotValidPleaseChange = "The system clock is not valid - please set the correct date and time";
        /// <summary>
        /// Recorder labels. Free and Used are bare words with no size slot, and the size
        /// abbreviations SS_Common_Kilobyte_Abbreviation and SS_Common_Megabyte_Abbreviation are
        /// kept near the end of the file. EraseAll_Title repeats the recorder title with a suffix
        /// rather than reusing the field above.
        /// </summary>
        public static readonly string HH_Utilities_Recorder_Title = "Recorder";
        public static readonly string HH_Utilities_Recorder_EraseAll = "Erase All";
        public static readonly string HH_Utilities_Recorder_Free = "Free";
        public static readonly string HH_Utilities_Recorder_Used = "Used";
        public static readonly string HH_Utilities_Recorder_EraseAll_Title = "Recorder - Erase All";
        /// <summary>
        /// Asked of the user before erasing when a data file is still open. It states a
        /// precondition of the erase step in user terms.
        /// </summary>
        public static readonly string HH_Utilities_Recorder_EraseAll_CloseActiveDataFile = "Please close the active data file and try again";
        /// <summary>
        /// The message quotes the digits the user is told to type into the field labelled by the
        /// next key. Any comparison of that entry has to use the same digits, so changing the
        /// digits here alone would give users a code that no longer works. The two \r\n pairs leave
        /// one blank line between the warning and the instruction.
        /// </summary>
        public static readonly string HH_Utilities_Recorder_EraseAll_Message = "All user data will be erased.\r\n\r\nEnter '123' in the confirmation field below to continue.";
        public static readonly string HH_Utilities_Recorder_EraseAll_ConfirmationCode = "Confirmation Code";
        /// <summary>
        /// Two paragraphs separated by \r\n\r\n. The second states that firmware and configuration
        /// files survive the erase and names 'Recovery Mode' as the way to clear everything. The
        /// text stays accurate only while the erase leaves those files in place.
        /// </summary>
        public static readonly string HH_Utilities_Recorder_EraseAll_Done = "All user data was successfully erased.\r\n\r\nPlease note: The recorder is also used to store upgrade firmware and configuration files and these were not deleted. To completely format the recorder please reboot in 'Recovery Mode' and follow the onscreen instructions.";
        /// <summary>
        /// Battery data labels. The two battery type names themselves are the HH_Batteries_ fields
        /// further down, kept apart from this group under their own path.
        /// </summary>
        public static readonly string HH_Utilities_BatteryData_Title = "Battery Data";
        public static readonly string HH_Utilities_BatteryData_BatteryType = "Battery Type";
        public static readonly string HH_Utilities_BatteryData_BatteryVoltage = "Battery Voltage";
        public static readonly string HH_Utilities_BatteryData_PercentFull = "Percent Full";

        /// <summary>
        /// GPS data labels. Every date and time label names UTC explicitly and comes in a device
        /// and satellite pair. "# Satellites" uses the hash sign as a number mark, while
        /// Parameters_Gps_NumberOfSatellites spells the same idea in full.
        /// </summary>
        public static readonly string HH_Utilities_GpsData_Title = "GPS Data";
        public static readonly string HH_Utilities_GpsData_DeviceDate = "Device Date UTC";
        public static readonly string HH_Utilities_GpsData_SatelliteDate = "Satellite Date UTC";
        public static readonly string HH_Utilities_GpsData_DeviceTime = "Device Time UTC";
        public static readonly string HH_Utilities_GpsData_SatelliteTime = "Satellite Time UTC";
        public static readonly string HH_Utilities_GpsData_NumberOfSatellites = "# Satellites";
        public static readonly string HH_Utilities_GpsData_FixQuality = "Fix Quality";
        public static readonly string HH_Utilities_GpsData_Hdop = "HDOP";

        /// <summary>
        /// Pressure sensor texts. "PS" in the titles shortens this section's name and appears again
        /// in the station editing hint "push for PS". Calibration, instrument depth and total depth
        /// each get a Title, a PrepareProbe instruction naming 'Start' (the same word as
        /// HH_Other_Start) and a DataCollection progress text ending in "...". Calibration adds its
        /// own extra messages, so a new reading type would need at least the same three.
        /// </summary>
        public static readonly string HH_Utilities_PressureSensor_Title = "Pressure Sensor";
        public static readonly string HH_Utilities_PressureSensorInstantReading_Calibration_Title = "PS Calibration";
        public static readonly string HH_Utilities_PressureSensorInstantReading_Calibration_AutomaticallyTriggeredCalibrationMessages = "It is time to calibrate the pressure sensor for air pressure changes.";
        public static readonly string HH_Utilities_PressureSensorInstantReading_Calibration_PrepareProbe = "Please remove the probe from the water and press 'Start' when ready.";
        public static readonly string HH_Utilities_PressureSensorInstantReading_Calibration_DataCollection = "Calibrating...";
        /// <summary>
        /// Refers to the '.' key, as do HH_Other_UsePeriodForColumn and
        /// HH_Other_PressDecimalToClearFilter, so all three hints depend on that key keeping its
        /// role. "overdue" is a lowercase fragment with no time slot.
        /// </summary>
        public static readonly string HH_Utilities_PressureSensorInstantReading_Calibration_PressDecimalToSkip = "press '.' to skip";
        public static readonly string HH_Utilities_PressureSensorInstantReading_Calibration_Overdue = "overdue";
        /// <summary>
        /// The one calibration message about a bad result. It names two causes the user can check,
        /// the probe being out of the water and a clogged sensor, and carries no measured value.
        /// </summary>
        public static readonly string HH_Utilities_PressureSensorInstantReading_Calibration_SuspiciousAirMeasurement = "Suspicious air measurement - make sure that the probe is in air and the pressure sensor is not clogged.";
        public static readonly string HH_Utilities_PressureSensorInstantReading_InstrumentDepth_Title = "PS Instrument Depth";
        public static readonly string HH_Utilities_PressureSensorInstantReading_InstrumentDepth_PrepareProbe = "Please position the probe at the desired depth and press 'Start' when ready.";
        public static readonly string HH_Utilities_PressureSensorInstantReading_InstrumentDepth_DataCollection = "Measuring instrument depth...";
        public static readonly string HH_Utilities_PressureSensorInstantReading_TotalDepth_Title = "PS Total Depth";
        public static readonly string HH_Utilities_PressureSensorInstantReading_TotalDepth_PrepareProbe = "Please position the probe as close to the bottom as possible and press 'Start' when ready.";
        public static readonly string HH_Utilities_PressureSensorInstantReading_TotalDepth_DataCollection = "Measuring total depth...";
        /// <summary>
        /// Pressure sensor chart labels. "WRB" in the offset label shortens the "W.Rod Bottom" of
        /// HH_ApplicationSettings_ProbeOffsetFromWadingRodBottom, and the two fields share the key
        /// ending ProbeOffsetFromWadingRodBottom.
        /// </summary>
        public static readonly string HH_Utilities_PressureSensorCharts_Title = "PS Charts";
        public static readonly string HH_Utilities_PressureSensorCharts_ProbeDepth = "Probe Depth";
        public static readonly string HH_Utilities_PressureSensorCharts_TotalDepth = "Total Depth";
        public static readonly string HH_Utilities_PressureSensorCharts_AirPressure = "Air Pressure";
        public static readonly string HH_Utilities_PressureSensorCharts_ProbeOffsetFromWadingRodBottom = "Probe Offset WRB";

        /// <summary>
        /// Maintenance texts. Both confirmations end with a question, so they read as yes-or-no
        /// prompts. The second warns that cancelling part way may leave the probe nonoperational,
        /// which is why it asks again before stopping.
        /// </summary>
        public static readonly string HH_Utilities_SystemMaintenance_Title = "System Maintenance";
        public static readonly string HH_Utilities_SystemMaintenance_ForceProbeUpgrade_Title = "Force Probe Upgrade";
        public static readonly string HH_Utilities_SystemMaintenance_ForceProbeUpgrade_ConfirmationWarning = "This operation should be used to recover a probe without firmware. In rare cases this option may be used to downgrade the firmware of a working probe which is not recommended. Do you want to continue?";
        public static readonly string HH_Utilities_SystemMaintenance_ForceProbeUpgrade_CancelConfirmation = "Cancelling now may leave the probe in a nonoperational state. Do you want to continue?";

        /// <summary>
        /// Titles for choosing a new file. The BackButton caption "File Type" is the "New File
        /// Type" title without its first word.
        /// </summary>
        public static readonly string HH_NewDataFile_SelectType_Title = "New File Type";
        public static readonly string HH_NewDataFile_SelectType_BackButton = "File Type";
        public static readonly string HH_NewDataFile_SelectTemplate_Title = "New File Template";

        /// <summary>
        /// Data collection texts. Complete and Discard each have a caption and a longer
        /// confirmation, and FinishMeasurement_Short holds a one-word form of the same action for
        /// tight space. The empty-file confirmation says a file with no stations is deleted, not
        /// closed. The validation error gives station order and a missing end edge as possible
        /// reasons.
        /// </summary>
        public static readonly string HH_DataCollection_Title = "Data Collection";
        public static readonly string HH_DataCollection_BackButton = "Data Collection";
        public static readonly string HH_DataCollection_FinishMeasurement = "Complete Measurement";
        public static readonly string HH_DataCollection_FinishMeasurement_Short = "Complete";
        public static readonly string HH_DataCollection_DiscardMeasurement = "Discard Measurement";
        public static readonly string HH_DataCollection_FinishMeasurement_Confirmation = "Do you want to close the current measurement file? You will not be able to add stations or make any other changes after the file is closed.";
        public static readonly string HH_DataCollection_FinishMeasurementEmptyFile_Confirmation = "The current file does not contain any stations and will be deleted.";
        public static readonly string HH_DataCollection_FinishMeasurementValidationFailedError = "The current data does not pass validation checks. Stations may be in invalid order or an end edge may be missing.";
        public static readonly string HH_DataCollection_FinishMeasurementNoAutomatedBeamCheckError = "No Automated BeamCheck collected.";
        public static readonly string HH_DataCollection_DiscardMeasurement_Confirmation = "The current measurement with all configuration settings, stations, other data and related information will be discarded.";
        /// <summary>
        /// Names the first station, the start edge, as one that cannot be deleted.
        /// Stationary_CannotDeleteStartEdgeWhileOtherStationsArePresent near the end of the file
        /// words a narrower rule for the same edge, so the two areas do not share one message.
        /// </summary>
        public static readonly string HH_DataCollection_DeleteStation_CannotRemoveStartEdge = "Cannot delete first station/start edge";
        public static readonly string HH_DataCollection_DeleteStation_Confirmation = "Do you want to delete the selected station?";
        /// <summary>
        /// File property labels. Site number, site name and operator recur as HH_DataFileReview_
        /// labels and as PC_Export_ and Common_ fields, each under its own key and sometimes in
        /// sentence case, so changing one wording leaves the others as they were.
        /// </summary>
        public static readonly string HH_DataCollection_DataFileProperties_Title = "File Properties";
        public static readonly string HH_DataCollection_DataFileProperties_TitleCreateNew = "New Data File";
        public static readonly string HH_DataCollection_DataFileProperties_SiteNumber = "Site Number";
        public static readonly string HH_DataCollection_DataFileProperties_SiteName = "Site Name";
        public static readonly string HH_DataCollection_DataFileProperties_Operator = "Operator";
        /// <summary>
        /// Edit and add share the EditStation_ path. Depth1 and Depth2 sit beside the plain Depth
        /// label and match the text of PC_Export_Header_Depth1 and PC_Export_Header_Depth2, which
        /// differ only in the space before the digit.
        /// </summary>
        public static readonly string HH_DataCollection_EditStation_Title = "Edit Station";
        public static readonly string HH_DataCollection_EditStation_AddStation_Title = "Add Station";
        public static readonly string HH_DataCollection_EditStation_AddStation_InvalidStation = "Invalid station - please delete this station and create it again";
        public static readonly string HH_DataCollection_EditStation_StationType = "Station Type";
        public static readonly string HH_DataCollection_EditStation_VelocityMethod = "Velocity Method";
        /// <summary>
        /// A lowercase hint, not a label, like "push for PS" further down.
        /// </summary>
        public static readonly string HH_DataCollection_EditStation_VelocityMethod_PushForOptions = "push for options";
        public static readonly string HH_DataCollection_EditStation_Location = "Location";
        public static readonly string HH_DataCollection_EditStation_Depth = "Depth";
        public static readonly string HH_DataCollection_EditStation_Depth1 = "Depth 1";
        public static readonly string HH_DataCollection_EditStation_Depth2 = "Depth 2";
        /// <summary>
        /// Ice labels. HH_Reports_StationReview_ further down shortens WaterSurfaceToBottomOfIce
        /// and WaterSurfaceToBottomOfSlush to "WStoBI" and "WStoBS", and NoSlush gives the caption
        /// for a station without slush.
        /// </summary>
        public static readonly string HH_DataCollection_EditStation_IceThickness = "Ice Thickness";
        public static readonly string HH_DataCollection_EditStation_WaterSurfaceToBottomOfIce = "Water Surface to Bottom of Ice";
        public static readonly string HH_DataCollection_EditStation_WaterSurfaceToBottomOfSlush = "Water Surface to Bottom of Slush";
        public static readonly string HH_DataCollection_EditStation_NoSlush = "No Slush";
        /// <summary>
        /// The key ends in ManualVelocity but the text is the plain word "Velocity", so it reads
        /// like any other velocity label on screen.
        /// </summary>
        public static readonly string HH_DataCollection_EditStation_ManualVelocity = "Velocity";
        public static readonly string HH_DataCollection_EditStation_CorrectionFactor = "Correction Factor";
        /// <summary>
        /// These two messages have twins, Stationary_LocationAlreadyUsed and
        /// Stationary_StationsOutsideEdges. The first pair match word for word; this version of the
        /// second reads "Station(s) outside start/end edge(s)".
        /// </summary>
        public static readonly string HH_DataCollection_EditStation_LocationAlreadyUsed = "Location already used";
        public static readonly string HH_DataCollection_EditStation_StationsOutsideEdges = "Station(s) outside start/end edge(s)";
        /// <summary>
        /// States that only incompatible point measurements are lost when the method changes. The
        /// text is accurate only while that remains the behaviour.
        /// </summary>
        public static readonly string HH_DataCollection_EditStation_VelocityMethodChangedAndPointMeasurementsWillBeLost = "The velocity method has changed and all incompatible point measurements already collected will be lost";
        public static readonly string HH_DataCollection_EditStation_PushForPressureSensor = "push for PS";
        /// <summary>
        /// Measurement list texts. "loc.", "of" and "meas." are short lowercase fragments with no
        /// number slots, so any heading or count built from them, such as 2 "of" 3 "meas.", is
        /// assembled by the caller. FromBottom, FromTop and TotalDepth are fragments of the same
        /// kind.
        /// </summary>
        public static readonly string HH_DataCollection_StationMeasurements_Title = "Measurements";
        public static readonly string HH_DataCollection_StationMeasurements_Title_Location = "loc.";
        public static readonly string HH_DataCollection_StationMeasurements_DeleteMeasurementConfirmation = "Please confirm deletion of the selected measurement(s)";
        public static readonly string HH_DataCollection_StationMeasurements_AllMeasurementsCompleted = "All required point measurements for this station have been completed. Use the Menu button to discard/redo measurements or click 'Done' to finish.";
        /// <summary>
        /// Uses the leading-dot forms ".2/.8" and ".6", whereas the
        /// HH_Configuration_VelocityMethods_ captions write 0.2/0.8/0.6. The sentence is a
        /// question, so it reads as a yes-or-no prompt.
        /// </summary>
        public static readonly string HH_DataCollection_StationMeasurements_UnusualPointTwoPointEightProfileDetected = "Unusual .2/.8 profile detected - do you want to add a .6 measurement?";
        /// <summary>
        /// The slash joins two actions on one caption. AllMeasurementsCompleted above quotes only
        /// 'Done', the first half of this text.
        /// </summary>
        public static readonly string HH_DataCollection_StationMeasurements_Done = "Done/Review";
        public static readonly string HH_DataCollection_StationMeasurements_InstrumentFractionalDepth = "Measurement Fractional Depth";
        public static readonly string HH_DataCollection_StationMeasurements_AddNewPointMeasurement = "Add New Point Measurement";
        public static readonly string HH_DataCollection_StationMeasurements_Of = "of";
        public static readonly string HH_DataCollection_StationMeasurements_Measurements = "meas.";
        public static readonly string HH_DataCollection_StationMeasurements_FromBottom = "from bottom";
        public static readonly string HH_DataCollection_StationMeasurements_FromTop = "from top";
        public static readonly string HH_DataCollection_StationMeasurements_TotalDepth = "total depth";
        /// <summary>
        /// General station labels. The key ending in InstrumentDepth shows "Measurement Depth", so
        /// it pairs with the report headers "MDep" and "Meas.Depth" by wording, not by key.
        /// </summary>
        public static readonly string HH_DataCollection_AddGeneralStation_LocationX = "Location X";
        public static readonly string HH_DataCollection_AddGeneralStation_LocationY = "Location Y";
        public static readonly string HH_DataCollection_AddGeneralStation_WaterDepth = "Water Depth";
        public static readonly string HH_DataCollection_AddGeneralStation_InstrumentDepth = "Measurement Depth";
        /// <summary>
        /// In this group supplemental data means gauge height records: both the add and the edit
        /// titles say Gauge Height, and RatedDischarge labels the value kept with it. The delete
        /// confirmation refers to a single record.
        /// </summary>
        public static readonly string HH_DataCollection_SupplementalData_Title = "Supplemental Data";
        public static readonly string HH_DataCollection_SupplementalData_Add_Title = "Add Gauge Height";
        public static readonly string HH_DataCollection_SupplementalData_Edit_Title = "Edit Gauge Height";
        public static readonly string HH_DataCollection_SupplementalData_DeleteConfirmation = "Delete selected record?";
        public static readonly string HH_DataCollection_SupplementalData_GaugeHeight = "Gauge Height";
        public static readonly string HH_DataCollection_SupplementalData_RatedDischarge = "Rated Discharge";
        /// <summary>
        /// Point measurement labels. StopSampling is an action caption and the rest label readings.
        /// "Vel. Angle" and "Battery" are the short visible forms of the VelocityAngle and
        /// BatteryVoltage keys.
        /// </summary>
        public static readonly string HH_DataCollection_PointMeasurement_StopSampling = "Stop Sampling";
        public static readonly string HH_DataCollection_PointMeasurement_Velocities = "Velocities";
        public static readonly string HH_DataCollection_PointMeasurement_Snrs = "SNRs";
        public static readonly string HH_DataCollection_PointMeasurement_Temperature = "Temperature";
        public static readonly string HH_DataCollection_PointMeasurement_Tilt = "Tilt";
        public static readonly string HH_DataCollection_PointMeasurement_VelocityAngle = "Vel. Angle";
        public static readonly string HH_DataCollection_PointMeasurement_Pressure = "Pressure";
        public static readonly string HH_DataCollection_PointMeasurement_BatteryVoltage = "Battery";
        public static readonly string HH_DataCollection_PointMeasurement_BoundaryQC = "Boundary QC";
        /// <summary>
        /// The HH_ caption for an unknown wading rod. SS_Enums_WadingRod_Unknown holds the plain
        /// word "Unknown" under its own key, so the two can change separately.
        /// </summary>
        public static readonly string HH_DataCollection_PointMeasurement_DepthControl_UnknownWadingRod = "Unknown Wading Rod";
        public static readonly string HH_DataCollection_PointMeasurement_Review_Title = "Review Point Measurement";

        /// <summary>
        /// Data file browser texts. Both delete confirmations end without punctuation or a slot, so
        /// the folder or file name is shown separately. The folder message states that every file
        /// inside goes as well.
        /// </summary>
        public static readonly string HH_DataFiles_Title = "Data Files";
        public static readonly string HH_DataFiles_Title_SelectFolder = "Data Files - Select Folder";
        public static readonly string HH_DataFiles_FoldersBackButton = "Folders";
        public static readonly string HH_DataFiles_FilesBackButton = "Files";
        public static readonly string HH_DataFiles_DeleteFolderConfirmation = "Please confirm deletion of the following folder and all data files contained in it";
        public static readonly string HH_DataFiles_DeleteFileConfirmation = "Please confirm deletion of the following data file";

        /// <summary>
        /// Summary captions. Title, Title_GeneralSummary and BackButton all hold "Summary" under
        /// separate keys, so each can be reworded alone. Many labels are shortened ("Temp", "Vel",
        /// "Rated Q"). "σV" uses the Greek letter sigma for the velocity standard error, which the
        /// file's encoding must keep.
        /// </summary>
        public static readonly string HH_DataFileReview_Title = "Summary";
        public static readonly string HH_DataFileReview_Title_DischargeSummary = "Discharge Summary";
        public static readonly string HH_DataFileReview_Title_GeneralSummary = "Summary";
        public static readonly string HH_DataFileReview_BackButton = "Summary";
        public static readonly string HH_DataFileReview_UseDesktopSoftwareToViewFile = "Please use the desktop software to view this file";
        public static readonly string HH_DataFileReview_FileType = "File Type";
        public static readonly string HH_DataFileReview_SiteName = "Site Name";
        public static readonly string HH_DataFileReview_SiteNumber = "Site Number";
        public static readonly string HH_DataFileReview_Operator = "Operator";
        public static readonly string HH_DataFileReview_StartTime = "Started";
        public static readonly string HH_DataFileReview_EndTime = "Completed";
        public static readonly string HH_DataFileReview_NumberOfStations = "Stations";
        public static readonly string HH_DataFileReview_Comment = "Comment";
        public static readonly string HH_DataFileReview_Discharge = "Discharge";
        public static readonly string HH_DataFileReview_RatedDischarge = "Rated Q";
        public static readonly string HH_DataFileReview_Area = "Area";
        public static readonly string HH_DataFileReview_Width = "Width";
        public static readonly string HH_DataFileReview_Depth = "Mean Depth";
        public static readonly string HH_DataFileReview_Snr = "Mean SNR";
        public static readonly string HH_DataFileReview_Temperature = "Temp";
        public static readonly string HH_DataFileReview_StartHeight = "Height, Start";
        public static readonly string HH_DataFileReview_EndHeight = "Height, End";
        public static readonly string HH_DataFileReview_Uncertainty = "Uncertainty";
        /// <summary>
        /// Words naming the largest uncertainty component. They match the
        /// PC_Export_DischargeUncertainty_ words except "# Stations", which the export spells
        /// "Number of stations". The export group also has ISO, IVE and Overall, with no
        /// counterpart here.
        /// </summary>
        public static readonly string HH_DataFileReview_LargestUncertainty = "Largest Uncertainty";
        public static readonly string HH_DataFileReview_LargestUncertaintySource_Accuracy = "Accuracy";
        public static readonly string HH_DataFileReview_LargestUncertaintySource_Depth = "Depth";
        public static readonly string HH_DataFileReview_LargestUncertaintySource_Velocity = "Velocity";
        public static readonly string HH_DataFileReview_LargestUncertaintySource_Width = "Width";
        public static readonly string HH_DataFileReview_LargestUncertaintySource_Method = "Method";
        public static readonly string HH_DataFileReview_LargestUncertaintySource_NumberOfStations = "# Stations";
        public static readonly string HH_DataFileReview_Velocity = "Vel";
        public static readonly string HH_DataFileReview_VelocityStandardError = "σV";

        /// <summary>
        /// Stations table and charts titles. As with other screens, the back-button field holds a
        /// shorter word than the title.
        /// </summary>
        public static readonly string HH_StationsTable_Title = "Stations Summary";
        public static readonly string HH_StationsTable_BackButton = "Stations";
        public static readonly string HH_DataReview_StationsCharts_Title = "Charts";

        /// <summary>
        /// Validation fragments. RangeTo is only the word "to" with no bounds, so a range such as 0
        /// to 100 needs both numbers supplied around it, and NumberOutOfRange carries no bounds
        /// either. The min and max length texts match Common_ValidationError_MinLength and
        /// Common_ValidationError_MaxLength word for word under separate keys.
        /// </summary>
        public static readonly string HH_Validation_RangeTo = "to";
        public static readonly string HH_Validation_FieldIsRequired = "Required field";
        public static readonly string HH_Validation_InvalidNumber = "Invalid number";
        public static readonly string HH_Validation_InvalidValue = "Invalid value";
        public static readonly string HH_Validation_NumberOutOfRange = "Not in range";
        public static readonly string HH_Validation_MinLength = "Min length";
        public static readonly string HH_Validation_MaxLength = "Max length";

        /// <summary>
        /// Column headers for the stations report, each a few letters long. "%Q" is the
        /// percent-of-discharge column by its key, "MeanStnV" the velocity-in-vertical column, and
        /// LocX, LocY and MDep the location and measurement-depth columns of general stations.
        /// </summary>
        public static readonly string HH_Reports_Stations_StationNumber = "Stn";
        public static readonly string HH_Reports_Stations_Location = "Loc";
        public static readonly string HH_Reports_Stations_Depth = "Depth";
        public static readonly string HH_Reports_Stations_StationType = "Type";
        public static readonly string HH_Reports_Stations_VelocityMethod = "Method";
        public static readonly string HH_Reports_Stations_CorrectionFactor = "Corr.Factor";
        public static readonly string HH_Reports_Stations_Width = "Width";
        public static readonly string HH_Reports_Stations_PanelVelocity = "PanelVel";
        public static readonly string HH_Reports_Stations_VelocityInVertical = "MeanStnV";
        public static readonly string HH_Reports_Stations_Area = "Area";
        public static readonly string HH_Reports_Stations_Flow = "Flow";
        public static readonly string HH_Reports_Stations_PercentDischarge = "%Q";
        public static readonly string HH_Reports_Stations_Temperature = "Temp";
        public static readonly string HH_Reports_Stations_Angle = "Angle";
        public static readonly string HH_Reports_Stations_Tilt = "Tilt";
        public static readonly string HH_Reports_Stations_Velocity = "Vel";
        public static readonly string HH_Reports_Stations_LocationX = "LocX";
        public static readonly string HH_Reports_Stations_LocationY = "LocY";
        public static readonly string HH_Reports_Stations_MeasurementDepth = "MDep";

        /// <summary>
        /// Station detail labels. Several repeat the stations report headers word for word
        /// (PanelVel, MeanStnV, %Q, LocX, LocY). MeasurementDepth reads "Meas.Depth" here but
        /// "MDep" there, and Temperature is spelled out here but "Temp" there.
        /// </summary>
        public static readonly string HH_Reports_StationReview_Title = "Review Station";
        public static readonly string HH_Reports_StationReview_Location = "Location";
        public static readonly string HH_Reports_StationReview_DistanceToPreviousStation = "Dist.Prev.St.";
        public static readonly string HH_Reports_StationReview_Depth = "Depth";
        public static readonly string HH_Reports_StationReview_StationType = "Type";
        public static readonly string HH_Reports_StationReview_VelocityMethod = "Method";
        public static readonly string HH_Reports_StationReview_IceThickness = "Ice";
        public static readonly string HH_Reports_StationReview_WaterSurfaceToBottomOfIce = "WStoBI";
        public static readonly string HH_Reports_StationReview_WaterSurfaceToBottomOfSlush = "WStoBS";
        public static readonly string HH_Reports_StationReview_CorrectionFactor = "Corr.Factor";
        public static readonly string HH_Reports_StationReview_Comment = "Comment";
        public static readonly string HH_Reports_StationReview_Velocity = "Vel";
        public static readonly string HH_Reports_StationReview_PanelVelocity = "PanelVel";
        public static readonly string HH_Reports_StationReview_VelocityInVertical = "MeanStnV";
        /// <summary>
        /// StnQ, TotalQ and %Q stand for the station discharge, the total discharge and the
        /// station's percentage, by their keys. The "Q" shorthand again stands in for discharge.
        /// </summary>
        public static readonly string HH_Reports_StationReview_Discharge = "StnQ";
        public static readonly string HH_Reports_StationReview_TotalDischarge = "TotalQ";
        public static readonly string HH_Reports_StationReview_DischargePercent = "%Q";
        public static readonly string HH_Reports_StationReview_Snr = "SNR";
        public static readonly string HH_Reports_StationReview_VelocityStandardError = "σV";
        public static readonly string HH_Reports_StationReview_Samples = "Samples";
        public static readonly string HH_Reports_StationReview_Spikes = "Spikes";
        public static readonly string HH_Reports_StationReview_Angle = "Angle";
        public static readonly string HH_Reports_StationReview_Tilt = "Tilt";
        public static readonly string HH_Reports_StationReview_Temperature = "Temperature";
        public static readonly string HH_Reports_StationReview_LocationX = "LocX";
        public static readonly string HH_Reports_StationReview_LocationY = "LocY";
        public static readonly string HH_Reports_StationReview_MeasurementDepth = "Meas.Depth";
        public static readonly string HH_Reports_StationReview_Boundary = "Bnd";
        /// <summary>
        /// Point measurement report labels. Most repeat the station detail wording; FlowAngle shows
        /// "Angle" and ProbeDepth shows "Depth", so the keys say more than the visible text.
        /// </summary>
        public static readonly string HH_Reports_PointMeasurement_Samples = "Samples";
        public static readonly string HH_Reports_PointMeasurement_Velocity = "Vel";
        public static readonly string HH_Reports_PointMeasurement_VelocityStandardError = "σV";
        public static readonly string HH_Reports_PointMeasurement_FlowAngle = "Angle";
        public static readonly string HH_Reports_PointMeasurement_Snr = "SNR";
        public static readonly string HH_Reports_PointMeasurement_Spikes = "Spikes";
        public static readonly string HH_Reports_PointMeasurement_Tilt = "Tilt";
        public static readonly string HH_Reports_PointMeasurement_Temperature = "Temp";
        public static readonly string HH_Reports_PointMeasurement_Boundary = "Bnd";
        public static readonly string HH_Reports_PointMeasurement_ProbeDepth = "Depth";
        public static readonly string HH_Reports_PointMeasurement_Pressure = "Pressure";

        /// <summary>
        /// The three headers of the discharge stations control. The chart-type captions in
        /// HH_Enums_DischargeStationsControlChartType_ use the full words for two of the same
        /// quantities.
        /// </summary>
        public static readonly string HH_DischargeStationsControl_Depth = "Depth";
        public static readonly string HH_DischargeStationsControl_PercentDischarge = "%Q";
        public static readonly string HH_DischargeStationsControl_Velocity = "Vel";

        /// <summary>
        /// General texts. Connecting and Starting end in "..." to read as in-progress states, while
        /// Start and Measure are bare action words. Common_Connecting in the framework group holds
        /// "Connecting" without the dots under its own key.
        /// </summary>
        public static readonly string HH_Other_Menu = "Menu";
        public static readonly string HH_Other_Handheld = "Handheld";
        public static readonly string HH_Other_Probe = "Probe";
        public static readonly string HH_Other_PleaseWait = "Please Wait";
        public static readonly string HH_Other_Connecting = "Connecting...";
        public static readonly string HH_Other_ShuttingDown = "Shutting down...";
        public static readonly string HH_Other_Start = "Start";
        public static readonly string HH_Other_Starting = "Starting...";
        public static readonly string HH_Other_Measure = "Measure";
        /// <summary>
        /// Three long messages, each a single block with no line breaks. OlderDataFileRecovered
        /// asks the user to check the file and reenter data, NotEnoughDiskSpace to free space, and
        /// PerformingOperation not to power down.
        /// </summary>
        public static readonly string HH_Other_OlderDataFileRecovered = "The latest version of the data file was corrupted and an older version was recovered. Please check the recovered file and reenter any missing data.";
        public static readonly string HH_Other_NotEnoughDiskSpace = "Recorder space running low. Please free some space to be able to record new data.";
        public static readonly string HH_Other_PerformingOperation = "Performing requested operation - please do not power down the instrument until completely finished...";
        /// <summary>
        /// PowerOffConfirm is a question. FinishTheCurrentOperationToPowerOff asks the user to
        /// finish first. ChangesWillBeLost is a general question warning that unsaved edits are
        /// dropped.
        /// </summary>
        public static readonly string HH_Other_PowerOffConfirm = "Do you want to power off the device?";
        public static readonly string HH_Other_FinishTheCurrentOperationToPowerOff = "Please finish the current operation before sleep/power off";
        public static readonly string HH_Other_ChangesWillBeLost = "Your changes will be lost - do you want to continue?";
        /// <summary>
        /// Tells the user that the '.' key enters ':'. It shares that key convention with the
        /// calibration skip hint and the filter hint.
        /// </summary>
        public static readonly string HH_Other_UsePeriodForColumn = "use '.' to enter ':'";
        /// <summary>
        /// Two battery type names, the values for the BatteryType label under
        /// HH_Utilities_BatteryData_.
        /// </summary>
        public static readonly string HH_Batteries_Alkaline = "Alkaline";
        public static readonly string HH_Batteries_NiMhRechargeable = "NiMH Rechargeable";
        /// <summary>
        /// Upload results: one failure message and two success messages, one for template files and
        /// one for language files.
        /// </summary>
        public static readonly string HH_UploadedFileError = "Processing uploaded file failed";
        public static readonly string HH_UploadedTemplateFileProcessed = "Uploaded template file processed successfully";
        public static readonly string HH_UploadedLanguageFileProcessed = "Uploaded language file processed successfully";
        /// <summary>
        /// HH_FirmwareUpgrade_UpgradeFailed and HH_ProbeUpgrade_Fail hold the same "Upgrade failed"
        /// under separate keys, so the firmware and probe cases can be reworded apart.
        /// </summary>
        public static readonly string HH_FirmwareUpgrade_InstallingPleaseWait = "Installing upgrade - please wait";
        public static readonly string HH_FirmwareUpgrade_UpgradeFailed = "Upgrade failed";
        /// <summary>
        /// Suggests a firmware upgrade when the probe firmware is newer than expected.
        /// UpgradingProbeFirmware, Success and Fail give the progress and outcome texts of the
        /// probe upgrade.
        /// </summary>
        public static readonly string HH_ProbeUpgrade_NewerProbeFirmwareDetected = "The Probe firmware is newer than expected - please consider upgrading the Handheld firmware to the latest version available";
        public static readonly string HH_ProbeUpgrade_UpgradingProbeFirmware = "Upgrading the Probe firmware";
        public static readonly string HH_ProbeUpgrade_Success = "Upgrade completed successfully";
        public static readonly string HH_ProbeUpgrade_Fail = "Upgrade failed";
        /// <summary>
        /// Probe communication texts. HH_ProbeCommunication_ProbeDisconnectDetected, appended near
        /// the end of the file, belongs to the same key path.
        /// </summary>
        public static readonly string HH_ProbeCommunication_ProbeNotConnected = "The probe is not connected";
        public static readonly string HH_ProbeCommunication_ProbeCommunicationError = "Probe communication error";
        /// <summary>
        /// Two battery messages: one asks for replacement and a retry, the other states that the
        /// device is shutting down.
        /// </summary>
        public static readonly string HH_Other_BatteryLevelTooLowPleaseReplaceBatteryAndTryAgain = "Battery level too low - please replace the batteries and try again";
        public static readonly string HH_Other_BatteryLevelCriticallyLowShuttingDown = "Battery level critically low - shutting down";
        /// <summary>
        /// LanguageFileNotValid pairs with HH_UploadedLanguageFileProcessed as the failure and
        /// success wording for language files. NotImplementedForTheDesktopEmulator is the message
        /// shown for features the emulator lacks, by its wording.
        /// </summary>
        public static readonly string HH_Other_LanguageFileNotValid = "Language file not valid";
        public static readonly string HH_Other_NotImplementedForTheDesktopEmulator = "Not implemented for the Desktop Emulator";
        /// <summary>
        /// Not a literal. The value is read from NativeStrings.ErrorLoggedPleaseReboot when Lang's
        /// static fields are initialized, and this field keeps the string it got then. The next
        /// field takes its value in the same way from a NativeStrings member with a different name
        /// than its own key.
        /// </summary>
        public static readonly string HH_Other_ErrorLoggedPleaseReboot = NativeStrings.ErrorLoggedPleaseReboot;
        public static readonly string HH_Other_PowerModuleCommunicationFailure = NativeStrings.HandheldPowerBoardCommunicationFailure;
        /// <summary>
        /// A lowercase fragment, not a complete message. SS_Common_RestartNeeded near the end holds
        /// "Restart needed" with a capital under its own key.
        /// </summary>
        public static readonly string HH_Other_RestartRequired = "restart required";
        /// <summary>
        /// Uses the same '.' key convention as HH_Other_UsePeriodForColumn and the pressure sensor
        /// calibration skip hint.
        /// </summary>
        public static readonly string HH_Other_PressDecimalToClearFilter = "press '.' to clear the filter";
        public static readonly string HH_Other_PressureSensorMissing = "Pressure sensor not detected";

        /// <summary>
        /// Common_Language repeats the text of HH_UserInterfaceSettings_Language. Common_Utc holds
        /// the same text as both Units_TimeDisplay_Utc and its abbreviation.
        /// </summary>
        public static readonly string Common_Language = "Language";
        public static readonly string Common_Utc = "UTC";

        /// <summary>
        /// Names of 23 measured quantities in key order. The Units_ groups below are named by
        /// dimension instead (Length, Speed, Volume), so there is no Units_ group called Depth,
        /// Discharge or WaterVelocity. SS_Measurements_ at the end of the file holds five of these
        /// names in sentence case.
        /// </summary>
        public static readonly string Measurements_Amplitude = "Amplitude";
        public static readonly string Measurements_Angle = "Angle";
        public static readonly string Measurements_Area = "Area";
        public static readonly string Measurements_Counts = "Counts";
        public static readonly string Measurements_Depth = "Depth";
        public static readonly string Measurements_Discharge = "Discharge";
        public static readonly string Measurements_Distance = "Distance";
        public static readonly string Measurements_Elevation = "Elevation";
        public static readonly string Measurements_Flow = "Flow";
        public static readonly string Measurements_FractionDecimal = "Fraction Decimal";
        public static readonly string Measurements_FractionPercent = "Fraction Percent";
        public static readonly string Measurements_Frequency = "Frequency";
        public static readonly string Measurements_GpsPosition = "GPS Position";
        public static readonly string Measurements_Pressure = "Pressure";
        public static readonly string Measurements_ProfileRange = "Profile Range";
        public static readonly string Measurements_Salinity = "Salinity";
        public static readonly string Measurements_Snr = "SNR";
        public static readonly string Measurements_SoundSpeed = "Sound Speed";
        public static readonly string Measurements_Temperature = "Temperature";
        public static readonly string Measurements_Time = "Time";
        public static readonly string Measurements_TimeSpan = "Time Span";
        public static readonly string Measurements_Voltage = "Voltage";
        public static readonly string Measurements_WaterVelocity = "Water Velocity";

        /// <summary>
        /// Unit systems. SS_Enums_UnitType_ near the end has only English and Metric, with no
        /// Custom.
        /// </summary>
        public static readonly string UnitType_Custom = "Custom";
        public static readonly string UnitType_English = "English";
        public static readonly string UnitType_Metric = "Metric";

        /// <summary>
        /// From here most units have a full-name field and an _Abbreviation field whose key is the
        /// full-name key plus "_Abbreviation". The degree sign is not an ASCII character, and
        /// neither are the superscripts and subscripts in later abbreviations, so the source must
        /// keep an encoding that preserves them.
        /// </summary>
        public static readonly string Units_Angle_Degree = "Degree";
        public static readonly string Units_Angle_Degree_Abbreviation = "°";
        public static readonly string Units_Angle_Radian = "Radian";
        public static readonly string Units_Angle_Radian_Abbreviation = "rad";

        /// <summary>
        /// Area abbreviations use the superscript two character (²) rather than "^2". The cubic
        /// flow and volume abbreviations use superscript three in the same way.
        /// </summary>
        public static readonly string Units_Area_SquareFoot = "Square Foot";
        public static readonly string Units_Area_SquareFoot_Abbreviation = "ft²";
        public static readonly string Units_Area_SquareMeter = "Square Meter";
        public static readonly string Units_Area_SquareMeter_Abbreviation = "m²";

        /// <summary>
        /// The abbreviation is the same word as the full name, differing only in its lowercase
        /// first letter.
        /// </summary>
        public static readonly string Units_Counts_Counts = "Counts";
        public static readonly string Units_Counts_Counts_Abbreviation = "counts";

        /// <summary>
        /// Ten flow units, twenty fields. UK and US gallon units are told apart only by the
        /// parenthesised suffix in their abbreviations, "(UK)" or "(US)", and the two
        /// million-gallons-per-day entries both begin with "MGD".
        /// </summary>
        public static readonly string Units_Flow_AcreFeetPerDay = "Acre Feet per Day";
        public static readonly string Units_Flow_AcreFeetPerDay_Abbreviation = "acre-ft/day";
        public static readonly string Units_Flow_AcreFeetPerHour = "Acre Feet per Hour";
        public static readonly string Units_Flow_AcreFeetPerHour_Abbreviation = "acre-ft/h";
        public static readonly string Units_Flow_CubicFeetPerSecond = "Cubic Feet per Second";
        public static readonly string Units_Flow_CubicFeetPerSecond_Abbreviation = "ft³/s";
        public static readonly string Units_Flow_CubicMetersPerSecond = "Cubic Meters per Second";
        public static readonly string Units_Flow_CubicMetersPerSecond_Abbreviation = "m³/s";
        public static readonly string Units_Flow_LitersPerSecond = "Liters per Second";
        public static readonly string Units_Flow_LitersPerSecond_Abbreviation = "L/s";
        public static readonly string Units_Flow_MegalitersPerDay = "Megaliters per Day";
        public static readonly string Units_Flow_MegalitersPerDay_Abbreviation = "ML/day";
        public static readonly string Units_Flow_MillionUkGallonsPerDay = "Million UK Gallons per Day";
        public static readonly string Units_Flow_MillionUkGallonsPerDay_Abbreviation = "MGD (UK)";
        public static readonly string Units_Flow_MillionUsGallonsPerDay = "Million US Gallons per Day";
        public static readonly string Units_Flow_MillionUsGallonsPerDay_Abbreviation = "MGD (US)";
        public static readonly string Units_Flow_UkGallonsPerMinute = "UK Gallons per Minute";
        public static readonly string Units_Flow_UkGallonsPerMinute_Abbreviation = "gpm (UK)";
        public static readonly string Units_Flow_UsGallonsPerMinute = "US Gallons per Minute";
        public static readonly string Units_Flow_UsGallonsPerMinute_Abbreviation = "gpm (US)";

        /// <summary>
        /// Decimal has no _Abbreviation partner while Percent has one, so this is the one unit
        /// group where the full-name and abbreviation pairing does not hold.
        /// </summary>
        public static readonly string Units_Fraction_Decimal = "Decimal";
        public static readonly string Units_Fraction_Percent = "Percent";
        public static readonly string Units_Fraction_Percent_Abbreviation = "%";

        /// <summary>
        /// Frequency units are in key order, Gigahertz first, not in order of size. Position in the
        /// file has no effect on lookups, which go by field name.
        /// </summary>
        public static readonly string Units_Frequency_Gigahertz = "Gigahertz";
        public static readonly string Units_Frequency_Gigahertz_Abbreviation = "GHz";
        public static readonly string Units_Frequency_Hertz = "Hertz";
        public static readonly string Units_Frequency_Hertz_Abbreviation = "Hz";
        public static readonly string Units_Frequency_Kilohertz = "Kilohertz";
        public static readonly string Units_Frequency_Kilohertz_Abbreviation = "kHz";
        public static readonly string Units_Frequency_Megahertz = "Megahertz";
        public static readonly string Units_Frequency_Megahertz_Abbreviation = "MHz";

        /// <summary>
        /// Three coordinate display formats. Each abbreviation (DD, DM, DMS) is a capital-letter
        /// code shown as given.
        /// </summary>
        public static readonly string Units_GpsPosition_DecimalDegrees = "Decimal Degrees";
        public static readonly string Units_GpsPosition_DecimalDegrees_Abbreviation = "DD";
        public static readonly string Units_GpsPosition_DegreesDecimalMinutes = "Degrees Decimal Minutes";
        public static readonly string Units_GpsPosition_DegreesDecimalMinutes_Abbreviation = "DM";
        public static readonly string Units_GpsPosition_DegreesMinutesDecimalSeconds = "Degrees Minutes Decimal Seconds";
        public static readonly string Units_GpsPosition_DegreesMinutesDecimalSeconds_Abbreviation = "DMS";

        /// <summary>
        /// Nine length units in key order, mixing metric units (mm, cm, m, km) with others (in, ft,
        /// yd, mi, fms).
        /// </summary>
        public static readonly string Units_Length_Centimeter = "Centimeter";
        public static readonly string Units_Length_Centimeter_Abbreviation = "cm";
        public static readonly string Units_Length_Fathom = "Fathom";
        public static readonly string Units_Length_Fathom_Abbreviation = "fms";
        public static readonly string Units_Length_Foot = "Foot";
        public static readonly string Units_Length_Foot_Abbreviation = "ft";
        public static readonly string Units_Length_Inch = "Inch";
        public static readonly string Units_Length_Inch_Abbreviation = "in";
        public static readonly string Units_Length_Kilometer = "Kilometer";
        public static readonly string Units_Length_Kilometer_Abbreviation = "km";
        public static readonly string Units_Length_Meter = "Meter";
        public static readonly string Units_Length_Meter_Abbreviation = "m";
        public static readonly string Units_Length_Mile = "Mile";
        public static readonly string Units_Length_Mile_Abbreviation = "mi";
        public static readonly string Units_Length_Millimeter = "Millimeter";
        public static readonly string Units_Length_Millimeter_Abbreviation = "mm";
        public static readonly string Units_Length_Yard = "Yard";
        public static readonly string Units_Length_Yard_Abbreviation = "yd";

        /// <summary>
        /// Six pressure units. The water-column abbreviations contain the subscript two character
        /// in "H₂O", another non-ASCII character the source encoding must keep.
        /// </summary>
        public static readonly string Units_Pressure_Bar = "Bar";
        public static readonly string Units_Pressure_Bar_Abbreviation = "bar";
        public static readonly string Units_Pressure_Decibar = "Decibar";
        public static readonly string Units_Pressure_Decibar_Abbreviation = "dbar";
        public static readonly string Units_Pressure_FootWater = "Feet of Water";
        public static readonly string Units_Pressure_FootWater_Abbreviation = "ft H₂O";
        public static readonly string Units_Pressure_MeterWater = "Meters of Water";
        public static readonly string Units_Pressure_MeterWater_Abbreviation = "m H₂O";
        public static readonly string Units_Pressure_Pascal = "Pascal";
        public static readonly string Units_Pressure_Pascal_Abbreviation = "Pa";
        public static readonly string Units_Pressure_PoundForcePerSquareInch = "Pounds per Square Inch";
        public static readonly string Units_Pressure_PoundForcePerSquareInch_Abbreviation = "psi";

        /// <summary>
        /// The only salinity unit. Its abbreviation holds a hyphen and digits, "PSS-78", unlike the
        /// other abbreviations.
        /// </summary>
        public static readonly string Units_Salinity_PracticalSalinityScale = "Practical Salinity Scale";
        public static readonly string Units_Salinity_PracticalSalinityScale_Abbreviation = "PSS-78";

        /// <summary>
        /// SNR has a single unit, decibels, abbreviated "dB".
        /// </summary>
        public static readonly string Units_Snr_Decibels = "Decibels";
        public static readonly string Units_Snr_Decibels_Abbreviation = "dB";

        /// <summary>
        /// Ten speed units in key order. Furlongs per fortnight sits among them with its own
        /// abbreviation, like any other unit.
        /// </summary>
        public static readonly string Units_Speed_CentimetersPerSecond = "Centimeters per Second";
        public static readonly string Units_Speed_CentimetersPerSecond_Abbreviation = "cm/s";
        public static readonly string Units_Speed_FeetPerSecond = "Feet per Second";
        public static readonly string Units_Speed_FeetPerSecond_Abbreviation = "ft/s";
        public static readonly string Units_Speed_FurlongsPerFortnight = "Furlongs per Fortnight";
        public static readonly string Units_Speed_FurlongsPerFortnight_Abbreviation = "fur/ftn";
        public static readonly string Units_Speed_InchesPerSecond = "Inches per Second";
        public static readonly string Units_Speed_InchesPerSecond_Abbreviation = "in/s";
        public static readonly string Units_Speed_KilometersPerHour = "Kilometers per Hour";
        public static readonly string Units_Speed_KilometersPerHour_Abbreviation = "km/h";
        public static readonly string Units_Speed_Knots = "Knots";
        public static readonly string Units_Speed_Knots_Abbreviation = "kn";
        public static readonly string Units_Speed_MetersPerSecond = "Meters per Second";
        public static readonly string Units_Speed_MetersPerSecond_Abbreviation = "m/s";
        public static readonly string Units_Speed_MilesPerHour = "Miles per Hour";
        public static readonly string Units_Speed_MilesPerHour_Abbreviation = "mph";
        public static readonly string Units_Speed_MillimetersPerSecond = "Millimeters per Second";
        public static readonly string Units_Speed_MillimetersPerSecond_Abbreviation = "mm/s";
        public static readonly string Units_Speed_YardsPerSecond = "Yards per Second";
        public static readonly string Units_Speed_YardsPerSecond_Abbreviation = "yd/s";

        /// <summary>
        /// The Celsius and Fahrenheit abbreviations include the degree sign; Kelvin's does not.
        /// </summary>
        public static readonly string Units_Temperature_Celsius = "Celsius";
        public static readonly string Units_Temperature_Celsius_Abbreviation = "°C";
        public static readonly string Units_Temperature_Fahrenheit = "Fahrenheit";
        public static readonly string Units_Temperature_Fahrenheit_Abbreviation = "°F";
        public static readonly string Units_Temperature_Kelvin = "Kelvin";
        public static readonly string Units_Temperature_Kelvin_Abbreviation = "K";

        /// <summary>
        /// Time display choices. UTC uses the same text for name and abbreviation, while the other
        /// two shorten to "DC Time" and "PC Time".
        /// </summary>
        public static readonly string Units_TimeDisplay_DataCollectionTime = "Data Collection Time";
        public static readonly string Units_TimeDisplay_DataCollectionTime_Abbreviation = "DC Time";
        public static readonly string Units_TimeDisplay_LocalPCTime = "Local PC Time";
        public static readonly string Units_TimeDisplay_LocalPCTime_Abbreviation = "PC Time";
        public static readonly string Units_TimeDisplay_Utc = "UTC";
        public static readonly string Units_TimeDisplay_Utc_Abbreviation = "UTC";

        /// <summary>
        /// Two time-span units, abbreviated "min" and "s".
        /// </summary>
        public static readonly string Units_TimeSpan_Minutes = "Minutes";
        public static readonly string Units_TimeSpan_Minutes_Abbreviation = "min";
        public static readonly string Units_TimeSpan_Seconds = "Seconds";
        public static readonly string Units_TimeSpan_Seconds_Abbreviation = "s";

        /// <summary>
        /// Two voltage units, abbreviated "mV" and "V".
        /// </summary>
        public static readonly string Units_Voltage_Millivolts = "Millivolts";
        public static readonly string Units_Voltage_Millivolts_Abbreviation = "mV";
        public static readonly string Units_Voltage_Volts = "Volts";
        public static readonly string Units_Voltage_Volts_Abbreviation = "V";

        /// <summary>
        /// Nine volume units. Several mirror flow units (acre-ft, million gallons, megaliters)
        /// without the per-time part, and the UK and US split again depends only on the
        /// parenthesised suffix.
        /// </summary>
        public static readonly string Units_Volume_AcreFoot = "Acre Foot";
        public static readonly string Units_Volume_AcreFoot_Abbreviation = "acre-ft";
        public static readonly string Units_Volume_CubicFoot = "Cubic Foot";
        public static readonly string Units_Volume_CubicFoot_Abbreviation = "ft³";
        public static readonly string Units_Volume_CubicMeter = "Cubic Meter";
        public static readonly string Units_Volume_CubicMeter_Abbreviation = "m³";
        public static readonly string Units_Volume_Liter = "Liter";
        public static readonly string Units_Volume_Liter_Abbreviation = "L";
        public static readonly string Units_Volume_Megaliter = "Megaliter";
        public static readonly string Units_Volume_Megaliter_Abbreviation = "ML";
        public static readonly string Units_Volume_MillionUkGallon = "Million UK Gallons";
        public static readonly string Units_Volume_MillionUkGallon_Abbreviation = "MG (UK)";
        public static readonly string Units_Volume_MillionUsGallon = "Million US Gallons";
        public static readonly string Units_Volume_MillionUsGallon_Abbreviation = "MG (US)";
        public static readonly string Units_Volume_UkGallon = "UK Gallons";
        public static readonly string Units_Volume_UkGallon_Abbreviation = "gal (UK)";
        public static readonly string Units_Volume_UsGallon = "US Gallons";
        public static readonly string Units_Volume_UsGallon_Abbreviation = "gal (US)";

        // TalteVan.Framework
        public static readonly string Calibration_View = "View";
        /// <summary>
        /// From Calibration_View just above, texts are in sentence case ("View and calibrate"),
        /// whereas the HH_ group above mostly uses title case. Keys in this group are sorted in
        /// ordinal character order, with uppercase letters before lowercase, which is why
        /// Common_SMBA comes before Common_SaveAsTemplate. A new key placed by that order is easy
        /// to find, although its position does not matter to lookups.
        /// </summary>
        public static readonly string Calibration_ViewAndCalibrate = "View and calibrate";
        /// <summary>
        /// Advanced data collection labels. The four cell and profile keys carry the path
        /// ManualMode_ManualMode_ exactly as declared, so code has to spell them that way.
        /// </summary>
        public static readonly string Common_AdvancedDataCollectionSettings = "Advanced data collection settings";
        public static readonly string Common_AdvancedDataCollectionSettings_BottomTrackRawMode = "Bottom track raw mode";
        public static readonly string Common_AdvancedDataCollectionSettings_BottomTrackRawMode_1 = "Bottom track raw mode 1";
        public static readonly string Common_AdvancedDataCollectionSettings_BottomTrackRawMode_2 = "Bottom track raw mode 2";
        public static readonly string Common_AdvancedDataCollectionSettings_ManualMode = "Manual mode";
        public static readonly string Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_CellCount = "Cell count";
        public static readonly string Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_CellSize = "Cell size";
        public static readonly string Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_ProfileMethod = "Profile method";
        public static readonly string Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_ProfileStart = "Profile start";
        /// <summary>
        /// Common_ captions for this group, running up to Common_Yes. Many repeat words that exist
        /// elsewhere under other keys, for example Common_Start, SS_Common_Start and
        /// HH_Other_Start, so each can be reworded without touching the others.
        /// </summary>
        public static readonly string Common_Auto = "Auto";
        public static readonly string Common_BottomDiscard = "Bottom discard";
        public static readonly string Common_BottomExtrapolation = "Bottom extrapolation";
        public static readonly string Common_CalculationThresholds = "Calculation thresholds";
        public static readonly string Common_Change = "Change";
        public static readonly string Common_Coefficient = "Coefficient";
        public static readonly string Common_Comments = "Comments";
        /// <summary>
        /// Compass calibration sub-labels. Duration, Error, Status and Time are bare words that
        /// rely on this path for their meaning, and Common_CompassCalibration_Error holds the same
        /// "Error" as Common_Error.
        /// </summary>
        public static readonly string Common_CompassCalibration = "Compass calibration";
        public static readonly string Common_CompassCalibration_Duration = "Duration";
        public static readonly string Common_CompassCalibration_Error = "Error";
        public static readonly string Common_CompassCalibration_MeanMagnitude = "Mean magnitude";
        public static readonly string Common_CompassCalibration_Status = "Status";
        public static readonly string Common_CompassCalibration_Time = "Time";
        public static readonly string Common_Configuration = "Configuration";
        public static readonly string Common_Configured = "Configured";
        public static readonly string Common_Connecting = "Connecting";
        public static readonly string Common_CoordinateSystem = "Coordinate system";
        public static readonly string Common_DepthReference = "Depth reference";
        public static readonly string Common_Disabled = "Disabled";
        public static readonly string Common_DischargeMethod = "Discharge method";
        public static readonly string Common_EnableCellScreening = "Enable cell screening";
        public static readonly string Common_Error = "Error";
        public static readonly string Common_ExtrapolationConfiguration = "Extrapolation configuration";
        public static readonly string Common_ExtrapolationMethod = "Extrapolation method";
        public static readonly string Common_Failed = "Failed";
        public static readonly string Common_FileReadError = "File read error";
        public static readonly string Common_Finish = "Finish";
        public static readonly string Common_FirmwareVersion = "Firmware version";
        public static readonly string Common_GaugeHeightInformation = "Gauge height information";
        public static readonly string Common_GpsCompassHeadingAlignment = "GPS compass heading alignment";
        public static readonly string Common_GpsOffsetX = "GPS offset X";
        public static readonly string Common_GpsOffsetY = "GPS offset Y";
        public static readonly string Common_GpsProjectionLine = "GPS projection line";
        public static readonly string Common_HeadingSource = "Heading source";
        public static readonly string Common_Instrument = "Instrument";
        public static readonly string Common_InstrumentCommunicationError = "Instrument communication error";
        public static readonly string Common_InstrumentCurrentlyInUse = "Instrument currently in use";
        public static readonly string Common_InstrumentIsInYBootWaitOrRecoverFirmware = "Instrument is in Y boot wait or recover firmware";
        public static readonly string Common_InternalCompassHeadingCorrection = "Internal compass heading correction";
        public static readonly string Common_LoadTemplate = "Load template";
        public static readonly string Common_Location = "Location";
        public static readonly string Common_Loop = "Loop";
        public static readonly string Common_MagneticDeclination = "Magnetic declination";
        public static readonly string Common_MaxErrorVelocity = "Max error velocity";
        public static readonly string Common_MeasurementNumber = "Measurement number";
        public static readonly string Common_MeasurementQualityType = "Measurement quality type";
        public static readonly string Common_MinBeamSnr = "Min beam SNR";
        public static readonly string Common_MinCorrelationScore = "Min correlation score";
        /// <summary>
        /// Moving bed correction labels. MovingBedTestIsPresentButNotApplied is a full status
        /// phrase, unlike its one-word neighbours.
        /// </summary>
        public static readonly string Common_MovingBedCorrection = "Moving bed correction";
        public static readonly string Common_MovingBedCorrection_MovingBedTestIsPresentButNotApplied = "Moving bed test is present but not applied";
        public static readonly string Common_MovingBedCorrection_MovingBedVelocity = "Moving bed velocity";
        public static readonly string Common_MovingBedCorrection_NearBedVelocity = "Near bed velocity";
        public static readonly string Common_MovingBedCorrection_Source = "Source";
        public static readonly string Common_Next = "Next";
        public static readonly string Common_No = "No";
        public static readonly string Common_NoFiltering = "No filtering";
        public static readonly string Common_NotAssigned = "Not assigned";
        public static readonly string Common_NotSpecified = "Not specified";
        public static readonly string Common_Operator = "Operator";
        public static readonly string Common_Passed = "Passed";
        public static readonly string Common_ProfilePartType = "Profile part type";
        public static readonly string Common_QualityConfiguration = "Quality configuration";
        public static readonly string Common_RatedDischarge = "Rated discharge";
        public static readonly string Common_SMBA = "SMBA";
        public static readonly string Common_SaveAsTemplate = "Save as template";
        public static readonly string Common_ScreeningDistance = "Screening distance";
        public static readonly string Common_SerialNumber = "Serial number";
        /// <summary>
        /// States that simulated connections do not offer utilities.
        /// Settings_AllowSimulatedConnections in the app-logic group labels the setting that allows
        /// such connections.
        /// </summary>
        public static readonly string Common_SimulatedConnectionDoesNotSupportUtilities = "Simulated connection does not support utilities";
        public static readonly string Common_SiteInformation = "Site information";
        public static readonly string Common_SiteName = "Site name";
        public static readonly string Common_SoftwareVersion = "Software version";
        public static readonly string Common_SoundSpeedOverride = "Sound speed override";
        public static readonly string Common_Start = "Start";
        public static readonly string Common_StartSampling = "Start sampling";
        public static readonly string Common_StationNumber = "Station number";
        public static readonly string Common_StationTemplates = "Station templates";
        public static readonly string Common_StationarySetup = "Stationary setup";
        /// <summary>
        /// Two gauge height labels under a Stationary_ segment inside Common_.
        /// Common_Stationary_AuxiliaryGaugeHeight and other Common_Stationary_ keys in the
        /// app-logic group share this path from a separate place.
        /// </summary>
        public static readonly string Common_Stationary_GaugeHeight = "Gauge height";
        public static readonly string Common_Stationary_GaugeHeightObservationTime = "Gauge height observation time";
        public static readonly string Common_SystemConfiguration = "System configuration";
        public static readonly string Common_SystemInfo = "System info";
        /// <summary>
        /// System test labels. TestNotPerformed reads "Test not performed", while
        /// Enum_SystemTestItemResult_NotPerformed reads "Not performed", so the two are not
        /// interchangeable texts.
        /// </summary>
        public static readonly string Common_SystemTest = "System test";
        public static readonly string Common_SystemTest_Battery = "Battery";
        public static readonly string Common_SystemTest_Compass = "Compass";
        public static readonly string Common_SystemTest_DataStorageDevice = "Data storage device";
        public static readonly string Common_SystemTest_RunNewTest = "Run new test";
        public static readonly string Common_SystemTest_TemperatureSensor = "Temperature sensor";
        public static readonly string Common_SystemTest_TestNotPerformed = "Test not performed";
        public static readonly string Common_SystemTest_TestTime = "Test time";
        public static readonly string Common_TaglineAzimuth = "Tagline azimuth";
        public static readonly string Common_TemperatureOverride = "Temperature override";
        public static readonly string Common_TopExtrapolation = "Top extrapolation";
        public static readonly string Common_TrackReference = "Track reference";
        public static readonly string Common_TransducerDepth = "Transducer depth";
        public static readonly string Common_Transect = "Transect";
        public static readonly string Common_TransectSetup = "Transect setup";
        public static readonly string Common_Unknown = "Unknown";
        public static readonly string Common_UseCompositeTracks = "Use composite tracks";
        /// <summary>
        /// Validation error words. GreaterThan and LesserThan carry no bound, so the limit must be
        /// shown next to them. MinLength and MaxLength repeat the HH_Validation_ texts under these
        /// keys.
        /// </summary>
        public static readonly string Common_ValidationError_GreaterThan = "Greater than";
        public static readonly string Common_ValidationError_InvalidValue = "Invalid value";
        public static readonly string Common_ValidationError_LesserThan = "Lesser than";
        public static readonly string Common_ValidationError_MaxLength = "Max length";
        public static readonly string Common_ValidationError_MinLength = "Min length";
        public static readonly string Common_ValidationError_NotValidDateTime = "Not valid date time";
        public static readonly string Common_ValidationError_NotValidNumber = "Not valid number";
        public static readonly string Common_ValidationError_NotValidString = "Not valid string";
        public static readonly string Common_ValidationError_ValueRequired = "Value required";
        public static readonly string Common_Vessel = "Vessel";
        public static readonly string Common_WaterIndependentTemperature = "Water independent temperature";
        public static readonly string Common_Yes = "Yes";
        /// <summary>
        /// Enum_ captions, with keys of the form Enum_, then a group name, then an item.
        /// Enum_ConnectionStatus_AttemptingToReconnect in the app-logic group adds a third caption
        /// to this connection-status set from a separate place.
        /// </summary>
        public static readonly string Enum_ConnectionStatus_AttemptingToEstablishConnection = "Attempting to establish connection";
        public static readonly string Enum_ConnectionStatus_Connected = "Connected";
        public static readonly string Enum_CoordinateSystem_Beam = "Beam";
        public static readonly string Enum_CoordinateSystem_Enu = "ENU";
        public static readonly string Enum_CoordinateSystem_Xyz = "XYZ";
        /// <summary>
        /// Two data collection processes. Their texts ("Moving boat", "Stationary") read like the
        /// MovingBoat_ and Stationary_ key prefixes but are plain captions with their own keys.
        /// </summary>
        public static readonly string Enum_DataCollectionProcess_MovingBoat = "Moving boat";
        public static readonly string Enum_DataCollectionProcess_Stationary = "Stationary";
        public static readonly string Enum_DepthReference_BottomTrack = "Bottom track";
        public static readonly string Enum_DepthReference_VerticalBeam = "Vertical beam";
        /// <summary>
        /// Four extrapolation methods; ThreePointSlope is the only one whose text holds more than
        /// two words.
        /// </summary>
        public static readonly string Enum_ExtrapolationMethod_Constant = "Constant";
        public static readonly string Enum_ExtrapolationMethod_NoSlip = "No slip";
        public static readonly string Enum_ExtrapolationMethod_PowerFit = "Power fit";
        public static readonly string Enum_ExtrapolationMethod_ThreePointSlope = "Three point slope";
        public static readonly string Enum_FitMethod_Automatic = "Automatic";
        public static readonly string Enum_FitMethod_Manual = "Manual";
        public static readonly string Enum_HeadingSource_GpsCompass = "GPS compass";
        public static readonly string Enum_HeadingSource_InternalCompass = "Internal compass";
        public static readonly string Enum_MovingBoat_EdgeMethod_Slope = "Slope";
        public static readonly string Enum_MovingBoat_EdgeMethod_UserEstimate = "User estimate";
        public static readonly string Enum_MovingBoat_EdgeMethod_VerticalBank = "Vertical bank";
        public static readonly string Enum_MovingBoat_EdgeType_LeftBank = "Left bank";
        public static readonly string Enum_MovingBoat_EdgeType_RightBank = "Right bank";
        public static readonly string Enum_ProfilePartType_EntireProfile = "Entire profile";
        public static readonly string Enum_ProfilePartType_Fraction = "Fraction";
        public static readonly string Enum_ProfilePartType_NumberOfCells = "Number of cells";
        /// <summary>
        /// Profile type captions. Most are short capital codes shown as given, alongside Automatic,
        /// Invalid, NoVelocity and Other.
        /// </summary>
        public static readonly string Enum_ProfileType_Automatic = "Automatic";
        public static readonly string Enum_ProfileType_BB = "BB";
        public static readonly string Enum_ProfileType_HD = "HD";
        public static readonly string Enum_ProfileType_IC = "IC";
        public static readonly string Enum_ProfileType_Invalid = "Invalid";
        public static readonly string Enum_ProfileType_NoVelocity = "No velocity";
        public static readonly string Enum_ProfileType_Other = "Other";
        public static readonly string Enum_ProfileType_PC = "PC";
        public static readonly string Enum_ProfileType_PCBB = "PCBB";
        /// <summary>
        /// Two discharge methods. SS_Enums_DischargeEquation_ near the end has the same "Mean
        /// section" and "Mid section" texts plus a third, Japanese.
        /// </summary>
        public static readonly string Enum_Stationary_DischargeMethod_MeanSection = "Mean section";
        public static readonly string Enum_Stationary_DischargeMethod_MidSection = "Mid section";
        /// <summary>
        /// Quality levels in key order (Excellent, Fair, Good, NotSpecified, Poor), not in order of
        /// rank. Code that lists them from best to worst must set that order itself.
        /// </summary>
        public static readonly string Enum_Stationary_MeasurementQualityType_Excellent = "Excellent";
        public static readonly string Enum_Stationary_MeasurementQualityType_Fair = "Fair";
        public static readonly string Enum_Stationary_MeasurementQualityType_Good = "Good";
        public static readonly string Enum_Stationary_MeasurementQualityType_NotSpecified = "Not specified";
        public static readonly string Enum_Stationary_MeasurementQualityType_Poor = "Poor";
        /// <summary>
        /// Three surface conditions. Stationary_TransducerDepth_Ice and
        /// Stationary_TransducerDepth_IceAndSlush in the app-logic group use the same two ice cases
        /// in their key endings.
        /// </summary>
        public static readonly string Enum_Stationary_SurfaceConditionMethod_Ice = "Ice";
        public static readonly string Enum_Stationary_SurfaceConditionMethod_IceAndSlush = "Ice and slush";
        public static readonly string Enum_Stationary_SurfaceConditionMethod_OpenWater = "Open water";
        /// <summary>
        /// Failed and Passed match Common_Failed and Common_Passed word for word. NotPerformed is
        /// shorter than Common_SystemTest_TestNotPerformed.
        /// </summary>
        public static readonly string Enum_SystemTestItemResult_Failed = "Failed";
        public static readonly string Enum_SystemTestItemResult_NotPerformed = "Not performed";
        public static readonly string Enum_SystemTestItemResult_Passed = "Passed";
        /// <summary>
        /// Four track references. Three of these texts (GGA, System, VTG) appear again as
        /// Parameters_BottomTrack_TrackReferenceType_ fields in the app-logic group, which add "1
        /// MHz", "3 MHz" and "Invalid" and have no "Bottom track" entry.
        /// </summary>
        public static readonly string Enum_TrackReference_BottomTrack = "Bottom track";
        public static readonly string Enum_TrackReference_Gga = "GGA";
        public static readonly string Enum_TrackReference_System = "System";
        public static readonly string Enum_TrackReference_Vtg = "VTG";
        public static readonly string Enum_VerticalAxisSide_Left = "Left";
        public static readonly string Enum_VerticalAxisSide_Right = "Right";
        /// <summary>
        /// Enums_ (plural) starts a group apart from Enum_, and both spellings exist, so a key's
        /// prefix must be copied exactly. MovingBedCorrectionType_Smba and SampleType_Smba both
        /// show "SMBA", as does Common_SMBA.
        /// </summary>
        public static readonly string Enums_MovingBedCorrectionType_Loop = "Loop";
        public static readonly string Enums_MovingBedCorrectionType_None = "None";
        public static readonly string Enums_MovingBedCorrectionType_Smba = "SMBA";
        /// <summary>
        /// Seven sample types in key order. StartEdge and EndEdge share their wording with
        /// MovingBoat_StartEdge, which holds the same "Start edge".
        /// </summary>
        public static readonly string Enums_SampleType_EndEdge = "End edge";
        public static readonly string Enums_SampleType_Idle = "Idle";
        public static readonly string Enums_SampleType_Loop = "Loop";
        public static readonly string Enums_SampleType_Preview = "Preview";
        public static readonly string Enums_SampleType_Smba = "SMBA";
        public static readonly string Enums_SampleType_StartEdge = "Start edge";
        public static readonly string Enums_SampleType_TransectSection = "Transect section";
        /// <summary>
        /// Edge settings labels under MovingBoat_. StartEdge here and Enums_SampleType_StartEdge
        /// hold the same text under different keys.
        /// </summary>
        public static readonly string MovingBoat_DistanceToBank = "Distance to bank";
        public static readonly string MovingBoat_EdgeConfiguration = "Edge configuration";
        public static readonly string MovingBoat_EdgeMethod = "Edge method";
        public static readonly string MovingBoat_EstimatedFlow = "Estimated flow";
        public static readonly string MovingBoat_NumberOfAutoEdgeProfiles = "Number of auto edge profiles";
        public static readonly string MovingBoat_ShowEdgeDialog = "Show edge dialog";
        public static readonly string MovingBoat_StartEdge = "Start edge";
        public static readonly string MovingBoat_UserEdgeCoefficient = "User edge coefficient";
        /// <summary>
        /// Four device status captions under PC_Enums_.
        /// </summary>
        public static readonly string PC_Enums_DeviceStatus_Busy = "Busy";
        public static readonly string PC_Enums_DeviceStatus_NotConnected = "Not connected";
        public static readonly string PC_Enums_DeviceStatus_NotResponding = "Not responding";
        public static readonly string PC_Enums_DeviceStatus_Ready = "Ready";
        /// <summary>
        /// Export labels in sentence case. The Adv fields cover probe details (firmware, beams,
        /// serial number, frequency) and three of them match HH_AutomatedBeamCheck_ captions in
        /// meaning.
        /// </summary>
        public static readonly string PC_Export_AdvFirmwareVersion = "ADV firmware version";
        public static readonly string PC_Export_AdvNoiseLevel = "ADV noise level";
        public static readonly string PC_Export_AdvNumberOfBeams = "ADV number of beams";
        public static readonly string PC_Export_AdvPeakLevel = "ADV peak level";
        public static readonly string PC_Export_AdvPeakPosition = "ADV peak position";
        public static readonly string PC_Export_AdvSerialNumber = "ADV serial number";
        public static readonly string PC_Export_AdvSystemFrequency = "ADV system frequency";
        /// <summary>
        /// Beam check export sub-labels. PeakLocation says "Peak location" while the automated beam
        /// check screen says "Peak Position", so exported and on-screen wording differ.
        /// </summary>
        public static readonly string PC_Export_BeamCheck = "Beam check";
        public static readonly string PC_Export_BeamCheck_DateTime = "Date time";
        public static readonly string PC_Export_BeamCheck_NoiseLevel = "Noise level";
        public static readonly string PC_Export_BeamCheck_PeakLocation = "Peak location";
        public static readonly string PC_Export_BeamCheck_PeakShape = "Peak shape";
        public static readonly string PC_Export_BeamCheck_Snr = "SNR";
        public static readonly string PC_Export_CalculationsEngine = "Calculations engine";
        public static readonly string PC_Export_Comment = "Comment";
        /// <summary>
        /// Configuration_ export labels spell out in full settings that the HH_Configuration_
        /// screens label briefly, for example "Configuration quality control SNR threshold" for
        /// "SNR Threshold". A setting given a label in one set has no automatic partner in the
        /// other.
        /// </summary>
        public static readonly string PC_Export_ConfigurationAveragingTime = "Configuration averaging time";
        public static readonly string PC_Export_ConfigurationDataCollectionMode = "Configuration data collection mode";
        public static readonly string PC_Export_ConfigurationDischargeEquation = "Configuration discharge equation";
        public static readonly string PC_Export_ConfigurationDischargeQualityControlMaxDepthChangeForWarning = "Configuration discharge quality control max depth change for warning";
        public static readonly string PC_Export_ConfigurationDischargeQualityControlMaxSpacingChangeForWarning = "Configuration discharge quality control max spacing change for warning";
        public static readonly string PC_Export_ConfigurationDischargeQualityControlMaxStationDischargeForWarning = "Configuration discharge quality control max station discharge for warning";
        public static readonly string PC_Export_ConfigurationDischargeReference = "Configuration discharge reference";
        public static readonly string PC_Export_ConfigurationDischargeVelocityMethods = "Configuration discharge velocity methods";
        public static readonly string PC_Export_ConfigurationMountingCorrection = "Configuration mounting correction";
        public static readonly string PC_Export_ConfigurationQualityControlSnrThreshold = "Configuration quality control SNR threshold";
        public static readonly string PC_Export_ConfigurationQualityControlSpikeThreshold = "Configuration quality control spike threshold";
        public static readonly string PC_Export_ConfigurationQualityControlStdErrorThreshold = "Configuration quality control STD error threshold";
        public static readonly string PC_Export_ConfigurationQualityControlTiltAngleForWarning = "Configuration quality control tilt angle for warning";
        public static readonly string PC_Export_ConfigurationQualityControlVelocityAngleForWarning = "Configuration quality control velocity angle for warning";
        public static readonly string PC_Export_ConfigurationSalinity = "Configuration salinity";
        public static readonly string PC_Export_ConfigurationSamplingRate = "Configuration sampling rate";
        public static readonly string PC_Export_ConfigurationSoundSpeed = "Configuration sound speed";
        public static readonly string PC_Export_ConfigurationTemperature = "Configuration temperature";
        /// <summary>
        /// The Desktop_Software_Build_Version key holds only "Version", so the export label says
        /// less than its key.
        /// </summary>
        public static readonly string PC_Export_Desktop_Software_Build_Version = "Version";
        public static readonly string PC_Export_DischargeEquation = "Discharge equation";
        /// <summary>
        /// Uncertainty export words. Iso and Ive match the SS_Enums_DischargeUncertainty_ texts
        /// "ISO" and "IVE", and Overall has no counterpart in the on-screen largest-uncertainty
        /// words.
        /// </summary>
        public static readonly string PC_Export_DischargeUncertainty_Accuracy = "Accuracy";
        public static readonly string PC_Export_DischargeUncertainty_Depth = "Depth";
        public static readonly string PC_Export_DischargeUncertainty_Iso = "ISO";
        public static readonly string PC_Export_DischargeUncertainty_Ive = "IVE";
        public static readonly string PC_Export_DischargeUncertainty_Method = "Method";
        public static readonly string PC_Export_DischargeUncertainty_NumberOfStations = "Number of stations";
        public static readonly string PC_Export_DischargeUncertainty_Overall = "Overall";
        public static readonly string PC_Export_DischargeUncertainty_Velocity = "Velocity";
        public static readonly string PC_Export_DischargeUncertainty_Width = "Width";
        public static readonly string PC_Export_EndTime = "End time";
        /// <summary>
        /// Export labels for the device itself: boards, CPU serial number, operating system, serial
        /// number, software version and unit system.
        /// </summary>
        public static readonly string PC_Export_HandheldBoardsInfo = "Handheld boards info";
        public static readonly string PC_Export_HandheldCpuSerialNumber = "Handheld CPU serial number";
        public static readonly string PC_Export_HandheldOperatingSystem = "Handheld operating system";
        public static readonly string PC_Export_HandheldSerialNumber = "Handheld serial number";
        public static readonly string PC_Export_HandheldSoftwareVersion = "Handheld software version";
        public static readonly string PC_Export_HandheldUnitsSystem = "Handheld units system";
        /// <summary>
        /// Export column headers, mostly short forms: X, Y and Z components for acceleration,
        /// velocity and velocity error; numbered SNR and SNR STD columns that stop at 3; and
        /// separate date and time part columns from Year to Second. There is a "Loc" and a "Loc Y"
        /// header but no "Loc X" key.
        /// </summary>
        public static readonly string PC_Export_Header_AccX = "Acc X";
        public static readonly string PC_Export_Header_AccY = "Acc Y";
        public static readonly string PC_Export_Header_AccZ = "Acc Z";
        public static readonly string PC_Export_Header_Angle = "Angle";
        public static readonly string PC_Export_Header_Area = "Area";
        public static readonly string PC_Export_Header_Batt = "Batt";
        public static readonly string PC_Export_Header_Bnd = "Bnd";
        public static readonly string PC_Export_Header_Clock = "Clock";
        public static readonly string PC_Export_Header_CorrFact = "Corr fact";
        public static readonly string PC_Export_Header_Day = "Day";
        public static readonly string PC_Export_Header_DegreesEastAbbreviation = "Degrees east abbreviation";
        public static readonly string PC_Export_Header_DegreesNorthAbbreviation = "Degrees north abbreviation";
        public static readonly string PC_Export_Header_Depth1 = "Depth 1";
        public static readonly string PC_Export_Header_Depth2 = "Depth 2";
        public static readonly string PC_Export_Header_FinalD = "Final D";
        public static readonly string PC_Export_Header_Flow = "Flow";
        public static readonly string PC_Export_Header_GPSLatitude = "GPS latitude";
        public static readonly string PC_Export_Header_GPSLongitude = "GPS longitude";
        public static readonly string PC_Export_Header_Hour = "Hour";
        public static readonly string PC_Export_Header_IceThickness = "Ice thickness";
        public static readonly string PC_Export_Header_Loc = "Loc";
        public static readonly string PC_Export_Header_LocY = "Loc Y";
        public static readonly string PC_Export_Header_MeasD = "Meas D";
        public static readonly string PC_Export_Header_Minute = "Minute";
        public static readonly string PC_Export_Header_Month = "Month";
        public static readonly string PC_Export_Header_NPts = "N pts";
        public static readonly string PC_Export_Header_PanelVelocity = "Panel velocity";
        public static readonly string PC_Export_Header_PercentDepth = "Percent depth";
        public static readonly string PC_Export_Header_PercentQ = "Percent Q";
        public static readonly string PC_Export_Header_Second = "Second";
        public static readonly string PC_Export_Header_Snr1 = "SNR 1";
        public static readonly string PC_Export_Header_Snr2 = "SNR 2";
        public static readonly string PC_Export_Header_Snr3 = "SNR 3";
        public static readonly string PC_Export_Header_SnrStd1 = "SNR STD 1";
        public static readonly string PC_Export_Header_SnrStd2 = "SNR STD 2";
        public static readonly string PC_Export_Header_SnrStd3 = "SNR STD 3";
        public static readonly string PC_Export_Header_Spike = "Spike";
        public static readonly string PC_Export_Header_Station = "Station";
        public static readonly string PC_Export_Header_Temp = "Temp";
        public static readonly string PC_Export_Header_Tilt = "Tilt";
        public static readonly string PC_Export_Header_VelX = "Vel X";
        public static readonly string PC_Export_Header_VelY = "Vel Y";
        public static readonly string PC_Export_Header_VelZ = "Vel Z";
        public static readonly string PC_Export_Header_VelocityMethod = "Velocity method";
        public static readonly string PC_Export_Header_VxErr = "Vx err";
        public static readonly string PC_Export_Header_VyErr = "Vy err";
        public static readonly string PC_Export_Header_VzErr = "Vz err";
        public static readonly string PC_Export_Header_WaterSurfaceToBottomOfIce = "Water surface to bottom of ice";
        public static readonly string PC_Export_Header_WaterSurfaceToBottomOfSlush = "Water surface to bottom of slush";
        public static readonly string PC_Export_Header_Year = "Year";
        /// <summary>
        /// Local time export labels, plus a separate label for the UTC offset and another for its
        /// units.
        /// </summary>
        public static readonly string PC_Export_LocalEndTime = "Local end time";
        public static readonly string PC_Export_LocalStartTime = "Local start time";
        public static readonly string PC_Export_LocalTimeUtcOffsetHours = "Local time UTC offset hours";
        public static readonly string PC_Export_LocalTimeUtcOffsetHoursUnits = "Local time UTC offset hours units";
        /// <summary>
        /// Mean value export labels. Velocity and its standard error each get X, Y and Z keys,
        /// written as lowercase "vx" and as capital "X" respectively.
        /// </summary>
        public static readonly string PC_Export_MeanDepth = "Mean depth";
        public static readonly string PC_Export_MeanSnr = "Mean SNR";
        public static readonly string PC_Export_MeanTemperature = "Mean temperature";
        public static readonly string PC_Export_MeanVelocityStandardErrorX = "Mean velocity standard error X";
        public static readonly string PC_Export_MeanVelocityStandardErrorY = "Mean velocity standard error Y";
        public static readonly string PC_Export_MeanVelocityStandardErrorZ = "Mean velocity standard error Z";
        public static readonly string PC_Export_MeanVelocityVx = "Mean velocity vx";
        public static readonly string PC_Export_MeanVelocityVy = "Mean velocity vy";
        public static readonly string PC_Export_MeanVelocityVz = "Mean velocity vz";
        /// <summary>
        /// Eleven export velocity method words. Ten match the SS_Enums_VelocityMethod_ texts, and
        /// the eleventh, VerticalVelocityCurve, stands where that group has MultiPoint, "Multi
        /// point".
        /// </summary>
        public static readonly string PC_Export_Measurement_VelocityMethod_DepthOnly = "Depth only";
        public static readonly string PC_Export_Measurement_VelocityMethod_FivePoint = "Five point";
        public static readonly string PC_Export_Measurement_VelocityMethod_FiveTenths = "Five tenths";
        public static readonly string PC_Export_Measurement_VelocityMethod_Kreps = "Kreps";
        public static readonly string PC_Export_Measurement_VelocityMethod_ManualEntry = "Manual entry";
        public static readonly string PC_Export_Measurement_VelocityMethod_None = "None";
        public static readonly string PC_Export_Measurement_VelocityMethod_SixPoint = "Six point";
        public static readonly string PC_Export_Measurement_VelocityMethod_SixTenths = "Six tenths";
        public static readonly string PC_Export_Measurement_VelocityMethod_TwoTenthsEightTenths = "Two tenths eight tenths";
        public static readonly string PC_Export_Measurement_VelocityMethod_TwoTenthsSixTenthsEightTenths = "Two tenths six tenths eight tenths";
        public static readonly string PC_Export_Measurement_VelocityMethod_VerticalVelocityCurve = "Vertical velocity curve";
        public static readonly string PC_Export_MinimumBoundaryStatus = "Minimum boundary status";
        public static readonly string PC_Export_None = "None";
        public static readonly string PC_Export_NumberOfProbes = "Number of probes";
        public static readonly string PC_Export_NumberOfStations = "Number of stations";
        public static readonly string PC_Export_Operator = "Operator";
        /// <summary>
        /// Quality control export words. Compared with SS_Enums_QualityControlWarnings_, this group
        /// adds Fail, Pass and the longer PeakPositionDiffersBetweenBeams, and lacks
        /// LocationOutsideEdge, None and the plain PeakPosition.
        /// </summary>
        public static readonly string PC_Export_QualityControl = "Quality control";
        public static readonly string PC_Export_QualityControl_ApproachingLowSnr = "Approaching low SNR";
        public static readonly string PC_Export_QualityControl_BadVelocityStandardError = "Bad velocity standard error";
        public static readonly string PC_Export_QualityControl_BoundaryInterference = "Boundary interference";
        public static readonly string PC_Export_QualityControl_EndEdgeLocation = "End edge location";
        public static readonly string PC_Export_QualityControl_Fail = "Fail";
        public static readonly string PC_Export_QualityControl_FractionalDepthOutOfRange = "Fractional depth out of range";
        public static readonly string PC_Export_QualityControl_HighPercentOfDischarge = "High percent of discharge";
        public static readonly string PC_Export_QualityControl_LargeVelocityAngle = "Large velocity angle";
        public static readonly string PC_Export_QualityControl_LargeWadingRodAngle = "Large wading rod angle";
        public static readonly string PC_Export_QualityControl_LowSnr = "Low SNR";
        public static readonly string PC_Export_QualityControl_NoiseLevel = "Noise level";
        public static readonly string PC_Export_QualityControl_Pass = "Pass";
        public static readonly string PC_Export_QualityControl_PeakPositionDiffersBetweenBeams = "Peak position differs between beams";
        public static readonly string PC_Export_QualityControl_PeakShape = "Peak shape";
        public static readonly string PC_Export_QualityControl_SingleBeamSnrVariation = "Single beam SNR variation";
        public static readonly string PC_Export_QualityControl_SnrChangeMidTransect = "SNR change mid transect";
        public static readonly string PC_Export_QualityControl_SnrDiffersBetweenBeams = "SNR differs between beams";
        public static readonly string PC_Export_QualityControl_StationOrder = "Station order";
        public static readonly string PC_Export_QualityControl_StationSpacing = "Station spacing";
        public static readonly string PC_Export_QualityControl_TooManyVelocitySpikes = "Too many velocity spikes";
        public static readonly string PC_Export_QualityControl_ValidationFailed = "Validation failed";
        public static readonly string PC_Export_QualityControl_WaterDepth = "Water depth";
        /// <summary>
        /// Rated values and record number. RatedDischarge here and
        /// PC_Export_SupplementalData_RatedDischarge below hold the same text under separate keys.
        /// </summary>
        public static readonly string PC_Export_RatedDischarge = "Rated discharge";
        public static readonly string PC_Export_RatedHeight = "Rated height";
        public static readonly string PC_Export_RecordNumber = "Record number";
        public static readonly string PC_Export_SiteName = "Site name";
        public static readonly string PC_Export_SiteNumber = "Site number";
        public static readonly string PC_Export_StartTime = "Start time";
        /// <summary>
        /// Supplemental data export labels: a date-time and comments field alongside gauge height
        /// and rated discharge.
        /// </summary>
        public static readonly string PC_Export_SupplementalData = "Supplemental data";
        public static readonly string PC_Export_SupplementalData_Comments = "Comments";
        public static readonly string PC_Export_SupplementalData_DateTime = "Date time";
        public static readonly string PC_Export_SupplementalData_GaugeHeight = "Gauge height";
        public static readonly string PC_Export_SupplementalData_RatedDischarge = "Rated discharge";
        /// <summary>
        /// Three total labels for the whole measurement: area, discharge and width.
        /// </summary>
        public static readonly string PC_Export_TotalArea = "Total area";
        public static readonly string PC_Export_TotalDischarge = "Total discharge";
        public static readonly string PC_Export_TotalWidth = "Total width";
        public static readonly string PC_Export_WadingRod = "Wading rod";
        /// <summary>
        /// Import issue messages under the Ft1Import_ path. DIS, SUM and DAT are file kinds named
        /// as given in the texts. Versus is a one-word fragment with no slots for the two values it
        /// sets against each other.
        /// </summary>
        public static readonly string PC_Ft1Import_Issues_MismatchedContent = "Mismatched content";
        public static readonly string PC_Ft1Import_Issues_MoreStationsThanExpected = "More stations than expected";
        public static readonly string PC_Ft1Import_Issues_NoDisFileMatchForSumEntry = "No DIS file match for SUM entry";
        public static readonly string PC_Ft1Import_Issues_StationPointMeasurementsAreMissing = "Station point measurements are missing";
        public static readonly string PC_Ft1Import_Issues_StationWithMultipleMethods = "Station with multiple methods";
        public static readonly string PC_Ft1Import_Issues_UnexpectedBeamCheckFormat = "Unexpected beam check format";
        public static readonly string PC_Ft1Import_Issues_UnexpectedBeamCheckTimeFormat = "Unexpected beam check time format";
        public static readonly string PC_Ft1Import_Issues_UnexpectedDoubleFormat = "Unexpected double format";
        public static readonly string PC_Ft1Import_Issues_UnexpectedFormat = "Unexpected format";
        public static readonly string PC_Ft1Import_Issues_UnexpectedFormatDatFile = "Unexpected format DAT file";
        public static readonly string PC_Ft1Import_Issues_UnexpectedFormatDisFile = "Unexpected format DIS file";
        public static readonly string PC_Ft1Import_Issues_UnexpectedFormatSumFile = "Unexpected format SUM file";
        /// <summary>
        /// Four fractional depth messages, one each for zero, one, two and three points.
        /// </summary>
        public static readonly string PC_Ft1Import_Issues_UnexpectedFractionalDepthOnePoint = "Unexpected fractional depth one point";
        public static readonly string PC_Ft1Import_Issues_UnexpectedFractionalDepthThreePoints = "Unexpected fractional depth three points";
        public static readonly string PC_Ft1Import_Issues_UnexpectedFractionalDepthTwoPoints = "Unexpected fractional depth two points";
        public static readonly string PC_Ft1Import_Issues_UnexpectedFractionalDepthZeroPoints = "Unexpected fractional depth zero points";
        public static readonly string PC_Ft1Import_Issues_UnexpectedIntegerFomat = "Unexpected integer fomat";
        public static readonly string PC_Ft1Import_Issues_UnexpectedSupplementalData = "Unexpected supplemental data";
        public static readonly string PC_Ft1Import_Issues_UnexpectedUnits = "Unexpected units";
        public static readonly string PC_Ft1Import_Issues_UnexpectedValue = "Unexpected value";
        public static readonly string PC_Ft1Import_Issues_Versus = "Versus";
        /// <summary>
        /// Connection log texts. Bluetooth_FailedToOpenPort, Serial_FailedToOpenPort and
        /// Usb_FailedToOpenPort hold the same text, and Bluetooth_ScanStarted and Usb_ScanStarted
        /// do too, so which transport failed is known only from the key, not from the text shown.
        /// </summary>
        public static readonly string PC_HandheldCommunication_Bluetooth_AdapterNotDetectedOrNotSupported = "Adapter not detected or not supported";
        public static readonly string PC_HandheldCommunication_Bluetooth_DeviceKnownSkippingScan = "Device known skipping scan";
        public static readonly string PC_HandheldCommunication_Bluetooth_FailedToOpenPort = "Failed to open port";
        public static readonly string PC_HandheldCommunication_Bluetooth_OtherDevicesInRange = "Other devices in range";
        public static readonly string PC_HandheldCommunication_Bluetooth_ScanStarted = "Scan started";
        public static readonly string PC_HandheldCommunication_CommunicationFailedDeviceBusy = "Communication failed device busy";
        public static readonly string PC_HandheldCommunication_CommunicationFailedNoResponce = "Communication failed no responce";
        public static readonly string PC_HandheldCommunication_CommunicationFailedUnrecognizedDeviceType = "Communication failed unrecognized device type";
        public static readonly string PC_HandheldCommunication_ConnectionFailure = "Connection failure";
        public static readonly string PC_HandheldCommunication_ConnectionSuccess = "Connection success";
        public static readonly string PC_HandheldCommunication_DeviceFound = "Device found";
        public static readonly string PC_HandheldCommunication_DeviceNotFound = "Device not found";
        public static readonly string PC_HandheldCommunication_EstablishingCommunication = "Establishing communication";
        public static readonly string PC_HandheldCommunication_OpeningPort = "Opening port";
        public static readonly string PC_HandheldCommunication_PortOpened = "Port opened";
        public static readonly string PC_HandheldCommunication_Serial_FailedToOpenPort = "Failed to open port";
        public static readonly string PC_HandheldCommunication_Serial_FailureInstructions = "Failure instructions";
        public static readonly string PC_HandheldCommunication_Usb_FailedToOpenPort = "Failed to open port";
        public static readonly string PC_HandheldCommunication_Usb_MultipleDevicesDetected = "Multiple devices detected";
        public static readonly string PC_HandheldCommunication_Usb_ScanStarted = "Scan started";
        /// <summary>
        /// Salinity and Temperature again, under a PC_OpenFile_ path, with the same words as the
        /// Measurements_ fields.
        /// </summary>
        public static readonly string PC_OpenFile_FileTab_Settings_DataCollectionSettings_Salinity = "Salinity";
        public static readonly string PC_OpenFile_FileTab_Settings_DataCollectionSettings_Temperature = "Temperature";
        /// <summary>
        /// Two orientation parameter names. Parameters_System_ in the app-logic group continues the
        /// same path with CellSize, Heading and others.
        /// </summary>
        public static readonly string Parameters_System_Pitch = "Pitch";
        public static readonly string Parameters_System_Roll = "Roll";
        /// <summary>
        /// Common words under SS_Common_, followed by four direction abbreviation keys.
        /// </summary>
        public static readonly string SS_Common_Default = "Default";
        public static readonly string SS_Common_Done = "Done";
        public static readonly string SS_Common_EastAbbreviation = "East abbreviation";
        public static readonly string SS_Common_NorthAbbreviation = "North abbreviation";
        public static readonly string SS_Common_SouthAbbreviation = "South abbreviation";
        public static readonly string SS_Common_WestAbbreviation = "West abbreviation";
        /// <summary>
        /// Data file order issues: air pressure data, stations and supplemental data can each be
        /// reported as out of order.
        /// </summary>
        public static readonly string SS_DataFile_Issues_AirPressureDataOutOfOrder = "Air pressure data out of order";
        public static readonly string SS_DataFile_Issues_StationsOutOfOrder = "Stations out of order";
        public static readonly string SS_DataFile_Issues_SupplementalDataOutOfOrder = "Supplemental data out of order";
        /// <summary>
        /// Five boundary avoidance statuses in key order, not in order of rank. Undefined comes
        /// last only because of its spelling.
        /// </summary>
        public static readonly string SS_Enums_BoundaryAvoidanceStatus_Best = "Best";
        public static readonly string SS_Enums_BoundaryAvoidanceStatus_Fair = "Fair";
        public static readonly string SS_Enums_BoundaryAvoidanceStatus_Good = "Good";
        public static readonly string SS_Enums_BoundaryAvoidanceStatus_Poor = "Poor";
        public static readonly string SS_Enums_BoundaryAvoidanceStatus_Undefined = "Undefined";
        /// <summary>
        /// Two collection modes, Discharge and General, the same two words as the
        /// HH_DataFileReview_Title_ discharge and general summary titles.
        /// </summary>
        public static readonly string SS_Enums_DataCollectionMode_Discharge = "Discharge";
        public static readonly string SS_Enums_DataCollectionMode_General = "General";
        /// <summary>
        /// Three discharge equations. Two match the Enum_Stationary_DischargeMethod_ texts.
        /// </summary>
        public static readonly string SS_Enums_DischargeEquation_Japanese = "Japanese";
        public static readonly string SS_Enums_DischargeEquation_MeanSection = "Mean section";
        public static readonly string SS_Enums_DischargeEquation_MidSection = "Mid section";
        /// <summary>
        /// The two values for the HH_Configuration_Discharge_DischargeReference setting, by name.
        /// </summary>
        public static readonly string SS_Enums_DischargeReference_Measured = "Measured";
        public static readonly string SS_Enums_DischargeReference_Rated = "Rated";
        /// <summary>
        /// Discharge uncertainty choices. None is the third option next to the two capital-letter
        /// codes.
        /// </summary>
        public static readonly string SS_Enums_DischargeUncertainty_Iso = "ISO";
        public static readonly string SS_Enums_DischargeUncertainty_Ive = "IVE";
        public static readonly string SS_Enums_DischargeUncertainty_None = "None";
        /// <summary>
        /// Quality control warning captions in key order. None is the entry for a station with no
        /// warning, and the differences from the PC_Export_QualityControl_ set are listed with that
        /// set.
        /// </summary>
        public static readonly string SS_Enums_QualityControlWarnings_ApproachingLowSnr = "Approaching low SNR";
        public static readonly string SS_Enums_QualityControlWarnings_BadVelocityStandardError = "Bad velocity standard error";
        public static readonly string SS_Enums_QualityControlWarnings_BoundaryInterference = "Boundary interference";
        public static readonly string SS_Enums_QualityControlWarnings_EndEdgeLocation = "End edge location";
        public static readonly string SS_Enums_QualityControlWarnings_FractionalDepthOutOfRange = "Fractional depth out of range";
        public static readonly string SS_Enums_QualityControlWarnings_HighPercentOfDischarge = "High percent of discharge";
        public static readonly string SS_Enums_QualityControlWarnings_LargeVelocityAngle = "Large velocity angle";
        public static readonly string SS_Enums_QualityControlWarnings_LargeWadingRodAngle = "Large wading rod angle";
        public static readonly string SS_Enums_QualityControlWarnings_LocationOutsideEdge = "Location outside edge";
        public static readonly string SS_Enums_QualityControlWarnings_LowSnr = "Low SNR";
        public static readonly string SS_Enums_QualityControlWarnings_NoiseLevel = "Noise level";
        public static readonly string SS_Enums_QualityControlWarnings_None = "None";
        public static readonly string SS_Enums_QualityControlWarnings_PeakPosition = "Peak position";
        public static readonly string SS_Enums_QualityControlWarnings_PeakShape = "Peak shape";
        public static readonly string SS_Enums_QualityControlWarnings_SingleBeamSnrVariation = "Single beam SNR variation";
        public static readonly string SS_Enums_QualityControlWarnings_SnrChangeMidTransect = "SNR change mid transect";
        public static readonly string SS_Enums_QualityControlWarnings_SnrDiffersBetweenBeams = "SNR differs between beams";
        public static readonly string SS_Enums_QualityControlWarnings_StationOrder = "Station order";
        public static readonly string SS_Enums_QualityControlWarnings_StationSpacing = "Station spacing";
        public static readonly string SS_Enums_QualityControlWarnings_TooManyVelocitySpikes = "Too many velocity spikes";
        public static readonly string SS_Enums_QualityControlWarnings_ValidationFailed = "Validation failed";
        public static readonly string SS_Enums_QualityControlWarnings_WaterDepth = "Water depth";
        /// <summary>
        /// Station types. The Stationary_Enums_StationType_ group below has the same five key
        /// endings and texts, so a wording change in one does not reach the other.
        /// </summary>
        public static readonly string SS_Enums_StationType_Ice = "Ice";
        public static readonly string SS_Enums_StationType_IslandEdge = "Island edge";
        public static readonly string SS_Enums_StationType_LeftBank = "Left bank";
        public static readonly string SS_Enums_StationType_OpenWater = "Open water";
        public static readonly string SS_Enums_StationType_RightBank = "Right bank";
        public static readonly string SS_Enums_UnitType_English = "English";
        public static readonly string SS_Enums_UnitType_Metric = "Metric";
        /// <summary>
        /// Eleven velocity method captions in key order. Two of them, FiveTenths and SixTenths,
        /// name single-depth methods, and DepthOnly, ManualEntry and None name stations without a
        /// point velocity measurement, by their wording.
        /// </summary>
        public static readonly string SS_Enums_VelocityMethod_DepthOnly = "Depth only";
        public static readonly string SS_Enums_VelocityMethod_FivePoint = "Five point";
        public static readonly string SS_Enums_VelocityMethod_FiveTenths = "Five tenths";
        public static readonly string SS_Enums_VelocityMethod_Kreps = "Kreps";
        public static readonly string SS_Enums_VelocityMethod_ManualEntry = "Manual entry";
        public static readonly string SS_Enums_VelocityMethod_MultiPoint = "Multi point";
        public static readonly string SS_Enums_VelocityMethod_None = "None";
        public static readonly string SS_Enums_VelocityMethod_SixPoint = "Six point";
        public static readonly string SS_Enums_VelocityMethod_SixTenths = "Six tenths";
        public static readonly string SS_Enums_VelocityMethod_TwoTenthsEightTenths = "Two tenths eight tenths";
        public static readonly string SS_Enums_VelocityMethod_TwoTenthsSixTenthsEightTenths = "Two tenths six tenths eight tenths";
        /// <summary>
        /// Four wading rod types, including Unknown.
        /// </summary>
        public static readonly string SS_Enums_WadingRod_Ice = "Ice";
        public static readonly string SS_Enums_WadingRod_TopSetting = "Top setting";
        public static readonly string SS_Enums_WadingRod_Universal = "Universal";
        public static readonly string SS_Enums_WadingRod_Unknown = "Unknown";
        /// <summary>
        /// Error messages. Each is a short phrase with no file name or detail slot.
        /// </summary>
        public static readonly string SS_ErrorMessage_BeamCheckSamplesListIsEmpty = "Beam check samples list is empty";
        public static readonly string SS_ErrorMessage_BeamCheckUnsupportedFormat = "Beam check unsupported format";
        public static readonly string SS_ErrorMessage_ProblemReadingFile = "Problem reading file";
        public static readonly string SS_Ft1Import_Issues_UnexpectedBeamCheckStatus = "Unexpected beam check status";
        /// <summary>
        /// Station issue messages. ManualVelocityIsNan names the not-a-number case for a manually
        /// entered velocity, in the text as written.
        /// </summary>
        public static readonly string SS_Station_Issues_EmptyGuid = "Empty guid";
        public static readonly string SS_Station_Issues_IceStationNotDefined = "Ice station not defined";
        public static readonly string SS_Station_Issues_ManualVelocityIsNan = "Manual velocity is nan";
        public static readonly string SS_Station_Issues_StationFractionalDepthOutOfOrder = "Station fractional depth out of order";
        public static readonly string SS_Station_Issues_VelocityMethodNotValidForStationType = "Velocity method not valid for station type";
        /// <summary>
        /// Same key endings and texts as the SS_Enums_StationType_ group above, under a Stationary_
        /// prefix.
        /// </summary>
        public static readonly string Stationary_Enums_StationType_Ice = "Ice";
        public static readonly string Stationary_Enums_StationType_IslandEdge = "Island edge";
        public static readonly string Stationary_Enums_StationType_LeftBank = "Left bank";
        public static readonly string Stationary_Enums_StationType_OpenWater = "Open water";
        public static readonly string Stationary_Enums_StationType_RightBank = "Right bank";
        /// <summary>
        /// Two velocity coefficient methods, Chezys and Manual.
        /// </summary>
        public static readonly string Stationary_Enums_VelocityCoefficientMethod_Chezys = "Chezys";
        public static readonly string Stationary_Enums_VelocityCoefficientMethod_Manual = "Manual";
        /// <summary>
        /// Three velocity references (azimuth or ENU, fixed or XYZ, magnitude), a different list
        /// from SS_Enums_VelocityMethod_ despite sharing the VelocityMethod segment in their keys.
        /// </summary>
        public static readonly string Stationary_Enums_VelocityMethod_AzimuthOrEnu = "Azimuth or ENU";
        public static readonly string Stationary_Enums_VelocityMethod_FixedOrXyz = "Fixed or XYZ";
        public static readonly string Stationary_Enums_VelocityMethod_Magnitude = "Magnitude";
        /// <summary>
        /// Asks the user to pick one file, under a key path about opening older files.
        /// </summary>
        public static readonly string Stationary_OpenOldRiverSurveyorFiles_PleaseSelectSingleStationaryFile = "Please select single stationary file";
            // TalteVan.AppLogic
        public static readonly string Calibration_CompassCalibrationFailed = "Compass calibration failed";
        /// <summary>
        /// Start of the app-logic group, again in ordinal key order, from
        /// Calibration_CompassCalibrationFailed just above down to
        /// Wpf_Settings_MovingBoat_ExtrapMethodFitType. Calibration_InstrumentCommunicationError
        /// has the same text as Common_InstrumentCommunicationError; both are allowed because only
        /// keys, not texts, must be unique.
        /// </summary>
        public static readonly string Calibration_ErrorDistribution = "Error distribution";
        public static readonly string Calibration_InstrumentCommunicationError = "Instrument communication error";
        public static readonly string Calibration_StartDelay = "Start delay";
        /// <summary>
        /// These Common_ keys share the class with the framework group's Common_ keys, so a new
        /// Common_ name must be checked against both groups, or against every part of the partial
        /// class, or the class will not compile.
        /// </summary>
        public static readonly string Common_Add = "Add";
        public static readonly string Common_Beam = "Beam";
        public static readonly string Common_BeamCheck = "Beam check";
        /// <summary>
        /// "Canceled" and "Canceling" use one L, while SS_Common_Cancelled and
        /// SS_Common_CancelledByUser near the end use two, so a text search for either form finds
        /// only some of them.
        /// </summary>
        public static readonly string Common_CanceledByUser = "Canceled by user";
        public static readonly string Common_Canceling = "Canceling";
        public static readonly string Common_CheckForCrashReports = "Check for crash reports";
        public static readonly string Common_CheckForSoftwareUpdates = "Check for software updates";
        public static readonly string Common_CoefficientOfVariation = "Coefficient of variation";
        public static readonly string Common_CommunicationError = "Communication error";
        public static readonly string Common_CopySettingsFrom = "Copy settings from";
        public static readonly string Common_DataCollection = "Data collection";
        /// <summary>
        /// DataCollection_SelectTemplate sits under Common_DataCollection. The HH_ texts use "New
        /// File Template" for a comparable title under another key.
        /// </summary>
        public static readonly string Common_DataCollection_SelectTemplate = "Select template";
        public static readonly string Common_DisplayDecimals = "Display decimals";
        public static readonly string Common_FileAlreadyExists = "File already exists";
        public static readonly string Common_InstrumentNotConnected = "Instrument not connected";
        public static readonly string Common_ItemWithThisNameAlreadyExists = "Item with this name already exists";
        public static readonly string Common_Manual = "Manual";
        public static readonly string Common_Mean = "Mean";
        public static readonly string Common_Name = "Name";
        public static readonly string Common_New = "New";
        public static readonly string Common_NoData = "No data";
        public static readonly string Common_OperationCompletedSuccessfully = "Operation completed successfully";
        public static readonly string Common_OperationFailed = "Operation failed";
        public static readonly string Common_PleaseMakeASelection = "Please make a selection";
        public static readonly string Common_PleaseWait = "Please wait";
        public static readonly string Common_ProfilePart = "Profile part";
        public static readonly string Common_Range = "Range";
        public static readonly string Common_RealTime = "Real time";
        public static readonly string Common_Rename = "Rename";
        public static readonly string Common_SampleNumber = "Sample number";
        public static readonly string Common_Settings = "Settings";
        public static readonly string Common_SiteTemplate = "Site template";
        public static readonly string Common_SiteTemplates = "Site templates";
        /// <summary>
        /// Common_Stationary_ station labels. IceThickness, WaterSurfaceToBottomOfIce and
        /// WaterSurfaceToBottomOfSlush repeat, in sentence case, the HH_DataCollection_EditStation_
        /// ice labels.
        /// </summary>
        public static readonly string Common_Stationary_AuxiliaryGaugeHeight = "Auxiliary gauge height";
        public static readonly string Common_Stationary_AveragingTime = "Averaging time";
        public static readonly string Common_Stationary_Distance = "Distance";
        public static readonly string Common_Stationary_IceThickness = "Ice thickness";
        public static readonly string Common_Stationary_IsSlushPresent = "Slush present";
        public static readonly string Common_Stationary_Location = "Location";
        public static readonly string Common_Stationary_StationType = "Station type";
        public static readonly string Common_Stationary_TransducerDepth = "Transducer depth";
        public static readonly string Common_Stationary_TransducerDepthBelowIce = "Transducer depth below ice";
        public static readonly string Common_Stationary_UserWaterDepth = "User water depth";
        public static readonly string Common_Stationary_VelocityCorrectionFactor = "Velocity correction factor";
        public static readonly string Common_Stationary_WaterSurfaceToBottomOfIce = "Water surface to bottom of ice";
        public static readonly string Common_Stationary_WaterSurfaceToBottomOfSlush = "Water surface to bottom of slush";
        /// <summary>
        /// Standard deviation in an abbreviated form with two full stops.
        /// Common_CoefficientOfVariation and Common_Mean nearby are spelled out.
        /// </summary>
        public static readonly string Common_StdDev = "Std. dev.";
        public static readonly string Common_SystemTest_TestInProgress = "Test in progress";
        public static readonly string Common_Totals = "Totals";
        public static readonly string Common_Unit = "Unit";
        public static readonly string Common_X = "X";
        public static readonly string Common_Y = "Y";
        public static readonly string Common_Z = "Z";
        /// <summary>
        /// Adds a third caption to the Enum_ConnectionStatus_ set, whose other two captions sit in
        /// the framework group.
        /// </summary>
        public static readonly string Enum_ConnectionStatus_AttemptingToReconnect = "Attempting to reconnect";
        /// <summary>
        /// Five network RTK connection states, in key order.
        /// </summary>
        public static readonly string Enums_NetworkRtkConnectionState_Connected = "Connected";
        public static readonly string Enums_NetworkRtkConnectionState_Connecting = "Connecting";
        public static readonly string Enums_NetworkRtkConnectionState_Disconnected = "Disconnected";
        public static readonly string Enums_NetworkRtkConnectionState_Disconnecting = "Disconnecting";
        public static readonly string Enums_NetworkRtkConnectionState_Reconnecting = "Reconnecting";
        /// <summary>
        /// Update-check frequencies in key order (Daily, EveryStartup, Monthly, Never, Weekly,
        /// Yearly), not in order of interval.
        /// </summary>
        public static readonly string Enums_SoftwareCheckFrequency_Daily = "Daily";
        public static readonly string Enums_SoftwareCheckFrequency_EveryStartup = "Every startup";
        public static readonly string Enums_SoftwareCheckFrequency_Monthly = "Monthly";
        public static readonly string Enums_SoftwareCheckFrequency_Never = "Never";
        public static readonly string Enums_SoftwareCheckFrequency_Weekly = "Weekly";
        public static readonly string Enums_SoftwareCheckFrequency_Yearly = "Yearly";
        public static readonly string Exports_ExportToNewSession = "Export to new session";
        /// <summary>
        /// Extrapolation chart and method labels. The three Chart_ keys hold axis-style phrases,
        /// and Top and Bottom are one-word captions.
        /// </summary>
        public static readonly string ExtrapMethod_Bottom = "Bottom";
        public static readonly string ExtrapMethod_Chart_NormalizedDistanceFromStreambed = "Normalized distance from streambed";
        public static readonly string ExtrapMethod_Chart_NormalizedUnitQ = "Normalized unit Q";
        public static readonly string ExtrapMethod_Chart_NormalizedVelocity = "Normalized velocity";
        public static readonly string ExtrapMethod_Data = "Data";
        public static readonly string ExtrapMethod_DataAsPoints = "Data as points";
        public static readonly string ExtrapMethod_DataAsProfiles = "Data as profiles";
        public static readonly string ExtrapMethod_Exponent = "Exponent";
        public static readonly string ExtrapMethod_Fit = "Fit";
        public static readonly string ExtrapMethod_MeanProfile = "Mean profile";
        public static readonly string ExtrapMethod_Measurement = "Measurement";
        public static readonly string ExtrapMethod_Medians = "Medians";
        public static readonly string ExtrapMethod_Reference = "Reference";
        public static readonly string ExtrapMethod_SurfaceCells = "Surface cells";
        public static readonly string ExtrapMethod_Top = "Top";
        public static readonly string ExtrapMethod_Transect = "Transect";
        /// <summary>
        /// Hardware utility labels. The key ending in TalteVanRtkBaseSerialNumber carries a segment
        /// that its text "RTK base serial number" does not.
        /// </summary>
        public static readonly string HardwareUtilities_ConfigureGps_TalteVanRtkBaseSerialNumber = "RTK base serial number";
        public static readonly string HardwareUtilities_FirmwareFile = "Firmware file";
        public static readonly string HardwareUtilities_FirmwareFileName = "Firmware file name";
        public static readonly string HardwareUtilities_FirmwareUpgrade = "Firmware upgrade";
        public static readonly string HardwareUtilities_InstrumentOptions_AlreadyEnabled = "Already enabled";
        public static readonly string HardwareUtilities_InstrumentOptions_NmeaOption = "NMEA option";
        public static readonly string HardwareUtilities_InstrumentOptions_Title = "Instrument options";
        public static readonly string HardwareUtilities_LoadConfiguration = "Load configuration";
        public static readonly string HardwareUtilities_RepairInstrument = "Repair instrument";
        public static readonly string HardwareUtilities_SaveConfiguration = "Save configuration";
        public static readonly string HardwareUtilities_Title = "Hardware utilities";
        public static readonly string InstrumentInfo_SerialNumber = "Serial number";
        /// <summary>
        /// Loop method results and warnings. Several pairs differ only slightly, for example
        /// PercentInvalidBottomTrack and PercentageBadBottomTrack, so the key decides which one is
        /// shown.
        /// </summary>
        public static readonly string LoopMethodResults_Results_ConsiderSuggestions = "Consider suggestions";
        public static readonly string LoopMethodResults_Results_LoopIndicatesMovingBed = "Loop indicates moving bed";
        public static readonly string LoopMethodResults_Results_LoopNotValid = "Loop not valid";
        public static readonly string LoopMethodResults_Results_MbvCriteria = "MBV criteria";
        public static readonly string LoopMethodResults_Results_MeanVelocity = "Mean velocity";
        public static readonly string LoopMethodResults_Warnings_ConsecutiveInvalidBottomTrack = "Consecutive invalid bottom track";
        public static readonly string LoopMethodResults_Warnings_ConsiderStationary = "Consider stationary";
        public static readonly string LoopMethodResults_Warnings_DifferenceInFlowDirection = "Difference in flow direction";
        public static readonly string LoopMethodResults_Warnings_DifferenceInFlowDirectionError = "Difference in flow direction error";
        public static readonly string LoopMethodResults_Warnings_LoopAccuracy = "Loop accuracy";
        public static readonly string LoopMethodResults_Warnings_LoopClosureError = "Loop closure error";
        public static readonly string LoopMethodResults_Warnings_LoopNotAccurate = "Loop not accurate";
        public static readonly string LoopMethodResults_Warnings_PercentInvalidBottomTrack = "Percent invalid bottom track";
        public static readonly string LoopMethodResults_Warnings_PercentageBadBottomTrack = "Percentage bad bottom track";
        public static readonly string LoopMethodResults_Warnings_RepeatLoop = "Repeat loop";
        public static readonly string LoopMethodResults_Warnings_UseStationaryTest = "Use stationary test";
        public static readonly string LoopMethodResults_Warnings_WaterVelocity = "Water velocity";
        public static readonly string MovingBoat_EnableAutoEdgeProfiles = "Enable auto edge profiles";
        /// <summary>
        /// A complete sentence stating that a GPS track reference requires the ENU coordinate
        /// system. The text states the rule but does not enforce it.
        /// </summary>
        public static readonly string MovingBoat_SystemConfiguration_Gps_Enu_Error = "A GPS track reference requires the ENU coordinate system";
        /// <summary>
        /// Network RTK progress and error messages. SendingCustomGgaMessageToCaster and
        /// SendingGgaMessageToCaster differ only in the word "custom".
        /// </summary>
        public static readonly string NetworkRtk_ImproperResponseFromServer_AttemptingToParseReceivedData = "Attempting to parse received data";
        public static readonly string NetworkRtk_NoGpsDataAvailable = "No GPS data available";
        public static readonly string NetworkRtk_RequestSentSuccessfully = "Request sent successfully";
        public static readonly string NetworkRtk_SendingCustomGgaMessageToCaster = "Sending custom GGA message to caster";
        public static readonly string NetworkRtk_SendingGgaMessageToCaster = "Sending GGA message to caster";
        public static readonly string NetworkRtk_TimeoutWhileWaitingForCorrectionData = "Timeout while waiting for correction data";
        public static readonly string NetworkRtk_UnableToSendGgaMessageToCaster = "Unable to send GGA message to caster";
        /// <summary>
        /// Bottom track parameter names. DepthReferenceType_ and TrackReferenceType_ both hold "1
        /// MHz", "3 MHz" and "Invalid" with identical texts under separate keys.
        /// </summary>
        public static readonly string Parameters_BottomTrack = "Bottom track";
        public static readonly string Parameters_BottomTrack_AllBeamsBeamRange = "All beams beam range";
        public static readonly string Parameters_BottomTrack_BottomTrackBeamContrast = "Bottom track beam contrast";
        public static readonly string Parameters_BottomTrack_BottomTrackBeamRange = "Bottom track beam range";
        public static readonly string Parameters_BottomTrack_BottomTrackBeamStrength = "Bottom track beam strength";
        public static readonly string Parameters_BottomTrack_BottomTrackContrast = "Bottom track contrast";
        public static readonly string Parameters_BottomTrack_BottomTrackFrequency = "Bottom track frequency";
        public static readonly string Parameters_BottomTrack_BottomTrackRange = "Bottom track range";
        public static readonly string Parameters_BottomTrack_BottomTrackStrength = "Bottom track strength";
        public static readonly string Parameters_BottomTrack_BottomVelocity = "Bottom velocity";
        public static readonly string Parameters_BottomTrack_DepthReference = "Depth reference";
        public static readonly string Parameters_BottomTrack_DepthReferenceType_1Mhz = "1 MHz";
        public static readonly string Parameters_BottomTrack_DepthReferenceType_3Mhz = "3 MHz";
        public static readonly string Parameters_BottomTrack_DepthReferenceType_Invalid = "Invalid";
        public static readonly string Parameters_BottomTrack_DepthReferenceType_Vb = "Vertical beam";
        public static readonly string Parameters_BottomTrack_PingType = "Ping type";
        public static readonly string Parameters_BottomTrack_TrackReference = "Track reference";
        public static readonly string Parameters_BottomTrack_TrackReferenceType_1Mhz = "1 MHz";
        public static readonly string Parameters_BottomTrack_TrackReferenceType_3Mhz = "3 MHz";
        public static readonly string Parameters_BottomTrack_TrackReferenceType_Gga = "GGA";
        public static readonly string Parameters_BottomTrack_TrackReferenceType_Invalid = "Invalid";
        public static readonly string Parameters_BottomTrack_TrackReferenceType_System = "System";
        public static readonly string Parameters_BottomTrack_TrackReferenceType_Vtg = "VTG";
        public static readonly string Parameters_BottomTrack_VerticalBeamRange = "Vertical beam range";
        /// <summary>
        /// Compass and general parameter names. General_Step and General_TotalDuration are bare
        /// labels whose values and units are shown by the caller.
        /// </summary>
        public static readonly string Parameters_Compass = "Compass";
        public static readonly string Parameters_Compass_MagneticError = "Magnetic error";
        public static readonly string Parameters_General = "General";
        public static readonly string Parameters_General_DisabledBeams = "Disabled beams";
        public static readonly string Parameters_General_SampleTime = "Sample time";
        public static readonly string Parameters_General_SampleType = "Sample type";
        public static readonly string Parameters_General_Step = "Step";
        public static readonly string Parameters_General_TotalDuration = "Total duration";
        public static readonly string Parameters_General_UseBottomTrack = "Use bottom track";
        public static readonly string Parameters_General_UseStation = "Use station";
        /// <summary>
        /// GPS parameter names. Hdop here and HH_Utilities_GpsData_Hdop hold the same "HDOP" under
        /// different keys.
        /// </summary>
        public static readonly string Parameters_Gps = "GPS";
        public static readonly string Parameters_Gps_Age = "GPS age";
        public static readonly string Parameters_Gps_Altitude = "Altitude";
        public static readonly string Parameters_Gps_DbtDgps = "DBT/DGPS";
        public static readonly string Parameters_Gps_FixQuality = "Fix quality";
        public static readonly string Parameters_Gps_GcBc = "GC-BC";
        public static readonly string Parameters_Gps_Geoid = "Geoid height";
        public static readonly string Parameters_Gps_Hdop = "HDOP";
        public static readonly string Parameters_Gps_HdtHeading = "HDT heading";
        public static readonly string Parameters_Gps_Latitude = "Latitude";
        public static readonly string Parameters_Gps_Longitude = "Longitude";
        public static readonly string Parameters_Gps_NumberOfSatellites = "Number of satellites";
        public static readonly string Parameters_Gps_Utc = "GPS UTC";
        public static readonly string Parameters_Gps_Utm = "UTM";
        /// <summary>
        /// Raw GPS parameter names grouped by the GGA and VTG message names, which are kept as
        /// capital-letter codes in the texts.
        /// </summary>
        public static readonly string Parameters_RawGps = "Raw GPS";
        public static readonly string Parameters_RawGps_GgaAltitude = "GGA altitude";
        public static readonly string Parameters_RawGps_GgaLatitude = "GGA latitude";
        public static readonly string Parameters_RawGps_GgaLongitude = "GGA longitude";
        public static readonly string Parameters_RawGps_GgaQuality = "GGA quality";
        public static readonly string Parameters_RawGps_GgaTimeStamp = "GGA time stamp";
        public static readonly string Parameters_RawGps_GgaUtc = "GGA UTC";
        public static readonly string Parameters_RawGps_RawGpsStrings = "Raw GPS strings";
        public static readonly string Parameters_RawGps_VtgMode = "VTG mode";
        public static readonly string Parameters_RawGps_VtgSogMps = "VTG speed over ground";
        public static readonly string Parameters_RawGps_VtgTimeStamp = "VTG time stamp";
        public static readonly string Parameters_RawGps_VtgTmgMag = "VTG track made good (magnetic)";
        public static readonly string Parameters_RawGps_VtgTmgTrue = "VTG track made good (true)";
        /// <summary>
        /// Stationary parameter names for flow angle, velocities and station discharge.
        /// </summary>
        public static readonly string Parameters_Stationary_FlowAngleCorrection = "Flow angle correction";
        public static readonly string Parameters_Stationary_MeanFlowAngle = "Mean flow angle";
        public static readonly string Parameters_Stationary_MeanNormalVelocity = "Mean normal velocity";
        public static readonly string Parameters_Stationary_NormalVelocity = "Normal velocity";
        public static readonly string Parameters_Stationary_PercentDischarge = "Percent discharge";
        public static readonly string Parameters_Stationary_StationDischarge = "Station discharge";
        public static readonly string Parameters_Stationary_StationSamples = "Station samples";
        public static readonly string Parameters_Stationary_TrueVelocity = "True velocity";
        public static readonly string Parameters_Stationary_VelocityMethod = "Velocity method";
        /// <summary>
        /// Summary parameter names. The key Dmg holds the full phrase "Distance made good", and the
        /// start and end gauge height labels each have an observation-time twin.
        /// </summary>
        public static readonly string Parameters_Summary = "Summary";
        public static readonly string Parameters_Summary_Area = "Area";
        public static readonly string Parameters_Summary_BoatDirection = "Boat direction";
        public static readonly string Parameters_Summary_BoatSpeed = "Boat speed";
        public static readonly string Parameters_Summary_BoatVelocity = "Boat velocity";
        public static readonly string Parameters_Summary_BoatWaterSpeedRatio = "Boat water speed ratio";
        public static readonly string Parameters_Summary_BottomDischarge = "Bottom discharge";
        public static readonly string Parameters_Summary_Cells = "Cells";
        public static readonly string Parameters_Summary_Depth = "Depth";
        public static readonly string Parameters_Summary_DischargePerCell = "Discharge per cell";
        public static readonly string Parameters_Summary_Dmg = "Distance made good";
        public static readonly string Parameters_Summary_EndGaugeHeight = "End gauge height";
        public static readonly string Parameters_Summary_EndGaugeHeightObservationTime = "End gauge height observation time";
        public static readonly string Parameters_Summary_LeftDischarge = "Left discharge";
        public static readonly string Parameters_Summary_LeftDistance = "Left distance";
        public static readonly string Parameters_Summary_MaxDepth = "Max depth";
        public static readonly string Parameters_Summary_MeanDepth = "Mean depth";
        public static readonly string Parameters_Summary_MeanDirection = "Mean direction";
        public static readonly string Parameters_Summary_MeanSpeed = "Mean speed";
        public static readonly string Parameters_Summary_MeanVelocity = "Mean velocity";
        public static readonly string Parameters_Summary_MiddleDischarge = "Middle discharge";
        public static readonly string Parameters_Summary_MovingBedProbability = "Moving bed probability";
        public static readonly string Parameters_Summary_PercentMeasured = "Percent measured";
        public static readonly string Parameters_Summary_RightDischarge = "Right discharge";
        public static readonly string Parameters_Summary_RightDistance = "Right distance";
        public static readonly string Parameters_Summary_StartGaugeHeight = "Start gauge height";
        public static readonly string Parameters_Summary_StartGaugeHeightObservationTime = "Start gauge height observation time";
        public static readonly string Parameters_Summary_TopDischarge = "Top discharge";
        public static readonly string Parameters_Summary_TotalDischarge = "Total discharge";
        public static readonly string Parameters_Summary_TotalDischargeCorrected = "Total discharge corrected";
        public static readonly string Parameters_Summary_TrackDistance = "Track distance";
        public static readonly string Parameters_Summary_TrackXy = "Track X/Y";
        public static readonly string Parameters_Summary_Width = "Width";
        /// <summary>
        /// System parameter names: cell size and start, heading, temperature and voltage.
        /// </summary>
        public static readonly string Parameters_System = "System";
        public static readonly string Parameters_System_CellSize = "Cell size";
        public static readonly string Parameters_System_CellStart = "Cell start";
        public static readonly string Parameters_System_Heading = "Heading";
        public static readonly string Parameters_System_Temperature = "Temperature";
        public static readonly string Parameters_System_Voltage = "Voltage";
        /// <summary>
        /// Water track parameter names. Snr holds "SNR", the same text as several other SNR fields.
        /// </summary>
        public static readonly string Parameters_WaterTrack = "Water track";
        public static readonly string Parameters_WaterTrack_Correlation = "Correlation";
        public static readonly string Parameters_WaterTrack_Direction = "Direction";
        public static readonly string Parameters_WaterTrack_ProfileVelocity = "Profile velocity";
        public static readonly string Parameters_WaterTrack_Snr = "SNR";
        public static readonly string Parameters_WaterTrack_Speed = "Speed";
        public static readonly string Parameters_WaterTrack_SpeedInLastCell = "Speed in last cell";
        public static readonly string Parameters_WaterTrack_VelocityExpectedStandardDeviation = "Velocity expected standard deviation";
        public static readonly string Parameters_WaterTrack_VelocityStandardDeviation = "Velocity standard deviation";
        public static readonly string Parameters_WaterTrack_WaterProfilingType = "Water profiling type";
        public static readonly string Parameters_WaterTrack_WaterTrackFrequency = "Water track frequency";
        /// <summary>
        /// Three profile extrapolation labels.
        /// </summary>
        public static readonly string ProfileExtrapolation_BottomFit = "Bottom fit";
        public static readonly string ProfileExtrapolation_PowerLaw = "Power law";
        public static readonly string ProfileExtrapolation_TopFit = "Top fit";
        /// <summary>
        /// Quality control warning captions. NoWarnings is the caption for the empty case, worded
        /// as "No QC warnings".
        /// </summary>
        public static readonly string QCWarnings_InvalidBottomTrack = "Invalid bottom track";
        public static readonly string QCWarnings_InvalidGpsGga = "Invalid GPS (GGA)";
        public static readonly string QCWarnings_InvalidGpsVtg = "Invalid GPS (VTG)";
        public static readonly string QCWarnings_LowBatteryVoltage = "Low battery voltage";
        public static readonly string QCWarnings_MissingSamples = "Missing samples";
        public static readonly string QCWarnings_NoValidCells = "No valid cells";
        public static readonly string QCWarnings_NoWarnings = "No QC warnings";
        public static readonly string ScanForDevices_Title = "Scan for devices";
        /// <summary>
        /// Settings labels. The MovingBoat_ sub-path holds the display options for that process,
        /// and the rest are general.
        /// </summary>
        public static readonly string Settings_AllowCompassCalibrationsOutsideMeasurementSession = "Allow compass calibrations outside measurement session";
        public static readonly string Settings_AllowSimulatedConnections = "Allow simulated connections";
        public static readonly string Settings_DataCollectionProcesses = "Data collection processes";
        public static readonly string Settings_DataFoldersOrganization = "Data folders organization";
        public static readonly string Settings_DisconnectFromInstrumentAfterEachOperation = "Disconnect from instrument after each operation";
        public static readonly string Settings_FileNamingConvention = "File naming convention";
        public static readonly string Settings_MovingBoat_AllowHighlightRecords = "Allow highlight records";
        public static readonly string Settings_MovingBoat_EdgeDataCollectionCountValidSamplesOnly = "Edge data collection count valid samples only";
        public static readonly string Settings_MovingBoat_ShowQCWarnings = "Show QC warnings";
        public static readonly string Settings_MovingBoat_SideBarParameterOrdering = "Side bar parameter ordering";
        public static readonly string Settings_MovingBoat_SummaryReport_ShowQCWarningsOnCharts = "Show QC warnings on charts";
        public static readonly string Settings_MovingBoat_SynchronizeChartsXAxes = "Synchronize charts X axes";
        public static readonly string Settings_ShowDiagnosticParameters = "Show diagnostic parameters";
        /// <summary>
        /// Shared editing labels. The site information entry is a full phrase naming other
        /// sessions.
        /// </summary>
        public static readonly string SharedEditing_BeamChecks = "Beam checks";
        public static readonly string SharedEditing_CompassCalibration = "Compass calibration";
        public static readonly string SharedEditing_SiteInformation_ApplyCommonSiteInformationToOtherQRevSessions = "Apply common site information to other QRev sessions";
        public static readonly string SharedEditing_SitePhotos = "Site photos";
        /// <summary>
        /// SMBA data collection settings: number of measurements and samples per measurement.
        /// </summary>
        public static readonly string SmbaDataCollectionSettings_NumberOfMeasurements = "Number of measurements";
        public static readonly string SmbaDataCollectionSettings_NumberOfSamplesPerMeasurement = "Number of samples per measurement";
        /// <summary>
        /// SMBA result labels and two correction recommendations. The key MeanNearBedBedVelocity
        /// must be spelled exactly as declared, although its text reads "Mean near-bed velocity".
        /// </summary>
        public static readonly string SmbaMethodResults_AddAdditionalStation = "Add additional station";
        public static readonly string SmbaMethodResults_DistanceMovedUpstream = "Distance moved upstream";
        public static readonly string SmbaMethodResults_Duration = "Duration";
        public static readonly string SmbaMethodResults_DurationOfTest = "Duration of test";
        public static readonly string SmbaMethodResults_GoToStation = "Go to station";
        public static readonly string SmbaMethodResults_MeanMovingBedVelocity = "Mean moving bed velocity";
        public static readonly string SmbaMethodResults_MeanNearBedBedVelocity = "Mean near-bed velocity";
        public static readonly string SmbaMethodResults_MeanRangeFromTransducer = "Mean range from transducer";
        public static readonly string SmbaMethodResults_MeanWaterVelocity = "Mean water velocity";
        public static readonly string SmbaMethodResults_MeasurementName = "Measurement name";
        public static readonly string SmbaMethodResults_MovingBedVelocity = "Moving bed velocity";
        public static readonly string SmbaMethodResults_PotentialError = "Potential error";
        public static readonly string SmbaMethodResults_Warnings_CorrectionRecommended = "Correction recommended";
        public static readonly string SmbaMethodResults_Warnings_NoCorrectionRecommended = "No correction recommended";
        /// <summary>
        /// Stationary editing messages. LocationAlreadyUsed and StationsOutsideEdges repeat
        /// HH_DataCollection_EditStation_ texts in meaning, the first word for word.
        /// </summary>
        public static readonly string Stationary_AddStation = "Add station";
        public static readonly string Stationary_CannotDeleteStartEdgeWhileOtherStationsArePresent = "Cannot delete start edge while other stations are present";
        public static readonly string Stationary_EdgeStationsMissingOrIncorrect = "Edge stations missing or incorrect";
        public static readonly string Stationary_EditStation = "Edit station";
        public static readonly string Stationary_GpsLocationNotRecordedForThisStation = "GPS location not recorded for this station";
        public static readonly string Stationary_GpsLocationNotRecordedForThisStationPleaseWaitOrUncheckUseGps = "GPS location not recorded for this station. Please wait or uncheck Use GPS.";
        public static readonly string Stationary_LocationAlreadyUsed = "Location already used";
        public static readonly string Stationary_MissingIslandEndStation = "Missing island end station";
        public static readonly string Stationary_PercentDischarge_ColorChart = "Percent discharge";
        /// <summary>
        /// Start-of-collection states. The bottom track and vertical beam depth messages each come
        /// as a "not detected" and "not stable" pair.
        /// </summary>
        public static readonly string Stationary_StartDataCollection_AwaitingSamples = "Awaiting samples";
        public static readonly string Stationary_StartDataCollection_BottomTrackDepthNotDetected = "Bottom track depth not detected";
        public static readonly string Stationary_StartDataCollection_BottomTrackDepthNotStable = "Bottom track depth not stable";
        public static readonly string Stationary_StartDataCollection_BottomTrackVelocityNotDetected = "Bottom track velocity not detected";
        public static readonly string Stationary_StartDataCollection_VerticalBeamDepthNotDetected = "Vertical beam depth not detected";
        public static readonly string Stationary_StartDataCollection_VerticalBeamDepthNotStable = "Vertical beam depth not stable";
        public static readonly string Stationary_StationsOutsideEdges = "Stations outside edges";
        /// <summary>
        /// Transducer depth labels for the ice and the ice-and-slush cases, matching two of the
        /// Enum_Stationary_SurfaceConditionMethod_ captions.
        /// </summary>
        public static readonly string Stationary_TransducerDepth_Ice = "Transducer depth (ice)";
        public static readonly string Stationary_TransducerDepth_IceAndSlush = "Transducer depth (ice and slush)";
        /// <summary>
        /// The last key in ordinal order before the appended entries that follow.
        /// </summary>
        public static readonly string Wpf_Settings_MovingBoat_ExtrapMethodFitType = "Extrapolation fit type";
        /// <summary>
        /// From here entries are appended out of key order. These two HH_ keys belong by path to
        /// the HH_Configuration_Discharge_ and HH_ProbeCommunication_ groups near the top. Their
        /// position does not affect lookups, which go by field name.
        /// </summary>
        public static readonly string HH_Configuration_Discharge_PreferredUnderIceMethod = "Preferred under-ice method";
        public static readonly string HH_ProbeCommunication_ProbeDisconnectDetected = "Probe disconnect detected. Please connect the probe securely and restart/redo the current operation if needed.";
        /// <summary>
        /// PC_ captions. The display theme here has only Dark and Light, unlike the three
        /// HH_Enums_DisplayTheme_ captions, and two touch modes follow.
        /// </summary>
        public static readonly string PC_Common_AutoDetect = "Auto detect";
        public static readonly string PC_Enums_DisplayTheme_Dark = "Dark";
        public static readonly string PC_Enums_DisplayTheme_Light = "Light";
        public static readonly string PC_Enums_TouchMode_Desktop = "Desktop";
        public static readonly string PC_Enums_TouchMode_Tablet = "Tablet";
        /// <summary>
        /// SS_Common_ words in key order. Many match Common_ or HH_ words under other keys (Yes,
        /// No, Start, Error, Unknown), so each key can be reworded independently.
        /// </summary>
        public static readonly string SS_Common_Accept = "Accept";
        public static readonly string SS_Common_Add = "Add";
        public static readonly string SS_Common_All = "All";
        public static readonly string SS_Common_Altitude = "Altitude";
        public static readonly string SS_Common_Back = "Back";
        public static readonly string SS_Common_Cancel = "Cancel";
        public static readonly string SS_Common_Cancelled = "Cancelled";
        public static readonly string SS_Common_CancelledByUser = "Cancelled by user";
        public static readonly string SS_Common_Change = "Change";
        public static readonly string SS_Common_Close = "Close";
        public static readonly string SS_Common_Comment = "Comment";
        public static readonly string SS_Common_Confirmation = "Confirmation";
        public static readonly string SS_Common_Continue = "Continue";
        public static readonly string SS_Common_Date = "Date";
        public static readonly string SS_Common_Delete = "Delete";
        public static readonly string SS_Common_Disabled = "Disabled";
        public static readonly string SS_Common_Discard = "Discard";
        public static readonly string SS_Common_Error = "Error";
        public static readonly string SS_Common_FileAlreadyExists = "File already exists";
        public static readonly string SS_Common_FileReadError = "File read error";
        public static readonly string SS_Common_FileWriteFailure = "File write failure";
        public static readonly string SS_Common_Gps = "GPS";
        public static readonly string SS_Common_Information = "Information";
        /// <summary>
        /// Size abbreviations, KB and MB, the only byte-size units in the file. They sit apart from
        /// the Units_ groups.
        /// </summary>
        public static readonly string SS_Common_Kilobyte_Abbreviation = "KB";
        public static readonly string SS_Common_Latitude = "Latitude";
        public static readonly string SS_Common_Longitude = "Longitude";
        public static readonly string SS_Common_Max = "Max";
        public static readonly string SS_Common_Mean = "Mean";
        public static readonly string SS_Common_Megabyte_Abbreviation = "MB";
        public static readonly string SS_Common_Min = "Min";
        public static readonly string SS_Common_Name = "Name";
        public static readonly string SS_Common_No = "No";
        public static readonly string SS_Common_NoData = "No data";
        public static readonly string SS_Common_Notification = "Notification";
        /// <summary>
        /// "OK" is in capitals, unlike the surrounding single words, which start with one capital.
        /// </summary>
        public static readonly string SS_Common_Ok = "OK";
        public static readonly string SS_Common_Parameter = "Parameter";
        public static readonly string SS_Common_Previous = "Previous";
        public static readonly string SS_Common_Question = "Question";
        public static readonly string SS_Common_Range = "Range";
        public static readonly string SS_Common_Redo = "Redo";
        public static readonly string SS_Common_Rename = "Rename";
        public static readonly string SS_Common_Restart = "Restart";
        public static readonly string SS_Common_RestartNeeded = "Restart needed";
        public static readonly string SS_Common_Set = "Set";
        public static readonly string SS_Common_Size = "Size";
        public static readonly string SS_Common_Skip = "Skip";
        public static readonly string SS_Common_Start = "Start";
        public static readonly string SS_Common_Station = "Station";
        public static readonly string SS_Common_Time = "Time";
        public static readonly string SS_Common_Unknown = "Unknown";
        /// <summary>
        /// UTC time label. Common_Utc and Units_TimeDisplay_Utc hold the shorter "UTC".
        /// </summary>
        public static readonly string SS_Common_UtcTime = "UTC time";
        public static readonly string SS_Common_Value = "Value";
        public static readonly string SS_Common_ValueNotChanged = "Value not changed";
        public static readonly string SS_Common_Warning = "Warning";
        public static readonly string SS_Common_Warnings = "Warnings";
        public static readonly string SS_Common_X = "X";
        public static readonly string SS_Common_Y = "Y";
        public static readonly string SS_Common_Yes = "Yes";
        public static readonly string SS_Common_Z = "Z";
        /// <summary>
        /// Five quantity names in sentence case. Measurements_ beside the unit groups holds
        /// title-case versions of the same five, for example "Water Velocity" against "Water
        /// velocity" here.
        /// </summary>
        public static readonly string SS_Measurements_Depth = "Depth";
        public static readonly string SS_Measurements_Salinity = "Salinity";
        public static readonly string SS_Measurements_Snr = "SNR";
        public static readonly string SS_Measurements_Temperature = "Temperature";
        public static readonly string SS_Measurements_WaterVelocity = "Water velocity";
    }
}
