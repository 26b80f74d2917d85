/*
 * Code-behind for the WPF files view tab. Toolbar and button handlers first select a tab in
 * DataTabsControl. They then call view-model methods to open, reload, edit, save or lock a file,
 * and redraw the velocity, depth, time-series and grid views. Several handlers share the
 * view-model flags UpdateVelocityChart, IsFinishedLoadingFile and FileEditingIsUnLocked, so one
 * handler's settings affect what later handlers draw. The right-click handlers find the line-color
 * setting for a chart by its localized measurement name and hand it to GetColorFromColorPicker.
 * That method shows a modal picker and returns the color to apply, or null to leave the chart
 * unchanged.
 */
using System;
using System.Drawing.Printing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.Files.Charts;
using TalteVan.UI.Views.Files.Panels;
using Color = System.Windows.Media.Color;
using ColorConverter = System.Windows.Media.ColorConverter;

namespace TalteVan.UI.Views.Files
{
    public partial class FilesViewTab : UserControlBase<FilesViewTabModel>, IFilesViewInterface
    {
        /// <summary>
        /// Set once in the constructor. It is true when the UI language is Chinese, Japanese,
        /// Korean or Arabic, or when the PDF settings ask for text to be rendered as images.
        /// </summary>
        private readonly bool _isUnwritableCharacters;

        /// <summary>
        /// Made by the main window's content template, which hands it the files view model as its
        /// data context.
        /// </summary>
        public FilesViewTab() : this(null)
        {
        }

        /// <summary>
        /// The view model is assigned before InitializeComponent, and the parameterless constructor
        /// passes null. Handlers that can run on such an instance must therefore check ViewModel
        /// for null, as FilesViewTab_OnLoaded does.
        /// </summary>
        public FilesViewTab(FilesViewTabModel filesViewTabModel)
        {
            ViewModel = filesViewTabModel;
            InitializeComponent();
            // Only the first two characters of the culture name are compared, so "zh-CN" and
            // "zh-TW" both give "zh". A culture name shorter than two characters makes Substring
            // throw.
            var currentCultures = Lang.CurrentTranslation.CultureName.Substring(0, 2)
                .ToLowerInvariant();

            if (currentCultures.ToLower().Equals("zh") || currentCultures.ToLower().Equals("ja") ||
                currentCultures.ToLower().Equals("ko") || currentCultures.ToLower().Equals("ar"))
            {
                _isUnwritableCharacters = true;
            }

            // This is a second, independent way to set the flag. A missing settings bag, or a
            // missing "PdfRenderTextAsImages" entry (which defaults to false), leaves the
            // language-based result unchanged.
            if (AppSettings.PdfSettings != null)
            {
                var propertyBag = AppSettings.PdfSettings;
                if (propertyBag.GetBool("PdfRenderTextAsImages", false))
                {
                    _isUnwritableCharacters = true;
                }
            }

        }

        /// <summary>
        /// This only forwards to the view model. It is also the path FilesViewTab_OnLoaded uses
        /// when no files are open yet.
        /// </summary>
        public void OpenFileFromToolBar()
        {
            ViewModel.OpenFileFromMainToolBar();
        }

        /// <summary>
        /// A files view opened on an empty content area asks for its file at once.
        /// </summary>
        private void FilesViewTab_OnLoaded(object sender, RoutedEventArgs e)
        {
            // The null check covers views built through the parameterless constructor. Once a file
            // is open, reloading the control does not prompt again.
            if (ViewModel != null && !ViewModel.AreFilesOpen)
            {
                OpenFileFromToolBar();
            }
        }

        #region button clicks functions

        /// <summary>
        /// UpdateVelocityChart is set before the arrow chart is redrawn, so a later Loaded event on
        /// that chart redraws it again. Station information is refreshed before the velocity, depth
        /// and time-series charts are rebuilt in that order.
        /// </summary>
        private void UpdateChartsButtion_Click(object sender, RoutedEventArgs e)
        {
            DataTabsControl.SelectedIndex = 0;
            ViewModel.UpdateVelocityChart = true;
            ViewModel.UpdateStationInformation();
            ChartVelocityArrows.MakeVelocityChartWithArrows();
            DepthChartSectionTab.UpdataDepthChart();
            ViewModel.UpdateTimeSeriesFromArray();
        }

        /// <summary>
        /// FlowTracker1 files need a separate enabling step in the view model before the unlocked
        /// flag is raised. Other files only get the flag.
        /// </summary>
        private void UnlockFileEditing(object sender, RoutedEventArgs e)
        {
            DataTabsControl.SelectedIndex = 0;
            ViewModel.UpdateVelocityChart = true;
            if (ViewModel.IsFlowTracker1File)
            {
                ViewModel.EnableEditingOfFlowTracker1File();
            }
            ViewModel.FileEditingIsUnLocked = true;
        }

