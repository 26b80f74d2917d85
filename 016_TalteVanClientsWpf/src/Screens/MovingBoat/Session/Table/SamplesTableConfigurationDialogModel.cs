/*
 * Builds a checkable tree of samples-table choices from the display data's parameters and writes
 * the checked leaves back as the new column list. Groups are ordered by descending display
 * priority and then by name, and parameters within a group are ordered by name. A single-element
 * parameter is a leaf, and a multi-element one becomes a node with one leaf per element. Leaves
 * start checked when their parameter/element pair is already in SamplesTableParameters, and the
 * sample-number parameter is kept out of the tree.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Table
{
    public class SamplesTableConfigurationDialogModel : ModelBase
    {
        private readonly MovingBoatDisplayDataModel _displayData;

        public SamplesTableConfigurationDialogModel(MovingBoatDisplayDataModel displayData)
        {
            // retain a reference
            _displayData = displayData;

            // The sample-number parameter is excluded because SaveConfiguration always puts it
            // first, so it can be neither unchecked nor listed twice.
            Groups = new ReadOnlyCollection<SamplesTableConfigurationItemModel>(_displayData.Parameters.Where(p => p.UseParameterInSamplesTable && p != _displayData.Parameters.SampleNumber)
                .GroupBy(p => p.Group)
                .OrderByDescending(g => g.Key.DisplayPriority)
                .ThenBy(g => g.Key.Name)
                .Select(g => new SamplesTableConfigurationItemModel(g.Key.Name,
                    g.OrderBy(p => p.Name).Select(p =>
                    {
                        // For example, ElementCount 3 yields a node named after the parameter with
                        // leaves for elements 0, 1 and 2.
                        if (p.ElementCount == 1)
                        {
                            // only add a single item if it has a single element
                            return new SamplesTableConfigurationItemModel(p, 0)
                            {
                                IsSelected = _displayData.SamplesTableParameters.Any(pi => (_displayData.Parameters[pi.ParameterIndex] == p) && pi.ElementIndex == 0)
                            };
                        }

                        return new SamplesTableConfigurationItemModel(p.Name,
                            Enumerable.Range(0, p.ElementCount).Select(eix => new SamplesTableConfigurationItemModel(p, eix)
                            {
                                IsSelected = _displayData.SamplesTableParameters.Any(pi => (_displayData.Parameters[pi.ParameterIndex] == p) && pi.ElementIndex == eix)
                            }));
                    })))
                .ToArray());
        }

        public ReadOnlyCollection<SamplesTableConfigurationItemModel> Groups { get; }
        /// <summary>
        /// The saved order follows the tree (sample number, then group priority and names), so any
        /// earlier column reordering is replaced.
        /// </summary>
        public void SaveConfiguration()
        {
            // start with the sample number parameter
            var serialList = new System.Collections.Generic.List<MovingBoatTableDataDisplayParameterInfo>
                { new MovingBoatTableDataDisplayParameterInfo(_displayData.Parameters.IndexOf(_displayData.Parameters.SampleNumber), 0) };

            AddGroupItemsToList(serialList, Groups);

            _displayData.SamplesTableParameters = serialList.AsReadOnly();
        }

        /// <summary>
        /// Depth-first walk that keeps anything whose IsSelected is not exactly false. Leaves add
        /// their parameter's index and element, other nodes recurse into their children, and a
        /// false node skips its whole subtree.
        /// </summary>
        private void AddGroupItemsToList(System.Collections.Generic.IList<MovingBoatTableDataDisplayParameterInfo> parameterInfoList, System.Collections.Generic.IEnumerable<SamplesTableConfigurationItemModel> groupItems)
        {
            foreach (var groupModel in groupItems)
            {
                if (groupModel.IsSelected != false)
                {
                    if (groupModel.IsLeaf)
                    {
                        parameterInfoList.Add(new MovingBoatTableDataDisplayParameterInfo(_displayData.Parameters.IndexOf(groupModel.Parameter),
                            groupModel.ElementIndex));
                    }
                    else
                    {
                        this.AddGroupItemsToList(parameterInfoList, groupModel.Children);
                    }
                }
            }
        }
    }
}
