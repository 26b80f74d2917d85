namespace TalteVan.Framework.Data.SessionStorage
{
    /// <summary>
    /// Represents underlying data type of ADCP river data.
    /// </summary>
    public enum AdcpMeasurementType
    { Transect, Loop, Smba, Stationary, Unsupported }
}
