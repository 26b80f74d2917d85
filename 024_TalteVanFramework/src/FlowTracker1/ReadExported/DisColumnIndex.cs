/*
 * Maps the column names in a DIS header line to their zero-based positions, so that data lines
 * split the same way can be read by name rather than by fixed position. Each property holds the
 * index returned by Array.IndexOf for one exact column name. A name absent from the header gives
 * -1, which equals NotFound, so callers must check an index against NotFound before using it on a
 * data line. The indexes are fixed once the constructor returns.
 */
using System;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    /// <summary>
    /// FlowTracker1 DIS file column names.
    /// </summary>
    public class DisColumnIndex
    {
        /// <summary>
        /// Index value if we couldn't find a column by its name.
        /// </summary>
        public const int NotFound = -1;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="lineElements">Column names of a DIS file.</param>
        public DisColumnIndex(string[] lineElements)
        {
            // Array.IndexOf compares whole strings, case-sensitively, and returns the first match.
            // For example, the header tokens St, Clock, Loc give Station 0, Clock 1 and Loc 2, and
            // every other name gives -1. If a name appears twice, only its first position is kept.
            Station = Array.IndexOf(lineElements, "St");
            Clock = Array.IndexOf(lineElements, "Clock");
            Loc = Array.IndexOf(lineElements, "Loc");
            // Matching is by the whole token, so looking up "Loc" never finds "Loc1". A header
            // that has only Loc1 and Loc2 leaves Loc at NotFound, and the same holds for Depth,
            // Vel and SNR against their numbered forms.
            Loc1 = Array.IndexOf(lineElements, "Loc1");
            Loc2 = Array.IndexOf(lineElements, "Loc2");
            Depth = Array.IndexOf(lineElements, "Depth");
            Depth1 = Array.IndexOf(lineElements, "Depth1");
            Depth2 = Array.IndexOf(lineElements, "Depth2");
            MeanD = Array.IndexOf(lineElements, "MeanD");
            IceD = Array.IndexOf(lineElements, "IceD");
            // The lookup key keeps its percent sign, as does "%Q" below. The header must therefore
            // split so that "%Dep" stays one token for this property to be found.
            FractionalDepth = Array.IndexOf(lineElements, "%Dep");
            MeasD = Array.IndexOf(lineElements, "MeasD");
            NPts = Array.IndexOf(lineElements, "Npts");
            Spike = Array.IndexOf(lineElements, "Spike");
            Vel = Array.IndexOf(lineElements, "Vel");
            VelX = Array.IndexOf(lineElements, "VelX");
            VelY = Array.IndexOf(lineElements, "VelY");
            VelZ = Array.IndexOf(lineElements, "VelZ");
            Snr = Array.IndexOf(lineElements, "SNR");
            Snr1 = Array.IndexOf(lineElements, "SNR1");
            Snr2 = Array.IndexOf(lineElements, "SNR2");
            Snr3 = Array.IndexOf(lineElements, "SNR3");
            Angle = Array.IndexOf(lineElements, "Angle");
            VErr = Array.IndexOf(lineElements, "Verr");
            VxErr = Array.IndexOf(lineElements, "VxErr");
            VyErr = Array.IndexOf(lineElements, "VyErr");
            VzErr = Array.IndexOf(lineElements, "VzErr");
            Bnd = Array.IndexOf(lineElements, "Bnd");
            Temp = Array.IndexOf(lineElements, "Temp");
            CorrFact = Array.IndexOf(lineElements, "CorrFact");
            MeanV = Array.IndexOf(lineElements, "MeanV");
            Area = Array.IndexOf(lineElements, "Area");
            Flow = Array.IndexOf(lineElements, "Flow");
            PercentQ = Array.IndexOf(lineElements, "%Q");
        }

        /// <summary>
        /// Each value is an index into the token array of a data line. It is only meaningful when
        /// that line has the same column order as the header this object was built from.
        /// </summary>
        public int Station { get; private set; }
        public int Clock { get; private set; }
        public int Loc { get; private set; }
        public int Loc1 { get; private set; }
        public int Loc2 { get; private set; }
        public int Depth { get; private set; }
        public int Depth1 { get; private set; }
        public int Depth2 { get; private set; }
        public int MeanD { get; private set; }
        public int IceD { get; private set; }
        public int FractionalDepth { get; private set; }
        public int MeasD { get; private set; }
        public int NPts { get; private set; }
        public int Spike { get; private set; }
        public int Vel { get; private set; }
        public int VelX { get; private set; }
        public int VelY { get; private set; }
        public int VelZ { get; private set; }
        public int Snr { get; private set; }
        public int Snr1 { get; private set; }
        public int Snr2 { get; private set; }
        public int Snr3 { get; private set; }
        public int VErr { get; private set; }
        public int VxErr { get; private set; }
        public int VyErr { get; private set; }
        public int VzErr { get; private set; }
        public int Angle { get; private set; }
        public int Bnd { get; private set; }
        public int Temp { get; private set; }
        public int CorrFact { get; private set; }
        public int MeanV { get; private set; }
        public int Area { get; private set; }
        public int Flow { get; private set; }
        public int PercentQ { get; private set; }
    }
}
