// Stand-in for the Colibri PXA board library's KernelEvent: the event a pin interrupt sets.
using System.Threading;

namespace Colibri.PXA
{
    public class KernelEvent
    {
        internal readonly AutoResetEvent Event = new AutoResetEvent(false);
    }
}
