/*
 * Wraps a COM sample object that reads and writes field values by field name, element index and
 * unit. It also reaches nested content: bursts come back as YdfTable objects and sub-samples as
 * further YdfSample objects, each found either by index or by Sin. Names of fields, bursts and
 * sub-samples are read by unsigned index through indexed property accessors.
 */
namespace Components3
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    [Guid("6B48964C-C9A8-40E6-9310-FA33CDC36B5E"), TypeLibType(TypeLibTypeFlags.FCanCreate), ClassInterface(ClassInterfaceType.None), ComImport]
    public class YdfSampleClass : IYdfSample, YdfSample
    {
        [DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ReadField([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnit);
        /// <summary>
        /// Same arguments as ReadField plus one extra byte, nPeldetroType, passed through as is.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        [return: MarshalAs(UnmanagedType.Struct)]
        public virtual extern object ReadFieldEx([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In] byte nPeldetroType);
        /// <summary>
        /// The result is itself a YdfSample, so a caller can walk deeper levels by calling this
        /// again on it.
        /// </summary>
        [DispId(23), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfSample GetSubSampleBySin([In] ushort Sin);
        /// <summary>
        /// SpecialName accessor of an indexed Bursts property; the VARIANT index lets the caller
        /// choose the index type at run time.
        /// </summary>
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfTable get_Bursts([In, MarshalAs(UnmanagedType.Struct)] object index);
        /// <summary>
        /// The count is a 16-bit unsigned value, so it can only be 0 to 65535.
        /// </summary>
        [DispId(21), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern ushort GetElementCount([In, MarshalAs(UnmanagedType.BStr)] string sFieldName);
        [DispId(22), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfTable GetBurstBySin([In] ushort Sin);
        [DispId(6), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        [return: MarshalAs(UnmanagedType.Interface)]
        public virtual extern YdfSample get_SubSamples([In, MarshalAs(UnmanagedType.Struct)] object index);
        /// <summary>
        /// The write counterpart of ReadField, with val marshalled as a VARIANT.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        public virtual extern bool WriteField([In, MarshalAs(UnmanagedType.BStr)] string sFieldName, [In] uint index, [In, MarshalAs(UnmanagedType.BStr)] string szUnit, [In, MarshalAs(UnmanagedType.Struct)] object val);
        /// <summary>
        /// Accessor of an indexed FieldName property that takes an unsigned 32-bit index and
        /// returns the name as a BSTR converted to a string.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1), SpecialName]
        public virtual extern string get_FieldName([In] uint index);
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(4), MethodImpl(MethodImplOptions.InternalCall), SpecialName]
        public virtual extern string get_burstName([In] uint index);
        [return: MarshalAs(UnmanagedType.BStr)]
        [SpecialName, DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
        public virtual extern string get_SubSampleName([In] uint index);
    }
}
