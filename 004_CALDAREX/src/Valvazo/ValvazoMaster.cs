/*
 * Sends file data to a remote over the Ycp link and checks remote data against a local stream,
 * using packets of the 0x77 family. WriteStream sends chunks tagged with their offsets and keeps a
 * window of unacknowledged bytes. On a timeout it rewinds to the last acknowledged offset and
 * shrinks the chunk size, and after many acknowledgements it grows the chunk size again; it then
 * closes with a done or abort packet, confirmed through WaitForOk. VerifyStream requests checksums
 * for ranges ahead of the position it has checked, compares each with a checksum of the same local
 * bytes and closes the read transfer on every exit. The instance fields hold the state of the
 * transfer in progress.
 */
using System;

namespace CALDAREX.Valvazo
{
	/// <summary>
	/// ValvazoTransferOptions is used to specify options to the transfer methods.
	/// </summary>
	public class ValvazoTransferOptions
	{
		/// <summary>
		/// Maximum number of bytes per packet.
		/// Even with rather slow connections (a few kb/s) it is suitable to use as large chunks as 16kb.
		/// Increasing the value towards 64kb will make very little performance improvement and
		/// will cause less frequent updates of status window.
		/// </summary>
		public UInt16			maxChunkSize			= 4096;

		/// <summary>
		/// Number of packets for which the master waits for acknowledge before it stops to send.
		/// </summary>
		public int				maxPendingChunks		= 4;

		/// <summary>
		/// A timeout value in milliseconds for data packets on the network.
		/// </summary>
		public int				packetTimeoutMs			= 60000;
	}

	/// <summary>
	/// Each call waits only on its own link through InternalWaitForValvazoPacket, so replies of
	/// other packet families never reach these methods.
	/// </summary>
	public class ValvazoMaster
	{
		/// <summary>
		/// Set by WaitForDataSum when an end-of-file reply arrives, and cleared by each new sum
		/// request and at the start of VerifyStream.
		/// </summary>
		bool					bReadEof;
		Ycp.YcpMaster			ycp;
		ulong					qwCurrentOffset;
		ulong					qwCurrentSize;
		/// <summary>
		/// A 128-byte scratch buffer reused for each read-sum request; only its first 6 or 10 bytes
		/// are sent.
		/// </summary>
		Collections.ByteArrayView bufSmallPacket = new Collections.ByteArrayView(128);

		public ValvazoMaster(Ycp.YcpMaster ycp)
		{
			this.ycp = ycp;
		}

