namespace TalteVan.Framework.Data.RawSample.River
{
    /// <summary>
    /// Tells the type of a bottom Track Ping.
    /// Profiling Beam information is added only if a bottom track ping is to be
    /// included in the processing for water profiling purposes such as Stationary Measurements.
    /// For more details, refer to RS5 QRC for more details on when this beam is included.
    /// </summary>
    public enum BtPingType
    { Other, NoVelocity, BB, PCBB, PC }

    /// <summary>
    /// Type of profile pings for a particular ensemble
    /// </summary>
    public enum ProfileType
    { Other, IC, HD, PC, BB, PCBB, Automatic, Invalid }
}
