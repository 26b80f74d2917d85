/*
 * Handles toolbar actions for a stationary data collection session: discarding the whole session
 * or deleting the selected measurement. Discarding asks for confirmation only when the session
 * already holds stations, then removes the session's files and detaches the session from the main
 * window. Deleting a measurement is handed to the main window.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.AppLogic;
using TalteVan.AppLogic.DataCollection;
using TalteVan.AppLogic.Screens;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.AppLogic.Screens.Stationary.TaglineAzimuth;
using TalteVan.Localization;
using TalteVan.Clients.Wpf.Screens.Stationary.TaglineAzimuth;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver.Connection;

namespace TalteVan.Clients.Wpf.Screens.Stationary.Session.Toolbars.DataCollection
{
  public partial class StationaryDataCollectionSessionToolBar : UserControlBase<StationaryDataSessionModel>
  {
    public StationaryDataCollectionSessionToolBar()
    {
      InitializeComponent();
    }

    private async void DiscardDataCollection(object sender, RoutedEventArgs e)
    {
      // Short-circuits so that an empty session is discarded without a prompt. The answer is
      // matched by button text, so any result other than Continue, including Cancel, aborts.
      if (ViewModel.Stations.Any() && (await MessageBoxEx.ShowAsync(Window.GetWindow(this),
                                                 Lang.Common_AllDataWillBeLost,
                                                 Lang.Common_Warning,
                                                 buttons: MessageBoxEx.ContinueCancelButtons,
                                                 icon: MessageBoxIcon.Warning)).ButtonText != Lang.Common_Continue)
      {
        return;
      }

      DiscardDataCollectionInternal();
    }

    private void DiscardDataCollectionInternal()
    {
      // The session's files are discarded first. Then DataSession on the main window's view model
      // is set to null.
      DataCollectionSessionFilesManager.DiscardDataCollectionSession();
      WpfContext.MainWindow.ViewModel.DataSession = null;
    }

    private void DeleteSelectedMeasurement(object sender, RoutedEventArgs e)
    {
      WpfContext.MainWindow.StationaryDeleteStation();
    }
  }
}
