/*
 * Builds the one pressure measurement type with decibar as base unit and five ScaledUnit
 * instances, each registered through AddUnit and kept in a typed property. Each scale is the
 * amount of that unit equal to one decibar, so 1 dbar becomes 0.1 bar or 10000 Pa. The decibar's 2
 * decimal places and 0.490330679 minimum span are what the other units derive their display
 * settings from.
 */
#region

using Talrarel.Framework.Units.UnitImplementations;
using Talrarel.Globals.Localization;

#endregion

namespace Talrarel.Framework.Units
{
	public class PressureMeasurementType : MeasurementTypeBase
	{
		public static readonly PressureMeasurementType Instance = new PressureMeasurementType();

		private PressureMeasurementType()
		{
			#region DecibarUnit

			// The arguments follow BaseUnit's order: conversion string, IqUnitId 1, IqUnitName, 2
			// decimal places, then the minimum graph span.
			var decibarUnit = new BaseUnit(this,
			                               Lang.Units_Pressure_Decibar,
			                               Lang.Units_Pressure_Decibar_Abbreviation,
			                               "dbar",
			                               1,
			                               "dbar",
			                               2,
			                               0.490330679);
			IBaseUnitOfMeasurement decibarUnitInterface = decibarUnit;
			DecibarUnit = decibarUnit;
			AddUnit(decibarUnitInterface);

			#endregion DecibarUnit

			#region MeterWaterUnit

			// A scale just above 1 leaves the derived decimals at ceil(2 - 0.0085) = 2.
			var meterWaterUnit = new ScaledUnit(this, Lang.Units_Pressure_MeterWater, Lang.Units_Pressure_MeterWater_Abbreviation, "meterWater", 1.01972, 0);
			IUnitOfMeasurement meterWaterUnitInterface = meterWaterUnit;
			MeterWaterUnit = meterWaterUnit;
			AddUnit(meterWaterUnitInterface);

			#endregion MeterWaterUnit

			#region BarUnit

			// Scale 0.1 adds a decimal: ceil(2 - (-1)) = 3.
			var barUnit = new ScaledUnit(this, Lang.Units_Pressure_Bar, Lang.Units_Pressure_Bar_Abbreviation, "bar", 0.1, 2);
			IUnitOfMeasurement barUnitInterface = barUnit;
			BarUnit = barUnit;
			AddUnit(barUnitInterface);

			#endregion BarUnit

			#region PascalUnit

			// The derived ceil(2 - log10 10000) = -2 is clamped to 0 decimals, and the derived
			// minimum span is 0.490330679 * 10000, about 4903 Pa.
			var pascalUnit = new ScaledUnit(this, Lang.Units_Pressure_Pascal, Lang.Units_Pressure_Pascal_Abbreviation, "Pa", 10000, 3);
			IUnitOfMeasurement pascalUnitInterface = pascalUnit;
			PascalUnit = pascalUnit;
			AddUnit(pascalUnitInterface);

			#endregion PascalUnit

			#region FeetWaterUnit

			var footWaterUnit = new ScaledUnit(this, Lang.Units_Pressure_FootWater, Lang.Units_Pressure_FootWater_Abbreviation, "feetWater", 3.34553, 10);
			IUnitOfMeasurement footWaterUnitInterface = footWaterUnit;
			FootWaterUnit = footWaterUnit;
			AddUnit(footWaterUnitInterface);

			#endregion FeetWaterUnit

			#region PoundForcePerSquareInch

			var poundForcePerSquareInchUnit = new ScaledUnit(this, Lang.Units_Pressure_PoundForcePerSquareInch, Lang.Units_Pressure_PoundForcePerSquareInch_Abbreviation, "psi", 1.45037743897, 11);
			IUnitOfMeasurement poundForcePerSquareInchUnitInterface = poundForcePerSquareInchUnit;
			PoundForcePerSquareInchUnit = poundForcePerSquareInchUnit;
			AddUnit(poundForcePerSquareInchUnitInterface);

			#endregion PoundForcePerSquareInch
		}

		/// <summary>
		/// These are assigned only in the constructor, to the same objects registered through
		/// AddUnit.
		/// </summary>
		public IBaseUnitOfMeasurement DecibarUnit { get; private set; }
		public IUnitOfMeasurement MeterWaterUnit { get; private set; }
		public IUnitOfMeasurement BarUnit { get; private set; }
		public IUnitOfMeasurement PascalUnit { get; private set; }
		public IUnitOfMeasurement FootWaterUnit { get; private set; }
		public IUnitOfMeasurement PoundForcePerSquareInchUnit { get; private set; }
	}
}
