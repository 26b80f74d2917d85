/*
 * Static catalogue of the profile fields the charts can show. Each ProfileDisplayField pairs a
 * field index with a localized name, an optional unit, a FieldType tier and per-element names.
 * Native fields take their index from a ProfileField, while synthetic ones use fixed negative
 * indices. AllProfileDisplayFields holds four native and three synthetic fields, and named
 * shortcuts index into it by position. The combo lists put None first, sort the rest by display
 * name, then filter by tier.
 */
using System.Collections.Generic;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Framework.Units;
using System.Collections.ObjectModel;
using System.Linq;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.DataManagement
{
    public static class ProfileDisplayFields
    {
        /// <summary>
        /// Static initializers run in textual order, so these arrays and the synthetic fields below
        /// must stay declared before AllProfileDisplayFields uses them, or it would receive nulls.
        /// </summary>
        static readonly string[] Default4BeamElementNames = { "1", "2", "3", "4" };
        static readonly string[] Default5BeamElementNames = { "1", "2", "3", "4", "5" };

        /// <summary>
        /// The synthetic fields use indices -99 to -96 with no native ProfileField. Their
        /// constructor refuses any index of zero or above.
        /// </summary>
        public static readonly ProfileDisplayField NoneProfileField = new ProfileDisplayField(-99, Lang.Parameter_None, null, FieldType.Standard, new string[] {});
        public static readonly ProfileDisplayField Snr = new ProfileDisplayField(-98, Lang.Parameter_Snr, BaseUnits.Snr, FieldType.Elite, Default5BeamElementNames);
        /// <summary>
        /// This field has four elements with their own names, unlike the numbered defaults.
        /// </summary>
        public static readonly ProfileDisplayField VelocityXyz = new ProfileDisplayField(-97, Lang.Parameter_VelocityXZ, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Elite, new[] { "X", "Z", "X-Left", "X-Right" });
        public static readonly ProfileDisplayField VelocityObs = new ProfileDisplayField(-96, Lang.Parameter_VelocityXOneBeam, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Elite, Default4BeamElementNames);

        public static readonly ReadOnlyCollection<ProfileDisplayField> AllProfileDisplayFields = new ReadOnlyCollection<ProfileDisplayField>(new[]
        {
            new ProfileDisplayField(ProfileFields.VelocityBeam, Lang.Parameter_Velocitybeam, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Elite, Default4BeamElementNames),
            new ProfileDisplayField(ProfileFields.VelocityStandardDeviation, Lang.Parameter_Standarddeviationvel, PresentationConstants.DisplayUnits.VelocityUnits, FieldType.Elite, Default4BeamElementNames),
            new ProfileDisplayField(ProfileFields.Correlation, Lang.Parameter_Correlation, BaseUnits.CorrelationScore, FieldType.Elite, Default4BeamElementNames),
            new ProfileDisplayField(ProfileFields.SignalStrength, Lang.Parameter_Signalstrength, null, FieldType.Elite, Default5BeamElementNames),
            Snr,
            VelocityXyz,
            VelocityObs
        });

        /// <summary>
        /// These shortcuts depend on array position, so inserting or reordering entries above
        /// changes which field each one names.
        /// </summary>
        public static readonly ProfileDisplayField VelocityBeam = AllProfileDisplayFields[0];
        public static readonly ProfileDisplayField VelocityStandardDeviation = AllProfileDisplayFields[1];
        public static readonly ProfileDisplayField Correlation = AllProfileDisplayFields[2];
        public static readonly ProfileDisplayField SignalStrength = AllProfileDisplayFields[3];

        /// <summary>
        /// None is always first. The rest are ordered by the localized DisplayName, so the order
        /// can differ between languages.
        /// </summary>
        public static readonly ReadOnlyCollection<ProfileDisplayField> ProfileComboDisplayFields = new ReadOnlyCollection<ProfileDisplayField>((new[] 
        {
            NoneProfileField
        }.Concat(AllProfileDisplayFields.OrderBy(f => f.DisplayName))).ToArray());

        /// <summary>
        /// This filter relies on the numeric order of the FieldType values, keeping every field
        /// whose tier is at or below Elite.
        /// </summary>
        public static readonly ReadOnlyCollection<ProfileDisplayField> ProfileComboDisplayFieldsStandardAndElite =
            new ReadOnlyCollection<ProfileDisplayField>(ProfileComboDisplayFields.Where(f => f.FieldType <= FieldType.Elite).ToArray());

        public static readonly ReadOnlyCollection<ProfileDisplayField> ProfileComboDisplayFieldsStandard =
            new ReadOnlyCollection<ProfileDisplayField>(ProfileComboDisplayFields.Where(f => f.FieldType <= FieldType.Standard).ToArray());
    }

    public class ProfileDisplayField
    {
        /// <summary>
        /// The index is taken from the native field, so the consistency check in the private
        /// constructor always passes on this path.
        /// </summary>
        public ProfileDisplayField(ProfileField nativeField, string displayName, IUnitOfMeasurement unit, FieldType fieldType, IEnumerable<string> elementNames)
            : this(nativeField.FieldIndex, nativeField, displayName, unit, fieldType, elementNames)
        { }

        public ProfileDisplayField(int fieldIndex, string displayName, IUnitOfMeasurement unit, FieldType fieldType, IEnumerable<string> elementNames)
            : this(fieldIndex, null, displayName, unit, fieldType, elementNames)
        { if (fieldIndex >= 0) { throw new System.ArgumentException(); } }

        private ProfileDisplayField(int fieldIndex, ProfileField nativeField, string displayName, IUnitOfMeasurement unit, FieldType fieldType, IEnumerable<string> elementNames)
        {
            // A native field must agree with the index stored alongside it.
            if (nativeField != null && nativeField.FieldIndex != fieldIndex) { throw new System.ArgumentException(); }

            Unit = unit;
            FieldType = fieldType;
            NativeField = nativeField;
            FieldIndex = fieldIndex;
            DisplayName = displayName;
            // The Elite tier adds nothing to the name, while ServiceMode appends a note.
            DisplayNameWithFieldTypeInfo = DisplayName +
                (fieldType == FieldType.Elite ? "" : "") +
                (fieldType == FieldType.ServiceMode ? " (*ServiceMode only)" : "");
            // The names are copied into a new array, so later changes to the caller's sequence do
            // not show here.
            ElementNames = new ReadOnlyCollection<string>(elementNames.ToArray());
        }

        public IUnitOfMeasurement Unit { get; private set; }
        public FieldType FieldType { get; private set; }
        public ProfileField NativeField { get; private set; }
        public int FieldIndex { get; private set; }
        public string DisplayName { get; private set; }
        public string DisplayNameWithFieldTypeInfo { get; private set; }
        public ReadOnlyCollection<string> ElementNames { get; private set; }
        /// <summary>
        /// For example, "Correlation (abbr)". A field without a unit shows its name only.
        /// </summary>
        public string CommonDisplayNameWithUnits { get { return DisplayName + (Unit == null ? "" : " (" + Unit.Abbreviation + ")"); } }
        /// <summary>
        /// Element numbers are one-based and use invariant digits, so elementIndex 0 gives "Name.1"
        /// followed by the unit suffix if there is one.
        /// </summary>
        public string GetDisplayNameWithUnits(int elementIndex) { return DisplayName + "." + (elementIndex + 1).ToString(System.Globalization.NumberFormatInfo.InvariantInfo) + (Unit == null ? "" : " (" + Unit.Abbreviation + ")"); }
    }
}
