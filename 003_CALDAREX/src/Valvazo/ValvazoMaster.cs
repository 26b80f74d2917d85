/*
 * Transfers a file to a remote side and verifies a remote file against a local stream, over a Ycp
 * packet link, keeping a sliding window of outstanding requests. WriteStream sends offset-tagged
 * chunks and moves forward on cumulative acknowledgement offsets. On a timeout it rewinds and
 * shrinks the chunk size, and after runs of acknowledgements it grows the chunks again, finishing
 * with WriteDone or WriteAbort. VerifyStream requests checksums of remote chunks and compares each
 * in-order reply with a checksum of the next local bytes, re-requesting after gaps or silence.
 * Both finish by sending a close packet and waiting in WaitForOk for RequestOk. The end-of-file
 * flag is shared state: WaitForDataSum sets it, and SendReadDataSum and VerifyStream clear it.
 */
namespace CALDAREX.Valvazo
{
    public class ValvazoMaster
    {
        /// <summary>
        /// Set when a ReadEof reply arrives, and cleared whenever a new checksum request goes out.
        /// </summary>
        private bool bReadEof;

        private CALDAREX.Ycp.YcpMaster ycp;

        /// <summary>
        /// Scratch buffer for read-request payloads. Each SendReadDataSum call rewrites it, and at
        /// most its first 10 bytes are sent.
        /// </summary>
        private CALDAREX.Collections.ByteArrayView bufSmallPacket
            = new Collections.ByteArrayView(128);

        private ulong qwCurrentOffset;
        private ulong qwCurrentSize;

        public ValvazoMaster(CALDAREX.Ycp.YcpMaster ycp)
        {
            this.ycp = ycp;
        }

        private void WriteData(uint dwOffset, CALDAREX.Collections.ByteArrayView data)
        {
            qwCurrentOffset = dwOffset;
            qwCurrentSize = (ulong)data.Length;

            Ycp.YcpPacket packet = new Ycp.YcpPacket();
            // The payload is the 4-byte offset followed by the chunk, hence the 4 extra bytes.
            packet.Init(
                (byte)ValvazoPacketType.Type, (byte)ValvazoPacketSubType.WriteData,
                data.Size + 4
                );
            packet.Data.Write(dwOffset);
            packet.Data.Write(data);

            this.ycp.WritePacket(packet);
        }

        private bool WaitForWriteAckOffset(int timeoutMs, out uint offset,
            IAbortHandler abortHandler)
        {
            offset = 0;

            Ycp.YcpPacket packet = InternalWaitForValvazoPacket(
                timeoutMs, abortHandler);

            if (packet == null)
            {
                return false;
            }
            // Any other Valvazo packet that arrives here is consumed and counts as no
            // acknowledgement. The payload must be exactly the 4-byte offset.
            if (packet.SubType != (byte)ValvazoPacketSubType.WriteAckOffset)
            {
                return false;
            }
            if (packet.Data.BytesLeft != 4)
            {
                return false;
            }
            offset = packet.Data.Read<uint>();
            return true;
        }

        private void WriteDone(uint dwTotalSize)
        {
            Collections.ByteArrayView buf = new Collections.ByteArrayView(4);
            // Carries the total byte count of the transfer as a 4-byte value.
            buf.Write(0, dwTotalSize);

            this.ycp.WritePacket(
                (byte)ValvazoPacketType.Type,
                (byte)ValvazoPacketSubType.WriteDone, buf);
        }

        private void WriteAbort()
        {
            this.ycp.WritePacket(
                (byte)ValvazoPacketType.Type,
                (byte)ValvazoPacketSubType.WriteAbort);
        }

