/*
 * Code-behind for a data grid column whose layout is defined in XAML; the constructor only loads
 * that markup through InitializeComponent.
 */
using System.Windows;
using Microsoft.Windows.Controls;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.SharedModels.Files;

namespace Talrarel.Ctd.CommonControls.FileDataGridControls
{
    /// <summary>
    /// Interaction logic for CastTypeDataGridColumn.xaml
    /// </summary>
    public partial class CastTypeDataGridColumn
    {
        public CastTypeDataGridColumn()
        {
            InitializeComponent();
        }
    }
}
