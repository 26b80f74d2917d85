/*
 * Declares the dispatch-only event interface that a COM source raises for mouse drag actions, plus
 * two delegate types with matching signatures for .NET handlers. The interface is
 * InterfaceIsIDispatch, so its methods are reached through IDispatch by their DispId values and
 * not by declaration order.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System;

#pragma warning disable 0108 // new keyword hiding
#pragma warning disable 0114 // new keyword hiding

[assembly: ImportedFromTypeLib("Components3")]
[assembly: Guid("42605e98-caca-4f9a-8f3b-4745cf98ff29")]

namespace Components3
{
   [ComImport,
      Guid( "1C7E7EA8-D7D5-4F5D-97E8-81CCAB35F586"), 
      InterfaceType( ComInterfaceType.InterfaceIsIDispatch),
      TypeLibType( TypeLibTypeFlags.FDispatchable)]
   public interface IMouseInputManagerEvents
   {
      /// <summary>
      /// Reports a finished drag command by name with two coordinate pairs, (x1, y1) and (x2, y2),
      /// in double precision.
      /// </summary>
      [DispId( 1)]
      [MethodImpl( MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
      void OnDragCommand ( [In, MarshalAs( UnmanagedType.BStr)] string commandName, 
        [In] double x1, 
        [In] double y1, 
        [In] double x2, 
        [In] double y2);

      /// <summary>
      /// Reports a right click during a drag in integer screen coordinates, unlike the double
      /// values OnDragCommand passes.
      /// </summary>
      [DispId( 2)]
      [MethodImpl( MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
      void OnDragRightClick ( [In, MarshalAs( UnmanagedType.BStr)] string commandName, 
        [In] int screenX, 
        [In] int screenY);

   }

   /// <summary>
   /// Mirrors OnDragCommand parameter for parameter, including the BStr marshaling of the name.
   /// ComVisible(false) keeps the delegate out of COM exposure.
   /// </summary>
   [ComVisible( false)]
   public delegate void IMouseInputManagerEvents_OnDragCommandEventHandler ( [In, MarshalAs( UnmanagedType.BStr)] string commandName, 
     [In] double x1, 
     [In] double y1, 
     [In] double x2, 
     [In] double y2);

   [ComVisible( false)]
   public delegate void IMouseInputManagerEvents_OnDragRightClickEventHandler ( [In, MarshalAs( UnmanagedType.BStr)] string commandName, 
     [In] int screenX, 
     [In] int screenY);
}
