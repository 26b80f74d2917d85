// Default and stream interfaces of coclasses whose classes stand in this folder. Each takes the
// members its class declares for it (the class's public members, or its explicit
// implementations), with the class's DispIds; members callers use beyond those are added at the
// end. No Guid for these is given anywhere, so each has a new one.
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Dual interface IComPort. A ComImport interface's vtable comes only from the members it
    /// declares itself, after the seven IUnknown and IDispatch slots. That is why the members of
    /// ICommunicationStreamRS232 are written again here with new, ahead of the port's own members.
    /// Declaration order sets each slot. For example, Open is the thirteenth member declared, so it
    /// sits at zero-based slot 7 + 12 = 19. Inserting or reordering a member shifts every later
    /// call onto the wrong native method.
    /// </summary>
    [Guid("5B6C5A28-1DA4-4821-A0E8-D1E5C855CB26"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IComPort : ICommunicationStreamRS232
    {
        /// <summary>
        /// buf is marshalled as a pointer to a single byte. A block of nSize bytes can only be
        /// passed as a reference to its first element, so nSize must not exceed the bytes that
        /// follow that element. pRead is a separate out value, and the bool is the call's own
        /// result.
        /// </summary>
        [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        /// <summary>
        /// Unlike ReadBuffer, the byte reference here is marked In, so the data flows only toward
        /// the native side. The same first-element rule bounds nSize.
        /// </summary>
        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteBuffer([In] ref byte buf, [In] uint nSize);
        /// <summary>
        /// MarshalAs Struct on an object return means a VARIANT. Callers get whatever runtime type
        /// the native side puts in it and must test it before casting.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x67), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new object ReadByteArray([In] uint nSize);
        /// <summary>
        /// The argument goes out as a VARIANT, so any managed value the marshaller can wrap is
        /// accepted at compile time. Only the native side decides what it will take.
        /// </summary>
        [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        /// <summary>
        /// The result is an int, not a byte, with no out parameter. Whatever signals a failed read
        /// travels in this return value or as an HRESULT exception.
        /// </summary>
        [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new int ReadByte();
        /// <summary>
        /// DispId 0x6a is 106. Together with 0x65 through 0x69 it forms the run 101 to 106 that
        /// IWinPipe writes in decimal.
        /// </summary>
        [DispId(0x6a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteByte([In] byte val);
        /// <summary>
        /// DispIds jump from 0x6a (106) to 0x71 (113). IDispatch needs only unique ids within an
        /// interface, not contiguous ones, so the gap has no effect on vtable calls.
        /// </summary>
        [DispId(0x71), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new void ClearReadBuffer();
        [DispId(0x72), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new void FlushWriteBuffer();
        /// <summary>
        /// nTimeoutInMs is a ushort, so the longest wait that can be asked for is 65535 ms, about
        /// 65.5 seconds. bytesToWait is a full uint.
        /// </summary>
        [DispId(0x73), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        /// <summary>
        /// Like ReadBuffer, pv is a single-byte reference standing for a block, bounded by cb. The
        /// result here is a uint rather than a bool plus an out count.
        /// </summary>
        [DispId(0x74), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new uint ReadNow(out byte pv, [In] uint cb);
        /// <summary>
        /// SetBreak is the first of the two members that ICommunicationStreamRS232 adds. It is
        /// redeclared with new so that it keeps its slot after ReadNow.
        /// </summary>
        [DispId(0x79), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new void SetBreak([In] bool bBreak);
        /// <summary>
        /// The Parity value marshals as its underlying integer. DispId 0x7b is 123, and 0x7a (122)
        /// is not used here.
        /// </summary>
        [DispId(0x7b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool SetCommOptions([In] Parity Parity, [In] ushort dataBits, [In] ushort stopBits);
        /// <summary>
        /// First member declared by IComPort itself, starting its own DispId range at 1. nPort is a
        /// ushort, so port numbers run from 0 to 65535.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool Open([In] ushort nPort);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Close();
        /// <summary>
        /// Carries the same three settings as SetCommOptions, but the parity arrives as a BSTR
        /// string instead of a Parity value. The string is converted by the marshaller and freed
        /// after the call.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool SetCommOptions2([MarshalAs(UnmanagedType.BStr), In] string sParity, [In] ushort nDataBits, [In] ushort nStopBits);
        /// <summary>
        /// Both status flags come back through out parameters, while the bool result reports the
        /// call itself. In COM interop a bool marshals by default as a VARIANT_BOOL, where true is
        /// -1 on the native side.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool ReadModemStatus(out bool bCtsOn, out bool bDsrOn);
        /// <summary>
        /// devPath is passed as a BSTR. This is a second way to open besides Open(ushort), so it
        /// has its own DispId 12.
        /// </summary>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool OpenSonUsb([MarshalAs(UnmanagedType.BStr), In] string devPath);
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool CheckConnection();
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetRTS([In] bool val);
        /// <summary>
        /// The port list comes back inside a VARIANT. Callers must check the runtime type of the
        /// returned object before using it as an array or a scalar.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x1f), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        object EnumSystemPorts();
        [DispId(0x20), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetDTR([In] bool val);
        /// <summary>
        /// Extends SetCommOptions2 with a fourth flag, enableDtrDsrFlowControl. Parity stays a
        /// string and the bit counts stay ushort.
        /// </summary>
        [DispId(0x21), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool SetCommOptions3([MarshalAs(UnmanagedType.BStr), In] string sParity, [In] ushort nDataBits, [In] ushort nStopBits, [In] bool enableDtrDsrFlowControl);
        /// <summary>
        /// CTS and RTS flow control are switched by two independent flags in one call, and the bool
        /// result covers both.
        /// </summary>
        [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool EnableCtsRtsFlowControl([In] bool bEnableCts, [In] bool bEnableRts);
        /// <summary>
        /// This property has no DispId attribute. Its getter and then its setter each take their
        /// own vtable slot after EnableCtsRtsFlowControl, so moving the property moves both slots.
        /// </summary>
        uint BaudRate
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        /// <summary>
        /// IsOpen is read-only, so only a getter slot is reserved. Adding a setter later would
        /// insert a slot and shift PortNumber.
        /// </summary>
        bool IsOpen
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// Last member, so its getter takes the final slot of IComPort.
        /// </summary>
        ushort PortNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }

    /// <summary>
    /// Dual interface ICommunicationStreamRS232. Its vtable starts with the ten stream methods
    /// redeclared with new, in the same order and with the same DispIds, followed by the two
    /// members it adds. IComPort and IWinPipe repeat these ten and then these two before their own
    /// members, so all three share the same leading slot layout.
    /// </summary>
    [Guid("65D96BE3-835C-4127-890F-6107A7E0ADA8"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ICommunicationStreamRS232 : ICommunicationStream
    {
        /// <summary>
        /// The redeclared methods keep the DispIds of ICommunicationStream, so late-bound callers
        /// reach the same member through either interface.
        /// </summary>
        [DispId(0x65)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [DispId(0x66)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteBuffer([In] ref byte buf, [In] uint nSize);
        [DispId(0x67)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new object ReadByteArray([In] uint nSize);
        [DispId(0x68)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [DispId(0x69)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new int ReadByte();
        [DispId(0x6a)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteByte([In] byte val);
        [DispId(0x71)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new void ClearReadBuffer();
        [DispId(0x72)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new void FlushWriteBuffer();
        [DispId(0x73)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        [DispId(0x74)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new uint ReadNow(out byte pv, [In] uint cb);
        /// <summary>
        /// SetBreak is not marked new here because this is where it is first declared. Derived
        /// interfaces declare it again with new.
        /// </summary>
        [DispId(0x79)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetBreak([In] bool bBreak);
        /// <summary>
        /// Same DispId 0x7b (123) as in the derived interfaces. Any change must be made in all
        /// three, or late-bound calls will split.
        /// </summary>
        [DispId(0x7b)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool SetCommOptions([In] Parity Parity, [In] ushort dataBits, [In] ushort stopBits);
    }

    /// <summary>
    /// Dual interface ICommunicationStream, built on IBaseStream. It first redeclares the six
    /// transfer methods with new, then declares two counters and four buffer-control methods. Its
    /// order fixes the slots that both derived stream interfaces copy for those members.
    /// </summary>
    [Guid("75665BA7-7266-42A6-9DCC-AE0AEEAD70F5"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ICommunicationStream : IBaseStream
    {
        /// <summary>
        /// The DispIds 0x65 to 0x6a (101 to 106) start here and are reused unchanged by every
        /// stream interface below it.
        /// </summary>
        [DispId(0x65)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [DispId(0x66)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteBuffer([In] ref byte buf, [In] uint nSize);
        [DispId(0x67)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new object ReadByteArray([In] uint nSize);
        [DispId(0x68)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [DispId(0x69)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new int ReadByte();
        [DispId(0x6a)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteByte([In] byte val);
        /// <summary>
        /// Both counters are read-only properties without DispIds. Their getters occupy the two
        /// slots between WriteByte and ClearReadBuffer in this interface.
        /// </summary>
        uint BytesInReadBuffer
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        uint BytesInWriteBuffer
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// ClearReadBuffer is declared without new, so this interface is where it enters the chain.
        /// Its DispId 0x71 (113) follows on from the gap after 0x6a.
        /// </summary>
        [DispId(0x71)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void ClearReadBuffer();
        [DispId(0x72)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void FlushWriteBuffer();
        [DispId(0x73)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        /// <summary>
        /// The last slot of ICommunicationStream. Derived interfaces place SetBreak and
        /// SetCommOptions right after their copy of this method.
        /// </summary>
        [DispId(0x74)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        uint ReadNow(out byte pv, [In] uint cb);
    }

    /// <summary>
    /// Dual interface with no managed base. Like every dual interface it still starts with the
    /// IUnknown and IDispatch slots, so StartScanning is zero-based slot 7.
    /// </summary>
    [Guid("D2A3304D-051A-4EBE-A116-251B288ECA33"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IComPortScanner
    {
        /// <summary>
        /// Start and stop each return a bool instead of relying only on an HRESULT, so failure can
        /// be reported without an exception.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool StartScanning();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool StopScanning();
        /// <summary>
        /// GetPorts returns a Collection coclass reference, marshalled as an interface pointer.
        /// DispId 3 is not used between StopScanning (2) and GetPorts (4).
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        Collection GetPorts();
        /// <summary>
        /// FillPorts takes a caller-owned Collection passed In. The result comes back through the
        /// object's own state, not through a new collection.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool FillPorts([MarshalAs(UnmanagedType.Interface), In] Collection pColPorts);
        /// <summary>
        /// SetExtendedScan is a plain setter method rather than a property, so it takes one slot
        /// and has no getter.
        /// </summary>
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void SetExtendedScan([In] bool val);
    }

    /// <summary>
    /// Dual interface ICompass. It offers two initialisers, one taking a YcpMaster and one a
    /// YgsClient, then calibration and sampling pairs and a reading method. DispIds run from 10 to
    /// 15, then jump to 0x15 (21) for ReadTick.
    /// </summary>
    [Guid("5EBFE3C1-552D-4B0C-98CF-386D5F26451E"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ICompass
    {
        /// <summary>
        /// Both init methods take coclass types marshalled as interface pointers. Each has its own
        /// DispId, 10 and 11, and neither takes the other's argument.
        /// </summary>
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void Init([MarshalAs(UnmanagedType.Interface), In] YcpMaster pycp);
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        void InitFromYgs([MarshalAs(UnmanagedType.Interface), In] YgsClient pYgs);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool StartCalibration();
        /// <summary>
        /// Returns four separate scores through out parameters of mixed types: three ints and one
        /// double. The bool reports the call itself.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool EndCalibration(out int hscore, out int vscore, out double mscore, out int qscore);
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool StartSampling();
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool StopSampling();
        /// <summary>
        /// 0x15 is decimal 21, not 15. The three angles come back as out doubles.
        /// </summary>
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool ReadTick(out double h, out double p, out double r);
    }

    /// <summary>
    /// Dual interface IGraphicsLegend. Its attributes are written with full namespace names and the
    /// Attribute suffix; these are the same attribute classes as the short forms used elsewhere in
    /// this file. Its DispIds run from 13 to 17 in declaration order.
    /// </summary>
    [Guid("9392EE99-F0AC-4DBC-B02E-18F879BAC26A"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IGraphicsLegend
    {
        /// <summary>
        /// clrColor carries the stdole OLE_COLOR alias in the type library and is a 32-bit uint on
        /// the managed side. The three style arguments are enums that marshal as integers.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddItem([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szText, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("stdole.OLE_COLOR")] uint clrColor, [System.Runtime.InteropServices.InAttribute()] Components3.eLineStyle nLineStyle, [System.Runtime.InteropServices.InAttribute()] Components3.ePointStyle nPointStyle, [System.Runtime.InteropServices.InAttribute()] Components3.eFillStyle nFillStyle);
        /// <summary>
        /// Builds a legend entry from an existing Line object instead of separate colour and style
        /// values. The Line is passed as an interface pointer.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddItemFromLine([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szText, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.Line pLine);
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void RemoveAllItems();
        /// <summary>
        /// The rectangle is passed by reference, so the native side gets a pointer to the tagRECT.
        /// The In mark means nothing written to it is copied back to the caller. hDC carries the
        /// ULONG_PTR alias but is declared as a 32-bit uint.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(16)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DrawOnDc([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.ComAliasNameAttribute("Components3.ULONG_PTR")] uint hDC, [System.Runtime.InteropServices.InAttribute()] ref Components3.tagRECT pWindowRect);
        /// <summary>
        /// A colour-map entry takes its range as two doubles, minVal and maxVal, along with the
        /// ColorMap object.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(17)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void AddItemColorMap([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string szText, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Components3.ColorMap ColorMap, [System.Runtime.InteropServices.InAttribute()] double minVal, [System.Runtime.InteropServices.InAttribute()] double maxVal);
    }

    /// <summary>
    /// Dual interface IGraphicsView. The limits are set and read as four doubles in the order XMin,
    /// XMax, YMin, YMax. Points are converted between integer screen coordinates and double logical
    /// coordinates in both directions.
    /// </summary>
    [Guid("22C5783A-F287-4A8F-91E2-E1BF86F4F0D9"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IGraphicsView
    {
        /// <summary>
        /// SetLimits and GetLimits list their four values in the same order. Swapping arguments at
        /// a call site compiles silently because all four are doubles.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SetLimits([System.Runtime.InteropServices.InAttribute()] double XMin, [System.Runtime.InteropServices.InAttribute()] double XMax, [System.Runtime.InteropServices.InAttribute()] double YMin, [System.Runtime.InteropServices.InAttribute()] double YMax);
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void GetLimits(out double XMin, out double XMax, out double YMin, out double YMax);
        /// <summary>
        /// Screen input is int, and the logical output comes back through two out doubles. The bool
        /// result tells whether the conversion succeeded.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(31)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool ScreenToLogical([System.Runtime.InteropServices.InAttribute()] int lx, [System.Runtime.InteropServices.InAttribute()] int ly, out double px, out double py);
        /// <summary>
        /// This is the reverse of ScreenToLogical: double logical input and int screen output. A
        /// logical point converted there and back can therefore land on a rounded pixel.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(32)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool LogicalToScreen([System.Runtime.InteropServices.InAttribute()] double x, [System.Runtime.InteropServices.InAttribute()] double y, out int px, out int py);
    }

    /// <summary>
    /// Dual interface IMiniPingSysInfo. C# cannot declare a named property with an index argument,
    /// so each indexed getter is written as a get_ method marked SpecialName, with DispIds 7 and 8.
    /// </summary>
    [Guid("FA8DBE6B-35BF-4708-A31F-8EE86B13CA37"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IMiniPingSysInfo
    {
        /// <summary>
        /// The uint index selects the entry. A float is returned directly as the result.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        float get_BeamElevation([System.Runtime.InteropServices.InAttribute()] uint index);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        float get_BeamAzimuth([System.Runtime.InteropServices.InAttribute()] uint index);
    }

    /// <summary>
    /// Dual interface IMiniPingWriter. The file is started with both a MiniPingClient and a
    /// YssSensorInfo, and WritePing afterwards takes only the client. Each method reports through a
    /// bool result.
    /// </summary>
    [Guid("4B7B366D-348C-4251-8F77-74E3C9332DB7"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IMiniPingWriter
    {
        /// <summary>
        /// The path goes as a BSTR, and both objects go as interface pointers of their coclass
        /// types.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        bool StartFile([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sPath, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] MiniPingClient pMiniPing, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] YssSensorInfo pSensorInfo);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        bool CloseFile();
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        bool WritePing([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] MiniPingClient pMiniPing);
    }

    /// <summary>
    /// Dual interface IMouseInputManager. A drag starts either at an implicit point or at an
    /// explicit (startX, startY) in doubles, and CancelDrag takes no arguments.
    /// </summary>
    [Guid("0F396A65-64CA-4629-8BED-24244C03F171"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IMouseInputManager
    {
        /// <summary>
        /// The drag kind is an eDragType enum, and sCommand is a BSTR handed over with it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        void StartDrag([System.Runtime.InteropServices.InAttribute()] eDragType dragType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sCommand);
        /// <summary>
        /// Same arguments as StartDrag, preceded by the start coordinates as doubles.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        void StartDragFromPoint([System.Runtime.InteropServices.InAttribute()] double startX, [System.Runtime.InteropServices.InAttribute()] double startY, [System.Runtime.InteropServices.InAttribute()] eDragType dragType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string sCommand);
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void CancelDrag();
    }

    /// <summary>
    /// Dual interface with a single Init member at DispId 101. Its only vtable member after
    /// IDispatch is therefore zero-based slot 7.
    /// </summary>
    [Guid("22FEFBDB-32D7-4B2B-BF0B-4E9401A1EB94"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ISerialModem
    {
        [DispId(101)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] YcpMaster pycp);
    }

    /// <summary>
    /// Dual interface IPeldetroFixedValue. Init binds the value to an IPeldetroTypeDef. Indexed
    /// getters and setters are written as get_ and set_ method pairs, and path-based Get, Set,
    /// GetBool and Has follow. The pairs get_Value/set_Value and get_At/set_At each share one
    /// DispId, 12 and 23, because a COM property getter and setter are told apart by invoke kind,
    /// not by id.
    /// </summary>
    [Guid("EB824D9B-FB8F-4BAE-B4F1-AEABF10F8B10"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IPeldetroFixedValue
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void Init([In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef pDef);
        /// <summary>
        /// Unit-qualified read returning a VARIANT. Unlike get_At below, this getter carries no
        /// SpecialName mark.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(12)]
        object get_Value([In, MarshalAs(UnmanagedType.BStr)] string szUnit);
        /// <summary>
        /// Takes the same unit argument as the getter, plus the value as a VARIANT. It shares
        /// DispId 12 with get_Value as the matching put.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        void set_Value([In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In, MarshalAs(UnmanagedType.Struct)] object pVal);
        /// <summary>
        /// Adds a byte peldetroType argument to the unit, so the caller picks the returned type by
        /// code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(13)]
        object get_ValueEx([In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte peldetroType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(14)]
        object GetArrayEx([In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte peldetroType);
        /// <summary>
        /// The index is a VARIANT, so any value the marshaller can wrap compiles. The element comes
        /// back as a PeldetroFixedValue object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(23)]
        PeldetroFixedValue get_At([In, MarshalAs(UnmanagedType.Struct)] object index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(23)]
        void set_At([In, MarshalAs(UnmanagedType.Struct)] object index, [In, MarshalAs(UnmanagedType.Interface)] PeldetroFixedValue pVal);
        /// <summary>
        /// Unlike get_At, this indexed getter takes a plain ushort index, so indices run from 0 to
        /// 65535.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(25)]
        string get_Name([In] ushort index);
        /// <summary>
        /// Fills the value from a BinaryBuffer object passed as an interface pointer. The bool
        /// reports whether the read succeeded.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(26)]
        bool ReadFromBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer pBuffer);
        /// <summary>
        /// Path, unit and type code combine in one call. Set below takes the same path and unit but
        /// no type code.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(27)]
        object Get([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte peldetroType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(28)]
        void Set([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In, MarshalAs(UnmanagedType.Struct)] object val);
        /// <summary>
        /// GetBool takes a default value as well as the path.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(30)]
        bool GetBool([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In] bool defaultValue);
        /// <summary>
        /// Has answers whether a path exists without reading it, so a caller can check before
        /// calling Get.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(31)]
        bool Has([In, MarshalAs(UnmanagedType.BStr)] string szPath);
    }

    /// <summary>
    /// Dual interface IPeldetroStructureDefSet. It holds IPeldetroTypeDef entries reached by
    /// VARIANT index or by alias name, with Add and Reset. It loads from a raw byte block and saves
    /// into a BinaryBuffer.
    /// </summary>
    [Guid("86DE3C85-B6AA-4B79-AB73-49CEBCC3DAB9"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IPeldetroStructureDefSet
    {
        /// <summary>
        /// An indexed getter written as get_Item with a VARIANT index and no SpecialName mark.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(2)]
        IPeldetroTypeDef get_Item([In, MarshalAs(UnmanagedType.Struct)] object index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(6)]
        IPeldetroTypeDef GetByAlias([In, MarshalAs(UnmanagedType.BStr)] string szName);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(11)]
        void Add([In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef pStructureDef);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(21)]
        void Reset();
        /// <summary>
        /// data is a reference to a single byte standing for a block of Size bytes. Because Size is
        /// a ushort, one call covers at most 65535 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(32)]
        bool ReadFromPeldetroResourceBuffer([In] ref byte data, [In] ushort Size);
        /// <summary>
        /// Reads from raw memory but writes to a BinaryBuffer object, so the two directions are not
        /// symmetric at the call site.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(33)]
        bool WriteToPeldetroResourceBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer buffer);
    }

    /// <summary>
    /// Dual interface IPeldetroStructureDef. After the five type-definition methods (DispIds 9 to
    /// 13), redeclared with new, it adds the array initialisers (111 to 113), the member lookup
    /// (205) and the structure builders (211 to 215).
    /// </summary>
    [Guid("080C63E9-B7B2-4985-97BD-D560564E24DB"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IPeldetroStructureDef : IPeldetroTypeDef
    {
        /// <summary>
        /// Redeclared with new so that CreateDataObject holds the first slot of this interface's
        /// own list.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(9)]
        new PeldetroFixedValue CreateDataObject();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(10)]
        new void CalculateDataSize();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(11)]
        new bool ReadFromPeldetroBuffer([In] ref byte data, [In] ushort Size);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        new bool WriteToPeldetroBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer buffer);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(13)]
        new uint TypeSize([In] byte nDataType);
        /// <summary>
        /// InitArray takes the element type as a full IPeldetroTypeDef. InitSimpleArray takes a
        /// byte type code plus a unit and multiplier. InitFixedStringArray takes only the string
        /// size and the count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(111)]
        void InitArray([In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef elemType, [In] ushort elemCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(112)]
        void InitSimpleArray([In] byte nDataType, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier, [In] ushort elemCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(113)]
        void InitFixedStringArray([In] ushort DataSize, [In] ushort elemCount);
        /// <summary>
        /// The member is found by a VARIANT index and returned as an IPeldetroTypeDef.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(205)]
        IPeldetroTypeDef get_Members([In, MarshalAs(UnmanagedType.Struct)] object index);
        /// <summary>
        /// InitStructure takes only a name. The Add methods below each append one named member.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(211)]
        void InitStructure([In, MarshalAs(UnmanagedType.BStr)] string szName);
        /// <summary>
        /// Declaration order, not DispId order, fixes the slot. AddMember (213) comes before
        /// AddSimpleMember (212), and swapping the two lines would swap their slots.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(213)]
        void AddMember([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef memberType);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(212)]
        void AddSimpleMember([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] byte nDataType, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(214)]
        void AddFixedStringMember([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] ushort DataSize);
        /// <summary>
        /// The argument order differs from InitSimpleArray: elemCount here comes before the unit
        /// and multiplier, not after them.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(215)]
        void AddSimpleArray([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] byte nDataType, [In] ushort elemCount, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier);
    }

    /// <summary>
    /// Dual interface IPeldetroArrayDef. It redeclares all eight properties and five methods of
    /// IPeldetroTypeDef with new, in the same order. It then adds ElementCount, ElementType and the
    /// three array initialisers.
    /// </summary>
    [Guid("F5E58220-36BD-49E4-88C3-933765D11F23"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IPeldetroArrayDef : IPeldetroTypeDef
    {
        /// <summary>
        /// The redeclared properties carry no DispIds, as in the base. Each getter takes one slot
        /// in the order DataType, IsStructure, IsArray, IsFixedString, IsNumeric, DataSize,
        /// UnitName, UnitMultiplier.
        /// </summary>
        new byte DataType
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        new bool IsStructure
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        new bool IsArray
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        new bool IsFixedString
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        new bool IsNumeric
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        new ushort DataSize
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        new string UnitName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        new float UnitMultiplier
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// The five redeclared methods keep DispIds 9 to 13, so late-bound calls resolve the same
        /// way as through IPeldetroTypeDef.
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        new PeldetroFixedValue CreateDataObject();
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new void CalculateDataSize();
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new bool ReadFromPeldetroBuffer([In] ref byte data, [In] ushort Size);
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        new bool WriteToPeldetroBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer buffer);
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        new uint TypeSize([In] byte nDataType);
        /// <summary>
        /// ElementCount is a ushort, matching the elemCount argument of the Init methods below.
        /// </summary>
        ushort ElementCount
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        IPeldetroTypeDef ElementType
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// DispIds 111 to 113 are the same ids that IPeldetroStructureDef uses for its array
        /// initialisers.
        /// </summary>
        [DispId(111)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void InitArray([In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef elemType, [In] ushort elemCount);
        [DispId(112)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void InitSimpleArray([In] byte nDataType, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier, [In] ushort elemCount);
        [DispId(113)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void InitFixedStringArray([In] ushort DataSize, [In] ushort elemCount);
    }

    /// <summary>
    /// Dual interface IPeldetroTypeDef, the base of both definition interfaces. It has eight
    /// read-only properties without DispIds, followed by five methods with DispIds 9 to 13. A
    /// derived interface depends on this exact order when it redeclares the members.
    /// </summary>
    [Guid("3CABF7E6-4354-43D9-A3B1-3FFBB2E3AC96"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IPeldetroTypeDef
    {
        /// <summary>
        /// DataType is a byte, the same width as the type codes taken by TypeSize and by the
        /// peldetroType arguments elsewhere.
        /// </summary>
        byte DataType
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        bool IsStructure
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        bool IsArray
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        bool IsFixedString
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        bool IsNumeric
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        ushort DataSize
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// The getter returns a BSTR, which the marshaller turns into a string and frees.
        /// </summary>
        string UnitName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
        float UnitMultiplier
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// Returns the PeldetroFixedValue coclass. IPeldetroFixedValue.Init in turn takes a
        /// definition of this interface's type.
        /// </summary>
        [DispId(9)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        PeldetroFixedValue CreateDataObject();
        [DispId(10)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        void CalculateDataSize();
        /// <summary>
        /// Same single-byte-reference and ushort Size pattern as ReadFromPeldetroResourceBuffer, so
        /// at most 65535 bytes per call.
        /// </summary>
        [DispId(11)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        bool ReadFromPeldetroBuffer([In] ref byte data, [In] ushort Size);
        [DispId(12)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        bool WriteToPeldetroBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer buffer);
        /// <summary>
        /// TypeSize takes any byte type code, not only this definition's own DataType, and returns
        /// its size as a uint.
        /// </summary>
        [DispId(13)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        uint TypeSize([In] byte nDataType);
    }

    /// <summary>
    /// Dual interface IPeldetroUnit. It lists related units as a Collection and resolves a
    /// conversion between two named units. GetConversion returns the conversion as a multiplier, an
    /// offset and a pass-through flag, while Convert returns a converted double directly.
    /// </summary>
    [Guid("C078FC4C-E0FD-4AE4-B11D-B2E1B6A0163F"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IPeldetroUnit
    {
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(11)]
        Collection GetRelatedUnits([In, MarshalAs(UnmanagedType.BStr)] string sUnitName);
        /// <summary>
        /// Three out values describe the conversion. The bool result reports whether it was found.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12)]
        bool GetConversion([In, MarshalAs(UnmanagedType.BStr)] string sSrcUnitName, [In, MarshalAs(UnmanagedType.BStr)] string sDestUnitName, out double pMul, out double pOff, out bool passThru);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(13)]
        double Convert([In, MarshalAs(UnmanagedType.BStr)] string sSrcUnitName, [In, MarshalAs(UnmanagedType.BStr)] string sDestUnitName, [In] double val);
    }

    /// <summary>
    /// This dual interface declares no members of its own, so its vtable holds only the seven
    /// IUnknown and IDispatch slots.
    /// </summary>
    [Guid("7CB03863-E68E-46F5-9648-F0A401B2C3BC"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface ITextElement
    {
    }

    /// <summary>
    /// Dual interface IWinPipe. It repeats the same twelve stream members as IComPort, in the same
    /// order, before its own five. Its DispIds are written in decimal: 101 to 106 equal 0x65 to
    /// 0x6a, and 113 to 123 equal 0x71 to 0x7b. Here MethodImpl gives only InternalCall, without
    /// the Runtime code type.
    /// </summary>
    [Guid("646DE49E-20B3-4E26-AE4C-3B1D674B7207"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IWinPipe : ICommunicationStreamRS232
    {
        [DispId(101), MethodImpl(MethodImplOptions.InternalCall)]
        new bool ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [DispId(102), MethodImpl(MethodImplOptions.InternalCall)]
        new bool WriteBuffer([In] ref byte buf, [In] uint nSize);
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(103)]
        new object ReadByteArray([In] uint nSize);
        [DispId(104), MethodImpl(MethodImplOptions.InternalCall)]
        new bool WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [DispId(105), MethodImpl(MethodImplOptions.InternalCall)]
        new int ReadByte();
        [DispId(106), MethodImpl(MethodImplOptions.InternalCall)]
        new bool WriteByte([In] byte val);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(113)]
        new void ClearReadBuffer();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(114)]
        new void FlushWriteBuffer();
        [DispId(115), MethodImpl(MethodImplOptions.InternalCall)]
        new bool WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        [DispId(116), MethodImpl(MethodImplOptions.InternalCall)]
        new uint ReadNow(out byte pv, [In] uint cb);
        /// <summary>
        /// 121 is 0x79, the same DispId as SetBreak in ICommunicationStreamRS232.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(121)]
        new void SetBreak([In] bool bBreak);
        [DispId(123), MethodImpl(MethodImplOptions.InternalCall)]
        new bool SetCommOptions([In] Parity Parity, [In] ushort dataBits, [In] ushort stopBits);
        /// <summary>
        /// The name comes first, then the outgoing buffer size, then the incoming one. Both sizes
        /// are uints.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        bool Create([MarshalAs(UnmanagedType.BStr), In] string szName, [In] uint bufSizeOut, [In] uint bufSizeIn);
        /// <summary>
        /// Open takes a name where IComPort.Open takes a port number, so the two interfaces' Open
        /// members have different signatures at the same DispId 1.
        /// </summary>
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        bool Open([MarshalAs(UnmanagedType.BStr), In] string szName);
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void Close();
        /// <summary>
        /// ReadBuffer2 returns a uint, while WriteBuffer2 returns a bool. len bounds the transfer
        /// and the data lives in a BinaryBuffer object instead of raw memory.
        /// </summary>
        [DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
        uint ReadBuffer2([MarshalAs(UnmanagedType.Interface), In] BinaryBuffer pBuffer, [In] uint len);
        [DispId(9), MethodImpl(MethodImplOptions.InternalCall)]
        bool WriteBuffer2([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer pBuffer, [In] uint len);
    }

    /// <summary>
    /// Dual interface IYdfColumn. It reads one sample, a run of Count samples as a VARIANT array or
    /// into a DoubleArray, and writes one sample, each call taking a unit name. DispIds in
    /// declaration order are 11, 22, 23, 21, 12, and the slots follow that declaration order.
    /// </summary>
    [Guid("5CF9F38D-E199-4A1D-BDAD-4D8E95A78417"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYdfColumn
    {
        /// <summary>
        /// One sample is selected by a uint index and returned as a VARIANT.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object Read([In] uint sample, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName);
        [DispId(22), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ReadSafeArray([In] uint sample, [In] uint Count, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName);
        [DispId(23), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ReadSafeArray2([In] uint sample, [In] uint Count, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName, [In] byte peldetroType);
        /// <summary>
        /// Fills a caller-supplied DoubleArray instead of returning a new array, and reports
        /// through a bool.
        /// </summary>
        [DispId(21), MethodImpl(MethodImplOptions.InternalCall)]
        bool ReadDoubleArray([In] uint sample, [In] uint Count, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName, [In, MarshalAs(UnmanagedType.Interface)] DoubleArray pDestArray);
        /// <summary>
        /// The value goes in as a VARIANT together with the unit name.
        /// </summary>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        bool Write([In] uint sample, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName, [In, MarshalAs(UnmanagedType.Struct)] object val);
    }

    /// <summary>
    /// Dual interface IYdfDataSession. It has load and open methods that each take a path and an
    /// IStatusHandler, table access by SIN or by VARIANT index, memory and field-name queries,
    /// Close, and read-only SensorInfo and SessionState properties.
    /// </summary>
    [Guid("545B2ACC-8B4D-495F-941E-EAE40E228174"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYdfDataSession
    {
        /// <summary>
        /// The IStatusHandler is passed as an interface pointer alongside the path.
        /// </summary>
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall)]
        bool LoadFileHeader([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        [DispId(16), MethodImpl(MethodImplOptions.InternalCall)]
        bool OpenTextFile([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In] uint readBufferSize, [In, MarshalAs(UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        [DispId(52), MethodImpl(MethodImplOptions.InternalCall)]
        uint GetMemoryUsage([In, MarshalAs(UnmanagedType.Interface)] Collection pDetailsCol);
        /// <summary>
        /// The table is chosen by a ushort Sin. get_Tables below selects by a VARIANT index
        /// instead.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YdfTable GetTableBySin([In] ushort Sin);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        void Close();
        /// <summary>
        /// The DispId attribute here is written with its full namespace. It is the same attribute
        /// as the short DispId used on the other members.
        /// </summary>
        [System.Runtime.InteropServices.DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        bool OpenDirectFile([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In] uint readBufferSize, [In, MarshalAs(UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(15)]
        bool LoadTextFileHeader([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.Interface)] IStatusHandler pStatusHandler);
        [DispId(53), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetFieldNames([In] bool skipPreffixOnTable0);
        /// <summary>
        /// pText is an out BSTR, which the marshaller converts to a string and frees. The time
        /// comes back as a double through pTime.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(62)]
        bool GetYdffMessage([In] uint nIndex, out double pTime, [MarshalAs(UnmanagedType.BStr)] out string pText);
        /// <summary>
        /// These two properties and get_Tables carry no DispIds. Their getters take slots in
        /// declaration order after GetYdffMessage.
        /// </summary>
        YssSensorInfo SensorInfo
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YdfTable get_Tables([In, MarshalAs(UnmanagedType.Struct)] object index);
        eYdfSessionState SessionState
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }

    /// <summary>
    /// Dual interface IYdfFastAccessor. A multiplier and an offset are set and read as a pair, and
    /// TargetBadValue is exposed as a read-only VARIANT.
    /// </summary>
    [Guid("F9D1F50B-008C-4708-8F95-8937644196CA"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYdfFastAccessor
    {
        /// <summary>
        /// GetConversion uses out doubles and SetConversion takes them In, with the multiplier
        /// first in both. SetConversion's arguments are named nMul and nOff instead of pMul and
        /// pOff.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        void GetConversion(out double pMul, out double pOff);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        void SetConversion([In] double nMul, [In] double nOff);
        object TargetBadValue
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }

    /// <summary>
    /// Dual interface IYdfField. It can test a unit name, initialise a new field, and read the
    /// field's unit name.
    /// </summary>
    [Guid("9A3C7809-09CD-46EE-85D4-85BAB796C087"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYdfField
    {
        [DispId(21), MethodImpl(MethodImplOptions.InternalCall)]
        bool IsUnitRelated([In, MarshalAs(UnmanagedType.BStr)] string szUnit);
        /// <summary>
        /// The type is a byte code and the field count a ushort, so at most 65535 elements can be
        /// given.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(31)]
        void InitNew([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte nDataType, [In] ushort nFieldCount);
        string UnitName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }

    /// <summary>
    /// Dual interface IYdfFieldData. Read and Write are addressed by index and unit name, with the
    /// value carried as a VARIANT.
    /// </summary>
    [Guid("8DD0D337-416E-4FAF-BB69-77AEE57322C7"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYdfFieldData
    {
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        object Read([In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        bool Write([In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName, [In, MarshalAs(UnmanagedType.Struct)] object val);
    }

    /// <summary>
    /// Dual interface IYdfSample. It reads and writes fields by name, index and unit. It reaches
    /// bursts and sub-samples by SIN or by VARIANT index, and lists names through indexed get_
    /// methods marked SpecialName.
    /// </summary>
    [Guid("A727D737-079E-4D71-B987-C996300439E3"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYdfSample
    {
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ReadField([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnit);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object ReadFieldEx([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte nPeldetroType);
        /// <summary>
        /// Sub-samples are reached by ushort SIN here, or by VARIANT index through get_SubSamples
        /// at DispId 6.
        /// </summary>
        [DispId(23), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YdfSample GetSubSampleBySin([In] ushort Sin);
        /// <summary>
        /// The indexed getter returns a YdfTable for a burst. GetBurstBySin (22) returns the same
        /// type by SIN.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        [return: MarshalAs(UnmanagedType.Interface)]
        YdfTable get_Bursts([In, MarshalAs(UnmanagedType.Struct)] object index);
        [DispId(21), MethodImpl(MethodImplOptions.InternalCall)]
        ushort GetElementCount([In, MarshalAs(UnmanagedType.BStr)] string sFieldName);
        [DispId(22), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        YdfTable GetBurstBySin([In] ushort Sin);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        [return: MarshalAs(UnmanagedType.Interface)]
        YdfSample get_SubSamples([In, MarshalAs(UnmanagedType.Struct)] object index);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        bool WriteField([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In, MarshalAs(UnmanagedType.Struct)] object val);
        /// <summary>
        /// Names are listed by uint index at DispIds 1, 4 and 7, while the value getters sit at 3
        /// and 6.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1), SpecialName]
        string get_FieldName([In] uint index);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        string get_burstName([In] uint index);
        [return: MarshalAs(UnmanagedType.BStr)]
        [SpecialName, DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        string get_SubSampleName([In] uint index);
    }

    /// <summary>
    /// Dual interface IYdfSampleStructure. It builds a structure with InitNew and
    /// AddField/AddFieldEx, and converts it to and from a raw byte block. GetYdfBufferSize returns
    /// a ushort, the same type as the bufferSize taken by WriteToYdfStructure and
    /// LoadFromYdfStructure.
    /// </summary>
    [Guid("AB1C5403-B703-42C0-A24C-8761B8698FEA"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYdfSampleStructure
    {
        [return: MarshalAs(UnmanagedType.BStr)]
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        string get_FieldName([In] uint index);
        /// <summary>
        /// AddFieldEx adds a float unit multiplier and a ushort field count to AddField's name,
        /// unit and type byte.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(24)]
        void AddFieldEx([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier, [In] byte nVarType, [In] ushort FieldCount);
        /// <summary>
        /// pBuffer is a single-byte reference standing for a block of bufferSize bytes, at most
        /// 65535. The native side writes into it.
        /// </summary>
        [DispId(27), MethodImpl(MethodImplOptions.InternalCall)]
        bool WriteToYdfStructure([In] ref byte pBuffer, [In] ushort bufferSize);
        [DispId(26), MethodImpl(MethodImplOptions.InternalCall)]
        ushort GetYdfBufferSize();
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(28), MethodImpl(MethodImplOptions.InternalCall)]
        object GetFieldNames([In] bool bAddPreffix);
        /// <summary>
        /// Loads from the same kind of block that WriteToYdfStructure fills.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(25)]
        bool LoadFromYdfStructure([In] ref byte pBuffer, [In] ushort bufferSize);
        [DispId(23), MethodImpl(MethodImplOptions.InternalCall)]
        void AddField([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte nVarType);
        /// <summary>
        /// InitNew takes three ushort SINs (its own, the burst data and the parent data), plus a
        /// byte ExtraDataOrder and two strings.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(21)]
        void InitNew([In] ushort Sin, [In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string szType, [In] ushort burstDataSIN, [In] ushort parentDataSIN, [In] byte ExtraDataOrder);
    }

    /// <summary>
    /// Dual interface IYssMaster. It is set up with a YcpMaster, reads status and sensor info, and
    /// gets or sets per-stream timings. It drives sampling through pre-start, start, warm-up,
    /// per-stream start, request, resend, cool-down and stop calls. Every stream is selected by a
    /// ushort streamId.
    /// </summary>
    [Guid("5CA36B98-D0C1-4994-8CE6-04F22F02D47F"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYssMaster
    {
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YcpMaster pycp);
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool ReadSensorStatus();
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool UpdateSensorInfo([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YssSensorInfo pSensorInfo);
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        YssStreamTimings GetStreamTiming([System.Runtime.InteropServices.InAttribute()] ushort streamId);
        [System.Runtime.InteropServices.DispIdAttribute(15)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool SetStreamTiming([System.Runtime.InteropServices.InAttribute()] ushort streamId, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YssStreamTimings Timings);
        /// <summary>
        /// PreStartSampling fills a caller-supplied ErrorList, as well as returning a bool.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(21)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool PreStartSampling([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ErrorList pErrorList);
        /// <summary>
        /// StartSampling takes only the polled flag. StartSample below adds a streamId, and
        /// StartSampleEx also adds a sample count and timings.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(22)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool StartSampling([System.Runtime.InteropServices.InAttribute()] bool polled);
        [System.Runtime.InteropServices.DispIdAttribute(23)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool WarmupSampling([System.Runtime.InteropServices.InAttribute()] ushort streamId);
        [System.Runtime.InteropServices.DispIdAttribute(24)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool StartSample([System.Runtime.InteropServices.InAttribute()] ushort streamId, [System.Runtime.InteropServices.InAttribute()] bool polled);
        /// <summary>
        /// nSamples is a uint and timing is a YssStreamTimings object, the same type that
        /// GetStreamTiming returns.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(25)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool StartSampleEx([System.Runtime.InteropServices.InAttribute()] ushort streamId, [System.Runtime.InteropServices.InAttribute()] uint nSamples, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YssStreamTimings timing, [System.Runtime.InteropServices.InAttribute()] bool polled);
        [System.Runtime.InteropServices.DispIdAttribute(26)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void SendRequestSample([System.Runtime.InteropServices.InAttribute()] ushort streamId);
        /// <summary>
        /// nSampleNumber is a uint counter alongside the ushort streamId.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(27)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool ResendSamples([System.Runtime.InteropServices.InAttribute()] ushort streamId, [System.Runtime.InteropServices.InAttribute()] uint nSampleNumber);
        [System.Runtime.InteropServices.DispIdAttribute(28)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool CoolDownSampling([System.Runtime.InteropServices.InAttribute()] ushort streamId);
        [System.Runtime.InteropServices.DispIdAttribute(29)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        bool StopSampling();
        /// <summary>
        /// DeleteCache sits at DispId 50, well apart from the sampling range 21 to 29.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(50)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        void DeleteCache();
    }

    /// <summary>
    /// Dual interface IYssSensorInfo. Structure names and streams are indexed by uint, while
    /// structures are indexed by a VARIANT through get_Structures. SystemInfo is a read-only
    /// YcpSystemInfo property.
    /// </summary>
    [Guid("0662A7C5-F26E-48FF-8B7A-63976F32C50F"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYssSensorInfo
    {
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_StructureName([System.Runtime.InteropServices.InAttribute()] uint index);
        /// <summary>
        /// The stream comes back as a YssStreamInfo coclass reference, whose members include the
        /// sub-sample structures below.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        YssStreamInfo get_Streams([System.Runtime.InteropServices.InAttribute()] uint index);
        YcpSystemInfo SystemInfo
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }
        /// <summary>
        /// Unlike get_StructureName, this getter takes a VARIANT index and has no DispId.
        /// </summary>
        [SpecialName]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        PeldetroFixedValue get_Structures([In, MarshalAs(UnmanagedType.Struct)] object index);
    }

    /// <summary>
    /// Dual interface IYssStreamInfo. It has three indexed getters marked SpecialName, each taking
    /// a uint index, at DispIds 7, 10 and 11.
    /// </summary>
    [Guid("177B1DC3-2CF6-4D12-B57B-F6B17B54ABBF"), InterfaceType(ComInterfaceType.InterfaceIsDual), TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
    [ComImport]
    public interface IYssStreamInfo
    {
        /// <summary>
        /// Returns a YdfSampleStructure object. get_SubSampleStructureName at DispId 11 takes the
        /// same uint index.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
        YdfSampleStructure get_SubSampleStructures([System.Runtime.InteropServices.InAttribute()] uint index);
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_ChildStructureName([System.Runtime.InteropServices.InAttribute()] uint index);
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [System.Runtime.CompilerServices.SpecialNameAttribute()]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string get_SubSampleStructureName([System.Runtime.InteropServices.InAttribute()] uint index);
    }
}
