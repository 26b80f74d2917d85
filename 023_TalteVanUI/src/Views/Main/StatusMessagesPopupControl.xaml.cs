/*
 * Code-behind that closes the status popup once it fades out. A mouse click also clears the
 * new-error flag.
 */
using System;
using System.Windows.Input;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Main
{
    public partial class StatusMessagesPopupControl : UserControlBase<StatusMessagesPopupControlModel>
    {
        public StatusMessagesPopupControl()
        {
            InitializeComponent();
        }

        private void PopupFadedOut(object sender, EventArgs e)
        {
            ViewModel.IsPopupOpen = false;
        }

        /// <summary>
        /// A click counts as acknowledging the error; fading out leaves HasNewError set.
        /// </summary>
        private void MouseClick(object sender, MouseButtonEventArgs e)
        {
            ViewModel.IsPopupOpen = false;
            ViewModel.HasNewError = false;
        }
    }
}
