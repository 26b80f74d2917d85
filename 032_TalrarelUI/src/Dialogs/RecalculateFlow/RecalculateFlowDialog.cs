/*
 * Runs a dialog that lets the user change the flow settings stored with one recorded file and then
 * either recalculate flow with them, revert to the original calculations, or leave. The editor
 * buttons open modal child windows that edit the shared view model in place, so their changes are
 * visible when a recalculation button is pressed. Recalculating saves the configuration and the
 * site memory choice to a workspace file whose path comes from the recorded file path. Reverting
 * deletes that workspace file. Both set DialogResult to true, so the caller cannot tell them apart
 * by the result alone.
 */
using System;
using System.Windows;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape;

namespace Talrarel.UI.Dialogs.RecalculateFlow
{
    public sealed partial class RecalculateFlowDialog : 
        MvvmWindow<RecalculateFlowDialogModel>
    {
        public RecalculateFlowDialog(IResolver resolver, string filePath)
        {
            this.InitializeComponent();

            // Only the file name is appended, so a path ending in "site.dat" gives a title like
            // "Title: site.dat".
            this.Title = this.Title + ": " + System.IO.Path.GetFileName(filePath);

            ViewModel =
                new RecalculateFlowDialogModel(resolver, filePath);
        }

        /// <summary>
        /// Opens the channel shape editor on this dialog's view model, passing false as the second
        /// argument as the channel shape button does.
        /// </summary>
        private void ChangeFlowSettingsClicked(object sender, EventArgs e)
        {
            ChannelShapeEditor channelShape = 
                new ChannelShapeEditor(ViewModel, false);
            // Making this dialog the owner keeps the modal editor centred on and above it.
            channelShape.Owner = Window.GetWindow(this);
            channelShape.ShowDialog();
        }

        private void ChangeChannelShapeClicked(object sender, EventArgs e)
        {
            ChannelShapeEditor channelShape =
                new ChannelShapeEditor(ViewModel, false);
            channelShape.Owner = Window.GetWindow(this);
            channelShape.ShowDialog();
        }

        private void ChangeVelocitySettingsClicked(object sender, EventArgs e)
        {
            // The velocity settings button is the only editor button that passes true.
            ChannelShapeEditor channelShape =
                new ChannelShapeEditor(ViewModel, true);
            channelShape.Owner = Window.GetWindow(this);
            channelShape.ShowDialog();
        }

        private void RecalculateFlowWithNewSettingsClicked(object sender, RoutedEventArgs e)
        {
            try
            {
                // Rejects a mean velocity equation type that is not supported for the IQ type,
                // Elite option and channel type. The dialog then stays open so the user can
                // correct it.
                if (false == DeviceConfigurationHelper.IsMeanVelocityEquationTypeSupported(
                    ViewModel.DeviceInfoSnapshot.DeviceConfiguration.IqType,
                    ViewModel.DeviceInfoSnapshot.DeviceConfiguration.IsEliteOptionEnabled,
                    ViewModel.DeviceInfoSnapshot.DeviceConfiguration.ChannelType,
                    ViewModel.DeviceInfoSnapshot.DeviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationType))
                {
                    MessageBox.Show(this,
                        Lang.ValidationError_IncorrectMeanVelocityEquationTypeForChannelType,
                        "TalteVan IQ: Intelligent Flow",
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // Only the edited device configuration and the site memory flag are written; the
                // rest of the snapshot is not saved.
                WorkspaceFile workspace = new WorkspaceFile(
                    ViewModel.DeviceInfoSnapshot.DeviceConfiguration,
                    ViewModel.UseSiteMemory);

                workspace.SaveToFile(
                    GlobalUtilities.GetWorkspaceFilePath(ViewModel.FilePath));

                DialogResult = true;
                this.Close();
            }
            catch (Exception exception)
            {
                // Known exception types are reported by the helper and swallow the error, leaving
                // the dialog open with DialogResult unset; any other exception is rethrown with
                // its stack trace intact.
                if (false == GlobalUtilities.HandleCommonExceptionTypes(this,
                    exception))
                {
                    throw;
                }
            }
        }

        private void RevertToOriginalFlowCalculations(object sender, RoutedEventArgs e)
        {
            // Removing the workspace file means later calculations use the file's original
            // settings.
            CommonUtilities.TryDeleteFile(
                GlobalUtilities.GetWorkspaceFilePath(ViewModel.FilePath));

            DialogResult = true;
            this.Close();
        }

        private void ExitWithoutChangesClicked(object sender, RoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            this.Close();
        }

        private void ChangeTemperatureSalinitySettingsClicked(object sender, EventArgs e)
        {
            // The temperature and salinity editor edits the same view model as the channel shape
            // editor.
            UI.Views.SystemConfiguration.Editors.TemperatureSalinityEditor temperatureSalinity = new Talrarel.UI.Views.SystemConfiguration.Editors.TemperatureSalinityEditor(ViewModel);
            temperatureSalinity.Owner = Window.GetWindow(this);
            temperatureSalinity.ShowDialog();
        }
    }
}
