/*
 * Six text layouts for latitude and longitude: degrees, degrees-minutes or
 * degrees-minutes-seconds, each with a direction or a sign.
 */
namespace TalteVan.Framework.Tools
{
    public enum LatitudeLongitudeFormat
    {
        DecimalDegreesDirection,
        DegreesDecimalMinutesDirection,
        DegreesMinutesDecimalSecondsDirection,
        SignDecimalDegrees,
        SignDegreesDecimalMinutes,
        SignDegreesMinutesDecimalSeconds,
    }
}
