/*
 * Represents one labelled report value, already turned into display text, together with an Ok,
 * Warning or Error status. The constructors turn enums, ints and measured doubles into text, and
 * all of them chain to the string constructor. The static Create helpers choose the status from
 * the value, treating NaN as missing and, in some helpers, zero as well. A field cannot be changed
 * after construction, so marking a change produces a copy with HasValueChanged set.
 */
using System;
using System.Globalization;
using TalteVan.Globals.Tools;
using TalteVan.Units;

namespace TalteVan.Framework.Reports
{
    /// <summary>
    /// Named field of values with a status (Ok, Warning or Error).
    /// </summary>
    public class Field : ISectionItem, IItemWithStatus
    {
        /// <summary>
        /// The enum is shown as its translated text. A ReportItemStatus passed as the value is
        /// rejected with ArgumentException, which is raised only after translation has run.
        /// </summary>
        public Field(string name, Enum value, ReportItemStatus status = ReportItemStatus.Ok)
            : this(name, EnumTranslator.Translate(value), status)
        {
            if (value.GetType() == typeof(ReportItemStatus))
            {
                throw new ArgumentException();
            }
        }

        /// <summary>
        /// The number is formatted with the current culture's number format.
        /// </summary>
        public Field(string name, int value, ReportItemStatus status = ReportItemStatus.Ok)
            : this(name, value.ToString(NumberFormatInfo.CurrentInfo), status)
        {
        }

        /// <summary>
        /// NaN is shown as noValueText, which may be null; any other value is converted to the
        /// measurement's display unit and formatted with its unit name.
        /// </summary>
        public Field(string name, double value, Measurement measurement, string noValueText = null, ReportItemStatus status = ReportItemStatus.Ok)
            : this(name, double.IsNaN(value) 
                ? noValueText 
                : measurement.ConvertToDisplayUnitAndFormatWithUnitName(value), status)
        {
        }

        public Field(string name, string value, ReportItemStatus status = ReportItemStatus.Ok)
        {
            Name = name;
            Value = value;
            Status = status;
        }

        /// <summary>
        /// The field name (or label) that is displayed to the left of the value.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// The field value that is displayed to the right of the name.
        /// </summary>
        public string Value { get; }

        /// <summary>
        /// The status value used to color/highlight the field value.
        /// </summary>
        public ReportItemStatus Status { get; }

        /// <summary>
        /// Set only on copies made by CloneWithValueChangedSet, which ReportUtilities uses to mark
        /// fields whose text differs from an earlier report.
        /// </summary>
        public bool HasValueChanged { get; private set; }

        /// <summary>
        /// Can be used to have an empty line in a section, column, report, etc.
        /// </summary>
        public bool IsBlank => string.IsNullOrEmpty(Name) && string.IsNullOrEmpty(Value);

        /// <summary>
        /// A shared field with a null name and value; the string cast selects the string
        /// constructor over the Enum one.
        /// </summary>
        public static readonly Field BlankField = new Field(null, (string)null);

        /// <summary>
        /// Copies the name, value and status and sets the change flag, leaving this instance
        /// unchanged.
        /// </summary>
        public Field CloneWithValueChangedSet()
        {
            return new Field(Name, Value, Status) { HasValueChanged = true };
        }

        public static Field CreateField(string name, string value)
        {
            return new Field(name, value);
        }

        /// <summary>
        /// Null, empty or whitespace-only text counts as missing and gives Error.
        /// </summary>
        public static Field CreateFieldWithErrorOnMissing(string name, string value)
        {
            return new Field(name, value, string.IsNullOrWhiteSpace(value) ? ReportItemStatus.Error : ReportItemStatus.Ok);
        }

        public static Field CreateFieldWithWarningOnMissing(string name, string value)
        {
            return new Field(name, value, string.IsNullOrWhiteSpace(value) ? ReportItemStatus.Warning : ReportItemStatus.Ok);
        }

        public static Field CreateField(string name, double value, Measurement measurement, string noValueText = null)
        {
            return new Field(name, value, measurement, noValueText);
        }

        public static Field CreateFieldWithErrorOnMissing(string name, double value, Measurement measurement, string noValueText = null)
        {
            return new Field(name, value, measurement, noValueText,
                double.IsNaN(value) ? ReportItemStatus.Error : ReportItemStatus.Ok);
        }

        /// <summary>
        /// Zero also counts as missing: 0 or NaN gives Error, and any other value gives Ok.
        /// </summary>
        public static Field CreateFieldWithErrorOnMissingOrZero(string name, double value, Measurement measurement, string noValueText = null)
        {
            return new Field(name, value, measurement, noValueText,
                double.IsNaN(value) || value == 0 ? ReportItemStatus.Error : ReportItemStatus.Ok);
        }

        /// <summary>
        /// Error takes precedence over Warning: NaN or 0 is Error even inside the thresholds, and
        /// otherwise a value below min or above max is Warning. With min 1 and max 10, 0 is Error,
        /// 0.5 is Warning and 5 is Ok; the infinite defaults never produce a warning.
        /// </summary>
        public static Field CreateFieldWithErrorOnMissingOrZeroAndWarningOutsideOfThreshold(string name, double value, Measurement measurement, string noValueText = null,
            double minThresholdValue = double.NegativeInfinity, double maxThresholdValue = double.PositiveInfinity)
        {
            ReportItemStatus status;
            if (double.IsNaN(value) || value == 0)
            {
                status = ReportItemStatus.Error;
            }
            else if (value < minThresholdValue || value > maxThresholdValue)
            {
                status = ReportItemStatus.Warning;
            }
            else
            {
                status = ReportItemStatus.Ok;
            }

            return new Field(name, value, measurement, noValueText, status);
        }

        public static Field CreateFieldWithWarningOnMissing(string name, double value, Measurement measurement, string noValueText = null)
        {
            return new Field(name, value, measurement, noValueText,
                double.IsNaN(value) ? ReportItemStatus.Warning : ReportItemStatus.Ok);
        }

        public static Field CreateFieldWithWarningOnMissingOrZero(string name, double value, Measurement measurement, string noValueText = null)
        {
            return new Field(name, value, measurement, noValueText,
                double.IsNaN(value) || value == 0 ? ReportItemStatus.Warning : ReportItemStatus.Ok);
        }

        /// <summary>
        /// Zero and negative counts such as 0 or -3 give Error, and 1 or more gives Ok.
        /// </summary>
        public static Field CreateFieldWithErrorOnZeroOrNegative(string name, int value)
        {
            return new Field(name, value, value <= 0 ? ReportItemStatus.Error : ReportItemStatus.Ok);
        }
    }
}
