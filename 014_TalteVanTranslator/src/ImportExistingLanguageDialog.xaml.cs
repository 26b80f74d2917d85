/*
 * Lists the built-in language files and, when that folder exists, the custom ones, then loads the
 * double-clicked file into the translator window's model. Each list item pairs a display name with
 * the file's full path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using System.Windows;
using TalteVan.Localization;

namespace TalteVan.Translator
{
    public partial class ImportExistingLanguageDialog : Window
    {
        public ImportExistingLanguageDialog(TranslatorWindow translatorWindow)
        {
            InitializeComponent();

            var files = Directory.GetFiles(LangOperations.LanguagesFolder, "*.lang")
                .Select(file => new KeyValuePair<string, string>(Path.GetFileNameWithoutExtension(file), file)).ToList();

            // The custom folder is optional, so it is only read when present. Its entries get a
            // "*Custom: " prefix so they stay distinct from built-in files of the same name.
            if (Directory.Exists(LangOperations.CustomLanguagesFolder))
            {
                files.AddRange(
                    Directory.GetFiles(LangOperations.CustomLanguagesFolder, "*.lang")
                        .Select(
                            file =>
                                new KeyValuePair<string, string>("*Custom: " + Path.GetFileNameWithoutExtension(file),
                                    file)).ToList());
            }

            _filesListBox.ItemsSource = files;

            _filesListBox.MouseDoubleClick += delegate
            {
                try
                {
                    if (_filesListBox.SelectedItem == null)
                    {
                        return;
                    }

                    string file = ((KeyValuePair<string, string>)_filesListBox.SelectedItem).Value;
                    var translation = Lang.ParseTranslationData(File.ReadAllText(file, Encoding.UTF8));
                    translatorWindow.ViewModel.SetFields(translation);
                    translatorWindow.ViewModel.CultureName = translation.CultureName;
                    // Clearing the working path leaves the editor with no file path after an
                    // import.
                    translatorWindow.ViewModel.WorkingFilePath = null;
                    Close();
                }
                catch (Exception exc)
                {
                    MessageBox.Show(this, exc.Message, "Error");
                }
            };
        }
    }
}
