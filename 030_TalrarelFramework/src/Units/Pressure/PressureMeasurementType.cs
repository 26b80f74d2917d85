/*
 * Defines the pressure measurement type, created once by its static initializer, with four units.
 * The file also defines the decibar unit, which is the base, so every pressure conversion starts
 * from a decibar value.
 */
using System;
using Talrarel.Globals.Localization;

namespace Talrarel.Framework.Units.Pressure
{
    public class PressureMeasurementType : BaseMeasurementType
    {
        public static PressureMeasurementType Instance { get { return _instance; } }
        static PressureMeasurementType _instance = new PressureMeasurementType();

        PressureMeasurementType()
        {
            // Bar is added first, so Units starts with a unit that is not the base; BaseUnit is
            // set separately below.
            AddUnit(BarUnit = new BarUnit(this));
            AddUnit(DecibarUnit = new DecibarUnit(this));
            AddUnit(PoundForcePerSquareInchUnit = new PoundForcePerSquareInchUnit(this));
            AddUnit(PascalUnit = new PascalUnit(this));

            // Decibar is the base because its conversion returns its input unchanged. Choosing a
            // different base would mean new factors in every other pressure unit.
            BaseUnit = DecibarUnit;
        }

        public BarUnit BarUnit { get; private set; }
        public DecibarUnit DecibarUnit { get; private set; }
        public PoundForcePerSquareInchUnit PoundForcePerSquareInchUnit { get; private set; }
        public PascalUnit PascalUnit { get; private set; }
    }

    public class DecibarUnit : BaseUnitOfMeasurement
    {
        internal DecibarUnit(IMeasurementType measurementType) : 
            base(measurementType, 
            Lang.Units_Pressure_Decibar, 
            Lang.Units_Pressure_Decibar_Abbreviation) { }
        
        public override Double ConvertFromBaseUnit(double baseUnitValue)
        {
            // base unit is decibar
            return baseUnitValue; 
        }
    }
}
