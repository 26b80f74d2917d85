/*
 * Opens the .ydff file named by the only command-line argument in a browser window, and adds two
 * buttons, each of which loads the file into a new data session and opens a tool on it. A wrong
 * argument count prints the usage and returns 1. Otherwise the program returns 0 after the window
 * closes.
 */
using System;
using System.Windows.Forms;
using CALDAREX.SessionModel;
using CALDAREX.WinForms.Browsers;
using CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator;
using CALDAREX.WinForms.Diagnostics;

namespace YdffBrowserExample
{
    /// <summary>
    /// Shows the .ydff file named on the command line in the YdffBrowser; the buttons open the
    /// ObjectBrowserDialog and the YdfDataModelGeneratorView on the file's data session.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Windows Forms needs the main thread in a single-threaded apartment.
        /// </summary>
        [STAThread]
        static int Main(string[] args)
        {
            if (args.Length != 1) {
                Console.Error.WriteLine("usage: YdffBrowserExample FILE.ydff");
                return 1;
            }
            string filePath = args[0];

            Application.EnableVisualStyles();
            var form = new Form { Text = System.IO.Path.GetFileName(filePath), Width = 1000, Height = 700 };
            var browser = new YdffBrowser { Dock = DockStyle.Fill };
            var button = new Button { Text = "Object browser...", Dock = DockStyle.Bottom };
            // Each click loads the file again, so every dialog works on its own fresh data
            // session.
            button.Click += (s, e) => ObjectBrowserDialog.ShowDialog(form, filePath, DataSession.LoadYdffFile(filePath), true);
            var generatorButton = new Button { Text = "Data model generator...", Dock = DockStyle.Bottom };
            generatorButton.Click += (s, e) => {
                var view = new YdfDataModelGeneratorView { Dock = DockStyle.Fill };
                view.LoadDataSession(DataSession.LoadYdffFile(filePath));
                // ShowDialog does not dispose the form it shows, so the using block disposes the
                // dialog, and the view inside it, once the dialog closes.
                using (var dialog = new Form { Text = "Data model generator", Width = 1000, Height = 700 }) {
                    dialog.Controls.Add(view);
                    dialog.ShowDialog(form);
                }
            };
            // The fill control is added first, so the two bottom-docked buttons claim their strips
            // and the browser fills the space that is left.
            form.Controls.Add(browser);
            form.Controls.Add(button);
            form.Controls.Add(generatorButton);
            browser.LoadFile(filePath, null);

            Application.Run(form);
            return 0;
        }
    }
}
