/*
 * Names the two geographic coordinate axes, latitude and longitude.
 */
namespace TalteVan.Framework.Tools
{
    public enum GeographicCoordinateAxis
    { Latitude, Longitude }
}
