/*
 * Builds one chart view: a measurement combo box docked on top, over a ChartPlotter whose stock
 * mouse navigation is replaced by CustomChartsMouseNavigation. The combo box lists the data
 * context's AvailableGraphs and binds two-way to GraphInfo. Whenever the data context changes, the
 * plotter is handed to the current ChartElementModel through SetChart. A selecting drag ends in a
 * dialog, and its answer marks the samples in the area as discarded or restores them through the
 * model's CtdFileManager.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Microsoft.Research.DynamicDataDisplay;
using Talrarel.Ctd.Dialogs.DeleteOrUndeleteSelectedSamples;
using Talrarel.Ctd.UserControls.ChartPlotterNavigation;

namespace Talrarel.Ctd.UserControls.Charts
{
    /// <summary>
    /// One chart: the measurement picker above a plotter. Selecting samples (Ctrl+drag) offers to
    /// delete or undelete them.
    /// </summary>
    public sealed class ChartElement : DockPanel
    {
        private readonly ChartPlotter _chart = new ChartPlotter();

        public ChartElement()
        {
            var graphPicker = new ComboBox { DisplayMemberPath = "Key" };
            graphPicker.SetBinding(ItemsControl.ItemsSourceProperty, "AvailableGraphs");
            graphPicker.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, new Binding("GraphInfo") { Mode = BindingMode.TwoWay });
            SetDock(graphPicker, Dock.Top);
            Children.Add(graphPicker);
            Children.Add(_chart);
            // The font size follows the data context's ChartFontSize.
            _chart.SetBinding(System.Windows.Controls.Control.FontSizeProperty, "ChartFontSize");

            // ToList copies the matches first, because removing from Children while enumerating it
            // would throw.
            foreach (var navigation in _chart.Children.OfType<Microsoft.Research.DynamicDataDisplay.Navigation.MouseNavigation>().ToList())
                _chart.Children.Remove(navigation);
            var customNavigation = new CustomChartsMouseNavigation();
            customNavigation.SelectionApplied += ChartSelectionApplied;
            _chart.Children.Add(customNavigation);

            DataContextChanged += (sender, e) =>
                {
                    // The old model is detached with SetChart(null) before the new model receives
                    // the plotter, so only the current model keeps it.
                    var oldModel = e.OldValue as ChartElementModel;
                    if (oldModel != null)
                        oldModel.SetChart(null);
                    var newModel = e.NewValue as ChartElementModel;
                    if (newModel != null)
                        newModel.SetChart(_chart);
                };
        }

        private void ChartSelectionApplied(object sender, SelectionAppliedEventArgs e)
        {
            var model = DataContext as ChartElementModel;
            // Clicks are ignored; only a selection drag over samples leads to the dialog.
            if (model == null || e.IsClickSelect)
                return;
            // Each entry pairs a file (Key, whose Id is used below) with its samples inside the
            // selected area. An empty result shows no dialog.
            var filesAndSamples = model.FindFilesAndSamplesInArea(e.SelectedArea);
            if (filesAndSamples.Count == 0)
                return;
            var dialog = new DeleteOrUndeleteSelectedSamplesDialog { Owner = Window.GetWindow(this) };
            // ShowDialog returns a nullable bool, so closing the dialog without accepting it
            // leaves every sample unchanged.
            if (dialog.ShowDialog() != true)
                return;
            // One update per file, with IsDelete choosing between marking the samples discarded
            // and restoring them.
            foreach (var fileAndSamples in filesAndSamples)
                model.CtdFileManager.UpdateFileSamplesDiscarded(fileAndSamples.Key.Id, fileAndSamples.Value, dialog.IsDelete);
        }
    }
}
