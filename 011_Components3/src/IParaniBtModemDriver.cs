/*
 * Imports a dual COM interface for a Bluetooth modem driver that extends ISerialModem. It adds
 * setup over a YcpMaster, link listing, connecting and disconnecting, and a system enumeration.
 * Enumeration is split into StartSystemEnum, repeated TickSystemEnum calls and AbortSystemEnum,
 * each returning bool, so a caller drives it in steps. Init uses DispId 101, apart from the 2 to
 * 19 range of the other members.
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
   [Guid( "BE0DF84B-CC03-4352-94FF-C79F54EFB797")]
   public interface IParaniBtModemDriver : ISerialModem
   {
      [DispId( 101)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Init ( [In, MarshalAs( UnmanagedType.Interface)] YcpMaster pycp);

      /// <summary>
      /// Returns three strings for the link at the given index through out parameters: a Bluetooth
      /// address, a type and a serial number.
      /// </summary>
      [DispId( 2)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void GetLinkInfo ( [In] uint index, 
                        [MarshalAs( UnmanagedType.BStr)] out string pBtAddress, 
                        [MarshalAs( UnmanagedType.BStr)] out string pType, 
                        [MarshalAs( UnmanagedType.BStr)] out string pSerNum);

      /// <summary>
      /// ConnectToModem, ConnectLink, DisconnectLink, ConfigModemForPc and Reconnect all report
      /// their outcome as a bool.
      /// </summary>
      [DispId( 12)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool ConnectToModem ( [In] bool bDisconnectLink);

      [DispId( 13)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool StartSystemEnum ( );

      [DispId( 14)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool TickSystemEnum ( );

      [DispId( 15)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool AbortSystemEnum ( );

      [DispId( 16)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool ConnectLink ( [In, MarshalAs( UnmanagedType.BStr)] string BtAddress);

      [DispId( 17)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool DisconnectLink ( );

      /// <summary>
      /// nDesiredBaud is an unsigned baud rate passed to the COM side.
      /// </summary>
      [DispId( 18)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool ConfigModemForPc ( [In] uint nDesiredBaud);

      [DispId( 19)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool Reconnect ( );
   }

#pragma warning restore 1591
}
