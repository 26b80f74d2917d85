/*
 * Holds one pressure-sensor sample with its context and two depths derived once in the
 * constructor. Nothing changes afterwards, since every setter is private. The depths come from the
 * pressure-to-depth conversion applied to the gauge pressure, then shifted by probe geometry from
 * ProbeInfo.
 */
using System;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using Taltevan.Framework.Utilities.PressureToDepthConversion;

namespace TalteVan.Framework.Utilities
{
    public class PressureSensorMeasurementDetails
    {
        #region Constructors

        public PressureSensorMeasurementDetails(DateTime time, double pressure, double airPressure, double salinity,
            double temperature, ProbeInfo probeInfo, XyzData accelerometer, double waterSpeed, GpsRecord gpsRecord,
            double probeOffsetFromWadingRodBottom)
        {
            Time = time;
            Pressure = pressure;
            AirPressure = airPressure;
            Salinity = salinity;
            Temperature = temperature;
            ProbeInfo = probeInfo;
            Accelerometer = accelerometer;
            WaterSpeed = waterSpeed;
            GpsRecord = gpsRecord;
            ProbeOffsetFromWadingRodBottom = probeOffsetFromWadingRodBottom;

            // Without probe geometry neither depth can be placed, so both are NaN.
            if (probeInfo == null)
            {
                ComputedProbeDepth = double.NaN;
                ComputedTotalDepth = double.NaN;
            }
            else
            {
                // This product is passed in the water-speed slot of the conversion, which squares
                // it into a dynamic pressure added to the reading.
                var dynamicPressureHead =
                    probeInfo.DynamicPressureHeadDragFactor * WaterSpeed;
                
                // Pressure minus AirPressure is the gauge reading; the sensor's Z location is
                // added and the result is floored at zero. Math.Max returns NaN when the
                // conversion gives NaN, so missing pressure or salinity stays NaN rather than
                // becoming zero.
                ComputedProbeDepth = Math.Max(0,
                    Wgs84PressureToDepthWithDensityAndWaterSpeed.
                        PerformCalculationWithAvailableParameters(Salinity, GpsRecord, Temperature,
                        Pressure - AirPressure, dynamicPressureHead) + 
                        probeInfo.PressureSensorLocation.Z);

                // Total depth adds the probe's offset above the rod bottom and subtracts
                // ProbeBottomZ; probe depth 0.8, offset 0.1 and ProbeBottomZ 0.05 give 0.85.
                ComputedTotalDepth = ComputedProbeDepth + 
                    ProbeOffsetFromWadingRodBottom -
                    probeInfo.ProbeBottomZ;
            }
        }

        #endregion

        #region Public Properties

        public DateTime Time { get; private set; }
        public double Pressure { get; private set; }
        public double AirPressure { get; private set; }
        public double Salinity { get; private set; }
        public double Temperature { get; private set; }
        public ProbeInfo ProbeInfo { get; private set; }
        public XyzData Accelerometer { get; private set; }
        public double WaterSpeed { get; private set; }
        public GpsRecord GpsRecord { get; private set; }
        public double ProbeOffsetFromWadingRodBottom { get; private set; }
        public double ComputedProbeDepth { get; private set; }
        public double ComputedTotalDepth { get; private set; }

        #endregion
    }
}
