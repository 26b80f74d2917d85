namespace Talrarel.Globals.LatitudeLongitude
{
    /// <summary>
    /// Specifies the format to convert the latitude/longitude numbers to
    /// </summary>
    public enum LatitudeLongitudeFormat
    {
        /// <summary>
        /// Direction variants show hemisphere letters; the Sign variants below use a leading minus
        /// instead.
        /// </summary>
        DecimalDegreesDirection,
        DegreesDecimalMinutesDirection,
        DegreesMinutesDecimalSecondsDirection,
        SignDecimalDegrees,
        SignDegreesDecimalMinutes,
        SignDegreesMinutesDecimalSeconds
    }
}
