/*
 * Wraps a COM field object that InitNew sets up from a name, a unit, a data type code and a field
 * count; it then reports its unit name and whether a given unit is related to it.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("87896259-98FF-47FA-A2B1-AF4ED0702274"), ClassInterface(ClassInterfaceType.None), ComImport]
    public class YdfFieldClass : IYdfField, YdfField
    {
        [DispId(21), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool IsUnitRelated([In, MarshalAs(UnmanagedType.BStr)] string szUnit);
        /// <summary>
        /// nDataType is a single byte and nFieldCount is a 16-bit unsigned value, which caps the
        /// count at 65535.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(31)]
        public virtual extern void InitNew([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte nDataType, [In] ushort nFieldCount);
        public virtual extern string UnitName
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}
