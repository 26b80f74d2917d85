/*
 * Wraps a new unnamed, auto-reset, initially unsignalled kernel event handle as an IntPtr or uint.
 */
using System;

namespace Colibri.Vybrid
{
  internal class KernelEvent
  {
    public IntPtr Handle { get { return this.handle; } }
    public uint UintHandle { get { return (uint)(int)handle; } }

    IntPtr handle = new IntPtr((int)CoreDll.CreateEvent(0, false, false, null));
  }
}
