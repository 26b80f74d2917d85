namespace TalteVan.Clients.Wpf.Screens.Settings
{
    /// <summary>
    /// The tabs of the settings dialog, in the order shown.
    /// </summary>
    public enum SettingTab
    {
        General,
        Units,
        MovingBoat,
        Stationary,
        Exports
    }
}
