/*
 * A chart user control bound to a FilesViewTabModel; the constructor only builds the content from
 * its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Files.Charts
{
    /// <summary>
    /// Interaction logic for FilesViewChartPointSnr.xaml
    /// </summary>
    public partial class FilesViewChartPointSnr : UserControlBase<FilesViewTabModel>
    {
        public FilesViewChartPointSnr()
        {
            InitializeComponent();
        }
    }
}
