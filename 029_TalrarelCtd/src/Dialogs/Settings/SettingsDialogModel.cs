/*
 * Backs the settings dialog: MapModel wraps one tile layer configuration and tells bindings when
 * it is replaced. SettingsDialogModel copies the chart settings, the map list and the
 * georeferenced images out of the stored settings when constructed. The map list holds the
 * built-in maps first, as non-editable entries that carry only a name, and then the custom maps.
 * Edits stay in the model until SaveSettings writes them back. The CustomMapsUpdated and
 * GeoreferencedImagesUpdated flags decide which lists are rewritten.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.CtdMeasurements;
using Talrarel.Ctd.Map;
using Talrarel.Ctd.Settings;
using Talrarel.Ctd.SharedModels.GeoreferencedImages;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;

namespace Talrarel.Ctd.Dialogs.Settings
{
    /// <summary>A map of the settings list; the built-in ones cannot be edited.</summary>
    public sealed class MapModel : INotifyPropertyChanged
    {
        private TileLayerConfiguration _tileLayerConfiguration;

        /// <summary>
        /// Custom maps from MapSettings come in through this overload, so they are editable.
        /// </summary>
        public MapModel(TileLayerConfiguration tileLayerConfiguration)
            : this(tileLayerConfiguration, true)
        {
        }

        public MapModel(TileLayerConfiguration tileLayerConfiguration, bool isEditable)
        {
            _tileLayerConfiguration = tileLayerConfiguration;
            IsEditable = isEditable;
        }

        public bool IsEditable { get; private set; }

        public TileLayerConfiguration TileLayerConfiguration
        {
            get { return _tileLayerConfiguration; }
            set
            {
                _tileLayerConfiguration = value;
                // The handler is copied to a local first, so a subscriber removed between the null
                // check and the call cannot leave a null to invoke.
                var handler = PropertyChanged;
                if (handler != null)
                    handler(this, new PropertyChangedEventArgs("TileLayerConfiguration"));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }

    /// <summary>The settings being edited; SaveSettings stores them.</summary>
    public sealed class SettingsDialogModel : ControlModelBase
    {
        private MapModel _mapsSelectedMap;
        /// <summary>
        /// A value of -1 means no image is selected, as a WPF selector reports when nothing is
        /// picked.
        /// </summary>
        private int _georeferencedImagesSelectedIndex = -1;

        public SettingsDialogModel(IResolver resolver)
            : base(resolver)
        {
            ChartsCommonAxisCtdMeasurement = AppSettings.ChartsCommonAxisCtdMeasurement;
            ChartsSampleListType = AppSettings.ChartsSampleListType;
            Maps = new ObservableCollection<MapModel>(
                BackgroundLayerHelper.BuiltInMapNames.Select(n => new MapModel(new TileLayerConfiguration(n, null, 0, null, null), false))
                                     .Concat(MapSettings.GetAllCustomMaps().Select(m => new MapModel(m))));
            // Picks the map whose layer name matches the stored map name and falls back to the
            // first entry, the built-in offline map, when none matches. Maps[0] exists because the
            // built-in names are always listed first.
            _mapsSelectedMap = Maps.FirstOrDefault(m => m.TileLayerConfiguration.LayerName == AppSettings.MapName) ?? Maps[0];
            GeoreferencedImages = new ObservableCollection<GeoreferencedImageModel>(GeoreferencedImageSettings.GetAllImages());
            // Any property change on one of these images marks the images as updated, so
            // SaveSettings rewrites them; only the images present at construction are subscribed
            // here.
            foreach (var image in GeoreferencedImages)
                image.PropertyChanged += GeoreferencedImagesItemPropertyChanged;
        }

        /// <summary>A new language is chosen; it applies after a restart.</summary>
        public bool IsLanguageUpdated { get; set; }

        public ICtdMeasurement ChartsCommonAxisCtdMeasurement { get; set; }
        public SampleListType ChartsSampleListType { get; set; }

        public ObservableCollection<MapModel> Maps { get; private set; }

        public MapModel MapsSelectedMap
        {
            get { return _mapsSelectedMap; }
            set { if (_mapsSelectedMap != value) { _mapsSelectedMap = value; NotifyPropertyChanged("MapsSelectedMap"); } }
        }

        public bool CustomMapsUpdated { get; set; }

        public ObservableCollection<GeoreferencedImageModel> GeoreferencedImages { get; private set; }

        public int GeoreferencedImagesSelectedIndex
        {
            get { return _georeferencedImagesSelectedIndex; }
            set { if (_georeferencedImagesSelectedIndex != value) { _georeferencedImagesSelectedIndex = value; NotifyPropertyChanged("GeoreferencedImagesSelectedIndex"); } }
        }

        public bool GeoreferencedImagesUpdated { get; set; }

        public void GeoreferencedImagesItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            GeoreferencedImagesUpdated = true;
        }

        public void SaveSettings()
        {
            AppSettings.ChartsCommonAxisCtdMeasurement = ChartsCommonAxisCtdMeasurement;
            AppSettings.ChartsSampleListType = ChartsSampleListType;
            // Only editable entries are saved, so the built-in maps never go into the custom map
            // list.
            if (CustomMapsUpdated)
                MapSettings.SaveAllCustomMaps(Maps.Where(m => m.IsEditable).Select(m => m.TileLayerConfiguration).ToArray());
            if (GeoreferencedImagesUpdated)
                GeoreferencedImageSettings.SaveAllImages(GeoreferencedImages);
            // This is set before the map name, so handlers of the settings-updated notification
            // below can see that servers or images changed.
            AppSettings.MapSettingsUpdated = CustomMapsUpdated || GeoreferencedImagesUpdated;
            try
            {
                // Setting the map name raises SettingsUpdated; the flag is raised again when the
                // name stays, so the map is rebuilt for changed servers or images.
                if (AppSettings.MapName != MapsSelectedMap.TileLayerConfiguration.LayerName)
                    AppSettings.MapName = MapsSelectedMap.TileLayerConfiguration.LayerName;
                else if (AppSettings.MapSettingsUpdated)
                    AppSettings.NotifySettingsUpdated();
            }
            finally
            {
                // The flag is cleared in finally, so it does not stay set for later settings
                // changes even when a handler throws.
                AppSettings.MapSettingsUpdated = false;
            }
        }
    }
}