		// -----------------------------------------------------
		void WriteData(UInt32 dwOffset, Collections.ByteArrayView data)
		{
			qwCurrentOffset = dwOffset;
			qwCurrentSize = (ulong)data.Length;
			Ycp.YcpPacket packet = new Ycp.YcpPacket();
			// The payload is a 4-byte offset followed by the chunk, hence data.Size + 4; for
			// example, a 4096-byte chunk gives a 4100-byte payload.
			packet.Init(0x77, 0x65, data.Size + 4);
			packet.Data.Write<UInt32>(dwOffset);
			packet.Data.Write(data);
			ycp.WritePacket(packet);
		}
		// -----------------------------------------------------
		bool WaitForWriteAckOffset(int timeoutMs, out UInt32 offset, IAbortHandler abortHandler)
		{
			offset = 0;
			Ycp.YcpPacket packet = InternalWaitForValvazoPacket(timeoutMs, abortHandler);
			if (packet == null)
				return false;
			// A reply counts as an acknowledgement only with subtype 0x7a and exactly four payload
			// bytes; any other packet is consumed and reported as false, the same result as no
			// reply.
			if (packet.SubType != 0x7a)
				return false;
			if (packet.Data.BytesLeft != 4)
				return false;
			// This is the byte position the remote reports, and WriteStream takes it directly as
			// its new acknowledged offset.
			offset = packet.Data.Read<UInt32>();
			return true;
		}
		// -----------------------------------------------------
		void WriteDone(UInt32 dwTotalSize)
		{
			Collections.ByteArrayView buf = new Collections.ByteArrayView(4);
			// The done packet carries only the 4-byte total size.
			buf.Write<UInt32>(0, dwTotalSize);
			ycp.WritePacket(0x77, 0x66, buf);
		}
		// -----------------------------------------------------
		void WriteAbort()
		{
			ycp.WritePacket(0x77, 0x67);
		}
		// -----------------------------------------------------
		bool WaitForOk(int timeoutMs, IAbortHandler abortHandler)
		{
			// The first wait uses the full timeout and later waits use only what is left; with
			// 5000 ms and 3200 ms elapsed, the next wait is 1800 ms.
			Ycp.YcpPacket packet = InternalWaitForValvazoPacket(timeoutMs, abortHandler);
			PTimer which = new PTimer();
			while (true)
			{
				// Subtype 0x7b ends the wait with true and 0x7d with false; any other packet is
				// skipped and the loop keeps waiting.
				if (packet != null)
				{
					if (packet.SubType == 0x7b)
						return true;
					else if (packet.SubType == 0x7d)
						return false;
				}

				int timeLeft = timeoutMs - which.Milliseconds;
				if (timeLeft <= 0)
					return false;
				if (abortHandler != null  &&  abortHandler.CheckAbort(0))
					return false;
				packet = InternalWaitForValvazoPacket(timeLeft, abortHandler);
			}
		}
		// ------------------------------------------------
		void SendReadDataSum(UInt64 dwOffset, UInt16 bytesToRead)
		{
			// Offsets beyond 32 bits are sent as an 8-byte offset (a 10-byte payload); smaller
			// ones use the 4-byte form (a 6-byte payload).
			if (dwOffset > 0xffffffff)
			{
				bufSmallPacket.Write<UInt64>(0, dwOffset);
				bufSmallPacket.Write<UInt16>(8, bytesToRead);
				qwCurrentOffset = dwOffset;
				bReadEof = false;
				ycp.WritePacket(0x77, 0x71, bufSmallPacket.Range(0, 10));
			}
			else
			{
				bufSmallPacket.Write<UInt32>(0, (UInt32)dwOffset);
				bufSmallPacket.Write<UInt16>(4, bytesToRead);
				qwCurrentOffset = dwOffset;
				bReadEof = false;
				ycp.WritePacket(0x77, 0x71, bufSmallPacket.Range(0, 6));
			}
		}
		// ------------------------------------------------
		bool WaitForDataSum(out UInt32 adlerSum, out UInt16 nBytesRead, out UInt64 offset, int timeoutMs, IAbortHandler abortHandler)
		{
			adlerSum		= 0;
			nBytesRead		= 0;
			offset			= 0;

			Ycp.YcpPacket packet = InternalWaitForValvazoPacket(timeoutMs, abortHandler);
			if (packet == null)
				return false;

			switch (packet.SubType)
			{
				case 0x79:	// End of file
					nBytesRead			= 0;
					bReadEof			= true;
					return true;

				case 0x7f:	// DataFileSum
					// The reply holds an offset, a 2-byte count and a 4-byte sum. Fewer than 14
					// bytes means the 4-byte offset form (4 + 2 + 4 = 10); otherwise the offset
					// takes 8 bytes (8 + 2 + 4 = 14).
					if (packet.Data.BytesLeft < 14)
					{	// Backwards compatible format
						uint off4			= packet.Data.Read<UInt32>();
						offset				= off4;
					}
					else
					{
						offset				= packet.Data.Read<UInt64>();
					}
					nBytesRead			= packet.Data.Read<UInt16>();
					adlerSum			= packet.Data.Read<UInt32>();
					return true;
			}
			// Any other subtype is consumed and reported as no reply.
			return false;
		}
		// ------------------------------------------------
		void SendReadDone()
		{
			ycp.WritePacket(0x77, 0x70);
		}
		// ------------------------------------------------
		bool IsReadEof()
		{
			return bReadEof;
		}
		// ------------------------------------------------
		public void VerifyStream(string name, IFileStream stream, ulong startOffset, ulong totalSize, IStatusHandler statusHandler, ValvazoTransferOptions options)
		{
			if (options == null)
				options = new ValvazoTransferOptions();

			bReadEof = false;
			// serverReadPosition is the next offset to request and targetWritePosition the next
			// offset to check. Both run up to totalSize, so totalSize acts as an end position, not
			// a length counted from startOffset.
			ulong serverReadPosition = startOffset;
			ulong targetWritePosition = startOffset;
			UInt16 chunkSize = options.maxChunkSize;
			// The window of unanswered bytes. With the defaults it is 4096 * 4 = 16384, so
			// requests go out at 0, 4096, 8192 and 12288, one per pass, and the fifth waits until
			// a reply advances targetWritePosition.
			int nMaxPending = chunkSize * options.maxPendingChunks;

			Collections.ByteArrayView buf = new Collections.ByteArrayView(0xc000);

			PTimer tTimeSinceUpdate = new PTimer();
			PTimer tTimeSinceOffsetUpdate = new PTimer();
			while (targetWritePosition < totalSize)
			{
				//	Request chunk
				if (serverReadPosition < totalSize  &&  (serverReadPosition - targetWritePosition) < (ulong)nMaxPending)
				{
					SendReadDataSum(serverReadPosition, chunkSize);
					serverReadPosition += chunkSize;
				}

				// The loop polls without waiting while the window has room and a reply came within
				// the last second; otherwise it blocks for up to 1000 ms.
				int maxWaitTimeMs = 1000;
				if ((serverReadPosition - targetWritePosition) < (ulong)(nMaxPending + chunkSize)
					&&  tTimeSinceOffsetUpdate.Milliseconds < 1000
					)
				{
					maxWaitTimeMs = 0;
				}

				ushort nBytesRead;
				ulong nOffset;
				uint crcChecksum;
				if (WaitForDataSum(out crcChecksum, out nBytesRead, out nOffset, maxWaitTimeMs, statusHandler))
				{
					// An end-of-file reply before targetWritePosition reaches totalSize means the
					// remote holds less data than expected, so verification fails.
					if (IsReadEof())
					{
						InternalCloseReadTransfer(statusHandler);
						throw new C4Exception(ErrorCode.Valvazo_VerifyFailed, String.Format("Inconsistency found at (pos {0}-{1}", targetWritePosition, totalSize));
					}
					// Only the reply for the next expected offset is checked, and the local stream
					// is read sequentially, keeping its position in step with targetWritePosition.
					// A reply ahead of it but below serverReadPosition means an earlier one was
					// missed, so requests restart from targetWritePosition.
					if (nOffset == targetWritePosition)
					{
						int bytesRead = stream.ReadIntoByteArray(buf, nBytesRead);
						if (bytesRead != nBytesRead)
						{
							InternalCloseReadTransfer(statusHandler);
							throw new C4Exception(ErrorCode.Valvazo_FailedToReadFile);
						}
						if (bytesRead == 0 && IsReadEof())
							break;

						// The remote's sum must equal the one computed over the same bytes read
						// locally.
						uint computedCRC = TalrarelCheckSum.ComputeAdlerSum(buf, 0, bytesRead);
						if (computedCRC != crcChecksum)
						{
							InternalCloseReadTransfer(statusHandler);
							throw new C4Exception(ErrorCode.Valvazo_VerifyFailed, String.Format("Inconsistency found at (pos {0}-{1}", targetWritePosition, targetWritePosition+(ulong)bytesRead));
						}
						targetWritePosition += (ulong)bytesRead;
					}
					else if (nOffset > targetWritePosition  &&  nOffset < serverReadPosition)
						serverReadPosition = targetWritePosition;

					// Any accepted reply, matched or not, resets the timer behind the 4000 ms
					// rewind and the "Waiting" message.
					tTimeSinceOffsetUpdate.Reset();
				}
				else if (tTimeSinceOffsetUpdate.Milliseconds > 4000)
				{	//	We probably lost our last dataSum packet. Restart performance.
					// After more than 4000 ms without a sum reply, requests restart from the last
					// verified offset.
					serverReadPosition = targetWritePosition;
				}

				// Status text, progress in kilobytes and the abort check run at most once per 100
				// ms.
				if (tTimeSinceUpdate.Milliseconds > 99)
				{	//	Max 10 frames / s
					if (statusHandler != null)
					{
						string msg;
						if (tTimeSinceOffsetUpdate.Milliseconds > 1000)
							msg = String.Format("Waiting {0}s...", tTimeSinceOffsetUpdate.Seconds);
						else
							msg = String.Format("Verifying {0} ({1} kb/{2} kb)...", name, targetWritePosition / 1024, totalSize / 1024);
						statusHandler.StatusMessage(msg);

						statusHandler.Progress((int)(targetWritePosition/1024), (int)(totalSize/1024));

						if (statusHandler.CheckAbort(0))
						{
							// As on every other exit from the loop, the read transfer is closed
							// before the exception leaves.
							InternalCloseReadTransfer(statusHandler);
							throw new C4Exception(ErrorCode.Aborted);
						}
					}
					tTimeSinceUpdate.Reset();
				}

			}
			InternalCloseReadTransfer(statusHandler);
		}
		// ------------------------------------------------
		public void WriteStream(IFileStream stream, UInt32 bytesToSend, IStatusHandler statusHandler, ValvazoTransferOptions options)
		{
			if (options == null)
				options = new ValvazoTransferOptions();

			// Only bytes from the current stream position onward count, and bytesToSend must fit
			// in them. streamStartPosition is kept so the stream can be rewound for resends.
			long fileSize = stream.Size - stream.Position;
			long streamStartPosition = stream.Position;
			if (fileSize < bytesToSend)
				throw new C4Exception(ErrorCode.InvalidParameter);

			UInt32 nextOffsetToRead			= 0;				//	Bytes
			UInt32 lastReceivedOffset		= 0;
			UInt32 cancelCounter			= 0;
			// The clamp writes back into the caller's options object, capping chunks at 16384
			// bytes.
			if (options.maxChunkSize == 0  ||  options.maxChunkSize > 16384)
				options.maxChunkSize = 16384;
			int nMaxPending					= options.maxChunkSize * options.maxPendingChunks;
			PTimer timeLastFrameUpdate		= new PTimer();
			PTimer timeLastOffsetUpdate		= new PTimer();
			Collections.ByteArrayView buffer			= new Collections.ByteArrayView((int)options.maxChunkSize);

			// chunkSize changes from pass to pass: it is halved after repeated timeouts and
			// doubled back toward maxChunkSize after more than 20 acknowledgements.
			int chunkSize					= options.maxChunkSize;
			UInt32 packetSinceRttChange		= 0;
			bool bWriteDone					= true;

			while (lastReceivedOffset < bytesToSend)
			{
				if (nextOffsetToRead < bytesToSend)
				{
					if ((nextOffsetToRead - lastReceivedOffset) < nMaxPending)
					{	// Send new chunk
						// The last chunk is cut to what remains; 10000 bytes with 4096-byte chunks
						// are sent as 4096, 4096 and 1808.
						int length = stream.ReadIntoByteArray(buffer, (int)Math.Min((uint)chunkSize, bytesToSend - nextOffsetToRead));
						if (length != 0)
						{
							WriteData(nextOffsetToRead, buffer.Range(0, length));
							nextOffsetToRead += (UInt32)length;
						}
					}
				}

				// Check incoming packets.
				int timeOut;
				// This is a non-blocking poll, used while the window has room and an ack arrived
				// within 2000 ms; a false result here changes nothing.
				if ((nextOffsetToRead - lastReceivedOffset) < nMaxPending  &&  timeLastOffsetUpdate.Milliseconds < 2000)
				{	// Send new packets if we still are in the middle of a frame size (max pending packet size)
					timeOut = 0;
					UInt32 offsetWritten;
					if (WaitForWriteAckOffset(timeOut, out offsetWritten, statusHandler))
					{
						lastReceivedOffset = offsetWritten;
						timeLastOffsetUpdate.Reset();
						packetSinceRttChange++;
						nMaxPending = chunkSize * options.maxPendingChunks;
					}
				}
				else
				{	// We have reached a frame size packet limit or have had a timeout.
					UInt32 offsetWritten;
					timeOut = 2000;
					// The blocking wait uses what remains of the 2000 ms since the last ack; for
					// example, 1500 ms elapsed leaves 500 ms.
					int curTime = timeLastOffsetUpdate.Milliseconds;
					if (curTime < 2000)
						timeOut -= curTime;
					if (WaitForWriteAckOffset(timeOut, out offsetWritten, statusHandler))
					{	// Wait for response from remote
						lastReceivedOffset = offsetWritten;
						timeLastOffsetUpdate.Reset();
						packetSinceRttChange++;
					}
					else
					{	// If we hit a timeout: reset and possibly reduce chunk size.
						// A missed ack rewinds to the last acknowledged offset, and the stream is
						// repositioned to match, so unacknowledged data is sent again.
						nextOffsetToRead = lastReceivedOffset;
						// More than 20 acks since the last timeout reset the count. Otherwise a
						// second timeout halves chunkSize (16384 to 8192), and halving stops once
						// chunkSize is 128 or less.
						if (packetSinceRttChange > 20)
							cancelCounter = 0;
						cancelCounter++;
						packetSinceRttChange = 0;

						if (chunkSize > 128)
						{
							if (cancelCounter >= 2)
							{
								chunkSize /= 2;
								cancelCounter = 0;
							}
						}
						// A window of 1 lets one chunk out and then blocks for its ack before the
						// next. This lasts until more than 20 acks let the block at the end of the
						// loop rebuild the window.
						nMaxPending = 1;
						stream.Position = streamStartPosition + nextOffsetToRead;
					}
				}

				int timeSinceAck = timeLastOffsetUpdate.Milliseconds;
				// Updates run every 100 ms, or on every pass once no ack has come for over 10 s;
				// progress here is in bytes.
				if (timeLastFrameUpdate.Milliseconds > 100  ||  timeSinceAck > 10000)
				{
					string msg;
					if (timeSinceAck > 1000)
						msg = String.Format("Waiting {0}s...", timeLastOffsetUpdate.Seconds);
					else
						msg = String.Format("Writing ({0} kb/{1} kb)...", lastReceivedOffset / 1024, bytesToSend / 1024);
					if (statusHandler != null)
					{
						statusHandler.StatusMessage(msg);
						statusHandler.Progress((int)lastReceivedOffset, (int)bytesToSend);

						if (statusHandler.CheckAbort(0))
						{
							// On a user abort, write-abort is sent and the exception is thrown
							// without waiting for a reply.
							WriteAbort();
							throw new C4Exception(ErrorCode.Aborted, "User abort");
						}
					}
					timeLastFrameUpdate.Reset();
				}

				// Once past 20 acks since the last timeout, each pass doubles chunkSize, up to
				// maxChunkSize, and resizes the window; for example, 2048 becomes 4096 and then
				// 8192.
				if (packetSinceRttChange > 20)
				{
					chunkSize *= 2;
					if (chunkSize > options.maxChunkSize)
						chunkSize = options.maxChunkSize;
					nMaxPending = chunkSize * options.maxPendingChunks;
				}
			}
			buffer = null;

			// Once all bytes are acknowledged, an abort request from the handler still sends
			// write-abort and needs a reply within 5 s. Otherwise the done packet with the total
			// size is sent and must be answered within 5 s.
			if (!bWriteDone  ||  (statusHandler != null  &&  statusHandler.CheckAbort(0)) )
			{
				WriteAbort();
				if (statusHandler != null)
					statusHandler.StatusMessage("Aborting...");
				if (!WaitForOk(5000, statusHandler))
					throw new C4Exception(ErrorCode.Valvazo_AbortFailed);
			}
			else
			{
				if (statusHandler != null)
					statusHandler.StatusMessage("Closing transfer...");
				WriteDone(bytesToSend);
				if (!WaitForOk(5000, statusHandler))
					throw new C4Exception(ErrorCode.Valvazo_TransferCloseFailed);
			}
		}


		// ------------------------------------------------
		Ycp.YcpPacket InternalWaitForValvazoPacket(int timeoutMs, IAbortHandler abortHandler)
		{
			// Only packets of the 0x77 family are waited for here.
			return ycp.WaitForPacket(0x77, timeoutMs, abortHandler);
		}
		// ------------------------------------------------
		void InternalCloseReadTransfer(IStatusHandler statusHandler)
		{
			SendReadDone();

			if (statusHandler != null)
			{
				statusHandler.StatusMessage("Closing file...");
				statusHandler.CheckAbort(0);	// To restart wait_sec in status window
			}
			// The wait takes no abort handler, so closing cannot be cut short; no reply throws
			// Valvazo_TransferCloseFailed.
			if (!WaitForOk(4000, null))
				throw new C4Exception(ErrorCode.Valvazo_TransferCloseFailed);
		}
	}
}
