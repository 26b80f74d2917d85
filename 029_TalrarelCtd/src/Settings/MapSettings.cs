using System;
using System.Globalization;
using System.Linq;
using Talrarel.Ctd.Map;
using Microsoft.Research.DynamicDataDisplay.Maps.Servers.Network;

namespace Talrarel.Ctd.Settings
{
    /// <summary>
    /// Provides static and dynamic settings for map components.
    /// </summary>
    public static class MapSettings
    {
        /// <summary>
        /// Gets a map tile server instance for the built-in or custom map layer with the
        /// specified name. Returns null if a no such map is configured.
        /// </summary>
        /// <param name="mapName">Name of the built-in or custom map layer to get.</param>
        /// <returns>Returns null if a no such map is configured, otherwise
        /// returns an initialized <see cref="SourceTileServer"/>.</returns>
        public static SourceTileServer GetMapByName(string mapName)
        {
            // First check the built in layers
            SourceTileServer sourceTileServer = BackgroundLayerHelper.CreateBackgroundLayer(mapName);
            // Built-in layers win, so a custom map with the same name is never returned.
            if (sourceTileServer != null) return sourceTileServer;

            // Now look through the custom ones
            TileLayerConfiguration tileLayerConfiguration =
                GetAllCustomMaps().FirstOrDefault(m => m.LayerName == mapName);

            // The comparison is ordinal and case-sensitive.
            return tileLayerConfiguration == null
                       ? null
                       : new TileLayer(tileLayerConfiguration);
        }

        /// <summary>
        /// Checks the specified map name, and returns an answer as to whether it's a legal
        /// map name. Specifically, it ensures that the map name is not empty and does not
        /// contain "funny" characters.
        /// 
        /// Acceptable characters are A-Z (case-insensitive), 0-9, and the following special
        /// characters: '-', '_', and space.
        /// </summary>
        /// <param name="mapName">
        /// Proposed map name.
        /// </param>
        public static bool CheckMapNameString(string mapName)
        {
            // Trim whitespaces
            mapName = mapName.Trim();
            // Check for emptiness
            if (String.IsNullOrEmpty(mapName)) return false;

            // Check for invalid characters
            foreach (char c in mapName.ToLowerInvariant())
            {
                if (c >= '0' && c <= '9') continue;
                if (c >= 'a' && c <= 'z') continue;
                if (c == '_' || c == '-' || c == ' ') continue;
                return false;
            }
            return true; // No invalid chars found above
        }

        /// <summary>
        /// Reads information about a single custom map server from the registry, and stores
        /// it in a <see cref="TileLayerConfiguration"/> object. If the map server at the
        /// specified index is not configured and initialized, <see langword="null"/> is returned.
        /// </summary>
        /// <param name="mapIndex">
        /// Registry index of a single map server to load.
        /// </param>
        /// <returns>
        /// Returns <see langword="null"/> if the server at the specified index does not exist
        /// or contains illegal configuration data, otherwise returns a valid TileLayerConfiguration
        /// description.
        /// </returns>
        private static TileLayerConfiguration ReadCustomMapInfoFromRegistry(int mapIndex)
        {
            // Registry values are named like "Map\CustomServers\S3_Name", with an index that is
            // zero-based and culture-invariant.
            String baseKey = "Map\\CustomServers\\S" + mapIndex.ToString(NumberFormatInfo.InvariantInfo) + "_";

            String name = AppSettings.GetRegistrySetting(baseKey + "Name", "");
            if (String.IsNullOrEmpty(name)) return null;
            // Rejects names that fail the same rule the editor applies, so a hand-edited registry
            // cannot add names that do not follow it.
            if (!CheckMapNameString(name)) return null;

            String url = AppSettings.GetRegistrySetting(baseKey + "Url", "");
            if (String.IsNullOrEmpty(url)) return null;

            int maxLevels;
            if (!Int32.TryParse(
                AppSettings.GetRegistrySetting(baseKey + "MaxLevel", "0"),
                    NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out maxLevels)) return null;
            // A missing MaxLevel reads as "0" and falls outside 5 to 50, so the whole entry is
            // skipped.
            if (maxLevels < 5 || maxLevels > 50) return null;

            String subDomains = AppSettings.GetRegistrySetting(baseKey + "Subdomains", "");

            string mapDataProvidedBy = AppSettings.GetRegistrySetting(baseKey + "MapDataProvidedBy", "");
            // An empty string is stored as null, matching what saving writes for a null provider.
            if (String.IsNullOrEmpty(mapDataProvidedBy)) mapDataProvidedBy = null;

            return new TileLayerConfiguration(name, url, maxLevels, SplitSubdomainsString(subDomains), mapDataProvidedBy);
        }

