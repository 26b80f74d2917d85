using System;

namespace CALDAREX.Ydf {
    using Collections;
    /// <summary>
    ///    Interprets a byte arrays as YDF blocks/frames. 
    /// </summary>
    public class YdfFrameParser {
        /// <summary>
        /// Strict drops a partly built complex sample on any deviation, while Relaxed tries to
        /// resync and keep it.
        /// </summary>
        public enum ComplexSampleHandling {
            Strict, Relaxed
        }

        private YdfTable[] rootTables;
        private YdfSampleHandler masterSampleHandler;
        private ComplexSampleHandling complexSampleHandling;

        /// <summary>
        /// Fixed 10-byte header of child table frames: sin at 0, parentSin at 2, parentSampleNumber
        /// at 4, sampleCount at 8.
        /// </summary>
        internal struct YdfChildTableControlRecord {
            internal ushort sin;
            internal ushort parentSin;
            internal uint parentSampleNumber;
            internal ushort sampleCount;

            public override string ToString() {
                return string.Format("sin={0},parent={1}(sampleNumber:{2},samples={3}", sin, parentSin, parentSampleNumber, sampleCount);
            }
        }

        /// <summary>
        /// Last control record read, kept so the end frame of a burst can compare its sample count
        /// against the start frame's.
        /// </summary>
        YdfChildTableControlRecord ctr;

        public YdfSampleHandler SampleHandler {
            get => masterSampleHandler;
            set => masterSampleHandler = value;
        }

        private ErrorHandler errorHandler;
        public ErrorHandler ErrorHandler {
            get => errorHandler;
            set => errorHandler = value;
        }

        private void Error(long filePosition, ErrorCode code) {
            Error(filePosition, code, "");
        }

        /// <summary>
        /// Without an error handler the error is dropped; the message defaults to the code name
        /// only on that path.
        /// </summary>
        private void Error(long filePosition, ErrorCode code, string message) {
            if (errorHandler != null) {
                errorHandler(new ErrorInfo(code, message));
            }
            else {
                if (message == null || message == "") {
                    message = code.ToString();
                }
            }
        }

        /// <summary>
        /// Grows to the largest sample size decoded so far and is never shrunk.
        /// </summary>
        ByteArrayView decodeBuffer = new ByteArrayView(4096);

        internal class ParserState {
            internal YdfSample currentMasterSample = null;
            internal YdfSample prevMasterSample = null;
            internal uint currentMasterSampleNumber = 0;

            internal YdfBurstData currentBurst = null;
            /// <summary>
            /// -1 means no count was announced yet, which never matches a byte count read from an
            /// end frame.
            /// </summary>
            internal int expectedBurstCount = -1;
            internal int receivedBurstCount = 0;

            internal bool InSample {
                get => currentMasterSample != null;
            }
            internal bool InBurst {
                // A burst only counts as open while a master sample is also open.
                get => currentBurst != null && currentMasterSample != null;
            }

            internal void Reset() {
                currentMasterSample = null;
                prevMasterSample = null;
                currentMasterSampleNumber = 0;

                currentBurst = null;
                expectedBurstCount = -1;
                receivedBurstCount = 0;
            }

            internal uint CurrentMasterSampleNumber => currentMasterSampleNumber;
            internal YdfSample CurrentMasterSample => currentMasterSample;
            internal YdfSample PrevMasterSample => prevMasterSample;
            internal YdfBurstData CurrentBurst => currentBurst;
        }

        internal ParserState state = new ParserState();
        public YdfFrameParser(YdfTable[] rootTables, ComplexSampleHandling complexSampleHandling = ComplexSampleHandling.Strict) {
            this.rootTables = rootTables;
            this.complexSampleHandling = complexSampleHandling;
            state.Reset();
        }

        internal ParserState State => state;

        public YdfTable[] RootTables => rootTables;

