/*
 * Declares the update functions reached through the VybUpd_ entry points of
 * BritezaAllLibrariesDll.dll, with the same eleven signatures as the other update classes.
 * VybUpd_Init maps a registry path to a handle, and the Set, Get, Backup, Restore and Registry
 * calls use that handle until VybUpd_Deinit. VybUpd_GetVersion needs no handle.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
internal class update_vyb
{
[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern IntPtr VybUpd_Init(string registryPath); 

[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool VybUpd_Deinit(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern uint VybUpd_Backup(IntPtr hUpdate);

[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern uint VybUpd_Restore(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
     public static extern bool VybUpd_SetConfigString(IntPtr hUpdate, string paramName,
                                            string value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
      public static extern bool VybUpd_SetConfigInt(IntPtr hUpdate, string paramName,
                                               uint value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
      public static extern uint VybUpd_GetConfigString(IntPtr hUpdate, string paramName,
                                               StringBuilder pValue, uint maxBytes);

[DllImport("BritezaAllLibrariesDll.dll")]
      public static extern uint VybUpd_GetConfigInt(IntPtr hUpdate, string paramName,
                                               ref uint pValue);
    
[DllImport("BritezaAllLibrariesDll.dll")]
      public static extern bool VybUpd_RegistrySave(IntPtr hUpdate);

[DllImport("BritezaAllLibrariesDll.dll")]
     public static extern bool VybUpd_RegistryClear(IntPtr hUpdate);

[DllImport("BritezaAllLibrariesDll.dll")]
     public static extern void VybUpd_GetVersion(ref BritezaCommon.tVersion ver);
}//class update_vyb
}//namespace
