/*
 * Code-behind for the status bar: it offsets its inner grid by the window frame compensation
 * margin and forwards cancel clicks to the task manager.
 */
using TalteVan.UI.Mvvm.SharedModels;
using System.Windows;
using System.Windows.Controls;

namespace TalteVan.UI.Views.Main
{
    public partial class MainStatusBar
    {
        public MainStatusBar()
        {
            InitializeComponent();

            var margin = UIUtilities.GetWindowFrameCompensationMargin();
            _windowFrameCompensationGrid.Margin = new Thickness(margin, 0, margin, margin);
        }

        #region Cancel Task

        /// <summary>
        /// The clicked button's DataContext must be the UserInterfaceTaskManager, because any other
        /// context makes the cast throw.
        /// </summary>
        private void CancelTaskClick(object sender, RoutedEventArgs e)
        {
            ((UserInterfaceTaskManager)((Button)sender).DataContext).RequestTaskCancellation();
        }

        #endregion
    }
}
