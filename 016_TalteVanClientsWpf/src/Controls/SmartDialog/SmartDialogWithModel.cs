using TalteVan.Framework.UI.Mvvm;
using System;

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
    }
}
