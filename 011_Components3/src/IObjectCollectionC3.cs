/*
 * Imports a dual COM interface for an indexed collection of dispatch objects. The collection can
 * be filled, read, overwritten, cleared, trimmed and saved to or loaded from a file. Items come
 * back as plain IDispatch objects, so callers cast them to the interface they expect.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;

#pragma warning disable 0108 // new keyword hiding
#pragma warning disable 0114 // new keyword hiding

namespace Components3
{
#pragma warning disable 1591

   [ComImport]
   [TypeLibType( 4160)] // Dispatchable | Dual
   [Guid( "FC597054-FF63-4538-B258-4551C0F27BED")]
   public interface IObjectCollectionC3
   {
      /// <summary>
      /// Name lookup takes an unsigned position. At and Delete take a VARIANT (marshaled as
      /// Struct), so the index kinds they accept depend on the COM implementation.
      /// </summary>
      [DispId( 2)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
      string get_Name ( [In] uint nIndex);

      [DispId( 3)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.IDispatch)]
      object get_At ( [In, MarshalAs( UnmanagedType.Struct)] object vIndex);

      /// <summary>
      /// set_At shares DispId 3 with get_At because the two are the write and read halves of one
      /// indexed property.
      /// </summary>
      [DispId( 3)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void set_At ( [In, MarshalAs( UnmanagedType.Struct)] object vIndex, 
                   [In, MarshalAs( UnmanagedType.IDispatch)] object pVal);

      [DispId( 4)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool Add ( [In, MarshalAs( UnmanagedType.IDispatch)] object pObject);

      /// <summary>
      /// Builds an object from a ProgID string and returns it as IDispatch. Whether it also joins
      /// the collection is up to the COM side.
      /// </summary>
      [DispId( 5)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.IDispatch)]
      object CreateObject ( [In, MarshalAs( UnmanagedType.BStr)] string sProgId);

      [DispId( 6)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Reset ( );

      [DispId( 7)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Delete ( [In, MarshalAs( UnmanagedType.Struct)] object vIndex);

      /// <summary>
      /// SaveToFile and ReadFromFile report their outcome through the bool result, each taking the
      /// path as a BStr.
      /// </summary>
      [DispId( 8)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool SaveToFile ( [In, MarshalAs( UnmanagedType.BStr)] string sFilePath);

      [DispId( 9)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool ReadFromFile ( [In, MarshalAs( UnmanagedType.BStr)] string szFilePath);
   }

#pragma warning restore 1591
}
