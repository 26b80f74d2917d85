/*
 * All results are computed once in the constructor from the files passed in, and none of them
 * change afterwards. A different selection or newly loaded file data needs a new instance.
 */
namespace Talrarel.UI.Views.DataManagement {
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    /// The samples of all loaded selected files, in file order and in time order, with the ranges
    /// the charts scale to. Field minima and maxima are in base units, per field index, null where
    /// a field has no value.
    /// </summary>
    public class DisplayDataSet
    {
        public DisplayDataSet(IEnumerable<FileModel> selectedFiles)
        {
            var samples = new List<DisplaySample>();
            // Files without loaded data, because they are unselected or still loading, are left
            // out, so no sample reads a null DeviceFileData.
            Files = new ReadOnlyCollection<FileModel>(selectedFiles.Where(f => f.DeviceFileData != null).ToList());
            foreach (var file in Files)
            {
                int sampleCount = file.DeviceFileData.SampleNumber.Length;
                for (int sampleIndex = 0; sampleIndex < sampleCount; sampleIndex++)
                {
                    // Only each file's last index is flagged. For example, a file of 3 samples
                    // gives false, false, true, and a file with no samples adds nothing.
                    samples.Add(new DisplaySample(file, sampleIndex, sampleIndex == sampleCount - 1));
                }
            }

            SamplesOrderedByFile = new ReadOnlyCollection<DisplaySample>(samples);
            // OrderBy is a stable sort, so samples with equal times keep their file order.
            SamplesOrderedByTime = new ReadOnlyCollection<DisplaySample>(samples.OrderBy(s => s.SampleTime).ToList());

            // With no samples, the four range properties stay null.
            if (samples.Count > 0)
            {
                SampleNumberMin = samples.Min(s => s.SampleNumber);
                SampleNumberMax = samples.Max(s => s.SampleNumber);
                SampleTimeMin = samples.Min(s => s.SampleTime);
                SampleTimeMax = samples.Max(s => s.SampleTime);
            }

            // Both arrays are indexed by each field's FieldIndex, which must be below the field
            // count.
            int fieldCount = DisplayFields.AllDisplayFieldsNoSystemFields.Count;
            var fieldMin = new double?[fieldCount];
            var fieldMax = new double?[fieldCount];
            foreach (var field in DisplayFields.AllDisplayFieldsNoSystemFields)
            {
                foreach (var sample in samples)
                {
                    for (int elementIndex = 0; elementIndex < field.ElementCount; elementIndex++)
                    {
                        // A NaN value is not loaded or is missing, so it is skipped. A field with
                        // only NaN values keeps null in both arrays.
                        double value = sample[field.FieldIndex, elementIndex];
                        if (double.IsNaN(value))
                        {
                            continue;
                        }

                        // The ?? seeds the first value seen. For values 4, -2, 7, the minimum goes
                        // 4, -2, -2 and the maximum goes 4, 4, 7.
                        fieldMin[field.FieldIndex] = Math.Min(fieldMin[field.FieldIndex] ?? value, value);
                        fieldMax[field.FieldIndex] = Math.Max(fieldMax[field.FieldIndex] ?? value, value);
                    }
                }
            }

            FieldMin = new ReadOnlyCollection<double?>(fieldMin);
            FieldMax = new ReadOnlyCollection<double?>(fieldMax);
        }

        /// <summary>
        /// The selected files whose samples are loaded.
        /// </summary>
        public ReadOnlyCollection<FileModel> Files { get; private set; }

        public ReadOnlyCollection<DisplaySample> SamplesOrderedByFile { get; private set; }

        public ReadOnlyCollection<DisplaySample> SamplesOrderedByTime { get; private set; }

        public ReadOnlyCollection<double?> FieldMin { get; private set; }

        public ReadOnlyCollection<double?> FieldMax { get; private set; }

        public int? SampleNumberMin { get; private set; }

        public int? SampleNumberMax { get; private set; }

        public DateTime? SampleTimeMin { get; private set; }

        public DateTime? SampleTimeMax { get; private set; }
    }
}
