/*
 * Builds the export window in code on top of MvvmWindow, with combo boxes and checkboxes bound by
 * property name to ExportDialogModel. A ProgressPanel is bound to the model's status, progress and
 * error text. The Export button asks for a destination, a folder or a file depending on packaging,
 * and hands it to RunExport. Closing is refused while a run is Running or Canceling.
 * SummaryExportDialog reuses the same window with isSummary set, which hides the packaging, sample
 * list and measurement choices.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using Talrarel.Ctd.CommonControls.Progress;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Export;
using Talrarel.Ctd.Utilities;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.Dialogs.Export
{
    /// <summary>Chooses what to export and where, then runs the export.</summary>
    public class ExportDialog : MvvmWindow<ExportDialogModel>
    {
        /// <summary>
        /// Read again in ExportButtonClick, so a summary always saves to a single file whatever
        /// ExportPackaging holds.
        /// </summary>
        private readonly bool _isSummary;

        public ExportDialog(ExportDialogModel viewModel)
            : this(viewModel, false)
        {
        }

        protected ExportDialog(ExportDialogModel viewModel, bool isSummary)
        {
            _isSummary = isSummary;
            ViewModel = viewModel;
            Title = isSummary ? "Summary export" : "Export";
            Width = 420;
            SizeToContent = SizeToContent.Height;
            WindowStartupLocation = WindowStartupLocation.CenterOwner;

            var panel = new StackPanel { Margin = new Thickness(8) };
            var translator = new EnumTranslator();
            panel.Children.Add(Combo(viewModel.FileSelectionForExportComboItems, "FileSelectionForExport", translator));
            panel.Children.Add(Combo(Enum.GetValues(typeof(ExportFormat)), "ExportFormat", translator));
            if (!isSummary)
            {
                panel.Children.Add(Combo(Enum.GetValues(typeof(ExportPackaging)), "ExportPackaging", translator));
                panel.Children.Add(Combo(Enum.GetValues(typeof(SampleListType)), "SampleListType", translator));
                // Each FieldModel gets one checkbox, with the field as its own data context, so
                // "IsSelected" binds to that field rather than to the dialog model.
                foreach (var field in viewModel.Fields)
                {
                    var checkBox = new CheckBox { Content = field.CtdMeasurement.Name, DataContext = field, Margin = new Thickness(0, 2, 0, 0) };
                    checkBox.SetBinding(System.Windows.Controls.Primitives.ToggleButton.IsCheckedProperty, "IsSelected");
                    panel.Children.Add(checkBox);
                }
            }
            var progress = new ProgressPanel { Margin = new Thickness(0, 8, 0, 0) };
            progress.SetBinding(ProgressPanel.StatusProperty, "ProcessingStatus");
            progress.SetBinding(ProgressPanel.ProgressProperty, "ExportProgress");
            progress.SetBinding(ProgressPanel.ErrorMessageProperty, "ExportErrorMessage");
            progress.CancelClick += (s, e) => ViewModel.CancelExport();
            progress.ErrorClick += (s, e) => Close();
            progress.SuccessClick += (s, e) => Close();
            panel.Children.Add(progress);
            var exportButton = new Button { Content = "Export", MinWidth = 75, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 8, 0, 0) };
            exportButton.Click += ExportButtonClick;
            panel.Children.Add(exportButton);
            Content = panel;
            // Cancelling Closing while the worker runs keeps the window open until the run reaches
            // Success or Error.
            Closing += (s, e) => e.Cancel = ViewModel.ProcessingStatus == ProcessingStatus.Running || ViewModel.ProcessingStatus == ProcessingStatus.Canceling;
        }

        private static ComboBox Combo(System.Collections.IEnumerable items, string path, EnumTranslator translator)
        {
            var comboBox = new ComboBox { ItemsSource = items, Margin = new Thickness(0, 0, 0, 4) };
            comboBox.SetBinding(System.Windows.Controls.Primitives.Selector.SelectedItemProperty, path);
            var template = new DataTemplate();
            var text = new FrameworkElementFactory(typeof(TextBlock));
            // The binding has no path, so the whole item, an enum value, goes through the
            // EnumTranslator as converter to become the displayed text.
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding { Converter = translator });
            template.VisualTree = text;
            comboBox.ItemTemplate = template;
            return comboBox;
        }

        private void ExportButtonClick(object sender, RoutedEventArgs e)
        {
            string outputPath;
            // Folder packaging needs a directory, so a folder browser is shown. Cancelling either
            // picker returns without starting an export.
            if (!_isSummary && ViewModel.ExportPackaging == ExportPackaging.Folder)
            {
                using (var dialog = new System.Windows.Forms.FolderBrowserDialog())
                {
                    if (dialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                        return;
                    outputPath = dialog.SelectedPath;
                }
            }
            else
            {
                bool zip = !_isSummary && ViewModel.ExportPackaging == ExportPackaging.ZipFile;
                // A zip package always gets ".zip"; otherwise the extension comes from the export
                // format. The filter is built from it, e.g. ".zip" gives "ZIP (*.zip)|*.zip",
                // which relies on the extension starting with a dot.
                string extension = zip ? ".zip" : CtdExporter.GetExtension(ViewModel.ExportFormat);
                var dialog = new SaveFileDialog { Filter = extension.Substring(1).ToUpperInvariant() + " (*" + extension + ")|*" + extension };
                if (dialog.ShowDialog(this) != true)
                    return;
                outputPath = dialog.FileName;
            }
            ViewModel.RunExport(outputPath);
        }
    }

    public sealed class SummaryExportDialog : ExportDialog
    {
        public SummaryExportDialog(SummaryExportDialogModel viewModel)
            : base(viewModel, true)
        {
        }

        /// <summary>
        /// Hides the base property behind the derived type. The cast holds because the only
        /// constructor passes a SummaryExportDialogModel to the base.
        /// </summary>
        public new SummaryExportDialogModel ViewModel
        {
            get { return (SummaryExportDialogModel)base.ViewModel; }
        }
    }
}
