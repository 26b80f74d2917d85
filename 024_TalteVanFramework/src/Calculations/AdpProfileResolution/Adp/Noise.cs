/*
 * Wraps a collection of beam noise values as an immutable object that round-trips through a
 * PropertyBag under the key BeamNoise. Unlike the other types here, the values are stored as a
 * plain double array with no measurement type or unit attribute.
 */
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using System.Collections.ObjectModel;
using System.Linq;

namespace TalteVan.Framework.Calculations.AdpProfileResolution.Adp
{
    [Immutable]
    public class Noise : IPropertyBagSerializable
    {
        public Noise(ReadOnlyCollection<double> beamNoise)
        {
            BeamNoise = beamNoise;
        }

        public Noise(PropertyBag propertyBag)
            : this(new ReadOnlyCollection<double>(propertyBag.GetDoubleArray("BeamNoise")))
        { }

        public ReadOnlyCollection<double> BeamNoise { get; }

        public PropertyBag Serialize()
        {
            var pb = new PropertyBag();
            pb.SetDoubleArray("BeamNoise", BeamNoise.ToArray());
            return pb;
        }

        public static Noise Deserialize(PropertyBag propertyBag)
        {
            return new Noise(propertyBag);
        }
    }
}
