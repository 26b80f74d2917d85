/*
 * Wraps a COM column object; each extern call is forwarded to that object to read or write values
 * by unsigned sample number, converted through a named unit.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// ComImport with this Guid makes new YdfColumnClass() create the COM object by that CLSID, and
    /// ClassInterfaceType.None means no class interface is generated, so only the implemented
    /// interfaces are exposed.
    /// </summary>
    [ComImport, ClassInterface(ClassInterfaceType.None), Guid("BEEFF8B9-A64A-4043-8553-8D763D4BECDD"), TypeLibType(TypeLibTypeFlags.FCanCreate)]
    public class YdfColumnClass : IYdfColumn, YdfColumn
    {
        // Methods
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object Read([In] uint sample, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName);
        /// <summary>
        /// sample and Count are passed through as unsigned 32-bit values, and the result comes back
        /// as a VARIANT that the runtime converts to a managed object, an array if the VARIANT
        /// holds a SAFEARRAY.
        /// </summary>
        [DispId(22), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ReadSafeArray([In] uint sample, [In] uint Count, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName);
        [DispId(23), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ReadSafeArray2([In] uint sample, [In] uint Count, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName, [In] byte peldetroType);
        /// <summary>
        /// pDestArray is passed as a COM interface pointer, so the component works on the caller's
        /// own object rather than on a copy.
        /// </summary>
        [DispId(21), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool ReadDoubleArray([In] uint sample, [In] uint Count, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName, [In, MarshalAs(UnmanagedType.Interface)] DoubleArray pDestArray);
        /// <summary>
        /// val is marshalled as a VARIANT, so the boxed type the caller passes decides the VARIANT
        /// type the component sees.
        /// </summary>
        [DispId(12), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool Write([In] uint sample, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName, [In, MarshalAs(UnmanagedType.Struct)] object val);
    }
}
