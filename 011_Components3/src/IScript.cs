/*
 * Imports a dual COM interface for a script host. Init takes a parent window handle and an
 * application name, and contexts are created by name. Objects can be published to scripts as
 * globals, and a debug session or the termination of the running script can be requested.
 * SetErrorFunc uses DispId 101, apart from the 1 to 12 range of the other members.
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
   [Guid( "D0762755-F13A-4E64-9D5C-ABF07B89D0FB")]
   public interface IScript
   {
      /// <summary>
      /// The window handle is passed as a uint marked with the ComAliasName Components3.ULONG_PTR.
      /// SetErrorFunc passes its function pointer the same way.
      /// </summary>
      [DispId( 1)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      bool Init ( [In, ComAliasName( "Components3.ULONG_PTR")] uint hwndParent, [In, MarshalAs( UnmanagedType.BStr)] string szApplication);

      [DispId( 3)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
      ScriptContext CreateContext ( [In, MarshalAs( UnmanagedType.BStr)] string sContextName);

      [DispId( 4)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)][return: MarshalAs(UnmanagedType.Interface)]
      ScriptContext InternalInitContext ( [In, MarshalAs( UnmanagedType.BStr)] string sContextName);

      [DispId( 7)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void Terminate ( );

      /// <summary>
      /// pObjDisp is marshaled as IDispatch, so any dispatch object can be registered under sName.
      /// The globalMembers flag is sent along with it.
      /// </summary>
      [DispId( 8)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void AddGlobalObject ( [In, MarshalAs( UnmanagedType.BStr)] string sName, 
                            [In] bool globalMembers, 
                            [In, MarshalAs( UnmanagedType.IDispatch)] object pObjDisp);

      [DispId( 10)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void StartDebugSession ( );

      /// <summary>
      /// Sends a message string with the request to stop the script that is running.
      /// </summary>
      [DispId( 12)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void TerminateCurrentScript ( [In, MarshalAs( UnmanagedType.BStr)] string msg);

      [DispId( 101)]
      [MethodImpl(MethodImplOptions.InternalCall, MethodCodeType = MethodCodeType.Runtime)]
      void SetErrorFunc ( [In, ComAliasName( "Components3.ULONG_PTR")] uint funcPtr);
   }

#pragma warning restore 1591
}
