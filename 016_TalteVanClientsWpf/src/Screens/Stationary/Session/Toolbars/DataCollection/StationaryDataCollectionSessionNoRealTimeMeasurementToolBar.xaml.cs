/*
 * Toolbar for a stationary data-collection session without real-time measurement. Its buttons ask
 * the main window to add left-bank, right-bank, end-edge or ordinary stations. Finishing
 * collection first asks for confirmation and then finalizes the session files. Clearing the main
 * view model's DataSession ends the session in the user interface.
 */
using System;
using System.Linq;
using System.Windows;
using TalteVan.AppLogic.DataCollection;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.Main;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Localization;
using MessageBoxResult = TalteVan.Clients.Wpf.Controls.MessageBox.MessageBoxResult;

namespace TalteVan.Clients.Wpf.Screens.Stationary.Session.ToolBars.DataCollection
{ 
    public partial class StationaryDataCollectionSessionNoRealTimeMeasurementToolBar
    : UserControlBase<StationaryDataSessionModel>
    { 
        public StationaryDataCollectionSessionNoRealTimeMeasurementToolBar()
        { 
            InitializeComponent(); 
        } 
 
        private void DiscardDataCollectionInternal()
        { 
            DataCollectionSessionFilesManager.DiscardDataCollectionSession(); 
            WpfContext.MainWindow.ViewModel.DataSession = null; 
        } 
 
        private void StationaryAddStartEdgeLeftBank(object sender, RoutedEventArgs e)
        { 
            WpfContext.MainWindow.StationaryAddStation(StationType.LeftBank); 
        } 
 
        private void StationaryAddStartEdgeRightBank(object sender, RoutedEventArgs e)
        { 
            WpfContext.MainWindow.StationaryAddStation(StationType.RightBank); 
        } 
 
        private void StationaryAddEndEdge(object sender, RoutedEventArgs e)
        { 
            // The end edge is put on the bank opposite the first station's bank; with no stations
            // it defaults to the right bank.
            WpfContext.MainWindow.StationaryAddStation(ViewModel.Stations.FirstOrDefault()?.Station.StationType.GetOtherBank() ?? StationType.RightBank); 
        } 
 
        private void StationaryAddStation(object sender, RoutedEventArgs e)
        { 
            WpfContext.MainWindow.StationaryAddStation(); 
        }
        
        private async void FinishDataCollection(object sender, RoutedEventArgs e)
        { 
            // This awaited message box lets the handler stay async; it is async void because it is
            // an event handler.
            var result = await MessageBoxEx.ShowAsync(
                WpfContext.MainWindow,
                Lang.Session_ConfirmMessage_AllDataMeasured, 
                Lang.Common_Warning,
                buttons: MessageBoxEx.YesNoButtons
            ); 

            // Only a reply whose button text equals the localized Yes finishes collection; any
            // other reply does nothing.
            if (result.ButtonText == Lang.Common_Yes) 

                try
                    { 
                        DataCollectionSessionFilesManager.FinishNoRealtimeSessionDataCollection(); 
                        // The session is cleared only after finishing succeeds; if finishing
                        // throws, this line is skipped and the session stays open.
                        WpfContext.MainWindow.ViewModel.DataSession = null; 
                    } 

            catch (Exception ex)
                { 

            // Shows the failure with the exception message appended to the localized error text.
            await MessageBoxEx.ShowAsync(
                WpfContext.MainWindow,
                Lang.DataSession_FinishError + $"{ex.Message}",
                Lang.Error_DataSessionFileAction, 
                icon: MessageBoxIcon.Error
            );
                } 
        }
    }
}
