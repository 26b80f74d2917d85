/*
 * Integer codes 1 to 3 for the reset, loader-mode and attention packet kinds.
 */
namespace CALDAREX.Fls
{
    public enum FlsPacketType
    {
        ResetSystem = 1,
        ForceLoaderMode = 2,
        Attention = 3,
    }
}
