/*
 * Binds managed classes to registered COM classes, so that `new` on any of them creates the COM
 * object named by its GUID and every extern member call is passed by the runtime to that object.
 * No member has a managed body. Conversion of arguments and results follows only the MarshalAs, In
 * and out annotations: strings cross as BSTRs, object arguments as interface or IDispatch
 * pointers, and VARIANT indexes as boxed values. Getter and setter pairs share one DispId, so each
 * pair forms a single dispatch property. Members implemented explicitly for ISerialModem and
 * IGraphicsElement can be reached only through a reference of that interface type. The managed
 * side holds no state and checks no call order; a Parity enumeration and the RectD struct sit
 * alongside the classes.
 */
namespace Components3
{
    using System.Security;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// Creating an instance asks COM for the class whose CLSID is the GUID above; if that class is
    /// not registered, the constructor throws a COMException instead of returning an object.
    /// FCanCreate marks the class as creatable from its type library. ClassInterfaceType.None means
    /// the runtime exposes no class interface of its own, so the members line up with those of the
    /// interfaces listed. Both accessors are indexed read-only properties: each takes a uint index
    /// and returns a float, and no setter is declared for either. No index is checked against a
    /// count on the managed side.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("8878A56B-65D6-4BFF-B8F5-D1EC6333AA58")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class MiniPingSysInfoClass : IMiniPingSysInfo, MiniPingSysInfo
    {
        
        /// <summary>
        /// getter_for_BeamElevation_1
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        public virtual extern float get_BeamElevation([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// getter_for_BeamAzimuth_0
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern float get_BeamAzimuth([System.Runtime.InteropServices.InAttribute()] uint index);
    }
    
    /// <summary>
    /// Exposes three dispatch members numbered 1 to 3. StartFile takes a path marshalled as a BSTR
    /// plus a MiniPingClient and a YssSensorInfo, each passed as a raw interface pointer. WritePing
    /// takes a MiniPingClient, and CloseFile takes nothing. Each returns a bool produced by the COM
    /// object, separate from the call's HRESULT, which the runtime turns into an exception when it
    /// reports failure. A null string is marshalled as a null BSTR and a null object as a null
    /// interface pointer; how the object treats either is decided by the object.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("CD91A00F-AFDD-4C58-BFD5-EB22F1EEEE1D")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class MiniPingWriterClass : IMiniPingWriter, MiniPingWriter
    {
        
        /// <summary>
        /// StartFile
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern bool StartFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sPath, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] MiniPingClient pMiniPing, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] YssSensorInfo pSensorInfo);
        
        /// <summary>
        /// CloseFile
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern bool CloseFile();
        
