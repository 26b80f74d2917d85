/*
 * Shows the sidebar table of parameter values for the selected sample of a moving-boat ADCP
 * measurement model, and lets the user choose and reorder its fields. The control follows the
 * model held in DataContext. On a swap it moves its PropertyChanged subscription, rebuilds the
 * grid's context menu from DisplayData.Parameters and fills each field's DisplayText from the
 * selected sample. Menu clicks replace DisplayData.SidebarFields through ReCreateFields, while the
 * reset and add-all items change it through the model and CheckPopupMenuItems then resyncs the
 * checkmarks. Dragging a row with the left button moves its field to the row it is dropped on,
 * again by assigning a new SidebarFields collection.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using DataGrid = System.Windows.Controls.DataGrid;
using DataGridRow = System.Windows.Controls.DataGridRow;
using Separator = System.Windows.Controls.Separator;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Sidebar
{
    /// <summary>
    ///     Interaction logic for SidebarTable.xaml
    /// </summary>
    public partial class SidebarTable : UserControlBase<MovingBoatAdcpMeasurementModel>
    {
        public SidebarTable()
        {
            InitializeComponent();

            // Moves the PropertyChanged handler from the old model to the new one, so only the
            // current model can refresh the control, then rebuilds the menu and field texts for
            // it. Either value may be null or of another type, in which case that side is skipped.
            DataContextChanged += (sender, args) =>
            {
                var oldModel = args.OldValue as MovingBoatAdcpMeasurementModel;
                if (oldModel != null)
                {
                    oldModel.PropertyChanged -= ViewModelPropertyChanged;
                }
                var newModel = args.NewValue as MovingBoatAdcpMeasurementModel;
                if (newModel != null)
                {
                    newModel.PropertyChanged += ViewModelPropertyChanged;
                }
                CreatePopupMenu();
                AdjustFields();
            };
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // An event from a model that is no longer the DataContext unsubscribes the handler and
            // is ignored, so a detached model stops driving this control.
            if (sender != ViewModel)
            {
                var model = (INotifyPropertyChanged) sender;
                model.PropertyChanged -= ViewModelPropertyChanged;
                return;
            }
            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "DisplayData"))
            {
                // The menu depends only on DisplayData, so it is rebuilt for that property alone,
                // while field texts also follow Summary and the selected sample.
                CreatePopupMenu();
            }
            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "DisplayData")
                || GlobalUtilities.IsNullOrValue(e.PropertyName, "Summary")
                || GlobalUtilities.IsNullOrValue(e.PropertyName, "SelectedSampleIndex"))
            {
                // AdjustFields indexes Samples with SelectedSampleIndex, so out-of-range values
                // skip the refresh. -1 is passed through, since it gives empty text.
                if (ViewModel.SelectedSampleIndex >= -1
                    && ViewModel.SelectedSampleIndex < ViewModel.Samples.Count)
                {
                    AdjustFields();
                }
            }
        }

        private void CreatePopupMenu()
        {
            if (ViewModel?.DisplayData == null)
            {
                return;
            }
            var parameters = ViewModel.DisplayData.Parameters;
            // Each call replaces the whole context menu, so its checkmarks and click handlers
            // match the current DisplayData.
            _dataGrid.ContextMenu = new ContextMenu();
            // Groups are ordered by DisplayPriority, highest first, with ties broken by group
            // name; parameters inside a group are sorted by name.
            foreach (var group in (from p in parameters
                                   group p by p.Group
                                   into g
                                   orderby g.Key.DisplayPriority descending, g.Key.Name
                                   select g).ToArray())
            {
                var groupItem = new MenuItem { Header = group.Key.Name };
                foreach (var p in from p in @group
                                  orderby p.Name
                                  select p)
                {
                    var parameterCached = p;
                    // Profile, non-sidebar and multi-element parameters are left out. The
                    // sidebar shows one value per parameter, which is element 0 in AdjustFields.
                    if (parameterCached.ParameterType == MovingBoatParameterType.Profile
                        || !parameterCached.UseParameterInSideBar
                        || parameterCached.ElementCount > 1)
                    {
                        continue;
                    }

                    var addedToModel = false;
                    // A parameter shows as checked when some sidebar field refers to its position
                    // in Parameters.
                    if (ViewModel.DisplayData.SidebarFields.Where(sf => sf.ParameterIndex == ViewModel.DisplayData.Parameters.IndexOf(parameterCached)).Any())
                    {
                        addedToModel = true;
                    }

                    var parameterItem = new MenuItem
                    {
                        Header = parameterCached.Name,
                        IsCheckable = true,
                        IsChecked = addedToModel
                    };
                    // For a checkable item WPF toggles IsChecked before raising Click, so the
                    // value passed is the new state: checked adds a field, unchecked removes one.
                    parameterItem.Click += (sender, e) =>
                    {
                        ReCreateFields(parameterItem.Header.ToString(), parameterItem.IsChecked);
                    };
                    groupItem.Items.Add(parameterItem);
                }
                // A group whose parameters were all filtered out gets no submenu.
                if (groupItem.Items.Count > 0)
                    _dataGrid.ContextMenu.Items.Add(groupItem);
            }

            //Add Seperator
            _dataGrid.ContextMenu.Items.Add(new Separator());

            //Add Menu Item - Reset to Default Parameters
            var resetParameters = new MenuItem
            {
                Header = Lang.SamplesTable_ResetToDefaultParameters
            };
            resetParameters.Click += ResetParameters;
            _dataGrid.ContextMenu.Items.Add(resetParameters);

            //Add Menu Item - Add All Parameters
            var addAllParameters = new MenuItem
            {
                Header = Lang.Sidebar_AddAll
            };
            addAllParameters.Click += AddAllParameters;
            _dataGrid.ContextMenu.Items.Add(addAllParameters);
        }

        private void ReCreateFields(string parameterMenuItemHeader, bool parameterMenuItemChecked)
        {
            // Works on a copy of SidebarFields and assigns a new read-only collection at the end
            // instead of changing the current one.
            var fields = ViewModel.DisplayData.SidebarFields.ToList();
            // The parameter is found by the menu header, which is its name, and only among
            // TimeSeries and Text parameters used in the sidebar; with no match nothing changes,
            // and if several share a name the first is used.
            var parameter = ViewModel.DisplayData.Parameters.FirstOrDefault(
                p => parameterMenuItemHeader == p.Name
                && (p.ParameterType == MovingBoatParameterType.TimeSeries
                    || p.ParameterType == MovingBoatParameterType.Text)
                && p.UseParameterInSideBar);
            if (parameter == null)
            {
                return;
            }
            if (parameterMenuItemChecked)
            {
                // The label is the name plus the display unit abbreviation in parentheses when the
                // parameter has a measurement, so a parameter named P with abbreviation m gives "P
                // (m)". The field keeps the parameter's index so AdjustFields can look its value
                // up.
                var sidebarItemToAdd = new MovingBoatSidebarItemModel
                (
                    parameter.Name +
                    (parameter.Measurement == null
                        ? ""
                        : " (" + parameter.Measurement.DisplayUnit.Abbreviation + ")"),
                    ViewModel.DisplayData.Parameters.IndexOf(parameter)
                );
                fields.Add(sidebarItemToAdd);
            }
            else
            {
                // Only the first field with this parameter index is removed.
                var itemToRemoveFromFields = fields.FirstOrDefault(
                    sf => sf.ParameterIndex == ViewModel.DisplayData.Parameters.IndexOf(parameter));
                if (itemToRemoveFromFields != null)
                {
                    var indexOfRemovedField = fields.IndexOf(itemToRemoveFromFields);
                    if (indexOfRemovedField != -1)
                    {
                        fields.RemoveAt(indexOfRemovedField);
                    }
                }
            }
            ViewModel.DisplayData.SidebarFields = new ReadOnlyCollection<MovingBoatSidebarItemModel>(fields);
        }

        /// <summary>
        /// Sets DisplayText of every sidebar field from the selected sample, reading element 0 of
        /// the field's parameter. Nothing changes when DisplayData or Samples is null.
        /// </summary>
        private void AdjustFields()
        {
            if (ViewModel?.DisplayData == null)
            {
                return;
            }

            if (ViewModel?.Samples == null)
            {
                return;
            }
            
            var currentSamples = ViewModel.Samples;
            for (var i = 0; i < ViewModel?.DisplayData.SidebarFields.Count; i++)
            {
                var parameterIndex = ViewModel.DisplayData.SidebarFields[i].ParameterIndex;
                // Empty text is used when no sample is selected (-1) or the field has no parameter
                // (ParameterIndex -1). For selected sample 3 and a field with ParameterIndex 5,
                // the text is Samples[3][5, 0].
                ViewModel.DisplayData.SidebarFields[i].DisplayText =
                    ViewModel.SelectedSampleIndex == -1
                    || parameterIndex == -1
                    ? ""
                    : currentSamples[ViewModel.SelectedSampleIndex][parameterIndex, 0];
            }
        }

        /// <summary>
        /// Reset and add-all change SidebarFields through the model, so the existing menu's
        /// checkmarks are resynced here rather than rebuilt.
        /// </summary>
        private void ResetParameters(object sender, RoutedEventArgs e)
        {
            ViewModel.DisplayData.ResetDefaultSidebarFields();
            CheckPopupMenuItems();
        }

        private void AddAllParameters(object sender, RoutedEventArgs e)
        {
            ViewModel.DisplayData.AddAllSidebarFields();
            CheckPopupMenuItems();
        }

        private void CheckPopupMenuItems()
        {
            if (ViewModel?.DisplayData == null)
            {
                return;
            }
            if (_dataGrid.ContextMenu == null)
            {
                return;
            }

            var fields = ViewModel.DisplayData.SidebarFields;

            // Group items hold one MenuItem per parameter. The reset and add-all items have no
            // children, and the separator fails the cast to MenuItem, which the empty catch turns
            // into a skip.
            foreach (var item in _dataGrid.ContextMenu.Items)
            {
                try
                {
                    var menuItem = (MenuItem) item;
                    foreach (MenuItem parameterMenuItem in menuItem.Items)
                    {
                        var parameterName = (string) parameterMenuItem.Header;
                    
                        var parameterFound = false;
                        // Header fields are not tied to a parameter and are passed over; any other
                        // field whose parameter name equals the item header checks it.
                        foreach (var parameter in fields)
                        {
                            if (parameter.IsHeader)
                            {
                                continue;
                            }
                            if (parameterName != ViewModel.DisplayData.Parameters[parameter.ParameterIndex].Name)
                            {
                                continue;
                            }
                            parameterFound = true;
                        }

                        parameterMenuItem.IsChecked = parameterFound;
                    }
                }
                catch (Exception) { }
            }

        }

        private void _dataGrid_OnDragEnter(object sender, DragEventArgs e)
        {
        }

        private void _dataGrid_OnDrop(object sender, DragEventArgs e)
        {
            // A drop needs a source row, which the mouse-down handler selects before starting the
            // drag.
            if (_dataGrid.SelectedIndex < 0)
                return;

            var index = GetCurrentRowIndex(e.GetPosition);
            if (index < 0)
            {
                return;
            }
            if (index == _dataGrid.SelectedIndex)
            {
                return;
            }
            // The dragged field is taken out by reference and put back at the drop row's index.
            // With fields A, B, C, D, dragging B (index 1) onto row 3 gives A, C, D, B; dragging D
            // onto row 0 gives D, A, B, C.
            var fieldsTemp = ViewModel.DisplayData.SidebarFields.Where(f => (object) f != _dataGrid.SelectedItem).ToList();
            fieldsTemp.Insert(index, ViewModel.DisplayData.SidebarFields[_dataGrid.SelectedIndex]);
            ViewModel.DisplayData.SidebarFields = new ReadOnlyCollection<MovingBoatSidebarItemModel>(fieldsTemp);
        }

        private void _dataGrid_OnPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var index = GetCurrentRowIndex(e.GetPosition);
            // Clicks outside any row start no drag and leave the selection as it was.
            if (index < 0)
                return;
            _dataGrid.SelectedIndex = index;
            if (_dataGrid.SelectedIndex >= 0)
            {
                // Drops are accepted only while this drag runs: DoDragDrop blocks until the drag
                // ends, and the finally turns AllowDrop off again even if it throws.
                _dataGrid.AllowDrop = true;
                try
                {
                    DragDrop.DoDragDrop(_dataGrid, _dataGrid.SelectedItem, DragDropEffects.Move);
                }
                finally
                {
                    _dataGrid.AllowDrop = false;
                }
            }
        }

        /// <summary>
        /// Returns the index of the first row with a container whose bounds contain the pointer, or
        /// -1 when none does. The pointer is measured relative to each row in turn.
        /// </summary>
        private int GetCurrentRowIndex(GetPosition pos)
        {
            var curIndex = -1;
            for (var i = 0; i < _dataGrid.Items.Count; i++)
            {
                var row = GetRowItem(i);
                if (row == null) continue;
                if (!GetMouseTargetRow(row, pos)) continue;
                curIndex = i;
                break;
            }
            return curIndex;
        }

        private DataGridRow GetRowItem(int index)
        {
            // Returns null while row containers are still being generated; ContainerFromIndex also
            // gives null for rows without a container, such as rows virtualized out of view, and
            // the caller skips those.
            if (_dataGrid.ItemContainerGenerator.Status != GeneratorStatus.ContainersGenerated)
                return null;
            return _dataGrid.ItemContainerGenerator.ContainerFromIndex(index) as DataGridRow;
        }

        private bool GetMouseTargetRow(Visual theTarget, GetPosition position)
        {
            // Bounds and point are both in the row's own coordinates, so the containment test
            // needs no transform.
            var r = VisualTreeHelper.GetDescendantBounds(theTarget);
            var point = position((IInputElement) theTarget);
            return r.Contains(point);
        }

        private void _dataGrid_OnDragOver(object sender, DragEventArgs e)
        {
        }

        private void _dataGrid_OnGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
        }

        /// <summary>
        /// Matches the GetPosition methods of mouse and drag event args, so the click and drop
        /// handlers share one row hit test.
        /// </summary>
        public delegate Point GetPosition(IInputElement element);
    }
}
