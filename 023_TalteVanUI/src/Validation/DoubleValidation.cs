/*
 * Checks the text typed into a numeric field and turns it into a double. A Measurement, when
 * given, supplies the display unit. The constructors that take a measurement convert the limits
 * from the base unit into the display unit, so range checks and error messages use the units the
 * user sees. Validate then converts an accepted number back into the base unit. Validate works
 * through blank, parse, rounding and range, in that order, and stops at the first failure. The
 * formatting helpers do the reverse: they turn a stored base-unit value into display text.
 */
using System;
using System.Globalization;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.Units;

namespace TalteVan.UI.Validation
{
    public class DoubleValidation : Validation<double>
    {
        /// <summary>
        /// Uses the measurement's display decimals and NaN as both the blank and the invalid value.
        /// </summary>
        public DoubleValidation(string name, Measurement measurement, double minValueInBaseUnit, double maxValueInBaseUnit, bool isBlankAllowed)
            : this(name, measurement, measurement.DisplayDecimals, measurement.DisplayUnit.ConvertFromBaseUnitOrNoUnit(minValueInBaseUnit),
                measurement.DisplayUnit.ConvertFromBaseUnitOrNoUnit(maxValueInBaseUnit), isBlankAllowed, Double.NaN, Double.NaN)
        {
            Measurement = measurement;
        }

        public DoubleValidation(string name, Measurement measurement, double minValueInBaseUnit, double maxValueInBaseUnit, bool isBlankAllowed, double blankValue, double invalidValue)
            : this(name, measurement, measurement.DisplayDecimals, measurement.DisplayUnit.ConvertFromBaseUnitOrNoUnit(minValueInBaseUnit),
                measurement.DisplayUnit.ConvertFromBaseUnitOrNoUnit(maxValueInBaseUnit), isBlankAllowed, blankValue, invalidValue)
        {
            Measurement = measurement;
        }

        /// <summary>
        /// With no measurement there is no unit abbreviation, and Validate returns the parsed
        /// number unconverted.
        /// </summary>
        public DoubleValidation(string name, int decimals, double minValue, double maxValue, bool isBlankAllowed)
            : this(name, null, decimals, minValue, maxValue, isBlankAllowed, Double.NaN, Double.NaN)
        {
        }

        /// <summary>
        /// Main constructor; the others chain here. A negative minimum selects TextBoxKind.Double,
        /// and any other minimum selects PositiveDouble.
        /// </summary>
        public DoubleValidation(string name, Measurement measurement, int decimals, double minValue, double maxValue,
            bool isBlankAllowed, double blankValue, double invalidValue)
            : base(name, measurement == null ? null : measurement.DisplayUnit.Abbreviation, minValue < 0 ? TextBoxKind.Double : TextBoxKind.PositiveDouble, isBlankAllowed, blankValue)
        {
            Measurement = measurement;
            Decimals = decimals;
            MinValue = minValue;
            MaxValue = maxValue;
            InvalidValue = invalidValue;

            // The limits are widened outward to the display decimals, so the displayed range still
            // holds both ends. For example, with Decimals 2, MinValue 0.123 gives floor(12.3)/100
            // = 0.12, and MaxValue 9.991 gives ceil(999.1)/100 = 10.
            if (Decimals > 0)
            {
                double multiplier = GlobalUtilities.Exp10(Decimals);
                MinValue = Math.Floor(MinValue * multiplier) / multiplier;
                MaxValue = Math.Ceiling(MaxValue * multiplier) / multiplier;
            }
        }

        public Measurement Measurement { get; private set; }

        public int Decimals { get; private set; }

        public double MinValue { get; private set; }

        public double MaxValue { get; private set; }

        public double InvalidValue { get; private set; }

        /// <summary>
        /// Returns one result for each input. Only blank input passes true as the third argument.
        /// Failures carry InvalidValue and a message, and success carries the base-unit value.
        /// </summary>
        public override ValidationResult<double> Validate(string text)
        {
            if (GlobalUtilities.StringIsNullOrWhiteSpace(text))
            {
                return IsBlankAllowed
                    ? new ValidationResult<double>(this, true, true, BlankValue, null)
                    : new ValidationResult<double>(this, false, true, InvalidValue, Lang.HH_Validation_FieldIsRequired);
            }

            double number;

            // Parsing uses the invariant culture's number format, not the device culture.
            if (!GlobalUtilities.DoubleTryParse(text, CultureInfo.InvariantCulture.NumberFormat, out number))
            {
                return new ValidationResult<double>(this, false, false, InvalidValue, Lang.HH_Validation_InvalidNumber);
            }

            // Rounding comes before the range check, so with Decimals 1, an input of 0.04 rounds
            // to 0.0 and is checked as 0.0.
            if (Decimals > 0)
            {
                number = Math.Round(number, Decimals);
            }

            // The limits are in the display unit, the same unit as the parsed number.
            if (number < MinValue || number > MaxValue)
            {
                return new ValidationResult<double>(this, false, false, InvalidValue, Lang.HH_Validation_NumberOutOfRange + " [" + FormatInDisplayUnit(MinValue) + " " + Lang.HH_Validation_RangeTo + " " + FormatInDisplayUnit(MaxValue) + "]");
            }

            // An accepted value goes back to the base unit only when a measurement exists.
            return new ValidationResult<double>(this, true, false, Measurement == null ? number : Measurement.ConvertFromDisplayUnit(number), null);
        }

        /// <summary>
        /// Expects a value already in the display unit. It returns "" for null, for NaN when
        /// BlankValue is NaN, and for a value equal to BlankValue, so blank fields stay empty.
        /// </summary>
        private string FormatInDisplayUnit(double? number)
        {
            if (number == null)
            {
                return "";
            }

            var value = number.Value;

            // The && binds before the ||, so the NaN test applies only when BlankValue itself is
            // NaN.
            if (Double.IsNaN(BlankValue) && Double.IsNaN(value) || value == BlankValue)
            {
                return "";
            }

            return value.ToString(StringFormats.GetDoubleFormat(Decimals), CultureInfo.InvariantCulture.NumberFormat);
        }

        /// <summary>
        /// Takes a base-unit value, for example from the configuration, and gives the text to put
        /// back into the field.
        /// </summary>
        public string ConvertToDisplayUnitAndFormat(double? number)
        {
            if (number == null)
            {
                return "";
            }

            return FormatInDisplayUnit(Measurement.ConvertToDisplayUnit(number.Value));
        }

        /// <summary>
        /// Formatting here is left entirely to the Measurement, so Decimals plays no part.
        /// </summary>
        public string ConvertToDisplayUnitAndFormatWithUnitName(double? number)
        {
            if (number == null)
            {
                return "";
            }

            return Measurement.ConvertToDisplayUnitAndFormatWithUnitName(number.Value);
        }
    }
}
