/*
 * Wraps a COM accessor that stores a multiplier and offset pair, set together and read back
 * together, and exposes a read-only TargetBadValue returned as a VARIANT.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [TypeLibType(TypeLibTypeFlags.FCanCreate), ComImport, ClassInterface(ClassInterfaceType.None), Guid("79F1630E-D39B-4C76-93D8-5A192C004898")]
    public class YdfFastAccessorClass : IYdfFastAccessor, YdfFastAccessor
    {
        // Methods
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        public virtual extern void GetConversion(out double pMul, out double pOff);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        public virtual extern void SetConversion([In] double nMul, [In] double nOff);
        public virtual extern object TargetBadValue
        {
            [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }
    }
}
