/*
 * Maps the column names of a .sum table header to their token positions. This lets each data row
 * be read by name, whatever order or subset of columns the file has.
 */
namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    /// <summary>
    /// Built by SumReader from a header line and used for every data row that follows it.
    /// </summary>
    public class SumColumnIndex
    {
        /// <summary>
        /// Equals the -1 that Array.IndexOf returns for an absent name, so each property holds
        /// either a zero-based index or this value.
        /// </summary>
        public const int NotFound = -1;

        /// <summary>
        /// Matching is exact and case-sensitive against whole tokens. With header tokens "#", "St",
        /// "Method", MeasurementNumber is 0, Station is 1, Method is 2, and VelX stays -1. A name
        /// that appears twice maps to its first position.
        /// </summary>
        public SumColumnIndex(string[] lineElements)
        {
            this.MeasurementNumber = System.Array.IndexOf(lineElements, "#");
            this.Station = System.Array.IndexOf(lineElements, "St");
            this.Method = System.Array.IndexOf(lineElements, "Method");
            this.FractionalDepth = System.Array.IndexOf(lineElements, "%Dep");
            this.MeasD = System.Array.IndexOf(lineElements, "MeasD");
            this.NPts = System.Array.IndexOf(lineElements, "Npts");
            this.Spike = System.Array.IndexOf(lineElements, "Spike");
            this.CorrFact = System.Array.IndexOf(lineElements, "CorrFact");
            this.Loc = System.Array.IndexOf(lineElements, "Loc");
            // Whole-token matching keeps "Loc" from matching "Loc1" or "Loc2".
            this.Loc1 = System.Array.IndexOf(lineElements, "Loc1");
            this.Loc2 = System.Array.IndexOf(lineElements, "Loc2");
            this.Depth = System.Array.IndexOf(lineElements, "Depth");
            this.VelX = System.Array.IndexOf(lineElements, "VelX");
            this.VelY = System.Array.IndexOf(lineElements, "VelY");
            this.VelZ = System.Array.IndexOf(lineElements, "VelZ");
            this.VxErr = System.Array.IndexOf(lineElements, "VxErr");
            this.VyErr = System.Array.IndexOf(lineElements, "VyErr");
            this.VzErr = System.Array.IndexOf(lineElements, "VzErr");
            this.Snr1 = System.Array.IndexOf(lineElements, "SNR1");
            this.Snr2 = System.Array.IndexOf(lineElements, "SNR2");
            this.Snr3 = System.Array.IndexOf(lineElements, "SNR3");
            this.Asd1 = System.Array.IndexOf(lineElements, "ASD1");
            this.Asd2 = System.Array.IndexOf(lineElements, "ASD2");
            this.Asd3 = System.Array.IndexOf(lineElements, "ASD3");
            this.Temp = System.Array.IndexOf(lineElements, "Temp");
            this.Batt = System.Array.IndexOf(lineElements, "Batt");
        }

        /// <summary>
        /// Setters are private, so the positions are fixed once the header is read;
        /// SumPointMeasurement uses them to index into each row's tokens.
        /// </summary>
        public int MeasurementNumber { get; private set; }
        public int Station { get; private set; }
        public int Method { get; private set; }
        public int FractionalDepth { get; private set; }
        public int MeasD { get; private set; }
        public int NPts { get; private set; }
        public int Spike { get; private set; }
        public int CorrFact { get; private set; }
        public int Loc { get; private set; }
        public int Loc1 { get; private set; }
        public int Loc2 { get; private set; }
        public int Depth { get; private set; }
        public int VelX { get; private set; }
        public int VelY { get; private set; }
        public int VelZ { get; private set; }
        public int VxErr { get; private set; }
        public int VyErr { get; private set; }
        public int VzErr { get; private set; }
        public int Snr1 { get; private set; }
        public int Snr2 { get; private set; }
        public int Snr3 { get; private set; }
        public int Asd1 { get; private set; }
        public int Asd2 { get; private set; }
        public int Asd3 { get; private set; }
        public int Temp { get; private set; }
        public int Batt { get; private set; }
    }
}
