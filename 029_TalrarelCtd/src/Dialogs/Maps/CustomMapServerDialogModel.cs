/*
 * Holds the editable fields of a custom map tile server, copied from a TileLayerConfiguration or
 * defaulted when none is given.
 */
using System.ComponentModel;
using Talrarel.Ctd.Map;
using Talrarel.Ctd.Settings;

namespace Talrarel.Ctd.Dialogs.Maps
{
    /// <summary>The custom map server being edited (empty for a new one).</summary>
    public sealed class CustomMapServerDialogModel : INotifyPropertyChanged
    {
        private string _parameterizedUrl;
        private string _subdomains;
        private int _maxLevel;
        private string _mapDataProvidedBy;

        public CustomMapServerDialogModel(TileLayerConfiguration tileLayerConfiguration)
        {
            // A null configuration gives empty strings and a maximum level of 18. Fields are set
            // directly, so no PropertyChanged fires during construction.
            Name = tileLayerConfiguration == null ? "" : tileLayerConfiguration.LayerName;
            _parameterizedUrl = tileLayerConfiguration == null ? "" : tileLayerConfiguration.ParameterizedUrl;
            // Subdomains are kept as one string made by MapSettings.ConcatenateSubdomains, not as
            // the configuration's collection.
            _subdomains = tileLayerConfiguration == null ? "" : MapSettings.ConcatenateSubdomains(tileLayerConfiguration.Subdomains);
            _maxLevel = tileLayerConfiguration == null ? 18 : tileLayerConfiguration.MaxLevel;
            _mapDataProvidedBy = tileLayerConfiguration == null ? "" : tileLayerConfiguration.MapDataProvidedBy;
        }

        /// <summary>
        /// Name raises no PropertyChanged. The other setters notify on every assignment, even when
        /// the value is unchanged.
        /// </summary>
        public string Name { get; set; }
        public string ParameterizedUrl { get { return _parameterizedUrl; } set { _parameterizedUrl = value; Notify("ParameterizedUrl"); } }
        public string Subdomains { get { return _subdomains; } set { _subdomains = value; Notify("Subdomains"); } }
        public int MaxLevel { get { return _maxLevel; } set { _maxLevel = value; Notify("MaxLevel"); } }
        public string MapDataProvidedBy { get { return _mapDataProvidedBy; } set { _mapDataProvidedBy = value; Notify("MapDataProvidedBy"); } }

        public event PropertyChangedEventHandler PropertyChanged;

        private void Notify(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
