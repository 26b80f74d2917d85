/*
 * Code-behind for a window that edits one translation, held as a list of field models on
 * ViewModel, which is also the window's DataContext. Actions that would discard unsaved edits
 * (new, open, new-from-existing, closing) first pass through CheckDirty, which may call
 * SaveChanges. SaveChanges keeps the previous file as a .bak next to it and writes the fields
 * through LangOperations.ExportToCsv. Three-column CSV text (id, original, translated) is written
 * by ExportToCsvHelper and read back by OpenFile and PasteMergeClipboardContents.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Win32;
using TalteVan.Localization;
using TalteVan.Globals;
using TalteVan.Globals.Common;

// ReSharper disable LocalizableElement

namespace TalteVan.Translator
{
    /// <summary>
    /// Interaction logic for TranslatorWindow.xaml
    /// </summary>
    public sealed partial class TranslatorWindow
    {
        /// <summary>
        /// Per-user folder for custom languages; the constructor creates it if it does not exist
        /// yet.
        /// </summary>
        public static readonly string LanguagesFolder = Path.Combine(GlobalConstants.ApplicationSettingsFolder, "Custom Languages");

        /// <exclude />
        public TranslatorWindowModel ViewModel { get; private set; }

        /// <exclude />
        public TranslatorWindow()
        {
            if (!Directory.Exists(LanguagesFolder)) {
                Directory.CreateDirectory(LanguagesFolder);
            }
            // ViewModel is built before InitializeComponent and only then set as DataContext, so
            // XAML bindings resolve against this instance.
            ViewModel = new TranslatorWindowModel();
            InitializeComponent();
            DataContext = ViewModel;
        }

        /// <summary>
        /// Cancels the close when CheckDirty returns false, which means the user pressed Cancel or
        /// chose to save and the save did not complete.
        /// </summary>
        private void FormClosing(object sender, CancelEventArgs e)
        {
            if ( !CheckDirty()) {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Save the translation.
        /// </summary>
        /// <param name="forceSelectName">If <b>true</b>, always pop up the open file dialog box.  If <b>false</b>, use the
        /// existing filename.</param>
        /// <returns><b>true</b> if the data was saved.</returns>
        private bool SaveChanges(bool forceSelectName)
        {
            var cultureName = ViewModel.CultureName;
            // The culture is checked before any dialog opens, so a translation is never written
            // without a valid language.
            if ( !Localization.LangOperations.CheckCultureNameIsValid(cultureName)) {
                MessageBox.Show(this, "Please specify the language first.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
            // The file dialog appears for Save As, or for a plain Save when no file has been
            // chosen or opened yet.
            if (forceSelectName || string.IsNullOrEmpty(ViewModel.WorkingFilePath)) {
                var dialog = new SaveFileDialog { Filter = "Language File|*.lang", CheckPathExists = true, AddExtension = true};
                if (dialog.ShowDialog(this) == false) {
                    return false;
                }
                ViewModel.WorkingFilePath = dialog.FileName;
            }
            try {
                // For "de.lang" the backup is "de.bak". The old backup is deleted first because
                // File.Move fails when the destination exists. If the export then throws, the
                // previous content survives as the .bak and IsDirty stays true.
                var fileNameBackup = Path.ChangeExtension(ViewModel.WorkingFilePath, ".bak");
                if (File.Exists(fileNameBackup)) {
                    File.Delete(fileNameBackup);
                }
                if (File.Exists(ViewModel.WorkingFilePath)) {
                    File.Move(ViewModel.WorkingFilePath, fileNameBackup);
                }
                // Fields are written in their current order, each as its TranslatedField.
                LangOperations.ExportToCsv(ViewModel.WorkingFilePath, new Translation(ViewModel.CultureName, ViewModel.Fields.Select(f => f.TranslatedField).ToList()));
                ViewModel.IsDirty = false;
                return true;
            } catch (Exception errSave) {
                MessageBox.Show(this, errSave.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return false;
            }
        }

        /// <summary>
        /// Check to see if the translation has changed since the last save time.
        /// </summary>
        /// <returns><b>true</b> if OK to continue, false if the user pressed cancel.</returns>
        private bool CheckDirty()
        {
            if (ViewModel.IsDirty) {
                // Yes saves to the current path (asking for a name only when there is none), No
                // discards the edits, and Cancel aborts the caller's action.
                var result = MessageBox.Show(this, "Save changes?", "New File", MessageBoxButton.YesNoCancel, MessageBoxImage.Question, MessageBoxResult.Yes);
                if (result == MessageBoxResult.Cancel) {
                    return false;
                }
                if (result == MessageBoxResult.Yes) {
                    if ( !SaveChanges(false)) {
                        return false;
                    }
                }
            }
            return true;
        }

        private void NewFile(object sender, RoutedEventArgs e)
        {
            if ( !CheckDirty()) {
                return;
            }
            // Starts from the ids and original texts of Lang.CurrentTranslation with every
            // translated value null. Clearing the path makes the next Save ask for a file name.
            ViewModel.SetFields(Lang.CurrentTranslation.Select(f => new TranslatedField(f.Id, f.OriginalValue, null)).ToList());
            ViewModel.WorkingFilePath = null;
        }

        private void OpenFile(object sender, RoutedEventArgs e)
        {
            if ( !CheckDirty()) {
                return;
            }
            var dialog = new OpenFileDialog { Filter = "Language File|*.lang|CSV Exports|*.csv", Multiselect = false,  CheckFileExists = true, CheckPathExists = true};
            if (dialog.ShowDialog(this) == false) {
                return;
            }
            // Cleared before parsing, so if reading fails the path stays null and a later Save
            // asks for a name rather than reusing the previous file.
            ViewModel.WorkingFilePath = null;
            try {
                Translation t;
                if (dialog.FileName.EndsWith(".lang", StringComparison.OrdinalIgnoreCase)) {
                    t = Lang.ParseTranslationData(File.ReadAllText(dialog.FileName, Encoding.UTF8));
                } else {
                    var lineItems = CsvParser.ParseCsv(File.ReadAllText(dialog.FileName, Encoding.UTF8));
                    // A row with more than three columns rejects the whole file.
                    if (lineItems.Any(items => items.Length > 3)) {
                        throw new InvalidDataException();
                    }
                    // Rows whose cells are all empty are dropped, and the rest keep only the id
                    // and the translation. "Title,Save,Speichern" becomes ["Title","Speichern"],
                    // and "Title,Save" becomes ["Title",""]. The header "CultureName,en,de"
                    // written by ExportToCsvHelper becomes "CultureName,de".
                    lineItems = lineItems.Where(items => items.Any(li => !string.IsNullOrEmpty(li))).Select(items => new[] { items[0], items.Length < 3 ? "" : items[2] }).ToArray();
                    // The two-column rows are rejoined with CRLF, quoting cells where needed, and
                    // then parsed by the same routine used for .lang files.
                    t = Lang.ParseTranslationData(string.Join("\r\n", lineItems.Select(items => string.Join(",", items.Select(item => GlobalUtilities.QuoteCsvFieldValueIfNeeded(item))))));
                }
                // Fields, culture and path are replaced only after parsing succeeded, so a failed
                // open leaves the current fields unchanged.
                ViewModel.SetFields(t);
                ViewModel.CultureName = t.CultureName;
                ViewModel.WorkingFilePath = dialog.FileName;
            } catch (Exception errOpen) {
                MessageBox.Show(this, errOpen.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void SaveFile(object sender, RoutedEventArgs e)
        {
            SaveChanges(false);
        }

        private void SaveAsFile(object sender, RoutedEventArgs e)
        {
            // Holding Ctrl+Shift while service mode is off opens the service dialog instead of
            // saving. Service mode is enabled only when that dialog returns true, and nothing is
            // saved in either case. Once service mode is on, the same keys perform a normal Save
            // As.
            if ( !ViewModel.IsServiceModeEnabled && (Keyboard.Modifiers & ModifierKeys.Control) == ModifierKeys.Control && (Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift) {
                var dialog = new ServiceCommandDialog { Owner = this };
                if (dialog.ShowDialog() == true) {
                    ViewModel.IsServiceModeEnabled = true;
                }
                return;
            }
            SaveChanges(true);
        }

        private void ClearFilter(object sender, RoutedEventArgs e)
        {
            ViewModel.Filter = "";
        }

        private void AutoTranslateBlanks(object sender, RoutedEventArgs e)
        {
            // When the filter hides every field, nothing is sent. Otherwise only filtered fields
            // whose translation is null or empty are sent.
            if (ViewModel.FilteredFields.Count == 0) {
                MessageBox.Show(this, "Nothing to do - please clear the filter and try again.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            DoTranslation(ViewModel.FilteredFields.Where(f => string.IsNullOrEmpty(f.TranslatedValue)).ToList());
        }

        private void DoTranslation(IEnumerable<TranslatedFieldModel> fields)
        {
            // Only one auto-translate run is allowed at a time. Exceptions raised by
            // ViewModel.AutoTranslate while it is being called are shown in a message box.
            if (ViewModel.AutoTranslateInProgress) {
                MessageBox.Show(this, "Please wait for the current auto-translate operation to finish.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            var cultureName = ViewModel.CultureName;
            if ( !Localization.LangOperations.CheckCultureNameIsValid(cultureName)) {
                MessageBox.Show(this, "Please specify the language first.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }
            try {
                ViewModel.AutoTranslate(fields);
            } catch (Exception errTranslate) {
                MessageBox.Show(this, errTranslate.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        private void CopyEnglishTexts(object sender, RoutedEventArgs e)
        {
            // Overwrites every field, including ones already translated and ones hidden by the
            // filter.
            foreach (var f in ViewModel.Fields) {
                f.TranslatedValue = f.OriginalValue;
            }
        }

        private void NewFromExisting(object sender, RoutedEventArgs e)
        {
            if ( !CheckDirty()) {
                return;
            }
            var dialog = new ImportExistingLanguageDialog(this) { Owner = this};
            dialog.ShowDialog();
        }

        private void ExportCsv(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = "CSV files|*.csv", CheckPathExists = true, AddExtension=true };
            if (dialog.ShowDialog(this) != true) {
                return;
            }
            // Exports all fields, not just the filtered ones.
            ExportToCsvHelper(dialog.FileName, ViewModel.CultureName, ViewModel.Fields);
        }

        private static void ExportToCsvHelper(string filePath, string cultureName, IEnumerable<TranslatedFieldModel> fields)
        {
            var sb = new StringBuilder();
            // The header row carries the culture in its third column. OpenFile reduces it to
            // "CultureName,<culture>", and the clipboard merge skips it. The header, the ids and
            // the culture are written without CSV quoting.
            sb.AppendLine("CultureName,en," + cultureName);
            foreach(var f in fields) {
                sb.AppendLine(f.Id + "," + CsvEncodeValue(f.OriginalValue) + "," + CsvEncodeValue(f.TranslatedValue));
            }
            File.WriteAllText(filePath, sb.ToString(), Encoding.UTF8);
        }

        private static string CsvEncodeValue(string text)
        {
            // Null becomes empty, and each "|" becomes a line break before quoting. For example,
            // Say "hi"|ok becomes "Say ""hi""<CRLF>ok" with outer quotes and doubled inner quotes.
            text = (text ?? "").Replace("|", "\r\n");
            var containsSpecialChars = text.Contains(",") || text.Contains("\"") || text.Contains("\r") || text.Contains("\n");
            if (containsSpecialChars) {
                var sbProcessed = new StringBuilder();
                sbProcessed.Append("\"");
                foreach( var ch in text) {
                    sbProcessed.Append(ch);
                    if (ch == '\"') {
                        sbProcessed.Append("\"");
                    }
                }
                sbProcessed.Append("\"");
                text = sbProcessed.ToString();
            }
            return text;
        }

        private void ExportAllExistingTranslationsToCsv(object sender, RoutedEventArgs e)
        {
            var dialog = new SaveFileDialog { Filter = "CSV files|*.csv", CheckPathExists = true, AddExtension = true };
            if (dialog.ShowDialog(this) != true) {
                return;
            }
            // Built-in files are keyed by base name and custom ones by "_custom_" plus base name,
            // so files with the same name in both folders get different outputs.
            var files = Directory.GetFiles(LangOperations.LanguagesFolder, "*.lang").Select(file => new KeyValuePair<string, string>(Path.GetFileNameWithoutExtension(file), file)).ToList();
            if (Directory.Exists(LangOperations.CustomLanguagesFolder)) {
                files.AddRange(Directory.GetFiles(LangOperations.CustomLanguagesFolder, "*.lang").Select(file => new KeyValuePair<string, string>("_custom_"+Path.GetFileNameWithoutExtension(file), file)).ToList());
            }
            foreach (var file in files) {
                try {
                    var t = Lang.ParseTranslationData(File.ReadAllText(file.Value, Encoding.UTF8));
                    // Each output goes beside the chosen file, with the key appended to its base
                    // name. Choosing "tr.csv" gives "trde.csv" for de.lang and "tr_custom_de.csv"
                    // for a custom de.lang.
                    var filePath = Path.Combine(Path.GetDirectoryName(dialog.FileName), Path.GetFileNameWithoutExtension(dialog.FileName)+file.Key+".csv");
                    ExportToCsvHelper(filePath, t.CultureName, t.Select((tf,ix) => new TranslatedFieldModel(ViewModel,tf,ix)));
                } catch (Exception errExport) {
                    MessageBox.Show(this, errExport.Message, "Error");
                }
            }
            this.Close();
        }

        private void PasteMergeClipboardContents(object sender, RoutedEventArgs e)
        {
            try {
                if ( !Clipboard.ContainsText()) {
                    throw new ApplicationException("No text in clipboard");
                }
                var lines = ExcelClipboardParser.ParseExcelClipboard(Clipboard.GetText(TextDataFormat.UnicodeText));
                // Every row must have exactly three columns, otherwise the whole paste is
                // rejected.
                var badLines = lines.Where(r => r.Length != 3).ToArray();
                if (badLines.Any()) {
                    throw new ApplicationException("Not all rows contain 3 fields");
                }
                // Drops the header row (compared case-insensitively), so text copied from an
                // exported CSV can be pasted back.
                lines = lines.Where(l => !l[0].Equals("CultureName", StringComparison.OrdinalIgnoreCase)).ToArray();
                // All checks run before any field changes, so an unknown id leaves every
                // translation as it was and lists the offending ids.
                var missingIds = lines.Select(r => r[0]).Where(id => ViewModel.Fields.All(f => f.Id != id)).ToArray();
                if (missingIds.Any()) {
                    throw new ApplicationException("Missing IDs:\r\n"+string.Join("\r\n",missingIds));
                }
                foreach (var row in lines) {
                    // When the same id appears in several rows, the later row's value is the one
                    // kept.
                    ViewModel.Fields.First(f => f.Id == row[0]).TranslatedValue = row[2];
                }
            } catch (Exception errMerge) {
                MessageBox.Show(this, errMerge.Message, "Error");
            }
        }
    }
}
