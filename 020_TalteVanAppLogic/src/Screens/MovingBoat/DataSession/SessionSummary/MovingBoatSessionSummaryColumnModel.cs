/*
 * Keeps one on/off flag per column of the moving-boat session summary table, persisted as a
 * settings bag named after the class. The bag is a static field loaded once per process, so every
 * instance reads from it and writes back to the same shared copy. The constructor copies the bag
 * into the bool properties through UpdateProperties. UpdateSettings turns the current flags back
 * into a new bag, and the static SaveConfiguration then writes that bag to storage only when it
 * differs from what is stored. A string extension maps each flag's property name to its localized
 * column header.
 */
using System;
using System.Linq;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.SessionSummary
{
    /// <summary>
    /// The flag properties are named after the table columns, and those names double as the keys in
    /// the settings bag and as the input to Translate. Renaming a property therefore orphans its
    /// stored value and its header label.
    /// </summary>
    public class MovingBoatSessionSummaryColumnModel : ModelBase
    {
        /// <summary>
        /// This is shared by all instances and is replaced wholesale by UpdateSettings. It is
        /// loaded once, when the type is first used, and is not re-read from storage after that.
        /// </summary>
        private static PropertyBag _sessionSummaryColumnConfiguration = SettingsManager.LoadSettings(typeof(MovingBoatSessionSummaryColumnModel).Name);

        /// <summary>
        /// Each column has a backing bool plus a property whose setter goes through SetProperty.
        /// There are 22 such flags in total.
        /// </summary>
        private bool _trackDistance;
        public bool TrackDistance { get => _trackDistance; set => SetProperty(ref _trackDistance, value); }
        private bool _dmg;
        public bool Dmg { get => _dmg; set => SetProperty(ref _dmg, value); }
        private bool _width;
        public bool Width { get => _width; set => SetProperty(ref _width, value); }
        private bool _area;
        public bool Area { get => _area; set => SetProperty(ref _area, value); }
        private bool _meanSpeed;
        public bool MeanSpeed { get => _meanSpeed; set => SetProperty(ref _meanSpeed, value); }
        private bool _boatSpeed;
        public bool BoatSpeed { get => _boatSpeed; set => SetProperty(ref _boatSpeed, value); }
        private bool _leftDischarge;
        public bool LeftDischarge { get => _leftDischarge; set => SetProperty(ref _leftDischarge, value); }
        private bool _rightDischarge;
        public bool RightDischarge { get => _rightDischarge; set => SetProperty(ref _rightDischarge, value); }
        private bool _topDischarge;
        public bool TopDischarge { get => _topDischarge; set => SetProperty(ref _topDischarge, value); }
        private bool _bottomDischarge;
        public bool BottomDischarge { get => _bottomDischarge; set => SetProperty(ref _bottomDischarge, value); }
        private bool _middleDischarge;
        public bool MiddleDischarge { get => _middleDischarge; set => SetProperty(ref _middleDischarge, value); }
        private bool _totalDischarge;
        public bool TotalDischarge { get => _totalDischarge; set => SetProperty(ref _totalDischarge, value); }
        private bool _totalDischargeCorrected;
        public bool TotalDischargeCorrected { get => _totalDischargeCorrected; set => SetProperty(ref _totalDischargeCorrected, value); }
        private bool _fractionMeasured;
        public bool FractionMeasured { get => _fractionMeasured; set => SetProperty(ref _fractionMeasured, value); }
        private bool _leftDistance;
        public bool LeftDistance { get => _leftDistance; set => SetProperty(ref _leftDistance, value); }
        private bool _rightDistance;
        public bool RightDistance { get => _rightDistance; set => SetProperty(ref _rightDistance, value); }
        private bool _maxDepth;
        public bool MaxDepth { get => _maxDepth; set => SetProperty(ref _maxDepth, value); }
        private bool _meanDepth;
        public bool MeanDepth { get => _meanDepth; set => SetProperty(ref _meanDepth, value); }
        private bool _startGaugeHeight;
        public bool StartGaugeHeight { get => _startGaugeHeight; set => SetProperty(ref _startGaugeHeight, value); }
        private bool _startGaugeHeightObservationTime;
        public bool StartGaugeHeightObservationTime { get => _startGaugeHeightObservationTime; set => SetProperty(ref _startGaugeHeightObservationTime, value); }
        private bool _endGaugeHeight;
        public bool EndGaugeHeight { get => _endGaugeHeight; set => SetProperty(ref _endGaugeHeight, value); }
        private bool _endGaugeHeightObservationTime;
        public bool EndGaugeHeightObservationTime { get => _endGaugeHeightObservationTime; set => SetProperty(ref _endGaugeHeightObservationTime, value); }
        /// <summary>
        /// A new instance starts from the shared bag. If an earlier instance called UpdateSettings,
        /// new instances see its choices even before SaveConfiguration has run.
        /// </summary>
        public MovingBoatSessionSummaryColumnModel()
        {
            UpdateProperties(_sessionSummaryColumnConfiguration);
        }
        /// <summary>
        /// This exposes the shared static bag rather than a per-instance copy.
        /// </summary>
        public PropertyBag SessionSummaryColumnConfiguration => _sessionSummaryColumnConfiguration;
        /// <summary>
        /// Call this before SaveConfiguration. Until then, flag changes live only on this instance
        /// and are neither shared nor persisted.
        /// </summary>
        public void UpdateSettings()
        {
            PropertyBag propertyBag = new PropertyBag();
            // Sorting by name fills the bag in a fixed order. Two bags built from equal flags are
            // then assembled the same way before SaveConfiguration compares their compact strings.
            foreach (var prop in this.GetPropertiesWithNamesOfType<bool>().OrderBy(p => p.Key))
            {
                propertyBag.SetBool(prop.Key, prop.Value);
            }
            // This swaps the shared reference, so the new bag affects every instance constructed
            // afterwards. Instances that already exist keep their current property values.
            _sessionSummaryColumnConfiguration = propertyBag;
        }
        /// <summary>
        /// Every flag is read from the bag, and the second argument is used when the key is absent.
        /// With an empty bag, for example on first run, 10 columns come out visible and 12 hidden.
        /// </summary>
        public void UpdateProperties(PropertyBag propertyBag)
        {
            // TrackDistance, Dmg, Width, Area, MeanSpeed, BoatSpeed, TotalDischarge,
            // FractionMeasured, MaxDepth and MeanDepth default to true. The partial discharges,
            // TotalDischargeCorrected, the left and right distances, and the four gauge-height
            // columns default to false.
            TrackDistance = propertyBag.GetBool(nameof(TrackDistance), true);
            Dmg = propertyBag.GetBool(nameof(Dmg), true);
            Width = propertyBag.GetBool(nameof(Width), true);
            Area = propertyBag.GetBool(nameof(Area), true);
            MeanSpeed = propertyBag.GetBool(nameof(MeanSpeed), true);
            BoatSpeed = propertyBag.GetBool(nameof(BoatSpeed), true);
            LeftDischarge = propertyBag.GetBool(nameof(LeftDischarge), false);
            RightDischarge = propertyBag.GetBool(nameof(RightDischarge), false);
            TopDischarge = propertyBag.GetBool(nameof(TopDischarge), false);
            BottomDischarge = propertyBag.GetBool(nameof(BottomDischarge), false);
            MiddleDischarge = propertyBag.GetBool(nameof(MiddleDischarge), false);
            TotalDischarge = propertyBag.GetBool(nameof(TotalDischarge), true);
            TotalDischargeCorrected = propertyBag.GetBool(nameof(TotalDischargeCorrected), false);
            FractionMeasured = propertyBag.GetBool(nameof(FractionMeasured), true);
            LeftDistance = propertyBag.GetBool(nameof(LeftDistance), false);
            RightDistance = propertyBag.GetBool(nameof(RightDistance), false);
            MaxDepth = propertyBag.GetBool(nameof(MaxDepth), true);
            MeanDepth = propertyBag.GetBool(nameof(MeanDepth), true);
            StartGaugeHeight = propertyBag.GetBool(nameof(StartGaugeHeight), false);
            StartGaugeHeightObservationTime = propertyBag.GetBool(nameof(StartGaugeHeightObservationTime), false);
            EndGaugeHeight = propertyBag.GetBool(nameof(EndGaugeHeight), false);
            EndGaugeHeightObservationTime = propertyBag.GetBool(nameof(EndGaugeHeightObservationTime), false);
        }
        /// <summary>
        /// This is static and persists whatever the shared bag holds at the time of the call. It
        /// must follow UpdateSettings for edits to reach storage.
        /// </summary>
        public static void SaveConfiguration()
        {
            try
            {
                // Reloading the stored bag and comparing compact strings skips the write when
                // nothing changed. If a reload and save both succeed, the next call finds equal
                // strings and writes nothing.
                if (SettingsManager.LoadSettings(typeof(MovingBoatSessionSummaryColumnModel).Name).ToCompactString() != _sessionSummaryColumnConfiguration.ToCompactString())
                {
                    SettingsManager.SaveSettings(typeof(MovingBoatSessionSummaryColumnModel).Name, _sessionSummaryColumnConfiguration);
                }
            }
            catch (Exception e) when (PlatformUtilities.IsCommonException(e))
            {
                //ignore
            }
        }
    }
    /// <summary>
    /// Holds the mapping from column property names to localized header text.
    /// </summary>
    public static class MovingBoatSessionSummaryColumnModelExtensions
    {
        /// <summary>
        /// The switch cases use nameof, so they follow renames of the model's properties. Any
        /// string that matches no property name yields an empty header.
        /// </summary>
        public static string Translate(this string propertyName)
        {
            switch (propertyName)
            {
                case nameof(MovingBoatSessionSummaryColumnModel.TrackDistance):
                    return Lang.Parameters_Summary_TrackDistance;
                case nameof(MovingBoatSessionSummaryColumnModel.Dmg):
                    return Lang.Parameters_Summary_Dmg;
                case nameof(MovingBoatSessionSummaryColumnModel.Width):
                    return Lang.Parameters_Summary_Width;
                case nameof(MovingBoatSessionSummaryColumnModel.Area):
                    return Lang.Parameters_Summary_Area;
                case nameof(MovingBoatSessionSummaryColumnModel.MeanSpeed):
                    return Lang.Parameters_Summary_MeanSpeed;
                case nameof(MovingBoatSessionSummaryColumnModel.BoatSpeed):
                    return Lang.Parameters_Summary_BoatSpeed;
                case nameof(MovingBoatSessionSummaryColumnModel.LeftDischarge):
                    return Lang.Parameters_Summary_LeftDischarge;
                case nameof(MovingBoatSessionSummaryColumnModel.RightDischarge):
                    return Lang.Parameters_Summary_RightDischarge;
                case nameof(MovingBoatSessionSummaryColumnModel.TopDischarge):
                    return Lang.Parameters_Summary_TopDischarge;
                case nameof(MovingBoatSessionSummaryColumnModel.BottomDischarge):
                    return Lang.Parameters_Summary_BottomDischarge;
                case nameof(MovingBoatSessionSummaryColumnModel.MiddleDischarge):
                    return Lang.Parameters_Summary_MiddleDischarge;
                case nameof(MovingBoatSessionSummaryColumnModel.TotalDischarge):
                    return Lang.Parameters_Summary_TotalDischarge;
                case nameof(MovingBoatSessionSummaryColumnModel.TotalDischargeCorrected):
                    return Lang.Parameters_Summary_TotalDischargeCorrected;
                // The FractionMeasured column is labeled with the PercentMeasured text, because
                // the item model shows this value through the FractionPercent measurement.
                case nameof(MovingBoatSessionSummaryColumnModel.FractionMeasured):
                    return Lang.Parameters_Summary_PercentMeasured;
                case nameof(MovingBoatSessionSummaryColumnModel.LeftDistance):
                    return Lang.Parameters_Summary_LeftDistance;
                case nameof(MovingBoatSessionSummaryColumnModel.RightDistance):
                    return Lang.Parameters_Summary_RightDistance;
                case nameof(MovingBoatSessionSummaryColumnModel.MaxDepth):
                    return Lang.Parameters_Summary_MaxDepth;
                case nameof(MovingBoatSessionSummaryColumnModel.MeanDepth):
                    return Lang.Parameters_Summary_MeanDepth;
                case nameof(MovingBoatSessionSummaryColumnModel.StartGaugeHeight):
                    return Lang.Parameters_Summary_StartGaugeHeight;
                case nameof(MovingBoatSessionSummaryColumnModel.StartGaugeHeightObservationTime):
                    return Lang.Parameters_Summary_StartGaugeHeightObservationTime;
                case nameof(MovingBoatSessionSummaryColumnModel.EndGaugeHeight):
                    return Lang.Parameters_Summary_EndGaugeHeight;
                case nameof(MovingBoatSessionSummaryColumnModel.EndGaugeHeightObservationTime):
                    return Lang.Parameters_Summary_EndGaugeHeightObservationTime;
                // For example, "Foo".Translate() returns "" rather than throwing.
                default:
                    return "";
            }
        }
    }
}
