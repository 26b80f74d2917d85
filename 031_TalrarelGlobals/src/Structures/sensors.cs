/*
 * Holds one set of instrument readings as a mutable struct of doubles: sample number, temperature,
 * internal and external battery voltage, pressure, pitch, roll, vertical beam depth and an
 * in-water value. Each property reads its private field directly, and its setter returns early
 * when the new value equals the stored one, which only skips rewriting the same value. With no
 * reference fields, copying the struct duplicates every reading, so edits to a copy never reach
 * the original.
 */
namespace Talrarel.Globals.Structures
{
    /// <summary>
    /// A default instance reads zero for every property, including SampleNumber, so a zero reading
    /// cannot be told apart from one that was never set.
    /// </summary>
    public struct Sensors
    {
        #region Private Members

        private double _sampleNumber;
        private double _temperature;
        private double _batteryVoltage;
        /// <summary>
        /// This field is exposed through the ExternalBatteryVoltage property.
        /// </summary>
        private double _extBatteryVoltage;
        private double _pressure;
        private double _pitch;
        private double _roll;
        private double _verticalBeamDepth;
        private double _systemInWater;

        #endregion
        
        #region Public Accessors

        public double SampleNumber
        {
            get { return _sampleNumber; }
            set {
                // NaN fails the equality test and is always stored, while 0.0 and -0.0 compare
                // equal, so the sign of a stored zero is kept.
                if (_sampleNumber == value)
                    return;

                _sampleNumber = value;
            }
        }

        public double Temperature
        {
            get { return _temperature; }
            set {
                if (_temperature == value)
                    return;

                _temperature = value;
            }
        }

        public double BatteryVoltage
        {
            get { return _batteryVoltage; }
            set
            {
                if (_batteryVoltage == value)
                    return;

                _batteryVoltage = value;
            }
        }

        public double ExternalBatteryVoltage
        {
            get { return _extBatteryVoltage; }
            set
            {
                if (_extBatteryVoltage == value)
                    return;

                _extBatteryVoltage = value;
            }
        }

        public double Pressure
        {
            get { return _pressure; }
            set
            {
                if (_pressure == value)
                    return;

                _pressure = value;
            }
        }

        public double Pitch
        {
            get { return _pitch; }
            set
            {
                if (_pitch == value)
                    return;

                _pitch = value;
            }
        }

        public double Roll
        {
            get { return _roll; }
            set
            {
                if (_roll == value)
                    return;

                _roll = value;
            }
        }

        public double VerticalBeamDepth
        {
            get { return _verticalBeamDepth; }
            set
            {
                if (_verticalBeamDepth == value)
                    return;

                _verticalBeamDepth = value;
            }
        }

        public double SystemInWater
        {
            get { return _systemInWater; }
            set
            {
                if (_systemInWater == value)
                    return;

                _systemInWater = value;
            }
        }

        #endregion
    }
}
