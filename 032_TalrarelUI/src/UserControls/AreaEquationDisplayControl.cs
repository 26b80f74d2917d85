/*
 * Shows a stack panel whose content comes entirely from the designer markup.
 */
using System.Windows.Controls;

namespace Talrarel.UI.UserControls
{
    public partial class AreaEquationDisplayControl : StackPanel
    {
        public AreaEquationDisplayControl()
        {
            this.InitializeComponent();
        }
    }
}
