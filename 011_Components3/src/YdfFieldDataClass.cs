/*
 * Wraps a COM object that reads and writes single values by unsigned index through a named unit,
 * with each value carried as a VARIANT.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None), Guid("70465012-635F-498B-B39C-89CF6C60C555"), TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport]
    public class YdfFieldDataClass : IYdfFieldData, YdfFieldData
    {
        // Methods
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object Read([In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName);
        /// <summary>
        /// val goes across as a VARIANT, so the boxed type the caller passes decides the VARIANT
        /// type the component receives.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern bool Write([In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnitName, [In, MarshalAs(UnmanagedType.Struct)] object val);
    }
}
