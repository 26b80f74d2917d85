using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Unity;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Framework.UI.Collections;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Structures;
using Talrarel.UI.Utilities;
using Talrarel.UI.Utilities.Validation;
using ChannelType = Talrarel.BusinessLogic.Devices.ChannelType;
using IqOrientation = Talrarel.BusinessLogic.Devices.IqOrientation;

namespace Talrarel.UI.Views.SystemConfiguration.Editors.ChannelShape
{
    /// <summary>
    /// Model class for the ChannelShapeEditorControl
    /// This class supports data binding from the control through commands, and accepts
    /// input from the object which creates and displays the control
    /// Inherits from ControlModelBase so it can Notify the control that bound data was changed.
    /// </summary>
    public sealed class ChannelShapeEditorModel : ControlModelBase
    {
        #region Private fields

        private ClonedDataForDrawing _clonedDataForDrawing;
        private readonly bool _isEliteOptionEnabled;
        private readonly bool _isPipeOptionEnabled;
        private ChannelType _channelType;
        private SurveyOrigin _surveyOrigin;
        private MeanVelocityEquationType _meanVelocityEquationType;
        private IndexVelocityType _indexVelocityType;
        private FlowInitializeVolume _flowInitializeVolume;
        private bool _useFlowThreshold;
        private bool _useVelocityThreshold;
        private bool _useStageThreshold;
        private bool _useReverseFlow;
        private bool _useVelocityFilter;
        private bool _useSnrFilter;
        private bool _isIqStd;
        private string _pointsErrorMessage;
        private AreaEquation _selectedEquation;
        private string _equationsErrorMessage;
        private IqOrientation _iqOrientation;
        private IqVelocityCells _iqVelocityCells;
        private double _maxPipeDimension;
        private double _minPipeDimension;
        private IList<PositionsModel> _selectedPositions = new List<PositionsModel>();

        #endregion

        #region Public properties

        /// <summary>
        /// Set during construction, provides a link back to the mediator that manages this child model.
        /// </summary>
        public ISystemConfigurationEditorViewModel SystemConfigurationEditorViewModel { get; private set; }

        /// <summary>
        /// The context object that stores global application information
        /// </summary>
        public AppContextModel AppContext { get; private set; }

        /// <summary>
        /// The collection of positions which define the shape
        /// of a Custom (Irregular) Pipe or Channel
        /// </summary>
        public NotifyItemsChangedObservableCollection<PositionsModel> ChannelCustomShape { get; private set; }

        /// <summary>
        /// The collection of custom area equations for a compound/irregular channel
        /// </summary>
        public ObservableCollection<AreaEquation> AreaEquations { get; private set; }

        /// <summary>
        /// Is the running mode the velocity view, if so some validation and
        /// display can be bypassed
        /// </summary>
        public bool IsVelocityView { get; private set; }

        /// <summary>
        /// Can the "Mean Velocity Equation" group of controls be displayed at all
        /// </summary>
        public bool IsMeanVelocityGroupBoxVisible { get; private set; }

        /// <summary>
        /// Is the correlation filter threshold control enabled
        /// </summary>
        public bool IsCorrelationFilterEnabled { get; private set; }

        /// <summary>
        /// Mean Velocity Equation Offset
        /// </summary>
        public ValidatedDouble MeanVelocityEquationOffset { get; private set; }

        /// <summary>
        /// Mean Velocity Equation Coefficient
        /// </summary>
        public ValidatedDouble MeanVelocityEquationCoefficient { get; private set; }

        /// <summary>
        /// Mean Velocity Equation Stage Coefficient
        /// </summary>
        public ValidatedDouble MeanVelocityEquationStageCoefficient { get; private set; }

        /// <summary>
        /// The Index Velocity Type has changed, used for databinding
        /// </summary>
        public IndexVelocityType IndexVelocityType
        {
            get { return _indexVelocityType; }
            set
            {
                if (_indexVelocityType == value)
                {
                    return;
                }
                _indexVelocityType = value;
                NotifyPropertyChanged("IndexVelocityType");
            }
        }

        /// <summary>
        /// The Mean Velocity Equation has changed, used for databinding
        /// </summary>
        public MeanVelocityEquationType MeanVelocityEquationType
        {
            get { return _meanVelocityEquationType; }
            set
            {
                if (_meanVelocityEquationType == value)
                {
                    return;
                }
                _meanVelocityEquationType = value;
                NotifyPropertyChanged("MeanVelocityEquationType");
                // The zero-coefficient rule applies only to type Two, so a change of type must
                // re-run the check to set or clear the message.
                CheckMeanVelocityEquation(null, null);
            }
        }

        /// <summary>
        /// List of mean velocity equation types that can be displayed.  
        /// Depending on the firmware, we need to technically hide certain equations.
        /// </summary>
        public List<MeanVelocityEquationType> MeanVelocityEquationTypesVersionSpecific
        {
            get
            {
                var meanVelocityEquationTypes = new List<MeanVelocityEquationType>();
                // These flags are fixed in the constructor, and the list is rebuilt on every get.
                // One is offered only with skew beams, and Two only with the elite option. Four
                // and Five require an instrument version of 2201 or above, or a recalculating
                // device.
                if (_useAllVelocityTypes)
                {
                    if (!_skewBeamsAreDisabled)
                        meanVelocityEquationTypes.Add(MeanVelocityEquationType.Theoretical);

                    if (!_isIqStd)
                        meanVelocityEquationTypes.Add(MeanVelocityEquationType.Index);

                    meanVelocityEquationTypes.Add(MeanVelocityEquationType.TheoreticalNoSkew);
                    meanVelocityEquationTypes.Add(MeanVelocityEquationType.TheoreticalBeam1Only);
                    meanVelocityEquationTypes.Add(MeanVelocityEquationType.TheoreticalBeam2Only);
                }
                else
                {
                    if (!_skewBeamsAreDisabled)
                        meanVelocityEquationTypes.Add(MeanVelocityEquationType.Theoretical);

                    if (!_isIqStd)
                        meanVelocityEquationTypes.Add(MeanVelocityEquationType.Index);

                    meanVelocityEquationTypes.Add(MeanVelocityEquationType.TheoreticalNoSkew);
                }

                return meanVelocityEquationTypes;
            }
        }

        /// <summary>
        /// List of index velocity types that can be displayed.  
        /// Depending on the firmware, we need to technically hide certain types.
        /// </summary>
        public List<IndexVelocityType> IndexVelocityTypesVersionSpecific
        {
            get
            {
                var indexVelocityTypes = new List<IndexVelocityType>();
                if (_useAllVelocityTypes)
                {
                    indexVelocityTypes.Add(IndexVelocityType.VxMain);
                    indexVelocityTypes.Add(IndexVelocityType.VzMain);
                    // The orthogonal types are added only in this branch, and only with skew
                    // beams, so older instruments never offer them.
                    if ( !_skewBeamsAreDisabled )
                    {
                        indexVelocityTypes.Add( IndexVelocityType.VxBeam3 );
                        indexVelocityTypes.Add( IndexVelocityType.VxBeam4 );
                        indexVelocityTypes.Add( IndexVelocityType.AllVx );
                    }
                    indexVelocityTypes.Add(IndexVelocityType.Beam1);
                    indexVelocityTypes.Add(IndexVelocityType.Beam2);
                    if ( !_skewBeamsAreDisabled )
                    {
                        indexVelocityTypes.Add( IndexVelocityType.Beam3 );
                        indexVelocityTypes.Add( IndexVelocityType.Beam4 );
                        indexVelocityTypes.Add( IndexVelocityType.VxObs1 );
                        indexVelocityTypes.Add( IndexVelocityType.VxObs2 );
                    }
                }
                else
                {
                    indexVelocityTypes.Add(IndexVelocityType.VxMain);
                    indexVelocityTypes.Add(IndexVelocityType.VzMain);
                    if ( !_skewBeamsAreDisabled )
                    {
                        indexVelocityTypes.Add( IndexVelocityType.VxBeam3 );
                        indexVelocityTypes.Add( IndexVelocityType.VxBeam4 );
                        indexVelocityTypes.Add( IndexVelocityType.AllVx );
                    }
                    indexVelocityTypes.Add(IndexVelocityType.Beam1);
                    indexVelocityTypes.Add(IndexVelocityType.Beam2);
                    if ( !_skewBeamsAreDisabled )
                    {
                        indexVelocityTypes.Add( IndexVelocityType.Beam3 );
                    }
                }
                return indexVelocityTypes;
            }
        }

