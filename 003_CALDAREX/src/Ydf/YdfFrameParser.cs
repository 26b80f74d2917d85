/*
 * Stateful decoder that turns a stream of YDF frames into samples stored in the root tables. Frame
 * codes up to 199 are table sins carrying plain samples. The other codes mark out complex samples:
 * a start frame opens a master sample, child-table frames fill its bursts, and an end frame checks
 * the burst count and commits the sample to its table. ParserState carries the open master sample,
 * its number, the open burst and the burst counters from one call to the next, so frames must be
 * fed in stream order. Problems are reported to ErrorHandler, if one is set, and the offending
 * frame is skipped.
 */
using System;
using CALDAREX.Collections;

namespace CALDAREX.Ydf
{
    public class YdfFrameParser
    {
        /// <summary>
        /// Strict discards an open complex sample when an unexpected frame arrives. Relaxed also
        /// accepts master samples sent as ordinary one-sample frames, with their bursts sent as
        /// child tables.
        /// </summary>
        public enum ComplexSampleHandling
        {
            Strict = 0,
            Relaxed = 1
        }


        public class ParserState
        {
            internal YdfSample currentMasterSample = null;

            internal uint currentMasterSampleNumber = 0;
            internal YdfTableData currentBurst = null;
            /// <summary>
            /// -1 means no burst count has been announced; NewSample sets this. OnSampleStart
            /// stores the announced count, and the Relaxed paths use 0.
            /// </summary>
            internal int expectedBurstCount = -1;
            internal int receivedBurstCount = 0;

            public bool InSample { get { return currentMasterSample != null; } }
            /// <summary>
            /// A burst is only considered open while a master sample is also open.
            /// </summary>
            public bool InBurst { get { return currentBurst != null && currentMasterSample != null; } }

            public uint CurrentMasterSampleNumber { get { return currentMasterSampleNumber; } }
            public YdfSample CurrentMasterSample { get { return currentMasterSample; } }
            public YdfTableData CurrentBurst { get { return currentBurst; } }

            public void Reset()
            {
                currentMasterSample = null;
                currentMasterSampleNumber = 0;
                currentBurst = null;
                expectedBurstCount = -1;
                receivedBurstCount = 0;
            }
        };

        YdfTable[] rootTables;
        YdfFrameParser.ComplexSampleHandling complexSampleHandling;
        IErrorHandler errorHandler;


        public IErrorHandler ErrorHandler
        { 
            get { return errorHandler; }
            set { errorHandler = value; }
        }

        private void Error(ErrorCode code)
        {
            Error(code, "");
        }

        /// <summary>
        /// Without a handler, errors are dropped silently; a null or empty message is replaced by
        /// the name of the error code.
        /// </summary>
        private void Error(ErrorCode code, string message)
        {
            if (errorHandler != null)
            {
                if(message == null || message == "")
                {
                    message = code.ToString();
                }
                errorHandler.Error((uint)code, message);
            }
        }
        

        public YdfFrameParser(YdfTable[] rootTables) : this(rootTables, YdfFrameParser.ComplexSampleHandling.Strict)
        {
        }

        /// <summary>
        /// The most recent child-table control record, overwritten by every ReadChildTableRecord
        /// call.
        /// </summary>
        YdfFrameParser.YdfChildTableControlRecord ctr = new YdfFrameParser.YdfChildTableControlRecord();

        internal ParserState state = new ParserState();

        public YdfFrameParser(YdfTable[] rootTables, YdfFrameParser.ComplexSampleHandling complexSampleHandling)
        {
            this.rootTables = rootTables;
            this.complexSampleHandling = complexSampleHandling;
            this.state.Reset();
        }

        public ParserState State { get { return state; } }

        public YdfTable[] RootTables { get { return rootTables; } }

        public void ParseYdfFrame(YdfFrameCode code, ByteArrayView data)
        {
            ParseYdfFrame(code, data, 0);
        }

