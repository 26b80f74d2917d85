using System;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    /// <summary>
    /// Holds the column index, from within the train of values in a single point's measurement, of all sensors from
    /// <see cref="DatSample"/> atrributes.
    /// </summary>
    public class DatColumnIndex
    {
        /// <summary>
        /// Index value to signify that <see cref="DatSample"/> attribute was not found in the .DAT file.
        /// </summary>
        public const int NotFound = -1;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="lineElements">Title column values from .DAT file.</param>
        public DatColumnIndex(string[] lineElements)
        {
            // Each index is the zero-based position of a header token, or NotFound (-1) when that
            // title is absent.
            MeasurementNumber = Array.IndexOf(lineElements, "#");
            Year = Array.IndexOf(lineElements, "Year");
            Month = Array.IndexOf(lineElements, "Month");
            Day = Array.IndexOf(lineElements, "Day");
            Hour = Array.IndexOf(lineElements, "Hour");
            Minute = Array.IndexOf(lineElements, "Minute");
            Second = Array.IndexOf(lineElements, "Second");
            VelX = Array.IndexOf(lineElements, "VelX");
            VelY = Array.IndexOf(lineElements, "VelY");
            VelZ = Array.IndexOf(lineElements, "VelZ");
            Snr1 = Array.IndexOf(lineElements, "SNR1");
            Snr2 = Array.IndexOf(lineElements, "SNR2");
            Snr3 = Array.IndexOf(lineElements, "SNR3");
        }

        /// <summary>
        /// Index positions assume data lines split into the same number of tokens as the header
        /// line.
        /// </summary>
        public int MeasurementNumber { get; private set; } // This attribute is just an alias for the ensemble number.
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int Day { get; private set; }
        public int Hour { get; private set; }
        public int Minute { get; private set; }
        public int Second { get; private set; }
        public int VelX { get; private set; }
        public int VelY { get; private set; }
        public int VelZ { get; private set; }
        public int Snr1 { get; private set; }
        public int Snr2 { get; private set; }
        public int Snr3 { get; private set; }
    }
}
