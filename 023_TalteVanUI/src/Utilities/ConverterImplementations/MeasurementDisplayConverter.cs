using System;
using System.Globalization;
using System.Windows.Data;
using TalteVan.Units;

namespace TalteVan.UI.Utilities.ConverterImplementations
{
    /// <summary>
    /// Shows a value kept in base units in the display unit of the measurement given as the
    /// converter parameter (e.g. {x:Static units:Measurements.Depth}); NaN shows empty.
    /// </summary>
    public class MeasurementDisplayConverter : IValueConverter
    {
        public static MeasurementDisplayConverter Instance = new MeasurementDisplayConverter();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var measurement = parameter as Measurement;
            if (measurement == null || !(value is double) || double.IsNaN((double)value))
            {
                return value is double && double.IsNaN((double)value) ? "" : value;
            }
            return measurement.ConvertToDisplayUnitAndFormat((double)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
