/*
 * Builds the one temperature measurement type with Celsius as base unit, Fahrenheit as a
 * scaled-plus-offset unit and Kelvin as an offset unit, each registered through AddUnit and kept
 * in a typed property. Because the derived display values subtract ConvertFromBaseUnit(0), the
 * offsets cancel and only the scale affects them.
 */
#region

using Talrarel.Framework.Units.UnitImplementations;
using Talrarel.Globals.Localization;

#endregion

namespace Talrarel.Framework.Units
{
	public class TemperatureMeasurementType : MeasurementTypeBase
	{
		public static readonly TemperatureMeasurementType Instance = new TemperatureMeasurementType();

		private TemperatureMeasurementType()
		{
			#region CelsiusUnit

			// Celsius supplies 2 decimal places and a 10-degree minimum graph span for the other
			// units to derive from.
			var celsiusUnit = new BaseUnit(this,
			                               Lang.Units_Temperature_Celsius,
			                               Lang.Units_Temperature_Celsius_Abbreviation,
			                               "C",
			                               0,
			                               "C",
			                               2,
			                               10);
			IBaseUnitOfMeasurement celsiusUnitInterface = celsiusUnit;
			CelsiusUnit = celsiusUnit;
			AddUnit(celsiusUnitInterface);

			#endregion CelsiusUnit

			#region FahrenheitUnit

			// F = C * 1.8 + 32, so 100 becomes 212. Derived decimals are ceil(2 - log10 1.8) = 2,
			// and the minimum span is 10 * 1.8 = 18.
			var fahrenheitUnit = new ScaledPlusOffsetUnit(this,
			                                              Lang.Units_Temperature_Fahrenheit,
			                                              Lang.Units_Temperature_Fahrenheit_Abbreviation,
			                                              "F",
			                                              1.8,
			                                              32,
			                                              10);
			IUnitOfMeasurement fahrenheitUnitInterface = fahrenheitUnit;
			FahrenheitUnit = fahrenheitUnit;
			AddUnit(fahrenheitUnitInterface);

			#endregion FahrenheitUnit

			#region KelvinUnit

			// K = C + 273.15. The offset cancels, so this unit derives 2 decimals and a span of
			// 10.
			var kelvinUnit = new OffsetUnit(this,
			                                Lang.Units_Temperature_Kelvin,
			                                Lang.Units_Temperature_Kelvin_Abbreviation,
			                                "K",
			                                273.15,
			                                1);
			IUnitOfMeasurement kelvinUnitInterface = kelvinUnit;
			KelvinUnit = kelvinUnit;
			AddUnit(kelvinUnitInterface);

			#endregion KelvinUnit
		}

		public IBaseUnitOfMeasurement CelsiusUnit { get; private set; }
		public IUnitOfMeasurement FahrenheitUnit { get; private set; }
		public IUnitOfMeasurement KelvinUnit { get; private set; }
	}
}
