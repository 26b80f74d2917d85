namespace Talrarel.UI {
    using System.Collections.ObjectModel;
    using System.IO;
    using Talrarel.BusinessLogic.Devices;
    using Talrarel.Framework.Units;
    using Talrarel.Globals;
    using Talrarel.Globals.Persistence;
    using DrawingColor = System.Drawing.Color;
    using MediaColor = System.Windows.Media.Color;
    using MediaColors = System.Windows.Media.Colors;

    /// <summary>
    /// Display constants: the units chosen in the settings (read once at start; a change takes
    /// effect after the restart the settings dialog asks for), their formats, the settings file
    /// and the colours of beams and chart elements.
    /// </summary>
    public static class PresentationConstants {
        public static readonly string SettingsPath = Path.Combine(GlobalConstants.MainApplicationDataFolder, "Settings.xml");

        public static readonly UnitsConfiguration DisplayUnits = LoadDisplayUnits();

        public static readonly IUnitOfMeasurement LengthUnit = DisplayUnits.DepthUnits;
        public static readonly IUnitOfMeasurement VelocityUnit = DisplayUnits.VelocityUnits;
        public static readonly IUnitOfMeasurement AreaUnit = DisplayUnits.AreaUnits;
        public static readonly IUnitOfMeasurement VolumeUnit = DisplayUnits.VolumeUnits;
        public static readonly IUnitOfMeasurement FlowUnit = DisplayUnits.FlowUnits;
        public static readonly IUnitOfMeasurement TemperatureUnit = DisplayUnits.TemperatureUnits;

        public static readonly string LengthUnitStringFormat = LengthUnit.GetDisplayStringFormat();
        public static readonly string LengthUnitAbbreviation = LengthUnit.Abbreviation;
        public static readonly string VelocityUnitAbbreviation = VelocityUnit.Abbreviation;

        /// <summary>
        /// Beams 1 to 5, as the chart legends name them.
        /// </summary>
        public static ReadOnlyCollection<DrawingColor> BeamColors {
            get { return new ReadOnlyCollection<DrawingColor>(new[] { DrawingColor.Red, DrawingColor.Blue, DrawingColor.Purple, DrawingColor.Cyan, DrawingColor.Green }); }
        }

        /// <summary>
        /// The elements of a field (beams 1 to 5) in the data charts.
        /// </summary>
        public static ReadOnlyCollection<MediaColor> ChartElementColors {
            get { return new ReadOnlyCollection<MediaColor>(new[] { MediaColors.Red, MediaColors.Blue, MediaColors.Purple, MediaColors.Cyan, MediaColors.Green }); }
        }

        /// <summary>
        /// The velocity components X-Center, Z-Center, X-Left and X-Right.
        /// </summary>
        public static ReadOnlyCollection<MediaColor> ProfileXZElementColors {
            get { return new ReadOnlyCollection<MediaColor>(new[] { MediaColors.Red, MediaColors.Green, MediaColors.Purple, MediaColors.Cyan }); }
        }

        private static UnitsConfiguration LoadDisplayUnits() {
            PropertyBag displayUnits = null;
            if(File.Exists(SettingsPath)) {
                try {
                    displayUnits = PropertyBag.OpenExisting(SettingsPath).GetPropertyBag("DisplayUnitsAll", null);
                }
                catch(PersistenceException) {
                    displayUnits = null;
                }
            }
            return new UnitsConfiguration(displayUnits);
        }
    }
}
