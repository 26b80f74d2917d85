/*
 * A chart user control bound to a FilesViewTabModel; the constructor only runs
 * InitializeComponent, and this class defines no event handlers.
 */
using System.Windows;
using System.Windows.Controls;

using System.Windows.Controls.DataVisualization.Charting;

using TalteVan.Globals;
using TalteVan.UI.Mvvm;

using TalteVan.Units;
using TalteVan.Localization;


namespace TalteVan.UI.Views.Files.Charts
{
    /// <summary>
    ///     Interaction logic for FilesViewChartPointVelocities.xaml
    /// </summary>
    public partial class FilesViewChartPointVelocities : UserControlBase<FilesViewTabModel>
    {
        public FilesViewChartPointVelocities()
        {
            InitializeComponent();
        }
    }
}
