using System;
using System.Globalization;
using System.Text;
using Microsoft.Research.DynamicDataDisplay.Charts.Maps;
using Microsoft.Research.DynamicDataDisplay.Maps.Servers.Network;

namespace Talrarel.Ctd.Map
{
    /// <summary>
    /// A map tile server configured by a <see cref="TileLayerConfiguration"/>. Tile indexes are
    /// counted from the centre of the map, y growing northwards; the address parameters use the
    /// usual counting from the north-west corner: {X}, {Y}, zoom level {Z}, quadkey {Q} and
    /// subdomain {S}.
    /// </summary>
    public sealed class TileLayer : SourceTileServer
    {
        public static readonly string[] AllParameters = { "{X}", "{Y}", "{Z}", "{Q}", "{S}" };

        public TileLayer(TileLayerConfiguration configuration)
        {
            Configuration = configuration;
            ServerName = configuration.LayerName;
            MaxLevel = configuration.MaxLevel;
            UserAgent = Constants.ApplicationName;
        }

        public TileLayerConfiguration Configuration { get; private set; }

        public string MapDataProvidedByMessage
        {
            get { return Configuration.MapDataProvidedBy; }
        }

        public override string CreateRequestUri(TileIndex index)
        {
            int level = (int)index.Level;
            long half = 1L << (level - 1);
            long x = index.X + half;
            long y = half - 1 - index.Y;

            var quadKey = new StringBuilder();
            for (int i = level; i > 0; i--)
            {
                long mask = 1L << (i - 1);
                quadKey.Append((char)('0' + ((x & mask) != 0 ? 1 : 0) + ((y & mask) != 0 ? 2 : 0)));
            }

            string[] subdomains = Configuration.Subdomains;
            string subdomain = subdomains.Length == 0 ? "" : subdomains[(int)(Math.Abs(x + y) % subdomains.Length)];

            return Configuration.ParameterizedUrl
                .Replace("{X}", x.ToString(CultureInfo.InvariantCulture))
                .Replace("{Y}", y.ToString(CultureInfo.InvariantCulture))
                .Replace("{Z}", level.ToString(CultureInfo.InvariantCulture))
                .Replace("{Q}", quadKey.ToString())
                .Replace("{S}", subdomain);
        }
    }
}
