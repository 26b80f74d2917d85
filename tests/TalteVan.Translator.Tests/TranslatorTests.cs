using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TalteVan.Localization;
using Xunit;

// Lang keeps the current translation in static members, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalteVan.Translator.Tests
{
    /// <summary>
    /// What the translator window does, through the window model and the language-file code the
    /// window's handlers call (the window itself is WPF, which Mono lacks).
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
        public void OpenedLanguageFileFillsTheRowsAndSavingMarksThemClean()
        {
            var model = new TranslatorWindowModel();
            model.SetFields(Lang.ParseTranslationData("CultureName,en,de\r\nUnits_Length_Foot,Foot,Fuß\r\nMeasurements_Depth,Depth,\"Tiefe|(Wasser)\"\r\n"));
            var depth = Field(model, "Measurements_Depth");
            Assert.Equal("Tiefe|(Wasser)", depth.TranslatedValue);
            Assert.False(model.IsDirty);

            // Saving writes the rows' fields, then marks the window and every row clean.
            depth.TranslatedValue = "Wassertiefe";
            Assert.Equal("Wassertiefe", depth.TranslatedField.TranslatedValue);
            model.IsDirty = false;
            Assert.False(depth.IsDirty);
        }

        [Fact]
        public void CsvExportsAndExcelCellsAreReadIntoRows()
        {
            // As the CSV export writes it: a header, a quoted cell holding a line break and
            // doubled quotes, a row without translation, a blank line at the end.
            var rows = CsvParser.ParseCsv("CultureName,en,de\r\nMeasurements_Depth,Depth,\"Tiefe\r\n(\"\"Wasser\"\")\"\r\nUnits_Length_Meter,Meter\r\n\r\n");
            Assert.Equal(new[] { new[] { "CultureName", "en", "de" }, new[] { "Measurements_Depth", "Depth", "Tiefe\r\n(\"Wasser\")" }, new[] { "Units_Length_Meter", "Meter" } }, rows);
            Assert.Throws<InvalidDataException>(() => CsvParser.ParseCsv("Units_Length_Foot,Foot,\"Fuß\r\n"));

            // Excel's clipboard text: tabs between cells, a line break at the end.
            var cells = ExcelClipboardParser.ParseExcelClipboard("Units_Length_Foot\tFoot\tFuß\r\nMeasurements_Depth\tDepth\t\"Tiefe, \"\"Wasser\"\"\"\r\n");
            Assert.Equal(new[] { new[] { "Units_Length_Foot", "Foot", "Fuß" }, new[] { "Measurements_Depth", "Depth", "Tiefe, \"Wasser\"" } }, cells);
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
