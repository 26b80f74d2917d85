/*
 * Models one node of a tri-state selection tree for a samples table: a leaf stands for one element
 * of a MovingBoatParameter, and a group owns a fixed list of child nodes. A group listens to each
 * child's PropertyChanged and recomputes its own IsSelected from the children. Setting a group's
 * IsSelected pushes that value down to every child, and a shared flag stops the group from
 * recomputing while it writes to them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Table
{
    public class SamplesTableConfigurationItemModel : ModelBase
    {
        private bool? _isSelected;
        /// <summary>
        /// True only while the IsSelected setter is copying a value into the children, so their
        /// change events do not overwrite _isSelected mid-loop.
        /// </summary>
        private bool _ignoreChildIsSelectedChangeNotifications;

        public SamplesTableConfigurationItemModel(string name, IEnumerable<SamplesTableConfigurationItemModel> children)
        {
            Name = name;

            Children = new ReadOnlyCollection<SamplesTableConfigurationItemModel>(children.ToArray());

            foreach (var child in Children)
            {
                child.PropertyChanged += (sender, args) =>
                {
                    // Ignore notification while inside the setter.
                    if (_ignoreChildIsSelectedChangeNotifications)
                        return;

                    // A null property name means all properties changed, so it is treated like an
                    // IsSelected change.
                    if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(IsSelected)))
                    {
                        _isSelected = GetChildrenSelectionStatus();
                        NotifyPropertyChanged(nameof(IsSelected));
                    }
                };
            }

            // Initial state comes from the children; for example, children selected true and false
            // give null.
            _isSelected = GetChildrenSelectionStatus();
        }

        /// <summary>
        /// Leaf constructor: Children stays null, which is what makes IsLeaf true.
        /// </summary>
        public SamplesTableConfigurationItemModel(MovingBoatParameter parameter, int elementIndex)
        {
            Parameter = parameter;
            ElementIndex = elementIndex;

            Name = Parameter.FullElementNames[ElementIndex];

            _isSelected = false;
        }

        public bool IsLeaf => Children == null;

        public string Name { get; }

        public IReadOnlyCollection<SamplesTableConfigurationItemModel> Children { get; }

        public MovingBoatParameter Parameter { get; }

        public int ElementIndex { get; }

        public bool? IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (!SetProperty(ref _isSelected, value))
                {
                    return;
                }

                // Null is the mixed state derived from the children; it is never pushed down, so
                // the children keep their own values.
                if (_isSelected == null)
                    return;

                if (IsLeaf)
                    return;

                _ignoreChildIsSelectedChangeNotifications = true;

                try
                {
                    foreach (var child in Children)
                    {
                        child.IsSelected = _isSelected;
                    }
                }
                finally
                {
                    _ignoreChildIsSelectedChangeNotifications = false;
                }
            }
        }

        private bool? GetChildrenSelectionStatus()
        {
            // All is true on an empty sequence, so a group with no children reports true.
            if (Children.All(c => c.IsSelected == true))
                return true;
            if (Children.All(c => c.IsSelected == false))
                return false;
            return null;
        }
    }
}
