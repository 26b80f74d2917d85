/*
 * Moves a file region to or from the instrument as YCP packets of the ValvazoPacket type, keeping
 * a sliding window of outstanding requests. WriteStream reads the local stream in chunks and sends
 * each chunk tagged with its 32-bit offset. It advances as the remote acknowledges offsets, and on
 * acknowledgement timeouts it rewinds to the last acknowledged offset and shrinks the chunk size.
 * VerifyStream asks the remote for Adler checksums of consecutive chunks and compares each with a
 * checksum of the same local bytes, re-requesting after timeouts or out-of-order replies. Both end
 * with a closing exchange (WriteDone or WriteAbort, or ReadDone) that must be answered by an Ok
 * packet. The send helpers set bReadEof and qwCurrentOffset, and the wait helpers read them back.
 */
using System;
using System.Threading;
using System.Runtime.CompilerServices;
using CALDAREX.Collections;

namespace CALDAREX.Valvazo
{
    public class ValvazoMaster
    {
        /// <summary>
        /// Set by WaitForDataSum when the remote answers ReadEof; cleared by every new checksum
        /// request and at the start of VerifyStream.
        /// </summary>
        bool bReadEof;
        Ycp.YcpMaster ycp;
        ulong qwCurrentOffset;
        ulong qwCurrentSize;
        /// <summary>
        /// Reusable 128-byte request buffer; SendReadDataSum overwrites its first 6 or 10 bytes on
        /// each call and sends a range over it.
        /// </summary>
        ByteArrayView bufSmallPacket = new ByteArrayView(128);

        public ValvazoMaster(Ycp.YcpMaster ycp)
        {
            this.ycp = ycp;
        }

        /// <summary>
        /// Sends one write chunk whose payload is the 4-byte offset followed by the chunk bytes,
        /// hence the declared length data.Length + 4. No reply is awaited here;
        /// WaitForWriteAckOffset picks up the acknowledgement later.
        /// </summary>
        void WriteData(uint dwOffset, ByteArrayView data)
        {
            qwCurrentOffset = dwOffset;
            qwCurrentSize = (uint)data.Length;

            var packet = new Ycp.YcpPacket(0, 0, 0);
            packet.Init((byte)Ycp.YcpPacketType.ValvazoPacket, (byte)ValvazoPacketType.WriteData, data.Length + 4);
            packet.Data.Write<uint>(dwOffset);
            packet.Data.Write<ByteArrayView>(data);
            ycp.WritePacket(packet);
        }

        /// <summary>
        /// Accepts only a WriteOk reply with exactly 4 payload bytes, the acknowledged offset. A
        /// timeout, an abort or any other Valvazo packet returns false with offset 0. With
        /// timeoutMs 0 it works as the non-blocking poll WriteStream relies on.
        /// </summary>
        bool WaitForWriteAckOffset(int timeoutMs, out uint offset, WaitHandle abortEvent)
        {
            offset = 0;
            var packet = InternalWaitForValvazoPacket(timeoutMs, abortEvent);
            if (packet == null)
                return false;
            if (packet.SubType != (byte)ValvazoPacketType.WriteOk)
                return false;
            if (packet.Data.BytesLeft != 4)
                return false;
            offset = packet.Data.Read<uint>();
            return true;
        }

        /// <summary>
        /// Announces the end of a write with the total byte count as a 4-byte payload; WriteStream
        /// then waits for Ok.
        /// </summary>
        void WriteDone(uint dwTotalSize)
        {
            ByteArrayView data = new ByteArrayView(4);
            data.Write<uint>((int)0, (uint)dwTotalSize);
            ycp.WritePacket((byte)Ycp.YcpPacketType.ValvazoPacket, (byte)ValvazoPacketType.WriteDone, data);
        }

        void WriteAbort()
        {
            ycp.WritePacket((byte)Ycp.YcpPacketType.ValvazoPacket, (byte)ValvazoPacketType.WriteAbort, (byte[])null, 0);
        }

