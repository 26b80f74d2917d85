/*
 * A base window for modal dialogs that callers can await. The constructor fixes size rules,
 * placement, background and icon, limits the maximum size to the main window's screen less 100
 * pixels, and swaps in a template that scales content by WpfSettings.UIScale. ShowAsync sets the
 * owner, scales any explicit size, queues ShowDialog and awaits a task that the Closed handler
 * completes, so callers resume only after the window closes.
 */
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;
using System.Threading.Tasks;
using TalteVan.Globals;

namespace TalteVan.Clients.Wpf.Controls.SmartDialog
{
    public abstract class SmartDialogBase : Window
    {
        /// <summary>
        /// Completed from the Closed handler; ShowAsync awaits this task instead of ShowDialog's
        /// return value.
        /// </summary>
        readonly TaskCompletionSource<object> _resultTaskCompletion = new TaskCompletionSource<object>();

        protected SmartDialogBase()
        {
            SnapsToDevicePixels = true;
            ResizeMode = ResizeMode.NoResize;
            SizeToContent = SizeToContent.Manual;
            MinWidth = 200;
            MinHeight = 80;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            Background = (System.Windows.Media.Brush)FindResource("WindowBackgroundBrush");
            Icon = new BitmapImage(new Uri("pack://application:,,,/TalteVan.RSQ;component/Assets/ApplicationIcon.png"));
            ShowInTaskbar = false;

            // The size limit follows the screen holding the main window, so
            // Application.Current.MainWindow must exist before any dialog is constructed.
            Rectangle rect = System.Windows.Forms.Screen.FromHandle(new WindowInteropHelper(Application.Current.MainWindow).Handle).Bounds;
            MaxWidth = Math.Max(MinWidth, rect.Width - 100);
            MaxHeight = Math.Max(MinWidth, rect.Height - 100);

            // UIScale is written with the invariant culture so the XAML parser always gets a dot
            // as decimal separator; for example 1.25 becomes "1.25".
            Template = (ControlTemplate)XamlReader.Parse(@"<ControlTemplate
	xmlns='http://schemas.microsoft.com/winfx/2006/xaml/presentation'
	xmlns:x='http://schemas.microsoft.com/winfx/2006/xaml'
	TargetType ='Window'>
	<Border 
		Background='{Binding Background, RelativeSource={RelativeSource Mode=FindAncestor,AncestorType=Window}}'>
		<Border.LayoutTransform>
			<ScaleTransform ScaleX='" + WpfSettings.UIScale.ToString("#.00", NumberFormatInfo.InvariantInfo) +
"' ScaleY='" + WpfSettings.UIScale.ToString("#.00", NumberFormatInfo.InvariantInfo) + @"' />
		</Border.LayoutTransform>
		<ContentPresenter/>
	</Border>
</ControlTemplate>
");
            Closed += (a, b) =>
            {
                _resultTaskCompletion.SetResult(null);
                IsClosed = true;
            };
        }

        public bool IsClosed { get; private set; }

        public async Task ShowAsync(Window owner)
        {
            //if parent window is closed, then don't open dialog.
            try
            {
                Owner = owner;
            }
            catch
            {
                // If setting the owner throws while the main window is already closed, the dialog
                // is skipped and the method returns; any other failure is rethrown.
                if (WpfContext.MainWindow.IsClosed)
                    return;

                throw;
            }

            if (Width > 0)
            {
                // Only explicit positive sizes are scaled; an unset Width is NaN, fails the
                // comparison and is left alone. For example Width 300 at UIScale 1.5 becomes 450.
                Width *= WpfSettings.UIScale;
            }
            if (Height > 0)
            {
                Height *= WpfSettings.UIScale;
            }
            // This is needed for some reason for the Dialog to show the contents at the right location. The window logic will show the dialog in a wrong location.
            // Show and the set the location and it works.
            PlatformUtilities.DispatcherBeginInvoke(() => ShowDialog());
            await _resultTaskCompletion.Task;
        }
    }
}
