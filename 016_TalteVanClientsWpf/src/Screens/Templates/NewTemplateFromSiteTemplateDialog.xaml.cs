/*
 * Dialog that creates a template for a data collection process from a site template after checking
 * the entered name.
 */
using System;
using System.Windows;
using TalteVan.AppLogic.Screens.Shared.Templates;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.Data;

namespace TalteVan.Clients.Wpf.Screens.Templates;

public partial class NewTemplateFromSiteTemplateDialog : SmartDialogWithModel<NewTemplateFromSiteTemplateScreenModel>
{
    public NewTemplateFromSiteTemplateDialog(DataCollectionProcess process, ISiteTemplate siteTemplate)
    {
        InitializeComponent();
        ViewModel = new NewTemplateFromSiteTemplateScreenModel(process, siteTemplate);
    }

    private async void Ok(object sender, RoutedEventArgs e)
    {
        // A failed name check leaves the dialog open; only a valid name reaches saving and Close.
        var validated = await _nameValidatedTextBox.ValidateOrShowErrorMessageBox();
        if (validated)
        {
            ViewModel.ValidateAndSave();
            Close();
        }
    }
}
