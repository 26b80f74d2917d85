/*
 * Sets the line colors of the temperature chart in a control bound to a FilesViewTabModel when
 * that chart finishes loading. The handler reads the view model's TimeSeriesChartSettings and
 * picks the entry whose MeasurementName equals the localized temperatures chart title. It converts
 * the color string stored on that entry and passes the chart and the color to a static helper,
 * which colors both the sample line and the running-average line.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using TalteVan.Localization;
using TalteVan.UI.Mvvm;
using System.Windows.Controls.DataVisualization.Charting;
using TalteVan.Units;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Interaction logic for FilesViewChartPointTemperatures.xaml
    /// </summary>
    public partial class FilesViewChartPointTemperatures : UserControlBase<FilesViewTabModel>
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public FilesViewChartPointTemperatures()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Temperature Point Chart OnLoaded.
        /// </summary>
        /// <param name="sender">Sender obj.</param>
        /// <param name="e">RoutedEventArgs.</param>
        private void TemperaturePointChart_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null) return;
            if (ViewModel.TimeSeriesChartSettings == null) return;

            // The match compares against the localized title, so the settings entry is found only
            // when its MeasurementName was stored in the same language.
            var settings = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointTemperaturesChart_Title) as FilesViewTimeSeriesChartSettings;
            if (settings == null) return;
            
            //Convert string to color.
            var colorConverter = ColorConverter.ConvertFromString(settings.LineColor);
            if (colorConverter == null) return;

            var lineColor = (Color)colorConverter;
            // A sender that is not a Chart reaches the helper as null.
            FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(sender as Chart, lineColor);
        }
    }
}
