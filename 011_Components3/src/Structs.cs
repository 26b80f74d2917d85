/*
 * Declares the COM interop layouts for a stream interface and for point, rectangle and
 * storage-statistics records, fixing packing and string marshalling so that field offsets match
 * the native ones.
 */
namespace Components3
{
    using System;
    using System.Runtime.InteropServices;

    // ISequentialStream, tagPOINT, tagRECT and tagSTATSTG are the Windows SDK's own declarations
    // (objidl.h, windef.h), imported here as the type library refers to them.
    [ComImport, Guid("0C733A30-2A1C-11CE-ADE5-00AA0044773D"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface ISequentialStream
    {
    }

    /// <summary>
    /// Two 4-byte ints leave no padding, so the struct is 8 bytes, with x at offset 0 and y at 4.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct tagPOINT
    {
        public int x;
        public int y;
    }

    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct tagRECT
    {
        public int left;
        public int top;
        public int right;
        public int bottom;
    }

    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct tagSTATSTG
    {
        /// <summary>
        /// Marshalled as a pointer to a null-terminated UTF-16 string, not as characters inside the
        /// struct.
        /// </summary>
        [MarshalAs(UnmanagedType.LPWStr)]
        public string pwcsName;
        public uint type;
        public _ULARGE_INTEGER cbSize;
        public _FILETIME mtime;
        public _FILETIME ctime;
        public _FILETIME atime;
        public uint grfMode;
        public uint grfLocksSupported;
        public Guid clsid;
        public uint grfStateBits;
        public uint reserved;
    }
}
