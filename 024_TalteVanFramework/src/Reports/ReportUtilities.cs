/*
 * Helpers shared by reports, sections and subsections: rolling up child status, reordering items
 * for an interleaved two-column layout, and marking changed fields between two versions of a
 * report. Change detection matches sections by SectionId and items by Name, and recurses into
 * nested subsections. It builds new containers instead of altering the current report, so the
 * constructors recompute every status.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace TalteVan.Framework.Reports
{
    public static class ReportUtilities
    {
        /// <summary>
        /// Takes the largest status by enum value. The nullable cast makes an empty list yield
        /// null, which becomes the enum's default value instead of throwing. When the result is Ok
        /// and doNotShowOkStatus is set, NotApplicable is returned instead.
        /// </summary>
        public static ReportItemStatus GetChildrenStatus(IEnumerable<IItemWithStatus> children, bool doNotShowOkStatus)
        {
            var childrenStatus = children.Max(c => (ReportItemStatus?)c.Status).GetValueOrDefault();
            if (doNotShowOkStatus && childrenStatus == ReportItemStatus.Ok)
            {
                childrenStatus = ReportItemStatus.NotApplicable;
            }

            return childrenStatus;
        }
        
        /// <summary>
        /// Reorders items so that a renderer filling two columns row by row shows the first half
        /// down the left column and the rest down the right. With 5 items, firstColumnCount is 3
        /// and the order becomes 0,3,1,4,2; with 4 items it is 0,2,1,3. Other formats return the
        /// items in their given order.
        /// </summary>
        public static IList<ISectionItem> AdjustOrder(this IEnumerable<ISectionItem> items, ReportFormat reportFormat)
        {
            var itemsArray = items as ISectionItem[] ?? items.ToArray();
            if (reportFormat != ReportFormat.DualColumnInterleaved)
            {
                return itemsArray;
            }

            var firstColumnCount = (itemsArray.Length + 1) / 2;
            return Enumerable.Range(0, firstColumnCount).SelectMany(ix =>
                firstColumnCount + ix >= itemsArray.Length
                    ? new[] { itemsArray[ix] }
                    : new[] { itemsArray[ix], itemsArray[firstColumnCount + ix] }).ToArray();
        }

        /// <summary>
        /// Use the original values report to find the changed ("dirty") items, and mark them in the current values report.
        /// 
        /// Returns the current values report or a new instance with the changed fields marked.
        /// </summary>
        public static Report DetectAndApplyChanges(Report currentValues, Report originalValues)
        {
            // With nothing to compare against, or the same instance on both sides, the current
            // report is returned as it is, without a copy.
            if (originalValues == null || ReferenceEquals(originalValues, currentValues))
            {
                return currentValues;
            }

            var sections = new List<Section>();
            foreach (var currentValuesSection in currentValues)
            {
                // Find the original section, which might be in a different location in the original set.
                var originalSectionIx = -1;
                // The first section with a matching SectionId is used, so later sections in the
                // original that share that id are never compared.
                for (var i = 0; i < originalValues.Count; i++)
                {
                    if (currentValuesSection.SectionId == originalValues[i].SectionId)
                    {
                        originalSectionIx = i;
                        break;
                    }
                }

                if (originalSectionIx < 0)
                {
                    // Not found: Add current section without changing it.
                    sections.Add(currentValuesSection);
                    continue;
                }

                var originalValuesSection = originalValues[originalSectionIx];
                // The cast holds because the SubSection overload returns a Section whenever it is
                // given one.
                sections.Add((Section)DetectAndApplyChanges(currentValuesSection, originalValuesSection));
            }

            // The new report takes its name and DoNotShowOkStatus from the original report, not
            // from the current one.
            return new Report(originalValues.Name, sections, originalValues.DoNotShowOkStatus);
        }

        private static SubSection DetectAndApplyChanges(SubSection currentValuesSubSection, SubSection originalValuesSubSection)
        {
            var items = new List<ISectionItem>();
            foreach (var currentValuesItem in currentValuesSubSection)
            {
                // Find the original item, which might be in a different location in the original set.
                var originalItemIx = -1;
                for (var i = 0; i < originalValuesSubSection.Count; i++)
                {
                    // Items are matched by Name using ordinal string equality, and the first match
                    // is used.
                    if (currentValuesItem.Name == originalValuesSubSection[i].Name)
                    {
                        originalItemIx = i;
                        break;
                    }
                }

                if (originalItemIx < 0)
                {
                    // Not found: Add current item without changing it.
                    items.Add(currentValuesItem);
                    continue;
                }

                var originalValuesItem = originalValuesSubSection[originalItemIx];

                var currentValuesField = currentValuesItem as Field;
                var originalValuesField = originalValuesItem as Field;
                if (currentValuesField != null && originalValuesField != null)
                {
                    // Fields are compared only by their text, so a changed status with the same
                    // text is not marked.
                    items.Add((ISectionItem)(currentValuesField.Value == originalValuesField.Value 
                        ? currentValuesField 
                        : currentValuesField.CloneWithValueChangedSet()));
                    continue;
                }

                var currentValuesChildSubSection = currentValuesItem as SubSection;
                var originalValuesChildSubSection = originalValuesItem as SubSection;
                if (currentValuesChildSubSection != null && originalValuesChildSubSection != null)
                {
                    items.Add(DetectAndApplyChanges(currentValuesChildSubSection, originalValuesChildSubSection));
                    continue;
                }

                // Findings don't match: Add current item without changing it.
                items.Add(currentValuesItem);
            }

            // The concrete type is kept, so a Section stays a Section with its id and action
            // labels. The rebuilt container recalculates its status from the new items.
            return currentValuesSubSection is Section currentValuesSection
                ? new Section(currentValuesSection.SectionId, currentValuesSection.Name, items, currentValuesSection.DoNotShowOkStatus, currentValuesSection.ActionLabels.ToArray())
                : new SubSection(currentValuesSubSection.Name, currentValuesSubSection.Value, items, currentValuesSubSection.DoNotShowOkStatus);
        }
    }
}
