/*
 * Wraps a COM data session that opens or header-loads files by path and then exposes their content
 * through tables, field names, messages, sensor info and a session state. The open methods take a
 * path, a read buffer size and a caller-supplied IStatusHandler. The header loaders take only a
 * path and a handler. Close is the session's closing call. Strings go across as BSTRs and loosely
 * typed values go across as VARIANTs.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("86AF15B9-8C96-45EA-A883-DD7C410AEE2C"), ClassInterface(ClassInterfaceType.None), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport]
    public class YdfDataSessionClass : IYdfDataSession, YdfDataSession
    {
        /// <summary>
        /// Unlike the open methods, this call takes no read buffer size, only the path and the
        /// handler passed as a COM interface.
        /// </summary>
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool LoadFileHeader([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        [DispId(16), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool OpenTextFile([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In] uint readBufferSize, [In, MarshalAs(UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        /// <summary>
        /// pDetailsCol is handed over as a COM interface pointer, and the unsigned 32-bit total is
        /// returned directly.
        /// </summary>
        [DispId(52), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern uint GetMemoryUsage([In, MarshalAs(UnmanagedType.Interface)] Collection pDetailsCol);
        /// <summary>
        /// Sin is a 16-bit unsigned value, so only 0 to 65535 can be passed.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfTable GetTableBySin([In] ushort Sin);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        public virtual extern void Close();
        [System.Runtime.InteropServices.DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool OpenDirectFile([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In] uint readBufferSize, [In, MarshalAs(UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
        public virtual extern bool LoadTextFileHeader([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        /// <summary>
        /// The names come back inside a VARIANT that the runtime converts to a managed object,
        /// often an array when it holds a SAFEARRAY.
        /// </summary>
        [DispId(53), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetFieldNames([In] bool skipPreffixOnTable0);
        /// <summary>
        /// Both results arrive through out parameters in one call, and pText is a BSTR that the
        /// runtime turns into a managed string.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(62)]
        public virtual extern bool GetYdffMessage([In] uint nIndex, out double pTime, [MarshalAs(UnmanagedType.BStr)] out string pText);
        /// <summary>
        /// Read-only, since only a getter is declared, and the sensor info is returned as a COM
        /// interface.
        /// </summary>
        public virtual extern YssSensorInfo SensorInfo
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// SpecialName marks this as the accessor of an indexed Tables property; index is a
        /// VARIANT, so its type is chosen by the caller at run time rather than fixed here.
        /// </summary>
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfTable get_Tables([In, MarshalAs(UnmanagedType.Struct)] object index);
        /// <summary>
        /// Read-only, since only a getter is declared, and it yields an eYdfSessionState value.
        /// </summary>
        public virtual extern eYdfSessionState SessionState
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }
}
