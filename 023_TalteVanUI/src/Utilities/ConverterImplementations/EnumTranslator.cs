/*
 * Turns enum values into display text for WPF bindings, with the Instance field giving one shared
 * converter. Convert checks the value's type in a fixed sequence and hands each known enum to its
 * Translate extension. It joins multiple quality control warnings into one comma-separated string
 * and swaps decimal points for commas in velocity method text under comma-decimal cultures. Any
 * other value gets its PascalCase ToString text spaced out, and conversion only runs one way.
 */
using System;
using System.Globalization;
using System.Linq;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Communication.Handheld;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Globals;
using TalteVan.UI.Views.Device.DownloadOptions;
using System.Windows.Data;

namespace TalteVan.UI.Utilities.ConverterImplementations
{
    /// <summary>
    /// Converter used to translate enums to their strings
    /// </summary>
    public class EnumTranslator : IValueConverter
    {
        public static EnumTranslator Instance = new EnumTranslator();

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null input returns null here instead of reaching the PascalCase fallback, which
            // would call ToString on it.
            if (value == null)
            {
                return null;
            }

            //If we are already a string then we don't need to convert
            if (value is string)
            {
                return value;
            }

            #region Our Enums

            // Each type test returns at once, so a value is handled only by the first test it
            // passes.
            if (value is TouchMode)
            {
                return ((TouchMode)value).Translate();
            }
            if (value is DisplayTheme)
            {
                return ((DisplayTheme)value).Translate();
            }
            if (value is DeviceStatus)
            {
                return ((DeviceStatus)value).Translate();
            }

            if (value is DownloadConflictResolution)
            {
                return ((DownloadConflictResolution)value).Translate();
            }

            if (value is DownloadFolderOrganization)
            {
                return ((DownloadFolderOrganization)value).Translate();
            }

            if (value is DataCollectionMode)
            {
                return ((DataCollectionMode)value).Translate();
            }

            //Translate QC warning
            if (value is QualityControlWarnings)
            {
                // The warning value is split into a list of individual warnings: a single warning
                // is translated directly, while an empty list skips the loop and returns an empty
                // string.
                var qcWarning = (QualityControlWarnings)value;
                var warningsList = qcWarning.ToList();
                if (warningsList.Count() == 1)
                {
                    return qcWarning.Translate();
                }
                    
                //Concat multiple warnings to one string
                string multiWarning = "";
                foreach (var warning in warningsList)
                {
                    multiWarning += warning.Translate();
                    // A comma with no space is added after every element that differs from the
                    // last one, so warnings translated as A and B give "A,B".
                    if (warning != warningsList.Last())
                    {
                        multiWarning += ",";
                    }
                }
                return multiWarning;
            }

            if (value is BoundaryAvoidanceStatus)
            {
                return ((BoundaryAvoidanceStatus)value).Translate();
            }
            if (value is VelocityMethod)
            {
                var translated = ((VelocityMethod)value).Translate();
                // When the culture's decimal separator is a comma, every period in the translated
                // text becomes a comma, so "0.6" would read "0,6"; a null translation is returned
                // unchanged.
                if (translated != null
                    && (string.Equals(culture.NumberFormat.NumberDecimalSeparator, ",")))
                {
                    var translatedCommaInsteadOfDecimal = translated.Replace(".", ",");
                    return translatedCommaInsteadOfDecimal;
                }
                else
                {
                    return translated;
                }
                
            }
            if (value is StationType)
            {
                return ((StationType)value).Translate();
            }

            if (value is DischargeEquation)
            {
                return ((DischargeEquation)value).Translate();
            }
            if (value is DischargeReference)
            {
                return ((DischargeReference)value).Translate();
            }
            if (value is DischargeUncertainty)
            {
                return ((DischargeUncertainty)value).Translate();
            }
            #endregion

            // Any other value, enum or not, falls back to its ToString text converted from
            // PascalCase into words separated by spaces.
            return GlobalUtilities.ConvertPascalCaseToStringWithSpaces(value.ToString());
        }

        /// <summary>
        /// Converting back is not supported
        /// </summary>
        /// <param name="value"></param>
        /// <param name="targetType"></param>
        /// <param name="parameter"></param>
        /// <param name="culture"></param>
        /// <returns></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
           // Bindings that use this converter must be one-way, since writing a value back from the
           // target throws.
           throw new NotSupportedException("ConvertBack not implemented.");
        }
    }
}
