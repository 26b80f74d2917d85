/*
 * Holds the editable flow settings copied from a device configuration snapshot and checks them
 * before they are accepted. The constructor reads every value once from the snapshot, converting
 * unit-bearing numbers from base units into display units, and wraps numeric inputs in validated
 * fields. The enum and bool properties raise change notifications only when a value actually
 * changes. The two option-list properties build their lists from flags fixed in the constructor,
 * so those lists never change for a given instance. The mean-velocity type setters and the
 * coefficient change events all run one cross-field rule. CheckIsValid validates only the inputs
 * that the current settings make relevant.
 */
using System.Collections.Generic;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    public class FlowSettingsEditorModel : ControlModelBase
    {
        private MeanVelocityEquationType _meanVelocityEquationType;
        private MeanVelocityEquationTypeIqStd _meanVelocityEquationTypeIqStd;
        private IndexVelocityType _indexVelocityType;
        private FlowInitializeVolume _flowInitializeVolume;
        private bool _useFlowThreshold;
        private bool _useVelocityThreshold;
        private bool _useStageThreshold;
        private bool _useReverseFlow;
        private bool _useVelocityFilter;
        private bool _useFlowResetSample;
        
        /// <summary>
        /// Fixed in the constructor; when true, the option lists also include the beam-only
        /// equation types and the observation index types.
        /// </summary>
        private bool _useAllVelocityTypes;
        /// <summary>
        /// True only when the instrument version is at least 2222 and the configuration disables
        /// skew beams; it removes Theoretical and every skew-beam index type from the option lists.
        /// </summary>
        private bool _skewBeamsAreDisabled;
        /// <summary>
        /// True when either the Elite or the Pipe option is off; it hides Index from the equation
        /// list and is the flag for the reduced (IqStd) equation choice.
        /// </summary>
        private bool _isIqStd;

        /// <summary>
        /// Field initialisation order matters: the validated wrappers must exist before the change
        /// handlers are attached, and both before their values are loaded.
        /// </summary>
        public FlowSettingsEditorModel(ISystemConfigurationEditorViewModel systemConfigurationEditorViewModel)
            : base(systemConfigurationEditorViewModel.Resolver)
        {
            SystemConfigurationEditorViewModel = systemConfigurationEditorViewModel;
            AppContext = Resolver.Resolve<AppContextModel>();

            var deviceConfiguration = SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration;

            MeanVelocityEquationOffset = new ValidatedDouble("F3", true);
            MeanVelocityEquationCoefficient = new ValidatedDouble("F3", true);
            MeanVelocityEquationStageCoefficient = new ValidatedDouble("F3", true);
            InitialVolumeValue = new ValidatedDouble(UiUtilities.GetDisplayStringFormat(PresentationConstants.VolumeUnit), true);
            FlowThreshold = new ValidatedDouble(UiUtilities.GetDisplayStringFormat(PresentationConstants.FlowUnit), true);
            VelocityThreshold = new ValidatedDouble(UiUtilities.GetDisplayStringFormat(PresentationConstants.VelocityUnit), true);
            StageThreshold = new ValidatedDouble(UiUtilities.GetDisplayStringFormat(PresentationConstants.LengthUnit), true);
            ResetFlowSample = new ValidatedInt32(1, 2147483646);

            // The offset is not subscribed, so editing it never re-runs the zero-coefficient rule.
            MeanVelocityEquationCoefficient.ValueChanged += CheckMeanVelocityEquation;
            MeanVelocityEquationStageCoefficient.ValueChanged += CheckMeanVelocityEquation;

            // Shown with the Elite option or in service mode, whatever the instrument version.
            IsMeanVelocityGroupBoxVisible = deviceConfiguration.IsEliteOptionEnabled || AppContext.IsServiceModeEnabled;

            // The reduced type is seeded only for Theoretical and TheoreticalNoSkew; for any other
            // stored type that field keeps its default enum value.
            _meanVelocityEquationType = deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationType;
            if (_meanVelocityEquationType == MeanVelocityEquationType.Theoretical)
                _meanVelocityEquationTypeIqStd = MeanVelocityEquationTypeIqStd.Theoretical;
            if (_meanVelocityEquationType == MeanVelocityEquationType.TheoreticalNoSkew)
                _meanVelocityEquationTypeIqStd = MeanVelocityEquationTypeIqStd.Theoretical_No_Skew;

            // The offset is converted as a velocity, but the two coefficients are loaded unchanged
            // because they carry no unit.
            MeanVelocityEquationOffset.Value = PresentationConstants.VelocityUnit.ConvertFromBaseUnit(deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationOffset);
            MeanVelocityEquationCoefficient.Value = deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationCoefficient;
            MeanVelocityEquationStageCoefficient.Value = deviceConfiguration.FlowSettingsConfiguration.MeanVelocityEquationStageCoefficient;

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

            _useFlowResetSample = deviceConfiguration.FlowSettingsConfiguration.UseFlowResetSample;
            ResetFlowSample.Value = deviceConfiguration.FlowSettingsConfiguration.FlowResetSample;
            // Versions 193 and above, and version 0, show the reset-sample input; CheckIsValid
            // skips that input whenever it is hidden.
            if (deviceConfiguration.InstrumentVersion >= 193 || deviceConfiguration.InstrumentVersion == 0)
                ShowFlowResetSample = true;
            else ShowFlowResetSample = false;

            // A snapshot that is being recalculated gets the full type lists even on an older
            // instrument version.
            _useAllVelocityTypes = deviceConfiguration.InstrumentVersion >= 2201 || SystemConfigurationEditorViewModel.DeviceInfoSnapshot.IsRecalculating;
            _skewBeamsAreDisabled = deviceConfiguration.InstrumentVersion >= 2222 && SystemConfigurationEditorViewModel.DeviceInfoSnapshot.DeviceConfiguration.DisableSkewBeams;
            _isIqStd = !deviceConfiguration.IsEliteOptionEnabled || !deviceConfiguration.IsPipeOptionEnabled;
        }

        public ISystemConfigurationEditorViewModel SystemConfigurationEditorViewModel { get; private set; }

        public AppContextModel AppContext { get; private set; }

        public bool IsMeanVelocityGroupBoxVisible { get; private set; }

        public bool ShowFlowResetSample { get; private set; }

        /// <summary>
        /// Changing the type re-runs the coefficient rule, because that rule only applies while the
        /// type is Index.
        /// </summary>
        public MeanVelocityEquationType MeanVelocityEquationType
        {
            get { return _meanVelocityEquationType; }
            set
            {
                if (_meanVelocityEquationType == value) return;
                _meanVelocityEquationType = value;
                NotifyPropertyChanged("MeanVelocityEquationType");
                CheckMeanVelocityEquation(null, null);
            }
        }

        /// <summary>
        /// Example: with all types allowed, skew beams enabled and both the Elite and Pipe options
        /// on, this yields Theoretical, Index, TheoreticalNoSkew, Beam1Only and Beam2Only; an older
        /// version with skew beams disabled and the reduced choice yields only TheoreticalNoSkew.
        /// </summary>
        public List<MeanVelocityEquationType> MeanVelocityEquationTypesVersionSpecific
        {
            get
            {
                var list = new List<MeanVelocityEquationType>();
                if (_useAllVelocityTypes)
                {
                    if (!_skewBeamsAreDisabled) list.Add(MeanVelocityEquationType.Theoretical);
                    if (!_isIqStd) list.Add(MeanVelocityEquationType.Index);
                    list.Add(MeanVelocityEquationType.TheoreticalNoSkew);
                    list.Add(MeanVelocityEquationType.TheoreticalBeam1Only);
                    list.Add(MeanVelocityEquationType.TheoreticalBeam2Only);
                }
                else
                {
                    if (!_skewBeamsAreDisabled) list.Add(MeanVelocityEquationType.Theoretical);
                    if (!_isIqStd) list.Add(MeanVelocityEquationType.Index);
                    list.Add(MeanVelocityEquationType.TheoreticalNoSkew);
                }
                return list;
            }
        }

        /// <summary>
        /// The order of the list is the display order. Example: with all types allowed and skew
        /// beams enabled the list has eleven entries; with skew beams disabled it drops to VxMain,
        /// VzMain, Beam1 and Beam2, in either branch.
        /// </summary>
        public List<IndexVelocityType> IndexVelocityTypesVersionSpecific
        {
            get
            {
                var list = new List<IndexVelocityType>();
                if (_useAllVelocityTypes)
                {
                    list.Add(IndexVelocityType.VxMain);
                    list.Add(IndexVelocityType.VzMain);
                    if (!_skewBeamsAreDisabled)
                    {
                        list.Add(IndexVelocityType.VxBeam3);
                        list.Add(IndexVelocityType.VxBeam4);
                        list.Add(IndexVelocityType.AllVx);
                    }
                    list.Add(IndexVelocityType.Beam1);
                    list.Add(IndexVelocityType.Beam2);
                    // The two observation types are added only in the all-types branch; otherwise
                    // both branches match.
                    if (!_skewBeamsAreDisabled)
                    {
                        list.Add(IndexVelocityType.Beam3);
                        list.Add(IndexVelocityType.Beam4);
                        list.Add(IndexVelocityType.VxObs1);
                        list.Add(IndexVelocityType.VxObs2);
                    }
                }
                else
                {
                    list.Add(IndexVelocityType.VxMain);
                    list.Add(IndexVelocityType.VzMain);
                    if (!_skewBeamsAreDisabled)
                    {
                        list.Add(IndexVelocityType.VxBeam3);
                        list.Add(IndexVelocityType.VxBeam4);
                        list.Add(IndexVelocityType.AllVx);
                    }
                    list.Add(IndexVelocityType.Beam1);
                    list.Add(IndexVelocityType.Beam2);
                    if (!_skewBeamsAreDisabled)
                    {
                        list.Add(IndexVelocityType.Beam3);
                        list.Add(IndexVelocityType.Beam4);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Setting the reduced type writes the backing field of the full type directly, so the
        /// full-type setter's early return and the rule check are bypassed; both notifications and
        /// the check are therefore raised here by hand.
        /// </summary>
        public MeanVelocityEquationTypeIqStd MeanVelocityEquationTypeIqStd
        {
            get { return _meanVelocityEquationTypeIqStd; }
            set
            {
                if (_meanVelocityEquationTypeIqStd == value) return;
                _meanVelocityEquationTypeIqStd = value;

                if (_meanVelocityEquationTypeIqStd == MeanVelocityEquationTypeIqStd.Theoretical)
                    _meanVelocityEquationType = MeanVelocityEquationType.Theoretical;
                if (_meanVelocityEquationTypeIqStd == MeanVelocityEquationTypeIqStd.Theoretical_No_Skew)
                    _meanVelocityEquationType = MeanVelocityEquationType.TheoreticalNoSkew;

                NotifyPropertyChanged("MeanVelocityEquationType");
                NotifyPropertyChanged("MeanVelocityEquationTypeIqStd");
                CheckMeanVelocityEquation(null, null);
            }
        }

        public ValidatedDouble MeanVelocityEquationOffset { get; private set; }

        public ValidatedDouble MeanVelocityEquationCoefficient { get; private set; }

        public ValidatedDouble MeanVelocityEquationStageCoefficient { get; private set; }

        public IndexVelocityType IndexVelocityType
        {
            get { return _indexVelocityType; }
            set
            {
                if (_indexVelocityType == value) return;
                _indexVelocityType = value;
                NotifyPropertyChanged("IndexVelocityType");
            }
        }

        public FlowInitializeVolume FlowInitializeVolume
        {
            get { return _flowInitializeVolume; }
            set
            {
                if (_flowInitializeVolume == value) return;
                _flowInitializeVolume = value;
                NotifyPropertyChanged("FlowInitializeVolume");
            }
        }

        public ValidatedDouble InitialVolumeValue { get; private set; }

        public bool UseFlowThreshold
        {
            get { return _useFlowThreshold; }
            set
            {
                if (_useFlowThreshold == value) return;
                _useFlowThreshold = value;
                NotifyPropertyChanged("UseFlowThreshold");
            }
        }

        public ValidatedDouble FlowThreshold { get; private set; }

        public bool UseVelocityThreshold
        {
            get { return _useVelocityThreshold; }
            set
            {
                if (_useVelocityThreshold == value) return;
                _useVelocityThreshold = value;
                NotifyPropertyChanged("UseVelocityThreshold");
            }
        }

        public ValidatedDouble VelocityThreshold { get; private set; }

        public bool UseStageThreshold
        {
            get { return _useStageThreshold; }
            set
            {
                if (_useStageThreshold == value) return;
                _useStageThreshold = value;
                NotifyPropertyChanged("UseStageThreshold");
            }
        }

        public ValidatedDouble StageThreshold { get; private set; }

        public bool UseReverseFlow
        {
            get { return _useReverseFlow; }
            set
            {
                if (_useReverseFlow == value) return;
                _useReverseFlow = value;
                NotifyPropertyChanged("UseReverseFlow");
            }
        }

        public bool UseVelocityFilter
        {
            get { return _useVelocityFilter; }
            set
            {
                if (_useVelocityFilter == value) return;
                _useVelocityFilter = value;
                NotifyPropertyChanged("UseVelocityFilter");
            }
        }

        public ValidatedInt32 ResetFlowSample { get; private set; }

        public bool UseResetFlowSample
        {
            get { return _useFlowResetSample; }
            set
            {
                if (_useFlowResetSample == value) return;
                _useFlowResetSample = value;
                NotifyPropertyChanged("UseResetFlowSample");
            }
        }

        /// <summary>
        /// Called with null arguments from the type setters; neither argument is read.
        /// </summary>
        private void CheckMeanVelocityEquation(object sender, ValidatedValueChangedEventArgs e)
        {
            // The error is set only when the type is Index, both coefficients are individually
            // valid and both are zero. Example: Index with 0 and 0 sets the message on both
            // fields; changing either to 0.5 gives null, which clears it from both.
            string errorMessage = MeanVelocityEquationType != MeanVelocityEquationType.Index ||
                !MeanVelocityEquationCoefficient.IsValidStandalone || !MeanVelocityEquationStageCoefficient.IsValidStandalone || MeanVelocityEquationCoefficient.Value != 0 || MeanVelocityEquationStageCoefficient.Value != 0 ?
                null : Lang.ValidationError_nonzeroequationparametersrequired;
            MeanVelocityEquationCoefficient.SetGlobalErrorMessage(errorMessage);
            MeanVelocityEquationStageCoefficient.SetGlobalErrorMessage(errorMessage);
        }

        /// <summary>
        /// Each numeric input counts only while its setting uses it; for example, an invalid flow
        /// threshold is ignored while UseFlowThreshold is false.
        /// </summary>
        public bool CheckIsValid()
        {
            // The equation values are checked only for Index, so a bad coefficient under
            // Theoretical does not block saving.
            if (MeanVelocityEquationType == MeanVelocityEquationType.Index && (!MeanVelocityEquationOffset.IsValid ||
                !MeanVelocityEquationCoefficient.IsValid || !MeanVelocityEquationStageCoefficient.IsValid))
                return false;
            // The initial volume value is checked only in Initialize mode.
            if (FlowInitializeVolume == FlowInitializeVolume.Initialize && !InitialVolumeValue.IsValid)
                return false;
            if (UseFlowThreshold && !FlowThreshold.IsValid)
                return false;
            if (UseVelocityThreshold && !VelocityThreshold.IsValid)
                return false;
            if (UseStageThreshold && !StageThreshold.IsValid)
                return false;
            // Requires the input to be shown as well as enabled, so older instruments never fail
            // on a reset value they cannot use.
            if (ShowFlowResetSample && UseResetFlowSample && !ResetFlowSample.IsValid)
                return false;
            return true;
        }
    }
}