        /// <summary>
        /// Variable to keep track of whether or not we can use all
        /// velocity types.
        /// </summary>
        private bool _useAllVelocityTypes;

        /// <summary>
        /// Variable to keep track of whether or not the channel device
        /// has skewed beams disabled.
        /// </summary>
        private bool _skewBeamsAreDisabled;

        /// <summary>
        /// Transfers the values in the edit controls to ClonedDataForDrawing so that they can
        ///  be validated and drawn in the embedded view graph
        /// </summary>
        private void TransferValuesToClonedDataForDrawing()
        {
            // Create a cloned device configuration, transfer edited values to it
            var deviceConfiguration = ClonedDataForDrawing.DeviceConfiguration.Clone();
            // The copy comes from the current drawing data, never from the live snapshot, so edits
            // cannot reach the device configuration through this path. The defaults flag makes
            // invalid entries fall back to defaults, so a half-typed value still draws.
            TransferEditedValuesToDeviceConfiguration(deviceConfiguration, true); //with 'UseDefault' flag set

            // A new instance is needed because the ClonedDataForDrawing setter compares
            // references. Reusing the old object would raise no change, and the view would not
            // redraw.
            ClonedDataForDrawing = new ClonedDataForDrawing(deviceConfiguration, SelectedPositions, SelectedEquation);
        }

        /// <summary>
        /// Gets if the current device configuration is PIPE firmware
        /// </summary>
        public bool IsPipeFirmware
        {
            get { return SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.IsPipeFirmware; }
        }

        /// <summary>
        /// Gets if the current device has been recalculating a measurement
        /// Used to limit the IndexVelocityTypes that can be selected for display.
        /// </summary>
        public bool IsRecalculating
        {
            get { return SystemConfigurationEditorViewModel.DeviceInfoSnapshot.IsRecalculating; }
        }

        /// <summary>
        /// Gets if the current sampleduration is velocity only and therefore
        /// not configurable
        /// </summary>
        public bool IsVelocityCellConfigurable
        {
            get { return SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.IsVelocityCellConfigurable; }
        }

        /// <summary>
        /// Gets if the current sampleduration is equal to fast sampling which
        /// limits the options for channel types
        /// </summary>
        public bool IsFastSampling
        {
            // Fast sampling also limits GetAllowedChannelTypes to FullyImmersed and makes
            // RefreshValues force AvgInterval.
            get { return SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.SampleDuration < 10; }
        }

        /// <summary>
        /// Copy of the model data, modified with the edit controls current values and cached positions, for
        /// the embedded view drawing routines.
        /// </summary>
        public ClonedDataForDrawing ClonedDataForDrawing
        {
            get { return _clonedDataForDrawing; }
            private set
            {
                if (_clonedDataForDrawing == value)
                {
                    return;
                }
                _clonedDataForDrawing = value;
                NotifyPropertyChanged("ClonedDataForDrawing");
            }
        }

        /// <summary>
        /// Model element of a property which the view class will
        /// data-bind to, one of [closed, open,pipe, custom] channels
        /// </summary>
        public ChannelType ChannelType
        {
            get { return _channelType; }
            set
            {
                if ( _channelType != value )
                {
                    // A type outside the allowed list is added, so a loaded configuration can
                    // still show a type its options would not offer.
                    if ( !ChannelTypesList.Contains( value ) )
                    {
                        ChannelTypesList.Add( value );
                    }
                    _channelType = value;
                    NotifyPropertyChanged( "ChannelType" );
                }
                // RefreshValues runs even when the value is unchanged. Reloading the same type
                // still revalidates and redraws.
                RefreshValues();
            }
        }

        /// <summary>
        /// The beam orientation setting that will be used when saved to the device.
        /// This setting will determine the order of the Vx, Vy, Vz assignments
        /// </summary>
        public IqOrientation IqOrientation
        {
            get { return _iqOrientation; }
            set
            {
                if (_iqOrientation == value)
                {
                    return;
                }

                _iqOrientation = value;
                NotifyPropertyChanged("IqOrientation");

                RefreshValues();
            }
        }

        /// <summary>
        /// How should the flow be calculated when first initialized
        /// </summary>
        public FlowInitializeVolume FlowInitializeVolume
        {
            get { return _flowInitializeVolume; }
            set
            {
                if (_flowInitializeVolume == value)
                {
                    return;
                }

                _flowInitializeVolume = value;
                NotifyPropertyChanged("FlowInitializeVolume");
            }
        }

        /// <summary>
        /// The initial value used when calculating flow
        /// </summary>
        public ValidatedDouble InitialVolumeValue { get; private set; }

        /// <summary>
        /// Indicates whether flow threshold should be used when displaying and saving data
        /// </summary>
        public bool UseFlowThreshold
        {
            get { return _useFlowThreshold; }
            set
            {
                if (_useFlowThreshold == value)
                {
                    return;
                }

                _useFlowThreshold = value;
                NotifyPropertyChanged("UseFlowThreshold");
            }
        }

        /// <summary>
        /// Receives the Flow Threshold value from the edit box
        /// </summary>
        public ValidatedDouble FlowThreshold { get; private set; }

        /// <summary>
        /// Indicates whether velocity threshold should be used when displaying and saving data
        /// </summary>
        public bool UseVelocityThreshold
        {
            get { return _useVelocityThreshold; }
            set
            {
                if (_useVelocityThreshold == value)
                {
                    return;
                }

                _useVelocityThreshold = value;
                NotifyPropertyChanged("UseVelocityThreshold");
            }
        }

        /// <summary>
        /// Receives the Velocity Threshold value from the edit box
        /// </summary>
        public ValidatedDouble VelocityThreshold { get; private set; }

        /// <summary>
        /// Indicates whether stage threshold should be used when displaying and saving data
        /// </summary>
        public bool UseStageThreshold
        {
            get { return _useStageThreshold; }
            set
            {
                if (_useStageThreshold == value)
                {
                    return;
                }

                _useStageThreshold = value;
                NotifyPropertyChanged("UseStageThreshold");
            }
        }

        /// <summary>
        /// Receives the Stage Threshold value from the edit box
        /// </summary>
        public ValidatedDouble StageThreshold { get; private set; }

        /// <summary>
        /// Indicates whether reverse flow should be used when displaying and saving data
        /// </summary>
        public bool UseReverseFlow
        {
            get { return _useReverseFlow; }
            set
            {
                if (_useReverseFlow == value)
                {
                    return;
                }

                _useReverseFlow = value;
                NotifyPropertyChanged("UseReverseFlow");
            }
        }

        /// <summary>
        /// Indicates whether velocity filter should be used when displaying and saving data
        /// </summary>
        public bool UseVelocityFilter
        {
            get { return _useVelocityFilter; }
            set
            {
                if (_useVelocityFilter == value)
                {
                    return;
                }

                _useVelocityFilter = value;
                NotifyPropertyChanged("UseVelocityFilter");
            }
        }

        /// <summary>
        /// Indicates whether signal filter should be used when displaying and saving data.
        /// It is pushed to the device configuration when it is saved.
        /// </summary>
        public bool UseSnrFilter
        {
            get { return _useSnrFilter; }
            set
            {
                if (_useSnrFilter == value)
                {
                    return;
                }

                _useSnrFilter = value;
                NotifyPropertyChanged("UseSnrFilter");
            }
        }

