/*
 * Supplies a fixed table of measurement unit labels, each paired with a base index, a multiplier
 * and an offset. The table is one static array shared by all callers, so the class needs no
 * instance, and the nested Row type only gives each entry its shape.
 */
namespace Taltevan.Peldetro.Internal
{
internal class PeldetroUnitTable {
	/// <summary>
	/// Holds one unit per row. Because Row is a struct, the array stores rows inline, and copying
	/// rows[i] into a local gives an independent copy.
	/// </summary>
	internal struct Row  {
		/// <summary>
		/// Labels mix cases, for example "KHz", "kPa" and "mV", and no two rows repeat a label.
		/// Some rows still hold identical values, such as "cfs" and "ft3/s", or "cms" and "m3/s".
		/// </summary>
		internal string name;
		/// <summary>
		/// Every group of rows sharing a baseIndex contains at least one row with multiplier 1.0
		/// and offset 0.0, for example "m" for 34 and "Pa" for 53. Group 38 has two such rows,
		/// "cms" and "m3/s", and groups 0, 54, 58 and 62 hold a single row each.
		/// </summary>
		internal int baseIndex;
		/// <summary>
		/// Within a group, the values sit beside the 1.0 row: "cm" is 100.0 and "mm" is 1000.0 next
		/// to "m" at 1.0, and "ms" is 1000.0 next to "s".
		/// </summary>
		internal double unitMultiplier;
		/// <summary>
		/// Only two rows carry a non-zero offset, "F" with 32.0 and "K" with 273.15, both in group
		/// 5 with "C"; every other row has 0.0.
		/// </summary>
		internal double unitOffset;
	}
	/// <summary>
	/// Public but empty: since rows is static, an instance holds nothing of its own.
	/// </summary>
	public PeldetroUnitTable(){}

