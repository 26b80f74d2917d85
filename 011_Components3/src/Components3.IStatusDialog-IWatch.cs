/*
 * Declares managed views of native COM interfaces: status reporting with a progress dialog, a
 * storage folder that hands out files, child folders and streams, the standard COM IStream, a text
 * data reader, a text output sink, a text style and a watch list. Every member is a runtime stub,
 * so each call goes through the COM object's vtable, or by DispId through IDispatch for the dual
 * interfaces. No member sets PreserveSig, so a failing HRESULT is raised as an exception and the
 * C# return type carries the native out/retval value. The IStream handed out by the folder is the
 * same type the text reader accepts.
 */
namespace Components3
{

    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dual interface: late-bound callers reach members by DispId and early-bound callers by vtable
    /// slot, so both the DispIds and the declaration order must match the native type library.
    /// </summary>
    [ComImport()]
    [Guid("8B4C6F4B-B22A-4388-912C-34A6BCF9ADD8")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IStatusDialog : Components3.IStatusHandler
    {
        
        /// <summary>
        /// The bool result crosses COM as VARIANT_BOOL, the default for bool in COM interface
        /// methods, and is translated back to true or false by the marshaler.
        /// </summary>
        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool CheckAbort([In()] uint dwMilliseconds);
        
        [DispId(102)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StartOperation([In(), MarshalAs(UnmanagedType.BStr)] string szName);
        
        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StatusMessage([In(), MarshalAs(UnmanagedType.BStr)] string sText);
        
        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Progress([In()] int nCurProgress, [In()] int nTotal);
        
        [DispId(105)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Done([In()] bool bSuccess);
        
        /// <summary>
        /// Read-only property. The returned interface pointer is wrapped in a runtime callable
        /// wrapper, and each call asks the native object again.
        /// </summary>
        [DispId(106)]
        Components3.IErrorHandler ErrorHandler
        {
            [DispId(106)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        
        /// <summary>
        /// DispIds drop back to single digits here, after 101 to 106. Late-bound callers must use
        /// these exact numbers, so renumbering breaks them even when vtable callers still work.
        /// </summary>
        [DispId(7)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Message([In(), MarshalAs(UnmanagedType.BStr)] string msg);
        
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Show();
        
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Hide();
        
        /// <summary>
        /// The parent window handle is passed as a uint under the ULONG_PTR alias. The three flags
        /// select whether cancel, progress and message areas are requested.
        /// </summary>
        [DispId(16)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ShowEx([In(), ComAliasName("Components3.ULONG_PTR")] uint hwndParent, [In(), MarshalAs(UnmanagedType.BStr)] string Message, [In()] bool ShowCancel, [In()] bool ShowProgress, [In()] bool ShowMessages);
        
        /// <summary>
        /// The string is marshaled as a BSTR that the marshaler allocates and frees around the
        /// call.
        /// </summary>
        [DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void WaitForClose([In(), MarshalAs(UnmanagedType.BStr)] string Message);
        
        [DispId(18)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearAbort();
    }

    /// <summary>
    /// Base of IStatusDialog and itself derived from IAbortHandler. Its six members sit at DispIds
    /// 101 to 106 and are mirrored in that same order in IStatusDialog.
    /// </summary>
    [ComImport()]
    [Guid("3E10E3CC-67DA-48F7-8508-99583D01B45A")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IStatusHandler : Components3.IAbortHandler
    {
        
        [DispId(101)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool CheckAbort([In()] uint dwMilliseconds);
        
        [DispId(102)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StartOperation([In(), MarshalAs(UnmanagedType.BStr)] string szName);
        
        [DispId(103)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void StatusMessage([In(), MarshalAs(UnmanagedType.BStr)] string sText);
        
        [DispId(104)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Progress([In()] int nCurProgress, [In()] int nTotal);
        
        [DispId(105)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Done([In()] bool bSuccess);
        
        [DispId(106)]
        Components3.IErrorHandler ErrorHandler
        {
            [DispId(106)]
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
    }

    /// <summary>
    /// Dual interface that does not derive from another COM interface in this code, so its slots
    /// follow directly after IDispatch in declaration order.
    /// </summary>
    [ComImport()]
    [Guid("F1296702-0F70-443D-92D9-4F6DF0651473")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IStorageFolder
    {
        
        /// <summary>
        /// Reports the outcome as a VARIANT_BOOL-backed bool. Failures signalled by HRESULT arrive
        /// as exceptions instead.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool OpenStorageFile([In(), MarshalAs(UnmanagedType.BStr)] string fileName, [In()] bool readOnly, [In()] bool share);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool CreateStorageFile([In(), MarshalAs(UnmanagedType.BStr)] string szPath, [In()] bool share);
        
        /// <summary>
        /// Returns a StorageFolder reference marshaled as an interface pointer, so callers can walk
        /// into nested folders by chaining CreateFolder and OpenFolder.
        /// </summary>
        [DispId(3)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Components3.StorageFolder CreateFolder([In(), MarshalAs(UnmanagedType.BStr)] string szName, [In()] bool share);
        
        [DispId(4)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Components3.StorageFolder OpenFolder([In(), MarshalAs(UnmanagedType.BStr)] string szName, [In()] bool readOnly, [In()] bool share);
        
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Components3.IStream CreateFileStream([In(), MarshalAs(UnmanagedType.BStr)] string szName, [In()] bool share);
        
        [DispId(6)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Components3.IStream OpenFileStream([In(), MarshalAs(UnmanagedType.BStr)] string szName, [In()] bool readOnly, [In()] bool share);
        
        /// <summary>
        /// Exposed as a plain method taking a uint index, not an indexer. It is reached by DispId
        /// 10 and returns a BSTR converted to a managed string.
        /// </summary>
        [DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        string get_fileName([In()] uint index);
        
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        int FileSize([In(), MarshalAs(UnmanagedType.BStr)] string szName);
        
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        double FileTime([In(), MarshalAs(UnmanagedType.BStr)] string szName);
        
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool Rename([In(), MarshalAs(UnmanagedType.BStr)] string szName, [In(), MarshalAs(UnmanagedType.BStr)] string newName);
        
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool Delete([In(), MarshalAs(UnmanagedType.BStr)] string szName);
    }

    /// <summary>
    /// The well-known IID of the COM IStream interface. It derives only from IUnknown, so it has no
    /// DispIds and every call is by vtable slot in exactly this order.
    /// </summary>
    [ComImport()]
    [Guid("0000000C-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IStream : Components3.ISequentialStream
    {
        
        /// <summary>
        /// pv is a single out byte, so the marshaler passes the address of one byte while cb tells
        /// the native side how many bytes to transfer. pcbRead receives the count actually read.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoteRead(out byte pv, [In()] uint cb, out uint pcbRead);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoteWrite([In()] ref byte pv, [In()] uint cb, out uint pcbWritten);
        
        /// <summary>
        /// dwOrigin takes the standard STREAM_SEEK values: 0 for start, 1 for current position, 2
        /// for end. The resulting absolute position comes back in plibNewPosition.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoteSeek([In()] Components3._LARGE_INTEGER dlibMove, [In()] uint dwOrigin, out Components3._ULARGE_INTEGER plibNewPosition);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetSize([In()] Components3._ULARGE_INTEGER libNewSize);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void RemoteCopyTo([In(), MarshalAs(UnmanagedType.Interface)] Components3.IStream pstm, [In()] Components3._ULARGE_INTEGER cb, out Components3._ULARGE_INTEGER pcbRead, out Components3._ULARGE_INTEGER pcbWritten);
        
        /// <summary>
        /// grfCommitFlags takes the standard STGC flag values. Revert below discards changes made
        /// since the last commit on transacted streams.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Commit([In()] uint grfCommitFlags);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Revert();
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void LockRegion([In()] Components3._ULARGE_INTEGER libOffset, [In()] Components3._ULARGE_INTEGER cb, [In()] uint dwLockType);
        
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void UnlockRegion([In()] Components3._ULARGE_INTEGER libOffset, [In()] Components3._ULARGE_INTEGER cb, [In()] uint dwLockType);
        
        /// <summary>
        /// grfStatFlag selects whether the name is filled into the returned STATSTG structure.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Stat(out Components3.tagSTATSTG pstatstg, [In()] uint grfStatFlag);
        
        /// <summary>
        /// The clone is a new interface pointer returned through the out parameter, wrapped in its
        /// own runtime callable wrapper.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Clone([MarshalAs(UnmanagedType.Interface)] out Components3.IStream ppstm);
    }

    /// <summary>
    /// A reader that accepts input from either a file path or an IStream. The DispIds are not
    /// contiguous (11, 12, 14, 15, 17), so late-bound callers must use them as declared.
    /// </summary>
    [ComImport()]
    [Guid("8D1825CB-B1A3-4549-AE1B-AA16BA07FEB5")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ITextDataReader
    {
        
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool OpenFile([In(), MarshalAs(UnmanagedType.BStr)] string fileName);
        
        /// <summary>
        /// Accepts any IStream, including one obtained from IStorageFolder.OpenFileStream or
        /// CreateFileStream.
        /// </summary>
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool OpenStream([In(), MarshalAs(UnmanagedType.Interface)] Components3.IStream pStream);
        
        [DispId(14)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool ReadHeader();
        
        [DispId(15)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool ReadData([In()] bool loadData);
        
        [DispId(17)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Close([In()] bool discardData);
    }

    /// <summary>
    /// An output sink that can be bound to a file by two separate entry points or to the console.
    /// Write and WriteLine then send BSTR text to whichever target was set up.
    /// </summary>
    [ComImport()]
    [Guid("6C793C24-C176-4AA4-BEA9-69EA6AB4234B")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ITextOutputStream
    {
        
        /// <summary>
        /// InitFileA and InitFileW both receive the path as a BSTR. How the two differ is decided
        /// natively.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool InitFileA([In(), MarshalAs(UnmanagedType.BStr)] string szPath);
        
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool InitFileW([In(), MarshalAs(UnmanagedType.BStr)] string szPath);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool InitConsole();
        
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Write([In(), MarshalAs(UnmanagedType.BStr)] string sText);
        
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void WriteLine([In(), MarshalAs(UnmanagedType.BStr)] string sText);
        
        [DispId(20)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool Flush();
        
        [DispId(21)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Close();
    }

    /// <summary>
    /// Only two members are declared, at DispIds 5 and 6. Late binding uses those numbers, while
    /// early binding takes the first two slots after IDispatch.
    /// </summary>
    [ComImport()]
    [Guid("F2443CB4-0AD9-4990-8CDF-644034F92CD2")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface ITextStyle
    {
        
        /// <summary>
        /// Returns a new TextStyle reference marshaled as an interface pointer.
        /// </summary>
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Components3.TextStyle Clone();
        
        [DispId(6)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool ShowEditDialog([In(), ComAliasName("Components3.ULONG_PTR")] uint hwndParent);
    }

    /// <summary>
    /// A named-value collection with a dialog, declared as a dual interface with contiguous DispIds
    /// 1 to 3.
    /// </summary>
    [ComImport()]
    [Guid("46765E5A-2622-469A-96A1-F37DEDE75150")]
    [TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    public interface IWatch
    {
        
        /// <summary>
        /// val is marshaled as a VARIANT because of UnmanagedType.Struct on an object parameter.
        /// Any value convertible to a VARIANT can be passed, and null becomes an empty VARIANT.
        /// </summary>
        [DispId(1)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Add([In(), MarshalAs(UnmanagedType.BStr)] string sName, [In(), MarshalAs(UnmanagedType.Struct)] object val);
        
        /// <summary>
        /// Unlike the ULONG_PTR-aliased uint handles elsewhere in this code, the parent handle here
        /// is a plain int.
        /// </summary>
        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ShowDialog([In()] int hwndParent);
        
        [DispId(3)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Reset();
    }
}
