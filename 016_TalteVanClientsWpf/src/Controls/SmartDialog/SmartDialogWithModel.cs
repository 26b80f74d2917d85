using TalteVan.Framework.UI.Mvvm;
using System;
using System.Threading.Tasks;

namespace TalteVan.Clients.Wpf.Controls.SmartDialog
{
    public class SmartDialogWithModel<TViewModel> : SmartDialogBase where TViewModel : ModelBase
    {
        public SmartDialogWithModel()
        {
            // The view model is disposed when the window closes, if it implements IDisposable.
            Closed += (a, b) =>
            {
                (ViewModel as IDisposable)?.Dispose();
            };
        }

        public TViewModel ViewModel
        {
            get => (TViewModel)DataContext;
            set
            {
                // A reference check skips assigning the same model again.
                if (DataContext == value)
                    return;

                DataContext = value;
            }
        }

        /// <summary>
        /// Closes the dialog once its screen model validates (its result is then set); otherwise the
        /// dialog stays open and the screen's own error, if any, is shown. Fields show their own.
        /// </summary>
        protected async Task CloseAsync()
        {
            if (ViewModel is ScreenModelBase screenModel && !screenModel.Validate())
            {
                if (screenModel.LastContextValidationErrorMessage != null)
                    await this.ShowErrorMessageBox(screenModel.LastContextValidationErrorMessage);
                return;
            }

            Close();
        }
    }
}
