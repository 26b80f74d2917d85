/*
 * Code-behind for the data-download ribbon tab, typed to DataDownloadViewModel, that only loads
 * its XAML.
 */
using Talrarel.Framework.UI;

namespace Talrarel.UI.Views.DataDownload
{
    /// <summary>
    /// Interaction logic for DataDownloadRibbonTab.xaml
    /// </summary>
    public sealed partial class DataDownloadRibbonTab : MvvmRibbonTab<DataDownloadViewModel>
    {
        public DataDownloadRibbonTab()
        {
            InitializeComponent();
        }
    }
}
