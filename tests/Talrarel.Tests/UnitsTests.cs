/*
 * Checks the measurement families. Each unit converts to and from its family's base unit and has a
 * number of display decimals. The table of known pairs is checked in both directions, with a
 * looser tolerance from base to unit (2 decimals) than back (4). Then every base unit listed in
 * BaseUnits must be its family's BaseUnit and appear in its Units. Every unit in the family must
 * round-trip 12.5, and the instrument ids must not repeat.
 */
using System;
using System.Linq;
using Talrarel.Framework.Units;
using Xunit;

namespace Talrarel.Tests
{
    public class UnitsTests
    {
        [Fact]
        public void EachFamilyConvertsAndDisplaysThroughItsUnits()
        {
            // unit, value in the base unit, value in the unit, display decimals
            var cases = new (IUnitOfMeasurement Unit, double Base, double Value, int Decimals)[]
            {
                (LengthMeasurementType.Instance.FootUnit, 3.048, 10, 3),
                (LengthMeasurementType.Instance.CentimeterUnit, 1.5, 150, 1),
                (PressureMeasurementType.Instance.BarUnit, 10, 1, 3),
                (PressureMeasurementType.Instance.PoundForcePerSquareInchUnit, 10, 14.5037743897, 2),
                (TemperatureMeasurementType.Instance.FahrenheitUnit, 100, 212, 2),
                (TemperatureMeasurementType.Instance.KelvinUnit, 20, 293.15, 2),
                (VelocityMeasurementType.Instance.KnotUnit, 1, 1.9438444924406046, 3),
                (VelocityMeasurementType.Instance.MilesPerHourUnit, 0.44704, 1, 3),
                (SoundSpeedMeasurementType.Instance.FeetPerSecondUnit, 1500, 4921.26, 1),
                (FlowMeasurementType.Instance.CubicFeetPerSecondUnit, 1, 35.3146667, 3),
                (FlowMeasurementType.Instance.UsGallonsPerMinuteUnit, 1, 15850.323, 0),
                (VolumeMeasurementType.Instance.UsGallonUnit, 1, 264.1720523581484, 0),
                (AreaMeasurementType.Instance.SquareFootUnit, 1, 10.763910416709722, 1),
            };
            foreach (var c in cases)
            {
                // For the foot row, 3.048 in the base unit reads as 10 ft, and 10 ft converts back
                // to 3.048.
                Assert.Equal(c.Value, c.Unit.ConvertFromBaseUnit(c.Base), 2);
                Assert.Equal(c.Base, c.Unit.ConvertToBaseUnit(c.Value), 4);
                Assert.Equal(c.Decimals, c.Unit.DisplayDecimalPlaces);
            }

            // Names come from Lang after its static constructor ran.
            Assert.Equal("Feet (ft)", LengthMeasurementType.Instance.FootUnit.ToString());
            // A graph span is a difference, so an offset unit does not add its offset to it.
            Assert.Equal(18, TemperatureMeasurementType.Instance.FahrenheitUnit.DisplayMinimumGraphSpan, 6);
            // The base span here is 10: Fahrenheit scales it by 1.8 to get 18, and Kelvin keeps it
            // at 10.
            Assert.Equal(10, TemperatureMeasurementType.Instance.KelvinUnit.DisplayMinimumGraphSpan, 6);
            // The nullable overload passes a null through instead of giving a number.
            Assert.Null(TemperatureMeasurementType.Instance.KelvinUnit.ConvertFromBaseUnit((double?)null));

            // Every family: base unit first in its own type, units round-trip, instrument ids unique.
            var baseUnits = typeof(BaseUnits).GetFields().Select(f => (IBaseUnitOfMeasurement)f.GetValue(null)).ToList();
            // The family count is fixed at 15, so adding a field to BaseUnits means changing this
            // number.
            Assert.Equal(15, baseUnits.Count);
            foreach (var baseUnit in baseUnits)
            {
                var type = baseUnit.MeasurementType;
                Assert.Same(baseUnit, type.BaseUnit);
                Assert.Contains(baseUnit, type.Units);
                foreach (var unit in type.Units)
                    Assert.Equal(12.5, unit.ConvertToBaseUnit(unit.ConvertFromBaseUnit(12.5)), 9);
                var ids = type.IqUnits.Select(u => u.IqUnitId).ToList();
                Assert.Equal(ids.Count, ids.Distinct().Count());
            }
        }
    }
}