        /// <summary>
        /// Skips Valvazo packets that are neither Ok nor Error, such as late write
        /// acknowledgements, and keeps waiting with the time left. Returns true on Ok, and false on
        /// Error or once the time is used up.
        /// </summary>
        bool WaitForOk(int timeoutMs, WaitHandle abortEvent)
        {
            // wait for ok packet
            var packet = InternalWaitForValvazoPacket(timeoutMs, abortEvent);
            var timer = new PTimer();
            while (true)
            {
                if ((packet != null) && (packet.SubType == (byte)ValvazoPacketType.Ok))
                    return true;
                if ((packet != null) && (packet.SubType == (byte)ValvazoPacketType.Error))
                    return false;
                // The timer is created after the first wait returns, so the time left is counted
                // from that point.
                int ms = timeoutMs - timer.Milliseconds;
                if (ms <= 0)
                    return false;
                packet = InternalWaitForValvazoPacket(ms, abortEvent);
            }
        }

        /// <summary>
        /// Asks for the checksum of bytesToRead bytes at dwOffset. Offsets that fit in 32 bits use
        /// a 6-byte payload (uint offset, ushort length), and larger ones a 10-byte payload (ulong
        /// offset, ushort length). For example, offset 0x100000000 takes the long form.
        /// </summary>
        void SendReadDataSum(ulong dwOffset, ushort bytesToRead)
        {
            if (dwOffset > uint.MaxValue)
            {
                bufSmallPacket.Write<ulong>(0, dwOffset);
                bufSmallPacket.Write<ushort>(8, bytesToRead);
                qwCurrentOffset = dwOffset;
                this.bReadEof = false;
                ycp.WritePacket((byte)Ycp.YcpPacketType.ValvazoPacket, (byte)ValvazoPacketType.ReadDataSum, bufSmallPacket.Range(0, 10));
            }
            else
            {
                bufSmallPacket.Write<uint>(0, (uint)dwOffset);
                bufSmallPacket.Write<ushort>(4, bytesToRead);
                qwCurrentOffset = dwOffset;
                this.bReadEof = false;
                ycp.WritePacket((byte)Ycp.YcpPacketType.ValvazoPacket, (byte)ValvazoPacketType.ReadDataSum, bufSmallPacket.Range(0, 6));
            }
        }

        /// <summary>
        /// Decodes a DataSum reply into offset, byte count and Adler checksum. A ReadEof reply
        /// instead returns true with nBytesRead 0 and sets bReadEof. The offset width is inferred
        /// from the payload size.
        /// </summary>
        bool WaitForDataSum(out uint adlerSum, out ushort nBytesRead, out ulong offset, int timeoutMs, WaitHandle abortEvent)
        {
            adlerSum = 0;
            nBytesRead = 0;
            offset = 0;
            var packet = InternalWaitForValvazoPacket(timeoutMs, abortEvent);
            if (packet == null)
                return false;
            if (packet.SubType == (byte)ValvazoPacketType.ReadEof)
            {
                nBytesRead = 0;
                bReadEof = true;
                return true;
            }
            if (packet.SubType != (byte)ValvazoPacketType.DataSum)
                return false;
            // The short form is uint offset + ushort count + uint sum = 10 bytes, and the long
            // form 8 + 2 + 4 = 14 bytes, so anything under 14 bytes is read with a 32-bit offset.
            if (packet.Data.BytesLeft < 14)
            {
                uint o = packet.Data.Read<uint>();
                offset = o;
            }
            else
            {
                offset = packet.Data.Read<ulong>();
            }
            nBytesRead =  packet.Data.Read<ushort>();
            adlerSum = packet.Data.Read<uint>();
            return true;
        }

        void SendReadDone()
        {
            ycp.WritePacket((byte)Ycp.YcpPacketType.ValvazoPacket, (byte)ValvazoPacketType.ReadDone, (byte[])null, 0);
        }

        bool IsReadEof()
        {
            return bReadEof;
        }

