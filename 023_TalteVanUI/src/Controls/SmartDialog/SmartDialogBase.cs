/*
 * Base for dialogs that appear inline in the main window in touch mode, or inside a modal window
 * centered on the owner otherwise. Show picks the mode, and Close undoes it; Close is virtual so
 * derived dialogs can record a result. In window mode the window's own close is intercepted and
 * routed through Close, so every way out reaches the derived logic.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TalteVan.UI.Controls.SmartDialog
{
    public abstract class SmartDialogBase : UserControl
    {
        protected SmartDialogBase()
        {
            SnapsToDevicePixels = true;
        }

        public string Title
        {
            get { return (string)GetValue(TitleProperty); }
            set { SetValue(TitleProperty, value); }
        }

        public void Show(Window owner)
        {
            if (AppSettings.IsTouchModeEnabled)
            {
                AppContext.MainWindow.ShowInlineDialog(this);
            }

            else
            {
                var window = new Window
                {
                    Owner = owner,
                    ResizeMode = ResizeMode.NoResize,

                    SizeToContent = SizeToContent.WidthAndHeight,
                    MinWidth = 200,
                    MinHeight = 120,
                    
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    Background = (Brush)FindResource("WindowBackgroundBrush"),
                    Icon = AppContext.MainWindow.Icon,
                    ShowInTaskbar = false
                };

                // A user close, such as the title-bar button, is canceled and replayed through
                // Close on the dispatcher; Close sets the flag, so the second Closing goes
                // through.
                window.Closing += (sender, e) =>
                {
                    if (_internalStandAloneWindowClosing)
                        return;

                    e.Cancel = true;
                    AppContext.Dispatcher.InvokeAsync(Close);
                };

                window.SetBinding(Window.TitleProperty, new System.Windows.Data.Binding("Title") { Source = this });

                // Content is scaled by AppSettings.Scale, the same factor that MessageBoxEx
                // divides its width limit by.
                this.LayoutTransform = new ScaleTransform(AppSettings.Scale, AppSettings.Scale);

                window.Content = this;

                // need to call ShowDialog on a UI thread
                AppContext.Dispatcher.InvokeAsync(window.ShowDialog);
            }

        }

        protected virtual void Close()
        {
            if (AppSettings.IsTouchModeEnabled)
            {
                AppContext.MainWindow.CloseInlineDialog(this);
            }

            else
            {
                // Set before closing so the Closing handler lets this close through.
                _internalStandAloneWindowClosing = true;
                Window.GetWindow(this).Close();
            }
            
        }

        #region Private and protected members

        public static readonly DependencyProperty TitleProperty =
            DependencyProperty.Register("Title", typeof(string), typeof(SmartDialogBase), new FrameworkPropertyMetadata(null));

        private bool _internalStandAloneWindowClosing;

        #endregion
    }
}
