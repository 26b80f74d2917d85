/*
 * Exercises three WinForms controls against a small session from MakeSession. The data model
 * generator view must produce four code files whose class has one typed field per sample field.
 * The virtual grid must fetch rows only on demand through RowDataNeeded and reuse its cache. The
 * object browser must show and edit the members of a Peldetro structure and of a whole session.
 * The grid tests show a form so that Refresh paints and asks for rows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CALDAREX.Peldetro;
using CALDAREX.SessionModel;
using CALDAREX.WinForms.DeveloperTools.YdfDataModelGenerator;
using CALDAREX.WinForms.Diagnostics;
using CALDAREX.Ydf;
using Xunit;

namespace CALDAREX.WinForms.Tests
{
    public class ControlTests
    {
        /// <summary>
        /// One sample structure with four fields of different kinds, one editable configuration
        /// value, and instrument type "ab-12".
        /// </summary>
        static DataSession MakeSession()
        {
            // The fields cover a plain DWord, a Word with a unit, a float, and a three-element
            // array in mm/s.
            var structure = new YdfSampleStructure("Sample", "Sample", 1, new[]
            {
                new YdfFieldInfo("SampleNumber", PeldetroDataType.DWord),
                new YdfFieldInfo("Depth", PeldetroDataType.Word, "mm", 1, 1, 0xFF),
                new YdfFieldInfo("Temperature", PeldetroDataType.ShortReal, "C"),
                new YdfFieldInfo("Velocity", PeldetroDataType.Short, "mm/s", 1, 3),
            });
            // The configuration structure is named Info, as an instrument's own is.
            var cfgType = new PeldetroStructureType("Info", "", new PeldetroMemberDef("range", new PeldetroType(PeldetroDataType.ShortReal, "m"), 0));
            var cfg = new PeldetroValue(cfgType);
            cfg["range"].Set(12.5f);
            var types = new PeldetroTypeSet();
            types.Add(cfgType);
            var structs = new PeldetroStructureList();
            structs.Add(cfg);
            // The type "ab-12" is what the generator turns into the namespace Ab_12.
            var info = new InstrumentInfo("Family", "ab-12", "Sub", "Profiler Sub", 120, "SN42", new DateTime(2020, 1, 2, 3, 4, 5));
            return new DataSession(info, types, structs, new[] { structure }, "");
        }

        [Fact]
        public void GeneratorViewWritesAClassWithEachFieldAndItsType()
        {
            // A unique file name, so parallel or repeated runs do not collide.
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".ydff");
            var view = new YdfDataModelGeneratorView();
            try
            {
                // Saving and reloading means the view gets a session read back from a file.
                MakeSession().SaveYdffFile(path);
                view.LoadDataSession(DataSession.LoadYdffFile(path));
            }
            finally
            {
                File.Delete(path);
            }

            // The tree has a single root, and its children are the generated files.
            TreeNode root = view.Controls.OfType<TreeView>().Single().Nodes.Cast<TreeNode>().Single();
            Assert.Equal(new[] { "Sample.cs", "SampleParser.cs", "SampleData.cs", "Sample_Test.cs" }, root.Nodes.Cast<TreeNode>().Select(n => n.Text));
            // Each file node's Tag is a BaseItem whose code field holds the generated source.
            string code = ((BaseItem)root.Nodes[0].Tag).code;
            Assert.Contains("namespace CALDAREX.Systems.Ab_12", code);
            // Keeps public declarations ending in a semicolon, splits them on whitespace and drops
            // "public", so "public uint sampleNumber;" becomes "uint sampleNumber;".
            string[] fields = code.Split('\n').Where(l => l.TrimStart().StartsWith("public ") && l.Contains(";")).Select(l => string.Join(" ", l.Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries).Skip(1).Take(2))).ToArray();
            // Names are camel-cased with a unit suffix ("mm/s" → "mmps"). Word maps to int, DWord
            // to uint, ShortReal to float, and a counted field to an array.
            Assert.Equal(new[] { "uint sampleNumber;", "int depth_mm;", "float temperature_C;", "int[] velocity_mmps;" }, fields);
            // The parser file looks each field up by its name and unit.
            Assert.Contains("depth_mm_accessor=sampleStructure.GetFieldAccessOrNullAccess(\"Depth\",\"mm\");", ((BaseItem)root.Nodes[1].Tag).code);
        }

        [Fact]
        public void GridFetchesOnlyTheRowsItShowsAndKeepsThemCached()
        {
            var requests = new List<int[]>();
            var grid = new SimpleDataGrid { Dock = DockStyle.Fill };
            grid.Columns.Add(new SimpleDataGrid.Column { Title = "Row", Width = 80 });
            // Serves any requested range as rows named by their index and logs the start and
            // count.
            grid.RowDataNeeded += (start, count) =>
            {
                requests.Add(new[] { start, count });
                return Enumerable.Range(start, count).Select(i => new SimpleDataGrid.Row(new[] { "row" + i })).ToArray();
            };
            int selectionChanges = 0;
            grid.SelectionChanged += (s, e) => selectionChanges++;
            using (var form = new Form { Width = 300, Height = 200 })
            {
                form.Controls.Add(grid);
                form.Show();
                grid.RowCount = 100000;
                grid.Refresh();
                Assert.Equal(0, requests[0][0]);
                // Setting 100000 rows must not fetch them all, only the visible rows and what the
                // cache holds, well under 1000.
                Assert.True(requests.Sum(r => r[1]) < 1000);

                grid.TopRow = 50000;
                grid.Refresh();
                int[] last = requests.Last();
                // After jumping to row 50000, the latest request must cover it.
                Assert.InRange(50000, last[0], last[0] + last[1] - 1);
                int fetched = requests.Count;
                grid.TopRow = 50003;
                grid.Refresh();
                // Moving down three rows stays inside the cached block, so no new request is made.
                Assert.Equal(fetched, requests.Count);

                grid.ClearCache();
                grid.Refresh();
                // After the cache is cleared, one repaint makes exactly one new request.
                Assert.Equal(fetched + 1, requests.Count);

                // Selecting 3 rows from 5 gives 5, 6 and 7 and raises SelectionChanged once.
                grid.Selection.Select(5, 3);
                Assert.Equal(new[] { 5, 6, 7 }, grid.Selection.Indices);
                Assert.Equal(1, selectionChanges);
                // Shrinking to 6 rows drops the selected rows 6 and 7, which no longer exist.
                grid.RowCount = 6;
                Assert.Equal(new[] { 5 }, grid.Selection.Indices);
            }
        }

        [Fact]
        public void GridWithASmallCacheScrollsAcrossTheCachedRows()
        {
            var requests = new List<int[]>();
            // A 100-row cache forces new fetches while scrolling across and back over its edges.
            var grid = new SimpleDataGrid { Dock = DockStyle.Fill, CacheSize = 100 };
            grid.Columns.Add(new SimpleDataGrid.Column { Title = "Row", Width = 80 });
            grid.RowDataNeeded += (start, count) =>
            {
                requests.Add(new[] { start, count });
                return Enumerable.Range(start, count).Select(i => new SimpleDataGrid.Row(new[] { "row" + i })).ToArray();
            };
            using (var form = new Form { Width = 300, Height = 200 })
            {
                form.Controls.Add(grid);
                form.Show();
                grid.RowCount = 1000;
                // a row that fails to paint stops the grid painting, and so asking for rows
                foreach (int top in new[] { 0, 95, 300, 250, 600 })
                {
                    // The tops 95, 300, 250 and 600 cross block edges forward and backward.
                    grid.TopRow = top;
                    grid.Refresh();
                }
                // The last request must cover the final top row.
                Assert.InRange(600, requests.Last()[0], requests.Last()[0] + requests.Last()[1] - 1);
            }
        }

        /// <summary>
        /// Keys by label, so duplicate labels in one level would throw.
        /// </summary>
        static Dictionary<string, GridItem> Rows(GridItem item)
        {
            return item.GridItems.Cast<GridItem>().ToDictionary(i => i.Label);
        }

        [Fact]
        public void ObjectBrowserListsAndEditsTheMembersOfARealStructure()
        {
            DataSession session = MakeSession();
            // The session's configuration holds the single Info structure from MakeSession.
            PeldetroValue cfg = session.SensorConfiguration[0];
            var control = new ObjectBrowserControl();
            var grid = control.Controls.OfType<PropertyGrid>().Single();

            control.SelectedObject = cfg;
            GridItem range = grid.SelectedGridItem;
            // The label carries the unit in brackets, "range(m)".
            Assert.Equal(new[] { "range(m)" }, Rows(range.Parent).Keys);
            Assert.Equal("12.5", range.Value);
            // Setting a string through the descriptor writes 3.25 into the PeldetroValue itself.
            range.PropertyDescriptor.SetValue(null, "3.25");
            Assert.Equal(3.25f, cfg["range"].Get<float>());

            control.SelectedObject = session;
            var rows = Rows(grid.SelectedGridItem.Parent);
            // A session shows its configuration structure and its instrument info. Ordinal sorting
            // keeps the order the same on any culture.
            Assert.Equal(new[] { "Info", "InstrumentInfo" }, rows.Keys.OrderBy(k => k, StringComparer.Ordinal));
            GridItem serial = Rows(rows["InstrumentInfo"])["SerialNumber"];
            Assert.Equal("SN42", serial.Value);
            // Instrument info is read-only, while configuration members stay editable.
            Assert.True(serial.PropertyDescriptor.IsReadOnly);
            Assert.False(Rows(rows["Info"])["range(m)"].PropertyDescriptor.IsReadOnly);
        }
    }
}
