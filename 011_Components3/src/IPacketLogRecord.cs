/*
 * Imports a dual COM interface for one packet log record. Its single method returns the record's
 * title line and its body text together through two BStr out parameters.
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
   [Guid( "726EE221-8CC4-4627-A648-8C45AE75AD34")]
   public interface IPacketLogRecord
   {
      [DispId( 21)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void GetFullText ( [MarshalAs( UnmanagedType.BStr)] out string titleLine, [MarshalAs( UnmanagedType.BStr)] out string text);
   }

#pragma warning restore 1591
}
