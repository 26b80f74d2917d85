/*
 * Code-behind for the translator window, which binds a new view model and handles its menu and
 * closing events. New, Open, New-from-existing and closing first go through CheckDirty, which may
 * call SaveChanges so unsaved edits can be kept. Saving moves the previous file aside as a .bak
 * and writes only the translated rows. CSV export, clipboard merge and auto-translate all read or
 * write the view model's rows.
 */
using Microsoft.Win32;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Globals.Tools;
using TalteVan.Localization;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TalteVan.Clients.Wpf.Screens.Translator
{
    public sealed partial class TranslatorWindow : Window
    {
        #region Properties

        public TranslatorWindowModel ViewModel { get; }

        #endregion

        #region Constructors

        public TranslatorWindow()
        {
            this.ViewModel = new TranslatorWindowModel();
            this.InitializeComponent();
            this.DataContext = this.ViewModel;
        }

        #endregion

        #region Private Methods

        private void FormClosing(object sender, CancelEventArgs e)
        {
            // Cancelling the event keeps the window open when the user picks Cancel in the save
            // prompt or when the save itself fails.
            if (!CheckDirty())
                e.Cancel = true;
        }

        /// <summary>
        /// Returns true only when the file was written; forceSelectName asks for a path even when
        /// one is already set, as Save As does.
        /// </summary>
        private bool SaveChanges(bool forceSelectName)
        {
            if (LocalizationUtilities.CheckCultureNameIsValid(ViewModel.CultureName) == false)
            {
                MessageBox.Show(this, "Please specify the language first.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }

            if (forceSelectName || String.IsNullOrEmpty(ViewModel.WorkingFilePath))
            {
                SaveFileDialog sfd = new SaveFileDialog()
                {
                    Filter = "Language File|*.lang-rsq",
                    CheckPathExists = true,
                    AddExtension = true
                };

                if (sfd.ShowDialog(this) == false)
                    return false;

                ViewModel.WorkingFilePath = sfd.FileName;
            }

            try
            {
                // For a working file "strings.lang-rsq" the backup is "strings.bak"; any older
                // backup is deleted first because File.Move does not overwrite an existing target.
                string backupFilePath = Path.ChangeExtension(ViewModel.WorkingFilePath, "bak");
                if (File.Exists(backupFilePath))
                    File.Delete(backupFilePath);
                if (File.Exists(ViewModel.WorkingFilePath))
                    File.Move(ViewModel.WorkingFilePath, backupFilePath);

                // Only rows with a non-empty translation are written, together with the culture
                // name; if writing fails, the previous content stays in the .bak file.
                using (var stream = File.Create(ViewModel.WorkingFilePath))
                    new Translation(ViewModel.CultureName, ViewModel.Fields.Select(f => f.TranslatedField).Where(f => !String.IsNullOrEmpty(f.TranslatedValue)).ToList()).ExportToCsv(stream);

                ViewModel.IsDirty = false;
                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
        }

        private bool CheckDirty()
        {
            if (ViewModel.IsDirty)
            {
                // Yes saves to the current path, asking for one if none is set; No falls through
                // to return true, so the caller goes on and the edits are discarded.
                var dialogOut = MessageBox.Show(this, "Save changes?", "New File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
                if (dialogOut == MessageBoxResult.Cancel)
                    return false;
                if (dialogOut == MessageBoxResult.Yes)
                    if (!SaveChanges(false))
                        return false;
                // otherwise ignore any changes
            }

            return true;
        }

        private void NewFile(object sender, RoutedEventArgs e)
        {
            if (!CheckDirty()) return;

            // Rows get the ids and English originals of the current translation with no translated
            // text; SetFields also resets the filter and the dirty flag, while the culture name is
            // left as it was.
            this.ViewModel.SetFields(Lang.CurrentTranslation
                .Select(f => new TranslatedField(f.Id, f.OriginalValue, null))
                .ToList());
            this.ViewModel.WorkingFilePath = null;
        }

        private void OpenFile(object sender, RoutedEventArgs e)
        {
            if (!CheckDirty()) return;

            OpenFileDialog ofd = new OpenFileDialog()
            {
                Filter = "Language File|*.lang-rsq",
                Multiselect = false,
                CheckFileExists = true,
                CheckPathExists = true
            };

            if (ofd.ShowDialog(this) == false)
                return;

            // The path is cleared before loading, so if reading fails the old rows remain but a
            // later Save asks for a new name instead of overwriting the file that was open.
            ViewModel.WorkingFilePath = null;
            try
            {
                Translation translationData;
                using (var stream = File.OpenRead(ofd.FileName))
                    translationData = Lang.LoadTranslationData(stream);
                // SetFields runs before the culture and path are set and clears the dirty flag, so
                // the loaded file starts clean.
                ViewModel.SetFields(translationData);
                ViewModel.CultureName = translationData.CultureName;
                ViewModel.WorkingFilePath = ofd.FileName;
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void SaveFile(object sender, RoutedEventArgs e)
        {
            this.SaveChanges(false);
        }

        private void SaveAsFile(object sender, RoutedEventArgs e)
        {
            // Holding Ctrl and Shift while service mode is off opens the service command dialog
            // instead of saving; once service mode is on, Save As behaves normally.
            if (!ViewModel.IsServiceModeEnabled && ((Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) && ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift))
            {
                var ss = new ServiceCommandDialog();
                ss.Owner = this;
                if (ss.ShowDialog() == true)
                    ViewModel.IsServiceModeEnabled = true;
            }
            else
            {
                this.SaveChanges(true);
            }
        }

        private void ClearFilter(object sender, RoutedEventArgs e)
        {
            this.ViewModel.Filter = "";
        }

        private void AutoTranslateBlanks(object sender, RoutedEventArgs e)
        {
            // make sure we have entries that are blank in the current selection
            if (ViewModel.FilteredFields.Count == 0)
            {
                MessageBox.Show(this, "Nothing to do - please clear the filter and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            // Only rows in the current filtered view whose translation is null or empty are sent,
            // so existing translations are left alone.
            DoTranslation(ViewModel.FilteredFields.Where(f => string.IsNullOrEmpty(f.TranslatedValue)).ToList());
        }

        private void DoTranslation(IEnumerable<TranslatedFieldModel> fields)
        {
            if (ViewModel.AutoTranslateInProgress)
            {
                MessageBox.Show(this, "Please wait for the current auto-translate operation to finish.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }
            if (LocalizationUtilities.CheckCultureNameIsValid(ViewModel.CultureName) == false)
            {
                MessageBox.Show(this, "Please specify the language first.", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            try
            {
                // AutoTranslate returns once its worker thread starts, and per-field failures are
                // handled on that thread, so this catch only sees errors raised before the thread
                // starts.
                ViewModel.AutoTranslate(fields);
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        private void CopyEnglishTexts(object sender, RoutedEventArgs e)
        {
            // Each assignment goes through the row setter, so only rows whose value actually
            // changes become dirty, and whitespace-only originals are stored as null.
            foreach (var tfm in ViewModel.Fields)
                tfm.TranslatedValue = tfm.OriginalValue;
        }

        private void NewFromExisting(object sender, RoutedEventArgs e)
        {
            if (!CheckDirty()) return;

            var dlg = new ImportExistingLanguageDialog(this);
            dlg.Owner = this;
            dlg.ShowDialog();
        }

        private void ExportCsv(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog()
            {
                Filter = "CSV files|*.csv",
                CheckPathExists = true,
                AddExtension = true
            };

            if (sfd.ShowDialog(this) != true)
                return;

            // Exports every row, not only the filtered ones, including rows with no translation;
            // neither the working file path nor the dirty flag changes.
            ExportToCsvHelper(sfd.FileName, ViewModel.CultureName, ViewModel.Fields);
        }

        private static void ExportToCsvHelper(string filePath, string cultureName, IEnumerable<TranslatedFieldModel> fields)
        {
            // For culture "de" the header reads "CultureName,en,de", matching the header row that
            // PasteMergeClipboardContents drops.
            var content = new StringBuilder();
            // first line header
            content.AppendLine("CultureName,en," + cultureName);
            foreach (var field in fields)
                content.AppendLine(field.Id + "," + CsvEncodeValue(field.OriginalValue) + "," + CsvEncodeValue(field.TranslatedValue));
            File.WriteAllText(filePath, content.ToString(), Encoding.UTF8);
        }

        /// <summary>
        /// Null text becomes an empty cell; a stored "|" becomes a line break, which then forces
        /// the value into quotes.
        /// </summary>
        private static string CsvEncodeValue(string text)
        {
            text = (text ?? "").Replace("|", "\r\n"); // convert newlines to real newlines for the CSV file.
            // Quoting is applied only when needed: Say "Hi", Bob becomes "Say ""Hi"", Bob",
            // wrapped in quotes with each inner quote doubled, while Hello stays Hello.
            if (text.Contains(",") || text.Contains("\"") || text.Contains("\r") || text.Contains("\n"))
            {
                var builder = new StringBuilder();
                builder.Append("\"");
                foreach (char c in text)
                {
                    builder.Append(c);
                    if (c == '\"')
                        builder.Append("\"");
                }
                builder.Append("\"");
                return builder.ToString();
            }
            return text;
        }

        private void ExportAllExistingTranslationsToCsv(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd = new SaveFileDialog()
            {
                Filter = "CSV files|*.csv",
                CheckPathExists = true,
                AddExtension = true
            };

            if (sfd.ShowDialog(this) != true)
                return;

            foreach (var name in LocalizationUtilities.GetLanguagesList())
            {
                // A failure for one language is shown, and the loop continues with the next.
                try
                {
                    var translation = Lang.LoadTranslationData(LocalizationUtilities.OpenLanguageFile(name));
                    // Each language gets its own file beside the chosen one, named from the chosen
                    // base name plus the language name: strings.csv and de give stringsde.csv. The
                    // wrapper rows exist only for the helper and are not added to the view model.
                    ExportToCsvHelper(Path.Combine(Path.GetDirectoryName(sfd.FileName), Path.GetFileNameWithoutExtension(sfd.FileName) + name + ".csv"), translation.CultureName, translation.Select((tf, ix) => new TranslatedFieldModel(ViewModel, tf, ix)));
                }
                catch (Exception ex)
                {
                    MessageBox.Show(this, ex.Message, "Error");
                }
            }
            this.Close();
        }

        private void PasteMergeClipboardContents(object sender, RoutedEventArgs e)
        {
            try
            {
                if (!Clipboard.ContainsText())
                    throw new ApplicationException("No text in clipboard");

                List<string[]> rows = ExcelClipboardParser.ParseExcelClipboard(Clipboard.GetText(TextDataFormat.UnicodeText)).ToList();

                // Every row must have exactly three cells: id, original and translation, in the
                // order ExportToCsvHelper writes them.
                if (rows.Where(r => r.Length != 3).ToList().Any())
                    throw new ApplicationException("Not all rows contain 3 fields");

                rows = rows.Where(l => !l[0].Equals("CultureName", StringComparison.OrdinalIgnoreCase)).ToList(); // don't care about header

                // Ids not found among the window's rows are collected first, so the paste is
                // rejected before any row is changed.
                var missingIds = rows.Select(r => r[0]).Where(id => ViewModel.Fields.All(f => f.Id != id)).ToList();

                // Iterates over a copy because missingIds and rows both change inside the loop;
                // each such id also drops the first row that carries it.
                foreach (string missingId in missingIds.ToArray())
                {
                    if (missingId.StartsWith("StatusIcons_")) // handle old formats only
                    {
                        missingIds.Remove(missingId);
                        rows.Remove(rows.First(d => d[0] == missingId));
                    }
                }

                // Any remaining unknown id aborts the whole paste and lists those ids.
                if (missingIds.Any())
                    throw new ApplicationException("Missing IDs:\r\n" + String.Join("\r\n", missingIds));

                // we should be the right format, just merge now
                foreach (var row in rows)
                    ViewModel.Fields.First(f => f.Id == row[0]).TranslatedValue = row[2];
            }
            catch (Exception ex)
            {
                MessageBox.Show(this, ex.Message, "Error");
            }
        }
        #endregion
    }
}
