/*
 * Starts the application on an STA thread: enables visual styles and GDI text rendering for
 * controls, then runs frmMain's message loop until that form closes.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

[assembly: InternalsVisibleTo("DRAROVIO.Tests")]

namespace DRAROVIO
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }
    }
}
