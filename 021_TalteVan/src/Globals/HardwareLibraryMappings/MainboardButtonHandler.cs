namespace TalteVan.Globals.HardwareLibraryMappings
{
    /// <summary>
    /// Handler for main board button presses, with the press duration in milliseconds.
    /// </summary>
    public delegate void MainboardButtonHandler(MainboardButtonCode buttonCode, int durationMs);
}