        /// <summary>
        /// Codes 0 to 199 are table sins and go to OnSamples; every other code must be one of the
        /// complex-sample codes, or it is reported as Ydf_InvalidFrame.
        /// </summary>
        public void ParseYdfFrame(YdfFrameCode code, ByteArrayView data, long filePosition)
        {
            ushort sin = (ushort)code;
            if (sin <= 199)
            {
                OnSamples(sin, data);
            }
            else if (code == YdfFrameCode.ComplexSampleStart)
            {
                OnSampleStart(data);
            }
            else if (code == YdfFrameCode.ComplexSampleEnd)
            {
                OnSampleEnd(data);
            }
            else if (code == YdfFrameCode.ChildTable)
            {
                OnChildTable(data);
            }
            else if (code == YdfFrameCode.ChildTableStart)
            {
                OnChildTableStart(data);
            }
            else if (code == YdfFrameCode.ChildTableEnd)
            {
                OnChildTableEnd(data);
            }
            else
            {
                Error(ErrorCode.Ydf_InvalidFrame);
            }
        }

        private void OnSamples(ushort sin, ByteArrayView data)
        {
            if (state.InSample)
            {
                // A plain frame whose sin matches the open burst is appended to that burst, split
                // into fixed-size samples. For example, 48 bytes with a sample size of 16 give 3
                // samples.
                if (state.InBurst && sin == state.currentBurst.Sin)
                {
                    // this is possible!
                    int sampleSize = state.currentBurst.Structure.TotalSampleSize;
                    if (data.Size % sampleSize != 0)
                    {
                        // The payload must be a whole multiple of the sample size; otherwise the
                        // whole frame is rejected and nothing is appended.
                        Error(ErrorCode.Ydf_InvalidFrame);
                        return;
                    }
                    int sampleCount = data.Size / sampleSize;
                    for (int i = 0; i < sampleCount; i++)
                    {
                        var slice = data.Range(i * sampleSize, sampleSize);
                        var view = state.currentBurst.AddSampleAndReturnDataView();
                        view.DataBuffer.Write(0, slice);
                    }
                    return;
                }
                else if (complexSampleHandling == ComplexSampleHandling.Strict)
                {
                    // In Strict mode, any other plain frame arriving during a complex sample
                    // discards the uncommitted master along with the frame itself. In Relaxed
                    // mode, execution falls through and the frame is handled as an ordinary one.
                    state.Reset();
                    Error(ErrorCode.Ydf_IncompleteSample);
                    return;
                }
            }

            YdfTable table = this.rootTables.GetBySinOrNull(sin);
            if (table == null)
            {
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            else
            {
                int sampleSize = table.Structure.TotalSampleSize;
                if (data.Size % sampleSize != 0)
                {
                    Error(ErrorCode.Ydf_InvalidFrame);
                    return;
                }
                int sampleCount = data.Size / sampleSize;

                // note: in relaxed mode it is possible to get main samples as samples and 
                // burst as child tables.
                if (sampleCount == 1 && complexSampleHandling == ComplexSampleHandling.Relaxed)
                {
                    uint sampleNumber = data.Read<uint>(0);
                    if (state.currentMasterSample != null
                        && state.currentMasterSampleNumber != sampleNumber)
                    {
                        state.Reset();
                    }
                    if (state.currentMasterSample == null)
                    {
                        NewSample(sin, sampleNumber, data[0, sampleSize]);
                    }
                    else
                    {
                        state.currentMasterSample.DataBuffer.Write(0, data[0, sampleSize]);
                    }
                    state.currentMasterSample = table.AddSample(state.currentMasterSample);
                    state.currentMasterSampleNumber = sampleNumber;
                    state.currentBurst = null;
                    state.expectedBurstCount = 0;
                    state.receivedBurstCount = 0;
                }
                else
                {
                    // Plain multi-sample frames close any open complex state; each slice becomes a
                    // new row through table.NewSample.
                    state.Reset();
                    for (int i = 0; i < sampleCount; i++)
                    {
                        var slice = data.Range(i * sampleSize, sampleSize);
                        var sample = table.NewSample();
                        sample.DataBuffer.Write(0, slice);
                    }
                }
            }
        }

        /// <summary>
        /// Payload layout: byte 0 is the master sin, byte 1 is the announced burst count, and the
        /// remaining bytes are the master sample data. An already open sample is discarded in
        /// Strict mode and committed first in Relaxed mode.
        /// </summary>
        private void OnSampleStart(ByteArrayView data)
        {
            if(state.InSample)
            {
                if (complexSampleHandling == ComplexSampleHandling.Strict)
                {
                    state.Reset();
                }else //relaxed:
                {
                    CompleteSample();
                }
            }

            byte sin = data.Read<byte>(0);
            byte burstCount = data.Read<byte>(1);
            // NewSample requires the data length to equal the table's sample size and takes the
            // sample number from the data's first 4 bytes.
            NewSample(sin, 0, data[2,data.Length -2]);

            state.expectedBurstCount = burstCount;
        }


        /// <summary>
        /// end sample frame received.
        /// </summary>
        private void OnSampleEnd(ByteArrayView data)
        {
            if (!state.InSample)
            {
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }

            byte sin = data.Read<byte>(0);
            byte burstCount = data.Read<byte>(1);

            YdfSampleStructure structure = state.currentMasterSample.Structure;

            if(sin != structure.Sin)
            {
                state.Reset();
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }

            if (data.Length == structure.TotalSampleSize + 2)
            {
                state.currentMasterSample.DataBuffer.Write(0, data[2, (int)structure.TotalSampleSize]);
            }

            // The sample is committed only when the end count equals both the announced and the
            // received burst counts. For example, a start announcing 2, two bursts received and an
            // end stating 2 will commit; any mismatch discards the sample.
            if(burstCount != state.expectedBurstCount || burstCount != state.receivedBurstCount)
            {
                state.Reset();
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }

            // we are done.
            CompleteSample();
        }


        /// <summary>
        /// Handles a burst delivered in one frame: a 10-byte control record followed by the burst's
        /// sample data. It needs an open master sample with no burst open.
        /// </summary>
        private void OnChildTable(ByteArrayView data)
        {
            if (!state.InSample || state.InBurst)
            {
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            ReadChildTableRecord(data);

            // child table should belong to current sample
            if (ctr.parentSin != state.currentMasterSample.Structure.Sin)
            {
                state.Reset();
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }

            // verify sample number.
            if (state.currentMasterSampleNumber > 0 && ctr.parentSampleNumber != state.currentMasterSampleNumber)
            {
                state.Reset();
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }

            // Skips the control record (two ushorts, a uint and a ushort, 10 bytes in all); the
            // rest of the frame is burst sample data.
            data = data[
            sizeof(uint) + 3 * sizeof(ushort), data.Length - (3 * sizeof(ushort) + sizeof(uint))];

            YdfTableData structure = state.currentMasterSample.Bursts.GetBySinOrNull(ctr.sin);
            if (structure == null)
            {
                Error(ErrorCode.Ydf_InvalidSample);
                return;
            }

            int sampleSize = structure.Structure.TotalSampleSize;
            if (data.Size % sampleSize != 0)
            {
                Error(ErrorCode.Ydf_InvalidFrame);
                return;
            }
            int sampleCount = data.Size / sampleSize;
            for (int i = 0; i < sampleCount; i++)
            {
                var slice = data.Range(i * sampleSize, sampleSize);
                var view = structure.AddSampleAndReturnDataView();
                view.DataBuffer.Write(0, slice);
            }
            structure.ShrinkMemory();
            // Each accepted child-table frame counts as one burst toward the total checked in
            // OnSampleEnd.
            state.receivedBurstCount++;
        }

        /// <summary>
        /// Opens a burst, so that following plain frames with the burst's sin are appended to it by
        /// OnSamples. Strict mode requires an open sample with no burst open and a matching parent.
        /// Relaxed mode starts a fresh master without data whenever no sample is open or the parent
        /// differs. If a burst is already open in Relaxed mode, it is closed implicitly and
        /// counted.
        /// </summary>
        private void OnChildTableStart(ByteArrayView data)
        {
            ReadChildTableRecord(data);

            if(this.complexSampleHandling != ComplexSampleHandling.Relaxed)
            {

                // child table start should belong to current sample
                if (!state.InSample || state.InBurst)
                {
                    Error(ErrorCode.Ydf_OutOfSequenceFrame);
                    return;
                }

                // must belong to current sample/burst
                if (ctr.parentSin != state.currentMasterSample.Structure.Sin ||
                    (state.currentMasterSampleNumber > 0 && ctr.parentSampleNumber != state.currentMasterSampleNumber))
                {
                    Error(ErrorCode.Ydf_OutOfSequenceFrame);
                    return;
                }
            
            }else
            {
                if(!state.InSample
                    || state.currentMasterSample.Structure.Sin != ctr.parentSin
                    || state.currentMasterSampleNumber != ctr.parentSampleNumber)
                {
                    state.Reset();
                    this.NewSample(ctr.parentSin, ctr.parentSampleNumber, null);
                    YdfTable table = rootTables.GetBySinOrNull(ctr.parentSin);
                    if (table == null)
                    {
                        Error(ErrorCode.Ydf_OutOfSequenceFrame);
                        return;
                    }
                    state.currentMasterSampleNumber = ctr.parentSampleNumber;
                    state.currentBurst = null;
                    state.expectedBurstCount = 0;
                    state.receivedBurstCount = 0;
                }
                else if(state.InBurst)
                {
                    state.currentBurst = null;
                    state.receivedBurstCount++;
                }
            }

            // The burst is looked up among the master's Bursts by the child sin; when no burst has
            // that sin, no burst is left open.
            state.currentBurst = state.currentMasterSample.Bursts.GetBySinOrNull(ctr.sin);
            if (state.currentBurst == null)
            {
                Error(ErrorCode.Ydf_InvalidSample);
                return;
            }
            return;
        }

        /// <summary>
        /// Closes the open burst after checking its sin and parent sample number. When the start
        /// record announced a sample count other than 0, it also checks that the end record's count
        /// equals the samples actually collected. A failed check leaves the burst open.
        /// </summary>
        private void OnChildTableEnd(ByteArrayView data)
        {
            if (!state.InBurst)
            {
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }

            // The struct is copied by value, so the start record is kept here before
            // ReadChildTableRecord overwrites ctr.
            YdfChildTableControlRecord lastCtr = ctr;
            ReadChildTableRecord(data);
            if (ctr.sin != state.currentBurst.Sin)
            {
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }
            if (state.currentMasterSampleNumber > 0 && ctr.parentSampleNumber != state.currentMasterSampleNumber)
            {
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;
            }


            if (lastCtr.sampleCount != 0 && ctr.sampleCount != state.currentBurst.SampleCount)
            {
                // mismatch in sample count 
                Error(ErrorCode.Ydf_OutOfSequenceFrame);
                return;

            }
            state.currentBurst.ShrinkMemory();
            state.currentBurst = null;
            state.receivedBurstCount++;
            return;
        }


        /// <summary>
        /// Start a new master sample for the respective table.
        /// </summary>
        private void NewSample(ushort sin, uint sampleNumber)
        {
            NewSample(sin, sampleNumber, null);
        }

        /// <summary>
        /// Builds a new master sample for the root table with this sin. When data is given, its
        /// length must equal the sample size, and its first uint overrides sampleNumber. On any
        /// error the state is left unchanged. receivedBurstCount is not reset here; callers take
        /// care of that.
        /// </summary>
        private void NewSample(ushort sin, uint sampleNumber, ByteArrayView data)
        {
            YdfTable table = rootTables.GetBySinOrNull(sin);
            if (table == null)
            {
                Error(ErrorCode.Ydf_InvalidSample);
                return;
            }
            YdfSampleStructure structure = table.Structure;
            YdfSample sample = new YdfSample(structure);
            if (data != null)
            {
                if (data.Length != structure.TotalSampleSize)
                {
                    Error(ErrorCode.Ydf_InvalidSample);
                    return;
                }
                sample.DataBuffer.Write(0, data);
                sampleNumber = sample.DataBuffer.Read<uint>(0);
            }
            state.currentMasterSampleNumber = sampleNumber;
            state.currentMasterSample = sample;
            state.currentBurst = null;
            state.expectedBurstCount = -1;
        }

        /// <summary>
        /// Adds the open master sample to its root table, found again by sin, and clears all parser
        /// state; a master sample must be open when this is called.
        /// </summary>
        private void CompleteSample()
        {
            YdfTable table = rootTables.GetBySinOrNull(state.currentMasterSample.Structure.Sin);
            table.AddSample(state.currentMasterSample);

            state.Reset();
        }

        /// <summary>
        /// Wire layout: sin at offset 0, parentSin at 2, parentSampleNumber at 4 and sampleCount at
        /// 8.
        /// </summary>
        struct YdfChildTableControlRecord
        {
            internal ushort sin;
            internal ushort parentSin;
            internal uint parentSampleNumber;
            internal ushort sampleCount;
        };

        private void ReadChildTableRecord(ByteArrayView data)
        {
            ctr.sin = data.Read<ushort>(0);
            ctr.parentSin = data.Read<ushort>(2);
            ctr.parentSampleNumber = data.Read<uint>(4);
            ctr.sampleCount = data.Read<ushort>(8);
        }

    }
}