        /// <summary>
        /// Keeps waiting until RequestOk, RequestFailed, the timeout or an abort; other Valvazo packets
        /// that arrive meanwhile are skipped without resetting the timer.
        /// </summary>
        private bool WaitForOk(int timeoutMs,
            IAbortHandler abortHandler)
        {
            Ycp.YcpPacket packet = InternalWaitForValvazoPacket(
                timeoutMs, abortHandler);

            PTimer t = new PTimer();
            while (true)
            {
                if (packet != null)
                {
                    if (packet.SubType == (byte)ValvazoPacketSubType.RequestOk)
                    {
                        return true;
                    }
                    else if (packet.SubType == (byte)ValvazoPacketSubType.RequestFailed)
                    {
                        return false;
                    }
                }

                int timeLeftMs = timeoutMs - t.Milliseconds;
                if (timeLeftMs <= 0)
                {
                    return false;
                }

                if (abortHandler != null)
                {
                    if (abortHandler.CheckAbort(0))
                    {
                        return false;
                    }
                }

                packet = InternalWaitForValvazoPacket(timeLeftMs, abortHandler);
            }
        }

        private void SendReadDataSum(ulong dwOffset, ushort bytesToRead)
        {
            // Offsets that fit in 32 bits use a 6-byte request (4-byte offset, 2-byte count).
            // Larger offsets, such as 0x100000000, use a 10-byte request with an 8-byte offset.
            if (dwOffset > 0xffffffff)
            {
                this.bufSmallPacket.Write<ulong>(0, dwOffset);
                this.bufSmallPacket.Write<ushort>(8, bytesToRead);
                this.qwCurrentOffset = dwOffset;

                this.bReadEof = false;

                this.ycp.WritePacket(
                    (byte)ValvazoPacketType.Type, (byte)ValvazoPacketSubType.ReadDataSum,
                    this.bufSmallPacket.Range(0, 10));
                return;
            }
            else
            {
                this.bufSmallPacket.Write<uint>(0, (uint)dwOffset);
                this.bufSmallPacket.Write<ushort>(4, bytesToRead);
                this.qwCurrentOffset = dwOffset;

                this.bReadEof = false;

                this.ycp.WritePacket(
                    (byte)ValvazoPacketType.Type, (byte)ValvazoPacketSubType.ReadDataSum,
                    this.bufSmallPacket.Range(0, 6));
            }
        }

        private bool WaitForDataSum(out uint adlerSum, out ushort nBytesRead,
            out ulong offset,
            int timeoutMs,
            IAbortHandler abortHandler)
        {
            adlerSum = 0;
            nBytesRead = 0;
            offset = 0;

            // Returns false on a timeout or on any Valvazo packet that is neither DataSum nor
            // ReadEof, and that packet is consumed.
            Ycp.YcpPacket packet = InternalWaitForValvazoPacket(
                timeoutMs, abortHandler);

            if (packet == null)
            {
                return false;
            }
            // An end-of-file reply counts as success with zero bytes; callers then check
            // IsReadEof.
            if (packet.SubType == (byte)ValvazoPacketSubType.ReadEof)
            {
                nBytesRead = 0;
                this.bReadEof = true;
                return true;
            }
            else if (packet.SubType != (byte)ValvazoPacketSubType.DataSum)
            {
                return false;
            }
            else
            {
                // A reply holds an offset, a 2-byte count and a 4-byte checksum. That is 10 bytes
                // with a 32-bit offset or 14 with a 64-bit one, so the number of bytes left picks
                // the format.
                if (packet.Data.BytesLeft < 14)
                {
                    uint old = packet.Data.Read<uint>();
                    offset = old;
                }
                else
                {
                    offset = packet.Data.Read<ulong>();
                }
                nBytesRead = packet.Data.Read<ushort>();
                adlerSum = packet.Data.Read<uint>();
                return true;
            }
        }

        private void SendReadDone()
        {
            this.ycp.WritePacket(
                (byte)ValvazoPacketType.Type, (byte)ValvazoPacketSubType.ReadDone);
        }

        private bool IsReadEof()
        {
            return this.bReadEof;
        }

