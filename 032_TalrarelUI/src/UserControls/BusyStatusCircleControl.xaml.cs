using System.Windows;
using System.Windows.Media.Animation;
using Talrarel.Globals;

namespace Talrarel.UI.UserControls
{
	/// <summary> Interaction logic for BusyStatusCircleControl.xaml </summary>
	public partial class BusyStatusCircleControl
	{
		/// <summary>
		/// Only loads the XAML. RenderTransformOrigin 0.5,0.5 makes the ellipse turn about its
		/// centre.
		/// </summary>
		public BusyStatusCircleControl()
		{
			InitializeComponent(); 
		}
	}
}
