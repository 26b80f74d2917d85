/*
 * Builds the one length measurement type. Its private constructor creates the meter as base unit
 * and eight ScaledUnit instances, registers each through AddUnit and keeps each in a typed
 * property. Every scale is the number of that unit in one meter, so ScaledUnit multiplies a meter
 * value by it. Only the meter passes explicit display settings; the others pass none and derive
 * their decimal places and graph span from the meter on first read.
 */
#region

using Talrarel.Framework.Units.UnitImplementations;
using Talrarel.Globals.Localization;

#endregion

namespace Talrarel.Framework.Units
{
	public class LengthMeasurementType : MeasurementTypeBase
	{
		/// <summary>
		/// The constructor runs once here, and every unit it creates keeps this instance as its
		/// MeasurementType.
		/// </summary>
		public static readonly LengthMeasurementType Instance = new LengthMeasurementType();

		private LengthMeasurementType()
		{
			#region MeterUnit

			var meterUnit = new BaseUnit(this, Lang.Units_Length_Meter, Lang.Units_Length_Meter_Abbreviation, "m", 0, "m", 3, 0.5);
			IBaseUnitOfMeasurement meterUnitInterface = meterUnit;
			MeterUnit = meterUnit;
			AddUnit(meterUnitInterface);

			#endregion MeterUnit

			#region CentimeterUnit

			// There are 100 cm per meter, so derived decimals are ceil(3 - log10 100) = 1 and the
			// minimum span is 0.5 * 100 = 50 cm.
			var centimeterUnit = new ScaledUnit(this, Lang.Units_Length_Centimeter, Lang.Units_Length_Centimeter_Abbreviation, "cm", 100, 1);
			IUnitOfMeasurement centimeterUnitInterface = centimeterUnit;
			CentimeterUnit = centimeterUnit;
			AddUnit(centimeterUnitInterface);

			#endregion CentimeterUnit

			#region MillimeterUnit

			// Derived decimals are ceil(3 - log10 1000) = 0.
			var millimeterUnit = new ScaledUnit(this, Lang.Units_Length_Millimeter, Lang.Units_Length_Millimeter_Abbreviation, "mm", 1000, 2);
			IUnitOfMeasurement millimeterUnitInterface = millimeterUnit;
			MillimeterUnit = millimeterUnit;
			AddUnit(millimeterUnitInterface);

			#endregion MillimeterUnit

			#region FootUnit

			var footUnit = new ScaledUnit(this, Lang.Units_Length_Foot, Lang.Units_Length_Foot_Abbreviation, "ft", 3.280839895013123, 10);
			IUnitOfMeasurement footUnitInterface = footUnit;
			FootUnit = footUnit;
			AddUnit(footUnitInterface);

			#endregion FootUnit

			#region InchUnit

			// Derived decimals are ceil(3 - log10 39.37) = ceil(1.40) = 2.
			var inchUnit = new ScaledUnit(this, Lang.Units_Length_Inch, Lang.Units_Length_Inch_Abbreviation, "inch", 39.37007874015748, 11);
			IUnitOfMeasurement inchUnitInterface = inchUnit;
			InchUnit = inchUnit;
			AddUnit(inchUnitInterface);

			#endregion InchUnit

			#region YardUnit

			var yardUnit = new ScaledUnit(this, Lang.Units_Length_Yard, Lang.Units_Length_Yard_Abbreviation, "yard", 1.0936132983377078, 12);
			IUnitOfMeasurement yardUnitInterface = yardUnit;
			YardUnit = yardUnit;
			AddUnit(yardUnitInterface);

			#endregion YardUnit

			#region FathomUnit

			// A scale below 1 raises the derived decimals: ceil(3 - log10 0.547) = ceil(3.26) = 4.
			var fathomUnit = new ScaledUnit(this, Lang.Units_Length_Fathom, Lang.Units_Length_Fathom_Abbreviation, "fathom", 0.5468066491688539, 13);
			IUnitOfMeasurement fathomUnitInterface = fathomUnit;
			FathomUnit = fathomUnit;
			AddUnit(fathomUnitInterface);

			#endregion FathomUnit

			#region KilometerUnit

			// Kilometer and mile pass a null IqUnitId. Kilometer derives ceil(3 - log10 0.001) = 6
			// decimals.
			var kilometerUnit = new ScaledUnit(this, Lang.Units_Length_Kilometer, Lang.Units_Length_Kilometer_Abbreviation, "km", 1d / 1000d, null);
			IUnitOfMeasurement kilometerUnitInterface = kilometerUnit;
			KilometerUnit = kilometerUnit;
			AddUnit(kilometerUnitInterface);

			#endregion KilometerUnit

			#region MileUnit

			// Derived decimals are ceil(3 - log10(1/1609.344)) = ceil(6.21) = 7.
			var mileUnit = new ScaledUnit(this, Lang.Units_Length_Mile, Lang.Units_Length_Mile_Abbreviation, "mile", 1d / 1609.344d, null);
			IUnitOfMeasurement mileUnitInterface = mileUnit;
			MileUnit = mileUnit;
			AddUnit(mileUnitInterface);

			#endregion MileUnit
		}

		/// <summary>
		/// These are set only in the constructor and hold the same objects given to AddUnit.
		/// </summary>
		public IBaseUnitOfMeasurement MeterUnit { get; private set; }
		public IUnitOfMeasurement CentimeterUnit { get; private set; }
		public IUnitOfMeasurement MillimeterUnit { get; private set; }
		public IUnitOfMeasurement FootUnit { get; private set; }
		public IUnitOfMeasurement InchUnit { get; private set; }
		public IUnitOfMeasurement YardUnit { get; private set; }
		public IUnitOfMeasurement FathomUnit { get; private set; }
		public IUnitOfMeasurement KilometerUnit { get; private set; }
		public IUnitOfMeasurement MileUnit { get; private set; }
	}
}
