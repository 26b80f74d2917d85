/*
 * Describes one output column: a sanitized header plus a function that turns a sample into the
 * cell text. The second constructor wraps a numeric getter, appending the display unit to the
 * header and converting and formatting the value.
 */
using System;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.UI.Views.LabAdv.Data
{
    public class LabAdvDataLoggerField
    {
        private readonly Func<LabAdvExtendedSample, string> _getValueFunc;

        /// <summary>
        /// Line breaks become spaces, and double quotes and commas become underscores, before the
        /// header goes to QuoteCsvFieldValueIfNeeded. Text returned by getValueFunc is not altered
        /// here.
        /// </summary>
        public LabAdvDataLoggerField(string header, Func<LabAdvExtendedSample, string> getValueFunc)
        {
            Header = GlobalUtilities.QuoteCsvFieldValueIfNeeded(header.Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ").Replace("\"", "_").Replace(",", "_"));
            _getValueFunc = getValueFunc;
        }

        /// <summary>
        /// A value field: the header names the display unit, and the value is written in it (empty
        /// when not available).
        /// </summary>
        public LabAdvDataLoggerField(string header, Measurement measurement, Func<LabAdvExtendedSample, double> getNativeValueFunc)
            : this(header + " (" + measurement.DisplayUnit.Abbreviation + ")", s =>
            {
                // NaN after conversion gives an empty cell. Other values use round-trip "R"
                // formatting in the application's culture.
                double value = measurement.ConvertToDisplayUnit(getNativeValueFunc(s));
                return double.IsNaN(value) ? "" : value.ToString("R", GlobalConstants.CurrentCulture);
            })
        {
        }

        public string Header { get; private set; }

        public string GetValue(LabAdvExtendedSample sample)
        {
            return _getValueFunc(sample);
        }
    }
}
