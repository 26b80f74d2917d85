/*
 * Reassembles sample frames that arrive split into numbered S-frames, and asks the sender again
 * for the missing pieces. ParseSFrame files each S-frame under its sample frame id in openSamples,
 * adding empty placeholders for skipped ids, and hands back complete frames from the head in id
 * order. GetFrameRequests builds request packets for incomplete frames and keeps at most
 * maxOpenRequests outstanding in openRequests. OnFrameResponsePacket drops answered requests, and
 * when no response arrives within requestTimeout, all outstanding requests are dropped so they can
 * be sent again. The three entry points lock on the parser instance.
 */
using CALDAREX.Collections;
using CALDAREX.Ycp;
using CALDAREX.Ydf;
using CALDAREX.Yss;
using CALDAREX.Peldetro;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
namespace CALDAREX.SessionModel.Readers {
    public class Yss2RealtimeFrameParser {
        private YdfTable[] rootTables;
        /// <summary>
        /// Holds frames with consecutive ids starting at the head; GetSampleOrNull and
        /// DiscardOlderItems compute positions as id minus head id and rely on this.
        /// </summary>
        private Yss2RealtimeFrameParser.SampleFrameQueue openSamples = new Yss2RealtimeFrameParser.SampleFrameQueue();
        /// <summary>
        /// Holds the frames a request packet was issued for; its count caps how many new requests
        /// are built.
        /// </summary>
        private Yss2RealtimeFrameParser.SampleFrameQueue openRequests = new Yss2RealtimeFrameParser.SampleFrameQueue();
        private const int maxOpenSampleFrames = 3600;
        private const int maxOpenRequests = 3;
        private readonly TimeSpan requestTimeout = TimeSpan.FromSeconds(10.0);
        /// <summary>
        /// Starts far in the past, so the first GetFrameRequests call already counts as timed out
        /// and begins with an empty request queue.
        /// </summary>
        private DateTime lastResponseTime = new DateTime(2000, 1, 1);
        /// <summary>
        /// The highest id added to openSamples. It stays 0 until the first frame arrives, and while
        /// it is 0 no placeholders are created.
        /// </summary>
        private uint lastTrackedSampleId;
        /// <summary>
        /// When false, each new sample frame id drops all open frames, so only the newest frame is
        /// kept and no placeholders are created.
        /// </summary>
        private bool trackMissingSamples = true;
        private ErrorHandler errorHandler;

        public Yss2RealtimeFrameParser(YdfTable[] rootTables) {
            this.rootTables = rootTables;
        }

        public YdfTable[] RootTables {
            get {
                return this.rootTables;
            }
        }

        public bool TrackMissingSamples {
            get {
                return this.trackMissingSamples;
            }
            set {
                this.trackMissingSamples = value;
            }
        }

        public ErrorHandler ErrorHandler {
            get {
                return this.errorHandler;
            }
            set {
                this.errorHandler = value;
            }
        }

        public Yss2RealtimeFrameParser.SampleFrameQueue Queue {
            get {
                return this.openSamples;
            }
        }


        /// <summary>
        /// Returns null rather than an empty list when no frame completed. A new id may discard or
        /// pad the queue before its S-frame is stored.
        /// </summary>
        public List<YdfSampleFrame> ParseSFrame(YdfFrameCode code, ByteArrayView data) {
            lock (this) {
                YdfSFrame sframe = new YdfSFrame(code, data);

                Yss2RealtimeFrameParser.SampleFrame sampleFrame = this.openSamples.GetSampleOrNull(sframe.SampleFrameId);
                if (sampleFrame == null) {
                    // Ids that are neither in the queue nor above the last tracked id were already
                    // emitted or discarded, so the S-frame is dropped.
                    if (sframe.SampleFrameId <= this.lastTrackedSampleId) {
                        System.Diagnostics.Trace.WriteLine(string.Format("RealtimeFrameParser: Old sample frame (id={0},frame={1}) ignored.", sframe.SampleFrameId, sframe.FrameIndex));
                        return null;
                    }


                    // The subtraction cannot wrap, because the id is above lastTrackedSampleId
                    // here. For example, last 100 and new 3801 give a gap of 3701, above 3600, so
                    // the queue is cleared instead of padded with 3700 placeholders.
                    bool frameGapTooLarge = (sframe.SampleFrameId - this.lastTrackedSampleId) > maxOpenSampleFrames;
                    if (frameGapTooLarge && this.openSamples.Count > 0) {
                        System.Diagnostics.Trace.WriteLine(string.Format("RealtimeFrameParser: New sample frame (id={0},frame={1}) caused buffer discard (id={2} count={3}).", new object[] { sframe.SampleFrameId, sframe.FrameIndex, this.openSamples[0].SampleFrameId, this.openSamples.Count }));
                        this.openSamples.DiscardOlderItems(uint.MaxValue);
                    }

                    if (!trackMissingSamples) {
                        // discard old frame
                        openSamples.DiscardOlderItems(uint.MaxValue);
                    }



                    if (this.lastTrackedSampleId != 0 && !frameGapTooLarge && trackMissingSamples) {
                        // Creates a placeholder for each skipped id. For example, last 100 and new
                        // 103 add 101 and 102 before 103, keeping ids consecutive and letting
                        // GetFrameRequests ask for them.
                        for (uint i = this.lastTrackedSampleId + 1; i != sframe.SampleFrameId; ++i) {
                            sampleFrame = new Yss2RealtimeFrameParser.SampleFrame(i);
                            this.openSamples.Add(sampleFrame);
                        }
                    }

                    sampleFrame = new Yss2RealtimeFrameParser.SampleFrame(sframe.SampleFrameId);
                    this.openSamples.Add(sampleFrame);


                    this.lastTrackedSampleId = sampleFrame.SampleFrameId;
                }



                sampleFrame.AddFrame(sframe);
                List<YdfSampleFrame> list = null;



                // Emits only from the head and stops at the first incomplete frame, so frames come
                // out in id order and a later complete frame waits for earlier ones.
                while (this.openSamples.Count > 0) {
                    sampleFrame = this.openSamples[0];


                    if (sampleFrame == null) {
                        this.openSamples.RemoveFirst();
                    }
                    else {
                        if (!sampleFrame.IsComplete) {
                            break;
                        }



                        try {
                            sampleFrame.Parse(this.rootTables);


                            if (list == null) {
                                list = new List<YdfSampleFrame>();
                            }



                            list.Add(sampleFrame);
                        }
                        catch (Exception ex) {
                            System.Diagnostics.Trace.WriteLine(string.Format("SampleFrame(id={0}) failed to parse: {1}", sampleFrame.SampleFrameId, ex.Message));
                        }

                        // Removal happens after success or failure, so a frame that fails to parse
                        // is only logged and cannot block the frames behind it.
                        this.openSamples.RemoveFirst();
                    }



                }
                return list;
            }
        }

