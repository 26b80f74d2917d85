/*
 * Code-behind for the LabAdv driver message panel. It only loads the XAML-defined layout through
 * InitializeComponent.
 */
using System.Windows;
using TalteVan.Framework.Communication.Probe;

using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Controls.MessageBox;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Views.LabAdv.Data;

namespace TalteVan.UI.Views.LabAdv.Tools
{
    /// <summary>
    /// Interaction logic for LabAdvDriverMessagePanel.xaml
    /// </summary>
    public partial class LabAdvDriverMessagePanel
    {
        public LabAdvDriverMessagePanel()
        {
            InitializeComponent();
        }
    }
}
