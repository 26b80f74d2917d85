using System;
using System.Linq;
using CALDAREX.IO;
using CALDAREX.Collections;

namespace CALDAREX.Ycp
{
	/// <summary>
	/// Writes packages to a YCP device.
	/// The YcpWriter performs no flushing of the output during writes, so be sure to call Flush manually
	/// when needed, as characters may stall in the buffers otherwise
	/// </summary>
	public class YcpWriter
	{
		/// <summary>
		/// The chunk limit for the escape buffer; the half-size constant is not used in the code
		/// shown.
		/// </summary>
		const int YCP_OUT_RAW_BUFFER_SIZE = 2048;
		const int YCP_OUT_RAW_BUFFER_SIZE_HALF = 1024;

		/// <summary>
		/// A buffer sufficient to fit a maximum sized packet, plus some extra bytes for characher encoding
		/// </summary>
		byte[] escapeBuffer = new byte[YCP_OUT_RAW_BUFFER_SIZE + 8];
		ICommunicationStream commStream;
		IYcpPacketCallback packetCallback;

		/// <summary>
		/// The streams used to communicate from a YCP device
		/// </summary>
		public ICommunicationStream Stream
		{
			get => commStream;
			set => commStream = value;
		}

		/// <summary>
		/// If an instance of IYcpPacketCallback is registered, all outgoing YCP packets are offered to the instance.
		/// </summary>
		public IYcpPacketCallback PacketCallback
		{
			get => packetCallback;
			set => packetCallback = value;
		}

		/// <summary>
		/// Writes a packet with the given type, subtype, and data
		/// </summary>
		unsafe public void WritePacket(byte type, byte subType, byte[] data, int dataSize)
		{
			lock (this)
			{
				// Types 6 and 7 skip framing, escaping and the checksum entirely.
				if (type == (byte)YcpPacketType.AsciiPacket || type == (byte)YcpPacketType.RawBinaryPacket)
				{
					// Piped data is written raw
					commStream.WriteBuffer(data, 0, dataSize);
					if (packetCallback != null)
						packetCallback.OnWritePacket(type, subType, new ByteArrayView(data, 0, dataSize));
				}
				else
				{
					var checkSum = TalrarelCheckSum.InitCheckSumWord();

					fixed (byte* baseBuffer = &escapeBuffer[0])
					{
						var destBuf = baseBuffer;
						// Flushes 4 bytes before the limit, because the next byte may take 2 bytes
						// when escaped and the buffer has 8 spare bytes after the limit.
						var endBuf = baseBuffer + YCP_OUT_RAW_BUFFER_SIZE - 4;

						// Packet start
						*destBuf++ = 0xFC;

						destBuf = WRITE_BYTE_ESCAPED(destBuf, type, ref checkSum);
						destBuf = WRITE_BYTE_ESCAPED(destBuf, subType, ref checkSum);

						// Data size
						destBuf = WRITE_WORD_ESCAPED(destBuf, (ushort)dataSize, ref checkSum);

						// Data
						for (var i = 0; i < dataSize; i++)
						{
							if (destBuf >= endBuf)
							{
								// Long packets go out in several chunks. No other write can
								// interleave, because the whole frame is written while holding the
								// lock.
								commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - baseBuffer));
								destBuf = baseBuffer;
							}
							destBuf = WRITE_BYTE_ESCAPED(destBuf, data[i], ref checkSum);
						}

						var calcCs = checkSum;
						// The checksum is the 16-bit sum of the unescaped type, subtype, length
						// and data bytes, and it is escaped like the data. Updating it after this
						// point has no effect.
						destBuf = WRITE_WORD_ESCAPED(destBuf, calcCs, ref checkSum);	// Raw outgoing packet checksum (ycpChek)

						// Packet end
						*destBuf++ = 0xFD;

						commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - baseBuffer));