        public List<YcpPacket> GetFrameRequests() {
            lock (this) {
                // Returns null when nothing is open, otherwise a list that may be empty.
                int count = this.openSamples.Count;
                if (count < 1) {
                    return null;
                }
                Yss2RealtimeFrameParser.SampleFrame last = this.openSamples.Last;
                DateTime timeoutLimit = DateTime.Now.Subtract(this.requestTimeout);
                // If no response came within requestTimeout, every outstanding request is dropped
                // and its flag cleared by DiscardOlderItems, so those frames can be requested
                // again. Resetting lastResponseTime starts a new timeout period.
                if (lastResponseTime < timeoutLimit) {
                    Trace.WriteLine(string.Format("RealtimeFrameParser: re-send Request timeout. Discarding {0} requests.", openRequests.Count));
                    openRequests.DiscardOlderItems(uint.MaxValue);
                    lastResponseTime = DateTime.Now;
                }

                List<YcpPacket> list = new List<YcpPacket>();


                foreach (Yss2RealtimeFrameParser.SampleFrame sampleFrame in this.openSamples) {
                    // Stops once maxOpenRequests requests are outstanding, counting those added
                    // during this loop.
                    if (this.openRequests.Count >= maxOpenRequests)
                        break;

                    if (sampleFrame.IsComplete) continue;

                    if (sampleFrame.IsOpenRequest) continue;


                    // The newest frame gets includeBackFrames false unless no S-frame has reached
                    // it within requestTimeout; every older incomplete frame gets true.
                    bool includeBackFrames = sampleFrame != last;
                    if (!includeBackFrames && sampleFrame.LastFrameTime < timeoutLimit) {
                        includeBackFrames = true;
                    }


                    YcpPacket ycpPacket = sampleFrame.CreateRequestPacket(includeBackFrames);
                    // A null packet means nothing was missing, so the frame is not counted as
                    // requested.
                    if (ycpPacket != null) {
                        this.openRequests.Add(sampleFrame);
                        list.Add(ycpPacket);
                    }
                }
                return list;
            }
        }

        internal void OnFrameResponsePacket(YcpPacket packet) {
            // The payload starts with a uint sample frame id and a ushort count, both read before
            // the lock is taken.
            uint sampleFrameId = packet.Data.Read<uint>();
            ushort count = packet.Data.Read<ushort>();
            lock (this) {
                // Drops requests from the head of openRequests through the position of this id,
                // counted as id minus head id.
                this.openRequests.DiscardOlderItems(sampleFrameId);
                this.lastResponseTime = DateTime.Now;
                if (count == 0) {
                    Trace.WriteLine(string.Format("RealtimeFrameParser: old frames not available (id={0}). Discarding ...", sampleFrameId));
                    // A count of 0 discards open frames through id + 10. For example, head 500 and
                    // id 503 remove 14 frames, or all of them if fewer are queued.
                    openSamples.DiscardOlderItems(sampleFrameId + 10);
                }
            }
        }

        private void Error(ErrorCode code, string message) {
            if (message == null || message == "") {
                message = code.ToString();
            }

            if (this.errorHandler != null) {
                this.errorHandler(new ErrorInfo(code, message));
            }
        }

