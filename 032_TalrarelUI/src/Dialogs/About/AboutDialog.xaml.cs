using System.Globalization;
using System.Windows;

namespace Talrarel.UI.Dialogs.About
{
    /// <summary>
    /// Interaction logic for AboutDialog.xaml: the program name and version.
    /// </summary>
    public sealed partial class AboutDialog : Window
    {
        public AboutDialog()
        {
            InitializeComponent();
            _versionTextBlock.Text = string.Format(CultureInfo.CurrentCulture, "{0}", typeof(AboutDialog).Assembly.GetName().Version);
        }
    }
}
