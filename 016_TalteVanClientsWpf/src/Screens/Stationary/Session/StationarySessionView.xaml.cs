/*
 * Lets the stationary session screen edit one section of the session's stationary setup. An edit
 * can start from the report view's change-section event or from one of the toolbox buttons. Every
 * route ends in the static HandleGlobalReportViewOnChangeSection, which opens the section editor
 * for the window hosting this control. If the editor returns a result, its setup is written back
 * to the view model.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.Stationary.DataEditing;
using TalteVan.AppLogic.DataCollection;
using TalteVan.AppLogic.Screens;
using TalteVan.AppLogic.Screens.Shared;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Localization;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Screens.HardwareUtilities;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.HardwareDriver;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.Reports;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;

namespace TalteVan.Clients.Wpf.Screens.Stationary.Session
{
  public partial class StationarySessionView : UserControlBase<StationaryDataSessionModel>
  {
    public StationarySessionView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Unpacks the report view's event: the key's SectionId picks the section, and the value is the
    /// action label passed to the editor.
    /// </summary>
    private async void ReportViewOnChangeSectionClicked(object sender, KeyValuePair<Section, string> e)
    {
      await ReportViewOnChangeSectionClicked(e.Key.SectionId, e.Value);
    }

    private async Task ReportViewOnChangeSectionClicked(string sectionId, string actionLabel)
    {
      // Window.GetWindow(this) finds the window that contains this control. It is passed on as the
      // window for the section editor.
      await HandleGlobalReportViewOnChangeSection(Window.GetWindow(this), ViewModel, sectionId, actionLabel);
    }

    /// <summary>
    /// Shared entry point for all session section edits, which is why it is static and takes the
    /// window and session explicitly. The edited setup replaces the session's; a cancelled edit
    /// changes nothing.
    /// </summary>
    public static async Task HandleGlobalReportViewOnChangeSection(Window window,
                                                                   StationaryDataSessionModel stationaryDataSession,
                                                                   string sectionId, string actionLabel)
    {
      // The editor receives the session's current setup and returns a new setup, so the session
      // property is reassigned rather than edited in place.
      var result = await StationaryDataEditingUtilities.EditStationarySetupSection(window, stationaryDataSession.StationarySetup, sectionId, actionLabel);
      if (result != null)
        stationaryDataSession.StationarySetup = result.StationarySetup;
    }

    private async void ToolboxSiteInformation(object sender, RoutedEventArgs e)
    {
      // The toolbox handlers pass fixed section ids in the same form as Section.SectionId, always
      // with the common Edit label, so they share the same editing path as the report view.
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
