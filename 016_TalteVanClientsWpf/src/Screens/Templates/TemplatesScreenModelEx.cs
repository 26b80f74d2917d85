/*
 * Extends the template screen model with a selected template name and the template loaded for it.
 * Setting SelectedTemplateName loads that template through SiteTemplatesManager, and common
 * exceptions leave ActiveSiteTemplate null instead of propagating. Create, rename and save move
 * the selection to the affected template. The constructor selects the first template, or null when
 * there are none.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using TalteVan.AppLogic;
using TalteVan.AppLogic.Screens.Shared.Templates;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Globals;

namespace TalteVan.Clients.Wpf.Screens.Templates
{
  public class TemplatesScreenModelEx : TemplatesScreenModel
  {
    private string _selectedTemplateName;
    private ISiteTemplate _activeSiteTemplate;

    public TemplatesScreenModelEx(DataCollectionProcess process, 
      TemplatesScreensOperationMode mode)
      : base(process, mode)
    {
      // Because the field starts as null, an empty template list leaves the setter with nothing to
      // change and ActiveSiteTemplate stays null.
      SelectedTemplateName = Templates.FirstOrDefault();
    }

    public string SelectedTemplateName
    {
      get { return _selectedTemplateName; }
      set
      {
        // The setter returns early when the name is unchanged, so selecting the same name again
        // does not reload from disk.
        if (!SetProperty(ref _selectedTemplateName, value))
        {
          return;
        }

        try
        {
          ActiveSiteTemplate = _selectedTemplateName == null 
            ? null
            : SiteTemplatesManager.LoadSiteTemplate(Process, _selectedTemplateName);
        }
        catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
        {
          // A failed load clears the active template but keeps the name selected.
          ActiveSiteTemplate = null;
        }
      }
    }

    public ISiteTemplate ActiveSiteTemplate
    {
      get { return _activeSiteTemplate; }
      private set
      {
        SetProperty(ref _activeSiteTemplate, value);
      }
    }

    public override void CreateTemplate(string name, string copySettingsFromTemplate)
    {
      base.CreateTemplate(name, copySettingsFromTemplate);
      
      SelectedTemplateName = name;
    }

    public override void RenameTemplate(string name, string newName){

      base.RenameTemplate(name, newName);
      SelectedTemplateName = newName;
    }

    public void SaveTemplateChanges(string templateName, ISiteTemplate data)
    {
      if (!TemplateExists(templateName))
      {
        // A new name is created from the supplied data; an existing name is overwritten on disk.
        CreateTemplate(templateName, data);
      }
      else
      {
        SiteTemplatesManager.SaveSiteTemplate(Process, templateName, data);
      }
      SelectedTemplateName = templateName;
      // Needed because, when the name was already selected, the setter returned early without
      // reloading. This keeps the active template equal to the data just saved without reading it
      // back.
      ActiveSiteTemplate = data;
    }
  }
}
