using System;
using TalteVan.Units.UnitImplementations;
using TalteVan.Localization;

namespace TalteVan.Units.MeasurementTypeImplementations
{
    /// <summary>
    /// TimeSpanMeasurementType defines allowable time span display format type
    /// TimeSpanMeasurementType is implemented as a singleton.
    /// </summary>
    public sealed class TimeSpanMeasurementType : MeasurementTypeBase
    {
        //--------------------
        // Static Class Members
        //--------------------
        public static readonly TimeSpanMeasurementType Instance = new TimeSpanMeasurementType();

        public static IBaseUnitOfMeasurement SecondUnit { get; private set; }
        public static IUnitOfMeasurement MinuteUnit { get; private set; }

        //--------------------
        // Constructors (private since TimeSpanMeasurementType is implemented as a singleton)
        //--------------------
        private TimeSpanMeasurementType()
        {
            // Runs at construction so SecondUnit and MinuteUnit are set before Instance is used.
            Recreate();
        }

        protected override void Recreate()
        {
            // Clearing first keeps repeated calls from duplicating the second and minute units.
            ClearUnits();

            SecondUnit = new BaseUnit(this, Lang.Units_TimeSpan_Seconds, Lang.Units_TimeSpan_Seconds_Abbreviation, "s");
            AddUnit(SecondUnit);

            // The factor is ticks per second over ticks per minute, which is 1/60, so 120 s
            // becomes 2 min. The cast keeps the division from being integer division, which would
            // give 0.
            MinuteUnit = new ScaledUnit(this, Lang.Units_TimeSpan_Minutes, Lang.Units_TimeSpan_Minutes_Abbreviation, "min", TimeSpan.TicksPerSecond / (double)TimeSpan.TicksPerMinute);
            AddUnit(MinuteUnit);
        }
    }
}