        /// <summary>
        /// Switches to the second tab, then saves. UpdateViewTab refreshes the grid after the save
        /// so it shows the saved values.
        /// </summary>
        private void SaveEditedDataToFileButton_OnClick(object sender, RoutedEventArgs e)
        {
            DataTabsControl.SelectedIndex = 1;
            ViewModel.SaveEditedDataToFile();
            UpdateViewTab();
        }

        /// <summary>
        /// IsFinishedLoadingFile is held false for the whole reload and set true only afterwards.
        /// Anything bound to it therefore sees loading as in progress while the raw data and
        /// configuration are read again.
        /// </summary>
        private void ReloadAllButton_OnClick(object sender, RoutedEventArgs e)
        {
            DataTabsControl.SelectedIndex = 0;
            ViewModel.IsFinishedLoadingFile = false;
            ViewModel.ReloadRawDataAndConfiguration();
            ViewModel.IsFinishedLoadingFile = true;
            ViewModel.UpdateVelocityChart = true;

            // After a full reload, a FlowTracker1 file goes back to locked editing.
            if (ViewModel.IsFlowTracker1File && ViewModel.FileEditingIsUnLocked)
            {
                ViewModel.FileEditingIsUnLocked = false;
            }
            ViewModel.UpdateStationInformation();
        }

        /// <summary>
        /// Like ReloadAllButton_OnClick, but it reloads the last saved edit and switches to the
        /// second tab. UpdateVelocityChart and the station refresh come after the lock check here.
        /// </summary>
        private void ReloadLastSave_OnClick(object sender, RoutedEventArgs e)
        {
            DataTabsControl.SelectedIndex = 1;
            ViewModel.IsFinishedLoadingFile = false;
            ViewModel.ReloadLastSavedEditedDataFile();
            ViewModel.IsFinishedLoadingFile = true;

            // Unlike a full reload, a FlowTracker1 file stays unlocked when FlowTracker2
            // calculations are in use.
            if (ViewModel.IsFlowTracker1File && ViewModel.FileEditingIsUnLocked && !ViewModel.UseFlowTracker2Calculations)
            {
                ViewModel.FileEditingIsUnLocked = false;
            }
            ViewModel.UpdateVelocityChart = true;
            ViewModel.UpdateStationInformation();
        }

        private void DepthChartSectionTab_OnLoaded(object sender, RoutedEventArgs e)
        {
            DepthChartSectionTab.UpdataDepthChart();
        }

        private void DepthChartSummaryTab_OnLoaded(object sender, RoutedEventArgs e)
        {
            DepthChartSummaryTab.UpdataDepthChart();
        }

