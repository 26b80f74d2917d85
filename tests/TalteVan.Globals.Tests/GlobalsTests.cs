/*
 * Round-trips a PropertyBag through a file for many value types, with two array lengths that
 * select JSON text or zipped storage. It also checks that truncated JSON, a mistyped value and a
 * local DateTime throw PersistenceException. Finally it checks the desktop folder layout under the
 * TestFolder Root, and that RecorderEraseAll removes data files and their folders while
 * CrashReports remains.
 */
using System;
using System.IO;
using System.Linq;
using TalteVan.Globals.Persistence;
using TalteVan.Units.Tools;
using Xunit;

namespace TalteVan.Globals.Tests
{
    public class GlobalsTests : TestFolder
    {
        /// <summary>
        /// The test expects zipped storage exactly when arrayLength &gt; 100, so 10 should give
        /// text and 5000 a zip file.
        /// </summary>
        [Theory]
        [InlineData(10)]
        [InlineData(5000)]
        public void PropertyBagSavedToFileLoadsTheSameValues(int arrayLength)
        {
            // Short contents are stored as JSON text, long ones zipped.
            var nested = new PropertyBag();
            // The quotes and the comma check escaping in the stored text.
            nested.SetString("Name", "Station \"A\", left bank");
            var bag = new PropertyBag();
            bag.SetInt("Int", -7);
            // 1L << 40 lies outside the Int32 range, so only a real 64-bit value survives the
            // round trip.
            bag.SetLong("Long", 1L << 40);
            // 0.1 has no exact binary form, so exact equality shows the double round-trips without
            // loss.
            bag.SetDouble("Double", 0.1);
            bag.SetDouble("NaN", double.NaN);
            bag.SetDoubleArray("Array", Enumerable.Range(0, arrayLength).Select(i => i / 3.0).ToArray());
            // The kind is UTC because a local time is rejected, as the damaged-data test shows.
            bag.SetDateTime("Time", new DateTime(2018, 5, 4, 3, 2, 1, DateTimeKind.Utc));
            bag.SetTimeSpan("Span", TimeSpan.FromMinutes(90));
            bag.SetEnum("Enum", UnitType.English);
            bag.SetBool("Bool", true);
            bag.SetPropertyBag("Nested", nested);
            var path = Path.Combine(Root, "bag" + arrayLength + ".dat");
            GlobalUtilities.CreateFolderForFileIfNeeded(path);
            bag.Save(path);

            // 'P','K' are the first two bytes of a ZIP local file header. For example, 5000
            // elements give a zip file and 10 give JSON text.
            Assert.Equal(arrayLength > 100, File.ReadAllBytes(path).Take(2).SequenceEqual(new[] { (byte)'P', (byte)'K' }));
            var loaded = new PropertyBag(path);
            Assert.Equal(-7, loaded.GetInt("Int"));
            Assert.Equal(1L << 40, loaded.GetLong("Long"));
            Assert.Equal(0.1, loaded.GetDouble("Double"));
            Assert.True(double.IsNaN(loaded.GetDouble("NaN")));
            // The last element is (arrayLength - 1) / 3.0, for example 4999 / 3.0 for 5000, and
            // must match exactly.
            Assert.Equal((arrayLength - 1) / 3.0, loaded.GetDoubleArray("Array").Last());
            Assert.Equal(DateTimeKind.Utc, loaded.GetDateTime("Time").Kind);
            // DateTime equality ignores Kind, so the UTC kind is checked separately above.
            Assert.Equal(new DateTime(2018, 5, 4, 3, 2, 1), loaded.GetDateTime("Time"));
            Assert.Equal(TimeSpan.FromMinutes(90), loaded.GetTimeSpan("Span"));
            Assert.Equal(UnitType.English, loaded.GetEnum<UnitType>("Enum"));
            Assert.True(loaded.GetBool("Bool"));
            Assert.Equal("Station \"A\", left bank", loaded.GetPropertyBag("Nested").GetString("Name"));
            // A missing key returns the given default instead of throwing.
            Assert.Equal(3, loaded.GetInt("Missing", 3));
            Assert.False(loaded.IsEmpty);
            Assert.True(new PropertyBag().IsEmpty);
        }

        [Fact]
        public void PropertyBagRejectsDamagedData()
        {
            var path = Path.Combine(Root, "damaged.dat");
            GlobalUtilities.CreateFolderForFileIfNeeded(path);
            File.WriteAllText(path, "{ \"Int\": ");
            Assert.Throws<PersistenceException>(() => new PropertyBag(path));
            // The bad type surfaces at GetInt, where an array is read as an int.
            Assert.Throws<PersistenceException>(() => PropertyBag.CreateWithData("{ \"Int\": [1] }").GetInt("Int"));
            Assert.Throws<PersistenceException>(() => new PropertyBag().SetDateTime("Local", DateTime.Now));
        }

        [Fact]
        public void DesktopFoldersAreCreatedAndErasedUnderTheRoot()
        {
            Assert.True(GlobalPaths.IsRunningOnDesktop);
            // The expected RootDataFolder is built with a literal '/', while the settings folder
            // uses Path.Combine.
            Assert.Equal(Root + "/SD Card/FT_Data", GlobalPaths.RootDataFolder);
            Assert.Equal(Path.Combine(Root, "SD Card", "FT_Settings"), GlobalConstants.ApplicationSettingsFolder);

            GlobalPaths.CreateMainFolders();
            // The flash disk folder is created here before AreDrivesMounted is asserted.
            Directory.CreateDirectory(GlobalPaths.FlashDiskPath);
            Assert.True(GlobalPaths.AreDrivesMounted());
            var dataFile = GlobalUtilities.PathCombine(GlobalPaths.RootDataFolder, "DataFiles", "Site", "data.ft");
            GlobalUtilities.CreateFolderForFileIfNeeded(dataFile);
            File.WriteAllText(dataFile, "x");

            GlobalPaths.RecorderEraseAll();
            Assert.False(File.Exists(dataFile));
            Assert.False(Directory.Exists(Path.GetDirectoryName(dataFile)));
            // RecorderEraseAll keeps the CrashReports folder under the data root.
            Assert.True(Directory.Exists(Path.Combine(GlobalPaths.RootDataFolder, "CrashReports")));
        }
    }
}
