using System.Collections.Generic;
using System.Linq;
using System.Collections.ObjectModel;

namespace TalteVan.Framework.Reports
{
    /// <summary>
    /// A group of fields, read-only. See Report.
    /// </summary>
    public class Section : SubSection
    {
        public Section(string sectionId, string name, IEnumerable<ISectionItem> items, bool doNotShowOkStatus = false, params string[] actionLabels)
            : base(name, items, doNotShowOkStatus)
        {
            SectionId = sectionId;

            // ReadOnlyCollection uses references to the array, which must be a copy.
            ActionLabels = new ReadOnlyCollection<string>(actionLabels?.ToArray() ?? new string[0]);
        }

        /// <summary>
        /// Identifier for this section, for identifying changes between different report instances.
        /// </summary>
        public string SectionId { get; }

        /// <summary>
        /// Action names that are shown in a drop-down list when the user taps in the section.
        /// </summary>
        public ReadOnlyCollection<string> ActionLabels { get; }
    }
}
