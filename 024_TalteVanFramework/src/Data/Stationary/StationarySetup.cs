/*
 * Holds the full setup of a stationary measurement in get-only properties: software, instrument,
 * site, system test, compass calibration, configuration, quality settings, thresholds and two
 * station lists. It serializes to a PropertyBag and back, using Blank fallbacks for most missing
 * sections. The Clone methods build new instances rather than assigning properties, and all of
 * them funnel through CloneWithChanges to replace one section or the instrument-related sections
 * from another setup. GetReportEx turns the setup into a Report of sections, hiding or adding
 * sections depending on whether session-specific data is shown.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Reports;
using System.Globalization;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Units;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;

namespace TalteVan.Framework.Data.Stationary
{
	public class StationarySetup : ISiteTemplate, IPropertyBagSerializable
	{
		#region Constructors
		public StationarySetup(SoftwareInformation softwareInformation, SystemInformation systemInformation, SiteInformation siteInformation,
			SystemTest systemTest, CompassCalibrationInfo compassCalibration, SystemConfiguration systemConfiguration,
			QualityConfiguration qualityConfiguration, CalculationThresholds calculationThresholds,
			IEnumerable<Station> recordedStations, IEnumerable<Station> stationTemplates)
		{
			SoftwareInformation = softwareInformation;
			SystemInformation = systemInformation;
			SiteInformation = siteInformation;
			SystemTest = systemTest;
			CompassCalibration = compassCalibration;
			SystemConfiguration = systemConfiguration;
			QualityConfiguration = qualityConfiguration;
			CalculationThresholds = calculationThresholds;
			// A caller-supplied Collection<Station> is kept by reference, so the caller and this
			// setup share it. Any other sequence, including the ReadOnlyCollection from the
			// PropertyBag constructor, is copied to an array that the new Collection wraps, so
			// that collection has a fixed size. A null sequence fails at ToArray.
			RecordedStations = recordedStations as Collection<Station> ?? new Collection<Station>(recordedStations.ToArray());
			StationTemplates = stationTemplates as Collection<Station> ?? new Collection<Station>(stationTemplates.ToArray());
		}
		#endregion

		#region Serialization
		/// <summary>
		/// Not persisted: Serialize never writes it, and it always reports Stationary, so it needs
		/// no stored value.
		/// </summary>
		[PropertyBagSerialization(PropertyPersistence.NotPersisted)]
		public DataCollectionProcess Process
		{
			get { return DataCollectionProcess.Stationary; }
		}

		public SoftwareInformation SoftwareInformation { get; }
		public SystemInformation SystemInformation { get; }
		public SiteInformation SiteInformation { get; }
		public SystemTest SystemTest { get; }
		public CompassCalibrationInfo CompassCalibration { get; }
		public SystemConfiguration SystemConfiguration { get; }
		public QualityConfiguration QualityConfiguration { get; }
		public CalculationThresholds CalculationThresholds { get; }

		public Collection<Station> RecordedStations { get; }
		public Collection<Station> StationTemplates { get; }

		/// <summary>
		/// Writes every section under its property name and leaves Process out. The keys must match
		/// the ones read in the PropertyBag constructor, or a round trip loses that section.
		/// </summary>
		public PropertyBag Serialize()
		{
			var propertyBag = new PropertyBag();
			propertyBag.SetSerializable("SoftwareInformation", SoftwareInformation);
			propertyBag.SetSerializable("SystemInformation", SystemInformation);
			propertyBag.SetSerializable("SiteInformation", SiteInformation);
			propertyBag.SetSerializable("SystemTest", SystemTest);
			propertyBag.SetSerializable("CompassCalibration", CompassCalibration);
			propertyBag.SetSerializable("SystemConfiguration", SystemConfiguration);
			propertyBag.SetSerializable("QualityConfiguration", QualityConfiguration);
			propertyBag.SetSerializable("CalculationThresholds", CalculationThresholds);
			propertyBag.SetSerializableList("RecordedStations", RecordedStations);
			propertyBag.SetSerializableList("StationTemplates", StationTemplates);
			return propertyBag;
		}

		/// <summary>
		/// Missing sections fall back to their Blank values, except SiteInformation and
		/// SystemConfiguration, which pass no fallback. Both station lists default to an empty list
		/// of bags, so a bag without them yields empty station lists.
		/// </summary>
		public StationarySetup(PropertyBag propertyBag)
			: this(propertyBag.GetSerializable("SoftwareInformation", SoftwareInformation.Deserialize, SoftwareInformation.Blank),
				propertyBag.GetSerializable("SystemInformation", SystemInformation.Deserialize, SystemInformation.Blank),
				propertyBag.GetSerializable("SiteInformation", SiteInformation.Deserialize),
				propertyBag.GetSerializable("SystemTest", SystemTest.Deserialize, SystemTest.Blank),
				propertyBag.GetSerializable("CompassCalibration", CompassCalibrationInfo.Deserialize, CompassCalibrationInfo.Blank),
				propertyBag.GetSerializable("SystemConfiguration", Stationary.SystemConfiguration.Deserialize),
				propertyBag.GetSerializable("QualityConfiguration", Stationary.QualityConfiguration.Deserialize, Stationary.QualityConfiguration.Blank),
				propertyBag.GetSerializable("CalculationThresholds", CalculationThresholds.Deserialize, CalculationThresholds.Blank),
				new ReadOnlyCollection<Station>(propertyBag.GetSerializableList("RecordedStations", Station.Deserialize, new List<PropertyBag>())),
				new ReadOnlyCollection<Station>(propertyBag.GetSerializableList("StationTemplates", Station.Deserialize, new List<PropertyBag>())))
		{ }

		public static StationarySetup Deserialize(PropertyBag propertyBag)
		{
			return new StationarySetup(propertyBag);
		}

		/// <summary>
		/// Every argument left null keeps the current value, so no section can be cleared to null
		/// through this method. Unchanged station lists are passed on as the existing Collection
		/// instances, which the constructor keeps by reference, so the clone and this setup share
		/// them.
		/// </summary>
		public StationarySetup CloneWithChanges(SoftwareInformation softwareInformation = null,
			SystemInformation systemInformation = null, SiteInformation siteInformation = null, SystemTest systemTest = null,
			CompassCalibrationInfo compassCalibration = null, SystemConfiguration systemConfiguration = null,
			QualityConfiguration qualityConfiguration = null, CalculationThresholds calculationThresholds = null,
			IEnumerable<Station> recordedStations = null, IEnumerable<Station> stationTemplates = null)
		{
			return new StationarySetup(softwareInformation ?? SoftwareInformation, systemInformation ?? SystemInformation,
				siteInformation ?? SiteInformation, systemTest ?? SystemTest, compassCalibration ?? CompassCalibration,
				systemConfiguration ?? SystemConfiguration, qualityConfiguration ?? QualityConfiguration,
				calculationThresholds ?? CalculationThresholds, recordedStations ?? RecordedStations,
				stationTemplates ?? StationTemplates);
		}

		/// <summary>
		/// Replaces the one section named by the exact id string with the one from the other setup.
		/// Any id not listed here, such as SystemInformation, SoftwareInformation, SystemTest or
		/// CompassCalibration, throws NotImplementedException.
		/// </summary>
		public StationarySetup CloneWithSectionFrom(string sectionId, StationarySetup copySectionFromStationarySetup,
			bool skipMeasurementSpecificSettings)
		{
			switch (sectionId)
			{
				case "SiteInformation":
					if (!skipMeasurementSpecificSettings)
					{
						return CloneWithChanges(siteInformation: copySectionFromStationarySetup.SiteInformation);
					}
					else
					{
						// Here the site information comes from the other setup, but this setup's
						// measurement number, gauge height information and comments are kept. This
						// lets site details be copied from a template without overwriting the
						// current measurement's own values.
						return CloneWithChanges(siteInformation: copySectionFromStationarySetup.SiteInformation.CloneWithChanges(
							measurementNumber: SiteInformation.MeasurementNumber,
							gaugeHeightInformation: SiteInformation.GaugeHeightInformation,
							comments: SiteInformation.Comments));
					}
				case "SystemConfiguration":
					return CloneWithChanges(systemConfiguration: copySectionFromStationarySetup.SystemConfiguration);
				case "QualityConfiguration":
					return CloneWithChanges(qualityConfiguration: copySectionFromStationarySetup.QualityConfiguration);
				case "CalculationThresholds":
					return CloneWithChanges(calculationThresholds: copySectionFromStationarySetup.CalculationThresholds);
				case "RecordedStations":
					return CloneWithChanges(recordedStations: copySectionFromStationarySetup.RecordedStations);
				case "StationTemplates":
					return CloneWithChanges(stationTemplates: copySectionFromStationarySetup.StationTemplates);
				default:
					throw new NotImplementedException();
			}
		}

		/// <summary>
		/// Takes the software, system information, system test and compass calibration sections
		/// from the other setup, and keeps this setup's site, configuration, quality, thresholds
		/// and stations.
		/// </summary>
		public StationarySetup CloneWithNonConfigurationSectionsFrom(StationarySetup copyNonConfigurationSectionsFromStationarySetup)
		{
			return CloneWithChanges(softwareInformation: copyNonConfigurationSectionsFromStationarySetup.SoftwareInformation,
				systemInformation: copyNonConfigurationSectionsFromStationarySetup.SystemInformation,
				systemTest: copyNonConfigurationSectionsFromStationarySetup.SystemTest,
				compassCalibration: copyNonConfigurationSectionsFromStationarySetup.CompassCalibration);
		}

		public StationarySetup CloneWithBlankNonConfigurationSections()
		{
			// These are positional arguments. The null third argument keeps the current
			// SiteInformation, and the omitted optional arguments default to null, so only the
			// four instrument-related sections are replaced with Blank.
			return CloneWithChanges(SoftwareInformation.Blank, SystemInformation.Blank, null, SystemTest.Blank, CompassCalibrationInfo.Blank);
		}
		#endregion

		/// <summary>
		/// A shared default instance; its station lists are empty and, because they are built from
		/// arrays, fixed-size.
		/// </summary>
		public static readonly StationarySetup Blank = new StationarySetup(SoftwareInformation.Blank, SystemInformation.Blank,
			SiteInformation.Blank, SystemTest.Blank, CompassCalibrationInfo.Blank, Stationary.SystemConfiguration.Blank,
			Stationary.QualityConfiguration.Blank, CalculationThresholds.Blank, new Station[0], new Station[0]);

		public Report GetReportEx(ReportFormat reportFormat, bool enableSessionSpecificData,
			bool enableDataCollectionControls, bool enableDiagnosticsParameters)
		{
			// With session-specific data off, the measurement-specific sections are hidden. Data
			// collection controls stay on only when session data is also on, so
			// enableSessionSpecificData false with enableDataCollectionControls true ends with
			// controls off.
			var skipMeasurementSpecificSettings = !enableSessionSpecificData;
			enableDataCollectionControls &= enableSessionSpecificData;

			// A blank SystemInformation marks every system field as a warning and shows the
			// connecting text in place of values. The software version is left empty in that case,
			// even though it comes from SoftwareInformation.
			var status = SystemInformation.IsBlank ? ReportItemStatus.Warning : ReportItemStatus.Ok;
			ISectionItem[] systemInformationSectionItems =
			{
				new Field(Lang.Common_Instrument, SystemInformation.IsBlank ? Lang.Common_Connecting : SystemInformation.InstrumentSubType, status),
				new Field(Lang.Common_SerialNumber, SystemInformation.IsBlank ? Lang.Common_Connecting : SystemInformation.SerialNumber, status),
				new Field(Lang.Common_FirmwareVersion, SystemInformation.IsBlank ? Lang.Common_Connecting : SystemInformation.InstrumentVersionText, status),
				new Field(Lang.Common_SoftwareVersion, SystemInformation.IsBlank ? "" : SoftwareInformation.DataCollectionSoftwareVersion, status)
			};
			// The section id embeds the instrument subtype, or Connecting while the system
			// information is blank, so the id differs per instrument. Nulls are removed before
			// AdjustOrder reorders the items for the report format.
			Section systemInformationSection = skipMeasurementSpecificSettings ? null : new Section(
				sectionId: "SystemInformation-" + (SystemInformation.IsBlank ? "Connecting" : SystemInformation.InstrumentSubType), name: Lang.Common_SystemInfo,
				items: systemInformationSectionItems.Where(si => si != null).AdjustOrder(reportFormat),
				actionLabels: new [] { Lang.Common_LoadTemplate, Lang.Common_SaveAsTemplate });

			var siteInformationSection = SiteInformation.GetStationaryReportSection(reportFormat);

			var systemTestSection = skipMeasurementSpecificSettings ? null : SystemTest.GetReportSection(reportFormat,
				SoftwareInformation.DataCollectionLocalTimeUtcOffset, enableDataCollectionControls);

			var changeCaption = enableDataCollectionControls ? Lang.Calibration_ViewAndCalibrate : Lang.Calibration_View;
			// The local copy is used both for the blank check and for building the section. The
			// compass section appears only if the instrument has a compass, and a blank
			// calibration gets the missing-calibration section instead.
			var localCompassCalibration = CompassCalibration;
			var compassCalibrationSection = !SystemInformation.HasCompass ? null
				: (localCompassCalibration.IsBlank ? CompassCalibrationInfo.GetReportSectionForMissingCalibration(reportFormat, changeCaption)
				: localCompassCalibration.GetReportSection(reportFormat, SoftwareInformation.DataCollectionLocalTimeUtcOffset,
					changeCaption, enableDataCollectionControls));

			// The GPS projection line row is null when measurement-specific settings are skipped
			// and is filtered out below. It shows only whether a line is configured, not the line
			// itself.
			ISectionItem[] systemConfigurationSectionItems =
			{
				Field.CreateFieldWithErrorOnMissingOrZero(Lang.Common_TaglineAzimuth, SystemConfiguration.TaglineAzimuth, Measurements.Angle),
				Field.CreateFieldWithErrorOnMissing(Lang.Measurements_Salinity, SystemConfiguration.Salinity, Measurements.Salinity),
				Field.CreateField(Lang.Common_TemperatureOverride, SystemConfiguration.TemperatureOverride, Measurements.Temperature, Lang.Common_NotSpecified),
				Field.CreateField(Lang.Common_SoundSpeedOverride, SystemConfiguration.SoundSpeedOverride, Measurements.SoundSpeed, Lang.Common_NotSpecified),
				skipMeasurementSpecificSettings ? null : new Field(Lang.Common_GpsProjectionLine,
					SystemConfiguration.GpsProjectionLine.IsUndefined ? Lang.Common_NotAssigned : Lang.Common_Configured, ReportItemStatus.Ok),
				new Field(Lang.Common_DepthReference, SystemConfiguration.DepthReference, ReportItemStatus.Ok),
				new Field(Lang.Common_TrackReference, SystemConfiguration.TrackReference, ReportItemStatus.Ok),
				new Field(Lang.Common_DischargeMethod, SystemConfiguration.DischargeMethod, ReportItemStatus.Ok),
				new Field(Lang.Common_HeadingSource, SystemConfiguration.HeadingSource, ReportItemStatus.Ok)
			};
			var systemConfigurationSection = new Section("SystemConfiguration", Lang.Common_SystemConfiguration,
				systemConfigurationSectionItems.Where(item => item != null).AdjustOrder(reportFormat), actionLabels: new[] { Lang.Common_Change });

			ISectionItem[] qualityConfigurationSectionItems =
			{
				Field.CreateField(Lang.Common_RatedDischarge, QualityConfiguration.RatedDischarge, Measurements.Discharge, Lang.Common_NotSpecified),
				Field.CreateField(Lang.Common_WaterIndependentTemperature, QualityConfiguration.WaterIndependentTemperature, Measurements.Temperature, Lang.Common_NotSpecified),
				new Field(Lang.Common_MeasurementQualityType, QualityConfiguration.MeasurementQualityType, ReportItemStatus.Ok)
			};
			var qualityConfigurationSection = new Section("QualityConfiguration", Lang.Common_QualityConfiguration,
				qualityConfigurationSectionItems.Where(item => item != null).AdjustOrder(reportFormat), actionLabels: new [] { Lang.Common_Change });

			// Each template becomes a field named from its station number, formatted with the
			// invariant culture, and its translated type, with its location as a distance value.
			// For example, station 3 of type LeftBank gives "#3. " followed by the localized
			// left-bank text.
			IEnumerable<Field> stationTemplateFields = StationTemplates.Select(st => {
				var fieldName = "#" + st.StationNumber.ToString(NumberFormatInfo.InvariantInfo) + ". " + st.StationType.Translate();
				var fieldValue = st.Location;
				var fieldOptions = Measurements.Distance;
				return new Field(fieldName, fieldValue, fieldOptions);
			});
			// ToArray materializes the interleaved sequence, so three templates become six fields
			// that alternate between a template and a blank.
			if (reportFormat == ReportFormat.DualColumnInterleaved)
			{
				// Add a blank field after each field
				stationTemplateFields = stationTemplateFields.SelectMany(st => new[] { st, Field.BlankField }).ToArray();
			}
			var stationTemplatesSection = new Section("StationTemplates", Lang.Common_StationTemplates, stationTemplateFields, actionLabels: new[] { Lang.Common_Change });

			// Null sections are dropped and the rest keep this fixed order. The station templates
			// section is included only when measurement-specific settings are skipped, which is
			// the reverse of the system information and system test sections.
			return new Report(Lang.Common_StationarySetup, new[] {
				systemInformationSection, siteInformationSection, compassCalibrationSection, systemTestSection, systemConfigurationSection,
				qualityConfigurationSection, skipMeasurementSpecificSettings ? stationTemplatesSection : null
			}.Where(s => s != null));
		}
	}
}
