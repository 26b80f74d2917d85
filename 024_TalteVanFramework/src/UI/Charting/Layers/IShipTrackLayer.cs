namespace TalteVan.Framework.UI.Charting.Layers
{
    /// <summary>
    /// Interface for a ship track layer that can return the last rotation value computed from
    /// either setting the rotation angle or by computing a rotation based on the ship geometry.
    /// </summary>
    public interface IShipTrackLayer
    {
        /// <summary>
        /// The current rotation value in radians.
        /// </summary>
        double GetLastDrawnRotationRadians();
    }
}
