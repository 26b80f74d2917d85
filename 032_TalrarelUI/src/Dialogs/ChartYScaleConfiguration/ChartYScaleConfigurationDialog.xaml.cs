/*
 * Lets the user set explicit minimum and maximum values for a chart's left and right Y axes. Each
 * field starts from the chart model's explicit limit or, where none is set, its automatic one. The
 * model keeps the DataChartModel it was given. The two axes are validated independently by
 * handlers that compare each minimum with its maximum. OK closes with DialogResult true only when
 * CheckIsValid passes.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;
using Talrarel.UI.Views.DataManagement;

namespace Talrarel.UI.Dialogs.ChartYScaleConfiguration
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Retained for refactoring at a later time.")]
    public sealed partial class ChartYScaleConfigurationDialog
    {
        public ChartYScaleConfigurationDialog(IResolver resolver, DataChartModel dataChartModel)
        {
            InitializeComponent();
            ViewModel = new ChartYScaleConfigurationDialogModel(resolver, dataChartModel);
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.CheckIsValid() == false)
            {
                //ask to fix errors
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            DialogResult = true;
            Close();
        }
    }

    public sealed class ChartYScaleConfigurationDialogModel : ControlModelBase
    {
        public ChartYScaleConfigurationDialogModel(IResolver resolver, DataChartModel dataChartModel)
            : base(resolver)
        {
            LeftYMin = new ValidatedDouble("F3", false, valueChangedEventHandler: LeftYMinMaxChanged);
            LeftYMax = new ValidatedDouble("F3", false, valueChangedEventHandler: LeftYMinMaxChanged);
            RightYMin = new ValidatedDouble("F3", false, valueChangedEventHandler: RightYMinMaxChanged);
            RightYMax = new ValidatedDouble("F3", false, valueChangedEventHandler: RightYMinMaxChanged);

            // An automatic range of 0 to 0 would fail the minimum-below-maximum check, so the
            // maximum is raised to 1. This writes to the DataChartModel that was passed in, not to
            // a copy.
            if (dataChartModel.LeftYAutoMin == 0 && dataChartModel.LeftYAutoMax == 0)
                dataChartModel.LeftYAutoMax = 1;

            if (dataChartModel.RightYAutoMin == 0 && dataChartModel.RightYAutoMax == 0)
                dataChartModel.RightYAutoMax = 1;

            // A non-null explicit limit takes priority over the automatic one; for example,
            // LeftYMin null with LeftYAutoMin 2.5 shows 2.5.
            LeftYMin.Value = dataChartModel.LeftYMin ?? dataChartModel.LeftYAutoMin;
            LeftYMax.Value = dataChartModel.LeftYMax ?? dataChartModel.LeftYAutoMax;
            RightYMin.Value = dataChartModel.RightYMin ?? dataChartModel.RightYAutoMin;
            RightYMax.Value = dataChartModel.RightYMax ?? dataChartModel.RightYAutoMax;

            DataChartModel = dataChartModel;
        }

        /// <summary>
        /// This is the same instance the constructor received, including any raised automatic
        /// maximum.
        /// </summary>
        public DataChartModel DataChartModel { get; private set; }

        public ValidatedDouble LeftYMin { get; private set; }
        public ValidatedDouble LeftYMax { get; private set; }
        public ValidatedDouble RightYMin { get; private set; }
        public ValidatedDouble RightYMax { get; private set; }

        /// <summary>
        /// Checks the left pair only when each field is valid on its own, treating NaN as empty.
        /// Min &gt;= max gives the range error, a missing max or min gives the matching message,
        /// and two empty fields give none. For example, min 10 with max 10 is rejected.
        /// </summary>
        private void LeftYMinMaxChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            string error = null;
            if (LeftYMin.IsValidStandalone && LeftYMax.IsValidStandalone)
            {
                if (!double.IsNaN(LeftYMin.Value) && !double.IsNaN(LeftYMax.Value) && LeftYMin.Value >= LeftYMax.Value)
                    error = Lang.ChartYScaleConfiguration_Error_LeftYMinMax;
                else if (!double.IsNaN(LeftYMin.Value) && double.IsNaN(LeftYMax.Value)) error = Lang.ChartYScaleConfiguration_Error_LeftYMax;
                else if (!double.IsNaN(LeftYMax.Value) && double.IsNaN(LeftYMin.Value)) error = Lang.ChartYScaleConfiguration_Error_LeftYMin;
            }

            // The shared message is set on both fields, and null means the pair is consistent.
            LeftYMin.SetGlobalErrorMessage(error);
            LeftYMax.SetGlobalErrorMessage(error);
        }

        /// <summary>
        /// Applies the same rules as LeftYMinMaxChanged, to the right axis only.
        /// </summary>
        private void RightYMinMaxChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            string error = null;
            if (RightYMin.IsValidStandalone && RightYMax.IsValidStandalone)
            {
                if (!double.IsNaN(RightYMin.Value) && !double.IsNaN(RightYMax.Value) && RightYMin.Value >= RightYMax.Value)
                    error = Lang.ChartYScaleConfiguration_Error_RightYMinMax;
                else if (!double.IsNaN(RightYMin.Value) && double.IsNaN(RightYMax.Value)) error = Lang.ChartYScaleConfiguration_Error_RightYMax;
                else if (!double.IsNaN(RightYMax.Value) && double.IsNaN(RightYMin.Value)) error = Lang.ChartYScaleConfiguration_Error_RightYMin;
            }

            RightYMin.SetGlobalErrorMessage(error);
            RightYMax.SetGlobalErrorMessage(error);
        }

        /// <summary>
        /// Requires all four fields to be valid, so an error on either axis blocks OK.
        /// </summary>
        public bool CheckIsValid()
        {
            return (LeftYMin.IsValid && LeftYMax.IsValid && RightYMin.IsValid && RightYMax.IsValid);
        }
    }
}
