/*
 * Code-behind for a session summary view bound to a MovingBoatDataSessionModel. It builds a
 * context menu of checkable items from the boolean settings of the summary column, and clicking an
 * item flips that one setting. It also resets the selected measurement after a confirmation, opens
 * a subsection extraction dialog, and copies the summary table to the clipboard as tab-separated
 * text. GetCsvHeaders and GetCsvValues must list the same columns in the same order, because
 * CopyToClipboard writes one header row and then one value row per summary item.
 */
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.ExtractSubsection;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Localization;
using TalteVan.Units;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.SessionSummary
{
    /// <summary>
    /// Interaction logic for SessionSummaryView.xaml
    /// </summary>
    public partial class SessionSummaryView : UserControlBase<MovingBoatDataSessionModel>
    {
        public SessionSummaryView()
        {
            InitializeComponent();

            // The menu is built here rather than in the constructor because CreatePopupMenu needs
            // ViewModel's summary column, which only exists once a model is bound; each call
            // appends to _contextMenu.
            DataContextChanged += (sender, args) =>
            {
                CreatePopupMenu();
            };
        }

        private async void MeasurementResetToFieldSettings(object sender, RoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);
            var messageBoxResult = await MessageBoxEx.ShowAsync(parentWindow, Lang.SharedEditing_ConfirmResetToFieldSettings, Lang.Common_Confirmation, buttons: MessageBoxEx.OkCancelButtons, icon: MessageBoxIcon.Warning);
            // Only the localized Ok button text continues; Cancel, closing the box or any other
            // result leaves the measurement untouched.
            if (messageBoxResult.ButtonText != Lang.Common_Ok)
            {
                return;
            }

            // The blocking operation starts before the try so the finally block always ends it,
            // even when the reset throws.
            WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.SharedEditing_ResetToFieldSettings);

            try
            {
                await System.Threading.Tasks.Task.Delay(1000); //wait for UI to update

                ViewModel.ResetSelectedMeasurementToOriginalSettings();
            }
            finally
            {
                WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
            }
        }

        private async void ExtractSubsection(object sender, RoutedEventArgs e)
        {
            // Searches the visual children of Parent for the measurement panel and switches it to
            // tab index 1 before the dialog opens; if no panel is found, the null-conditional call
            // skips this.
            var panel = WpfUtilities.FindVisualChild<MovingBoatAdcpMeasurementPanel>(Parent);
            panel?.SelectTab(1);

            // Failures while building or showing the dialog are shown in an error box rather than
            // escaping this async void handler.
            try
            {
                var extractSubsectionDialog = new ExtractSubsectionDialog(ViewModel.SelectedAdcpMeasurement);
                await extractSubsectionDialog.ShowAsync(Window.GetWindow(this));
            }
            catch (Exception ex)
            {
                await WpfUtilities.ShowErrorMessageBox(Window.GetWindow(this), ex);
            }
        }

        private void CreatePopupMenu()
        {
            // Returns when no model is bound (ViewModel is null) or when the summary column is
            // null, leaving the menu as it is.
            if (ViewModel?.SessionSummary.SessionSummaryColumn == null)
                return;

            _contextMenu.Items.Add(new Separator());

            // Items are ordered by property key, the same ordering
            // AdjustSessionSummaryColumnVisibility uses, so the menu order stays stable.
            var items = ViewModel.SessionSummary.SessionSummaryColumn
                .GetPropertiesWithNamesOfType<bool>()
                .OrderBy(p => p.Key);

            foreach (var prop in items)
            {
                // Header shows the translated name, while HeaderStringFormat keeps the raw
                // property key that the click handler uses to identify the setting; IsChecked
                // starts from the current value.
                var parameterItem = new MenuItem()
                {
                    Header = prop.Key.Translate(),
                    HeaderStringFormat = prop.Key,
                    IsCheckable = true,
                    IsChecked = prop.Value
                };

                parameterItem.Click += (sender, e) =>
                {
                    AdjustSessionSummaryColumnVisibility(parameterItem.HeaderStringFormat);
                };

                _contextMenu.Items.Add(parameterItem);
            }
        }

        /// <summary>
        /// Builds a full PropertyBag of every boolean column setting, inverting only the one whose
        /// key matches, then applies it and updates the settings. For example, with A=true and
        /// B=false, clicking "B" yields A=true and B=true. The new value comes from the model's
        /// current value, not from the menu item's check state.
        /// </summary>
        private void AdjustSessionSummaryColumnVisibility(string parameterMenuItemHeader)
        {
            var propBag = new PropertyBag();
            var items = ViewModel.SessionSummary.SessionSummaryColumn
                .GetPropertiesWithNamesOfType<bool>()
                .OrderBy(p => p.Key);

            foreach (var prop in items)
            {
                var newValue = prop.Key == parameterMenuItemHeader ? !prop.Value : prop.Value;
                propBag.SetBool(prop.Key, newValue);
            }

            ViewModel.SessionSummary.SessionSummaryColumn.UpdateProperties(propBag);
            ViewModel.SessionSummary.SessionSummaryColumn.UpdateSettings();
        }

        private void CopyToClipboard(object sender, RoutedEventArgs e)
        {
            // Each cell is quoted if needed and the cells are joined with tabs, so pasting into a
            // spreadsheet splits them into columns.
            string toExcelRow(string[] cells) => string.Join("\t", cells.Select(GlobalUtilities.QuoteCsvFieldValueIfNeeded));

            var sb = new StringBuilder();
            sb.AppendLine(toExcelRow(GetCsvHeaders(ViewModel)));

            // One line is written per summary item, in collection order, under the single header
            // line.
            foreach (var item in ViewModel.SessionSummary.SessionSummaryItems)
            {
                sb.AppendLine(toExcelRow(GetCsvValues(item)));
            }

            // Replaces the whole clipboard text with the built table.
            Clipboard.SetText(sb.ToString());
        }

        public static string[] GetCsvHeaders(MovingBoatDataSessionModel dataSession)
        {
            // A non-null measurement appends its display unit abbreviation in parentheses; null
            // means the column has no unit and the name is used as is.
            string getHeader(string name, Measurement measurement) => name + (measurement == null ? "" : $" ({measurement.DisplayUnit.Abbreviation})");

            // Thirty-one columns; the three time columns also carry the session's display time
            // zone name so the values in GetCsvValues can be read unambiguously.
            return new[]
            {
                getHeader(Lang.Parameters_Summary_UseMeasurement, null),
                getHeader(Lang.Parameters_Summary_MeasurementType, null),
                getHeader(Lang.Common_Name, null),
                getHeader(Lang.MovingBoat_StartEdge, null),
                getHeader(Lang.Common_TrackReference, null),
                getHeader(Lang.Common_DepthReference, null),
                getHeader(Lang.Common_CoordinateSystem, null),
                getHeader($"{Lang.Parameters_Summary_StartTime} ({dataSession.DisplayTimeZoneName})", null),
                getHeader(Lang.Parameters_Summary_Duration, null),
                getHeader(Lang.Parameters_Summary_StartGaugeHeight, Measurements.Depth),
                getHeader($"{Lang.Parameters_Summary_StartGaugeHeightObservationTime} ({dataSession.DisplayTimeZoneName})", null),
                getHeader(Lang.Parameters_Summary_EndGaugeHeight, Measurements.Depth),
                getHeader($"{Lang.Parameters_Summary_EndGaugeHeightObservationTime} ({dataSession.DisplayTimeZoneName})", null),
                getHeader(Lang.Parameters_Summary_TotalDischarge, Measurements.Discharge),
                getHeader(Lang.Parameters_Summary_TotalDischargeCorrected, Measurements.Discharge),
                getHeader(Lang.Parameters_Summary_TopDischarge, Measurements.Discharge),
                getHeader(Lang.Parameters_Summary_BottomDischarge, Measurements.Discharge),
                getHeader(Lang.Parameters_Summary_MiddleDischarge, Measurements.Discharge),
                getHeader(Lang.Parameters_Summary_LeftDischarge, Measurements.Discharge),
                getHeader(Lang.Parameters_Summary_RightDischarge, Measurements.Discharge),
                getHeader(Lang.Parameters_Summary_PercentMeasured, Measurements.FractionPercent),
                getHeader(Lang.Parameters_Summary_BoatSpeed, Measurements.WaterSpeed),
                getHeader(Lang.Parameters_Summary_MeanSpeed, Measurements.WaterSpeed),
                getHeader(Lang.Parameters_Summary_TrackDistance, Measurements.Distance),
                getHeader(Lang.Parameters_Summary_Dmg, Measurements.Distance),
                getHeader(Lang.Parameters_Summary_Width, Measurements.Distance),
                getHeader(Lang.Parameters_Summary_LeftDistance, Measurements.Distance),
                getHeader(Lang.Parameters_Summary_RightDistance, Measurements.Distance),
                getHeader(Lang.Parameters_Summary_MaxDepth, Measurements.Depth),
                getHeader(Lang.Parameters_Summary_MeanDepth, Measurements.Depth),
                getHeader(Lang.Parameters_Summary_Area, Measurements.Area)
            };
        }

        public static string[] GetCsvValues(MovingBoatSessionSummaryItemModel summaryItem)
        {
            // Converts a raw value into the measurement's display unit and formats it, matching
            // the unit named in the header.
            string getField(double value, Measurement measurement) => measurement.ConvertToDisplayUnitAndFormat(value);

            // When Measurement is null, the text columns become empty or null, but the numeric
            // columns are still read from the ADCP summary.
            var m = summaryItem.Measurement;
            var s = summaryItem.AdcpMeasurementSummary;

            // Times use a 24-hour "yyyy-MM-dd HH:mm" format; the duration format prints the hours
            // component, so 1 h 5 min 30 s becomes "01:05:30".
            return new[]
            {
                m == null ? "" : m.IsEnabledInSessionSummary ? Lang.Common_Yes : Lang.Common_No,
                m?.AdcpMeasurementType.Translate(),
                summaryItem.AdcpMeasurementName,
                m?.TransectSetup.EdgeConfiguration.StartEdge.Translate(),
                m?.TransectSetup.SystemConfiguration.TrackReference.Translate(),
                m?.TransectSetup.SystemConfiguration.DepthReference.Translate(),
                m?.TransectSetup.SystemConfiguration.CoordinateSystem.Translate(),
                m == null ? "" : summaryItem.StartTimeInDisplayTimeZone.ToString("yyyy-MM-dd HH:mm"),
                m == null ? "" : s.Duration.ToString("hh\\:mm\\:ss"),
                getField(s.StartGaugeHeight, Measurements.Depth),
                m == null ? "" : summaryItem.StartGaugeHeightObservationTimeInDisplayTimeZone.ToString("yyyy-MM-dd HH:mm"),
                getField(s.EndGaugeHeight, Measurements.Depth),
                m == null ? "" : summaryItem.EndGaugeHeightObservationTimeInDisplayTimeZone.ToString("yyyy-MM-dd HH:mm"),
                getField(s.TotalDischarge, Measurements.Discharge),
                getField(s.TotalDischargeCorrected, Measurements.Discharge),
                getField(s.TopDischarge, Measurements.Discharge),
                getField(s.BottomDischarge, Measurements.Discharge),
                getField(s.MiddleDischarge, Measurements.Discharge),
                getField(s.LeftDischarge, Measurements.Discharge),
                getField(s.RightDischarge, Measurements.Discharge),
                getField(s.FractionMeasured, Measurements.FractionPercent),
                getField(s.BoatSpeed, Measurements.WaterSpeed),
                getField(s.MeanSpeed, Measurements.WaterSpeed),
                getField(s.TrackDistance, Measurements.Distance),
                getField(s.Dmg, Measurements.Distance),
                getField(s.Width, Measurements.Distance),
                getField(s.LeftDistance, Measurements.Distance),
                getField(s.RightDistance, Measurements.Distance),
                getField(s.MaxDepth, Measurements.Depth),
                getField(s.MeanDepth, Measurements.Depth),
                getField(s.Area, Measurements.Area)
            };
        }
    }
}
