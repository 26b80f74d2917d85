/*
 * Frames outgoing packets and writes them to an ICommunicationStream. Both WritePacket overloads,
 * one taking an array and a length and one taking a ByteArrayView, send the two memory-based
 * packet types unchanged. Other packets are built in the shared escapeBuffer: a start marker, then
 * type, subtype, a 16-bit length, the body and a 16-bit checksum, all escaped, then an end marker.
 * Each public method locks on the instance, so frames from different threads do not mix in
 * escapeBuffer or on the stream. Stream must be set before writing, and PacketCallback, when set,
 * sees each packet after it is written.
 */
using System;
using C4.YS;
using CALDAREX.Collections;

namespace CALDAREX.Ycp {
// YcpWriter
//
// A class for serializing a stream of outgoing packets.

public class YcpWriter
{
	// The buffer size of the writer.
	const int YCP_OUT_RAW_BUFFER_SIZE = 2048; //!< @brief The size of the buffer the YcpWriter can use without flushing itself.
	const int YCP_OUT_RAW_BUFFER_SIZE_HALF = YCP_OUT_RAW_BUFFER_SIZE / 2; //!< @brief Half of YCP_OUT_RAW_BUFFER_SIZE.

    /// <summary>
    /// Holds escaped bytes and is 8 bytes longer than YCP_OUT_RAW_BUFFER_SIZE so the end of a frame
    /// always fits. The body loop flushes once the pointer reaches 2044, so it can stop at 2043. An
    /// escaped last body byte then takes it to 2045, and the checksum (up to 4 bytes) and end
    /// marker bring it to 2050, inside the 2056 bytes.
    /// </summary>
    byte[] escapeBuffer = new byte[YCP_OUT_RAW_BUFFER_SIZE + 8];

    //! @brief The underlying stream
    public ICommunicationStream Stream
    {
        get { return commStream;  }
        set { commStream = value; }
    }
    ICommunicationStream commStream;

    public IYcpPacketCallback PacketCallback
    {
        get { return packetCallback; }
        set { packetCallback = value; }
    }
    IYcpPacketCallback packetCallback;

