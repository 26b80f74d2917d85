/*
 * Carries the per-cell velocity mask that RiverScreen.PreScreenRiverData fills.
 */
namespace TalteVan.Framework.Calculations
{
    public class RiverProfileScreen
    {
        public byte[] VelocityMask { get; set; }       
    }
}