        public class SampleFrame : YdfSampleFrame {
            private bool openRequest;
            private DateTime requestTime = new DateTime(2000, 1, 1);
            private DateTime lastFrameTime = new DateTime(2000, 1, 1);

            public SampleFrame(uint sampleFrameId)
                : base(sampleFrameId) {
            }

            /// <summary>
            /// The payload holds the uint sample frame id, then either a single ushort 0 when no
            /// S-frame of this sample has arrived, or the indices from GetIndicesOfMissingFrames.
            /// Returns null without marking a request when the frame is complete or no index is
            /// missing.
            /// </summary>
            public YcpPacket CreateRequestPacket(bool includeBackFrames = true) {
                YdfSampleFrame sampleFrame = this;


                if (sampleFrame.IsComplete) return null;

                YcpPacket pckt = new YcpPacket((byte)YcpPacketType.Yss2Packet, (byte)Yss2PacketType.RequestFrames, 0);
                pckt.Data.Write(sampleFrame.SampleFrameId);



                if (sampleFrame.FrameCount == 0) {
                    pckt.data.Write<ushort>(0);
                }
                else {
                    List<ushort> indices = sampleFrame.GetIndicesOfMissingFrames(includeBackFrames);
                    if (indices == null || indices.Count == 0) {
                        return null;
                    }

                    foreach (ushort index in indices) {
                        pckt.Data.Write(index);
                    }
                }

                requestTime = System.DateTime.Now;
                openRequest = true;

                return pckt;
            }


            /// <summary>
            /// Hides rather than overrides the base method, so the arrival time is recorded only
            /// when it is called through a SampleFrame reference, as ParseSFrame does.
            /// </summary>
            public new void AddFrame(YdfSFrame frame) {
                base.AddFrame(frame);
                lastFrameTime = System.DateTime.Now;
            }

            public bool IsOpenRequest {
                get { return openRequest; }
            }



            public DateTime LastFrameTime {
                get { return lastFrameTime; }
            }

            public DateTime RequestTime {
                get { return requestTime; }
            }

            /// <summary>
            /// Called for each frame that DiscardOlderItems removes from either queue, so a
            /// discarded request no longer blocks a new one.
            /// </summary>
            internal void CloseRequest() {
                this.requestTime = new DateTime(2000, 1, 1);
                this.openRequest = false;
            }
        }

        public class SampleFrameQueue : IEnumerable<Yss2RealtimeFrameParser.SampleFrame> {
            private List<Yss2RealtimeFrameParser.SampleFrame> frames = new List<Yss2RealtimeFrameParser.SampleFrame>();

            public int Count {
                get {
                    return this.frames.Count;
                }
            }

            public SampleFrame this[int index] {
                get {
                    return this.frames[index];
                }
            }

            public IEnumerator<Yss2RealtimeFrameParser.SampleFrame> GetEnumerator() {
                return this.frames.GetEnumerator();
            }

            System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() {
                return this.frames.GetEnumerator();
            }

            public void Add(Yss2RealtimeFrameParser.SampleFrame sampleFrame) {
                this.frames.Add(sampleFrame);
            }

            public void RemoveFirst() {
                this.frames.RemoveAt(0);
            }

            public Yss2RealtimeFrameParser.SampleFrame GetSampleOrNull(uint sampleId) {
                int count = this.frames.Count;
                if (count == 0) {
                    return null;
                }
                Yss2RealtimeFrameParser.SampleFrame head = this.frames[0];



                // Subtracts as unsigned 64-bit values, then truncates to int, so an id just below
                // the head becomes a small negative index. With head 100, id 98 gives -2, and id
                // 105 with 3 frames queued gives 5; both return null.
                int index = (int)((ulong)sampleId - (ulong)head.SampleFrameId);
                if (index >= this.frames.Count || index < 0) {
                    return null;
                }
                return this.frames[index];
            }

            public void Clear() {
                this.frames.Clear();
            }

            internal void DiscardOlderItems(uint lastOldSampleFrameId) {
                int count = this.frames.Count;
                if (count == 0) {
                    return;
                }
                int lastIndex = 0;
                int removeCount = count;
                // uint.MaxValue removes everything; any other id removes through that id
                // inclusive. For example, head 100 with five frames and id 102 removes 3, and an
                // id below the head removes none.
                if (lastOldSampleFrameId != uint.MaxValue) {
                    Yss2RealtimeFrameParser.SampleFrame head = this.frames[0];



                    lastIndex = (int)((ulong)lastOldSampleFrameId - (ulong)head.SampleFrameId);
                    if (lastIndex < 0) {
                        return;
                    }
                    else {
                        removeCount = lastIndex + 1;
                        if (removeCount >= this.frames.Count) {
                            removeCount = this.frames.Count;
                        }
                    }
                }
                for (int i = 0; i < removeCount; i++) {

                    this.frames[i].CloseRequest();
                }
                this.frames.RemoveRange(0, removeCount);
            }

            public Yss2RealtimeFrameParser.SampleFrame Last {
                get {
                    if (this.frames.Count <= 0) {
                        return null;
                    }
                    return this.frames[this.frames.Count - 1];
                }
            }
        }
    }
}
