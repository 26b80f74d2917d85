//Taltevan.Peldetro.Internal.PeldetroUnitTable.cs

namespace Taltevan.Peldetro.Internal
{
    /// <summary>
    /// The Class for holding all Unit Conversion information
    /// </summary>
    internal class PeldetroUnitTable
    {
        /// <summary>
        /// string name
        /// The string name to query
        /// </summary>
        /// 
        /// <summary>
        /// int baseIndex
        /// The index to which all the others should convert to
        /// </summary>
        /// 
        /// <summary>
        /// double unitMulitiplier
        /// The muliplier number to convert to its current unit type
        /// </summary>
        /// 
        /// <summary>
        /// double unitOffset
        /// The offset to translate to a different unit type
        /// </summary>
        internal struct Row
        {
            /// <summary>
            /// Text a requested unit is matched against, in mixed case (for example "mG" and
            /// "MHz"). The rows run in name order ignoring case, and a new row should keep that
            /// order.
            /// </summary>
            internal string name;
            /// <summary>
            /// Position in rows of this unit's base unit, not a category code: row 34 is "m", so
            /// "ft", "inch" and "yard" all point there. A base row points at its own position with
            /// multiplier 1.0 and offset 0.0, as "%" (0), "C" (5) and "Pa" (53) do. Because these
            /// are array positions, inserting or removing a row moves every later row, and each
            /// baseIndex that refers past that point must be updated.
            /// </summary>
            internal int baseIndex;
            /// <summary>
            /// How many of this unit make one base unit. The rows fit unitValue = baseValue ×
            /// unitMultiplier + unitOffset, so 2 m gives 2 × 3.28084 = 6.56168 ft. To go between
            /// two units with the same baseIndex, first return to the base with (value − offset) /
            /// multiplier, then apply the target row.
            /// </summary>
            internal double unitMultiplier;
            /// <summary>
            /// Added after multiplying, and only the temperature rows set it. 20 C to F gives 20 ×
            /// 1.8 + 32 = 68, and 20 C to K gives 20 × 1.0 + 273.15 = 293.15. Going back, 68 F is
            /// (68 − 32) / 1.8 = 20 C.
            /// </summary>
            internal double unitOffset;
        }
        /// <summary>
        /// Static table shared by all users of the class, in which each unit is known by its
        /// position. Rows with the same baseIndex form one group that can be converted within
        /// itself. For example, "cfs", "usgpm" and "liter/s" all point at "m3/s" (38), so 1 m3/s
        /// reads as 35.31467 cfs.
        /// </summary>
        internal static Row[] rows  =
        {
          new Row() {name="%",baseIndex=0,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="acre-foot",baseIndex=37,unitMultiplier=0.00081071,unitOffset=0.0},
  new Row() {name="acre-foot/day",baseIndex=38,unitMultiplier=70.0456,unitOffset=0.0},
  new Row() {name="acre-foot/hour",baseIndex=38,unitMultiplier=2.91857,unitOffset=0.0},
  new Row() {name="bar",baseIndex=53,unitMultiplier=0.00001,unitOffset=0.0},
  new Row() {name="C",baseIndex=5,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="cfs",baseIndex=38,unitMultiplier=35.31467,unitOffset=0.0},
  new Row() {name="cm",baseIndex=34,unitMultiplier=100.0,unitOffset=0.0},
  new Row() {name="cm/s",baseIndex=35,unitMultiplier=100.0,unitOffset=0.0},
  new Row() {name="cms",baseIndex=38,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="dbar",baseIndex=53,unitMultiplier=0.0001,unitOffset=0.0},
  new Row() {name="deg",baseIndex=56,unitMultiplier=57.29577951,unitOffset=0.0},
  new Row() {name="F",baseIndex=5,unitMultiplier=1.8,unitOffset=32.0},
  new Row() {name="fathom",baseIndex=34,unitMultiplier=0.546807,unitOffset=0.0},
  new Row() {name="feetWater",baseIndex=53,unitMultiplier=0.00033455,unitOffset=0.0},
  new Row() {name="ft",baseIndex=34,unitMultiplier=3.28084,unitOffset=0.0},
  new Row() {name="ft/s",baseIndex=35,unitMultiplier=3.28084,unitOffset=0.0},
  new Row() {name="ft2",baseIndex=36,unitMultiplier=10.76391,unitOffset=0.0},
  new Row() {name="ft3",baseIndex=37,unitMultiplier=35.31466672,unitOffset=0.0},
  new Row() {name="ft3/s",baseIndex=38,unitMultiplier=35.31467,unitOffset=0.0},
  new Row() {name="furlong/fortnight",baseIndex=35,unitMultiplier=6012.8728,unitOffset=0.0},
  new Row() {name="G",baseIndex=21,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="gallon",baseIndex=37,unitMultiplier=264.172052,unitOffset=0.0},
  new Row() {name="gallonUK",baseIndex=37,unitMultiplier=219.969,unitOffset=0.0},
  new Row() {name="Hz",baseIndex=24,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="inch",baseIndex=34,unitMultiplier=39.3701,unitOffset=0.0},
  new Row() {name="inch/s",baseIndex=35,unitMultiplier=39.3701,unitOffset=0.0},
  new Row() {name="K",baseIndex=5,unitMultiplier=1.0,unitOffset=273.15},
  new Row() {name="KHz",baseIndex=24,unitMultiplier=0.001,unitOffset=0.0},
  new Row() {name="km/hr",baseIndex=35,unitMultiplier=3.6,unitOffset=0.0},
  new Row() {name="knots",baseIndex=35,unitMultiplier=1.94384,unitOffset=0.0},
  new Row() {name="kPa",baseIndex=53,unitMultiplier=0.001,unitOffset=0.0},
  new Row() {name="liter",baseIndex=37,unitMultiplier=1000.0,unitOffset=0.0},
  new Row() {name="liter/s",baseIndex=38,unitMultiplier=1000.0,unitOffset=0.0},
  new Row() {name="m",baseIndex=34,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="m/s",baseIndex=35,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="m2",baseIndex=36,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="m3",baseIndex=37,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="m3/s",baseIndex=38,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="mbar",baseIndex=53,unitMultiplier=0.01,unitOffset=0.0},
  new Row() {name="mcs",baseIndex=57,unitMultiplier=1000000.0,unitOffset=0.0},
  new Row() {name="megagallon",baseIndex=37,unitMultiplier=0.00026417,unitOffset=0.0},
  new Row() {name="megagallonUK",baseIndex=37,unitMultiplier=0.00021997,unitOffset=0.0},
  new Row() {name="megaliter",baseIndex=37,unitMultiplier=0.001,unitOffset=0.0},
  new Row() {name="megaliter/day",baseIndex=38,unitMultiplier=86.4,unitOffset=0.0},
  new Row() {name="meterWater",baseIndex=53,unitMultiplier=0.00010197,unitOffset=0.0},
  new Row() {name="mG",baseIndex=21,unitMultiplier=1000.0,unitOffset=0.0},
  new Row() {name="MHz",baseIndex=24,unitMultiplier=0.000001,unitOffset=0.0},
  new Row() {name="mm",baseIndex=34,unitMultiplier=1000.0,unitOffset=0.0},
  new Row() {name="mm/s",baseIndex=35,unitMultiplier=1000.0,unitOffset=0.0},
  new Row() {name="mph",baseIndex=35,unitMultiplier=2.23694,unitOffset=0.0},
  new Row() {name="ms",baseIndex=57,unitMultiplier=1000.0,unitOffset=0.0},
  new Row() {name="mV",baseIndex=65,unitMultiplier=1000.0,unitOffset=0.0},
  new Row() {name="Pa",baseIndex=53,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="ppt",baseIndex=54,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="psi",baseIndex=53,unitMultiplier=0.00014504,unitOffset=0.0},
  new Row() {name="rad",baseIndex=56,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="s",baseIndex=57,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="siemens",baseIndex=58,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="ukgpm",baseIndex=38,unitMultiplier=13198.2,unitOffset=0.0},
  new Row() {name="ukmgd",baseIndex=38,unitMultiplier=19.0053,unitOffset=0.0},
  new Row() {name="us",baseIndex=57,unitMultiplier=1000000.0,unitOffset=0.0},
  new Row() {name="uS/cm",baseIndex=62,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="usgpm",baseIndex=38,unitMultiplier=15850.3,unitOffset=0.0},
  new Row() {name="usmgd",baseIndex=38,unitMultiplier=22.8245,unitOffset=0.0},
  new Row() {name="V",baseIndex=65,unitMultiplier=1.0,unitOffset=0.0},
  new Row() {name="yard",baseIndex=34,unitMultiplier=1.09361,unitOffset=0.0},
  new Row() {name="yard/s",baseIndex=35,unitMultiplier=1.09361,unitOffset=0.0}
        };
    }
}
