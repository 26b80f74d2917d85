/*
 * Shows a data session's properties in a dialog and lets the user lock or unlock the session. The
 * constructor loads the XAML and then sets the model built from the session. Lock and Unlock both
 * await SaveSession, passing true or false. SaveSession saves through the model's session and
 * reports either success or the exception message in a message box, so a failed save does not
 * escape the async void handlers.
 */
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.Clients.Wpf.Controls.MessageBox;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Localization;
using System;
using System.Windows;

namespace TalteVan.Clients.Wpf.Screens.Shared.DataSessionProperties
{
    public partial class DataSessionPropertiesDialog : SmartDialogWithModel<DataSessionPropertiesDialogModel>
    {
        public DataSessionPropertiesDialog(IDataSessionModel dataSession)
        {
            InitializeComponent();

            ViewModel = new DataSessionPropertiesDialogModel(dataSession);
        }

        private void Close(object sender, RoutedEventArgs e)
        {
            // Binds to the parameterless Close, not to this handler, since no arguments are
            // passed.
            Close();
        }

        private async void Lock(object sender, RoutedEventArgs e)
        {
            await SaveSession(true);
        }

        private async void Unlock(object sender, RoutedEventArgs e)
        {
            await SaveSession(false);
        }

        private async System.Threading.Tasks.Task SaveSession(bool isLocked)
        {
            // Handle lock by writing to the session
            try
            {
                ViewModel.DataSession.Save(isLocked);

                await MessageBoxEx.ShowAsync(this, Lang.DataSessionProperties_ChangingLockSuccess);
            }
            catch (Exception ex)
            {
                // Inform the user that this session could not be saved
                await MessageBoxEx.ShowAsync(this, Lang.DataSession_SaveChangesError + ex.Message);
            }
        }
    }
}
