using System;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace TalteVan.UI.Utilities
{
    /// <summary>
    /// The Win32 window holding a WPF element, as the owner the Windows Forms dialogs take.
    /// </summary>
    public class Win32Window : System.Windows.Forms.IWin32Window
    {
        public Win32Window(Visual visual)
        {
            var source = PresentationSource.FromVisual(visual) as HwndSource;
            Handle = source == null ? IntPtr.Zero : source.Handle;
        }

        public IntPtr Handle { get; private set; }
    }
}
