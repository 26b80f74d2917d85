using System;
using Talrarel.Framework.UI;

namespace Talrarel.UI.Views
{
  /// <summary>
  /// A view shown in the main window's view area, asked before it is replaced or closed.
  /// </summary>
  public interface IViewControl
  {
    IControlModel ViewModel { get; }

    Boolean TryCloseView();
  }
}
