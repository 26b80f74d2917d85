/*
 * Checks an admin password entered as a command and slows repeated attempts. The static counter is
 * shared by every instance of the dialog and is reset only by a correct entry.
 */
using System.Threading;
using System.Windows;
using Talrarel.Globals;

namespace Talrarel.UI.Dialogs.ServiceCommand
{
	public sealed partial class ServiceCommandDialog : Window
	{
		private static int _numberOfTries;

		#region --Constructors--

		public ServiceCommandDialog()
		{
			InitializeComponent();
		}

		#endregion --Constructors--

		#region --Event handlers--

		private void CancelButtonClick(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void OkButtonClick(object sender, RoutedEventArgs e)
		{
			++_numberOfTries;
			if (_numberOfTries > 15)
			{
				// From the 16th try, each click waits one more second, capped at ten: try 16 waits
				// 1 s, and try 25 and later wait 10 s.
				Thread.Sleep(1000 * ((_numberOfTries < 25 ? _numberOfTries : 25) - 15));
			}

			if (CommonUtilities.IsAdminPasswordValid(_commandTextBox.Password))
			{
				DialogResult = true;

				_numberOfTries = 0;
				MessageBox.Show(this, "Command accepted.", Title, MessageBoxButton.OK, MessageBoxImage.Asterisk);
				Close();
			}
			else
			{
				MessageBox.Show(this, "Wrong command.", Title, MessageBoxButton.OK, MessageBoxImage.Hand);
				_commandTextBox.Password = "";
			}
		}

		#endregion --Event handlers--
	}
}
