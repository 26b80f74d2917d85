/*
 * Code-behind for a XAML resource dictionary; its constructor loads the markup.
 */
using System.Windows;

namespace Talrarel.UI {
	public sealed partial class AppThemeDictionary : ResourceDictionary {

		#region public constructor

		public AppThemeDictionary() {
			this.InitializeComponent();
		}

		#endregion public constructor

	}
}
