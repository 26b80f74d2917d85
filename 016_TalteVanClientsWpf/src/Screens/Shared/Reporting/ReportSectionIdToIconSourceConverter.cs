/*
 * Maps a report section id to the path of its icon image, e.g. "SiteInformation" gives
 * "/Assets/SectionIcons/SiteInformation_128.png". Any non-string value, null included, gives null,
 * and ConvertBack always throws NotSupportedException.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace TalteVan.Clients.Wpf.Screens.Shared.Reporting
{
    public class ReportSectionIdToIconSourceConverter : IValueConverter
    {
        public static ReportSectionIdToIconSourceConverter Instance = new ReportSectionIdToIconSourceConverter();

        public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            string? id = value as string;
            if (id == null)
                return null;

            return "/Assets/SectionIcons/" + id + "_128.png";
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
