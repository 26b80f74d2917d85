/*
 * Parses one data row of a .sum table into typed fields. The constructor first sets every field to
 * a default: NotFound for integers and NaN for doubles. ParseLine then overwrites only the columns
 * that SumColumnIndex located, so a column missing from the header keeps its default. Lengths,
 * speeds, SNR, ASD and temperature go through Util.ExpectDouble with the file's unit system and
 * end up in base units. Identifiers, counts, fractional depth, correction factor and battery are
 * read as plain numbers. Any token that does not parse raises IOException.
 */
using TalteVan.Framework.Handheld;
using TalteVan.Localization;

using TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    /// <summary>
    /// SumReader creates one instance per data row, and the recalculating importer searches these
    /// rows by station and fractional depth.
    /// </summary>
    public class SumPointMeasurement
    {
        public SumPointMeasurement(string[] tokens, UnitType unitSystem, SumColumnIndex sumColumnIndex)
        {
            // Integer fields share the -1 sentinel, so a missing Station column reads as -1.
            this.MeasurementNumber = SumColumnIndex.NotFound;
            this.Station = SumColumnIndex.NotFound;
            this.Method = SumColumnIndex.NotFound;
            // Double fields default to NaN, which carries through any arithmetic done on an absent
            // column.
            this.FractionalDepth = double.NaN;
            this.CorrFact = double.NaN;
            this.Loc = double.NaN;
            this.Loc1 = double.NaN;
            this.Loc2 = double.NaN;
            this.Depth = double.NaN;
            this.MeasD = double.NaN;
            this.NPts = SumColumnIndex.NotFound;
            this.Spike = SumColumnIndex.NotFound;
            this.VelX = double.NaN;
            this.VelY = double.NaN;
            this.VelZ = double.NaN;
            this.VxErr = double.NaN;
            this.VyErr = double.NaN;
            this.VzErr = double.NaN;
            this.Snr1 = double.NaN;
            this.Snr2 = double.NaN;
            this.Snr3 = double.NaN;
            this.Asd1 = double.NaN;
            this.Asd2 = double.NaN;
            this.Asd3 = double.NaN;
            this.Temp = double.NaN;
            this.Batt = double.NaN;

            // Must follow the defaults, because ParseLine only writes fields whose column was
            // found.
            ParseLine(tokens, unitSystem, sumColumnIndex);
        }

        public int MeasurementNumber { get; private set; }
        public int Station { get; private set; }
        public int Method { get; private set; }
        public double FractionalDepth { get; private set; }
        public double CorrFact { get; private set; }
        public double Loc { get; private set; }
        public double Loc1 { get; private set; }
        public double Loc2 { get; private set; }
        public double Depth { get; private set; }
        public double MeasD { get; private set; }
        public int NPts { get; private set; }
        public int Spike { get; private set; }
        public double VelX { get; private set; }
        public double VelY { get; private set; }
        public double VelZ { get; private set; }
        public double VxErr { get; private set; }
        public double VyErr { get; private set; }
        public double VzErr { get; private set; }
        public double Snr1 { get; private set; }
        public double Snr2 { get; private set; }
        public double Snr3 { get; private set; }
        public double Asd1 { get; private set; }
        public double Asd2 { get; private set; }
        public double Asd3 { get; private set; }
        public double Temp { get; private set; }
        public double Batt { get; private set; }

        /// <summary>
        /// Each field is read from the token at its header position, so the row is taken to have
        /// the same column order as the header line.
        /// </summary>
        private void ParseLine(string[] tokens, UnitType unitSystem, SumColumnIndex sumColumnIndex)
        {
            // A row of zero or one token is rejected with the localized format message before any
            // field is read.
            if (tokens.Length < 2)
                throw new System.IO.IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormatSumFile);

            // Identifiers use strict integer parsing, so a token such as "3.0" throws IOException.
            if (sumColumnIndex.MeasurementNumber != (int)SumColumnIndex.NotFound)
                this.MeasurementNumber = Util.ExpectInteger(tokens[sumColumnIndex.MeasurementNumber]);

            if (sumColumnIndex.Station != (int)SumColumnIndex.NotFound)
                this.Station = Util.ExpectInteger(tokens[sumColumnIndex.Station]);

            if (sumColumnIndex.Method != (int)SumColumnIndex.NotFound)
                this.Method = Util.ExpectInteger(tokens[sumColumnIndex.Method]);

            // Fractional depth and correction factor are unitless; the one-argument ExpectDouble
            // returns them unchanged.
            if (sumColumnIndex.FractionalDepth != (int)SumColumnIndex.NotFound)
                this.FractionalDepth = Util.ExpectDouble(tokens[sumColumnIndex.FractionalDepth]);

            if (sumColumnIndex.CorrFact != (int)SumColumnIndex.NotFound)
                this.CorrFact = Util.ExpectDouble(tokens[sumColumnIndex.CorrFact]);

            // Location and depth columns are lengths. They are converted to the length type's base
            // unit, from feet when unitSystem is English and from meters otherwise.
            if (sumColumnIndex.Loc != (int)SumColumnIndex.NotFound)
                this.Loc = Util.ExpectDouble(tokens[sumColumnIndex.Loc], unitSystem, Util.PhysicalType.Length);

            if (sumColumnIndex.Loc1 != (int)SumColumnIndex.NotFound)
                this.Loc1 = Util.ExpectDouble(tokens[sumColumnIndex.Loc1], unitSystem, Util.PhysicalType.Length);

            if (sumColumnIndex.Loc2 != (int)SumColumnIndex.NotFound)
                this.Loc2 = Util.ExpectDouble(tokens[sumColumnIndex.Loc2], unitSystem, Util.PhysicalType.Length);

            if (sumColumnIndex.Depth != (int)SumColumnIndex.NotFound)
                this.Depth = Util.ExpectDouble(tokens[sumColumnIndex.Depth], unitSystem, Util.PhysicalType.Length);

            if (sumColumnIndex.MeasD != (int)SumColumnIndex.NotFound)
                this.MeasD = Util.ExpectDouble(tokens[sumColumnIndex.MeasD], unitSystem, Util.PhysicalType.Length);

            // Point and spike counts are whole numbers and take no unit conversion.
            if (sumColumnIndex.NPts != (int)SumColumnIndex.NotFound)
                this.NPts = Util.ExpectInteger(tokens[sumColumnIndex.NPts]);

            if (sumColumnIndex.Spike != (int)SumColumnIndex.NotFound)
                this.Spike = Util.ExpectInteger(tokens[sumColumnIndex.Spike]);

            // Velocities and their error estimates are speeds, converted from feet per second or
            // from meters per second.
            if (sumColumnIndex.VelX != (int)SumColumnIndex.NotFound)
                this.VelX = Util.ExpectDouble(tokens[sumColumnIndex.VelX], unitSystem, Util.PhysicalType.Speed);

            if (sumColumnIndex.VelY != (int)SumColumnIndex.NotFound)
                this.VelY = Util.ExpectDouble(tokens[sumColumnIndex.VelY], unitSystem, Util.PhysicalType.Speed);

            if (sumColumnIndex.VelZ != (int)SumColumnIndex.NotFound)
                this.VelZ = Util.ExpectDouble(tokens[sumColumnIndex.VelZ], unitSystem, Util.PhysicalType.Speed);

            if (sumColumnIndex.VxErr != (int)SumColumnIndex.NotFound)
                this.VxErr = Util.ExpectDouble(tokens[sumColumnIndex.VxErr], unitSystem, Util.PhysicalType.Speed);

            if (sumColumnIndex.VyErr != (int)SumColumnIndex.NotFound)
                this.VyErr = Util.ExpectDouble(tokens[sumColumnIndex.VyErr], unitSystem, Util.PhysicalType.Speed);

            if (sumColumnIndex.VzErr != (int)SumColumnIndex.NotFound)
                this.VzErr = Util.ExpectDouble(tokens[sumColumnIndex.VzErr], unitSystem, Util.PhysicalType.Speed);

            // SNR is treated as decibels in both unit systems, so the unit system does not change
            // these values.
            if (sumColumnIndex.Snr1 != (int)SumColumnIndex.NotFound)
                this.Snr1 = Util.ExpectDouble(tokens[sumColumnIndex.Snr1], unitSystem, Util.PhysicalType.Snr);

            if (sumColumnIndex.Snr2 != (int)SumColumnIndex.NotFound)
                this.Snr2 = Util.ExpectDouble(tokens[sumColumnIndex.Snr2], unitSystem, Util.PhysicalType.Snr);

            if (sumColumnIndex.Snr3 != (int)SumColumnIndex.NotFound)
                this.Snr3 = Util.ExpectDouble(tokens[sumColumnIndex.Snr3], unitSystem, Util.PhysicalType.Snr);

            // ASD columns reuse the Snr physical type and so take the same decibel conversion.
            if (sumColumnIndex.Asd1 != (int)SumColumnIndex.NotFound)
                this.Asd1 = Util.ExpectDouble(tokens[sumColumnIndex.Asd1], unitSystem, Util.PhysicalType.Snr);

            if (sumColumnIndex.Asd2 != (int)SumColumnIndex.NotFound)
                this.Asd2 = Util.ExpectDouble(tokens[sumColumnIndex.Asd2], unitSystem, Util.PhysicalType.Snr);

            if (sumColumnIndex.Asd3 != (int)SumColumnIndex.NotFound)
                this.Asd3 = Util.ExpectDouble(tokens[sumColumnIndex.Asd3], unitSystem, Util.PhysicalType.Snr);

            // Temperature is read as Fahrenheit for English files and as Celsius otherwise.
            if (sumColumnIndex.Temp != (int)SumColumnIndex.NotFound)
                this.Temp = Util.ExpectDouble(tokens[sumColumnIndex.Temp], unitSystem, Util.PhysicalType.Temperature);

            // Battery is read without conversion.
            if (sumColumnIndex.Batt != (int)SumColumnIndex.NotFound)
                this.Batt = Util.ExpectDouble(tokens[sumColumnIndex.Batt]);
        }
    }
}
