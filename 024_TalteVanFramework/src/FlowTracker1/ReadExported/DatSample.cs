using System.IO;
using TalteVan.Framework.Handheld;
using TalteVan.Localization;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    /// <summary>
    /// Data of a single line in a .DAT file, describing single time sample in a FT1 measurement.
    /// </summary>
    public class DatSample
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="tokens">Values of a single line in a .DAT file, split into a string array of values.</param>
        /// <param name="unitSystem">Unit system of the file we are parsing.</param>
        /// <param name="datColumnIndex">Sets which column in the train of values in the .DAT file contain the
        /// attribute values for this <see cref="DatSample"/> object.</param>
        public DatSample(string[] tokens, UnitType unitSystem, DatColumnIndex datColumnIndex)
        {
            // Initialize attributes with default values.
            MeasurementNumber = -1;
            // Sentinels -1 and NaN mark values whose column was absent from the header.
            Year = -1;
            Month = -1;
            Day = -1;
            Hour = -1;
            Minute = -1;
            Second = -1;
            VelX = double.NaN;
            VelY = double.NaN;
            VelZ = double.NaN;
            Snr1 = double.NaN;
            Snr2 = double.NaN;
            Snr3 = double.NaN;

            // Parse .DAT file line text.
            ParseLine(tokens, unitSystem, datColumnIndex);
        }

        public int MeasurementNumber { get; private set; } // This attribute is just an alias for the ensemble number.
        public int Year { get; private set; }
        public int Month { get; private set; }
        public int Day { get; private set; }
        public int Hour { get; private set; }
        public int Minute { get; private set; }
        public int Second { get; private set; }
        public double VelX { get; private set; }
        public double VelY { get; private set; }
        public double VelZ { get; private set; }
        public double Snr1 { get; private set; }
        public double Snr2 { get; private set; }
        public double Snr3 { get; private set; }

        /// <summary>
        /// Parse data of a line in a .DAT file.
        /// </summary>
        /// <param name="tokens">Values of the line in a .DAT file, split into a string array of values.</param>
        /// <param name="unitSystem">Unit system of the file.</param>
        /// <param name="datColumnIndex">Column indexes of all of the attributes in this class.</param>
        /// <exception cref="IOException"></exception>
        private void ParseLine(string[] tokens, UnitType unitSystem, DatColumnIndex datColumnIndex)
        {
            // Lines with fewer than 13 tokens are rejected even if the header mapped fewer
            // columns; a higher column index past the line end is not checked here.
            if (tokens.Length < 13)
            {
                throw new IOException(Lang.PC_Ft1Import_Issues_UnexpectedFormatDatFile);
            }

            if (datColumnIndex.MeasurementNumber != DatColumnIndex.NotFound) MeasurementNumber = Util.ExpectInteger(tokens[datColumnIndex.MeasurementNumber]);
            if (datColumnIndex.Year != DatColumnIndex.NotFound) Year = Util.ExpectInteger(tokens[datColumnIndex.Year]);
            if (datColumnIndex.Month != DatColumnIndex.NotFound) Month = Util.ExpectInteger(tokens[datColumnIndex.Month]);
            if (datColumnIndex.Day != DatColumnIndex.NotFound) Day = Util.ExpectInteger(tokens[datColumnIndex.Day]);
            if (datColumnIndex.Hour != DatColumnIndex.NotFound) Hour = Util.ExpectInteger(tokens[datColumnIndex.Hour]);
            if (datColumnIndex.Minute != DatColumnIndex.NotFound) Minute = Util.ExpectInteger(tokens[datColumnIndex.Minute]);
            if (datColumnIndex.Second != DatColumnIndex.NotFound) Second = Util.ExpectInteger(tokens[datColumnIndex.Second]);
            // Speeds and SNR are converted according to the file's unit system; integer fields are
            // read without conversion.
            if (datColumnIndex.VelX != DatColumnIndex.NotFound) VelX = Util.ExpectDouble(tokens[datColumnIndex.VelX], unitSystem, Util.PhysicalType.Speed);
            if (datColumnIndex.VelY != DatColumnIndex.NotFound) VelY = Util.ExpectDouble(tokens[datColumnIndex.VelY], unitSystem, Util.PhysicalType.Speed);
            if (datColumnIndex.VelZ != DatColumnIndex.NotFound) VelZ = Util.ExpectDouble(tokens[datColumnIndex.VelZ], unitSystem, Util.PhysicalType.Speed);
            if (datColumnIndex.Snr1 != DatColumnIndex.NotFound) Snr1 = Util.ExpectDouble(tokens[datColumnIndex.Snr1], unitSystem, Util.PhysicalType.Snr);
            if (datColumnIndex.Snr2 != DatColumnIndex.NotFound) Snr2 = Util.ExpectDouble(tokens[datColumnIndex.Snr2], unitSystem, Util.PhysicalType.Snr);
            if (datColumnIndex.Snr3 != DatColumnIndex.NotFound) Snr3 = Util.ExpectDouble(tokens[datColumnIndex.Snr3], unitSystem, Util.PhysicalType.Snr);
        }
    }
}
