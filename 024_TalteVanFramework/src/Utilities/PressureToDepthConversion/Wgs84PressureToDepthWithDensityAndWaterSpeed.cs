/*
 * Turns pressure into depth. It derives density and specific volume anomaly from salinity,
 * temperature and pressure, and adds a dynamic pressure from water speed. It then divides a
 * pressure polynomial by latitude- and altitude-dependent gravity. The overloads fill missing
 * inputs: no GPS record means latitude 30 and altitude 0, and no configuration means salinity 0.
 */
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data.Probe;
using TalteVan.Globals;

namespace Taltevan.Framework.Utilities.PressureToDepthConversion
{
    public static class Wgs84PressureToDepthWithDensityAndWaterSpeed
    {
        private const double DefaultLatitude = 30;
        private const double DefaultAltitude = 0;

        public static double PerformCalculation(
            double salinity, double temperature, double pressure,
            double latitude, double altitude, double waterSpeed)
        {
            // Only pressure, salinity and speed are checked; a NaN temperature still yields NaN
            // through the arithmetic.
            if (double.IsNaN(pressure) || double.IsNaN(salinity) || double.IsNaN(waterSpeed))
            {
                return double.NaN;
            }

            double svan;
            double density;
            // The anomaly and density are taken at the measured pressure, before the speed term is
            // added.
            SpecificVolumeAnomaly.CalculateSpecificVolumeAnomalyAndWaterDensity(
                salinity, temperature, pressure,
                out svan, out density);

            const double CentimetersToDecibars = 1.0e-4;

            // Half density times speed squared; the 1e-4 factor turns pascals into decibars.
            var pressureAdjuster = CentimetersToDecibars * (0.5 * density * waterSpeed.Pow2());
            pressure += pressureAdjuster;

            const double SvanToMetersCubedPerKilogram = 1.0e-8;

            // Undoes the 1e8 scaling that SpecificVolumeAnomaly applies.
            var scaledSvan = svan * SvanToMetersCubedPerKilogram;

            double gravity = Gravity.CalculateGravity(latitude, altitude);

            var dz1 = pressure;
            var dz3 =
                (((-1.82e-15 * dz1 + 2.279e-10) * dz1 - 2.2512e-5) * dz1 + 9.72659) * dz1;

            // Pressure times 1e4 converts decibars back to pascals, so with the anomaly in cubic
            // metres per kilogram this term divided by gravity adds metres.
            var vpls = pressure / 1.0e-04 * scaledSvan;

            const double airDensityCorrectionFactor = 2.184e-6;

            var depth = dz3 / (gravity + dz1 * airDensityCorrectionFactor) + vpls / gravity;
            return depth;
        }

        public static double PerformCalculationWithAvailableParameters(DataCollectionConfiguration dataCollectionConfiguration,
            GpsRecord gpsRecord, double temperature, double pressure, double waterSpeed)
        {
            return PerformCalculationWithAvailableParameters(
                dataCollectionConfiguration == null
                    ? 0
                    : dataCollectionConfiguration.Salinity,
                gpsRecord, temperature, pressure, waterSpeed);
        }

        public static double PerformCalculationWithAvailableParameters(
            double salinity, GpsRecord gpsRecord, 
            double temperature, double pressure, double waterSpeed)
        {
            return PerformCalculation(salinity,
                temperature, pressure,
                gpsRecord == null ? DefaultLatitude : gpsRecord.Latitude,
                gpsRecord == null ? DefaultAltitude : gpsRecord.Altitude,
                waterSpeed);
        }
    }
}
