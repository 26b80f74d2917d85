/*
 * Tests the YCP master, and the transfer, modem and connector code built on it, by playing the
 * remote side over an in-memory line. Each test starts a master call on a pool task and waits with
 * Line.NextFrame for the frame the master writes. It checks that frame once Unframe has removed
 * the escapes and the checksum, then answers with bytes built by Frame and Str and passed to
 * Line.Send. The master's call then returns or throws from its task, and the test reads the result
 * or unwraps the AggregateException. Line keeps each direction in its own locked buffer, so the
 * test thread and the task running the master can use it at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using CALDAREX.IO;
using CALDAREX.Peldetro;
using CALDAREX.Valvazo;
using CALDAREX.Ycp;
using Xunit;

namespace CALDAREX.Tests
{
    public class YcpMasterTests
    {
        /// <summary>In-memory line: the test reads what the master writes and sends the replies.</summary>
        class Line : ICommunicationStream
        {
            /// <summary>
            /// Bytes queued by Send for the master to read, taken in order by ReadNow; every access
            /// locks this queue.
            /// </summary>
            readonly Queue<byte> toMaster = new Queue<byte>();
            /// <summary>
            /// Bytes the master has written, kept in order until NextFrame removes one whole frame
            /// from the front.
            /// </summary>
            readonly List<byte> fromMaster = new List<byte>();

            /// <summary>
            /// Makes a whole reply available at once; the master may still read it in smaller
            /// pieces, depending on the counts it asks for.
            /// </summary>
            public void Send(byte[] bytes) { lock (toMaster) foreach (byte b in bytes) toMaster.Enqueue(b); }

            /// <summary>Waits for the next frame the master writes and returns it unescaped.</summary>
            public byte[] NextFrame(out byte[] wire)
            {
                // Polls 500 times with 10 ms sleeps, so about five seconds pass before
                // TimeoutException, which fails the test instead of hanging it.
                for (int t = 0; t < 500; t++)
                {
                    lock (fromMaster)
                    {
                        // Inside an escaped frame 0xFD appears only as the end marker, so the
                        // first one found closes the oldest complete frame; a frame still being
                        // written has none yet and the loop waits.
                        int end = fromMaster.IndexOf(0xFD);
                        if (end >= 0)
                        {
                            // The wire copy keeps the escape sequences, so a test can check how
                            // bytes went out on the line.
                            wire = fromMaster.Take(end + 1).ToArray();
                            fromMaster.RemoveRange(0, end + 1);
                            return Unframe(wire);
                        }
                    }
                    Thread.Sleep(10);
                }
                throw new TimeoutException();
            }

            public void WriteBuffer(byte[] buffer, int offset, int count) { lock (fromMaster) fromMaster.AddRange(buffer.Skip(offset).Take(count)); }
            /// <summary>
            /// Waits without limit (timeout -1) until at least one byte is queued, then returns up
            /// to count bytes, so it may return fewer than were asked for.
            /// </summary>
            public int ReadBuffer(byte[] buffer, int offset, int count) { WaitForData(1, -1); return ReadNow(buffer, offset, count); }
            public int ReadNow(byte[] buffer, int offset, int count)
            {
                lock (toMaster)
                {
                    // Takes no more bytes than are queued; with an empty queue it returns 0
                    // without waiting.
                    int n = Math.Min(count, toMaster.Count);
                    for (int i = 0; i < n; i++) buffer[offset + i] = toMaster.Dequeue();
                    return n;
                }
            }
            public bool WaitForData(int nBytesToWaitFor, int nTimeoutInMs)
            {
                int t0 = Environment.TickCount;
                // Waits for at least one byte even when asked for zero or fewer.
                while (BytesInReadBuffer < Math.Max(1, nBytesToWaitFor))
                {
                    // A negative timeout means waiting for ever.
                    if (nTimeoutInMs >= 0 && Environment.TickCount - t0 >= nTimeoutInMs) return false;
                    Thread.Sleep(1);
                }
                return true;
            }
            public int BytesInReadBuffer { get { lock (toMaster) return toMaster.Count; } }
            /// <summary>
            /// Writes are never buffered and no traffic is counted, so these report zero and
            /// flushing or clearing the write side does nothing.
            /// </summary>
            public int BytesInWriteBuffer => 0;
            public void ClearReadBuffer() { lock (toMaster) toMaster.Clear(); }
            public void FlushWriteBuffer() { }
            public void ClearWriteBuffer() { }
            public int ReceivedByteCount => 0;
            public int TransmittedByteCount => 0;
        }

        /// <summary>
        /// Packet types 2 and 3 mark command and result; in a result subtype the tests OR 0xC0 with
        /// either a data type shifted left by 2 or a small value in the low bits that the master
        /// reports as a failure.
        /// </summary>
        const byte CommandPacket = 2, ResultPacket = 3, ResultFirstAndLast = 0xC0;

        /// <summary>Frame as the protocol defines it: FC, escaped type, subtype, length, data and checksum, FD.</summary>
        static byte[] Frame(byte type, byte subType, byte[] data, bool corrupt = false)
        {
            // Header of four bytes: type, subtype, then the data length low byte first, so lengths
            // up to 65535 fit.
            var raw = new List<byte> { type, subType, (byte)data.Length, (byte)(data.Length >> 8) };
            raw.AddRange(data);
            // The checksum is the sum of the header and data bytes, started from 42390 and cut to
            // 16 bits; corrupt adds one so that the checksum no longer matches the bytes.
            ushort sum = (ushort)(raw.Aggregate(42390, (s, b) => s + b) + (corrupt ? 1 : 0));
            raw.Add((byte)sum);
            raw.Add((byte)(sum >> 8));
            var wire = new List<byte> { 0xFC };
            foreach (byte b in raw)
                wire.AddRange(b >= 0xF8 || b == 0x2B ? new[] { (byte)0xF8, (byte)(b - 0xF8) } : new[] { b });
            wire.Add(0xFD);
            return wire.ToArray();
        }

        static byte[] Unframe(byte[] wire)
        {
            // Checks the start marker, then skips it and the last byte, which NextFrame found as
            // 0xFD.
            Assert.Equal(0xFC, wire[0]);
            var raw = new List<byte>();
            for (int i = 1; i < wire.Length - 1; i++)
                raw.Add(wire[i] == 0xF8 ? (byte)(wire[++i] + 0xF8) : wire[i]);
            int size = raw[2] + (raw[3] << 8);
            // Six bytes beyond the data: four of header and two of checksum.
            Assert.Equal(size + 6, raw.Count);
            Assert.Equal((ushort)raw.Take(size + 4).Aggregate(42390, (s, b) => s + b), (ushort)(raw[size + 4] + (raw[size + 5] << 8)));
            // Returns the header and data; the checksum bytes are dropped once they have been
            // checked.
            return raw.Take(size + 4).ToArray();
        }

        /// <summary>
        /// String as the tests encode it: a two-byte length counting the UTF-8 bytes plus the
        /// terminating zero, then the bytes, then 0, so "Gain" gives 05 00 47 61 69 6E 00. The high
        /// length byte is always 0, so only short strings fit.
        /// </summary>
        static byte[] Str(string s) { byte[] text = Encoding.UTF8.GetBytes(s); return new[] { (byte)(text.Length + 1), (byte)0 }.Concat(text).Concat(new byte[] { 0 }).ToArray(); }

        /// <summary>
        /// Fixed double used as a reply value; the tests compare it exactly after it has passed
        /// through Frame, the line and the master.
        /// </summary>
        static readonly double Value = BitConverter.Int64BitsToDouble(0x3FF8FCFDF8FFFE2B);

        [Fact]
        public void GetVarValueSendsEscapedRequestAndDecodesEscapedReply()
        {
            var line = new Line();
            using (var ycp = new YcpMaster(line))
            {
                // Runs on a pool task because GetVarValue waits for the reply that this thread
                // sends afterwards; the name holds '+', byte 0x2B, which must be escaped on the
                // wire.
                Task<PeldetroValue> get = Task.Run(() => ycp.GetVarValue("Gain+", 3000, new PeldetroType(PeldetroDataType.Real)));

                byte[] request = line.NextFrame(out byte[] wire);
                // The request is a command packet whose subtype is the Get code with no data; its
                // two length bytes are checked only by Unframe.
                Assert.Equal(new byte[] { CommandPacket, YcpHelp.YCP_MAKE_CMD_CODE(YcpCommandType.Get, PeldetroDataType.NoData) }, request.Take(2));
                Assert.Equal(Str("Gain+"), request.Skip(4));
                // Searches every pair of neighbouring bytes on the raw wire for F8 33, which shows
                // the '+' was escaped; BytesComparer compares the pairs by content.
                Assert.Contains(new byte[] { 0xF8, 0x33 }, Enumerable.Range(0, wire.Length - 1).Select(i => new[] { wire[i], wire[i + 1] }), new BytesComparer());

                // The reply subtype sets ResultFirstAndLast together with Real shifted left by 2;
                // its data repeats the name, then gives the eight little-endian bytes of Value.
                line.Send(Frame(ResultPacket, (byte)(ResultFirstAndLast | (byte)PeldetroDataType.Real << 2), Str("Gain+").Concat(BitConverter.GetBytes(Value)).ToArray()));
                // Result blocks until the master has decoded the reply.
                Assert.Equal(Value, get.Result.Get<double>());
            }
        }

        [Fact]
        public void CorruptedReplyIsDroppedAndFailureResultsThrowTheirCodes()
        {
            var line = new Line();
            using (var ycp = new YcpMaster(line))
            {
                Task<PeldetroValue> get = Task.Run(() => ycp.GetVarValue("Gain", 3000, new PeldetroType(PeldetroDataType.Real)));
                line.NextFrame(out _);
                // This first reply has a wrong checksum and carries 1.0; the master is expected to
                // drop it and return Value from the second reply, so getting 1.0 or an error fails
                // the test.
                line.Send(Frame(ResultPacket, ResultFirstAndLast, Str("Gain").Concat(BitConverter.GetBytes(1.0)).ToArray(), corrupt: true));
                line.Send(Frame(ResultPacket, ResultFirstAndLast, Str("Gain").Concat(BitConverter.GetBytes(Value)).ToArray()));
                Assert.Equal(Value, get.Result.Get<double>());

                // Set with a ushort: the command code names Word, and the data is the name
                // followed by 5, low byte first.
                Task set = Task.Run(() => ycp.SetVarValue("Gain", (PeldetroVariant)(ushort)5, 3000));
                byte[] request = line.NextFrame(out _);
                Assert.Equal(new byte[] { CommandPacket, YcpHelp.YCP_MAKE_CMD_CODE(YcpCommandType.Set, PeldetroDataType.Word) }, request.Take(2));
                Assert.Equal(Str("Gain").Concat(new byte[] { 5, 0 }), request.Skip(4));
                // A result with no data and no failure bits ends the set without error.
                line.Send(Frame(ResultPacket, ResultFirstAndLast, new byte[0]));
                set.Wait();

                set = Task.Run(() => ycp.SetVarValue("Gain", (PeldetroVariant)(ushort)5, 3000));
                line.NextFrame(out _);
                // Failure value 5 in the low bits, with data holding a 32-bit 645 and then a
                // string; the master is expected to throw C4Exception with
                // Peldetro_DataTypeNotSupported and that string as its message.
                line.Send(Frame(ResultPacket, ResultFirstAndLast | 0x05, BitConverter.GetBytes(645u).Concat(Str("out of range")).ToArray()));
                // Task.Wait wraps the exception in AggregateException; rethrowing the inner one
                // lets Assert.Throws check the C4Exception type itself.
                var failed = Assert.Throws<C4Exception>(() => { try { set.Wait(); } catch (AggregateException x) { throw x.InnerException; } });
                Assert.Equal(ErrorCode.Peldetro_DataTypeNotSupported, failed.Code);
                Assert.Equal("out of range", failed.Message);

                set = Task.Run(() => ycp.SetVarValue("Gain", (PeldetroVariant)(ushort)5, 3000));
                line.NextFrame(out _);
                // Failure value 3, with only the name as data, is expected to give
                // Ycp_UnknownCommand.
                line.Send(Frame(ResultPacket, ResultFirstAndLast | 0x03, Str("Gain")));
                failed = Assert.Throws<C4Exception>(() => { try { set.Wait(); } catch (AggregateException x) { throw x.InnerException; } });
                Assert.Equal(ErrorCode.Ycp_UnknownCommand, failed.Code);
            }
        }

        [Fact]
        public void VerifyFailsWhenTheRemoteFileEndsBeforeTheLocalOne()
        {
            // Packet type of the transfer messages; the test checks only the type and subtype of
            // each request.
            const byte Valvazo = 119;
            var line = new Line();
            using (var ycp = new YcpMaster(line))
            using (var local = new StreamWrapper(new MemoryStream(new byte[100])))
            {
                // Chunks of at most 64 bytes with one request pending, so requests come one at a
                // time and the first one covers bytes 0 to 63 of the 100-byte local stream.
                var options = new ValvazoTransferOptions { maxChunkSize = 64, maxPendingChunks = 1 };
                Task verify = Task.Run(() => new ValvazoMaster(ycp).VerifyStream("fw", local, 0, 100, null, options));
                Assert.Equal(new byte[] { Valvazo, (byte)ValvazoPacketType.ReadDataSum }, line.NextFrame(out _).Take(2));
                // The sum this reply claims for the first 64 bytes, computed with the same Adler
                // sum over a new 64-byte view; it must match the local bytes, because the master
                // is expected to go on to a second request.
                uint sum = TalrarelCheckSum.ComputeAdlerSum(new Collections.ByteArrayView(64), 0, 64);
                // DataSum data: a 32-bit offset of 0, a 16-bit length of 64 and the 32-bit sum.
                line.Send(Frame(Valvazo, (byte)ValvazoPacketType.DataSum, BitConverter.GetBytes(0u).Concat(BitConverter.GetBytes((ushort)64)).Concat(BitConverter.GetBytes(sum)).ToArray()));
                Assert.Equal(new byte[] { Valvazo, (byte)ValvazoPacketType.ReadDataSum }, line.NextFrame(out _).Take(2));
                // The remote file ends at byte 64 while the local stream holds 100 bytes.
                line.Send(Frame(Valvazo, (byte)ValvazoPacketType.ReadEof, new byte[0]));
                // Even though the verify will fail, the master still ends the read with ReadDone,
                // and the error is expected only after the Ok reply.
                Assert.Equal(new byte[] { Valvazo, (byte)ValvazoPacketType.ReadDone }, line.NextFrame(out _).Take(2));
                line.Send(Frame(Valvazo, (byte)ValvazoPacketType.Ok, new byte[0]));
                var failed = Assert.Throws<C4Exception>(() => { try { verify.Wait(); } catch (AggregateException x) { throw x.InnerException; } });
                Assert.Equal(ErrorCode.Valvazo_VerifyFailed, failed.Code);
            }
        }

        [Fact]
        public void BleModemUpdateStateReadsTheReplyWithoutPacketFilters()
        {
            // Packet type and subtype of the modem state request.
            const byte BleModem = 125, State = 2;
            var line = new Line();
            using (var ycp = new YcpMaster(line, false))
            using (var modem = new CALDAREX.Connect.Modems.TaltevanBleModem(ycp, false))
            {
                Task update = Task.Run(() => modem.UpdateState());
                Assert.Equal(new byte[] { BleModem, State }, line.NextFrame(out _).Take(2));
                // Reply data: two bytes, 4 and -60 taken as an unsigned byte, then the peer
                // address string; these must be read as Connected with peer "AA:BB".
                line.Send(Frame(BleModem, State, new byte[] { 4, unchecked((byte)-60) }.Concat(Str("AA:BB")).ToArray()));
                update.Wait();
                // UpdateState sets State from the reply, so State is read only after that task has
                // finished.
                Assert.Equal(CALDAREX.Connect.Modems.TaltevanBleModem.ModemState.Connected, modem.State.ModemState);
                Assert.Equal("AA:BB", modem.State.PeerAddress);
            }
        }

        /// <summary>
        /// A Line that also serves as an RS-232 port; break, baud rate and framing options have no
        /// effect on it.
        /// </summary>
        class ModemPort : Line, ICommunicationStreamRS232
        {
            public void SetBreak(bool set) { }
            public int BaudRate { get; set; }
            public void SetCommOptions(Parity parity, int dataBits, int stopBits) { }
        }

        /// <summary>
        /// Port provider that hands out one shared ModemPort for any name and records each stream
        /// given to ClosePort, so a test can see which ports were closed and how often.
        /// </summary>
        class ModemPorts : IPortProvider
        {
            public readonly List<ICommunicationStream> Closed = new List<ICommunicationStream>();
            public ModemPort Port = new ModemPort();
            public string[] EnumSerialPorts() { return new string[0]; }
            public string[] EnumBleModemPorts() { return new string[0]; }
            public string[] EnumS24ModemPorts() { return new string[0]; }
            public ICommunicationStreamRS232 OpenSerialPort(string portName, int baudRate, bool flowControl = false) { return Port; }
            public void ClosePort(ICommunicationStream port) { Closed.Add(port); }
        }

        [Fact]
        public void BleConnectClosesTheModemPortWhenTheModemDoesNotAnswer()
        {
            var ports = new ModemPorts();
            // Replaces the process-wide provider, so any serial port opened during the connect is
            // ModemPort; nothing is ever queued on it, so the modem never answers.
            Platform.PortProvider = ports;
            try
            {
                var error = Assert.Throws<C4Exception>(() => CALDAREX.Connect.Connector.Connect(
                    new CALDAREX.Connect.ConnectionAddress(CALDAREX.Connect.ConnectionType.BluetoothLE, "AA:BB"),
                    new CALDAREX.Connect.ConnectionAddress(CALDAREX.Connect.ConnectionType.Serial, "modem")));
                Assert.Equal(ErrorCode.ResponseTimeout, error.Code);
                // The one port must have been closed exactly once after the timeout.
                Assert.Equal(new ICommunicationStream[] { ports.Port }, ports.Closed);
            }
            finally
            {
                // Runs whether or not the assertions pass, so Platform.Init is always called after
                // the shared provider was replaced above.
                Platform.Init();
            }
        }

        /// <summary>
        /// Compares byte arrays by content; the hash uses only the length, which equal arrays
        /// always share.
        /// </summary>
        class BytesComparer : IEqualityComparer<byte[]>
        {
            public bool Equals(byte[] a, byte[] b) => a.SequenceEqual(b);
            public int GetHashCode(byte[] a) => a.Length;
        }
    }
}
