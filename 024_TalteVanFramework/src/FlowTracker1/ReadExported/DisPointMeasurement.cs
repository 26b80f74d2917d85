/*
 * Turns one data row of an exported discharge file into a station record. The caller supplies the
 * row split into tokens, the file's unit system and a DisColumnIndex giving each column's
 * position, where -1 means the file has no such column. The constructor first marks every value as
 * missing (NaN, or -1 for integers), and ParseLine then fills only the columns the index locates,
 * so a property still holding its marker was absent from the file. Lengths, speeds, SNR,
 * temperature, area and flow are read together with the unit system and a physical type; the
 * integer columns and the unitless ratios are read plain.
 */
using System;
using System.IO;
using System.Globalization;
using TalteVan.Localization;
using TalteVan.Framework.Handheld;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    public class DisPointMeasurement
    {
        #region Constructor

        /// <summary>
        /// The markers must be set before ParseLine runs, because ParseLine assigns only properties
        /// whose column exists. Any exception thrown while parsing propagates out of the
        /// constructor, so no partly filled object is returned.
        /// </summary>
        public DisPointMeasurement(String[] tokens, UnitType unitSystem, DisColumnIndex disColumnIndex)
        {
            Station = -1;
            // TimeSpan has no NaN, so a missing clock column reads as zero and can't be told apart
            // from midnight.
            Clock = TimeSpan.FromSeconds(0.0);
            Loc = Double.NaN;
            Loc1 = Double.NaN;
            Loc2 = Double.NaN;
            Depth = Double.NaN;
            Depth1 = Double.NaN;
            Depth2 = Double.NaN;
            MeanD = Double.NaN;
            IceD = Double.NaN;
            FractionalDepth = Double.NaN;
            MeasD = Double.NaN;
            NPts = -1;
            Spike = -1;
            Vel = Double.NaN;
            VelX = Double.NaN;
            VelY = Double.NaN;
            VelZ = Double.NaN;
            Snr = Double.NaN;
            Snr1 = Double.NaN;
            Snr2 = Double.NaN;
            Snr3 = Double.NaN;
            Angle = Double.NaN;
            VErr = Double.NaN;
            VxErr = Double.NaN;
            VyErr = Double.NaN;
            VzErr = Double.NaN;
            Bnd = -1;
            Temp = Double.NaN;
            CorrFact = Double.NaN;
            MeanV = Double.NaN;
            Area = Double.NaN;
            Flow = Double.NaN;
            PercentQ = Double.NaN;

            ParseLine(tokens, unitSystem, disColumnIndex);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Stays at -1 when the file has no station column.
        /// </summary>
        public Int32 Station { get; private set; }
        public TimeSpan Clock { get; private set; }
        public Double Loc { get; private set; }
        public Double Loc1 { get; private set; }
        public Double Loc2 { get; private set; }
        public Double Depth { get; private set; }
        public Double Depth1 { get; private set; }
        public Double Depth2 { get; private set; }
        public Double MeanD { get; private set; }
        public Double IceD { get; private set; }
        public Double FractionalDepth { get; private set; }
        public Double MeasD { get; private set; }
        public Int32 NPts { get; private set; }
        public Int32 Spike { get; private set; }
        public Double Vel { get; private set; }
        public Double VelX { get; private set; }
        public Double VelY { get; private set; }
        public Double VelZ { get; private set; }
        public Double Snr { get; private set; }
        public Double Snr1 { get; private set; }
        public Double Snr2 { get; private set; }
        public Double Snr3 { get; private set; }
        public Double Angle { get; private set; }
        public Double VErr { get; private set; }
        public Double VxErr { get; private set; }
        public Double VyErr { get; private set; }
        public Double VzErr { get; private set; }
        public Int32 Bnd { get; private set; }
        public Double Temp { get; private set; }
        public Double CorrFact { get; private set; }
        public Double MeanV { get; private set; }
        public Double Area { get; private set; }
        public Double Flow { get; private set; }
        public Double PercentQ { get; private set; }

        #endregion

        #region Helper Methods

        /// <summary>
        /// Each step reads the token at the position stored in the column index. An index past the
        /// end of the row throws IndexOutOfRangeException, and because this runs inside the
        /// constructor, no object is returned.
        /// </summary>
        private void ParseLine(String[] tokens, UnitType unitSystem, DisColumnIndex disColumnIndex)
        {
            // Label did not parse correctly
            if (tokens.Length < 5)
            {
                // The five-token minimum is fixed and doesn't depend on which columns the index
                // locates, so a row with more than five tokens can still be too short for a high
                // column position.
                throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormatDisFile);
            }

            if (disColumnIndex.Station != -1)
            {
                Station = Util.ExpectInteger(tokens[disColumnIndex.Station]);
            }

            if (disColumnIndex.Clock != -1)
            {
                // Only hours and minutes are accepted, e.g. "14:05" gives a TimeOfDay of 14:05:00.
                // ParseExact supplies a date that TimeOfDay drops, and a clock written with
                // seconds fails with FormatException.
                Clock = DateTime.ParseExact(tokens[disColumnIndex.Clock], "HH:mm", CultureInfo.InvariantCulture).TimeOfDay;
            }

            if (disColumnIndex.Loc != -1)
            {
                // Length columns pass the file's unit system together with PhysicalType.Length,
                // unlike the plain ratio columns further down.
                Loc = Util.ExpectDouble(tokens[disColumnIndex.Loc], unitSystem, Util.PhysicalType.Length);
            }

            if (disColumnIndex.Loc1 != -1)
            {
                Loc1 = Util.ExpectDouble(tokens[disColumnIndex.Loc1], unitSystem, Util.PhysicalType.Length);
            }

            if (disColumnIndex.Loc2 != -1)
            {
                Loc2 = Util.ExpectDouble(tokens[disColumnIndex.Loc2], unitSystem, Util.PhysicalType.Length);
            }

            if (disColumnIndex.Depth != -1)
            {
                Depth = Util.ExpectDouble(tokens[disColumnIndex.Depth], unitSystem, Util.PhysicalType.Length);
            }

            if (disColumnIndex.Depth1 != -1)
            {
                Depth1 = Util.ExpectDouble(tokens[disColumnIndex.Depth1], unitSystem, Util.PhysicalType.Length);
            }

            if (disColumnIndex.Depth2 != -1)
            {
                Depth2 = Util.ExpectDouble(tokens[disColumnIndex.Depth2], unitSystem, Util.PhysicalType.Length);
            }

            // Mean Depth
            if (disColumnIndex.MeanD != -1)
            {
                MeanD = Util.ExpectDouble(tokens[disColumnIndex.MeanD], unitSystem, Util.PhysicalType.Length);
            }

            // Ice Depth
            if (disColumnIndex.IceD != -1)
            {
                //File is exported with a header of Ice-Depth and Meas-Depth but reports it as IceD and MeasD  
                IceD = Util.ExpectDouble(tokens[disColumnIndex.IceD], unitSystem, Util.PhysicalType.Length);
            }

            // Fractional Depth
            if (disColumnIndex.FractionalDepth != -1)
            {
                // Read without a unit system or physical type, like Angle, CorrFact and PercentQ.
                FractionalDepth = Util.ExpectDouble(tokens[disColumnIndex.FractionalDepth]);
            }

            // Meas Depth
            if (disColumnIndex.MeasD != -1)
            {
                MeasD = Util.ExpectDouble(tokens[disColumnIndex.MeasD], unitSystem, Util.PhysicalType.Length);
            }

            if (disColumnIndex.NPts != -1)
            {
                // NPts, Spike and Bnd are read as integers, which is why their missing-value
                // marker is -1 rather than NaN.
                NPts = Util.ExpectInteger(tokens[disColumnIndex.NPts]);
            }

            if (disColumnIndex.Spike != -1)
            {
                Spike = Util.ExpectInteger(tokens[disColumnIndex.Spike]);
            }

            if (disColumnIndex.Vel != -1)
            {
                Vel = Util.ExpectDouble(tokens[disColumnIndex.Vel], unitSystem, Util.PhysicalType.Speed);
            }

            if (disColumnIndex.VelX != -1)
            {
                VelX = Util.ExpectDouble(tokens[disColumnIndex.VelX], unitSystem, Util.PhysicalType.Speed);
            }

            if (disColumnIndex.VelY != -1)
            {
                VelY = Util.ExpectDouble(tokens[disColumnIndex.VelY], unitSystem, Util.PhysicalType.Speed);
            }

            if (disColumnIndex.VelZ != -1)
            {
                VelZ = Util.ExpectDouble(tokens[disColumnIndex.VelZ], unitSystem, Util.PhysicalType.Speed);
            }

            if (disColumnIndex.Snr != -1)
            {
                Snr = Util.ExpectDouble(tokens[disColumnIndex.Snr], unitSystem, Util.PhysicalType.Snr);
            }

            if (disColumnIndex.Snr1 != -1)
            {
                Snr1 = Util.ExpectDouble(tokens[disColumnIndex.Snr1], unitSystem, Util.PhysicalType.Snr);
            }

            if (disColumnIndex.Snr2 != -1)
            {
                Snr2 = Util.ExpectDouble(tokens[disColumnIndex.Snr2], unitSystem, Util.PhysicalType.Snr);
            }

            if (disColumnIndex.Snr3 != -1)
            {
                Snr3 = Util.ExpectDouble(tokens[disColumnIndex.Snr3], unitSystem, Util.PhysicalType.Snr);
            }

            if (disColumnIndex.Angle != -1)
            {
                Angle = Util.ExpectDouble(tokens[disColumnIndex.Angle]);
            }

            if (disColumnIndex.VErr != -1)
            {
                VErr = Util.ExpectDouble(tokens[disColumnIndex.VErr], unitSystem, Util.PhysicalType.Speed);
            }

            if (disColumnIndex.VxErr != -1)
            {
                VxErr = Util.ExpectDouble(tokens[disColumnIndex.VxErr], unitSystem, Util.PhysicalType.Speed);
            }

            if (disColumnIndex.VyErr != -1)
            {
                VyErr = Util.ExpectDouble(tokens[disColumnIndex.VyErr], unitSystem, Util.PhysicalType.Speed);
            }

            if (disColumnIndex.VzErr != -1)
            {
                VzErr = Util.ExpectDouble(tokens[disColumnIndex.VzErr], unitSystem, Util.PhysicalType.Speed);
            }

            if (disColumnIndex.Bnd != -1)
            {
                Bnd = Util.ExpectInteger(tokens[disColumnIndex.Bnd]);
            }

            if (disColumnIndex.Temp != -1)
            {
                Temp = Util.ExpectDouble(tokens[disColumnIndex.Temp], unitSystem, Util.PhysicalType.Temperature);
            }

            if (disColumnIndex.CorrFact != -1)
            {
                CorrFact = Util.ExpectDouble(tokens[disColumnIndex.CorrFact]);
            }

            if (disColumnIndex.MeanV != -1)
            {
                MeanV = Util.ExpectDouble(tokens[disColumnIndex.MeanV], unitSystem, Util.PhysicalType.Speed);
            }

            if (disColumnIndex.Area != -1)
            {
                // Area and Flow each pass their own physical type, distinct from Length and Speed,
                // so each quantity is read under its own kind.
                Area = Util.ExpectDouble(tokens[disColumnIndex.Area], unitSystem, Util.PhysicalType.Area);
            }

            if (disColumnIndex.Flow != -1)
            {
                Flow = Util.ExpectDouble(tokens[disColumnIndex.Flow], unitSystem, Util.PhysicalType.Flow);
            }

            if (disColumnIndex.PercentQ != -1)
            {
                //Check for -1 explicitly, as this will generate a divide by zero error down the road when the % is calculated.
                if (tokens[disColumnIndex.PercentQ] == "-1.$")
                {
                    // Stored as NaN, the same value used when the column is missing, so callers
                    // see both cases alike.
                    PercentQ = Double.NaN;
                }
                else
                {
                    // Only the exact token "-1.$" is intercepted; any other spelling of minus one,
                    // such as "-1.0", goes through ExpectDouble like an ordinary percentage.
                    PercentQ = Util.ExpectDouble(tokens[disColumnIndex.PercentQ]);
                }
            }
        }

        #endregion
    }
}
