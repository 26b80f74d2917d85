/*
 * Code-behind for a busy indicator whose view model is a BusyStatusModel. Its Cancel click handler
 * only forwards the request to the model's ProcessCancelRequest.
 */
using System.Windows;
using System.Windows.Controls;
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.Clients.Wpf.Mvvm;

namespace TalteVan.Clients.Wpf.Controls.BusyControl
{
	public partial class BusyControl : UserControlBase<BusyStatusModel>
    {
		#region Constructors

		public BusyControl()
		{
			this.InitializeComponent();
		}
		#endregion
        
        #region Event Handlers

        private void Cancel(object sender, RoutedEventArgs e)
        {
            ViewModel.ProcessCancelRequest();
        }
        #endregion
    }
}
