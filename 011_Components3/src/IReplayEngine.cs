/*
 * Imports a dual COM interface for a replay engine. It is started from a nefiPath on a given
 * processor number, connects a replay pipe, loads pings and replay files, and runs with
 * breakpoints and single steps. Members are grouped by DispId: 11 and 12 start and close, 21 to 24
 * handle the pipe and pings, 31 to 33 control execution, 41 reads messages, and 51 and 52 load
 * files and kill processes by name.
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
   [Guid( "1966FF20-C2AA-40B0-AB38-3E6D2AC016F0")]
   public interface IReplayEngine
   {
      /// <summary>
      /// Start and LoadReplayFile each take a timeout in milliseconds and an IStatusHandler and
      /// report their outcome as bool. ConnectReplayPipe takes only the handler.
      /// </summary>
      [DispId( 11)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool Start ( [In, MarshalAs( UnmanagedType.BStr)] string nefiPath, 
                  [In] uint processorNumber, 
                  [In] uint timeoutMs, 
                  [In, MarshalAs( UnmanagedType.Interface)] IStatusHandler StatusHandler);

      [DispId( 12)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Close ( );

      [DispId( 21)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool ConnectReplayPipe ( [In, MarshalAs( UnmanagedType.Interface)] IStatusHandler StatusHandler);

      [DispId( 22)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void CloseReplayPipe ( );

      [DispId( 24)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void LoadPings ( );

      /// <summary>
      /// Addresses a stop point by a sample number and a ping number, both unsigned. Go and
      /// NextStep then take no arguments.
      /// </summary>
      [DispId( 31)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void SetBreakPoint ( [In] uint sample, [In] uint ping);

      [DispId( 32)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Go ( );

      [DispId( 33)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void NextStep ( );

      [DispId( 41)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void ReadMessages ( );

      [DispId( 51)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool LoadReplayFile ( [In, MarshalAs( UnmanagedType.BStr)] string dataFilePath, 
                           [In] uint timeoutMs, 
                           [In, MarshalAs( UnmanagedType.Interface)] IStatusHandler StatusHandler);

      [DispId( 52)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void KillAllNefis ( );
   }

#pragma warning restore 1591
}
