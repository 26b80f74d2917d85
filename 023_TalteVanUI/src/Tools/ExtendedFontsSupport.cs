/*
 * Maps a culture name to one of four extended font families. Unless running on the desktop, it
 * then rewrites the font-linking registry settings under HKEY_LOCAL_MACHINE so the standard UI
 * fonts point at that family's font file. The family currently set up is recorded as an enum name
 * in a TalteVan registry value. IsExtendedFontChangeRequired compares the culture's family with
 * that record. Change repeats the same check and does nothing when the record already matches or
 * the culture needs no extended font; otherwise it clears the old settings, writes the new ones,
 * writes the record and saves the registry.
 */
using System;
using Microsoft.Win32;
using TalteVan.Globals;
using TalteVan.Globals.Common;
using TalteVan.Localization;
using TalteVan.UI.Core;

namespace TalteVan.UI.Tools
{
    public static class ExtendedFontsSupport
    {
        /// <summary>
        /// None is the first member and so has the value 0, which the private
        /// IsExtendedFontChangeRequired compares against. The member names are both stored in the
        /// registry and appended to the fonts folder path, so renaming one changes both.
        /// </summary>
        private enum ExtendedFontType
        {
            None,
            ChineseSimplified,
            ChineseTraditional,
            Japanese,
            Korean
        }

        /// <summary>
        /// Backslash form of the global fonts folder, because it is joined with backslash
        /// separators into registry values; a path given as a/b becomes a\b.
        /// </summary>
        private static readonly string FontsFolder = GlobalPaths.FontsFolder.Replace("/", "\\");

        /// <summary>
        /// Registry value recording which family was last set up; Change removes and rewrites the
        /// same path using string literals, so keep them identical.
        /// </summary>
        private const string InstalledExtendedFontRegistryPath = "Software\\TalteVan\\FlowTracker\\ExtendedFont";

