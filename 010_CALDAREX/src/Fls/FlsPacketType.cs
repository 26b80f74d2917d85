using CALDAREX.Peldetro;
using CALDAREX.Collections;

namespace CALDAREX.Fls
{
    public enum FlsPacketType
    {
        ResetSystem = 1,
        ForceLoaderMode = 2,
        Attention = 3,      // not sure if this works for BL ?
    }
}
