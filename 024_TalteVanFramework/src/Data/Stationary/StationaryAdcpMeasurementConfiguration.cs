/*
 * An immutable record of how one stationary ADCP measurement was locked: a depth, a profile type
 * and whether the internal BLE connection was used. It converts to and from a PropertyBag under
 * three fixed keys. The bag constructor reads those keys back, and Deserialize wraps that
 * constructor so it can be passed as a delegate.
 */
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data.Stationary
{
    [Immutable]
    public class StationaryAdcpMeasurementConfiguration : IPropertyBagSerializable
    {
        /// <summary>
        /// Stands in when no real configuration exists: a NaN depth, ProfileType.Invalid and no
        /// internal BLE.
        /// </summary>
        public static readonly StationaryAdcpMeasurementConfiguration Blank = new StationaryAdcpMeasurementConfiguration(double.NaN, ProfileType.Invalid, false);

        public StationaryAdcpMeasurementConfiguration(double depthLock, ProfileType profileTypeLock, bool isInternalBleConnectionUsed)
        {
            DepthLock = depthLock;
            ProfileTypeLock = profileTypeLock;
            IsInternalBleConnectionUsed = isInternalBleConnectionUsed;
        }

        public double DepthLock { get; }
        public ProfileType ProfileTypeLock { get; }
        public bool IsInternalBleConnectionUsed { get; }

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetDouble("DepthLock", DepthLock);
            propertyBag.SetEnum("ProfileTypeLock", ProfileTypeLock);
            propertyBag.SetBool("IsInternalBleConnectionUsed", IsInternalBleConnectionUsed);
            return propertyBag;
        }

        /// <summary>
        /// Bags with no IsInternalBleConnectionUsed entry fall back to false. The other two keys
        /// are read with no default given.
        /// </summary>
        public StationaryAdcpMeasurementConfiguration(PropertyBag propertyBag) : this(propertyBag.GetDouble("DepthLock"), propertyBag.GetEnum<ProfileType>("ProfileTypeLock"), propertyBag.GetBool("IsInternalBleConnectionUsed", false))
        {
        }

        public static StationaryAdcpMeasurementConfiguration Deserialize(PropertyBag propertyBag)
        {
            return new StationaryAdcpMeasurementConfiguration(propertyBag);
        }
    }
}
