using System;
using System.Runtime.InteropServices;
using System.Collections.Specialized;
namespace CALDAREX.Windows
{
/// <summary>
/// Static holder for the native serial and file declarations; every import binds to coredll.dll,
/// the Windows CE system library.
/// </summary>
public class Win32Api
{
/// <summary>
/// Field order mirrors the native DCB layout, since the struct is passed by ref to GetCommState and
/// SetCommState; adding, removing or reordering fields shifts every later member.
/// </summary>
public struct DCB
{
/// <summary>
/// Callers set this to the struct size before GetCommState; Open uses 40.
/// </summary>
internal uint DCBLength;
internal uint BaudRate;
/// <summary>
/// One 32-bit word holding the packed DCB bit fields; the properties below read and write it
/// through masks and sections built in bit order from bit 0 upward.
/// </summary>
BitVector32 Flags;
ushort wReserved;
internal ushort XonLim;
internal ushort XoffLim;
internal byte ByteSize;
internal Parity Parity;
internal StopBits StopBits;
internal sbyte XonChar;
internal sbyte XoffChar;
internal sbyte ErrorChar;
internal sbyte EofChar;
internal sbyte EvtChar;
ushort wReserved1;
#region FLAGS
static readonly int fBinary = BitVector32.CreateMask();
public bool Binary { get { return Flags[DCB.fBinary]; } set { Flags[DCB.fBinary] = value; } }
static readonly int fParity = BitVector32.CreateMask(fBinary);
public bool CheckParity { get { return Flags[DCB.fParity]; } set { Flags[DCB.fParity] = value; } }
static readonly int fOutxCtsFlow = BitVector32.CreateMask(fParity);
public bool OutxCtsFlow { get { return Flags[DCB.fOutxCtsFlow]; } set { Flags[DCB.fOutxCtsFlow] = value; } }
static readonly int fOutxDsrFlow = BitVector32.CreateMask(fOutxCtsFlow);
public bool OutxDsrFlow { get { return Flags[DCB.fOutxDsrFlow]; } set { Flags[DCB.fOutxDsrFlow] = value; } }
/// <summary>
/// DtrControl is a two-bit field placed after the first four one-bit flags, so it takes bits 4 and
/// 5; the section maximum of 2 limits it to values 0 to 2.
/// </summary>
static readonly BitVector32.Section fDtrControl = BitVector32.CreateSection(1 << 1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1)))));
public DtrControl DtrControl { get { return (DtrControl)Flags[DCB.fDtrControl]; } set { Flags[DCB.fDtrControl] = (int)value; } }
/// <summary>
/// Two extra masks step past the two DtrControl bits, so DsrSensitivity lands on bit 6 right after
/// the section.
/// </summary>
static readonly int fDsrSensitivity = BitVector32.CreateMask(BitVector32.CreateMask(BitVector32.CreateMask(fOutxDsrFlow)));
public bool DsrSensitivity { get { return Flags[DCB.fDsrSensitivity]; } set { Flags[DCB.fDsrSensitivity] = value; } }
static readonly int fTXContinueOnXoff = BitVector32.CreateMask(fDsrSensitivity);
public bool TxContinueOnXoff { get { return Flags[DCB.fTXContinueOnXoff]; } set { Flags[DCB.fTXContinueOnXoff] = value; } }
static readonly int fOutX = BitVector32.CreateMask(fTXContinueOnXoff);
public bool OutX { get { return Flags[DCB.fOutX]; } set { Flags[DCB.fOutX] = value; } }
static readonly int fInX = BitVector32.CreateMask(fOutX);
public bool InX { get { return Flags[DCB.fInX]; } set { Flags[DCB.fInX] = value; } }
static readonly int fErrorChar = BitVector32.CreateMask(fInX);
public bool ReplaceErrorChar { get { return Flags[DCB.fErrorChar]; } set { Flags[DCB.fErrorChar] = value; } }
static readonly int fNull = BitVector32.CreateMask(fErrorChar);
public bool Null { get { return Flags[DCB.fNull]; } set { Flags[DCB.fNull] = value; } }
/// <summary>
/// RtsControl is a two-bit section (maximum 3) chained after six one-bit sections that follow
/// DtrControl, which puts it at bits 12 and 13.
/// </summary>
static readonly BitVector32.Section fRtsControl = BitVector32.CreateSection(3, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, BitVector32.CreateSection(1, fDtrControl)))))));
public RtsControl RtsControl { get { return (RtsControl)Flags[DCB.fRtsControl]; } set { Flags[DCB.fRtsControl] = (int)value; } }
/// <summary>
/// Three masks past fNull skip the two RtsControl bits, so AbortOnError lands on bit 14.
/// </summary>
static readonly int fAbortOnError = BitVector32.CreateMask(BitVector32.CreateMask(BitVector32.CreateMask(fNull)));
public bool AbortOnError { get { return Flags[DCB.fAbortOnError]; } set { Flags[DCB.fAbortOnError] = value; } }
#endregion
}
/// <summary>
/// see Win32 API COMMTIMEOUTS structure
/// </summary>
public struct COMMTIMEOUTS
{
/// <summary>
/// see Win32 API COMMTIMEOUTS structure ReadIntervalTimeout
/// </summary>
public uint ReadIntervalTimeout;
/// <summary>
/// see Win32 API COMMTIMEOUTS structure ReadTotalTimeoutMultiplier
/// </summary>
public uint ReadTotalTimeoutMultiplier;
/// <summary>
/// see Win32 API COMMTIMEOUTS structure ReadTotalTimeoutConstant
/// </summary>
public uint ReadTotalTimeoutConstant;
/// <summary>
/// see Win32 API COMMTIMEOUTS structure WriteTotalTimeoutMultiplier
/// </summary>
public uint WriteTotalTimeoutMultiplier;
/// <summary>
/// see Win32 API COMMTIMEOUTS structure WriteTotalTimeoutConstant
/// </summary>
public uint WriteTotalTimeoutConstant;
}
/// <summary>
/// Filled by ClearCommError; Flags carries the hold and status bits named by the constants below,
/// and the two counts give bytes waiting in the input and output queues.
/// </summary>
public struct COMSTAT
{
public uint Flags;
public const uint fCtsHold = 0x00000001;
public const uint fDsrHold = 0x00000002;
public const uint fRlsdHold = 0x00000004;
public const uint fXoffHold = 0x00000008;
public const uint fXoffSent = 0x00000010;
public const uint fEof = 0x00000020;
public const uint fTxim = 0x00000040;
public uint cbInQue;
public uint cbOutQue;
}
/// <summary>
/// The values are plain codes passed one at a time to EscapeCommFunction; they overlap as bits, so
/// they are never combined.
/// </summary>
[Flags]
public enum ExtendedCommFunctions : uint
{
SETXOFF = 1,
SETXON = 2,
SETRTS = 3,
CLRRTS = 4,
SETDTR = 5,
CLRDTR = 6,
SETBREAK = 8,
CLRBREAK = 9,
}
public enum DtrControl
{
Disable = 0,
Enable = 1,
Handshake = 2
}
public enum RtsControl
{
Disable = 0,
Enable = 1,
Handshake = 2,
Toggle = 3
}
/// <summary>
/// Byte-sized so the field fills a single byte in DCB, matching the native layout.
/// </summary>
public enum Parity : byte
{
None = 0,
Odd = 1,
Even = 2,
Mark = 3,
Space = 4
}
/// <summary>
/// Byte-sized for the DCB layout; 0, 1 and 2 stand for one, one and a half and two stop bits.
/// </summary>
public enum StopBits : byte
{
One = 0,
OnePointFive = 1,
Two = 2
}
[Flags]
public enum EFileAccess : uint
{
AccessSystemSecurity = 0x1000000,
MaximumAllowed = 0x2000000,
Delete = 0x10000,
ReadControl = 0x00020000,
WriteDAC = 0x40000,
WriteOwner = 0x80000,
Synchronize = 0x100000,
StandardRightsRequired = 0xF0000,
StandardRightsRead = ReadControl,
StandardRightsWrite = ReadControl,
StandardRightsExecute = ReadControl,
StandardRightsAll = 0x1F0000,
SpecificRightsAll = 0xFFFF,
FILE_READ_DATA = (0x0001),
FILE_LIST_DIRECTORY = (0x0001),
FILE_WRITE_DATA = (0x0002),
FILE_ADD_FILE = (0x0002),
FILE_APPEND_DATA = (0x0004),
FILE_ADD_SUBDIRECTORY = (0x0004),
FILE_CREATE_PIPE_INSTANCE = (0x0004),
FILE_READ_EA = (0x0008),
FILE_WRITE_EA = (0x0010),
FILE_EXECUTE = (0x0020),
FILE_TRAVERSE = (0x0020),
FILE_DELETE_CHILD = (0x0040),
FILE_READ_ATTRIBUTES = (0x0080),
FILE_WRITE_ATTRIBUTES = (0x0100),
GenericRead = 0x80000000,
GenericWrite = 0x40000000,
GenericExecute = 0x20000000,
GenericAll = 0x10000000,
SPECIFIC_RIGHTS_ALL = 0x0000FFFF,
FILE_ALL_ACCESS = StandardRightsRequired | Synchronize | 0x1FF,
FILE_GENERIC_READ = StandardRightsRead | FILE_READ_DATA | FILE_READ_ATTRIBUTES | FILE_READ_EA | Synchronize,
FILE_GENERIC_WRITE = StandardRightsWrite | FILE_WRITE_DATA | FILE_WRITE_ATTRIBUTES | FILE_WRITE_EA | FILE_APPEND_DATA | Synchronize,
FILE_GENERIC_EXECUTE = StandardRightsExecute | FILE_READ_ATTRIBUTES | FILE_EXECUTE | Synchronize
}
[Flags]
public enum EFileShare : uint
{
None = 0x00000000,
/// <summary>Enables subsequent open operations on an object to request read access. 
/// Otherwise, other processes cannot open the object if they request read access. 
/// If this flag is not specified, but the object has been opened for read access, the function fails.</summary>
Read = 0x00000001,
/// <summary>Enables subsequent open operations on an object to request write access. 
/// Otherwise, other processes cannot open the object if they request write access. 
/// If this flag is not specified, but the object has been opened for write access, the function fails.</summary>
Write = 0x00000002,
/// <summary>Enables subsequent open operations on an object to request delete access. 
/// Otherwise, other processes cannot open the object if they request delete access.
/// If this flag is not specified, but the object has been opened for delete access, the function fails.</summary>
Delete = 0x00000004
}
[Flags]
public enum EFileAttributes : uint
{
Readonly = 0x00000001,
Hidden = 0x00000002,
System = 0x00000004,
Directory = 0x00000010,
Archive = 0x00000020,
Device = 0x00000040,
Normal = 0x00000080,
Temporary = 0x00000100,
SparseFile = 0x00000200,
ReparsePoint = 0x00000400,
Compressed = 0x00000800,
Offline = 0x00001000,
NotContentIndexed = 0x00002000,
Encrypted = 0x00004000,
Write_Through = 0x80000000,
Overlapped = 0x40000000,
NoBuffering = 0x20000000,
RandomAccess = 0x10000000,
SequentialScan = 0x08000000,
DeleteOnClose = 0x04000000,
BackupSemantics = 0x02000000,
PosixSemantics = 0x01000000,
OpenReparsePoint = 0x00200000,
OpenNoRecall = 0x00100000,
FirstPipeInstance = 0x00080000
}
public enum ECreationDisposition : uint
{
/// <summary>
/// Creates a new file, only if it does not already exist.
/// If the specified file exists, the function fails and the last-error code is set to ERROR_FILE_EXISTS (80).
/// If the specified file does not exist and is a valid path to a writable location, a new file is created.
/// </summary>
New = 1,
/// <summary>
/// Creates a new file, always.
/// If the specified file exists and is writable, the function overwrites the file, the function succeeds, and last-error code is set to ERROR_ALREADY_EXISTS (183).
/// If the specified file does not exist and is a valid path, a new file is created, the function succeeds, and the last-error code is set to zero.
/// </summary>
CreateAlways = 2,
/// <summary>
/// Opens a file or device, only if it exists.
/// If the specified file or device does not exist, the function fails and the last-error code is set to ERROR_FILE_NOT_FOUND (2).
/// </summary>
OpenExisting = 3,
/// <summary>
/// Opens a file, always.
/// If the specified file exists, the function succeeds and the last-error code is set to ERROR_ALREADY_EXISTS (183).
/// If the specified file does not exist and is a valid path to a writable location, the function creates a file and the last-error code is set to zero.
/// </summary>
OpenAlways = 4,
/// <summary>
/// Opens a file and truncates it so that its size is zero bytes, only if it exists.
/// If the specified file does not exist, the function fails and the last-error code is set to ERROR_FILE_NOT_FOUND (2).    
/// </summary>
TruncateExisting = 5
}
/// <summary>
/// Despite the name, this points at coredll.dll, where Windows CE exposes these functions.
/// </summary>
public const string kernel32dll = "coredll.dll";