	/// <summary>
	/// Rows appear in ascending name order ignoring case, from "%" through "yard/s", with "/"
	/// sorting before digits and letters (so "ft/s" comes before "ft2"). The type initializer
	/// builds the array once.
	/// </summary>
	internal static Row[] rows = { 
		new Row(){name = "%", baseIndex = 0, unitMultiplier = 1.0 , unitOffset = 0.0},
		new Row(){name = "acre-foot", baseIndex = 37, unitMultiplier = 0.00081071 , unitOffset = 0.0},
		new Row(){name = "acre-foot/day", baseIndex = 38, unitMultiplier = 70.0456 , unitOffset = 0.0},
		new Row(){name = "acre-foot/hour", baseIndex = 38, unitMultiplier = 2.91857 , unitOffset = 0.0},
    new Row(){name = "bar", baseIndex = 53, unitMultiplier = 0.00001 , unitOffset = 0.0},
		new Row(){name = "C", baseIndex = 5, unitMultiplier = 1.0 , unitOffset = 0.0},
		new Row(){name = "cfs", baseIndex = 38, unitMultiplier = 35.31467 , unitOffset = 0.0},
		new Row(){name = "cm", baseIndex = 34, unitMultiplier = 100.0 , unitOffset = 0.0},
		new Row(){name = "cm/s", baseIndex = 35, unitMultiplier = 100.0 , unitOffset = 0.0},
		new Row(){name = "cms", baseIndex = 38, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "dbar", baseIndex = 53, unitMultiplier = 0.0001 , unitOffset = 0.0},
    new Row(){name = "deg", baseIndex = 56, unitMultiplier = 57.29577951 , unitOffset = 0.0},
    new Row(){name = "F", baseIndex = 5, unitMultiplier = 1.8 , unitOffset = 32.0},
    new Row(){name = "fathom", baseIndex = 34, unitMultiplier = 0.546807, unitOffset = 0.0},
    new Row(){name = "feetWater", baseIndex = 53, unitMultiplier = 0.00033455 , unitOffset = 0.0},
    new Row(){name = "ft", baseIndex = 34, unitMultiplier = 3.28084 , unitOffset = 0.0},
    new Row(){name = "ft/s", baseIndex = 35, unitMultiplier = 3.28084 , unitOffset = 0.0},
    new Row(){name = "ft2", baseIndex = 36, unitMultiplier = 10.76391 , unitOffset = 0.0},
    new Row(){name = "ft3", baseIndex = 37, unitMultiplier = 35.31466672 , unitOffset = 0.0},
		new Row(){name = "ft3/s", baseIndex = 38, unitMultiplier = 35.31467 , unitOffset = 0.0},
		new Row(){name = "furlong/fortnight", baseIndex = 35, unitMultiplier = 6012.8728 , unitOffset = 0.0},
    new Row(){name = "G", baseIndex = 21, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "gallon", baseIndex = 37, unitMultiplier = 264.172052 , unitOffset = 0.0},
    new Row(){name = "gallonUK", baseIndex = 37, unitMultiplier = 219.969 , unitOffset = 0.0},
    new Row(){name = "Hz", baseIndex = 24, unitMultiplier = 1.0 , unitOffset = 0.0},
		new Row(){name = "inch", baseIndex = 34, unitMultiplier = 39.3701 , unitOffset = 0.0},
		new Row(){name = "inch/s", baseIndex = 35, unitMultiplier = 39.3701 , unitOffset = 0.0},
    new Row(){name = "K", baseIndex = 5, unitMultiplier = 1.0 , unitOffset = 273.15},
    new Row(){name = "KHz", baseIndex = 24, unitMultiplier = 0.001 , unitOffset = 0.0},
    new Row(){name = "km/hr", baseIndex = 35, unitMultiplier = 3.6 , unitOffset = 0.0},
    new Row(){name = "knots", baseIndex = 35, unitMultiplier = 1.94384, unitOffset = 0.0},
    new Row(){name = "kPa", baseIndex = 53, unitMultiplier = 0.001 , unitOffset = 0.0},
    new Row(){name = "liter", baseIndex = 37, unitMultiplier = 1000.0 , unitOffset = 0.0},
    new Row(){name = "liter/s", baseIndex = 38, unitMultiplier = 1000.0 , unitOffset = 0.0},
    new Row(){name = "m", baseIndex = 34, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "m/s", baseIndex = 35, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "m2", baseIndex = 36, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "m3", baseIndex = 37, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "m3/s", baseIndex = 38, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "mbar", baseIndex = 53, unitMultiplier = 0.01 , unitOffset = 0.0},
    new Row(){name = "mcs", baseIndex = 57, unitMultiplier = 1000000.0 , unitOffset = 0.0},
    new Row(){name = "megagallon", baseIndex = 37, unitMultiplier = 0.00026417 , unitOffset = 0.0},
    new Row(){name = "megagallonUK", baseIndex = 37, unitMultiplier = 0.00021997 , unitOffset = 0.0},
    new Row(){name = "megaliter", baseIndex = 37, unitMultiplier = 0.001 , unitOffset = 0.0},
    new Row(){name = "megaliter/day", baseIndex = 38, unitMultiplier = 86.4 , unitOffset = 0.0},
    new Row(){name = "meterWater", baseIndex = 53, unitMultiplier = 0.00010197 , unitOffset = 0.0},
    new Row(){name = "mG", baseIndex = 21, unitMultiplier = 1000.0 , unitOffset = 0.0},
    new Row(){name = "MHz", baseIndex = 24, unitMultiplier = 0.000001 , unitOffset = 0.0},
    new Row(){name = "mm", baseIndex = 34, unitMultiplier = 1000.0 , unitOffset = 0.0},
    new Row(){name = "mm/s", baseIndex = 35, unitMultiplier = 1000.0 , unitOffset = 0.0},
    new Row(){name = "mph", baseIndex = 35, unitMultiplier = 2.23694 , unitOffset = 0.0},
    new Row(){name = "ms", baseIndex = 57, unitMultiplier = 1000.0 , unitOffset = 0.0},
    new Row(){name = "mV", baseIndex = 65, unitMultiplier = 1000.0 , unitOffset = 0.0},
    new Row(){name = "Pa", baseIndex = 53, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "ppt", baseIndex = 54, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "psi", baseIndex = 53, unitMultiplier = 0.00014504 , unitOffset = 0.0},
    new Row(){name = "rad", baseIndex = 56, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "s", baseIndex = 57, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "siemens", baseIndex = 58, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "ukgpm", baseIndex = 38, unitMultiplier = 13198.2 , unitOffset = 0.0},
    new Row(){name = "ukmgd", baseIndex = 38, unitMultiplier = 19.0053 , unitOffset = 0.0},
    new Row(){name = "us", baseIndex = 57, unitMultiplier = 1000000.0 , unitOffset = 0.0},
    new Row(){name = "uS/cm", baseIndex = 62, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "usgpm", baseIndex = 38, unitMultiplier = 15850.3 , unitOffset = 0.0},
    new Row(){name = "usmgd", baseIndex = 38, unitMultiplier = 22.8245 , unitOffset = 0.0},
    new Row(){name = "V", baseIndex = 65, unitMultiplier = 1.0 , unitOffset = 0.0},
    new Row(){name = "yard", baseIndex = 34, unitMultiplier = 1.09361 , unitOffset = 0.0},
    new Row(){name = "yard/s", baseIndex = 35, unitMultiplier = 1.09361 , unitOffset = 0.0}
  };
	
}
}
