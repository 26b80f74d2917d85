/*
 * Holds the inputs and result of a battery life estimate for a device whose configuration comes
 * from a SystemConfigurationViewModel. The dialog calls CheckIsValid on the voltage and capacity
 * first. Only if that passes does it call CalculateEstimatedBatteryLifeInDays, which combines
 * those two values with the snapshot's sample duration and interval and writes the outcome into
 * EstimateBatteryLife for display.
 */
#region Usings

using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities;
using Talrarel.UI.Utilities.Validation;
using Talrarel.UI.Views.SystemConfiguration;

#endregion

namespace Talrarel.UI.Dialogs.EstimateBatteryLife
{
    /// <summary>
    /// View model for the EstimateBatteryLifeDialog
    /// </summary>
    public sealed class EstimateBatteryLifeDialogModel : ControlModelBase
    {
        /// <summary>
        /// System Configuration View
        /// </summary>
        public SystemConfigurationViewModel systemConfigurationView { get; private set; }

        public ValidatedDouble BatteryVoltage { get; private set; }

        public ValidatedDouble BatteryCapacity { get; private set; }

        public ValidatedDouble EstimateBatteryLife { get; private set; }

        /// <summary>
        /// The base class gets the resolver of the system configuration view model, and the view
        /// model itself is kept so each calculation reads its DeviceInfoSnapshot at that time.
        /// </summary>
        public EstimateBatteryLifeDialogModel(SystemConfigurationViewModel systemConfigurationViewModel) 
            : base(systemConfigurationViewModel.Resolver)
        {
            systemConfigurationView = systemConfigurationViewModel;

            // Voltage is given limits of 7 to 15 and capacity 0.01 to 1000, each formatted with
            // two decimals. The result field gets no limits, since only
            // CalculateEstimatedBatteryLifeInDays writes it.
            BatteryVoltage = new ValidatedDouble("F2", true, 7, 15);
            BatteryCapacity = new ValidatedDouble("F2", true, 0.01, 1000);
            EstimateBatteryLife = new ValidatedDouble("F2", false);
            BatteryVoltage.Value = 12;
            // Capacity starts at 0, below its 0.01 lower limit, while voltage starts at 12, inside
            // its range.
            BatteryCapacity.Value = 0;
        }

        /// <summary>
        /// Use EstimatedBatteryLifeInDays class to calculate the estimated battery life
        /// </summary>
        public void CalculateEstimatedBatteryLifeInDays()
        {
            // Duration and interval are read on every call, not at construction.
            double sampleDuration = systemConfigurationView.DeviceInfoSnapshot.DeviceConfiguration.SampleDuration;
            double sampleInterval = systemConfigurationView.DeviceInfoSnapshot.DeviceConfiguration.SampleInterval;
            // The two false flags and the Ycp output type are fixed here, so only voltage and
            // capacity vary with user input. The returned day count replaces any earlier estimate.
            EstimateBatteryLife.Value = Talrarel.BusinessLogic.Devices.EstimatedBatteryLifeInDays.CalculateEstimatedBatteryLifeInDays(sampleDuration,
                                                                                                                                 sampleInterval,
                                                                                                                                 BatteryVoltage.Value,
                                                                                                                                 BatteryCapacity.Value,
                                                                                                                                 false,
                                                                                                                                 false,
                                                                                                                                 RealTimeOutputType.Ycp);
        }

        /// <summary>
        /// Validate battery voltage and battery capacity
        /// </summary>
        /// <returns>Returns true if both battery voltage and battery capacity are valid</returns>
        public bool CheckIsValid()
        {
            // When this returns false, the dialog's Calculate handler shows a fix-errors message
            // and skips the calculation.
            return BatteryVoltage.IsValid && BatteryCapacity.IsValid;
        }
    }
}