[DllImport(kernel32dll, SetLastError=true)]
public static extern bool GetCommState( IntPtr hFile, ref DCB lpDCB );

[DllImport(kernel32dll, SetLastError=true)]
public static extern bool SetCommState( IntPtr hFile, ref DCB lpDCB );

[DllImport(kernel32dll, SetLastError=true)]
public static extern bool SetupComm( IntPtr hFile, uint dwInQueue, uint dwOutQueue );

[DllImport(kernel32dll, SetLastError=true)]
public static extern bool SetCommTimeouts(IntPtr hFile, [In] ref COMMTIMEOUTS lpCommTimeouts);

[DllImport(kernel32dll, SetLastError=true)]
public static extern bool SetCommMask( IntPtr hFile, uint dwEvtMask );

[DllImport(kernel32dll, SetLastError=true)]
public static extern bool ClearCommError(IntPtr hFile, out uint lpErrors, out COMSTAT lpStat);

[DllImport(kernel32dll, SetLastError=true)]
public static extern bool SetCommBreak( IntPtr hFile );

[DllImport(kernel32dll, SetLastError=true)]
public static extern bool ClearCommBreak( IntPtr hFile );

/// <summary>
/// Declared without SetLastError, so a failure leaves no error code for Win32Exception to read.
/// </summary>
[DllImport(kernel32dll)]
public static extern bool EscapeCommFunction( IntPtr hFile, ExtendedCommFunctions dwFunc );

