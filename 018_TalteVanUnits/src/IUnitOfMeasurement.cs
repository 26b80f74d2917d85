namespace TalteVan.Units
{
    /// <summary>
    ///     Unit of Measurement Interface
    /// </summary>
    /// <remarks>
    ///     Unit of Measurement
    /// </remarks>
    public interface IUnitOfMeasurement
    {
        /// <summary>
        ///     Name of the unit
        /// </summary>
        string Name { get; }

        /// <summary>
        ///     Abbreviation for the unit
        /// </summary>
        string Abbreviation { get; }

        /// <summary>
        /// Returns the Invariant Abbreviation for the unit
        /// </summary>  
        string InvariantAbbreviation { get; }

        /// <summary>
        ///     Type of the unit
        /// </summary>
        IMeasurementType MeasurementType { get; }

        /// <summary>
        ///     Converts the unit from the system's base unit to the unit type
        /// </summary>
        /// <param name="value">Value in system's base unit</param>
        /// <returns>Converted value</returns>
        double ConvertFromBaseUnit(double value);

        /// <summary>
        ///     Converts the unit to the system's base unit from the unit type
        /// </summary>
        /// <param name="value">Value in unit type</param>
        /// <returns>Converted value</returns>
        double ConvertToBaseUnit(double value);

        /// <summary>
        ///     Converts the nullable unit from the system's base unit to the unit type
        /// </summary>
        /// <param name="value">Value in system's base unit</param>
        /// <returns>Converted value</returns>
        double? ConvertFromBaseUnit(double? value);

        /// <summary>
        ///     Converts the nullable unit to the system's base unit from the unit type
        /// </summary>
        /// <param name="value">Value in unit type</param>
        /// <returns>Converted value</returns>
        double? ConvertToBaseUnit(double? value);

        /// <summary>
        ///     Converts the unit from the system's base unit to the unit type
        /// </summary>
        /// <param name="value">Value in system's base unit</param>
        /// <returns>Converted value</returns>
        double ConvertFromBaseUnit(float value);

        /// <summary>
        ///     Converts the unit to the system's base unit from the unit type
        /// </summary>
        /// <param name="value">Value in unit type</param>
        /// <returns>Converted value</returns>
        double ConvertToBaseUnit(float value);

        /// <summary>
        ///     Converts the nullable unit from the system's base unit to the unit type
        /// </summary>
        /// <param name="value">Value in system's base unit</param>
        /// <returns>Converted value</returns>
        double? ConvertFromBaseUnit(float? value);

        /// <summary>
        ///     Converts the nullable unit to the system's base unit from the unit type
        /// </summary>
        /// <param name="value">Value in unit type</param>
        /// <returns>Converted value</returns>
        double? ConvertToBaseUnit(float? value);

        /// <summary>
        ///     Converts an array of values of the unit to the system's base unit from the unit type
        /// </summary>
        /// <param name="values">Array of values in unit type</param>
        /// <returns>Array of converted values</returns>
        double[] ConvertToBaseUnit(double[] values);

        /// <summary>
        ///     Converts an array of values from the unit to the system's base units from the input unit type
        /// </summary>
        /// <param name="values">Array of source values in source units</param>
        /// <returns>Array of converted values</returns>
        double[] ConvertFromBaseUnit(double[] values);

    }
}