        /// <summary>
        /// The arrow chart is rebuilt on load only while UpdateVelocityChart is set, and never for
        /// a template file.
        /// </summary>
        private void ChartVelocityArrows_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel.UpdateVelocityChart && !ViewModel.IsTemplateFile)
            {
                ChartVelocityArrows.MakeVelocityChartWithArrows();
            }
        }

        /// <summary>
        /// The copy of the arrow chart ignores UpdateVelocityChart. It is rebuilt on every load
        /// unless the file is a template.
        /// </summary>
        private void ChartVelocityArrows_Copy_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.IsTemplateFile)
            {
                ChartVelocityArrows_Copy.MakeVelocityChartWithArrows();
            }
        }

        #endregion

        #region MouseEvent Functions

        /// <summary>
        /// The data is saved and locked first, so both depth charts are redrawn from the saved
        /// state.
        /// </summary>
        private void LockFileEditing(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveEditedDataAndLockFile();
            DepthChartSectionTab.UpdataDepthChart();
            DepthChartSummaryTab.UpdataDepthChart();
        }

        #endregion

        #region GridView methods
        /// <summary>
        /// TargetUpdated is raised only for bindings that have NotifyOnTargetUpdated set. Each time
        /// such a binding pushes a value, the grid is rebuilt.
        /// </summary>
        private void DataGrid_OnTargetUpdated(object sender, DataTransferEventArgs e)
        {
            UpdateViewTab();
        }

        /// <summary>
        /// UpdateLayout forces a layout pass right away, so the rebuilt grid is measured before the
        /// handler returns.
        /// </summary>
        private void UpdateViewTab()
        {
            DataGrid.UpdateDataGrid();
            DataGrid.UpdateLayout();

        }
        #endregion


        /// <summary>
        /// PreviewMouseLeftButtonDown tunnels, so the sensor charts are refreshed before the tab
        /// reacts to the click. This happens on every click, even on the tab that is already
        /// selected.
        /// </summary>
        private void SensorsTab_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.UpdateSensorCharts();
        }

        /// <summary>
        /// Same tunnelling pattern as the sensors tab, here for the area charts.
        /// </summary>
        private void AreaTab_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.UpdateAreaCharts();
        }

        /// <summary>
        /// Same tunnelling pattern, here for the diagnostic charts.
        /// </summary>
        private void DiagnosticsTab_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            ViewModel.UpdateDiagnosticCharts();
        }

        private void DataTabsControl_OnLoaded(object sender, RoutedEventArgs e)
        {
            // A template file opens on the last tab. With three tabs, for example, SelectedIndex
            // becomes 2. Other files keep the tab chosen by the XAML or by earlier handlers.
            if (ViewModel.IsTemplateFile)
            {
                DataTabsControl.SelectedIndex = DataTabsControl.Items.Count - 1;
            }
        }

        private void Button_SaveTemplate_OnClick(object sender, RoutedEventArgs e)
        {
            // Both template buttons call SaveTemplateFile. This one passes true, and the CSV
            // button passes false.
            ViewModel.SaveTemplateFile(true);
        }

        private void ButtonClickSaveTemplateFileAsCsv(object sender, RoutedEventArgs e)
        {
            ViewModel.SaveTemplateFile(false);
        }

        /// <summary>
        /// We are creating a template that supports right click to change the line colors on the charts. When the user right clicks on the
        /// chart we will get the name of the chart and find the appropriate corresponding setting to update.
        /// </summary>
        private void ChangeLineColor_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (ViewModel == null)
            {
                return;
            }
            // The type-name prefix of sender.ToString() is stripped to get the chart name.
            var thisName = sender.ToString();
            // The chart name is whatever follows the type-name prefix in sender.ToString(), so the
            // sender's ToString must begin with that prefix. For example,
            // "TalteVan.UI.Views.Files.FilesViewChartTemperature" gives "Temperature". A shorter
            // string makes Substring throw.
            var thisChartname = thisName.Substring("TalteVan.UI.Views.Files.FilesViewChart".Length);

            FilesViewTimeSeriesChartSettings thisSetting = null;
            System.Windows.Controls.DataVisualization.Charting.Chart thisChart = null;

            // The case labels must match the suffixes of the chart types. An unlisted name leaves
            // thisChart null and the handler returns without showing a picker. When no setting
            // carries the matching measurement name, thisSetting stays null and the picker opens
            // on the default blue.
            switch (thisChartname)
            {
                case "Temperature":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_Temperature);
                    thisChart = TemperatureChartGrid.TemperatureSummaryChart;
                    break;

                case "Tilt":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_Tilt);
                    thisChart = TiltChartGrid.TiltSummaryChart;
                    break;

                case "Battery":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_Battery);
                    thisChart = BatteryChartGrid.BatterySummaryChart;
                    break;
                case "Snr":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_Snr);
                    thisChart = SnrChartGrid.SnrSummaryChart;
                    break;
                case "Samples":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_Samples);
                    thisChart = SamplesChartGrid.SamplesSummaryChart;
                    break;
                case "Spikes":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_Spikes);
                    thisChart = SpikesChartGrid.SpikesSummaryChart;
                    break;
                case "VelocityStandardError":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_VelocityStandardError);
                    thisChart = VelocityStandardErrorGrid.VelocityStandardErrorSummaryChart;
                    break;
                case "VelocityAngle":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_VelocityAngle);
                    thisChart = VelocityAngleGrid.VelocityAngleSummaryChart;
                    break;
                case "Area":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_Area);
                    thisChart = AreaChartGrid.AreaSummaryChart;
                    break;
                case "Width":
                    thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_Width);
                    thisChart = WidthChartGrid.WidthSummaryChart;
                    break;
            }
            if (thisChart == null)
            {
                return;
            }
            var convertedColor = GetColorFromColorPicker(thisSetting);

            // A null result means there is no color to apply, and the chart keeps its current
            // lines.
            if (convertedColor != null)
            {
                // Summary charts get a single line color. The point charts below use
                // SetSampleAndRunningAverageLineColors instead.
                FilesViewTimeSeriesChartSettings.SetChartColor(thisChart, (Color)convertedColor);
            }
        }

        /// <summary>
        /// We are creating a template that supports right click to change the line colors on the charts.
        /// </summary>
        private void PointTemperaturesChartGrid_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each point-chart handler follows the same steps: look up the setting by its
            // localized chart title, read the chart from its grid, show the picker, then recolor
            // both the sample line and the running-average line.
            var thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointTemperaturesChart_Title);
            var thisChart = PointTemperaturesChartGrid.TemperaturePointChart;
            if (thisChart == null)
            {
                return;
            }
            var convertedColor = GetColorFromColorPicker(thisSetting);

            if (convertedColor != null)
            {
                FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(thisChart, (Color)convertedColor);
            }
        }

        /// <summary>
        /// We are creating a template that supports right click to change the line colors on the charts.
        /// </summary>
        private void PointPressuresChartGrid_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern as the point temperature chart, keyed by the point pressures title.
            var thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointPressuresChart_Title);
            var thisChart = PointPressuresChartGrid.PointPressuresChart;
            if (thisChart == null)
            {
                return;
            }
            var convertedColor = GetColorFromColorPicker(thisSetting);

            if (convertedColor != null)
            {
                FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(thisChart, (Color)convertedColor);
            }
        }

        /// <summary>
        /// We are creating a template that supports right click to change the line colors on the charts.
        /// </summary>
        private void PointSoundSpeedsChartGrid_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern, keyed by the point sound-speed title.
            var thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointSoundSpeedChart_Title);
            var thisChart = PointSoundSpeedsChartGrid.PointSoundSpeedsChart;
            if (thisChart == null)
            {
                return;
            }
            var convertedColor = GetColorFromColorPicker(thisSetting);

            if (convertedColor != null)
            {
                FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(thisChart, (Color)convertedColor);
            }
        }

        /// <summary>
        /// We are creating a template that supports right click to change the line colors on the charts.
        /// </summary>
        private void PointVoltagesChartGrid_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern, keyed by the point voltages title.
            var thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointVoltagesChart_Title);
            var thisChart = PointVoltagesChartGrid.PointVoltagesChart;
            if (thisChart == null)
            {
                return;
            }
            var convertedColor = GetColorFromColorPicker(thisSetting);

            if (convertedColor != null)
            {
                FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(thisChart, (Color)convertedColor);
            }
        }

        /// <summary>
        /// We are creating a template that supports right click to change the line colors on the charts.
        /// </summary>
        private void PointPitchChartGrid_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern, keyed by the point pitch title.
            var thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointPitch_Title);
            var thisChart = PointPitchChartGrid.PointPitchChart;
            if (thisChart == null)
            {
                return;
            }
            var convertedColor = GetColorFromColorPicker(thisSetting);

            if (convertedColor != null)
            {
                FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(thisChart, (Color)convertedColor);
            }
        }

        /// <summary>
        /// We are creating a template that supports right click to change the line colors on the charts.
        /// </summary>
        private void PointRollChartGrid_OnMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Same pattern, keyed by the point roll title.
            var thisSetting = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointRoll_Title);
            var thisChart = PointRollChartGrid.PointRollChart;
            if (thisChart == null)
            {
                return;
            }
            var convertedColor = GetColorFromColorPicker(thisSetting);

            if (convertedColor != null)
            {
                FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(thisChart, (Color)convertedColor);
            }
        }

        /// <summary>
        /// We will evaluate the color from the setting. If null then it will default to Blue. The color picker will launch with the set or default color. 
        /// </summary>
        private static Color? GetColorFromColorPicker(FilesViewTimeSeriesChartSettings settings)
        {
            // Blue is the starting color only when there is no setting. A setting's LineColor
            // string replaces it, and a string that is not a valid color name or hex value makes
            // ConvertFromString throw.
            object converter = ColorConverter.ConvertFromString("blue");
            if (settings != null)
            {
                converter = ColorConverter.ConvertFromString(settings.LineColor);
            }
            if (converter == null)
            {
                return null;
            }
            var color = (Color)converter;
            
            // The picker gets the setting object and starts on the current color. For example, a
            // LineColor of "Red" opens the picker on red.
            var chartColorPicker = new FilesViewChartColorPicker(settings)
            {
                ChartColorPicker = {SelectedColor = color}
            };
            // ShowDialog blocks until the picker closes, so everything below reads the state left
            // after the dialog.
            chartColorPicker.ShowDialog();

            var thisColor = chartColorPicker.ChartColorPicker.SelectedColor;
            ColorConverter.ConvertFromString(thisColor.ToString());
            // The returned color is read again from settings.LineColor after the dialog closes,
            // not taken from SelectedColor. With a null setting the picker is still shown, but the
            // method returns null and the caller applies nothing.
            if (settings != null)
            {
                converter = ColorConverter.ConvertFromString(settings.LineColor);
                if (converter != null)
                {
                    return (Color)converter;
                }
            }
            return null;
        }
    }
}
