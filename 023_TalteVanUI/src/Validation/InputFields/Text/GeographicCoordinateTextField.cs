/*
 * Parses a latitude or longitude box through LatitudeLongitudeConverter. NaN is both the empty
 * value and the sign of a failed parse. Valid values are shown as degrees and decimal minutes.
 */
using TalteVan.Framework.Utilities;

namespace TalteVan.UI.Validation.InputFields.Text
{
    using TalteVan.Localization;

    public class GeographicCoordinateTextField : TextFieldBase<double>
    {
        public GeographicCoordinateTextField(
            string label,
            bool isLatitude,
            bool isRequired = true)
            : base(label)
        {
            IsLatitude = isLatitude;
            IsRequired = isRequired;
        }

        public bool IsLatitude { get; private set; }

        public bool IsRequired { get; private set; }

        protected override string FormatValue(double value)
        {
            return !double.IsNaN(value) ?
                LatitudeLongitudeConverter.NumberToString(value, IsLatitude, false, LatitudeLongitudeFormat.DegreeDecimalMinutes) :
                "";
        }

        protected override void ValidateText(
            string text,
            out double value,
            out string errorMessage)
        {
            errorMessage = null;
            if (string.IsNullOrEmpty(text))
            {
                if (IsRequired)
                {
                    errorMessage = Lang.HH_Validation_FieldIsRequired;
                }
                value = double.NaN;
                // Returns early, so empty input never reaches the converter.
                return;
            }

            value = LatitudeLongitudeConverter.StringToNumber(text, IsLatitude, true);

            // The converter's NaN result is the only failure checked here; any number it returns
            // is accepted with no range check.
            if (double.IsNaN(value))
            {
                errorMessage = Lang.SS_Common_Error;
            }
        }
    }
}
