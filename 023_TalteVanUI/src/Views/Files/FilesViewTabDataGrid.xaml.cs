/*
 * Code-behind for a WPF data grid that lists measurement stations from a FilesViewTabModel view
 * model. UpdateDataGrid runs when the grid loads and refreshes the grid in three steps: column
 * headers with unit suffixes, which columns are visible, and column widths. Visibility depends on
 * the configuration's data collection mode, its discharge equation and what the station rows
 * contain. Selecting a row copies that row's edited and raw data into the view model's
 * current-point fields and refreshes its time series. The edit button loads the selected row with
 * values converted to display units and opens an edit window bound to the same view model, while
 * four buttons change the grid size in steps of 20.
 */
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using TalteVan.Units;
using System;
using System.Linq;
using System.Globalization;
using System.Collections.Generic;
using System.Windows.Controls;
using TalteVan.UI.Mvvm;
using Measurements = TalteVan.Units.Measurements;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewTabDataGrid : UserControlBase<FilesViewTabModel>
    {
        /// <summary>
        /// Public fields rather than properties, filled once in the constructor with every value of
        /// the StationType enum.
        /// </summary>
        public IEnumerable<StationType> StationTypesList;
        /// <summary>
        /// Holds every VelocityMethod value, built the same way as StationTypesList.
        /// </summary>
        public IEnumerable<VelocityMethod> VelocityMethodsList;

        /// <summary>
        /// Both lists are filled before InitializeComponent, so they are already set while the XAML
        /// content is created.
        /// </summary>
        public FilesViewTabDataGrid()
        {
            // Enum.GetValues returns a StationType[] at run time, so the cast to
            // IEnumerable<StationType> succeeds. ToList stores the values in a fixed list, ordered
            // by their numeric value.
            StationTypesList = ((IEnumerable<StationType>)Enum.GetValues(typeof(StationType))).Cast<StationType>().ToList();
            VelocityMethodsList = ((IEnumerable<VelocityMethod>)Enum.GetValues(typeof(VelocityMethod))).Cast<VelocityMethod>().ToList();
            InitializeComponent();
        }

        /// <summary>
        /// Mirrors the grid selection into the view model's current-point state.
        /// EditedStationDataGridList and RawStationDataGridList are read at the same index, so the
        /// two lists must stay in the same order and have at least as many rows as the grid shows.
        /// </summary>
        private void CalculationsDataGrid_SelectedCellsChanged(object sender, SelectedCellsChangedEventArgs e)
        {
            // A negative index means no row is selected. Without this guard, the list indexers
            // below would throw.
            var selectedRow = ViewModel.SelectedDataGridRow; if (selectedRow < 0) { return; }
            ViewModel.CurrentPointId = ViewModel.EditedStationDataGridList[selectedRow].Id;
            ViewModel.CurrentPointData = ViewModel.EditedStationDataGridList[selectedRow].Clone();
            // The raw row is taken from the parallel list at the same index, so the raw and edited
            // data shown describe the same station.
            ViewModel.CurrentPointRawData = ViewModel.RawStationDataGridList[selectedRow].Clone();
            // The label text and the station number are joined without a space. For station 3 the
            // label is the localized text followed directly by "3".
            ViewModel.CurrentStation = Lang.PC_OpenFile_FileTab_StationTable_StationNumber + ViewModel.EditedStationDataGridList[selectedRow].StationNumber;
            // Discharge files also show the fractional depth, read from the copied
            // CurrentPointData. It is formatted with the current culture, so 0.6 appears as "0,6"
            // where the comma is the decimal separator.
            if (ViewModel.IsDischargeFile) { ViewModel.CurrentStation += @" - " + Lang.PC_OpenFile_FileTab_StationTable_Depth + @" " + ViewModel.CurrentPointData.DepthFractional.ToString(CultureInfo.CurrentCulture); }
            // Runs last, after the current-point id, data and raw data have all been assigned for
            // the new row.
            ViewModel.UpdateTimeSeriesFromArray();
        }

        /// <summary>
        /// Sets a width on each column that is not in the excluded set. The excluded columns keep
        /// the width set for them elsewhere.
        /// </summary>
        private void UpdateColumnWidth()
        {
            // Guards against a grid that loads before its ViewModel is available. The same check
            // opens UpdateColumnHeaders and UpdateColumnsShown.
            if (ViewModel == null) { return; }
            foreach(var column in StationSummaryDataGrid.Columns)
            {
                if (column != ColumnEditStation && column != ColumnUseStation && column != ColumnSnr &&
                    column != ColumnSpikes && column != ColumnStationNumber && column != ColumnSamples &&
                    column != ColumnDepth && column != ColumnDepth1 && column != ColumnDepth2 && column != ColumnTilt &&
                    column != ColumnArea && column != ColumnWidth)
                { column.Width = ViewModel.DefaultChartColumnWidth; }
                // CreationTime is not in the excluded set, so it first gets the default width and
                // is then widened here. With a default of 80 it ends at 125.
                if (column.Equals(ColumnCreationTime)) { column.Width = ViewModel.DefaultChartColumnWidth + 45; }
            }
        }

        private void SetDataTableComboBoxes()
        {
        }

        /// <summary>
        /// Columns that hold physical quantities get the current unit string appended through
        /// FormatColumnHeader. Counts, flags, text and GPS fields show only the localized label.
        /// </summary>
        private void UpdateColumnHeaders()
        {
            if (ViewModel == null) { return; }
            ColumnStationNumber.Header = Lang.PC_OpenFile_FileTab_StationTable_StationNumber;
            ColumnUseStation.Header = Lang.PC_OpenFile_FileTab_StationTable_UseStation;
            ColumnCreationTime.Header = Lang.PC_OpenFile_FileTab_StationTable_CreationTime;
            ColumnLocation.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Location, ViewModel.DistanceUnits);
            ColumnLocationX.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_LocationX, ViewModel.DistanceUnits);
            ColumnLocationY.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_LocationY, ViewModel.DistanceUnits);
            ColumnDepth.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Depth, ViewModel.DepthUnits);
            ColumnDepth1.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Depth1, ViewModel.DepthUnits);
            ColumnDepth2.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Depth2, ViewModel.DepthUnits);
            ColumnStationType.Header = Lang.PC_OpenFile_FileTab_StationTable_StationType;
            ColumnVelocityMethod.Header = Lang.PC_OpenFile_FileTab_StationTable_VelocityMethod;
            ColumnDepthFractional.Header = Lang.PC_OpenFile_FileTab_StationTable_DepthPercent;
            ColumnDepthMeasured.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_DepthMeasured, ViewModel.DepthUnits);
            ColumnAveragPressureDepth.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_AveragePressureDepth, ViewModel.DepthUnits);
            ColumnVelocity.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Velocity, ViewModel.VelocityUnits);
            ColumnVelocity1.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Velocity1, ViewModel.VelocityUnits);
            ColumnVelocity2.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Velocity2, ViewModel.VelocityUnits);
            ColumnArea.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Area, ViewModel.AreaUnits);
            ColumnMeanStationVelocity.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_MeanStationVelocity, ViewModel.VelocityUnits);
            ColumnWidth.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Width, ViewModel.DistanceUnits);
            ColumnManualVelocity.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_ManualVelocity, ViewModel.VelocityUnits);
            ColumnVx.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Vx, ViewModel.VelocityUnits);
            ColumnVy.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Vy, ViewModel.VelocityUnits);
            ColumnVz.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Vz, ViewModel.VelocityUnits);
            ColumnCorrectionFactor.Header = Lang.PC_OpenFile_FileTab_StationTable_CorrectionFactor;
            ColumnIceThickness.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_IceThickness, ViewModel.DepthUnits);
            ColumnWaterSurfaceToBottomOfIce.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_WaterSurfaceToBottomOfIce, ViewModel.DepthUnits);
            ColumnWaterSurfaceToBottomOfSlush.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_WaterSurfaceToBottomOfSlush, ViewModel.DepthUnits);
            ColumnDischarge.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Discharge, ViewModel.DischargeUnits);
            ColumnSnr.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Snr, ViewModel.SnrUnits);
            ColumnTemperature.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Temperature, ViewModel.TemperatureUnits);
            ColumnTilt.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_Tilt, ViewModel.TiltUnits);
            // The velocity angle header reuses TiltUnits, the same unit string as the tilt column.
            ColumnVelocityAngle.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_VelocityAngle, ViewModel.TiltUnits);
            ColumnVelocityStandardError.Header = FormatColumnHeader(Lang.PC_OpenFile_FileTab_StationTable_VelocityStandardError, ViewModel.VelocityUnits);
            ColumnSamples.Header = Lang.PC_OpenFile_FileTab_StationTable_Samples;
            ColumnSpikes.Header = Lang.PC_OpenFile_FileTab_StationTable_Spikes;
            ColumnBoundaryAvoidance.Header = Lang.PC_OpenFile_FileTab_StationTable_BoundaryAvoidance;
            ColumnWarnings.Header = Lang.PC_OpenFile_FileTab_StationTable_Warnings;
            ColumnComment.Header = Lang.PC_OpenFile_FileTab_StationTable_Comment;
            ColumnLatitude.Header = Lang.PC_OpenFile_FileTab_StationTable_Latitude;
            ColumnLongitude.Header = Lang.PC_OpenFile_FileTab_StationTable_Longitude;
            ColumnAltitude.Header = Lang.PC_OpenFile_FileTab_StationTable_Altitude;
            ColumnNumberOfSatellites.Header = Lang.PC_OpenFile_FileTab_StationTable_NumberOfSatellites;
            ColumnFixQuality.Header = Lang.PC_OpenFile_FileTab_StationTable_FixQuality;
            ColumnHdop.Header = Lang.PC_OpenFile_FileTab_StationTable_Hdop;
        }
        
        /// <summary>
        /// Every column named in this method is assigned a visibility on each call. The result
        /// therefore depends only on the view model's current state, not on earlier calls. It reads
        /// the row list once per call, so changes to the rows take effect only when UpdateDataGrid
        /// runs again.
        /// </summary>
        private void UpdateColumnsShown()
        {
            if (ViewModel == null) { return; }

            // The edit and use columns appear only with FlowTracker2 calculations. This matches
            // the guard in EditMeasurementButton_OnClick, which ignores clicks otherwise.
            if (ViewModel.UseFlowTracker2Calculations) { ColumnEditStation.Visibility = System.Windows.Visibility.Visible; ColumnUseStation.Visibility = System.Windows.Visibility.Visible; }
            else { ColumnEditStation.Visibility = System.Windows.Visibility.Collapsed; ColumnUseStation.Visibility = System.Windows.Visibility.Collapsed; }

            if (!ViewModel.ShowAirPressureMeasurements) { ColumnAveragPressureDepth.Visibility = System.Windows.Visibility.Collapsed; }
            else { ColumnAveragPressureDepth.Visibility = System.Windows.Visibility.Visible; }

            // These columns are shown in every mode and configuration.
            ColumnStationNumber.Visibility = System.Windows.Visibility.Visible;
            ColumnLatitude.Visibility = System.Windows.Visibility.Visible;
            ColumnLongitude.Visibility = System.Windows.Visibility.Visible;
            ColumnAltitude.Visibility = System.Windows.Visibility.Visible;
            ColumnNumberOfSatellites.Visibility = System.Windows.Visibility.Visible;
            ColumnFixQuality.Visibility = System.Windows.Visibility.Visible;
            ColumnHdop.Visibility = System.Windows.Visibility.Visible;
            ColumnWarnings.Visibility = System.Windows.Visibility.Visible;
            ColumnComment.Visibility = System.Windows.Visibility.Visible;
            ColumnVelocityAngle.Visibility = System.Windows.Visibility.Visible;
            ColumnVelocityStandardError.Visibility = System.Windows.Visibility.Visible;
            ColumnTilt.Visibility = System.Windows.Visibility.Visible;
            ColumnBoundaryAvoidance.Visibility = System.Windows.Visibility.Visible;
            ColumnCreationTime.Visibility = System.Windows.Visibility.Visible;
            ColumnSamples.Visibility = System.Windows.Visibility.Visible;
            ColumnSpikes.Visibility = System.Windows.Visibility.Visible;
            ColumnTemperature.Visibility = System.Windows.Visibility.Visible;
            ColumnDepthMeasured.Visibility = System.Windows.Visibility.Visible;
            ColumnSnr.Visibility = System.Windows.Visibility.Visible;

            // The three ice columns appear as soon as one row has StationType.Ice. A null list, or
            // a list with no ice stations, hides all three.
            if (ViewModel.EditedStationDataGridList != null && 
                ViewModel.EditedStationDataGridList.Any(p => p.StationType == StationType.Ice)) { ColumnIceThickness.Visibility = System.Windows.Visibility.Visible; ColumnWaterSurfaceToBottomOfIce.Visibility = System.Windows.Visibility.Visible; ColumnWaterSurfaceToBottomOfSlush.Visibility = System.Windows.Visibility.Visible; }
            else { ColumnIceThickness.Visibility = System.Windows.Visibility.Collapsed; ColumnWaterSurfaceToBottomOfIce.Visibility = System.Windows.Visibility.Collapsed; ColumnWaterSurfaceToBottomOfSlush.Visibility = System.Windows.Visibility.Collapsed; }

            // General mode shows X/Y locations and Vx/Vy velocities and hides the per-station
            // columns (location, type, method, area, width, discharge and others). Every other
            // mode, and a null configuration, does the reverse.
            if (ViewModel.EditedConfiguration != null && ViewModel.EditedConfiguration.DataCollectionMode == DataCollectionMode.General)
            {
                ColumnLocationX.Visibility = System.Windows.Visibility.Visible;
                ColumnLocationY.Visibility = System.Windows.Visibility.Visible;
                ColumnVx.Visibility = System.Windows.Visibility.Visible;
                ColumnVy.Visibility = System.Windows.Visibility.Visible;

                // Vz has three cases: a null VelocityZavg shows the column, an empty one hides it,
                // and one with at least one entry shows it.
                if (ViewModel.VelocityZavg != null) { ColumnVz.Visibility = ViewModel.VelocityZavg.Count > 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed; }
                else { ColumnVz.Visibility = System.Windows.Visibility.Visible; }

                ColumnLocation.Visibility = System.Windows.Visibility.Collapsed;
                ColumnStationType.Visibility = System.Windows.Visibility.Collapsed;
                ColumnVelocityMethod.Visibility = System.Windows.Visibility.Collapsed;
                ColumnDepthFractional.Visibility = System.Windows.Visibility.Collapsed;
                ColumnArea.Visibility = System.Windows.Visibility.Collapsed;
                ColumnWidth.Visibility = System.Windows.Visibility.Collapsed;
                ColumnCorrectionFactor.Visibility = System.Windows.Visibility.Collapsed;
                ColumnMeanStationVelocity.Visibility = System.Windows.Visibility.Collapsed;
                ColumnDischarge.Visibility = System.Windows.Visibility.Collapsed;
            }
            else
            {
                ColumnLocationX.Visibility = System.Windows.Visibility.Collapsed;
                ColumnLocationY.Visibility = System.Windows.Visibility.Collapsed;
                ColumnVx.Visibility = System.Windows.Visibility.Collapsed;
                ColumnVy.Visibility = System.Windows.Visibility.Collapsed;
                ColumnVz.Visibility = System.Windows.Visibility.Collapsed;
                ColumnLocation.Visibility = System.Windows.Visibility.Visible;
                ColumnStationType.Visibility = System.Windows.Visibility.Visible;
                ColumnVelocityMethod.Visibility = System.Windows.Visibility.Visible;
                ColumnDepthFractional.Visibility = System.Windows.Visibility.Visible;
                ColumnArea.Visibility = System.Windows.Visibility.Visible;
                ColumnWidth.Visibility = System.Windows.Visibility.Visible;
                ColumnCorrectionFactor.Visibility = System.Windows.Visibility.Visible;
                ColumnMeanStationVelocity.Visibility = System.Windows.Visibility.Visible;
                ColumnDischarge.Visibility = System.Windows.Visibility.Visible;
            }

            // Only the Discharge mode with the Japanese equation splits depth and velocity into the
            // paired 1/2 columns. The single Depth and Velocity columns are then hidden, so the
            // two sets are never shown together.
            if (ViewModel.EditedConfiguration != null && ViewModel.EditedConfiguration.DataCollectionMode == DataCollectionMode.Discharge &&
                ViewModel.EditedConfiguration.Discharge.DischargeEquation == DischargeEquation.Japanese)
            {
                ColumnDepth.Visibility = System.Windows.Visibility.Collapsed;
                ColumnVelocity.Visibility = System.Windows.Visibility.Collapsed;
                ColumnDepth1.Visibility = System.Windows.Visibility.Visible;
                ColumnDepth2.Visibility = System.Windows.Visibility.Visible;
                ColumnVelocity1.Visibility = System.Windows.Visibility.Visible;
                ColumnVelocity2.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                ColumnDepth.Visibility = System.Windows.Visibility.Visible;
                // Outside the paired case, Depth is always shown but Velocity only in Discharge mode.
                // Any other mode, or a null configuration, hides both velocity forms.
                if (ViewModel.EditedConfiguration != null && ViewModel.EditedConfiguration.DataCollectionMode == DataCollectionMode.Discharge) { ColumnVelocity.Visibility = System.Windows.Visibility.Visible; }
                else { ColumnVelocity.Visibility = System.Windows.Visibility.Collapsed; }
                ColumnDepth1.Visibility = System.Windows.Visibility.Collapsed;
                ColumnDepth2.Visibility = System.Windows.Visibility.Collapsed;
                ColumnVelocity1.Visibility = System.Windows.Visibility.Collapsed;
                ColumnVelocity2.Visibility = System.Windows.Visibility.Collapsed;
            }

            // The manual velocity column is shown only when at least one row uses
            // VelocityMethod.ManualEntry. A null list hides it.
            ColumnManualVelocity.Visibility = ViewModel.EditedStationDataGridList != null &&
                                              ViewModel.EditedStationDataGridList.Any(p => p.VelocityMethod == VelocityMethod.ManualEntry)
                ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Joins the label and unit in parentheses, so ("Depth", "m") gives "Depth (m)". A null
        /// unit gives "Depth ()", because string concatenation treats null as empty.
        /// </summary>
        private string FormatColumnHeader(string parameter, string units) { return parameter + " (" + units + ")"; }

        /// <summary>
        /// Each size button changes the view model's grid width or height by 20. No minimum or
        /// maximum is checked in these handlers.
        /// </summary>
        private void IncreaseDataGridWidth_OnClick(object sender, System.Windows.RoutedEventArgs e) { ViewModel.DefaultDataGridWidth += 20; }

        private void DecreaseDataGridWidth_OnClick(object sender, System.Windows.RoutedEventArgs e) { ViewModel.DefaultDataGridWidth -= 20; }

        private void IncreaseDataGridHeight_OnClick(object sender, System.Windows.RoutedEventArgs e) { ViewModel.DefaultDataGridHeight += 20; }

        private void DecreaseDataGridHeight_OnClick(object sender, System.Windows.RoutedEventArgs e) { ViewModel.DefaultDataGridHeight -= 20; }

        /// <summary>
        /// Loading the grid runs the full header, visibility and width refresh.
        /// </summary>
        private void StationSummaryDataGrid_OnLoaded(object sender, System.Windows.RoutedEventArgs e) { UpdateDataGrid(); }

        /// <summary>
        /// Prepares CurrentPointData for editing and opens the edit window. It does nothing unless
        /// FlowTracker2 calculations are on and a row is selected.
        /// </summary>
        private void EditMeasurementButton_OnClick(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!ViewModel.UseFlowTracker2Calculations) { return; }
            if (ViewModel.SelectedDataGridRow < 0) { return; }

            // The row is copied first, then the fields below are overwritten with display-unit
            // values. The window therefore shows user units while the list row keeps its stored
            // values.
            ViewModel.CurrentPointData = ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].Clone();
            // Each conversion reads from the list row, not from CurrentPointData, so a value is
            // never converted twice. Velocity fields other than ManualVelocity keep the values
            // copied above.
            ViewModel.CurrentPointData.Location = Measurements.Distance.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].Location);
            ViewModel.CurrentPointData.LocationX = Measurements.Distance.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].LocationX);
            ViewModel.CurrentPointData.LocationY = Measurements.Distance.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].LocationY);
            ViewModel.CurrentPointData.Depth = Measurements.Depth.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].Depth);
            ViewModel.CurrentPointData.Depth1 = Measurements.Depth.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].Depth1);
            ViewModel.CurrentPointData.Depth2 = Measurements.Depth.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].Depth2);
            ViewModel.CurrentPointData.IceThickness = Measurements.Depth.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].IceThickness);
            ViewModel.CurrentPointData.WaterSurfaceToBottomOfIce = Measurements.Depth.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].WaterSurfaceToBottomOfIce);
            ViewModel.CurrentPointData.WaterSurfaceToBottomOfSlush = Measurements.Depth.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].WaterSurfaceToBottomOfSlush);
            ViewModel.CurrentPointData.ManualVelocity = Measurements.WaterSpeed.ConvertToDisplayUnit(ViewModel.EditedStationDataGridList[ViewModel.SelectedDataGridRow].ManualVelocity);
            // The edit window shares this ViewModel as its DataContext, so it works on the same
            // CurrentPointData set above. The current-point id and raw data are left as the
            // selection handler set them.
            var stationEditWindow = new FilesViewTabEditStationDataControl { DataContext = ViewModel };
            stationEditWindow.Show(System.Windows.Window.GetWindow(this));
        }

        /// <summary>
        /// Runs the refresh in the order headers, visibility, widths, and is also called from the
        /// grid's Loaded handler. None of the three steps reacts to changes on its own, so this
        /// must be called again after the units, the collection mode or the rows change.
        /// </summary>
        public void UpdateDataGrid()
        {
            UpdateColumnHeaders();
            UpdateColumnsShown();
            UpdateColumnWidth();
        }
    }
}
