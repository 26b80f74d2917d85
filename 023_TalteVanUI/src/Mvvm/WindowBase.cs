using System.Windows;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.UI.Mvvm
{
  /// <summary>
  /// A window whose DataContext is its view model, the window form of UserControlBase.
  /// </summary>
  public class WindowBase<TViewModel> : Window
    where TViewModel : ModelBase
  {
    public TViewModel ViewModel
    {
      get { return DataContext as TViewModel; }
      set
      {
        if (DataContext == value)
          return;
        DataContext = value;
      }
    }
  }
}
