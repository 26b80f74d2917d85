/*
 * Gives derived views a default close step, which asks the main window (resolved through the view
 * model) to remove the current view.
 */
using System;
using System.Windows.Controls;
using Talrarel.Framework;
using Talrarel.Framework.UI;
using Talrarel.BusinessLogic;
using Talrarel.Globals;
using Unity;

namespace Talrarel.UI.Views
{
  /// <summary>
  ///  Base class for all views to derive

  /// </summary>

  public class ViewControlBase<TViewModel> : MvvmUserControl<TViewModel>, IViewControl where TViewModel : class, IControlModel
  {
    public virtual Boolean TryCloseView()
    {
      TViewModel model = ViewModel;
      // Needs a non-null view model whose Resolver can supply a MainWindow.
      MainWindow main = model.Resolver.Resolve<MainWindow>();
      main.RemoveCurrentView();
      return true;
    }

    #region IViewControl Members

    /// <summary>
    /// Explicit implementation hands out the typed view model as IControlModel.
    /// </summary>
    IControlModel IViewControl.ViewModel
    {
      get { return ViewModel; }
    }

    #endregion
  }
}
