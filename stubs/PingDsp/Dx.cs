// Stand-in for the PingDsp SDK's 3DSS-DX reader (PingDsp.SoftSonar.ThreeDss.Dx), with only the
// members the converter calls. The real .3dss-dx layout is not known here; this reads the
// following layout (all little-endian), and tests write their input in it:
//
//   file    = record*                    read until the stream ends; a record cut short by the
//                                        end of the stream is not returned
//   record  = "3DXR"                     4 ASCII bytes
//             int64  time                100 ns ticks since 0001-01-01 UTC
//             float  sound velocity at the transducer face, m/s
//             float  port transducer angle, float starboard transducer angle   (degrees)
//             side   port sidescan, starboard sidescan       int32 n, n x (float range, float amplitude)
//             side   port 3D sidescan, starboard 3D sidescan int32 n, n x (float range, float angle, float amplitude)
//             side   port bathymetry, starboard bathymetry   int32 n, n x (float range, float angle)
//             int32  n, n x sentence     sentence = int64 time, int32 byte count, ASCII text
//   ranges are in metres, point angles in radians.
using System.IO;
using System.Text;
using PingDsp.SoftSonar.ThreeDss.Common;

namespace PingDsp.SoftSonar.ThreeDss.Dx
{
    public class SoundVelocity
    {
        public float Face;
    }

    public class ThreeDssDxParameters
    {
        public SoundVelocity SoundVelocity = new SoundVelocity();
    }

    public class ThreeDssDxSystem
    {
        public float PortTransducerAngle;       // degrees
        public float StarboardTransducerAngle;  // degrees
    }

    /// <summary>One ping.</summary>
    public class ThreeDssDxData
    {
        public Timestamp Timestamp;
        public ThreeDssDxParameters Parameters = new ThreeDssDxParameters();
        public ThreeDssDxSystem System = new ThreeDssDxSystem();
        public PointSet<SidescanPoint> PortSidescan, StarboardSidescan;
        public PointSet<Sidescan3DPoint> PortSidescan3D, StarboardSidescan3D;
        public PointSet<BathymetryPoint> PortBathymetry, StarboardBathymetry;
        public AsciiSentence[] AsciiSentences;
    }

    public class ThreeDssDxStreamReader
    {
        public const string RecordMark = "3DXR";
        private readonly BinaryReader _reader;

        public ThreeDssDxStreamReader(Stream stream)
        {
            _reader = new BinaryReader(stream, Encoding.ASCII);
        }

        /// <summary>The next ping, or null at the end of the stream.</summary>
        public ThreeDssDxData Read()
        {
            byte[] mark = _reader.ReadBytes(4);
            if (mark.Length < 4)
                return null;
            if (Encoding.ASCII.GetString(mark) != RecordMark)
                throw new InvalidDataException("Not a 3DSS-DX record at offset " + (_reader.BaseStream.Position - 4));
            try
            {
                ThreeDssDxData d = new ThreeDssDxData();
                d.Timestamp = new Timestamp(_reader.ReadInt64());
                d.Parameters.SoundVelocity.Face = _reader.ReadSingle();
                d.System.PortTransducerAngle = _reader.ReadSingle();
                d.System.StarboardTransducerAngle = _reader.ReadSingle();
                d.PortSidescan = ReadSidescan();
                d.StarboardSidescan = ReadSidescan();
                d.PortSidescan3D = ReadSidescan3D();
                d.StarboardSidescan3D = ReadSidescan3D();
                d.PortBathymetry = ReadBathymetry();
                d.StarboardBathymetry = ReadBathymetry();
                d.AsciiSentences = new AsciiSentence[_reader.ReadInt32()];
                for (int i = 0; i < d.AsciiSentences.Length; i++)
                {
                    Timestamp time = new Timestamp(_reader.ReadInt64());
                    int count = _reader.ReadInt32();
                    byte[] text = _reader.ReadBytes(count);
                    if (text.Length < count)
                        throw new EndOfStreamException();
                    d.AsciiSentences[i] = new AsciiSentence { Timestamp = time, String = Encoding.ASCII.GetString(text) };
                }
                return d;
            }
            catch (EndOfStreamException)
            {
                return null;
            }
        }

        private PointSet<SidescanPoint> ReadSidescan()
        {
            SidescanPoint[] p = new SidescanPoint[_reader.ReadInt32()];
            for (int i = 0; i < p.Length; i++)
            {
                p[i].Range = _reader.ReadSingle();
                p[i].Amplitude = _reader.ReadSingle();
            }
            return new PointSet<SidescanPoint>(p);
        }

        private PointSet<Sidescan3DPoint> ReadSidescan3D()
        {
            Sidescan3DPoint[] p = new Sidescan3DPoint[_reader.ReadInt32()];
            for (int i = 0; i < p.Length; i++)
            {
                p[i].Range = _reader.ReadSingle();
                p[i].Angle = _reader.ReadSingle();
                p[i].Amplitude = _reader.ReadSingle();
            }
            return new PointSet<Sidescan3DPoint>(p);
        }

        private PointSet<BathymetryPoint> ReadBathymetry()
        {
            BathymetryPoint[] p = new BathymetryPoint[_reader.ReadInt32()];
            for (int i = 0; i < p.Length; i++)
            {
                p[i].Range = _reader.ReadSingle();
                p[i].Angle = _reader.ReadSingle();
            }
            return new PointSet<BathymetryPoint>(p);
        }
    }
}
