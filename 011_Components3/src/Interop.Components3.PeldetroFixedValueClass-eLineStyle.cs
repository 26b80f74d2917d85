/*
 * Declares managed COM wrappers for a native type library: four coclass types whose every method
 * is an extern InternalCall that the runtime forwards to the COM object, then three interop
 * structs and ten enums. Type definitions are built on PeldetroTypeDefClass either as arrays
 * (InitArray, InitSimpleArray, InitFixedStringArray) or as structures (InitStructure and the Add
 * member calls), and can be gathered into PeldetroStructureDefSetClass. A definition hands out
 * PeldetroFixedValue objects through CreateDataObject, and a value object also accepts a
 * definition through Init. Values are read and written by path or index, with a unit string and a
 * one-byte type selector, while PeldetroUnitClass converts between named units. No state lives on
 * the managed side; all of it is held by the COM objects.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Components3
{
    /// <summary>
    /// Class PeldetroFixedValueClass
    /// Implements the following type library interfaces:
    ///    IPeldetroFixedValue
    ///    PeldetroFixedValue
    /// </summary>
    [ComConversionLoss, TypeLibType((short) 2), ClassInterface((short) 0), ComImport, Guid("EC1E8A86-90FC-4417-868C-6CC4F177D869")]
    public class PeldetroFixedValueClass : IPeldetroFixedValue, PeldetroFixedValue
    {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        public virtual extern void Init([In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef pDef);
        /// <summary>
        /// get_Value and set_Value share DispId 12, the COM pattern for a property getter and
        /// setter pair; this property takes the unit string as an argument. The value travels as a
        /// VARIANT both ways, so any boxed type the COM side accepts can be passed in pVal.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Struct)][DispId(12)]
        public virtual extern object get_Value([In, MarshalAs(UnmanagedType.BStr)] string szUnit);
        /// <summary>
        /// Keep this DispId equal to get_Value's; late-bound callers that assign the property reach
        /// the setter through that same id.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        public virtual extern void set_Value([In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In, MarshalAs(UnmanagedType.Struct)] object pVal);
        /// <summary>
        /// peldetroType is a single byte naming the data type wanted for the result. The result comes
        /// back as a VARIANT rather than a typed value.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Struct)][DispId(13)]
        public virtual extern object get_ValueEx([In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte peldetroType);
        /// <summary>
        /// GetArrayEx takes the same unit and type-selector arguments as get_ValueEx but has its
        /// own DispId 14, and its result is also a VARIANT, so callers must unwrap the returned
        /// object themselves.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Struct)][DispId(14)]
        public virtual extern object GetArrayEx([In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte peldetroType);
        /// <summary>
        /// get_At and set_At share DispId 23 as an indexed property. The index is a VARIANT, so a
        /// boxed number or string can be passed as far as the COM side allows, and the result is
        /// another PeldetroFixedValue, so calls can be chained, for example
        /// value.get_At(0).get_At(1).
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)][DispId(23)]
        public virtual extern PeldetroFixedValue get_At([In, MarshalAs(UnmanagedType.Struct)] object index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(23)]
        public virtual extern void set_At([In, MarshalAs(UnmanagedType.Struct)] object index, [In, MarshalAs(UnmanagedType.Interface)] PeldetroFixedValue pVal);
        /// <summary>
        /// get_Name takes a ushort index, so unlike get_At it cannot be given a string or a
        /// negative number; indexes range from 0 to 65535 at most.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)][DispId(25)]
        public virtual extern string get_Name([In] ushort index);
        /// <summary>
        /// ReadFromBuffer reports its outcome as a bool, which callers should check in addition to
        /// handling any COM exception the call raises.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(26)]
        public virtual extern bool ReadFromBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer pBuffer);
        /// <summary>
        /// Get, Set, GetBool and Has all address a member by a path string instead of an index. Get
        /// also takes a unit and the same one-byte type selector as get_ValueEx and returns a
        /// VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Struct)][DispId(27)]
        public virtual extern object Get([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte peldetroType);
        /// <summary>
        /// Set has no type selector, so the runtime type of the boxed val is what the COM side
        /// receives.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(28)]
        public virtual extern void Set([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In, MarshalAs(UnmanagedType.Struct)] object val);
        /// <summary>
        /// GetBool passes defaultValue to the COM side along with the path and returns a plain bool
        /// rather than a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(30)]
        public virtual extern bool GetBool([In, MarshalAs(UnmanagedType.BStr)] string szPath, [In] bool defaultValue);
        /// <summary>
        /// Has returns a bool for a path in the same string form used by Get, Set and GetBool, so a
        /// path can be tested before it is used.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(31)]
        public virtual extern bool Has([In, MarshalAs(UnmanagedType.BStr)] string szPath);
    }
    /// <summary>
    /// Class PeldetroStructureDefSetClass
    /// Implements the following type library interfaces:
    ///    IPeldetroStructureDefSet
    ///    PeldetroStructureDefSet
    /// </summary>
    [TypeLibType((short) 2), ClassInterface((short) 0), Guid("43EEFE18-C4F9-4195-80A0-3B53501C5BC3"), ComImport]
    public class PeldetroStructureDefSetClass : IPeldetroStructureDefSet, PeldetroStructureDefSet
    {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)][DispId(2)]
        public virtual extern IPeldetroTypeDef get_Item([In, MarshalAs(UnmanagedType.Struct)] object index);
        /// <summary>
        /// Definitions in the set can be fetched by get_Item with a VARIANT index or by GetByAlias
        /// with a name; both return the IPeldetroTypeDef view.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)][DispId(6)]
        public virtual extern IPeldetroTypeDef GetByAlias([In, MarshalAs(UnmanagedType.BStr)] string szName);
        /// <summary>
        /// Add takes an IPeldetroTypeDef, so a PeldetroTypeDefClass instance can be passed directly
        /// because it implements that interface.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(11)]
        public virtual extern void Add([In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef pStructureDef);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(21)]
        public virtual extern void Reset();
        /// <summary>
        /// The ref byte parameter marshals as a pointer to one byte, so callers pass ref buffer[0]
        /// and the length in Size, and the COM side reads onward from that address. Size must not
        /// exceed the array length, a 70000-byte buffer cannot be described in one call, and an
        /// empty array throws IndexOutOfRangeException at buffer[0] before any call is made.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(32)]
        public virtual extern bool ReadFromPeldetroResourceBuffer([In] ref byte data, [In] ushort Size);
        /// <summary>
        /// Writing takes a BinaryBuffer object rather than a raw byte reference and size pair.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(33)]
        public virtual extern bool WriteToPeldetroResourceBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer buffer);
    }
    /// <summary>
    /// Class PeldetroTypeDefClass
    /// Implements the following type library interfaces:
    ///    IPeldetroStructureDef
    ///    PeldetroTypeDef
    ///    IPeldetroArrayDef
    ///    IPeldetroTypeDef
    /// </summary>
    [TypeLibType((short) 2), ComImport, Guid("9EF0C079-A233-4CE0-8688-6B0A598260CC"), ClassInterface((short) 0)]
    public class PeldetroTypeDefClass : IPeldetroStructureDef, PeldetroTypeDef, IPeldetroArrayDef, IPeldetroTypeDef
    {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)][DispId(9)]
        public virtual extern PeldetroFixedValue CreateDataObject();
        /// <summary>
        /// CalculateDataSize returns nothing; the only size readers declared here are the DataSize
        /// properties on the interface views, which return a ushort.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(10)]
        public virtual extern void CalculateDataSize();
        /// <summary>
        /// This has the same layout rule as ReadFromPeldetroResourceBuffer: a reference to the first
        /// byte plus a ushort length, so at most 65535 bytes.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(11)]
        public virtual extern bool ReadFromPeldetroBuffer([In] ref byte data, [In] ushort Size);
        /// <summary>
        /// As on the set class, reading uses a ref byte with a ushort length while writing goes
        /// through a BinaryBuffer object.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime), DispId(12)]
        public virtual extern bool WriteToPeldetroBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer buffer);
        /// <summary>
        /// TypeSize takes a one-byte data type code and returns a uint, a wider type than the
        /// ushort DataSize on the interface views.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(13)]
        public virtual extern uint TypeSize([In] byte nDataType);
        /// <summary>
        /// The array initialisers use DispIds 111 to 113 and the structure members 205 and 211 to
        /// 215, with AddMember at 213 declared before AddSimpleMember at 212; late-bound callers
        /// find members by these ids, not by declaration order, so the ids must stay fixed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(111)]
        public virtual extern void InitArray([In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef elemType, [In] ushort elemCount);
        /// <summary>
        /// InitSimpleArray's argument order is type, unit, multiplier, count, while AddSimpleArray
        /// puts the count before the unit; because count is a ushort and unit a string, positional
        /// arguments copied from one to the other will not compile.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(112)]
        public virtual extern void InitSimpleArray([In] byte nDataType, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier, [In] ushort elemCount);
        /// <summary>
        /// Both DataSize and elemCount are ushort, so neither the per-element string size nor the
        /// element count can exceed 65535.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(113)]
        public virtual extern void InitFixedStringArray([In] ushort DataSize, [In] ushort elemCount);
        /// <summary>
        /// get_Members takes a VARIANT index and returns the member's own IPeldetroTypeDef, so
        /// nested structures and arrays can be walked with repeated calls.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)][DispId(205)]
        public virtual extern IPeldetroTypeDef get_Members([In, MarshalAs(UnmanagedType.Struct)] object index);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(211)]
        public virtual extern void InitStructure([In, MarshalAs(UnmanagedType.BStr)] string szName);
        /// <summary>
        /// AddMember accepts a whole IPeldetroTypeDef, which lets a previously built structure or
        /// array become a member; the other Add methods build simple, fixed-string or simple-array
        /// members from scalar arguments.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(213)]
        public virtual extern void AddMember([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef memberType);
        /// <summary>
        /// UnitMultiplier is a float and carries only about seven significant digits, so a factor
        /// such as 0.000123456789 is rounded when passed.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(212)]
        public virtual extern void AddSimpleMember([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] byte nDataType, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(214)]
        public virtual extern void AddFixedStringMember([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] ushort DataSize);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(215)]
        public virtual extern void AddSimpleArray([In, MarshalAs(UnmanagedType.BStr)] string szName, [In] byte nDataType, [In] ushort elemCount, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier);
        /// <summary>
        /// The members below are explicit implementations for the IPeldetroArrayDef view. Calls made
        /// through that interface land here, while the public methods above serve the class
        /// interface. Each interface needs its own declarations, even where names and signatures
        /// match.
        /// </summary>
        extern byte IPeldetroArrayDef.DataType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        /// <summary>
        /// IsStructure, IsArray, IsFixedString and IsNumeric are separate flags read from the COM
        /// object; nothing on the managed side ties them to one another.
        /// </summary>
        extern bool IPeldetroArrayDef.IsStructure { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern bool IPeldetroArrayDef.IsArray { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern bool IPeldetroArrayDef.IsFixedString { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern bool IPeldetroArrayDef.IsNumeric { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern ushort IPeldetroArrayDef.DataSize { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        /// <summary>
        /// The BSTR returned by the COM object is converted to a managed string by the marshaller.
        /// </summary>
        extern string IPeldetroArrayDef.UnitName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)] get; }
        extern float IPeldetroArrayDef.UnitMultiplier { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
        extern PeldetroFixedValue IPeldetroArrayDef.CreateDataObject();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        extern void IPeldetroArrayDef.CalculateDataSize();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        extern bool IPeldetroArrayDef.ReadFromPeldetroBuffer([In] ref byte data, [In] ushort Size);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IPeldetroArrayDef.WriteToPeldetroBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer buffer);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        extern uint IPeldetroArrayDef.TypeSize([In] byte nDataType);
        /// <summary>
        /// ElementCount and ElementType exist only on the array view. IPeldetroTypeDef has no
        /// counterpart for them.
        /// </summary>
        extern ushort IPeldetroArrayDef.ElementCount { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)] get; }
        /// <summary>
        /// ElementType is declared as IPeldetroTypeDef, the same interface InitArray takes as
        /// elemType.
        /// </summary>
        extern IPeldetroTypeDef IPeldetroArrayDef.ElementType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)] get; }
        /// <summary>
        /// These array initialisers keep the same argument order as the public ones above.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        extern void IPeldetroArrayDef.InitArray([In, MarshalAs(UnmanagedType.Interface)] IPeldetroTypeDef elemType, [In] ushort elemCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        extern void IPeldetroArrayDef.InitSimpleArray([In] byte nDataType, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier, [In] ushort elemCount);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        extern void IPeldetroArrayDef.InitFixedStringArray([In] ushort DataSize, [In] ushort elemCount);
        /// <summary>
        /// These are explicit implementations for the IPeldetroTypeDef view. They repeat the
        /// IPeldetroArrayDef members one for one.
        /// </summary>
        extern byte IPeldetroTypeDef.DataType { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern bool IPeldetroTypeDef.IsStructure { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern bool IPeldetroTypeDef.IsArray { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern bool IPeldetroTypeDef.IsFixedString { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern bool IPeldetroTypeDef.IsNumeric { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern ushort IPeldetroTypeDef.DataSize { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        extern string IPeldetroTypeDef.UnitName { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)] get; }
        extern float IPeldetroTypeDef.UnitMultiplier { [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)] get; }
        /// <summary>
        /// Code holding a PeldetroTypeDefClass reference sees only the public methods; DataType,
        /// DataSize, UnitName and the Is flags can only be read after a cast to one of the two
        /// interface views.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
        extern PeldetroFixedValue IPeldetroTypeDef.CreateDataObject();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        extern void IPeldetroTypeDef.CalculateDataSize();
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        extern bool IPeldetroTypeDef.ReadFromPeldetroBuffer([In] ref byte data, [In] ushort Size);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
        extern bool IPeldetroTypeDef.WriteToPeldetroBuffer([In, MarshalAs(UnmanagedType.Interface)] BinaryBuffer buffer);
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
        extern uint IPeldetroTypeDef.TypeSize([In] byte nDataType);
    }
    /// <summary>
    /// Class PeldetroUnitClass
    /// Implements the following type library interfaces:
    ///    IPeldetroUnit
    ///    PeldetroUnit
    /// </summary>
    [Guid("A3CF2FC6-9F2E-481B-B2F5-B9C546DD6134"), ClassInterface((short) 0), ComImport, TypeLibType((short) 2)]
    public class PeldetroUnitClass : IPeldetroUnit, PeldetroUnit
    {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)][DispId(11)]
        public virtual extern Collection GetRelatedUnits([In, MarshalAs(UnmanagedType.BStr)] string sUnitName);
        /// <summary>
        /// GetConversion returns a bool separately from the pMul, pOff and passThru out parameters,
        /// so read the bool before relying on the other three.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(12)]
        public virtual extern bool GetConversion([In, MarshalAs(UnmanagedType.BStr)] string sSrcUnitName, [In, MarshalAs(UnmanagedType.BStr)] string sDestUnitName, out double pMul, out double pOff, out bool passThru);
        /// <summary>
        /// Convert returns a double directly and, unlike GetConversion, has no success flag.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime), DispId(13)]
        public virtual extern double Convert([In, MarshalAs(UnmanagedType.BStr)] string sSrcUnitName, [In, MarshalAs(UnmanagedType.BStr)] string sDestUnitName, [In] double val);
    }
    /// <summary>
    /// Structure _FILETIME
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=4)]
    public struct _FILETIME
    {
        /// <summary>
        /// Pack=4 keeps the struct at 8 bytes with 4-byte alignment. The two halves form one 64-bit
        /// value as ((ulong)dwHighDateTime &lt;&lt; 32) | dwLowDateTime; for example high 1 and low
        /// 5 give 4294967301.
        /// </summary>
        public uint dwLowDateTime;
        public uint dwHighDateTime;
    }

    /// <summary>
    /// Structure _LARGE_INTEGER
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct _LARGE_INTEGER
    {
        /// <summary>
        /// A single signed 64-bit field, 8 bytes long and aligned to 8 by Pack=8.
        /// </summary>
        public long QuadPart;
    }

    /// <summary>
    /// Structure _ULARGE_INTEGER
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack=8)]
    public struct _ULARGE_INTEGER
    {
        /// <summary>
        /// The unsigned counterpart of _LARGE_INTEGER with the same size and packing; values above
        /// long.MaxValue fit here but not there.
        /// </summary>
        public ulong QuadPart;
    }

    /// <summary>
    /// Enumeration eAsyncJobState
    /// </summary>
    [Guid("B1C9A3E4-C5B6-492B-B485-6D8835428B0F")]
    public enum eAsyncJobState
    {
        /// <summary>
        /// Each enum carries a Guid to match its identity in the type library, and the numbers are
        /// what cross the COM boundary, so they must not change. kAsyncState_Idle is 0, so an unset
        /// field of this type reads as idle.
        /// </summary>
        kAsyncState_Idle = 0,
        kAsyncState_Running = 1,
        kAsyncState_Ready = 2,
        kAsyncState_Error = 3
    }

    /// <summary>
    /// Enumeration eAxisAlignment
    /// </summary>
    [Guid("F4B91EAA-580A-421B-8F60-0D4F5B663CAF")]
    public enum eAxisAlignment
    {
        /// <summary>
        /// Values run 0 to 3, so an unset field reads as kAxis_LeftAligned.
        /// </summary>
        kAxis_LeftAligned = 0,
        kAxis_RightAligned = 1,
        kAxis_TopAligned = 2,
        kAxis_BottomAligned = 3
    }

    /// <summary>
    /// Enumeration eConnectionProtocol
    /// </summary>
    [Guid("279CF174-7E55-402F-9F74-1980D23A78D2")]
    public enum eConnectionProtocol
    {
        /// <summary>
        /// No member has value 0, so default(eConnectionProtocol) has no name and Enum.IsDefined
        /// returns false for it. kConnectionProtocol_Unknown is 0x10, that is 16, leaving 4 to 15
        /// unnamed.
        /// </summary>
        kConnectionProtocol_Ycp = 1,
        kConnectionProtocol_Ascii = 2,
        kConnectionProtocol_Other = 3,
        kConnectionProtocol_Unknown = 0x10
    }

    /// <summary>
    /// Enumeration eConnectionState
    /// </summary>
    [Guid("DEE17295-060D-4595-8EDB-470A95821E23")]
    public enum eConnectionState
    {
        /// <summary>
        /// States 1 to 3 are consecutive and kConnectionState_Error jumps to 0x10, which is 16; an
        /// unset field holds 0, which matches no member.
        /// </summary>
        kConnectionState_Detecting = 1,
        kConnectionState_SensorFound = 2,
        kConnectionState_SensorNotFound = 3,
        kConnectionState_Error = 0x10
    }

    /// <summary>
    /// Enumeration eConnectionType
    /// </summary>
    [Guid("85AFAF75-22AA-4671-AC81-AD6DCDAA0D92")]
    public enum eConnectionType
    {
        /// <summary>
        /// Values run 1 to 6 with no zero member, so a zeroed field of this type matches none of
        /// them.
        /// </summary>
        kConnectionType_Serial = 1,
        kConnectionType_Usb = 2,
        kConnectionType_Bluetooth = 3,
        kConnectionType_Tcp = 4,
        kConnectionType_Pipe = 5,
        kConnectionType_Taltevan24 = 6
    }

    /// <summary>
    /// Enumeration eDateLabelFormat
    /// </summary>
    [Guid("0F0E421A-ABC6-4F51-BDE0-0D481853B291")]
    public enum eDateLabelFormat
    {
        /// <summary>
        /// kMDY_Start shares 0 with kMMDDYYYY and kDMY_Start shares 100 with kDDMMYYYY, so those
        /// values each have two names and ToString may print either. The hex values continue the
        /// decimal series: 0x65 is 101, 0x66 is 102 and 0x12d is 301, so integer division by 100
        /// separates the groups, for example 101 / 100 is 1 and 301 / 100 is 3.
        /// </summary>
        kMDY_Start = 0,
        kMMDDYYYY = 0,
        kMMMDDYYYY = 1,
        kMMMMDDYYYY = 2,
        kDMY_Start = 100,
        kDDMMYYYY = 100,
        kDDMMMYYYY = 0x65,
        kDDMMMMYYYY = 0x66,
        kTimeSpan = 0x12d
    }

    /// <summary>
    /// Enumeration eDragType
    /// </summary>
    [Guid("BEA8AD84-EDC0-4E69-98A5-5D77788FE74F")]
    public enum eDragType
    {
        /// <summary>
        /// kDragNone is 0, so an unset field means no drag; the shapes follow in steps of one up to
        /// kDragYLine at 8.
        /// </summary>
        kDragNone = 0,
        kDragPoint = 1,
        kDragLine = 2,
        kDragRectangle = 3,
        kDragCircle = 4,
        kDragXArea = 5,
        kDragYArea = 6,
        kDragXLine = 7,
        kDragYLine = 8
    }

    /// <summary>
    /// Enumeration eFillStyle
    /// </summary>
    [Guid("DF7D02A8-B996-4D6D-9792-1941141C9DB0")]
    public enum eFillStyle
    {
        /// <summary>
        /// kFillStyleMin and kFillStyleMax alias the first and last styles, 0 and 7, so a test Min
        /// &lt;= v &lt;= Max accepts eight values; a style added after kFillStyleNone would fall
        /// outside that range unless kFillStyleMax moved with it.
        /// </summary>
        kFillStyleMin = 0,
        kFillStyleSolid = 0,
        kFillStyleHorizontal = 1,
        kFillStyleVertical = 2,
        kFillStyleFDiagonal = 3,
        kFillStyleBDiagonal = 4,
        kFillStyleCross = 5,
        kFillStyleDiagCross = 6,
        kFillStyleNone = 7,
        kFillStyleMax = 7
    }

    /// <summary>
    /// Enumeration eLegendPosition
    /// </summary>
    [Guid("207C8186-A2EC-4477-B281-ACBCD59E1462")]
    public enum eLegendPosition
    {
        /// <summary>
        /// kLegendPos_Hidden is 4, after the four corner positions 0 to 3.
        /// </summary>
        kLegendPos_TopLeft = 0,
        kLegendPos_TopRight = 1,
        kLegendPos_BottomLeft = 2,
        kLegendPos_BottomRight = 3,
        kLegendPos_Hidden = 4
    }

    /// <summary>
    /// Enumeration eLineStyle
    /// </summary>
    [Guid("4971D143-0FA1-41CD-B757-305D8ACEB3B4")]
    public enum eLineStyle
    {
        /// <summary>
        /// kStyleMin and kStyleMax alias kSolid (0) and kDashDotDot (4), giving five styles in the
        /// range, while Enum.GetNames lists seven names because the aliases count as names of their
        /// own.
        /// </summary>
        kStyleMin = 0,
        kSolid = 0,
        kDashed = 1,
        kDotted = 2,
        kDashDot = 3,
        kDashDotDot = 4,
        kStyleMax = 4
    }
}
