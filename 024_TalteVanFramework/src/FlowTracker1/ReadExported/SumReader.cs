/*
 * Loads the .sum file that shares the FlowTracker1 file's name into a list of SumPointMeasurement
 * rows. A small section state machine drives the read. Lines before the table header are skipped,
 * the header line builds the SumColumnIndex, and the units line that follows switches to data.
 * Every later non-blank line is then parsed as one row.
 */
using System.Collections.Generic;
using System.IO;

namespace TalteVan.Framework.FlowTracker1.ReadExported
{
    public class SumReader
    {
        private enum SumSection
        {
            Unknown = 0,
            PrePointMeasurement,
            PointMeasurement
        }

        private SumColumnIndex sumColumnIndex;

        public SumReader(string flowTracker1FilePath, Handheld.UnitType unitSystem)
        {
            // Only the extension changes: "site.wad" becomes "site.sum" in the same folder.
            string sumFilePath = Path.ChangeExtension(flowTracker1FilePath, ".sum");

            SumSection sumSection = SumSection.Unknown;
            this.PointMeasurements = new List<SumPointMeasurement>();

            foreach (string strIn in File.ReadLines(sumFilePath))
            {
                if (string.IsNullOrWhiteSpace(strIn)) continue;

                string line;
                string[] tokens;

                line = strIn.Trim();

                // Splits on spaces only, dropping empty entries so a run of spaces acts as one
                // separator; tabs are not separators.
                tokens = line.Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);

                if (IsNewInputSection(line, ref sumSection))
                {
                    // A header met after data rows resets the state, so a fresh index applies to
                    // the rows after the next units line.
                    if (sumSection == SumSection.PrePointMeasurement)
                        this.sumColumnIndex = new SumColumnIndex(tokens);
                }
                else
                {
                    switch (sumSection)
                    {
                        case SumSection.PointMeasurement:
                            this.PointMeasurements.Add(new SumPointMeasurement(tokens, unitSystem, this.sumColumnIndex));
                            break;
                        case SumSection.Unknown:
                            // Descriptive lines before the table header are skipped.
                            break;
                        default:
                            // Any data line between the header and units line is rejected.
                            throw new System.IO.IOException("Unexpected sum section type");
                    }
                }
            }
        }

        public IList<SumPointMeasurement> PointMeasurements { get; private set; }

        /// <summary>
        /// Returns true only when the line changed the section. A second header while already in
        /// PrePointMeasurement returns false, so that line reaches the throwing default case. A "()
        /// " line in any other state is handled as an ordinary line.
        /// </summary>
        private static bool IsNewInputSection(string line, ref SumSection section)
        {
            SumSection previousSection = section;

            // A line starting "#  St" opens the header; a following line starting "() " is the
            // units line, after which every non-blank line is a data row.
            if (line.StartsWith("#  St"))
                section = SumSection.PrePointMeasurement;
            else if (line.StartsWith("() ") && section == SumSection.PrePointMeasurement)
                section = SumSection.PointMeasurement;

            return previousSection != section;
        }
    }
}
