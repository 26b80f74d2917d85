/*
 * Imports a dual COM interface for a two-direction pipe that is sized once in Init, can be reset,
 * and is closed with Close.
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
   [Guid( "C679479D-8238-4E9C-A58E-36E5EEA2AE11")]
   public interface IPipe
   {
      /// <summary>
      /// Takes a separate buffer size for each direction, bufferSize12 and bufferSize21, plus a
      /// writeOver flag, and reports the outcome as bool.
      /// </summary>
      [DispId( 1)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool Init ( [In] uint bufferSize12, [In] uint bufferSize21, [In] bool writeOver);

      [DispId( 4)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Close ( );

      [DispId( 5)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Reset ( );
   }

#pragma warning restore 1591
}
