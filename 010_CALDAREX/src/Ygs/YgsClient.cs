/*
 * Opens serial-style gates on a remote device and exposes each one as a stream. YgsMaster sends
 * commands through YcpMaster and registers a filter for gate Data packets. It keeps the open
 * streams in openGates and hands each incoming payload to the stream whose handle matches. A
 * stream buffers received bytes in a circular buffer guarded by lock(this) and signals
 * rxDataEvent. Writes and control calls go straight out as packets, and control calls then wait
 * for a reply. A stream becomes unusable once Close sets its handle to BadHandle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CALDAREX.Ycp;
using CALDAREX.Peldetro;
using CALDAREX.Collections;
using CALDAREX.IO;

namespace CALDAREX.Ygs {
	public class YgsPortInfo {
		string name;
		string type;
		internal YgsPortInfo(string name, string type) {
			this.name = name;
			this.type = type;
		}
		public string Name { get { return name; } }
		public string Type { get { return type; } }
	}

	
	public class YgsGateStream : ICommunicationStreamRS232 {
		string gateName;
		ushort gateHandle;
		YgsMaster ygs;
		CircularBuffer rxBuffer;
		ManualResetEvent rxDataEvent = new ManualResetEvent(false);
		int receivedByteCount;
		int transmitedByteCount;
		int baudRate = YgsConstants.BadBaudRate;
		
		internal YgsGateStream(YgsMaster ygs, ushort gateHandle, string gateName, int rxBufferSize = 32 * 1024) {
			this.ygs = ygs;
			this.gateHandle = gateHandle;
			this.gateName = gateName;
			rxBuffer = new CircularBuffer(rxBufferSize);
			receivedByteCount = 0;
			transmitedByteCount = 0;
		}
		internal ushort Handle { get { return gateHandle; } }

		public string GateName { get { return gateName; } }

		public override string ToString() {
			return string.Format("Gate:{0},handle:0x{1:X}", gateName, gateHandle);
		}

		/// <summary>
		/// Runs on the packet thread. The write is locked against readers, and the event is set
		/// after the lock so waiters see the data already in the buffer.
		/// </summary>
		internal void OnIncomingData(ByteArrayView data) {
			lock (this) {
				rxBuffer.Write(data);
			}
			rxDataEvent.Set();
		}

		/// <summary>
		/// The first read asks the device and caches the answer. Later reads return the cache until
		/// a successful set replaces it.
		/// </summary>
		public int BaudRate {
			get {
				if (baudRate != YgsConstants.BadBaudRate)
					return baudRate;
				var ycp = ygs.Ycp;
				ycp.WritePacket((byte)YcpPacketType.YgsPacket, (byte)YgsPacketType.GetBaud, gateHandle);
				YcpPacket result = ycp.WaitForPacket((byte)YcpPacketType.YgsPacket, YgsConstants.TimeoutMs);
				if (result.SubType != (byte)YgsPacketType.Baud)
					throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
				baudRate = (int)result.Data.Read<UInt32>();
				return baudRate;
			}
			set {
				YcpMaster ycp = ygs.Ycp;
				ycp.WritePacket((byte)YcpPacketType.YgsPacket, (byte)YgsPacketType.GetBaud, gateHandle, (UInt32)value);
				YcpPacket result = ycp.WaitForPacket((byte)YcpPacketType.YgsPacket, YgsConstants.TimeoutMs);
				if (result.SubType != (byte)YgsPacketType.OK)
					throw gateHandle == YgsConstants.BadHandle ? new C4Exception(ErrorCode.C4_NotConnected) : new C4Exception(ErrorCode.Ycp_InvalidResponse);
				baudRate = value;
			}
		}

		public int BytesInReadBuffer {
			get {
				lock (this) {
					return rxBuffer.UsedSpace;
				} 
			}
		}

		public int BytesInWriteBuffer {
			get { return 0; }
		}

		public int ReceivedByteCount { get { return receivedByteCount; } }

		public int TransmittedByteCount { get { return transmitedByteCount; } }

		/// <summary>
		/// Only true sends a packet; false returns without contacting the device.
		/// </summary>
		public void SetBreak(bool @set) {
			if (@set) {
				YcpMaster ycp = ygs.Ycp;
				ycp.WritePacket((byte)YcpPacketType.YgsPacket, (byte)YgsPacketType.Break, gateHandle, (UInt32)5000); // break for 5 seconds
				var result = ycp.WaitForPacket((byte)YcpPacketType.YgsPacket, YgsConstants.TimeoutMs);
				if (result.SubType != (byte)YgsPacketType.OK)
					throw gateHandle == YgsConstants.BadHandle ? new C4Exception(ErrorCode.C4_NotConnected) : new C4Exception(ErrorCode.Ycp_InvalidResponse);
			}
		}

		public void SetCommOptions(Parity parity, int dataBits, int stopBits) {
			YgsParity parity_val = YgsParity.None;
			// Any parity value not listed falls back to None. dataBits and stopBits are sent
			// truncated to one byte each.
			if (parity == Parity.None) parity_val = YgsParity.None;
			else if (parity == Parity.Odd) parity_val = YgsParity.Odd;
			else if (parity == Parity.Even) parity_val = YgsParity.Even;
			else if (parity == Parity.Mark) parity_val = YgsParity.Mark;
			else if (parity == Parity.Space) parity_val = YgsParity.Space;

			YcpMaster ycp = ygs.Ycp;
			ycp.WritePacket((byte)YcpPacketType.YgsPacket, (byte)YgsPacketType.SetCommOptions, gateHandle, (byte)parity_val, (byte)dataBits, (byte)stopBits);
			YcpPacket result = ycp.WaitForPacket((byte)YcpPacketType.YgsPacket, YgsConstants.TimeoutMs);
			if (result.SubType != (byte)YgsPacketType.OK)
				throw gateHandle == YgsConstants.BadHandle ? new C4Exception(ErrorCode.C4_NotConnected) : new C4Exception(ErrorCode.Ycp_InvalidResponse);
		}

		public void ClearReadBuffer() {
			lock (this) {
				this.rxBuffer.Clear();
			}
		}

		public void FlushWriteBuffer() {
			ygs.Ycp.FlushWriteBuffer();
		}

		/// <summary>
		/// A zero timeout only checks the buffer, without checking the connection.
		/// </summary>
		public bool WaitForData(int nBytesToWaitFor, int nTimeoutInMs) {
			if (nTimeoutInMs == 0)
				return BytesInReadBuffer >= nBytesToWaitFor;
			if (gateHandle == YgsConstants.BadHandle)
				throw new C4Exception(ErrorCode.C4_NotConnected);
			int tStart = Environment.TickCount;
			do {
				// WaitOne(1) also limits each pass to about 1 ms, so the timeout is checked even
				// if no data arrives.
				rxDataEvent.Reset();			// Reset event before event check so that there is no gap where the event could get lost.
				if (BytesInReadBuffer >= nBytesToWaitFor)
					return true;
				rxDataEvent.WaitOne(1);
			} while (Environment.TickCount - tStart < nTimeoutInMs);
			return BytesInReadBuffer >= nBytesToWaitFor;			
		}

		/// <summary>
		/// Never waits: the count is clamped to what is buffered, so asking for 100 bytes with 30
		/// buffered returns 30. receivedByteCount counts bytes handed to callers, not bytes
		/// arrived.
		/// </summary>
		public int ReadNow(byte[] buffer, int offset, int count) {
			if (gateHandle == YgsConstants.BadHandle)
				throw new C4Exception(ErrorCode.C4_NotConnected);
			lock (this) {
				int usedCount = rxBuffer.UsedSpace;
				if (count > usedCount)
					count = usedCount;
				count = rxBuffer.Read(buffer, offset, count);
				receivedByteCount += count;
			}
			return count;
		}

		public void ClearWriteBuffer() {
			// This method does nothing because no data is buffered on the client side.
		}

		/// <summary>
		/// Sends the bytes at once as one SendData packet with no local buffering, which is why
		/// BytesInWriteBuffer is always 0.
		/// </summary>
		public void WriteBuffer(byte[] buffer, int offset, int count) {
			if (gateHandle == YgsConstants.BadHandle)
				throw new C4Exception(ErrorCode.C4_NotConnected);
			ByteArrayView bav = new ByteArrayView(buffer, offset, count);
			ygs.Ycp.WritePacket((byte)YcpPacketType.YgsPacket, (byte)YgsPacketType.SendData, gateHandle, bav);
			transmitedByteCount += count;
		}

		public int ReadBuffer(byte[] buffer, int offset, int count) {
			return ReadNow(buffer, offset, count);
		}

		/// <summary>
		/// Works from a saved copy of the handle. A second Close sees BadHandle and returns. The
		/// stream is removed from the master first so no more data is routed to it, and the handle
		/// is marked bad under the lock so other calls fail with NotConnected. Only then is the
		/// remote close sent.
		/// </summary>
		public void Close() {
			ushort handle = gateHandle;
			if (handle == YgsConstants.BadHandle)
				return;
			ygs.OnGateClose(this);
			lock (this) {
				gateHandle = YgsConstants.BadHandle;
			}
			YcpMaster ycp = ygs.Ycp;
			ycp.WritePacket((byte)YcpPacketType.YgsPacket, (byte)YgsPacketType.Close, handle);
			YcpPacket result = ycp.WaitForPacket((byte)YcpPacketType.YgsPacket, YgsConstants.TimeoutMs);
			if (result.SubType != (byte)YgsPacketType.OK)
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
		}
	}

	public class YgsMaster {
		YcpMaster ycp;
		YgsPortInfo[] portInfos;
		string[] portNames;
		YcpPacketFilter gateDataFilter = new YcpPacketFilter(YcpPacketType.YgsPacket, (byte)YgsPacketType.Data, true);
		List<YgsGateStream> openGates = new List<YgsGateStream>();

		public YgsMaster(YcpMaster ycp) {
			Ycp = ycp;
			gateDataFilter.OnPacket += new YcpPacketFilter.PacketHandler(OnDataPacket);
		}

		public YcpMaster Ycp { 
			get { return ycp; }
			// Moves the data filter from the old master to the new one, so gate data arrives only
			// through the current connection.
			set {
				lock (this) {
					if (ycp != null) {
						ycp.RemovePacketFilter(gateDataFilter);
					}
					ycp = value;
					if (ycp != null) {
						ycp.AddPacketFilter(gateDataFilter);
					}
				} 
			}
		}

		YgsPortInfo[] Ports { get { return portInfos; } }
		public string[] PortNames { get { return portNames; } }

		/// <summary>
		/// The reply is a list of name and type string pairs read until it is empty. The arrays are
		/// replaced only after the whole reply has been parsed.
		/// </summary>
		public void EnumPorts(WaitHandle abortEvent = null) {
			ycp.ClearReadBuffer();
			ycp.SendCommand("Gate_Ports");
			YcpPacket resultPacket = ycp.WaitForResultPacket(PeldetroDataType.String, YgsConstants.TimeoutMs, abortEvent);
			List<string> names = new List<string>();
			List<YgsPortInfo> infos = new List<YgsPortInfo>();
			while (resultPacket.Data.BytesLeft > 0) {
				string portName = resultPacket.Data.Read<string>();
				names.Add(portName);
				string portType = resultPacket.Data.Read<string>();
				infos.Add(new YgsPortInfo(portName, portType));
			}
			portInfos = infos.ToArray();
			portNames = names.ToArray();
		}

		public YgsGateStream Connect(string portName, string password, WaitHandle abortEvent = null) {
			ycp.ClearReadBuffer();
			ycp.SendCommand("Gate_Connect", portName, password);
			// The reply word is the handle that later Data packets carry. Adding the stream to
			// openGates is what lets OnDataPacket deliver to it.
			YcpPacket resultPacket = ycp.WaitForResultPacket(PeldetroDataType.Word, YgsConstants.TimeoutMs, abortEvent);
			ushort gateHandle = resultPacket.Data.Read<UInt16>();
			YgsGateStream gateStream = new YgsGateStream(this, gateHandle, portName, 32*1024);
			lock (this) {
				openGates.Add(gateStream);
			}
			return gateStream;
		}

		internal void OnGateClose(YgsGateStream gate) {
			lock (this) {
				openGates.Remove(gate);
			}
		}

		/// <summary>
		/// The first UInt16 of the payload is the gate handle, and an unreadable payload falls back
		/// to BadHandle. The scan does not stop at a match, so the last matching gate wins.
		/// Delivery happens outside the master's lock, with BufferLeft holding the bytes after the
		/// handle.
		/// </summary>
		void OnDataPacket(YcpPacket packet) {
			ushort handle = YgsConstants.BadHandle;
			try {
				handle = packet.Data.Read<UInt16>();
			}
			catch (Exception) {
				handle = YgsConstants.BadHandle;
			}
			YgsGateStream gateStream = null;
			lock (this) {
				int count = openGates.Count;
				for (int i = 0; i < count; i++) {
					YgsGateStream g = openGates[i];
					if (g.Handle == handle) {
						gateStream = g;
					}
				}
			}
			if (gateStream == null)
				return;
			gateStream.OnIncomingData(packet.Data.BufferLeft);
		}
	}
}