        /// <summary>
        /// Returns false on the desktop. Otherwise it is true only when the culture needs an
        /// extended font that differs from the recorded one: "ja-JP" with the record "Japanese"
        /// gives false, with "Korean" or no record gives true, and "en-US" always gives false.
        /// </summary>
        public static bool IsExtendedFontChangeRequired(string newCultureName)
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return false;
            }
            return IsExtendedFontChangeRequired(GetFontTypeForCulture(newCultureName));
        }

        private static bool IsExtendedFontChangeRequired(ExtendedFontType neededExtendedFont)
        {
            // A culture needing no extended font never requires a change, whatever is installed,
            // so switching back to such a language leaves the last font links in place.
            return neededExtendedFont != 0 && GetInstalledExtendedFont() != neededExtendedFont;
        }

        private static ExtendedFontType GetFontTypeForCulture(string cultureName)
        {
            // Upper-cased so the prefix tests match "zh-tw" and "ZH-TW" alike.
            cultureName = GlobalUtilities.ToUpperInvariant(cultureName);
            // Traditional prefixes are tested before the bare "ZH" test below, which would
            // otherwise claim them: "zh-HK" gives ChineseTraditional, while "zh-CN" or "zh-Hans"
            // falls through to ChineseSimplified.
            if (cultureName.StartsWith("ZH-CHT") || cultureName.StartsWith("ZH-HANT") || cultureName.StartsWith("ZH-HK") || cultureName.StartsWith("ZH-MO") || cultureName.StartsWith("ZH-TW"))
            {
                return ExtendedFontType.ChineseTraditional;
            }
            if (cultureName.StartsWith("ZH"))
            {
                return ExtendedFontType.ChineseSimplified;
            }
            if (cultureName.StartsWith("JA"))
            {
                return ExtendedFontType.Japanese;
            }
            // "KOK" also starts with "KO", so it is excluded here: "kok-IN" gives None, while
            // "ko-KR" gives Korean.
            if (cultureName.StartsWith("KO") && !cultureName.StartsWith("KOK"))
            {
                return ExtendedFontType.Korean;
            }
            return ExtendedFontType.None;
        }

        private static ExtendedFontType GetInstalledExtendedFont()
        {
            // A missing, empty or unparseable value gives None, which never equals a needed
            // family, so a device with no record is treated as needing the change.
            var registryValue = RegistryUnsafe.GetString(Registry.LocalMachine, InstalledExtendedFontRegistryPath);
            if (!string.IsNullOrEmpty(registryValue))
            {
                ExtendedFontType result;
                if (GlobalUtilities.EnumTryParse<ExtendedFontType>(registryValue, out result))
                {
                    return result;
                }
            }
            return ExtendedFontType.None;
        }

        public static void Change(string newCultureName)
        {
            if (GlobalConstants.IsRunningOnDesktop)
            {
                return;
            }
            var neededExtendedFont = GetFontTypeForCulture(newCultureName);
            if (!IsExtendedFontChangeRequired(neededExtendedFont))
            {
                return;
            }
            // Checked before any registry write, so a battery under 9000 mV aborts with the
            // settings untouched; the message joins the localized text with an English copy.
            if (AppContext.HardwareManager.PowerModuleAndGpsDriver.BatteryLevelMillivolts < 9000)
            {
                throw new NonfatalApplicationException(Lang.HH_Other_BatteryLevelTooLowPleaseReplaceBatteryAndTryAgain + "\r\n\r\nBattery level too low - please replace the batteries and try again");
            }
            // The record is removed first, so until it is rewritten at the end
            // GetInstalledExtendedFont reports None and a later call redoes the whole change.
            RegistryUnsafe.CheckAndRemoveSetting(Registry.LocalMachine, "Software\\TalteVan\\FlowTracker\\ExtendedFont");
            // Whole keys are cleared so entries written for the previous family do not survive.
            // Switching from Chinese to Korean would otherwise keep the Chinese SkipTable entries
            // for Arial and Courier New, and Traditional Chinese, which writes no glyph cache
            // limit, ends up with none.
            RegistryUnsafe.RemoveKey(Registry.LocalMachine, "System\\GDI\\GLYPHCACHE");
            RegistryUnsafe.RemoveKey(Registry.LocalMachine, "Software\\Microsoft\\FontLink");
            // Family folder named by the enum, to which each case appends "file,face"; for
            // Japanese this gives FontsFolder\Japanese\msgothic.ttc,MS UI Gothic.
            string fontOrTtcFile = FontsFolder + "\\" + neededExtendedFont + "\\";
            switch (neededExtendedFont)
            {
                case ExtendedFontType.ChineseSimplified:
                    {
                        fontOrTtcFile += "simsun.ttc,NSimSun";
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "System\\GDI\\GLYPHCACHE\\limit", 20480u);
                        // Each listed base font is linked to the same file, so text in these fonts
                        // can fall back to it for characters they lack.
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Tahoma", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Courier New", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Arial", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Times New Roman", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Symbol", fontOrTtcFile);
                        // The SkipTable strings are written exactly as given and differ between
                        // families.
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SkipTable\\Tahoma", "005c,00a5,007e,0391-03c9,2026,2116,221a,25a0-25ff");
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SkipTable\\Arial", "005c");
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SkipTable\\Courier New", "005c");
                        break;
                    }
                case ExtendedFontType.ChineseTraditional:
                    {
                        // Same links and skip entries as Simplified Chinese, but no glyph cache
                        // limit is written.
                        fontOrTtcFile += "mingliu.ttc,PMingLiU";
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Tahoma", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Courier New", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Arial", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Times New Roman", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Symbol", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SkipTable\\Tahoma", "005c,00a5,007e,0391-03c9,2026,2116,221a,25a0-25ff");
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SkipTable\\Arial", "005c");
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SkipTable\\Courier New", "005c");
                        break;
                    }
                case ExtendedFontType.Japanese:
                    {
                        // Japanese writes only the Tahoma SkipTable entry, not the Arial or
                        // Courier New ones.
                        fontOrTtcFile += "msgothic.ttc,MS UI Gothic";
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "System\\GDI\\GLYPHCACHE\\limit", 20480u);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Tahoma", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Courier New", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Arial", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Times New Roman", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Symbol", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SkipTable\\Tahoma", "005c,00a5,007e,0391-03c9,2026,2116,221a,25a0-25ff");
                        break;
                    }
                case ExtendedFontType.Korean:
                    {
                        fontOrTtcFile += "gulim.ttc,Gulim";
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "System\\GDI\\GLYPHCACHE\\limit", 20480u);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Tahoma", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Courier New", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Arial", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Times New Roman", fontOrTtcFile);
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SystemLink\\Symbol", fontOrTtcFile);
                        // Korean's Tahoma SkipTable holds a single entry, unlike the other
                        // families.
                        RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontLink\\SkipTable\\Tahoma", "005c");
                        break;
                    }
                default:
                    throw new NotImplementedException("Not properly implemented: ExtendedFontsSupport.Change " + neededExtendedFont);
            }
            // Settings shared by all four families; FontPath names the family folder without a
            // trailing backslash.
            RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "System\\GDI\\FontLinkMethods", 1u);
            RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\Microsoft\\FontPath\\FontPath", FontsFolder + "\\" + neededExtendedFont);
            // The record is written last, so it names the family only after all its links are in
            // place; the registry is then saved.
            RegistryUnsafe.CheckAndUpdateSetting(Registry.LocalMachine, "Software\\TalteVan\\FlowTracker\\ExtendedFont", neededExtendedFont.ToString());
            RegistryUnsafe.SaveRegistry();
        }
    }
}
