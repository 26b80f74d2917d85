/*
 * Defines fixed content paths inside a session container and helpers for naming compass
 * calibration files. Every path constant starts with "/", the root form that the session readers
 * and writers accept. GetCalibrationFileName builds a name from a timestamp and a serial number.
 * GetCalibrationFilePath places a name under the calibration folder.
 * AttemptToGuessInstrumentSerialNumberFromCalibrationFileName reads a serial number back out of
 * the last underscore-separated part of a name.
 */
using System;
using System.Linq;
using TalteVan.Globals;

namespace TalteVan.Framework.Data.SessionStorage
{
    public static class DataSessionUtilities
    {
        public const string DataSessionPropertiesFile = "/DataSessionProperties.json";
        public const string SitePhotosFolder = "/SitePhotos";
        public const string AdcpFilesFolder = "/AdcpData";
        public const string BeamCheckFilesFolder = "/BeamCheckData";
        public const string CompassCalibrationFilesFolder = "/CompassCalibrations";
        public const string CompassCalibrationFileExtension = ".ccal";
        /// <summary>
        /// The calibration made during the session, and the one it replaced.
        /// </summary>
        public const string CompassCalibrationFilePath = CompassCalibrationFilesFolder + "/SessionCalibration" + CompassCalibrationFileExtension;
        /// <summary>
        /// Sits in the same folder as CompassCalibrationFilePath, with "_Original" added before the
        /// extension.
        /// </summary>
        public const string CompassCalibrationOriginalBackupFilePath = CompassCalibrationFilesFolder + "/SessionCalibration_Original" + CompassCalibrationFileExtension;
        /// <summary>
        /// Returned by the serial number guess whenever no recognised serial number form is found.
        /// </summary>
        public const string DefaultUnknownInstrumentSerialNumber = "###";
        
        /// <summary>
        /// Adds ".ccal" only when the name does not already end with it, ignoring case. So "abc"
        /// gets the extension, while "abc.CCAL" keeps its own. The result is then combined with the
        /// calibration folder.
        /// </summary>
        public static string GetCalibrationFilePath(string calibrationFileName)
        {
            return PortableIO.PathCombine(
                CompassCalibrationFilesFolder, 
                calibrationFileName + (calibrationFileName.EndsWith(CompassCalibrationFileExtension, StringComparison.OrdinalIgnoreCase) ? "" : CompassCalibrationFileExtension));
        }

        /// <summary>
        /// Produces "yyyyMMdd-HHmmss_&lt;serial&gt;.ccal". The invariant format keeps the digits
        /// fixed across locales, and the time is used as given with no UTC conversion.
        /// </summary>
        public static string GetCalibrationFileName(string instrumentSerialNumber, DateTime calibrationTime)
        {
            return calibrationTime.ToString("yyyyMMdd-HHmmss", System.Globalization.DateTimeFormatInfo.InvariantInfo) + "_" + instrumentSerialNumber + CompassCalibrationFileExtension;
        }

        /// <summary>
        /// Takes the last '_' part of the name without its extension. A part starting with "RS5-"
        /// is returned whole. A part starting with "sn" and longer than two characters loses that
        /// prefix. Anything else, including a bare "sn", gives "###". Example: "cal_sn1234.ccal"
        /// splits into "cal" and "sn1234" and yields "1234".
        /// </summary>
        public static string AttemptToGuessInstrumentSerialNumberFromCalibrationFileName(string fileName)
        {
            // Extract calibration code.
            var parts = System.IO.Path.GetFileNameWithoutExtension(fileName).Split(new[] { '_' }, StringSplitOptions.RemoveEmptyEntries);
            // RemoveEmptyEntries means an empty name, or one made only of underscores, yields no
            // parts and goes to the default.
            if (parts.Any())
            {
                string calibrationCode = parts.Last();
                if (calibrationCode.StartsWith("RS5-", StringComparison.OrdinalIgnoreCase))
                {
                    return calibrationCode;
                }
                else if (calibrationCode.StartsWith("sn", StringComparison.OrdinalIgnoreCase) && calibrationCode.Length > 2)
                {
                    return calibrationCode.Substring(2);
                }
                else
                {
                    return DefaultUnknownInstrumentSerialNumber;
                }
            }
            else
            {
                return DefaultUnknownInstrumentSerialNumber;
            }
        }
    }
}
