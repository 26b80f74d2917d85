/*
 * Round-trips a PropertyBag of mixed values through a temporary file: text with escapes and line
 * breaks, numbers, a null nullable, 3D structures, a list and a nested bag. Keys are matched
 * without regard to case. Values are typed when read. A bag loaded from a file refuses new values.
 */
using System.Collections.Generic;
using System.IO;
using Talrarel.Globals.Persistence;
using Talrarel.Globals.Structures;
using Xunit;

namespace Talrarel.Tests
{
    public class PropertyBagTests
    {
        [Fact]
        public void BagSavedToFileLoadsBackWithItsValues()
        {
            var child = new PropertyBag();
            child.AddValue("Offset", new Position3D(1.5, -2, 3));
            var bag = new PropertyBag();
            bag.AddValue("Text", "a=b\\n\r\nline2");
            bag.AddValue("Count", 42);
            bag.AddValue("Gain", 0.125);
            bag.AddValue("Enabled", (bool?)null);
            bag.AddValue("Size", new Size3D(4, 5, 6));
            bag.AddValue("Orientation", new Orientation3D(1, 2, 3));
            bag.AddValue("Survey", new List<PositionYzz2> { new PositionYzz2(0, 1, 2), new PositionYzz2(3, 4, 5) });
            bag.AddValue("Child", child);
            // A key that differs only in case counts as a duplicate.
            Assert.Throws<PersistenceException>(() => bag.AddValue("COUNT", 1));
            // Before saving, this int read throws. After loading, the same key read in lower case
            // gives 42.
            Assert.Throws<PersistenceException>(() => bag.GetInt32("Count"));

            var path = Path.GetTempFileName();
            bag.SaveToFile(path);
            var loaded = PropertyBag.OpenExisting(path);
            // The file is deleted straight after loading, so every later check works on the bag in
            // memory.
            File.Delete(path);

            Assert.Equal("a=b\\n\r\nline2", loaded.GetString("Text"));
            Assert.Equal(42, loaded.GetInt32("count"));
            Assert.Equal(0.125, loaded.GetDouble("Gain"));
            Assert.Null(loaded.GetNullableBoolean("Enabled"));
            Assert.Equal(6, loaded.GetSize3D("Size").Z);
            Assert.Equal(3, loaded.GetOrientation3D("Orientation").Yaw);
            Assert.Equal(new PositionYzz2(3, 4, 5), loaded.GetPositionYzz2List("Survey")[1]);
            Assert.Equal(-2, loaded.GetPropertyBag("Child").GetPosition3D("Offset").Y);

            Assert.Throws<PersistenceException>(() => loaded.GetDouble("Text"));
            Assert.Throws<PersistenceException>(() => loaded.GetString("Missing"));
            Assert.Equal(7, loaded.GetInt32("Missing", 7));
            Assert.Throws<PersistenceException>(() => loaded.AddValue("New", 1));
            // A nested block without its closing brace fails to parse.
            Assert.Throws<PersistenceException>(() => PropertyBag.DeserializeFromString("Child[]=\r\n{\r\nA=1\r\n"));
        }
    }
}
