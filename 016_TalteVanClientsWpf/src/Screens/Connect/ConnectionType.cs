namespace TalteVan.Clients.Wpf.Screens.Connect
{
    /// <summary>
    /// The available connection kinds. TalteVanBle is member 0, the default.
    /// </summary>
    public enum ConnectionType
    {
        TalteVanBle,
        Simulated,
        InternalBle
    }
}
