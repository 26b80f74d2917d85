/*
 * Enumerates compass calibration types; kCompassCal_Auto is zero, so it is the default value.
 */
namespace G4CompassMath.Enums
{
    /** \enum CalType
     *  \brief Calibration type.
     */
    public enum CalType
    {
        kCompassCal_Auto,
        kCompassCal_3D,
        kCompassCal_25D,
        kCompassCal_2D,
        kCompassCal_Hard,
        kCompassCal_NoCal
    }
}
