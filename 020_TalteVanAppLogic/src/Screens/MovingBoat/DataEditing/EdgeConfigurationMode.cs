namespace TalteVan.AppLogic.Screens.MovingBoat.DataEditing
{
    /// <summary>
    /// Edit shows both banks; StartEdge and EndEdge show only the bank being measured in real time.
    /// </summary>
    public enum EdgeConfigurationMode
    {
        Edit,
        StartEdge,
        EndEdge
    }
}
