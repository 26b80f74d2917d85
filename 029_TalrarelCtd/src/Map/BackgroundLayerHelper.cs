using System;
using System.IO;
using Microsoft.Research.DynamicDataDisplay.Charts.Maps;
using Microsoft.Research.DynamicDataDisplay.Maps.Servers.Network;

namespace Talrarel.Ctd.Map
{
    /// <summary>
    /// The built-in background maps. The offline map shows the tiles installed in the program's
    /// "Maps" folder ({Z}\{X}\{Y}.png); "None" shows no background.
    /// </summary>
    public static class BackgroundLayerHelper
    {
        public const string OfflineMapName = "Offline";
        public const string NoMapName = "None";
        public const string DefaultMapName = OfflineMapName;

        public static readonly string[] BuiltInMapNames = { OfflineMapName, NoMapName };

        public static SourceTileServer CreateBackgroundLayer(string mapName)
        {
            if (mapName == OfflineMapName)
                return new OfflineMapLayer(OfflineMapName, Path.Combine(Constants.ApplicationExeFolder, "Maps"), null);
            return null;
        }
    }

    /// <summary>A tile map read from a local folder instead of a server.</summary>
    public sealed class OfflineMapLayer : SourceTileServer
    {
        private readonly string _folder;

        public OfflineMapLayer(string name, string folder, string mapDataProvidedBy)
        {
            ServerName = name;
            _folder = folder;
            MapDataProvidedBy = mapDataProvidedBy;
        }

        public string MapDataProvidedBy { get; private set; }

        public override string CreateRequestUri(TileIndex index)
        {
            int level = (int)index.Level;
            long half = 1L << (level - 1);
            return new Uri(Path.Combine(_folder, level.ToString(), (index.X + half).ToString(), (half - 1 - index.Y) + ".png")).AbsoluteUri;
        }
    }
}
