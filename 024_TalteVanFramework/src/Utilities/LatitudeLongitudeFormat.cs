/*
 * Six output formats: three append a hemisphere letter, three prefix a sign.
 */
namespace TalteVan.Framework.Utilities
{
    public enum LatitudeLongitudeFormat
    {
        DecimalDegreesDirection,
        DegreesDecimalMinutesDirection,
        DegreesMinutesDecimalSecondsDirection,
        SignDecimalDegrees,
        SignDegreesDecimalMinutes,
        SignDegreesMinutesDecimalSeconds
    }
}
