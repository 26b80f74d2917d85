/*
 * Keeps a status panel in step with the selected sample of a moving-boat ADCP measurement model.
 * As in the sidebar table, the PropertyChanged subscription follows the DataContext and a stale
 * sender unsubscribes itself. Changes to IsRunning, DisplayData, a valid SelectedSampleIndex or
 * IsInternalBleConnectionUsed call UpdateStatus. That method hands the selected sample, with the
 * session's raw data format and run state, to DisplayData.StatusWindow.
 */
using System.ComponentModel;
using System.Windows;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Clients.Wpf.Controls;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.StatusWindow
{
    /// <summary>
    /// Interaction logic for StatusWindow.xaml
    /// </summary>
    public partial class StatusWindow : UserControlBase<MovingBoatAdcpMeasurementModel>
    {
        public StatusWindow()
        {
            InitializeComponent();

            // Swapping the subscription from the old model to the new one means only the current
            // model triggers refreshes; the status is then redrawn once for the new model.
            DataContextChanged += (sender, args) =>
            {
                var oldModel = args.OldValue as MovingBoatAdcpMeasurementModel;
                if (oldModel != null)
                {
                    oldModel.PropertyChanged -= ViewModelPropertyChanged;
                }
                var newModel = args.NewValue as MovingBoatAdcpMeasurementModel;
                if (newModel != null)
                {
                    newModel.PropertyChanged += ViewModelPropertyChanged;
                }
                UpdateStatus();
            };
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Events from a model that is no longer the DataContext detach the handler instead of
            // updating the panel.
            if (sender != ViewModel)
            {
                var model = (INotifyPropertyChanged) sender;
                model.PropertyChanged -= ViewModelPropertyChanged;
                return;
            }

            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "IsRunning"))
            {
                UpdateStatus();
            }

            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "DisplayData"))
            {
                UpdateStatus();
            }

            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "SelectedSampleIndex"))
            {
                // Unlike the sidebar, -1 is filtered here too; UpdateStatus would return early for
                // it anyway.
                if (ViewModel.SelectedSampleIndex >= 0
                    && ViewModel.SelectedSampleIndex < ViewModel.Samples.Count)
                {
                    UpdateStatus();
                }
            }

            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "IsInternalBleConnectionUsed"))
            {
                UpdateStatus();
            }

        }

        private void UpdateStatus()
        {
            if (ViewModel?.Samples == null)
            {
                return;
            }
            // A SelectedSampleIndex of -1 means no sample is selected. Indexing Samples with it,
            // or with an index past the end of Samples, would throw.
            if (ViewModel.SelectedSampleIndex < 0
                || ViewModel.SelectedSampleIndex >= ViewModel.Samples.Count)
            {
                return;
            }

            var rawDataFormat = ViewModel.AdcpSessionInfo.RawDataFormat;
            // Nothing is drawn when DisplayData is null; otherwise the status window gets the
            // selected sample together with the raw data format and the real-time, running and
            // internal BLE connection flags.
            ViewModel?.DisplayData?.StatusWindow.UpdateStatus(ViewModel.Samples[ViewModel.SelectedSampleIndex],
                                                              rawDataFormat,
                                                              ViewModel.IsRealTime,
                                                              ViewModel.IsRunning,
                                                              ViewModel.IsInternalBleConnectionUsed);
        }


    }
}
