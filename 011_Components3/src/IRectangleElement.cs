/*
 * Imports a dual COM interface for a rectangle graphics element. It extends IGraphicsElement with
 * one call that sets the rectangle's geometry from two points, (x1, y1) and (x2, y2).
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
   [Guid( "12419B57-F747-4EA7-BC3B-67B4439FCFBF")]
   public interface IRectangleElement : IGraphicsElement
   {
      [DispId( 5)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void SetPoints ( [In] double x1, [In] double y1, [In] double x2, [In] double y2);
   }

#pragma warning restore 1591
}
