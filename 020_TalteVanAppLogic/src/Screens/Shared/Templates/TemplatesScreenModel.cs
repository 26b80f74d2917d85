/*
 * Holds the list of site templates for one data collection process and creates, deletes and
 * renames them. Each operation first checks the name against the list, then changes storage
 * through SiteTemplatesManager, and only then updates the observable list, so an exception from
 * storage leaves the list as it was. The mode picks the screen title and the flag passed when
 * listing templates.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.Shared.Templates
{
    public class TemplatesScreenModel : ScreenModelBase
    {
        private readonly ObservableCollection<string> _templates;

        public TemplatesScreenModel(DataCollectionProcess process, TemplatesScreensOperationMode mode)
            : base(
                mode == TemplatesScreensOperationMode.NewDataCollectionTemplateSelection
                    ? Lang.Common_DataCollection_SelectTemplate + " - " + process.Translate()
                    : process.Translate() + " " + Lang.Common_SiteTemplates)
        {
            Process = process;
            Mode = mode;
            // The second argument to GetSiteTemplates is true only in
            // NewDataCollectionTemplateSelection mode.
            _templates =
                new ObservableCollection<string>(
                    SiteTemplatesManager.GetSiteTemplates(
                        Process,
                        Mode == TemplatesScreensOperationMode.NewDataCollectionTemplateSelection));
            Templates = new ReadOnlyObservableCollection<string>(_templates);
        }

        public DataCollectionProcess Process { get; }

        public TemplatesScreensOperationMode Mode { get; }

        public ReadOnlyObservableCollection<string> Templates { get; }

        public virtual void CreateTemplate(string name, string copySettingsFromTemplate)
        {
            // A null source name falls back to the default template, whose loaded settings seed
            // the new template.
            ISiteTemplate copySourceData =
                SiteTemplatesManager.LoadSiteTemplate(
                    Process,
                    copySettingsFromTemplate ?? SiteTemplatesManager.GetDefaultTemplateName());
            CreateTemplate(name, copySourceData);
        }

        public virtual void CreateTemplate(string name, ISiteTemplate template)
        {
            if (TemplateExists(name))
            {
                throw new IOException(Lang.Common_ItemWithThisNameAlreadyExists);
            }

            SiteTemplatesManager.SaveSiteTemplate(Process, name, template);
            // Inserts after every entry that sorts lower ignoring case, so a list already in that
            // order stays ordered; e.g. with "Alpha" and "Delta", "Charlie" counts one lower entry
            // and goes in at index 1.
            _templates.Insert(
                Templates.Count(t => string.Compare(t, name, StringComparison.CurrentCultureIgnoreCase) < 0),
                name);
        }

        public virtual void DeleteTemplate(string name)
        {
            // Contains is an exact match, so a name that differs only in case is reported as not
            // found.
            if (!Templates.Contains(name))
            {
                throw new IOException("Template not found");
            }
            SiteTemplatesManager.DeleteSiteTemplate(Process, name);
            _templates.Remove(name);
        }

        public virtual void RenameTemplate(string name, string newName)
        {
            if (!Templates.Contains(name))
            {
                throw new IOException("Template not found");
            }

            if (TemplateExists(newName))
            {
                throw new IOException(Lang.Common_ItemWithThisNameAlreadyExists);
            }

            SiteTemplatesManager.RenameSiteTemplate(Process, name, newName);
            _templates.Remove(name);
            // Counted after the old name is removed; using <= places the new name after any entry
            // that compares equal to it.
            _templates.Insert(_templates.Count(t => string.Compare(t, newName, StringComparison.CurrentCultureIgnoreCase) <= 0), newName);
        }

        public bool TemplateExists(string name) => Templates.Any(t => t.Equals(name, StringComparison.CurrentCultureIgnoreCase));
    }
}
