/*
 * One measurement station, held as an immutable record of position, depths, ice and gauge
 * readings, compass and velocity settings, an extrapolation setup and a GPS location. UseStation
 * is the one property that can be reassigned. Serialize writes every property into a property bag,
 * with lengths going through the unit-aware API as Length values. The property-bag constructor
 * reads them back, supplying fallbacks for several keys. CloneWithChanges builds a modified copy
 * through the same main constructor, and Blank supplies a ready-made starting instance.
 */
namespace TalteVan.Framework.Data.Stationary
{
    #region    Using Directives

    using System;
    using Globals;
    using Globals.Persistence;
    using Globals.Tools;
    using Tools;
    using Tools.SerializationAttributes;
    using Units.MeasurementTypeImplementations;

    #endregion

    [Immutable]
    public class Station : IPropertyBagSerializable
    {
        #region    Static Blank

        /// <summary>
        /// GaugeHeightObservationTime is DateTime.UtcNow captured once, when the type is
        /// initialized, so every use of Blank shares that same instant rather than the current
        /// time. Blank also has the station and the compass enabled, a correction factor of 1.0 and
        /// an averaging interval of 40.
        /// </summary>
        public static readonly Station Blank = new Station(
            StationType.OpenWater
            , stationNumber: 0
            , adcpDataId: ""
            , location: 0
            , useGpsForLocation: false
            , useStation: true
            , transducerDepth: 0
            , iceThickness: 0
            , waterSurfaceToBottomOfIce: 0
            , waterSurfaceToBottomOfSlush: 0
            , userWaterDepth: 0
            , screeningDistance: 0
            , gaugeHeight: 0
            , auxiliaryGaugeHeight: 0
            , enableCompass: true
            , velocityCorrectionFactor: 1.0
            , stationAveragingInterval: 40
            , gaugeHeightObservationTime: DateTime.UtcNow
            , extrapolationConfiguration: Data.ExtrapolationConfiguration.Blank
            , gpsLocation: XyData.UndefinedValue
            , velocityCoefficientMethod: VelocityCoefficientMethod.Manual
            , chezysCoefficient: FrameworkConstants.DefaultChezysCoefficient
            , velocityMethod: VelocityMethod.AzimuthOrEnu
            , flowAngleCorrection: 0);

        #endregion

        #region    Fields and Properties

        public StationType StationType { get; }
        public int StationNumber { get; }
        public string AdcpDataId { get; }

        /// <summary>
        /// Location and the other doubles marked "m" are written and read as Length values by
        /// Serialize and the property-bag constructor.
        /// </summary>
        [PropertyBagSerialization("m")]
        public double Location { get; }

        public bool UseGpsForLocation { get; }
        /// <summary>
        /// Unlike every other property, UseStation has a public setter. It can change after
        /// construction, and every holder of the same instance sees the change.
        /// </summary>
        public bool UseStation { get; set; }

        [PropertyBagSerialization("m")]
        public double TransducerDepth { get; }
        [PropertyBagSerialization("m")]
        public double IceThickness { get; }
        [PropertyBagSerialization("m")]
        public double WaterSurfaceToBottomOfIce { get; }
        [PropertyBagSerialization("m")]
        public double WaterSurfaceToBottomOfSlush { get; }
        [PropertyBagSerialization("m")]
        public double UserWaterDepth { get; }
        [PropertyBagSerialization("m")]
        public double ScreeningDistance { get; }
        [PropertyBagSerialization("m")]
        public double GaugeHeight { get; }
        [PropertyBagSerialization("m")]
        public double AuxiliaryGaugeHeight { get; }

        public bool EnableCompass { get; }
        public double VelocityCorrectionFactor { get; }
        public int StationAveragingInterval { get; }

        public DateTime GaugeHeightObservationTime { get; }

        public ExtrapolationConfiguration ExtrapolationConfiguration { get; }

        /// <summary>
        /// XyData is a value type, since CloneWithChanges takes it as XyData?. Blank uses
        /// XyData.UndefinedValue, and so does loading a bag without this key.
        /// </summary>
        public XyData GpsLocation { get; }

        /// <summary>
        /// VelocityCoefficientMethod defaults to Manual, ChezysCoefficient to
        /// FrameworkConstants.DefaultChezysCoefficient and FlowAngleCorrection to 0, both in Blank
        /// and when a bag lacks those keys.
        /// </summary>
        public VelocityCoefficientMethod VelocityCoefficientMethod { get; }

