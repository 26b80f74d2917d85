/*
 * Code-behind for the beam-check dialog. It swaps in the custom beam-check layer on the chart and,
 * whenever the view model reports a Data change, copies the data's frame into each custom graph's
 * content bounds and schedules a redraw. It also formats axis ticks, trims the chart's context
 * menu and handles the automated-check buttons. ScheduleRefreshChart only affects ICustomGraph
 * children, so nothing is drawn until RecreateLayers has added the graph.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Research.DynamicDataDisplay;
using Microsoft.Research.DynamicDataDisplay.Charts.Axes;
using TalteVan.Localization;
using TalteVan.UI.Controls.D3Charting;
using TalteVan.UI.Controls.SmartDialog;
using TalteVan.Units;
using TalteVan.UI.Views.LabAdv.Data;
using TalteVan.UI.Views.LabAdv.DocumentView;
using TalteVan.Framework.Data;
using TalteVan.Globals;

namespace TalteVan.UI.Views.LabAdv.BeamCheck
{
    public partial class LabAdvBeamCheckDialog
    {
        private readonly LabAdvConfiguration _configuration;

        private void ScheduleRefreshChart()
        {
            // Nothing is done until the chart exists.
            if (_chart == null)
                return;

            foreach (ICustomGraph graph in _chart.Children.OfType<ICustomGraph>())
            {
                // The frame is applied only when its left and bottom are above -100 and its width
                // and height are below 1,000,000. Otherwise the graph keeps its previous bounds
                // and is not refreshed for this change.
                if (ViewModel.Data.Frame.Left > -100 && ViewModel.Data.Frame.Bottom > -100 && ViewModel.Data.Frame.Width < 1000000 && ViewModel.Data.Frame.Height < 1000000)
                {
                    ((CustomGraphBase)graph).SetValue(Viewport2D.ContentBoundsProperty, new DataRect(ViewModel.Data.Frame));
                    graph.ScheduleRefreshGraph();
                }
            }
        }

        private static string TickFormatter(LabelTickInfo<double> info)
        {
            // Ticks use the display decimals of distance measurements and the current culture.
            return info.Tick.ToString(StringFormats.GetDoubleFormat(Measurements.Distance.DisplayDecimals), CultureInfo.CurrentCulture);
        }

        private void RecreateLayers()
        {
            // ToList takes a snapshot so that the children collection is not changed while it is
            // being enumerated.
            foreach (ICustomGraph graph in _chart.Children.OfType<ICustomGraph>().ToList())
                _chart.Children.Remove((IPlotterElement)graph);

            _chart.Children.Add(new BeamCheckGraph(ViewModel));
        }

        private void RemoveExtraChartMenuItems(object sender, RoutedEventArgs e)
        {
            // Only the first static menu item is kept.
            while (_chart.DefaultContextMenu.StaticMenuItems.Count > 1)
                _chart.DefaultContextMenu.StaticMenuItems.RemoveAt(_chart.DefaultContextMenu.StaticMenuItems.Count - 1);
        }

        private void ViewModelOnPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // Only changes accepted by the helper for the name "Data" trigger a chart refresh.
            if (GlobalUtilities.StringIsNullEmptyOrValue(args.PropertyName, "Data"))
                ScheduleRefreshChart();
        }

        private void AutomatedBeamCheckStart(object sender, RoutedEventArgs e)
        {
            // Setting IsRecording makes the model choose a new log file name, and samples from
            // then on are collected toward the automated target. Clearing the message removes the
            // instructions text.
            ViewModel.IsRecording = true;
            ViewModel.AutomatedBeamCheckStatus.Message = null;
        }

        private void AutomatedBeamCheckContinueWithDataCollection(object sender, RoutedEventArgs e)
        {
            // Closes this dialog and its owner window, then opens the LabAdv content view. A
            // failure is shown against the main window.
            Close();
            Window.GetWindow(this).Owner.Close();

            try
            {
                // The new content view is built from the same configuration that this dialog was
                // given.
                AppContext.MainWindow.ViewModel.OpenContentView(new LabAdvViewModel(_configuration));
            }
            catch (Exception ex)
            {
                TalteVan.UI.Controls.MessageBox.MessageBoxEx.Show(AppContext.MainWindow, ex.Message, Lang.SS_Common_Error, TalteVan.UI.Controls.MessageBox.MessageBoxIcon.Error);
            }
        }
    }
}
