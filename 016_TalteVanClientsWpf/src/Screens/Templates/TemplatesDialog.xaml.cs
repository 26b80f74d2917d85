/*
 * Provides a dialog for managing the site templates of one data collection process: importing
 * template files, deleting the selection, opening the template folder, and editing sections of the
 * selected template. The dialog works through TemplatesScreenModelEx in TemplateEditing mode. Each
 * save goes through SaveTemplateChanges, which creates or overwrites the named template and then
 * selects it. Section editing branches on the type of the active template, moving boat
 * TransectSetup or StationarySetup. Import checks all chosen files before saving any of them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens;
using TalteVan.AppLogic.Screens.Shared.Templates;
using TalteVan.Localization;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing;
using TalteVan.Clients.Wpf.Screens.Stationary.DataEditing;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Framework.Reports;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;


namespace TalteVan.Clients.Wpf.Screens.Templates
{
  public partial class TemplatesDialog : SmartDialogWithModel<TemplatesScreenModelEx>
  {
    public TemplatesDialog(DataCollectionProcess process)
    {
      InitializeComponent();

      // A custom icon is set only for these two processes; any other process keeps the default.
      // The pack URI is built from the enum name, so Stationary resolves to
      // Assets/ToolBar/Stationary.png.
      if (process == DataCollectionProcess.MovingBoat || process == DataCollectionProcess.Stationary)
      {
        Icon = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,,/"
           + "TalteVan.RSQ;component/Assets/ToolBar/" + process + ".png"));
      }

      ViewModel = new TemplatesScreenModelEx(process, TemplatesScreensOperationMode.TemplateEditing);
    }

    private async void Import(object sender, RoutedEventArgs e)
    {
      // The filter shows the translated process name with the site template label, and its pattern
      // is "*" followed by the process's template extension.
      var ofd = new OpenFileDialog
      {
        Filter = ViewModel.Process.Translate() + " " + Lang.Common_SiteTemplate + "|*" + ViewModel.Process.GetSiteTemplateFileExtension(),
        Multiselect = true,
        CheckFileExists = true,
        CheckPathExists = true
      };

      // Cancelling the file dialog returns false and ends the import with nothing changed.
      if (ofd.ShowDialog(this) == false)
      {
        return;
      }

      // The file name without extension becomes the template name for clash checks and saving, and
      // the full path is used for loading and the folder check.
      var importTemplates = ofd.FileNames.Select(f => new
      {
        Name = Path.GetFileNameWithoutExtension(f),
        Path = Path.GetFullPath(f)
      }).ToArray();

      // The extension comparison ignores case. A single wrong file stops the whole import before
      // anything is saved.
      if (importTemplates.Any(t => !ViewModel.Process.GetSiteTemplateFileExtension()
                                                     .Equals(Path.GetExtension(t.Path),
                                                             StringComparison.InvariantCultureIgnoreCase)))
      {
        await WpfUtilities.ShowErrorMessageBox(this, Lang.Wpf_Utilities_Templates_IncorrectFileExtension);
        return;
      }
      // Both sides are resolved with GetFullPath so the prefix test below compares like with like.
      var destinationFolder = Path.GetFullPath(SiteTemplatesManager.GetSiteTemplateFolder(ViewModel.Process));
      // Appending the separator makes the prefix test match only files inside the template folder.
      // A sibling folder whose name begins with the same text, such as Templates2 next to
      // Templates, does not match.
      if (importTemplates.Any(it => it.Path.StartsWith(destinationFolder + Path.DirectorySeparatorChar, StringComparison.InvariantCultureIgnoreCase)))
      {
        await WpfUtilities.ShowErrorMessageBox(this, Lang.Wpf_Utilities_Templates_SelectedFilesAlreadyPresent);
        return;
      }

      bool overwriteExisting = false;
      // One answer covers every file. Overwrite keeps the original names, and any other answer
      // apart from Cancel leaves overwriteExisting false. Without a clash it also stays false, so
      // names still pass through GetUniqueFileName.
      if (importTemplates.Any(it => ViewModel.TemplateExists(it.Name)))
      {
        var answer = await MessageBoxEx.ShowAsync(this, Lang.Wpf_Utilities_Templates_DuplicateTemplateNames,
                                Lang.Common_Confirmation,
                                buttons: new[] { Lang.Common_Overwrite, Lang.Common_KeepBoth, Lang.Common_Cancel },
                                icon: MessageBoxIcon.Warning);
        if (answer.ButtonText == Lang.Common_Cancel)
        {
          return;
        }
        overwriteExisting = answer.ButtonText == Lang.Common_Overwrite;
      }

      foreach (var templateImport in importTemplates)
      {
        try
        {
          var pb = new PropertyBag(templateImport.Path);
          var sessionTemplate = SiteTemplatesManager.LoadSiteTemplate(ViewModel.Process, pb);
          
          // Without overwrite, the name is run through GetUniqueFileName against the current
          // template list.
          string name = overwriteExisting ? templateImport.Name
                                          : GlobalUtilities.GetUniqueFileName(templateImport.Name, ViewModel.Templates, false);

          // SaveTemplateChanges also selects the saved template, so after the loop the last
          // imported file is selected.
          ViewModel.SaveTemplateChanges(name, sessionTemplate);
        }
        catch (Exception x)
        {
          // Files imported before the failing one stay saved. The exception is written to the
          // console and rethrown out of this async void handler.
          Console.WriteLine(x);
          throw;
        }
      }
    }

    private async void Delete(object sender, RoutedEventArgs e)
    {
      if ((await MessageBoxEx.ShowAsync(this, Lang.Common_ConfirmDeletionOfSelectedItem,
                                        Lang.Common_Confirmation,
                                        buttons: MessageBoxEx.OkCancelButtons,
                                        icon: MessageBoxIcon.Warning)).ButtonText == Lang.Common_Ok)
      {
        // Deletes by the selected name that is in effect once the confirmation returns.
        ViewModel.DeleteTemplate(ViewModel.SelectedTemplateName);
      }
    }

    private void Close(object sender, RoutedEventArgs e)
    {
      Close();
    }

    private async void ReportViewOnChangeSectionClicked(object sender, KeyValuePair<Section, string> e)
    {
      // ActiveSiteTemplate is null when nothing is selected or loading failed. In that case
      // neither branch runs and the click does nothing.
      TransectSetup movingBoatTransectSetup = ViewModel.ActiveSiteTemplate as TransectSetup;
      if (movingBoatTransectSetup != null)
      {
        MovingBoatSectionEditResult result =
          await MovingBoatDataEditingUtilities.EditTransectSetupSection(GetWindow(this), movingBoatTransectSetup, e.Key.SectionId, e.Value, false, true);
        if (result != null)
        {
          // The edited setup is saved under the currently selected name, replacing that template's
          // content. A null result from the editor leaves the template untouched.
          ViewModel.SaveTemplateChanges(ViewModel.SelectedTemplateName, result.TransectSetup);
        }
        return;
      }

      StationarySetup stationarySetup = ViewModel.ActiveSiteTemplate as StationarySetup;
      if (stationarySetup != null)
      {
        StationarySectionEditResult result =
          await StationaryDataEditingUtilities.EditStationarySetupSection(GetWindow(this), stationarySetup, e.Key.SectionId, e.Value);
        if (result != null)
        {
          ViewModel.SaveTemplateChanges(ViewModel.SelectedTemplateName, result.StationarySetup);
        }
      }
    }

    private void OpenFolder(object sender, System.Windows.RoutedEventArgs e)
    {
      // Hands the template folder path to Process.Start so it opens outside the application.
      System.Diagnostics.Process.Start(SiteTemplatesManager.GetSiteTemplateFolder(ViewModel.Process));
    }
  }
}
