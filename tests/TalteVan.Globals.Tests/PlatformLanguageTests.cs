/*
 * Runs the libraries as the desktop hosts do, with a platform object that serves built-in
 * languages from a folder under Root. FilePlatform implements only the built-in folder, the
 * language list and file streams, and throws NotSupportedException from the other members, so any
 * use of them fails the test. The test writes one built-in and one custom language, checks the
 * list, saves the custom one as active and re-initializes Localization to load it. It then checks
 * that a settings reset is applied only by the next full initialization. The finally block clears
 * the static platform field so the remaining tests run without platform utilities.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;
using Xunit;

namespace TalteVan.Globals.Tests
{
    /// <summary>
    /// The desktop hosts start the libraries with their platform utilities; languages then come
    /// from the platform's built-in list and the imported "*name" files.
    /// </summary>
    public class PlatformLanguageTests : TestFolder
    {
        /// <summary>
        /// Host file operations on the real file system; the rest is not used here.
        /// </summary>
        private sealed class FilePlatform : IPlatformUtilities
        {
            /// <summary>
            /// Both folders sit under the shared test Root, so each run gets fresh folders.
            /// </summary>
            public string BuiltInFolder => Path.Combine(InternalDataFolder, "BuiltIn");
            public string InternalDataFolder { get; } = Path.Combine(Root, "Internal");
            public bool IsCommonPlatformException(Exception exception) => false;
            /// <summary>
            /// Every file in the folder counts as a language, named by its file name without
            /// extension. The folder must exist, or Directory.GetFiles throws; here WriteLanguage
            /// creates it before the list is asked for.
            /// </summary>
            public IList<string> GetBuiltInLanguages() => Directory.GetFiles(BuiltInFolder).Select(Path.GetFileNameWithoutExtension).ToList();
            /// <summary>
            /// The ".lang-rsq" extension matches the file names WriteLanguage is given for built-in
            /// languages.
            /// </summary>
            public Stream OpenBuiltInLanguage(string name) => File.OpenRead(Path.Combine(BuiltInFolder, name + ".lang-rsq"));
            public Stream FileOpenRead(string path) => File.OpenRead(path);
            public Stream FileCreate(string path) => File.Create(path);
            public string OperatingSystemInfo => throw new NotSupportedException();
            public bool MinimizeMemoryUse => throw new NotSupportedException();
            public float ChartingScale => throw new NotSupportedException();
            public bool DirectoryExists(string path) => throw new NotSupportedException();
            public void CreateDirectory(string path) => throw new NotSupportedException();
            public string[] DirectoryGetFiles(string path, string searchPattern) => throw new NotSupportedException();
            public string[] DirectoryGetDirectories(string path, string searchPattern) => throw new NotSupportedException();
            public void DirectoryDelete(string path) => throw new NotSupportedException();
            public bool FileExists(string path) => throw new NotSupportedException();
            public void FileDelete(string path) => throw new NotSupportedException();
            public void FileMove(string sourceFileName, string destinationFileName) => throw new NotSupportedException();
            public void FileCopy(string sourceFileName, string destinationFileName) => throw new NotSupportedException();
            public bool IsFileReadOnly(string path) => throw new NotSupportedException();
            public void SetFileReadOnlyFlag(string path, bool isReadOnly) => throw new NotSupportedException();
            public bool DispatcherCheckAccess() => throw new NotSupportedException();
            public void DispatcherBeginInvoke(Action action) => throw new NotSupportedException();
            public void DispatcherInvoke(Action action) => throw new NotSupportedException();
            public IDispatcherTimer NewDispatcherTimer(TimeSpan interval) => throw new NotSupportedException();
            public bool IsDataStorageLocationConfigured => throw new NotSupportedException();
            public string GetUserDataFolder() => throw new NotSupportedException();
            public IList<Assembly> GetLoadedAssemblies() => throw new NotSupportedException();
            public IList<AssemblyName> GetReferencedAssemblies(Assembly assembly) => throw new NotSupportedException();
        }

        /// <summary>
        /// Writes a one-field translation (Units_Length_Foot) through Translation.ExportToCsv. The
        /// using statement disposes the stream, so the file is complete before anything reads it.
        /// </summary>
        private static void WriteLanguage(string path, string culture, string footText)
        {
            GlobalUtilities.CreateFolderForFileIfNeeded(path);
            using (var stream = File.Create(path))
                new Translation(culture, new[] { new TranslatedField("Units_Length_Foot", "Foot", footText) }).ExportToCsv(stream);
        }

        [Fact]
        public void SavedLanguageIsLoadedWhenTheLibrariesStart()
        {
            var platform = new FilePlatform();
            try
            {
                // The platform is registered first, before any language is written or listed.
                LibraryInitializer.Initialize(platform);
                WriteLanguage(Path.Combine(platform.BuiltInFolder, "nl.lang-rsq"), "nl", "Voet");
                WriteLanguage(Path.Combine(LocalizationConstants.CustomLanguagesFolder, "mine.lang-rsq"), "nl-BE", "Voet (BE)");
                // Built-in languages are listed by plain name and imported ones with a leading
                // "*". In this test the built-in "nl" comes before "*mine".
                Assert.Equal(new[] { "nl", "*mine" }, LocalizationUtilities.GetLanguagesList());

                // Saving only records the choice; the text changes once Localization is
                // initialized again.
                LocalizationUtilities.SaveActiveLanguage("*mine");
                TalteVan.Localization.LibraryInitializer.Initialize();
                Assert.Equal("Voet (BE)", Lang.Units_Length_Foot);
                Assert.Equal("nl-BE", Lang.CurrentTranslation.CultureName);

                // A reset takes effect at the next start: the saved language is forgotten.
                SettingsManager.ResetAllSettingsToDefaultOnNextRestart();
                // Until the next initialization, the saved language still reads back as "*mine".
                Assert.Equal("*mine", LocalizationUtilities.GetActiveLanguage());
                // Only the full initialization with the platform applies the pending reset; then
                // the saved language is null and the English text returns.
                LibraryInitializer.Initialize(platform);
                TalteVan.Localization.LibraryInitializer.Initialize();
                Assert.Null(LocalizationUtilities.GetActiveLanguage());
                Assert.Equal("Foot", Lang.Units_Length_Foot);
            }
            finally
            {
                // The other tests run as the handheld does, without platform utilities.
                typeof(PlatformUtilities).GetField("_platformUtilities", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
                TalteVan.Localization.LibraryInitializer.Initialize();
            }
        }
    }
}
