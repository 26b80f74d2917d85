/*
 * Shows a grid summarizing a data file's air pressure measurements. When the grid loads, it labels
 * the time column and the pressure column from localized text, adding the current pressure display
 * unit to the pressure column. It hides the surrounding expander when the file has no such
 * measurements.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using static TalteVan.Units.Measurements;

namespace TalteVan.UI.Views.Files.Panels
{
    public partial class FilesViewPanelAirPressureMeasurementsSummaryGrid :
        UserControlBase<FilesViewTabModel>
    {
        #region Constructor

        public FilesViewPanelAirPressureMeasurementsSummaryGrid()
        {
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Returns early when there is no view model or data file, so the headers keep their XAML
        /// values and the expander stays visible.
        /// </summary>
        private void AirPressureGridLoaded(
            object sender,
            RoutedEventArgs e)
        {
            if (ViewModel == null)
                return;

            if (ViewModel.FlowTrackerDataFile == null)
                return;

            UpdateColumnHeaders();

            // A null list and an empty list both collapse the expander.
            if (ViewModel.FlowTrackerDataFile.AirPressureMeasurements == null ||
                ViewModel.FlowTrackerDataFile.AirPressureMeasurements.Count < 1)
            {
                AirPressureExpander.Visibility = Visibility.Collapsed;
            }
        }

        #endregion

        #region Helper Methods

        private void UpdateColumnHeaders()
        {
            if (ViewModel == null)
                return;

            ColumnSummaryTime.Header =
                Lang.PC_OpenFile_FileTab_MesurementSummary_Time;

            ColumnSummaryPressure.Header =
                FormatColumnHeader(
                    Lang.PC_OpenFile_FileTab_MeasurementSummary_AirPressure,
                    Pressure.DisplayUnit.Abbreviation);
        }

        /// <summary>
        /// Given "Pressure" and "kPa", this returns "Pressure (kPa)".
        /// </summary>
        private string FormatColumnHeader(
            string parameter,
            string units)
        {
            return parameter + " (" + units + ")";
        }

        #endregion
    }
}
