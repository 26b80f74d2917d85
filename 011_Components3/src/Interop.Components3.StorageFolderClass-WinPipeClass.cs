/*
 * Declares managed proxies for COM coclasses in the Components3 type library: a storage folder, a
 * text data reader, a text element, a text output stream, a text style, a watch list and a pipe
 * stream. None of them has managed logic: each extern InternalCall member is routed by the runtime
 * to the COM object, and `new` on a class activates the coclass whose CLSID is its Guid attribute.
 * Strings cross as BSTRs, `object` values as VARIANTs, and interface-typed values as COM interface
 * pointers. Results pass between classes by type, such as the IStream from StorageFolderClass that
 * TextDataReaderClass.OpenStream accepts.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Security;

    /// <summary>
    /// ClassInterfaceType.None means no class interface is generated, so COM sees only the
    /// implemented interfaces. TypeLibType value 2 is FCanCreate, which marks the coclass as
    /// creatable. The DispId values are the dispatch IDs that late-bound IDispatch callers use to
    /// reach each method.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("804502C1-0C6F-42ED-A3A9-7ACE7B0AC14E"), TypeLibType((short) 2)]
    public class StorageFolderClass : IStorageFolder, StorageFolder
    {
        /// <summary>
        /// Each extern member has no managed body; the runtime forwards the call to the COM
        /// object's matching interface slot, converting the string to a BSTR on the way in.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        public virtual extern bool OpenStorageFile([MarshalAs(UnmanagedType.BStr), In] string fileName, [In] bool readOnly, [In] bool share);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool CreateStorageFile([MarshalAs(UnmanagedType.BStr), In] string szPath, [In] bool share);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern StorageFolder CreateFolder([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] bool share);
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern StorageFolder OpenFolder([MarshalAs(UnmanagedType.BStr), In] string szName, [In] bool readOnly, [In] bool share);
        [DispId(5)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern IStream CreateFileStream([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] bool share);
        [return: MarshalAs(UnmanagedType.Interface)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern IStream OpenFileStream([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] bool readOnly, [In] bool share);
        /// <summary>
        /// SpecialName marks this as the accessor of an indexed fileName property (DispId 10), so
        /// COM-aware callers may see it as a property that takes a uint index rather than as a
        /// plain method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), SpecialName, DispId(10)]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string get_fileName([In] uint index);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int FileSize([MarshalAs(UnmanagedType.BStr), In] string szName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern double FileTime([MarshalAs(UnmanagedType.BStr), In] string szName);
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool Rename([MarshalAs(UnmanagedType.BStr), In] string szName, [MarshalAs(UnmanagedType.BStr), In] string newName);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool Delete([MarshalAs(UnmanagedType.BStr), In] string szName);
    }

    /// <summary>
    /// Text data can come from a path through OpenFile or from an existing COM stream through
    /// OpenStream; both accept input without copying any data on the managed side.
    /// </summary>
    [Guid("E4845DB5-E784-4420-B8A5-138A12E1BC27"), ComImport, ClassInterface(ClassInterfaceType.None), TypeLibType((short) 2)]
    public class TextDataReaderClass : ITextDataReader, TextDataReader
    {
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool OpenFile([In, MarshalAs(UnmanagedType.BStr)] string fileName);
        /// <summary>
        /// The stream crosses as a COM interface pointer, so the same object returned by
        /// StorageFolderClass.CreateFileStream or OpenFileStream can be passed here directly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern bool OpenStream([In, MarshalAs(UnmanagedType.Interface)] IStream pStream);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool ReadHeader();
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool ReadData([In] bool loadData);
        [DispId(17), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Close([In] bool discardData);
    }

    /// <summary>
    /// Only the IGraphicsElement members appear as declarations; they are explicit implementations,
    /// so code reaches them only through a reference typed as IGraphicsElement.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None), Guid("3D7A1370-E02D-413C-88E9-E58E6DB7A805"), ComImport, TypeLibType((short) 2)]
    public class TextElementClass : ITextElement, TextElement, IGraphicsElement
    {
        /// <summary>
        /// Both accessors are extern and forward to the COM property; the style objects cross as
        /// interface pointers, so the getter returns the COM object itself rather than a managed
        /// copy.
        /// </summary>
        extern DrawStyle IGraphicsElement.DrawStyle
        {
            [return: MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: In, MarshalAs(UnmanagedType.Interface)]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }

        extern TextStyle IGraphicsElement.TextStyle
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: In, MarshalAs(UnmanagedType.Interface)]
            set;
        }

        /// <summary>
        /// Each Visible accessor is a separate COM call, so reading the value after setting it
        /// makes a second round trip to the object.
        /// </summary>
        extern bool IGraphicsElement.Visible
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [param: In]
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }

    /// <summary>
    /// Output goes to a file path through InitFileA or InitFileW, or to the console through
    /// InitConsole; Write, WriteLine, Flush and Close then act on whichever target the COM object
    /// holds.
    /// </summary>
    [Guid("26C09E57-D46A-483E-976A-53FC88F365AA"), TypeLibType((short) 2), ClassInterface(ClassInterfaceType.None), ComImport]
    public class TextOutputStreamClass : ITextOutputStream, TextOutputStream
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool InitFileA([MarshalAs(UnmanagedType.BStr), In] string szPath);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        public virtual extern bool InitFileW([MarshalAs(UnmanagedType.BStr), In] string szPath);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        public virtual extern bool InitConsole();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        public virtual extern void Write([MarshalAs(UnmanagedType.BStr), In] string sText);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void WriteLine([MarshalAs(UnmanagedType.BStr), In] string sText);
        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool Flush();
        [DispId(21), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Close();
    }

    /// <summary>
    /// Clone returns a new TextStyle interface pointer from the COM object rather than a managed
    /// copy.
    /// </summary>
    [Guid("E891DF70-755C-47C4-83F0-D38102E1B131"), ClassInterface(ClassInterfaceType.None), ComImport, TypeLibType((short) 2)]
    public class TextStyleClass : ITextStyle, TextStyle
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(5)]
        public virtual extern TextStyle Clone();
        /// <summary>
        /// The window handle is typed as uint and tagged with the ULONG_PTR alias from the type
        /// library; the value is passed through unchanged as the dialog's parent.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        public virtual extern bool ShowEditDialog([ComAliasName("Components3.ULONG_PTR"), In] uint hwndParent);
    }

    /// <summary>
    /// Entries added with Add are kept inside the COM object; ShowDialog and Reset act on that same
    /// state.
    /// </summary>
    [Guid("285015F4-6EA9-478D-A4B2-51757AA0D9DE"), TypeLibType((short) 2), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class WatchClass : IWatch, Watch
    {
        /// <summary>
        /// val is marshaled as a VARIANT, so any managed value the interop marshaler can convert to
        /// a VARIANT, such as an int, double or string, can be passed.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.BStr)] string sName, [In, MarshalAs(UnmanagedType.Struct)] object val);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void ShowDialog([In] int hwndParent);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        public virtual extern void Reset();
    }

    /// <summary>
    /// The public members serve references typed as WinPipeClass and any interface they match
    /// implicitly. The explicit blocks below give separate entry points for
    /// ICommunicationStreamRS232, ICommunicationStream and IBaseStream. A call made through one of
    /// those interface types runs that interface's own declaration.
    /// </summary>
    [TypeLibType((short) 2), Guid("6AC0183D-ECB2-4AB5-B613-DA8A38887088"), ComImport, ClassInterface(ClassInterfaceType.None)]
    public class WinPipeClass : IWinPipe, WinPipe, ICommunicationStreamRS232, ICommunicationStream, IBaseStream
    {
        /// <summary>
        /// Only the address of buf crosses to the native side, with nSize as the length. To read
        /// into an array, pass its first element by reference; the array must hold at least nSize
        /// bytes, and pRead receives the count the COM method reports.
        /// </summary>
        [DispId(101), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        /// <summary>
        /// As with ReadBuffer, passing ref arr[0] hands the native side the array's start address,
        /// and nSize tells it how many bytes follow; an array shorter than nSize leaves the native
        /// side reading past its end.
        /// </summary>
        [DispId(102), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool WriteBuffer([In] ref byte buf, [In] uint nSize);
        /// <summary>
        /// The result arrives as a VARIANT boxed in object, so the managed caller must cast it to
        /// the expected array type.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(103)]
        public virtual extern object ReadByteArray([In] uint nSize);
        [DispId(104), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [DispId(105), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern int ReadByte();
        [DispId(106), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool WriteByte([In] byte val);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(113)]
        public virtual extern void ClearReadBuffer();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(114)]
        public virtual extern void FlushWriteBuffer();
        /// <summary>
        /// nTimeoutInMs is a ushort, so the longest wait that can be requested is 65,535 ms, about
        /// 65.5 seconds.
        /// </summary>
        [DispId(115), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        /// <summary>
        /// The return value is a uint while the data goes to pv, which, as with ReadBuffer, is only
        /// the start address of a buffer at least cb bytes long.
        /// </summary>
        [DispId(116), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern uint ReadNow(out byte pv, [In] uint cb);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(121)]
        public virtual extern void SetBreak([In] bool bBreak);
        [DispId(123), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool SetCommOptions([In] Parity Parity, [In] ushort dataBits, [In] ushort stopBits);
        /// <summary>
        /// Create takes separate output and input buffer sizes, while Open takes only the name.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool Create([MarshalAs(UnmanagedType.BStr), In] string szName, [In] uint bufSizeOut, [In] uint bufSizeIn);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool Open([MarshalAs(UnmanagedType.BStr), In] string szName);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void Close();
        /// <summary>
        /// These variants take a BinaryBuffer COM object instead of a raw address, so the buffer
        /// crosses as an interface pointer and len gives the byte count.
        /// </summary>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern uint ReadBuffer2([MarshalAs(UnmanagedType.Interface), In] BinaryBuffer pBuffer, [In] uint len);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool WriteBuffer2([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer pBuffer, [In] uint len);

        /// <summary>
        /// Explicit implementations for ICommunicationStreamRS232 follow; they duplicate the public
        /// signatures but are bound to that interface's slots, so a call through an
        /// ICommunicationStreamRS232 reference runs these declarations.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object Components3.ICommunicationStreamRS232.ReadByteArray([In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStreamRS232.WriteBuffer([In] ref byte buf, [In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStreamRS232.WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStreamRS232.ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int Components3.ICommunicationStreamRS232.ReadByte();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStreamRS232.WriteByte([In] byte val);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void Components3.ICommunicationStreamRS232.ClearReadBuffer();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void Components3.ICommunicationStreamRS232.FlushWriteBuffer();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStreamRS232.WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern uint Components3.ICommunicationStreamRS232.ReadNow(out byte pv, [In] uint cb);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void Components3.ICommunicationStreamRS232.SetBreak([In] bool bBreak);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStreamRS232.SetCommOptions([In] Parity Parity, [In] ushort dataBits, [In] ushort stopBits);
        /// <summary>
        /// The ICommunicationStream members also include the BytesInReadBuffer and
        /// BytesInWriteBuffer getters, which have no public counterpart in this class.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStream.ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStream.WriteBuffer([In] ref byte buf, [In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object Components3.ICommunicationStream.ReadByteArray([In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStream.WriteByteArray([In, MarshalAs(UnmanagedType.Struct)] object byteArray);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int Components3.ICommunicationStream.ReadByte();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStream.WriteByte([In] byte val);
        /// <summary>
        /// These read-only counts are reachable only through a reference typed as
        /// ICommunicationStream, since they are implemented explicitly.
        /// </summary>
        extern uint Components3.ICommunicationStream.BytesInReadBuffer { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        extern uint Components3.ICommunicationStream.BytesInWriteBuffer { [MethodImpl(MethodImplOptions.InternalCall)] get; }
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void Components3.ICommunicationStream.ClearReadBuffer();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern void Components3.ICommunicationStream.FlushWriteBuffer();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.ICommunicationStream.WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern uint Components3.ICommunicationStream.ReadNow(out byte pv, [In] uint cb);
        /// <summary>
        /// The IBaseStream block repeats the six read/write members once more for that interface's
        /// slots; the same buffer-length rules as the public ReadBuffer and WriteBuffer apply.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.IBaseStream.ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.IBaseStream.WriteBuffer([In] ref byte buf, [In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        extern object Components3.IBaseStream.ReadByteArray([In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.IBaseStream.WriteByteArray([In, MarshalAs(UnmanagedType.Struct)] object byteArray);
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern int Components3.IBaseStream.ReadByte();
        [MethodImpl(MethodImplOptions.InternalCall)]
        extern bool Components3.IBaseStream.WriteByte([In] byte val);
    }
}
