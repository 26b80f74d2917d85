/*
 * Applies scripted edits to every language file in one folder and writes each file back in place.
 * PerformFixes makes two passes over all the files. The first is a test run that only applies the
 * edits in memory. The second repeats them and saves. Each file is parsed twice: once matched to
 * the current fields, which are edited and saved, and once keeping the file's own data, which
 * supplies the values that are copied.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TalteVan.Localization;

namespace TalteVan.Translator
{
    /// <summary>
    /// This class is used to make fixes to multiple files, without having to do each one manually.
    /// </summary>
    internal class LangFileQuickFixer
    {
        private readonly string _filePath;
        private readonly Translation _translation;
        private readonly List<TranslatedField> _translationFields;
        private readonly Translation _originalData;

        public static void PerformFixes()
        {
            // Because the test pass covers every file first, an edit that throws on any file ends
            // the run before anything is written.
            foreach (bool isTestRun in new[] { true, false })
            {
                foreach (string file in Directory.GetFiles(@"C:\TelvoVia\FlowTracker\StaticProjects\Languages\Build", "*.lang"))
                {
                    new LangFileQuickFixer(file).Run(isTestRun);
                }
            }
        }

        private LangFileQuickFixer(string filePath)
        {
            _filePath = filePath;
            string decryptedLangFileContent = File.ReadAllText(_filePath, Encoding.UTF8);
            _translation = Lang.ParseTranslationData(decryptedLangFileContent);
            _translationFields = _translation.ToList();
            _originalData = Lang.ParseTranslationDataPreserveOriginalsAndNotMatchToCurrentFields(decryptedLangFileContent);
        }

        private void Run(bool isTestRun)
        {
            CopyValue("SS_Common_Gps", "HH_ApplicationSettings_GpsMode", "japanese");

            //Save
            var result = new Translation(_translation.CultureName, _translationFields.OrderBy(r => r.Id).ToList());
            if (!isTestRun)
            {
                LangOperations.ExportToCsv(_filePath, result);
            }
        }

        /// <summary>
        /// Copies the translated text of fromId, taken from the file's own data, into toId while
        /// keeping toId's original value.
        /// </summary>
        private void CopyValue(string fromId, string toId, params string[] ignoreLanguages)
        {
            try
            {
                TranslatedField fromField = _originalData.First(f => f.Id == fromId);
                int toFieldIndex = Enumerable.Range(0, _translationFields.Count).First(ix => _translationFields[ix].Id == toId);
                _translationFields[toFieldIndex] = new TranslatedField(toId, _translationFields[toFieldIndex].OriginalValue, fromField.TranslatedValue);
            }
            catch (System.InvalidOperationException exc)
            {
                // First throws when no item matches. If the file path contains an ignored language
                // or "-UK", in any case, the miss is skipped. For example, a path containing
                // "JAPANESE" matches "japanese". Any other failure is rethrown.
                if (exc.Message.Contains("Sequence")) //didn't find
                {
                    if ((from l in ignoreLanguages.Concat(new[] { "-UK" }) where _filePath.ToUpperInvariant().Contains(l.ToUpperInvariant()) select l).Any())
                    {
                        return;
                    }
                } 
                throw;
            }
        }
    }
}
