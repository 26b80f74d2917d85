using System.Globalization;

namespace TalteVan.UI.Utilities
{
    /// <summary>
    /// The culture the program started in, kept for the value converters.
    /// </summary>
    public static class ConverterHelper
    {
        public static CultureInfo CurrentCulture { get; set; }
    }
}