        /// <summary>
        /// Indicates whether smart pulse should be used when displaying and saving data
        /// </summary>
        public bool UseSmartPulse
        {
            get { return _iqVelocityCells == IqVelocityCells.SmartPulse; }
            set
            {
                // True maps to SmartPulse and false to AvgInterval. Any other IqVelocityCells
                // value reads as false, and setting false replaces it with AvgInterval.
                IqVelocityCells iqVelocityCells = value ? IqVelocityCells.SmartPulse : IqVelocityCells.Manual;
                if ( _iqVelocityCells == iqVelocityCells )
                {
                    return;
                }

                IqVelocityCells = iqVelocityCells;
                // The IqVelocityCells setter has already raised its own notification. This one
                // updates bindings to the boolean.
                NotifyPropertyChanged("UseSmartPulse");
            }
        }

        /// <summary>
        /// Data bindable IqVelocityCells value used for the IqVelocityCells combo.
        /// </summary>
        public IqVelocityCells IqVelocityCells
        {
            get { return _iqVelocityCells; }
            set
            {
                if (_iqVelocityCells == value)
                {
                    return;
                }

                _iqVelocityCells = value;
                NotifyPropertyChanged("IqVelocityCells");

                RefreshValues();
            }
        }

        /// <summary>
        /// List of ChannelType enumeration values for data binding to the
        /// combination control that determines which controls to display
        /// </summary>
        public ObservableCollection<ChannelType> ChannelTypesList { get; private set; }

        /// <summary>
        /// Orientations allowed for the currently set ChannelType.
        /// Available before this is set to the edit control
        /// </summary>
        public ObservableCollection<IqOrientation> AllowedOrientations { get; private set; }

        /// <summary>
        /// IqVelocityCells options available to the current combination of DeviceOptions,
        /// available before this is set to the edit control
        /// </summary>
        public ObservableCollection<IqVelocityCells> IqVelocityCellsList { get; private set; }

        /// <summary>
        /// Indicates if the survey origin should be at the bottom or at the
        /// surface of the channel
        /// </summary>
        public SurveyOrigin SurveyOrigin
        {
            get { return _surveyOrigin; }
            set
            {
                if (_surveyOrigin != value)
                {
                    _surveyOrigin = value;
                    NotifyPropertyChanged("SurveyOrigin");
                }
                // This refreshes even when the value is unchanged, as ChannelType does.
                RefreshValues();
            }
        }

        /// <summary>
        /// Global points validation error
        /// </summary>
        public string PointsErrorMessage
        {
            get { return _pointsErrorMessage; }
            set
            {
                if (_pointsErrorMessage == value)
                {
                    return;
                }

                _pointsErrorMessage = value;
                NotifyPropertyChanged("PointsErrorMessage");
            }
        }

        /// <summary>
        /// An ordered collection of irregular channel points, used with Databinding to
        /// the irregular channel display control. Should always be 3 or greater so that
        /// the bounding polygon is drawn.
        /// </summary>
        public IList<PositionsModel> SelectedPositions
        {
            get { return _selectedPositions; }
            set
            {
                if ( _selectedPositions == value )
                {
                    return;
                }
                _selectedPositions = value;
                NotifyPropertyChanged( "SelectedPositions" );
                // Redraw the irregular channel
                ClonedDataForDrawing = new ClonedDataForDrawing( ClonedDataForDrawing.DeviceConfiguration, _selectedPositions, _selectedEquation );
            }
        }

        /// <summary>
        /// The selected area equation in the custom channel shape
        /// </summary>
        public AreaEquation SelectedEquation
        {
            get { return _selectedEquation; }
            set
            {
                if ( _selectedEquation == value )
                {
                    return;
                }
                _selectedEquation = value;
                NotifyPropertyChanged( "SelectedEquation" );
                // Redraw the irregular channel
                ClonedDataForDrawing = new ClonedDataForDrawing( ClonedDataForDrawing.DeviceConfiguration, _selectedPositions, SelectedEquation );
            }
        }

        /// <summary>
        /// Global points validation error
        /// </summary>
        public string EquationsErrorMessage
        {
            get { return _equationsErrorMessage; }
            set
            {
                if (_equationsErrorMessage == value)
                {
                    return;
                }

                _equationsErrorMessage = value;
                NotifyPropertyChanged("EquationsErrorMessage");
            }
        }

        /// <summary>
        /// Databindable input for the instrument Y
        /// </summary>
        public ValidatedDouble InstrumentY { get; private set; }

        /// <summary>
        /// Databindable input for the instrument Z
        /// </summary>
        public ValidatedDouble InstrumentZ { get; private set; }

        /// <summary>
        /// Databindable input for the channel total depth
        /// </summary>
        public ValidatedDouble ChannelDepth { get; private set; }

        /// <summary>
        /// Databindable input for the channel total top width
        /// </summary>
        public ValidatedDouble ChannelTopWidth { get; private set; }

        /// <summary>
        /// Databindable input for the channel total bottom width
        /// </summary>
        public ValidatedDouble ChannelBottomWidth { get; private set; }

        /// <summary>
        /// Databindable input for the channel total pipe diameter
        /// </summary>
        public ValidatedDouble ChannelPipeDiameter { get; private set; }

        /// <summary>
        /// Databindable input for the channel total pipe width
        /// </summary>
        public ValidatedDouble ChannelPipeWidth { get; private set; }

        /// <summary>
        /// Databindable input for the channel total pipe height
        /// </summary>
        public ValidatedDouble ChannelPipeHeight { get; private set; }


        /// <summary>
        /// Databindable input for the instrument Number of Cells top beam
        /// </summary>
        public ValidatedInt32 NumberOfCells { get; private set; }

        /// <summary>
        /// Databindable input for the instrument Blanking Distance top beam
        /// </summary>
        public ValidatedDouble BlankingDistance { get; private set; }

        /// <summary>
        /// Databindable input for the instrument Cell Size top beam
        /// </summary>
        public ValidatedDouble CellSize { get; private set; }


        /// <summary>
        /// Databindable input for the instrument Number of Cells skew beams
        /// </summary>
        public ValidatedInt32 NumberOfCellsSkew { get; private set; }

        /// <summary>
        /// Databindable input for the instrument Blanking Distance skew beams
        /// </summary>
        public ValidatedDouble BlankingDistanceSkew { get; private set; }

        /// <summary>
        /// Databindable input for the instrument Cell Size skew beams
        /// </summary>
        public ValidatedDouble CellSizeSkew { get; private set; }

        /// <summary>
        /// Databindable input for the instrument Max Range
        /// </summary>
        public ValidatedDouble MaxRange { get; private set; }

        /// <summary>
        /// Databindable input for the correlation filter threshold counts value.
        /// </summary>
        public ValidatedInt32 CorrelationFilterThreshold { get; private set; }

        /// <summary>
        /// Maximum dimensions in meters for pipe diameter, height, or width.
        /// </summary>
        public double MaxPipeDimension { get { return _maxPipeDimension; } }

        /// <summary>
        /// Minimum dimensions in meters for pipe diameter, height, or width.
        /// </summary>
        public double MinPipeDimension { get { return _minPipeDimension; } }

        /// <summary>
        /// What orientations do we allow for this channel type.
        /// </summary>
        /// <returns>Returns a list of Iq orientations allowed for this model.</returns>
        public IEnumerable<IqOrientation> GetAllowedOrientations()
        {
            // Service mode allows both orientations for every channel type. The result is read
            // once in the constructor, and AllowedOrientations is not rebuilt when ChannelType
            // changes.
            if ( AppContext.IsServiceModeEnabled )
            {
                //Add horizontal and vertical orientations.
                return new [] { IqOrientation.UpLooking, IqOrientation.DownLooking };
            }
            if ( ChannelType == ChannelType.TrapezoidOpen || ChannelType == ChannelType.Irregular )
            {
                return new [] { IqOrientation.UpLooking };
            }
            return new[] { IqOrientation.UpLooking, IqOrientation.DownLooking };
        }

