using Talrarel.Framework.UI;

namespace Talrarel.Ctd.UserControls.Logs
{
    /// <summary>
    /// Interaction logic for LogsControl.xaml
    /// </summary>
    public sealed partial class LogsControl
    {
        /// <summary>
        /// The log view is empty; everything shown comes from the model binding.
        /// </summary>
        public LogsControl()
        {
            InitializeComponent();
        }
    }
}
