/*
 * Settings screen model. The constructor copies the stored AppLogicSettings values into selection
 * fields and builds the language list, the per-measurement unit models and one toggle per data
 * collection process. ValidateAndSaveInternal checks the fields and requires at least one process
 * to be enabled. When asked to save, it writes every value back, saves language and display units
 * through their own utilities, then calls AppLogicSettings.Save. RestartNeeded becomes true when
 * the language, diagnostic parameters or side bar ordering setting changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TalteVan.AppLogic.Tools;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Units.Tools;

namespace TalteVan.AppLogic.Screens.Shared.Settings
{
  public class SettingsScreenModel : ScreenModelWithSaveBase
  {
    /// <summary>
    /// Backing field for RestartNeeded. This class only ORs it toward true and never clears it.
    /// </summary>
    private bool _restartNeeded;
    public EnumSelectionField<FileNamingConvention> FileNamingConvention { get; } = new EnumSelectionField<FileNamingConvention>(Lang.Settings_FileNamingConvention);
    public EnumSelectionField<DataFoldersOrganization> DataFoldersOrganization { get; } = new EnumSelectionField<DataFoldersOrganization>(Lang.Settings_DataFoldersOrganization);
    public BoolSelectionField CheckForCrashReports { get; } = new BoolSelectionField(Lang.Common_CheckForCrashReports, Lang.Common_Yes, Lang.Common_No);
    public EnumSelectionField<SoftwareUpdateCheckFrequency> CheckForSoftwareUpdates { get; } = new EnumSelectionField<SoftwareUpdateCheckFrequency>(Lang.Common_CheckForSoftwareUpdates);

    public BoolSelectionField DisconnectFromInstrumentAfterEachOperation { get; } = new BoolSelectionField(Lang.Settings_DisconnectFromInstrumentAfterEachOperation, Lang.Common_Yes, Lang.Common_No);
    public BoolSelectionField AllowCompassCalibrationsOutsideMeasurementSession { get; } = new BoolSelectionField(Lang.Settings_AllowCompassCalibrationsOutsideMeasurementSession, Lang.Common_Yes, Lang.Common_No);
    public BoolSelectionField AllowSimulatedConnections { get; } = new BoolSelectionField(Lang.Settings_AllowSimulatedConnections, Lang.Common_Yes, Lang.Common_No);

    public BoolSelectionField ShowDiagnosticParameters { get; } = new BoolSelectionField(Lang.Settings_ShowDiagnosticParameters, Lang.Common_Yes, Lang.Common_No);
    public BoolSelectionField MovingBoatEdgeDataCollectionCountValidSamplesOnly { get; } = new BoolSelectionField(Lang.Settings_MovingBoat_EdgeDataCollectionCountValidSamplesOnly, Lang.Common_Yes, Lang.Common_No);
    public BoolSelectionField MovingBoatAllowHighlightRecords { get; } = new BoolSelectionField(Lang.Settings_MovingBoat_AllowHighlightRecords, Lang.Common_Yes, Lang.Common_No);
    public BoolSelectionField MovingBoatSynchronizedChartsXAxes { get; } = new BoolSelectionField(Lang.Settings_MovingBoat_SynchronizeChartsXAxes, Lang.Common_Yes, Lang.Common_No);
    public BoolSelectionField MovingBoatShowQCWarnings { get; } = new BoolSelectionField(Lang.Settings_MovingBoat_ShowQCWarnings, Lang.Common_Yes, Lang.Common_No, true);
    public BoolSelectionField MovingBoatSummaryReportShowQCWarningsOnCharts { get; } = new BoolSelectionField(Lang.Settings_MovingBoat_SummaryReport_ShowQCWarningsOnCharts, Lang.Common_Yes, Lang.Common_No, true);
    public BoolSelectionField MovingBoatSideBarParameterManualOrderingEnabled { get; } = new BoolSelectionField(Lang.Settings_MovingBoat_SideBarParameterOrdering, Lang.Common_Auto, Lang.Common_Manual);

    public SettingsScreenModel() : base(Lang.Common_Settings)
    {
      // In design mode the fields keep their defaults, and the get-only Language, MeasurementsList
      // and DataCollectionProcesses stay null because they are never assigned.
      if (AppLogicConstants.IsInDesignMode)
        return;

      FileNamingConvention.SelectedNativeValue = AppLogicSettings.FileNamingConvention;
      DataFoldersOrganization.SelectedNativeValue = AppLogicSettings.DataFoldersOrganization;
      DisconnectFromInstrumentAfterEachOperation.SelectedNativeValue = AppLogicSettings.DisconnectFromInstrumentAfterEachOperation;
      AllowCompassCalibrationsOutsideMeasurementSession.SelectedNativeValue = AppLogicSettings.AllowCompassCalibrationsOutsideMeasurementSession;
      AllowSimulatedConnections.SelectedNativeValue = AppLogicSettings.AllowSimulatedConnections;

      ShowDiagnosticParameters.SelectedNativeValue = AppLogicSettings.ShowDiagnosticParameters;
      MovingBoatEdgeDataCollectionCountValidSamplesOnly.SelectedNativeValue = AppLogicSettings.MovingBoatEdgeDataCollectionCountValidSamplesOnly;
      MovingBoatAllowHighlightRecords.SelectedNativeValue = AppLogicSettings.MovingBoatAllowHighlightRecords;
      MovingBoatSynchronizedChartsXAxes.SelectedNativeValue = AppLogicSettings.MovingBoatSynchronizedChartsXAxes;
      MovingBoatShowQCWarnings.SelectedNativeValue = AppLogicSettings.MovingBoatShowQCWarnings;
      MovingBoatSummaryReportShowQCWarningsOnCharts.SelectedNativeValue = AppLogicSettings.MovingBoatSummaryReportShowQCWarningsOnCharts;
      MovingBoatSideBarParameterManualOrderingEnabled.SelectedNativeValue = AppLogicSettings.MovingBoatSideBarManualOrderingEnabled;

      CheckForCrashReports.SelectedNativeValue = AppLogicSettings.IsCrashReportingEnabled;
      CheckForSoftwareUpdates.SelectedNativeValue = AppLogicSettings.SoftwareUpdateCheckFrequency;

      var languagesList = LocalizationUtilities.GetLanguagesList();
      var languages = new List<SelectionFieldItem<string>>();
      foreach (var l in languagesList)
      {
        try
        {
          // Languages whose culture has no native name are skipped, and so are codes that throw
          // InvalidDataException (caught below).
          var cultureNativeName = l.GetCulture().GetCultureNativeName();
          if (cultureNativeName == null)
            continue;
          // The label shows the code alone when it equals the native name, otherwise "code /
          // native name". For example, "de" with native name "Deutsch" gives "de / Deutsch".
          var display = l + (l == cultureNativeName ? "" : (" / " + cultureNativeName));
          var item = new SelectionFieldItem<string>(l, display);
          languages.Add(item);
        }
        catch (InvalidDataException)
        {
          // Invalid culture code.
        }
      }

      // Items whose Value starts with "*" sort after all others, then each group is sorted by
      // Value. For example, values "en", "*xx" and "de" become "de", "en", "*xx". The initial
      // selection is the currently active language.
      Language = new SelectionField<string>(LocalizationUtilities.GetMultilingualLanguageLabel(), languages.OrderBy(l => l.Value.StartsWith("*") ? 1 : 0).ThenBy(l => l.Value)) { SelectedNativeValue = LocalizationUtilities.GetActiveLanguage() };
      // One model per measurement, ordered by name, each given this screen model.
      MeasurementsList = new ReadOnlyCollection<MeasurementModel>(Measurements.AllMeasurements.OrderBy(m => m.Name).Select(m => new MeasurementModel(this, m)).ToArray());
      // One Yes/No toggle per DataCollectionProcess enum value. A toggle starts on Yes when that
      // process is in the stored enabled set.
      DataCollectionProcesses = new ReadOnlyCollection<DataCollectionProcessModel>(Globals.GlobalUtilities.EnumGetValues<DataCollectionProcess>().Select(dataCollectionProcess => new DataCollectionProcessModel(dataCollectionProcess, new BoolSelectionField(dataCollectionProcess.Translate(), Lang.Common_Yes, Lang.Common_No) { SelectedNativeValue = AppLogicSettings.EnabledDataCollectionProcesses.Contains(dataCollectionProcess) })).ToArray());
    }

    public SelectionField<string> Language { get; }
    public ReadOnlyCollection<DataCollectionProcessModel> DataCollectionProcesses { get; }
    public ReadOnlyCollection<MeasurementModel> MeasurementsList { get; }

    public bool RestartNeeded
    {
      get => _restartNeeded; set => SetProperty(ref _restartNeeded, value);
    }

    /// <summary>
    /// Replaces the chosen unit and decimals for every measurement that has an entry in the
    /// predefined set. Measurements without an entry keep their current selections. If the set
    /// holds several entries for one measurement, FirstOrDefault takes the first.
    /// </summary>
    public void SetPredefinedUnits(UnitType unitType)
    {
      // UserSpecified has no predefined set, so it is rejected with an exception.
      if (unitType == UnitType.UserSpecified)
        throw new InvalidOperationException();

      var unitsList = MeasurementDisplayDefaults.GetDefaultUnits(unitType);
      foreach (var unitModel in MeasurementsList)
      {
        var unitSettings = unitsList.FirstOrDefault(s => s.Measurement == unitModel.Measurement);
        if (unitSettings != null)
        {
          unitModel.DisplayUnit.SelectedNativeValue = unitSettings.DisplayUnit;
          unitModel.DisplayDecimals.SelectedNativeValue = unitSettings.DisplayDecimals;
        }
      }
    }

    /// <summary>
    /// With save false this only validates. Input-field errors are returned first, before the
    /// process check is reached.
    /// </summary>
    protected override ValidationResult ValidateAndSaveInternal(bool save)
    {
      var validationResult = ValidateInputFields();
      if (!validationResult.IsSuccessful)
        return validationResult;

      // Fails when every process toggle is off, and also when the list is empty, because All
      // returns true for an empty sequence.
      if (DataCollectionProcesses.All(dcp => !dcp.IsEnabled.SelectedNativeValue))
        return new ValidationResult(ValidationType.Context, false, Lang.Common_PleaseMakeASelection + ": " + Lang.Settings_DataCollectionProcesses, this);

      if (save)
      {
        // The language is compared against the one reported active before SaveActiveLanguage runs.
        // The |= keeps any earlier true.
        RestartNeeded |= LocalizationUtilities.GetActiveLanguage() != Language.SelectedNativeValue;
        LocalizationUtilities.SaveActiveLanguage(Language.SelectedNativeValue);

        AppLogicSettings.FileNamingConvention = FileNamingConvention.SelectedNativeValue;
        AppLogicSettings.DataFoldersOrganization = DataFoldersOrganization.SelectedNativeValue;
        AppLogicSettings.SetEnabledDataCollectionProcesses(DataCollectionProcesses.Where(dcp => dcp.IsEnabled.SelectedNativeValue).Select(dcp => dcp.Process).ToArray());
        AppLogicSettings.DisconnectFromInstrumentAfterEachOperation = DisconnectFromInstrumentAfterEachOperation.SelectedNativeValue;
        AppLogicSettings.AllowCompassCalibrationsOutsideMeasurementSession = AllowCompassCalibrationsOutsideMeasurementSession.SelectedNativeValue;
        AppLogicSettings.AllowSimulatedConnections = AllowSimulatedConnections.SelectedNativeValue;

        // The comparison must come before the assignment on the next line, because afterwards the
        // stored and selected values would already match.
        RestartNeeded |= AppLogicSettings.ShowDiagnosticParameters != ShowDiagnosticParameters.SelectedNativeValue;
        AppLogicSettings.ShowDiagnosticParameters = ShowDiagnosticParameters.SelectedNativeValue;
        AppLogicSettings.MovingBoatEdgeDataCollectionCountValidSamplesOnly = MovingBoatEdgeDataCollectionCountValidSamplesOnly.SelectedNativeValue;
        AppLogicSettings.MovingBoatAllowHighlightRecords = MovingBoatAllowHighlightRecords.SelectedNativeValue;
        AppLogicSettings.MovingBoatSynchronizedChartsXAxes = MovingBoatSynchronizedChartsXAxes.SelectedNativeValue;
        AppLogicSettings.MovingBoatShowQCWarnings = MovingBoatShowQCWarnings.SelectedNativeValue;
        AppLogicSettings.MovingBoatSummaryReportShowQCWarningsOnCharts = MovingBoatSummaryReportShowQCWarningsOnCharts.SelectedNativeValue;
        // Same compare-then-assign order as for ShowDiagnosticParameters, so a change to side bar
        // ordering also requests a restart.
        RestartNeeded |= AppLogicSettings.MovingBoatSideBarManualOrderingEnabled != MovingBoatSideBarParameterManualOrderingEnabled.SelectedNativeValue;
        AppLogicSettings.MovingBoatSideBarManualOrderingEnabled = MovingBoatSideBarParameterManualOrderingEnabled.SelectedNativeValue;

        // Display units and decimals are saved through Measurements, not AppLogicSettings, as one
        // settings object per measurement.
        Measurements.SaveDisplayUnits(MeasurementsList.Select(m => new MeasurementDisplaySettings(m.Measurement, m.DisplayUnit.SelectedNativeValue, m.DisplayDecimals.SelectedNativeValue)));

        AppLogicSettings.IsCrashReportingEnabled = CheckForCrashReports.SelectedNativeValue;
        AppLogicSettings.SoftwareUpdateCheckFrequency = CheckForSoftwareUpdates.SelectedNativeValue;
        // Called after all assignments so that every changed value is written in one save.
        AppLogicSettings.Save();
      }

      // Reached both after a validation-only pass and after a save.
      return ValidationResult.DefaultSuccessContextValidation;
    }
  }
}
