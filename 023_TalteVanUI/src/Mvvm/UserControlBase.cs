/*
 * Exposes DataContext as a typed ViewModel property; reading gives null when DataContext holds
 * another type, and assigning the same instance is skipped.
 */
using System.Windows;
using System.Windows.Controls;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.UI.Mvvm
{
  public class UserControlBase<TViewModel> : UserControl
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
