#pragma warning disable 108, 618

namespace Components3
{
  
  /// <summary>
  /// Creating an instance with new asks COM for the object registered under this GUID.
  /// ClassInterfaceType.None means no class interface is generated, so callers reach the object
  /// only through the listed interfaces. The stream operations appear once as public virtual
  /// members with DispIds, and again as explicit implementations for ICommunicationStreamRS232,
  /// ICommunicationStream and IBaseStream.
  /// </summary>
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("4534ED5F-13B8-44ED-B054-27E3BA0F6EBB")]
  [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
  public class YgsGateClass : IYgsGate, YgsGate, ICommunicationStreamRS232, ICommunicationStream, IBaseStream
  {

    /// <summary>
    /// buf and pRead are both out parameters, so their values are whatever the native method
    /// writes. buf is declared as a single byte, which the native side receives as an address.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(101)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool ReadBuffer(out byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize, out uint pRead);

    /// <summary>
    /// buf goes by reference, so native code receives an address, and the In attribute marks the
    /// data as flowing into the call. nSize is the only length the native side gets, since a single
    /// byte carries no size of its own.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(102)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool WriteBuffer([System.Runtime.InteropServices.InAttribute()] ref byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize);

    /// <summary>
    /// The result is marshalled as a VARIANT and arrives typed as object, so callers must check or
    /// cast its runtime type before using it. nSize is a uint, so requests up to 4,294,967,295 can
    /// be expressed.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(103)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
    public virtual extern object ReadByteArray([System.Runtime.InteropServices.InAttribute()] uint nSize);

    /// <summary>
    /// byteArray is marshalled as a VARIANT, so the object passed is converted by COM interop rules
    /// first. A managed byte[] travels as a SAFEARRAY inside that VARIANT.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(104)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool WriteByteArray([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object byteArray);

    /// <summary>
    /// Returns int rather than byte, so the result can hold values outside 0 to 255, and callers
    /// should not assume it always fits in a byte.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(105)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern int ReadByte();

    /// <summary>
    /// val is one byte passed by value. The bool result comes straight from the native method, with
    /// no managed check around it.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(106)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool WriteByte([System.Runtime.InteropServices.InAttribute()] byte val);

    /// <summary>
    /// Takes no arguments and returns nothing, so success cannot be read from the result. A failing
    /// HRESULT from the native side surfaces as a COM exception instead.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(113)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void ClearReadBuffer();

    /// <summary>
    /// Returns nothing, like ClearReadBuffer. No managed code orders this call relative to
    /// WriteBuffer or WriteByte, so the caller decides that sequence.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(114)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void FlushWriteBuffer();

    /// <summary>
    /// nTimeoutInMs is a ushort, so the longest wait that can be expressed is 65,535, about 65.5
    /// seconds if the unit is milliseconds. bytesToWait is a uint and has no such narrow cap.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(115)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool WaitForData([System.Runtime.InteropServices.InAttribute()] uint bytesToWait, [System.Runtime.InteropServices.InAttribute()] ushort nTimeoutInMs);

    /// <summary>
    /// Unlike ReadBuffer, this reports its count as the uint return value instead of a bool plus an
    /// out count. pv is again a single out byte, passed as an address.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(116)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern uint ReadNow(out byte pv, [System.Runtime.InteropServices.InAttribute()] uint cb);

    /// <summary>
    /// Appears only as a public member and as an ICommunicationStreamRS232 implementation in this
    /// class. It is not implemented for ICommunicationStream or IBaseStream here.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(121)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void SetBreak([System.Runtime.InteropServices.InAttribute()] bool bBreak);

    /// <summary>
    /// Parity is an enum passed by value. dataBits and stopBits are ushort, so each accepts 0 to
    /// 65,535 at the managed level, and any narrower range is enforced natively. Like SetBreak, it
    /// is implemented here only for ICommunicationStreamRS232.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(123)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool SetCommOptions([System.Runtime.InteropServices.InAttribute()] Parity Parity, [System.Runtime.InteropServices.InAttribute()] ushort dataBits, [System.Runtime.InteropServices.InAttribute()] ushort stopBits);

    /// <summary>
    /// DispId 11 sits apart from the 101 to 123 range used by the stream members. Close has no
    /// explicit interface twin in this class, so it is reached only through the public member or
    /// the class's other interfaces.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void Close();

    /// <summary>
    /// These explicit implementations carry no DispId. They bind a call made through an
    /// ICommunicationStreamRS232 reference to the native object, so callers holding only that
    /// interface never touch the public members.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStreamRS232.ReadBuffer(out byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize, out uint pRead);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStreamRS232.WriteBuffer([System.Runtime.InteropServices.InAttribute()] ref byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
    extern object ICommunicationStreamRS232.ReadByteArray([System.Runtime.InteropServices.InAttribute()] uint nSize);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStreamRS232.WriteByteArray([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object byteArray);

    /// <summary>
    /// Each explicit twin must match its declaration in the interface it names, not the public
    /// member. The two are kept identical here, so changing one signature means changing the
    /// matching ones under all three interfaces.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern int ICommunicationStreamRS232.ReadByte();

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStreamRS232.WriteByte([System.Runtime.InteropServices.InAttribute()] byte val);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern void ICommunicationStreamRS232.ClearReadBuffer();

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern void ICommunicationStreamRS232.FlushWriteBuffer();

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStreamRS232.WaitForData([System.Runtime.InteropServices.InAttribute()] uint bytesToWait, [System.Runtime.InteropServices.InAttribute()] ushort nTimeoutInMs);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern uint ICommunicationStreamRS232.ReadNow(out byte pv, [System.Runtime.InteropServices.InAttribute()] uint cb);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern void ICommunicationStreamRS232.SetBreak([System.Runtime.InteropServices.InAttribute()] bool bBreak);

    /// <summary>
    /// This is the last RS232 member. SetBreak and SetCommOptions appear in this group but not in
    /// the ICommunicationStream or IBaseStream groups that follow.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStreamRS232.SetCommOptions([System.Runtime.InteropServices.InAttribute()] Parity Parity, [System.Runtime.InteropServices.InAttribute()] ushort dataBits, [System.Runtime.InteropServices.InAttribute()] ushort stopBits);

    /// <summary>
    /// This group covers ICommunicationStream. It repeats the read, write, clear, flush, wait and
    /// ReadNow members and adds the two buffer-count properties, which have no public counterpart.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStream.ReadBuffer(out byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize, out uint pRead);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStream.WriteBuffer([System.Runtime.InteropServices.InAttribute()] ref byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
    extern object ICommunicationStream.ReadByteArray([System.Runtime.InteropServices.InAttribute()] uint nSize);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStream.WriteByteArray([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object byteArray);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern int ICommunicationStream.ReadByte();

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStream.WriteByte([System.Runtime.InteropServices.InAttribute()] byte val);

    /// <summary>
    /// Readable only through an ICommunicationStream reference, because the class declares it
    /// solely as an explicit implementation. Cast the instance to that interface first.
    /// </summary>
    extern uint ICommunicationStream.BytesInReadBuffer
    {
      // The accessor, not the property, carries InternalCall, because the getter is the method the
      // runtime forwards to the native object.
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      get;
    }

    /// <summary>
    /// Same access rule as BytesInReadBuffer: reachable only via an ICommunicationStream cast, with
    /// a uint result and no setter.
    /// </summary>
    extern uint ICommunicationStream.BytesInWriteBuffer
    {
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      get;
    }

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern void ICommunicationStream.ClearReadBuffer();

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern void ICommunicationStream.FlushWriteBuffer();

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool ICommunicationStream.WaitForData([System.Runtime.InteropServices.InAttribute()] uint bytesToWait, [System.Runtime.InteropServices.InAttribute()] ushort nTimeoutInMs);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern uint ICommunicationStream.ReadNow(out byte pv, [System.Runtime.InteropServices.InAttribute()] uint cb);

    /// <summary>
    /// The IBaseStream group has only the six read and write members. It has no buffer clearing,
    /// flushing, waiting, ReadNow or count members.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool IBaseStream.ReadBuffer(out byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize, out uint pRead);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool IBaseStream.WriteBuffer([System.Runtime.InteropServices.InAttribute()] ref byte buf, [System.Runtime.InteropServices.InAttribute()] uint nSize);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
    extern object IBaseStream.ReadByteArray([System.Runtime.InteropServices.InAttribute()] uint nSize);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool IBaseStream.WriteByteArray([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object byteArray);

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern int IBaseStream.ReadByte();

    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern bool IBaseStream.WriteByte([System.Runtime.InteropServices.InAttribute()] byte val);
  }
  
  /// <summary>
  /// Three members, all returning simple values or nothing. Only Init takes an object, a YcpMaster
  /// passed as an interface pointer.
  /// </summary>
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("779B90AE-C2C8-4C2D-BA26-0D3C9BB8F4E7")]
  [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
  public class YioMasterClass : IYioMaster, YioMaster
  {

    /// <summary>
    /// The argument is marshalled as an interface, so the object passed must expose YcpMaster to
    /// COM. YosMonitorClass and YssMasterClass declare the same parameter type, so one YcpMaster
    /// object can be given to all three.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YcpMaster pycp);

    /// <summary>
    /// Returns only a bool. No member of this class exposes the enumerated data, so it stays on the
    /// native side.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(3)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool EnumPins();

    /// <summary>
    /// Takes no arguments and returns only a bool, so that result is the only success signal the
    /// managed side receives.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(13)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool UpdateAll();
  }
  
  /// <summary>
  /// Every task query here is keyed by a uint index. The class takes no other state from managed
  /// code apart from the YcpMaster given to Init and the interval set by SetStatInterval.
  /// </summary>
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("6ED5EAC1-BD3E-4397-BAFF-DB320821F4A5")]
  [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
  public class YosMonitorClass : IYosMonitor, YosMonitor
  {

    /// <summary>
    /// Same signature and DispId as YioMasterClass.Init, taking a YcpMaster interface pointer.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YcpMaster pycp);

    /// <summary>
    /// Returns two values through out parameters: a short, and a BSTR converted to a managed
    /// string. Nothing on the managed side bounds nIndex, so any range check happens natively.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void GetTaskInfo([System.Runtime.InteropServices.InAttribute()] uint nIndex, out short nPriority, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string szName);

    /// <summary>
    /// Returns a DoubleArray interface rather than a managed array, so element access goes through
    /// that wrapper's own members.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(12)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
    public virtual extern DoubleArray GetTaskTimeArray([System.Runtime.InteropServices.InAttribute()] uint nIndex);

    /// <summary>
    /// Fills three out values in one call: two uint and one double. Because nPercent is a double,
    /// fractional values can come back.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(13)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void GetTaskStats([System.Runtime.InteropServices.InAttribute()] uint nIndex, out uint stackLevel, out double nPercent, out uint nCycles);

    /// <summary>
    /// ms is a uint, so up to 4,294,967,295 can be passed, about 49.7 days if read as milliseconds.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(21)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void SetStatInterval([System.Runtime.InteropServices.InAttribute()] uint ms);

    /// <summary>
    /// Two independent out bools let one call report two separate flags, so either, both or neither
    /// may come back true.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(22)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void ReadTick(out bool bTasksUpdated, out bool bStatsUpdated);

    /// <summary>
    /// Takes no arguments and returns nothing, so its effect is seen only through later calls such
    /// as GetTaskStats.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(23)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void ResetStats();
  }
  
  /// <summary>
  /// The reader's members are mostly start, read and stop calls returning bool, plus a recording
  /// pair that takes a file path.
  /// </summary>
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("BE40AAA1-60C3-4B9A-BD9D-75BE5B4627CA")]
  [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
  public class YssDataReaderClass : IYssDataReader, YssDataReader
  {

    /// <summary>
    /// This is the only member that receives YssMaster, YssSensorInfo and YdfDataSession, so those
    /// three objects reach the reader solely through this call.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YssMaster yss, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YssSensorInfo SensorInfo, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YdfDataSession DataSession);

    /// <summary>
    /// pErrorList is passed as an interface pointer, so the caller keeps a reference to the same
    /// object after the call returns.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(12)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool Start([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ErrorList pErrorList);

    /// <summary>
    /// Takes no arguments, so everything it works on comes from state the native object already
    /// holds.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(13)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool ReadSamples();

    /// <summary>
    /// Returns a bool, so a failed stop shows up as false rather than as an out value.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(14)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool Stop();

    /// <summary>
    /// Extends Start with samplesToCollect, a uint, and the bool restartIfSampling. Both take the
    /// same ErrorList type, so one list object can serve either call.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(15)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool StartEx([System.Runtime.InteropServices.InAttribute()] uint samplesToCollect, [System.Runtime.InteropServices.InAttribute()] bool restartIfSampling, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ErrorList pErrorList);

    /// <summary>
    /// filePath is marshalled as a BSTR, and a null string becomes a null BSTR.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(20)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool StartRecording([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string filePath);

    /// <summary>
    /// Returns nothing, so unlike StartRecording it gives no bool result to check.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(21)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void StopRecording();
  }
  
  /// <summary>
  /// Most stream-level calls are keyed by a ushort streamId, so ids range from 0 to 65,535. Timing
  /// objects come out through GetStreamTiming and go back in through SetStreamTiming or
  /// StartSampleEx.
  /// </summary>
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("416BCF9C-C373-4D9B-BF13-3E4305867F96")]
  [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
  public class YssMasterClass : IYssMaster, YssMaster
  {

    /// <summary>
    /// Third wrapper here whose Init takes a YcpMaster interface pointer, with the same DispId 1 as
    /// the other two.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(1)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void Init([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YcpMaster pycp);

    /// <summary>
    /// Takes no arguments and returns only a bool.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool ReadSensorStatus();

    /// <summary>
    /// The sensor info goes in as an interface pointer, which the YssSensorInfoClass below also
    /// implements.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(13)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool UpdateSensorInfo([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YssSensorInfo pSensorInfo);

    /// <summary>
    /// Returns an interface rather than a copied structure, so reads go through the
    /// YssStreamTimings wrapper's own members.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(14)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
    public virtual extern YssStreamTimings GetStreamTiming([System.Runtime.InteropServices.InAttribute()] ushort streamId);

    /// <summary>
    /// Accepts a YssStreamTimings interface, so an object returned by GetStreamTiming for one id
    /// can be passed back for the same or another id.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(15)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool SetStreamTiming([System.Runtime.InteropServices.InAttribute()] ushort streamId, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YssStreamTimings Timings);

    /// <summary>
    /// Takes the same ErrorList type as the data reader's Start and StartEx.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(21)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool PreStartSampling([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] ErrorList pErrorList);

    /// <summary>
    /// Takes no streamId, unlike StartSample, so it is not scoped to one stream by any argument.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(22)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool StartSampling([System.Runtime.InteropServices.InAttribute()] bool polled);

    /// <summary>
    /// Keyed by streamId and returns a bool, like CoolDownSampling.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(23)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool WarmupSampling([System.Runtime.InteropServices.InAttribute()] ushort streamId);

    /// <summary>
    /// Adds a streamId to the polled flag that StartSampling takes.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(24)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool StartSample([System.Runtime.InteropServices.InAttribute()] ushort streamId, [System.Runtime.InteropServices.InAttribute()] bool polled);

    /// <summary>
    /// Combines StartSample's streamId and polled with a uint nSamples and a timing object, so a
    /// YssStreamTimings from GetStreamTiming can be passed straight in.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(25)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool StartSampleEx([System.Runtime.InteropServices.InAttribute()] ushort streamId, [System.Runtime.InteropServices.InAttribute()] uint nSamples, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)] YssStreamTimings timing, [System.Runtime.InteropServices.InAttribute()] bool polled);

    /// <summary>
    /// The only stream-keyed member that returns nothing, so a caller gets no bool back from it.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(26)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void SendRequestSample([System.Runtime.InteropServices.InAttribute()] ushort streamId);

    /// <summary>
    /// nSampleNumber is a uint, so sample numbers up to 4,294,967,295 can be named.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(27)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool ResendSamples([System.Runtime.InteropServices.InAttribute()] ushort streamId, [System.Runtime.InteropServices.InAttribute()] uint nSampleNumber);

    [System.Runtime.InteropServices.DispIdAttribute(28)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool CoolDownSampling([System.Runtime.InteropServices.InAttribute()] ushort streamId);

    /// <summary>
    /// Takes no streamId, matching StartSampling, which also has none.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(29)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern bool StopSampling();

    /// <summary>
    /// DispId 50 stands apart from the 1 to 29 range. Takes no arguments and returns nothing.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(50)]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    public virtual extern void DeleteCache();
  }
  
  /// <summary>
  /// Indexed COM properties appear here as get_ methods marked SpecialName, because C# cannot
  /// declare properties that take arguments. Callers invoke get_StructureName(i) or get_Streams(i)
  /// directly.
  /// </summary>
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("7E6130D0-8E09-42B6-933F-C85DB64425B6")]
  [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
  public class YssSensorInfoClass : IYssSensorInfo, YssSensorInfo
  {

    [System.Runtime.InteropServices.DispIdAttribute(5)]
    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
    public virtual extern string get_StructureName([System.Runtime.InteropServices.InAttribute()] uint index);

    /// <summary>
    /// Returns the YssStreamInfo interface, which the YssStreamInfoClass below also implements.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(7)]
    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
    public virtual extern YssStreamInfo get_Streams([System.Runtime.InteropServices.InAttribute()] uint index);
    /// <summary>
    /// Takes no index, so C# can declare it as a real property. Unlike the indexed getters, it has
    /// no DispId attribute.
    /// </summary>
    public virtual extern YcpSystemInfo SystemInfo
    {
      // The getter carries InternalCall and the interface marshalling, because it is the method
      // forwarded to the native object.
      [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
      [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
      get;
    }
    /// <summary>
    /// index is an object marshalled as a VARIANT, so unlike the uint-indexed members it accepts
    /// any value that can be wrapped in a VARIANT.
    /// </summary>
    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)]
    public virtual extern PeldetroFixedValue get_Structures([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object index);
  }
  
  /// <summary>
  /// Three indexed getters, each taking a uint index: one returns a YdfSampleStructure interface,
  /// and two return BSTR names converted to managed strings.
  /// </summary>
  [System.Runtime.InteropServices.ComImportAttribute()]
  [System.Runtime.InteropServices.GuidAttribute("E5CC013E-773F-4463-BFD7-3D0E1365822B")]
  [System.Runtime.InteropServices.ClassInterfaceAttribute(System.Runtime.InteropServices.ClassInterfaceType.None)]
  [System.Runtime.InteropServices.TypeLibTypeAttribute(((short)(2)))]
  public class YssStreamInfoClass : IYssStreamInfo, YssStreamInfo
  {

    /// <summary>
    /// Returns an interface, so the result is a live wrapper rather than a managed copy.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(7)]
    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Interface)]
    public virtual extern YdfSampleStructure get_SubSampleStructures([System.Runtime.InteropServices.InAttribute()] uint index);

    /// <summary>
    /// A BSTR result converted to a managed string. Nothing on the managed side checks index
    /// against any count.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(10)]
    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    public virtual extern string get_ChildStructureName([System.Runtime.InteropServices.InAttribute()] uint index);

    /// <summary>
    /// Same shape as get_ChildStructureName: a uint index in and a string out.
    /// </summary>
    [System.Runtime.InteropServices.DispIdAttribute(11)]
    [System.Runtime.CompilerServices.SpecialNameAttribute()]
    [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
    public virtual extern string get_SubSampleStructureName([System.Runtime.InteropServices.InAttribute()] uint index);
  }
}
