/*
 * Colours the pitch chart of the selected point when it loads. It looks up the time-series chart
 * setting whose measurement name equals the localized pitch title, parses that setting's LineColor
 * string as a WPF colour, and passes the colour to the shared helper that colours the sample and
 * running-average lines.
 */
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
    /// The selected point's pitch chart; its line colour comes from the chart settings, as the
    /// roll chart's does.
    /// </summary>
    public partial class FilesViewChartPointPitch : UserControlBase<FilesViewTabModel>
    {
        public FilesViewChartPointPitch()
        {
            InitializeComponent();
        }

        private void PointPitchChart_OnLoaded(object sender, RoutedEventArgs e)
        {
            // If the view model, its settings list, a matching setting or a parsed colour is
            // missing, the chart keeps its default colours.
            if (ViewModel == null) return;
            if (ViewModel.TimeSeriesChartSettings == null) return;

            var settings = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointPitch_Title) as FilesViewTimeSeriesChartSettings;
            if (settings == null) return;

            // ConvertFromString returns null for a null string, and a string it can't parse throws
            // instead of returning null.
            var colorConverter = ColorConverter.ConvertFromString(settings.LineColor);
            if (colorConverter == null) return;

            var lineColor = (Color)colorConverter;
            // Because of the as cast, sender is null when the handler is raised by something that
            // is not a Chart.
            FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(sender as Chart, lineColor);
        }
    }
}
