/*
 * Shows the Windows Forms folder picker from WPF code, passing the WPF window's native handle
 * wrapped in a small IWin32Window adapter as the dialog's owner.
 */
namespace Talrarel.UI {
    using System;
    using System.Windows.Interop;
    using WinForms = System.Windows.Forms;

    /// <summary>
    /// Program services taken from Windows Forms.
    /// </summary>
    public static class WinFormsDependencies {
        /// <summary>
        /// Lets the user pick a folder; null when cancelled.
        /// </summary>
        public static string ShowBrowseForFolderDialog(WindowInteropHelper owner, string description, string selectedPath, bool showNewFolderButton) {
            // A null selectedPath is replaced with an empty string, and the using block disposes
            // the dialog after the path is read.
            using(var dialog = new WinForms.FolderBrowserDialog { Description = description, SelectedPath = selectedPath ?? "", ShowNewFolderButton = showNewFolderButton }) {
                // Any result other than OK returns null.
                return dialog.ShowDialog(new OwnerWindow(owner.Handle)) == WinForms.DialogResult.OK ? dialog.SelectedPath : null;
            }
        }

        /// <summary>
        /// Adapts a raw handle to the owner type ShowDialog accepts.
        /// </summary>
        private sealed class OwnerWindow : WinForms.IWin32Window {
            public OwnerWindow(IntPtr handle) {
                Handle = handle;
            }

            public IntPtr Handle { get; private set; }
        }
    }
}
