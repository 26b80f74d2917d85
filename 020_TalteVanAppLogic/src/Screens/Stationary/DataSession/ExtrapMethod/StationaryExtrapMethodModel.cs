/*
 * Builds the view-model for one station's velocity-extrapolation page. It takes the station picked
 * by the session's selected sample index and computes extrapolation data from it. It then gets a
 * fit selection and the mean-velocity sensitivity for six fixed top/bottom method rows, plus a
 * manual row, and fills a cell-depth table, a sensitivity table and a five-layer chart. The
 * constructor runs that pipeline once, in this order: CalculateExtrapData, GetSelectFit,
 * CalculateExtrapMeanVelocitySensitivity, then the table and chart builders. It stops at the first
 * step that leaves a null result. Selection-field changes rerun the fit and sensitivity steps only
 * after _updateOnPropertyChanged is set, while checkbox changes redraw one chart layer.
 */
using TalteVan.Framework.Calculations.ExtrapMethod;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Units;

namespace TalteVan.AppLogic.Screens.Stationary.DataSession.ExtrapMethod
{
    /// <summary>
    /// Handles the display, calculations, and events for the stationary velocity distribution page.
    /// </summary>
    public class StationaryExtrapMethodModel : ModelBase
    {
        
        /// <summary>
        /// Kept for UpdateStationBasedOnModifiedExtrapolation, which looks up the selected sample
        /// again and hands the modified station back to this session.
        /// </summary>
        private readonly StationaryDataSessionModel _stationaryDataSession;
        /// <summary>
        /// Captured once in the constructor and never reassigned, so every calculation in this
        /// model works on that one station.
        /// </summary>
        private readonly StationModel _selectedStationModel;
        /// <summary>
        /// Result of CalculateExtrapData; while it is null, every recalculation and chart method
        /// returns without doing anything.
        /// </summary>
        private StationaryExtrapData? _stationaryExtrapData;
        /// <summary>
        /// Created in CalculateExtrapData before _stationaryExtrapData is assigned, which
        /// GetSelectFit relies on when it dereferences it with the null-forgiving operator.
        /// </summary>
        private StationaryExtrapMethod? _extrapMethod;
        /// <summary>
        /// Latest fit selection; it supplies the fit line, the optimized exponents PpExponent and
        /// NsExponent, and the manual method choice.
        /// </summary>
        private SelectFit? _selectFit;
        private ExtrapMeanVelocitySensitivity? _extrapMeanVelocitySensitivity;
        private bool _isEnableControls;
        /// <summary>
        /// Stays false during construction and while ExtrapMeanVelocitySensitivityChanged sets
        /// several fields, so the selection handlers don't recalculate for every single assignment;
        /// the constructor sets it only when every pipeline step produced a result.
        /// </summary>
        private bool _updateOnPropertyChanged;

        #region TreeView Fields
        /// <summary>
        /// Starts at Automatic; in that mode GetSelectFit writes the automatically chosen top
        /// method, bottom method and exponent back into the three fields below.
        /// </summary>
        public EnumSelectionField<FitMethod> FitMethodType { get; } = new EnumSelectionField<FitMethod>(Lang.ExtrapMethod_Fit);

        /// <summary>
        /// The top and bottom handlers keep the pair consistent: a PowerFit top goes only with a
        /// PowerFit bottom, and Constant or ThreePointSlope go with NoSlip.
        /// </summary>
        public EnumSelectionField<ExtrapolationMethod> TopExtrapolationMethodType { get; } =
            new EnumSelectionField<ExtrapolationMethod>(Lang.ExtrapMethod_Top,
                new List<ExtrapolationMethod>
                {
                    ExtrapolationMethod.PowerFit,
                    ExtrapolationMethod.Constant,
                    ExtrapolationMethod.ThreePointSlope
                });

        /// <summary>
        /// Only two bottom methods are offered, so any top other than PowerFit is always paired
        /// with NoSlip.
        /// </summary>
        public EnumSelectionField<ExtrapolationMethod> BottomExtrapolationMethodType { get; } =
            new EnumSelectionField<ExtrapolationMethod>(Lang.ExtrapMethod_Bottom,
                new List<ExtrapolationMethod>
                {
                    ExtrapolationMethod.PowerFit,
                    ExtrapolationMethod.NoSlip
                });

        /// <summary>
        /// No change handler is attached to this field; ExponentValueChanged is the public entry
        /// point for recalculating after an edit, and GetSelectFit parses its Text.
        /// </summary>
        public DoubleTextField Exponent { get; } =
            new DoubleTextField(Lang.ExtrapMethod_Exponent, "F4", true, 0.0, 100.0);

        /// <summary>
        /// Each of these five checkboxes shows or hides one chart layer; the constructor sets their
        /// starting values, with only the data-as-profiles box off.
        /// </summary>
        public BoolSelectionField MeanProfileCheckBox { get; } =
            new BoolSelectionField(Lang.ExtrapMethod_MeanProfile, Lang.Common_Yes, Lang.Common_No, false);

        public BoolSelectionField FitCheckBox { get; } =
            new BoolSelectionField(Lang.ExtrapMethod_Fit, Lang.Common_Yes, Lang.Common_No, false);

        public BoolSelectionField DataAsPointsCheckBox { get; } =
            new BoolSelectionField(Lang.ExtrapMethod_DataAsPoints, Lang.Common_Yes, Lang.Common_No, false);

        public BoolSelectionField DataAsProfilesCheckBox { get; } =
            new BoolSelectionField(Lang.ExtrapMethod_DataAsProfiles, Lang.Common_Yes, Lang.Common_No, false);

        public BoolSelectionField SurfaceCellsCheckBox { get; } =
            new BoolSelectionField(Lang.ExtrapMethod_SurfaceCells, Lang.Common_Yes, Lang.Common_No, false);
        #endregion