        public double ChezysCoefficient { get; }
        public VelocityMethod VelocityMethod { get; }

        public double FlowAngleCorrection { get; }

        #endregion

        #region    Constructors

        /// <summary>
        /// Stores each argument as given, except adcpDataId. Both the property-bag constructor and
        /// CloneWithChanges go through this constructor, so any normalization added here applies to
        /// loaded and cloned stations too.
        /// </summary>
        public Station(
            StationType stationType,
            int stationNumber,
            string adcpDataId,
            double location,
            bool useGpsForLocation,
            bool useStation,
            double transducerDepth,
            double iceThickness,
            double waterSurfaceToBottomOfIce,
            double waterSurfaceToBottomOfSlush,
            double userWaterDepth,
            double screeningDistance,
            double gaugeHeight,
            double auxiliaryGaugeHeight,
            bool enableCompass,
            double velocityCorrectionFactor,
            int stationAveragingInterval,
            DateTime gaugeHeightObservationTime,
            ExtrapolationConfiguration extrapolationConfiguration,
            XyData gpsLocation, VelocityCoefficientMethod velocityCoefficientMethod, double chezysCoefficient,
            VelocityMethod velocityMethod, double flowAngleCorrection)
        {
            StationType = stationType;
            StationNumber = stationNumber;
            // A null id becomes an empty string, so AdcpDataId is never null whatever path created
            // the station.
            AdcpDataId = adcpDataId ?? "";
            Location = location;
            UseGpsForLocation = useGpsForLocation;
            UseStation = useStation;

            TransducerDepth = transducerDepth;
            IceThickness = iceThickness;
            WaterSurfaceToBottomOfIce = waterSurfaceToBottomOfIce;
            WaterSurfaceToBottomOfSlush = waterSurfaceToBottomOfSlush;
            UserWaterDepth = userWaterDepth;
            ScreeningDistance = screeningDistance;
            GaugeHeight = gaugeHeight;
            AuxiliaryGaugeHeight = auxiliaryGaugeHeight;

            EnableCompass = enableCompass;
            VelocityCorrectionFactor = velocityCorrectionFactor;
            StationAveragingInterval = stationAveragingInterval;

            GaugeHeightObservationTime = gaugeHeightObservationTime;

            ExtrapolationConfiguration = extrapolationConfiguration;

            GpsLocation = gpsLocation;

            VelocityCoefficientMethod = velocityCoefficientMethod;
            ChezysCoefficient = chezysCoefficient;
            VelocityMethod = velocityMethod;
            FlowAngleCorrection = flowAngleCorrection;
        }

        #endregion

        #region    Public Methods

        #region    IPropertyBagSerializable

        public PropertyBag Serialize()
        {
            var propertyBag = new PropertyBag();
            // Values are read back by key, so the order of these writes does not need to match the
            // constructor's parameter order.
            propertyBag.SetInt("StationNumber", StationNumber);
            propertyBag.SetEnum("StationType", StationType);
            propertyBag.SetString("AdcpDataId", AdcpDataId);
            propertyBag.SetValueWithUnits("Location", MeasurementTypes.Length, Location);
            propertyBag.SetBool("UseGpsForLocation", UseGpsForLocation);
            propertyBag.SetBool("UseStation", UseStation);
            propertyBag.SetValueWithUnits("TransducerDepth", MeasurementTypes.Length, TransducerDepth);
            propertyBag.SetValueWithUnits("IceThickness", MeasurementTypes.Length, IceThickness);
            propertyBag.SetValueWithUnits("WaterSurfaceToBottomOfIce", MeasurementTypes.Length,
                WaterSurfaceToBottomOfIce);
            propertyBag.SetValueWithUnits("WaterSurfaceToBottomOfSlush", MeasurementTypes.Length,
                WaterSurfaceToBottomOfSlush);
            propertyBag.SetValueWithUnits("UserWaterDepth", MeasurementTypes.Length, UserWaterDepth);
            propertyBag.SetValueWithUnits("ScreeningDistance", MeasurementTypes.Length, ScreeningDistance);
            propertyBag.SetValueWithUnits("GaugeHeight", MeasurementTypes.Length, GaugeHeight);
            propertyBag.SetValueWithUnits("AuxiliaryGaugeHeight", MeasurementTypes.Length, AuxiliaryGaugeHeight);
            propertyBag.SetBool("EnableCompass", EnableCompass);
            propertyBag.SetDouble("VelocityCorrectionFactor", VelocityCorrectionFactor);
            propertyBag.SetInt("StationAveragingInterval", StationAveragingInterval);
            propertyBag.SetDateTime("GaugeHeightObservationTime", GaugeHeightObservationTime);
            // The two nested objects are written through SetSerializable and restored with
            // ExtrapolationConfiguration.Deserialize and XyData.Deserialize.
            propertyBag.SetSerializable("ExtrapolationConfiguration", ExtrapolationConfiguration);
            propertyBag.SetSerializable("GpsLocation", GpsLocation);
            propertyBag.SetEnum("VelocityCoefficientMethod", VelocityCoefficientMethod);
            propertyBag.SetDouble("ChezysCoefficient", ChezysCoefficient);
            propertyBag.SetEnum("VelocityMethod", VelocityMethod);
            propertyBag.SetDouble("FlowAngleCorrection", FlowAngleCorrection);
            return propertyBag;
        }

