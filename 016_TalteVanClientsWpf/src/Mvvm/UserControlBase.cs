using System.Windows.Controls;

namespace TalteVan.Clients.Wpf.Mvvm
{
    /// <summary>
    /// A user control whose DataContext is its view model.
    /// </summary>
    public class UserControlBase<TViewModel> : UserControl where TViewModel : class
    {
        public TViewModel ViewModel
        {
            // Null when DataContext is missing or of another type.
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