						if (packetCallback != null)
							packetCallback.OnWritePacket(type, subType, new ByteArrayView(data, 0, dataSize));
					}
				}
			}

		}

		/// <summary>
		/// Writes a packet with the given type, subtype, and data
		/// </summary>
		unsafe public void WritePacket(byte type, byte subType, ByteArrayView packetData)
		{
			// NULL data aggains way all sense, but code may invoke it nontheless
			if(packetData == null)
			{
				// Null data still produces a valid empty frame. The raw path would pass a null
				// buffer to the stream.
				WritePacket(type, subType, null, 0);
				return;
			}

			lock (this)
			{
				// Get the raw buffer of the packet data
				packetData.GetRawBuffer(out var rawBuffer, out var rawBufOffset, out var rawBufSize);

				if (type == (byte)YcpPacketType.AsciiPacket || type == (byte)YcpPacketType.RawBinaryPacket)
				{
					// Piped data is written raw
					commStream.WriteBuffer(rawBuffer, rawBufOffset, rawBufSize);
					if (packetCallback != null)
						packetCallback.OnWritePacket(type, subType, packetData);
				}
				else
				{
					var checkSum = TalrarelCheckSum.InitCheckSumWord();

					fixed (byte* baseBuffer = &escapeBuffer[0])
					{
						var destBuf = baseBuffer;
						var endBuf = baseBuffer + YCP_OUT_RAW_BUFFER_SIZE - 4;

						// Packet start
						*destBuf++ = 0xFC;

						destBuf = WRITE_BYTE_ESCAPED(destBuf, type, ref checkSum);
						destBuf = WRITE_BYTE_ESCAPED(destBuf, subType, ref checkSum);

						// Data size
						destBuf = WRITE_WORD_ESCAPED(destBuf, (ushort)rawBufSize, ref checkSum);

						// Data
						for (var i = 0; i < rawBufSize; i++)
						{
							if (destBuf >= endBuf)
							{
								commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - baseBuffer));
								destBuf = baseBuffer;
							}
							destBuf = WRITE_BYTE_ESCAPED(destBuf, rawBuffer[i + rawBufOffset], ref checkSum);
						}

						var calcCs = checkSum;
						destBuf = WRITE_WORD_ESCAPED(destBuf, calcCs, ref checkSum);	// Raw outgoing packet checksum (ycpChek)

						// Packet end
						*destBuf++ = 0xFD;

						commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - baseBuffer));

						if (packetCallback != null)
							packetCallback.OnWritePacket(type, subType, packetData);
					}
				}
			}
		}

		/// <summary>
		/// Flush any pending output to the communication device.
		/// For performance, the YCP protocol does not continously flush the output when writing
		/// YCP packets, so any pending non-flushed output may be forver pending until YcpWriter.Flush() is 
		/// explisitly called by a user.
		/// So if you write packets to a device and don't read yet, be sure to call YcpWriter.Flush()
		/// </summary>
		public void Flush()
		{
			lock (this)
				commStream.FlushWriteBuffer();
		}

		/// <summary>
		/// Encodes and writes a byte to the buffer, and updates the checksum
		/// </summary>
		unsafe byte* WRITE_BYTE_ESCAPED(byte* destBuf, Byte val, ref UInt16 checkSum)
		{
			// Encode invalid bytes data
			if (val >= 0xF8 || val == 0x2B)
			{
				*destBuf++ = 0xF8;
				*destBuf++ = (byte)(val - 0xF8);
			}
			else
			{
				*destBuf++ = val;
			}

			// Calculate new checksum
			checkSum += val;

			return destBuf;
		}

		/// <summary>
		/// Encodes and writes a UIn16 word to the buffer, and updates the checksum
		/// </summary>
		unsafe byte* WRITE_WORD_ESCAPED(byte* destBuf, UInt16 val, ref UInt16 checkSum)
		{
			// Little-endian: the low byte is sent first.
			destBuf = WRITE_BYTE_ESCAPED(destBuf, (byte)(val & 0xff), ref checkSum);
			destBuf = WRITE_BYTE_ESCAPED(destBuf, (byte)(val >> 8), ref checkSum);
			return destBuf;
		}
	}
}
