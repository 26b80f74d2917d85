/*
 * Turns the raw bytes of an ICommunicationStream into YcpPacket objects, one at a time.
 * InternalRead reads up to 1024 bytes into inRawBuffer and passes them byte by byte to ParseByte.
 * ParseByte is a state machine that either collects a framed packet between a start flag and an
 * end flag, unescaping as it goes, or collects raw text up to a carriage return as an ASCII
 * packet. CheckAndCreateYcpPacket validates the length and checksum of framed packets. A finished
 * packet is parked in readyPacket and parsing stops until GetPacket takes it, so any unread bytes
 * stay in the raw buffer for the next call. Shared state is changed under lock(this).
 */
using CALDAREX;
using System;
using System.IO;
using System.Threading;
using CALDAREX.IO;

namespace CALDAREX.Ycp
{
    /// <summary>
    /// Decodes YCP byte stream into YcpPackets
    /// </summary>
    class YcpLowLevelReader
    {
        /// <summary>
        /// Largest chunk taken from the stream per read.
        /// </summary>
        private const int YCP_IN_RAW_BUFFER_SIZE = 1024;
        /// <summary>
        /// Capacity of inBuffer. When this many bytes pile up without a frame end or CR, ParseByte
        /// drops the partial data.
        /// </summary>
        private const int YCP_MAX_RX_PACKET_PLUS_WRAP = 16392;

        byte[] inRawBuffer = new byte[YCP_IN_RAW_BUFFER_SIZE];
        byte[] inBuffer = new byte[YCP_MAX_RX_PACKET_PLUS_WRAP];

        ICommunicationStream commStream;

        //Parser State variables
        enum ParserState { NotStarted = 0, YcpPacket = 1, RawBinary = 2 };
        /// <summary>
        /// parserState, bytesReady and unescapeNextCharacter describe the packet in progress, and
        /// ResetState clears all three together.
        /// </summary>
        ParserState parserState = ParserState.NotStarted;
        int bytesReady = 0;
        bool unescapeNextCharacter = false;
        DateTime packetStartTime;

        /// <summary>
        /// Read position within the last chunk. Bytes after a completed packet wait here for the
        /// next InternalRead call.
        /// </summary>
        int rawBufferByteCount = 0;
        int rawBufferReadPos = 0;
        YcpPacket readyPacket = null;

        public ICommunicationStream Stream {
            get {
                return commStream;
            }
            set {
                // Switching streams drops the pending packet, the parser state and the buffered
                // bytes, and drains the new stream's input, so no stale bytes get parsed.
                lock (this) {
                    commStream = null;
                    readyPacket = null;
                    ResetState();
                    rawBufferByteCount = rawBufferReadPos = 0;
                    commStream = value;
                    if (commStream != null) {
                        commStream.ClearReadBuffer();
                    }
                }
            }
        }

        bool ignoreYcpPackets = false;
        internal bool IgnoreYcpPackets {
            get {
                return ignoreYcpPackets;
            }
            set {
                // While set, the start flag is not recognised, so framed traffic goes down the
                // raw-text path. Changing the flag drops any partial packet.
                lock (this) {
                    ignoreYcpPackets = value;
                    ResetState();
                }
            }
        }

        public bool WaitForPacket(int timeoutMs, System.Threading.WaitHandle abortEvent = null) {
            // A zero timeout means a single non-blocking read.
            if (timeoutMs == 0) {
                return Read();
            }
            var tickTimeout = Environment.TickCount;
            do {
                lock (this) {
                    // Each pass first parses leftover bytes, then parses again if the stream
                    // reports data, checks the abort event, and only then waits briefly for new
                    // bytes.
                    if (InternalRead()) {
                        return true;
                    }
                    var stream = commStream;
                    if (stream == null) {
                        return false;
                    }
                    if (stream.BytesInReadBuffer > 0) {
                        if (InternalRead()) {
                            return true;
                        }
                    }
                    if (abortEvent != null && abortEvent.WaitOne(0)) {
                        throw new C4Exception(ErrorCode.Aborted, "User abort");
                    }
                    stream.WaitForData(1, 1);
                }
            } while (Environment.TickCount - tickTimeout < timeoutMs);
            // One last read after the timeout catches bytes that arrived during the final wait.
            return Read();
        }

        public bool Read() {
            return InternalRead();
        }

