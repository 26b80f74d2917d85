/*
 * Parses numeric text from FlowTracker1 exports and converts it to base units. ExpectDouble and
 * ExpectInteger parse with the invariant culture. On failure they throw IOException carrying the
 * localized message and the offending text. ExpectDouble then routes the value through
 * ConvertDoubleFromImperial or ConvertDoubleFromMetric, chosen by the file's unit system.
 * PhysicalType picks the unit from TalteVan.Units.
 */
using System.IO;
using System.Globalization;

using TalteVan.Framework.Handheld;
using TalteVan.Localization;

using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    public class Util
    {
        /// <summary>
        /// Selects which measurement type a value belongs to; None skips conversion.
        /// </summary>
        public enum PhysicalType
        {
            None = 0,
            Temperature,
            Length,
            Area,
            Speed,
            Snr,
            Flow
        }

        /// <summary>
        /// Treats the value as the English unit of its type (Fahrenheit, foot, square foot, feet
        /// per second, cubic feet per second) and returns it in that type's base unit. SNR is
        /// decibels in both systems. A PhysicalType value outside the listed cases returns NaN.
        /// </summary>
        public static double ConvertDoubleFromImperial(double data, PhysicalType physicalType)
        {
            double result = double.NaN;

            switch (physicalType)
            {
                case PhysicalType.None:
                    result = data;
                    break;
                case PhysicalType.Temperature:
                    result = TemperatureMeasurementType.FahrenheitUnit.ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Length:
                    result = LengthMeasurementType.FootUnit.ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Area:
                    result = AreaMeasurementType.SquareFootUnit.ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Speed:
                    result = SpeedMeasurementType.FeetPerSecondUnit.ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Snr:
                    result = ((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Flow:
                    result = FlowMeasurementType.CubicFeetPerSecondUnit.ConvertToBaseUnit(data);
                    break;
            }

            return result;
        }

        /// <summary>
        /// Metric counterpart: the value is taken as Celsius, meter, square meter, meters per
        /// second or cubic meters per second, and unlisted types likewise return NaN.
        /// </summary>
        public static double ConvertDoubleFromMetric(double data, PhysicalType physicalType)
        {
            double result = double.NaN;

            switch (physicalType)
            {
                case PhysicalType.None:
                    result = data;
                    break;
                case PhysicalType.Temperature:
                    result = ((IUnitOfMeasurement)TemperatureMeasurementType.CelsiusUnit).ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Length:
                    result = ((IUnitOfMeasurement)LengthMeasurementType.MeterUnit).ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Area:
                    result = ((IUnitOfMeasurement)AreaMeasurementType.SquareMeterUnit).ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Speed:
                    result = ((IUnitOfMeasurement)SpeedMeasurementType.MetersPerSecondUnit).ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Snr:
                    result = ((IUnitOfMeasurement)SnrMeasurementType.DecibelUnit).ConvertToBaseUnit(data);
                    break;
                case PhysicalType.Flow:
                    result = ((IUnitOfMeasurement)FlowMeasurementType.CubicMetersPerSecondUnit).ConvertToBaseUnit(data);
                    break;
            }

            return result;
        }


        /// <summary>
        /// Float style accepts surrounding whitespace, a sign, a decimal point and an exponent, but
        /// no thousands separator. So "1e3" gives 1000 and "1,5" throws. Any unit system other than
        /// English is treated as metric.
        /// </summary>
        public static double ExpectDouble(string str, UnitType units, PhysicalType physicalType)
        {
            double data;

            if (!double.TryParse(str, NumberStyles.Float, NumberFormatInfo.InvariantInfo, out data))
                throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedDoubleFormat + " " + str + ".");

            double result =
                (units != UnitType.English)
                ? Util.ConvertDoubleFromMetric(data, physicalType)
                : Util.ConvertDoubleFromImperial(data, physicalType);

            return result;
        }

        /// <summary>
        /// Reads a plain number: the Metric and None path returns the parsed value unchanged.
        /// </summary>
        public static double ExpectDouble(string str)
        {
            return ExpectDouble(str, UnitType.Metric, PhysicalType.None);
        }

        /// <summary>
        /// Accepts only an optional sign and surrounding whitespace, so "12.0" or a value beyond
        /// the int range fails and throws IOException.
        /// </summary>
        public static int ExpectInteger(string str)
        {
            int data;
            if (!int.TryParse(str, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out data))
                throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedIntegerFomat + " " + str + ".");

            return data;
        }
    }
}
