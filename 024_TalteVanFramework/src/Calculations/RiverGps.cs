/*
 * Stores fields from NMEA GGA and VTG sentences plus start and end satellite times and positions;
 * it does no parsing or checking itself.
 */
using System;

namespace TalteVan.Framework.Calculations
{
    public class RiverGps
    {
        /// <summary>
        /// A byte flag, not a bool; VtgValid works the same way.
        /// </summary>
        public byte GgaValid { get; set; }
        public uint GgaSystemTimeStamp { get; set; }
        public int GgaUtcTimeOfDay { get; set; }
        public double GgaLatitude { get; set; }
        /// <summary>
        /// Hemisphere indicator stored as an int, separate from GgaLatitude; GgaEw does the same
        /// for longitude.
        /// </summary>
        public int GgaNs { get; set; }
        public double GgaLongtitude { get; set; }
        public int GgaEw { get; set; }
        public int GgaFixQuality { get; set; }
        public int GgaSateliteCount { get; set; }
        public double GgaHorizDilution { get; set; }
        public double GgaAltitude { get; set; }
        public int GgaAltUnit { get; set; }
        public double GgaHeightOfGeoid { get; set; }
        public int GgaHeightUnit { get; set; }
        public double GgaDiffAge { get; set; }
        public int GgaDiffStationId { get; set; }

        // VTG message
        public byte VtgValid { get; set; }
        public uint VtgSystemTimeStamp { get; set; }
        /// <summary>
        /// Each A and B track or speed value has its own reference or unit field; read that field
        /// rather than assume which measure a slot holds.
        /// </summary>
        public double VtgTrackMadeGoodA { get; set; }
        public int VtgTmgRefA { get; set; }
        public double VtgTrackMadeGoodB { get; set; }
        public int VtgTmgRefB { get; set; }
        public double VtgSpeedOverGroundA { get; set; }
        public int VtgSogUnitsA { get; set; }
        public double VtgSpeedOverGroundB { get; set; }
        public int VtgSogUnitsB { get; set; }
        public int VtgActiveModeInd { get; set; }

        public TimeSpan StartSatelliteTime { get; set; }
        public TimeSpan EndSatelliteTime { get; set; }
        public double StartLatitude { get; set; }
        public double StartLongitude { get; set; }
        public double EndLatitude { get; set; }
        public double EndLongitude { get; set; }
    }
}
