/*
 * Imports a dual COM interface for a replay item. Item names and data item names are read by
 * unsigned index, and data is fetched by name as a DoubleArray.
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
   [Guid( "76B24977-D26F-4FB5-9278-770C8447F319")]
   public interface IReplayItem
   {
      [DispId( 8)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
      string get_ItemName ( [In] uint index);

      [DispId( 12)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
      string get_DataItemName ( [In] uint index);

      /// <summary>
      /// Unlike the two getters above, which take an index, this takes a name and returns the data
      /// through the DoubleArray interface.
      /// </summary>
      [DispId( 13)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
      DoubleArray GetDataItemArray ( [In, MarshalAs( UnmanagedType.BStr)] string Name);
   }

#pragma warning restore 1591
}
