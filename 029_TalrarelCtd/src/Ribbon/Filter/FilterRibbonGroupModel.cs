/*
 * Keeps the bindable state of a ribbon filter group (project, date range, devices, cast types and
 * deleted-flag mode) in step with a shared DataFilter, in both directions. User edits go through
 * the property setters, which push the new values into the DataFilter. When the DataFilter raises
 * FilterChanged, DataFilterChanged pulls every value back into the fields and rebuilds the display
 * texts and brushes. The project and device lists are built from the database on creation and
 * rebuilt when the ProjectManager or DeviceManager raises its update event. Values taken from the
 * filter are applied without pushing them back to it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Media;
using System.Collections.ObjectModel;
using System.Globalization;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Devices;
using Talrarel.Ctd.Projects;
using Talrarel.Globals.Localization;

namespace Talrarel.Ctd.Ribbon.Filter
{
    [Talrarel.Framework.Ioc.Component]
    public sealed class FilterRibbonGroupModel : INotifyPropertyChanged, IDisposable
    {
        private readonly DatabaseConnector _databaseConnector ;
        private readonly DataFilter _dataFilter;
        private readonly DeviceManager _deviceManager ;

        /// <summary>
        /// Currently selected entry of ProjectsList. It may be one of the two pseudo-projects whose
        /// Ids are DataFilter.ProjectFilterAllFiles and
        /// DataFilter.ProjectFilterFilesNotAssignedToProject.
        /// </summary>
        private ProjectModel _project;
        private DateTime _dateFrom;
        private DateTime _dateTo;
        private String _datesText;
        private Brush _datesTextColor;
        /// <summary>
        /// Created once and kept for the object's lifetime. UpdateDevicesCollection edits it in
        /// place, so bindings to Devices keep seeing the same collection.
        /// </summary>
        private readonly ObservableCollection<DeviceModel> _devices = new ObservableCollection<DeviceModel>();
        private String _devicesText;
        private Brush _devicesTextColor;
        private readonly ProjectManager _projectManager;
        private bool _castTypeCastIsChecked;
        private bool _castTypeSpotSampleIsChecked;
        private bool _castTypeInvalidIsChecked;
        private String _castTypeText;
        private Brush _castTypeTextColor;
        /// <summary>
        /// Mirrors the DataFilter's two include flags as one three-way setting.
        /// </summary>
        private DeletedFlagSetting _deletedFlagSetting;

        /// <summary>
        /// Order matters here. DataFilterChanged runs first so the fields reflect the filter before
        /// any handler is attached. UpdateProjectsList then builds the list and selects its first
        /// entry, and that setter writes the "all files" project id into the DataFilter.
        /// </summary>
        public FilterRibbonGroupModel(DatabaseConnector databaseConnector, DataFilter dataFilter, DeviceManager deviceManager, ProjectManager projectManager)
        {
            _databaseConnector = databaseConnector;
            _dataFilter = dataFilter;
            _deviceManager = deviceManager;
            _projectManager = projectManager;

            // Called directly with this object as sender, to take the initial filter state without
            // waiting for a FilterChanged event.
            DataFilterChanged(this, new EventArgs());
            _dataFilter.FilterChanged += DataFilterChanged;

            _deviceManager.DeviceUpdated += DeviceManagerDeviceUpdated;

            UpdateProjectsList();
            _projectManager.ProjectsUpdated += ProjectsUpdated;
        }

        void DeviceManagerDeviceUpdated(object sender, DeviceUpdatedEventArgs e)
        {
            UpdateDevicesCollection();
        }
        
        void ProjectsUpdated(object sender, EventArgs e)
        {
            UpdateProjectsList();
        }

        /// <summary>
        /// Captions for the three drop-downs, each passed through the shared ribbon label adjuster.
        /// </summary>
        public string DatesDropDownLabel
        {
            get { return UiUtilities.RibbonDropDownLabelAdjuster(Lang.Common_Dates); }
        }
        public string DevicesDropDownLabel
        {
            get { return UiUtilities.RibbonDropDownLabelAdjuster(Lang.Common_Devices); }
        }
        public string CastTypeDropDownLabel
        {
            get { return UiUtilities.RibbonDropDownLabelAdjuster(Lang.Common_CastType); }
        }


        #region Project selection

        /// <summary>
        /// Setting a different project raises PropertyChanged and then sends the new project's Id
        /// to the DataFilter. Assigning the entry that is already selected does nothing.
        /// </summary>
        public ProjectModel Project
        {
            get
            {
                return _project;
            }
            set
            {
                if (_project != value)
                {
                    _project = value;
                    NotifyPropertyChanged("Project");
                    _dataFilter.SetProjectId(_project.Id);
                }
            }
        }

        /// <summary>
        /// Entries 0 and 1 are always the "all files" and "not assigned" pseudo-projects. Database
        /// projects follow them, sorted by name with a case-insensitive current-culture comparison.
        /// </summary>
        public ObservableCollection<ProjectModel> ProjectsList{get ; private set; }

        /// <summary>
        /// Adds database projects that are not yet listed and removes listed projects that are no
        /// longer in the database. Existing ProjectModel instances are left in place, so the
        /// current selection object survives a refresh.
        /// </summary>
        private void UpdateProjectsList()
        {
            // Make sure the static items are there. (We can't do this in static ctor, as we need translated strings - which are loaded from settings - which are not avail. at static ctor time) 
            if (ProjectsList == null)
            {
                ProjectsList = new ObservableCollection<ProjectModel>();
                // Both inserts use index 0, so the "all files" entry, inserted second, ends up
                // first and "not assigned" ends up second.
                ProjectsList.Insert(0, new ProjectModel(DataFilter.ProjectFilterFilesNotAssignedToProject, "(" + Lang.Common_NotAssigned + ")"));
                ProjectsList.Insert(0, new ProjectModel(DataFilter.ProjectFilterAllFiles, "(" + Lang.Common_AllFiles + ")"));
                Project = ProjectsList[0];
            }
            
            // Collects every Id that should stay in the list. The two pseudo-project Ids are
            // seeded here so the removal pass below never drops them.
            var projectsToKeep = new List<Guid> {DataFilter.ProjectFilterAllFiles, DataFilter.ProjectFilterFilesNotAssignedToProject};

            // Add projects from database
            using (var db = _databaseConnector.GetCtdDatabaseModel())
            {
                foreach (var project in db.Projects.OrderBy(p => p.Name))
                {
                    projectsToKeep.Add(project.Id);

                    if (!ProjectsList.Any(p => p.Id == project.Id))
                    {
                        // Need to insert in proper place (alphabetical)
                        var insertAt = 2;
                        // The scan starts at index 2 to skip the pseudo-projects, and it stops at
                        // the first name that sorts after the new one. Example: with [All,
                        // NotAssigned, "Alpha", "Delta"] and a new "beta", "Alpha" compares lower
                        // so insertAt becomes 3, then "Delta" compares higher and the loop breaks,
                        // so "beta" is inserted at 3.
                        for (var i = 2; i < ProjectsList.Count; i++)
                        {
                            if ( string.Compare(ProjectsList[i].DisplayName, project.Name, StringComparison.CurrentCultureIgnoreCase) > 0 )
                            {
                                break;
                            }

                            insertAt = i + 1;
                        }

                        ProjectsList.Insert(insertAt, new ProjectModel(project));
                    }
                }
            }

            // Remove no-longer-present projects
            foreach (var project in ProjectsList.Where(p => ! projectsToKeep.Contains(p.Id)).ToList())
            {
                if (Project == project)
                {
                    Project = ProjectsList[0];
                }

                ProjectsList.Remove(project);
            }
        }

        #endregion


        #region Dates
        /// <summary>
        /// Sets the start date and keeps the range ordered. If the new start is later than DateTo,
        /// DateTo is moved up to it. Example: with a range of 1 to 5 March, setting the start to 9
        /// March makes the range 9 to 9 March.
        /// </summary>
        public DateTime DateFrom
        {
            get
            {
                return _dateFrom;
            }
            set
            {
                // SpecifyKind only changes the Kind flag to Local. The clock value is not
                // converted.
                value = DateTime.SpecifyKind(value, DateTimeKind.Local);
                SetFromToDates(value, _dateTo > value ? _dateTo : value, true);
            }
        }
        /// <summary>
        /// Mirror of DateFrom. A new end date earlier than DateFrom pulls DateFrom down to the same
        /// value.
        /// </summary>
        public DateTime DateTo
        {
            get
            {
                return _dateTo;
            }
            set
            {
                value = DateTime.SpecifyKind(value, DateTimeKind.Local);
                SetFromToDates(_dateFrom < value ? _dateFrom : value, value, true);
            }
        }

        public String DatesText
        {
            get
            {
                return _datesText;
            }
            private set
            {
                if (_datesText != value)
                {
                    _datesText = value;
                    NotifyPropertyChanged("DatesText");
                }
            }
        }

        public Brush DatesTextColor
        {
            get
            {
                return _datesTextColor;
            }
            private set
            {
                if (_datesTextColor != value)
                {
                    _datesTextColor = value;
                    NotifyPropertyChanged("DatesTextColor");
                }
            }
        }

        /// <summary>
        /// Stores both dates and raises PropertyChanged for each one that differs. It pushes the
        /// range to the DataFilter only when notifyDataFilter is true and at least one date
        /// changed. Callers that copy values from the filter pass false, so the filter's own values
        /// are not sent back to it.
        /// </summary>
        internal void SetFromToDates(DateTime dateFrom, DateTime dateTo, bool notifyDataFilter)
        {
            // Clamps an inverted range to a single day at dateFrom, so _dateFrom <= _dateTo holds
            // after every call.
            if (dateTo < dateFrom)
            {
                dateTo = dateFrom;
            }

            var dateChanged = false;

            if (_dateFrom != dateFrom)
            {
                _dateFrom = dateFrom;
                NotifyPropertyChanged("DateFrom");
                dateChanged = true;
            }

            if (_dateTo != dateTo)
            {
                _dateTo = dateTo;
                NotifyPropertyChanged("DateTo");
                dateChanged = true;
            }

            if (notifyDataFilter)
            {
                if (dateChanged)
                {
                    NotifyDataFilterDatesChanged();
                }
            }
        }

        private void NotifyDataFilterDatesChanged()
        {
            _dataFilter.SetFromToDates(_dateFrom, _dateTo);
        }

        /// <summary>
        /// Copies the filter's range into the fields and builds the summary text. DateTime.MinValue
        /// and DateTime.MaxValue stand for an open start and an open end.
        /// </summary>
        private void DataFilterChangedHandleDates()
        {
            SetFromToDates(_dataFilter.DateFrom, _dataFilter.DateTo, false);

            // Open at both ends means no date filter, shown as "all" in green. Every other case is
            // shown in black.
            if (_dateFrom == DateTime.MinValue && _dateTo == DateTime.MaxValue)
            {
                DatesText = Lang.Common_All;
                DatesTextColor = Brushes.Green;
            }
            else
            {
                if (_dateFrom == DateTime.MinValue)
                {
                    // Examples using short-date format: open start gives "<to> and older", open
                    // end gives "<from> and newer", equal ends give one date, and otherwise
                    // "<from> - <to>".
                    DatesText = _dateTo.ToString("d", CultureInfo.CurrentCulture) + " " + Lang.Common_Dates_AndOlder;
                }
                else if (_dateTo == DateTime.MaxValue)
                {
                    DatesText = _dateFrom.ToString("d", CultureInfo.CurrentCulture) + " " + Lang.Common_Dates_AndNewer;
                }
                else if (_dateFrom == _dateTo)
                {
                    DatesText = _dateFrom.ToString("d", CultureInfo.CurrentCulture);
                }
                else
                {
                    DatesText = _dateFrom.ToString("d", CultureInfo.CurrentCulture) + " - " + _dateTo.ToString("d", CultureInfo.CurrentCulture);
                }
                DatesTextColor = Brushes.Black;
            }
        }

        #endregion


        #region Devices

        public ObservableCollection<DeviceModel> Devices
        {
            get
            {
                return _devices;
            }
        }

        /// <summary>
        /// Sends the Ids of all currently checked devices to the DataFilter as the device filter.
        /// An empty list is sent when no device is checked.
        /// </summary>
        internal void NotifyChildChanged()
        {
            _dataFilter.SetDeviceFilter(_devices.Where(d => d.IsChecked ).Select(d => d.Id).ToList() );
        }

        public String DevicesText
        {
            get
            {
                return _devicesText;
            }
            private set
            {
                if(_devicesText != value)
                {
                    _devicesText = value;
                    NotifyPropertyChanged("DevicesText");
                }
            }
        }

        public Brush DevicesTextColor
        {
            get
            {
                return _devicesTextColor;
            }
            private set
            {
                if (_devicesTextColor != value)
                {
                    _devicesTextColor = value;
                    NotifyPropertyChanged("DevicesTextColor");
                }
            }
        }

        /// <summary>
        /// Updates every device's check state without notifying the DataFilter from each one, then
        /// sends a single combined filter update.
        /// </summary>
        public void DevicesCheckUncheckAll(bool check)
        {
            foreach (var d in _devices)
            {
                d.SetIsCheckedDoNotNotifyDataFilter(check);
            }

            NotifyChildChanged();
        }

        /// <summary>
        /// Shared setter for the three cast-type checkboxes. It raises PropertyChanged per changed
        /// flag and sends the filter to the DataFilter once, only if at least one flag changed.
        /// </summary>
        private void SetCastTypeValues(bool castIsChecked, bool spotSampleIsChecked, bool invalidIsChecked)
        {
            bool changed = false;
            if (_castTypeCastIsChecked != castIsChecked)
            {
                _castTypeCastIsChecked = castIsChecked;
                NotifyPropertyChanged("CastTypeCastIsChecked");
                changed = true;
            }

            if (_castTypeSpotSampleIsChecked != spotSampleIsChecked)
            {
                _castTypeSpotSampleIsChecked = spotSampleIsChecked;
                NotifyPropertyChanged("CastTypeSpotSampleIsChecked");
                changed = true;
            }

            if (_castTypeInvalidIsChecked != invalidIsChecked)
            {
                _castTypeInvalidIsChecked = invalidIsChecked;
                NotifyPropertyChanged("CastTypeInvaliddIsChecked");
                changed = true;
            }

            if (changed)
            {
                PropagateCastTypeUpdateds();
            }

        }

        /// <summary>
        /// Each of the three checkbox properties passes its new value along with the two current
        /// values of the others, so all changes go through SetCastTypeValues.
        /// </summary>
        public bool CastTypeCastIsChecked
        {
            get
            {
                return _castTypeCastIsChecked;
            }
            set
            {
                SetCastTypeValues(value, _castTypeSpotSampleIsChecked, _castTypeInvalidIsChecked);
            }
        }
        public bool CastTypeSpotSampleIsChecked
        {
            get
            {
                return _castTypeSpotSampleIsChecked;
            }
            set
            {
                SetCastTypeValues(_castTypeCastIsChecked, value, _castTypeInvalidIsChecked);
            }
        }
        public bool CastTypeInvaliddIsChecked
        {
            get
            {
                return _castTypeInvalidIsChecked;
            }
            set
            {
                SetCastTypeValues(_castTypeCastIsChecked, _castTypeSpotSampleIsChecked, value);
            }
        }

        public String CastTypeText
        {
            get
            {
                return _castTypeText;
            }
            private set
            {
                if (_castTypeText != value)
                {
                    _castTypeText = value;
                    NotifyPropertyChanged("CastTypeText");
                }
            }
        }

        public Brush CastTypeTextColor
        {
            get
            {
                return _castTypeTextColor;
            }
            private set
            {
                if (_castTypeTextColor != value)
                {
                    _castTypeTextColor = value;
                    NotifyPropertyChanged("CastTypeTextColor");
                }
            }
        }

        /// <summary>
        /// Turns the checkboxes into numeric cast-type codes: 1 for cast, 2 for spot sample, 3 for
        /// invalid. DataFilterChangedHandleCastType reads the codes with the same mapping. When no
        /// box is checked, an empty list is sent.
        /// </summary>
        private void PropagateCastTypeUpdateds()
        {
            var checkedCastTypes = new List<int>();
            if (_castTypeCastIsChecked)
            {
                checkedCastTypes.Add(1);
            }
            if (_castTypeInvalidIsChecked)
            {
                checkedCastTypes.Add(3);
            }
            if (_castTypeSpotSampleIsChecked)
            {
                checkedCastTypes.Add(2);
            }

            _dataFilter.SetCastTypesFilter(checkedCastTypes);
        }
        #endregion


        #region "Is deleted filtering"
        /// <summary>
        /// The first argument to SetIncludeMarkedAsDeleted is true unless the setting is
        /// NotDeletedOnly, and the second is true unless it is DeletedOnly. With
        /// DeletedAndNotDeleted, both are true.
        /// </summary>
        public DeletedFlagSetting DeletedFlagSetting
        {
            get
            {
                return _deletedFlagSetting;
            }
            set
            {
                if (_deletedFlagSetting != value)
                {
                    _deletedFlagSetting = value;
                    NotifyPropertyChanged("DeletedFlagSetting");
                    _dataFilter.SetIncludeMarkedAsDeleted(_deletedFlagSetting != DeletedFlagSetting.NotDeletedOnly, _deletedFlagSetting != DeletedFlagSetting.DeletedOnly);
                }
            }
        }

        #endregion

        /// <summary>
        /// Pulls all filter state into this model: the deleted-flag mode, then the dates, the
        /// devices and the cast types. Each part updates its own display text and brush.
        /// </summary>
        private void DataFilterChanged(object sender, EventArgs e)
        {
            // Equal include flags map to DeletedAndNotDeleted, and that includes the case where
            // both are false.
            if (_dataFilter.IncludeFilesMarkedAsDeleted == _dataFilter.IncludeFilesNotMarkedAsDeleted)
            {
                DeletedFlagSetting = DeletedFlagSetting.DeletedAndNotDeleted;
            }
            else if (_dataFilter.IncludeFilesMarkedAsDeleted)
            {
                DeletedFlagSetting = DeletedFlagSetting.DeletedOnly;
            }
            else
            {
                DeletedFlagSetting = DeletedFlagSetting.NotDeletedOnly;
            }

            DataFilterChangedHandleDates();
            UpdateDevicesCollection();
            DataFilterChangedHandleCastType();
        }
        

        /// <summary>
        /// Syncs Devices with the database and the DataFilter's device list. It removes devices no
        /// longer in the database, inserts new ones in serial-number order, and resets the check
        /// state of existing ones, all without sending anything to the DataFilter. It then rebuilds
        /// the devices label.
        /// </summary>
        private void UpdateDevicesCollection()
        {
            using (var db = _databaseConnector.GetCtdDatabaseModel())
            {
                // A null list means the filter has no device restriction.
                var checkedList = _dataFilter.DevicesList;

                // Remove no-longer-present devices
                var dbDevices = db.Devices.ToList();
                var removeDevices = _devices.Where(dev1 => !dbDevices.Any(dev2 => dev2.Id == dev1.Id)).ToList();
                foreach (var device in removeDevices)
                {
                    _devices.Remove(device);
                }

                var oldDevices = _devices.ToList();
                // Captured before new devices are added. With a null filter list, new and existing
                // devices are checked only if every device already present was checked. An empty
                // collection gives false, so on the first fill every device starts unchecked.
                var selectAll = oldDevices.Count > 0 && oldDevices.All(d => d.IsChecked);

                // Add new devices if not present
                foreach (var device in dbDevices.Where(dev1 => !_devices.Any(dev2 => dev2.Id == dev1.Id)).ToList() )
                {
                    // Inserts at the number of devices whose serial sorts lower, which keeps the
                    // collection in order. Example: with "A10", "C30" present, a new "B05" has one
                    // lower serial and goes to index 1.
                    var insertAt = _devices.Count(d => string.Compare(d.SerialNumber, device.SerialNumber, StringComparison.CurrentCultureIgnoreCase) < 0);

                    bool isChecked = checkedList == null && selectAll || checkedList != null && checkedList.Any(d => d == device.Id);

                    // The model receives this object as its first argument, and its active and
                    // listed states are read from the DeviceManager.
                    _devices.Insert(insertAt, new DeviceModel(this, device.Id, device.SerialNumber, isChecked, _deviceManager.GetDeviceIsActive(device.Id), _deviceManager.GetDeviceIsListed(device.Id)));
                }


                foreach (var device in oldDevices)
                {
                    // Only devices present before this call are re-synced here. New devices
                    // already got their state on insertion.
                    var isChecked = checkedList == null && selectAll || checkedList != null && checkedList.Any(d => d == device.Id);
                    device.SetIsCheckedDoNotNotifyDataFilter(isChecked);
                    device.IsListed = _deviceManager.GetDeviceIsListed(device.Id);
                }
                
                // Set label
                if (checkedList == null)
                {
                    DevicesText = Lang.Common_All;
                    DevicesTextColor = Brushes.Green;
                }
                else
                {
                    // The label uses the collection's serial-number order and only counts filter
                    // Ids that match a known device.
                    var checkedDevices = _devices.Where(d => checkedList.Any(id => id == d.Id)).ToList();

                    var devText = "";
                    for (var i = 0; i < checkedDevices.Count; i++)
                    {
                        // Shows at most three serials. Example: five checked devices give "S1, S2,
                        // S3, ...", and an empty filter list gives an empty label.
                        if (i >= 3)
                        {
                            devText += ", ...";
                            break;
                        }
                        devText += (string.IsNullOrEmpty(devText) ? "" : ", ") + checkedDevices[i].SerialNumber;
                    }

                    DevicesText = devText;
                    DevicesTextColor = Brushes.Black;
                }
            }
        }

        /// <summary>
        /// Copies the filter's cast-type list into the checkboxes and builds the label. With no
        /// list, the boxes are left alone only if all three are already checked. Otherwise all
        /// three are cleared, and SetCastTypeValues then sends an empty list to the DataFilter.
        /// </summary>
        private void DataFilterChangedHandleCastType()
        {
            var castTypes = _dataFilter.CastTypesList;

            if (castTypes == null)
            {
                if (!_castTypeCastIsChecked || !_castTypeInvalidIsChecked || !_castTypeSpotSampleIsChecked)
                {
                    SetCastTypeValues(false, false, false);
                }
            }
            else
            {
                SetCastTypeValues(castTypes.Any(x => x == 1), castTypes.Any(x => x == 2), castTypes.Any(x => x == 3));
            }

            if (castTypes == null)
            {
                CastTypeText = Lang.Common_All;
                CastTypeTextColor = Brushes.Green;
            }
            else
            {
                // Pairs are tested first, in a fixed order. If all three boxes are checked, the
                // first pair matches and the label reads cast & invalid.
                if (_castTypeCastIsChecked && _castTypeInvalidIsChecked)
                {
                    CastTypeText = Lang.Common_CastType_Cast + " & " + Lang.Common_CastType_Invalid;
                }
                else if (_castTypeCastIsChecked && _castTypeSpotSampleIsChecked)
                {
                    CastTypeText = Lang.Common_CastType_Cast + " & " + Lang.Common_CastType_SpotSample;
                }
                else if (_castTypeSpotSampleIsChecked && _castTypeInvalidIsChecked)
                {
                    CastTypeText = Lang.Common_CastType_SpotSample + " & " + Lang.Common_CastType_Invalid;
                }
                else if (_castTypeCastIsChecked)
                {
                    CastTypeText = Lang.Common_CastType_Cast;
                }
                else if (_castTypeSpotSampleIsChecked)
                {
                    CastTypeText = Lang.Common_CastType_SpotSample;
                }
                else if (_castTypeInvalidIsChecked)
                {
                    CastTypeText = Lang.Common_CastType_Invalid;
                }
                else
                {
                    CastTypeText = "(???)";
                }

                CastTypeTextColor = Brushes.Black;
            }
        }


        public event PropertyChangedEventHandler PropertyChanged;
        private void NotifyPropertyChanged(String name)
        {
            if (PropertyChanged != null){
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        private bool _disposed;

        /// <summary>
        /// Detaches the FilterChanged and DeviceUpdated handlers, and _disposed makes any later
        /// calls do nothing.
        /// </summary>
        public void Dispose ()
        {
            if (!_disposed)
            {
                _dataFilter.FilterChanged -= DataFilterChanged;
                _deviceManager.DeviceUpdated -= DeviceManagerDeviceUpdated;
                _disposed = true;
            }
        }
    }
}
