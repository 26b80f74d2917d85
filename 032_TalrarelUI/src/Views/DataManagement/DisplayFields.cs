/*
 * A static catalog of every field the data views can show, built once when the class is first
 * used. GetFieldsArray seeds the list with three system fields at indexes -3..-1 and appends each
 * native field at the previous index plus one. List order therefore sets which sample column each
 * native field reads. Filtered collections drop the system fields. The static constructor then
 * builds the graph field lists: NoneField first, then the native fields sorted by name and
 * narrowed by field tier. GetExportString turns one sample value of a field into export text.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Units;
using Talrarel.Globals;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.DataManagement
{
    public static class DisplayFields
    {
        /// <summary>
        /// The -99 index keeps NoneField out of the native index range. It is not in
        /// AllDisplayFields and exists only as the "(none)" choice in the graph lists.
        /// </summary>
        public static readonly DisplayField NoneField = new DisplayField(-99, 1, "(none)", Lang.Parameter_None, null, FieldType.System, false, false, null);
        public static readonly DisplayField FileNameField = new DisplayField(-3, 1, "FileName", Lang.SiteDetailsSection_Filename, null, FieldType.System, false, true, null);
        public static readonly DisplayField SampleNumberField = new DisplayField(-2, 1, "SampleNumber", Lang.Parameter_SampleNumber, null, FieldType.System, false, true, null);
        public static readonly DisplayField SampleTimeField = new DisplayField(-1, 1, "SampleTime", Lang.Parameter_SampleTime, null, FieldType.System, false, true, null);

        /// <summary>
        /// C# runs static field initializers in textual order, so the system fields above already
        /// exist when GetFieldsArray adds them to the list.
        /// </summary>
        public static readonly ReadOnlyCollection<DisplayField> AllDisplayFields = new ReadOnlyCollection<DisplayField>(GetFieldsArray());
        /// <summary>
        /// For a system field SampleField is null, so excluding system fields here keeps nulls out
        /// of AllNativeFieldsNoSystemFields.
        /// </summary>
        public static readonly ReadOnlyCollection<DisplayField> AllDisplayFieldsNoSystemFields = new ReadOnlyCollection<DisplayField>(AllDisplayFields.Where(f => f.FieldType != FieldType.System).ToList());
        public static readonly ReadOnlyCollection<SampleField> AllNativeFieldsNoSystemFields = new ReadOnlyCollection<SampleField>(AllDisplayFieldsNoSystemFields.Select(f => f.SampleField).ToList());

        public static DisplayField VolumeTotalField { get; private set; }
        public static DisplayField VolumeNegativeField { get; private set; }
        public static DisplayField VolumePositiveField { get; private set; }
        public static DisplayField VelocityXZField { get; private set; }
        public static DisplayField VelocityObsField { get; private set; }

        /// <summary>
        /// These are assigned in the static constructor, which runs after all field initializers,
        /// so AllDisplayFieldsNoSystemFields is already filled.
        /// </summary>
        public static readonly ReadOnlyCollection<DisplayField> GraphDisplayFields, GraphDisplayFieldsStandardAndElite, GraphDisplayFieldsStandard;

        // Do not change display names without changing all uses of field names, including wiki, and consider changes to csv format.
        private static DisplayField[] GetFieldsArray()
        {
            // Element counts: s is 1, xyzec is 4 and c is 2. NoiseLevel below uses a literal 5.
            const int s = 1, xyzec = 4, c = 2;
            var fields = new List<DisplayField> { FileNameField, SampleNumberField, SampleTimeField };

            // The first native field follows SampleTimeField (-1), so Flow gets index 0, Stage 1,
            // Area 2, and so on in call order.
            AppendFieldToList(fields, s, "Flow", Lang.Parameter_Flow, PresentationConstants.DisplayUnits.FlowUnits, FieldType.Standard, true);
            AppendFieldToList(fields, s, "Stage", Lang.Parameter_Stage, PresentationConstants.DisplayUnits.DepthUnits, FieldType.Standard, true);
            AppendFieldToList(fields, s, "Area", Lang.Parameter_Area, PresentationConstants.DisplayUnits.AreaUnits, FieldType.Standard, true);
            AppendFieldToList(fields, s, "Batt", Lang.Parameter_BatteryVoltage, BaseUnits.Voltage, FieldType.Standard, true);
            AppendFieldToList(fields, s, "Depth", Lang.Parameter_Depth, PresentationConstants.DisplayUnits.DepthUnits, FieldType.Standard, true);
            AppendFieldToList(fields, s, "Temp", Lang.Parameter_Temperature, PresentationConstants.DisplayUnits.TemperatureUnits, FieldType.Standard, true);
            AppendFieldToList(fields, s, "Range", Lang.Parameter_Depthverticalbeam, PresentationConstants.DisplayUnits.DepthUnits, FieldType.Elite, true);
            AppendFieldToList(fields, s, "AdjustedPressure", Lang.Parameter_PressureDepth, PresentationConstants.DisplayUnits.PressureUnits, FieldType.Elite, true);
            AppendFieldToList(fields, s, "Vel_Mean", Lang.Parameter_Velocitymean, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Standard, true);
            // The returned instance is kept so other code can recognise this field. DataGraph
            // compares its FieldIndex to choose the profile palette.
            VelocityXZField = AppendFieldToList(fields, xyzec, "VelXYZ", Lang.Parameter_VelocityXZ, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Standard, true, true, new[] {"X-Center", "Z-Center", "X-Left", "X-Right"});
            VelocityObsField = AppendFieldToList(fields, c, "VelOBS", Lang.Parameter_VelocityXOneBeam, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Standard, true, true, new[] {"X-Center (Beam 1 Only)", "X-Center (Beam 2 Only)"});
            VolumeTotalField = AppendFieldToList(fields, s, "Volume_Total", Lang.Parameter_VolumeTotal, PresentationConstants.DisplayUnits.VolumeUnits, FieldType.Standard, true);
            VolumePositiveField = AppendFieldToList(fields, s, "Volume_Positive", Lang.Parameter_Volumepositive, PresentationConstants.DisplayUnits.VolumeUnits, FieldType.Elite, true);
            VolumeNegativeField = AppendFieldToList(fields, s, "Volume_Negative", Lang.Parameter_Volumenegative, PresentationConstants.DisplayUnits.VolumeUnits, FieldType.Elite, true);
            AppendFieldToList(fields, s, "BestFilteredM", Lang.Parameter_Powerlawexponent, null, FieldType.ServiceMode, true);
            AppendFieldToList(fields, s, "Pitch", Lang.Parameter_Pitch, BaseUnits.Angle, FieldType.Standard, true);
            AppendFieldToList(fields, s, "Roll", Lang.Parameter_Roll, BaseUnits.Angle, FieldType.Standard, true);
            AppendFieldToList(fields, s, "HorizontalSkew", Lang.Parameter_Horizontalskew, null, FieldType.ServiceMode, true);
            AppendFieldToList(fields, s, "VbPercentGood", Lang.Parameter_VBpercentgood, BaseUnits.Fraction, FieldType.Elite, true);
            AppendFieldToList(fields, xyzec, "SNR", Lang.Parameter_Snr, BaseUnits.Snr, FieldType.Standard, true);
            AppendFieldToList(fields, s, "SoundSpeed", Lang.Parameter_SoundSpeed, PresentationConstants.DisplayUnits.SoundSpeedUnits, FieldType.Standard, true);
            AppendFieldToList(fields, xyzec, "Vel", Lang.Parameter_Velocitybeam, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Elite, true);
            AppendFieldToList(fields, xyzec, "VelStd", Lang.Parameter_Standarddeviationvel, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Elite, true);
            AppendFieldToList(fields, xyzec, "CorScore", Lang.Parameter_Correlation, BaseUnits.CorrelationScore, FieldType.Elite, true);
            AppendFieldToList(fields, xyzec, "Amp", Lang.Parameter_Signalstrength, null, FieldType.Elite, true);
            // This is the only field with five elements.
            AppendFieldToList(fields, 5, "NoiseLevel", Lang.Parameter_Noise, null, FieldType.Elite, true);
            AppendFieldToList(fields, s, "Pressure", Lang.Parameter_Pressureuncorrected, PresentationConstants.DisplayUnits.PressureUnits, FieldType.Elite, true);
            AppendFieldToList(fields, s, "PressOffsetAdjust", Lang.Parameter_PressureAdjustValue, PresentationConstants.DisplayUnits.PressureUnits, FieldType.Elite, true);
            AppendFieldToList(fields, s, "SystemInWater", Lang.Parameter_SystemInWater, BaseUnits.Fraction, FieldType.Standard, true);
            // Omits the optional flags, so this field defaults to not shown in statistics and
            // shown in the data table.
            AppendFieldToList(fields, s, "SystemStatus", Lang.Parameter_SystemStatus, ((MeasurementTypeBase)SystemStatusMeasurementType.Instance).BaseUnit, FieldType.Standard);
            AppendFieldToList(fields, s, "CellEnd", Lang.Parameter_CellEnd, PresentationConstants.DisplayUnits.DepthUnits, FieldType.Elite, true);
            AppendFieldToList(fields, s, "Vel_Index", Lang.Parameter_VelocityIndex, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Elite, true);
            AppendFieldToList(fields, s, "OverPressureState", Lang.Parameter_OverPressureState, null, FieldType.ServiceMode);
            AppendFieldToList(fields, s, "IceScore", Lang.Parameter_IceScore, null, FieldType.Elite);

            return fields.ToArray();
        }

        private static DisplayField AppendFieldToList(IList<DisplayField> fieldsList, int elementCount, string nativeName, string displayName, IUnitOfMeasurement unit, FieldType fieldType, bool showInStatistics = false, bool showInDataTable = true, string[] elementNamesOverride = null)
        {
            // The list always starts with three seeded fields, so Last() always has an element to
            // read.
            int nextFieldIndex = fieldsList.Last().FieldIndex + 1;
            var newField = new DisplayField(nextFieldIndex, elementCount, nativeName, displayName, unit, fieldType, showInStatistics, showInDataTable, elementNamesOverride);
            fieldsList.Add(newField);
            return newField;
        }

        static DisplayFields()
        {
            // Puts NoneField first, followed by every non-system field ordered alphabetically by
            // DisplayName.
            GraphDisplayFields = new ReadOnlyCollection<DisplayField>(new[] {DisplayFields.NoneField}.Concat(from f in DisplayFields.AllDisplayFieldsNoSystemFields orderby f.DisplayName select f).ToArray());
            // Filters on the numeric order of the FieldType enum: the first list keeps values not
            // above Elite, and the standard list keeps values not above Standard.
            GraphDisplayFieldsStandardAndElite = new ReadOnlyCollection<DisplayField>((from f in GraphDisplayFields where f.FieldType <= FieldType.Elite select f).ToArray());
            GraphDisplayFieldsStandard = new ReadOnlyCollection<DisplayField>((from f in GraphDisplayFields where f.FieldType <= FieldType.Standard select f).ToArray());
        }
        
        #region Export
        
        /// <summary>
        /// Non-system fields are read by index and element. System fields are matched by reference
        /// against the three shared instances.
        /// </summary>
        public static string GetExportString(DisplaySample sample, DisplayField field, int fieldSubIndex)
        {
            if (field.FieldType != FieldType.System)
            {
                var value = sample[field.FieldIndex, fieldSubIndex];

                // A NaN value becomes an empty cell, not the text "NaN".
                if (double.IsNaN(value))
                {
                    return "";
                }

                // Convert base unit value to proper unit.
                if (field.Unit != null)
                {
                    // Values are stored in base units. Fields without a unit are written as
                    // stored.
                    value = field.Unit.ConvertFromBaseUnit(value);
                }

                // The round-trip "R" format with the invariant culture keeps full precision and
                // always uses "." as the decimal separator.
                return value.ToString("R", NumberFormatInfo.InvariantInfo);
            }

            if (field == FileNameField)
            {
                // The file name is quoted, presumably so commas or spaces in it cannot break the
                // exported row.
                return CommonUtilities.Quote(sample.FileName);
            }

            if (field == SampleNumberField)
            {
                return sample.SampleNumber.ToString(NumberFormatInfo.InvariantInfo);
            }

            if (field == SampleTimeField)
            {
                // Uses a 24-hour clock with the invariant culture, for example "2020-01-02
                // 13:05:00".
                return sample.SampleTime.ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
            }

            // Any other system field, such as NoneField, has no export form and throws.
            throw new NotSupportedException();
        }

        #endregion
    }
}