        public void VerifyStream(string name, IFileStream stream,
            ulong startOffset,
            ulong totalSize,
            IStatusHandler statusHandler,
            ValvazoTransferOptions options)
        {
            // Clears any end-of-file state left from an earlier call. The local stream is read in
            // order and never repositioned here, so it must already stand at startOffset.
            this.bReadEof = false;

            if (options == null)
            {
                options = new ValvazoTransferOptions();
            }

            // remotePosition is the next offset to request and localPosition is how far the data
            // has been verified. Their difference is the number of bytes in flight.
            ulong remotePosition = startOffset;
            ulong localPosition = startOffset;
            ushort chunkSize = options.maxChunkSize;
            // Example: a 1024-byte chunk with 4 pending chunks allows up to 4096 bytes of requests
            // outstanding.
            int maxQueuedBytes = chunkSize * options.maxPendingChunks;

            Collections.ByteArrayView buf
                = new CALDAREX.Collections.ByteArrayView(49152);

            PTimer statusTimer = new PTimer();
            PTimer waitTimer = new PTimer();

            while (localPosition < totalSize)
            {
                if (remotePosition < totalSize &&
                    remotePosition - localPosition < (ulong)maxQueuedBytes)
                {
                    this.SendReadDataSum(remotePosition, chunkSize);
                    remotePosition += chunkSize;
                }

                // waitTime is 0, a plain poll, while the queue is within one chunk past
                // maxQueuedBytes and a reply came in the last second. Otherwise each pass blocks
                // for up to 1 s.
                int waitTime = 1000;
                if (remotePosition - localPosition < (ulong)(maxQueuedBytes + chunkSize))
                {
                    if (waitTimer.Milliseconds < 1000)
                    {
                        waitTime = 0;
                    }
                }

                ushort nBytesRead;
                uint dataSum;
                ulong offset;
                if (WaitForDataSum(out dataSum, out nBytesRead, out offset,
                    waitTime,
                    statusHandler))
                {
                    // Every request lies below totalSize, so an end of file reply means the remote
                    // file is shorter than the local one.
                    if (this.IsReadEof())
                    {
                        InternalCloseReadTransfer(statusHandler);
                        throw new C4Exception(
                            ErrorCode.Valvazo_VerifyFailed,
                            $"Remote file ends before local size (pos {localPosition})");
                    }

                    // Only the reply for localPosition is checked, because the local stream is
                    // read in order. Replies for earlier offsets are stale and are ignored.
                    if (offset == localPosition)
                    {
                        // The reply's byte count decides how many local bytes are read. At the end
                        // of the file it can be smaller than chunkSize.
                        int bytesRead = stream.ReadIntoByteArray(buf, nBytesRead);
                        if (bytesRead != nBytesRead)
                        {
                            InternalCloseReadTransfer(statusHandler);
                            throw new C4Exception(
                                ErrorCode.Valvazo_FailedToReadFile);
                        }
                        else if ((bytesRead == 0) && this.IsReadEof())
                        {
                            break;
                        }

                        uint sumVerify = TalrarelCheckSum.ComputeAdlerSum(buf, 0,
                            bytesRead);

                        // A mismatch closes the read transfer before throwing, and the message
                        // gives the byte range that was checked.
                        if (sumVerify != dataSum)
                        {
                            InternalCloseReadTransfer(statusHandler);
                            throw new C4Exception(
                                ErrorCode.Valvazo_VerifyFailed,
                                $"Inconsistency found at (pos {localPosition}-{localPosition + (uint)bytesRead}");
                        }
                        else
                        {
                            localPosition += (uint)bytesRead;
                        }
                    }
                    else if (offset > localPosition && offset < remotePosition)
                    {
                        remotePosition = localPosition;
                    }
                    // waitTimer measures the time since the last accepted reply, which drives the
                    // 1 s poll rule, the 4 s resend and the "Waiting" message.
                    waitTimer.Reset();
                }
                else
                {
                    // After more than 4 s with no reply, every outstanding request is sent again
                    // from localPosition.
                    if (waitTimer.Milliseconds > 4000)
                    {
                        remotePosition = localPosition;
                    }
                }

                // Status, progress in kilobytes and the abort check run about every 100 ms. An
                // abort closes the read transfer and throws Aborted.
                if (statusTimer.Milliseconds > 99)
                {
                    if (statusHandler != null)
                    {
                        string waitState;
                        if (waitTimer.Milliseconds > 1000)
                        {
                            waitState = $"Waiting {waitTimer.Seconds}s...";
                        }
                        else
                        {
                            waitState = $"Verifying {name} ({localPosition / 1024} kb/{totalSize / 1024} kb)...";
                        }

                        statusHandler.StatusMessage(waitState);

                        statusHandler.Progress(
                            (int)(localPosition / 1024),
                            (int)(totalSize / 1024));

                        if (statusHandler.CheckAbort(0))
                        {
                            InternalCloseReadTransfer(statusHandler);
                            throw new C4Exception(ErrorCode.Aborted);
                        }
                    }
                    statusTimer.Reset();
                }
            }

            InternalCloseReadTransfer(statusHandler);
        }

