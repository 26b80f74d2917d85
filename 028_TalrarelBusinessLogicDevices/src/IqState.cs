using System;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Contains information about the current state of the IQ.
    /// </summary>
    public class IqState
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="IqState"/> class.
        /// </summary>
        /// <param name="iqState">The fixed field instance that contains flow information.</param>
        /// <param name="firmwareVersion">The firmware version of the device.</param>
        public IqState(Components3.PeldetroFixedValue iqState, ushort firmwareVersion)
        {
            // The third argument appears to select the expected value type; each cast below must
            // match it or the unboxing throws InvalidCastException.
            this.FlowSampleNumber = (int)iqState.Get("flowSampleNumber", string.Empty, 7);
            this.FlowSampleTime = (DateTime)iqState.Get("flowSampleTime", string.Empty, 13);
            // Duration and interval are read in the IQ time unit, so their scale follows the base
            // time unit rather than the device's display settings.
            this.FlowSampleDuration = (int)iqState.Get("flowSampleDuration", Framework.Units.BaseUnits.Time.IqUnitName, 7);
            this.FlowSampleInterval = (int)iqState.Get("flowSampleInterval", Framework.Units.BaseUnits.Time.IqUnitName, 7);
            // Flow and volumes are requested in the IQ base units, so callers must convert them
            // before display in user units.
            this.FlowRate = (double)iqState.Get("flow", Framework.Units.BaseUnits.Flow.IqUnitName, 12);
            this.VolumeTotal = (double)iqState.Get("volumeTotal", Framework.Units.BaseUnits.Volume.IqUnitName, 12);
            this.VolumePositive = (double)iqState.Get("volumePositive", Framework.Units.BaseUnits.Volume.IqUnitName, 12);
            this.VolumeNegative = (double)iqState.Get("volumeNegative", Framework.Units.BaseUnits.Volume.IqUnitName, 12);
            this.BestPowerLawExponent = (double)iqState.Get("bestFilteredM", string.Empty, 12);
            this.PressureAdjustValue = (double)iqState.Get("pressOffsetAdjust", Framework.Units.BaseUnits.Pressure.IqUnitName, 12);

            // Older firmware lacks this field, so on those devices LastPressAdjustTime keeps
            // DateTime's default value.
            if (firmwareVersion >= 48)
            {
                this.LastPressAdjustTime = (DateTime)iqState.Get("lastPressAdjust", string.Empty, 13);
            }

            // Below this firmware version both IQ Box fields stay 0, which is not the 0xFFFF "not
            // present" marker, so 0 must not be read as a box version.
            if (firmwareVersion >= 104)
            {
                this.IqBoxVersion = (ushort)iqState.Get("iqBoxVersion", string.Empty, 6);
                this.IqBoxFlags = (ushort)iqState.Get("iqBoxFlags", string.Empty, 6);
            }

            // On older firmware OverPressureState stays 0, which reads the same as the first
            // documented state.
            if (firmwareVersion >= 130)
            {
                this.OverPressureState = (byte)iqState.Get("overPressureState", string.Empty, 4);
            }
        }

        /// <summary>
        /// Gets the flow sample number.
        /// </summary>
        public int FlowSampleNumber { get; private set; }

        /// <summary>
        /// Gets the time of the last flow sample.
        /// </summary>
        public DateTime FlowSampleTime { get; private set; }

        /// <summary>
        /// Gets the duration (in milliseconds) of the flow sample.
        /// </summary>
        public int FlowSampleDuration { get; private set; }

        /// <summary>
        /// Gets the interval (in milliseconds) of the flow sample.
        /// </summary>
        public int FlowSampleInterval { get; private set; }

        /// <summary>
        /// Gets the last flow rate from the IQ.
        /// </summary>
        /// <value>The flow rate, in firware units.</value>
        public double FlowRate { get; private set; }

        /// <summary>
        /// Gets the sum of positive and negative volumes.
        /// </summary>
        public double VolumeTotal { get; private set; }

        /// <summary>
        /// Gets the accumulated positive volume.
        /// </summary>
        public double VolumePositive { get; private set; }

        /// <summary>
        /// Gets the accumulated negative volume.
        /// </summary>
        public double VolumeNegative { get; private set; }

        /// <summary>
        /// Gets the best power law exponent.
        /// </summary>
        public double BestPowerLawExponent { get; private set; }

        /// <summary>
        /// Gets the pressure adjust value (in firmware units).
        /// </summary>
        public double PressureAdjustValue { get; private set; }

        /// <summary>
        /// Gets the last pressure adjust time.
        /// </summary>
        public DateTime LastPressAdjustTime { get; private set; }

        /// <summary>
        /// Gets the version of the IQ Box.  A value of 0xFFFF means the IQ Box is not present.
        /// </summary>
        public ushort IqBoxVersion { get; private set; }

        /// <summary>
        /// Gets the flags for the IQ Box.  This value is only valid when the IQ Box is present.
        /// </summary>
        public ushort IqBoxFlags { get; private set; }

        /// <summary>
        /// Gets the current state of the patented over-pressure algorithm.
        /// 0 = OperateNormally,
        /// 1 = WaitingForDepthRecovery,
        /// 2 = DisableManualMode
        /// </summary>
        public byte OverPressureState { get; private set; }
    }
}
