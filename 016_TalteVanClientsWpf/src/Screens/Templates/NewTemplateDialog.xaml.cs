/*
 * Dialog that creates a new template through a name-validated text box and a model built on the
 * given templates screen model.
 */
using System.Windows;
using TalteVan.AppLogic.Screens.Shared.Templates;
using TalteVan.Clients.Wpf.Controls.SmartDialog;

namespace TalteVan.Clients.Wpf.Screens.Templates;

public partial class NewTemplateDialog : SmartDialogWithModel<NewTemplateScreenModel>
{
    public NewTemplateDialog(TemplatesScreenModelEx viewModel)
    {
        InitializeComponent();
        ViewModel = new NewTemplateScreenModel(viewModel);
    }

    private async void Ok(object sender, RoutedEventArgs e)
    {
        // If the name fails validation the handler returns with the dialog still open; saving runs
        // only afterwards.
        var validated = await _nameValidatedTextBox.ValidateOrShowErrorMessageBox();
        if (validated)
        {
            // If creation throws, Close is not reached.
            ViewModel.ValidateAndSave();
            Close();
        }
    }
}
