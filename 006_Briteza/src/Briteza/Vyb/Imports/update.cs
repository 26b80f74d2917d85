/*
 * Declares the update functions of BritezaAllLibrariesDll.dll. Upd_Init takes a registry path and
 * returns a handle, and every other call except Upd_GetVersion takes that handle. Upd_Deinit
 * releases the handle, so Init comes first and Deinit last. Parameters are written through the Set
 * calls, each naming a storage type from BritezaCommon.ParamStorageType, and read back through the
 * Get calls.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Briteza.Vyb.Imports
{
internal class update
{
[DllImport("BritezaAllLibrariesDll.dll")]
   	public static extern IntPtr Upd_Init(string registryPath); 

[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Upd_Deinit(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern uint Upd_Backup(IntPtr hUpdate);

[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern uint Upd_Restore(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
   public static extern bool Upd_SetConfigString(IntPtr hUpdate, string paramName,
                                             string value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
   public static extern bool Upd_SetConfigInt(IntPtr hUpdate, string paramName,
                                             uint value, BritezaCommon.ParamStorageType storageType);

[DllImport("BritezaAllLibrariesDll.dll")]
   public static extern uint Upd_GetConfigString(IntPtr hUpdate, string paramName,
                                             StringBuilder pValue, uint maxBytes); 

[DllImport("BritezaAllLibrariesDll.dll")]
   public static extern uint Upd_GetConfigInt(IntPtr hUpdate, string paramName,
                                             ref uint pValue);

[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Upd_RegistrySave(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
    public static extern bool Upd_RegistryClear(IntPtr hUpdate); 

[DllImport("BritezaAllLibrariesDll.dll")]
 	public static extern void Upd_GetVersion(ref BritezaCommon.tVersion ver);
}//class update
}//namespace
