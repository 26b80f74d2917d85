using System.Linq;
using Talrarel.Globals.Persistence;

namespace Talrarel.UI.Views.BeamCheck
{
    /// <summary>
    /// The amplitude profile of one beam in one beam check sample, with what the chart needs to
    /// place its cells: the beam angle (radians), the range of the first cell and the cell spacing
    /// (m), and the counts to dB conversion.
    /// </summary>
    public sealed class BeamCheckBeamData
    {
        public BeamCheckBeamData(double[] cellAmplitudes, double beamAngle, double rangeOffset, double rangeScale, double countsToDbScale, double countsToDbOffset)
        {
            CellAmplitudes = cellAmplitudes;
            BeamAngle = beamAngle;
            RangeOffset = rangeOffset;
            RangeScale = rangeScale;
            CountsToDbScale = countsToDbScale;
            CountsToDbOffset = countsToDbOffset;
        }

        public BeamCheckBeamData(PropertyBag serializationInfo)
            : this(serializationInfo.GetDoubleArray("CellAmplitudes"),
                   serializationInfo.GetDouble("BeamAngle"),
                   serializationInfo.GetDouble("RangeOffset"),
                   serializationInfo.GetDouble("RangeScale"),
                   serializationInfo.GetDouble("CountsToDbScale"),
                   serializationInfo.GetDouble("CountsToDbOffset"))
        {
        }

        public double[] CellAmplitudes { get; private set; }
        public double BeamAngle { get; private set; }
        public double RangeOffset { get; private set; }
        public double RangeScale { get; private set; }
        public double CountsToDbScale { get; private set; }
        public double CountsToDbOffset { get; private set; }

        public PropertyBag Serialize()
        {
            var serializationInfo = new PropertyBag();
            serializationInfo.AddValue("CellAmplitudes", CellAmplitudes);
            serializationInfo.AddValue("BeamAngle", BeamAngle);
            serializationInfo.AddValue("RangeOffset", RangeOffset);
            serializationInfo.AddValue("RangeScale", RangeScale);
            serializationInfo.AddValue("CountsToDbScale", CountsToDbScale);
            serializationInfo.AddValue("CountsToDbOffset", CountsToDbOffset);
            return serializationInfo;
        }

        /// <summary>
        /// The cell by cell mean of the beam's profiles; the geometry is taken from the first.
        /// </summary>
        public static BeamCheckBeamData Average(BeamCheckBeamData[] beams)
        {
            var first = beams[0];
            int cellCount = beams.Min(b => b.CellAmplitudes.Length);
            var amplitudes = Enumerable.Range(0, cellCount).Select(cell => beams.Average(b => b.CellAmplitudes[cell])).ToArray();
            return new BeamCheckBeamData(amplitudes, first.BeamAngle, first.RangeOffset, first.RangeScale, first.CountsToDbScale, first.CountsToDbOffset);
        }
    }
}
