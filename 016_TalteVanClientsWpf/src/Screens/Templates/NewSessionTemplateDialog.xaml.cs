/*
 * Dialog for picking a template when starting a new data collection; Select closes it with the
 * model as its result, while the close handler closes it without one.
 */
using System;
using System.Windows;
using System.Windows.Media.Imaging;
using TalteVan.AppLogic.Screens.Shared.Templates;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data;

namespace TalteVan.Clients.Wpf.Screens.Templates;

public partial class NewSessionTemplateDialog : SmartDialogWithModelAndResult<TemplatesScreenModelEx>
{
    public NewSessionTemplateDialog(DataCollectionProcess process)
    {
        InitializeComponent();
        if (process == DataCollectionProcess.MovingBoat || process == DataCollectionProcess.Stationary)
        {
            // The icon path is built from the enum name, for example MovingBoat.png; other
            // processes keep the default icon.
            Icon = new BitmapImage(new Uri("pack://application:,,,/TalteVan.RSQ;component/Assets/ToolBar/" + process + ".png"));
        }
        ViewModel = new TemplatesScreenModelEx(process, TemplatesScreensOperationMode.NewDataCollectionTemplateSelection);
    }

    private void Close(object sender, RoutedEventArgs e)
    {
        Close();
    }

    private void Select(object sender, RoutedEventArgs e)
    {
        Close(ViewModel);
    }
}