        public void WriteStream(
            IFileStream stream, uint bytesToSend,
            IStatusHandler statusHandler,
            ValvazoTransferOptions options)
        {
            if (options == null)
            {
                options = new ValvazoTransferOptions();
            }

            // Sends bytesToSend bytes from the stream's current position, with remote offsets
            // counted from 0. If the stream has 1000 bytes left and bytesToSend is 1200, it throws
            // InvalidParameter before sending anything.
            long bytesLeft = stream.Size - stream.Position;

            if (bytesLeft < bytesToSend)
            {
                throw new C4Exception(ErrorCode.InvalidParameter);
            }

            long streamStartPosition = stream.Position;

            // remotePosition is how far chunks have been sent, and localPosition is the last
            // offset the receiver acknowledged. Both count from the start of the transfer.
            uint remotePosition = 0;
            uint localPosition = 0;

            // This writes to the caller's options object: a maxChunkSize of 0 or above 16 KiB
            // becomes 16384.
            if (options.maxChunkSize == 0 || options.maxChunkSize > (16 * 1024))
            {
                options.maxChunkSize = (16 * 1024);
            }

            int maxPendingBytes = (int)(options.maxChunkSize * options.maxPendingChunks);

            PTimer statusTimer = new PTimer();
            PTimer waitTimer = new PTimer();

            Collections.ByteArrayView buf
                = new Collections.ByteArrayView((int)options.maxChunkSize);

            // Current chunk size. It is halved after repeated timeouts, but only while it is above
            // 128, and doubled after runs of acknowledgements.
            int adjustedChunkSize = (ushort)options.maxChunkSize;
            uint errCount = 0;
            uint okCount = 0;
            bool bCloseOk = true;

            while (localPosition < bytesToSend)
            {
                if (remotePosition < bytesToSend &&
                    (remotePosition - localPosition) < maxPendingBytes)
                {
                    // The last chunk is cut to the bytes remaining: with 16384-byte chunks and
                    // 1000 bytes left, 1000 bytes are read.
                    int bytesRead = stream.ReadIntoByteArray(buf,
                        (int)System.Math.Min((uint)adjustedChunkSize, bytesToSend - remotePosition));

                    if (bytesRead != 0)
                    {
                        this.WriteData(remotePosition, buf.Range(0, bytesRead));
                        remotePosition += (uint)bytesRead;
                    }
                }

                // When the window has room and an acknowledgement came within the last 2 s, the
                // loop only polls for an acknowledgement. Otherwise it blocks for whatever remains
                // of the 2 s.
                if ((remotePosition - localPosition) < maxPendingBytes &&
                    waitTimer.Milliseconds < 2000)
                {
                    uint newOffset = 0;
                    if (WaitForWriteAckOffset(0, out newOffset,
                        statusHandler))
                    {
                        // The acknowledged offset replaces localPosition instead of adding to it,
                        // so one acknowledgement can cover several chunks.
                        localPosition = newOffset;

                        waitTimer.Reset();

                        okCount++;

                        maxPendingBytes =
                            (adjustedChunkSize * options.maxPendingChunks);
                    }
                }
                else
                {
                    uint newOffset = 0;
                    int waitTimeMs = 2000;
                    int elapsed = waitTimer.Milliseconds;
                    if (elapsed < 2000)
                    {
                        waitTimeMs -= elapsed;
                    }

                    if (WaitForWriteAckOffset(waitTimeMs,
                        out newOffset, statusHandler))
                    {
                        localPosition = newOffset;

                        waitTimer.Reset();

                        okCount++;
                    }
                    else
                    {
                        // On a timeout, everything past the last acknowledged offset is sent
                        // again. maxPendingBytes = 1 then allows one chunk in flight until an
                        // acknowledgement caught while polling, or the growth step below, restores
                        // the window.
                        remotePosition = localPosition;

                        // Two timeouts without more than 20 acknowledgements between them halve
                        // the chunk size, for example 16384 to 8192.
                        if (okCount > 20)
                        {
                            errCount = 0;
                        }
                        errCount++;
                        okCount = 0;

                        if (adjustedChunkSize > 128 &&
                            errCount >= 2)
                        {
                            adjustedChunkSize = (adjustedChunkSize / 2);
                            errCount = 0;
                        }

                        maxPendingBytes = 1;

                        // remotePosition is relative to the transfer start, so the stream's
                        // starting position is added back.
                        stream.Position = streamStartPosition + remotePosition;
                    }
                }

                int waitDelta = waitTimer.Milliseconds;

                // Status runs every 100 ms, or on every pass once 10 s go by without an
                // acknowledgement. Progress here is reported in bytes, not kilobytes.
                if ((statusTimer.Milliseconds > 100) || (waitDelta > 10000))
                {
                    string waitState;
                    if (waitDelta > 1000)
                    {
                        waitState = $"Waiting {waitTimer.Seconds}s...";
                    }
                    else
                    {
                        waitState = $"Writing ({localPosition / 1024} kb/{bytesToSend / 1024} kb)...";
                    }

                    if (statusHandler != null)
                    {
                        statusHandler.StatusMessage(waitState);
                        statusHandler.Progress((int)localPosition, (int)bytesToSend);

                        // An abort stops the loop, and the code after it sends WriteAbort and then
                        // throws Aborted.
                        if (statusHandler.CheckAbort(0))
                        {
                            bCloseOk = false;
                            break;
                        }
                    }

                    statusTimer.Reset();
                }

                // Only a timeout resets okCount. So once it passes 20, the chunk size doubles on
                // every pass up to maxChunkSize, for example from 128 to 16384 in seven passes.
                if (okCount > 20)
                {
                    adjustedChunkSize *= 2;
                    if (adjustedChunkSize > options.maxChunkSize)
                    {
                        adjustedChunkSize = (ushort)options.maxChunkSize;
                    }
                    maxPendingBytes =
                        (adjustedChunkSize * options.maxPendingChunks);
                }
            }

            buf = null;

            // If an abort is seen only after the last chunk, WriteAbort is still sent, but the
            // method returns without throwing once the receiver confirms.
            if (!bCloseOk || (statusHandler != null && statusHandler.CheckAbort(0)))
            {
                this.WriteAbort();

                if (statusHandler != null)
                {
                    statusHandler.StatusMessage("Aborting...");
                }

                if (!WaitForOk(5000, statusHandler))
                {
                    throw new C4Exception(ErrorCode.Valvazo_AbortFailed);
                }

                if (!bCloseOk)
                {
                    throw new CALDAREX.C4Exception(ErrorCode.Aborted, "User abort");
                }
            }
            else
            {
                if (statusHandler != null)
                {
                    statusHandler.StatusMessage("Closing transfer...");
                }

                // WriteDone gives the receiver the total size. A RequestOk must arrive within 5 s,
                // or the close fails.
                this.WriteDone(bytesToSend);

                if (!WaitForOk(5000, statusHandler))
                {
                    throw new C4Exception(ErrorCode.Valvazo_TransferCloseFailed);
                }
            }
        }

        private Ycp.YcpPacket InternalWaitForValvazoPacket(int timeoutMs,
            IAbortHandler abortHandler)
        {
            // Only Valvazo-type packets are returned; callers treat null as no packet.
            Ycp.YcpPacket packet = ycp.WaitForPacket(
                (byte)ValvazoPacketType.Type, timeoutMs, abortHandler);

            return packet;
        }

        private void InternalCloseReadTransfer(IStatusHandler statusHandler)
        {
            // The wait for RequestOk gets no abort handler, so the close always waits its full 4
            // s, and the CheckAbort result here is ignored.
            SendReadDone();
            if (statusHandler != null)
            {
                statusHandler.StatusMessage("Closing file...");
                statusHandler.CheckAbort(0);
            }

            if (!WaitForOk(4000, null))
            {
                throw new C4Exception(ErrorCode.Valvazo_TransferCloseFailed);
            }
        }
    }
}