        /// <summary>
        /// What channel types do we allow to be using.
        /// </summary>
        /// <returns>Returns a lit of allowed channel types.</returns>
        public IEnumerable<ChannelType> GetAllowedChannelTypes()
        {
            // Fast sampling is checked first, so it limits the choice even in service mode.
            if( SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.SampleDuration < 10)
            {
                //Since the firmware says there is fast sampling you can only use
                //the fully immersed channel.
                return new [] {ChannelType.None};
            }

            if (SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.IsPipeOptionEnabled )
            {
                // _isPipeOptionEnabled was read from this same flag in the constructor, so this
                // branch normally returns every type.
                if ( AppContext.IsServiceModeEnabled || _isPipeOptionEnabled || _isEliteOptionEnabled  )
                {
                    return (from ChannelType ct in Enum.GetValues(typeof(ChannelType)) select ct).ToArray();
                }
            }
            else
            {
                // Regardless of the option setting pipe channel is enabled for service mode
                if ( AppContext.IsServiceModeEnabled )
                {
                    return (from ChannelType ct in Enum.GetValues( typeof( ChannelType ) ) select ct).ToArray();
                }
                if ( _isEliteOptionEnabled )
                {
                    return (from ChannelType ct in Enum.GetValues(typeof(ChannelType)) select ct).ToArray();
                }
                
            }

            // Without service mode, elite or pipe options, Pipe, Rectangular, Closed, Compound and
            // CustomIrregular are not offered.
            return new [] { ChannelType.Irregular, ChannelType.TrapezoidOpen, ChannelType.None };
        }

        #endregion

        #region Construction / Initialization

        /// <summary>
        /// Constructor for the channel shape editor model.
        /// Copies the values of the device configuration into the properties
        /// undergoing editing.
        /// </summary>
        /// <param name="systemConfigurationEditorViewModel">Top level mediator running this child model</param>
        /// <param name="velocityView">Is the model running in the context of a velocity view</param>
        public ChannelShapeEditorModel(ISystemConfigurationEditorViewModel systemConfigurationEditorViewModel, bool velocityView)
            : base(systemConfigurationEditorViewModel.Resolver)
        {
            SystemConfigurationEditorViewModel = systemConfigurationEditorViewModel;

            AppContext = Resolver.Resolve<AppContextModel>();

            // The drawing copy must be created before TransferDeviceConfigurationToEditedValues
            // runs at the end. The ChannelType setter calls RefreshValues, which clones from
            // ClonedDataForDrawing. Every validated field must also exist by then, because
            // RefreshValues reads them all.
            var deviceConfiguration = SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration;

            //Create the cloned data.
            _clonedDataForDrawing = new ClonedDataForDrawing(deviceConfiguration.Clone(), _selectedPositions, _selectedEquation);
            _isEliteOptionEnabled = deviceConfiguration.IsEliteOptionEnabled;
            _isPipeOptionEnabled = deviceConfiguration.IsPipeOptionEnabled;
            _iqOrientation = deviceConfiguration.ChannelShapeConfiguration.IqOrientation;
            _iqVelocityCells = deviceConfiguration.ChannelShapeConfiguration.IqVelocityCells;

            IsVelocityView = velocityView;

            _maxPipeDimension = 1.83;
            _minPipeDimension = 0.457;

            ChannelTypesList = new ObservableCollection<ChannelType>(GetAllowedChannelTypes());
            AllowedOrientations = new ObservableCollection<IqOrientation>(GetAllowedOrientations());

            // The limits are given in base units and converted, so the allowed range follows the
            // display unit. For example, the instrument position is limited to ±10000 base units.
            InstrumentY = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(-10000), PresentationConstants.LengthUnit.ConvertFromBaseUnit(10000), ValuesChanged);
            InstrumentZ = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(-10000), PresentationConstants.LengthUnit.ConvertFromBaseUnit(10000), ValuesChanged);