        /// <summary>
        /// Returns true if a packet is ready. It finishes the leftover raw bytes first, then reads
        /// at most one new chunk. A partial packet keeps its state across calls and is completed by
        /// later reads.
        /// </summary>
        bool InternalRead() {
            if (commStream == null) {
                return false;
            }
            // An unfetched packet blocks further parsing, so packets are never overwritten.
            if (readyPacket != null) {
                return true;
            }

            lock (this) {
                // IF WE GET HERE, WE KNOW THAT WE DON'T HAVE A READY PACKET IN [this]
                while (rawBufferReadPos < rawBufferByteCount) {
                    byte c = inRawBuffer[rawBufferReadPos];
                    rawBufferReadPos++;
                    readyPacket = ParseByte(c);
                    if (readyPacket != null) {
                        // We have a packet, time to stop reading
                        return true;
                    }
                }
                int bytesToRead = commStream.BytesInReadBuffer;
                if (bytesToRead > YCP_IN_RAW_BUFFER_SIZE) {
                    bytesToRead = YCP_IN_RAW_BUFFER_SIZE;
                }
                if (bytesToRead > 0) {
                    bytesToRead = commStream.ReadBuffer(inRawBuffer, 0, bytesToRead);
                }
                rawBufferReadPos = 0;
                rawBufferByteCount = bytesToRead;
                while (rawBufferReadPos < rawBufferByteCount) {
                    byte c = inRawBuffer[rawBufferReadPos];
                    rawBufferReadPos++;
                    readyPacket = ParseByte(c);
                    if (readyPacket != null) {
                        // We have a packet, time to stop reading
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Hands over the ready packet and clears the slot. Returns null when there is none.
        /// </summary>
        public YcpPacket GetPacket() {
            lock (this) {
                YcpPacket pkt = readyPacket;
                readyPacket = null;
                return pkt;
            }
        }

        public void ClearReadBuffer() {
            lock (this) {
                readyPacket = null;
                ResetState();
                rawBufferByteCount = rawBufferReadPos = 0;
                if (commStream != null) {
                    commStream.ClearReadBuffer();
                }
            }
        }

        int rxBytePos = 0;

        YcpPacket ParseByte(byte b) {
            rxBytePos++;
            // packet start
            if (b == 252 && !ignoreYcpPackets) {
                ResetState();
                parserState = ParserState.YcpPacket;
                packetStartTime = DateTime.Now;
                return null;
            }

            // If not decoding packet and found non-start byte, decode single raw-byte packet
            if (parserState == ParserState.NotStarted) {
                ResetState();
                parserState = ParserState.RawBinary;
                packetStartTime = DateTime.Now;
            }

            // Overflow guard: the partial data is dropped and this byte is discarded.
            if (bytesReady >= YCP_MAX_RX_PACKET_PLUS_WRAP) {
                ResetState();
                return null;
            }

            if (parserState == ParserState.RawBinary) {
                // The CR ends the raw text and is not stored. The text becomes an ASCII packet
                // with sub-type 0.
                if (b == 13) {
                    // end with <CR>
                    var ycpPacket = new YcpPacket((byte)YcpPacketType.AsciiPacket, 0, inBuffer, 0, bytesReady, packetStartTime, YcpPacketDirection.Incoming);
                    bytesReady = 0;
                    ResetState();
                    return ycpPacket;
                } else {
                    inBuffer[bytesReady] = b; bytesReady++;
                    return null;
                }
            }

            // A frame that fails validation yields null, and the parser is reset in either case,
            // so bad frames vanish silently.
            if (b == 253) {
                // END FLAG HIT
                YcpPacket packet = CheckAndCreateYcpPacket();
                ResetState();
                return packet;
            } else if (b == 248) {
                // escape mark
                unescapeNextCharacter = true;
                return null;
            } else if (b == 250 || b == 255) {
                // DO NOTHING (EAT WAIT CHARACTERS)
                return null;
            } else if (b > 0xF8) {
                // ALL OTHER BYTES GREATER THAN THE ESCAPE MARK SWITCH TO RAW BINARY
                ResetState();
                parserState = ParserState.RawBinary;
                packetStartTime = DateTime.Now;
                inBuffer[bytesReady] = b;
                bytesReady++;
                return null;
            } else if (unescapeNextCharacter) {
                unescapeNextCharacter = false;
                // The escaped byte is stored as b + 248, so an escaped 4 becomes 252, the start
                // flag value, which lets flag values travel inside the payload. The byte cast
                // wraps larger values modulo 256.
                inBuffer[bytesReady] = (byte)(b + 248);
                bytesReady++;
            } else {
                inBuffer[bytesReady] = b;
                bytesReady++;
            }
            return null;
        }

        void ResetState() {
            parserState = ParserState.NotStarted;
            bytesReady = 0;
            unescapeNextCharacter = false;
        }

        /// <summary>
        /// Expected layout: byte 0 is the type, byte 1 the sub-type, bytes 2–3 the little-endian
        /// data length, then the data, then a 2-byte little-endian checksum over everything before
        /// it. For example, a data length of 3 requires exactly 9 bytes, with the checksum in bytes
        /// 7 and 8.
        /// </summary>
        YcpPacket CheckAndCreateYcpPacket() {
            // We promised to call this function only when we get the packet end byte, so no assert needed

            // our smallest packet is 4 bytes, plus 2 checksum bytes
            if (bytesReady < 6) {
                return null;
            }

            int dataSize = inBuffer[2] + (inBuffer[3] << 8);
            
            if (bytesReady != (dataSize + 6)) {
                return null;
            }

            ushort calculatedCheckSum = TalrarelCheckSum.CalculateCheckSumWord(inBuffer, 0, dataSize + 4);
            ushort comparedCheckSum = (ushort)(inBuffer[4 + dataSize] + (inBuffer[4 + dataSize + 1] << 8));

            if (calculatedCheckSum != comparedCheckSum) {
                return null;
            }

            // The payload starts at offset 4 of inBuffer.
            YcpPacket packet = new YcpPacket(inBuffer[0], inBuffer[1], inBuffer, 4, dataSize, packetStartTime, YcpPacketDirection.Incoming);

            bytesReady = 0;
            return packet;
        }
    }
}
