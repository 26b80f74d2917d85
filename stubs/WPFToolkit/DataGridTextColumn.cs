// Stand-in for the WPF Toolkit's DataGridTextColumn: the framework's
// own column of the same name does the work.
namespace Microsoft.Windows.Controls
{
    public class DataGridTextColumn : System.Windows.Controls.DataGridTextColumn
    {
    }
}
