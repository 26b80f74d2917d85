using System;
using System.Linq;
using System.Text;

namespace CALDAREX.Ydf {
    using Collections;

    /// <summary>
    ///   Represents a YDF sample (see <see cref="YdfTable"/>) and zero or more burst samples (see <see cref="YdfBurstData"/>)
    /// </summary>
    public class YdfSample : YdfDataView, IEquatable<YdfSample> {
        private YdfSampleTableBase table;
        private YdfBurstData[] bursts;

        public override int GetHashCode() {
            return base.GetHashCode();
        }

        /// <summary>
        ///    Tests whether this YdfSample is equal to another YdfSample.
        /// </summary>
        /// <param name="other"></param>
        /// <returns></returns>
        public bool Equals(YdfSample other) {
            if (other == null) return false;

            // Two samples are equal when their base data matches and their bursts are equal
            // pairwise, in order.
            if (!base.Equals(other)) return false;
            int l = bursts == null ? 0 : bursts.Length;
            int m = other.bursts == null ? 0 : other.bursts.Length;
            if (l != m) return false;

            for (int i = 0; i < l; i++) {
                if(!bursts[i].Equals(other.bursts[i])) {
                    return false;
                }
            }

            return true;
        }


        /// <summary>
        ///    Creates a standalone YdfSample from a sample structure
        /// </summary>
        /// <param name="structure"></param>
        public YdfSample(YdfSampleStructure structure) : base(new ByteArrayView((int)structure.TotalSampleSize), structure, -1) {
            if (structure.BurstStructures != null) {
                int n = structure.BurstStructures.Length;
                bursts = new YdfBurstData[n];
                for (int i = 0; i < n; i++) {
                    bursts[i] = new YdfBurstData(structure.BurstStructures[i]);
                }
            }
        }

        internal YdfSample(ByteArrayView buffer, YdfSampleTableBase table, int sampleIndex, YdfBurstData[] bursts) : base(buffer, table.Structure, sampleIndex) {
            this.table = table;
            this.bursts = bursts; 
        }

        /// <summary>
        ///   Returns the YDF table. Null, if its a standalone YdfSample created by <see cref="YdfSample(YdfSampleStructure)"/>.
        /// </summary>
        public YdfTable Table => table as YdfTable;

        /// <summary>
        ///   Returns an array YdfBurstData objects. Each burst sample pertains to one of the bursting tables.
        /// </summary>
        public YdfBurstData[] Bursts => bursts;

        /// <summary>
        ///    Returns the previous master sample in the table. Null, if there is no such sample.
        /// </summary>
        public YdfSample Previous {
            get {
                // Neighbours exist only for samples stored in a table.
                if (table == null || sampleIndex < 1) return null;
                return table[sampleIndex - 1];
            }
        }

        /// <summary>
        ///    Returns the next master sample in the table. Null, if there is no such sample.
        /// </summary>
        public YdfSample Next {
            get {
                if (table == null) return null;
                if (sampleIndex + 1 >= table.SampleCount) return null;
                return table[sampleIndex + 1];
            }
        }

        /// <summary>
        ///   Returns a string containing all major members of this YdfSample and its bursts.
        /// </summary>
        public string FullString {
            get {
                StringBuilder builder = new StringBuilder();
                PrintToString(builder, 0, true);
                builder.AppendLine();
                if (bursts != null) {
                    foreach (var burstSample in bursts) {
                        PrintIndent(builder, 1);
                        builder.AppendFormat("burst({0}) {1} samples x {2} bytes", burstSample.Structure.Name, burstSample.SampleCount, burstSample.Structure.TotalSampleSize);
                        builder.AppendLine();
                        // Only the first row of each burst is printed.
                        if (burstSample.SampleCount > 0) {
                            YdfDataView burstView = burstSample[0];
                            burstView.PrintToString(builder, 2, false);
                            builder.AppendLine();
                        }
                    }
                }
                return builder.ToString();
            }
        }

        /// <summary>
        ///   Tests whether this YdfSampe is equal to another object, and if that is a YdfSample.
        /// </summary>
        public override bool Equals(object obj) {
            if (obj == null) return false;
            var s = obj as YdfSample;
            if (s == null) return false;
            return Equals(s);
        }
    }
}
