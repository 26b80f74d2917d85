/*
 * Builds the extrapolation method screen state from a set of ADCP measurement items. It pools
 * their samples into normalized profile data, asks MovingBoatExtrapMethod for a fit and for the
 * discharge sensitivity of several top/bottom method pairs, and shows the results in a Z table, a
 * sensitivity table and a layered chart. The constructor runs that chain once and stops at the
 * first null result. Afterwards, changes to the fit, top and bottom selections, the exponent and
 * the row selection rerun the fit and sensitivity steps, while the check boxes only redraw chart
 * layers. The _updateOnPropertyChanged flag decides whether the selection handlers recalculate.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Calculations;
using TalteVan.Framework.Calculations.ExtrapMethod;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.InputFields.Selection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.ExtrapMethod
{
   /// <summary>
   /// Holds the view's input fields and the cached results (_normalizedData, _selectFit,
   /// _extrapQSensitivity); each recalculation step reads the result of the step before it.
   /// </summary>
   public class MovingBoatExtrapMethodModel : ModelBase
   {
      /// <summary>
      /// Each member's integer value is used as an index into Chart.Layers, so the member order
      /// must match the order of the AddLayer calls in UpdateChart. Adding or moving a layer means
      /// changing both together, or the casts in the UpdateChart* methods reach the wrong layer
      /// type.
      /// </summary>
      private enum ExtrapMethodChartLayer
      {
         FitLayer,
         ValidMedianLayer,
         ValidMedianInnerQuartileLayer,
         InvalidMedianLayer,
         InvalidMedianInnerQuartileLayer,
         RawDataLayer,
         SurfaceCellsLayer
      }

      /// <summary>
      /// Pooled normalized data of all measurements. It is set once, from the constructor, and a
      /// null value makes every later recalculation and drawing step return early.
      /// </summary>
      private NormalizedData _normalizedData;

      /// <summary>
      /// Calculator created together with _normalizedData and reused for the fit and all discharge
      /// calls.
      /// </summary>
      private MovingBoatExtrapMethod _extrapMethod;
      /// <summary>
      /// Latest fit result. GetSelectFit replaces it on each call that gets past its exponent
      /// check, and an empty exponent text leaves the previous fit in place.
      /// </summary>
      private SelectFit _selectFit;
      /// <summary>
      /// Percent differences and reference method computed from _selectFit; only the sensitivity
      /// table reads it.
      /// </summary>
      private ExtrapQSensitivity _extrapQSensitivity;

      /// <summary>
      /// New list built from the constructor input. The items are shared, and AdcpMeasurements
      /// hands out this same list.
      /// </summary>
      private readonly List<MovingBoatExtrapMethodDataItemModel> _adcpMeasurements;

      /// <summary>
      /// Backs IsEnableControls, which is true only while the fit method is Manual.
      /// </summary>
      private bool _isEnableControls;
      /// <summary>
      /// While false, the fit, top and bottom handlers skip recalculation. It becomes true only
      /// when the constructor completes every step. ExtrapDischargeSensitivityChanged clears it
      /// while it copies a row into the fields and sets it again only if its own chain completes.
      /// The check box handlers ignore it.
      /// </summary>
      private bool _updateOnPropertyChanged;

      /// <summary>
      /// Manual keeps the user's top, bottom and exponent; any other value lets GetSelectFit
      /// overwrite those fields with the automatic choices.
      /// </summary>
      public EnumSelectionField<FitMethod> FitMethodType { get; } =
         new EnumSelectionField<FitMethod>(Lang.ExtrapMethod_Fit);

      /// <summary>
      /// Offers three top methods. The handlers pair a PowerFit top with a PowerFit bottom, and the
      /// other two tops with a non-PowerFit bottom.
      /// </summary>
      public EnumSelectionField<ExtrapolationMethod> TopExtrapolationMethodType { get; } =
         new EnumSelectionField<ExtrapolationMethod>(Lang.ExtrapMethod_Top, new[]
         {
            ExtrapolationMethod.PowerFit, ExtrapolationMethod.Constant, ExtrapolationMethod.ThreePointSlope
         });

      /// <summary>
      /// Offers two bottom methods, kept consistent with the top choice by the top and bottom
      /// handlers.
      /// </summary>
      public EnumSelectionField<ExtrapolationMethod> BottomExtrapolationMethodType { get; } =
         new EnumSelectionField<ExtrapolationMethod>(Lang.ExtrapMethod_Bottom, new[]
         {
            ExtrapolationMethod.PowerFit, ExtrapolationMethod.NoSlip
         });

      public DoubleTextField Exponent { get; } =
         new DoubleTextField(Lang.ExtrapMethod_Exponent, "F4", true, 0d, 100);

      /// <summary>
      /// Shows or hides the valid and invalid median layers and their inner quartile lines; no
      /// calculation depends on it.
      /// </summary>
      public BoolSelectionField MedianCheckBox { get; } =
         new BoolSelectionField(Lang.ExtrapMethod_Medians, Lang.Common_Yes, Lang.Common_No, false);

      /// <summary>
      /// Shows or hides the fit line; while unchecked, the axis ranges are not updated either.
      /// </summary>
      public BoolSelectionField FitCheckBox { get; } =
         new BoolSelectionField(Lang.ExtrapMethod_Fit, Lang.Common_Yes, Lang.Common_No, false);

      /// <summary>
      /// Shows or hides the layer holding every normalized data cell.
      /// </summary>
      public BoolSelectionField DataCellsCheckBox { get; } =
         new BoolSelectionField(Lang.ExtrapMethod_Data, Lang.Common_Yes, Lang.Common_No, false);

      /// <summary>
      /// Shows or hides the layer holding the first cell of each row of UnitNormalized.
      /// </summary>
      public BoolSelectionField SurfaceCellsCheckBox { get; } = new BoolSelectionField(
         Lang.ExtrapMethod_SurfaceCells, Lang.Common_Yes, Lang.Common_No, false);

      /// <summary>
      /// isMeasurement only chooses the label text. Each handler is attached after its default is
      /// assigned, so the defaults fire nothing. The calculation chain then runs in a fixed order,
      /// with each step needing the result of the one before.
      /// </summary>
      public MovingBoatExtrapMethodModel(IEnumerable<MovingBoatExtrapMethodDataItemModel> adcpMeasurements,
         bool isMeasurement)
      {
         ZDataPoints = new ObservableCollection<MovingBoatExtrapMethodZDataModel>();
         ExtrapQSensitivityMethods = new ObservableCollection<MovingBoatExtrapMethodQSensitivityModel>();

         ExtrapFitMethodType = isMeasurement
            ? Lang.ExtrapMethod_Measurement
            : Lang.ExtrapMethod_Transect;

         // The label becomes the setting text, then ": ", then the measurement or transect text.
         ExtrapFitMethodType = Lang.Wpf_Settings_MovingBoat_ExtrapMethodFitType + @": "
                               + ExtrapFitMethodType;

         // Assign Default FitMethod
         FitMethodType.SelectedNativeValue = FitMethod.Automatic;
         // The property name check keeps the field's other notifications from starting a
         // recalculation; every field below uses the same pattern.
         FitMethodType.PropertyChanged += (sender, args) =>
         {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
               FitMethodChanged();
            }
         };

         // Assign Default TopExtrapolationMethod
         TopExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.PowerFit;
         TopExtrapolationMethodType.PropertyChanged += (sender, args) =>
         {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
               TopExtrapolationMethodChanged();
            }
         };

         // Assign Default BottomExtrapolationMethod
         BottomExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.PowerFit;
         BottomExtrapolationMethodType.PropertyChanged += (sender, args) =>
         {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
               BottomExtrapolationMethodChanged();
            }
         };

         // Assign Default Exponent
         Exponent.SetNativeValue(0.1667);

         // Assign Default Medians IsChecked
         MedianCheckBox.SelectedNativeValue = true;
         // Assign Default Fit IsChecked
         FitCheckBox.SelectedNativeValue = true;
         // Assign Default Data Cells IsChecked
         DataCellsCheckBox.SelectedNativeValue = true;
         // Assign Default Surface Cells IsChecked
         SurfaceCellsCheckBox.SelectedNativeValue = true;

         // These subscriptions come after the defaults, so setting the four boxes to true draws
         // nothing here; UpdateChart fills every layer later.
         MedianCheckBox.PropertyChanged += (sender, args) =>
         {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
               MedianCheckBoxPropertyChanged();
            }
         };

         FitCheckBox.PropertyChanged += (sender, args) =>
         {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
               FitCheckBoxPropertyChanged();
            }
         };

         DataCellsCheckBox.PropertyChanged += (sender, args) =>
         {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
               DataCellsCheckBoxPropertyChanged();
            }
         };

         SurfaceCellsCheckBox.PropertyChanged += (sender, args) =>
         {
            if (GlobalUtilities.IsNullOrValue(args.PropertyName, "SelectedNativeValue"))
            {
               SurfaceCellsCheckBoxPropertyChanged();
            }
         };

         // False with the Automatic default; FitMethodChanged keeps it in step afterwards.
         IsEnableControls = FitMethodType.SelectedNativeValue ==
                            FitMethod.Manual;

         // Must come before CalculateNormalizedData, which reads _adcpMeasurements; a null
         // argument makes ToList throw.
         _adcpMeasurements = adcpMeasurements.ToList();

         // Each early return below leaves _updateOnPropertyChanged false, Chart null and the
         // tables empty, so later selection changes do nothing.
         CalculateNormalizedData();

         if (_normalizedData == null)
         {
            return;
         }

         // In Automatic mode this writes the automatic top, bottom and exponent into the fields.
         // The flag is still false, so their handlers do not recalculate.
         GetSelectFit();

         if (_selectFit == null)
         {
            return;
         }

         CalculateExtrapQSensitivity();

         if (_extrapQSensitivity == null)
         {
            return;
         }

         // The Z table is built only here, because it depends only on _normalizedData, which never
         // changes after construction.
         UpdateZTable();
         UpdateQSensitivityTable();
         // Creates the chart and fills every layer; later recalculations refresh only the fit
         // layer.
         UpdateChart();

         // Set last, so the handlers start working only once every cached result and the chart
         // exist.
         _updateOnPropertyChanged = true;
      }

      public ObservableCollection<MovingBoatExtrapMethodZDataModel> ZDataPoints { get; }

      public ObservableCollection<MovingBoatExtrapMethodQSensitivityModel> ExtrapQSensitivityMethods { get; }
      /// <summary>
      /// Assigned only in UpdateChart, so it stays null if the constructor stopped early; the
      /// UpdateChart* methods check for that.
      /// </summary>
      public ChartModel Chart { get; private set; }

      public string ExtrapFitMethodType { get; }

      /// <summary>
      /// Returns the internal list itself, so changes made through it affect later discharge
      /// calculations.
      /// </summary>
      public List<MovingBoatExtrapMethodDataItemModel> AdcpMeasurements => _adcpMeasurements;

      /// <summary>
      /// Enables the manual inputs; the value is set through the base class SetProperty.
      /// </summary>
      public bool IsEnableControls
      {
         get => _isEnableControls;
         set => SetProperty(ref _isEnableControls, value);
      }

      /// <summary>
      /// Reruns the fit and sensitivity for the exponent now in the text field. Unlike the
      /// handlers, it does not check _updateOnPropertyChanged. In Automatic mode GetSelectFit
      /// replaces the typed exponent with the automatic one. Only the sensitivity table and the fit
      /// layer are refreshed, since the Z table and the other layers depend only on
      /// _normalizedData.
      /// </summary>
      public void ExponentValueChanged()
      {
         if (_normalizedData == null)
         {
            return;
         }

         GetSelectFit();

         if (_selectFit == null)
         {
            return;
         }

         CalculateExtrapQSensitivity();

         if (_extrapQSensitivity == null)
         {
            return;
         }

         UpdateQSensitivityTable();
         UpdateChartFitData();
      }

      /// <summary>
      /// Applies the methods and exponent of the chosen sensitivity row and switches the fit to
      /// Manual. A null index, -1 and indexes past the end are ignored. Example: index 1 is the
      /// second PowerFit/PowerFit row, so the fields become Manual, PowerFit, PowerFit and that
      /// row's _selectFit.PpExponent.
      /// </summary>
      public void ExtrapDischargeSensitivityChanged(int? selectedIndex)
      {
         if (!selectedIndex.HasValue)
         {
            return;
         }

         if (selectedIndex == -1)
         {
            return;
         }

         if (selectedIndex.Value >= ExtrapQSensitivityMethods.Count)
         {
            return;
         }

         // Turned off so the four assignments below do not each start a recalculation, and so the
         // top/bottom pairing rules do not rewrite the row's values one at a time.
         _updateOnPropertyChanged = false;

         var extrapQSensitivityModel =
            ExtrapQSensitivityMethods[selectedIndex.Value];

         // FitMethodChanged still sets IsEnableControls here, because it does so before it checks
         // the flag.
         FitMethodType.SelectedNativeValue = FitMethod.Manual;
         TopExtrapolationMethodType.SelectedNativeValue = extrapQSensitivityModel.TopExtrapolationMethod;
         BottomExtrapolationMethodType.SelectedNativeValue = extrapQSensitivityModel.BottomExtrapolationMethod;
         Exponent.SetNativeValue(extrapQSensitivityModel.Exponent);

         // Returning on any of these checks leaves the flag false, which stops later selection
         // handlers from recalculating.
         if (_normalizedData == null)
         {
            return;
         }

         GetSelectFit();

         if (_selectFit == null)
         {
            return;
         }

         CalculateExtrapQSensitivity();

         if (_extrapQSensitivity == null)
         {
            return;
         }

         // The table is rebuilt from scratch and gets the extra manual row when
         // _selectFit.FitMethod is Manual.
         UpdateQSensitivityTable();
         UpdateChartFitData();

         _updateOnPropertyChanged = true;
      }

      /// <summary>
      /// Pools the samples of all measurements into one collection, so normalization runs over
      /// every measurement together rather than one at a time. It also creates the calculator used
      /// by all later steps.
      /// </summary>
      private void CalculateNormalizedData()
      {
         var riverDataCollection = new ObservableCollection<RiverData>();
         foreach (var adcpMeasurement in _adcpMeasurements)
         {
            foreach (var sample in adcpMeasurement.Samples)
            {
               riverDataCollection.Add(sample);
            }
         }

         _extrapMethod = new MovingBoatExtrapMethod();
         _normalizedData = _extrapMethod.CalculateNormData(riverDataCollection);
      }

      /// <summary>
      /// Requests a fit from the current selections and exponent, and skips when there is no
      /// normalized data or the exponent text is empty. With a Manual fit the fields stay as the
      /// user set them. Otherwise the automatic top, bottom and exponent are written back. When the
      /// handlers are active, these writes can start the top and bottom handlers, which run their
      /// own recalculation.
      /// </summary>
      private void GetSelectFit()
      {
         if (_normalizedData == null || GlobalUtilities.IsNullOrValue(Exponent.Text, ""))
         {
            return;
         }

         _selectFit = _extrapMethod.GetSelectFit(_normalizedData, FitMethodType.SelectedNativeValue,
            TopExtrapolationMethodType.SelectedNativeValue, BottomExtrapolationMethodType.SelectedNativeValue,
            Convert.ToDouble(Exponent.Text));

         if (_selectFit == null)
         {
            return;
         }

         if (FitMethodType.SelectedNativeValue == FitMethod.Manual)
         {
            return;
         }

         TopExtrapolationMethodType.SelectedNativeValue = _selectFit.TopMethodAuto;
         BottomExtrapolationMethodType.SelectedNativeValue = _selectFit.BottomMethodAuto;
         Exponent.SetNativeValue(_selectFit.ExponentAuto);
      }

      /// <summary>
      /// For each measurement, computes the extrapolated discharge of six fixed method
      /// combinations, plus the user's combination in Manual mode. It then averages each over the
      /// measurements and passes the averages to CalculateExtrapQSensitivity. Example: with two
      /// measurements whose constant/no-slip values are 10.0 and 12.0, averageLeftQConstantNoSlip
      /// is 22.0 / 2 = 11.0.
      /// </summary>
      private void CalculateExtrapQSensitivity()
      {
         if (_selectFit == null)
         {
            return;
         }

         var tmpQPowerPowerInitialLeft = new List<double>();
         var tmpQPowerPowerOptimizeLeft = new List<double>();
         var tmpQConstantNoSlipLeft = new List<double>();
         var tmpQConstantNoSlip1DLeft = new List<double>();
         var tmpQ3PointSlopeNoSlipLeft = new List<double>();
         var tmpQ3PointSlopeNoSlipOptimizeLeft = new List<double>();
         var tmpQSelectFitLeft = new List<double>();
         foreach (var adcpMeasurement in _adcpMeasurements)
         {
            // CalculateExtrapQ takes an array per measurement, so each sample is wrapped in a new
            // RiverData built from its raw sample and step type.
            var riverData = adcpMeasurement.Samples.Select((s, ix) => new RiverData(s.RawDataSample, s.StepType))
               .ToArray();

            // The six combinations come in pairs, each evaluated at 0.1667 and at an exponent from
            // the fit. PowerFit/PowerFit uses PpExponent; the Constant and ThreePointSlope tops
            // with a NoSlip bottom use NsExponent.
            var tmpQPowerPowerInitialLeft1D = _extrapMethod.CalculateExtrapQ(riverData,
               adcpMeasurement.TransectSetup, adcpMeasurement.RiverSystem, ExtrapolationMethod.PowerFit,
               ExtrapolationMethod.PowerFit, ProfilePartType.Full, ProfilePartType.Full, 0.1667);

            var tmpQPowerPowerOptimizeLeft1D = _extrapMethod.CalculateExtrapQ(riverData,
               adcpMeasurement.TransectSetup, adcpMeasurement.RiverSystem, ExtrapolationMethod.PowerFit,
               ExtrapolationMethod.PowerFit, ProfilePartType.Full, ProfilePartType.Full,
               _selectFit.PpExponent);

            var tmpQConstantNoSlipLeft1D = _extrapMethod.CalculateExtrapQ(riverData,
               adcpMeasurement.TransectSetup, adcpMeasurement.RiverSystem, ExtrapolationMethod.Constant,
               ExtrapolationMethod.NoSlip, ProfilePartType.NumberOfCells, ProfilePartType.Fraction, 0.1667);

            var tmpQConstantNoSlip1DLeft1D = _extrapMethod.CalculateExtrapQ(riverData,
               adcpMeasurement.TransectSetup, adcpMeasurement.RiverSystem, ExtrapolationMethod.Constant,
               ExtrapolationMethod.NoSlip, ProfilePartType.NumberOfCells, ProfilePartType.Fraction,
               _selectFit.NsExponent);

            var tmpQ3PointSlopeNoSlipLeft1D = _extrapMethod.CalculateExtrapQ(riverData,
               adcpMeasurement.TransectSetup, adcpMeasurement.RiverSystem, ExtrapolationMethod.ThreePointSlope,
               ExtrapolationMethod.NoSlip, ProfilePartType.Full, ProfilePartType.Fraction, 0.1667);

            var tmpQ3PointSlopeNoSlipOptimizeLeft1D = _extrapMethod.CalculateExtrapQ(riverData,
               adcpMeasurement.TransectSetup, adcpMeasurement.RiverSystem, ExtrapolationMethod.ThreePointSlope,
               ExtrapolationMethod.NoSlip, ProfilePartType.Full, ProfilePartType.Fraction,
               _selectFit.NsExponent);

            tmpQPowerPowerInitialLeft.Add(tmpQPowerPowerInitialLeft1D);
            tmpQPowerPowerOptimizeLeft.Add(tmpQPowerPowerOptimizeLeft1D);
            tmpQConstantNoSlipLeft.Add(tmpQConstantNoSlipLeft1D);
            tmpQConstantNoSlip1DLeft.Add(tmpQConstantNoSlip1DLeft1D);
            tmpQ3PointSlopeNoSlipLeft.Add(tmpQ3PointSlopeNoSlipLeft1D);
            tmpQ3PointSlopeNoSlipOptimizeLeft.Add(tmpQ3PointSlopeNoSlipOptimizeLeft1D);

            //If resulted for the fit
            if (_selectFit.FitMethod == FitMethod.Manual)
            {
               var topExtrapolationMethod = _selectFit.SelectedFitData.TopMethod;
               var bottomExtrapolationMethod = _selectFit.SelectedFitData.BottomMethod;
               var exponent = _selectFit.SelectedFitData.Exponent;

               var topStartLocation = ProfilePartType.Full;

               if (topExtrapolationMethod == ExtrapolationMethod.Constant)
               {
                  topStartLocation = ProfilePartType.NumberOfCells;
               }

               var bottomStartLocation = ProfilePartType.Full;
               if (bottomExtrapolationMethod == ExtrapolationMethod.NoSlip)
               {
                  bottomStartLocation = ProfilePartType.Fraction;
               }

               var tmpQSelectFitLeft1D = _extrapMethod.CalculateExtrapQ(riverData,
                  adcpMeasurement.TransectSetup, adcpMeasurement.RiverSystem, topExtrapolationMethod,
                  bottomExtrapolationMethod, topStartLocation, bottomStartLocation, exponent);

               tmpQSelectFitLeft.Add(tmpQSelectFitLeft1D);
            }
         }

         // Each list holds one entry per measurement, so the sums are divided by the measurement
         // count. With no measurements, each average is 0/0, which is NaN in double arithmetic.
         var measurementCount = _adcpMeasurements.Count;

         var averageLeftQPowerPowerInitial = tmpQPowerPowerInitialLeft.Sum() / measurementCount;
         var averageLeftQPowerPowerOptimize = tmpQPowerPowerOptimizeLeft.Sum() / measurementCount;
         var averageLeftQConstantNoSlip = tmpQConstantNoSlipLeft.Sum() / measurementCount;
         var averageLeftQConstantNoSlip1D = tmpQConstantNoSlip1DLeft.Sum() / measurementCount;
         var averageLeftQ3PointSlopeNoSlip = tmpQ3PointSlopeNoSlipLeft.Sum() / measurementCount;
         var averageLeftQ3PointSlopeNoSlipOptimize = tmpQ3PointSlopeNoSlipOptimizeLeft.Sum() / measurementCount;
         // Stays NaN unless the manual list was filled, which happens only in Manual mode; the
         // list then holds one value per measurement, like the others.
         var averageLeftQSelectFit = double.NaN;

         if (tmpQSelectFitLeft.Count > 0)
         {
            averageLeftQSelectFit = tmpQSelectFitLeft.Sum() / measurementCount;
         }

         _extrapQSensitivity = _extrapMethod.CalculateExtrapQSensitivity(_selectFit, averageLeftQPowerPowerInitial,
            averageLeftQPowerPowerOptimize, averageLeftQConstantNoSlip, averageLeftQConstantNoSlip1D,
            averageLeftQ3PointSlopeNoSlip, averageLeftQ3PointSlopeNoSlipOptimize, averageLeftQSelectFit);
      }

      /// <summary>
      /// Lists each normalized Z with its median number. It assumes UnitNormalizedMedianNumber is
      /// at least as long as UnitNormalizedZ.
      /// </summary>
      private void UpdateZTable()
      {
         if (_normalizedData == null)
         {
            return;
         }

         ZDataPoints.Clear();

         var count = _normalizedData.UnitNormalizedZ.Length;

         for (var i = 0; i < count; i++)
         {
            ZDataPoints.Add(new MovingBoatExtrapMethodZDataModel(_normalizedData.UnitNormalizedZ[i],
               _normalizedData.UnitNormalizedMedianNumber[i]));
         }
      }

      /// <summary>
      /// Rebuilds the table shown to the user; ExtrapDischargeSensitivityChanged reads the methods
      /// and exponent back from the row at the selected index. Each percent difference is formatted
      /// with two decimals in the current culture, so 1.234 becomes "1.23". The last argument marks
      /// the row whose combination is the reference method.
      /// </summary>
      private void UpdateQSensitivityTable()
      {
         if (_selectFit == null)
         {
            return;
         }

         if (_extrapQSensitivity == null)
         {
            return;
         }

         ExtrapQSensitivityMethods.Clear();

         ExtrapQSensitivityMethods.Add(new MovingBoatExtrapMethodQSensitivityModel(ExtrapolationMethod.PowerFit,
            ExtrapolationMethod.PowerFit, Lang.Enum_ExtrapolationMethod_PowerFit,
            Lang.Enum_ExtrapolationMethod_PowerFit, 0.1667,
            _extrapQSensitivity.QPowerPowerPercentDifference.ToString("F2"),
            _extrapQSensitivity.ReferenceQSensitivityMethod == ReferenceQSensitivityMethod.PowerPower));

         ExtrapQSensitivityMethods.Add(new MovingBoatExtrapMethodQSensitivityModel(ExtrapolationMethod.PowerFit,
            ExtrapolationMethod.PowerFit, Lang.Enum_ExtrapolationMethod_PowerFit,
            Lang.Enum_ExtrapolationMethod_PowerFit, _selectFit.PpExponent,
            _extrapQSensitivity.QPowerPowerOptimizePercentDifference.ToString("F2"),
            _extrapQSensitivity.ReferenceQSensitivityMethod == ReferenceQSensitivityMethod.PowerPowerOptimized));

         ExtrapQSensitivityMethods.Add(new MovingBoatExtrapMethodQSensitivityModel(ExtrapolationMethod.Constant,
            ExtrapolationMethod.NoSlip, Lang.Enum_ExtrapolationMethod_Constant,
            Lang.Enum_ExtrapolationMethod_NoSlip, 0.1667,
            _extrapQSensitivity.QConstantNoSlipPercentDifference.ToString("F2"),
            _extrapQSensitivity.ReferenceQSensitivityMethod == ReferenceQSensitivityMethod.ConstantNoSlip));

         ExtrapQSensitivityMethods.Add(new MovingBoatExtrapMethodQSensitivityModel(ExtrapolationMethod.Constant,
            ExtrapolationMethod.NoSlip, Lang.Enum_ExtrapolationMethod_Constant,
            Lang.Enum_ExtrapolationMethod_NoSlip, _selectFit.NsExponent,
            _extrapQSensitivity.QConstantNoSlipOptimizePercentDifference.ToString("F2"),
            _extrapQSensitivity.ReferenceQSensitivityMethod == ReferenceQSensitivityMethod.ConstantNoSlipOptimized));

         ExtrapQSensitivityMethods.Add(new MovingBoatExtrapMethodQSensitivityModel(ExtrapolationMethod.ThreePointSlope,
            ExtrapolationMethod.NoSlip, Lang.Enum_ExtrapolationMethod_ThreePointSlope,
            Lang.Enum_ExtrapolationMethod_NoSlip, 0.1667,
            _extrapQSensitivity.Q3PointSlopeNoSlipPercentDifference.ToString("F2"),
            _extrapQSensitivity.ReferenceQSensitivityMethod == ReferenceQSensitivityMethod.ThreePointNoSlip));

         ExtrapQSensitivityMethods.Add(new MovingBoatExtrapMethodQSensitivityModel(ExtrapolationMethod.ThreePointSlope,
            ExtrapolationMethod.NoSlip, Lang.Enum_ExtrapolationMethod_ThreePointSlope,
            Lang.Enum_ExtrapolationMethod_NoSlip, _selectFit.NsExponent,
            _extrapQSensitivity.Q3PointSlopeNoSlipOptimizePercentDifference.ToString("F2"),
            _extrapQSensitivity.ReferenceQSensitivityMethod ==
            ReferenceQSensitivityMethod.ThreePointNoSlipOptimized));

         // This row exists only for a Manual fit and takes its labels from the translated method
         // names.
         if (_selectFit.FitMethod == FitMethod.Manual)
         {
            ExtrapQSensitivityMethods.Add(new MovingBoatExtrapMethodQSensitivityModel(
               _selectFit.SelectedFitData.TopMethod, _selectFit.SelectedFitData.BottomMethod,
               _selectFit.SelectedFitData.TopMethod.Translate(), _selectFit.SelectedFitData.BottomMethod.Translate(),
               _selectFit.SelectedFitData.Exponent,
               _extrapQSensitivity.QManualMeanPercentDifference.ToString("F2"),
               _extrapQSensitivity.ReferenceQSensitivityMethod == ReferenceQSensitivityMethod.Manual));
         }
      }

      /// <summary>
      /// Builds a new chart model and adds its layers in the order ExtrapMethodChartLayer expects.
      /// It turns off auto scaling, because UpdateChartFitData sets both ranges, and turns off
      /// mouse input. It then fills every layer once.
      /// </summary>
      private void UpdateChart()
      {
         var chartConfiguration = new ChartConfiguration(
            new AxisConfiguration(Lang.ExtrapMethod_Chart_NormalizedUnitQ, false, Visibility.Collapsed,
               Visibility.Collapsed, null, false, .2),
            new AxisConfiguration(Lang.ExtrapMethod_Chart_NormalizedDistanceFromStreambed, false,
               Visibility.Collapsed, Visibility.Collapsed, null, false, .1));

         Chart = new ChartModel(chartConfiguration, IntSize.Zero, new Range(0, 100), new Range(0, 100),
            new Range(0, 100));

         Chart.AddLayer(new SimpleLineLayer("Fit", VerticalAxisSide.Left)
         {
            LineColor = 0xFF000000
         });

         Chart.AddLayer(new SimpleRectangleLayer("ValidMedian", VerticalAxisSide.Left)
         {
            RectangleColor = 0xFF000000,
            RectangleSize = 0.01
         });

         Chart.AddLayer(new SimpleLineLayer("ValidMedianInnerQuartile", VerticalAxisSide.Left)
         {
            LineColor = 0xFF000000
         });

         Chart.AddLayer(new SimpleRectangleLayer("InvalidMedian", VerticalAxisSide.Left)
         {
            RectangleColor = 0xFFFF0000,
            RectangleSize = 0.01
         });

         Chart.AddLayer(new SimpleLineLayer("InvalidMedianInnerQuartile", VerticalAxisSide.Left)
         {
            LineColor = 0xFFFF0000
         });

         Chart.AddLayer(new SimpleLineLayer("RawData", VerticalAxisSide.Left)
         {
            LineColor = 0xFFB0B0B0
         });

         Chart.AddLayer(new SimpleCircleLayer("SurfaceCells", VerticalAxisSide.Left)
         {
            CircleColor = 0xFF00FF00
         });

         // With auto scaling off, the ranges stay as UpdateChartFitData last set them, or as
         // passed to the ChartModel constructor if the fit was never drawn.
         Chart.IsHorizontalAxisAutoScaled = false;
         Chart.IsLeftAxisAutoScaled = false;
         Chart.AllowMouseInput = false;

         UpdateChartFitData();
         UpdateChartMedianData();
         UpdateChartRawCellsData();
         UpdateChartSurfaceCellsData();
      }

      /// <summary>
      /// Draws the selected fit profile and resizes both axes to it. When the fit box is unchecked,
      /// one NaN point is passed in place of the data, the same placeholder the other layers use,
      /// and the axis ranges keep their last values.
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

         if (!FitCheckBox.SelectedNativeValue)
         {
            var emptyFit = new List<XyData> { new XyData(double.NaN, double.NaN) };
            ((SimpleLineLayer)Chart.Layers[(int)ExtrapMethodChartLayer.FitLayer]).SetData(emptyFit);
            return;
         }

         var u = _selectFit.SelectedFitData.U;
         var z = _selectFit.SelectedFitData.Z;

         // Example: if the highest Z is 1.0 and the highest U is 1.1, the vertical range becomes 0
         // to 1.0 and the horizontal range 0 to 1.3, which leaves room to the right of the curve.
         Chart.LeftAxisRange = new Range(0, z.Max());
         Chart.HorizontalRange = new Range(0, u.Max() + .2);

         // Pairs U and Z by index, so Z must be at least as long as U.
         var fitData = u.Select((t, index) => new XyData(t, z[index])).ToList();

         // An empty result still passes one NaN point, so the layer always receives data.
         if (fitData.Count == 0)
         {
            fitData.Add(new XyData(double.NaN, double.NaN));
         }

         ((SimpleLineLayer)Chart.Layers[(int)ExtrapMethodChartLayer.FitLayer]).SetData(fitData);
      }

      /// <summary>
      /// Sorts the normalized bins into the valid or invalid layers by whether ValidZDataIndex
      /// holds the bin index. Each median is drawn as a marker, and its 25th to 75th percentile
      /// spread as a horizontal line at the bin's Z. Example: a bin with 25th 0.8, 75th 1.1 and Z
      /// 0.45 gives a line from (0.8, 0.45) to (1.1, 0.45).
      /// </summary>
      private void UpdateChartMedianData()
      {
         if (Chart == null)
         {
            return;
         }

         if (_normalizedData == null)
         {
            return;
         }

         if (!MedianCheckBox.SelectedNativeValue)
         {
            var emptyMedian = new List<XyData> { new XyData(double.NaN, double.NaN) };
            ((SimpleRectangleLayer)Chart.Layers[(int)ExtrapMethodChartLayer.ValidMedianLayer])
                .SetData(emptyMedian);
            ((SimpleLineLayer)Chart.Layers[
                    (int)ExtrapMethodChartLayer.ValidMedianInnerQuartileLayer])
                .SetData(emptyMedian);

            ((SimpleRectangleLayer)Chart.Layers[
                    (int)ExtrapMethodChartLayer.InvalidMedianLayer])
                .SetData(emptyMedian);
            ((SimpleLineLayer)Chart.Layers[
                    (int)ExtrapMethodChartLayer.
                       InvalidMedianInnerQuartileLayer])
                .SetData(emptyMedian);
            return;
         }

         // UnitNormalized25 sets the bin count; the median, 75th and Z arrays are indexed with the
         // same values.
         var nbCount = _normalizedData.UnitNormalized25.Length;

         var validMedianLayer = new List<XyData>();
         var invalidMedianLayer = new List<XyData>();
         var validMedianInnerQuartileLayer = new List<XyData>();
         var invalidMedianInnerQuartileLayer = new List<XyData>();

         for (var nb = 0; nb < nbCount; nb++)
         {
            if (_normalizedData.ValidZDataIndex.Contains(nb))
            {
               //valid median index list contains current index
               validMedianLayer.Add(new XyData(
                  _normalizedData.UnitNormalizedMedian[nb],
                  _normalizedData.UnitNormalizedZ[nb]));
               // The NaN point after each entry keeps consecutive bins apart instead of joining
               // them.
               validMedianLayer.Add(new XyData(double.NaN, double.NaN));

               validMedianInnerQuartileLayer.Add(new XyData(
                  _normalizedData.UnitNormalized25[nb],
                  _normalizedData.UnitNormalizedZ[nb]));

               validMedianInnerQuartileLayer.Add(new XyData(
                  _normalizedData.UnitNormalized75[nb],
                  _normalizedData.UnitNormalizedZ[nb]));

               validMedianInnerQuartileLayer.Add(new XyData(double.NaN, double.NaN));
            }
            else
            {
               invalidMedianLayer.Add(new XyData(
                  _normalizedData.UnitNormalizedMedian[nb],
                  _normalizedData.UnitNormalizedZ[nb]));
               invalidMedianLayer.Add(new XyData(double.NaN, double.NaN));

               invalidMedianInnerQuartileLayer.Add(new XyData(
                  _normalizedData.UnitNormalized25[nb],
                  _normalizedData.UnitNormalizedZ[nb]));

               invalidMedianInnerQuartileLayer.Add(new XyData(
                  _normalizedData.UnitNormalized75[nb],
                  _normalizedData.UnitNormalizedZ[nb]));

               invalidMedianInnerQuartileLayer.Add(new XyData(double.NaN, double.NaN));
            }
         }

         // A layer that got no points still receives one NaN point, so all four layers are given
         // data on every call.
         if (validMedianLayer.Count == 0)
         {
            validMedianLayer.Add(new XyData(double.NaN, double.NaN));
         }

         if (invalidMedianLayer.Count == 0)
         {
            invalidMedianLayer.Add(new XyData(double.NaN, double.NaN));
         }

         if (validMedianInnerQuartileLayer.Count == 0)
         {
            validMedianInnerQuartileLayer.Add(new XyData(double.NaN, double.NaN));
         }

         if (invalidMedianInnerQuartileLayer.Count == 0)
         {
            invalidMedianInnerQuartileLayer.Add(new XyData(double.NaN,
               double.NaN));
         }

         ((SimpleRectangleLayer)Chart.Layers[(int)ExtrapMethodChartLayer.ValidMedianLayer])
             .SetData(validMedianLayer);
         ((SimpleLineLayer)Chart.Layers[(int)ExtrapMethodChartLayer.ValidMedianInnerQuartileLayer])
             .SetData(validMedianInnerQuartileLayer);

         ((SimpleRectangleLayer)Chart.Layers[(int)ExtrapMethodChartLayer.InvalidMedianLayer])
             .SetData(invalidMedianLayer);
         ((SimpleLineLayer)Chart.Layers[
                 (int)ExtrapMethodChartLayer.InvalidMedianInnerQuartileLayer])
             .SetData(invalidMedianInnerQuartileLayer);
      }

      /// <summary>
      /// Plots every cell of every row of UnitNormalized and pairs it with the same indexes in
      /// CellDepthNormalized. Cells whose value or depth is NaN are skipped.
      /// </summary>
      private void UpdateChartRawCellsData()
      {
         if (Chart == null)
         {
            return;
         }

         if (_normalizedData == null)
         {
            return;
         }

         if (!DataCellsCheckBox.SelectedNativeValue)
         {
            var emptyRawCellsPointCollection = new List<XyData> { new XyData(double.NaN, double.NaN) };
            ((SimpleLineLayer)Chart.Layers[(int)ExtrapMethodChartLayer.RawDataLayer])
                .SetData(emptyRawCellsPointCollection);
            return;
         }

         var nbCount = _normalizedData.UnitNormalized.Length;

         var rawCellsPointCollection = new List<XyData>();

         // ReSharper disable once ForCanBeConvertedToForeach
         for (var nb = 0; nb < nbCount; nb++)
         {
            var valueArrayLength = _normalizedData.UnitNormalized[nb].Length;
            for (var i = 0; i < valueArrayLength; i++)
            {
               var value = _normalizedData.UnitNormalized[nb][i];
               var depth = _normalizedData.CellDepthNormalized[nb][i];
               if (double.IsNaN(value) || double.IsNaN(depth))
               {
                  continue;
               }

               // The depth is drawn as 1 - depth, so a normalized depth of 0.3 appears at 0.7. The
               // following NaN point keeps the line layer from joining one cell to the next.
               rawCellsPointCollection.Add(new XyData(value, 1.0 - depth));
               rawCellsPointCollection.Add(new XyData(double.NaN, double.NaN));
            }
         }

         if (rawCellsPointCollection.Count == 0)
         {
            rawCellsPointCollection.Add(new XyData(double.NaN, double.NaN));
         }

         ((SimpleLineLayer)Chart.Layers[(int)ExtrapMethodChartLayer.RawDataLayer])
             .SetData(rawCellsPointCollection);
      }

      /// <summary>
      /// Draws only the first cell, index 0, of each row, with the same NaN skipping and 1 - depth
      /// flip as the data cells layer; each row must therefore hold at least one cell.
      /// </summary>
      private void UpdateChartSurfaceCellsData()
      {
         if (Chart == null)
         {
            return;
         }

         if (_normalizedData == null)
         {
            return;
         }

         if (!SurfaceCellsCheckBox.SelectedNativeValue)
         {
            var emptySurfaceCellsPointCollection = new List<XyData> { new XyData(double.NaN, double.NaN) };
            ((SimpleCircleLayer)Chart.Layers[(int)ExtrapMethodChartLayer.SurfaceCellsLayer]).SetData(
               emptySurfaceCellsPointCollection);
            return;
         }

         var surfaceCellsPointCollection = new List<XyData>();

         var nbCount = _normalizedData.UnitNormalized.Length;

         for (var nb = 0; nb < nbCount; nb++)
         {
            var value = _normalizedData.UnitNormalized[nb][0];
            var depth = _normalizedData.CellDepthNormalized[nb][0];
            if (double.IsNaN(value) || double.IsNaN(depth))
            {
               continue;
            }

            surfaceCellsPointCollection.Add(new XyData(value, 1.0 - depth));
            surfaceCellsPointCollection.Add(new XyData(double.NaN, double.NaN));
         }

         if (surfaceCellsPointCollection.Count == 0)
         {
            surfaceCellsPointCollection.Add(new XyData(double.NaN, double.NaN));
         }

         ((SimpleCircleLayer)Chart.Layers[
                 (int)ExtrapMethodChartLayer.SurfaceCellsLayer])
             .SetData(surfaceCellsPointCollection);
      }

      /// <summary>
      /// Sets the control enabling before the flag check, so this also happens while
      /// ExtrapDischargeSensitivityChanged switches to Manual. When the handlers are active, it
      /// reruns the fit, which in Automatic mode writes the automatic methods and exponent into the
      /// fields. It then refreshes the sensitivity table and the fit line.
      /// </summary>
      private void FitMethodChanged()
      {
         var fitMethod = FitMethodType.SelectedNativeValue;

         IsEnableControls = fitMethod == FitMethod.Manual;

         if (!_updateOnPropertyChanged)
         {
            return;
         }

         if (_normalizedData == null)
         {
            return;
         }

         GetSelectFit();

         if (_selectFit == null)
         {
            return;
         }

         CalculateExtrapQSensitivity();

         if (_extrapQSensitivity == null)
         {
            return;
         }

         UpdateQSensitivityTable();
         UpdateChartFitData();
      }

      /// <summary>
      /// Keeps top and bottom a valid pair before recalculating. A PowerFit top needs a PowerFit
      /// bottom; any other top needs a non-PowerFit bottom, so a PowerFit bottom is set to NoSlip.
      /// After changing the bottom it returns and relies on that assignment's notification to run
      /// BottomExtrapolationMethodChanged, which then finds a valid pair and recalculates. Example:
      /// the top changes to Constant while the bottom is PowerFit, so the bottom becomes NoSlip.
      /// </summary>
      private void TopExtrapolationMethodChanged()
      {
         if (!_updateOnPropertyChanged)
         {
            return;
         }

         if (_normalizedData == null)
         {
            return;
         }

         if (TopExtrapolationMethodType.SelectedNativeValue == ExtrapolationMethod.PowerFit)
         {
            if (BottomExtrapolationMethodType.SelectedNativeValue != ExtrapolationMethod.PowerFit)
            {
               BottomExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.PowerFit;
               return;
            }
         }
         else
         {
            if (TopExtrapolationMethodType.SelectedNativeValue != ExtrapolationMethod.PowerFit)
            {
               if (BottomExtrapolationMethodType.SelectedNativeValue ==
                   ExtrapolationMethod.PowerFit)
               {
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

         CalculateExtrapQSensitivity();

         if (_extrapQSensitivity == null)
         {
            return;
         }

         UpdateQSensitivityTable();
         UpdateChartFitData();
      }

      /// <summary>
      /// Mirrors the top handler. A PowerFit bottom forces a PowerFit top, and a NoSlip bottom
      /// under a PowerFit top sets the top to Constant. After such a change, the top handler,
      /// started by that assignment's notification, does the recalculation.
      /// </summary>
      private void BottomExtrapolationMethodChanged()
      {
         if (!_updateOnPropertyChanged)
         {
            return;
         }

         if (_normalizedData == null)
         {
            return;
         }

         if (BottomExtrapolationMethodType.SelectedNativeValue == ExtrapolationMethod.PowerFit)
         {
            if (TopExtrapolationMethodType.SelectedNativeValue != ExtrapolationMethod.PowerFit)
            {
               TopExtrapolationMethodType.SelectedNativeValue = ExtrapolationMethod.PowerFit;
               return;
            }
         }
         else
         {
            if (BottomExtrapolationMethodType.SelectedNativeValue != ExtrapolationMethod.PowerFit)
            {
               if (TopExtrapolationMethodType.SelectedNativeValue ==
                   ExtrapolationMethod.PowerFit)
               {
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

         CalculateExtrapQSensitivity();

         if (_extrapQSensitivity == null)
         {
            return;
         }

         UpdateQSensitivityTable();
         UpdateChartFitData();
      }

      /// <summary>
      /// The check box handlers only redraw their own layers. They do not check
      /// _updateOnPropertyChanged and instead rely on the null checks inside the UpdateChart*
      /// methods.
      /// </summary>
      private void MedianCheckBoxPropertyChanged()
      {
         UpdateChartMedianData();
      }

      /// <summary>
      /// Redraws the fit line and, when the box is checked, resets the axis ranges from the fit.
      /// </summary>
      private void FitCheckBoxPropertyChanged()
      {
         UpdateChartFitData();
      }

      /// <summary>
      /// Rebuilds the whole data cells layer, walking every cell again.
      /// </summary>
      private void DataCellsCheckBoxPropertyChanged()
      {
         UpdateChartRawCellsData();
      }

      private void SurfaceCellsCheckBoxPropertyChanged()
      {
         // Rebuilds the surface cells layer from the first cell of each row.
         UpdateChartSurfaceCellsData();
      }
   }
}
