/*
 * Hosts the beam check chart. When a view model arrives as data context, it builds a graph for the
 * chosen x axis and rebuilds it whenever the x axis changes. A change of beam data only makes the
 * existing graph schedule a refresh. Closing the view disposes the view model, which stops the
 * beam check and writes out any recording in progress.
 */
using System;
using System.Windows;
using Talrarel.Framework.Ioc;

namespace Talrarel.UI.Views.BeamCheck
{
    /// <summary>
    /// Interaction logic for BeamCheckView.xaml: the beam profile chart of the beam check.
    /// </summary>
    public sealed partial class BeamCheckView : ViewControlBase<BeamCheckViewModel>
    {
        private BeamCheckGraph _graph;

        public BeamCheckView()
        {
            InitializeComponent();
            // The combo boxes list every member of the two enums, so a new member appears in the
            // choices without changes here.
            _xAxisComboBox.ItemsSource = Enum.GetValues(typeof(BeamCheckXAxis));
            _averagingComboBox.ItemsSource = Enum.GetValues(typeof(Averaging));
            DataContextChanged += (sender, e) =>
            {
                if (ViewModel == null)
                {
                    return;
                }

                ReplaceGraph();
                ViewModel.PropertyChanged += (s, args) =>
                {
                    switch (args.PropertyName)
                    {
                        case "XAxis":
                            ReplaceGraph();
                            break;
                        // New data reuses the current graph. Only an x axis change builds a new
                        // one.
                        case "BeamData":
                            if (_graph != null)
                            {
                                _graph.ScheduleRefreshGraph();
                            }
                            break;
                    }
                };
            };
        }

        public override bool TryCloseView()
        {
            ViewModel.Dispose();
            return base.TryCloseView();
        }

        /// <summary>
        /// A new graph takes the x range of the current data and the chosen x axis.
        /// </summary>
        private void ReplaceGraph()
        {
            // The old graph is taken off the chart and disposed before the new one is added, so
            // the chart holds a single graph.
            if (_graph != null)
            {
                _chart.Children.Remove(_graph);
                _graph.Dispose();
            }

            _graph = new BeamCheckGraph(ViewModel, ViewModel.XAxis);
            _chart.Children.Add(_graph);
            // Refits the chart so its view matches the range of the new graph.
            _chart.FitToView();
        }
    }
}
