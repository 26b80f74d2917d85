/*
 * Turns a file path string into just its file name for WPF bindings, with or without the extension
 * as chosen when the converter is built; converting back is not supported.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;

namespace TalteVan.Clients.Wpf.Tools.ConverterImplementations
{
    public class FilePathToFileNameConverter : IValueConverter
    {
        private readonly bool _includeExtension;

        internal FilePathToFileNameConverter(bool includeExtension)
        {
            _includeExtension = includeExtension;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string filePath = value as string;
            // Null or any non-string value throws rather than producing an empty name.
            if (filePath == null)
            {
                throw new InvalidOperationException("The value must be a string");
            }

            // For "C:\data\run.txt" an included extension gives "run.txt" and an excluded one
            // gives "run".
            return _includeExtension ? Path.GetFileName(filePath) : Path.GetFileNameWithoutExtension(filePath);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
