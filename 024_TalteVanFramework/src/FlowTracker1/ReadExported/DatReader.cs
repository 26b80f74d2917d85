using System;
using System.Collections.Generic;
using System.IO;
using TalteVan.Framework.Handheld;
using TalteVan.Localization;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    /// <summary>
    /// Reads a FlowTracker1 handheld ADV .dat file, which contains the time series data of the measurement.
    /// </summary>
    public class DatReader
    {
        /// <summary>
        /// Unknown is the state before any header, so data lines there throw.
        /// </summary>
        private enum DatSection
        {
            Unknown,
            PrePointMeasurement,
            PointMeasurement
        }

        // Describes the column layout of the DAT file.
        private DatColumnIndex datColumnIndex;

        /// <summary>
        /// Sample values in .DAT file.
        /// </summary>
        public IList<DatSample> DatSamples { get; private set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="flowTracker1FilePath">FT1 File path. The extension of this path is changed to .dat before
        /// attempting to open file.</param>
        /// <param name="unitSystem">Unit system of the .DAT file being parsed.</param>
        public DatReader(string flowTracker1FilePath, UnitType unitSystem)
        {
            // Create the path of the .DAT file.
            var fileName = Path.ChangeExtension(flowTracker1FilePath, ".dat");

            // Initialize sections for parsing .DAT file.
            var section = DatSection.Unknown;

            // Create a list of time samples in the .DAT file.
            DatSamples = new List<DatSample>();

            // Parse .DAT file.
            string trimmedLine;
            string[] tokens;
            // Every non-blank line must be a header, the units line, or a sample once in
            // PointMeasurement; anything else throws.
            foreach (var ln in File.ReadLines(fileName))
            {
                if (string.IsNullOrWhiteSpace(ln)) continue;

                trimmedLine = ln.Trim();

                // Split the line into tokens.
                tokens = trimmedLine.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);

                // Check for a new section.
                if (IsNewDatSection(trimmedLine, ref section))
                {
                    // We need to set the dat column index for the meaning of the values of each line of the data between PrePointMeasurement and PointMeasurement sections.
                    if (section == DatSection.PrePointMeasurement)
                    {
                        // The header line's own tokens become the column map; a later header
                        // resets the section and replaces the map.
                        datColumnIndex = new DatColumnIndex(tokens);
                    }
                    continue;
                }

                // Only samples after the units line are stored; a data line between header and
                // units line throws.
                switch (section)
                {
                    case DatSection.PointMeasurement:
                        DatSamples.Add(new DatSample(tokens, unitSystem, datColumnIndex));
                        break;
                    default:
                        throw new IOException("Unexpected dat section type");
                }
            }
        }

        /// <summary>
        /// Determine if the specified line is the start of a new section.
        /// </summary>
        /// <param name="line">Current line in DAT file.</param>
        /// <param name="section">Section to change if <paramref name="line"/> is the start of a new section.</param>
        /// <returns>TRUE if <paramref name="line"/> is the start of a new section, else FALSE.</returns>
        private static bool IsNewDatSection(string line, ref DatSection section)
        {
            var prevSection = section;

            // Determine the section of the DAT file being parsed.
            if (line.StartsWith(@"#  Year"))
            {
                section = DatSection.PrePointMeasurement;
            }
            else if (line.StartsWith(@"() ") && section == DatSection.PrePointMeasurement)
            {
                // Derprecated line values, which would be found at the start of a line. e.g: '(s)     (m)     (sec)'
                // If we want to use the line before this to determine header titles, we should do so here.
                section = DatSection.PointMeasurement;
            }

            // We have a new section if section wasn't equal to prevSection.
            return prevSection != section;
        }
    }
}
