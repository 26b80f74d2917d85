using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Media;

namespace Talrarel.Globals
{
    /// <summary>
    /// Helpers of the flow meter program (Talrarel.UI): error reporting, the instrument
    /// configuration files kept per serial number, and small checks.
    /// </summary>
    public static partial class GlobalUtilities
    {
        private const string ConfigurationFileExtension = ".ini";

        /// <summary>
        /// Reports an error the user can act on (see IsCommonC3Exception) in a message box over the
        /// owner, and tells whether it did; any other exception is left to the caller.
        /// </summary>
        public static bool HandleCommonExceptionTypes(DependencyObject owner, Exception exception)
        {
            if (exception == null || !exception.IsCommonC3Exception())
            {
                return false;
            }

            var window = owner as Window ?? (owner != null ? Window.GetWindow(owner) : null);
            if (window != null)
            {
                MessageBox.Show(window, exception.Message, GlobalConstants.MessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            else
            {
                MessageBox.Show(exception.Message, GlobalConstants.MessageBoxCaption, MessageBoxButton.OK, MessageBoxImage.Error);
            }
            return true;
        }

        /// <summary>
        /// The configuration file stored for the instrument with this serial number, applied again
        /// when it next connects.
        /// </summary>
        public static string GetConfigurationFilePath(string serialNumber)
        {
            return Path.Combine(GlobalConstants.MainApplicationDataFolder, "Configurations", serialNumber + ConfigurationFileExtension);
        }

        /// <summary>
        /// The folder of the configuration backups made before firmware upgrades.
        /// </summary>
        public static string GetBackupConfigurationSearchPath()
        {
            var folder = Path.Combine(GlobalConstants.MainApplicationDataFolder, "ConfigurationBackups");
            CreateFolderIfMissing(folder);
            return folder;
        }

        /// <summary>
        /// The backup of an instrument's configuration under a firmware version; the name starts
        /// with the serial number, so all backups of one instrument can be searched for.
        /// </summary>
        public static string GetBackupConfigurationFilePath(string serialNumber, string firmwareVersion)
        {
            return Path.Combine(GetBackupConfigurationSearchPath(), string.Format(CultureInfo.InvariantCulture, "{0}_{1}{2}", serialNumber, firmwareVersion, ConfigurationFileExtension));
        }

        public static bool FileOrDirectoryExists(string path)
        {
            return File.Exists(path) || Directory.Exists(path);
        }

        public static void CreateFolderIfMissing(string folderPath)
        {
            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
        }

        /// <summary>
        /// True when the text is null, empty or equal to the value (e.g. a PropertyChanged name that
        /// is empty, meaning all properties, or the one property of interest).
        /// </summary>
        public static bool StringIsNullEmptyOrValue(string text, string value)
        {
            return string.IsNullOrEmpty(text) || text == value;
        }

        public static bool IsNaNOrInfinity(double value)
        {
            return double.IsNaN(value) || double.IsInfinity(value);
        }

        /// <summary>
        /// The size of the element in device pixels, at the DPI of the screen it is shown on.
        /// </summary>
        public static Size GetTruePixelSizeOfVisualElement(this Visual element)
        {
            var size = element is FrameworkElement frameworkElement ? new Size(frameworkElement.ActualWidth, frameworkElement.ActualHeight) : new Size();
            var source = PresentationSource.FromVisual(element);
            if (source != null && source.CompositionTarget != null)
            {
                var toDevice = source.CompositionTarget.TransformToDevice;
                size = new Size(size.Width * toDevice.M11, size.Height * toDevice.M22);
            }
            return size;
        }
    }
}
