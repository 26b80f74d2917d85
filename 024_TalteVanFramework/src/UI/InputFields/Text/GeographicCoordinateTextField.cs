/*
 * Text field for a latitude or longitude, depending on the given axis, held as a double. Text is
 * converted by the StringToNumber extension, and a NaN result counts as unparsable. Values display
 * as degrees, minutes, decimal seconds and direction, and no range check is made.
 */
using TalteVan.Framework.Tools;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;

namespace TalteVan.Framework.UI.InputFields.Text
{
    public class GeographicCoordinateTextField : TextFieldBase<double>
    {
        public GeographicCoordinateTextField(string label, GeographicCoordinateAxis geographicCoordinateAxis, bool isRequired = true) : base(label)
        {
            this.GeographicCoordinateAxis = geographicCoordinateAxis;
            this.IsRequired = isRequired;
        }

        public GeographicCoordinateAxis GeographicCoordinateAxis { get; }

        public bool IsRequired { get; }

        protected override string FormatValue(double value)
        {
            if (double.IsNaN(value))
                return "";
            return value.NumberToString(this.GeographicCoordinateAxis, false, LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection);
        }

        protected override void ValidateText(string text, out double value, out string errorMessage)
        {
            errorMessage = null;
            // Empty text gives NaN, which FormatValue shows as empty text, so an optional empty
            // field stays empty after validation.
            if (string.IsNullOrEmpty(text))
            {
                if (IsRequired)
                    errorMessage = Lang.Common_ValidationError_ValueRequired;
                value = double.NaN;
                return;
            }
            else
            {
                value = text.StringToNumber(this.GeographicCoordinateAxis, true);
                // The conversion signals failure only through NaN, so the message is the generic
                // error text.
                if (double.IsNaN(value))
                    errorMessage = Lang.Common_Error;
            }
        }
    }
}
