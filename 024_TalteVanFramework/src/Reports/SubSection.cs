/*
 * Read-only, named list of report items that may carry its own value text and can be nested inside
 * another subsection. The items are copied into an array at construction, and the status is rolled
 * up from them once at that point, so later changes to the source sequence have no effect.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TalteVan.Framework.Reports
{
    /// <summary>
    /// A named item which can contain a group of fields, read-only. See Report.
    /// </summary>
    public class SubSection : ReadOnlyCollection<ISectionItem>, ISectionItem, IItemWithStatus
    {
        public SubSection(string name, IEnumerable<ISectionItem> items, bool doNotShowOkStatus = false)
            : this(name, null, items, doNotShowOkStatus)
        {
        }

        public SubSection(string name, string value, IEnumerable<ISectionItem> items, bool doNotShowOkStatus = false)
            : base(items.ToArray())
        {
            Name = name;
            Value = value;
            Status = ReportUtilities.GetChildrenStatus(this, doNotShowOkStatus);
            DoNotShowOkStatus = doNotShowOkStatus;
        }

        public string Name { get; }

        public string Value { get; }

        public ReportItemStatus Status { get; }

        public bool DoNotShowOkStatus { get; }
    }
}
