/*
 * Parses a CSV language file and matches it against the built-in texts. The header row names the
 * culture in its third column. Quoted fields may hold commas and doubled quotes.
 */
using System.IO;
using System.Linq;
using Talrarel.Globals.Localization;
using Xunit;

namespace Talrarel.Tests
{
    public class LangTests
    {
        [Fact]
        public void LanguageFileIsMatchedToTheTexts()
        {
            // The blank line between rows is passed over, and the NoSuchText row matches no known
            // text.
            var translation = Lang.ParseTranslationData("CultureName,en,de\r\nCommon_Ok,OK,\"Gut, \"\"ja\"\"\"\r\n\r\nNoSuchText,x,y\r\nCommon_Cancel,Abbrechen\r\n");
            Assert.Equal("de", translation.CultureName);
            Assert.Equal("Gut, \"ja\"", translation.Single(f => f.Id == "Common_Ok").TranslatedValue);
            Assert.Equal("Abbrechen", translation.Single(f => f.Id == "Common_Cancel").TranslatedValue);
            // Common_Close has no row, so it keeps its English original and gets a null
            // translation.
            Assert.Equal("Close", translation.Single(f => f.Id == "Common_Close").OriginalValue);
            Assert.Null(translation.Single(f => f.Id == "Common_Close").TranslatedValue);
            Assert.DoesNotContain(translation, f => f.Id == "NoSuchText" || f.Id == "CurrentTranslationLanguageFilePath");

            // No file keeps English: every text is there, none translated.
            Assert.Equal(translation.Count(), Lang.CurrentTranslation.Count());
            Assert.All(Lang.ParseTranslationData(null), f => Assert.Null(f.TranslatedValue));

            // Each of these is rejected: a missing CultureName header, a row holding only an id,
            // and a quote left open.
            Assert.Throws<InvalidDataException>(() => Lang.ParseTranslationData("Common_Ok,OK,Gut\r\n"));
            Assert.Throws<InvalidDataException>(() => Lang.ParseTranslationData("CultureName,en,de\r\nCommon_Ok\r\n"));
            Assert.Throws<InvalidDataException>(() => Lang.ParseTranslationData("CultureName,en,de\r\nCommon_Ok,\"OK"));
        }
    }
}