        /// <summary>
        /// Checks that the remote bytes from startOffset up to totalSize match the local stream.
        /// The stream is read sequentially and never sought here, so it must already stand at
        /// startOffset, and options must not be null. A checksum mismatch or an early remote end of
        /// file throws Valvazo_VerifyFailed, a short local read throws Valvazo_FailedToReadFile,
        /// and a user abort throws Aborted. Every exit first closes the read transfer.
        /// </summary>
        public void VerifyStream(string name, IO.IFileStream stream, ulong startOffset, ulong totalSize, IStatusHandler statusHandler, ValvazoTransferOptions options)
        {
            var abortEvent = statusHandler != null ? statusHandler.AbortEvent : null;
            bReadEof = false;
            ulong qwOffsetNext = startOffset;
            ulong qwOffset = startOffset;
            ushort maxChunkSize = options.maxChunkSize;
            // Bytes that may be requested but not yet verified: maxChunkSize 1024 with
            // maxPendingChunks 8 gives 8192, so up to eight requests are in flight.
            int sendAhead = maxChunkSize * options.maxPendingChunks;
            var data = new CALDAREX.Collections.ByteArrayView(1024 * 48);
            var timer = new PTimer();
            var timerWait = new PTimer();

            while (qwOffset < totalSize)
            {
                // request next data when not getting out of scope
                if (qwOffsetNext < totalSize)
                {
                    // At most one request is issued per pass, and only while the unverified gap
                    // stays below sendAhead.
                    if ((qwOffsetNext - qwOffset) < (ulong)sendAhead)
                    {
                        SendReadDataSum(qwOffsetNext, maxChunkSize);
                        qwOffsetNext += maxChunkSize;
                    }
                }

                int timeout = 1000;
                // Polls without blocking while the gap is small and a reply arrived within the
                // last second; otherwise it blocks up to 1000 ms instead of looping at full speed.
                if ((qwOffsetNext - qwOffset) < (ulong)(sendAhead + maxChunkSize) && timerWait.Milliseconds < 1000)
                    timeout = 0;

                ushort nBytesRead;
                ulong recvOffset;
                uint recvAdlerSum;
                if (WaitForDataSum(out recvAdlerSum, out nBytesRead, out recvOffset, timeout, statusHandler != null ? statusHandler.AbortEvent : null))
                {
                    // Every request lies below totalSize, so an end of file reply means the remote
                    // file is shorter than the local one.
                    if (IsReadEof())
                    {
                        InternalCloseReadTransfer(statusHandler);
                        throw new CALDAREX.C4Exception(ErrorCode.Valvazo_VerifyFailed, string.Format("Inconsistency found at (pos {0}-{1}", qwOffset, totalSize));
                    }
                    // Only the reply for the next expected offset is consumed. A reply ahead of
                    // qwOffset but below qwOffsetNext means an earlier reply went missing, so
                    // qwOffsetNext is rewound and the window is requested again from qwOffset.
                    // Replies for offsets already passed are ignored.
                    if (recvOffset == qwOffset)
                    {
                        // Reading nBytesRead local bytes keeps the stream in step with qwOffset,
                        // because both advance only here.
                        var stored = stream.ReadIntoByteArray(data, nBytesRead);
                        if (stored != nBytesRead)
                        {
                            InternalCloseReadTransfer(statusHandler);
                            throw new CALDAREX.C4Exception(ErrorCode.Valvazo_FailedToReadFile);
                        }
                        if ((stored == 0) && IsReadEof())
                            break;
                        // Compares an Adler checksum of the local bytes with the remote sum for
                        // the same range.
                        uint adlerSumLocal = TalrarelCheckSum.ComputeAdlerSum(data, 0, stored);
                        if (adlerSumLocal != recvAdlerSum)
                        {
                            InternalCloseReadTransfer(statusHandler);
                            throw new CALDAREX.C4Exception(ErrorCode.Valvazo_VerifyFailed, string.Format("Inconsistency found at (pos {0}-{1}", qwOffset, qwOffset + (uint)stored));
                        }
                        qwOffset += (uint)stored;
                    }
                    else if (recvOffset > qwOffset && recvOffset < qwOffsetNext)
                    {
                        // some packets get out of order
                        qwOffsetNext = qwOffset;
                    }
                    // Any decoded reply, even a stale or out-of-order one, restarts the 4-second
                    // resend timer.
                    timerWait.Reset();
                }
                else if (timerWait.Milliseconds > 4000)
                {
                    // resend after time out
                    qwOffsetNext = qwOffset;
                }

                // Runs about every 100 ms: reports progress in KiB and checks for abort. The abort
                // event comes from statusHandler, so without one no abort is possible.
                if (timer.Milliseconds > 99)
                {
                    if (statusHandler != null)
                    {
                        string status;
                        if (timerWait.Milliseconds > 1000)
                            status = string.Format("Waiting {0}s...", timerWait.Seconds);
                        else
                            status = string.Format("Verifying {0} ({1} kb/{2} kb)...", name, qwOffset / 1024, totalSize / 1024);
                        statusHandler.StatusMessage(status);
                        statusHandler.Progress((int)(qwOffset / 1024), (int)(totalSize / 1024));
                        if (abortEvent != null && abortEvent.WaitOne(0))
                        {
                            InternalCloseReadTransfer(statusHandler);
                            throw new CALDAREX.C4Exception(ErrorCode.Aborted, "User abort");
                        }
                    }
                    timer.Reset();
                }
            }

            // Normal end: the remote must confirm ReadDone, or TransferCloseFailed is thrown.
            InternalCloseReadTransfer(statusHandler);
        }


