/*
 * Routes an edit request for one section of a stationary setup to that section's dialog and turns
 * the dialog's answer into a new setup. Ids starting with SystemInformation go to template
 * handling chosen by the action label. SiteInformation, SystemConfiguration, QualityConfiguration
 * and StationTemplates each open their own dialog and clone the setup with just that slot
 * replaced. Callers must handle a null result, which covers a cancelled dialog, a saved template
 * and an unknown id.
 */
using TalteVan.AppLogic.Screens;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.Clients.Wpf.Screens.Templates;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Stationary;
using TalteVan.Localization;
using System;
using System.Threading.Tasks;
using System.Windows;
using TalteVan.Clients.Wpf.Screens.Shared.DataEditing;
using TalteVan.Framework.UI.InputFields.Selection;

namespace TalteVan.Clients.Wpf.Screens.Stationary.DataEditing
{
    /// <summary>
    /// Carries the rebuilt setup back to the caller with an ApplyToAll flag; only the
    /// SiteInformation branch can set the flag to true, and every other result passes false.
    /// </summary>
    public class StationarySectionEditResult
    {
        public StationarySectionEditResult(StationarySetup stationarySetup, bool applyToAll)
        {
            StationarySetup = stationarySetup;
            ApplyToAll = applyToAll;
        }

        public StationarySetup StationarySetup { get; }
        public bool ApplyToAll { get; }
    }

    public static class StationaryDataEditingUtilities
    {
        /// <summary>
        /// Starts the updated section edit process
        /// </summary>
        public static async Task<StationarySectionEditResult> EditStationarySetupSection(Window parentWindow, StationarySetup stationarySetup, string sectionId, string actionLabel)
        {
            // This is a prefix test, unlike the exact case labels below, so any id beginning with
            // SystemInformation lands here.
            if (sectionId.StartsWith("SystemInformation"))
            {
                if (actionLabel == Lang.Common_LoadTemplate)
                {
                    NewSessionTemplateDialog newSessionTemplateDialog = new NewSessionTemplateDialog(DataCollectionProcess.Stationary);
                    TemplatesScreenModelEx templateResult = await newSessionTemplateDialog.ShowAsync(parentWindow);
                    if (templateResult != null)
                    {
                        // The cast throws if the chosen template's active site template is not a
                        // StationarySetup.
                        StationarySetup templateSetup = (StationarySetup)templateResult.ActiveSiteTemplate;
                        // The template supplies the base. The current setup's non-configuration
                        // sections and then its RecordedStations section are copied onto that
                        // clone, in that order.
                        StationarySetup finalResult = templateSetup
                            .CloneWithNonConfigurationSectionsFrom(stationarySetup)
                            .CloneWithSectionFrom("RecordedStations", stationarySetup, true);
                        
                        return new StationarySectionEditResult(finalResult, false);
                    }
                }
                else if (actionLabel == Lang.Common_SaveAsTemplate)
                {
                    // The copy handed to the template dialog gets empty station arrays in the last
                    // two slots, the tenth being the slot the StationTemplates edit below fills.
                    // Every other slot is null.
                    Framework.Data.Stationary.Station[] stations = new Framework.Data.Stationary.Station[]{};
                    NewTemplateFromSiteTemplateDialog newTemplateFromSiteTemplateDialog = new NewTemplateFromSiteTemplateDialog(DataCollectionProcess.Stationary, stationarySetup.CloneWithChanges(
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        null,
                        new Framework.Data.Stationary.Station[]{},
                        stations
                        ));

                    // Nothing to return, user has inputted inside
                    await newTemplateFromSiteTemplateDialog.ShowAsync(parentWindow);
                }
                
                // Reached after saving a template, after a cancelled template choice, or for any
                // other action label, so this branch yields a result only from a loaded template.
                return null;
            }
            switch (sectionId)
            {
                case "SiteInformation":
                    SiteInformationDialog dialog = new SiteInformationDialog(stationarySetup.SiteInformation, false, false);
                    await dialog.ShowAsync(parentWindow);
                    if (dialog.ViewModel.GetResult() != null)
                    {
                        // Slot three takes the new site information. GetResult is called again
                        // rather than stored, and the dialog's ApplyToAll selection is passed
                        // through.
                        return new StationarySectionEditResult(stationarySetup.CloneWithChanges(null, null, dialog.ViewModel.GetResult(), null, null, null, null, null, null, null), dialog.ViewModel.ApplyToAll.SelectedNativeValue);
                    }

                    break;
                case "SystemConfiguration":
                    StationarySystemConfigurationDialog stationarySystemConfigurationDialog = new StationarySystemConfigurationDialog(stationarySetup.SystemConfiguration);
                    await stationarySystemConfigurationDialog.ShowAsync(parentWindow);
                    if (stationarySystemConfigurationDialog.ViewModel.GetResult() != null)
                    {
                        // System configuration fills slot six, as quality configuration fills slot
                        // seven below. A null result from either dialog breaks out to the final
                        // return null.
                        return new StationarySectionEditResult(stationarySetup.CloneWithChanges(null, null, null, null, null, stationarySystemConfigurationDialog.ViewModel.GetResult(), null, null, null, null), false);
                    }
                    break;
                case "QualityConfiguration":
                    StationaryQualityConfigurationDialog stationaryQualityConfigurationDialog = new StationaryQualityConfigurationDialog(stationarySetup.QualityConfiguration);
                    await stationaryQualityConfigurationDialog.ShowAsync(parentWindow);
                    if (stationaryQualityConfigurationDialog.ViewModel.GetResult() != null)
                    {
                        return new StationarySectionEditResult(stationarySetup.CloneWithChanges(null, null, null, null, null, null, stationaryQualityConfigurationDialog.ViewModel.GetResult(), null, null, null), false);
                    }
                    break;
                case "StationTemplates":
                    
                    // The dialog also gets the current discharge method; reading it throws if
                    // SystemConfiguration is null.
                    AllStationsDialog allStationsDialog = new AllStationsDialog(stationarySetup.StationTemplates, stationarySetup.SystemConfiguration.DischargeMethod);
                    await allStationsDialog.ShowAsync(parentWindow);
                    if (allStationsDialog.ViewModel.GetResult() != null)
                    {
                        return new StationarySectionEditResult(stationarySetup.CloneWithChanges(null, null, null, null, null, null, null, null, null, allStationsDialog.ViewModel.GetResult()), false);
                    }
                    break;
            }

            // Also reached for ids matching no case, since the string switch is exact and
            // case-sensitive.
            return null;
        }
    }
}
