/*
 * View model for the settings screen. It adds WPF-side fields to the shared settings model. The
 * constructor builds each input field, loads its value from WpfSettings or AppLogicSettings, and
 * hooks validation changes so that a failing field brings its tab forward. ValidateAndSaveInternal
 * runs the base checks without saving, then its own checks, then writes every field back to
 * settings. Only after that does it let the base class save. RestartNeeded is raised when either
 * scale value changes.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.Shared.Settings;
using TalteVan.Framework.UI;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using static TalteVan.Units.Measurements;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Settings
{
    public class SettingsScreenModelEx : SettingsScreenModel
    {
        #region Selected Tab

        /// <summary>
        /// Static, so the chosen tab is shared by every instance and is still selected when the
        /// screen is opened again.
        /// </summary>
        private static int _selectedTab;

        public int SelectedTab
        {
            get { return _selectedTab; }
            set { SetProperty(ref _selectedTab, value); }
        }

        #endregion

        #region Model Properties

        public SelectionField<double> UIScale { get; }
        public SelectionField<double> ChartingScale { get; }

        public BoolSelectionField MovingBoatShowSummaryPanel { get; }
        public BoolSelectionField MovingBoatShowMeasurementTabsWhenSummaryIsVisible { get; }
        public SelectionField<int> MovingBoatVisibleTimeSeriesChartCount { get; }
        public EnumSelectionField<SummaryReportChartType> MovingBoatSummaryReportChartType { get; }
        public EnumSelectionField<ExtrapMethodFitType> MovingBoatExtrapMethodFitType { get; }
        public BoolSelectionField MovingBoatAutomaticMatlabExport { get; }
        public BoolSelectionField MovingBoatApplyAutomaticExtrapMethod { get; }

        public SelectionField<int> StationaryVisibleTimeSeriesChartCount { get; }
        public BoolSelectionField StationaryApplyAutomaticExtrapMethod { get; }
        public IntTextField StationaryDefaultAveragingInterval { get; }

        public BoolSelectionField ExportOverrideDecimalSeparator { get; }
        public EnumSelectionField<OverrideDecimalSeparatorCharacter> ExportOverrideDecimalSeparatorCharacter { get; }

        public StringTextField DataStorageLocation { get; }

        #endregion

        public SettingsScreenModelEx()
            : base()
        {
            // Twenty choices from 60 to 155 percent in steps of 5. For example, ix = 0 gives the
            // value 0.60 with the label "60" plus the percent abbreviation, and ix = 19 gives 1.55
            // with the label "155". The label uses the current culture's number format.
            UIScale = new SelectionField<double>(Lang.Common_UIScale, Enumerable.Range(0, 20).Select(ix => new SelectionFieldItem<double>((60 + (5 * ix)) / 100d, ((60 + (5 * ix)).ToString(NumberFormatInfo.CurrentInfo) + FractionPercent.DisplayUnit.Abbreviation))));
            // Same twenty 60–155 percent choices as UIScale.
            ChartingScale = new SelectionField<double>(Lang.Common_ChartingScale, Enumerable.Range(0, 20).Select(ix => new SelectionFieldItem<double>((60 + (5 * ix)) / 100d, ((60 + (5 * ix)).ToString(NumberFormatInfo.CurrentInfo) + FractionPercent.DisplayUnit.Abbreviation))));

            MovingBoatShowSummaryPanel = new BoolSelectionField(Lang.Wpf_Settings_MovingBoat_ShowSummaryPanel, Lang.Common_Yes, Lang.Common_No, false);
            MovingBoatShowMeasurementTabsWhenSummaryIsVisible = new BoolSelectionField(Lang.Wpf_Settings_MovingBoat_ShowMeasurementTabsWhenSummaryIsVisible, Lang.Common_Yes, Lang.Common_No, false);
            // Range(3, 3) yields the choices 3, 4 and 5.
            MovingBoatVisibleTimeSeriesChartCount = new SelectionField<int>(Lang.Wpf_Settings_MovingBoat_VisibleTimeSeriesChartCount, Enumerable.Range(3, 3).Select(count => new SelectionFieldItem<int>(count, count.ToString(NumberFormatInfo.CurrentInfo))));
            MovingBoatSummaryReportChartType = new EnumSelectionField<SummaryReportChartType>(Lang.Wpf_Settings_MovingBoat_SummaryReportChartType);
            MovingBoatExtrapMethodFitType = new EnumSelectionField<ExtrapMethodFitType>(Lang.Wpf_Settings_MovingBoat_ExtrapMethodFitType);
            MovingBoatAutomaticMatlabExport = new BoolSelectionField(Lang.Wpf_Settings_MovingBoat_AutomaticMatlabExport, Lang.Common_Yes, Lang.Common_No, false);
            MovingBoatApplyAutomaticExtrapMethod = new BoolSelectionField(Lang.Wpf_Settings_MovingBoat_ApplyAutomaticExtrapMethod, Lang.Common_Yes, Lang.Common_No, false);
            // Reuses the moving-boat label and the 3–5 choices for the stationary chart count.
            StationaryVisibleTimeSeriesChartCount = new SelectionField<int>(Lang.Wpf_Settings_MovingBoat_VisibleTimeSeriesChartCount, Enumerable.Range(3, 3).Select(count => new SelectionFieldItem<int>(count, count.ToString(NumberFormatInfo.CurrentInfo))));
            StationaryApplyAutomaticExtrapMethod = new BoolSelectionField(Lang.Wpf_Settings_MovingBoat_ApplyAutomaticExtrapMethod, Lang.Common_Yes, Lang.Common_No, false);
            StationaryDefaultAveragingInterval = new IntTextField(Lang.Common_Stationary_AveragingTime, 5, 1000);

            ExportOverrideDecimalSeparator = new BoolSelectionField(Lang.Wpf_Settings_Exports_OverrideSystemConfiguredDecimalSeparator, Lang.Common_Yes, Lang.Common_No, false);
            ExportOverrideDecimalSeparatorCharacter = new EnumSelectionField<OverrideDecimalSeparatorCharacter>(Lang.Wpf_Settings_Exports_DecimalSeparatorCharacter);

            // Disabled, so the user cannot type a path; it is set from stored settings or from the
            // General tab's folder browser. The extra validator reports an invalid value when the
            // directory does not exist.
            DataStorageLocation = new StringTextField(Lang.Settings_DataStorageLocation, 1, false) { IsEnabled = false, AdditionalValidation = (field, value) => { return (PortableIO.DirectoryExists(value) ? "" : Lang.Common_ValidationError_InvalidValue); }, };

            // In the designer, the fields keep their defaults. Settings are not read and the
            // validation handler is not attached.
            if (AppLogicConstants.IsInDesignMode)
                return;

            // Loads current values. Most come from WpfSettings, while MovingBoatShowSummaryPanel
            // and StationaryDefaultAveragingInterval come from AppLogicSettings, and they are
            // written back to the same stores on save.
            UIScale.SelectedNativeValue = WpfSettings.UIScale;
            ChartingScale.SelectedNativeValue = WpfSettings.ChartingScale;
            DataStorageLocation.SetNativeValue(WpfSettings.DataStorageLocation);

            MovingBoatShowMeasurementTabsWhenSummaryIsVisible.SelectedNativeValue = WpfSettings.MovingBoatShowMeasurementTabsWhenSummaryIsVisible;
            MovingBoatShowSummaryPanel.SelectedNativeValue = AppLogicSettings.MovingBoatShowSummaryPanel;
            MovingBoatVisibleTimeSeriesChartCount.SelectedNativeValue = WpfSettings.MovingBoatVisibleTimeSeriesChartCount;
            MovingBoatSummaryReportChartType.SelectedNativeValue = WpfSettings.MovingBoatSummaryReportChartType;
            MovingBoatExtrapMethodFitType.SelectedNativeValue = WpfSettings.MovingBoatExtrapMethodFitType;
            MovingBoatAutomaticMatlabExport.SelectedNativeValue = WpfSettings.MovingBoatAutomaticMatlabExport;
            MovingBoatApplyAutomaticExtrapMethod.SelectedNativeValue = WpfSettings.MovingBoatApplyAutomaticExtrapMethod;
            StationaryVisibleTimeSeriesChartCount.SelectedNativeValue = WpfSettings.StationaryVisibleTimeSeriesChartCount;
            StationaryApplyAutomaticExtrapMethod.SelectedNativeValue = WpfSettings.StationaryApplyAutomaticExtrapMethod;
            StationaryDefaultAveragingInterval.SetNativeValue(AppLogicSettings.StationaryDefaultAveragingInterval);

            ExportOverrideDecimalSeparator.SelectedNativeValue = WpfSettings.ExportOverrideDecimalSeparator;
            ExportOverrideDecimalSeparatorCharacter.SelectedNativeValue = WpfSettings.ExportOverrideDecimalSeparatorCharacter;

            // On a hard validation error, switches to the tab that holds the failing field.
            // Successes leave the tab alone, and errors on fields not listed here
            // keep the current tab.
            PropertyChanged += (object sender, PropertyChangedEventArgs args) =>
            {
                // A null property name, which WPF treats as all properties changed, also passes
                // this filter.
                if (!args.PropertyName.IsNullOrValue("LastValidation"))
                    return;

                if (LastValidation.IsSuccessful)
                    return;

                // UIScale and DataStorageLocation map to the General tab and the averaging
                // interval to the Stationary tab. An error from any other field leaves SelectedTab
                // unchanged.
                if (LastValidation.ErrorModel == UIScale)
                    SelectedTab = (int)SettingTab.General;
                else if (LastValidation.ErrorModel == DataStorageLocation)
                    SelectedTab = (int)SettingTab.General;
                else if (LastValidation.ErrorModel == StationaryDefaultAveragingInterval)
                    SelectedTab = (int)SettingTab.Stationary;
            };
        }

        /// <summary>
        /// Checks run in order and return at the first failure, so nothing is written unless all
        /// pass. Base validation runs with false first, so the base class stores nothing while the
        /// checks below can still fail.
        /// </summary>
        protected override ValidationResult ValidateAndSaveInternal(bool save)
        {
            ValidationResult baseValidation = base.ValidateAndSaveInternal(false);
            if (!baseValidation.IsSuccessful)
                return baseValidation;

            // Runs the checks of this class's input fields. A failure is returned as is, and the
            // change handler uses it to switch tabs.
            ValidationResult validation = ValidateInputFields();
            if (!validation.IsSuccessful)
                return validation;

            // Checks the folder again at save time, because it may have been removed after it was
            // chosen. The failing result names DataStorageLocation, so the General tab is brought
            // forward.
            if (!PortableIO.DirectoryExists(DataStorageLocation.LastValidation.Value))
                return new ValidationResult(ValidationType.Field, false, Lang.Common_ValidationError_InvalidValue, DataStorageLocation);

            // The comparison must come before the assignment below. The |= keeps a true from
            // either scale. For example, a stored 1.00 and a selected 1.25 set RestartNeeded, and
            // an unchanged ChartingScale does not clear it.
            RestartNeeded |= WpfSettings.UIScale != UIScale.SelectedNativeValue;
            WpfSettings.UIScale = UIScale.SelectedNativeValue;

            RestartNeeded |= WpfSettings.ChartingScale != ChartingScale.SelectedNativeValue;
            WpfSettings.ChartingScale = ChartingScale.SelectedNativeValue;

            // Text fields are read through LastValidation.Value, which holds the value from the
            // validation that just passed; selection fields use SelectedNativeValue.
            WpfSettings.DataStorageLocation = DataStorageLocation.LastValidation.Value;
            WpfSettings.MovingBoatShowMeasurementTabsWhenSummaryIsVisible = MovingBoatShowMeasurementTabsWhenSummaryIsVisible.SelectedNativeValue;
            AppLogicSettings.MovingBoatShowSummaryPanel = MovingBoatShowSummaryPanel.SelectedNativeValue;
            WpfSettings.MovingBoatVisibleTimeSeriesChartCount = MovingBoatVisibleTimeSeriesChartCount.SelectedNativeValue;
            WpfSettings.MovingBoatSummaryReportChartType = MovingBoatSummaryReportChartType.SelectedNativeValue;
            WpfSettings.MovingBoatExtrapMethodFitType = MovingBoatExtrapMethodFitType.SelectedNativeValue;

            WpfSettings.ExportOverrideDecimalSeparator = ExportOverrideDecimalSeparator.SelectedNativeValue;
            WpfSettings.ExportOverrideDecimalSeparatorCharacter = ExportOverrideDecimalSeparatorCharacter.SelectedNativeValue;
            
            WpfSettings.MovingBoatAutomaticMatlabExport = MovingBoatAutomaticMatlabExport.SelectedNativeValue;
            WpfSettings.MovingBoatApplyAutomaticExtrapMethod = MovingBoatApplyAutomaticExtrapMethod.SelectedNativeValue;
            WpfSettings.StationaryVisibleTimeSeriesChartCount = StationaryVisibleTimeSeriesChartCount.SelectedNativeValue;
            WpfSettings.StationaryApplyAutomaticExtrapMethod = StationaryApplyAutomaticExtrapMethod.SelectedNativeValue;
            AppLogicSettings.StationaryDefaultAveragingInterval = StationaryDefaultAveragingInterval.LastValidation.Value;

            // Writes the WPF-side settings before the base class saves its own part.
            WpfSettings.Save();

            // Base validation already passed above, so this second call is used only to save, and
            // its result is not checked.
            base.ValidateAndSaveInternal(true);

            return ValidationResult.DefaultSuccessContextValidation;
        }
    }
}
