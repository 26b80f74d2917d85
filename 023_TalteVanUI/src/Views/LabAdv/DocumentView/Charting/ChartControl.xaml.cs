using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using TalteVan.Globals;
using TalteVan.Globals.Tools;
using TalteVan.UI.Controls.D3Charting;
using TalteVan.UI.Mvvm;
using static TalteVan.Units.Measurements;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace TalteVan.UI.Views.LabAdv.DocumentView.Charting
{
    /// <summary>
    /// Interaction logic for ChartControl.xaml
    /// </summary>
    public partial class ChartControl : UserControlBase<ChartControlModel>
    {
        public ChartControl()
        {
            InitializeComponent();

            // Remove the copy image and print option on the menu because it doesn't work
            _chart.Loaded += (s, e) =>
            {
                // Runs when the chart loads and trims from the end, so only the first static item
                // remains; with one item or none, nothing is removed.
                while (_chart.DefaultContextMenu.StaticMenuItems.Count > 1)
                    _chart.DefaultContextMenu.StaticMenuItems.RemoveAt(_chart.DefaultContextMenu.StaticMenuItems.Count - 1);
            };


            DataContextChanged += OnViewModelChanged;
        }

        private static string TickFormatter(LabelTickInfo<double> info)
        {
            return info.Tick.ToString(StringFormats.GetDoubleFormat(Distance.DisplayDecimals), CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Only ICustomGraph children are replaced, so the plotter's other children stay. ToList
        /// copies them first, since removing from Children while enumerating it would break the
        /// loop.
        /// </summary>
        private void RecreateLayers()
        {
            foreach (var graph in _chart.Children.OfType<ICustomGraph>().ToList())
                _chart.Children.Remove(graph);

            _chart.Children.Add(new ChartGraph(_chart));
        }

        private async void OnViewModelChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Any property change on the model refreshes every graph; a null model gets no
            // handler.
            if (ViewModel != null)
                ViewModel.PropertyChanged += (s, e) => this.ScheduleRefreshChart();
        }

        private void ScheduleRefreshChart()
        {
            if (this._chart != null)
            {
                foreach (var graph in this._chart.Children.OfType<ICustomGraph>())
                    graph.ScheduleRefreshGraph();
            }
        }
    }
}
