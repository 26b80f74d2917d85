using System;
using System.Linq;
using Talrarel.Framework.Units;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Persistence;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// Contains the units of measurement used by the device.
    /// </summary>
    public class UnitsConfiguration : IPropertyBagSerializable
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Talrarel.BusinessLogic.Devices.UnitsConfiguration" /> class.
        /// </summary>
        /// <param name="depthUnits">The depth units.</param>
        /// <param name="velocityUnits">The velocity units.</param>
        /// <param name="flowUnits">The flow units.</param>
        /// <param name="volumeUnits">The volume units.</param>
        /// <param name="areaUnits">The area units.</param>
        /// <param name="temperatureUnits">The temperature units.</param>
        /// <param name="soundSpeedUnits">The sound speed units.</param>
        /// <param name="pressureUnits">The pressure units.</param>
        /// <exception cref="ArgumentException">Some passed in units are invalid.</exception>
        public UnitsConfiguration(IUnitOfMeasurement depthUnits, IUnitOfMeasurement velocityUnits, IUnitOfMeasurement flowUnits, IUnitOfMeasurement volumeUnits, IUnitOfMeasurement areaUnits, IUnitOfMeasurement temperatureUnits, IUnitOfMeasurement soundSpeedUnits, IUnitOfMeasurement pressureUnits)
        {
            // Every unit must belong to the measurement type of its slot; e.g. passing a length
            // unit as the flow unit is rejected.
            if (depthUnits.MeasurementType != LengthMeasurementType.Instance ||
                velocityUnits.MeasurementType != VelocityMeasurementType.Instance ||
                flowUnits.MeasurementType != FlowMeasurementType.Instance ||
                volumeUnits.MeasurementType != VolumeMeasurementType.Instance ||
                areaUnits.MeasurementType != AreaMeasurementType.Instance ||
                temperatureUnits.MeasurementType != TemperatureMeasurementType.Instance ||
                soundSpeedUnits.MeasurementType != SoundSpeedMeasurementType.Instance ||
                pressureUnits.MeasurementType != PressureMeasurementType.Instance)
            {
                throw new ArgumentException(Lang.Exceptions_Invalidmeasurementtype);
            }

            // Each unit needs an IqUnitId because Serialize and WriteToDeviceStructures write that
            // id, and Serialize reads .Value directly.
            if (depthUnits.IqUnitId == null || velocityUnits.IqUnitId == null || flowUnits.IqUnitId == null || volumeUnits.IqUnitId == null || areaUnits.IqUnitId == null || temperatureUnits.IqUnitId == null || soundSpeedUnits.IqUnitId == null || pressureUnits.IqUnitId == null)
            {
                throw new ArgumentException(Lang.Exceptions_Invalidunits);
            }

            this.DepthUnits = depthUnits;
            this.VelocityUnits = velocityUnits;
            this.FlowUnits = flowUnits;
            this.VolumeUnits = volumeUnits;
            this.AreaUnits = areaUnits;
            this.TemperatureUnits = temperatureUnits;
            this.SoundSpeedUnits = soundSpeedUnits;
            this.PressureUnits = pressureUnits;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitsConfiguration"/> class.
        /// </summary>
        /// <param name="iqSetup">The structure with which to initialize with.</param>
        public UnitsConfiguration(Components3.PeldetroFixedValue iqSetup)
            : this(GetUnitOfMeasurement(iqSetup, "depth", LengthMeasurementType.Instance),
            GetUnitOfMeasurement(iqSetup, "velocity", VelocityMeasurementType.Instance),
            GetUnitOfMeasurement(iqSetup, "flow", FlowMeasurementType.Instance),
            GetUnitOfMeasurement(iqSetup, "volume", VolumeMeasurementType.Instance),
            GetUnitOfMeasurement(iqSetup, "area", AreaMeasurementType.Instance),
            GetUnitOfMeasurement(iqSetup, "temperature", TemperatureMeasurementType.Instance),
            GetUnitOfMeasurement(iqSetup, "soundSpeed", SoundSpeedMeasurementType.Instance),
            GetUnitOfMeasurement(iqSetup, "pressure", PressureMeasurementType.Instance))
        {
        }

        /// <summary>
        /// Updates this units configuration from the given iqSetup structure.
        /// </summary>
        /// <param name="iqSetup">The structure to read the units from.</param>
        /// <param name="firmwareVersion">The firmware version of the device.</param>
        /// <returns>This units configuration object.</returns>
        public UnitsConfiguration GetUnitsConfiguration(Components3.PeldetroFixedValue iqSetup, ushort firmwareVersion)
        {
            // Unlike the constructor, this path skips the type and IqUnitId checks, relying on the
            // lookup to return only units with an id.
            this.DepthUnits = GetUnitOfMeasurement(iqSetup, "depth", LengthMeasurementType.Instance);
            this.VelocityUnits = GetUnitOfMeasurement(iqSetup, "velocity", VelocityMeasurementType.Instance);
            this.FlowUnits = GetUnitOfMeasurement(iqSetup, "flow", FlowMeasurementType.Instance);
            this.VolumeUnits = GetUnitOfMeasurement(iqSetup, "volume", VolumeMeasurementType.Instance);
            this.AreaUnits = GetUnitOfMeasurement(iqSetup, "area", AreaMeasurementType.Instance);
            this.TemperatureUnits = GetUnitOfMeasurement(iqSetup, "temperature", TemperatureMeasurementType.Instance);
            // Firmware before 2201 has no sound speed unit field, so the base sound speed unit is
            // used instead of reading it.
            this.SoundSpeedUnits = firmwareVersion >= 2201 ? GetUnitOfMeasurement(iqSetup, "soundSpeed", SoundSpeedMeasurementType.Instance) : SoundSpeedMeasurementType.Instance.BaseUnit;
            this.PressureUnits = GetUnitOfMeasurement(iqSetup, "pressure", PressureMeasurementType.Instance);

            return this;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UnitsConfiguration"/> class.
        /// </summary>
        /// <param name="serializationInfo">The serialization property bag to initialize from.</param>
        public UnitsConfiguration(PropertyBag serializationInfo)
            : this(
            serializationInfo == null ? BaseUnits.Length : GetUnitOfMeasurement(serializationInfo, "DepthUnits", LengthMeasurementType.Instance),
            serializationInfo == null ? BaseUnits.Velocity : GetUnitOfMeasurement(serializationInfo, "VelocityUnits", VelocityMeasurementType.Instance),
            serializationInfo == null ? BaseUnits.Flow : GetUnitOfMeasurement(serializationInfo, "FlowUnits", FlowMeasurementType.Instance),
            serializationInfo == null ? BaseUnits.Volume : GetUnitOfMeasurement(serializationInfo, "VolumeUnits", VolumeMeasurementType.Instance),
            serializationInfo == null ? BaseUnits.Area : GetUnitOfMeasurement(serializationInfo, "AreaUnits", AreaMeasurementType.Instance),
            serializationInfo == null ? BaseUnits.Temperature : GetUnitOfMeasurement(serializationInfo, "TemperatureUnits", TemperatureMeasurementType.Instance),
            serializationInfo == null ? BaseUnits.SoundSpeed : GetUnitOfMeasurement(serializationInfo, "SoundSpeedUnits", SoundSpeedMeasurementType.Instance),
            serializationInfo == null ? BaseUnits.Pressure : GetUnitOfMeasurement(serializationInfo, "PressureUnits", PressureMeasurementType.Instance))
        {
        }

        /// <summary>
        /// Gets the depth units.
        /// </summary>
        public IUnitOfMeasurement DepthUnits { get; private set; }

        /// <summary>
        /// Gets the velocity units.
        /// </summary>
        public IUnitOfMeasurement VelocityUnits { get; private set; }

        /// <summary>
        /// Gets the flow units.
        /// </summary>
        public IUnitOfMeasurement FlowUnits { get; private set; }

        /// <summary>
        /// Gets the volume units.
        /// </summary>
        public IUnitOfMeasurement VolumeUnits { get; private set; }

        /// <summary>
        /// Gets the area units.
        /// </summary>
        public IUnitOfMeasurement AreaUnits { get; private set; }

        /// <summary>
        /// Gets the temperature units.
        /// </summary>
        public IUnitOfMeasurement TemperatureUnits { get; private set; }

        /// <summary>
        /// Gets the sound speed units.
        /// </summary>
        public IUnitOfMeasurement SoundSpeedUnits { get; private set; }

        /// <summary>
        /// Gets the pressure units.
        /// </summary>
        public IUnitOfMeasurement PressureUnits { get; private set; }

        /// <summary>
        /// Updates the given device structures with the values in this object.
        /// </summary>
        /// <param name="iqSetup">The settings to write to.</param>
        /// <param name="firmwareVersion">The firmware version.</param>
        public void WriteToDeviceStructures(Components3.PeldetroFixedValue iqSetup, ushort firmwareVersion)
        {
            SetUnitOfMeasurement(iqSetup, "depth", this.DepthUnits);
            SetUnitOfMeasurement(iqSetup, "velocity", this.VelocityUnits);
            SetUnitOfMeasurement(iqSetup, "flow", this.FlowUnits);
            SetUnitOfMeasurement(iqSetup, "volume", this.VolumeUnits);
            SetUnitOfMeasurement(iqSetup, "area", this.AreaUnits);
            SetUnitOfMeasurement(iqSetup, "temperature", this.TemperatureUnits);
            // Same firmware limit as on reading: older firmware has no soundSpeed field, so it is
            // not written.
            if (firmwareVersion >= 2201)
            {
                SetUnitOfMeasurement(iqSetup, "soundSpeed", this.SoundSpeedUnits);
            }
            SetUnitOfMeasurement(iqSetup, "pressure", this.PressureUnits);
        }

        /// <summary>
        /// Serializes this object into a property bag.
        /// </summary>
        /// <returns>The serialized property bag.</returns>
        public PropertyBag Serialize()
        {
            var bag = new PropertyBag();

            // Ids are stored as integers so deserialization can map them back through the
            // measurement type's IqUnits.
            bag.AddValue("DepthUnits", this.DepthUnits.IqUnitId.Value);
            bag.AddValue("VelocityUnits", this.VelocityUnits.IqUnitId.Value);
            bag.AddValue("FlowUnits", this.FlowUnits.IqUnitId.Value);
            bag.AddValue("VolumeUnits", this.VolumeUnits.IqUnitId.Value);
            bag.AddValue("AreaUnits", this.AreaUnits.IqUnitId.Value);
            bag.AddValue("TemperatureUnits", this.TemperatureUnits.IqUnitId.Value);
            bag.AddValue("SoundSpeedUnits", this.SoundSpeedUnits.IqUnitId.Value);
            bag.AddValue("PressureUnits", this.PressureUnits.IqUnitId.Value);

            return bag;
        }

        /// <summary>
        /// Gets a unit of measurement from the serialization info.
        /// </summary>
        /// <param name="serializationInfo">The serialization info.</param>
        /// <param name="valueName">Name of the value to retrieve from the property bag.</param>
        /// <param name="measurementType">Type of the measurement.</param>
        /// <returns>A unit of measurement.</returns>
        private static IUnitOfMeasurement GetUnitOfMeasurement(PropertyBag serializationInfo, string valueName, IMeasurementType measurementType)
        {
            // A missing entry reads as 0, which then resolves to the unit with id 0.
            int unitId = serializationInfo.GetInt32(valueName, 0);

            var value = measurementType.IqUnits.FirstOrDefault(u => (u.IqUnitId == unitId) && u.IqUnitId.HasValue);

            // An unknown stored id, e.g. 99 when no unit has it, falls back to the unit with id 0;
            // First throws if the type has none.
            if (value == null)
            {
                value = measurementType.IqUnits.Where(u => u.IqUnitId == 0 && u.IqUnitId.HasValue).First();
            }
            
            return value;
        }

        /// <summary>
        /// Gets the unit of measurement from the given fixed record.
        /// </summary>
        /// <param name="iqSetup">The units setup fixed record.</param>
        /// <param name="firmwareUnitName">Name of the firmware unit.</param>
        /// <param name="measurementType">Type of the measurement.</param>
        /// <returns>A unit of measurement.</returns>
        private static IUnitOfMeasurement GetUnitOfMeasurement(Components3.PeldetroFixedValue iqSetup, string firmwareUnitName, IMeasurementType measurementType)
        {
            // The field path is built from the name, e.g. "depth" reads "unitsSetup.depthUnits";
            // the third argument must match the int cast.
            int unitId = (int)iqSetup.Get("unitsSetup." + firmwareUnitName + "Units", string.Empty, 7);

            var value = measurementType.IqUnits.FirstOrDefault(u => (u.IqUnitId == unitId) && u.IqUnitId.HasValue);

            // An unrecognized id from the device falls back to the unit with id 0 instead of
            // failing; First throws if no such unit exists.
            if (value == null)
            {
                value = measurementType.IqUnits.Where(u => u.IqUnitId == 0 && u.IqUnitId.HasValue).First();
            }

            return value;
        }

        /// <summary>
        /// Sets the unit of measurement of the given fixed record.
        /// </summary>
        /// <param name="iqSetup">The units setup fixed record.</param>
        /// <param name="firmwareUnitName">Name of the firmware unit.</param>
        /// <param name="unitOfMeasurement">The unit of measurement.</param>
        private static void SetUnitOfMeasurement(Components3.PeldetroFixedValue iqSetup, string firmwareUnitName, IUnitOfMeasurement unitOfMeasurement)
        {
            // Writes the nullable id as-is; the constructor guarantees it is non-null only for
            // units that went through its checks.
            iqSetup.Set("unitsSetup." + firmwareUnitName + "Units", string.Empty, unitOfMeasurement.IqUnitId);
        }
    }
}
