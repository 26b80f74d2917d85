/*
 * Measures a tagline azimuth over the C4 connection and writes the accepted value into the system
 * configuration screen model the caller supplies. Start sets the view model running, and Accept
 * copies its TaglineAzimuth into that configuration and closes the dialog.
 */
using TalteVan.AppLogic.Screens.Stationary.DataEditing;
using TalteVan.AppLogic.Screens.Stationary.TaglineAzimuth;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;

namespace TalteVan.Clients.Wpf.Screens.Stationary.TaglineAzimuth
{
  public partial class TaglineAzimuthDialog : SmartDialogWithModel<TaglineAzimuthScreenModel>
  {
    /// <summary>
    /// Holds the caller's configuration model so that Accept can write into it directly.
    /// </summary>
    private SystemConfigurationScreenModel _systemConfigurationScreenModel;

    public TaglineAzimuthDialog(
      C4ConnectionHolder c4ConnectionHolder,
      SystemConfigurationScreenModel systemConfigurationScreenModel)
    {
      _systemConfigurationScreenModel = systemConfigurationScreenModel;

      InitializeComponent();

      ViewModel = new TaglineAzimuthScreenModel(c4ConnectionHolder);
    }

    private void Start(object sender, System.Windows.RoutedEventArgs e)
    {
      ViewModel.IsRunning = true;
    }

    private void Accept(object sender, System.Windows.RoutedEventArgs e)
    {
      _systemConfigurationScreenModel.TaglineAzimuth.SetNativeValue(ViewModel.TaglineAzimuth);
      Close();

    }
  }
}
