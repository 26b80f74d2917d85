// Stand-in for the WPF Toolkit's DataGrid: the toolkit's grid became
// the framework's own System.Windows.Controls.DataGrid, which does the work here.
using System.Windows;

namespace Microsoft.Windows.Controls
{
    public class DataGrid : System.Windows.Controls.DataGrid
    {
        static DataGrid()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DataGrid), new FrameworkPropertyMetadata(typeof(System.Windows.Controls.DataGrid)));
        }
    }
}
