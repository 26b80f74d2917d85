namespace TalteVan.BoardTest.Core {
    using System.IO;
    using Globals;
    using Globals.Common;
    using Microsoft.Win32;

    /// <summary>
    ///     Simplifies updating settings found in the registry for FlowTracker.
    /// </summary>
    public static class RegistryUpdater {
        /// <summary>
        ///     Updates the registry settings the device needs, including the USB parameters.
        /// </summary>
        /// <returns><c>true</c> if the process will require a restart.</returns>
        public static bool ConfigureRegistryAndCheckRestartNeeded() {
            // Each check returns true only when it changed something, so the OR-chain reports a
            // restart once any single setting was changed.
            bool willRequireReset = false;

            // remove extended font setting since FT1 doesn't need it
            willRequireReset |= RegistryUnsafe.CheckAndRemoveSetting(Registry.LocalMachine, "Software\\TalteVan\\FlowTracker\\ExtendedFont");
            // The separate font path entry is removed along with the ExtendedFont setting.
            willRequireReset |= RegistryUnsafe.CheckAndRemoveSetting(Registry.LocalMachine, "Software\\Microsoft\\FontPath\\FontPath");

            // set the following entries to: "HKEY_LOCAL_MACHINE\Time" "EnableMS" REG_DWORD 1
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Time\\EnableMS", (uint)1);

            // set the following entries to: "HKEY_LOCAL_MACHINE\SOFTWARE\MICROSOFT\Clock" "AutoDS" REG_DWORD 0
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "SOFTWARE\\MICROSOFT\\Clock\\AutoDS", (uint)0);

            // set the following entries to: "HKEY_LOCAL_MACHINE\Drivers\USB\FunctionDrivers\" "DefaultClientDriver"
            // REG_SZ "Serial_Class"
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Drivers\\USB\\FunctionDrivers\\DefaultClientDriver",
                                                                            "Serial_Class");

            // set the following entries to: "HKEY_LOCAL_MACHINE\Drivers\USB\FunctionDrivers\Serial_Class"
            // "Manufacturer" REG_SZ and "Product" REG_SZ
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, 
                @"Drivers\USB\FunctionDrivers\Serial_Class\Manufacturer", "TalteVan");
            // These strings are the manufacturer and product names reported to the USB host.
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, @"Drivers\USB\FunctionDrivers\Serial_Class\Product",
                                                                            "FlowTracker2");

            // set the following entries to: "HKEY_LOCAL_MACHINE\Drivers\USB\FunctionDrivers\Serial_Class"
            // "idVendor" REG_DWORD xxxxx "idProduct" REG_DWORD xxxxx
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, @"Drivers\USB\FunctionDrivers\Serial_Class\idVendor",
                                                                            (uint)5773); // hex 168D
            // The vendor and product IDs the device reports to the USB host.
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, @"Drivers\USB\FunctionDrivers\Serial_Class\idProduct",
                                                                            (uint)40963); // hex A003

            // set the following entries to turn get rid of the auto-connect message
            // HKEY_CURRENT_USER\ControlPanel\Comm "AutoCnct" REG_DWORD 0
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.CurrentUser, @"ControlPanel\Comm\AutoCnct", (uint)0);

            // remove any desktop minimized icons (like Recycle Bin)
            willRequireReset |=
                RegistryUnsafe.CheckAndRemoveSetting(Registry.LocalMachine, @"Explorer\Desktop\{000214A0-0000-0000-C000-000000000046}");
            // The two desktop entries differ only in the fourth hex digit of the first group (A0
            // and A1).
            willRequireReset |=
                RegistryUnsafe.CheckAndRemoveSetting(Registry.LocalMachine, @"Explorer\Desktop\{000214A1-0000-0000-C000-000000000046}");

            // autohide start bar and disable always on top
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, @"Software\Microsoft\Shell\AutoHide\.", (uint)1);
            // A trailing "\." addresses the key's default value rather than a named value.
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, @"Software\Microsoft\Shell\OnTop\.", (uint)0);

            // turn off the mouse icon, if it exists
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, @"Drivers\Display\Colibri\cursor", (uint)0);

            // Check wallpaper setting to make sure that the correct file exists
            willRequireReset |= RegistryUnsafe.CheckAndUpdateSetting(Registry.CurrentUser, @"ControlPanel\Desktop\Wallpaper",
                                                                           @"\FlashDisk\SplashScreen.png");

            // Check that file exists
            if (!File.Exists(@"\FlashDisk\SplashScreen.png")) {
                // Restores the wallpaper file from the application folder. The copy throws if the
                // source is missing there, and the registry save below then never runs.
                File.Copy(Path.Combine(GlobalConstants.ApplicationExeFolder, Path.GetFileName(@"\FlashDisk\SplashScreen.png")),
                          @"\FlashDisk\SplashScreen.png");
                // A restored wallpaper file also counts as a change needing a restart.
                willRequireReset = true;
            }

            // it may not actually be needed, but just in case - save everything to flash
            RegistryUnsafe.SaveRegistry();

            // RegistryUnsafe.SaveRegistry has run before this point, so the changes reach flash
            // whether or not the caller restarts.
            return willRequireReset;
        }
    }
}
