/*
 * Restores the charts column width and the selection panel row height from app settings on
 * construction, and writes their current sizes back when SaveControlSizes is called.
 */
using System.Windows;
using System.Windows.Controls;
using Talrarel.Ctd.Settings;
using Talrarel.Framework.UI;
using Talrarel.Ctd.UserControls.Map;

namespace Talrarel.Ctd.Views.Data
{
	public sealed partial class DataView : MvvmUserControl<DataViewModel>
	{
		public DataView()
		{
			InitializeComponent();
			// Negative stored values are skipped, so the size from the XAML layout remains in
			// place.
			if( AppSettings.DataViewChartsWidth >= 0 )
				_chartsColumn.Width = new GridLength( AppSettings.DataViewChartsWidth );
			if( AppSettings.DataViewSelectionPanelHeight >= 0 )
				_selectionPanelRow.Height = new GridLength( AppSettings.DataViewSelectionPanelHeight );
		}

		public void SaveControlSizes()
		{
			// ActualWidth and ActualHeight are rendered sizes, so calling this before layout
			// stores zero.
			AppSettings.DataViewChartsWidth = _chartsColumn.ActualWidth;
			AppSettings.DataViewSelectionPanelHeight = _selectionPanelRow.ActualHeight;
		}

		public MapControl MapControl
		{
			get
			{
				return _mapControl;
			}
		}
	}
}
