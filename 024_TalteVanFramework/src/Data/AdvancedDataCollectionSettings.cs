/*
 * Holds the manual-mode profile settings and the bottom-track raw mode used for data collection,
 * fixed at construction. It round-trips through a PropertyBag using keys equal to the property
 * names. It also renders the settings as a report Section that marks automatic or unset values
 * with warnings. Two static lookup tables map a cell size to a profile start for the PC and BB
 * profile types, and the report uses GetProfileStartForCellSize to show that start.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Reports;
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Units.MeasurementTypeImplementations;
using PBE = TalteVan.Framework.Common.PropertyBagExtensions;

namespace TalteVan.Framework.Data
{
    // NOTE: Class has to be immutable (no property setters) as it's exposed externally
    [Immutable]
    public class AdvancedDataCollectionSettings : IPropertyBagSerializable
    {
        #region Constructor

        /// <summary>
        /// Stores the arguments as given. NaN cell size and non-positive cell counts are accepted,
        /// and the report later shows them as automatic.
        /// </summary>
        public AdvancedDataCollectionSettings(bool manualModeEnabled,
            ProfileType manualModeProfileMethod, double manualModeCellSize, int manualModeCellCount,
            int bottomTrackRawMode)
        {
            ManualModeEnabled = manualModeEnabled;
            ManualModeProfileMethod = manualModeProfileMethod;
            ManualModeCellSize = manualModeCellSize;
            ManualModeCellCount = manualModeCellCount;
            BottomTrackRawMode = bottomTrackRawMode;
        }

        #endregion

        #region Properties

        public bool ManualModeEnabled { get; }

        public ProfileType ManualModeProfileMethod { get; }

        /// <summary>
        /// NaN here is treated by GetReportSection as an automatic cell size. It also suppresses
        /// the cell count and profile start in the report.
        /// </summary>
        [PropertyBagSerialization("m")]
        public double ManualModeCellSize { get; }

        /// <summary>
        /// Shown as automatic in the report when it is zero or below, or when ManualModeCellSize is
        /// NaN.
        /// </summary>
        public int ManualModeCellCount { get; }

        /// <summary>
        /// The report shows 0 as disabled with a warning, 1 and 2 with their own texts, and any
        /// other value as its plain invariant-culture number.
        /// </summary>
        public int BottomTrackRawMode { get; }

        #endregion

        #region Sample Results

        /// <summary>
        /// Default value: manual mode off, automatic profile, NaN cell size, cell count -1 and raw
        /// mode 0, so every manual field would read as automatic.
        /// </summary>
        public static AdvancedDataCollectionSettings Blank = new AdvancedDataCollectionSettings(false, ProfileType.Automatic, double.NaN, -1, 0);

        #endregion

        #region IPropertyBagSerializable

        /// <summary>
        /// Keys match those read back in the PropertyBag constructor, and the profile method is
        /// stored through SetEnum.
        /// </summary>
        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            propertyBag.SetBool("ManualModeEnabled", ManualModeEnabled);
            propertyBag.SetEnum("ManualModeProfileMethod", ManualModeProfileMethod);
            propertyBag.SetValueWithUnits("ManualModeCellSize", MeasurementTypes.Length, ManualModeCellSize);
            propertyBag.SetInt("ManualModeCellCount", ManualModeCellCount);
            propertyBag.SetInt("BottomTrackRawMode", BottomTrackRawMode);
            return propertyBag;
        }

        /// <summary>
        /// Every key is read without a default, unlike the optional keys of the measurement
        /// summary.
        /// </summary>
        public AdvancedDataCollectionSettings(PropertyBag propertyBag)
            : this(
                  propertyBag.GetBool("ManualModeEnabled"),
                  propertyBag.GetEnum<ProfileType>("ManualModeProfileMethod"),
                  propertyBag.GetValueWithUnits("ManualModeCellSize", MeasurementTypes.Length),
                  propertyBag.GetInt("ManualModeCellCount"),
                  propertyBag.GetInt("BottomTrackRawMode")
                  )
        {
        }

        public static AdvancedDataCollectionSettings Deserialize(PropertyBag propertyBag)
        {
            return new AdvancedDataCollectionSettings(propertyBag);
        }

        #endregion

        #region Reports

        /// <summary>
        /// Exactly one of manualModeField and manualModeChildren ends up non-null. When manual mode
        /// is disabled, a single Field says so. When it is enabled, a SubSection lists the profile
        /// method, cell size, profile start and cell count.
        /// </summary>
        public Section GetReportSection(ReportFormat reportFormat)
        {
            ISectionItem[] manualModeChildren = null;
            Field manualModeField;
            if (ManualModeEnabled)
            {
                manualModeField = null;
                // A NaN cell size forces the count to null, so the count is reported as automatic
                // regardless of its value. For example, with size NaN and count 20, the count
                // shows as automatic with a warning.
                int? cellCount = double.IsNaN(ManualModeCellSize) ? (int?)null : ManualModeCellCount;
                // For example, PC with cell size 0.05 gives 0.059. An Automatic profile method, or
                // a size not in the tables, gives NaN, which is shown as automatic with a warning.
                double profileStart = double.IsNaN(ManualModeCellSize) ? double.NaN : GetProfileStartForCellSize(ManualModeProfileMethod, ManualModeCellSize);
                manualModeChildren = new ISectionItem[] {
                        new Field(Lang.Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_ProfileMethod,
                             ManualModeProfileMethod.Translate(),
                             ManualModeProfileMethod == ProfileType.Automatic ? ReportItemStatus.Warning : ReportItemStatus.Ok),
                        new Field(Lang.Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_CellSize,
                             ManualModeCellSize,
                             Units.Measurements.Depth,
                             Lang.Common_Auto,
                             double.IsNaN(ManualModeCellSize) ? ReportItemStatus.Warning : ReportItemStatus.Ok),
                        new Field(Lang.Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_ProfileStart,
                             profileStart,
                             Units.Measurements.Depth,
                             Lang.Common_Auto,
                             double.IsNaN(profileStart) ? ReportItemStatus.Warning : ReportItemStatus.Ok),
                        new Field(Lang.Common_AdvancedDataCollectionSettings_ManualMode_ManualMode_CellCount,
                             cellCount == null || cellCount <= 0 ? Lang.Common_Auto : cellCount.Value.ToString(CultureInfo.InvariantCulture),
                             cellCount == null || cellCount <= 0 ? ReportItemStatus.Warning : ReportItemStatus.Ok)
                    };
            }
            else
            {
                // With manual mode off, none of the manual values are shown, even if they are set.
                manualModeField = new Field(Lang.Common_AdvancedDataCollectionSettings_ManualMode,
                    Lang.Common_Disabled,
                    ReportItemStatus.Ok);
            }

            // The cast on manualModeField gives the ?? expression the type ISectionItem, so either
            // the Field or the SubSection can fill the first slot. The item array goes through
            // AdjustOrder(reportFormat) before the Section is built.
            return new Section(
                nameof(AdvancedDataCollectionSettings),
                Lang.Common_AdvancedDataCollectionSettings,
                new ISectionItem[]
                    {
                        (ISectionItem)manualModeField ?? new SubSection(Lang.Common_AdvancedDataCollectionSettings_ManualMode,
                             manualModeChildren, false),
                        new Field(Lang.Common_AdvancedDataCollectionSettings_BottomTrackRawMode,
                             GetBottomTrackRawModeDisplayText(BottomTrackRawMode),
                             BottomTrackRawMode == 0 ? ReportItemStatus.Warning : ReportItemStatus.Ok),
                    }.AdjustOrder(reportFormat),
                false,
                Lang.Common_Change);
        }

        /// <summary>
        /// Maps a raw mode number to display text. For example, 0 returns the disabled text and 3
        /// returns "3".
        /// </summary>
        public static string GetBottomTrackRawModeDisplayText(int bottomTrackRawMode)
        {
            switch (bottomTrackRawMode)
            {
                case 0:
                    return Lang.Common_Disabled;
                case 1:
                    return Lang.Common_AdvancedDataCollectionSettings_BottomTrackRawMode_1;
                case 2:
                    return Lang.Common_AdvancedDataCollectionSettings_BottomTrackRawMode_2;
                default:
                    return bottomTrackRawMode.ToString(CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region ProfileStarts
        /// <summary>
        /// Only PC and BB have tables, so any other profile type returns NaN. The matching table is
        /// scanned in order and the first cell size within 0.0001 of the argument wins. For
        /// example, BB with 0.1 returns 0.139, while BB with 0.12 matches nothing and returns NaN.
        /// </summary>
        public static double GetProfileStartForCellSize(ProfileType profileType, double cellSize)
        {
            if (profileType != ProfileType.PC && profileType != ProfileType.BB)
                return double.NaN;
            var cellSizeProfileStarts = profileType == ProfileType.PC ? PCProfileCellSizeCellStarts : BBProfileCellSizeCellStarts;
            foreach (var cellSizeProfileStartPair in cellSizeProfileStarts)
            {
                if (GlobalUtilities.DoublesAreAlmostEqual(cellSize, cellSizeProfileStartPair.CellSize, 0.0001))
                {
                    return cellSizeProfileStartPair.ProfileStart;
                }
            }
            return double.NaN;
        }

        /// <summary>
        /// PC table of (cell size, profile start) pairs, read only through
        /// GetProfileStartForCellSize. Cell size 0.1 appears here with start 0.154 and in the BB
        /// table with 0.139, so the profile type must be chosen before looking up.
        /// </summary>
        public static readonly ReadOnlyCollection<CellSizeProfileStartPair> PCProfileCellSizeCellStarts = new List<CellSizeProfileStartPair>
        {
            new CellSizeProfileStartPair(0.012, 0.042),
            new CellSizeProfileStartPair(0.025, 0.049),
            new CellSizeProfileStartPair(0.05, 0.059),
            new CellSizeProfileStartPair(0.1, 0.154),
        }.AsReadOnly();

        /// <summary>
        /// BB table, read only through GetProfileStartForCellSize and the same 0.0001 match as the
        /// PC table. Its sizes run from 0.05 to 0.3.
        /// </summary>
        public static readonly ReadOnlyCollection<CellSizeProfileStartPair> BBProfileCellSizeCellStarts = new List<CellSizeProfileStartPair>
        {
            new CellSizeProfileStartPair(0.05, 0.099),
            new CellSizeProfileStartPair(0.075, 0.107),
            new CellSizeProfileStartPair(0.1, 0.139),
            new CellSizeProfileStartPair(0.15, 0.159),
            new CellSizeProfileStartPair(0.2, 0.244),
            new CellSizeProfileStartPair(0.3, 0.296),
        }.AsReadOnly();


        #endregion

    }
}
