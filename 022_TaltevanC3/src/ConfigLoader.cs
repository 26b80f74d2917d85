/*
 * Round-trips an instrument's configuration structures through an INI-like text file.
 * SaveConfigFile walks the structure names in the sensor info, keeps those selected by
 * SaveConfigParams and flattens each one recursively into path=value lines. UploadConfigFile
 * parses the sections back and writes each structure through the YCP master of RealtimeSession,
 * which must be set before the call. The upload order matters: system access comes first when
 * identification or cfg sections are present, then the identification structures, then an optional
 * configuration reset, then every other structure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using File = System.IO.File;
using System.Linq;
using Components3;

namespace Taltevan.C3
{
    /// <summary>
    /// Which groups of the instrument's structures a configuration file keeps.
    /// </summary>
    public class SaveConfigParams
    {
        public bool saveCfg;
        public bool saveInfo;
        public bool saveOutputFormat;
        public bool saveSetup;
    }

    /// <summary>
    /// Saves an instrument's configuration structures to a text file and loads such a file back
    /// into the instrument. The file holds one "[Structure]" section per structure with one
    /// "member.path=value" line per value (arrays as "path[i]").
    /// </summary>
    public class ConfigLoader
    {
        /// <summary>
        /// After writing identification structures, reset the configuration before the rest.
        /// </summary>
        public bool UseResetCfg { get; set; }

        public RealtimeSession RealtimeSession { get; set; }

        public bool SaveConfigFile(string filePath, SaveConfigParams parameters, YssSensorInfo sensorInfo)
        {
            var lines = new List<string>();
            // Structure names are fetched by index until the first null or empty name, which ends
            // the list.
            for (uint i = 0; ; i++)
            {
                var name = sensorInfo.get_StructureName(i);
                if (string.IsNullOrEmpty(name))
                {
                    break;
                }

                if (!IsSaved(name, parameters))
                {
                    continue;
                }

                // Each kept structure becomes a "[name]" header, its value lines and a blank
                // separator line. ReadSections skips the blank line because it has no '='.
                lines.Add("[" + name + "]");
                AddValues(lines, "", sensorInfo.get_Structures(name));
                lines.Add("");
            }

            // This overwrites any existing file. The method returns true on every path that gets
            // here; I/O errors propagate as exceptions.
            File.WriteAllLines(filePath, lines);
            return true;
        }

        public bool UploadConfigFile(string filePath)
        {
            var ycp = RealtimeSession.ycp;
            var sections = ReadSections(filePath);
            var isIdentification = new Func<string, bool>(n => n.Equals("Info", StringComparison.OrdinalIgnoreCase) || n.Equals("IdentificationInfo", StringComparison.OrdinalIgnoreCase));
            var isCfg = new Func<string, bool>(n => n.Equals("cfg", StringComparison.OrdinalIgnoreCase));

            // Identification and cfg structures need system access before they are written.
            byte seqNum = 0;
            // seqNum is passed by reference, and each WaitForResultPacket waits for the number
            // that SendCommand assigned.
            if (sections.Keys.Any(n => isIdentification(n) || isCfg(n)))
            {
                ycp.SendCommand("systemaccess", 101, ref seqNum, 0);
                ycp.WaitForResultPacket(seqNum, 5000);
            }

            var ok = true;
            // With &=, one failed structure marks the upload failed but does not stop the
            // remaining writes.
            foreach (var name in sections.Keys.Where(isIdentification))
            {
                ok &= WriteStructure(ycp, name, sections[name]);
            }

            // The reset runs only when identification sections exist, so a file of setups alone
            // never resets the configuration.
            if (UseResetCfg && sections.Keys.Any(isIdentification))
            {
                ycp.SendCommand("resetCfg", 0, ref seqNum, 0);
                ycp.WaitForResultPacket(seqNum, 5000);
            }

            // Everything else, including cfg, is written after the identification structures and
            // after any reset.
            foreach (var name in sections.Keys.Where(n => !isIdentification(n)))
            {
                ok &= WriteStructure(ycp, name, sections[name]);
            }

            return ok;
        }

        /// <summary>
        /// The checks run in order, so a name containing "OutputFormat" is governed by
        /// saveOutputFormat even if it also ends in "Setup". A name that matches no rule, for
        /// example "Status", is never saved.
        /// </summary>
        private static bool IsSaved(string name, SaveConfigParams parameters)
        {
            if (name.Equals("Info", StringComparison.OrdinalIgnoreCase) || name.Equals("IdentificationInfo", StringComparison.OrdinalIgnoreCase))
                return parameters.saveInfo;
            if (name.Equals("cfg", StringComparison.OrdinalIgnoreCase))
                return parameters.saveCfg;
            if (name.IndexOf("OutputFormat", StringComparison.OrdinalIgnoreCase) >= 0)
                return parameters.saveOutputFormat;
            return name.EndsWith("Setup", StringComparison.OrdinalIgnoreCase) && parameters.saveSetup;
        }

        /// <summary>
        /// Recurses through named members and joins them with '.', so member "b" inside "a" yields
        /// "a.b". Only a value without members is written. An array expands to one line per
        /// element, for example "a.b[0]=" and "a.b[1]=".
        /// </summary>
        private static void AddValues(List<string> lines, string path, PeldetroFixedValue value)
        {
            var hasMembers = false;
            for (ushort i = 0; ; i++)
            {
                var member = value.get_Name(i);
                if (string.IsNullOrEmpty(member))
                {
                    break;
                }

                hasMembers = true;
                AddValues(lines, path.Length == 0 ? member : path + "." + member, value.get_At(member));
            }

            if (hasMembers)
            {
                return;
            }

            var v = value.get_Value("");
            var array = v as Array;
            if (array != null && !(v is string))
            {
                for (var i = 0; i < array.Length; i++)
                {
                    // Values use the current culture, so a decimal may be written with a comma.
                    // Loading on a device with a different culture can therefore read the text
                    // differently.
                    lines.Add(path + "[" + i.ToString(CultureInfo.InvariantCulture) + "]=" + Convert.ToString(array.GetValue(i), CultureInfo.CurrentCulture));
                }
            }
            else
            {
                lines.Add(path + "=" + Convert.ToString(v, CultureInfo.CurrentCulture));
            }
        }

        /// <summary>
        /// Keys are case-insensitive. A repeated header replaces the earlier section's lines, and
        /// lines before the first header or without '=' are ignored.
        /// </summary>
        private static Dictionary<string, List<KeyValuePair<string, string>>> ReadSections(string filePath)
        {
            var sections = new Dictionary<string, List<KeyValuePair<string, string>>>(StringComparer.OrdinalIgnoreCase);
            List<KeyValuePair<string, string>> current = null;
            foreach (var rawLine in File.ReadAllLines(filePath))
            {
                var line = rawLine.Trim();
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    current = new List<KeyValuePair<string, string>>();
                    sections[line.Substring(1, line.Length - 2)] = current;
                }
                else if (current != null && line.Contains("="))
                {
                    var at = line.IndexOf('=');
                    // The split is at the first '=', so a value may itself contain '='.
                    current.Add(new KeyValuePair<string, string>(line.Substring(0, at).Trim(), line.Substring(at + 1).Trim()));
                }
            }

            return sections;
        }

        /// <summary>
        /// Reads the instrument's current structure (waiting up to 3 s), overlays only the members
        /// named in the file and writes the result back (waiting up to 10 s). Members missing from
        /// the file keep their current values, and a structure that cannot be read counts as a
        /// failure.
        /// </summary>
        private static bool WriteStructure(YcpMaster ycp, string name, List<KeyValuePair<string, string>> values)
        {
            var structure = ycp.GetVarValue(name, null, 3000);
            if (structure == null)
            {
                return false;
            }

            foreach (var pair in values)
            {
                structure.Set(pair.Key, "", pair.Value);
            }

            return ycp.SetVarValue(name, structure, 10000);
        }
    }
}
