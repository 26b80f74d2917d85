using System.Linq;
using System.Windows;
using System;

using Unity;
using Talrarel.Framework.UI;
using Talrarel.UI.Utilities.Validation;
using Talrarel.BusinessLogic.Devices;
using Talrarel.BusinessLogic;
using Talrarel.Globals;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    /// <summary>
    /// View Model class to support binding of the TemperatureSalinityEditor to its view. The class properties
    /// can be bound to directly from the WPF XAML implementation.
    /// </summary>
    public sealed class TemperatureSalinityEditorModel : ControlModelBase
    {
        private IqTemperatureMode _waterTemperatureMode;
        private IqSoundSpeedMode _waterSoundSpeedMode;
        private Visibility _isUserTempartureVisible;
        private Visibility _isFixedSoundSpeedVisible;

        #region Constructors

        /// <summary>
        /// Constructor for the <see cref="TemperatureSalinityEditorModel"/> class.
        /// </summary>
        public TemperatureSalinityEditorModel(ISystemConfigurationEditorViewModel systemConfigurationEditorView)
            : base(systemConfigurationEditorView.Resolver)
        {
            SystemConfigurationViewModel = systemConfigurationEditorView;

            AppContext = Resolver.Resolve<AppContextModel>();
            
            // Salinity is limited to 0 to 100 and shown with two decimals.
            WaterSalinity = new ValidatedDouble("F2", true,
                                                             0d,
                                                             100d);
            // The limits are given in base units and converted, so the accepted range follows the
            // display unit.
            WaterUserTemperature = new ValidatedDouble("F2", false,
                                                                    PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(-10d),
                                                                    PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(80d));
            // The upper limit is cast to int after conversion, so any fraction of it is dropped.
            WaterFixedSoundSpeed = new ValidatedDouble("F0", false,
                                                                       PresentationConstants.VelocityUnit.ConvertFromBaseUnit(1d),
                                                                       (int)PresentationConstants.VelocityUnit.ConvertFromBaseUnit(1900d));

            // Backing fields are set directly so no change notifications fire during construction.
            _waterTemperatureMode = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.WaterTemperatureMode;
            _waterSoundSpeedMode = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.WaterSoundSpeedMode;

            // Visibility here depends only on the mode. The setters also require
            // IsTemperatureEnabled or IsSoundSpeedEnabled, and both are set to true below.
            if (_waterTemperatureMode == IqTemperatureMode.User)
            {
                _isUserTempartureVisible = Visibility.Visible;
                try
                {
                    // If the conversion throws, the field falls back to 20 in display units so the
                    // editor can still open.
                    WaterUserTemperature.Value = PresentationConstants.TemperatureUnit.ConvertFromBaseUnit(SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.WaterTemperature);
                }
                catch (Exception)
                {
                    WaterUserTemperature.Value = 20d;
                }
            }
            else
            {
                _isUserTempartureVisible = Visibility.Collapsed;
                // A value of 20 keeps the field filled in case the user later switches to User
                // mode.
                WaterUserTemperature.Value = 20d;
            }

            if (SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.WaterSoundSpeedMode == IqSoundSpeedMode.Fixed)
            {
                _isFixedSoundSpeedVisible = Visibility.Visible;
            }
            else
            {
                _isFixedSoundSpeedVisible = Visibility.Collapsed;
            }
            WaterSalinity.Value = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.WaterSalinity;
            // The cast truncates the converted sound speed to a whole number before display.
            WaterFixedSoundSpeed.Value = (int)PresentationConstants.VelocityUnit.ConvertFromBaseUnit(SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.WaterSoundSpeed);
            // The mode setters read these flags, so they must be true before any binding changes a
            // mode.
            IsTemperatureEnabled = true;
            IsSoundSpeedEnabled = true;
            // While recalculating data from instruments with a version below 2205, ice detection
            // is taken from the recorded file instead of being read directly from the
            // configuration.
            if (SystemConfigurationViewModel.DeviceInfoSnapshot.IsRecalculating && 
                SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.InstrumentVersion < 2205)
            {
                if (SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.FilePathLocal != null)
                {
                    // Recalc of a target workspace or raw data file 
                    var recordedFileInfo = new RecordedFileInfo(SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.FilePathLocal);
                    // When the file has a workspace, its ice detection setting takes precedence
                    // over the configuration.
                    if (recordedFileInfo.WorkspaceFile != null)
                    {
                        IsIceDetectionEnabled = recordedFileInfo.WorkspaceFile.FlowSettingsConfiguration.UseIceDetection;
                    }
                    else
                    {
                        try
                        {
                            IsIceDetectionEnabled = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.FlowSettingsConfiguration.UseIceDetection;
                        }
                        catch (Exception)
                        {
                            // If reading the flow settings throws, ice detection is shown as off.
                            IsIceDetectionEnabled = false;
                        }
                    }

                }
                else
                {
                    // Without a local file path there is nothing to read, so ice detection is off.
                    IsIceDetectionEnabled = false;
                }
            }
            else
            {
                IsIceDetectionEnabled = SystemConfigurationViewModel.DeviceInfoSnapshot.DeviceConfiguration.FlowSettingsConfiguration.UseIceDetection;
            }

            
        }

        /// <summary>
        /// Gets the System Configuration View Model
        /// </summary>
        public ISystemConfigurationEditorViewModel SystemConfigurationViewModel { get; private set; }

        /// <summary>
        /// Gets the AppContextModel
        /// </summary>
        public AppContextModel AppContext { get; private set; }

        /// <summary>
        /// Gets the water salinity value to be displayed
        /// </summary>
        public ValidatedDouble WaterSalinity { get; private set; }

        /// <summary>
        /// Gets the user temperature if mode is user
        /// </summary>
        public ValidatedDouble WaterUserTemperature { get; private set; }

        /// <summary>
        /// Gets the fixed sound speed
        /// </summary>
        public ValidatedDouble WaterFixedSoundSpeed { get; private set; }

        /// <summary>
        /// Gets if user temperature editing is allowed
        /// </summary>
        public bool IsTemperatureEnabled { get; private set; }

        /// <summary>
        /// Gets if fixed sound speed editing is allowed
        /// </summary>
        public bool IsSoundSpeedEnabled { get; private set; }

        /// <summary>
        /// Gets if ice detection is enabled
        /// </summary>
        public bool IsIceDetectionEnabled { get; private set; }
        #endregion

        #region Properties
        /// <summary>
        /// Gets and sets the water temperature mode
        /// </summary>
        public IqTemperatureMode WaterTemperatureMode
        {
            get { return _waterTemperatureMode; }

            set
            {
                if (_waterTemperatureMode == value)
                {
                    return;
                }

                _waterTemperatureMode = value;
                NotifyPropertyChanged("WaterTemperatureMode");

                // The field is shown only in User mode, and only while temperature editing is
                // enabled.
                if ((_waterTemperatureMode == IqTemperatureMode.User) && IsTemperatureEnabled)
                {
                    IsUserTemperatureVisible = Visibility.Visible;
                }
                else
                {
                    IsUserTemperatureVisible = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Gets and sets the user temperature visibility
        /// </summary>
        public Visibility IsUserTemperatureVisible
        {
            get { return _isUserTempartureVisible; }

            set
            {
                // There is no equality guard here, so every assignment raises a notification.
                _isUserTempartureVisible = value;
                NotifyPropertyChanged("IsUserTemperatureVisible");
            }
        }

        /// <summary>
        /// Gets and sets the sound speed mode
        /// </summary>
        public IqSoundSpeedMode WaterSoundSpeedMode
        {
            get { return _waterSoundSpeedMode; }

            set
            {
                if (_waterSoundSpeedMode == value)
                {
                    return;
                }

                _waterSoundSpeedMode = value;
                NotifyPropertyChanged("WaterSoundSpeedMode");

                // The field is shown only in UserFixed mode, and only while sound speed editing is
                // enabled.
                if (_waterSoundSpeedMode == IqSoundSpeedMode.Fixed && IsSoundSpeedEnabled)
                {
                    IsFixedSoundSpeedVisible = Visibility.Visible;
                }
                else
                {
                    IsFixedSoundSpeedVisible = Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Gets and sets the fixed sound speed visibility
        /// </summary>
        public Visibility IsFixedSoundSpeedVisible
        {
            get { return _isFixedSoundSpeedVisible; }

            set
            {
                _isFixedSoundSpeedVisible = value;
                NotifyPropertyChanged("IsFixedSoundSpeedVisible");
            }
        }

        #endregion

        /// <summary>
        /// Checks the <see cref="TemperatureSalinityEditorModel"/> to see if it is
        /// in a valid state.
        /// </summary>
        public bool CheckIsValid()
        {
            // Only the inputs the current mode pair uses are checked. In UserFixed mode the sound
            // speed and salinity are checked, and the user temperature too in User mode.
            if (_waterTemperatureMode == IqTemperatureMode.User && _waterSoundSpeedMode == IqSoundSpeedMode.Computed)
            {
                return WaterSalinity.IsValid && WaterUserTemperature.IsValid;
            }
            else if (_waterTemperatureMode == IqTemperatureMode.Measured && _waterSoundSpeedMode == IqSoundSpeedMode.Computed)
            {
                return WaterSalinity.IsValid;
            }
            else if (_waterSoundSpeedMode == IqSoundSpeedMode.Fixed)
            {
                return WaterFixedSoundSpeed.IsValid && WaterSalinity.IsValid &&
                       (_waterTemperatureMode != IqTemperatureMode.User || WaterUserTemperature.IsValid);
            }
            else
            {
                // Every remaining combination of modes checks salinity only.
                return WaterSalinity.IsValid;
            }
        }
    }
}
