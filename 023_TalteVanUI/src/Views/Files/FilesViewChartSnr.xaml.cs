/*
 * Gives the SNR summary chart its configured line colour when the chart loads. The Loaded handler
 * finds the SNR entry in the tab view model's chart settings by its localized name and turns the
 * entry's colour text into a Color. The chart and colour then go to the shared SetChartColor
 * helper.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.DataVisualization.Charting;
using System.Windows.Media;
using TalteVan.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// Interaction logic for FilesViewChartSnr.xaml
    /// </summary>
    public partial class FilesViewChartSnr : UserControlBase<FilesViewTabModel>
    {
        /// <summary>
        /// constructor, to initialize resource
        /// </summary>
        public FilesViewChartSnr()
        {
            InitializeComponent();
        }

        /// <summary>
        /// set the snr chart line color to FilesViewModel value
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SnrSummaryChart_OnLoaded(object sender, RoutedEventArgs e)
        {
            // Without a view model there are no settings to read, so the chart keeps its current
            // colour.
            if (this.ViewModel == null)
                return;
            if (this.ViewModel.TimeSeriesChartSettings == null)
                return;
            // Compared against the localized SNR label, so the stored name must be in the same
            // language.
            var data = this.ViewModel.TimeSeriesChartSettings.FirstOrDefault(t => t.MeasurementName == Lang.PC_OpenFile_FileTab_StationTable_Snr);
            if (data == null)
                return;
            var converter = ColorConverter.ConvertFromString(data.LineColor);
            if (converter == null)
                return;
            var color = (Color) converter;
            FilesViewTimeSeriesChartSettings.SetChartColor(sender as Chart, color);
        }
        
    }
}
