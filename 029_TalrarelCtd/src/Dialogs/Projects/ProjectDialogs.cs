/*
 * Builds two windows, one for adding files to a project and one for removing them from one. Both
 * are laid out by ProjectDialogLayout.Create as a project combo box, a ProgressPanel and an OK
 * button, all bound by property name to the window's view model. OK runs the model's update, the
 * panel's cancel button calls the model's cancel, and either finish button closes the window.
 * Closing is refused while the model reports Running or Canceling.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Talrarel.Ctd.CommonControls.Progress;

namespace Talrarel.Ctd.Dialogs.Projects
{
    /// <summary>Adds the selected files to an existing or a new project.</summary>
    public sealed class AddToProjectDialog : Window
    {
        public AddToProjectDialog(AddToProjectDialogModel viewModel)
        {
            // The string paths passed to Create bind against this data context.
            DataContext = viewModel;
            var panel = ProjectDialogLayout.Create(this, "Add to project", "ExistingProjects", "SelectedExistingProject", "UpdateProgress", "UpdateErrorMessage",
                                                   () => viewModel.RunUpdate(), () => viewModel.CancelUpdate());
            var newName = new TextBox { Margin = new Thickness(0, 4, 0, 0) };
            // UpdateSourceTrigger.PropertyChanged pushes each keystroke to NewProjectName, rather
            // than only when the box loses focus.
            newName.SetBinding(TextBox.TextProperty, new Binding("NewProjectName") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            // Index 1 puts the new-name box after the project combo box and before the progress
            // panel. Inserting there leaves the OK button as the last child, which the cast that
            // follows relies on.
            panel.Children.Insert(1, newName);
            ((Button)panel.Children[panel.Children.Count - 1]).SetBinding(IsEnabledProperty, "IsDataOk");
            Closing += (s, e) => e.Cancel = viewModel.ProcessingStatus == ProcessingStatus.Running || viewModel.ProcessingStatus == ProcessingStatus.Canceling;
        }
    }

    /// <summary>Takes the selected files out of one of their projects.</summary>
    public sealed class RemoveFromProjectDialog : Window
    {
        public RemoveFromProjectDialog(RemoveFromProjectDialogModel viewModel)
        {
            DataContext = viewModel;
            ProjectDialogLayout.Create(this, "Remove from project", "Projects", "SelectedProject", "UpdateProgress", "UpdateErrorMessage",
                                       () => viewModel.RunUpdate(), () => viewModel.CancelUpdate());
            Closing += (s, e) => e.Cancel = viewModel.ProcessingStatus == ProcessingStatus.Running || viewModel.ProcessingStatus == ProcessingStatus.Canceling;
        }
    }

    internal static class ProjectDialogLayout
    {
        public static StackPanel Create(Window window, string title, string projectsPath, string selectedProjectPath, string progressPath,
                                        string errorPath, System.Action run, System.Action cancel)
        {
            window.Title = title;
            window.Width = 360;
            window.SizeToContent = SizeToContent.Height;
            window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            var panel = new StackPanel { Margin = new Thickness(8) };
            var projects = new ComboBox { DisplayMemberPath = "Name" };
            projects.SetBinding(ItemsControl.ItemsSourceProperty, projectsPath);
            projects.SetBinding(Selector.SelectedItemProperty, selectedProjectPath);
            panel.Children.Add(projects);
            var progress = new ProgressPanel { Margin = new Thickness(0, 8, 0, 0) };
            progress.SetBinding(ProgressPanel.StatusProperty, "ProcessingStatus");
            progress.SetBinding(ProgressPanel.ProgressProperty, progressPath);
            progress.SetBinding(ProgressPanel.ErrorMessageProperty, errorPath);
            progress.CancelClick += (s, e) => cancel();
            progress.ErrorClick += (s, e) => window.Close();
            progress.SuccessClick += (s, e) => window.Close();
            panel.Children.Add(progress);
            var okButton = new Button { Content = "OK", MinWidth = 75, IsDefault = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            // The OK button only starts the run; the progress panel's success or error buttons are
            // what close the window.
            okButton.Click += (s, e) => run();
            panel.Children.Add(okButton);
            window.Content = panel;
            // The panel is returned so callers can add controls. Its first child is the project
            // combo box and its last is the OK button.
            return panel;
        }
    }
}