            ChannelDepth = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.01), PresentationConstants.LengthUnit.ConvertFromBaseUnit(50), ValuesChanged);
            ChannelTopWidth = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.01), PresentationConstants.LengthUnit.ConvertFromBaseUnit(100), ValuesChanged);
            ChannelBottomWidth = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.01), PresentationConstants.LengthUnit.ConvertFromBaseUnit(100), ValuesChanged);
            ChannelPipeDiameter = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.01), PresentationConstants.LengthUnit.ConvertFromBaseUnit(20), ValuesChanged);
            ChannelPipeWidth = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.01), PresentationConstants.LengthUnit.ConvertFromBaseUnit(20), ValuesChanged);
            ChannelPipeHeight = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.01), PresentationConstants.LengthUnit.ConvertFromBaseUnit(20), ValuesChanged);
            
            // The top and skew beams both allow between 1 and 128 cells.
            NumberOfCells = new ValidatedInt32(1, 128, ValuesChanged);
            BlankingDistance = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.04), PresentationConstants.LengthUnit.ConvertFromBaseUnit(5), ValuesChanged);
            CellSize = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.04), PresentationConstants.LengthUnit.ConvertFromBaseUnit(5), ValuesChanged);

            NumberOfCellsSkew = new ValidatedInt32(1, 128, ValuesChanged);
            BlankingDistanceSkew = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.04), PresentationConstants.LengthUnit.ConvertFromBaseUnit(5), ValuesChanged);
            CellSizeSkew = new ValidatedDouble(PresentationConstants.LengthUnitStringFormat, true, PresentationConstants.LengthUnit.ConvertFromBaseUnit(0.04), PresentationConstants.LengthUnit.ConvertFromBaseUnit(5), ValuesChanged);

            MeanVelocityEquationOffset = new ValidatedDouble("F3", true);
            MeanVelocityEquationCoefficient = new ValidatedDouble("F3", true);
            MeanVelocityEquationStageCoefficient = new ValidatedDouble("F3", true);

            InitialVolumeValue = new ValidatedDouble(UiUtilities.GetDisplayStringFormat(PresentationConstants.VolumeUnit), true);

            FlowThreshold = new ValidatedDouble(UiUtilities.GetDisplayStringFormat(PresentationConstants.FlowUnit), true);
            VelocityThreshold = new ValidatedDouble(UiUtilities.GetDisplayStringFormat(PresentationConstants.VelocityUnit), true);
            StageThreshold = new ValidatedDouble(UiUtilities.GetDisplayStringFormat(PresentationConstants.LengthUnit), true);
            // The threshold is a count from 0 to 100, copied unconverted to and from the
            // configuration.
            CorrelationFilterThreshold = new ValidatedInt32( 0, 100, ValuesChanged );
            CorrelationFilterThreshold.Value = deviceConfiguration.FlowSettingsConfiguration.CorrelationFilterThreshold;

            double firmwareVersionDouble;
            if (!Double.TryParse(deviceConfiguration.FirmwareVersion, System.Globalization.NumberStyles.AllowDecimalPoint, System.Globalization.NumberFormatInfo.InvariantInfo, out firmwareVersionDouble))
                firmwareVersionDouble = 1;
            // The version string is parsed with the invariant culture, a decimal point only and no
            // sign or spaces, then scaled by 1000. For example, "2.3" gives 2300, which enables
            // the filter, while "2.2" gives 2200 and an unparseable string gives 1 → 1000, which
            // both disable it. A null version always disables it.
            if (deviceConfiguration.FirmwareVersion == null || ((firmwareVersionDouble * 1000) < 2224))
                IsCorrelationFilterEnabled = false;
            else
                IsCorrelationFilterEnabled = true;

            // The group also stays visible when the device already uses an equation other than
            // One, so an existing setting is never hidden.
            IsMeanVelocityGroupBoxVisible = deviceConfiguration.IsEliteOptionEnabled || AppContext.IsServiceModeEnabled || deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationType != MeanVelocityEquationType.Theoretical;

            // Copy initial values to properties which are databound to editing control
            _meanVelocityEquationType = deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationType;
            // Only the offset is converted to velocity units. The coefficients are stored as
            // entered.
            MeanVelocityEquationOffset.Value = PresentationConstants.VelocityUnit.ConvertFromBaseUnit(deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationOffset);
            MeanVelocityEquationCoefficient.Value = deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationCoefficient;
            MeanVelocityEquationStageCoefficient.Value = deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationStageCoefficient;
            // Only the two coefficients take part in the zero rule, so the offset is not
            // subscribed. The handlers are attached after the initial values are assigned.
            MeanVelocityEquationCoefficient.ValueChanged += CheckMeanVelocityEquation;
            MeanVelocityEquationStageCoefficient.ValueChanged += CheckMeanVelocityEquation;

            _indexVelocityType = deviceConfiguration.FlowSettingsConfiguration.IndexVelocityType;

            _flowInitializeVolume = deviceConfiguration.FlowSettingsConfiguration.FlowInitializeVolume;
            InitialVolumeValue.Value = PresentationConstants.VolumeUnit.ConvertFromBaseUnit(deviceConfiguration.FlowSettingsConfiguration.InitialVolumeValue);

            _useFlowThreshold = deviceConfiguration.FlowSettingsConfiguration.UseFlowThreshold;
            FlowThreshold.Value = PresentationConstants.FlowUnit.ConvertFromBaseUnit(deviceConfiguration.FlowSettingsConfiguration.FlowThreshold);

            _useVelocityThreshold = deviceConfiguration.FlowSettingsConfiguration.UseVelocityThreshold;
            VelocityThreshold.Value = PresentationConstants.VelocityUnit.ConvertFromBaseUnit(deviceConfiguration.FlowSettingsConfiguration.VelocityThreshold);

            _useStageThreshold = deviceConfiguration.FlowSettingsConfiguration.UseStageThreshold;
            StageThreshold.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.FlowSettingsConfiguration.StageThreshold);

            _useReverseFlow = deviceConfiguration.FlowSettingsConfiguration.UseReverseFlow;

            _useVelocityFilter = deviceConfiguration.FlowSettingsConfiguration.UseVelocityFilter;

            _useSnrFilter = deviceConfiguration.FlowSettingsConfiguration.UseSnrFilter;

            // Based on the firmware version, disable or enable newer mean velocity equation types
            // and index velocity types.
            _useAllVelocityTypes = deviceConfiguration.InstrumentVersion >= 2201 || 
                SystemConfigurationEditorViewModel.DeviceInfoSnapshot.IsRecalculating;

            // The skew-beam setting is honoured for list filtering only on instrument versions of
            // 2222 and above. On older versions both lists keep the skew types.
            _skewBeamsAreDisabled = deviceConfiguration.InstrumentVersion >= 2222 &&
                SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.DisableSkewBeams;

            // Without the elite option, equation type Two is left out of
            // MeanVelocityEquationTypesVersionSpecific.
            _isIqStd = !deviceConfiguration.IsEliteOptionEnabled;

            ChannelCustomShape = new NotifyItemsChangedObservableCollection<PositionsModel>();
            AreaEquations = new ObservableCollection<AreaEquation>();

            TransferDeviceConfigurationToEditedValues(deviceConfiguration);
            // This is subscribed last, so the handler, which refreshes and redraws, never runs
            // before the collections and the drawing data exist.
            ChannelCustomShape.ItemChanged += PointDataChanged;
        }

        #endregion

        #region Public Methods
        /// <summary>
        /// Process changes to detect bad data
        /// </summary>
        /// <param name="sender">sender of the event</param>
        /// <param name="e">PositionYzz created a PositionsViewModel (not used)</param>
        private void PointDataChanged( object sender, NotifyItemsChangedObservableCollectionEventArgs<PositionsModel> e )
        {
            RefreshValues();
            // ToList makes a new list even when the contents are unchanged. That gets it past the
            // reference check in SelectedPositions, so the drawing is rebuilt with the edited
            // point.
            SelectedPositions = SelectedPositions.ToList();
        }

        /// <summary>
        /// Transfers values from the editing controls to the app logs copy of the device configuration
        /// </summary>
        /// <param name="deviceConfiguration">Editing copy of device configuration</param>
        /// <param name="assignDefaultsForInvalidValues">Should values which fail validity checks be assigned defaults</param>
        public void TransferEditedValuesToDeviceConfiguration(DeviceConfiguration deviceConfiguration, bool assignDefaultsForInvalidValues)
        {
            deviceConfiguration.ChannelShapeConfiguration.ChannelType = ChannelType;
            deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationType = MeanVelocityEquationType;
            deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationCoefficient = (double)MeanVelocityEquationCoefficient.GetValueOrDefault(assignDefaultsForInvalidValues);
            deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationOffset = PresentationConstants.VelocityUnit.ConvertToBaseUnit((double)MeanVelocityEquationOffset.GetValueOrDefault(assignDefaultsForInvalidValues));
            deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationStageCoefficient = (double)MeanVelocityEquationStageCoefficient.GetValueOrDefault(assignDefaultsForInvalidValues);
            deviceConfiguration.FlowSettingsConfiguration.FlowInitializeVolume = FlowInitializeVolume;
            deviceConfiguration.FlowSettingsConfiguration.InitialVolumeValue = PresentationConstants.VolumeUnit.ConvertToBaseUnit((double)InitialVolumeValue.GetValueOrDefault(assignDefaultsForInvalidValues));

            deviceConfiguration.FlowSettingsConfiguration.UseVelocityThreshold = UseVelocityThreshold;
            deviceConfiguration.FlowSettingsConfiguration.VelocityThreshold = PresentationConstants.VelocityUnit.ConvertToBaseUnit((double)VelocityThreshold.GetValueOrDefault(assignDefaultsForInvalidValues));

            deviceConfiguration.FlowSettingsConfiguration.UseVelocityThreshold = UseVelocityThreshold;
            deviceConfiguration.FlowSettingsConfiguration.VelocityThreshold = PresentationConstants.VelocityUnit.ConvertToBaseUnit((double)VelocityThreshold.GetValueOrDefault(assignDefaultsForInvalidValues));

            deviceConfiguration.FlowSettingsConfiguration.UseFlowThreshold = UseFlowThreshold;
            deviceConfiguration.FlowSettingsConfiguration.FlowThreshold = PresentationConstants.FlowUnit.ConvertToBaseUnit((double)FlowThreshold.GetValueOrDefault(assignDefaultsForInvalidValues));

            deviceConfiguration.FlowSettingsConfiguration.UseStageThreshold = UseStageThreshold;
            deviceConfiguration.FlowSettingsConfiguration.StageThreshold = PresentationConstants.LengthUnit.ConvertToBaseUnit((double)StageThreshold.GetValueOrDefault(assignDefaultsForInvalidValues));

            deviceConfiguration.FlowSettingsConfiguration.UseReverseFlow = UseReverseFlow;

            deviceConfiguration.FlowSettingsConfiguration.UseVelocityFilter = UseVelocityFilter;

            deviceConfiguration.FlowSettingsConfiguration.CorrelationFilterThreshold = CorrelationFilterThreshold.Value;

            deviceConfiguration.FlowSettingsConfiguration.UseSnrFilter = UseSnrFilter;

            deviceConfiguration.FlowSettingsConfiguration.UseSmartPulse = UseSmartPulse;

            // This flag is raised on every transfer, including the throwaway copies made for
            // drawing.
            deviceConfiguration.FlowSettingsChanged = true;
            try
            {
                deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition =
                new PositionYzz2( PresentationConstants.LengthUnit.ConvertToBaseUnit(
                    ChannelType != ChannelType.Equation
                        ? InstrumentY.GetValueOrDefault( assignDefaultsForInvalidValues )
                        : deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y ),
                    PresentationConstants.LengthUnit.ConvertToBaseUnit( (double)InstrumentZ.GetValueOrDefault( assignDefaultsForInvalidValues ) ) );
            }
            catch ( Exception )
            {
                // On failure the position falls back to default(PositionYzz2) and the transfer
                // continues.
                deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition = default( PositionYzz2 );
            }

            switch (ChannelType)
            {
                case ChannelType.TrapezoidOpen:
                case ChannelType.TrapezoidClosed:
                    try
                    {
                        deviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth =
                            PresentationConstants.LengthUnit.ConvertToBaseUnit((double) ChannelBottomWidth.GetValueOrDefault(assignDefaultsForInvalidValues));

                        deviceConfiguration.ChannelShapeConfiguration.ChannelDepth =
                            PresentationConstants.LengthUnit.ConvertToBaseUnit((double) ChannelDepth.GetValueOrDefault(assignDefaultsForInvalidValues));

                        deviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth =
                            PresentationConstants.LengthUnit.ConvertToBaseUnit((double) ChannelTopWidth.GetValueOrDefault(assignDefaultsForInvalidValues));
                    }
                    catch (Exception)
                    {
                        // Any exception while reading or converting these dimensions sets all
                        // three to 0 instead of aborting the transfer.
                        deviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth = 0;
                        deviceConfiguration.ChannelShapeConfiguration.ChannelDepth = 0;
                        deviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth = 0;
                    }
                    break;
                case ChannelType.RoundPipe:
                    try
                    {
                        deviceConfiguration.ChannelShapeConfiguration.ChannelPipeDiameter =
                                PresentationConstants.LengthUnit.ConvertToBaseUnit((double)ChannelPipeDiameter.GetValueOrDefault(assignDefaultsForInvalidValues));
                    }
                    catch (Exception)
                    {
                        deviceConfiguration.ChannelShapeConfiguration.ChannelPipeDiameter = 0;
                    }
                    break;
                case ChannelType.EllipsePipe:
                    try
                    {
                        deviceConfiguration.ChannelShapeConfiguration.ChannelPipeWidth =
                            PresentationConstants.LengthUnit.ConvertToBaseUnit((double) ChannelPipeWidth.GetValueOrDefault(assignDefaultsForInvalidValues));

                        deviceConfiguration.ChannelShapeConfiguration.ChannelPipeHeight =
                            PresentationConstants.LengthUnit.ConvertToBaseUnit((double) ChannelPipeHeight.GetValueOrDefault(assignDefaultsForInvalidValues));
                    }
                    catch (Exception)
                    {
                        deviceConfiguration.ChannelShapeConfiguration.ChannelPipeWidth = 0;
                        deviceConfiguration.ChannelShapeConfiguration.ChannelPipeHeight = 0;
                    }
                    break;
                case ChannelType.Irregular:
                case ChannelType.IrregularPipe:
                    deviceConfiguration.ChannelShapeConfiguration.SurveyOrigin = SurveyOrigin;
                    try
                    {
                        deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape =
                            ChannelCustomShape.Select(
                                p =>
                                new PositionYzz2(
                                    PresentationConstants.LengthUnit.ConvertToBaseUnit(p.Y.GetValueOrDefault(assignDefaultsForInvalidValues)),
                                    PresentationConstants.LengthUnit.ConvertToBaseUnit(p.Z.GetValueOrDefault(assignDefaultsForInvalidValues)),
                                    PresentationConstants.LengthUnit.ConvertToBaseUnit(p.Z2.GetValueOrDefault(assignDefaultsForInvalidValues)))).ToArray();
                    }
                    catch (Exception)
                    {
                        // On failure the shape becomes an empty array, never null.
                        deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape = new List<PositionYzz2>().ToArray();
                    }
                    break;

                case ChannelType.Equation:
                    try
                    {
                        // Each equation is written as a new AreaEquation built from its fields, so
                        // the configuration does not share entries with the AreaEquations
                        // collection.
                        deviceConfiguration.ChannelShapeConfiguration.AreaEquations = AreaEquations
                            .Select( ae => new AreaEquation( ae.EquationType, ae.MinStage, ae.MaxStage, ae.ConstantA, ae.ConstantB, ae.ConstantC ) )
                            .ToArray();
                    }
                    catch ( Exception )
                    {
                        // On failure the equation count is kept, but every equation becomes a zero
                        // Linear one. Entries are never silently dropped.
                        deviceConfiguration.ChannelShapeConfiguration.AreaEquations = AreaEquations.Select( ae => new AreaEquation( AreaEquationType.Quadratic, 0, 0, 0, 0, 0 ) ).ToArray();
                    }
                    break;
                case ChannelType.None:
                    // This overwrites the instrument position written earlier in this method, so
                    // FullyImmersed always saves (0, 0) whatever the Y and Z fields hold.
                    deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition = new PositionYzz2(0, 0);
                    // Setting IqOrientation here changes the editor's own state as well as the
                    // configuration. The setter calls RefreshValues, which calls this method
                    // again. On that pass the value is already HOrientation, so the setter returns
                    // early and the recursion stops after one level.
                    IqOrientation = IqOrientation.UpLooking;
                    break;
            }

            //Force the orientation to be horizontal when it cannot be vertical.
            if ( ChannelType == ChannelType.Irregular || ChannelType == ChannelType.TrapezoidOpen || ChannelType == ChannelType.Equation || ChannelType == ChannelType.None)
            {
                // This is the same re-entrancy as above. It only terminates because the
                // IqOrientation setter returns when the value is unchanged.
                IqOrientation = IqOrientation.UpLooking;
            }

            deviceConfiguration.ChannelShapeConfiguration.IqOrientation = IqOrientation;

            // Transfer IqVelocityCell dependent settings if option is enabled.
            if ( IsVelocityCellConfigurable && IqVelocityCells == IqVelocityCells.Manual )
            {
                // Cell settings and IqVelocityCells are written only when cells are configurable
                // and AvgInterval is chosen. Otherwise the target keeps whatever cell values it
                // already had. UseSmartPulse is still written above in every case.
                deviceConfiguration.ChannelShapeConfiguration.NumberOfCells = NumberOfCells.GetValueOrDefault( assignDefaultsForInvalidValues );
                deviceConfiguration.ChannelShapeConfiguration.BlankingDistance = PresentationConstants.LengthUnit.ConvertToBaseUnit( BlankingDistance.GetValueOrDefault( assignDefaultsForInvalidValues ) );
                deviceConfiguration.ChannelShapeConfiguration.CellSize = PresentationConstants.LengthUnit.ConvertToBaseUnit( CellSize.GetValueOrDefault( assignDefaultsForInvalidValues ) );

                deviceConfiguration.ChannelShapeConfiguration.NumberOfCellsSkew = NumberOfCellsSkew.GetValueOrDefault( assignDefaultsForInvalidValues );
                deviceConfiguration.ChannelShapeConfiguration.BlankingDistanceSkew = PresentationConstants.LengthUnit.ConvertToBaseUnit( BlankingDistanceSkew.GetValueOrDefault( assignDefaultsForInvalidValues ) );
                deviceConfiguration.ChannelShapeConfiguration.CellSizeSkew = PresentationConstants.LengthUnit.ConvertToBaseUnit( CellSizeSkew.GetValueOrDefault( assignDefaultsForInvalidValues ) );

                deviceConfiguration.ChannelShapeConfiguration.IqVelocityCells = IqVelocityCells;
            }
        }

        /// <summary>
        /// Transfer values back to edit controls when host mediator re-validates the global editor interface
        /// OR when the channel type is changed to automatically turn off unapplicable checks.
        /// </summary>
        /// <param name="deviceConfiguration">Configuration to transfer values from</param>
        public void TransferDeviceConfigurationToEditedValues(DeviceConfiguration deviceConfiguration)
        {
            // ChannelType and SurveyOrigin refresh through their setters before the other fields
            // are loaded, so those refreshes see stale values. The final RefreshValues below
            // revalidates once everything is in place.
            ChannelType = deviceConfiguration.ChannelShapeConfiguration.ChannelType;
            SurveyOrigin = deviceConfiguration.ChannelShapeConfiguration.SurveyOrigin;

            // Repopulate channel points
            while (ChannelCustomShape.Count > 0)
            {
                // Removing from the end avoids shifting the remaining items.
                ChannelCustomShape.RemoveAt(ChannelCustomShape.Count - 1);
            }

            foreach (var positionYzz2 in deviceConfiguration.ChannelShapeConfiguration.ChannelCustomShape)
            {
                ChannelCustomShape.Add(new PositionsModel(positionYzz2));
            }

            // Repopulate the channel area equations
            while ( AreaEquations.Count > 0 )
            {
                AreaEquations.RemoveAt( AreaEquations.Count - 1 );
            }

            // Sort the equations in increasing order to conform to device behavior
            foreach ( var ae in deviceConfiguration.ChannelShapeConfiguration.AreaEquations.OrderBy( e => e.MinStage ) )
            {
                AreaEquations.Add( ae );
            }

            InstrumentY.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Y);
            InstrumentZ.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.ChannelInstrumentPosition.Z);

            ChannelDepth.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.ChannelDepth);
            ChannelTopWidth.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.ChannelTopWidth);
            ChannelBottomWidth.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.ChannelBottomWidth);

            ChannelPipeDiameter.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.ChannelPipeDiameter);
            ChannelPipeWidth.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.ChannelPipeWidth);
            ChannelPipeHeight.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.ChannelPipeHeight);

            NumberOfCells.Value = deviceConfiguration.ChannelShapeConfiguration.NumberOfCells;
            BlankingDistance.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.BlankingDistance);
            CellSize.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.CellSize);

            NumberOfCellsSkew.Value = deviceConfiguration.ChannelShapeConfiguration.NumberOfCellsSkew;
            BlankingDistanceSkew.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.BlankingDistanceSkew);
            CellSizeSkew.Value = PresentationConstants.LengthUnit.ConvertFromBaseUnit(deviceConfiguration.ChannelShapeConfiguration.CellSizeSkew);

            IqOrientation = deviceConfiguration.ChannelShapeConfiguration.IqOrientation;
            // Orientation and velocity cells each refresh through their setters when they change.
            IqVelocityCells = deviceConfiguration.ChannelShapeConfiguration.IqVelocityCells;

            // UseSnrFilter is the only flow setting reloaded here. The other flow options keep
            // their edited values.
            UseSnrFilter = deviceConfiguration.FlowSettingsConfiguration.UseSnrFilter;

            RefreshValues();
        }

        /// <summary>
        /// Get any validation messages from the ClonedDataForDrawing object and format them for consumption by the
        /// class processing validation for the global editor window.  Also determines other bindable properties
        /// which are displayed in the  embedded view.  Used to update validation status during edits.
        /// </summary>
        public void RefreshValues()
        {
            if ( IsFastSampling )
            {
                // This goes through the IqVelocityCells setter, which calls RefreshValues again.
                // The nested call finds AvgInterval already set, so it does not recurse further.
                // It runs before the drawing copy is built so that copy sees AvgInterval.
                IqVelocityCells = IqVelocityCells.Manual;
            }

            TransferValuesToClonedDataForDrawing();

            // The velocity view still redraws above but skips all validation messages.
            if ( IsVelocityView ) return;

            // A null message clears any previous error. The same message goes to every dimension
            // field, including those not shown for the current type.
            string errorMessage = CheckInstrumentInsideRegularShapedChannel() ? null : Lang.ValidationError_Instrumentnotinsidechannel;

            InstrumentY.SetGlobalErrorMessage(errorMessage);
            InstrumentZ.SetGlobalErrorMessage(errorMessage);

            ChannelDepth.SetGlobalErrorMessage(errorMessage);
            ChannelTopWidth.SetGlobalErrorMessage(errorMessage);
            ChannelBottomWidth.SetGlobalErrorMessage(errorMessage);

            ChannelPipeDiameter.SetGlobalErrorMessage(errorMessage);

            ChannelPipeWidth.SetGlobalErrorMessage(errorMessage);
            ChannelPipeHeight.SetGlobalErrorMessage(errorMessage);

            if ( ChannelType == ChannelType.Irregular || ChannelType == ChannelType.IrregularPipe )
            {
                // The standalone check runs first, so the global checks only see points whose
                // coordinates are individually valid.
                PointsErrorMessage = !CheckChannelPointsValidStandalone() ? Lang.ValidationError_Pointcoordinatesnotvalid : CheckChannelPointsValidGlobally();
            }
            else
            {
                PointsErrorMessage = null;
            }

            if ( ChannelType == ChannelType.Equation )
            {
                // The helper reads the drawing copy, which already holds the edited equations.
                EquationsErrorMessage = DeviceConfigurationHelper.CheckAreaEquations( ClonedDataForDrawing.DeviceConfiguration );
            }
            else
            {
                EquationsErrorMessage = null;
            }
        }

        /// <summary>
        /// ValuesChanged is an event handler for the edit controls for channel parameters.
        /// It refreshes the validation status and the embedded channel view.
        /// </summary>
        /// <param name="sender">Control which sent the event</param>
        /// <param name="e">Data supplied from control for validation</param>
        void ValuesChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            RefreshValues();
        }

        /// <summary>
        /// Does the initial position for the instrument fall inside of the channel.
        /// Positions that cannot be checked yet are treated as inside.
        /// </summary>
        /// <returns>True if instrument is inside of the channel</returns>
        private bool CheckInstrumentInsideRegularShapedChannel()
        {
            // For Fully Immersed, instrument height doesn't matter.
            if (ChannelType == ChannelType.None)
            {
                // The position check treats values that cannot be judged yet as inside. The
                // instrument-outside message then appears only once the field's own error is gone.
                return true;
            }
            // Don't bother checking instrument dimensions until the stage values are validated
            if (!InstrumentY.IsValidStandalone || !InstrumentZ.IsValidStandalone)
            {
                return true;
            }

            switch (ChannelType)
            {
                case ChannelType.TrapezoidClosed:
                case ChannelType.TrapezoidOpen:
                    if (!ChannelDepth.IsValidStandalone || !ChannelTopWidth.IsValidStandalone || !ChannelBottomWidth.IsValidStandalone)
                    {
                        return true;
                    }
                    break;
                case ChannelType.RoundPipe:
                    if (!ChannelPipeDiameter.IsValidStandalone)
                    {
                        return true;
                    }
                    break;
                case ChannelType.EllipsePipe:
                    if (!ChannelPipeWidth.IsValidStandalone || !ChannelPipeHeight.IsValidStandalone)
                    {
                        return true;
                    }
                    break;
            }

            // Irregular, CustomIrregular and Compound reach the helper without the standalone
            // checks above.
            return DeviceConfigurationHelper.CheckInstrumentInsideRegularShapedChannel(ClonedDataForDrawing.DeviceConfiguration);
        }

        /// <summary>
        /// Sets whole screen validation for the linked control.
        /// </summary>
        /// <returns>True if all controls identified as having values that need inter-dependent validations are valid by themselves.</returns>
        public bool CheckIsValid()
        {
            // The velocity view never blocks saving from this editor.
            if (IsVelocityView)
                return true;

            switch (ChannelType)
            {
                case ChannelType.TrapezoidOpen:
                case ChannelType.TrapezoidClosed:
                    if (!(InstrumentY.IsValid && InstrumentZ.IsValid && ChannelDepth.IsValid && ChannelTopWidth.IsValid && ChannelBottomWidth.IsValid)) return false;
                    goto default;

                case ChannelType.RoundPipe:
                    if (!(InstrumentY.IsValid && InstrumentZ.IsValid && ChannelPipeDiameter.IsValid)) return false;
                    goto default;

                case ChannelType.EllipsePipe:
                    if (!(InstrumentY.IsValid && InstrumentZ.IsValid && ChannelPipeHeight.IsValid && ChannelPipeWidth.IsValid)) return false;
                    goto default;

                case ChannelType.Irregular:
                case ChannelType.IrregularPipe:
                    if (!(InstrumentY.IsValid && InstrumentZ.IsValid && PointsErrorMessage == null)) return false;
                    goto default;

                case ChannelType.Equation:
                    if (!(InstrumentZ.IsValid && EquationsErrorMessage == null)) return false;
                    goto default;

                case ChannelType.None:
                    goto default;

                default:
                    // Every channel type above comes here once its own fields are valid, so the
                    // flow checks below apply to all of them.
                    if (MeanVelocityEquationType == MeanVelocityEquationType.Index)
                    {
                        if (!MeanVelocityEquationOffset.IsValid)
                        {
                            return false;
                        }
                        if (!MeanVelocityEquationCoefficient.IsValid)
                        {
                            return false;
                        }
                        if (!MeanVelocityEquationStageCoefficient.IsValid)
                        {
                            return false;
                        }
                    }
                    if (FlowInitializeVolume == FlowInitializeVolume.Initialize)
                    {
                        if (!InitialVolumeValue.IsValid)
                        {
                            return false;
                        }
                    }

                    if (UseFlowThreshold)
                    {
                        if (!FlowThreshold.IsValid)
                        {
                            return false;
                        }
                    }

                    if (UseVelocityThreshold)
                    {
                        if (!VelocityThreshold.IsValid)
                        {
                            return false;
                        }
                    }

                    if (UseStageThreshold)
                    {
                        if (!StageThreshold.IsValid)
                        {
                            return false;
                        }
                    }

                    //is the channel type fully immersed and the MeanVelocityEquation set to avg all?
                    var deviceConfiguration = SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration;
                    // This compares the snapshot's saved channel type, not the edited ChannelType.
                    if (deviceConfiguration.ChannelShapeConfiguration.ChannelType == ChannelType.None &&
                        MeanVelocityEquationType == MeanVelocityEquationType.Theoretical)
                    {
                        return false;
                    }

                    //IsSkewBeamsDisabled is true and the MeanVelocityEquation is set to avg all?
                    if (deviceConfiguration.DisableSkewBeams && MeanVelocityEquationType == MeanVelocityEquationType.Theoretical)
                    {
                        return false;
                    }

                    //IsSkewBeamsDisabled is true and the MeanVelocityEquationType is set to actual calc 
                    //using skewed beams or using 3 beams only.
                    if (deviceConfiguration.DisableSkewBeams && MeanVelocityEquationType == MeanVelocityEquationType.Index)
                    {
                        // Under type Two with skew beams disabled, these index types are rejected.
                        if ((IndexVelocityType == IndexVelocityType.AllVx) || (IndexVelocityType == IndexVelocityType.Beam3) || (IndexVelocityType == IndexVelocityType.Beam4) || (IndexVelocityType == IndexVelocityType.VxBeam3) || (IndexVelocityType == IndexVelocityType.VxBeam4))
                        {
                            return false;
                        }
                    }
                    return true;
            }
        }

        /// <summary>
        /// Check if the channel points are valid by themselves
        /// </summary>
        /// <returns></returns>
        private bool CheckChannelPointsValidStandalone()
        {
            try
            {
                // Z2 is required only for CustomIrregular. Plain Irregular points are checked on Y
                // and Z alone. An empty collection counts as valid here, and its size is judged by
                // CheckChannelPointsValidGlobally.
                return ChannelCustomShape.All(p => 
                    p.Y.IsValid && p.Z.IsValid && (ChannelType != ChannelType.IrregularPipe || p.Z2.IsValid));
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Check if channel points are valid with respect to other parameters
        /// </summary>
        /// <returns></returns>
        private string CheckChannelPointsValidGlobally()
        {
            var message = DeviceConfigurationHelper.CheckIrregularChannelSize(ClonedDataForDrawing.DeviceConfiguration);
            if (message != null)
                return message;

            // Point geometry and instrument placement are checked only once Y and Z parse. The
            // size check above runs regardless.
            if (!InstrumentY.IsValidStandalone || !InstrumentZ.IsValidStandalone) 
                return null;

            double maxDepth;
            message = DeviceConfigurationHelper.CheckIrregularChannelPoints(ClonedDataForDrawing.DeviceConfiguration, out maxDepth);
            if (message != null)
            {
                // The helper's message is a format string whose placeholder takes the maximum
                // depth, in depth display units with three decimals. For example, 2.5 becomes
                // "2.500".
                message = string.Format(message, PresentationConstants.DisplayUnits.DepthUnits.ConvertFromBaseUnit(maxDepth).ToString("F3"));
                return message;
            }

            if (DeviceConfigurationHelper.CheckInstrumentInsideIrregularShapedChannel(ClonedDataForDrawing.DeviceConfiguration))
                return null;

            // Warn instrument outside limits
            InstrumentY.SetGlobalErrorMessage(Lang.ValidationError_Instrumentnotinsidechannel);
            // This overrides the message RefreshValues just set on the instrument fields, with the
            // irregular-channel result.
            InstrumentZ.SetGlobalErrorMessage(Lang.ValidationError_Instrumentnotinsidechannel);

            // Warn if cells beyond limits too
            if (IsVelocityCellConfigurable && IqVelocityCells == IqVelocityCells.Manual)
            {
                // The cell range is checked only after the instrument is found outside the
                // channel. In that case the cell message replaces the instrument message as the
                // returned points error. The instrument fields still show their own message.
                double blankDist, blankDistSkew;
                // Cell reach is the blanking distance plus the number of cells times the cell
                // size, computed in display units and compared in base units. For example, 0.2 +
                // 20 × 0.25 = 5.2 passes because the test is strictly greater, while 21 cells
                // gives 5.45 and fails.
                blankDist = BlankingDistance.Value + NumberOfCells.Value * CellSize.Value;
                blankDistSkew = BlankingDistanceSkew.Value + NumberOfCellsSkew.Value * CellSizeSkew.Value;
                bool error = false;
                if (PresentationConstants.LengthUnit.ConvertToBaseUnit(blankDist) > 5.2)
                {
                    error = true;
                    BlankingDistance.SetGlobalErrorMessage(Lang.ValidationError_VelocityCellsBeyondRange);
                    NumberOfCells.SetGlobalErrorMessage(Lang.ValidationError_VelocityCellsBeyondRange);
                    CellSize.SetGlobalErrorMessage(Lang.ValidationError_VelocityCellsBeyondRange);
                }
                if (PresentationConstants.LengthUnit.ConvertToBaseUnit(blankDistSkew) > 5.2)
                {
                    error = true;
                    BlankingDistanceSkew.SetGlobalErrorMessage(Lang.ValidationError_VelocityCellsBeyondRange);
                    NumberOfCellsSkew.SetGlobalErrorMessage(Lang.ValidationError_VelocityCellsBeyondRange);
                    CellSizeSkew.SetGlobalErrorMessage(Lang.ValidationError_VelocityCellsBeyondRange);
                }
                if (error)
                    return Lang.ValidationError_VelocityCellsBeyondRange;
            }

            return Lang.ValidationError_Instrumentnotinsidechannel;
        }

        /// <summary>
        /// Check the mean velocity model with additional coefficients for validity
        /// and present the error messages on the appropriate controls
        /// </summary>
        /// <param name="sender">not used</param>
        /// <param name="e">not used</param>
        private void CheckMeanVelocityEquation(object sender, ValidatedValueChangedEventArgs e)
        {
            //requires all three to be nonzero
            string errorMessage = (MeanVelocityEquationType != MeanVelocityEquationType.Index
                || !MeanVelocityEquationCoefficient.IsValidStandalone
                || !MeanVelocityEquationStageCoefficient.IsValidStandalone
                || MeanVelocityEquationCoefficient.Value != 0
                || MeanVelocityEquationStageCoefficient.Value != 0) ? null : Lang.ValidationError_nonzeroequationparametersrequired;

            // The message is set only when the type is Two, both coefficients parse and both are
            // zero. One nonzero coefficient clears it, and both fields get the same message.
            MeanVelocityEquationCoefficient.SetGlobalErrorMessage(errorMessage);
            MeanVelocityEquationStageCoefficient.SetGlobalErrorMessage(errorMessage);
        }
        #endregion
    }
}