        /// <summary>
        /// WritePing
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern bool WritePing([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] MiniPingClient pMiniPing);
    }
    
    /// <summary>
    /// ComSourceInterfaces names IMouseInputManagerEvents as the outgoing event interface. The
    /// string is a list in which each name ends with a null character and the whole list ends with
    /// one more, so a second source interface would go before the final terminator. Implementing
    /// IMouseInputManagerEvents_Event is what lets managed handlers attach to the object's events.
    /// StartDrag and StartDragFromPoint both take an eDragType and a command string sent as a BSTR,
    /// and the second also passes a start point as two doubles. CancelDrag takes no arguments, and
    /// all three return nothing.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("F4C14175-71C2-4E6F-B3B7-83166D34D22B")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ComSourceInterfacesAttribute("Components3.IMouseInputManagerEvents\0\0")]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class MouseInputManagerClass : IMouseInputManager, MouseInputManager, IMouseInputManagerEvents_Event
    {
        
        /// <summary>
        /// StartDrag
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern void StartDrag([System.Runtime.InteropServices.InAttribute()] eDragType dragType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sCommand);
        
        /// <summary>
        /// StartDragFromPoint
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern void StartDragFromPoint([System.Runtime.InteropServices.InAttribute()] double startX, [System.Runtime.InteropServices.InAttribute()] double startY, [System.Runtime.InteropServices.InAttribute()] eDragType dragType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sCommand);
        
        /// <summary>
        /// CancelDrag
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        public virtual extern void CancelDrag();
        /// <summary>
        /// The event is extern, so subscribing with += or -= runs add and remove accessors that
        /// have no managed body; the runtime links the handler to the COM object's event source.
        /// The delegate type IMouseInputManagerEvents_OnDragCommandEventHandler fixes the handler's
        /// parameters, so a handler with another shape fails to compile rather than failing at run
        /// time.
        /// </summary>
        public virtual extern event IMouseInputManagerEvents_OnDragCommandEventHandler OnDragCommand;
        /// <summary>
        /// Works the same way as OnDragCommand, with the handler shape set by
        /// IMouseInputManagerEvents_OnDragRightClickEventHandler. The two events are separate
        /// members, so subscribing to one attaches nothing to the other, and each needs its own -=
        /// to detach.
        /// </summary>
        public virtual extern event IMouseInputManagerEvents_OnDragRightClickEventHandler OnDragRightClick;
    }
    
    /// <summary>
    /// ObjectCollectionC3 Class
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("3C309547-5F88-41FA-B60F-38773B161A7F")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ObjectCollectionC3Class : IObjectCollectionC3, ObjectCollectionC3
    {
        
        /// <summary>
        /// getter_for_Name_1
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string get_Name([System.Runtime.InteropServices.InAttribute()] uint nIndex);
        
        /// <summary>
        /// getter_for_At_1
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        public virtual extern object get_At([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vIndex);
        
        /// <summary>
        /// setter_for_At_0
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        public virtual extern void set_At([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vIndex, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pVal);
        
        /// <summary>
        /// Add
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern bool Add([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)] object pObject);
        
        /// <summary>
        /// CreateObject
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IDispatch)]
        public virtual extern object CreateObject([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sProgId);
        
        /// <summary>
        /// Reset
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        public virtual extern void Reset();
        
        /// <summary>
        /// Delete
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        public virtual extern void Delete([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object vIndex);
        
        /// <summary>
        /// SaveToFile
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        public virtual extern bool SaveToFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sFilePath);
        
        /// <summary>
        /// ReadFromFile
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        public virtual extern bool ReadFromFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szFilePath);
    }
    
    /// <summary>
    /// StartNew and Open both return a bool and take an IStatusHandler as a raw interface pointer.
    /// StartNew also takes a connection name as a BSTR and a YcpMaster, while Open takes a path.
    /// CheckForNewRecords reports through two out bools, so the caller reads both after the call,
    /// for example recordsAdded true with lastRecordChanged false. SetupStorage takes maxUsedSpace
    /// as a 64-bit ulong, so 5000000000 fits without truncation, and takes both counts as uints.
    /// The PacketTypeFilter getter and setter share DispId 51, forming one indexed bool property.
    /// ApplyFilter takes its own IStatusHandler.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("956AC812-AB7C-4166-AEFA-36E08532F60F")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class PacketLogClass : IPacketLog, PacketLog
    {
        
        /// <summary>
        /// StartNew
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        public virtual extern bool StartNew([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sConnectionName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] YcpMaster pycp, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        
        /// <summary>
        /// Open
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        public virtual extern bool Open([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sPath, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        
        /// <summary>
        /// Close
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        public virtual extern void Close();
        
        /// <summary>
        /// CheckForNewRecords
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        public virtual extern void CheckForNewRecords(out bool recordsAdded, out bool lastRecordChanged);
        
        /// <summary>
        /// SetupStorage
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(41)]
        public virtual extern void SetupStorage([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string appName, [System.Runtime.InteropServices.InAttribute()] ulong maxUsedSpace, [System.Runtime.InteropServices.InAttribute()] uint maxFileCount, [System.Runtime.InteropServices.InAttribute()] uint minKeepFiles);
        
        /// <summary>
        /// getter_for_PacketTypeFilter_4
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        public virtual extern bool get_PacketTypeFilter([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// setter_for_PacketTypeFilter_0
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(51)]
        public virtual extern void set_PacketTypeFilter([System.Runtime.InteropServices.InAttribute()] uint index, [System.Runtime.InteropServices.InAttribute()] bool pVal);
        
        /// <summary>
        /// ResetFilter
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(53)]
        public virtual extern void ResetFilter();
        
        /// <summary>
        /// ApplyFilter
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(54)]
        public virtual extern void ApplyFilter([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IStatusHandler pStatusHandler);
    }
    
    /// <summary>
    /// GetFullText returns nothing directly. Both strings arrive through out BSTR parameters, which
    /// the runtime converts to managed strings and then releases, so one call yields both titleLine
    /// and text and leaves the caller holding no native memory. A null BSTR coming back arrives as
    /// a null string, so either out value can be null after a call that did not throw.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("7DA25828-9F4C-4E7A-BD80-1B0356F8A0C4")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class PacketLogRecordClass : IPacketLogRecord, PacketLogRecord
    {
        
        /// <summary>
        /// GetFullText
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        public virtual extern void GetFullText([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string titleLine, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string text);
    }
    
    /// <summary>
    /// Init is declared twice. The public Init carries DispId 101 and is the one bound by a call
    /// through a ParaniBtModemDriverClass reference. The explicit ISerialModem.Init takes the same
    /// YcpMaster but has no DispId, and it is bound only through an ISerialModem reference. Which
    /// one runs therefore depends on the static type at the call site. GetLinkInfo takes a uint
    /// index and returns three strings through out BSTRs. The remaining members each return a bool:
    /// ConnectToModem takes a flag, ConnectLink an address string, ConfigModemForPc a uint baud
    /// figure, and the rest take nothing.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("EF2E2D62-7CC3-474F-B5A1-3A305EA4F009")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class ParaniBtModemDriverClass : IParaniBtModemDriver, ParaniBtModemDriver, ISerialModem
    {
        
        /// <summary>
        /// Init
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(101)]
        public virtual extern void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] YcpMaster pycp);
        
        /// <summary>
        /// GetLinkInfo
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void GetLinkInfo([System.Runtime.InteropServices.InAttribute()] uint index, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pBtAddress, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pType, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pSerNum);
        
        /// <summary>
        /// ConnectToModem
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern bool ConnectToModem([System.Runtime.InteropServices.InAttribute()] bool bDisconnectLink);
        
        /// <summary>
        /// StartSystemEnum
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        public virtual extern bool StartSystemEnum();
        
        /// <summary>
        /// TickSystemEnum
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        public virtual extern bool TickSystemEnum();
        
        /// <summary>
        /// AbortSystemEnum
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        public virtual extern bool AbortSystemEnum();
        
        /// <summary>
        /// ConnectLink
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        public virtual extern bool ConnectLink([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string BtAddress);
        
        /// <summary>
        /// DisconnectLink
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        public virtual extern bool DisconnectLink();
        
        /// <summary>
        /// ConfigModemForPc
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(18)]
        public virtual extern bool ConfigModemForPc([System.Runtime.InteropServices.InAttribute()] uint nDesiredBaud);
        
        /// <summary>
        /// Reconnect
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(19)]
        public virtual extern bool Reconnect();
        
        /// <summary>
        /// Init
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        extern void ISerialModem.Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] YcpMaster pycp);
    }
    
    /// <summary>
    /// The values are pinned explicitly from 0 to 4, and those integers are what crosses into COM.
    /// Renumbering or reordering the members would therefore change the meaning of every value
    /// already stored or passed. The underlying type is int, and C# allows casting any int to the
    /// enum, so (Parity)7 converts without error and nothing here rejects it. The GUID gives the
    /// enumeration its identity in the type library.
    /// </summary>
    [System.Runtime.InteropServices.GuidAttribute("F54874AA-5CB1-4106-83D2-CFB25BD2B6D6")]
    public enum Parity
    {
        
        /// <summary>
        /// Parity_None
        /// </summary>
        Parity_None = 0,
        
        /// <summary>
        /// Parity_Odd
        /// </summary>
        Parity_Odd = 1,
        
        /// <summary>
        /// Parity_Even
        /// </summary>
        Parity_Even = 2,
        
        /// <summary>
        /// Parity_Mark
        /// </summary>
        Parity_Mark = 3,
        
        /// <summary>
        /// Parity_Space
        /// </summary>
        Parity_Space = 4,
    }
    
    /// <summary>
    /// Init takes two buffer sizes as uints and a writeOver flag, and returns a bool. Neither size
    /// is checked on the managed side, so zero or 4294967295 reaches the object as given. Close and
    /// Reset take nothing and return nothing. The DispIds are 1, 4 and 5. Late-bound callers find
    /// members by these numbers, so changing one would break calls that rely on it even though
    /// early-bound managed code still compiles.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("7D700FFC-BED3-4570-B2F2-B16A8EB309E0")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class PipeClass : IPipe, Pipe
    {
        
        /// <summary>
        /// Init
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        public virtual extern bool Init([System.Runtime.InteropServices.InAttribute()] uint bufferSize12, [System.Runtime.InteropServices.InAttribute()] uint bufferSize21, [System.Runtime.InteropServices.InAttribute()] bool writeOver);
        
        /// <summary>
        /// Close
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        public virtual extern void Close();
        
        /// <summary>
        /// Reset
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void Reset();
    }
    
    /// <summary>
    /// Sleep takes its duration as a uint, so it cannot receive a negative value; an unchecked cast
    /// of -1 becomes 4294967295. WaitExactTime instead takes its time as a double. ConsolePrint
    /// sends its text as a BSTR. ConsoleGetch, ConsoleGetche and ConsoleGets each return a
    /// BSTR-marshalled string rather than a char, so even a one-character result arrives as a
    /// string the caller indexes, such as result[0]. ConsoleKbhit returns a bool.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("F586F3E2-4D39-4640-91CF-179D32BA732E")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class PlatformClass : IPlatform, Platform
    {
        
        /// <summary>
        /// Sleep
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern void Sleep([System.Runtime.InteropServices.InAttribute()] uint ms);
        
        /// <summary>
        /// WaitExactTime
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern void WaitExactTime([System.Runtime.InteropServices.InAttribute()] double wakeTime);
        
        /// <summary>
        /// ConsolePrint
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        public virtual extern void ConsolePrint([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string text);
        
        /// <summary>
        /// ConsoleGetch
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ConsoleGetch();
        
        /// <summary>
        /// ConsoleGetche
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ConsoleGetche();
        
        /// <summary>
        /// ConsoleGets
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        public virtual extern string ConsoleGets();
        
        /// <summary>
        /// ConsoleKbhit
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        public virtual extern bool ConsoleKbhit();
    }
    
    /// <summary>
    /// Points are addressed by uint index. The PointY getter and setter share DispId 2 and so form
    /// one indexed dispatch property, AddPoint supplies an x and y pair as doubles, and RemovePoint
    /// takes an index. No index is compared with a point count on the managed side. The
    /// IGraphicsElement members are implemented explicitly, so DrawStyle, TextStyle and Visible are
    /// hidden on a PolygonElementClass reference and need a cast, for example
    /// ((IGraphicsElement)element).Visible = false.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("75793FC5-A0D3-486A-AC8E-9ECD7E6618F5")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class PolygonElementClass : IPolygonElement, PolygonElement, IGraphicsElement
    {
        
        /// <summary>
        /// getter_for_PointY_1
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern double get_PointY([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// setter_for_PointY_0
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void set_PointY([System.Runtime.InteropServices.InAttribute()] uint index, [System.Runtime.InteropServices.InAttribute()] double pVal);
        
        /// <summary>
        /// AddPoint
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern void AddPoint([System.Runtime.InteropServices.InAttribute()] double x, [System.Runtime.InteropServices.InAttribute()] double y);
        
        /// <summary>
        /// RemovePoint
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern void RemovePoint([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// DrawStyle
        /// </summary>
        extern Components3.DrawStyle IGraphicsElement.DrawStyle
        {
            // The property itself has no body, so each accessor carries its own InternalCall
            // attribute. The getter receives the DrawStyle as an interface pointer, which the
            // runtime wraps for managed use.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            // The new DrawStyle goes in as an interface pointer, and assigning null sends a null
            // pointer. Whether the element keeps the reference or copies the style is decided by
            // the COM object.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
        
        /// <summary>
        /// TextStyle
        /// </summary>
        extern Components3.TextStyle IGraphicsElement.TextStyle
        {
            // Like the DrawStyle getter, this hands back the TextStyle as a wrapped interface
            // pointer, and it can be reached only through an IGraphicsElement reference.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            // The TextStyle value is passed in as an interface pointer; In marks it as flowing
            // only into the call.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
        
        /// <summary>
        /// Visible
        /// </summary>
        extern bool IGraphicsElement.Visible
        {
            // Visible has no MarshalAs, so the bool uses the default COM conversion, VARIANT_BOOL,
            // in which true crosses as -1 and false as 0.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            // Assigning Visible sends a single bool in; a cast to IGraphicsElement is needed
            // because this setter is an explicit implementation.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
    }
    
    /// <summary>
    /// Carries the same members, parameter types and DispIds as PolygonElementClass; only the CLSID
    /// and the IPolylineElement and PolylineElement interfaces differ, so identical calling code
    /// creates a different COM object. As there, the PointY accessors share DispId 2, indexes are
    /// not checked on the managed side, and the IGraphicsElement members need a cast to
    /// IGraphicsElement.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("2890A796-6874-4A05-953F-A8A9526A0D26")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class PolylineElementClass : IPolylineElement, PolylineElement, IGraphicsElement
    {
        
        /// <summary>
        /// getter_for_PointY_1
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern double get_PointY([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// setter_for_PointY_0
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        public virtual extern void set_PointY([System.Runtime.InteropServices.InAttribute()] uint index, [System.Runtime.InteropServices.InAttribute()] double pVal);
        
        /// <summary>
        /// AddPoint
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        public virtual extern void AddPoint([System.Runtime.InteropServices.InAttribute()] double x, [System.Runtime.InteropServices.InAttribute()] double y);
        
        /// <summary>
        /// RemovePoint
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        public virtual extern void RemovePoint([System.Runtime.InteropServices.InAttribute()] uint index);
        
        /// <summary>
        /// DrawStyle
        /// </summary>
        extern Components3.DrawStyle IGraphicsElement.DrawStyle
        {
            // The getter returns the DrawStyle as an interface pointer, wrapped for managed use;
            // each accessor has its own InternalCall because the property has no body.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            // The setter sends the DrawStyle in as an interface pointer, so null becomes a null
            // pointer.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
        
        /// <summary>
        /// TextStyle
        /// </summary>
        extern Components3.TextStyle IGraphicsElement.TextStyle
        {
            // Returns the TextStyle as a wrapped interface pointer, reached only through an
            // IGraphicsElement reference.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            // Passes the new TextStyle in as an interface pointer, marked In so nothing is copied
            // back after the call.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
        
        /// <summary>
        /// Visible
        /// </summary>
        extern bool IGraphicsElement.Visible
        {
            // Reads Visible using the default VARIANT_BOOL conversion for bool.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            // Writes Visible as a single bool; this setter is an explicit implementation and needs
            // a cast to IGraphicsElement.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
    }
    
    /// <summary>
    /// Sequential layout keeps the fields in their declared order, so the struct matches a native
    /// layout of four consecutive doubles. Each double is 8 bytes, which puts XMin, XMax, YMin and
    /// YMax at offsets 0, 8, 16 and 24 in a 32-byte struct, and Pack=8 adds no padding. Reordering
    /// the fields would move these offsets and swap values at the boundary without any error. The
    /// fields are plain and unchecked, so an XMin greater than XMax is stored as given.
    /// </summary>
    [System.Runtime.InteropServices.StructLayoutAttribute(System.Runtime.InteropServices.LayoutKind.Sequential, Pack=8)]
    public struct RectD
    {
        
        /// <summary>
        /// First field, at offset 0; default(RectD) leaves this and the other three fields at 0.0.
        /// </summary>
        public double XMin;
        
        /// <summary>
        /// At offset 8, directly after XMin, so the two X bounds are contiguous and come before
        /// both Y bounds.
        /// </summary>
        public double XMax;
        
        /// <summary>
        /// At offset 16, the first of the two Y bounds.
        /// </summary>
        public double YMin;
        
        /// <summary>
        /// Last field, at offset 24; it ends the 32-byte struct.
        /// </summary>
        public double YMax;
    }
    
    /// <summary>
    /// Unlike the polygon and polyline classes, geometry is set in one call: SetPoints takes two
    /// points as x1, y1, x2, y2 doubles under DispId 5, and no per-point accessors are declared.
    /// Nothing on the managed side requires x1 to be less than x2 or y1 less than y2, so
    /// SetPoints(5, 5, 1, 1) passes through unchanged. The IGraphicsElement members are explicit
    /// here too, so DrawStyle, TextStyle and Visible need a cast to IGraphicsElement.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("D57E89F3-F019-4BD3-B934-5012242E3680")]
    [System.Runtime.InteropServices.TypeLibTypeAttribute(System.Runtime.InteropServices.TypeLibTypeFlags.FCanCreate)]
    [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
    public class RectangleElementClass : IRectangleElement, RectangleElement, IGraphicsElement
    {
        
        /// <summary>
        /// SetPoints
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        public virtual extern void SetPoints([System.Runtime.InteropServices.InAttribute()] double x1, [System.Runtime.InteropServices.InAttribute()] double y1, [System.Runtime.InteropServices.InAttribute()] double x2, [System.Runtime.InteropServices.InAttribute()] double y2);
        
        /// <summary>
        /// DrawStyle
        /// </summary>
        extern Components3.DrawStyle IGraphicsElement.DrawStyle
        {
            // Returns the DrawStyle as a wrapped interface pointer; like the other accessors of
            // this property, it has its own InternalCall attribute.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            // Sends the DrawStyle in as an interface pointer, so assigning null passes a null
            // pointer.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
        
        /// <summary>
        /// TextStyle
        /// </summary>
        extern Components3.TextStyle IGraphicsElement.TextStyle
        {
            // Returns the TextStyle as a wrapped interface pointer, reachable only after a cast to
            // IGraphicsElement.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            get;
            // Passes the TextStyle in as an interface pointer, marked In only.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
            set;
        }
        
        /// <summary>
        /// Visible
        /// </summary>
        extern bool IGraphicsElement.Visible
        {
            // Reads Visible as a bool converted from VARIANT_BOOL.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            get;
            // Writes Visible as a bool, converted to VARIANT_BOOL on the way in.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
            [param: System.Runtime.InteropServices.InAttribute()]
            set;
        }
    }
}
