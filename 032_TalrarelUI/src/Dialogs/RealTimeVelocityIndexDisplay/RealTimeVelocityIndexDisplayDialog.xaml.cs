/*
 * Hosts the velocity indexing view model. When the window loads, an instrument that is already
 * indexing is followed. Start checks the three settings and then starts indexing. The window
 * closes when the model raises Finished, and indexing is stopped while it closes. Every instrument
 * call goes through Run, so common exceptions are reported against this window instead of escaping
 * the event handler. The status handlers keep pending window events flowing during long operations
 * and never ask for an abort.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Dialogs.RealTimeVelocityIndexDisplay
{
    /// <summary>
    /// Interaction logic for RealTimeVelocityIndexDisplayDialog.xaml. An instrument that is already
    /// indexing is followed at once; otherwise indexing starts with Start. Closing while indexing
    /// stops it and restores the instrument's original settings.
    /// </summary>
    public sealed partial class RealTimeVelocityIndexDisplayDialog : MvvmWindow<RealTimeVelocityIndexDisplayDialogModel>
    {
        public RealTimeVelocityIndexDisplayDialog(IResolver resolver)
        {
            InitializeComponent();
            ViewModel = new RealTimeVelocityIndexDisplayDialogModel(resolver);
            ViewModel.Finished += (sender, e) => Close();
            Loaded += (sender, e) =>
            {
                // For an instrument already indexing, StartIndexing leaves its configuration
                // untouched and only sets up the countdown and the periodic reads.
                if (ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.IsIndexing)
                {
                    Run(() => ViewModel.StartIndexing(NewStatusHandler()));
                }
            };
            Closing += WindowClosing;
        }

        private void StartButtonClick(object sender, RoutedEventArgs e)
        {
            // All three values must pass their range checks before anything is written to the
            // instrument.
            if (!ViewModel.IndexSampleDuration.IsValid || !ViewModel.IndexSampleInterval.IsValid || !ViewModel.IndexTimeSpan.IsValid)
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            Run(() =>
            {
                if (!ViewModel.StartIndexing(NewStatusHandler()))
                {
                    MessageBox.Show(this, Lang.VelocityIndexingDisplay_VelocityIndexingDidNotStart, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
            });
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void WindowClosing(object sender, CancelEventArgs e)
        {
            // Either flag triggers the stop. The model's flag covers indexing started or followed
            // here, and the device flag covers indexing that is still set on the instrument.
            // Closing is never cancelled, and Dispose stops the model's timer in every case.
            if (ViewModel.IsIndexing || ViewModel.AppContext.Connection.DeviceInfo.DeviceConfiguration.IsIndexing)
            {
                Run(() => ViewModel.StopIndexing(NewStatusHandler()));
            }
            ViewModel.Dispose();
        }

        private OperationStatusHandler NewStatusHandler()
        {
            return new OperationStatusHandler((handler, reportType) =>
            {
                // Processing pending events keeps the window painting during the operation.
                // Returning false means the operation is never aborted.
                UiUtilities.DoEvents();
                return false;
            });
        }

        private void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception exception)
            {
                // Exceptions the common handler does not take are rethrown with the original stack
                // trace kept.
                if (!GlobalUtilities.HandleCommonExceptionTypes(this, exception))
                {
                    throw;
                }
            }
        }
    }
}
