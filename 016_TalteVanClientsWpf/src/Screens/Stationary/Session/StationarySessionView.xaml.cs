using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.Stationary.DataEditing;
using TalteVan.Clients.Wpf.Screens.SystemTest;
using TalteVan.AppLogic.CoreProcess;
using TalteVan.AppLogic.DataCollection;
using TalteVan.AppLogic.HardwareManagement;
using TalteVan.AppLogic.Screens;
using TalteVan.AppLogic.Screens.Shared;
using TalteVan.AppLogic.Screens.Shared.Engineering;
using TalteVan.AppLogic.Screens.Shared.Navigation;
using TalteVan.AppLogic.Screens.Shared.Validation;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.AppLogic.Screens.Stationary.Navigation;
using TalteVan.Localization;
using TalteVan.Clients.Wpf.Controls.CenteredForm;
using TalteVan.Clients.Wpf.Controls.HelpView;
using TalteVan.Clients.Wpf.Controls.InputForm;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.VirtualListView;
using TalteVan.Clients.Wpf.Screens.HardwareUtilities;
using TalteVan.Clients.Wpf.Screens.Main.MainMenu.Dialogs;
using TalteVan.Clients.Wpf.Screens.Stationary.Help;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.Diagnostics;
using TalteVan.Framework.HardwareDriver;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Responses;
using TalteVan.Framework.HardwareDriver.Sensors;
using TalteVan.Framework.HardwareDriver.StationarySetup;
using TalteVan.Framework.Reports;
using TalteVan.Framework.UI.InputFields.BoolSelection;
using TalteVan.Framework.UI.InputFields.Primitives;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.InputFields.Validation;
using TalteVan.Framework.Units;
using TalteVan.Globals.UI;

namespace TalteVan.Clients.Wpf.Screens.Stationary.Session
{
  public partial class StationarySessionView : UserControlBase<StationaryDataSessionModel>
  {
    public StationarySessionView()
    {
      InitializeComponent();
    }

    private async void ReportViewOnChangeSectionClicked(object sender, KeyValuePair<Section, string> e)
    {
      await ReportViewOnChangeSectionClicked(e.Key.SectionId, e.Value);
    }

    private async Task ReportViewOnChangeSectionClicked(string sectionId, string actionLabel)
    {
      await HandleGlobalReportViewOnChangeSection(Window.GetWindow(this), ViewModel, sectionId, actionLabel);
    }

    /// <summary>
    /// Shared entry point for all session section edits, which is why it is static and takes the
    /// window and session explicitly. No section is edited unless a connection can be obtained.
    /// Otherwise the no-connection page is added only if the user answers OK.
    /// </summary>
    public static async Task HandleGlobalReportViewOnChangeSection(Window window,
                                                                   StationaryDataSessionModel stationaryDataSession,
                                                                   string sectionId, string actionLabel)
    {
      var process = stationaryDataSession.Process;
      var c4ConnectionHolder = HardwareManager.ObtainC4Connection(process, HardwareController.Stationary);
      if (c4ConnectionHolder == null)
      {
        if ((await MessageBoxEx.ShowAsync(window, Lang.Common_CannotConnectToSeamate, Lang.Common_Warning,
                                  icon: MessageBoxIcon.Warning)).ButtonText == Lang.Common_Ok)
        {
          var screenModel = new NoConnectionEstablishedUserInputScreenModel(process);
          NavigationManager.AddPageToJourney(screenModel, true);
        }
      }
      else if (sectionId == "SiteInformation")
      {
        var dialog = new SiteInformationDialog(stationaryDataSession.Settings) { Owner = window };
        dialog.ShowDialog();
      }
      else if (sectionId == "SystemConfiguration")
      {
        // A system test is required only before the first station is recorded. The editing dialog
        // receives the inverse of this flag.
        bool isSystemTestNeeded = stationaryDataSession.Stations.Count == 0;
        SystemConfigurationScreenModel systemConfiguration = await StationaryDataEditingUtilities.ShowSystemConfigurationEditingDialog(window, stationaryDataSession.Process, c4ConnectionHolder.Id, stationaryDataSession.Settings,
                                                                                                                                       actionLabel, isSystemTestNeeded == false);
        if (systemConfiguration != null)
        {
          if (isSystemTestNeeded)
          {
            // The connection is released before the test, and the test dialog is given the
            // connection settings instead of the holder.
            HardwareManager.DisconnectC4Connection(process, c4ConnectionHolder.Id);

            RunSystemTestDialog dialog = new RunSystemTestDialog(process,
                                                                 stationaryDataSession.Settings.C4ConnSettings,
                                                                 systemConfiguration,
                                                                 window);
            bool? dialogResult = dialog.ShowDialog();
            // A test that is cancelled or not passed returns here, so the edited configuration is
            // never applied.
            if (dialogResult != true)
            {
              return;
            }

            // Failing to reload earlier stations only shows a warning; the settings are still
            // applied below.
            if (stationaryDataSession.AddPreviouslyRecordedStations(false) == false)
            {
              MessageBox.Show(Lang.Wpf_Session_StationaryDataCollection_UnableToAcquireOldData,
                              Lang.Common_Warning, MessageBoxButton.OK, MessageBoxImage.Warning);
            }
          }

          // Settings are applied before the connection is released. On the system-test path this
          // releases the same id a second time.
          stationaryDataSession.UpdateSettings(systemConfiguration);
          HardwareManager.DisconnectC4Connection(process, c4ConnectionHolder.Id);
        }
      }
      else if (sectionId == "QualityConfiguration")
      {
        // Runs only when a connection was obtained above, even though only settings are passed to
        // it.
        StationaryDataEditingUtilities.ShowQualityConfigurationEditingDialog(window, process,
          stationaryDataSession.Settings, actionLabel);
      }
    }

    /// <summary>
    /// Toolbar buttons go through the same section handler, using the Edit label.
    /// </summary>
    private async void ToolboxSiteInformation(object sender, RoutedEventArgs e)
    {
      await ReportViewOnChangeSectionClicked("SiteInformation", Lang.Common_Edit);
    }

    private async void ToolboxSystemConfiguration(object sender, RoutedEventArgs e)
    {
      await ReportViewOnChangeSectionClicked("SystemConfiguration", Lang.Common_Edit);
    }

    private async void ToolboxQualityConfiguration(object sender, RoutedEventArgs e)
    {
      await ReportViewOnChangeSectionClicked("QualityConfiguration", Lang.Common_Edit);
    }
  }
}
