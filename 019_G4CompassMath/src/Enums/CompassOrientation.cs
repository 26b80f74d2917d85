/**
 * \file
 * Enum for defining a sensor orientation.
 */
namespace G4CompassMath.Enums
{
    public enum CompassOrientation
    {
        /// <summary>
        /// Describes whether the sensor faces up or down.
        /// </summary>
        kCompassOrientation_Up,
        kCompassOrientation_Down,
    }
}
