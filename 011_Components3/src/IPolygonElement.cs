/*
 * Imports a dual COM interface for a polygon graphics element that adds point editing to
 * IGraphicsElement. It exposes an indexed PointY property and methods that append or remove a
 * point.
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
   [Guid( "EAA2932A-764F-4B58-9DDB-3AC11FF38FE0")]
   public interface IPolygonElement : IGraphicsElement
   {
      /// <summary>
      /// get_PointY and set_PointY share DispId 2 as the two halves of one indexed property. Only Y
      /// is exposed here, while AddPoint takes both coordinates.
      /// </summary>
      [DispId( 2)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      double get_PointY ( [In] uint index);

      [DispId( 2)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void set_PointY ( [In] uint index, [In] double pVal);

      [DispId( 11)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void AddPoint ( [In] double x, [In] double y);

      /// <summary>
      /// RemovePoint uses the same unsigned index as PointY.
      /// </summary>
      [DispId( 12)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void RemovePoint ( [In] uint index);
   }

#pragma warning restore 1591
}
