using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TalteVan.Clients.Wpf.Tools.Converters
{
    /// <summary>
    /// Visible when the value meets the condition named by the parameter, otherwise Collapsed:
    /// "Null", "NotNull", "False" (a false bool), or a number n (an int value of at least n).
    /// </summary>
    public class VisibilityConditionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool isVisible;
            switch (parameter as string)
            {
                case "Null":
                    isVisible = value == null;
                    break;
                case "NotNull":
                    isVisible = value != null;
                    break;
                case "False":
                    isVisible = value is bool b && !b;
                    break;
                default:
                    isVisible = value is int count && count >= int.Parse((string)parameter, CultureInfo.InvariantCulture);
                    break;
            }

            return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
