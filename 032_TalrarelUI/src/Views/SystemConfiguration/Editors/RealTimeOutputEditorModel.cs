/*
 * Holds an editable copy of a device's real-time output settings (Modbus, SDI-12, analog channels,
 * units and coordinate system) for the system configuration editor. The constructor reads every
 * value once from the snapshot's DeviceConfiguration into private fields and validators. Property
 * setters change these copies, not the device configuration, and raise change notifications. Unit
 * setters also push the change to each analog channel model through SyncChannelUnits, which relies
 * on the channel list built in the constructor. CheckIsValid checks only the inputs of the
 * selected output type, and GetUnitsConfiguration packs the current unit choices into a new
 * UnitsConfiguration.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Unity;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Framework.Units;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    /// <summary>
    /// View model for the real time output editor.
    /// </summary>
    public class RealTimeOutputEditorModel : ControlModelBase
    {
        #region Private members

        /// <summary>
        /// Editor-local copies of the device configuration values, loaded in the constructor; edits
        /// made through the properties land here and leave the DeviceConfiguration object
        /// untouched.
        /// </summary>
        private RealTimeOutputType _realTimeOutputType;
        private ModbusBaudRate _modbusBaudRate;
        private ModbusParity _modbusParity;
        private ModbusFloatFormat _modbusFloatFormat;
        private AnalogOutputType _analogOutputType;
        private IUnitOfMeasurement _unitsDepth;
        private IUnitOfMeasurement _unitsVelocity;
        private IUnitOfMeasurement _unitsFlow;
        private IUnitOfMeasurement _unitsVolume;
        private IUnitOfMeasurement _unitsArea;
        private IUnitOfMeasurement _unitsTemperature;
        private IUnitOfMeasurement _unitsSoundSpeed;
        private IUnitOfMeasurement _unitsPressure;
        /// <summary>
        /// Backing field for the output coordinate system; it is loaded from
        /// DeviceConfiguration.OutputCoordinateSystem, whatever ShowCoordinateSystem says.
        /// </summary>
        private IqCoordinateSystem _realTimeOutputIqCoordinateSystem;
        private Sdi12OutputFormat _sdi12OutputFormat;

        #endregion

        /// <summary>
        /// The constructor writes the backing fields directly instead of going through the
        /// properties, so no change notification fires and SyncChannelUnits never runs before the
        /// channel list exists.
        /// </summary>
        public RealTimeOutputEditorModel(SystemConfigurationViewModel systemConfigurationViewModel)
            : base(systemConfigurationViewModel.Resolver)
        {
            SystemConfigurationViewModel = systemConfigurationViewModel;

            // Resolver is the one passed to the base constructor from the system configuration
            // view model, so it is usable here.
            AppContext = Resolver.Resolve<AppContextModel>();

            // Every value below is read from this one DeviceConfiguration instance of the
            // snapshot.
            var deviceConfiguration = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration;

            // The validator is built with the limits 1 and 247 first; the device's stored address
            // is assigned to its Value further down.
            ModbusAddress = new ValidatedInt32(1, 247);

            // Built with the arguments 1 and 1 and a character set from
            // UiUtilities.GetAsciiCharacters; its Value is assigned after the fields are loaded.
            Sdi12Address = new ValidatedString(1,
                                                1,
                                                UiUtilities.GetAsciiCharacters(true, true, true, false, false).ToCharArray());

            _realTimeOutputType = deviceConfiguration.RealTimeOutputType;
            _modbusBaudRate = deviceConfiguration.ModbusBaudRate;
            _modbusParity = deviceConfiguration.ModbusParity;
            _modbusFloatFormat = deviceConfiguration.ModbusFloatFormat;
            _analogOutputType = deviceConfiguration.AnalogOutputType;
            // All eight unit fields come from the same UnitsConfiguration and are handed back in
            // the same order by GetUnitsConfiguration.
            _unitsDepth = deviceConfiguration.UnitsConfiguration.DepthUnits;
            _unitsVelocity = deviceConfiguration.UnitsConfiguration.VelocityUnits;
            _unitsFlow = deviceConfiguration.UnitsConfiguration.FlowUnits;
            _unitsVolume = deviceConfiguration.UnitsConfiguration.VolumeUnits;
            _unitsArea = deviceConfiguration.UnitsConfiguration.AreaUnits;
            _unitsTemperature = deviceConfiguration.UnitsConfiguration.TemperatureUnits;
            _unitsSoundSpeed = deviceConfiguration.UnitsConfiguration.SoundSpeedUnits;
            _unitsPressure = deviceConfiguration.UnitsConfiguration.PressureUnits;
            _realTimeOutputIqCoordinateSystem = deviceConfiguration.OutputCoordinateSystem;
            _sdi12OutputFormat = deviceConfiguration.Sdi12OutputFormat;

            ModbusAddress.Value = deviceConfiguration.ModbusAddress;

            // Trim removes leading and trailing whitespace from the stored address before it
            // reaches the validator, so padding in the device configuration is not part of the
            // edited value.
            Sdi12Address.Value = deviceConfiguration.Sdi12Address.Trim();

            // Each device channel gets a model that holds a reference to this editor. ToList
            // materialises the models once, so SyncChannelUnits and CheckIsValid work on the same
            // instances. A deferred query would build fresh models on each enumeration and lose
            // their edits.
            AnalogOutputVisibleChannelConfigurations = (from c in deviceConfiguration.AnalogOutputChannels
                                                        select new RealTimeOutputEditorAnalogChannelModel(this, c)).ToList().AsReadOnly();

            // These three flags are copied once from the device configuration and have private
            // setters that send no notification, so they do not change while the editor is open.
            ShowCoordinateSystem = deviceConfiguration.IsOutputCoordinateSystemEnabled;
            ShowSdiOutputOptions = deviceConfiguration.ShowSdiOutputFormatOptions;
            SdiProfileOptionEnabled = deviceConfiguration.IsEliteOptionEnabled;
        }

        /// <summary>
        /// Kept so code holding the editor can reach the snapshot that the values were read from.
        /// </summary>
        public SystemConfigurationViewModel SystemConfigurationViewModel { get; private set; }
        public AppContextModel AppContext { get; private set; }
        public ValidatedInt32 ModbusAddress { get; private set; }
        public ValidatedString Sdi12Address { get; private set; }
        public bool ShowCoordinateSystem { get; private set; }
        public bool ShowSdiOutputOptions { get; private set; }
        public bool SdiProfileOptionEnabled { get; private set; }
        

        /// <summary>
        /// Coordinate system for real time output
        /// </summary>
        public IqCoordinateSystem RealTimeOutputIqCoordinateSystem
        {
            get { return _realTimeOutputIqCoordinateSystem; }

            set
            {
                // Assigning the current value returns early so no PropertyChanged is raised for a
                // no-op; every setter in this class follows the same guard.
                if (_realTimeOutputIqCoordinateSystem == value)
                {
                    return;
                }

                _realTimeOutputIqCoordinateSystem = value;
                NotifyPropertyChanged("RealTimeOutputIqCoordinateSystem");
            }
        }

        public Sdi12OutputFormat Sdi12OutputFormat
        {
            get { return _sdi12OutputFormat; }

            set
            {
                if (_sdi12OutputFormat == value)
                {
                    return;
                }

                _sdi12OutputFormat = value;
                NotifyPropertyChanged("Sdi12OutputFormat");
            }
        }

        public RealTimeOutputType RealTimeOutputType
        {
            get { return _realTimeOutputType; }

            set
            {
                if (_realTimeOutputType == value)
                {
                    return;
                }

                _realTimeOutputType = value;
                NotifyPropertyChanged("RealTimeOutputType");
            }
        }

        public ModbusBaudRate ModbusBaudRate
        {
            get { return _modbusBaudRate; }

            set
            {
                if (_modbusBaudRate == value)
                {
                    return;
                }

                _modbusBaudRate = value;
                NotifyPropertyChanged("ModbusBaudRate");
            }
        }

        public ModbusParity ModbusParity
        {
            get { return _modbusParity; }

            set
            {
                if (_modbusParity == value)
                {
                    return;
                }

                _modbusParity = value;
                NotifyPropertyChanged("ModbusParity");
            }
        }

        public ModbusFloatFormat ModbusFloatFormat
        {
            get { return _modbusFloatFormat; }

            set
            {
                if (_modbusFloatFormat == value)
                {
                    return;
                }

                _modbusFloatFormat = value;
                NotifyPropertyChanged("ModbusFloatFormat");
            }
        }

        public AnalogOutputType AnalogOutputType
        {
            get { return _analogOutputType; }

            set
            {
                if (_analogOutputType == value)
                {
                    return;
                }

                _analogOutputType = value;
                NotifyPropertyChanged("AnalogOutputType");
            }
        }

        /// <summary>
        /// Read-only list of channel models created in the constructor; its count equals the number
        /// of AnalogOutputChannels in the device configuration.
        /// </summary>
        public IEnumerable<RealTimeOutputEditorAnalogChannelModel> AnalogOutputVisibleChannelConfigurations { get; private set; }

        /// <summary>
        /// Sets the units of measurement for Depth
        /// </summary>
        public IUnitOfMeasurement UnitsDepth
        {
            get { return _unitsDepth; }
            set
            {
                // For IUnitOfMeasurement the comparison is by reference, so a different instance
                // describing the same unit still counts as a change and triggers a resync.
                if (_unitsDepth == value)
                    return;

                _unitsDepth = value;
                NotifyPropertyChanged("UnitsDepth");
                // The notification is raised before the channels resync, so bindings to UnitsDepth
                // update first and then each channel model refreshes its unit.
                SyncChannelUnits();
            }
        }

        /// <summary>
        /// Sets the units of measurement for Velocity
        /// </summary>
        public IUnitOfMeasurement UnitsVelocity
        {
            get { return _unitsVelocity; }
            set
            {
                if (_unitsVelocity == value)
                    return;

                _unitsVelocity = value;
                NotifyPropertyChanged("UnitsVelocity");
                SyncChannelUnits();
            }
        }

        /// <summary>
        /// Sets the units of measurement for Flow
        /// </summary>
        public IUnitOfMeasurement UnitsFlow
        {
            get { return _unitsFlow; }
            set
            {
                if (_unitsFlow == value)
                    return;

                _unitsFlow = value;
                NotifyPropertyChanged("UnitsFlow");
                SyncChannelUnits();
            }
        }

        /// <summary>
        /// Sets the units of measurement for Volume
        /// </summary>
        public IUnitOfMeasurement UnitsVolume
        {
            get { return _unitsVolume; }
            set
            {
                if (_unitsVolume == value)
                    return;

                _unitsVolume = value;
                NotifyPropertyChanged("UnitsVolume");
                SyncChannelUnits();
            }
        }

        /// <summary>
        /// Sets the units of measurement for Area
        /// </summary>
        public IUnitOfMeasurement UnitsArea
        {
            get { return _unitsArea; }
            set
            {
                if (_unitsArea == value)
                    return;

                _unitsArea = value;
                NotifyPropertyChanged("UnitsArea");
                SyncChannelUnits();
            }
        }

        /// <summary>
        /// Gets or sets the units of measurement for Temperature
        /// </summary>
        public IUnitOfMeasurement UnitsTemperature
        {
            get { return _unitsTemperature; }
            set
            {
                if (_unitsTemperature == value)
                    return;

                _unitsTemperature = value;
                NotifyPropertyChanged("UnitsTemperature");
                SyncChannelUnits();
            }
        }

        /// <summary>
        /// Gets or sets the units of measurement for sound speed
        /// </summary>
        public IUnitOfMeasurement UnitsSoundSpeed
        {
            get { return _unitsSoundSpeed; }

            set
            {
                if (_unitsSoundSpeed == value)
                {
                    return;
                }

                // This setter raises UnitsSoundSpeed without calling SyncChannelUnits, so channel
                // models are not resynced when only the sound speed unit changes.
                _unitsSoundSpeed = value;

                NotifyPropertyChanged("UnitsSoundSpeed");
            }
        }


        /// <summary>
        /// Gets and sets the units for pressure
        /// </summary>
        public IUnitOfMeasurement UnitsPressure
        {
            get { return _unitsPressure; }

            set
            {
                if (_unitsPressure == value)
                {
                    return;
                }

                _unitsPressure = value;

                NotifyPropertyChanged("UnitsPressure");
                // As with the other unit setters except sound speed, the channel models are
                // refreshed after the notification.
                SyncChannelUnits();
            }
        }

        /// <summary>
        /// List of depth units
        /// </summary>
        public IEnumerable<IUnitOfMeasurement> UnitsDepthList { get { return LengthMeasurementType.Instance.IqUnits; } }

        /// <summary>
        /// List of velocity units
        /// </summary>
        public IEnumerable<IUnitOfMeasurement> UnitsVelocityList { get { return VelocityMeasurementType.Instance.IqUnits; } }

        /// <summary>
        /// List of flow units
        /// </summary>
        public IEnumerable<IUnitOfMeasurement> UnitsFlowList { get { return FlowMeasurementType.Instance.IqUnits; } }

        /// <summary>
        /// List of volume units
        /// </summary>
        public IEnumerable<IUnitOfMeasurement> UnitsVolumeList { get { return VolumeMeasurementType.Instance.IqUnits; } }

        /// <summary>
        /// List of area units
        /// </summary>
        public IEnumerable<IUnitOfMeasurement> UnitsAreaList { get { return AreaMeasurementType.Instance.IqUnits; } }

        /// <summary>
        /// List of temperature units
        /// </summary>
        public IEnumerable<IUnitOfMeasurement> UnitsTemperatureList { get { return TemperatureMeasurementType.Instance.IqUnits; } }

        /// <summary>
        /// List of sound speed units
        /// </summary>
        public IEnumerable<IUnitOfMeasurement> UnitsSoundSpeedList { get { return SoundSpeedMeasurementType.Instance.IqUnits; } }

        /// <summary>
        /// List of pressure units
        /// </summary>
        public static IEnumerable<IUnitOfMeasurement> UnitsPressureList { get { return PressureMeasurementType.Instance.IqUnits; } }

        /// <summary>
        /// Sync each channel's selected unit with changes in unit settings
        /// </summary>
        public void SyncChannelUnits()
        {
            // Walks the list materialised in the constructor and asks each channel to refresh;
            // with no analog channels the loop does nothing.
            foreach (var channel in AnalogOutputVisibleChannelConfigurations)
            {
                channel.SyncUnits();
            }
        }

        /// <summary>
        /// Builds a UnitsConfiguration object from the current screen values.
        /// </summary>
        public UnitsConfiguration GetUnitsConfiguration()
        {
            // Arguments follow the order the constructor reads them: depth, velocity, flow,
            // volume, area, temperature, sound speed, pressure, all taken from the current
            // property values.
            return new UnitsConfiguration(UnitsDepth, UnitsVelocity, UnitsFlow, UnitsVolume, UnitsArea, UnitsTemperature, UnitsSoundSpeed, UnitsPressure);
        }

        /// <summary>
        /// Checks the <see cref="RealTimeOutputEditorModel"/> to see if it is
        /// in a valid state.
        /// </summary>
        public bool CheckIsValid()
        {
            // Only the inputs of the selected output type are checked. For example, with Modbus
            // selected an invalid SDI-12 address does not make the editor invalid.
            if (RealTimeOutputType == RealTimeOutputType.Modbus)
            {
                if (!ModbusAddress.IsValid)
                {
                    return false;
                }
            }
            else if (RealTimeOutputType == RealTimeOutputType.Sdi12)
            {
                if (!Sdi12Address.IsValid)
                {
                    return false;
                }
            }
            else if (RealTimeOutputType == RealTimeOutputType.Analog)
            {
                // All stops at the first channel whose CheckIsValid returns false; an empty
                // channel list counts as valid.
                if (!AnalogOutputVisibleChannelConfigurations.All(c => c.CheckIsValid()))
                {
                    return false;
                }
            }

            // Reached when the selected type's inputs are valid or when the type is none of
            // Modbus, Sdi12 or Analog, which needs no check.
            return true;
        }
    }
}
