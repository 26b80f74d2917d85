using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using TalteVan.Globals;
using TalteVan.Localization;
using Xunit;

// Lang keeps the current translation in static members, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalteVan.Translator.Tests
{
    /// <summary>
    /// The translator window's jobs, through the window model and the language-file code the
    /// window's handlers call (the window itself is WPF, which Mono lacks: its handlers' own lines
    /// are repeated here where a job needs them).
    /// </summary>
    public class TranslatorTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "TalteVanTranslatorTests-" + Guid.NewGuid().ToString("N"));

        static TranslatorTests()
        {
            // The desktop folders (settings, custom languages) go below a fresh folder.
            Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", Root);
        }

        public TranslatorTests()
        {
            Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
            Directory.CreateDirectory(Root);
        }

        private static TranslatedFieldModel Field(TranslatorWindowModel model, string id) => model.Fields.First(f => f.Id == id);

        [Fact]
        public void NewFileListsEveryEnglishTextUntranslated()
        {
            var model = new TranslatorWindowModel();

            Assert.Equal(Lang.CurrentTranslation.Select(f => f.Id).OrderBy(id => id), model.Fields.Select(f => f.Id));
            Assert.Equal("Foot", Field(model, "Units_Length_Foot").OriginalValue);
            Assert.All(model.Fields, f => Assert.Null(f.TranslatedValue));
            Assert.Equal(model.Fields, model.FilteredFields);
            Assert.False(model.IsDirty);
        }

        [Fact]
        public void OpenEditAndSaveLanguageFile()
        {
            var path = Path.Combine(Root, "de.lang");
            File.WriteAllText(path, "CultureName,en,de\r\nUnits_Length_Foot,Foot,Fuß\r\nMeasurements_Depth,Depth,\"Tiefe|(Wasser)\"\r\nNo_Longer_Used,Old,Alt\r\n", Encoding.UTF8);

            // TranslatorWindow.OpenFile
            var t = Lang.ParseTranslationData(File.ReadAllText(path, Encoding.UTF8));
            var model = new TranslatorWindowModel();
            model.SetFields(t);
            model.CultureName = t.CultureName;
            Assert.Equal("Tiefe|(Wasser)", Field(model, "Measurements_Depth").TranslatedValue);
            Assert.DoesNotContain(model.Fields, f => f.Id == "No_Longer_Used");

            var depth = Field(model, "Measurements_Depth");
            depth.TranslatedValue = "Wassertiefe";
            Assert.True(depth.IsDirty);
            Assert.True(model.IsDirty);

            // TranslatorWindow.SaveChanges
            Assert.True(LangOperations.CheckCultureNameIsValid(model.CultureName));
            LangOperations.ExportToCsv(path, new Translation(model.CultureName, model.Fields.Select(f => f.TranslatedField).ToList()));
            model.IsDirty = false;
            Assert.False(depth.IsDirty);

            var saved = Lang.ParseTranslationData(File.ReadAllText(path, Encoding.UTF8));
            Assert.Equal("de", saved.CultureName);
            Assert.Equal("Wassertiefe", saved.First(f => f.Id == "Measurements_Depth").TranslatedValue);
            Assert.Equal("Fuß", saved.First(f => f.Id == "Units_Length_Foot").TranslatedValue);
            Assert.Null(saved.First(f => f.Id == "Units_Length_Meter").TranslatedValue);
        }

        [Fact]
        public void OpenCsvExport()
        {
            // As ExportCsv writes it: a header, "|" as a line break, a blank line at the end.
            var csv = "CultureName,en,de\r\nUnits_Length_Foot,Foot,Fuß\r\nMeasurements_Depth,Depth,\"Tiefe\r\n(\"\"Wasser\"\")\"\r\nUnits_Length_Meter,Meter\r\n\r\n";

            // TranslatorWindow.OpenFile, CSV branch
            var lineItems = CsvParser.ParseCsv(csv);
            Assert.DoesNotContain(lineItems, items => items.Length > 3);
            lineItems = lineItems.Where(items => items.Any(li => !string.IsNullOrEmpty(li))).Select(items => new[] { items[0], items.Length < 3 ? "" : items[2] }).ToArray();
            var t = Lang.ParseTranslationData(string.Join("\r\n", lineItems.Select(items => string.Join(",", items.Select(item => GlobalUtilities.QuoteCsvFieldValueIfNeeded(item))))));

            Assert.Equal("de", t.CultureName);
            Assert.Equal("Fuß", t.First(f => f.Id == "Units_Length_Foot").TranslatedValue);
            Assert.Equal("Tiefe|(\"Wasser\")", t.First(f => f.Id == "Measurements_Depth").TranslatedValue);
            Assert.Null(t.First(f => f.Id == "Units_Length_Meter").TranslatedValue);
            Assert.Throws<InvalidDataException>(() => CsvParser.ParseCsv("Units_Length_Foot,Foot,\"Fuß\r\n"));
        }

        [Fact]
        public void PasteMergeExcelClipboardText()
        {
            var model = new TranslatorWindowModel();
            // Excel's text: tabs between cells, a quoted cell with a line break, a line break at the end.
            var text = "CultureName\ten\tde\r\nUnits_Length_Foot\tFoot\tFuß\r\nMeasurements_Depth\tDepth\t\"Tiefe\r\n(\"\"Wasser\"\")\"\r\n";

            // TranslatorWindow.PasteMergeClipboardContents
            var lines = ExcelClipboardParser.ParseExcelClipboard(text);
            Assert.All(lines, r => Assert.Equal(3, r.Length));
            lines = lines.Where(l => !l[0].Equals("CultureName", StringComparison.OrdinalIgnoreCase)).ToArray();
            Assert.All(lines, r => Assert.Contains(model.Fields, f => f.Id == r[0]));
            foreach (var row in lines)
                Field(model, row[0]).TranslatedValue = row[2];

            Assert.Equal("Fuß", Field(model, "Units_Length_Foot").TranslatedValue);
            Assert.Equal("Tiefe\r\n(\"Wasser\")", Field(model, "Measurements_Depth").TranslatedValue);
            Assert.True(model.IsDirty);
        }

        [Fact]
        public void CopyEnglishTextsFillsEveryRowHiddenOrNot()
        {
            var model = new TranslatorWindowModel();
            model.Filter = "foot";

            // TranslatorWindow.CopyEnglishTexts
            foreach (var f in model.Fields)
                f.TranslatedValue = f.OriginalValue;

            Assert.All(model.Fields, f => Assert.Equal(f.OriginalValue, f.TranslatedValue));
            Assert.True(model.FilteredFields.Count < model.Fields.Count);
            Assert.True(model.IsDirty);
        }

        [Fact]
        public void FilterAndRowRules()
        {
            var model = new TranslatorWindowModel();
            model.SetFields(new[] { new TranslatedField("Title", "Save file", "Datei speichern"), new TranslatedField("BUTTON_OK", "Okay", null) });
            Assert.Equal(new[] { "BUTTON_OK", "Title" }, model.Fields.Select(f => f.Id));

            // All words in one column, in any order and case; never across columns.
            model.Filter = "ok button";
            Assert.Equal(new[] { "BUTTON_OK" }, model.FilteredFields.Select(f => f.Id));
            model.Filter = "DATEI";
            Assert.Equal(new[] { "Title" }, model.FilteredFields.Select(f => f.Id));
            model.Filter = "save datei";
            Assert.Empty(model.FilteredFields);
            model.SetFields(model.Fields.Select(f => f.TranslatedField));
            Assert.Equal("", model.Filter);
            Assert.Equal(2, model.FilteredFields.Count);

            // Blank input clears a translation; the row and the window become dirty.
            var title = Field(model, "Title");
            title.TranslatedValue = "  ";
            Assert.Null(title.TranslatedValue);
            Assert.True(title.IsDirty && model.IsDirty);
        }
    }
}
