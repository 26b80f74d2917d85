using System;
using System.IO;
using System.Linq;
using System.Threading;
using File = System.IO.File;
using Components3;
using Talrarel.BusinessLogic.Export;
using Talrarel.Globals;

namespace Talrarel.BusinessLogic.Devices
{
    /// <summary>
    /// The sample index of a recorded .iq file (sample numbers and times, which subsamples hold
    /// each sample's profiles and how many good cells each beam has) with the file's
    /// configuration as its workspace file leaves it. Profiles themselves are read on demand
    /// (ProfileData, ProfileDerivedData).
    /// </summary>
    public class DeviceFileData
    {
        private const uint ReadBufferSize = 0x200000;

        /// <summary>
        /// Reads the file's sample index; IOException when the file cannot be read.
        /// </summary>
        public DeviceFileData(string filePath, CancellationTokenSource cancel)
        {
            FilePath = filePath;
            DeviceConfiguration = new RecordedFileInfo(filePath).DeviceConfiguration;

            var session = new YdfDataSessionClass();
            if (!session.OpenDirectFile(filePath, ReadBufferSize, null))
            {
                throw new IOException(Globals.Localization.Lang.Common_ErrorReadingFile);
            }

            try
            {
                var flowTable = session.get_Tables("flowData");
                var subsampleTable = session.get_Tables("FlowSubData");
                var sampleCount = flowTable == null ? 0u : flowTable.SampleCount;
                var subsampleCount = subsampleTable == null ? 0u : subsampleTable.SampleCount;

                SampleNumber = sampleCount == 0
                    ? new int[0]
                    : ToColumn((int[,])GetTableFieldData<int>(flowTable, "SampleNumber", 0, sampleCount, 1, "", -1), (int)sampleCount);
                SampleTime = sampleCount == 0
                    ? new DateTime[0]
                    : ToColumn((DateTime[,])GetTableFieldData<DateTime>(flowTable, "SampleTime", 0, sampleCount, 1, "", GlobalConstants.UswMinDate), (int)sampleCount);
                cancel.Token.ThrowIfCancellationRequested();

                var subsampleNumbers = subsampleCount == 0
                    ? new int[0]
                    : ToColumn((int[,])GetTableFieldData<int>(subsampleTable, "SampleNumber", 0, subsampleCount, 1, "", -1), (int)subsampleCount);
                BeamGoodCells = subsampleCount == 0
                    ? new int[0, 4]
                    : (int[,])GetTableFieldData<int>(subsampleTable, "UswFlow.NumberGoodCells", 0, subsampleCount, 4, "", 0) ?? new int[subsampleCount, 4];

                // A sample's profiles are in the first subsample recorded with its number.
                FistSubsampleIndex = SampleNumber.Select(n => Array.IndexOf(subsampleNumbers, n)).ToArray();
            }
            finally
            {
                session.Close();
            }
        }

        public string FilePath { get; private set; }

        public DeviceConfiguration DeviceConfiguration { get; private set; }

        public bool IsEliteOptionEnabled
        {
            get { return DeviceConfiguration.IsEliteOptionEnabled; }
        }

        public int[] SampleNumber { get; private set; }

        public DateTime[] SampleTime { get; private set; }

        /// <summary>
        /// Per sample, the index of its first subsample, or -1 when the sample has no profile.
        /// </summary>
        public int[] FistSubsampleIndex { get; private set; }

        /// <summary>
        /// [subsample index, beam 0 to 3].
        /// </summary>
        public int[,] BeamGoodCells { get; private set; }

        /// <summary>
        /// The sample with a profile closest to the given one (the earlier one of two as close), or
        /// -1 when no sample has a profile.
        /// </summary>
        public int FindIndexOfNearestSampleWithProfile(int sampleIndex)
        {
            for (var distance = 0; distance < FistSubsampleIndex.Length; distance++)
            {
                foreach (var index in new[] { sampleIndex - distance, sampleIndex + distance })
                {
                    if (index >= 0 && index < FistSubsampleIndex.Length && FistSubsampleIndex[index] >= 0)
                    {
                        return index;
                    }
                }
            }

            return -1;
        }

        /// <summary>
        /// A T[,] boxed as object ([sample, element]), or null when the table has no such field.
        /// </summary>
        public static object GetTableFieldData<T>(YdfTable table, string fieldName, uint startSampleIndex, uint sampleCount, int elementCount, string units, T badValue)
        {
            return MatlabExporter.GetTableFieldData(table, fieldName, startSampleIndex, sampleCount, elementCount, units, badValue);
        }

        /// <summary>
        /// Opens the recorded file with the changes of its workspace file: each sample's sound
        /// speed ratio (1 where the workspace sets none) goes into soundSpeedRatio, and
        /// sampleFlags marks with 1 the samples a ratio was applied to. Both arrays are sized to
        /// the file's flow samples by the caller. The caller closes the session.
        /// </summary>
        public static YdfDataSession OpenFileAndApplyWorkspaceFileChanges(string filePath, CancellationTokenSource cancel, byte[] sampleFlags, double[] soundSpeedRatio)
        {
            YdfDataSession session = new YdfDataSessionClass();
            if (!session.OpenDirectFile(filePath, ReadBufferSize, null))
            {
                throw new IOException(Globals.Localization.Lang.Common_ErrorReadingFile);
            }

            var workspaceFilePath = GlobalUtilities.GetWorkspaceFilePath(filePath);
            var ratio = File.Exists(workspaceFilePath) ? new WorkspaceFile(workspaceFilePath).SoundSpeedRatio : 0;
            for (var i = 0; i < soundSpeedRatio.Length; i++)
            {
                if (cancel.IsCancellationRequested)
                {
                    session.Close();
                    cancel.Token.ThrowIfCancellationRequested();
                }

                soundSpeedRatio[i] = ratio > 0 ? ratio : 1;
                sampleFlags[i] = (byte)(ratio > 0 ? 1 : 0);
            }

            return session;
        }

        private static T[] ToColumn<T>(T[,] values, int count)
        {
            return values == null ? new T[count] : Enumerable.Range(0, values.GetLength(0)).Select(i => values[i, 0]).ToArray();
        }
    }
}