        /// <summary>
        /// Concatenate a list of subdomain strings into one string suitable for storage
        /// in the registry, or for editing by the user as a multi-line string.
        /// </summary>
        /// <param name="subdomains">
        /// A list of subdomain strings to concatenate.
        /// If <paramref name="subdomains"/> is <see langword="null"/>, an empty
        /// string is returned.
        /// </param>
        public static String ConcatenateSubdomains(String[] subdomains)
        {
            string result = "";
            if (subdomains == null) return result;
            foreach (string s in subdomains)
            {
                if (String.IsNullOrEmpty(s)) continue;
                // Every entry ends in CRLF, including the last, and SplitSubdomainsString drops
                // the trailing empty piece.
                result += s + "\r\n";
            }
            return result;
        }

        /// <summary>
        /// Splits multi-line subdomains string into an array of string in which every entry
        /// is a single subdomain name. Empty entries are removed from the returned array.
        /// </summary>
        /// <param name="subdomainsString">
        /// String of subdomains separated with newlines. If <paramref name="subdomainsString"/>
        /// is <see langword="null"/> or empty, an empty array is returned.
        /// </param>
        public static String[] SplitSubdomainsString(String subdomainsString)
        {
            if (String.IsNullOrEmpty(subdomainsString)) return new String[0];
            const string newline = "\r\n"; // Canonical description of newlines in registry
            // CRLF, bare LF and tab all separate entries. A lone CR is left inside the entry.
            String[] subdomains = subdomainsString.Replace(newline, "\n").Replace("\t", "\n").Split('\n');
            return subdomains.Where(s => !String.IsNullOrEmpty(s)).ToArray();
        }

        /// <summary>
        /// Writes a definition of a custom map server, as represented by a 
        /// <see cref="TileLayerConfiguration"/>, to the specified registry index.
        /// </summary>
        /// <param name="mapIndex">Registry index of a single map server.</param>
        /// <param name="tileLayerConfiguration">A <see cref="TileLayerConfiguration"/>
        /// object to save to the registry.</param>
        private static void SaveCustomMapInfoFromRegistry(int mapIndex, TileLayerConfiguration tileLayerConfiguration)
        {
            // Key layout must match ReadCustomMapInfoFromRegistry exactly.
            String sourceName = "Map\\CustomServers\\S" + mapIndex.ToString(NumberFormatInfo.InvariantInfo) + "_";
            
            AppSettings.SetRegistrySetting(sourceName + "Name", tileLayerConfiguration.LayerName);
            AppSettings.SetRegistrySetting(sourceName + "Url", tileLayerConfiguration.ParameterizedUrl);

            AppSettings.SetRegistrySetting(sourceName + "MaxLevel",
                tileLayerConfiguration.MaxLevel.ToString(NumberFormatInfo.InvariantInfo));

            AppSettings.SetRegistrySetting(sourceName + "Subdomains",
                ConcatenateSubdomains(tileLayerConfiguration.Subdomains));

            AppSettings.SetRegistrySetting(sourceName + "MapDataProvidedBy", tileLayerConfiguration.MapDataProvidedBy ?? "");
        }

        public static TileLayerConfiguration[] GetAllCustomMaps()
        {
            Int32 count;
            if (!Int32.TryParse(
                    AppSettings.GetRegistrySetting("Map\\CustomServers\\Count", "0"),
                    NumberStyles.Integer, CultureInfo.InvariantCulture, out count)) count = 0;
            // A negative or oversized count is treated as having no custom maps.
            if (count < 0 || count > 1000) count = 0;

            var layers = new System.Collections.Generic.List<TileLayerConfiguration>();
            // Invalid entries are skipped without changing the indexes of later ones, so the array
            // can be shorter than count.
            for (Int32 n = 0; n < count; n++)
            {
                var tileLayer = ReadCustomMapInfoFromRegistry(n);
                if (tileLayer != null) layers.Add(tileLayer);
            }

            return layers.ToArray();
        }

        public static void SaveAllCustomMaps(TileLayerConfiguration[] customTileLayers)
        {
            // Entries with an index past the new count are not deleted; they are only left out of
            // later reads because of Count.
            AppSettings.SetRegistrySetting("Map\\CustomServers\\Count", customTileLayers.Count().ToString(NumberFormatInfo.InvariantInfo));
            for (int n = 0; n < customTileLayers.Length; n++)
                SaveCustomMapInfoFromRegistry(n, customTileLayers[n]);
        }
    }
}
