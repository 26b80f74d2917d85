/*
 * Tests the localization library through CSV language files whose rows are
 * "Id,English,Translated", under a "CultureName" header row. The first test makes such a file
 * active and re-initializes the libraries. It checks the texts in Lang and in unit and measurement
 * names, then writes the translation back and parses it again. The second test expects malformed
 * data to throw InvalidDataException and an active malformed file to leave English in place.
 * Lang's state is static, so each test that changes the active file restores English in its
 * finally block.
 */
using System.IO;
using System.Linq;
using System.Text;
using TalteVan.Localization;
using TalteVan.Units.MeasurementTypeImplementations;
using Xunit;

namespace TalteVan.Globals.Tests
{
    public class LocalizationTests : TestFolder
    {
        /// <summary>
        /// Writes the file as UTF-8 under the shared test Root and creates its folder first; the
        /// full path is returned so it can go straight to SetActiveLanguageFile.
        /// </summary>
        private static string WriteLanguageFile(string name, string contents)
        {
            var path = Path.Combine(Root, name);
            GlobalUtilities.CreateFolderForFileIfNeeded(path);
            File.WriteAllText(path, contents, Encoding.UTF8);
            return path;
        }

        [Fact]
        public void ActiveLanguageFileReplacesTheEnglishTexts()
        {
            // The rows cover four cases. An ordinary translation; a quoted value holding a comma
            // and "|"; an empty translated cell for Units_Length_Meter; and an id, No_Longer_Used,
            // that the test expects to be dropped.
            var path = WriteLanguageFile("de.lang",
                "CultureName,en,de\r\n" +
                "Units_Length_Foot,Foot,Fuß\r\n" +
                "Measurements_Depth,Depth,Tiefe\r\n" +
                "HH_Communication_Title,Communication,\"Kommunikation|(USB, Bluetooth)\"\r\n" +
                "Units_Length_Meter,Meter,\r\n" +
                "No_Longer_Used,Old,Alt\r\n");
            try
            {
                // The file is set first, then Localization is initialized, then Units, and the
                // test expects FootUnit.Name and Depth.Name to carry the translated texts.
                LangOperations.SetActiveLanguageFile(path);
                TalteVan.Localization.LibraryInitializer.Initialize();
                Units.LibraryInitializer.Initialize();

                Assert.Equal(path, Lang.CurrentTranslationLanguageFilePath);
                Assert.Equal("de", Lang.CurrentTranslation.CultureName);
                Assert.Equal("Fuß", Lang.Units_Length_Foot);
                Assert.Equal("Fuß", LengthMeasurementType.FootUnit.Name);
                Assert.Equal("Tiefe", Units.Measurements.Depth.Name);
                // The "|" in the file is expected to become CRLF in the loaded text, while the
                // comma inside the quotes stays part of the value.
                Assert.Equal("Kommunikation\r\n(USB, Bluetooth)", Lang.HH_Communication_Title);
                // An empty translated cell falls back to the English column, so "Meter" rather
                // than an empty string.
                Assert.Equal("Meter", Lang.Units_Length_Meter);
                Assert.DoesNotContain(Lang.CurrentTranslation, f => f.Id == "No_Longer_Used");

                // A file written back holds the same texts.
                var copy = Path.Combine(Root, "copy.lang");
                // Exporting and parsing again must give the same translated values in the same
                // order, with the line break written back as "|".
                LangOperations.ExportToCsv(copy, Lang.CurrentTranslation);
                var reread = Lang.ParseTranslationData(File.ReadAllText(copy));
                Assert.Equal(Lang.CurrentTranslation.Select(f => f.TranslatedValue), reread.Select(f => f.TranslatedValue));
                Assert.Equal("Kommunikation|(USB, Bluetooth)", reread.First(f => f.Id == "HH_Communication_Title").TranslatedValue);
            }
            finally
            {
                // An empty path is expected to return to English, and afterwards the file path
                // reads back as null.
                LangOperations.SetActiveLanguageFile("");
                TalteVan.Localization.LibraryInitializer.Initialize();
                Units.LibraryInitializer.Initialize();
            }
            Assert.Equal("Foot", Lang.Units_Length_Foot);
            Assert.Null(Lang.CurrentTranslationLanguageFilePath);
        }

        [Fact]
        public void MalformedLanguageFileIsRejectedAndEnglishStays()
        {
            // The data row has four values instead of three.
            const string badRow = "CultureName,en,fr\r\nUnits_Length_Foot,Foot,Pied,extra\r\n";
            Assert.Throws<InvalidDataException>(() => Lang.ParseTranslationData(badRow));
            // No CultureName header row; the third case has a quote that is never closed.
            Assert.Throws<InvalidDataException>(() => Lang.ParseTranslationData("Units_Length_Foot,Pied\r\n"));
            Assert.Throws<InvalidDataException>(() => Lang.ParseTranslationData("CultureName,fr\r\nUnits_Length_Foot,\"Pied\r\n"));

            try
            {
                // Loading this file must not throw out of Initialize; English and culture "en"
                // stay in effect instead.
                LangOperations.SetActiveLanguageFile(WriteLanguageFile("fr.lang", badRow));
                TalteVan.Localization.LibraryInitializer.Initialize();
                Assert.Equal("Foot", Lang.Units_Length_Foot);
                Assert.Equal("en", Lang.CurrentTranslation.CultureName);
            }
            finally
            {
                LangOperations.SetActiveLanguageFile("");
                TalteVan.Localization.LibraryInitializer.Initialize();
            }
        }

        [Fact]
        public void TwoValueRowsHaveNoEnglishText()
        {
            // The blank line between the rows is skipped, and a two-value row carries no English
            // text, so OriginalValue is null.
            var translation = Lang.ParseTranslationDataPreserveOriginalsAndNotMatchToCurrentFields("CultureName,pt-BR\r\n\r\nUnits_Length_Foot,Pé\r\n");
            Assert.Equal("pt-BR", translation.CultureName);
            Assert.Equal(new[] { ("Units_Length_Foot", (string)null, "Pé") }, translation.Select(f => (f.Id, f.OriginalValue, f.TranslatedValue)));
        }
    }
}
