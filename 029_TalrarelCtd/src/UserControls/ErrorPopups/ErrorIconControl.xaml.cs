/*
 * Code-behind for an error icon. Double-clicking it sets IsPopupOpen on the control's view model,
 * and that is how its popup gets opened.
 */
using System.Windows.Input;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.UserControls.ErrorPopups
{
    /// <summary>
    /// Interaction logic for ErrorIconControl.xaml
    /// </summary>
    public sealed partial class ErrorIconControl
    {
        public ErrorIconControl()
        {
            InitializeComponent();
        }

        #region Helper Handlers

        private void ControlDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.IsPopupOpen = true;
        }

        #endregion Helper Handlers
    }
}
