/*
 * Code-behind for the charts control that hands its _chartsGrid element to whichever
 * ChartsControlModel is the DataContext. When the DataContext changes, the grid is detached from
 * the previous model first. In design mode no handler is attached.
 */
using System.Windows;
using System.Windows.Controls;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.UserControls.Charts
{
    public sealed partial class ChartsControl : MvvmUserControl<ChartsControlModel>
    {
        public ChartsControl()
        {
            InitializeComponent();

            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                DataContextChanged += (sender, e) =>
                                      {
                                          (e.OldValue as ChartsControlModel)?.SetChartsGrid(null);
                                          (e.NewValue as ChartsControlModel)?.SetChartsGrid(_chartsGrid);
                                      };
            }
        }
    }
}
