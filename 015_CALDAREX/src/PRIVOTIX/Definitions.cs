using System;
using System.Runtime.InteropServices;

namespace CALDAREX.PRIVOTIX
{
    /// <summary>
    /// Pack = 1 keeps the fields back to back with no padding, so the byte layout matches the
    /// exchanged record exactly.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct GPSSample
    {
        public int GPSTime;
        public double latitude;
        public double longitude;
        public double altitude;
        public double geoidH;
        public int satCnt;
        public int quality;
        public double hdop;
    }

    /// <summary>
    /// Packed with no padding; inserting, reordering or resizing a field shifts every later offset
    /// and breaks exchange with existing readers.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public unsafe struct M9Sample
    {
        public byte version;
        public short sample_no;
        public byte profile_type;
        public byte beam_set;
        public byte no_cells;
        public ushort cell_len;
        public short blanking_len;
        public long time;
        public ushort trans_len;
        public ushort transDepth;
        public ushort sos;
        public ushort heading;
        public short pitch;
        public short roll;
        public short tempurature;
        public short batteryV;
        public short pcmV;
        public short baseV;
        public float vbRange;     //Vertical beam range
        public float vbIntensity; //Vertical beam intensity
        public double latitude;  //Latitude in Microsoft decimal format.   
        public double longitude; //Longitude in Microsoft decimal format.  
        public short gpsCnt;      //Count at time of sample
        public byte bt_beam_set;  //Beam set for BT data when specified (value 0xFF for not BT data)
        public byte coords;       //COORDINATES 
        /// <summary>
        /// Reserved fields hold layout space; keep them and their sizes even while unused.
        /// </summary>
        private short res3;        //For future use set to 0
        private short re4;        //For future use set to 0

        public float beam1Range;
        public int beam1Vel;
        public float beam1Intens;
        public float beam1BtNoise;
        public float beam2Range;
        public int beam2Vel;
        public float beam2Intens;
        public float beam2BtNoise;
        public float beam3Range;
        public int beam3Vel;
        public float beam3Intens;
        public float beam3BtNoise;
        public float beam4Range;
        public int beam4Vel;
        public float beam4Intens;        
        public float beam4BtNoise;
        public float beam1AdpNoise;
        public float beam2AdpNoise;
        public float beam3AdpNoise;
        public float beam4AdpNoise;

        /// <summary>
        /// These counts bound the arrays behind the pointers that follow; reading past them leaves
        /// the allocated data.
        /// </summary>
        public int maxCells;
        public int maxGPS;

        /// <summary>
        /// Pointer size depends on the process, so the packed size differs between 32-bit and
        /// 64-bit builds.
        /// </summary>
        public UInt64* vels; //Variable length of cells so velocities and cells can be in a row
        public UInt64* amps; //Variable length of cells so velocities and cells can be in a row
        public GPSSample* gps;
    }
}