        #endregion

        #endregion

        #region    Deserialization

        /// <summary>
        /// Most keys are read without a fallback. UseGpsForLocation (false), UseStation (true),
        /// GpsLocation (undefined), VelocityCoefficientMethod (Manual), ChezysCoefficient
        /// (framework default) and FlowAngleCorrection (0) are read with a fallback value.
        /// VelocityMethod is worked out separately by GetVelocityMethod.
        /// </summary>
        public Station(PropertyBag propertyBag)
            : this(
                propertyBag.GetEnum<StationType>("StationType"),
                propertyBag.GetInt("StationNumber"),
                propertyBag.GetString("AdcpDataId"),
                propertyBag.GetValueWithUnits("Location", MeasurementTypes.Length),
                propertyBag.GetBool("UseGpsForLocation", false),
                propertyBag.GetBool("UseStation", true),
                propertyBag.GetValueWithUnits("TransducerDepth", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("IceThickness", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("WaterSurfaceToBottomOfIce", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("WaterSurfaceToBottomOfSlush", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("UserWaterDepth", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("ScreeningDistance", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("GaugeHeight", MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("AuxiliaryGaugeHeight", MeasurementTypes.Length),
                propertyBag.GetBool("EnableCompass"),
                propertyBag.GetDouble("VelocityCorrectionFactor"),
                propertyBag.GetInt("StationAveragingInterval"),
                propertyBag.GetDateTime("GaugeHeightObservationTime"),
                propertyBag.GetSerializable("ExtrapolationConfiguration", ExtrapolationConfiguration.Deserialize),
                propertyBag.GetSerializable("GpsLocation", XyData.Deserialize, XyData.UndefinedValue),
                propertyBag.GetEnum("VelocityCoefficientMethod", VelocityCoefficientMethod.Manual),
                propertyBag.GetDouble("ChezysCoefficient", defaultValue: FrameworkConstants.DefaultChezysCoefficient),
                GetVelocityMethod(propertyBag),
                propertyBag.GetDouble("FlowAngleCorrection", defaultValue: 0))
        {
        }

        /// <summary>
        /// A static factory equal to the property-bag constructor. Because it has the shape of a
        /// method, it can be passed as a method group, as the XyData and ExtrapolationConfiguration
        /// loaders are passed to GetSerializable.
        /// </summary>
        public static Station Deserialize(PropertyBag propertyBag)
        {
            return new Station(propertyBag);
        }

        /// <summary>
        /// Works out the velocity method, using EnableCompass when the bag holds no VelocityMethod
        /// key. With the compass off the result is FixedOrXyz, and with it on the result is
        /// AzimuthOrEnu. For example, a bag holding EnableCompass=false and no VelocityMethod key
        /// loads as FixedOrXyz.
        /// </summary>
        private static VelocityMethod GetVelocityMethod(PropertyBag propertyBag)
        {
            // Serialize always writes VelocityMethod, so bags it produces take this branch, and
            // the inference below only applies to bags without that key.
            if (propertyBag.Contains("VelocityMethod"))
            {
                return propertyBag.GetEnum("VelocityMethod", VelocityMethod.AzimuthOrEnu);
            }
            if (!propertyBag.GetBool("EnableCompass")) return VelocityMethod.FixedOrXyz;
            return VelocityMethod.AzimuthOrEnu;
        }

        #endregion

        #region CloneWithChanges        

        /// <summary>
        /// Each null argument keeps the current value, including the reference-typed adcpDataId and
        /// extrapolationConfiguration, so passing null cannot clear them. For example,
        /// CloneWithChanges(useStation: false) returns a copy that differs only in UseStation.
        /// </summary>
        public Station CloneWithChanges(
            StationType? stationType = null,
            int? stationNumber = null,
            string adcpDataId = null,
            double? location = null,
            bool? useGpsForLocation = null,
            bool? useStation = null,
            double? transducerDepth = null,
            double? iceThickness = null,
            double? waterSurfaceToBottomOfIce = null,
            double? waterSurfaceToBottomOfSlush = null,
            double? userWaterDepth = null,
            double? screeningDistance = null,
            double? gaugeHeight = null,
            double? auxiliaryGaugeHeight = null,
            bool? enableCompass = null,
            double? velocityCorrectionFactor = null,
            int? stationAveragingInterval = null,
            DateTime? gaugeHeightObservationTime = null,
            ExtrapolationConfiguration extrapolationConfiguration = null,
            XyData? gpsLocation = null,
            VelocityCoefficientMethod? velocityCoefficientMethod = null,
            double? chezysCoefficient = null,
            VelocityMethod? velocityMethod = null,
            double? flowAngleCorrection = null)
        {
            var newStationType = stationType ?? StationType; 
            var newNumber = stationNumber ?? StationNumber; 
            // The id passes through EmptyToNull before reaching the constructor. Whatever that
            // returns, the constructor turns a null into an empty string, so the clone's id is
            // never null.
            var newId = (adcpDataId ?? AdcpDataId).EmptyToNull();
            var newLocation = location ?? Location;
            var newUseGpsForLocation = useGpsForLocation ?? UseGpsForLocation;
            var newUseStation = useStation ?? UseStation;

            var newTransducerDepth = transducerDepth ?? TransducerDepth;
            var newIceThickness = iceThickness ?? IceThickness;
            var newWaterSurfaceToBottomOfIce = waterSurfaceToBottomOfIce ?? WaterSurfaceToBottomOfIce;
            var newWaterSurfaceToBottomOfSlush = waterSurfaceToBottomOfSlush ?? WaterSurfaceToBottomOfSlush;
            var newUserWaterDepth = userWaterDepth ?? UserWaterDepth;
            var newScreeningDistance = screeningDistance ?? ScreeningDistance;
            var newGaugeHeight = gaugeHeight ?? GaugeHeight;
            var newAuxiliaryGaugeHeight = auxiliaryGaugeHeight ?? AuxiliaryGaugeHeight;

            var newEnableCompass = enableCompass ?? EnableCompass;
            var newVelocityCorrectionFactor = velocityCorrectionFactor ?? VelocityCorrectionFactor;
            var newStationAveragingInterval = stationAveragingInterval ?? StationAveragingInterval;
            var newGaugeHeightObservationTime = gaugeHeightObservationTime ?? GaugeHeightObservationTime;
            // The same ExtrapolationConfiguration reference is passed to the new station rather
            // than a copy of it.
            var newExtrapolationConfiguration = extrapolationConfiguration ?? ExtrapolationConfiguration;
            var newGpsLocation = gpsLocation ?? GpsLocation;
            var newVelocityCoefficientMethod = velocityCoefficientMethod ?? VelocityCoefficientMethod;
            var newChezysCoefficient = chezysCoefficient ?? ChezysCoefficient;
            var newVelocityMethod = velocityMethod ?? VelocityMethod;
            var newFlowAngleCorrection = flowAngleCorrection ?? FlowAngleCorrection;

            // Arguments are passed by position in the constructor's parameter order. To add a
            // property, update the constructor, Serialize, the property-bag constructor, Blank and
            // this call together.
            return new Station(
                newStationType,
                newNumber,
                newId,
                newLocation,
                newUseGpsForLocation,
                newUseStation,
                newTransducerDepth,
                newIceThickness,
                newWaterSurfaceToBottomOfIce,
                newWaterSurfaceToBottomOfSlush,
                newUserWaterDepth,
                newScreeningDistance,
                newGaugeHeight,
                newAuxiliaryGaugeHeight,
                newEnableCompass,
                newVelocityCorrectionFactor,
                newStationAveragingInterval,
                newGaugeHeightObservationTime,
                newExtrapolationConfiguration,
                newGpsLocation,
                newVelocityCoefficientMethod,
                newChezysCoefficient,
                newVelocityMethod,
                newFlowAngleCorrection
            );
        }

        #endregion
    }
}
