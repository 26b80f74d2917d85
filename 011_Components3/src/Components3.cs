/*
 * Declares .NET wrappers for COM classes so managed code can create them and call their stream,
 * port, scanner and compass members. Each class is marked ComImport with a Guid, so `new` asks COM
 * for the object registered under that CLSID. Each extern member has no managed body, and the
 * runtime forwards every call to the COM object. The wrappers keep no managed state: settings such
 * as baud rate or whether a port is open live in the COM instance and are seen through every
 * interface it is called by. CS1591 is turned off because these public members carry no XML
 * documentation.
 */
#pragma warning disable CS1591

namespace Components3
{
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using stdole;
    
    
    /// <summary>
    /// FCanCreate marks the coclass as creatable, and ClassInterfaceType.None exposes no extra
    /// class interface, so the object is reached only through the listed interfaces. The Guid is
    /// the CLSID used on construction; if nothing is registered under it, construction throws a
    /// COMException. ReadBuffer, the first member below, takes buf as a single byte passed by
    /// reference, so only an address crosses to COM, and nSize and pRead carry the sizes.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("218A0B3F-1CDB-4206-BA17-908291EAA11B")]
    [ComImport()]
    public class ComPortClass : IComPort, ComPort, ICommunicationStreamRS232, ICommunicationStream, IBaseStream
    {
        