        /// <summary>
        /// Codes up to 199 are plain sample frames whose code is the table sin; higher codes are
        /// control frames.
        /// </summary>
        public void ParseYdfFrame(YdfFrameCode code, ByteArrayView data, long filePosition = 0) {
            lock (this) {
                ushort frameCode = (ushort)code;

                if (frameCode <= YdfConstants.MaxValidSin) {
                    OnSamples(frameCode, data, filePosition);
                }
                else if (code == YdfFrameCode.ComplexSampleStart) {
                    OnSampleStart(data, false, filePosition);
                }
                else if (code == YdfFrameCode.ComplexSampleEnd) {
                    OnSampleEnd(data, filePosition);
                }

                else if (code == YdfFrameCode.SpecialCodeStart) {
                    OnChildTable(data, filePosition);
                }
                else if (code == YdfFrameCode.ChildTableStart) {
                    OnChildTableStart(data, filePosition);
                }
                else if (code == YdfFrameCode.ChildTableEnd) {
                    OnChildTableEnd(data, filePosition);
                }

                else {
                    Error(filePosition, ErrorCode.Ydf_InvalidFrame);
                }
            }
        }

        private void OnSamples(ushort sin, ByteArrayView data, long filePosition) {
            //Handle burst samples: a single (nested) burst sample only
            if (state.InSample) {
                if (state.InBurst && sin == state.currentBurst.Structure.Sin) {
                    int sampleSize = state.currentBurst.Structure.TotalSampleSize;

                    // Burst data must be a whole number of burst rows, e.g. 24 bytes with 8-byte
                    // rows gives 3 rows, while 25 bytes is rejected.
                    if (data.Length % sampleSize != 0) {
                        Error(filePosition, ErrorCode.Ydf_InvalidFrame);
                        return;
                    }
                    else if (sin == 4) {
                        state.currentBurst.AddRawSamples(data);
                    }
                    else {
                        state.currentBurst.AddRawSamples(data);
                    }
                    return;
                }
                else if (complexSampleHandling == ComplexSampleHandling.Strict) {
                    state.Reset();
                    Error(filePosition, ErrorCode.Ydf_IncompleteSample);
                    return;
                }
            }
            YdfTable sampleTable = rootTables.GetBySinOrNull(sin);
            if (sampleTable == null) {
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            
            int size = sampleTable.Structure.TotalSampleSize;

            // A frame may carry several samples back to back, so its length must be a multiple of
            // the sample size.
            if (data.Length % size != 0) {
                Error(filePosition, ErrorCode.Ydf_InvalidFrame);
                return;
            }

            int sampleCount = data.Length / size;
            // In Relaxed mode a single sample may be the master of a complex sample whose bursts
            // arrived first, so it is matched by the sample number in its first 4 bytes.
            if (sampleCount == 1 && complexSampleHandling == ComplexSampleHandling.Relaxed) {
                uint sampleNumber = data.Read<uint>(0);
                // A different sample number means the buffered sample belongs elsewhere and is
                // discarded.
                if (state.currentMasterSample != null && state.currentMasterSampleNumber != sampleNumber) {
                    state.Reset();
                }

                if (state.currentMasterSample == null) {
                    NewSample(sin, sampleNumber, data[0, size], false, filePosition);
                }
                else {
                    // The sample was created from bursts alone, so its master bytes are filled in
                    // now.
                    state.currentMasterSample.RawData.Write(0, data[0, size]);
                }

                state.currentMasterSample = sampleTable.AddSample(state.currentMasterSample);
                state.currentMasterSampleNumber = sampleNumber;
                state.currentBurst = null;
                // The sample is added to the table right away, so it stays open with zero bursts
                // expected.
                state.expectedBurstCount = 0;
                state.receivedBurstCount = 0;

                if (masterSampleHandler != null) {
                    masterSampleHandler(state.currentMasterSample);
                }
            }
            else {
                // A multi-sample frame ends any open complex sample, and each sample is added and
                // reported separately.
                state.Reset();
                for (int i = 0; i < sampleCount; i++) {
                    ByteArrayView tableData = data.Range(i * size, size);
                    YdfSample sample = sampleTable.AddSample(tableData);
                    if (masterSampleHandler != null) {
                        masterSampleHandler(sample);
                    }
                }
            }
        }


        private void OnSampleStart(ByteArrayView data, bool dlebEncoded, long filePosition) {
            // The payload starts with a 1-byte sin and a 1-byte burst count, and the master sample
            // bytes follow.
            if (data.Length < 2) {
                Error(filePosition, ErrorCode.Ydf_InvalidFrame);
                return;
            }
            if (state.InSample) { //RELAX rule for TIMING sample start errors can happen!
                if (complexSampleHandling == ComplexSampleHandling.Strict) {
                    state.Reset();
                }
                else {
                    // Relaxed mode keeps the unfinished sample by committing it before the new one
                    // starts.
                    CompleteSample();
                }
            }

            byte sin = data.Read<byte>(0);
            byte burstCount = data.Read<byte>(1);

            NewSample(sin, 0, data[2, data.Length - 2], dlebEncoded, filePosition);
            state.expectedBurstCount = burstCount;
            return;
        }

        private void OnSampleEnd(ByteArrayView data, long filePosition) {
            if (!state.InSample) {
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            if (data.Length < 2) {
                Error(filePosition, ErrorCode.Ydf_InvalidFrame);
                return;
            }

            byte sin = data.Read<byte>(0);
            byte burstCount = data.Read<byte>(1);

            YdfSampleStructure structure = state.currentMasterSample.Structure;
            if (sin != structure.Sin) {
                state.Reset();
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            // The end frame may repeat the master bytes; they overwrite the start frame's copy
            // only when the length matches exactly.
            if (data.Length == structure.TotalSampleSize + 2) {
                state.currentMasterSample.RawData.Write(0, data[2, (int)structure.TotalSampleSize]);
            }

            // The sample is committed only if the announced, received and closing burst counts all
            // agree.
            if (burstCount != state.expectedBurstCount || burstCount != state.receivedBurstCount) {
                state.Reset();
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            CompleteSample();
        }


        private void OnChildTable(ByteArrayView data, long filePosition) {
            if (!state.InSample || state.InBurst) {
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            if (data.Length < 10) {
                Error(filePosition, ErrorCode.Ydf_InvalidFrame);
                return;
            }

            ctr = ReadChildTableRecord(data);
            if (ctr.parentSin != state.currentMasterSample.Structure.Sin) {
                state.Reset();
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            // A sample number of 0 means the number is unknown, so the parent number check is
            // skipped.
            if (state.currentMasterSampleNumber > 0
                && ctr.parentSampleNumber != state.currentMasterSampleNumber) {
                state.Reset();
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }

            // The 10-byte control record is stripped, leaving only burst rows.
            ByteArrayView tableData = data[10, data.Length - 10];
            data = tableData;

            YdfBurstData burstData = state.currentMasterSample.Bursts.GetBySinOrNull(ctr.sin);
            if (burstData == null) {
                Error(filePosition, ErrorCode.Ydf_InvalidSample);
                return;
            }
            int sampleSize = burstData.Structure.TotalSampleSize;
            if (data.Length % sampleSize != 0) {
                Error(filePosition, ErrorCode.Ydf_InvalidFrame, String.Format("Burst({0}): size mismatch (is {1}, expected {2}).",burstData.Name, data.Length, sampleSize));
                return;
            }
            burstData.AddRawSamples(data);
            // Each child table frame counts as one burst toward the end frame check.
            state.receivedBurstCount++;
        }


        private void OnChildTableStart(ByteArrayView data, long filePosition) {
            if (data.Length < 10) {
                Error(filePosition, ErrorCode.Ydf_InvalidFrame);
                return;
            }
            ctr = ReadChildTableRecord(data);

            // Strict mode requires an open master sample that matches the announced parent, with
            // no burst open.
            if (complexSampleHandling == ComplexSampleHandling.Strict) {
                if (!state.InSample || state.InBurst) {
                    Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                    return;
                }

                if (ctr.parentSin != state.currentMasterSample.Structure.Sin
                    || (state.currentMasterSampleNumber > 0  && ctr.parentSampleNumber != state.currentMasterSampleNumber)) {
                    Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                    return;
                }
            }

            else {
                //Handle complex sample errors
                if (!state.InSample
                    || state.currentMasterSample.Structure.Sin != ctr.parentSin
                    || state.currentMasterSampleNumber != ctr.parentSampleNumber
                ) {
                    // Relaxed mode starts a new master sample from the parent ids alone; its data
                    // can come later in a single sample frame.
                    state.Reset();

                    NewSample(ctr.parentSin, ctr.parentSampleNumber, null, false, filePosition);
                    YdfTable rootTable = rootTables.GetBySinOrNull(ctr.parentSin);
                    if (rootTable == null) {
                        Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                        return;
                    }
                    state.currentMasterSampleNumber = ctr.parentSampleNumber;
                    state.currentBurst = null;
                    state.expectedBurstCount = 0;
                    state.receivedBurstCount = 0;
                }

                else if (state.InBurst) {
                    // A burst left open is treated as closed and still counted.
                    state.currentBurst = null;
                    state.receivedBurstCount++;
                }
            }

            state.currentBurst = state.currentMasterSample.Bursts.GetBySinOrNull(ctr.sin);
            if (state.currentBurst == null) {
                Error(filePosition, ErrorCode.Ydf_InvalidSample);
                return;
            }
        }

        private void OnChildTableEnd(ByteArrayView data, long filePosition) {
            if (!state.InBurst) {
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            if (data.Length < 10) {
                Error(filePosition, ErrorCode.Ydf_InvalidFrame);
                return;
            }

            YdfChildTableControlRecord preCtr = ctr;

            ctr = ReadChildTableRecord(data);
            if (ctr.sin != state.currentBurst.Structure.Sin) {
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            if (state.currentMasterSampleNumber > 0
                && ctr.parentSampleNumber != state.currentMasterSampleNumber) {
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            // An end count that disagrees with the rows received is refused, unless the start
            // record gave 0.
            if (preCtr.sampleCount != 0
                && ctr.sampleCount != state.currentBurst.SampleCount) {
                Error(filePosition, ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }

            state.currentBurst = null;
            state.receivedBurstCount++;
        }

        internal static YdfChildTableControlRecord ReadChildTableRecord(ByteArrayView buffer) {
            return new YdfChildTableControlRecord() {
                sin = buffer.Read<ushort>(0),
                parentSin = buffer.Read<ushort>(2),
                parentSampleNumber = buffer.Read<uint>(4),
                sampleCount = buffer.Read<ushort>(8)
            };
        }

        private void NewSample(ushort sin, uint sampleNumber, long filePosition) {
            NewSample(sin, sampleNumber, null, false, filePosition);
        }

        /// <summary>
        /// A null data argument creates an empty sample with the given sample number; otherwise the
        /// number is read from the first 4 bytes of the sample.
        /// </summary>
        private void NewSample(ushort sin, uint sampleNumber, ByteArrayView data, bool dlebEncoded, long filePosition) {
            YdfTable table = rootTables.GetBySinOrNull(sin);
            if (table == null) {
                Error(filePosition, ErrorCode.Ydf_InvalidSample);
                return;
            }
            YdfSampleStructure structure = table.Structure;
            YdfSample sample = new YdfSample(structure);

            YdfSample ydfSamplePrevious = null;

            // Delta-encoded data is decoded against the last sample of the table.
            if (data != null) {
                if (dlebEncoded) {
                    ydfSamplePrevious = null;
                    if (table.SampleCount > 0) {
                        ydfSamplePrevious = table[table.SampleCount - 1];
                    }
                    if (decodeBuffer.Length < structure.TotalSampleSize) {
                        decodeBuffer = new ByteArrayView((int)structure.TotalSampleSize);
                    }
                    try {
                        DLeb.DLebCodec.DecodeSample(structure.DLebDescriptor, data, ydfSamplePrevious.RawData, decodeBuffer);
                        sample.RawData.Write(0, decodeBuffer.Range(0, (int)structure.TotalSampleSize));
                        sampleNumber = sample.RawData.Read<uint>(0);
                        
                    }
                    catch (C4Exception e) {
                        Error(filePosition, e.Code, e.Message);
                    }
                    catch (Exception e) {
                        Error(filePosition, ErrorCode.Ydf_DecodingError, e.Message);
                    }
                }
                else {
                    if (data.Length != structure.TotalSampleSize) {
                        Error(filePosition, ErrorCode.Ydf_InvalidSample);
                        return;
                    }
                    sample.RawData.Write(0, data, 0);
                    sampleNumber = sample.RawData.Read<uint>(0);
                }
            }

            state.prevMasterSample = ydfSamplePrevious;
            state.currentMasterSampleNumber = sampleNumber;
            state.currentMasterSample = sample;
            state.currentBurst = null;
            state.expectedBurstCount = -1;
        }

        /// <summary>
        /// Adds the open master sample to its root table, clears state, and passes the stored
        /// sample to the handler.
        /// </summary>
        private void CompleteSample() {
            YdfTable parentTable = rootTables.GetBySinOrNull(state.currentMasterSample.Structure.Sin);
            YdfSample newMasterSample = parentTable.AddSample(state.currentMasterSample);
            state.Reset();
            if (masterSampleHandler != null) {
                masterSampleHandler(newMasterSample);
            }
        }
    }
}
