/*
 * Holds one immutable set of vertical-beam values: ping and good-ping counts, range, contrast and
 * strength, blanking distance, pulse length and cell size, and a collection of per-cell SNR
 * values. It is built from values or from a PropertyBag. Serialize writes every field back under
 * the key and measurement type that the PropertyBag constructor reads, so the two must be changed
 * together.
 */
using TalteVan.Framework.Tools;
using TalteVan.Framework.Tools.SerializationAttributes;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;
using TalteVan.Units;
using System.Collections.ObjectModel;

namespace TalteVan.Framework.Calculations.AdpProfileResolution.Adp
{
    [Immutable]
    public class VerticalBeam : IPropertyBagSerializable
    {
        /// <summary>
        /// No validation is done: GoodPings is not checked against Pings, and CellSnr is stored as
        /// given.
        /// </summary>
        public VerticalBeam(int pings, int goodPings, double range, double contrast, double strength, double blankingDistance, double pulseLength, double cellSize, ReadOnlyCollection<double> cellSnr)
        {
            Pings = pings;
            GoodPings = goodPings;
            Range = range;
            Contrast = contrast;
            Strength = strength;
            BlankingDistance = blankingDistance;
            PulseLength = pulseLength;
            CellSize = cellSize;
            CellSnr = cellSnr;
        }

        /// <summary>
        /// Range, contrast, strength, blanking distance, pulse length and cell size are six doubles
        /// in a row, so their order must match the main constructor; a swap would still compile.
        /// The SNR array is wrapped so it cannot be changed through the property.
        /// </summary>
        public VerticalBeam(PropertyBag propertyBag)
            : this(propertyBag.GetInt("Pings"), propertyBag.GetInt("GoodPings"),
                propertyBag.GetValueWithUnits("Range", MeasurementTypeImplementations.MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("Contrast", MeasurementTypeImplementations.MeasurementTypes.Snr),
                propertyBag.GetValueWithUnits("Strength", MeasurementTypeImplementations.MeasurementTypes.Snr),
                propertyBag.GetValueWithUnits("BlankingDistance", MeasurementTypeImplementations.MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("PulseLength", MeasurementTypeImplementations.MeasurementTypes.Length),
                propertyBag.GetValueWithUnits("CellSize", MeasurementTypeImplementations.MeasurementTypes.Length),
                new ReadOnlyCollection<double>(propertyBag.GetValueWithUnitsArray("CellSnr", MeasurementTypeImplementations.MeasurementTypes.Snr)))
        { }

        public int Pings { get; }
        /// <summary>
        /// Here GoodPings is a single count, whereas BottomTrack keeps a collection of them.
        /// </summary>
        public int GoodPings { get; }
        [PropertyBagSerialization("m")]
        public double Range { get; }
        [PropertyBagSerialization("dB")]
        public double Contrast { get; }
        [PropertyBagSerialization("dB")]
        public double Strength { get; }
        [PropertyBagSerialization("m")]
        public double BlankingDistance { get; }
        [PropertyBagSerialization("m")]
        public double PulseLength { get; }
        [PropertyBagSerialization("m")]
        public double CellSize { get; }
        [PropertyBagSerialization("dB")]
        public ReadOnlyCollection<double> CellSnr { get; }

        /// <summary>
        /// Scalars use SetValueWithUnits, and CellSnr passes the read-only collection itself to
        /// SetValueWithUnitsArray rather than a ToArray copy as BottomTrack does for GoodPings.
        /// </summary>
        public PropertyBag Serialize()
        {
            var pb = new PropertyBag();

            pb.SetInt("Pings", Pings);
            pb.SetInt("GoodPings", GoodPings);
            pb.SetValueWithUnits("Range", MeasurementTypeImplementations.MeasurementTypes.Length, Range);
            pb.SetValueWithUnits("Contrast", MeasurementTypeImplementations.MeasurementTypes.Snr, Contrast);
            pb.SetValueWithUnits("Strength", MeasurementTypeImplementations.MeasurementTypes.Snr, Strength);
            pb.SetValueWithUnits("BlankingDistance", MeasurementTypeImplementations.MeasurementTypes.Length, BlankingDistance);
            pb.SetValueWithUnits("PulseLength", MeasurementTypeImplementations.MeasurementTypes.Length, PulseLength);
            pb.SetValueWithUnits("CellSize", MeasurementTypeImplementations.MeasurementTypes.Length, CellSize);
            pb.SetValueWithUnitsArray("CellSnr", MeasurementTypeImplementations.MeasurementTypes.Snr, CellSnr);

            return pb;
        }

        public static VerticalBeam Deserialize(PropertyBag propertyBag)
        {
            return new VerticalBeam(propertyBag);
        }
    }
}
