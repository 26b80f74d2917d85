/*
 * Dialog that renames the template selected in the templates model, starting from its current
 * name.
 */
using System.Windows;
using TalteVan.AppLogic.Screens.Shared.Templates;
using TalteVan.Clients.Wpf.Controls.SmartDialog;

namespace TalteVan.Clients.Wpf.Screens.Templates;

public partial class RenameTemplateDialog : SmartDialogWithModel<RenameTemplateScreenModel>
{
    public RenameTemplateDialog(TemplatesScreenModelEx viewModel)
    {
        InitializeComponent();
        ViewModel = new RenameTemplateScreenModel(viewModel, viewModel.SelectedTemplateName);
    }

    private async void Ok(object sender, RoutedEventArgs e)
    {
        // Saving and closing happen only after the name box validates; otherwise the handler
        // returns and the dialog stays open.
        var validated = await _nameValidatedTextBox.ValidateOrShowErrorMessageBox();
        if (validated)
        {
            ViewModel.ValidateAndSave();
            Close();
        }
    }
}
