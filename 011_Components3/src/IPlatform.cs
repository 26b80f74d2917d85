/*
 * Imports a dual COM interface for platform services. It can sleep for a span or until a wake
 * time, print text to a console, and read console input.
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
   [Guid( "F46A324D-AF0D-409E-801C-DA456DADD417")]
   public interface IPlatform
   {
      /// <summary>
      /// Sleep takes a relative delay in milliseconds as uint, while WaitExactTime takes a double
      /// wake time, so the two do not take the same kind of value.
      /// </summary>
      [DispId( 11)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Sleep ( [In] uint ms);

      [DispId( 12)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void WaitExactTime ( [In] double wakeTime);

      [DispId( 13)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void ConsolePrint ( [In, MarshalAs( UnmanagedType.BStr)] string text);

      /// <summary>
      /// ConsoleGetch, ConsoleGetche and ConsoleGets all return a BStr, so even a single key comes
      /// back as a string. ConsoleKbhit returns a bool instead.
      /// </summary>
      [DispId( 14)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
      string ConsoleGetch ( );

      [DispId( 15)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
      string ConsoleGetche ( );

      [DispId( 16)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.BStr)]
      string ConsoleGets ( );

      [DispId( 17)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool ConsoleKbhit ( );
   }

#pragma warning restore 1591
}
