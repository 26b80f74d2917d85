/*
 * Recolors the sound speed chart's sample and running-average lines when the chart loads. The
 * handler needs a view model with chart settings and an entry named by the localized sound speed
 * chart title. It converts that entry's LineColor text to a Color and applies it through the
 * shared helper.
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
    /// Interaction logic for FilesViewChartPointSoundSpeeds.xaml
    /// </summary>
    public partial class FilesViewChartPointSoundSpeeds : UserControlBase<FilesViewTabModel>
    {
        public FilesViewChartPointSoundSpeeds()
        {
            InitializeComponent();
        }

        private void PointSoundSpeedsChart_OnLoaded(object sender, RoutedEventArgs e)
        {
            if (ViewModel == null) return;
            if (ViewModel.TimeSeriesChartSettings == null) return;

            var settings = ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationPointSoundSpeedChart_Title) as FilesViewTimeSeriesChartSettings;
            if (settings == null) return;

            var colorConverter = ColorConverter.ConvertFromString(settings.LineColor);
            if (colorConverter == null) return;

            // The converter returns a boxed object, so it must be unboxed to Color before it can
            // be passed to the helper.
            var lineColor = (Color)colorConverter;
            FilesViewTimeSeriesChartSettings.SetSampleAndRunningAverageLineColors(sender as Chart, lineColor);
        }
    }
}
