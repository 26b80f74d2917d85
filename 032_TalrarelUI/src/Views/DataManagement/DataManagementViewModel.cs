/*
 * Backs a data management view. It scans stored instrument files on a worker task, groups them
 * into folders by site name, settings file name or serial number, and turns the user's selected
 * files into a display data set, grid fields, six charts and a profile graph for one sample. A
 * finished scan reaches the UI thread through IsFileScanFinished, which fills operators and
 * folders. Data changes on selected files reach DisplayDataSet through a one-second throttle. Beam
 * and velocity flags are pushed into both the profile element list and every chart's element
 * visibility, so that list must exist before the flags are set.
 */
namespace Talrarel.UI.Views.DataManagement
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Threading;
    using Talrarel.BusinessLogic.Devices;
    using Talrarel.BusinessLogic.FileStorage;
    using Talrarel.Framework.UI;
    using Talrarel.Framework.UI.Collections;
    using Talrarel.Globals;
    using Talrarel.Globals.Localization;

    public sealed class DataManagementViewModel : ControlModelBase
    {
        /// <summary>
        /// Minimum gap in milliseconds between two rebuilds of DisplayDataSet, and also the timer
        /// interval used when a rebuild is requested too soon after the last one.
        /// </summary>
        private const int ScheduleUpdateDisplayDataSetMinTimeBetweenUpdatesInMiliseconds = 1000;

        /// <summary>
        /// Starts from the saved setting; the property setter pushes every change to each chart.
        /// </summary>
        private bool _isSampleNumberXAxis = AppSettings.DataManagementIsSampleNumberXAxis;

        /// <summary>
        /// One flag per non-system display field, indexed by that field's FieldIndex, telling file
        /// loading which fields to cache. It starts all false, and this class replaces it with a
        /// new array rather than editing it.
        /// </summary>
        private bool[] _nonSystemFieldsNeededForDisplay = new bool[DisplayFields.AllDisplayFieldsNoSystemFields.Count];

        private DisplayDataSet _displayDataSet;

        private bool _isTableVisible;

        /// <summary>
        /// Current grouping of files into folders; it picks the branch of the switch in both folder
        /// refresh methods.
        /// </summary>
        private DataDisplayOrganization _dataDisplayOrganization = AppSettings.DataManagementDisplayOrganization;

        /// <summary>
        /// Starts as an empty list so bindings have something to read before the first scan ends.
        /// </summary>
        private ReadOnlyCollection<FolderModel> _folders = new ReadOnlyCollection<FolderModel>(new FolderModel[0]);

        private NotifyItemsChangedObservableCollection<OperatorModel> _operators = new NotifyItemsChangedObservableCollection<OperatorModel>();

        /// <summary>
        /// Starts as "all operators" with matching button text, which fits the empty operator list
        /// before a scan.
        /// </summary>
        private bool _areAllOperatorsSelected = true;

        private string _operatorsButtonText = Lang.DataManagement_OperatorsAll;

        private System.Nullable<DisplaySample> _selectedSample;

        private bool _isFileScanFinished;

        /// <summary>
        /// Result of the latest scan. It is written on a worker task and read on the UI thread, and
        /// stays null until a scan completes.
        /// </summary>
        private FilesDatabase _filesDatabase;

        /// <summary>
        /// Field drawn in the profile graph; NoneProfileField makes RefreshProfileData set
        /// ProfileDataModel to null.
        /// </summary>
        private ProfileDisplayField _profileField;

        private ReadOnlyCollection<ProfileElementVisibilityModel> _profileElementsVisibility;

        private ProfileDataModel _profileDataModel;

        /// <summary>
        /// The nine beam and velocity flags start false, so setting them true during construction
        /// makes every setter run and apply its element visibility.
        /// </summary>
        private bool _isBeam0Displayed;

        private bool _isBeam1Displayed;

        private bool _isBeam2Displayed;

        private bool _isBeam3Displayed;

        private bool _isBeam4Displayed;

        private bool _isCenterXVelocityDisplayed;

        private bool _isVerticalZVelcoityDisplayed;

        private bool _isLeftSideXVelcoityDisplayed;

        private bool _isRightSideXVelocityDisplayed;

        private bool _isPlusUser;

        private bool _areSelectedFilesDisplayed;

        /// <summary>
        /// Non-null exactly while a delayed rebuild is pending; schedule requests made in that time
        /// return early and are covered by the pending tick.
        /// </summary>
        private DispatcherTimer _scheduleUpdateDisplayDataSetTimer;

        /// <summary>
        /// Starts at DateTime.MinValue, so the first ScheduleUpdateDisplayDataSet call rebuilds at
        /// once instead of waiting.
        /// </summary>
        private DateTime _scheduleUpdateDisplayDataSetTimeOfLastUpdate;

        /// <summary>
        /// Construction runs in a fixed order: start a scan, build grid fields, create
        /// SelectedFiles, build a first data set, build the charts, compute caching flags, load the
        /// profile field and its element list, set the beam and velocity flags, then compute
        /// profile data. Later steps read what earlier ones create: caching walks Charts, and the
        /// flag setters index into ProfileElementsVisibility and Charts, so moving them earlier
        /// hits null references.
        /// </summary>
        public DataManagementViewModel(Talrarel.Framework.Ioc.IResolver resolver) : base(resolver)
        {
            string toMatch;
            // Stays empty when there is no file path, so the substring test below is false in that
            // case.
            toMatch = "";
            this.AppContext = base.Resolver.Resolve<AppContextModel>();
            if (this.AppContext.FilePath != null)
            {
                toMatch = this.AppContext.FilePath.ToLower();
            }
            
            // A full database scan runs when the last session viewed the database or the lowered
            // path contains "many_files"; otherwise a scan over an empty file list runs. Either
            // way IsFileScanFinished is set later through the dispatcher, not during this
            // constructor.
            if (AppSettings.LastDataViewWasDatabase || toMatch.Contains("many_files"))
            {
                this.StartScan();
                this.AreSelectedFilesDisplayed = false;
            }
            else
            {
                this.StartSelectedFilesScan();
                this.AreSelectedFilesDisplayed = true;
            }

            ReadOnlyCollection<DisplayField> fields = DisplayFields.AllDisplayFields;
            // Each field starts selected only if its saved grid visibility at the same index is
            // true and either service mode is on or its type is at most Elite, so higher types
            // start hidden outside service mode. The saved visibility array needs an entry for
            // every display field.
            this.DataGridFieldsAll = new NotifyItemsChangedObservableCollection<DataGridFieldModel>(fields.Select((DisplayField f, int index) => new DataGridFieldModel(this, f, AppSettings.DataManagementGridFieldsVisibility[index] && (this.AppContext.IsServiceModeEnabled || f.FieldType <= FieldType.Elite))).ToArray());
            // Any change to a grid field recomputes IsTableVisible: the table is shown while at
            // least one field is selected.
            this.DataGridFieldsAll.ItemChanged += new EventHandler<NotifyItemsChangedObservableCollectionEventArgs<DataGridFieldModel>>((object sender, NotifyItemsChangedObservableCollectionEventArgs<DataGridFieldModel> e) => this.IsTableVisible = this.DataGridFieldsAll.Any((DataGridFieldModel f) => f.IsSelected));

            // Assigns the backing field directly so construction raises no property notification.
            this._isTableVisible = this.DataGridFieldsAll.Any((DataGridFieldModel f) => f.IsSelected);

            this.SelectedFiles = new NotifyItemsChangedObservableCollection<FileModel>();
            // Only a change to a file's DeviceFileData asks for a rebuild; other property changes
            // on selected files are ignored here.
            this.SelectedFiles.ItemChanged += new EventHandler<NotifyItemsChangedObservableCollectionEventArgs<FileModel>>((object sender, NotifyItemsChangedObservableCollectionEventArgs<FileModel> e) =>
            {
                if (e.PropertyName == "DeviceFileData")
                {
                    this.ScheduleUpdateDisplayDataSet();
                }
            });

            // Must come after SelectedFiles is created because the rebuild passes it to
            // DisplayDataSet; with the initial last-update time this builds a data set at once
            // from the still empty list.
            this.ScheduleUpdateDisplayDataSet();

            List<DataChartModel> chartModels = new List<DataChartModel>();
            // Six charts, indexes 0 to 5, each reading its left field, right field and visibility
            // from the saved arrays at the same index, so those arrays need at least six entries.
            for (int i = 0; i < 6; i++)
            {
                DataChartModel chartModel = new DataChartModel(this, i, AppSettings.DataManagementLeftGraphFields[i], AppSettings.DataManagementRightGraphFields[i], AppSettings.DataManagementChartVisibility[i]);
                chartModels.Add(chartModel);
            }

            this.Charts = new ReadOnlyCollection<DataChartModel>(chartModels);

            // Runs after the charts exist because it walks Charts as well as the grid fields.
            this.UpdateFieldCachingRequirements();

            this._profileField = AppSettings.DataManagementProfileField;
            // The element list must exist before the next call, whose setters read its Count and
            // index into it.
            this.ResetProfileElementsVisibility();
            this.InitizializeBeamAndVelocityElementsVisibility();

            // No sample is selected yet, so this sets ProfileDataModel to null.
            this.RefreshProfileData();
        }

        public event EventHandler ProfileElementsVisibilityItemChanged;

        public AppContextModel AppContext { get; private set; }

        public bool IsFileScanCanceled { get; private set; }

        /// <summary>
        /// True for the selected-files view, false for the database view; when true,
        /// RefreshFoldersDoNotClearSelectedFiles also runs its ".IQ" name matching pass. Unlike
        /// most setters here, it notifies even when the value does not change.
        /// </summary>
        public bool AreSelectedFilesDisplayed
        {
            get
            {
                return this._areSelectedFilesDisplayed;
            }

            set
            {
                this._areSelectedFilesDisplayed = value;
                this.NotifyPropertyChanged("AreSelectedFilesDisplayed");
            }
        }

        public NotifyItemsChangedObservableCollection<OperatorModel> Operators
        {
            get { return this._operators; }

            private set
            {
                if (this._operators == value)
                {
                    return;
                }

                this._operators = value;
                this.NotifyPropertyChanged("Operators");
            }
        }

        /// <summary>
        /// True both when every operator is selected and when none is; only OperatorsItemChanged
        /// sets it.
        /// </summary>
        public bool AreAllOperatorsSelected
        {
            get
            {
                return this._areAllOperatorsSelected;
            }

            private set
            {
                if (this._areAllOperatorsSelected == value)
                {
                    return;
                }

                this._areAllOperatorsSelected = value;
                this.NotifyPropertyChanged("AreAllOperatorsSelected");
            }
        }

        public string OperatorsButtonText
        {
            get
            {
                return this._operatorsButtonText;
            }

            private set
            {
                if (this._operatorsButtonText == value)
                {
                    return;
                }

                this._operatorsButtonText = value;
                this.NotifyPropertyChanged("OperatorsButtonText");
            }
        }

        public ReadOnlyCollection<FolderModel> Folders
        {
            get
            {
                return this._folders;
            }

            private set
            {
                if (this._folders == value)
                {
                    return;
                }

                this._folders = value;
                this.NotifyPropertyChanged("Folders");
            }
        }

        public NotifyItemsChangedObservableCollection<FileModel> SelectedFiles { get; private set; }

        public NotifyItemsChangedObservableCollection<DataGridFieldModel> DataGridFieldsAll { get; private set; }

        /// <summary>
        /// System fields sort first by FieldIndex and all other fields share the key 1000, then
        /// ties break by display name. Example: system fields with indexes 2 and 0 come out as 0
        /// then 2, followed by the remaining fields in name order. Each read builds a new array.
        /// </summary>
        public IEnumerable<DataGridFieldModel> SortedForDisplayDataGridFieldsAll
        {
            get
            {
                return this.DataGridFieldsAll.OrderBy(f => f.DisplayField.FieldType == FieldType.System ? f.DisplayField.FieldIndex : 1000).ThenBy(f => f.DisplayField.DisplayName).ToArray();
            }
        }

        public IEnumerable<DataGridFieldModel> SortedForDisplayDataGridFieldsStandardAndElite
        {
            get
            {
                // FieldType is compared by enum order, so this keeps every field whose type is at
                // most Elite, in the same sorted order.
                return this.SortedForDisplayDataGridFieldsAll.Where(f => f.DisplayField.FieldType <= FieldType.Elite).ToArray();
            }
        }

        public IEnumerable<DataGridFieldModel> SortedForDisplayDataGridFieldsStandard
        {
            get
            {
                return this.SortedForDisplayDataGridFieldsAll.Where(f => f.DisplayField.FieldType <= FieldType.Standard).ToArray();
            }
        }

        public bool IsPlusUser
        {
            get
            {
                return this._isPlusUser;
            }

            set
            {
                if (this._isPlusUser == value)
                {
                    return;
                }

                this._isPlusUser = value;
                this.NotifyPropertyChanged("IsPlusUser");
            }
        }

        public DisplayDataSet DisplayDataSet
        {
            get
            {
                return this._displayDataSet;
            }

            set
            {
                if (this._displayDataSet == value)
                {
                    return;
                }

                this._displayDataSet = value;
                this.NotifyPropertyChanged("DisplayDataSet");
            }
        }

        /// <summary>
        /// Besides notifying, a change is copied into each chart so every graph uses the same X
        /// axis mode.
        /// </summary>
        public bool IsSampleNumberXAxis
        {
            get
            {
                return this._isSampleNumberXAxis;
            }

            set
            {
                if (this._isSampleNumberXAxis == value)
                {
                    return;
                }

                this._isSampleNumberXAxis = value;
                this.NotifyPropertyChanged("IsSampleNumberXAxis");

                foreach (DataChartModel chart in this.Charts)
                {
                    chart.IsSampleNumberXAxis = this._isSampleNumberXAxis;
                }
            }
        }

        /// <summary>
        /// Each beam setter stores its flag and applies it to element index 0 to 4 through
        /// BeamElementVisibility. The velocity setters below use indexes 0 to 3 through
        /// VelocityElementVisibility, so beam and velocity flags share indexes but act on different
        /// fields.
        /// </summary>
        public bool IsBeam0Displayed
        {
            get
            {
                return this._isBeam0Displayed;
            }

            set
            {
                if (this._isBeam0Displayed == value)
                {
                    return;
                }

                this._isBeam0Displayed = value;
                this.NotifyPropertyChanged("IsBeam0Displayed");
                this.BeamElementVisibility(0, this._isBeam0Displayed);
            }
        }

        public bool IsBeam1Displayed
        {
            get
            {
                return this._isBeam1Displayed;
            }

            set
            {
                if (this._isBeam1Displayed == value)
                {
                    return;
                }

                this._isBeam1Displayed = value;
                this.NotifyPropertyChanged("IsBeam1Displayed");
                this.BeamElementVisibility(1, this._isBeam1Displayed);
            }
        }

        public bool IsBeam2Displayed
        {
            get
            {
                return this._isBeam2Displayed;
            }

            set
            {
                if (this._isBeam2Displayed == value)
                {
                    return;
                }

                this._isBeam2Displayed = value;
                this.NotifyPropertyChanged("IsBeam2Displayed");
                this.BeamElementVisibility(2, this._isBeam2Displayed);
            }
        }

        public bool IsBeam3Displayed
        {
            get
            {
                return this._isBeam3Displayed;
            }

            set
            {
                if (this._isBeam3Displayed == value)
                {
                    return;
                }

                this._isBeam3Displayed = value;
                this.NotifyPropertyChanged("IsBeam3Displayed");
                this.BeamElementVisibility(3, this._isBeam3Displayed);
            }
        }

        public bool IsBeam4Displayed
        {
            get
            {
                return this._isBeam4Displayed;
            }

            set
            {
                if (this._isBeam4Displayed == value)
                {
                    return;
                }

                this._isBeam4Displayed = value;
                this.NotifyPropertyChanged("IsBeam4Displayed");
                this.BeamElementVisibility(4, this._isBeam4Displayed);
            }
        }

        public bool IsCenterXVelocityDisplayed
        {
            get
            {
                return this._isCenterXVelocityDisplayed;
            }

            set
            {
                if (this._isCenterXVelocityDisplayed == value)
                {
                    return;
                }

                this._isCenterXVelocityDisplayed = value;
                this.NotifyPropertyChanged("IsCenterXVelocityDisplayed");
                this.VelocityElementVisibility(0, this._isCenterXVelocityDisplayed);
            }
        }

        /// <summary>
        /// Same pattern as the beam flags, but routed to VelocityElementVisibility, which only
        /// touches the velocity XZ field.
        /// </summary>
        public bool IsVerticalZVelcoityDisplayed
        {
            get
            {
                return this._isVerticalZVelcoityDisplayed;
            }

            set
            {
                if (this._isVerticalZVelcoityDisplayed == value)
                {
                    return;
                }

                this._isVerticalZVelcoityDisplayed = value;
                this.NotifyPropertyChanged("IsVerticalZVelcoityDisplayed");
                this.VelocityElementVisibility(1, this.IsVerticalZVelcoityDisplayed);
            }
        }

        public bool IsLeftSideXVelcoityDisplayed
        {
            get
            {
                return this._isLeftSideXVelcoityDisplayed;
            }

            set
            {
                if (this._isLeftSideXVelcoityDisplayed == value)
                {
                    return;
                }

                this._isLeftSideXVelcoityDisplayed = value;
                this.NotifyPropertyChanged("IsLeftSideXVelcoityDisplayed");
                this.VelocityElementVisibility(2, this.IsLeftSideXVelcoityDisplayed);
            }
        }

        public bool IsRightSideXVelocityDisplayed
        {
            get
            {
                return this._isRightSideXVelocityDisplayed;
            }

            set
            {
                if (this._isRightSideXVelocityDisplayed == value)
                {
                    return;
                }

                this._isRightSideXVelocityDisplayed = value;
                this.NotifyPropertyChanged("IsRightSideXVelocityDisplayed");
                this.VelocityElementVisibility(3, this.IsRightSideXVelocityDisplayed);
            }
        }

       
        /// <summary>
        /// Kept in step with the grid fields by the ItemChanged handler set up in the constructor.
        /// </summary>
        public bool IsTableVisible
        {
            get
            {
                return this._isTableVisible;
            }

            set
            {
                if (this._isTableVisible == value)
                {
                    return;
                }

                this._isTableVisible = value;
                this.NotifyPropertyChanged("IsTableVisible");
            }
        }

        /// <summary>
        /// Set to true on the UI thread once a scan's database is ready. Equal values return early,
        /// so the work below runs only on the first change to true: it rebuilds Operators with a
        /// fresh ItemChanged handler, rebuilds folders while keeping selections, and derives
        /// IsPlusUser.
        /// </summary>
        public bool IsFileScanFinished
        {
            get
            {
                return this._isFileScanFinished;
            }

            private set
            {
                if (this._isFileScanFinished == value)
                {
                    return;
                }

                this._isFileScanFinished = value;
                this.NotifyPropertyChanged("IsFileScanFinished");

                // We populate some information from the file scan here
                this.Operators = new NotifyItemsChangedObservableCollection<OperatorModel>(this._filesDatabase.Operators.Select(o => new OperatorModel(o)).ToArray());
                this.Operators.ItemChanged += new EventHandler<NotifyItemsChangedObservableCollectionEventArgs<OperatorModel>>(this.OperatorsItemChanged);
                this.RefreshFoldersDoNotClearSelectedFiles();

                // Plus status holds when at least one scanned file has the elite option enabled.
                this.IsPlusUser = this._filesDatabase != null && this._filesDatabase.Files.Any(f => f.IsEliteOptionEnabled == true);

                // Without such files and outside service mode the profile field is forced to none,
                // which through the ProfileField setter hides the profile graph.
                if (!this.IsPlusUser && !this.AppContext.IsServiceModeEnabled)
                {
                    this.ProfileField = ProfileDisplayFields.NoneProfileField;
                }
            }
        }

        /// <summary>
        /// There is no equality check: every assignment, the same sample included, notifies and
        /// recomputes the profile data.
        /// </summary>
        public DisplaySample? SelectedSample
        {
            get
            {
                return this._selectedSample;
            }

            set
            {
                this._selectedSample = value;
                this.NotifyPropertyChanged("SelectedSample");

                this.RefreshProfileData();
            }
        }

        public ProfileDataModel ProfileDataModel
        {
            get { return this._profileDataModel; }

            set
            {
                if (this._profileDataModel == value)
                {
                    return;
                }

                this._profileDataModel = value;
                this.NotifyPropertyChanged("ProfileDataModel");
            }
        }

        public ReadOnlyCollection<DataChartModel> Charts { get; private set; }

        /// <summary>
        /// A null value is turned into NoneProfileField before comparing, so the field is never
        /// null after a set.
        /// </summary>
        public ProfileDisplayField ProfileField
        {
            get
            {
                return this._profileField;
            }

            set
            {
                if (value == null)
                {
                    value = ProfileDisplayFields.NoneProfileField;
                }

                if (this._profileField == value)
                {
                    return;
                }

                this._profileField = value;
                this.NotifyPropertyChanged("ProfileField");
                // Resetting creates fresh element models, so the stored beam or velocity flags are
                // applied again next; the velocity set is chosen when the display name matches the
                // velocity XZ field.
                this.ResetProfileElementsVisibility();

                if (this._profileField.DisplayName == DisplayFields.VelocityXZField.DisplayName)
                {
                    this.RefreshVelocityElementVisibility();
                }
                else
                {
                    this.RefreshBeamElementVisibility();
                }
                
                this.RefreshProfileData();
            }
        }

        public ReadOnlyCollection<ProfileElementVisibilityModel> ProfileElementsVisibility
        {
            get
            {
                return this._profileElementsVisibility;
            }

            private set
            {
                if (this._profileElementsVisibility == value)
                {
                    return;
                }

                this._profileElementsVisibility = value;
                this.NotifyPropertyChanged("ProfileElementsVisibility");
            }
        }

        /// <summary>
        /// One visibility model per element name of the current profile field, indexed from 0; a
        /// field with no element names yields an empty list.
        /// </summary>
        private void ResetProfileElementsVisibility()
        {
            this.ProfileElementsVisibility = new ReadOnlyCollection<ProfileElementVisibilityModel>(Enumerable.Range(0, this._profileField.ElementNames.Count).Select(i => new ProfileElementVisibilityModel(this, i)).ToArray());
        }

        /// <summary>
        /// Raises ProfileElementsVisibilityItemChanged with this view model as sender; with no
        /// subscribers it does nothing.
        /// </summary>
        public void NotifyProfileElementsVisibilityItemChanged()
        {
            if (this.ProfileElementsVisibilityItemChanged != null)
            {
                this.ProfileElementsVisibilityItemChanged(this, new EventArgs());
            }
        }

        public bool ReportProgressAndCheckAbort(OperationStatusHandler operationStatusHandler, OperationStatusHandlerReportType reportType)
        {
            switch (reportType)
            {
                case OperationStatusHandlerReportType.CheckAbort:
                    break;
                case OperationStatusHandlerReportType.ReportStatus:
                    break;
            }

            return false;
        }

        /// <summary>
        /// The three IsDataOrganizedBy properties derive from this value, so they are notified too.
        /// RefreshFolders then deselects every selected file before rebuilding the folders.
        /// </summary>
        public DataDisplayOrganization DataDisplayOrganization
        {
            get
            {
                return this._dataDisplayOrganization;
            }

            set
            {
                if (this._dataDisplayOrganization == value)
                {
                    return;
                }

                this._dataDisplayOrganization = value;
                this.NotifyPropertyChanged("DataDisplayOrganization");
                this.NotifyPropertyChanged("IsDataOrganizedBySiteName");
                this.NotifyPropertyChanged("IsDataOrganizedByFileName");
                this.NotifyPropertyChanged("IsDataOrganizedBySerialNumber");

                this.RefreshFolders();
            }
        }

        public bool IsDataOrganizedBySiteName
        {
            get { return this._dataDisplayOrganization == DataDisplayOrganization.BySiteName; }

            // Setting true picks this grouping; setting false assigns the enum's default value,
            // which the setter ignores when it already equals the current one. The two properties
            // below work the same way.
            set { this.DataDisplayOrganization = value ? DataDisplayOrganization.BySiteName : default(DataDisplayOrganization); }
        }

        public bool IsDataOrganizedByFileName
        {
            get { return this._dataDisplayOrganization == DataDisplayOrganization.ByFileName; }

            set { this.DataDisplayOrganization = value ? DataDisplayOrganization.ByFileName : default(DataDisplayOrganization); }
        }

        public bool IsDataOrganizedBySerialNumber
        {
            get { return this._dataDisplayOrganization == DataDisplayOrganization.BySerialNumber; }

            set { this.DataDisplayOrganization = value ? DataDisplayOrganization.BySerialNumber : default(DataDisplayOrganization); }
        }

        /// <summary>
        /// Must run on the dispatcher thread; VerifyAccess throws otherwise. A rebuild happens at
        /// once when the last one is more than the minimum gap old, otherwise one timer is started,
        /// and calls made while it is pending return here.
        /// </summary>
        public void ScheduleUpdateDisplayDataSet()
        {
            GlobalConstants.Dispatcher.VerifyAccess();
            if (this._scheduleUpdateDisplayDataSetTimer != null)
            {
                return;
            }

            // Example: last rebuild at 10.0 s. A call at 10.4 s starts a one-second timer that
            // rebuilds at 11.4 s; calls before then return at the timer check. A call at 12.5 s
            // rebuilds at once because 11.4 s plus 1 s is earlier.
            if (this._scheduleUpdateDisplayDataSetTimeOfLastUpdate.AddMilliseconds(ScheduleUpdateDisplayDataSetMinTimeBetweenUpdatesInMiliseconds) < DateTime.Now)
            {
                this.DisplayDataSet = new DisplayDataSet(this.SelectedFiles);
                this._scheduleUpdateDisplayDataSetTimeOfLastUpdate = DateTime.Now;
            }
            else
            {
                this._scheduleUpdateDisplayDataSetTimer = new DispatcherTimer() { Interval = new TimeSpan(0, 0, 0, 0, ScheduleUpdateDisplayDataSetMinTimeBetweenUpdatesInMiliseconds) };
                this._scheduleUpdateDisplayDataSetTimer.Tick += (sender, e) =>
                {
                    GlobalConstants.Dispatcher.VerifyAccess();
                    // The timer is stopped and the field cleared before the rebuild, so the tick
                    // fires once and later schedule calls are not blocked. The rebuild reads
                    // SelectedFiles as it is at tick time, so changes made during the wait are
                    // included.
                    this._scheduleUpdateDisplayDataSetTimer.Stop();
                    this._scheduleUpdateDisplayDataSetTimer = null;

                    this.DisplayDataSet = new DisplayDataSet(this.SelectedFiles);
                    this._scheduleUpdateDisplayDataSetTimeOfLastUpdate = DateTime.Now;
                };

                this._scheduleUpdateDisplayDataSetTimer.Start();
            }
        }

        /// <summary>
        /// Mirrors a file's IsSelected state into SelectedFiles; removing a file that is not in the
        /// list leaves the list unchanged.
        /// </summary>
        public void FileSelectionChanged(FileModel fileModel)
        {
            if (fileModel.IsSelected)
            {
                this.SelectedFiles.Add(fileModel);
            }
            else
            {
                this.SelectedFiles.Remove(fileModel);
            }
        }

        /// <summary>
        /// Returns the current array itself, not a copy; once UpdateFieldCachingRequirements
        /// replaces it, arrays returned earlier keep the old flags.
        /// </summary>
        internal bool[] GetCurrentNonSystemFieldsNeededForDisplay()
        {
            return this._nonSystemFieldsNeededForDisplay;
        }

        /// <summary>
        /// Update which fields need to be cached based on which fields are visible.
        /// </summary>
        /// <remarks>Since we need this information when we load the files, that's why we update it all at once
        /// as opposed to listening for property change events. Needs to be up to date before doing a file reload,
        /// whether refresh folders is selected or specific folders.</remarks>
        internal void UpdateFieldCachingRequirements()
        {
            // A new array of the same length, so the result can be compared with the current flags
            // before anything is changed.
            bool[] fieldsNeeded = new bool[this._nonSystemFieldsNeededForDisplay.Length];

            foreach (DataGridFieldModel field in this.DataGridFieldsAll)
            {
                // Don't care about the system fields, so skip them
                if (field.DisplayField.FieldType == FieldType.System)
                {
                    continue;
                }

                if (field.IsSelected)
                {
                    // FieldIndex of a non-system field indexes the flag array. Selected grid
                    // fields and fields plotted on visible charts both set flags, so a field stays
                    // needed while any of these uses remains.
                    fieldsNeeded[field.DisplayField.FieldIndex] = true;
                }
            }

            foreach (DataChartModel chart in this.Charts)
            {
                // Hidden charts need no data, so their fields are not cached on their account.
                if (!chart.IsVisible)
                {
                    continue;
                }

                // NoneField marks an empty graph slot and needs no caching.
                if (chart.LeftGraphConfiguration.DisplayField != DisplayFields.NoneField)
                {
                    fieldsNeeded[chart.LeftGraphConfiguration.DisplayField.FieldIndex] = true;
                }

                if (chart.RightGraphConfiguration.DisplayField != DisplayFields.NoneField)
                {
                    fieldsNeeded[chart.RightGraphConfiguration.DisplayField.FieldIndex] = true;
                }
            }

            // When the needed fields are unchanged nothing is reloaded, even if the visibility
            // change itself was real.
            if (this._nonSystemFieldsNeededForDisplay.SequenceEqual(fieldsNeeded))
            {
                return;
            }

            // The new flags are stored before the loop below, so any reload started there that
            // reads the current flags sees the new ones.
            this._nonSystemFieldsNeededForDisplay = fieldsNeeded;
            foreach (FolderModel folder in this.Folders)
            {
                // Folders whose Files is null are skipped; only selected files in the other
                // folders are reloaded.
                if (folder.Files != null)
                {
                    foreach (FileModel file in folder.Files)
                    {
                        // Need to force a reload for any selected files to cache the right fields
                        if (file.IsSelected)
                        {
                            file.UnselectReselectWithCurrentDataSettings();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds the database on a worker task. IsFileScanCanceled is passed to FilesDatabase as a
        /// delegate and checked again afterwards, so a canceled scan leaves _filesDatabase
        /// unchanged and IsFileScanFinished false.
        /// </summary>
        private void StartScan()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    FilesDatabase filesDatabase = new FilesDatabase(AppSettings.DownloadedFilesFolder, () => this.IsFileScanCanceled);
                    if (this.IsFileScanCanceled)
                    {
                        return;
                    }

                    this._filesDatabase = filesDatabase;
                    // The finish flag is set through BeginInvoke because its setter rebuilds
                    // collections bound to the view and must run on the UI thread.
                    GlobalConstants.Dispatcher.BeginInvoke(new Action(() => this.IsFileScanFinished = true));
                }
                catch (TaskCanceledException)
                {
                    // Expected exception
                }
            });
        }

        /// <summary>
        /// Builds a database over an empty list of files on a worker task, then finishes like
        /// StartScan but without a cancellation check.
        /// </summary>
        public void StartSelectedFilesScan()
        {
            Task.Factory.StartNew(() =>
            {
                try
                {
                    this._filesDatabase = new FilesDatabase(new List<String>());
                    GlobalConstants.Dispatcher.BeginInvoke(new Action(() => this.IsFileScanFinished = true));
                }
                catch (TaskCanceledException)
                {
                    // Expected exception
                }
            });
        }
        
        /// <summary>
        /// Only sets the flag that running scans read; nothing in this class sets it back to false,
        /// so a later StartScan ends at its cancellation check.
        /// </summary>
        public void StopScan()
        {
            this.IsFileScanCanceled = true;
        }

        /// <summary>
        /// Deselects every selected file first, iterating a snapshot array so changes to
        /// SelectedFiles during the loop do not disturb enumeration. Without a database it returns
        /// after that and leaves Folders as they were.
        /// </summary>
        private void RefreshFolders()
        {
            foreach (FileModel fileModel in this.SelectedFiles.ToArray())
            {
                fileModel.IsSelected = false;
            }

            if (this._filesDatabase == null)
            {
                return;
            }

            IEnumerable<FileInfo> files;
            // With all operators selected every file is used; otherwise only files whose
            // OperatorName matches a selected operator name, ignoring case. The filter is a lazy
            // query, evaluated when folder file counts are read below.
            if (this._areAllOperatorsSelected)
            {
                files = this._filesDatabase.Files;
            }
            else
            {
                Dictionary<string, object> selectedOperators = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (OperatorModel operatorModel in this._operators.Where(o => o.IsSelected))
                {
                    selectedOperators.Add(operatorModel.Name, string.Empty);
                }

                files = this._filesDatabase.Files.Where(f => selectedOperators.ContainsKey(f.OperatorName));
            }

            IEnumerable<FolderModel> unfilteredFolders;
            switch (this._dataDisplayOrganization)
            {
                case DataDisplayOrganization.BySiteName:
                    // One candidate folder per name the database reports, holding the files whose
                    // matching property equals that name ignoring case under the current culture;
                    // with an operator filter some folders end up empty and are dropped.
                    unfilteredFolders = this._filesDatabase.SiteNames.Select(name => new FolderModel(this, name, files.Where(f => string.Equals(f.SiteName, name, StringComparison.CurrentCultureIgnoreCase))));
                    break;
                case DataDisplayOrganization.ByFileName:
                    unfilteredFolders = this._filesDatabase.IqStandardSettingsFileNames.Select(name => new FolderModel(this, name, files.Where(f => string.Equals(f.IqStandardSettingsFileName, name, StringComparison.CurrentCultureIgnoreCase))));
                    break;
                case DataDisplayOrganization.BySerialNumber:
                    unfilteredFolders = this._filesDatabase.SerialNumbers.Select(name => new FolderModel(this, name, files.Where(f => string.Equals(f.SerialNumber, name, StringComparison.CurrentCultureIgnoreCase))));
                    break;
                default:
                    // An organization value not handled above yields no folders.
                    unfilteredFolders = new FolderModel[0];
                    break;
            }

            // Only display folders with data
            this.Folders = new ReadOnlyCollection<FolderModel>(unfilteredFolders.Where(f => f.Files.Count > 0).ToArray());
        }

        /// <summary>
        /// Builds folders exactly as RefreshFolders does but keeps current selections, then selects
        /// again the files saved in AppSettings.PreviouslyOpenFiles.
        /// </summary>
        public void RefreshFoldersDoNotClearSelectedFiles()
        {
            if (this._filesDatabase == null)
            {
                return;
            }

            IEnumerable<FileInfo> files;
            if (this._areAllOperatorsSelected)
            {
                files = this._filesDatabase.Files;
            }

            else
            {
                Dictionary<string, object> selectedOperators = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                foreach (OperatorModel operatorModel in this._operators.Where(o => o.IsSelected))
                {
                    selectedOperators.Add(operatorModel.Name, string.Empty);
                }

                files = this._filesDatabase.Files.Where(f => selectedOperators.ContainsKey(f.OperatorName));
            }

            IEnumerable<FolderModel> unfilteredFolders;
            switch (this._dataDisplayOrganization)
            {
                case DataDisplayOrganization.BySiteName:
                    unfilteredFolders = this._filesDatabase.SiteNames.Select(name => new FolderModel(this, name, files.Where(f => string.Equals(f.SiteName, name, StringComparison.CurrentCultureIgnoreCase))));
                    break;
                case DataDisplayOrganization.ByFileName:
                    unfilteredFolders = this._filesDatabase.IqStandardSettingsFileNames.Select(name => new FolderModel(this, name, files.Where(f => string.Equals(f.IqStandardSettingsFileName, name, StringComparison.CurrentCultureIgnoreCase))));
                    break;
                case DataDisplayOrganization.BySerialNumber:
                    unfilteredFolders = this._filesDatabase.SerialNumbers.Select(name => new FolderModel(this, name, files.Where(f => string.Equals(f.SerialNumber, name, StringComparison.CurrentCultureIgnoreCase))));
                    break;
                default:
                    unfilteredFolders = new FolderModel[0];
                    break;
            }

            // Only display folders with data
            this.Folders = new ReadOnlyCollection<FolderModel>(unfilteredFolders.Where(f => f.Files.Count > 0).ToArray());


            if (AppSettings.PreviouslyOpenFiles.Count >= 1 && !AppSettings.PreviouslyOpenFiles[0].Equals(""))
            {
                // Selects every file whose Name equals a saved entry exactly, in every folder that
                // holds one; indexOfLastFolder counts folders as they are walked, so
                // Folders[indexOfLastFolder] is the folder being scanned.
                foreach (String fileName in AppSettings.PreviouslyOpenFiles)
                {
                    int indexOfLastFolder = 0;
                    foreach (FolderModel folder in this.Folders)
                    {
                        for (int i = 0; i < folder.Files.Count; i++)
                        {
                            if (folder.Files[i].Name == fileName)
                            {
                                this.Folders[indexOfLastFolder].Files[i].IsSelected = true;
                            }
                        }

                        ++indexOfLastFolder;
                    }
                }
            }

            // Only in the selected-files view, a second pass compares Name plus ".IQ" with each
            // saved entry ignoring case: a file named Run1 matches a saved entry Run1.iq.
            if (this.AreSelectedFilesDisplayed)
            {
                foreach (String fileName in AppSettings.PreviouslyOpenFiles)
                {
                    int indexOfLastFolder = 0;
                    foreach (FolderModel folder in this.Folders)
                    {
                        for (int i = 0; i < folder.Files.Count; i++)
                        {
                            if ((folder.Files[i].Name + ".IQ").ToLower().Equals(fileName.ToLower()))
                            {
                                this.Folders[indexOfLastFolder].Files[i].IsSelected = true;
                            }
                        }

                        ++indexOfLastFolder;
                    }
                }
            }
        }

        /// <summary>
        /// Handles any change to an operator item. Example with 4 operators: 0 or 4 selected counts
        /// as all, exactly 1 shows that operator's name, and 2 or 3 shows the formatted count.
        /// </summary>
        private void OperatorsItemChanged(object sender, NotifyItemsChangedObservableCollectionEventArgs<OperatorModel> e)
        {
            // Check if all operators selected
            int count = this._operators.Count(o => o.IsSelected);
            this.AreAllOperatorsSelected = (count == 0) || (count == this._operators.Count);

            // Button text
            if (this._areAllOperatorsSelected)
            {
                this.OperatorsButtonText = Lang.DataManagement_OperatorsAll;
            }
            else if (count == 1)
            {
                // Example: a selected name of 17 characters such as ABCDEFGHIJKLMNOPQ exceeds 15,
                // so its first 12 characters plus "..." give ABCDEFGHIJKL..., exactly 15
                // characters.
                string operatorName = this.Operators.First(o => o.IsSelected).Name.Trim();

                const int Max = 15;
                if (operatorName.Length > Max)
                {
                    operatorName = operatorName.Substring(0, Max - 3).Trim() + "...";
                }

                // A name that is empty after trimming shows the localized blank text instead.
                this.OperatorsButtonText = Lang.DataManagement_Operator + " " + (string.IsNullOrEmpty(operatorName) ? Lang.Common_Blank : operatorName);
            }
            else
            {
                this.OperatorsButtonText = string.Format(Lang.DataManagement_OperatorsSelected, count.ToString(NumberFormatInfo.CurrentInfo));
            }

            // Update folders
            this.RefreshFolders();
        }

        /// <summary>
        /// Sets ProfileDataModel to null when no sample is selected or the profile field is none;
        /// otherwise it loads the selected sample either as a native profile field or as derived
        /// data and wraps the result together with the sample's device configuration.
        /// </summary>
        private void RefreshProfileData()
        {
            if (!this._selectedSample.HasValue || this._profileField == ProfileDisplayFields.NoneProfileField)
            {
                this.ProfileDataModel = null;
                return;
            }

            // Profile is locked, similar to "Save New Config File" area; so don't display
            if (!this.AppContext.IsServiceModeEnabled && this._profileField.FieldType == FieldType.Elite)
            {
                // Outside service mode, Elite profile fields are shown only for samples whose file
                // has the elite option enabled.
                if (!(this._selectedSample.Value.DeviceFileData.IsEliteOptionEnabled))
                {
                    this.ProfileDataModel = null;
                    return;
                }
            }

            try
            {
                int sampleIndex;
                int sampleNumber;
                DateTime sampleTime;
                double depth;
                Point[][] points;
                ushort[] goodCells;

                if (this.ProfileField.NativeField != null)
                {
                    // The mask holds one flag per profile field, true only for this field's native
                    // field, which narrows what ProfileData is asked to read.
                    ProfileData profileData = new ProfileData(this._selectedSample.Value.DeviceFileData, this._selectedSample.Value.SampleIndex, ProfileFields.AllProfileFields.Select(f => f == this.ProfileField.NativeField).ToArray());
                    sampleIndex = profileData.SampleIndex;
                    sampleNumber = profileData.SampleNumber;
                    sampleTime = profileData.SampleTime;
                    depth = profileData.Depth;

                    // Firmware <2206 Amp is different range than 2206+, so use a linear transform
                    double ampScale = 1;
                    double ampOffset = 0;
                    // Values are mapped as (v + ampOffset) / ampScale; for instrument version 2206
                    // or later, scale 1 and offset 0 leave them unchanged, and other native fields
                    // are never transformed.
                    if (string.Equals(this.ProfileField.NativeField.NativeName, "Amp"))
                    {
                        if (this._selectedSample.Value.DeviceFileData.DeviceConfiguration.InstrumentVersion < 2206)
                        {
                            ampScale = 1.1982;
                            ampOffset = 62.25;
                        }
                    }

                    // One point array per beam: X is the mapped value of cell i and Y is that
                    // cell's depth. A beam with no values for this field gives a null entry, and
                    // no beams at all gives null points.
                    points = profileData.Beams == null ? null : profileData.Beams.Select(b => b.FieldValues[this.ProfileField.FieldIndex] == null ? null : b.FieldValues[this.ProfileField.FieldIndex].Select((v, i) => new Point((v + ampOffset) / ampScale, b.GetCellDepth(i))).ToArray()).ToArray();
                    goodCells = profileData.GoodCells;
                }
                else
                {
                    // Starts as Snr and the checks below override it, so a profile field matching
                    // none of them is treated as Snr.
                    ProfileDerivedData.DerivedDataType type = ProfileDerivedData.DerivedDataType.Snr;
                    if (this.ProfileField == ProfileDisplayFields.SignalStrength)
                    {
                        type = ProfileDerivedData.DerivedDataType.Amp;
                    }

                    if (this.ProfileField == ProfileDisplayFields.Snr)
                    {
                        type = ProfileDerivedData.DerivedDataType.Snr;
                    }

                    if (this.ProfileField == ProfileDisplayFields.VelocityXyz)
                    {
                        type = ProfileDerivedData.DerivedDataType.VelocityXyz;
                    }

                    if (this.ProfileField == ProfileDisplayFields.VelocityObs)
                    {
                        type = ProfileDerivedData.DerivedDataType.VelocityObs;
                    }

                    ProfileDerivedData derivedData = new ProfileDerivedData(this._selectedSample.Value.DeviceFileData, this._selectedSample.Value.SampleIndex, type, this.AppContext.IsServiceModeEnabled);
                    sampleIndex = derivedData.SampleIndex;
                    sampleNumber = derivedData.SampleNumber;
                    sampleTime = derivedData.SampleTime;
                    depth = derivedData.Depth;
                    points = derivedData.Data;
                    goodCells = derivedData.GoodCells;
                }

                // Both branches fill the same locals, so a single model type serves native and
                // derived fields alike.
                this.ProfileDataModel = new ProfileDataModel(sampleIndex, sampleNumber, sampleTime, this.ProfileField, depth, points, goodCells, this._selectedSample.Value.DeviceFileData.DeviceConfiguration);
            }
            catch (System.IO.IOException)
            {
                // Can throw an IOException if the selected sample index is higher than the number of actual samples
                this.ProfileDataModel = null;
            }
        }

        /// <summary>
        /// Every flag starts false, so each assignment here passes the setter's equality check and
        /// applies its visibility to the profile list and to the charts.
        /// </summary>
        private void InitizializeBeamAndVelocityElementsVisibility()
        {
            this.IsBeam0Displayed = true;
            this.IsBeam1Displayed = true;
            this.IsBeam2Displayed = true;
            this.IsBeam3Displayed = true;
            this.IsBeam4Displayed = true;
            this.IsCenterXVelocityDisplayed = true;
            this.IsVerticalZVelcoityDisplayed = true;
            this.IsLeftSideXVelcoityDisplayed = true;
            this.IsRightSideXVelocityDisplayed = true;
        }

        /// <summary>
        /// Applies the stored beam flags again; the ProfileField setter calls this after building a
        /// fresh element list.
        /// </summary>
        public void RefreshBeamElementVisibility()
        {
            this.BeamElementVisibility(0, this.IsBeam0Displayed);
            this.BeamElementVisibility(1, this.IsBeam1Displayed);
            this.BeamElementVisibility(2, this.IsBeam2Displayed);
            this.BeamElementVisibility(3, this.IsBeam3Displayed);
            this.BeamElementVisibility(4, this.IsBeam4Displayed);
        }

        public void RefreshVelocityElementVisibility()
        {
            this.VelocityElementVisibility(0, this.IsCenterXVelocityDisplayed);
            this.VelocityElementVisibility(1, this.IsVerticalZVelcoityDisplayed);
            this.VelocityElementVisibility(2, this.IsLeftSideXVelcoityDisplayed);
            this.VelocityElementVisibility(3, this.IsRightSideXVelocityDisplayed);
        }

        /// <summary>
        /// For the profile graph the flag applies only when the field is not velocity XZ and the
        /// index is within its elements. For charts, single-element fields and the velocity XZ
        /// field are skipped, and the index must be below the field's element count, so beam 4
        /// passes over fields with fewer elements.
        /// </summary>
        private void BeamElementVisibility(int iElementIndex, bool bElementVisible)
        {
            // For profile graph
            if (iElementIndex < this.ProfileElementsVisibility.Count)
            {
                // The profile check matches by display name while the chart checks below match by
                // FieldIndex.
                if (this.ProfileField.DisplayName != DisplayFields.VelocityXZField.DisplayName)
                {
                    this.ProfileElementsVisibility[iElementIndex].IsVisible = bElementVisible;
                }
            }

            // For data chart selection
            foreach (DataChartModel dm in this.Charts)
            {
                if (dm.LeftGraphConfiguration.DisplayField.ElementCount != 1)
                {
                    if (dm.LeftGraphConfiguration.DisplayField.FieldIndex != DisplayFields.VelocityXZField.FieldIndex)
                    {
                        if (iElementIndex < dm.LeftGraphConfiguration.DisplayField.ElementCount)
                        {
                            dm.LeftGraphConfiguration.ElementsVisibility[iElementIndex].IsVisible = bElementVisible;
                        }
                    }
                }

                if (dm.RightGraphConfiguration.DisplayField.ElementCount != 1)
                {
                    if (dm.RightGraphConfiguration.DisplayField.FieldIndex != DisplayFields.VelocityXZField.FieldIndex)
                    {
                        if (iElementIndex < dm.RightGraphConfiguration.DisplayField.ElementCount)
                        {
                            dm.RightGraphConfiguration.ElementsVisibility[iElementIndex].IsVisible = bElementVisible;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirror of BeamElementVisibility: it acts only where the profile field or a chart field
        /// is the velocity XZ field, with the same index bound checks, so beam flags and velocity
        /// flags never touch the same element list.
        /// </summary>
        private void VelocityElementVisibility(int iElementIndex, bool bElementVisible)
        {
            // For profile graph
            if (iElementIndex < this.ProfileElementsVisibility.Count) 
            {
                if (this.ProfileField.DisplayName == DisplayFields.VelocityXZField.DisplayName)
                {
                    this.ProfileElementsVisibility[iElementIndex].IsVisible = bElementVisible;
                }
            }

            // For data chart selection
            foreach (DataChartModel dm in this.Charts)
            {
                if (dm.LeftGraphConfiguration.DisplayField.ElementCount != 1)
                {
                    if (dm.LeftGraphConfiguration.DisplayField.FieldIndex == DisplayFields.VelocityXZField.FieldIndex)
                    {
                        if (iElementIndex < dm.LeftGraphConfiguration.DisplayField.ElementCount)
                        {
                            dm.LeftGraphConfiguration.ElementsVisibility[iElementIndex].IsVisible = bElementVisible;
                        }
                    }
                }

                if (dm.RightGraphConfiguration.DisplayField.ElementCount != 1)
                {
                    if (dm.RightGraphConfiguration.DisplayField.FieldIndex == DisplayFields.VelocityXZField.FieldIndex)
                    {
                        if (iElementIndex < dm.RightGraphConfiguration.DisplayField.ElementCount)
                        {
                            dm.RightGraphConfiguration.ElementsVisibility[iElementIndex].IsVisible = bElementVisible;
                        }
                    }
                }
            }
        }
    }
}
