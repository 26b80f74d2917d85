namespace Talrarel.Ctd.Map
{
    /// <summary>
    /// Settings of a tile map server: its name, the tile address with {X} {Y} {Z}, {Q} and {S}
    /// parameters, the deepest zoom level, the {S} subdomains and the credit for the map data.
    /// </summary>
    public sealed class TileLayerConfiguration
    {
        public TileLayerConfiguration(string layerName, string parameterizedUrl, int maxLevel, string[] subdomains, string mapDataProvidedBy)
        {
            LayerName = layerName;
            ParameterizedUrl = parameterizedUrl;
            MaxLevel = maxLevel;
            Subdomains = subdomains ?? new string[0];
            MapDataProvidedBy = mapDataProvidedBy;
        }

        public string LayerName { get; private set; }
        public string ParameterizedUrl { get; private set; }
        public int MaxLevel { get; private set; }
        public string[] Subdomains { get; private set; }
        public string MapDataProvidedBy { get; private set; }

        public override string ToString()
        {
            return LayerName;
        }
    }
}
