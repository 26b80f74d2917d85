/*
 * Holds a chart's selected display field and one visibility entry per element of that field, with
 * colours and names for the control to bind to. Each element's IsVisible toggle is relayed through
 * the shared ElementsVisibilityItemChanged event. Choosing a different DisplayField rebuilds the
 * entries and asks the data management view model to refresh either velocity or beam element
 * visibility. For non-Standard fields it also updates field caching requirements. OperatorModel is
 * a separate named item with a selectable flag.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using Talrarel.Framework.UI;

namespace Talrarel.UI.Views.DataManagement
{
    public sealed partial class GraphConfigurationControl : MvvmUserControl<GraphConfigurationControlModel>
    {
        public GraphConfigurationControl()
        {
            InitializeComponent();
        }
    }

    public sealed class GraphConfigurationControlModel : ControlModelBase
    {
        private DisplayField _displayField;
        private ReadOnlyCollection<ElementVisibilityModel> _elementsVisibility;

        public GraphConfigurationControlModel(DataChartModel dataChartModel, DisplayField displayField)
            : base(dataChartModel.Resolver)
        {
            DataChartModel = dataChartModel;
            // The field must be stored before the list is built, because each
            // ElementVisibilityModel reads DisplayField in its constructor.
            _displayField = displayField;

            ResetElementsVisibility();
        }

        public DataChartModel DataChartModel { get; private set; }

        public DisplayField DisplayField
        {
            get { return _displayField; }
            set
            {
                // Null is replaced by NoneField, so the property never holds null. Assigning the
                // current field returns without rebuilding or notifying.
                if (value == null) { value = DisplayFields.NoneField; }
                if (_displayField == value) { return; }

                _displayField = value;
                // The new entries start with IsVisible true, so elements the user had hidden
                // become visible again.
                ResetElementsVisibility();

                // Fields are matched by FieldIndex, not by reference, to decide which refresh to
                // run.
                if (_displayField.FieldIndex == DisplayFields.VelocityXZField.FieldIndex)
                {
                    DataChartModel.DataManagementViewModel.RefreshVelocityElementVisibility();
                }
                else
                {
                    DataChartModel.DataManagementViewModel.RefreshBeamElementVisibility();
                }
                
                NotifyPropertyChanged("DisplayField");

                // Caching requirements are updated only after the change notification, and only
                // for non-Standard field types.
                if (_displayField.FieldType != BusinessLogic.Devices.FieldType.Standard)
                {
                    DataChartModel.DataManagementViewModel.UpdateFieldCachingRequirements();
                }
            }
        }

        public ReadOnlyCollection<ElementVisibilityModel> ElementsVisibility
        {
            get { return _elementsVisibility; }
            private set
            {
                if (_elementsVisibility == value) { return; }
                _elementsVisibility = value;
                NotifyPropertyChanged("ElementsVisibility");
            }
        }

        private void ResetElementsVisibility()
        {
            // There is one entry per index from 0 to ElementCount-1, so a field with 4 elements
            // yields indices 0 to 3. A field with 0 elements yields an empty collection.
            ElementsVisibility = new ReadOnlyCollection<ElementVisibilityModel>(
                Enumerable.Range(0, _displayField.ElementCount).Select(i => new ElementVisibilityModel(this, i)).ToArray());
        }

        public event EventHandler ElementsVisibilityItemChanged;
        /// <summary>
        /// The sender is this configuration model, not the element that changed. Handlers must read
        /// ElementsVisibility to find out what changed.
        /// </summary>
        public void NotifyElementsVisibilityItemChanged() { if (ElementsVisibilityItemChanged != null) { ElementsVisibilityItemChanged(this, new EventArgs()); } }
    }

    public class ElementVisibilityModel : ModelBase
    {
        private readonly GraphConfigurationControlModel _graphConfigurationControlModel;
        private bool _isVisible = true;

        public ElementVisibilityModel(GraphConfigurationControlModel graphConfigurationControlModel, int elementIndex)
        {
            _graphConfigurationControlModel = graphConfigurationControlModel;

            ElementName = _graphConfigurationControlModel.DisplayField.GetElementName(elementIndex, false);
            // Colours cycle through the palette by index modulo its size. With 4 colours, index 5
            // gets the second colour.
            Background = new System.Windows.Media.SolidColorBrush(PresentationConstants.ChartElementColors[elementIndex % PresentationConstants.ChartElementColors.Count]);
            // The text colour is derived from the background colour, so the label contrasts with
            // its swatch.
            Foreground = new System.Windows.Media.SolidColorBrush(UiUtilities.GetForegroundColor(Background.Color));
        }

        public string ElementName { get; private set; }
        public System.Windows.Media.SolidColorBrush Foreground { get; private set; }
        public System.Windows.Media.SolidColorBrush Background { get; private set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value) { return; }
                _isVisible = value;
                NotifyPropertyChanged("IsVisible");
                // The parent is told only on a real change, after this item's own notification.
                _graphConfigurationControlModel.NotifyElementsVisibilityItemChanged();
            }
        }
    }

    public class OperatorModel : ModelBase
    {
        private bool _isSelected;

        public OperatorModel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value) { return; }
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
            }
        }
    }
}
