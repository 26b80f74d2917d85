/*
 * Shared fixed values: the data file extension, two default coefficients, and UTC date bounds.
 * DateTimeTextField also uses MinSensibleDate as the value it returns on failure.
 */
using System;

namespace TalteVan.Framework
{
    public static class FrameworkConstants
    {
        public const string YdffFileExtension = ".ydff";
        public const double DefaultChezysCoefficient = 9.479;
        public const double DefaultUserEdgeCoefficient = 0.3535;
        public static readonly DateTime MinSensibleDate = new DateTime(2000, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static readonly DateTime MaxSensibleDate = new DateTime(2100, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static readonly DateTime MinCompassCalibrationDate = new DateTime(2010, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    }
}
