/*
 * Defines the nine CTD measurements as singleton subclasses. Each hands an id, a localized name
 * delegate, a display unit and a calculation delegate to CtdMeasurementBase, which exposes them
 * through ICtdMeasurement. Time, pressure, depth, temperature and conductivity read a sample field
 * directly. Specific conductance, salinity, sound speed and density compute from the sample's
 * conductivity, temperature and, except specific conductance, pressure; the last three share the
 * Salinity helper. All gives the full list and FromId looks a measurement up by id, and CtdUnit
 * supplies the conductivity and density units.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Framework.Units;
using Talrarel.Globals.Localization;
using Talrarel.Globals.Math;

namespace Talrarel.Ctd.CtdMeasurements
{
    /// <summary>
    /// Shared part of the CTD measurements: name, display unit and the calculation.
    /// </summary>
    public abstract class CtdMeasurementBase : ICtdMeasurement
    {
        /// <summary>
        /// Kept as a delegate and called on each read of Name, so the name follows whatever Lang
        /// returns at that moment.
        /// </summary>
        private readonly Func<string> _name;
        private readonly Func<CtdSample, CastProperties, double> _calculate;

        protected CtdMeasurementBase(string id, Func<string> name, IUnitOfMeasurement displayUnit, Func<CtdSample, CastProperties, double> calculate)
        {
            Id = id;
            _name = name;
            DisplayUnit = displayUnit;
            _calculate = calculate;
        }

        public string Id { get; private set; }
        public string Name { get { return _name(); } }
        public IUnitOfMeasurement DisplayUnit { get; private set; }

        /// <summary>
        /// Runs the delegate the subclass supplied. For example, the time measurement returns
        /// sample.Time unchanged.
        /// </summary>
        public double CalculateFromSample(CtdSample sample, CastProperties castProperties)
        {
            return _calculate(sample, castProperties);
        }

        public override string ToString()
        {
            // Returns the current localized name, so formatting a measurement as text shows that
            // name.
            return Name;
        }

        /// <summary>Every measurement, in the order the settings and the export list them.</summary>
        public static IEnumerable<ICtdMeasurement> All
        {
            get
            {
                // A new array is built on each read, so changing one returned array does not
                // affect later reads.
                return new ICtdMeasurement[]
                    {
                        CtdTimeMeasurement.Instance, CtdPressureMeasurement.Instance, CtdDepthMeasurement.Instance,
                        CtdTemperatureMeasurement.Instance, CtdConductivityMeasurement.Instance,
                        CtdSpecificConductanceMeasurement.Instance, CtdSalinityMeasurement.Instance,
                        CtdSoundSpeedMeasurement.Instance, CtdDensityMeasurement.Instance
                    };
            }
        }

        public static ICtdMeasurement FromId(string id)
        {
            // A linear, case-sensitive search. FromId("Salinity") gives the salinity instance,
            // while FromId("salinity") or any unknown id gives null.
            return All.FirstOrDefault(m => m.Id == id);
        }

        internal static double Salinity(CtdSample s)
        {
            // Shared by salinity, sound speed and density, so all three derive salinity the same
            // way from the sample's conductivity, temperature and pressure. It is recomputed on
            // every call.
            return ConductivityToSalinity.GetSal78(s.Conductivity, s.Temperature, s.Pressure);
        }
    }

    public sealed class CtdTimeMeasurement : CtdMeasurementBase
    {
        public static readonly CtdTimeMeasurement Instance = new CtdTimeMeasurement();
        /// <summary>
        /// Each subclass has a private constructor and one static Instance, so that Instance is the
        /// only object of its kind.
        /// </summary>
        private CtdTimeMeasurement() : base("Time", () => Lang.Common_Measurement_Time, TimeMeasurementType.Instance.BaseUnit, (s, c) => s.Time) { }
    }

    public sealed class CtdPressureMeasurement : CtdMeasurementBase
    {
        public static readonly CtdPressureMeasurement Instance = new CtdPressureMeasurement();
        private CtdPressureMeasurement() : base("Pressure", () => Lang.Common_Measurement_Pressure, PressureMeasurementType.Instance.BaseUnit, (s, c) => s.Pressure) { }
    }

    public sealed class CtdDepthMeasurement : CtdMeasurementBase
    {
        public static readonly CtdDepthMeasurement Instance = new CtdDepthMeasurement();
        /// <summary>
        /// Depth is taken from the sample rather than derived here, so NaN in the sample comes out
        /// as NaN.
        /// </summary>
        private CtdDepthMeasurement() : base("Depth", () => Lang.Common_Measurement_Depth, LengthMeasurementType.Instance.BaseUnit, (s, c) => s.Depth) { }
    }

    public sealed class CtdTemperatureMeasurement : CtdMeasurementBase
    {
        public static readonly CtdTemperatureMeasurement Instance = new CtdTemperatureMeasurement();
        private CtdTemperatureMeasurement() : base("Temperature", () => Lang.Common_Measurement_Temperature, TemperatureMeasurementType.Instance.BaseUnit, (s, c) => s.Temperature) { }
    }

    public sealed class CtdConductivityMeasurement : CtdMeasurementBase
    {
        public static readonly CtdConductivityMeasurement Instance = new CtdConductivityMeasurement();
        private CtdConductivityMeasurement() : base("Conductivity", () => Lang.Common_Measurement_Conductivity, CtdUnit.MicroSiemensPerCentimeter, (s, c) => s.Conductivity) { }
    }

    public sealed class CtdSpecificConductanceMeasurement : CtdMeasurementBase
    {
        public static readonly CtdSpecificConductanceMeasurement Instance = new CtdSpecificConductanceMeasurement();
        private CtdSpecificConductanceMeasurement()
            : base("SpecificConductance", () => Lang.Common_Measurement_SpecificConductance, CtdUnit.MicroSiemensPerCentimeter,
                   (s, c) => SpecificConductance.GetSpecificConductance(s.Conductivity, s.Temperature)) { }
    }

    public sealed class CtdSalinityMeasurement : CtdMeasurementBase
    {
        public static readonly CtdSalinityMeasurement Instance = new CtdSalinityMeasurement();
        private CtdSalinityMeasurement() : base("Salinity", () => Lang.Common_Measurement_Salinity, SalinityMeasurementType.Instance.BaseUnit, (s, c) => Salinity(s)) { }
    }

    public sealed class CtdSoundSpeedMeasurement : CtdMeasurementBase
    {
        public static readonly CtdSoundSpeedMeasurement Instance = new CtdSoundSpeedMeasurement();
        private CtdSoundSpeedMeasurement()
            : base("SoundSpeed", () => Lang.Common_Measurement_SoundSpeed, SoundSpeedMeasurementType.Instance.BaseUnit,
                   (s, c) => SpeedOfSound.GetSvelInMetersPerSecond(Salinity(s), s.Temperature, s.Pressure)) { }
    }

    public sealed class CtdDensityMeasurement : CtdMeasurementBase
    {
        public static readonly CtdDensityMeasurement Instance = new CtdDensityMeasurement();
        private CtdDensityMeasurement()
            : base("Density", () => Lang.Common_Measurement_Density, CtdUnit.KilogramsPerCubicMeter,
                   (s, c) => SpecificVolumeAnomaly.CalculateWaterDensity(Salinity(s), s.Temperature, s.Pressure)) { }
    }

    /// <summary>
    /// Units the framework's measurement types do not hold (conductivity and density); each is
    /// its own base unit.
    /// </summary>
    public sealed class CtdUnit : IUnitOfMeasurement
    {
        /// <summary>
        /// The arguments are name, abbreviation, display decimal places and minimum graph span.
        /// Conductivity has 0 decimals and a span of 10; density has 3 decimals and a span of 0.1.
        /// </summary>
        public static readonly CtdUnit MicroSiemensPerCentimeter = new CtdUnit("Microsiemens per centimeter", "µS/cm", 0, 10);
        public static readonly CtdUnit KilogramsPerCubicMeter = new CtdUnit("Kilograms per cubic meter", "kg/m³", 3, 0.1);

        private CtdUnit(string name, string abbreviation, int displayDecimalPlaces, double displayMinimumGraphSpan)
        {
            Name = name;
            Abbreviation = abbreviation;
            DisplayDecimalPlaces = displayDecimalPlaces;
            DisplayMinimumGraphSpan = displayMinimumGraphSpan;
        }

        public string Name { get; private set; }
        public string Abbreviation { get; private set; }
        /// <summary>
        /// The abbreviation doubles as the conversion string, for example "µS/cm".
        /// </summary>
        public string ConversionString { get { return Abbreviation; } }
        /// <summary>
        /// These units belong to no framework measurement type, so both of these properties return
        /// null.
        /// </summary>
        public IMeasurementType MeasurementType { get { return null; } }
        public int? IqUnitId { get { return null; } }
        public int DisplayDecimalPlaces { get; private set; }
        public double DisplayMinimumGraphSpan { get; private set; }
        /// <summary>
        /// Conversions are identities: 1025.3 kg/m³ stays 1025.3 in both directions, and null stays
        /// null.
        /// </summary>
        public double ConvertFromBaseUnit(double value) { return value; }
        public double ConvertToBaseUnit(double value) { return value; }
        public double? ConvertFromBaseUnit(double? value) { return value; }
        public double? ConvertToBaseUnit(double? value) { return value; }

        public override string ToString()
        {
            return Abbreviation;
        }
    }
}
