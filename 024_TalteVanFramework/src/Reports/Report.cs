/*
 * Read-only list of report sections whose status is computed once, at construction, as the highest
 * status value among the sections; the result becomes NotApplicable instead of Ok when the report
 * hides Ok status.
 */
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.Framework.Reports
{
    /// <summary>
    /// Container of sections, read-only.
    /// </summary>
    public class Report : System.Collections.ObjectModel.ReadOnlyCollection<Section>, IItemWithStatus
    {
        public Report(string name, IEnumerable<Section> sections, bool doNotShowOkStatus = false)
            : base(sections.ToArray())
        {
            Name = name;
            Status = ReportUtilities.GetChildrenStatus(this, doNotShowOkStatus);
            DoNotShowOkStatus = doNotShowOkStatus;
        }

        public string Name { get; }

        public ReportItemStatus Status { get; }

        public bool DoNotShowOkStatus { get; }
    }
}
