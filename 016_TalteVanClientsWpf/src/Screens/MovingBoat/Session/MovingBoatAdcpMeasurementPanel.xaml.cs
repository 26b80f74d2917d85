using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing;
using TalteVan.Framework.Reports;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session
{
    /// <summary>
    /// One moving-boat measurement: status, sidebar and the tabs with its setup report, charts,
    /// samples table and QC warnings.
    /// </summary>
    public partial class MovingBoatAdcpMeasurementPanel : UserControlBase<MovingBoatAdcpMeasurementModel>
    {
        public MovingBoatAdcpMeasurementPanel()
        {
            InitializeComponent();
        }

        public void SelectTab(int tabIndex)
        {
            _tabControl.SelectedIndex = tabIndex;
        }

        private async void ReportViewOnChangeSectionClicked(object sender, KeyValuePair<Section, string> e)
        {
            await HandleGlobalReportViewOnChangeSection(Window.GetWindow(this), ViewModel, e.Key.SectionId, e.Value);
        }

        /// <summary>
        /// Shared entry point for section edits of a measurement (the report links and the toolbox
        /// commands). The edited setup replaces the measurement's; with apply-to-all the edited
        /// section is copied into the other measurements of the session. A cancelled edit changes nothing.
        /// </summary>
        public static Task HandleGlobalReportViewOnChangeSection(Window window, MovingBoatAdcpMeasurementModel measurement, string sectionId)
        {
            return HandleGlobalReportViewOnChangeSection(window, measurement, sectionId, Lang.Common_Edit);
        }

        public static async Task HandleGlobalReportViewOnChangeSection(Window window, MovingBoatAdcpMeasurementModel measurement, string sectionId, string actionLabel)
        {
            if (measurement == null)
                return;

            var result = await MovingBoatDataEditingUtilities.EditTransectSetupSection(window, measurement.TransectSetup, sectionId, actionLabel,
                                                                                        !measurement.IsRealTime, measurement.IsRealTime);
            if (result == null)
                return;

            measurement.TransectSetup = result.TransectSetup;
            if (!result.ApplyToAll)
                return;

            foreach (var otherMeasurement in measurement.DataSession.AdcpMeasurements)
            {
                if (otherMeasurement != measurement)
                    otherMeasurement.TransectSetup = otherMeasurement.TransectSetup.CloneWithSectionFrom(sectionId, result.TransectSetup, true);
            }
        }
    }
}
