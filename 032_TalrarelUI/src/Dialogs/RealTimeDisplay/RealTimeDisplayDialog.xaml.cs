/*
 * Opens the real-time display window. Its view model starts reading once the window has loaded and
 * stops its timer after the window closes.
 */
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;

namespace Talrarel.UI.Dialogs.RealTimeDisplay
{
    /// <summary>
    /// Interaction logic for RealTimeDisplayDialog.xaml: the instrument's current measurements.
    /// </summary>
    public sealed partial class RealTimeDisplayDialog : MvvmWindow<RealTimeDisplayDialogModel>
    {
        public RealTimeDisplayDialog(IResolver resolver)
        {
            InitializeComponent();
            ViewModel = new RealTimeDisplayDialogModel(resolver);
            // Start fills the list at once and then refreshes it every second.
            Loaded += (sender, e) => ViewModel.Start();
            Closed += (sender, e) => ViewModel.Dispose();
        }
    }
}