/// <summary>
/// CreateFile returns this value, all bits set, on failure; handle checks compare against it.
/// </summary>
public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);

/// <summary>
/// Explicit wide-character entry point; the string is marshalled as UTF-16.
/// </summary>
[DllImport(kernel32dll, SetLastError = true, CharSet = CharSet.Unicode)]
public static extern IntPtr CreateFileW(
[MarshalAs(UnmanagedType.LPWStr)] string filename,
[MarshalAs(UnmanagedType.U4)] EFileAccess access,
[MarshalAs(UnmanagedType.U4)] EFileShare share,
IntPtr                    securityAttributes,
[MarshalAs(UnmanagedType.U4)] ECreationDisposition creationDisposition,
[MarshalAs(UnmanagedType.U4)] EFileAttributes flagsAndAttributes,
IntPtr           templateFile);

[DllImport(kernel32dll, SetLastError = true)]
public static extern IntPtr CreateFile(
[MarshalAs(UnmanagedType.LPWStr)] string filename,
[MarshalAs(UnmanagedType.U4)] EFileAccess access,
[MarshalAs(UnmanagedType.U4)] EFileShare share,
IntPtr                    securityAttributes,
[MarshalAs(UnmanagedType.U4)] ECreationDisposition creationDisposition,
[MarshalAs(UnmanagedType.U4)] EFileAttributes flagsAndAttributes,
IntPtr           templateFile);

[DllImport(kernel32dll, SetLastError = true)]
public static extern bool CloseHandle(IntPtr hHandle);

[DllImport(kernel32dll, SetLastError = true)]
public static extern bool FlushFileBuffers(IntPtr hFile);

[DllImport("coredll.dll", SetLastError=true)]
public static extern bool WriteFile(IntPtr hFile,
byte[]  lpBuffer,
uint    nNumberOfBytesToWrite,
out uint   lpNumberOfBytesWritten,
IntPtr lpOverlapped);

[DllImport("coredll.dll", SetLastError=true)]
public static extern bool ReadFile( IntPtr hFile,
byte[] lpBuffer,
uint nNumberOfBytesToRead,
out uint lpNumberOfBytesRead,
IntPtr lpOverlapped);
}

}
