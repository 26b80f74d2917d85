using System.Windows.Controls;

namespace Talrarel.UI.UserControls
{
	/// <summary> Interaction logic for BusyControl.xaml </summary>
	public partial class BusyControl : UserControl
	{
		/// <summary>
		/// Only loads the XAML, which holds an empty Grid.
		/// </summary>
		public BusyControl()
		{
			InitializeComponent();
		}
	}
}