        /// <summary>
        /// Sends bytesToSend bytes from the stream's current position, addressed from remote offset
        /// 0. Throws InvalidParameter if fewer bytes remain in the stream. A null options is
        /// replaced by defaults, and maxChunkSize is clamped to 16384 (0 also becomes 16384), which
        /// changes the caller's options object.
        /// </summary>
        public void WriteStream(IO.IFileStream stream, uint bytesToSend, IStatusHandler statusHandler, ValvazoTransferOptions options)
        {
            var abortEvent = statusHandler != null ? statusHandler.AbortEvent : null;
            if (options == null)
                options = new ValvazoTransferOptions();
            long startPosition = stream.Position;
            long bytesAvailable = stream.Size - stream.Position;
            if (bytesAvailable < bytesToSend)
                throw new CALDAREX.C4Exception(ErrorCode.InvalidParameter);
            // newOffset is the next byte to send and lastOffsetSend the last acknowledged offset;
            // the loop ends once acknowledgements reach bytesToSend.
            uint newOffset = 0, lastOffsetSend = 0;
            if (options.maxChunkSize == 0 || options.maxChunkSize > 16384)
                options.maxChunkSize = 16384;
            // For example, maxChunkSize 16384 and maxPendingChunks 4 allow 65536 unacknowledged
            // bytes.
            int sendAhead = options.maxChunkSize * options.maxPendingChunks;
            var timer = new PTimer();
            var timerWait = new PTimer();
            ByteArrayView data = new ByteArrayView((int)options.maxChunkSize);
            // chunkSize adapts during the transfer: it is halved after repeated acknowledgement
            // timeouts and doubled after more than 20 acknowledgements in a row.
            int chunkSize = options.maxChunkSize;
            uint failCount = 0;
            uint succCount = 0;

            bool bWriteCancelled = false;

            while (lastOffsetSend < bytesToSend)
            {
                // send next data when not out of scope
                if (newOffset < bytesToSend)
                {
                    if ((ulong)(newOffset - lastOffsetSend) < (ulong)sendAhead)
                    {
                        // The last chunk is cut to the bytes left: bytesToSend 40000 with chunk
                        // 16384 sends 16384, 16384 and 7232.
                        int readLen = stream.ReadIntoByteArray(data, (int)Math.Min((uint)chunkSize, bytesToSend - newOffset));
                        if (readLen != 0)
                        {
                            WriteData(newOffset, data.Range(0, readLen));
                            newOffset += (uint)readLen;
                        }
                    }
                }

                // While the window has room and the last acknowledgement is under 2 s old, the
                // loop polls for an acknowledgement without blocking so that sending continues. An
                // acknowledgement found here also restores the full window after a loss.
                if ((ulong)(newOffset - lastOffsetSend) < (ulong)sendAhead && timerWait.Milliseconds < 2000)
                {
                    if (WaitForWriteAckOffset(0, out uint o, abortEvent))
                    {
                        lastOffsetSend = o;
                        timerWait.Reset();
                        succCount++;
                        sendAhead = chunkSize * options.maxPendingChunks;
                    }
                }
                else
                {
                    // Otherwise it blocks for the rest of the 2 s budget. For example, 1500 ms
                    // since the last acknowledgement leaves a 500 ms wait, and past 2 s it waits a
                    // full 2000 ms.
                    int timeout = 2000;
                    int ms = timerWait.Milliseconds;
                    if (ms < 2000)
                        timeout -= ms;
                    if (WaitForWriteAckOffset(timeout, out uint o, abortEvent))
                    {
                        lastOffsetSend = o;
                        timerWait.Reset();
                        succCount++;
                    }
                    else
                    {
                        newOffset = lastOffsetSend; // restart from last offset
                        // A run of more than 20 acknowledgements resets failCount, so two timeouts
                        // without such a run are needed to halve the chunk, e.g. 16384 to 8192.
                        // Halving stops once chunkSize reaches 128.
                        if (succCount > 20)
                            failCount = 0;
                        failCount++;
                        succCount = 0;
                        if (chunkSize > 128 && failCount >= 2)
                        {
                            // try to increase chance of success: adjust to smaller packets
                            chunkSize /= 2;
                            failCount = 0;
                        }
                        // A one-byte window lets a single chunk out until an acknowledgement
                        // arrives, because newOffset - lastOffsetSend < 1 holds only when the two
                        // are equal.
                        sendAhead = 1;  // after lost at least one
                        // Rewinds the local stream to match the rewound newOffset, relative to
                        // where this transfer started.
                        stream.Position = startPosition + newOffset;    // back to last successful position
                    }
                }

                int waitMs = timerWait.Milliseconds;
                // Status is reported every ~100 ms, or when no acknowledgement has come for over
                // 10 s. Progress here is in bytes, not KiB.
                if (timer.Milliseconds > 100 || waitMs > 10000)
                {
                    string status;
                    if (waitMs > 1000)
                        status = string.Format("Waiting {0}s...", timerWait.Seconds);
                    else
                        status = string.Format("Writing ({0} kb/{1} kb)...", lastOffsetSend / 1024, bytesToSend / 1024);
                    if (statusHandler != null)
                    {
                        statusHandler.StatusMessage(status);
                        statusHandler.Progress((int)lastOffsetSend, (int)bytesToSend);
                        if (abortEvent != null && abortEvent.WaitOne(0))
                        {
                            bWriteCancelled = true;
                            break;
                        }
                    }
                    timer.Reset();
                }

                // After more than 20 consecutive acknowledgements, succCount is not reset, so the
                // chunk doubles on every pass up to options.maxChunkSize, and the window is
                // rebuilt from it.
                if (succCount > 20)
                {
                    chunkSize *= 2;
                    if (chunkSize > options.maxChunkSize)
                        chunkSize = options.maxChunkSize;
                    sendAhead = chunkSize * options.maxPendingChunks;
                }
            }

            data = null;
            bool cancel = false;
            // An abort signalled after the loop has finished is honoured too: WriteAbort is sent,
            // but the method then returns without throwing.
            if (abortEvent != null)
                cancel = abortEvent.WaitOne(0);

            if (bWriteCancelled || cancel)
            {
                WriteAbort();
                if (statusHandler != null)
                    statusHandler.StatusMessage("Aborting...");
                // The abort confirmation is awaited without an abort handle, so this wait cannot
                // itself be cut short.
                if (!WaitForOk(5000, null))
                    throw new CALDAREX.C4Exception(ErrorCode.Valvazo_AbortFailed);
                if (bWriteCancelled)
                    throw new CALDAREX.C4Exception(ErrorCode.Aborted, "User abort");
            }
            else 
            {
                if (statusHandler != null)
                    statusHandler.StatusMessage("Closing transfer...");
                // WriteDone carries bytesToSend as the total; the transfer counts as closed only
                // on an Ok within 5 s.
                WriteDone(bytesToSend);
                if (!WaitForOk(5000, statusHandler!= null? statusHandler.AbortEvent : null))
                    throw new CALDAREX.C4Exception(ErrorCode.Valvazo_TransferCloseFailed);
            }

        }

        /// <summary>
        /// Waits only for packets of the ValvazoPacket type.
        /// </summary>
        private Ycp.YcpPacket InternalWaitForValvazoPacket(int timeoutMs, WaitHandle abortEvent)
        {
            return ycp.WaitForPacket((byte)Ycp.YcpPacketType.ValvazoPacket, timeoutMs, abortEvent);
        }

        /// <summary>
        /// Ends a checksum session: sends ReadDone and requires Ok within 4 s, waited without an
        /// abort handle. Every exit of VerifyStream passes through here.
        /// </summary>
        private void InternalCloseReadTransfer(IStatusHandler statusHandler)
        {
            SendReadDone();
            if (statusHandler != null)
                statusHandler.StatusMessage("Closing file...");
            if (!WaitForOk(4000, null))
                throw new CALDAREX.C4Exception(ErrorCode.Valvazo_TransferCloseFailed);
        }
    }
}
