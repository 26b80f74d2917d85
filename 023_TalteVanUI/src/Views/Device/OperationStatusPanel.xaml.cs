/*
 * A status panel bound to a device view model; its cancel button asks that model's task manager to
 * cancel the running task, and does nothing when no view model is set.
 */
using System.Windows;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Device
{
  public partial class OperationStatusPanel : UserControlBase<DeviceViewModel>
  {
    public OperationStatusPanel()
    {
      InitializeComponent();
    }

    private void CancelTaskClick(object sender, RoutedEventArgs e)
    {
      if (ViewModel == null)
        return;
      ViewModel.TaskManager.RequestTaskCancellation();
    }
  }
}
