/*
 * Checks that comparing two moving-bed setup reports that differ only in one field's value marks
 * that field as changed, while the enclosing subsection keeps its own value text.
 */
using TalteVan.Framework.Reports;
using Xunit;

namespace TalteVan.Framework.Tests
{
    public class ReportTests
    {
        private static Report MovingBedReport(string velocity)
        {
            return new Report("Setup", new[]
            {
                new Section("Setup", "Setup", new ISectionItem[]
                {
                    new SubSection("Moving bed correction", "Loop", new ISectionItem[] { new Field("Moving bed velocity", velocity) })
                })
            });
        }

        [Fact]
        public void ChangeDetectionKeepsTheValueTextOfASubSection()
        {
            var marked = ReportUtilities.DetectAndApplyChanges(MovingBedReport("0.12"), MovingBedReport("0.10"));

            // marked[0][0] is the first item of the Setup section, the moving-bed subsection whose
            // value is "Loop".
            var subSection = (SubSection)marked[0][0];
            Assert.Equal("Loop", subSection.Value);
            Assert.True(((Field)subSection[0]).HasValueChanged);
        }
    }
}
