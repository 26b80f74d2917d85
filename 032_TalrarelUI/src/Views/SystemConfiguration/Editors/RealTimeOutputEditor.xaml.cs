/*
 * Code-behind for the real-time output dialog, plus a per-channel model for its analog outputs.
 * Each RealTimeOutputEditorAnalogChannelModel is built from a stored
 * AnalogOutputChannelConfiguration, cross-validates its min and max scaling values, and derives
 * its display unit from the selected output variable and the editor model's units configuration.
 * On OK the window validates and refuses SDI-12 Profile2 on instruments whose version is below
 * 3101. It then writes the selected output type's settings, the analog channels and the units into
 * the shared DeviceConfiguration and saves it. Two buttons reset every unit selection to one
 * family.
 */
using System.Linq;
using System.Windows;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    /// <summary>
    /// The unit shown for a channel is recomputed only when DataVariable changes or SyncUnits is
    /// called, because it depends on the editor model's units configuration, which this class does
    /// not observe.
    /// </summary>
    public class RealTimeOutputEditorAnalogChannelModel : ModelBase
    {
        private readonly RealTimeOutputEditorModel _editorModel;
        private AnalogOutputVariable _dataVariable;
        private Framework.Units.IUnitOfMeasurement _unitOfMeasurement;

        public RealTimeOutputEditorAnalogChannelModel(RealTimeOutputEditorModel editorModel, AnalogOutputChannelConfiguration channelConfiguration)
        {
            _editorModel = editorModel;
            _dataVariable = channelConfiguration.DataVariable;
            ChannelNumber = channelConfiguration.ChannelNumber;

            // Both bounds accept any double, shown with two decimals, and share one change
            // callback, so editing either bound re-checks the pair.
            MinValue = new ValidatedDouble("F2", true, double.MinValue, double.MaxValue, MinMaxValuesChanged);
            MaxValue = new ValidatedDouble("F2", true, double.MinValue, double.MaxValue, MinMaxValuesChanged);

            // Both validators already exist before either value is assigned, since the shared
            // callback reads MinValue and MaxValue together.
            MinValue.Value = channelConfiguration.MinValue;
            MaxValue.Value = channelConfiguration.MaxValue;
            
            // The field was set directly above, bypassing the DataVariable setter, so the initial
            // unit has to be computed explicitly here.
            SyncUnits();
        }

        public int ChannelNumber { get; private set; }
        public ValidatedDouble MinValue { get; private set; }
        public ValidatedDouble MaxValue { get; private set; }

        public AnalogOutputVariable DataVariable
        {
            get { return _dataVariable; }
            set
            {
                // An equal assignment returns early, avoiding both a change notification and a
                // unit lookup.
                if (_dataVariable == value)
                {
                    return;
                }

                _dataVariable = value;
                this.NotifyPropertyChanged("DataVariable");
                SyncUnits();
            }
        }

        public Framework.Units.IUnitOfMeasurement UnitOfMeasurement
        {
            get { return _unitOfMeasurement; }
            set
            {
                if (_unitOfMeasurement == value)
                {
                    return;
                }

                _unitOfMeasurement = value;
                this.NotifyPropertyChanged("UnitOfMeasurement");
            }
        }

        public void SyncUnits()
        {
            // The units configuration is fetched from the editor model on every call, so the
            // current unit selections there are used rather than ones captured at construction.
            this.UnitOfMeasurement = AnalogOutputVariableTranslatorAndUnitsMapper.GetUnitOfMeasurement(_dataVariable, _editorModel.GetUnitsConfiguration());
        }

        private void MinMaxValuesChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            // The shared error is cleared when either bound already fails its own check, leaving
            // that bound's own error to show, or when min is strictly below max. For example, min
            // 4 and max 20 give no error, while min 5 and max 5 set ValidationError_MinMaxValue on
            // both.
            string errorMessage = (!MinValue.IsValidStandalone || !MaxValue.IsValidStandalone || MinValue.Value < MaxValue.Value) ? null : Lang.ValidationError_MinMaxValue;
            MinValue.SetGlobalErrorMessage(errorMessage);
            MaxValue.SetGlobalErrorMessage(errorMessage);
        }

        public bool CheckIsValid()
        {
            // A channel set to NoOutput counts as valid whatever its bounds hold, because its
            // edited bounds are not saved.
            return this.DataVariable == AnalogOutputVariable.NoOutput || (this.MinValue.IsValid && this.MaxValue.IsValid);
        }
    }

	public sealed partial class RealTimeOutputEditor : MvvmWindow<RealTimeOutputEditorModel>
    {
        public RealTimeOutputEditor(SystemConfigurationViewModel systemConfigurationViewModel)
		{
			this.InitializeComponent();
            this.ViewModel = new RealTimeOutputEditorModel(systemConfigurationViewModel);
		}

		private void CloseButtonClick(object sender, RoutedEventArgs e)
		{
		    this.Close();
		}

		private void OkButtonClick(object sender, RoutedEventArgs e)
		{
            if (!this.ViewModel.CheckIsValid())
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Checked only after general validation; showing this message returns without saving
            // and keeps the dialog open.
            if (this.ViewModel.RealTimeOutputType == RealTimeOutputType.Sdi12 && this.ViewModel.Sdi12OutputFormat == Sdi12OutputFormat.Profile2 && this.ViewModel.SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.InstrumentVersion < 3101)
            {
                MessageBox.Show(this, Lang.HelpPopup_RealTimeData_Sdi12Profile2WarningMessage, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
	        
            try
            {
                DeviceConfiguration deviceConfiguration = this.ViewModel.SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration;
                deviceConfiguration.RealTimeOutputType = this.ViewModel.RealTimeOutputType;
                deviceConfiguration.OutputCoordinateSystem = this.ViewModel.RealTimeOutputIqCoordinateSystem;
                // Only the settings of the selected output type are copied; the fields belonging
                // to the other types keep their previous values in the configuration.
                switch (this.ViewModel.RealTimeOutputType)
                {
                    case RealTimeOutputType.Modbus:
                        deviceConfiguration.ModbusAddress = this.ViewModel.ModbusAddress.Value;
                        deviceConfiguration.ModbusBaudRate = this.ViewModel.ModbusBaudRate;
                        deviceConfiguration.ModbusParity = this.ViewModel.ModbusParity;
                        deviceConfiguration.ModbusFloatFormat = this.ViewModel.ModbusFloatFormat;
                        break;
                    case RealTimeOutputType.Sdi12:
                        deviceConfiguration.Sdi12Address = this.ViewModel.Sdi12Address.Value;
                        deviceConfiguration.Sdi12OutputFormat = this.ViewModel.Sdi12OutputFormat;
                        break;
                    case RealTimeOutputType.Analog:
                        deviceConfiguration.AnalogOutputType = this.ViewModel.AnalogOutputType;

                        // Each visible channel becomes a new configuration built with the current
                        // units. NoOutput channels get the placeholder range 0 to 1 instead of
                        // their edited bounds, which CheckIsValid skipped.
                        var unitsConfiguration = this.ViewModel.GetUnitsConfiguration();
                        deviceConfiguration.AnalogOutputChannels = this.ViewModel.AnalogOutputVisibleChannelConfigurations
                            .Select(c => new AnalogOutputChannelConfiguration(c.ChannelNumber, c.DataVariable,
                                          c.DataVariable == AnalogOutputVariable.NoOutput ? 0 : c.MinValue.Value,
                                          c.DataVariable == AnalogOutputVariable.NoOutput ? 1 : c.MaxValue.Value, unitsConfiguration)).ToArray();
                        break;
                }

                // Units are written for every output type, not only for analog output.
                deviceConfiguration.UnitsConfiguration = this.ViewModel.GetUnitsConfiguration();

                deviceConfiguration.RealTimeOutputSettingsChanged = true;

                this.ViewModel.Resolver.Resolve<MainWindow>();
                this.ViewModel.SystemConfigurationViewModel.SaveChanges();
                // Closing comes only after a successful save, so an exception absorbed by the
                // handler below leaves the dialog open for another attempt.
                this.Close();
            }
            catch (System.Exception exception)
            {
                if (!GlobalUtilities.HandleCommonExceptionTypes(this, exception))
                {
                    throw;
                }
            }
		}

		private void SetDefaultMetricUnits(object sender, RoutedEventArgs e)
		{
		    this.SetDefaultUnits(0);
		}

		private void SetDefaultEnglishUnits(object sender, RoutedEventArgs e)
		{
            this.SetDefaultUnits(10);
		}

		/// <summary>
		/// For each of the seven measurement types, picks the first unit whose IqUnitId matches;
		/// the metric button passes 0 and the English button passes 10. First throws
		/// InvalidOperationException if a type has no unit with that id.
		/// </summary>
		private void SetDefaultUnits(int unitsId)
		{
            this.ViewModel.UnitsDepth = Framework.Units.LengthMeasurementType.Instance.IqUnits.Where(u => u.IqUnitId == unitsId).First();
            this.ViewModel.UnitsVelocity = Framework.Units.VelocityMeasurementType.Instance.IqUnits.Where(u => u.IqUnitId == unitsId).First();
            this.ViewModel.UnitsFlow = Framework.Units.FlowMeasurementType.Instance.IqUnits.Where(u => u.IqUnitId == unitsId).First();
            this.ViewModel.UnitsVolume = Framework.Units.VolumeMeasurementType.Instance.IqUnits.Where(u => u.IqUnitId == unitsId).First();
            this.ViewModel.UnitsArea = Framework.Units.AreaMeasurementType.Instance.IqUnits.Where(u => u.IqUnitId == unitsId).First();
            this.ViewModel.UnitsTemperature = Framework.Units.TemperatureMeasurementType.Instance.IqUnits.Where(u => u.IqUnitId == unitsId).First();
            this.ViewModel.UnitsPressure = Framework.Units.PressureMeasurementType.Instance.IqUnits.Where(u => u.IqUnitId == unitsId).First();
		}

        private void ComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }
	}
}
