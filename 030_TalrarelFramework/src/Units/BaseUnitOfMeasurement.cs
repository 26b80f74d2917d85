using System;

namespace Talrarel.Framework.Units
{
    /// <summary>
    /// Base class for a single display unit. Every concrete unit turns a value held in its
    /// measurement type's base unit into its own unit. No unit here converts in the other
    /// direction.
    /// </summary>
    public abstract class BaseUnitOfMeasurement : IUnitOfMeasurement
    {
        /// <summary>
        /// Converts a value in base units to display units
        /// </summary>
        public abstract Double ConvertFromBaseUnit(Double baseUnitValue);

        #region IUnitOfMeasurement Members

        /// <summary>
        /// Gets the descriptive readable name of the unit
        /// </summary>
        public String Name { get; private set; }

        /// <summary>
        /// Gets the recognized unit abbreviation for the unit
        /// </summary>
        public String Abbreviation { get; private set; }

        /// <summary>
        /// Gets the measurement type to which this unit belongs
        /// </summary>
        public IMeasurementType MeasurementType { get; private set; }

        #endregion

        /// <summary>
        /// The constructor stores the three values as given and performs no null checks. ToString
        /// and Name can therefore carry null through.
        /// </summary>
        protected BaseUnitOfMeasurement(IMeasurementType measurementType,
            String name, String abbreviation)
        {
            MeasurementType = measurementType;
            Name = name;
            Abbreviation = abbreviation;
        }

        public override string ToString()
        {
            // Gives, for example, "Meter (m)". A null Name or Abbreviation becomes an empty part,
            // not an exception.
            return Name + " (" + Abbreviation + ")";
        }
    }
}
