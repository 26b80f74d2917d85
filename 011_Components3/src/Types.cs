/*
 * Declares the COM interop types through which managed code drives native objects: three creatable
 * coclasses (a keyed collection, a configuration object and a Ycp master), the interfaces that
 * master hands back, a line graph control surface, member-less interfaces and enums used as
 * signature types, and byte codes for data types. No member here has a managed body. The runtime
 * marshals each argument (string as BSTR, object as VARIANT, interface as a pointer), calls the
 * native object, and converts the result back. Objects such as packets, system info and errors
 * have no coclass, so callers get them from master members such as WaitForPacket, ReadSystemInfo
 * and LastError rather than with new.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    // Interop declarations the other files name but that the type library import lacked here.
    // Members are those the callers use. A Guid that no caller or coclass gives is a new one; a
    // DispId that nowhere stands is left out.

    [Guid("8A546BA2-422E-48DC-8D43-6346B926BF59"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ICollection
    {
        /// <summary>
        /// DispId 0 makes this indexer the object's default member, so late-bound callers reach it
        /// without naming it. Key and value both cross as VARIANTs, so the managed type of the key
        /// decides the VARIANT type sent: a string key goes as VT_BSTR, an int key as VT_I4.
        /// </summary>
        [DispId(0)]
        object this[[In, MarshalAs(UnmanagedType.Struct)] object key]
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// Key and fallback both cross as VARIANTs, and the returned object is whatever VARIANT the
        /// native side produces. Callers must cast it to the type they expect.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetItemValue([In, MarshalAs(UnmanagedType.Struct)] object key, [In, MarshalAs(UnmanagedType.Struct)] object defaultValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Reset();
        /// <summary>
        /// The path crosses as a BSTR. The bool comes back as a VARIANT_BOOL. A failing HRESULT is
        /// not returned in that bool; because no member here uses PreserveSig, the runtime throws
        /// it as a COMException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool ReadFromFile([In, MarshalAs(UnmanagedType.BStr)] string szPath);
    }

    /// <summary>
    /// Shares ICollection's Guid and adds no members. Its CoClass attribute lets C# write new
    /// Collection(). The runtime turns that into creating the CollectionClass object and returns
    /// this interface on it.
    /// </summary>
    [ComImport, Guid("8A546BA2-422E-48DC-8D43-6346B926BF59"), CoClass(typeof(CollectionClass))]
    public interface Collection : ICollection
    {
    }

    /// <summary>
    /// This Guid is the class identifier used to create the native object. ClassInterfaceType.None
    /// means the class exposes only the interfaces it lists, and FCanCreate marks it creatable.
    /// </summary>
    [Guid("BA18B58A-9DD2-4E52-AA8F-706FE22623C4"), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class CollectionClass : ICollection, Collection
    {
        /// <summary>
        /// Each extern member implements the same-named ICollection member. The runtime supplies
        /// its body by forwarding to the native object, so a call through the class and a call
        /// through the interface reach the same native method.
        /// </summary>
        [DispId(0)]
        public virtual extern object this[[In, MarshalAs(UnmanagedType.Struct)] object key]
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        public virtual extern int Count
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetItemValue([In, MarshalAs(UnmanagedType.Struct)] object key, [In, MarshalAs(UnmanagedType.Struct)] object defaultValue);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Reset();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool ReadFromFile([In, MarshalAs(UnmanagedType.BStr)] string szPath);
    }

    [Guid("FDFE34EA-7D6A-49F8-A57E-2354D47A21E0"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IComponents3Configuration
    {
        /// <summary>
        /// The setter sends a COM boolean, so true crosses as -1 and false as 0. Any non-zero value
        /// read back becomes true in managed code.
        /// </summary>
        bool EnableMp
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// This follows the same pattern as Collection. It shares the interface Guid, adds nothing, and
    /// lets new Components3Configuration() create the class below.
    /// </summary>
    [ComImport, Guid("FDFE34EA-7D6A-49F8-A57E-2354D47A21E0"), CoClass(typeof(Components3ConfigurationClass))]
    public interface Components3Configuration : IComponents3Configuration
    {
    }

    /// <summary>
    /// Creatable class for the configuration object. Its members forward to native code, so a
    /// property set here changes state held by the native object, not by any managed field.
    /// </summary>
    [Guid("4ED831D2-810D-42D6-9A49-5FD552334058"), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class Components3ConfigurationClass : IComponents3Configuration, Components3Configuration
    {
        public virtual extern bool EnableMp
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
    }

    /// <summary>
    /// For early-bound calls through the dual interface, the order of members here is the native
    /// vtable layout. Inserting, removing or reordering a member shifts every later slot and sends
    /// calls to a different native method.
    /// </summary>
    [Guid("75E84511-0996-416C-AA99-BDE007F4C05B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYcpMaster
    {
        /// <summary>
        /// The stream crosses as an interface pointer. A managed implementation reaches native code
        /// through a COM-callable wrapper; an object that already came from COM hands over its own
        /// pointer.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Init([In, MarshalAs(UnmanagedType.Interface)] ICommunicationStream pStream);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool AutoConnect();
        /// <summary>
        /// The timeout is a uint, so negative values cannot be passed. An int variable needs a
        /// cast, for example (uint)500.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool AutoConnectQuick([In] uint timeoutMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool ChangeBaud([In] uint baud);
        /// <summary>
        /// Returns nothing, so a failure shows only as a failing HRESULT, which surfaces as a
        /// COMException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void EnableSplitter([In] uint baud);
        /// <summary>
        /// ReadSystemInfo is a method and SystemInfo is a getter. They are separate native calls,
        /// and each returns a YcpSystemInfo interface. That interface has no coclass and cannot be
        /// made with new.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YcpSystemInfo ReadSystemInfo();
        YcpSystemInfo SystemInfo
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Returns an Error interface whose IsError, Code and Message are read-only getters.
        /// Reading it raises no exception by itself.
        /// </summary>
        Error LastError
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void ClearReadBuffer();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void FlushWriteBuffer();
        /// <summary>
        /// seqNum is in/out. The caller's byte is sent, and after the call the same variable holds
        /// the value the native side wrote back, so passing one variable across calls carries that
        /// value forward. nParam2 is optional: calling SendCommand(cmd, 5, ref seq) sends nParam2
        /// as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool SendCommand([In, MarshalAs(UnmanagedType.BStr)] string szCommand, [In] uint nParam, [In, Out] ref byte seqNum, [In, Optional, DefaultParameterValue(0u)] uint nParam2);
        /// <summary>
        /// All four strings are required. A null string crosses as a null BSTR rather than an empty
        /// one.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool SendStringCommand([In, MarshalAs(UnmanagedType.BStr)] string szCommand, [In, MarshalAs(UnmanagedType.BStr)] string szParam1, [In, MarshalAs(UnmanagedType.BStr)] string szParam2, [In, MarshalAs(UnmanagedType.BStr)] string szParam3);
        /// <summary>
        /// cmdNum is a byte, so command numbers range from 0 to 255, and an int argument must be
        /// narrowed with a cast. The result is a YcpPacket interface, which exposes only PacketData
        /// and SubType.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YcpPacket WaitForPacket([In] byte cmdNum, [In] uint timeoutMs);
        /// <summary>
        /// Same parameters and result type as WaitForPacket, but it occupies its own slot and
        /// reaches a separate native method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YcpPacket WaitForResultPacket([In] byte cmdNum, [In] uint timeoutMs);
        /// <summary>
        /// typeDef crosses as a VARIANT, so its managed type decides what native code receives. The
        /// result comes back as a PeldetroFixedValue interface, not as a converted managed value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        PeldetroFixedValue GetVarValue([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.Struct)] object typeDef, [In] uint timeoutMs);
        /// <summary>
        /// The returned VARIANT becomes a boxed managed value chosen by its variant type: VT_I4
        /// arrives as int, VT_BSTR as string, VT_R8 as double. Callers cast accordingly.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetSimpleVarValue([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] uint timeoutMs);
        /// <summary>
        /// The timeout is optional and becomes 0 when omitted, so SetVarValue(name, value) sends
        /// timeoutMs = 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool SetVarValue([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.Interface)] PeldetroFixedValue pValue, [In, Optional, DefaultParameterValue(0u)] uint timeoutMs);
        /// <summary>
        /// The value is packed into a VARIANT by its managed type. A byte goes as VT_UI1, an int as
        /// VT_I4 and a double as VT_R8, and native code sees that variant type.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool SetSimpleVarValue([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.Struct)] object value, [In] uint timeoutMs);
    }

    /// <summary>
    /// Carries the CoClass link, so new YcpMaster() creates the YcpMasterClass native object and
    /// returns this interface on it.
    /// </summary>
    [ComImport, Guid("75E84511-0996-416C-AA99-BDE007F4C05B"), CoClass(typeof(YcpMasterClass))]
    public interface YcpMaster : IYcpMaster
    {
    }

    /// <summary>
    /// Creatable master class. Every member is an extern forwarder, so no state lives in managed
    /// code and each call is a native round trip.
    /// </summary>
    [Guid("4D3386E3-3741-4D1D-889D-9BCA00153819"), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None)]
    public class YcpMasterClass : IYcpMaster, YcpMaster
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void Init([In, MarshalAs(UnmanagedType.Interface)] ICommunicationStream pStream);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool AutoConnect();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool AutoConnectQuick([In] uint timeoutMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool ChangeBaud([In] uint baud);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void EnableSplitter([In] uint baud);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YcpSystemInfo ReadSystemInfo();
        public virtual extern YcpSystemInfo SystemInfo
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        public virtual extern Error LastError
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void ClearReadBuffer();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern void FlushWriteBuffer();
        /// <summary>
        /// The optional default is repeated here, so calls made directly on YcpMasterClass may also
        /// omit nParam2 and send 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool SendCommand([In, MarshalAs(UnmanagedType.BStr)] string szCommand, [In] uint nParam, [In, Out] ref byte seqNum, [In, Optional, DefaultParameterValue(0u)] uint nParam2);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool SendStringCommand([In, MarshalAs(UnmanagedType.BStr)] string szCommand, [In, MarshalAs(UnmanagedType.BStr)] string szParam1, [In, MarshalAs(UnmanagedType.BStr)] string szParam2, [In, MarshalAs(UnmanagedType.BStr)] string szParam3);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YcpPacket WaitForPacket([In] byte cmdNum, [In] uint timeoutMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YcpPacket WaitForResultPacket([In] byte cmdNum, [In] uint timeoutMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern PeldetroFixedValue GetVarValue([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.Struct)] object typeDef, [In] uint timeoutMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object GetSimpleVarValue([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] uint timeoutMs);
        /// <summary>
        /// As on the interface, the timeout defaults to 0 when omitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool SetVarValue([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.Interface)] PeldetroFixedValue pValue, [In, Optional, DefaultParameterValue(0u)] uint timeoutMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        public virtual extern bool SetSimpleVarValue([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.Struct)] object value, [In] uint timeoutMs);
    }

    /// <summary>
    /// Read-only view of a received packet. Neither getter has a setter, so managed code cannot
    /// change a packet through this interface.
    /// </summary>
    [Guid("6FDF6F97-F61B-4183-AD18-D81B5FB48E53"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYcpPacket
    {
        /// <summary>
        /// Payload comes back as a BinaryBuffer interface pointer, not as a managed byte array.
        /// </summary>
        BinaryBuffer PacketData
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        byte SubType
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }

    /// <summary>
    /// Has no CoClass, so new YcpPacket() does not compile. Instances come from the master's wait
    /// methods.
    /// </summary>
    [ComImport, Guid("6FDF6F97-F61B-4183-AD18-D81B5FB48E53")]
    public interface YcpPacket : IYcpPacket
    {
    }

    [Guid("686EC9E3-8325-47FC-8604-501194F1F3C1"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYcpSystemInfo
    {
        string SerialNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        string InstrumentType
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        string InstrumentSubType
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// A ushort, so the value ranges from 0 to 65535.
        /// </summary>
        ushort InstrumentVersion
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// The enum crosses as its underlying int, so eYcpServiceCode.FileSystem is sent as 0.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool CheckService([In] eYcpServiceCode serviceCode);
        /// <summary>
        /// A signed int, so negative values can come back.
        /// </summary>
        int TimeDifferenceUs
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }

    [ComImport, Guid("686EC9E3-8325-47FC-8604-501194F1F3C1")]
    public interface YcpSystemInfo : IYcpSystemInfo
    {
    }

    /// <summary>
    /// Read-only error record. All three members are getters.
    /// </summary>
    [Guid("CF3DF642-1A89-4D97-9760-6A22EB1B4A99"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IError
    {
        bool IsError
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// Held as a uint, so codes with the top bit set read as large positive numbers: 0x80000000
        /// is 2147483648, not a negative int.
        /// </summary>
        uint Code
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        string Message
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Shares IError's Guid and adds nothing. Without a CoClass, it is obtained only from members
    /// such as LastError or by a cast.
    /// </summary>
    [ComImport, Guid("CF3DF642-1A89-4D97-9760-6A22EB1B4A99")]
    public interface Error : IError
    {
    }

    [Guid("70E0FC42-36C7-4A54-BE8A-C151A2B0F265"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYfsFileInfo
    {
        string Name
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// A uint caps the value at 4,294,967,295.
        /// </summary>
        uint Size
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// The runtime converts the COM DATE it receives into a DateTime.
        /// </summary>
        DateTime Time
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }

    [ComImport, Guid("70E0FC42-36C7-4A54-BE8A-C151A2B0F265")]
    public interface YfsFileInfo : IYfsFileInfo
    {
    }

    [Guid("199D48FC-27B9-4F13-8B0A-AF9B0165555B"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYdfBurstTable
    {
        /// <summary>
        /// SpecialName marks this as the getter of an indexed property that C# cannot declare by
        /// name. Callers write get_Bursts(index), and the index crosses as a VARIANT.
        /// </summary>
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YdfTable get_Bursts([In, MarshalAs(UnmanagedType.Struct)] object index);
    }

    [ComImport, Guid("199D48FC-27B9-4F13-8B0A-AF9B0165555B")]
    public interface YdfBurstTable : IYdfBurstTable
    {
    }

    /// <summary>
    /// Late-bound callers find each property by the DispId given here, so every number must match
    /// the native type. The numbers are not contiguous (25 is followed by 32, then 51), so a new
    /// member's number cannot be guessed as the next integer.
    /// </summary>
    [Guid("4C477381-94BC-48D3-8E4A-1B624D4CF911"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ILineGraph
    {
        /// <summary>
        /// OLE_COLOR packs red in the low byte, then green, then blue. For example, 0x0000FF is
        /// pure red and 0xFF0000 is pure blue.
        /// </summary>
        [DispId(1)]
        uint GridColor
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: ComAliasName("stdole.OLE_COLOR")]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, ComAliasName("stdole.OLE_COLOR")]
            set;
        }
        /// <summary>
        /// Uses eLineStyle, the same enum AddLine takes for a line's style.
        /// </summary>
        [DispId(2)]
        eLineStyle GridStyle
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(3)]
        bool GridLines
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        /// <summary>
        /// Read-only. The grid object is reached only through this getter and is changed through
        /// its own members.
        /// </summary>
        [DispId(4)]
        GraphicsGrid Grid
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Same OLE_COLOR layout as GridColor.
        /// </summary>
        [DispId(5)]
        uint BackColor
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: ComAliasName("stdole.OLE_COLOR")]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, ComAliasName("stdole.OLE_COLOR")]
            set;
        }
        [DispId(6)]
        uint TextColor
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: ComAliasName("stdole.OLE_COLOR")]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, ComAliasName("stdole.OLE_COLOR")]
            set;
        }
        [DispId(7)]
        string Title
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(8)]
        uint TickColor
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: ComAliasName("stdole.OLE_COLOR")]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, ComAliasName("stdole.OLE_COLOR")]
            set;
        }
        /// <summary>
        /// Unlike the color properties, this uint carries no OLE_COLOR alias, so it is a plain
        /// number.
        /// </summary>
        [DispId(9)]
        uint TickLength
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        /// <summary>
        /// GridStepX and GridStepY are separate doubles, so the horizontal and vertical grid steps
        /// are set independently.
        /// </summary>
        [DispId(10)]
        double GridStepX
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(11)]
        double GridStepY
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(12)]
        bool ShowTitle
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(13)]
        bool ShowXAxis
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(14)]
        bool ShowYAxis
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(15)]
        bool ShowRightYAxis
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(16)]
        bool ShowBorder
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(17)]
        bool ShowScrollBar
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(18)]
        uint XAxisSize
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(19)]
        uint YAxisSize
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        /// <summary>
        /// The font crosses as a stdole IFontDisp interface pointer, so callers pass a COM font
        /// object rather than a managed Font.
        /// </summary>
        [DispId(20)]
        stdole.IFontDisp Font
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In, MarshalAs(UnmanagedType.Interface)]
            set;
        }
        /// <summary>
        /// Read-only and held as a uint. Converting through long, as in new IntPtr((long)hwnd),
        /// keeps values above int.MaxValue positive.
        /// </summary>
        [DispId(21)]
        uint hwnd
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// XAxis, YAxis and RightYAxis each return a separate Axis interface, and there are no
        /// setters for them.
        /// </summary>
        [DispId(22)]
        Axis XAxis
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(23)]
        Axis YAxis
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(24)]
        Axis RightYAxis
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(25)]
        GraphicsContainer GraphicsContainer
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// LineLayer and RightLineLayer are distinct getters with their own DispIds, 32 and 33.
        /// </summary>
        [DispId(32)]
        LineLayer LineLayer
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [DispId(33)]
        LineLayer RightLineLayer
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Unlike most collection counts, this one has a setter, so native code receives a new
        /// count directly.
        /// </summary>
        [DispId(34)]
        uint LineCount
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        [DispId(51)]
        string RenderTimeText
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        /// <summary>
        /// Takes no arguments and returns nothing. Errors surface only as COMException.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Redraw();
        /// <summary>
        /// The four limits are positional, in the order xMin, xMax, yMin, yMax. Swapping a pair,
        /// such as yMin with xMax, is not detected at compile time because all four are doubles.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetLimits([In] double xMin, [In] double xMax, [In] double yMin, [In] double yMax);
        /// <summary>
        /// Each out double is written by native code. C# callers must supply four variables in the
        /// same order as SetLimits.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetLimits(out double xMin, out double xMax, out double yMin, out double yMax);
        /// <summary>
        /// Same argument order as SetLimits, but it reaches a separate native method.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void SetExtents([In] double xMin, [In] double xMax, [In] double yMin, [In] double yMax);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void GetExtents(out double xMin, out double xMax, out double yMin, out double yMax);
        /// <summary>
        /// regenerate crosses as a COM boolean.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void Render([In] bool regenerate);
        /// <summary>
        /// Indexed-property getter called as get_Lines(index). The index is a VARIANT, so an int
        /// and a string index reach native code as different variant types.
        /// </summary>
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Line get_Lines([In, MarshalAs(UnmanagedType.Struct)] object index);
        /// <summary>
        /// Setter paired with get_Lines. It takes the same VARIANT index plus the Line interface to
        /// store.
        /// </summary>
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void set_Lines([In, MarshalAs(UnmanagedType.Struct)] object index, [In, MarshalAs(UnmanagedType.Interface)] Line pVal);
        /// <summary>
        /// Color uses the OLE_COLOR layout. The new line comes back as a Line interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Line AddLine([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, ComAliasName("stdole.OLE_COLOR")] uint cColor, [In] eLineStyle nLineStyle);
        /// <summary>
        /// The index is a VARIANT, matching get_Lines, so the same kind of value picks the line to
        /// remove.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoveLine([In, MarshalAs(UnmanagedType.Struct)] object vIndex);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void RemoveAllLines();
    }

    /// <summary>
    /// Shares its Guid with nothing here and adds no members. It lets PacketData return a typed
    /// interface.
    /// </summary>
    [ComImport, Guid("69DA2F26-54D3-4DDD-BDBD-6A0004DC4469")]
    public interface BinaryBuffer : IBinaryBuffer
    {
    }

    // Named by member signatures only; no caller uses a member of theirs.
    [ComImport, Guid("47403183-9BE0-4A1E-ABC3-5094DC2EF8B1"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ColorMap
    {
    }

    [ComImport, Guid("568F1C7A-6DD9-4E4A-A71F-4BEFA1752179"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ConnectionInfo
    {
    }

    [ComImport, Guid("F934AAE8-CF0B-4134-B3DE-44FD8AE1693A"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ConnectionScanData
    {
    }

    [ComImport, Guid("20FA2001-FFA1-457C-84A0-3EF88D327111"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface DiagMemberInfo
    {
    }

    [ComImport, Guid("4F2E47F6-4F79-4FA9-BF60-8813FEB8F769"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface MiniPingClient
    {
    }

    [ComImport, Guid("E7A6021D-DD7F-4CAE-B9D7-DFA59D4DFAF8"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ScriptContext
    {
    }

    [ComImport, Guid("54132ED5-36AC-47CD-99AB-AB5AE5843C83"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface SonScriptFile
    {
    }

    [ComImport, Guid("535D1FA7-C3DF-4A82-BCDA-62A410E51280"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface YssStreamTimings
    {
    }

    [ComImport, Guid("128991D3-AD62-45CB-A083-23FA57DD23A7"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface Line
    {
    }

    [ComImport, Guid("2F93BB04-F169-4528-9E07-8B2A6D79CC38"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface LineLayer
    {
    }

    [ComImport, Guid("5DF633FB-C811-4175-B32F-964318D601BC"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface GraphicsGrid
    {
    }

    /// <summary>
    /// Has no named members, so only default(eMouseEvent), which is 0, exists without a cast. Any
    /// other value must be cast from an int.
    /// </summary>
    public enum eMouseEvent
    {
    }

    /// <summary>
    /// Also member-less, so values exist only as 0 or through casts.
    /// </summary>
    public enum ePointStyle
    {
    }

    /// <summary>
    /// Values are implicit: YdfSessionFormatMatch is 0 and C3Failed is 1. Reordering or inserting
    /// members changes the numbers exchanged with native code.
    /// </summary>
    public enum eYdfSessionState
    {
        YdfSessionFormatMatch,
        C3Failed
    }

    /// <summary>
    /// FileSystem is implicitly 0, which is the value CheckService receives for it.
    /// </summary>
    public enum eYcpServiceCode
    {
        FileSystem
    }

    // ScriptDataType, eYdfFieldFormat and FastArrayType values go to parameters named
    // peldetroType, so they take the codes of CALDAREX.Peldetro.PeldetroDataType.
    public abstract class ScriptDataType
    {
        /// <summary>
        /// These are consts in an abstract class rather than an enum, so they are usable as byte
        /// without a cast and the class cannot be instantiated. Const values are copied into
        /// calling code at compile time, so changing one requires rebuilding its callers.
        /// </summary>
        public const byte String = 1;
        public const byte Uint8 = 4;
        public const byte Uint32 = 8;
        public const byte Single = 11;
        public const byte Date = 13;
    }

    /// <summary>
    /// Shares its code space with ScriptDataType and FastArrayType. For example, YDF_UINT8 and
    /// ScriptDataType.Uint8 are both 4.
    /// </summary>
    public abstract class eYdfFieldFormat
    {
        public const byte YDF_CHAR = 3;
        public const byte YDF_UINT8 = 4;
        /// <summary>
        /// Equals FastArrayType.FAT_DOUBLE, both 12.
        /// </summary>
        public const byte YDF_REAL64 = 12;
    }

    /// <summary>
    /// A byte-based enum, so a cast yields the code directly: (byte)FastArrayType.FAT_FLOAT is 11,
    /// the same value as ScriptDataType.Single.
    /// </summary>
    public enum FastArrayType : byte
    {
        FAT_BYTE = 4,
        FAT_INT = 7,
        FAT_LONGINT = 9,
        FAT_FLOAT = 11,
        FAT_DOUBLE = 12,
        /// <summary>
        /// Equals ScriptDataType.Date, both 13.
        /// </summary>
        FAT_TIME = 13
    }
}
