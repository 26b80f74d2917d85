/*
 * Wraps a native window handle as a Windows Forms IWin32Window, taken either directly or from the
 * HwndSource that hosts a WPF visual.
 */
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

namespace TalteVan.Clients.Wpf.Tools
{   public class Win32Window : System.Windows.Forms.IWin32Window
    {
        public Win32Window(Visual visual)
        {
            // If the visual is not hosted in an HwndSource, Handle stays zero.
            if (PresentationSource.FromVisual(visual) is HwndSource source)
            {
                Handle = source.Handle;
            }
        }

        public Win32Window(nint handle)
        {
            Handle = handle;
        }

        public nint Handle { get; private set; }
    }
}
