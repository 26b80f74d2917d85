/*
 * Holds the complete moving-boat transect configuration as one immutable object made of
 * independent sections, each set once in the constructor. Serialize writes each section into a
 * PropertyBag under its property name, and the PropertyBag constructor reads them back by the same
 * keys, using fallbacks for some sections. Every change goes through CloneWithChanges, which
 * builds a new instance; the section-copy and blanking helpers are built on top of it. GetReportEx
 * turns the current sections into a Report of localized sections, leaving some out depending on
 * its flags and on the instrument data.
 */
namespace TalteVan.Framework.Data.MovingBoat
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using TalteVan.Framework.Reports;
    using TalteVan.Framework.Tools;
    using TalteVan.Framework.Tools.SerializationAttributes;
    using TalteVan.Globals;
    using TalteVan.Globals.Persistence;
    using TalteVan.Localization;
    using TalteVan.Units;

    /// <summary>
    /// Every section property is get-only and assigned only in the constructor, so an instance
    /// never changes after creation; callers that need a variation must take the clone returned by
    /// one of the Clone methods.
    /// </summary>
    public class TransectSetup : ISiteTemplate, IPropertyBagSerializable
    {
        /// <summary>
        /// The value is fixed and marked not persisted, so Serialize does not write it and the
        /// PropertyBag constructor does not read it.
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public DataCollectionProcess Process => DataCollectionProcess.MovingBoat;

        public SoftwareInformation SoftwareInformation { get; }

        public SystemInformation SystemInformation { get; }

        public SiteInformation SiteInformation { get; }

        public SystemTest SystemTest { get; }

        public CompassCalibrationInfo CompassCalibration { get; }

        public SystemConfiguration SystemConfiguration { get; }

        public EdgeConfiguration EdgeConfiguration { get; }

        public ExtrapolationConfiguration ExtrapolationConfiguration { get; }

        public CalculationThresholds CalculationThresholds { get; }

        public AdvancedDataCollectionSettings AdvancedDataCollectionSettings { get; }

        public IsSubsectionStatus IsSubsection { get; }

        /// <summary>
        /// Passed as minThresholdValue when the transducer depth field is built in GetReportEx, so
        /// this is the lower bound used for that field's warning status.
        /// </summary>
        public double TransducerDepthWarningThreshold => 0.25;

        /// <summary>
        /// Shared instance with every section set to its own Blank value and IsSubsection set to
        /// No; note that a bag with no IsSubsection key deserializes to Unknown instead, so a round
        /// trip can differ from this instance on that one field.
        /// </summary>
        public static readonly TransectSetup Blank = new TransectSetup(
            SoftwareInformation.Blank,
            SystemInformation.Blank,
            Data.SiteInformation.Blank,
            SystemTest.Blank,
            CompassCalibrationInfo.Blank,
            MovingBoat.SystemConfiguration.Blank,
            MovingBoat.EdgeConfiguration.Blank,
            ExtrapolationConfiguration.Blank,
            CalculationThresholds.Blank,
            AdvancedDataCollectionSettings.Blank,
            IsSubsectionStatus.No);

        /// <summary>
        /// Stores each argument as given, with no null checks or validation; the other constructors
        /// and every clone method funnel through here.
        /// </summary>
        public TransectSetup(
            SoftwareInformation softwareInformation,
            SystemInformation systemInformation,
            SiteInformation siteInformation,
            SystemTest systemTest,
            CompassCalibrationInfo compassCalibration,
            SystemConfiguration systemConfiguration,
            EdgeConfiguration edgeConfiguration,
            ExtrapolationConfiguration extrapolationConfiguration,
            CalculationThresholds calculationThresholds,
            AdvancedDataCollectionSettings advancedDataCollectionSettings,
            IsSubsectionStatus isSubsection)
        {
            SoftwareInformation = softwareInformation;
            SystemInformation = systemInformation;
            SiteInformation = siteInformation;
            SystemTest = systemTest;
            CompassCalibration = compassCalibration;
            SystemConfiguration = systemConfiguration;
            EdgeConfiguration = edgeConfiguration;
            ExtrapolationConfiguration = extrapolationConfiguration;
            CalculationThresholds = calculationThresholds;
            AdvancedDataCollectionSettings = advancedDataCollectionSettings;
            IsSubsection = isSubsection;
        }

        /// <summary>
        /// Each key is the property's nameof string, and the PropertyBag constructor reads the same
        /// keys, so renaming a property changes its stored key and bags written before the rename
        /// will no longer find that section.
        /// </summary>
        public PropertyBag Serialize()
        {
            PropertyBag result = new PropertyBag();
            result.SetSerializable(nameof(SoftwareInformation), SoftwareInformation);
            result.SetSerializable(nameof(SystemInformation), SystemInformation);
            result.SetSerializable(nameof(SiteInformation), SiteInformation);
            result.SetSerializable(nameof(SystemTest), SystemTest);
            result.SetSerializable(nameof(CompassCalibration), CompassCalibration);
            result.SetSerializable(nameof(SystemConfiguration), SystemConfiguration);
            result.SetSerializable(nameof(EdgeConfiguration), EdgeConfiguration);
            result.SetSerializable(nameof(ExtrapolationConfiguration), ExtrapolationConfiguration);
            result.SetSerializable(nameof(CalculationThresholds), CalculationThresholds);
            result.SetSerializable(nameof(AdvancedDataCollectionSettings), AdvancedDataCollectionSettings);
            result.SetEnum(nameof(IsSubsection), IsSubsection);
            return result;
        }

        /// <summary>
        /// SoftwareInformation, SystemInformation, SystemTest, CompassCalibration,
        /// CalculationThresholds and AdvancedDataCollectionSettings fall back to their Blank values
        /// when absent. SiteInformation, SystemConfiguration, EdgeConfiguration and
        /// ExtrapolationConfiguration are read with no fallback argument, so a bag lacking them
        /// depends on that GetSerializable overload; IsSubsection falls back to Unknown.
        /// </summary>
        public TransectSetup(PropertyBag propertyBag)
            : this(
                propertyBag.GetSerializable(nameof(SoftwareInformation), Data.SoftwareInformation.Deserialize, Data.SoftwareInformation.Blank),
                propertyBag.GetSerializable(nameof(SystemInformation), Data.SystemInformation.Deserialize, Data.SystemInformation.Blank),
                propertyBag.GetSerializable(nameof(SiteInformation), Data.SiteInformation.Deserialize),
                propertyBag.GetSerializable(nameof(SystemTest), Data.SystemTest.Deserialize, Data.SystemTest.Blank),
                propertyBag.GetSerializable(nameof(CompassCalibration), Framework.Data.CompassCalibrationInfo.Deserialize, Framework.Data.CompassCalibrationInfo.Blank),
                propertyBag.GetSerializable(nameof(SystemConfiguration), MovingBoat.SystemConfiguration.Deserialize),
                propertyBag.GetSerializable(nameof(EdgeConfiguration), MovingBoat.EdgeConfiguration.Deserialize),
                propertyBag.GetSerializable(nameof(ExtrapolationConfiguration), Data.ExtrapolationConfiguration.Deserialize),
                propertyBag.GetSerializable(nameof(CalculationThresholds), Data.CalculationThresholds.Deserialize, Data.CalculationThresholds.Blank),
                propertyBag.GetSerializable(nameof(AdvancedDataCollectionSettings), Data.AdvancedDataCollectionSettings.Deserialize, Data.AdvancedDataCollectionSettings.Blank),
                propertyBag.GetEnum(nameof(IsSubsection), IsSubsectionStatus.Unknown))
        {
        }

        /// <summary>
        /// Static wrapper with the PropertyBag-to-object shape, so this type can be passed as a
        /// deserializer delegate in the same way the section Deserialize methods are passed to
        /// GetSerializable above.
        /// </summary>
        public static TransectSetup Deserialize(PropertyBag propertyBag)
        {
            return new TransectSetup(propertyBag);
        }

        /// <summary>
        /// A null argument means "keep the current value", so this method can replace sections but
        /// can never set a section to null; IsSubsection is a nullable enum for the same reason.
        /// </summary>
        public TransectSetup CloneWithChanges(
            SoftwareInformation? softwareInformation = null, 
            SystemInformation? systemInformation = null,
            SiteInformation? siteInformation = null,
            SystemTest? systemTest = null,
            CompassCalibrationInfo? compassCalibration = null,
            SystemConfiguration? systemConfiguration = null,
            EdgeConfiguration? edgeConfiguration = null,
            ExtrapolationConfiguration? extrapolationConfiguration = null,
            CalculationThresholds? calculationThresholds = null,
            AdvancedDataCollectionSettings? advancedDataCollectionSettings = null,
            IsSubsectionStatus? isSubsection = null)
        {
            // Each parameter is coalesced with the current property, so only the named arguments
            // supplied by the caller change; e.g. CloneWithChanges(systemTest: t) copies ten
            // sections by reference and swaps in t.
            return new TransectSetup(
                softwareInformation ?? SoftwareInformation, 
                systemInformation ?? SystemInformation,
                siteInformation ?? SiteInformation,
                systemTest ?? SystemTest,
                compassCalibration ?? CompassCalibration,
                systemConfiguration ?? SystemConfiguration,
                edgeConfiguration ?? EdgeConfiguration,
                extrapolationConfiguration ?? ExtrapolationConfiguration,
                calculationThresholds ?? CalculationThresholds,
                advancedDataCollectionSettings ?? AdvancedDataCollectionSettings,
                isSubsection ?? IsSubsection);
        }

        /// <summary>
        /// sectionId must be the nameof string of one of five copyable sections; any other value,
        /// including SystemTest or AdvancedDataCollectionSettings, throws
        /// ArgumentOutOfRangeException. The section is taken from the source setup and everything
        /// else is kept from this one.
        /// </summary>
        public TransectSetup CloneWithSectionFrom(string sectionId, TransectSetup copySectionFromTransectSetup, bool skipMeasurementSpecificSettings)
        {
            switch (sectionId)
            {
                case nameof(SiteInformation):
                    return CloneWithChanges(siteInformation: copySectionFromTransectSetup.SiteInformation);
                case nameof(SystemConfiguration):
                    return CloneWithChanges(systemConfiguration: copySectionFromTransectSetup.SystemConfiguration);
                case nameof(EdgeConfiguration):
                    // With skipMeasurementSpecificSettings set, the source's edge configuration is
                    // used but its StartEdge is replaced by this setup's StartEdge. If this setup
                    // starts at one edge and the source at the other, the result keeps this
                    // setup's start edge with the source's edge details.
                    if (skipMeasurementSpecificSettings)
                    {
                        return CloneWithChanges(edgeConfiguration: copySectionFromTransectSetup.EdgeConfiguration.CloneWithChanges(startEdge: EdgeConfiguration.StartEdge));
                    }
                    else
                    {
                        return CloneWithChanges(edgeConfiguration: copySectionFromTransectSetup.EdgeConfiguration);
                    }
                case nameof(ExtrapolationConfiguration):
                    return CloneWithChanges(extrapolationConfiguration: copySectionFromTransectSetup.ExtrapolationConfiguration);
                case nameof(CalculationThresholds):
                    return CloneWithChanges(calculationThresholds: copySectionFromTransectSetup.CalculationThresholds);

                default:
                    throw new ArgumentOutOfRangeException(nameof(sectionId));
            }
        }

        /// <summary>
        /// Takes the four instrument- and session-related sections (software, system information,
        /// system test, compass calibration) from the other setup and keeps this setup's site and
        /// configuration sections; a null section in the source leaves this setup's value in place
        /// because of the coalescing in CloneWithChanges.
        /// </summary>
        public TransectSetup CloneWithNonConfigurationSectionsFrom(TransectSetup copyNonConfigurationSectionsFromTransectSetup)
        {
            return CloneWithChanges(
                softwareInformation: copyNonConfigurationSectionsFromTransectSetup.SoftwareInformation,
                systemInformation: copyNonConfigurationSectionsFromTransectSetup.SystemInformation,
                systemTest: copyNonConfigurationSectionsFromTransectSetup.SystemTest,
                compassCalibration: copyNonConfigurationSectionsFromTransectSetup.CompassCalibration);
        }

        /// <summary>
        /// Resets exactly the same four sections that CloneWithNonConfigurationSectionsFrom copies,
        /// leaving site and all configuration sections unchanged.
        /// </summary>
        public TransectSetup CloneWithBlankNonConfigurationSections()
        {
            return CloneWithChanges(
                softwareInformation: Data.SoftwareInformation.Blank,
                systemInformation: Data.SystemInformation.Blank,
                systemTest: Data.SystemTest.Blank,
                compassCalibration: CompassCalibrationInfo.Blank);
        }

        /// <summary>
        /// Same report with the moving-bed "present but not applied" warning turned off.
        /// </summary>
        public Report GetReportEx(ReportFormat reportFormat, bool enableSessionSpecificData, bool enableDataCollectionControls, bool enableDiagnosticsParameters)
        {
            return GetReportEx(reportFormat, enableSessionSpecificData, enableDataCollectionControls, enableDiagnosticsParameters, false);
        }

        public Report GetReportEx(ReportFormat reportFormat, bool enableSessionSpecificData, bool enableDataCollectionControls, bool enableDiagnosticsParameters, bool showAvailableMovingBedCorrectionNotAppliedWarning)
        {
            // When session-specific data is off, the system information and system test sections
            // are set to null and dropped from the report.
            bool enableSessionReadOnlyGeneralData = !enableSessionSpecificData;
            // Data-collection controls are enabled only when both flags are true; with session
            // data off they are forced off regardless of the argument.
            enableDataCollectionControls &= enableSessionSpecificData;
            // One status is shared by all four instrument fields: Warning while system information
            // is still blank, Ok once it is filled.
            ReportItemStatus instrumentReportItemStatus = SystemInformation.IsBlank ? ReportItemStatus.Warning : ReportItemStatus.Ok;
            // The section id embeds the instrument subtype, or "Connecting" while blank, so the id
            // of this section changes once instrument data arrives. While blank, the software
            // version shows an empty string rather than the connecting text.
            var systemInformationSection = enableSessionReadOnlyGeneralData ? null : new Section(
                "SystemInformation-" + (SystemInformation.IsBlank ? "Connecting" : SystemInformation.InstrumentSubType),
                Lang.Common_SystemInfo,
               new ISectionItem[]{ 
                        new Field(Lang.Common_Instrument, SystemInformation.IsBlank ? Lang.Common_Connecting : SystemInformation.InstrumentSubType, instrumentReportItemStatus),    
                        new Field(Lang.Common_SerialNumber, SystemInformation.IsBlank ? Lang.Common_Connecting : SystemInformation.SerialNumber, instrumentReportItemStatus),    
                        new Field(Lang.Common_FirmwareVersion, SystemInformation.IsBlank ? Lang.Common_Connecting : SystemInformation.InstrumentVersionText, instrumentReportItemStatus),
                        new Field(Lang.Common_SoftwareVersion, SystemInformation.IsBlank ? string.Empty : SoftwareInformation.DataCollectionSoftwareVersion, instrumentReportItemStatus),
                    }.Where(si => si != null).AdjustOrder(reportFormat),
                false,
                Lang.Common_LoadTemplate, Lang.Common_SaveAsTemplate);
            // The site section is always included, whatever the flags are.
            var siteSection = SiteInformation.GetMovingBoatReportSection(reportFormat);
            // System test times are shown using the data-collection UTC offset; controls follow
            // the combined flag from above.
            var systemTestSection = enableSessionReadOnlyGeneralData ? null :SystemTest.GetReportSection(reportFormat, SoftwareInformation.DataCollectionLocalTimeUtcOffset, enableDataCollectionControls);
            string calibrationButtonText = enableDataCollectionControls ? Lang.Calibration_ViewAndCalibrate : Lang.Calibration_View;
            // Compass calibration appears only when the instrument reports a compass; if it does
            // but no calibration is stored, the missing-calibration section is shown instead, with
            // the same button text.
            var compassCalibrationSection = SystemInformation.HasCompass
                ? CompassCalibration.IsBlank
                    ? CompassCalibrationInfo.GetReportSectionForMissingCalibration(reportFormat, calibrationButtonText)
                    : CompassCalibration.GetReportSection(reportFormat, SoftwareInformation.DataCollectionLocalTimeUtcOffset, calibrationButtonText,
                        enableDataCollectionControls) 
                : null;
            // The type row is always present. A fraction row appears only for Fraction and a
            // cell-count row only for NumberOfCells, so any other type shows the type alone.
            SubSection GetProfilePartSection(ProfilePart profilePart, string name)
            {
                return new SubSection(
                    name,
                    new ISectionItem[]
                    {
                        new Field(Lang.Common_ProfilePartType, profilePart.ProfilePartType, ReportItemStatus.Ok),

                        profilePart.ProfilePartType != ProfilePartType.Fraction
                            ? null
                            : new Field(profilePart.ProfilePartType.Translate(), profilePart.ProfileFraction, Measurements.FractionPercent, null, ReportItemStatus.Ok),

                        profilePart.ProfilePartType != ProfilePartType.NumberOfCells
                            ? null
                            : new Field(profilePart.ProfilePartType.Translate(), profilePart.NumberOfCells, ReportItemStatus.Ok),

                    }.Where(item => item != null),
                    false);
            }

            // The profile part subsection is created without a name and concatenated item by item,
            // so its rows are flattened into this subsection. The coefficient row appears only for
            // PowerFit or NoSlip methods.
            SubSection GetExtrapolationFitSection(ExtrapolationFit extrapolationFit, string name)
            {
                return new SubSection(
                    name,
                    new ISectionItem[]
                    {
                        new Field(Lang.Common_ExtrapolationMethod, extrapolationFit.Method, ReportItemStatus.Ok)
                    }
                    .Concat(GetProfilePartSection(extrapolationFit.ProfilePart, null))
                    .Concat(new ISectionItem[]
                    {
                        extrapolationFit.Method != ExtrapolationMethod.PowerFit && extrapolationFit.Method != ExtrapolationMethod.NoSlip ? null : new Field(Lang.Common_Coefficient, extrapolationFit.Coefficient, Units.Measurements.FractionDecimal, null, ReportItemStatus.Ok),
                    })
                    .Where(item => item != null),
                    false);
            }

            // The slope coefficient row appears only for the Slope method, formatted with
            // invariant culture, and the estimated flow row only for UserEstimate. A profile count
            // of zero or below shows the not-assigned text. The gauge height time is converted
            // from UTC using the data-collection offset and shown as "yyyy-MM-dd HH:mm" followed
            // by the zone name.
            SubSection GetEdgeSection(string name, Edge edge)
            {
                return new SubSection(name, new ISectionItem[]
                {
                   Field.CreateFieldWithErrorOnMissing(Lang.MovingBoat_DistanceToBank, edge.DistanceToBank, Units.Measurements.Distance),
                    new Field(Lang.MovingBoat_EdgeMethod, edge.EdgeMethod, ReportItemStatus.Ok),
                    edge.EdgeMethod != EdgeMethod.Slope ? null : new Field(Lang.MovingBoat_UserEdgeCoefficient, edge.UserEdgeCoefficient.ToString(NumberFormatInfo.InvariantInfo), ReportItemStatus.Ok),
                    edge.EdgeMethod != EdgeMethod.UserEstimate ? null : Field.CreateFieldWithErrorOnMissing(Lang.MovingBoat_EstimatedFlow, edge.EstimatedFlow, Units.Measurements.Discharge),
                    new Field(Lang.MovingBoat_NumberOfAutoEdgeProfiles, edge.NumberOfEdgeProfiles > 0 ? edge.NumberOfEdgeProfiles.ToString(CultureInfo.InvariantCulture) : Lang.Common_NotAssigned, ReportItemStatus.Ok),
                    new Field(Lang.MovingBoat_ShowEdgeDialog, edge.ShowEdgeDialog.ToYesNo(), ReportItemStatus.Ok),
                    Field.CreateFieldWithErrorOnMissing(Lang.Common_Stationary_GaugeHeight, edge.GaugeHeight, Units.Measurements.Depth),
                    Field.CreateField(Lang.Common_Stationary_GaugeHeightObservationTime, UnitsUtilities.ConvertUtcTimeToDisplayTime(edge.GaugeHeightObservationTime, SoftwareInformation.DataCollectionLocalTimeUtcOffset).ToString("yyyy-MM-dd HH:mm") + " (" + UnitsUtilities.GetDisplayTimeZoneName(SoftwareInformation.DataCollectionLocalTimeUtcOffset, true) + ")")
                }.Where(item => item != null).ToArray(), false);
            }

            // Computed before the system configuration section because whether it is null decides
            // if a blank filler field is inserted there; the local function it calls is declared
            // further down, which C# allows.
            ISectionItem movingBedCorrectionField = GetMovingBedCorrectionField();

            // The id string matches the SystemConfiguration case in CloneWithSectionFrom, as do
            // the ids of the edge, extrapolation and threshold sections below. In the
            // DualColumnInterleaved format, a blank field is added after the heading correction
            // whenever a moving-bed item will be appended at the end.
            var systemConfigurationSection = new Section(
                "SystemConfiguration",
                Lang.Common_SystemConfiguration,
                        new ISectionItem[]{Field.CreateFieldWithErrorOnMissingOrZeroAndWarningOutsideOfThreshold(Lang.Common_TransducerDepth, SystemConfiguration.TransducerDepth, Measurements.Depth,
                            minThresholdValue: TransducerDepthWarningThreshold),
                        Field.CreateFieldWithErrorOnMissing(Lang.Common_ScreeningDistance, SystemConfiguration.ScreeningDistance, Measurements.Depth),
                        Field.CreateFieldWithErrorOnMissing(Lang.Measurements_Salinity, SystemConfiguration.Salinity, Measurements.Salinity),
                        Field.CreateField(Lang.Common_TemperatureOverride, SystemConfiguration.TemperatureOverride, Measurements.Temperature, Lang.Common_NotSpecified),
                        Field.CreateField(Lang.Common_SoundSpeedOverride, SystemConfiguration.SoundSpeedOverride, Measurements.SoundSpeed, Lang.Common_NotSpecified),
                        Field.CreateFieldWithErrorOnMissingOrZero(Lang.Common_MagneticDeclination, SystemConfiguration.MagneticDeclination, Measurements.Angle),
                        Field.CreateFieldWithErrorOnMissing(Lang.Common_InternalCompassHeadingCorrection, SystemConfiguration.InternalCompassHeadingCorrection, Measurements.Angle),
                        reportFormat != ReportFormat.DualColumnInterleaved || movingBedCorrectionField == null ? null : Field.BlankField,
                        Field.CreateFieldWithErrorOnMissing(Lang.Common_GpsOffsetX, SystemConfiguration.GpsOffsetX, Measurements.Distance),
                        Field.CreateFieldWithErrorOnMissing(Lang.Common_GpsOffsetY, SystemConfiguration.GpsOffsetY, Measurements.Distance),
                        Field.CreateFieldWithErrorOnMissing(Lang.Common_GpsCompassHeadingAlignment, SystemConfiguration.GpsCompassHeadingAlignment, Measurements.Angle),
                        new Field(Lang.Common_HeadingSource, SystemConfiguration.HeadingSource, ReportItemStatus.Ok),
                        new Field(Lang.Common_CoordinateSystem, SystemConfiguration.CoordinateSystem, ReportItemStatus.Ok),
                        new Field(Lang.Common_DepthReference, SystemConfiguration.DepthReference, ReportItemStatus.Ok),
                        new Field(Lang.Common_TrackReference, SystemConfiguration.TrackReference, ReportItemStatus.Ok),
                        movingBedCorrectionField}.Where(item => item != null).AdjustOrder(reportFormat),
                false, Lang.Common_Change);

            // Rows are the start edge, then a blank filler only in the DualColumnInterleaved
            // format, then one subsection per EdgeType value in enum order, each looked up through
            // the EdgeConfiguration indexer.
            var edgeConfigurationSection = new Section(
                "EdgeConfiguration",
                Lang.MovingBoat_EdgeConfiguration,
                new ISectionItem[]{ 
                        new Field(Lang.MovingBoat_StartEdge, EdgeConfiguration.StartEdge, ReportItemStatus.Ok) }.AsEnumerable()
                        .Concat(reportFormat != ReportFormat.DualColumnInterleaved ? new Field[]{ } : new[]{Field.BlankField})
                        .Concat(GlobalUtilities.EnumGetValues<EdgeType>().Select(edgeType => GetEdgeSection(edgeType.Translate(), EdgeConfiguration[edgeType])))
                    .ToArray(),
                false,
                Lang.Common_Change);

            // Always three subsections in fixed order: top fit, bottom fit, bottom discard; none
            // can be null here, so no filtering is applied.
            var extrapolationConfigurationSection = new Section(
                "ExtrapolationConfiguration",
                Lang.Common_ExtrapolationConfiguration,
                new ISectionItem[]{ 
                        GetExtrapolationFitSection(ExtrapolationConfiguration.TopExtrapolation, Lang.Common_TopExtrapolation),
                        GetExtrapolationFitSection(ExtrapolationConfiguration.BottomExtrapolation, Lang.Common_BottomExtrapolation),
                        GetProfilePartSection(ExtrapolationConfiguration.BottomDiscard, Lang.Common_BottomDiscard) },
                false, Lang.Common_Change);

            // A NaN max error velocity or min correlation score removes that row entirely.
            // Otherwise the row is built with the no-filtering text passed as CreateField's
            // alternate text.
            var calculationThresholdsSection = new Section(
                "CalculationThresholds",
                Lang.Common_CalculationThresholds,
                    new ISectionItem[]{Field.CreateFieldWithErrorOnMissing(Lang.Common_MinBeamSnr, CalculationThresholds.MinBeamSnr, Measurements.Snr),
                            double.IsNaN(CalculationThresholds.MaxErrorVelocity)
                                ? null
                                : Field.CreateField(Lang.Common_MaxErrorVelocity, CalculationThresholds.MaxErrorVelocity, Measurements.WaterSpeed, Lang.Common_NoFiltering),
                            double.IsNaN(CalculationThresholds.MinCorrelationScore)
                                ? null
                                : Field.CreateField(Lang.Common_MinCorrelationScore, CalculationThresholds.MinCorrelationScore, Measurements.FractionPercent, Lang.Common_NoFiltering),
                            new Field(Lang.Common_EnableCellScreening, CalculationThresholds.EnableCellScreening.ToYesNo(), ReportItemStatus.Ok),
                            new Field(Lang.Common_UseCompositeTracks, CalculationThresholds.UseCompositeTracks.ToYesNo(), ReportItemStatus.Ok)}.Where(item => item != null)
               .AdjustOrder(reportFormat),
                false, Lang.Common_Change);

            Section advancedParametersSection = null;
            // The advanced section appears when diagnostics are requested, manual mode is on, or
            // bottom-track raw mode is nonzero; otherwise it stays null and is filtered out of the
            // report.
            if (enableDiagnosticsParameters || AdvancedDataCollectionSettings.ManualModeEnabled || AdvancedDataCollectionSettings.BottomTrackRawMode != 0)
            {
                advancedParametersSection = AdvancedDataCollectionSettings.GetReportSection(reportFormat);
            }

            // Prefers a non-empty moving-bed subsection. An empty one, for example bottom track
            // with correction type None, falls through to the optional warning field or to null,
            // so in that case no moving-bed row shows unless the warning flag is set.
            ISectionItem GetMovingBedCorrectionField()
            {
                var systemConfigurationMovingBedCorrectionSection = MovingBedCorrectionSection();
                if (systemConfigurationMovingBedCorrectionSection != null && systemConfigurationMovingBedCorrectionSection.Any())
                {
                    return systemConfigurationMovingBedCorrectionSection;
                }

                if (showAvailableMovingBedCorrectionNotAppliedWarning)
                {
                    return new Field(Lang.Common_MovingBedCorrection, Lang.Common_MovingBedCorrection_MovingBedTestIsPresentButNotApplied, ReportItemStatus.Warning);
                }
                else
                {
                    return null;
                }
            }

            // Built only when the track reference is bottom track; other references return null.
            // Near-bed velocity is omitted when NaN. Source rows are labelled plainly for zero or
            // one ID, but numbered from 1 when there are several, e.g. two IDs give "Source 1" and
            // "Source 2", each showing the stored measurement's display name.
            SubSection MovingBedCorrectionSection()
            {
                if (SystemConfiguration.TrackReference == Data.TrackReference.BottomTrack)
                {
                    return new SubSection(
                        Lang.Common_MovingBedCorrection,
                        SystemConfiguration.MovingBedCorrection.CorrectionType.Translate(),
                        SystemConfiguration.MovingBedCorrection.CorrectionType == MovingBedCorrectionType.None
                            ? new ISectionItem[0]
                            : new Field[]
                            {
                                new Field(Lang.Common_MovingBedCorrection_MovingBedVelocity, SystemConfiguration.MovingBedCorrection.MovingBedVelocity, Measurements.WaterSpeed, null, ReportItemStatus.Ok),
                                double.IsNaN(SystemConfiguration.MovingBedCorrection.NearBedVelocity) ? null : new Field(Lang.Common_MovingBedCorrection_NearBedVelocity, SystemConfiguration.MovingBedCorrection.NearBedVelocity, Measurements.WaterSpeed, null, ReportItemStatus.Ok),
                            }
                            .Concat(SystemConfiguration.MovingBedCorrection.SourceMeasurementIds.Select((mi, ix) => new Field(Lang.Common_MovingBedCorrection_Source + (SystemConfiguration.MovingBedCorrection.SourceMeasurementIds.Count <= 1 ? "" : " " + (ix + 1).ToString(NumberFormatInfo.InvariantInfo)), SessionStorage.AdcpMeasurementStorageInfo.GetDisplayNameFromId(mi), ReportItemStatus.Ok)))
                            .Where(f => f != null)
                            .ToArray(),
                        false);
                }
                else
                {
                    return null;
                }
            }

            // Sections appear in this fixed order, and any section left null by the flags or
            // instrument checks above is removed before the report is built.
            return new Report(Lang.Common_TransectSetup,
               new[]
               {
                    systemInformationSection,
                    systemTestSection,
                    siteSection,
                    compassCalibrationSection,
                    systemConfigurationSection,
                    edgeConfigurationSection,
                    extrapolationConfigurationSection,
                    calculationThresholdsSection,
                    advancedParametersSection,
               }.Where(s => s != null), false);
        }
    }
}
