/*
 * Declares managed wrappers for COM classes. Each class is marked ComImport with a Guid, so
 * creating one with new asks COM to instantiate the registered coclass with that CLSID. Every
 * member is extern, so the runtime forwards each call to the native object and no managed code
 * runs. The classes share no managed state, and any state lives in the native objects. Objects
 * returned by one call, such as tables, samples, accessors or sessions, are COM interfaces that
 * the runtime wraps in turn. Strings cross as BSTRs, object parameters and results as VARIANTs,
 * and interface parameters as COM interface pointers.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ClassInterface value 0 means no class interface is generated, so callers reach members
    /// through the implemented interfaces. TypeLibType value 2 flags the coclass as creatable. The
    /// Guid is the CLSID used on creation, so it must match the native registration or construction
    /// throws.
    /// </summary>
    [Guid("6FF541AD-A191-4467-B69A-4EC03B8811EC"), ComImport, TypeLibType((short) 2), ClassInterface((short) 0)]
    public class YdfTableClass : IYdfTable, YdfTable
    {
        /// <summary>
        /// Methods marked SpecialName with a get_ prefix and an index parameter are accessors of
        /// indexed COM properties. C# cannot declare named indexed properties, so callers invoke
        /// them as plain methods, e.g. get_Columns(0). The DispId is the dispatch identifier used
        /// when the object is reached by late binding.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2), SpecialName][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfColumn get_Columns([In] uint index);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3), SpecialName][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_ColumnName([In] uint index);
        /// <summary>
        /// GetColumn passes both a field name and an index to the native object, and any matching
        /// between the two happens there.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfColumn GetColumn([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] uint index);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x16), SpecialName][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_BurstTableName([In] uint index);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x1b), SpecialName][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_SubStructureName([In] uint index);
        /// <summary>
        /// The bool results come from the native method. A failing HRESULT is raised by the runtime
        /// as an exception instead, so callers may see either a false return or a thrown
        /// COMException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x20)]
        public virtual extern bool Load();
        [DispId(0x21), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool Unload();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2a)]
        public virtual extern int GetColumnIndex([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] uint FieldIndex);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2b)]
        public virtual extern int GetBurstIndex([In, MarshalAs(UnmanagedType.BStr)] string burstName);
        /// <summary>
        /// The VARIANT result arrives as a plain object, and the caller must cast it to whatever
        /// array type the native side produced, because the signature does not fix it. nSampleIndex
        /// and nSampleCount select a range, and any range checking happens natively.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2c)][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetVarArray([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] int nFieldIndex, [In, MarshalAs(UnmanagedType.BStr)] string sUnitName, [In] uint nSampleIndex, [In] uint nSampleCount);
        /// <summary>
        /// burstIndex is marshalled as a VARIANT, so any value the marshaller can convert, such as
        /// an integer, may be passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x2d)][return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetBurstArray([In, MarshalAs(UnmanagedType.Struct)] object burstIndex, [In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] int nFieldIndex, [MarshalAs(UnmanagedType.BStr), In] string sUnitName, [In] uint nStartBurst, [In] uint nBurstCount);
        /// <summary>
        /// GetAccessor is the member here that produces the YdfFastAccessor that GetArray takes
        /// back as its first argument. destType is a raw byte passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x33)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfFastAccessor GetAccessor([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] int nFieldIndex, [In, MarshalAs(UnmanagedType.BStr)] string sUnitName, [In] byte destType);
        /// <summary>
        /// GetArray writes into the caller-supplied pDestArray rather than returning data, starting
        /// at nStartSample and covering nCount samples. Only the bool result and the contents of
        /// that array tell the caller what happened.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x34)]
        public virtual extern bool GetArray([MarshalAs(UnmanagedType.Interface), In] YdfFastAccessor pAccessor, [In] uint nStartSample, [In] uint nCount, [MarshalAs(UnmanagedType.Interface), In] FastArray pDestArray);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x3d)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfBurstTable GetBurstBySin([In] ushort Sin);
        [DispId(0x3e), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool RemoveSamples([In] uint nStartSample, [In] uint nCount);
        /// <summary>
        /// get_BurstTables and get_SubStructures take their index as a VARIANT, unlike get_Columns,
        /// which takes a uint. Callers can therefore pass any key type the native object accepts.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15), SpecialName][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfBurstTable get_BurstTables([In, MarshalAs(UnmanagedType.Struct)] object index);
        [DispId(0x1a), MethodImpl(MethodImplOptions.InternalCall), SpecialName][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfSampleStructure get_SubStructures([MarshalAs(UnmanagedType.Struct), In] object index);
        /// <summary>
        /// SampleCount and Loaded are read-only. MethodCodeType.Runtime marks each getter as
        /// supplied by the runtime, which forwards it to the COM property getter.
        /// </summary>
        public virtual extern uint SampleCount
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// The index is a uint, so negative values cannot be passed, and the upper bound is
        /// enforced, if at all, by the native object.
        /// </summary>
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfSample get_Samples([In] uint index);
        public virtual extern bool Loaded
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }
}

namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wraps a native loader through four calls, two of which return nothing directly, so GetState
    /// is how a caller observes the job.
    /// </summary>
    [Guid("87AC4340-EE9A-4C8E-9934-4B21CB708DD7"), TypeLibType((short) 2), ClassInterface((short) 0), ComImport]
    public class YdffAsyncLoaderClass : IYdffAsyncLoader, YdffAsyncLoader
    {
        /// <summary>
        /// StartOpenFile returns void, so a failure to start shows up only as an exception from a
        /// failing HRESULT. nReadBufferSize is passed through unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern void StartOpenFile([In, MarshalAs(UnmanagedType.BStr)] string sPath, [In] uint nReadBufferSize);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfDataSession GetReadyFile();
        /// <summary>
        /// The native call writes pState and the two int out values, and the runtime copies them
        /// back into the caller's variables.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void GetState(out eAsyncJobState pState, out int pProgressKbytes, out int pTotalKbytes);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Abort();
    }
}

namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wraps a native reader that accepts either a file path through OpenFile or an IStream
    /// interface pointer through OpenStream.
    /// </summary>
    [Guid("F39A2A6D-AED1-4CFD-8848-5C3D7EBCA879"), TypeLibType((short) 2), ClassInterface((short) 0), ComImport]
    public class YdffDataReaderClass : IYdffDataReader, YdffDataReader
    {
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool OpenFile([In, MarshalAs(UnmanagedType.BStr)] string fileName);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool OpenStream([MarshalAs(UnmanagedType.Interface), In] IStream pStream);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool ReadHeader();
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool ReadData([In] bool loadData);
        /// <summary>
        /// discardData is passed straight to the native Close, which decides what it releases.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x11)]
        public virtual extern void Close([In] bool discardData);
    }
}

namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Implements IFsRecorder explicitly alongside its public members. The explicit members are
    /// reachable only through an IFsRecorder reference, and each such call goes to the IFsRecorder
    /// interface of the COM object, not to the same-named public methods of this class.
    /// </summary>
    [Guid("A73B47A7-3415-459A-B3B5-07F3A495CE42"), ComImport, TypeLibType((short) 2), ClassInterface((short) 0)]
    public class YfsMasterClass : IYfsMaster, YfsMaster, IFsRecorder
    {
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool EnumFiles([In, MarshalAs(UnmanagedType.BStr)] string folder);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        public virtual extern bool FormatVolume();
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool UploadFile([In, MarshalAs(UnmanagedType.BStr)] string szPath);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern bool DownloadFile([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string targetPath, [In] bool resume);
        [DispId(0x10), MethodImpl(MethodImplOptions.InternalCall), SpecialName][return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_Folders([In] uint index);
        /// <summary>
        /// Init takes a YcpMaster interface pointer, the same parameter shape as
        /// YgsClientClass.Init.
        /// </summary>
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Init([MarshalAs(UnmanagedType.Interface), In] YcpMaster pycp);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(0x15)]
        public virtual extern bool UploadFile2([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.BStr)] string targetName);

        /// <summary>
        /// StatusHandler has both a getter and a setter. When a managed handler is assigned, the
        /// runtime exposes it to native code through a COM callable wrapper, so the native object
        /// can call back into managed code.
        /// </summary>
        extern IStatusHandler IFsRecorder.StatusHandler { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; [MethodImpl(MethodImplOptions.InternalCall)][param: In, MarshalAs(UnmanagedType.Interface)] set; }

        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IFsRecorder.EnumFiles([MarshalAs(UnmanagedType.BStr), In] string folder);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IFsRecorder.FormatVolume();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IFsRecorder.UploadFile([MarshalAs(UnmanagedType.BStr), In] string szPath);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool IFsRecorder.DownloadFile([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string targetPath, [In] bool resume);

        extern string IFsRecorder.FolderName { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)] get; }
        extern uint IFsRecorder.FileCount { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        /// <summary>
        /// This indexer exists only through IFsRecorder and takes a uint index, so a caller holding
        /// a YfsMasterClass reference must cast before indexing.
        /// </summary>
        extern YfsFileInfo IFsRecorder.this[[In] uint index] { [MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// FreeSpace and TotalSpace are 64-bit unsigned values.
        /// </summary>
        extern ulong IFsRecorder.FreeSpace { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        extern ulong IFsRecorder.TotalSpace { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        extern uint IFsRecorder.FolderCount { [MethodImpl(MethodImplOptions.InternalCall)] get; }
    }
}

namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Exposes four indexed getters and LoadFromFile, and all of them run natively.
    /// </summary>
    [ComImport, Guid("2773636A-671E-448B-ADA4-F311FC9D46B6"), ClassInterface((short) 0), TypeLibType((short) 2)]
    public class YfwHeaderClass : IYfwHeader, YfwHeader
    {
        /// <summary>
        /// These getters take an int index, unlike the uint indexes elsewhere, so negative values
        /// reach the native object unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(4)]
        public virtual extern int get_ImageOffset([In] int index);
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        public virtual extern int get_ImageSize([In] int index);
        [SpecialName, DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool get_IsFirmware([In] int index);
        [DispId(7), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        public virtual extern bool get_IsInitFile([In] int index);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern bool LoadFromFile([In, MarshalAs(UnmanagedType.BStr)] string filePath);
    }
}

namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Wraps a native client with four calls, one of which returns a YgsGate interface wrapped by
    /// the runtime.
    /// </summary>
    [Guid("A3E63571-3015-46FC-8C2A-69A41D610C3C"), TypeLibType((short) 2), ClassInterface((short) 0), ComImport]
    public class YgsClientClass : IYgsClient, YgsClient
    {
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Init([MarshalAs(UnmanagedType.Interface), In] YcpMaster pycp);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern bool EnumGates();
        /// <summary>
        /// Both strings are passed as BSTRs, and the returned gate is a separate COM object with
        /// its own lifetime.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)][return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YgsGate OpenGate([In, MarshalAs(UnmanagedType.BStr)] string sPort, [MarshalAs(UnmanagedType.BStr), In] string sPassword);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        public virtual extern void Close();
    }
}
