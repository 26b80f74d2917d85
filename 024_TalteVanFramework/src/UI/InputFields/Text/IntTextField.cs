/*
 * Text field for an int, parsed with the current culture's integer style. EmptyValue serves both
 * as the required flag and as the value for empty text. When it is set, empty text validates to it
 * and it formats back to empty text. Range checks apply only to typed numbers.
 */
using TalteVan.Localization;
using System.Globalization;

namespace TalteVan.Framework.UI.InputFields.Text
{
    public class IntTextField : TextFieldBase<int>
    {
        public IntTextField(string label, int? minValue = null, int? maxValue = null, int? emptyValue = null) : base(label)
        {
            this.EmptyValue = emptyValue;
            this.MinValue = minValue;
            this.MaxValue = maxValue;
        }

        /// <summary>
        /// A field is optional exactly when it has an EmptyValue.
        /// </summary>
        public bool IsRequired => this.EmptyValue == null;

        public int? EmptyValue { get; }

        public int? MinValue { get; }

        public int? MaxValue { get; }

        protected override string FormatValue(int value)
        {
            // E.g. with EmptyValue -1, a stored -1 shows as empty text, and empty text validates
            // back to -1.
            if (this.EmptyValue != null && this.EmptyValue.Value == value)
                return "";
            else
                return value.ToString();
        }

        protected override void ValidateText(string text, out int value, out string errorMessage)
        {
            errorMessage = null;
            // Empty text returns before the range checks, so EmptyValue is accepted even when it
            // lies outside MinValue and MaxValue.
            if (string.IsNullOrEmpty(text))
            {
                if (EmptyValue != null)
                    value = this.EmptyValue.Value;
                else
                {
                    errorMessage = Lang.Common_ValidationError_ValueRequired;
                    value = 0;
                }
                return;
            }
            else if (!int.TryParse(text, NumberStyles.Integer, NumberFormatInfo.CurrentInfo, out value))
            {
                errorMessage = Lang.Common_ValidationError_NotValidNumber;
                return;
            }
            if (this.MinValue != null && value < this.MinValue.Value)
                errorMessage = Lang.Common_ValidationError_GreaterThan + " " + FormatValue(this.MinValue.Value);
            // This is an independent check, not an else branch, so if both bounds fail the
            // maximum's message wins.
            if (this.MaxValue != null && value > this.MaxValue.Value)
                errorMessage = Lang.Common_ValidationError_LesserThan + " " + FormatValue(this.MaxValue.Value);
            // On failure the value falls back to EmptyValue, or to 0 for a required field.
            if(errorMessage != null)
                value = this.EmptyValue ?? 0;
        }
    }
}
