/*
 * Declares a COM interface over IUnknown for calling native routines; with PreserveSig on each
 * member, native return values such as pointers and bools reach the caller unchanged rather than
 * as HRESULTs turned into exceptions.
 */
using System;
using System.Runtime.InteropServices;

namespace DRAROVIO
{

    [
    ComImport,
        System.Runtime.InteropServices.Guid("F08E1777-6964-4114-9CDF-304451404DBF"),
        System.Runtime.InteropServices.InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)
    ]
    public interface ILangIntf
    {
        /// <summary>
        /// Declaration order sets the vtable slot each method binds to, so inserting, removing or
        /// reordering any member shifts every method after it.
        /// </summary>
        [PreserveSig()]
        void Destroy();
        [PreserveSig()]
        IntPtr ls(IntPtr hi, int id);
        [PreserveSig()]
        IntPtr lsd(IntPtr hi, int id);
        [PreserveSig()]
        IntPtr lf(IntPtr hi, int[] ids);
        [PreserveSig()]
        void SetPrivotixLanguage();
        [PreserveSig()]
        void SetActLanguage(int id);
        [PreserveSig()]
        int GetLanguageCount();
        [PreserveSig()]
        IntPtr GetLangInfo(int idx, IntPtr langInfo);

        [PreserveSig()]
        void mt_1();
        /// <summary>
        /// Native code writes the ANSI string into the caller's buffer, and size must not exceed
        /// its capacity.
        /// </summary>
        [PreserveSig()]
        bool lsb(IntPtr hi, int id, [MarshalAs(UnmanagedType.LPStr)] System.Text.StringBuilder buffer, int size);

        //
        // Unicode versions of the above
        //
        [PreserveSig()]
        IntPtr lsw(IntPtr hi, int id);
        [PreserveSig()]
        IntPtr lsdw(IntPtr hi, int id);
        [PreserveSig()]
        IntPtr lfw(IntPtr hi, IntPtr ids);
        [PreserveSig()]
        void mt_2();
        /// <summary>
        /// The buffer is a raw pointer, so the caller allocates and frees it, and size must fit
        /// within it.
        /// </summary>
        [PreserveSig()]
        bool lsbw(IntPtr hi, int id, IntPtr buffer, int size);
        [PreserveSig()]
        IntPtr GetLangInfoW(int idx);
    }
}
