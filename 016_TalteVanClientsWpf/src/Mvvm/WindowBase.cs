using System.Windows;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.Clients.Wpf.Mvvm
{
    /// <summary>
    /// A window whose DataContext is its view model.
    /// </summary>
    public class WindowBase<TViewModel> : Window where TViewModel : ModelBase
    {
        public TViewModel ViewModel
        {
            get => DataContext as TViewModel;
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
