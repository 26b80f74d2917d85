/*
 * Reads, writes and deletes registry values and keys addressed by one path, whose last backslash
 * separates the containing subkey from the value or subkey name. A path with no backslash makes
 * Substring(0, -1) throw. Every method except SaveRegistry throws NotImplementedException on
 * desktop, and SaveRegistry does nothing there.
 */
using System;
using System.IO;
using TalteVan.Globals.HardwareLibraryMappings;
using Microsoft.Win32;
using System.Linq;

namespace TalteVan.Globals.Common
{
    public static class RegistryUnsafe
    {
        /// <summary>
        /// CE-only, does nothing on desktop
        /// </summary>
        public static void SaveRegistry()
        {
            if (GlobalConstants.IsRunningOnDesktop)
                return;
            HardwareBridge.MainboardSaveRegistry();
        }

        public static string GetString(RegistryKey rootKey, string path)
        {
            if (GlobalConstants.IsRunningOnDesktop)
                throw new NotImplementedException();

            var valueSplit = path.LastIndexOf('\\');
            var valueName = path.Substring(valueSplit + 1);
            // A final segment of "." selects the key's default (unnamed) value, which the registry
            // API addresses with a null name; e.g. "Software\\App\\." reads the default value of
            // Software\\App.
            if (valueName == ".")
                valueName = null;
            path = path.Substring(0, valueSplit);
            var key = rootKey.OpenSubKey(path, true);
            // A missing subkey gives null, the same result as a missing value or one that is not a
            // string.
            if (key == null)
                return null;
            return key.GetValue(valueName) as string;
        }

        /// <summary>
        /// Remove a node from the registry.
        /// </summary>
        public static void RemoveKey(RegistryKey rootKey, string path)
        {
            if (GlobalConstants.IsRunningOnDesktop)
                throw new NotImplementedException();

            var valueSplit = path.LastIndexOf('\\');
            var subKeyName = path.Substring(valueSplit + 1);
            path = path.Substring(0, valueSplit);
            using (var key = rootKey.OpenSubKey(path, true))
            {
                if (key == null)
                    return;

                var keyNames = key.GetSubKeyNames();
                // Names are compared case-insensitively, as registry names are. A missing node
                // therefore returns quietly instead of reaching DeleteSubKeyTree, which also
                // removes all nested subkeys.
                if (keyNames.All(n => !subKeyName.Equals(n,StringComparison.OrdinalIgnoreCase)))
                    return;
                key.DeleteSubKeyTree(subKeyName);
            }
        }

        /// <summary>
        /// Returns true only when the value existed and was deleted; a missing subkey or value
        /// returns false and changes nothing.
        /// </summary>
        public static bool CheckAndRemoveSetting(RegistryKey rootKey, string path)
        {
            if (GlobalConstants.IsRunningOnDesktop)
                throw new NotImplementedException();

            var valueSplit = path.LastIndexOf('\\');
            var valueName = path.Substring(valueSplit + 1);
            path = path.Substring(0, valueSplit);
            var key = rootKey.OpenSubKey(path, true);
            if (key == null)
                return false;

            var value = key.GetValue(valueName);
            if (value == null)
                return false;

            key.DeleteValue(valueName);
            key.Flush();
            return true;
        }

        /// <summary>
        /// Writes the value only when it differs from what is stored, and returns whether it wrote.
        /// T must be uint, which is stored as a DWord, or string, which is stored as a String; any
        /// other non-null T throws InvalidCastException at the cast to string.
        /// </summary>
        public static bool CheckAndUpdateSetting<T>(RegistryKey rootKey, string path, T registryValue)
        {
            if (GlobalConstants.IsRunningOnDesktop)
                throw new NotImplementedException();

            var valueIsUint = typeof(UInt32).IsAssignableFrom(typeof(T));
            var valueAsUint = valueIsUint ? Convert.ToUInt32(registryValue) : (UInt32)0;
            var valueAsStr = valueIsUint ? null : (string)(object)registryValue;

            var valueSplit = path.LastIndexOf('\\');
            var valueName = path.Substring(valueSplit + 1);
            if (valueName == ".")
                valueName = null;
            path = path.Substring(0, valueSplit);

            bool modified;
            var key = rootKey.OpenSubKey(path, true);
            if (key == null)
            {
                // A newly created subkey cannot hold the value yet, so it is always written.
                key = rootKey.CreateSubKey(path);
                if (key == null)
                    throw new IOException("Cannot save setting to registry.");
                
                modified = true;
            }
            else
            {
                var value = key.GetValue(valueName);
                if (value == null)
                    modified = true;
                else if (valueIsUint)
                {
                    // A stored DWord may come back as Int32 or UInt32; either is compared
                    // numerically, and any other stored type forces a rewrite. For example, stored
                    // 5 and new 5 give modified false, so nothing is written or flushed.
                    if (value is Int32)  // desktop
                        modified = valueAsUint != (Int32)value;
                    else if (value is UInt32)  // ce
                        modified = valueAsUint != (UInt32)value;
                    else
                        modified = true;
                }
                else
                {
                    modified = !(value is string) || valueAsStr != (string)value;
                }
            }
            if (modified)
            {
                if (valueIsUint)
                    key.SetValue(valueName, valueAsUint, RegistryValueKind.DWord);
                else
                    key.SetValue(valueName, valueAsStr, RegistryValueKind.String);
                key.Flush();
            }
            key.Close();
            return modified;
        }
    }
}
