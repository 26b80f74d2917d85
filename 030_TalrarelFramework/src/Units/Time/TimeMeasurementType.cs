/*
 * Time measurement type, created once by its static initializer. Its one unit, seconds, is the
 * only item in Units and is also BaseUnit.
 */
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Time
{
    public class TimeMeasurementType : BaseMeasurementType
    {
        public static TimeMeasurementType Instance { get { return _instance; } }
        static TimeMeasurementType _instance = new TimeMeasurementType();

        TimeMeasurementType()
        {
            AddUnit(SecondsUnit = new SecondsUnit(this));

            BaseUnit = SecondsUnit;
        }

        public SecondsUnit SecondsUnit { get; private set; }
    }
}