        // Methods
        [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        /// <summary>
        /// [In] ref byte sends only the address of buf and copies nothing back. A caller that
        /// passes ref to an array's first element should size the array to at least nSize, because
        /// the callee sees only the address and the count.
        /// </summary>
        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool WriteBuffer([In] ref byte buf, [In] uint nSize);
        /// <summary>
        /// MarshalAs Struct converts the returned VARIANT into an object, so callers must cast the
        /// result to whatever type the COM side put in it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x67), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern object ReadByteArray([In] uint nSize);
        /// <summary>
        /// The object is packed into a VARIANT before the call; a managed byte[] travels as a
        /// SAFEARRAY inside it.
        /// </summary>
        [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        /// <summary>
        /// The result is an int, not a byte, so it can hold values outside 0–255; callers must not
        /// narrow it to byte before checking it.
        /// </summary>
        [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int ReadByte();
        [DispId(0x6a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool WriteByte([In] byte val);
        /// <summary>
        /// There is no bool result here. A failure can surface only as an exception raised from a
        /// failing HRESULT.
        /// </summary>
        [DispId(0x71), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ClearReadBuffer();
        [DispId(0x72), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FlushWriteBuffer();
        /// <summary>
        /// nTimeoutInMs is a ushort, so the largest wait it can express is 65535; for example,
        /// casting 70000 to ushort wraps it to 4464.
        /// </summary>
        [DispId(0x73), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        /// <summary>
        /// ReadNow returns the count as a uint instead of a bool, with pv passed as an address the
        /// same way as buf in ReadBuffer and cb as the size.
        /// </summary>
        [DispId(0x74), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern uint ReadNow(out byte pv, [In] uint cb);
        [DispId(0x79), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetBreak([In] bool bBreak);
        /// <summary>
        /// Parity is given as an enum here, while SetCommOptions2 and SetCommOptions3 take it as a
        /// BSTR string. All three set the same data and stop bit counts.
        /// </summary>
        [DispId(0x7b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool SetCommOptions([In] Parity Parity, [In] ushort dataBits, [In] ushort stopBits);
        /// <summary>
        /// The port is picked by a ushort number. PortNumber below is read-only, so this call is
        /// the only way shown to change it.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool Open([In] ushort nPort);
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Close();
        /// <summary>
        /// sParity is marshalled as a BSTR; the strings it accepts are decided by the COM object.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool SetCommOptions2([MarshalAs(UnmanagedType.BStr), In] string sParity, [In] ushort nDataBits, [In] ushort nStopBits);
        /// <summary>
        /// Both line states come back through out parameters next to the bool result. In COM
        /// interop these bools marshal as VARIANT_BOOL.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool ReadModemStatus(out bool bCtsOn, out bool bDsrOn);
        /// <summary>
        /// This is a second way to open, taking a device path string as a BSTR rather than a port
        /// number.
        /// </summary>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool OpenSonUsb([MarshalAs(UnmanagedType.BStr), In] string devPath);
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool CheckConnection();
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetRTS([In] bool val);
        /// <summary>
        /// The port list comes back as a VARIANT turned into object, so callers must cast it to the
        /// type they expect.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x1f), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern object EnumSystemPorts();
        [DispId(0x20), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetDTR([In] bool val);
        /// <summary>
        /// This matches SetCommOptions2 plus a fourth flag for DTR/DSR flow control.
        /// </summary>
        [DispId(0x21), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool SetCommOptions3([MarshalAs(UnmanagedType.BStr), In] string sParity, [In] ushort nDataBits, [In] ushort nStopBits, [In] bool enableDtrDsrFlowControl);
        /// <summary>
        /// CTS and RTS are switched separately by the two flags.
        /// </summary>
        [DispId(0x22), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool EnableCtsRtsFlowControl([In] bool bEnableCts, [In] bool bEnableRts);
        /// <summary>
        /// These explicit implementations answer calls made through an ICommunicationStreamRS232
        /// reference. The runtime routes them to the COM object's implementation of that interface
        /// instead of the public methods above, but both reach the same instance and its buffers.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStreamRS232.ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStreamRS232.WriteBuffer([In] ref byte buf, [In] uint nSize);
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern object ICommunicationStreamRS232.ReadByteArray([In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStreamRS232.WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern int ICommunicationStreamRS232.ReadByte();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStreamRS232.WriteByte([In] byte val);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void ICommunicationStreamRS232.ClearReadBuffer();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void ICommunicationStreamRS232.FlushWriteBuffer();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStreamRS232.WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern uint ICommunicationStreamRS232.ReadNow(out byte pv, [In] uint cb);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void ICommunicationStreamRS232.SetBreak([In] bool bBreak);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStreamRS232.SetCommOptions([In] Parity Parity, [In] ushort dataBits, [In] ushort stopBits);
        /// <summary>
        /// The ICommunicationStream set has no SetBreak or SetCommOptions, so code holding only
        /// this interface cannot change line settings.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.WriteBuffer([In] ref byte buf, [In] uint nSize);
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern object ICommunicationStream.ReadByteArray([In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern int ICommunicationStream.ReadByte();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.WriteByte([In] byte val);
        /// <summary>
        /// BytesInReadBuffer has no public counterpart on the class, so it can be read only through
        /// a cast, for example ((ICommunicationStream)port).BytesInReadBuffer.
        /// </summary>
        extern uint ICommunicationStream.BytesInReadBuffer
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        /// <summary>
        /// BytesInWriteBuffer is likewise reachable only through an ICommunicationStream reference.
        /// </summary>
        extern uint ICommunicationStream.BytesInWriteBuffer
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void ICommunicationStream.ClearReadBuffer();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void ICommunicationStream.FlushWriteBuffer();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern uint ICommunicationStream.ReadNow(out byte pv, [In] uint cb);
        /// <summary>
        /// IBaseStream covers only the six read/write members, so code typed to it cannot wait,
        /// clear, flush or configure.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IBaseStream.ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IBaseStream.WriteBuffer([In] ref byte buf, [In] uint nSize);
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern object IBaseStream.ReadByteArray([In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IBaseStream.WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern int IBaseStream.ReadByte();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IBaseStream.WriteByte([In] byte val);
        /// <summary>
        /// The baud rate is a uint property with both get and set, each forwarded to the COM
        /// object.
        /// </summary>
        public virtual extern uint BaudRate
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [param: In]
            set;
        }
        /// <summary>
        /// IsOpen is read-only. It changes only through calls such as Open, OpenSonUsb or Close on
        /// the same instance.
        /// </summary>
        public virtual extern bool IsOpen
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
        public virtual extern ushort PortNumber
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            get;
        }
    }

    /// <summary>
    /// The scanner is a separate COM object with its own CLSID, and the shown members do not link
    /// it to a ComPortClass instance.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("BFC4101E-F05E-4EA7-A840-DD9856C2F42D")]
    [ComImport()]
    public class ComPortScannerClass : IComPortScanner, ComPortScanner
    {
        /// <summary>
        /// Returns a bool instead of throwing on a refused start. Exceptions still come from
        /// failing HRESULTs.
        /// </summary>
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StartScanning();
        [DispId(2), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StopScanning();
        /// <summary>
        /// The Collection is marshalled as a COM interface pointer, not copied into a managed list.
        /// </summary>
        [return: MarshalAs(UnmanagedType.Interface)]
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern Collection GetPorts();
        /// <summary>
        /// FillPorts takes a Collection the caller supplies instead of returning a new one like
        /// GetPorts.
        /// </summary>
        [DispId(5), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool FillPorts([MarshalAs(UnmanagedType.Interface), In] Collection pColPorts);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetExtendedScan([In] bool val);
    }

    /// <summary>
    /// This class exposes the same stream members as ComPortClass but has no Open, Close or port
    /// properties. There is no explicit ICommunicationStreamRS232 block, so calls through that
    /// interface bind to the public members below.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("EB305B9B-675D-4128-88FA-B13513E26DBF")]
    [ComImport()]
    public class CommStreamWrapperClass : ICommunicationStreamRS232, CommStreamWrapper, ICommunicationStream, IBaseStream
    {
        // Methods
        // ReSharper disable UnusedMember.Global

        [DispId(0x65), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        /// <summary>
        /// As in ComPortClass, buf is sent only as an address, so the nSize bytes must be
        /// contiguous after it.
        /// </summary>
        [DispId(0x66), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool WriteBuffer([In] ref byte buf, [In] uint nSize);
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(0x67), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern object ReadByteArray([In] uint nSize);
        [DispId(0x68), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [DispId(0x69), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern int ReadByte();
        [DispId(0x6a), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool WriteByte([In] byte val);
        [DispId(0x71), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void ClearReadBuffer();
        [DispId(0x72), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void FlushWriteBuffer();
        /// <summary>
        /// The timeout is again a ushort, capped at 65535.
        /// </summary>
        [DispId(0x73), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        [DispId(0x74), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern uint ReadNow(out byte pv, [In] uint cb);
        [DispId(0x79), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void SetBreak([In] bool bBreak);
        [DispId(0x7b), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool SetCommOptions([In] Parity Parity, [In] ushort dataBits, [In] ushort stopBits);
        /// <summary>
        /// Calls through an ICommunicationStream reference land on these explicit members rather
        /// than the public ones.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.WriteBuffer([In] ref byte buf, [In] uint nSize);
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern object ICommunicationStream.ReadByteArray([In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern int ICommunicationStream.ReadByte();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.WriteByte([In] byte val);
        /// <summary>
        /// This count is reachable only by casting to ICommunicationStream, because no public
        /// property mirrors it.
        /// </summary>
        extern uint ICommunicationStream.BytesInReadBuffer
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        extern uint ICommunicationStream.BytesInWriteBuffer
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
            get;
        }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void ICommunicationStream.ClearReadBuffer();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern void ICommunicationStream.FlushWriteBuffer();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool ICommunicationStream.WaitForData([In] uint bytesToWait, [In] ushort nTimeoutInMs);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern uint ICommunicationStream.ReadNow(out byte pv, [In] uint cb);
        /// <summary>
        /// The IBaseStream members repeat the six read/write calls for code typed to that interface
        /// alone.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IBaseStream.ReadBuffer(out byte buf, [In] uint nSize, out uint pRead);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IBaseStream.WriteBuffer([In] ref byte buf, [In] uint nSize);
        [return: MarshalAs(UnmanagedType.Struct)]
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern object IBaseStream.ReadByteArray([In] uint nSize);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IBaseStream.WriteByteArray([MarshalAs(UnmanagedType.Struct), In] object byteArray);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern int IBaseStream.ReadByte();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IBaseStream.WriteByte([In] byte val);
        // ReSharper restore UnusedMember.Global
    }

    // ReSharper disable UnusedMethodReturnValue.Global
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("B2DE9356-08E7-439E-9879-6A6298249DAC")]
    [ComImport()]
    public class CompassClass : ICompass, Compass
    {
        /// <summary>
        /// One Init method takes a YcpMaster and the other a YgsClient, both as COM interface
        /// pointers.
        /// </summary>
        [DispId(10), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void Init([MarshalAs(UnmanagedType.Interface), In] YcpMaster pycp);
        /// <summary>
        /// This is an alternative to Init with a different source object; which one must come first
        /// is up to the COM side.
        /// </summary>
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void InitFromYgs([MarshalAs(UnmanagedType.Interface), In] YgsClient pYgs);
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StartCalibration();
        /// <summary>
        /// The four results come back as out parameters of mixed types, three ints and one double,
        /// beside the bool status.
        /// </summary>
        [DispId(13), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool EndCalibration(out int hscore, out int vscore, out double mscore, out int qscore);
        /// <summary>
        /// Sampling has a separate start and stop from calibration, each reporting success as a
        /// bool.
        /// </summary>
        [DispId(14), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StartSampling();
        [DispId(15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StopSampling();
        /// <summary>
        /// The DispId here is 0x15, which is 21, so it does not clash with StopSampling's 15.
        /// Late-bound callers depend on the exact DispId, so changing it breaks them. The three
        /// readings come back as doubles through out parameters.
        /// </summary>
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool ReadTick(out double h, out double p, out double r);
    }

    /// <summary>
    /// This is another creatable coclass with its own CLSID. Like the others, it keeps no managed
    /// state between calls.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FCanCreate)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0E62B7E8-B375-4282-A54D-CB368D4E5FE8")]
    [ComImport()]
    public class ConnectionScannerClass : IConnectionScanner, ConnectionScanner
    {
        /// <summary>
        /// Starts one scan and reports with a bool whether it began. The results are read
        /// afterwards with GetScanData.
        /// </summary>
        [DispId(0x15), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern bool StartSingleScan();
        /// <summary>
        /// The scan data is returned as a COM interface pointer, so reading it calls into the COM
        /// object again.
        /// </summary>
        [DispId(0x16), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern ConnectionScanData GetScanData();
        /// <summary>
        /// AbortScan returns nothing. Callers learn of a failure only through an exception from a
        /// failing HRESULT.
        /// </summary>
        [DispId(0x17), MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        public virtual extern void AbortScan();
    }
    // ReSharper restore UnusedMethodReturnValue.Global
}
