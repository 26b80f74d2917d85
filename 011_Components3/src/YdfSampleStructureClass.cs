/*
 * Wraps a COM sample structure that is defined through InitNew plus AddField or AddFieldEx, and
 * that can be moved to and from a raw byte buffer. GetYdfBufferSize returns a 16-bit size.
 * WriteToYdfStructure and LoadFromYdfStructure each take a buffer by reference together with a
 * 16-bit size.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [ClassInterface(ClassInterfaceType.None), ComImport, TypeLibType(TypeLibTypeFlags.FCanCreate), Guid("36489C65-43B8-47AA-879F-F35B2147E6F1")]
    public class YdfSampleStructureClass : IYdfSampleStructure, YdfSampleStructure
    {
        // Methods
        [return: MarshalAs(UnmanagedType.BStr)]
        [SpecialName, MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        public virtual extern string get_FieldName([In] uint index);
        
        /// <summary>
        /// Like AddField, but it also takes a float unit multiplier and a 16-bit field count.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(24)]
        public virtual extern void AddFieldEx([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] float UnitMultiplier, [In] byte nVarType, [In] ushort FieldCount);
        
        /// <summary>
        /// pBuffer is passed by reference, so the component receives the address of its first byte;
        /// pass the first array element, as in ref buf[0], with bufferSize set no larger than
        /// buf.Length.
        /// </summary>
        [DispId(27), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern bool WriteToYdfStructure([In] ref byte pBuffer, [In] ushort bufferSize);
        
        [DispId(26), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ushort GetYdfBufferSize();
        
        [return: MarshalAs(UnmanagedType.Struct)]
        [DispId(28), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern object GetFieldNames([In] bool bAddPreffix);
        
        [MethodImpl(MethodImplOptions.InternalCall), DispId(25)]
        public virtual extern bool LoadFromYdfStructure([In] ref byte pBuffer, [In] ushort bufferSize);
        
        [DispId(23), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern void AddField([In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte nVarType);
        
        [MethodImpl(MethodImplOptions.InternalCall), DispId(21)]
        public virtual extern void InitNew([In] ushort Sin, [In, MarshalAs(UnmanagedType.BStr)] string szName, [In, MarshalAs(UnmanagedType.BStr)] string szType, [In] ushort burstDataSIN, [In] ushort parentDataSIN, [In] byte ExtraDataOrder);
    }
}
