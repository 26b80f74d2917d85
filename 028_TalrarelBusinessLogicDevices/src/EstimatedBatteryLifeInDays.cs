/*
 * Estimates battery life in days from a sampling duty cycle. It picks a sample current and a
 * standby current in mA for the output setup, averages them over one interval by time, then
 * divides 0.8 × voltage × capacity by 24 times that average.
 */
namespace Talrarel.BusinessLogic.Devices
{
    public static class EstimatedBatteryLifeInDays
    {
        public static double CalculateEstimatedBatteryLifeInDays(double sampleDuration, double sampleInterval, double batteryVoltage, double batteryCapacity, bool isIqBoxPresent, bool isIqHas4To20, RealTimeOutputType realTimeOutputType)
        {
            double sampleCurrent = 0.75;	//mA IQ average current during sample
            double underwaterStandyCurrent = 0.03;	//mA
            // The branches are checked in order: Analog output wins over the 4-20 flag, that flag
            // wins over the box flag, and the box flag wins over Modbus.
            if (realTimeOutputType == RealTimeOutputType.Analog)
            {
                sampleCurrent = 2.0;	//mA
                underwaterStandyCurrent = 1.5;	//mA 
            }
            else if (isIqHas4To20)
            {
                sampleCurrent = 0.9;	//mA
                underwaterStandyCurrent = 0.17;	//mA 
            }
            else if (isIqBoxPresent)
            {
                sampleCurrent = 0.85;	//mA
                underwaterStandyCurrent = 0.11;	//mA 
            }
            else if (realTimeOutputType == RealTimeOutputType.Modbus)
            {
                underwaterStandyCurrent = 0.15;	//mA
            }

            // With the defaults, duration 60 and interval 900 give (60 × 0.75 + 840 × 0.03) / 900
            // = 0.078 mA. A zero interval gives NaN or infinity, not an exception.
            double averageCurrent = (sampleDuration * sampleCurrent + (sampleInterval - sampleDuration) * underwaterStandyCurrent) / sampleInterval;
            double estimatedBatteryLifeInDays = 0.8 * batteryVoltage * batteryCapacity / (24.0 * averageCurrent);
            return estimatedBatteryLifeInDays;
        }
    }
}
