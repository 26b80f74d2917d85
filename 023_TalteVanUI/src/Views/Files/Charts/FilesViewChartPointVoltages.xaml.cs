using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using TalteVan.Localization;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Files.Charts
{
    /// <summary>
    /// Interaction logic for FilesViewChartPointVoltages.xaml
    /// </summary>
    public partial class FilesViewChartPointVoltages : UserControlBase<FilesViewTabModel>
    {
        public FilesViewChartPointVoltages()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Runs when the voltages chart loads and exits quietly at any missing step: no view model,
        /// no settings list, no entry named by the localized voltages chart title, or a color that
        /// converts to null. Otherwise it applies the parsed LineColor to the chart's sample and
        /// running-average lines.
        /// </summary>
        private void PointVoltagesChart_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null) return;
            if (ViewModel.TimeSeriesChartSettings == null) return;

            var settings = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointVoltagesChart_Title) as FilesViewTimeSeriesChartSettings;
            if (settings == null) return;

            var colorConverter = ColorConverter.ConvertFromString(settings.LineColor);
            if (colorConverter == null) return;

            var lineColor = (Color)colorConverter;
            // The loaded sender is passed as a Chart, so the handler only has an effect when it is
            // attached to a Chart element.
            FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(sender as Chart, lineColor);
        }
    }
}
