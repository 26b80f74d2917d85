// Stand-in for the PingDsp SDK's PingDsp.SoftSonar.ThreeDss.Common element types (only the
// members the converter calls).
namespace PingDsp.SoftSonar.ThreeDss.Common
{
    /// <summary>One side's samples of one kind for one ping.</summary>
    public class PointSet<T>
    {
        public T[] Points;

        public PointSet(T[] points)
        {
            Points = points;
        }
    }

    public struct SidescanPoint
    {
        public float Range;       // m
        public float Amplitude;
    }

    public struct Sidescan3DPoint
    {
        public float Range;       // m
        public float Angle;       // rad
        public float Amplitude;
    }

    public struct BathymetryPoint
    {
        public float Range;       // m
        public float Angle;       // rad
    }

    /// <summary>A sentence from an auxiliary serial input (NMEA, TSS, ...) with its arrival time.</summary>
    public class AsciiSentence
    {
        public Timestamp Timestamp;
        public string String;
    }
}
