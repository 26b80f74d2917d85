/*
 * Maps a moving-boat measurement id string to its display name through AdcpMeasurementStorageInfo,
 * for one-way WPF bindings.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using TalteVan.AppLogic;
using TalteVan.Framework.Data.SessionStorage;

namespace TalteVan.Clients.Wpf.Tools.ConverterImplementations
{
    public class MovingBoatMeasurementIdToDisplayNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // In the designer a fixed text is returned, so the storage lookup is never called
            // there.
            if (AppLogicConstants.IsInDesignMode)
            {
                return "ABC-123";
            }

            string measurementId = value as string;
            // A non-string value, null or an empty string yields null instead of a lookup.
            return string.IsNullOrEmpty(measurementId) ? null : AdcpMeasurementStorageInfo.GetDisplayNameFromId(measurementId);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
