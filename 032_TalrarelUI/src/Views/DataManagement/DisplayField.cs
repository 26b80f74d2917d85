/*
 * Describes one displayable column. A system column, such as file name, sample number or time, is
 * bound by name. A native sample column has an index, an element count and an optional unit. The
 * constructor checks any element name overrides and creates a SampleField only for native fields.
 * The remaining members build labels with element suffixes and units, and the binding path string
 * used for display.
 */
using System;
using System.Globalization;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Units;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.DataManagement
{
    public class DisplayField
    {
        private readonly string _systemFieldDisplayBinding;
        private readonly string[] _elementNamesOverride;  // will override all names, e.g. X-Center, Z-Center, X-Left, X-Right, etc.

        public DisplayField(int fieldIndex, int elementCount, string nativeName, string displayName, IUnitOfMeasurement unit, FieldType fieldType, bool showInStatistics, bool showInDataTable, string[] elementNamesOverride)
        {
            FieldType = fieldType;
            _elementNamesOverride = elementNamesOverride;

            // The override array must have one name per element. For example, a 4-element field
            // needs exactly 4 names, or construction throws.
            if (_elementNamesOverride != null && elementNamesOverride.Length != elementCount)
            {
                throw new ArgumentException(Lang.Exceptions_Elementdisplaynamesproblem);
            }

            Unit = unit;

            // System fields get no SampleField, so it stays null and their native name is kept as
            // the binding path.
            if (FieldType == FieldType.System)
            {
                // System field, no native code, must provide binding right away.
                _systemFieldDisplayBinding = nativeName;
            }
            else
            {
                // Native field, we know unit for database.
                SampleField = new SampleField(fieldIndex, elementCount, nativeName, unit == null ? "" : unit.MeasurementType.BaseUnit.IqUnitName, fieldType);
            }

            FieldIndex = fieldIndex;
            ElementCount = elementCount;
            DisplayName = displayName;
            // ServiceMode fields get a suffix in this label, while DisplayName stays plain.
            DisplayNameWithFieldTypeInfo = DisplayName +
                                           (fieldType == FieldType.ServiceMode ? " (*ServiceMode only)" : "");
            ShowInStatistics = showInStatistics;
            ShowInDataTable = showInDataTable;
        }

        public IUnitOfMeasurement Unit { get; private set; }
        public SampleField SampleField { get; private set; }
        public int FieldIndex { get; private set; }
        public int ElementCount { get; private set; }
        public string DisplayName { get; private set; }
        public string DisplayNameWithFieldTypeInfo { get; private set; }
        public FieldType FieldType { get; private set; }
        public bool ShowInStatistics { get; private set; }
        public bool ShowInDataTable { get; private set; }

        // Example:  "Stage (ft)"
        public string CommonDisplayNameWithUnits => DisplayName + (Unit == null ? "" : " (" + Unit.Abbreviation + ")");

        // Example: ".1" (for beam 1) or "" (beams don't matter)
        public string GetElementName(int elementIndex, bool includeDotSeparator)
        {
            // Single-element fields get no suffix at all, not even the dot.
            if (ElementCount == 1)
            {
                return "";
            }

            // Without overrides, names are 1-based, so element 0 gives ".1". With the VelXYZ
            // overrides, element 2 gives ".X-Left".
            return (includeDotSeparator ? "." : "") + (_elementNamesOverride != null ? _elementNamesOverride[elementIndex] : (elementIndex+1).ToString(NumberFormatInfo.InvariantInfo));
        }

        // Example: "Velocity.1 (ft/s)"
        public string GetDisplayNameWithUnits(int elementIndex)
        {
            return DisplayName + (ElementCount == 1 ? "" : GetElementName(elementIndex, true)) + (Unit == null ? "" : " (" + Unit.Abbreviation + ")");
        }

        // Example:  "[2, 3]"
        public string GetDisplayBinding(int elementIndex)
        {
            // System fields return their stored name whatever the element. Native fields produce,
            // for example, "[9,2]" for field 9, element 2, with no space after the comma.
            return FieldType == FieldType.System ? _systemFieldDisplayBinding : "[" + FieldIndex.ToString(NumberFormatInfo.InvariantInfo) + "," + elementIndex.ToString(NumberFormatInfo.InvariantInfo) + "]";
        }
    }
}
