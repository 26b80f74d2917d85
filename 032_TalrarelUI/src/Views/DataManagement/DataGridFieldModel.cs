/*
 * Models one row in the data grid's field picker: a DisplayField plus a selection flag. Setting
 * IsSelected raises a change notification, and for non-system fields it asks the owning
 * DataManagementViewModel to recompute which fields need caching.
 */
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;

namespace Talrarel.UI.Views.DataManagement
{
    public class DataGridFieldModel : ModelBase
    {
        private readonly DataManagementViewModel _dataManagementViewModel;
        private bool _isSelected;

        public DataGridFieldModel(DataManagementViewModel dataManagementViewModel, DisplayField displayField, bool isSelected)
        {
            _dataManagementViewModel = dataManagementViewModel;
            DisplayField = displayField;
            _isSelected = isSelected;
        }

        public DisplayField DisplayField { get; private set; }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Returning early on an unchanged value avoids a redundant notification and a
                // redundant caching recalculation.
                if (_isSelected == value)
                {
                    return;
                }

                _isSelected = value;
                NotifyPropertyChanged("IsSelected");

                // Only native fields (not system fields) can be used to influence caching.
                if (DisplayField.FieldType != FieldType.System)
                {
                    // Runs after the new value is stored, so the recalculation sees the updated
                    // selection.
                    _dataManagementViewModel.UpdateFieldCachingRequirements();
                }
            }
        }
    }
}
