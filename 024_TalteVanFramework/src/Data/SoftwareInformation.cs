/*
 * Records which data-collection software produced a data set and the local UTC offset in force
 * when it was collected. CreateWithCurrentInfo fills both from the running process, Blank holds
 * empty values, and IsBlank compares an instance against Blank. Serialize and the PropertyBag
 * constructor round-trip the two values under their property names.
 */
using System;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data
{
    [Immutable]
    public class SoftwareInformation : IPropertyBagSerializable
    {
        public SoftwareInformation(string dataCollectionSoftwareVersion,
            TimeSpan dataCollectionLocalTimeUtcOffset)
        {
            DataCollectionSoftwareVersion = dataCollectionSoftwareVersion;
            DataCollectionLocalTimeUtcOffset = dataCollectionLocalTimeUtcOffset;
        }

        /// <summary>
        /// The offset is taken for DateTime.Now, so it includes daylight saving in effect at the
        /// moment of the call. For example, a UTC+1 zone in summer time yields +02:00.
        /// </summary>
        public static SoftwareInformation CreateWithCurrentInfo()
        {
            return new SoftwareInformation("3.2",
                TimeZoneInfo.Local.GetUtcOffset(DateTime.Now)
            );
        }

        public string DataCollectionSoftwareVersion { get; }
        public TimeSpan DataCollectionLocalTimeUtcOffset { get; }

        /// <summary>
        /// True when the version is empty and the offset is zero. A real record with an empty
        /// version taken in a zero-offset zone is therefore also reported as blank. The attribute
        /// keeps this computed value out of serialization.
        /// </summary>
        [PropertyBagSerialization(PropertyPersistence.NotPersisted)]
        public bool IsBlank =>
            (DataCollectionSoftwareVersion == Blank.DataCollectionSoftwareVersion) &&
            (DataCollectionLocalTimeUtcOffset == Blank.DataCollectionLocalTimeUtcOffset);

        public static SoftwareInformation Blank = new SoftwareInformation(string.Empty, TimeSpan.Zero);

        #region Serialization

        public PropertyBag Serialize()
        {
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetString(nameof(DataCollectionSoftwareVersion), DataCollectionSoftwareVersion);
            propertyBag.SetTimeSpan(nameof(DataCollectionLocalTimeUtcOffset), DataCollectionLocalTimeUtcOffset);
            return propertyBag;
        }

        public SoftwareInformation(PropertyBag propertyBag)
            : this(propertyBag.GetString(nameof(DataCollectionSoftwareVersion)),
                propertyBag.GetTimeSpan(nameof(DataCollectionLocalTimeUtcOffset)))
        {
        }

        public static SoftwareInformation Deserialize(PropertyBag propertyBag)
        {
            return new SoftwareInformation(propertyBag);
        }

        #endregion
    }
}
