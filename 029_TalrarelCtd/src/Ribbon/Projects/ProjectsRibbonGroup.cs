/*
 * Builds a ribbon group with two buttons that open the add-to-project and remove-from-project
 * dialogs. Both buttons are enabled only while the bound HasSelectedFiles is true.
 */
using System.Windows;
using Talrarel.Ctd.Dialogs.Projects;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.Ribbon.Projects
{
    /// <summary>Ribbon buttons that add the selected files to a project or remove them from one.</summary>
    public sealed class ProjectsRibbonGroup : MvvmRibbonGroup<ProjectsRibbonGroupModel>
    {
        public ProjectsRibbonGroup()
        {
            Header = "Projects";
            var addButton = new Divelements.SandRibbon.Button { Text = "Add to project" };
            // The path is resolved against the button's inherited DataContext.
            addButton.SetBinding(IsEnabledProperty, "HasSelectedFiles");
            // A new dialog is resolved from the view model's Resolver on every click.
            addButton.Activate += (s, e) => ShowDialog(ViewModel.Resolver.Resolve<AddToProjectDialog>());
            var removeButton = new Divelements.SandRibbon.Button { Text = "Remove from project" };
            removeButton.SetBinding(IsEnabledProperty, "HasSelectedFiles");
            removeButton.Activate += (s, e) => ShowDialog(ViewModel.Resolver.Resolve<RemoveFromProjectDialog>());
            Items.Add(addButton);
            Items.Add(removeButton);
        }

        private void ShowDialog(Window dialog)
        {
            // Setting the owner keeps the modal dialog above the window that holds the ribbon.
            dialog.Owner = Window.GetWindow(this);
            dialog.ShowDialog();
        }
    }
}
