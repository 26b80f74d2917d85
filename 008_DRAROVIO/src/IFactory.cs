/*
 * Declares a COM factory interface whose GetInterface takes a GUID by reference and returns a raw
 * interface pointer through obj.
 */
using System;
using System.Runtime.InteropServices;

namespace DRAROVIO
{
	[ComImport]
    [Guid("FEF0C0AD-0168-4A98-BA7F-D92FC1643DED")]
	[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]

	// ==================================================================
	public interface IFactory 
	{
        [PreserveSig]
		void Destroy();

        [PreserveSig]
		IntPtr GetInterface(ref Guid GUID, out IntPtr obj);
	}
}
