/*
 * Lets the user edit minimum and maximum limits for a chart's Y and Z axes, plus two auto-scale
 * flags. The window closes with DialogResult true only when every limit passes validation. It
 * builds its own model from the values of the one it is given, so edits land on new
 * ValidatedDouble objects. Each axis pair shares one change handler that compares the minimum with
 * the maximum and sets a single shared error message on both fields. CheckIsValid then decides
 * whether OK may close the window.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Dialogs.ChartXYScaleConfiguration
{
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Retained for refactoring at a later time.")]
    public sealed partial class ChartXYScaleConfiguration
    {
        /// <summary>
        /// Reads .Value from each incoming field and passes the two flags in Z-then-Y order to
        /// match the model constructor's parameter order.
        /// </summary>
        public ChartXYScaleConfiguration(IResolver resolver, ChartXYScaleConfigurationModel configModel)
        {
            InitializeComponent();
            ViewModel = new ChartXYScaleConfigurationModel(resolver, configModel.YaxisMinimum.Value, configModel.YaxisMaximum.Value, configModel.ZaxisMinimum.Value, configModel.ZaxisMaximum.Value, configModel.AutoScaleZAxis, configModel.AutoScaleYAxis);
        }

        /// <summary>
        /// Invalid entries show a warning and return early, which leaves the window open so the
        /// user can correct them.
        /// </summary>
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

        private void AutoXClicked(object sender, RoutedEventArgs e)
        {
        }

        private void AutoYClicked(object sender, RoutedEventArgs e)
        {
        }

    }

    public sealed class ChartXYScaleConfigurationModel : ControlModelBase
    {

        /// <summary>
        /// The validated fields are created with their change handlers before they are given
        /// values. The auto-scale flags are written straight to their backing fields, so no
        /// PropertyChanged is raised during construction.
        /// </summary>
        public ChartXYScaleConfigurationModel(IResolver resolver, double ymin, double ymax, double zmin, double zmax, bool autoScaleZ, bool autoScaleY)
            : base(resolver)
        {
            ZaxisMinimum = new ValidatedDouble("F3", false, valueChangedEventHandler: ZaxisChanged);
            ZaxisMaximum = new ValidatedDouble("F3", false, valueChangedEventHandler: ZaxisChanged);
            YaxisMinimum = new ValidatedDouble("F3", false, valueChangedEventHandler: YaxisChanged);
            YaxisMaximum = new ValidatedDouble("F3", false, valueChangedEventHandler: YaxisChanged);
            ZaxisMinimum.Value = zmin;
            ZaxisMaximum.Value = zmax;
            YaxisMinimum.Value = ymin;
            YaxisMaximum.Value = ymax;
            _autoScaleYAxis = autoScaleY;
            _autoScaleZAxis = autoScaleZ;
        }

        public ValidatedDouble ZaxisMinimum { get; set; }        
        public ValidatedDouble ZaxisMaximum { get; set; }
        public ValidatedDouble YaxisMinimum { get; set; }
        public ValidatedDouble YaxisMaximum { get; set; }

        private bool _autoScaleYAxis;
        public bool AutoScaleYAxis
        {
            get { return _autoScaleYAxis; }
            set
            {
                // An unchanged value returns early so bound views are not notified for nothing.
                if (value == _autoScaleYAxis) return;
                _autoScaleYAxis = value;
                NotifyPropertyChanged("AutoScaleYAxis");
            }
        }

        private bool _autoScaleZAxis;
        public bool AutoScaleZAxis
        {
            get { return _autoScaleZAxis; }
            set
            {
                if (value == _autoScaleZAxis) return;
                _autoScaleZAxis = value;
                NotifyPropertyChanged("AutoScaleZAxis");
            }
        }

        /// <summary>
        /// Runs the cross-field check only when both Z fields are valid on their own, and treats
        /// NaN as an empty value. For example, min 5 with max 2, or both set to 4, gives the scale
        /// error because of the &gt;= test. One NaN side gives a missing-value message, and two NaN
        /// sides give none.
        /// </summary>
        private void ZaxisChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            string error = null;
            if (ZaxisMinimum.IsValidStandalone && ZaxisMaximum.IsValidStandalone)
            {
                if (!double.IsNaN(ZaxisMinimum.Value) && !double.IsNaN(ZaxisMaximum.Value) && ZaxisMinimum.Value >= ZaxisMaximum.Value)
                    error = Lang.ChartXYScaleConfiguration_ScaleConfigurationError;
                else if (!double.IsNaN(ZaxisMinimum.Value) && double.IsNaN(ZaxisMaximum.Value)) error = Lang.ChartXYScaleConfiguration_MinimumValueMissing;
                else if (double.IsNaN(ZaxisMinimum.Value) && !double.IsNaN(ZaxisMaximum.Value)) error = Lang.ChartXYScaleConfiguration_MaximumValueMissing;
            }

            // Both fields receive the same message, and null is how this check reports that the
            // pair is consistent.
            ZaxisMinimum.SetGlobalErrorMessage(error);
            ZaxisMaximum.SetGlobalErrorMessage(error);
        }

        private void YaxisChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            string error = null;
            if (YaxisMinimum.IsValidStandalone && YaxisMaximum.IsValidStandalone)
            {
                if (!double.IsNaN(YaxisMinimum.Value) && !double.IsNaN(YaxisMaximum.Value) && YaxisMinimum.Value >= YaxisMaximum.Value)
                    error = Lang.ChartXYScaleConfiguration_ScaleConfigurationError;
                else if (!double.IsNaN(YaxisMinimum.Value) && double.IsNaN(YaxisMaximum.Value)) error = Lang.ChartXYScaleConfiguration_MinimumValueMissing;
                else if (double.IsNaN(YaxisMinimum.Value) && !double.IsNaN(YaxisMaximum.Value)) error = Lang.ChartXYScaleConfiguration_MaximumValueMissing;
            }

            YaxisMinimum.SetGlobalErrorMessage(error);
            YaxisMaximum.SetGlobalErrorMessage(error);
        }

        /// <summary>
        /// True only when all four fields are valid; OkButtonClick calls this before closing.
        /// </summary>
        public bool CheckIsValid()
        {
            return (ZaxisMinimum.IsValid && ZaxisMaximum.IsValid && YaxisMinimum.IsValid && YaxisMaximum.IsValid);
        }

    }
}
