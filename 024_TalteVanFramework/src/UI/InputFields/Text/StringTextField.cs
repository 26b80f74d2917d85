/*
 * Text field for free text, trimmed before any check. The checks run in a fixed order and the
 * first failure wins. The order is: required when MinLength is above zero, minimum length, maximum
 * length, an optional allowed-character set, then line breaks unless AllowEnter. The shorter
 * constructors chain to the full one, with MinLength 0 and MaxLength int.MaxValue as defaults.
 */
using TalteVan.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;

namespace TalteVan.Framework.UI.InputFields.Text
{
    public class StringTextField : TextFieldBase<string>
    {
        public StringTextField(string label, bool allowEnter = false) : this(label, 0, allowEnter)
        {
        }

        public StringTextField(string label, int minLength, bool allowEnter = false) : this(label, minLength, int.MaxValue, allowEnter)
        {
        }

        public StringTextField(string label, int minLength, int maxLength, bool allowEnter = false, IEnumerable<char> allowedCharacters = null) : base(label)
        {
            this.MinLength = minLength;
            this.MaxLength = maxLength;
            this.AllowEnter = allowEnter;
            // The characters are copied into an array, so later changes to the caller's sequence
            // don't affect validation. Null means any character is allowed.
            this.AllowedCharacters = allowedCharacters == null ? null : new ReadOnlyCollection<char>(allowedCharacters.ToArray());
            // The initial value depends on AllowEnter, but it can still be set afterwards.
            this.TextCapitalization = allowEnter ? TextCapitalization.AllCharacters : TextCapitalization.Sentences;
        }

        public int MinLength { get; }

        public int MaxLength { get; }

        public ReadOnlyCollection<char> AllowedCharacters { get; }

        public bool AllowEnter { get; }

        public TextCapitalization TextCapitalization { get; set; }

        protected override string FormatValue(string value)
        {
            return value;
        }

        protected override void ValidateText(string text, out string value, out string errorMessage)
        {
            // Null text is treated as empty. Because of the trimming, a successful validation
            // writes the trimmed text back through TextFieldBase.
            value = text?.Trim() ?? "";
            errorMessage = null;
            // E.g. MinLength 3 with text "  ab " trims to "ab", length 2, and fails with the
            // minimum-length message ending in "3.".
            if(value.Length == 0 && this.MinLength > 0)
                errorMessage = Lang.Common_ValidationError_ValueRequired;
            else if(value.Length < this.MinLength)
                errorMessage = Lang.Common_ValidationError_MinLength + " " + this.MinLength.ToString(NumberFormatInfo.InvariantInfo) + ".";
            else if (value.Length > this.MaxLength)
                errorMessage = Lang.Common_ValidationError_MaxLength + " " + this.MaxLength.ToString(NumberFormatInfo.InvariantInfo) + ".";
            else if (this.AllowedCharacters != null && value.Any(c => !this.AllowedCharacters.Contains(c)))
                errorMessage = Lang.Common_ValidationError_NotValidString;
            else if(!AllowEnter && value.Any(c => c == '\n' || c == '\r'))
                errorMessage = Lang.Common_ValidationError_NotValidString;
            // Any failure yields a null value.
            if(errorMessage != null)
                value = null;
        }
    }
}
