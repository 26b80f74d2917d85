using System.Collections.Generic;

namespace CALDAREX.Ydf {
    /// <summary>
    ///    Buffers multiple S-frames until complete, than parses complete block as YdfSample objects.
    /// </summary>
    public class YdfSampleFrame {
        YdfSFrame[] frames;
        YdfSample[] ydfSamples;
        int readyFrameCount;
        uint sampleFrameId;
        List<YdfSFrame> pendingFrames = new List<YdfSFrame>();

        /// <summary>
        ///    Initializes a YdfSampleFrame.
        /// </summary>
        /// <param name="sampleFrameId"></param>
        public YdfSampleFrame(uint sampleFrameId) {
            this.sampleFrameId = sampleFrameId;
        }

        /// <summary>
        ///    Adds a YDF S-Frame.
        /// </summary>
        /// <param name="frame"></param>
        public void AddFrame(YdfSFrame frame) {
            if (frame.SampleFrameId != sampleFrameId)
                throw new System.ArgumentException("YDF frame does not belong");

            // Frames that arrive before the first frame are held back, since the frame count is
            // only known from the first frame.
            if (frames == null) {
                if (frame.FrameCode == YdfFrameCode.SFrameFirstCode) {
                    OnStartFrame(frame);
                }
                else {
                    pendingFrames.Add(frame);
                    return;
                }
            }

            else {
                ushort i = frame.FrameIndex;
                if (i >= frames.Length) {
                    throw new C4Exception(ErrorCode.Ydf_SFrameIndexError, string.Format("Invalid S-Frame idx (idx={0}, cnt={1}).", i, frames.Length));
                }
                // A frame with an index already filled is ignored, so duplicates do not raise the
                // ready count.
                if (frames[i] != null) {
                    return;
                }

                frames[i] = frame;
                readyFrameCount++;                
            }
        }

        private void OnStartFrame(YdfSFrame startFrame) {
            // The frame count is read from byte offset 4 of the first frame's header; a count of 0
            // is rejected.
            int frameCount = startFrame.Header.Read<ushort>(4);
            if (frameCount == 0) {
                throw new C4Exception(ErrorCode.Ydf_SFrameIndexError, string.Format("Invalid S-Frame count (cnt={0}).", frameCount));
            }
            frames = new YdfSFrame[frameCount];
            frames[0] = startFrame;
            readyFrameCount = 1;

            foreach (YdfSFrame delayedFrame in pendingFrames) {
                ushort i = delayedFrame.FrameIndex;
                if (i >= frames.Length) {
                    throw new C4Exception(ErrorCode.Ydf_SFrameIndexError, string.Format("Invalid S-Frame idx (idx={0}, cnt={1}).", i, frames.Length));
                }
                if (frames[i] != null) {
                    continue;
                }
                frames[i] = delayedFrame;
                readyFrameCount++;
            }
            pendingFrames.Clear();
        }


        /// <summary>
        ///    Returns the sample frame id
        /// </summary>
        public uint SampleFrameId => sampleFrameId;
        /// <summary>
        ///    Returns the number of S-Frames expected
        /// </summary>
        public int FrameCount => frames == null ? 0 : frames.Length;
        /// <summary>
        ///   Returns the number of S-Frames currently buffered
        /// </summary>
        public int ReadyFrameCount => readyFrameCount;
        /// <summary>
        ///    Indicates whether all expected S-Frames have been received.
        /// </summary>
        public bool IsComplete => frames != null && readyFrameCount == frames.Length;
        /// <summary>
        ///    Returns the Ydf samples once the Sample Frame is complete.
        /// </summary>
        public YdfSample[] YdfSamples => ydfSamples;
        /// <summary>
        /// Gets S-Frames.
        /// </summary>
        public YdfSFrame[] Frames => frames;

        /// <summary>
        ///    Returns the indices of missing frames.
        /// </summary>
        /// <param name="includeBackFrames">If true, missing frames performed after the last received frame, are reported.</param>
        /// <returns></returns>
        public List<ushort> GetIndicesOfMissingFrames(bool includeBackFrames = true) {
            int l = FrameCount;
            if (l == 0) throw new System.InvalidOperationException("YdfSampleFrame.GetIndicesOfMissingFrames() must be called only if FrameCount>0");

            // Without back frames, only indices below the highest received frame are checked, so a
            // gap after that frame is not reported.
            int realFrameCount = l;
            if (!includeBackFrames) {
                int j = -1;
                for (int i = l-1; i >= 0; i--) {
                    if (frames[i] != null) {
                        j = i;
                        break;
                    }
                }
                realFrameCount = j;
            }


            List<ushort> result = new List<ushort>();
            for (int i=0; i<realFrameCount; i++) {
                if (frames[i] == null) result.Add((ushort)i);
            }
            return result;
        }

        /// <summary>
        ///    Parses a completed S-Frame sequence as a sequence of YdfSample-Objects.
        /// </summary>
        /// <param name="rootTables">The array of root tables, i.e., the top-level tables without parents.</param>
        public void Parse(YdfTable[] rootTables) {
            if (!IsComplete) throw new System.InvalidOperationException("YdfSampleFrame.Parse() must be called only if IsComplete==true");
            int frameCount = FrameCount;

            List<YdfSample> samples = new List<YdfSample>();

            YdfSample sample = null;
            YdfTable rootTable = null;

            for (int i = 0; i < frameCount; i++) {
                YdfSFrame frame = frames[i];
                // The first frame only carries the frame count and holds no sample data.
                if (frame.FrameCode == YdfFrameCode.SFrameFirstCode) continue;

                if (frame.FrameCode == YdfFrameCode.SRootSample) {
                    // A new root sample commits the previous one along with the bursts gathered
                    // for it.
                    if (sample!=null) {
                        YdfSample ydfSample = rootTable.AddSample(sample);
                        samples.Add(ydfSample);
                    }

                    byte sin = frame.Sin;
                    YdfTable table = rootTables.GetBySinOrNull(sin);
                    if (table == null) {
                        throw new C4Exception(ErrorCode.Ydf_InvalidFrame, string.Format("Frame(sin={0}): table not found.", sin));
                    }
                    ushort size = table.Structure.TotalSampleSize;
                    if (size != frame.Data.Length) {
                        throw new C4Exception(ErrorCode.Ydf_InvalidFrame, string.Format("Frame(sin={0}): size mismatch.", sin));
                    }

                    rootTable = table;
                    sample = new YdfSample(table.Structure);
                    sample.RawData.Write(0, frame.Data);
                }

                else if (frame.FrameCode == YdfFrameCode.SBurstDataRows) {
                    if (sample == null) {
                        throw new C4Exception(ErrorCode.Ydf_InvalidFrame, string.Format("Frame(sin={0}): burst before sample.", frame.Sin));
                    }
                    YdfBurstData bursts = sample.Bursts.GetBySinOrNull(frame.Sin);
                    if (bursts == null) {
                        throw new C4Exception(ErrorCode.Ydf_InvalidFrame, string.Format("Frame(sin={0}): burst not found.", frame.Sin));
                    }

                    if (frame.Data.Length % bursts.Structure.TotalSampleSize != 0) {
                        throw new C4Exception(ErrorCode.Ydf_InvalidFrame, string.Format("Frame(sin={0}): size mismatch.", frame.Sin));
                    }

                    bursts.AddRawSamples(frame.Data);
                }
            }
            // The last sample has no following root frame, so it is committed here.
            if (sample!=null) {
                YdfSample ydfSample = rootTable.AddSample(sample);
                samples.Add(ydfSample);
            }

            ydfSamples = samples.ToArray();
        }
    }
}
