using System;
using System.Windows.Forms;

namespace PingDSPConverter
{
    static class Program
    {
        /// <summary>
        /// With no arguments the converter is interactive; with LOGFILE=path it converts the files
        /// that parameter file names as soon as the window loads.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            PingConverter form = new PingConverter();
            if (!form.ProcessCommandLine(args))
                return;
            Application.Run(form);
        }
    }
}
