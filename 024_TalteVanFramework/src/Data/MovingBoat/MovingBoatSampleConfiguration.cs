/*
 * Holds the immutable settings for one sample of a moving-boat measurement: its number, its type,
 * whether bottom track is used, and its disabled beam indexes. It converts to and from a
 * PropertyBag whose keys match the property names.
 */
using System.Linq;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace TalteVan.Framework.Data.MovingBoat
{
    [Immutable]
    public class MovingBoatSampleConfiguration : IPropertyBagSerializable
    {
        public int SampleNumber { get; }
        public MovingBoatSampleType SampleType { get; }
        public bool UseBottomTrack { get; }
        public ReadOnlyCollection<int> DisabledBeamIndexes { get; }
        public MovingBoatSampleConfiguration(int sampleNumber, MovingBoatSampleType sampleType, bool useBottomTrack, IEnumerable<int> disabledBeamIndexes)
        {
            SampleNumber = sampleNumber;
            SampleType = sampleType;
            UseBottomTrack = useBottomTrack;
            // The indexes are copied into a new array, so later changes to the caller's sequence
            // do not show. A null sequence makes ToArray throw.
            DisabledBeamIndexes = new ReadOnlyCollection<int>(disabledBeamIndexes.ToArray());
        }
        public MovingBoatSampleConfiguration(PropertyBag propertyBag)
        {
            SampleNumber = propertyBag.GetInt("SampleNumber");
            SampleType = propertyBag.GetEnum<MovingBoatSampleType>("SampleType");
            UseBottomTrack = propertyBag.GetBool("UseBottomTrack");
            // A null from GetIntArray becomes an empty collection, so the property is never null.
            DisabledBeamIndexes = new ReadOnlyCollection<int>(propertyBag.GetIntArray("DisabledBeamIndexes", null) ?? new int[0]);
        }
        public PropertyBag Serialize()
        {
           PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetInt("SampleNumber", SampleNumber);
            propertyBag.SetEnum("SampleType", SampleType);
            propertyBag.SetBool("UseBottomTrack", UseBottomTrack);
            propertyBag.SetIntArray("DisabledBeamIndexes", DisabledBeamIndexes.ToArray());
            return propertyBag;
        }
        /// <summary>
        /// Static factory in the Func&lt;PropertyBag, T&gt; shape, for callers that take a
        /// deserializer delegate.
        /// </summary>
        public static MovingBoatSampleConfiguration Deserialize(PropertyBag propertyBag)
        {
            return new MovingBoatSampleConfiguration(propertyBag);
        }
    }
}
