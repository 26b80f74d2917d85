using System.Windows.Controls.DataVisualization.Charting;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Files
{
    /// <summary>
    /// The depth chart of the summary and station tabs, drawn again from the edited stations
    /// whenever the tab asks.
    /// </summary>
    public partial class FilesViewChartDepth : UserControlBase<FilesViewTabModel>
    {
        public FilesViewChartDepth()
        {
            InitializeComponent();
        }

        public void UpdataDepthChart()
        {
            DepthChart.Series.Clear();
            if (ViewModel == null || ViewModel.DepthVsLocation == null)
                return;
            DepthChart.Series.Add(new LineSeries
            {
                ItemsSource = ViewModel.DepthVsLocation,
                IndependentValuePath = "Key",
                DependentValuePath = "Value"
            });
        }
    }
}