        #region Properties
        /// <summary>
        /// One row per averaged cell depth with its count of valid velocity cells; only the
        /// constructor fills it, since the fit choice doesn't change these values.
        /// </summary>
        public ObservableCollection<StationaryExtrapMethodCellDepthDataModel> DataPoints { get; }

        /// <summary>
        /// Rows in a fixed order, six method rows and then a manual row only when the fit is
        /// Manual; ExtrapMeanVelocitySensitivityChanged indexes this list by the user's selected
        /// row.
        /// </summary>
        public ObservableCollection<StationaryExtrapMethodMeanVelocitySensitivityModel>
            ExtrapMeanVelocitySensitivityMethods { get; }

        /// <summary>
        /// Assigned only by UpdateChart; if the constructor returns early it stays null, which is
        /// why each chart method checks it.
        /// </summary>
        public ChartModel Chart { get; private set; } = null!;

        /// <summary>
        /// Set once in the constructor to the station-number label followed by the station's
        /// number.
        /// </summary>
        public string ExtrapFitMethodType { get; } = "";

        /// <summary>
        /// True only while FitMethodType is Manual; the constructor and FitMethodChanged keep it in
        /// step with that field.
        /// </summary>
        public bool IsEnableControls
        {
            get => _isEnableControls;
            set => SetProperty(ref _isEnableControls, value);
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor which sets initial values and sets up event handlers for input fields.
        /// </summary>
        public StationaryExtrapMethodModel(StationaryDataSessionModel stationaryDataSession)
        {
            // Created first so both collections exist even when the constructor returns early
            // below.
            DataPoints = new ObservableCollection<StationaryExtrapMethodCellDepthDataModel>();
            ExtrapMeanVelocitySensitivityMethods = new ObservableCollection<StationaryExtrapMethodMeanVelocitySensitivityModel>();

            // The session's selected sample index is used directly as the index into its Stations
            // list.
            int selectedStationIndex = stationaryDataSession.DisplayHelperAdcpMeasurement.SelectedSampleIndex;
            _selectedStationModel = stationaryDataSession.Stations[selectedStationIndex];

            // Tagline azimuth
            double taglineAzimuth = stationaryDataSession.StationarySetup.SystemConfiguration.TaglineAzimuth;

            // For station 3 the header becomes the station-number label followed by " 3".
            int stationNumber = _selectedStationModel.Station.StationNumber;
            ExtrapFitMethodType = Lang.Common_StationNumber + " " + stationNumber;

            // Each default is assigned before its handler is attached, so setting defaults doesn't
            // run any handler.
            FitMethodType.SelectedNativeValue = FitMethod.Automatic;
            FitMethodType.PropertyChanged += (_, args) =>
            {
                // Reacts only to a null property name or to SelectedNativeValue, so other
                // notifications from the field don't trigger a recalculation.
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(FitMethodType.SelectedNativeValue)))
                {
                    FitMethodChanged();
                }
            };

            TopExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.PowerFit;
            TopExtrapolationMethodType.PropertyChanged += (_, args) =>
            {
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(TopExtrapolationMethodType.SelectedNativeValue)))
                {
                    TopExtrapolationMethodChanged();
                }
            };

            BottomExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.PowerFit;
            BottomExtrapolationMethodType.PropertyChanged += (_, args) =>
            {
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(BottomExtrapolationMethodType.SelectedNativeValue)))
                {
                    BottomExtrapolationMethodChanged();
                }
            };

            // Starting exponent; with the Automatic fit, GetSelectFit replaces it with the fit's
            // own exponent.
            Exponent.SetNativeValue(0.1667);

            MeanProfileCheckBox.SelectedNativeValue = true;
            FitCheckBox.SelectedNativeValue = true;
            DataAsPointsCheckBox.SelectedNativeValue = true;
            DataAsProfilesCheckBox.SelectedNativeValue = false;
            SurfaceCellsCheckBox.SelectedNativeValue = true;

            MeanProfileCheckBox.PropertyChanged += (_, args) =>
            {
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(MeanProfileCheckBox.SelectedNativeValue)))
                {
                    MeanProfileCheckBoxPropertyChanged();
                }
            };

            FitCheckBox.PropertyChanged += (_, args) =>
            {
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(FitCheckBox.SelectedNativeValue)))
                {
                    FitCheckBoxPropertyChanged();
                }
            };

            DataAsPointsCheckBox.PropertyChanged += (_, args) =>
            {
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(DataAsPointsCheckBox.SelectedNativeValue)))
                {
                    DataAsPointsCheckBoxPropertyChanged();
                }
            };

            DataAsProfilesCheckBox.PropertyChanged += (_, args) =>
            {
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(DataAsProfilesCheckBox.SelectedNativeValue)))
                {
                    DataAsProfilesCheckBoxPropertyChanged();
                }
            };

            SurfaceCellsCheckBox.PropertyChanged += (_, args) =>
            {
                if (GlobalUtilities.IsNullOrValue(args.PropertyName, nameof(SurfaceCellsCheckBox.SelectedNativeValue)))
                {
                    SurfaceCellsCheckBoxPropertyChanged();
                }
            };

            // False at this point, because the fit method was just set to Automatic.
            IsEnableControls = FitMethodType.SelectedNativeValue == FitMethod.Manual;

            // Assigned before the early returns below, so this readonly field is always set after
            // construction.
            _stationaryDataSession = stationaryDataSession;
            // Each step needs the previous one's result, so the order here and the null checks
            // after each step must stay as they are.
            CalculateExtrapData(taglineAzimuth);

            if (_stationaryExtrapData == null)
            {
                return;
            }

            GetSelectFit();
            if (_selectFit == null)
            {
                return;
            }

            CalculateExtrapMeanVelocitySensitivity();
            if (_extrapMeanVelocitySensitivity == null)
            {
                return;
            }

            // UpdateChart creates Chart, so an early return above leaves the page with no chart
            // and with empty tables.
            UpdateDataTable();
            UpdateMeanVelocitySensitivityTable();
            UpdateChart();
            // Set last so user changes recalculate only after every field and table holds a
            // consistent state.
            _updateOnPropertyChanged = true;
        }
        #endregion

        /// <summary>
        /// Updates the calculations when the exponent textbox is changed.
        /// </summary>
        public void ExponentValueChanged()
        {
            // Not gated by _updateOnPropertyChanged, so it recalculates whenever it is called once
            // data exists; with an Automatic fit the exponent is overwritten again by
            // GetSelectFit.
            if (_stationaryExtrapData == null)
            {
                return;
            }

            GetSelectFit();
            if (_selectFit == null)
            {
                return;
            }

            CalculateExtrapMeanVelocitySensitivity();
            if (_extrapMeanVelocitySensitivity == null)
            {
                return;
            }

            // Only the sensitivity table and the fit line depend on the fit, so the other chart
            // layers and the data table are not rebuilt.
            UpdateMeanVelocitySensitivityTable();
            UpdateChartFitData();
        }

        /// <summary>
        /// Updates the chart when the user selects a different extrapolation method type.
        /// </summary>
        /// <param name="selectedIndex">The selected method type.</param>
        public void ExtrapMeanVelocitySensitivityChanged(int? selectedIndex)
        {
            // Null, -1 (no selection) and indexes past the end of the table are ignored.
            if (!selectedIndex.HasValue || selectedIndex == -1)
            {
                return;
            }

            if (selectedIndex >= ExtrapMeanVelocitySensitivityMethods.Count)
            {
                return;
            }

            // Without this, setting the top method before the bottom would run
            // TopExtrapolationMethodChanged with a mismatched pair (for example Constant over
            // PowerFit), which rewrites the bottom and recalculates midway.
            _updateOnPropertyChanged = false;
            StationaryExtrapMethodMeanVelocitySensitivityModel method = ExtrapMeanVelocitySensitivityMethods[(int)selectedIndex];

            // Manual stops GetSelectFit from replacing the copied row values with its automatic
            // choices.
            FitMethodType.SelectedNativeValue = FitMethod.Manual;
            TopExtrapolationMethodType.SelectedNativeValue = method.TopExtrapolationMethod;
            BottomExtrapolationMethodType.SelectedNativeValue = method.BottomExtrapolationMethod;
            Exponent.SetNativeValue(method.Exponent);

            if (_stationaryExtrapData == null)
            {
                return;
            }

            GetSelectFit();
            if (_selectFit == null)
            {
                return;
            }

            CalculateExtrapMeanVelocitySensitivity();
            if (_extrapMeanVelocitySensitivity == null)
            {
                return;
            }

            // When the returned fit reports Manual, the rebuilt table gains the manual row made
            // from these copied values.
            UpdateMeanVelocitySensitivityTable();
            UpdateChartFitData();

            _updateOnPropertyChanged = true;
        }

        /// <summary>
        /// Writes the given top and bottom fits into a copy of the selected station's extrapolation
        /// configuration, then a copy of the station, and passes that to the session's
        /// UpdateStation. It doesn't recalculate anything in this model.
        /// </summary>
        public void UpdateStationBasedOnModifiedExtrapolation(ExtrapolationFit? modifiedTopExtrapolation,
            ExtrapolationFit? modifiedBottomExtrapolation)
        {
            // Read from the session again on every call and taken from its Samples list, not from
            // the _selectedStationModel captured at construction.
            int selectedStationIndex = _stationaryDataSession.DisplayHelperAdcpMeasurement.SelectedSampleIndex;
            Framework.Data.Stationary.Station selectedStation =
                _stationaryDataSession.DisplayHelperAdcpMeasurement.Samples[selectedStationIndex].StationaryStation.Station;

            ExtrapolationConfiguration modifiedExtrapConfig = selectedStation.ExtrapolationConfiguration.CloneWithChanges(
                null, modifiedTopExtrapolation, modifiedBottomExtrapolation);

            Framework.Data.Stationary.Station modifiedStation = selectedStation.CloneWithChanges(
                extrapolationConfiguration: modifiedExtrapConfig);

            _stationaryDataSession.UpdateStation(selectedStationIndex, modifiedStation, false, false, false,
                false, false);
        }

        #region Private Methods
        /// <summary>
        /// Makes a new StationaryExtrapMethod each time and computes the extrapolation data from
        /// the station's helper and result data, using the tagline azimuth.
        /// </summary>
        private void CalculateExtrapData(double taglineAzimuth)
        {
            _extrapMethod = new StationaryExtrapMethod();
            _stationaryExtrapData = _extrapMethod.CalculateExtrapData(_selectedStationModel.CalculationsHelperData,
                _selectedStationModel.CalculationsResultsData, taglineAzimuth);
        }

        private void GetSelectFit()
        {
            // With no data or an empty exponent text, _selectFit keeps its previous value, and
            // callers carry on with that older fit.
            if (_stationaryExtrapData == null || GlobalUtilities.IsNullOrValue(Exponent.Text, ""))
            {
                return;
            }

            _selectFit = _extrapMethod!.GetSelectFit(
                _stationaryExtrapData,
                FitMethodType.SelectedNativeValue,
                TopExtrapolationMethodType.SelectedNativeValue,
                BottomExtrapolationMethodType.SelectedNativeValue,
                Convert.ToDouble(Exponent.Text));
            if (_selectFit == null)
            {
                return;
            }

            // Manual mode keeps the user's top, bottom and exponent choices as they are.
            if (FitMethodType.SelectedNativeValue == FitMethod.Manual)
            {
                return;
            }

            // These assignments raise the fields' change events, so the top and bottom handlers
            // may run their pairing checks and a nested recalculation before this method returns.
            TopExtrapolationMethodType.SelectedNativeValue = _selectFit.TopMethodAuto;
            BottomExtrapolationMethodType.SelectedNativeValue = _selectFit.BottomMethodAuto;
            Exponent.SetNativeValue(_selectFit.ExponentAuto);
        }

        /// <summary>
        /// Computes up to seven mean velocities: three fixed method pairs, each once with exponent
        /// 0.1667 and once with the fit's optimized exponent, plus the manual choice, and hands
        /// them to CalculateExtrapMeanVelocitySensitivity.
        /// </summary>
        private void CalculateExtrapMeanVelocitySensitivity()
        {
            if (_extrapMethod == null)
            {
                return;
            }

            if (_stationaryExtrapData == null)
            {
                return;
            }

            // PowerFit/PowerFit uses Full profile parts at both ends; the next call repeats it
            // with the fit's PpExponent.
            double noSlipMean = _extrapMethod.CalculateExtrapMeanVelocity(
                _selectedStationModel.CalculationsResultsData, _stationaryExtrapData,
                ExtrapolationMethod.PowerFit, ExtrapolationMethod.PowerFit,
                ProfilePartType.Full, ProfilePartType.Full, 0.1667);

            // _selectFit is dereferenced without a check; every caller has confirmed it is
            // non-null before calling this method.
            double optN = _extrapMethod.CalculateExtrapMeanVelocity(
                _selectedStationModel.CalculationsResultsData, _stationaryExtrapData,
                ExtrapolationMethod.PowerFit, ExtrapolationMethod.PowerFit,
                ProfilePartType.Full, ProfilePartType.Full, _selectFit!.PpExponent);

            // Constant/NoSlip uses NumberOfCells at the top and Fraction at the bottom; the
            // following call uses the fit's NsExponent.
            double noSlipConstantMean = _extrapMethod.CalculateExtrapMeanVelocity(
                _selectedStationModel.CalculationsResultsData, _stationaryExtrapData,
                ExtrapolationMethod.Constant, ExtrapolationMethod.NoSlip,
                ProfilePartType.NumberOfCells, ProfilePartType.Fraction, 0.1667);

            double optP = _extrapMethod.CalculateExtrapMeanVelocity(
                _selectedStationModel.CalculationsResultsData, _stationaryExtrapData,
                ExtrapolationMethod.Constant, ExtrapolationMethod.NoSlip,
                ProfilePartType.NumberOfCells, ProfilePartType.Fraction, _selectFit.NsExponent);

            // ThreePointSlope/NoSlip uses Full at the top and Fraction at the bottom, again with
            // 0.1667 and then NsExponent.
            double threePointSlopeNoSlipMean = _extrapMethod.CalculateExtrapMeanVelocity(
                _selectedStationModel.CalculationsResultsData, _stationaryExtrapData,
                ExtrapolationMethod.ThreePointSlope, ExtrapolationMethod.NoSlip,
                ProfilePartType.Full, ProfilePartType.Fraction, 0.1667);

            double optT = _extrapMethod.CalculateExtrapMeanVelocity(
                _selectedStationModel.CalculationsResultsData, _stationaryExtrapData,
                ExtrapolationMethod.ThreePointSlope, ExtrapolationMethod.NoSlip,
                ProfilePartType.Full, ProfilePartType.Fraction, _selectFit.NsExponent);

            // Left at 0.0 unless the fit is Manual; in that case the table also shows no manual
            // row.
            double optM = 0.0;
            if (_selectFit.FitMethod == FitMethod.Manual)
            {
                ExtrapolationMethod topMethod = _selectFit.SelectedFitData.TopMethod;
                ExtrapolationMethod botMethod = _selectFit.SelectedFitData.BottomMethod;
                double exponent = _selectFit.SelectedFitData.Exponent;
                // Part types follow the same rule as the fixed pairs: Constant top uses
                // NumberOfCells and NoSlip bottom uses Fraction, otherwise Full. ThreePointSlope
                // over NoSlip gives Full and Fraction, matching the fixed call above.
                ProfilePartType topPart = ProfilePartType.Full;
                if (topMethod == ExtrapolationMethod.Constant)
                {
                    topPart = ProfilePartType.NumberOfCells;
                }

                ProfilePartType botPart = ProfilePartType.Full;
                if (botMethod == ExtrapolationMethod.NoSlip)
                {
                    botPart = ProfilePartType.Fraction;
                }

                optM = _extrapMethod.CalculateExtrapMeanVelocity(_selectedStationModel.CalculationsResultsData,
                    _stationaryExtrapData, topMethod, botMethod, topPart, botPart, exponent);
            }

            // Replaces the previous sensitivity result; the table is rebuilt from it afterward.
            _extrapMeanVelocitySensitivity = _extrapMethod.CalculateExtrapMeanVelocitySensitivity(
                _selectFit, noSlipMean, optN, noSlipConstantMean, optP, threePointSlopeNoSlipMean, optT, optM);
        }

        private void UpdateDataTable()
        {
            if (_stationaryExtrapData == null)
            {
                return;
            }
            
            // Cleared first so a repeated call doesn't duplicate rows.
            DataPoints.Clear();
            // Both arrays are read at the same index, so NumberOfValidVelocityCells must be at
            // least as long as AveragedCellDepth.
            int length = _stationaryExtrapData.AveragedCellDepth.Length;
            for (int i = 0; i < length; i++)
            {
                DataPoints.Add(new StationaryExtrapMethodCellDepthDataModel(_stationaryExtrapData.AveragedCellDepth[i],
                    _stationaryExtrapData.NumberOfValidVelocityCells[i]));
            }
        }

        /// <summary>
        /// Rebuilds the sensitivity rows in a fixed order. ExtrapMeanVelocitySensitivityChanged
        /// copies the methods and exponent of the row at the selected index, so reordering rows
        /// changes what a selection applies.
        /// </summary>
        private void UpdateMeanVelocitySensitivityTable()
        {
            if (_selectFit == null)
            {
                return;
            }

            if (_extrapMeanVelocitySensitivity == null)
            {
                return;
            }

            ExtrapMeanVelocitySensitivityMethods.Clear();

            // Each row shows its exponent, the percent difference formatted with two decimals
            // (1.2345 becomes "1.23") and a flag that is true when it is the reference method
            // chosen by the sensitivity calculation.
            ExtrapMeanVelocitySensitivityMethods.Add(new StationaryExtrapMethodMeanVelocitySensitivityModel(
                ExtrapolationMethod.PowerFit, ExtrapolationMethod.PowerFit,
                Lang.Enum_ExtrapolationMethod_PowerFit, Lang.Enum_ExtrapolationMethod_PowerFit,
                0.1667, _extrapMeanVelocitySensitivity.MeanVelocityPowerPowerPercentDifference.ToString("F2"),
                _extrapMeanVelocitySensitivity.ReferenceMeanVelocitySensitivityMethod == ReferenceMeanVelocitySensitivityMethod.PowerPower));

            // The optimized rows show the fit's exponent: PpExponent here and NsExponent for both
            // NoSlip pairs.
            ExtrapMeanVelocitySensitivityMethods.Add(new StationaryExtrapMethodMeanVelocitySensitivityModel(
                ExtrapolationMethod.PowerFit, ExtrapolationMethod.PowerFit,
                Lang.Enum_ExtrapolationMethod_PowerFit, Lang.Enum_ExtrapolationMethod_PowerFit,
                _selectFit.PpExponent,
                _extrapMeanVelocitySensitivity.MeanVelocityPowerPowerOptimizePercentDifference.ToString("F2"),
                _extrapMeanVelocitySensitivity.ReferenceMeanVelocitySensitivityMethod == ReferenceMeanVelocitySensitivityMethod.PowerPowerOptimized));

            ExtrapMeanVelocitySensitivityMethods.Add(new StationaryExtrapMethodMeanVelocitySensitivityModel(
                ExtrapolationMethod.Constant, ExtrapolationMethod.NoSlip,
                Lang.Enum_ExtrapolationMethod_Constant, Lang.Enum_ExtrapolationMethod_NoSlip,
                0.1667, _extrapMeanVelocitySensitivity.MeanVelocityConstantNoSlipPercentDifference.ToString("F2"),
                _extrapMeanVelocitySensitivity.ReferenceMeanVelocitySensitivityMethod == ReferenceMeanVelocitySensitivityMethod.ConstantNoSlip));

            ExtrapMeanVelocitySensitivityMethods.Add(new StationaryExtrapMethodMeanVelocitySensitivityModel(
                ExtrapolationMethod.Constant, ExtrapolationMethod.NoSlip,
                Lang.Enum_ExtrapolationMethod_Constant, Lang.Enum_ExtrapolationMethod_NoSlip,
                _selectFit.NsExponent,
                _extrapMeanVelocitySensitivity.MeanVelocityConstantNoSlipOptimizePercentDifference.ToString("F2"),
                _extrapMeanVelocitySensitivity.ReferenceMeanVelocitySensitivityMethod == ReferenceMeanVelocitySensitivityMethod.ConstantNoSlipOptimized));

            ExtrapMeanVelocitySensitivityMethods.Add(new StationaryExtrapMethodMeanVelocitySensitivityModel(
                ExtrapolationMethod.ThreePointSlope, ExtrapolationMethod.NoSlip,
                Lang.Enum_ExtrapolationMethod_ThreePointSlope, Lang.Enum_ExtrapolationMethod_NoSlip,
                0.1667, _extrapMeanVelocitySensitivity.MeanVelocity3PointSlopeNoSlipPercentDifference.ToString("F2"),
                _extrapMeanVelocitySensitivity.ReferenceMeanVelocitySensitivityMethod == ReferenceMeanVelocitySensitivityMethod.ThreePointNoSlip));

            ExtrapMeanVelocitySensitivityMethods.Add(new StationaryExtrapMethodMeanVelocitySensitivityModel(
                ExtrapolationMethod.ThreePointSlope, ExtrapolationMethod.NoSlip,
                Lang.Enum_ExtrapolationMethod_ThreePointSlope, Lang.Enum_ExtrapolationMethod_NoSlip,
                _selectFit.NsExponent,
                _extrapMeanVelocitySensitivity.MeanVelocity3PointSlopeNoSlipOptimizePercentDifference.ToString("F2"),
                _extrapMeanVelocitySensitivity.ReferenceMeanVelocitySensitivityMethod == ReferenceMeanVelocitySensitivityMethod.ThreePointNoSlipOptimized));

            // The manual row appears only with FitMethod.None, matching optM. It shows the
            // difference of the manual methods and exponent.
            if (_selectFit.FitMethod == FitMethod.Manual)
            {
                // Labels come from translating the fit's own methods, since the manual pair
                // varies, unlike the fixed rows above.
                ExtrapMeanVelocitySensitivityMethods.Add(new StationaryExtrapMethodMeanVelocitySensitivityModel(
                    _selectFit.SelectedFitData.TopMethod,
                    _selectFit.SelectedFitData.BottomMethod,
                    _selectFit.SelectedFitData.TopMethod.Translate(),
                    _selectFit.SelectedFitData.BottomMethod.Translate(),
                    _selectFit.SelectedFitData.Exponent,
                    _extrapMeanVelocitySensitivity.MeanVelocityManualPercentDifference.ToString("F2"),
                    _extrapMeanVelocitySensitivity.ReferenceMeanVelocitySensitivityMethod == ReferenceMeanVelocitySensitivityMethod.Manual));
            }
        }

        #region Chart (Graph) methods
        /// <summary>
        /// Values are positions in Chart.Layers and must match the order of the AddLayer calls in
        /// UpdateChart.
        /// </summary>
        private enum ExtrapMethodChartLayer
        {
            FitLayer = 0,
            MeanProfileLayer = 1,
            RawDataProfilesLayer = 2,
            RawDataPointsLayer = 3,
            SurfaceCellsLayer = 4
        }

        /// <summary>
        /// Builds the entire chart including adding the layers and titles.
        /// </summary>
        private void UpdateChart()
        {
            // Horizontal axis shows normalized velocity in water-speed display units, and the
            // vertical axis shows depth.
            ChartConfiguration chartConfiguration = new ChartConfiguration(
                new AxisConfiguration(Lang.ExtrapMethod_Chart_NormalizedVelocity, true, Visibility.Collapsed,
                    Visibility.Collapsed, Measurements.WaterSpeed, false, double.NaN), new AxisConfiguration(Lang.Parameters_Summary_Depth, true, Visibility.Collapsed,
                    Visibility.Collapsed, Measurements.Depth, true, double.NaN), false, false);

            // The horizontal and left ranges given here are overwritten by UpdateChartFitData
            // whenever the fit line is drawn.
            Chart = new ChartModel(chartConfiguration, IntSize.Zero, new Range(0, 100), new Range(0, 100),
                new Range(0, 100));

            // Setup colors and layers
            Chart.AddLayer(new SimpleLineLayer("Fit", VerticalAxisSide.Left)
            {
                LineColor = 0xFF000000
            });

            // Each mean-profile bar is 0.01 in the depth measurement's native unit, converted to
            // the display unit.
            Chart.AddLayer(new SimpleRectangleLayer("MeanProfile", VerticalAxisSide.Left)
            {
                RectangleColor = 0xFF000000,
                RectangleSize = Measurements.Depth.ConvertToDisplayUnit(0.01),
                InvertDirection = true
            }); // black bar

            Chart.AddLayer(new SimpleLineLayer("RawDataProfiles", VerticalAxisSide.Left)
            {
                LineColor = 0xFFB0B0B0 // Gray
            });

            Chart.AddLayer(new SimpleLineLayer("RawDataPoints", VerticalAxisSide.Left)
            {
                LineColor = 0xFFB0B0B0 // Gray
            });

            // Surface cells are drawn as green circles.
            Chart.AddLayer(new SimpleCircleLayer("SurfaceCells", VerticalAxisSide.Left) { CircleColor = 0xFF00FF00 });

            // Autoscaling is off so the ranges set in UpdateChartFitData hold; the chart takes no
            // mouse input.
            Chart.IsHorizontalAxisAutoScaled = false;
            Chart.IsLeftAxisAutoScaled = false;
            Chart.AllowMouseInput = false;

            // Fills every layer once; afterward only the single layers touched by a change are
            // refreshed.
            UpdateChartFitData();
            UpdateChartMeanProfileData();
            UpdateChartRawCellsDataAsProfiles();
            UpdateChartRawCellsDataAsPoints();
            UpdateChartSurfaceCellsData();
        }

        /// <summary>
        /// Updates the fit chart line with the appropriate value.
        /// </summary>
        private void UpdateChartFitData()
        {
            if (_selectFit == null)
            {
                return;
            }

            if (Chart == null)
            {
                return;
            }

            // A hidden layer gets one NaN point instead of an empty list; every layer method uses
            // this pattern. The axis ranges are not recomputed while the fit is hidden.
            if (!FitCheckBox.SelectedNativeValue)
            {
                List<XyData> nanNanList = new List<XyData>() { new XyData(double.NaN, double.NaN) };
                ((SimpleLineLayer)Chart.Layers[(int)ExtrapMethodChartLayer.FitLayer]).SetData(nanNanList);
                return;
            }

            // Copied with ToList so flipping the depths below doesn't alter the fit selection's
            // own arrays.
            List<double> fitU = _selectFit.SelectedFitData.U.ToList();
            List<double> fitZ = _selectFit.SelectedFitData.Z.ToList();
            // The last Z value is taken as the maximum, and each depth is flipped against it; Z =
            // [0.5, 2.0, 4.0] becomes [3.5, 2.0, 0.0].
            double maxDepth = fitZ[fitZ.Count - 1];
            for (int i = 0; i < fitZ.Count; i++)
            {
                fitZ[i] = maxDepth - fitZ[i];
            }

            // Finds the smallest and largest non-NaN normal velocity over all profiles and cells.
            double min = double.MaxValue;
            double max = double.MinValue;
            int length = _stationaryExtrapData!.NormalVelocity.Length;
            for (int i = 0; i < length; i++)
            {
                int innerLength = _stationaryExtrapData.NormalVelocity[i].Length;
                for (int j = 0; j < innerLength; j++)
                {
                    double currentValue = _stationaryExtrapData.NormalVelocity[i][j];
                    if (!double.IsNaN(currentValue))
                    {
                        min = Math.Min(min, currentValue);
                        max = Math.Max(max, currentValue);
                    }
                }
            }

            // The range always includes 0 and the fit's top speed; if every velocity is NaN, min
            // stays at double.MaxValue and max at double.MinValue, so the range becomes 0 to the
            // fit's maximum.
            double minValue = Math.Min(min, 0);
            double maxValue = Math.Max(max, fitU.Max());

            // Left axis runs from 0 to the deepest flipped fit depth plus 0.01 of margin, in
            // display units.
            Chart.LeftAxisRange = new Range(0, Measurements.Depth.ConvertToDisplayUnit(fitZ.Max() + 0.01));
            // Right margin is the fit's largest speed divided by its point count; a maximum of 1.2
            // over 60 points adds 0.02.
            Chart.HorizontalRange = new Range(Measurements.WaterSpeed.ConvertToDisplayUnit(minValue),
                Measurements.WaterSpeed.ConvertToDisplayUnit(maxValue + fitU.Max() / fitU.Count));
            // Pairs each fit speed with the flipped depth at the same index, both converted to
            // display units.
            List<XyData> xyDataList = fitU.Select((t, index) => new XyData(Measurements.WaterSpeed.ConvertToDisplayUnit(t),
                Measurements.Depth.ConvertToDisplayUnit(fitZ[index]))).ToList();

            if (xyDataList.Count == 0)
            {
                xyDataList.Add(new XyData(double.NaN, double.NaN));
            }

            ((SimpleLineLayer)Chart.Layers[(int)ExtrapMethodChartLayer.FitLayer]).SetData(xyDataList);
        }

        /// <summary>
        /// Updates the mean profile chart series (black bars) with the averaged velocity at each cell depth.
        /// </summary>
        private void UpdateChartMeanProfileData()
        {
            if (Chart == null)
            {
                return;
            }

            if (_stationaryExtrapData == null)
            {
                return;
            }

            if (!MeanProfileCheckBox.SelectedNativeValue)
            {
                List<XyData> nanNanList = new List<XyData>() { new XyData(double.NaN, double.NaN) };
                ((SimpleRectangleLayer)Chart.Layers[(int)ExtrapMethodChartLayer.MeanProfileLayer]).SetData(nanNanList);
                return;
            }

            // Each mean value becomes one rectangle at its averaged cell depth, followed by a NaN
            // point so neighbouring bars are not joined.
            int length = _stationaryExtrapData!.AveragedNormalVelocity.Length;
            List<XyData> xyData = new List<XyData>();
            for (int i = 0; i < length; i++)
            {
                double xValue = _stationaryExtrapData.AveragedNormalVelocity[i];
                double yValue = _stationaryExtrapData.AveragedCellDepth[i];
                xyData.Add(new XyData(Measurements.WaterSpeed.ConvertToDisplayUnit(xValue),
                    Measurements.Depth.ConvertToDisplayUnit(yValue)));
                xyData.Add(new XyData(double.NaN, double.NaN));
            }

            // Empty data leaves the list empty, so one NaN point is added to clear the layer
            // rather than pass an empty list.
            if (xyData.Count == 0)
            {
                xyData.Add(new XyData(double.NaN, double.NaN));
            }

            ((SimpleRectangleLayer)Chart.Layers[(int)ExtrapMethodChartLayer.MeanProfileLayer]).SetData(xyData);
        }

        /// <summary>
        /// Points and profiles share UpdateChartRawCellsData and differ only in where NaN
        /// separators go and which layer they fill.
        /// </summary>
        private void UpdateChartRawCellsDataAsPoints()
        {
            UpdateChartRawCellsData(false);
        }

        private void UpdateChartRawCellsDataAsProfiles()
        {
            UpdateChartRawCellsData(true);
        }

        /// <summary>
        /// Updates the raw cells data (data points in gray).
        /// </summary>
        private void UpdateChartRawCellsData(bool lineType)
        {
            // lineType true draws each profile as one connected line on the profiles layer; false
            // draws each valid cell as a separate point on the points layer.
            if (Chart == null)
            {
                return;
            }

            if (_stationaryExtrapData == null)
            {
                return;
            }

            int index = lineType
                ? (int)ExtrapMethodChartLayer.RawDataProfilesLayer
                : (int)ExtrapMethodChartLayer.RawDataPointsLayer;

            if (lineType)
            {
                if (!DataAsProfilesCheckBox.SelectedNativeValue)
                {
                    List<XyData> nanNanList = new List<XyData>() { new XyData(double.NaN, double.NaN) };
                    ((SimpleLineLayer)Chart.Layers[index]).SetData(nanNanList);
                    return;
                }
            }
            else
            {
                if (!DataAsPointsCheckBox.SelectedNativeValue)
                {
                    List<XyData> nanNanList = new List<XyData>() { new XyData(double.NaN, double.NaN) };
                    ((SimpleLineLayer)Chart.Layers[index]).SetData(nanNanList);
                    return;
                }
            }

            // NormalVelocity[i] is one profile and j its cell; every profile is plotted against
            // the shared AveragedCellDepth[j].
            int length = _stationaryExtrapData!.NormalVelocity.Length;
            List<XyData> xyData = new List<XyData>();
            for (int i = 0; i < length; i++)
            {
                int innerLength = _stationaryExtrapData.NormalVelocity[i].Length;
                for (int j = 0; j < innerLength; j++)
                {
                    double xValue = _stationaryExtrapData.NormalVelocity[i][j];
                    double yValue = _stationaryExtrapData.AveragedCellDepth[j];
                    // NaN cells are skipped; in profile mode the line then joins the valid cells
                    // on either side of the gap.
                    if (!double.IsNaN(xValue) && !double.IsNaN(yValue))
                    {
                        xyData.Add(new XyData(Measurements.WaterSpeed.ConvertToDisplayUnit(xValue),
                            Measurements.Depth.ConvertToDisplayUnit(yValue)));

                        // A NaN after each point breaks the line so points stay separate; profile
                        // [0.4, NaN, 0.6] gives (0.4,d0), NaN, (0.6,d2), NaN here, but (0.4,d0),
                        // (0.6,d2), NaN as a profile.
                        if (!lineType) // for points
                        {
                            xyData.Add(new XyData(double.NaN, double.NaN));
                        }
                    }
                }

                // One NaN after each profile so separate profiles are not joined to each other.
                if (lineType) // for lines
                {
                    xyData.Add(new XyData(double.NaN, double.NaN));
                }
            }

            if (xyData.Count == 0)
            {
                xyData.Add(new XyData(double.NaN, double.NaN));
            }

            ((SimpleLineLayer)Chart.Layers[index]).SetData(xyData);
        }

        /// <summary>
        /// Updates the surface cell chart series (circle) with the surface velocity and top cell depth.
        /// </summary>
        private void UpdateChartSurfaceCellsData()
        {
            if (Chart == null)
            {
                return;
            }

            if (_stationaryExtrapData == null)
            {
                return;
            }

            if (!SurfaceCellsCheckBox.SelectedNativeValue)
            {
                List<XyData> nanNanList = new List<XyData>() { new XyData(double.NaN, double.NaN) };
                ((SimpleCircleLayer)Chart.Layers[(int)ExtrapMethodChartLayer.SurfaceCellsLayer]).SetData(nanNanList);
                return;
            }

            // Takes the first cell of each profile with the first averaged depth, so every profile
            // must have at least one cell.
            int length = _stationaryExtrapData!.NormalVelocity.Length;
            List<XyData> xyData = new List<XyData>();
            for (int i = 0; i < length; i++)
            {
                double xValue = _stationaryExtrapData.NormalVelocity[i][0];
                double yValue = _stationaryExtrapData.AveragedCellDepth[0];

                if (!double.IsNaN(xValue) && !double.IsNaN(yValue))
                {
                    xyData.Add(new XyData(Measurements.WaterSpeed.ConvertToDisplayUnit(xValue),
                        Measurements.Depth.ConvertToDisplayUnit(yValue)));
                    xyData.Add(new XyData(double.NaN, double.NaN));
                }
            }

            if (xyData.Count == 0)
            {
                xyData.Add(new XyData(double.NaN, double.NaN));
            }

            ((SimpleCircleLayer)Chart.Layers[(int)ExtrapMethodChartLayer.SurfaceCellsLayer]).SetData(xyData);
        }
        #endregion

        #region Property changed event handlers
        /// <summary>
        /// Updates the calculations when the fit method type is changed.
        /// </summary>
        private void FitMethodChanged()
        {
            // Updated before the guard so the enable state follows the field even during
            // construction and row selection.
            FitMethod fitMethodType = FitMethodType.SelectedNativeValue;
            IsEnableControls = fitMethodType == FitMethod.Manual;

            if (!_updateOnPropertyChanged)
            {
                return;
            }

            if (_stationaryExtrapData == null)
            {
                return;
            }

            // Switching to Automatic makes GetSelectFit overwrite the top, bottom and exponent
            // fields with the fit's own choices.
            GetSelectFit();
            if (_selectFit == null)
            {
                return;
            }

            CalculateExtrapMeanVelocitySensitivity();
            if (_extrapMeanVelocitySensitivity == null)
            {
                return;
            }

            UpdateMeanVelocitySensitivityTable();
            UpdateChartFitData();
        }

        /// <summary>
        /// Updates the calculations when the top extrapolation method type is changed.
        /// </summary>
        private void TopExtrapolationMethodChanged()
        {
            if (!_updateOnPropertyChanged)
            {
                return;
            }

            if (_stationaryExtrapData == null)
            {
                return;
            }

            // Keeps the pairing rule: a PowerFit top needs a PowerFit bottom, and any other top
            // needs a NoSlip bottom.
            if (TopExtrapolationMethodType.SelectedNativeValue == ExtrapolationMethod.PowerFit)
            {
                if (BottomExtrapolationMethodType.SelectedNativeValue != ExtrapolationMethod.PowerFit)
                {
                    // Writing the bottom fires BottomExtrapolationMethodChanged, which now sees a
                    // valid pair and recalculates, so returning here avoids doing it twice.
                    BottomExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.PowerFit;
                    return;
                }
            }
            else
            {
                if (TopExtrapolationMethodType.SelectedNativeValue != ExtrapolationMethod.PowerFit)
                {
                    if (BottomExtrapolationMethodType.SelectedNativeValue == ExtrapolationMethod.PowerFit)
                    {
                        // Top Constant over bottom PowerFit sets the bottom to NoSlip; the bottom
                        // handler then sees Constant/NoSlip and recalculates.
                        BottomExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.NoSlip;
                        return;
                    }
                }
            }

            GetSelectFit();
            if (_selectFit == null)
            {
                return;
            }

            CalculateExtrapMeanVelocitySensitivity();
            if (_extrapMeanVelocitySensitivity == null)
            {
                return;
            }

            UpdateMeanVelocitySensitivityTable();
            UpdateChartFitData();
        }

        /// <summary>
        /// Updates the calculations when the bottom extrapolation method type is changed.
        /// </summary>
        private void BottomExtrapolationMethodChanged()
        {
            if (!_updateOnPropertyChanged)
            {
                return;
            }

            if (_stationaryExtrapData == null)
            {
                return;
            }

            // Same pairing rule seen from the bottom: PowerFit needs a PowerFit top, and NoSlip
            // needs a top other than PowerFit.
            if (BottomExtrapolationMethodType.SelectedNativeValue == ExtrapolationMethod.PowerFit)
            {
                if (TopExtrapolationMethodType.SelectedNativeValue != ExtrapolationMethod.PowerFit)
                {
                    // The top handler reruns with PowerFit/PowerFit, finds the pair valid and
                    // recalculates, so this method returns.
                    TopExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.PowerFit;
                    return;
                }
            }
            else
            {
                if (BottomExtrapolationMethodType.SelectedNativeValue != ExtrapolationMethod.PowerFit)
                {
                    if (TopExtrapolationMethodType.SelectedNativeValue == ExtrapolationMethod.PowerFit)
                    {
                        // Bottom NoSlip under top PowerFit sets the top to Constant, and the top
                        // handler then recalculates once.
                        TopExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.Constant;
                        return;
                    }
                }
            }

            GetSelectFit();
            if (_selectFit == null)
            {
                return;
            }

            CalculateExtrapMeanVelocitySensitivity();
            if (_extrapMeanVelocitySensitivity == null)
            {
                return;
            }

            UpdateMeanVelocitySensitivityTable();
            UpdateChartFitData();
        }

        /// <summary>
        /// The checkbox handlers are not gated by _updateOnPropertyChanged; each redraws one layer
        /// and relies on that layer's method checking for a null Chart or missing data.
        /// </summary>
        private void MeanProfileCheckBoxPropertyChanged()
        {
            UpdateChartMeanProfileData();
        }

        private void FitCheckBoxPropertyChanged()
        {
            UpdateChartFitData();
        }

        private void DataAsPointsCheckBoxPropertyChanged()
        {
            UpdateChartRawCellsDataAsPoints();
        }

        private void DataAsProfilesCheckBoxPropertyChanged()
        {
            UpdateChartRawCellsDataAsProfiles();
        }

        private void SurfaceCellsCheckBoxPropertyChanged()
        {
            UpdateChartSurfaceCellsData();
        }
        #endregion

        #endregion
    }
}
