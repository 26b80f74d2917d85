/*
 * Imports a dual COM interface for a packet log. A log is either started new for a named
 * connection over a YcpMaster or opened from a path, then polled for records and filtered by
 * packet type. Members are grouped by DispId: 21 to 23 open and close, 31 polls, 41 sets storage
 * limits, and 51 to 54 handle filtering. The calls that start, open or apply work take an
 * IStatusHandler along with the request.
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
   [Guid( "9979C03B-A718-4E0F-B3AD-B83B26511FE8")]
   public interface IPacketLog
   {
      [DispId( 21)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool StartNew ( [In, MarshalAs( UnmanagedType.BStr)] string sConnectionName, 
                     [In, MarshalAs( UnmanagedType.Interface)] YcpMaster pycp, 
                     [In, MarshalAs( UnmanagedType.Interface)] IStatusHandler pStatusHandler);

      [DispId( 22)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool Open ( [In, MarshalAs( UnmanagedType.BStr)] string sPath, 
                 [In, MarshalAs( UnmanagedType.Interface)] IStatusHandler pStatusHandler);

      [DispId( 23)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Close ( );

      /// <summary>
      /// A single call returns two separate answers as out parameters: whether records were added
      /// and whether the last record changed.
      /// </summary>
      [DispId( 31)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void CheckForNewRecords ( 
                               out bool recordsAdded, 
                               out bool lastRecordChanged);

      /// <summary>
      /// maxUsedSpace is an unsigned 64-bit value, while maxFileCount and minKeepFiles are 32-bit
      /// counts.
      /// </summary>
      [DispId( 41)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void SetupStorage ( [In, MarshalAs( UnmanagedType.BStr)] string appName, 
                         [In] ulong maxUsedSpace, 
                         [In] uint maxFileCount, 
                         [In] uint minKeepFiles);

      /// <summary>
      /// PacketTypeFilter is an indexed boolean property whose getter and setter share DispId 51
      /// and take the packet type index. ResetFilter and ApplyFilter are separate calls, and
      /// ApplyFilter takes a status handler.
      /// </summary>
      [DispId( 51)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool get_PacketTypeFilter ( [In] uint index);

      [DispId( 51)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void set_PacketTypeFilter ( [In] uint index, [In] bool pVal);

      [DispId( 53)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void ResetFilter ( );

      [DispId( 54)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void ApplyFilter ( [In, MarshalAs( UnmanagedType.Interface)] IStatusHandler pStatusHandler);
   }

#pragma warning restore 1591
}