    public unsafe void WritePacket(byte type, byte subType, byte[] data, int dataSize)
    {
        lock (this)
        {
            // These two types skip framing, escaping and the checksum; the callback still gets the
            // same bytes.
            if (type == (byte)PacketType.DATA_CONCEPTS_TERSE ||
                type == (byte)PacketType.SYSTEM_WRITE_ONLY_CONCEPT)
            {
                // All memory based packets go directly out *without escaping*
                commStream.WriteBuffer(data, 0, dataSize);
                if (packetCallback != null)
                    packetCallback.OnWritePacket(type, subType, 
                        new ByteArrayView(data, 0, dataSize));
                return;
            }
            
            // The sum starts from the TalrarelCheckSum value and adds the unescaped type, subtype,
            // both length bytes and each body byte, wrapping at 65536; the start marker is not
            // added.
            ushort checkSum = TalrarelCheckSum.InitCheckSumWord();
            fixed (byte* ptrData = &escapeBuffer[0])
            {
                byte* destBuf = ptrData;
                
                byte* flushLimit = destBuf + YCP_OUT_RAW_BUFFER_SIZE - 4;
                // Write out packet header
                *destBuf++ = (byte)PacketMarker.PacketStart;
                destBuf = WRITE_BYTE_ESCAPED(destBuf, type, ref checkSum);
                destBuf = WRITE_BYTE_ESCAPED(destBuf, subType, ref checkSum);
                // The length field keeps only the low 16 bits of dataSize, while the loop below
                // writes the whole body.
                destBuf = WRITE_WORD_ESCAPED(destBuf, (ushort)dataSize, ref checkSum);

                // Write the packet body
                for( int i = 0; i < dataSize; i++ )
                {
                    // When the buffer is full, the bytes so far go to the stream and filling
                    // restarts at the front, so a long packet reaches the stream in several
                    // WriteBuffer calls.
                    if (destBuf >= flushLimit)
                    {
                        commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - ptrData));
                        destBuf = ptrData;
                    }
                    destBuf = WRITE_BYTE_ESCAPED(destBuf, data[i], ref checkSum);   
                }
                
                // Write out checksum word.
                ushort calcSum = checkSum;

                // calcSum holds the total from before the checksum's own bytes, because
                // WRITE_WORD_ESCAPED adds those bytes into checkSum as well.
                destBuf = WRITE_WORD_ESCAPED(destBuf, calcSum, ref checkSum);

                *destBuf++ = (byte)PacketMarker.PacketEnd;
    
                commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - ptrData));
                if (packetCallback != null)
                    packetCallback.OnWritePacket(type, subType,
                        new ByteArrayView( data, 0, dataSize ) );
                return;
            }
        }
    } 

    public unsafe void WritePacket(byte type, byte subType, ByteArrayView baData)
    {
        lock (this)
        {
            // Pull out array and view data for easier use below.
            byte[] data; int viewStart, viewSize;
            // Exposes the backing array and window; the body loop indexes from viewStart, and the
            // raw path writes only that window.
            baData.InternalGetByteArray(out data, out viewStart, out viewSize);
        
            if (type == (byte)PacketType.DATA_CONCEPTS_TERSE ||
                type == (byte)PacketType.SYSTEM_WRITE_ONLY_CONCEPT)
            {
                // All memory based packets go directly out *without escaping*
                commStream.WriteBuffer(data, viewStart, viewSize);
                if (packetCallback != null)
                    packetCallback.OnWritePacket(type, subType, baData);
                return;
            }
            
            ushort checkSum = TalrarelCheckSum.InitCheckSumWord();

            fixed (byte* ptrData = &escapeBuffer[0])
            {
                byte* destBuf = ptrData;
                
                byte* flushLimit = destBuf + YCP_OUT_RAW_BUFFER_SIZE - 4;
                // Write out packet header
                *destBuf++ = (byte)PacketMarker.PacketStart;
                destBuf = WRITE_BYTE_ESCAPED(destBuf, type, ref checkSum);
                destBuf = WRITE_BYTE_ESCAPED(destBuf, subType, ref checkSum);
                destBuf = WRITE_WORD_ESCAPED(destBuf, (ushort)viewSize, ref checkSum);

                // Write the packet body
                for( int i = 0; i < viewSize; i++ )
                {
                    if (destBuf >= flushLimit)
                    {
                        commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - ptrData));
                        destBuf = ptrData;
                    }
                    destBuf = WRITE_BYTE_ESCAPED(destBuf, data[i+viewStart], ref checkSum);   
                }
                
                // Write out checksum word.
                ushort calcSum = checkSum;

                destBuf = WRITE_WORD_ESCAPED(destBuf, calcSum, ref checkSum);

                *destBuf++ = (byte)PacketMarker.PacketEnd;
    
                commStream.WriteBuffer(escapeBuffer, 0, (int)(destBuf - ptrData) );
                if (packetCallback != null)
                    packetCallback.OnWritePacket(type, subType, baData);
                return;
            }
        }
    } 

    /// <summary>
    /// Taking the same lock keeps a flush from running while a frame is half written.
    /// </summary>
    public void Flush()
    {
        lock (this)
        {
            commStream.FlushWriteBuffer();
        }
    }

    private unsafe byte* WRITE_BYTE_ESCAPED( byte* destBuf, byte val, ref ushort checkSum)
    {
	    // A value at or above the escape marker, or '+', becomes the marker followed by value
	    // minus marker, so a byte equal to the marker goes out as marker then 0. The checksum adds
	    // the original value.
	    if( val >= (byte)PacketMarker.EscapeCharacter || val == '+')
	    {
        	*destBuf++ = (byte)PacketMarker.EscapeCharacter;
		    *destBuf++ = (byte)(val - (byte)PacketMarker.EscapeCharacter);
	    }
	    else
	    {
		    *destBuf++ = val;
	    }
        checkSum += val;
        return destBuf;
    }

    private unsafe byte* WRITE_WORD_ESCAPED(byte* destBuf, ushort val, ref ushort checkSum)
    {
        // Low byte goes first: 0x1234 is written as 0x34 then 0x12, each escaped and summed.
        destBuf = WRITE_BYTE_ESCAPED(destBuf, (byte)(val & 0xff), ref checkSum);
        destBuf = WRITE_BYTE_ESCAPED(destBuf, (byte)(val >> 8), ref checkSum);
        return destBuf;
    }
}

} // namespace C4.Ycp
