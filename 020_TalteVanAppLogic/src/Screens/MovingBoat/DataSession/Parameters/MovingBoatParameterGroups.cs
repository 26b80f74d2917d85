/*
 * Builds a fixed, read-only collection of eight parameter groups, each pairing a key string with a
 * localized title, and also exposes each group through its own getter-only property. Groups are
 * added only in the constructor, so callers can enumerate or index the list but cannot change it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters
{
    public class MovingBoatParameterGroups : ReadOnlyCollection<MovingBoatParameterGroup>
    {
        public MovingBoatParameterGroups()
            : base(new List<MovingBoatParameterGroup>())
        {
            // Each assignment both sets the property and adds that same instance, so enumeration
            // follows this line order. General alone gets 100 as its third argument; the others
            // get 0.
            Items.Add(General = new MovingBoatParameterGroup("General", Lang.Parameters_General, 100));
            Items.Add(Compass = new MovingBoatParameterGroup("Compass", Lang.Parameters_Compass, 0));
            Items.Add(System = new MovingBoatParameterGroup("System", Lang.Parameters_System, 0));
            Items.Add(Gps = new MovingBoatParameterGroup("GPS", Lang.Parameters_Gps, 0));
            Items.Add(RawGps = new MovingBoatParameterGroup("RawGPSData", Lang.Parameters_RawGps, 0));
            Items.Add(Summary = new MovingBoatParameterGroup("Summary", Lang.Parameters_Summary, 0));
            Items.Add(BottomTrack = new MovingBoatParameterGroup("BottomTrack", Lang.Parameters_BottomTrack, 0));
            Items.Add(WaterTrack = new MovingBoatParameterGroup("WaterTrack", Lang.Parameters_WaterTrack, 0));
        }

        public MovingBoatParameterGroup General { get; }

        public MovingBoatParameterGroup Compass { get; }

        public MovingBoatParameterGroup System { get; }

        public MovingBoatParameterGroup Gps { get; }

        public MovingBoatParameterGroup RawGps { get; }

        public MovingBoatParameterGroup Summary { get; }

        public MovingBoatParameterGroup BottomTrack { get; }

        public MovingBoatParameterGroup WaterTrack { get; }
    }
}
