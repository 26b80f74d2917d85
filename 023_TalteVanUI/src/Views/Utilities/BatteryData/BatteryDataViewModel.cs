/*
 * Shows the live battery voltage and the percent full estimated for the selected battery type. The
 * constructor subscribes to the power driver's BatteryLevelChanged event and turns on its
 * fast-update mode, and Dispose undoes both, so each instance must be disposed to stop fast
 * updates. Voltage changes arrive through AppContext.SafeInvoke. A change of Voltage or
 * BatteryType recomputes PercentFull, and a change of BatteryType also saves it to AppSettings.
 */
using System;
using TalteVan.Framework.BatteriesData;
using TalteVan.Framework.Device;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.Utilities.BatteryData
{
    public class BatteryDataViewModel : ModelBase, IDisposable
    {
        private int _percentFull;
        private bool _isDisposed;

        private Battery _batteryType = AppSettings.BatteryType;
        /// <summary>
        /// Initial value read from the driver and converted to volts: 9500 mV becomes 9.5.
        /// </summary>
        private double _voltage = AppContext.HardwareManager.PowerModuleAndGpsDriver.BatteryLevelMillivolts / 1000.0;

        public BatteryDataViewModel()
        {
            AppContext.HardwareManager.PowerModuleAndGpsDriver.BatteryLevelChanged += BatteryLevelChanged;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.BatteryLevelFastUpdate = true;
            UpdatePercentFull();
        }

        public Battery BatteryType
        {
            get { return _batteryType; }
            set
            {
                // Reselecting the current type returns here, so no settings save happens.
                if (_batteryType == value)
                {
                    return;
                }
                SetProperty(ref _batteryType, value, "BatteryType");
                ValidateInput();
                UpdatePercentFull();
            }
        }

        public double Voltage
        {
            get { return _voltage; }
            set
            {
                if (_voltage == value)
                {
                    return;
                }
                SetProperty(ref _voltage, value, "Voltage");
                UpdatePercentFull();
            }
        }

        public int PercentFull
        {
            get { return _percentFull; }
            set { SetProperty(ref _percentFull, value, "PercentFull"); }
        }

        private void UpdatePercentFull()
        {
            // Converts volts back to whole millivolts for the battery model; the cast truncates,
            // so 9.5 gives 9500.
            PercentFull = _batteryType.MillivoltsToPercentFull((int)(_voltage * 1000), 8);
        }

        /// <summary>
        /// Never reports a failure: it always returns null and stores the type only when
        /// saveIfValid is true.
        /// </summary>
        public IValidationResult ValidateInput(bool saveIfValid = true)
        {
            if (saveIfValid)
            {
                AppSettings.BatteryType = _batteryType;
                AppSettings.Save();
            }
            return null;
        }

        private void BatteryLevelChanged(object sender, BatteryDriverEventArgs e)
        {
            AppContext.SafeInvoke(() => Voltage = e.Millivolts / 1000.0);
        }

        public void Dispose()
        {
            // Makes repeated Dispose calls do nothing.
            if (_isDisposed)
            {
                return;
            }
            _isDisposed = true;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.BatteryLevelFastUpdate = false;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.BatteryLevelChanged -= BatteryLevelChanged;
        }
    }
}
