namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    /// <summary>
    /// Per-cell screening mask written by the river processor: zero keeps the cell, any other value
    /// marks it as screened out.
    /// </summary>
    public enum VelocityMask : ushort
    {
        None = 0
    }
}
