/*
 * Helpers for the moving-boat data editing screens. EditTransectSetupSection maps a section id to
 * a dialog and awaits it. When the dialog's model gives a result, it clones the setup with only
 * that section replaced and pairs it with the user's apply-to-all choice in a
 * MovingBoatSectionEditResult. A null return means the setup is unchanged.
 * DeleteSelectedMeasurement asks for confirmation, then deletes the selected measurement while the
 * main window's busy status blocks the UI.
 */
using System;
using System.Threading.Tasks;
using System.Windows;

using TalteVan.AppLogic.Screens.MovingBoat.DataEditing;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Screens.Shared.DataEditing;
using TalteVan.Clients.Wpf.Screens.Templates;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Localization;
using static TalteVan.Clients.Wpf.Controls.MessageBox.MessageBoxEx;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing
{
    /// <summary>
    /// Read-only pair of the new setup and the apply-to-all flag taken from the dialog; what the
    /// flag is applied to is left to the caller.
    /// </summary>
    public class MovingBoatSectionEditResult
    {
        public MovingBoatSectionEditResult(TransectSetup transectSetup, bool applyToAll)
        {
            TransectSetup = transectSetup;
            ApplyToAll = applyToAll;
        }

        public bool ApplyToAll { get; }
        public TransectSetup TransectSetup { get; }
    }

    public static class MovingBoatDataEditingUtilities
    {
        /// <summary>
        /// sectionId picks the dialog. actionLabel matters only for SystemInformation ids, where it
        /// chooses between loading and saving a template. allowApplyToAll decides whether the
        /// dialogs offer apply-to-all, and isRealTime goes only to the edge dialog.
        /// </summary>
        public static async Task<MovingBoatSectionEditResult> EditTransectSetupSection(Window parentWindow, TransectSetup transectSetup, string sectionId, string actionLabel,
                                                                                       bool allowApplyToAll, bool isRealTime)
        {
            // This is a prefix match rather than equality, so every id starting with
            // SystemInformation is handled here and never reaches the switch.
            if (sectionId.StartsWith("SystemInformation"))
            {
                if (actionLabel == Lang.Common_LoadTemplate)
                {
                    var dialog = new NewSessionTemplateDialog(DataCollectionProcess.MovingBoat);

                    var selectedTemplate = await dialog.ShowAsync(parentWindow);
                    // Configuration sections come from the chosen template, and the
                    // non-configuration sections are copied from the current setup. ApplyToAll is
                    // always false here. If no template is chosen (null), control falls through to
                    // return null.
                    if (selectedTemplate != null)
                        return new MovingBoatSectionEditResult(((TransectSetup)selectedTemplate.ActiveSiteTemplate).CloneWithNonConfigurationSectionsFrom(transectSetup), false);
                }
                else if (actionLabel == Lang.Common_SaveAsTemplate)
                {
                    // The template is built from a clone whose non-configuration sections are
                    // blanked. The current setup is not replaced, so this path also returns null.
                    var dialog = new NewTemplateFromSiteTemplateDialog(DataCollectionProcess.MovingBoat, transectSetup.CloneWithBlankNonConfigurationSections());
                    await dialog.ShowAsync(parentWindow);
                }

                // Both template actions, and any other actionLabel, end here with no edit result.
                return null;
            }

            switch (sectionId)
            {
                case "SiteInformation":
                    var siteInformationDialog = new SiteInformationDialog(transectSetup.SiteInformation, allowApplyToAll, true);
                    await siteInformationDialog.ShowAsync(parentWindow);
                    if (siteInformationDialog.ViewModel.GetResult() != null)
                    {
                        // Each case passes its dialog result in exactly one of CloneWithChanges'
                        // eleven positions and null in the other ten. Here site information is the
                        // third argument.
                        return new MovingBoatSectionEditResult(transectSetup.CloneWithChanges(null, null, siteInformationDialog.ViewModel.GetResult(), null, null, null, null, null, null, null, null), siteInformationDialog.ViewModel.ApplyToAll.SelectedNativeValue);
                    }

                    break;
                case "SystemConfiguration":
                    var systemInformationDialog = new MovingBoatSystemConfigurationDialog(transectSetup.SystemConfiguration, allowApplyToAll);
                    await systemInformationDialog.ShowAsync(parentWindow);
                    if (systemInformationDialog.ViewModel.GetResult() != null)
                    {
                        return new MovingBoatSectionEditResult(transectSetup.CloneWithChanges(null, null, null, null, null, systemInformationDialog.ViewModel.GetResult(), null, null, null, null, null), systemInformationDialog.ViewModel.ApplyToAll.SelectedNativeValue);
                    }

                    break;
                case "EdgeConfiguration":
                    // Unlike the other dialogs, the edge dialog is opened in Edit mode. It also
                    // receives the data collection UTC offset from SoftwareInformation and the
                    // real-time flag.
                    MovingBoatEdgeConfigurationDialog edgeConfigurationDialog = new MovingBoatEdgeConfigurationDialog(transectSetup.EdgeConfiguration, EdgeConfigurationMode.Edit,
                                                                                                                      transectSetup.SoftwareInformation.DataCollectionLocalTimeUtcOffset, allowApplyToAll, isRealTime);
                    await edgeConfigurationDialog.ShowAsync(parentWindow);
                    if (edgeConfigurationDialog.ViewModel.GetResult() != null)
                    {
                        return new MovingBoatSectionEditResult(transectSetup.CloneWithChanges(null, null, null, null, null, null, edgeConfigurationDialog.ViewModel.GetResult(), null, null, null, null), edgeConfigurationDialog.ViewModel.ApplyToAll.SelectedNativeValue);
                    }

                    break;
                case "ExtrapolationConfiguration":
                    var extrapolationConfigurationDialog = new ExtrapolationConfigurationDialog(transectSetup.ExtrapolationConfiguration, allowApplyToAll);
                    await extrapolationConfigurationDialog.ShowAsync(parentWindow);
                    if (extrapolationConfigurationDialog.ViewModel.GetResult() != null)
                    {
                        return new MovingBoatSectionEditResult(transectSetup.CloneWithChanges(null, null, null, null, null, null, null, extrapolationConfigurationDialog.ViewModel.GetResult(), null, null, null), extrapolationConfigurationDialog.ViewModel.ApplyToAll.SelectedNativeValue);
                    }

                    break;

                case "CalculationThresholds":
                    var calculationThresholdsDialog = new CalculationThresholdsDialog(transectSetup.CalculationThresholds, allowApplyToAll);
                    await calculationThresholdsDialog.ShowAsync(parentWindow);
                    if (calculationThresholdsDialog.ViewModel.GetResult() != null)
                    {
                        return new MovingBoatSectionEditResult(transectSetup.CloneWithChanges(null, null, null, null, null, null, null, null, calculationThresholdsDialog.ViewModel.GetResult(), null, null), calculationThresholdsDialog.ViewModel.ApplyToAll.SelectedNativeValue);
                    }

                    break;

                case "AdvancedDataCollectionSettings":
                    var advancedDataCollectionSettingsDialog = new AdvancedDataCollectionSettingsDialog(transectSetup.AdvancedDataCollectionSettings);
                    await advancedDataCollectionSettingsDialog.ShowAsync(parentWindow);
                    if (advancedDataCollectionSettingsDialog.ViewModel.GetResult() != null)
                    {
                        // The advanced settings dialog is never offered apply-to-all, so this
                        // result always carries false.
                        return new MovingBoatSectionEditResult(transectSetup.CloneWithChanges(null, null, null, null, null, null, null, null, null, advancedDataCollectionSettingsDialog.ViewModel.GetResult(), null), false);
                    }

                    break;
            }

            // Reached when the dialog gave no result (GetResult returned null) or when sectionId
            // matched no case.
            return null;
        }
        
        /// <summary>
        /// Because this method is async void, callers cannot await it, and an exception thrown
        /// after the first await is not passed back to them.
        /// </summary>
        public static async void DeleteSelectedMeasurement(MovingBoatDataSessionModel viewModel, Window window)
        {
            var result = await MessageBoxEx.ShowAsync(window, Lang.Common_ConfirmDeleteMeasurement, Lang.Common_Confirmation,
                                                      icon: MessageBoxIcon.Warning, buttons: OkCancelButtons);

            // The pressed button's text is compared with the localized Ok label, so any other
            // button cancels the delete.
            if (result.ButtonText != Lang.Common_Ok)
                return;

            // SelectedAdcpMeasurement is dereferenced here and passed to DeleteMeasurement below,
            // so it must be non-null when this runs.
            WpfContext.MainWindow.ViewModel.BusyStatus.StartUIBlockingOperation(Lang.Common_Delete + " " + viewModel.SelectedAdcpMeasurement.AdcpMeasurementType.Translate());

            try
            {
                WpfContext.MainWindow.ViewModel.BusyStatus.ProgressPercent = -1;
                // The deletion only starts after this one-second wait, and the UI stays blocked
                // for the whole time.
                await Task.Delay(1000);
                viewModel.DeleteMeasurement(viewModel.SelectedAdcpMeasurement);
            }
            finally
            {
                // Because this runs in finally, the blocking operation is finished even if
                // DeleteMeasurement throws, so the UI is not left blocked.
                WpfContext.MainWindow.ViewModel.BusyStatus.FinishUIBlockingOperation();
            }
        }
    }
}
