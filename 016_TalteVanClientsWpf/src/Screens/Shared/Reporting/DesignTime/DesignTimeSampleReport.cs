/*
 * Builds a fixed report for design-time preview entirely in its constructor's base call: a report
 * named "Test" with three sections, the second of which nests a subsection holding two more
 * fields.
 */
using TalteVan.Framework.Reports;

namespace TalteVan.Clients.Wpf.Screens.Shared.Reporting.DesignTime
{
    /// <summary>
    /// Designer sample data. Its section ids match icon file names, its fields use the Ok, Warning
    /// and Error statuses, and it nests a subsection, so each report style shows in preview.
    /// </summary>
    internal class DesignTimeSampleReport : Report
    {
        /// <summary>
        /// All three sections pass false and the same two strings, "Change" and "Export", and the
        /// report passes false as well, so the preview varies only in section strings, field
        /// statuses and nesting. SiteInformation and SystemConfiguration are also ids that the
        /// stationary section editor switches on.
        /// </summary>
        public DesignTimeSampleReport() : base("Test", 
            new Section[]
            {
                new("SiteInformation", "Section1",
                    new ISectionItem[]
                    {
                        new Field("Field1", "value1", ReportItemStatus.Ok),
                        new Field("Field2", "value2", ReportItemStatus.Warning),
                        new Field("Field3", "value3", ReportItemStatus.Ok)
                    }, false, new[] { "Change", "Export" }
                ),
                new("SystemConfiguration", "Section2",
                    new ISectionItem[]
                    {
                        new Field("Field4", "value4", ReportItemStatus.Error),
                        new Field("Field5", "value5", ReportItemStatus.Ok),
                        new SubSection("SubSection1", "Value1",
                            new ISectionItem[]
                            {
                                new Field("Field6", "value7", ReportItemStatus.Ok),
                                new Field("Field7", "value7", ReportItemStatus.Ok)
                            }, false)
                    }, false, new[] { "Change", "Export" }),
                new("EdgeConfiguration", "Section3",
                    new ISectionItem[]
                    {
                        new Field("Field8", "value8", ReportItemStatus.Ok),
                        new Field("Field9", "value9", ReportItemStatus.Ok)
                    }, false, new[] { "Change", "Export" }
                )
            }, false)
        {
        }
    }
}
