using System;
using System.Linq;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Framework.Data.SerializationAttributes;

namespace TalteVan.Framework.Data.Probe
{
    /// <summary>
    /// Base class for a sample collected from the probe.
    /// </summary>
    public class Sample : ISampleBase, IPropertyBagSerializable
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="time"></param>
        /// <param name="adv"></param>
        /// <param name="sensors"></param>
        public Sample(DateTime time, AdvData adv, SensorData sensors)
        {
            Time = time;
            // Adv and Sensors are stored by reference; nested records are saved and loaded through
            // their own Serialize and Deserialize methods.
            Adv = adv;
            Sensors = sensors;
        }
        
        /// <summary>
        /// Construct <see cref="Sample"/> from <see cref="PropertyBag"/>
        /// </summary>
        /// <param name="propertyBag"></param>
        public Sample(PropertyBag propertyBag)
        {
            Time = propertyBag.GetDateTime("Time");
            // Each nested record is rebuilt by its own Deserialize method, so its stored layout is
            // controlled by that type rather than by Sample.
            Adv = propertyBag.GetSerializable("Adv", pb => AdvData.Deserialize(pb));
            Sensors = propertyBag.GetSerializable("Sensors", pb => SensorData.Deserialize(pb));
        }
        
        /// <summary>
        /// Timestamp
        /// </summary>
        public DateTime Time { get; private set; }
        
        /// <summary>
        /// ADV data
        /// </summary>
        public AdvData Adv { get; private set; }
        
        /// <summary>
        /// Other sensors
        /// </summary>
        public SensorData Sensors { get; private set; }
        
        /// <summary>
        /// Serialize
        /// </summary>
        /// <returns></returns>
        public virtual PropertyBag Serialize()
        {
            // This method is virtual so derived samples can add their own keys; an override should
            // keep these three keys so the base constructor can still read them.
            PropertyBag propertyBag = new PropertyBag();
            propertyBag.SetDateTime("Time", Time);
            propertyBag.SetSerializable("Adv", Adv);
            propertyBag.SetSerializable("Sensors", Sensors);
            return propertyBag;
        }
        
        /// <summary>
        /// Deserialize
        /// </summary>
        /// <param name="propertyBag"></param>
        /// <returns></returns>
        public static Sample Deserialize(PropertyBag propertyBag)
        {
            return new Sample(propertyBag);
        }
    }
}
