/*
 * Drives a BLE modem over a YcpMaster packet link. Requests such as scan, connect, PHY-rate
 * selection and disconnect are written as BleModemPacket packets. The modem's State, ModemStats
 * and SystemStats packets are parsed into cached snapshots, which are exposed through properties
 * and change events. Those packets arrive through three filters registered on the YcpMaster, or,
 * when filters or the background reader are off, the wait loops read the stream themselves and
 * pass State packets to the same handler. Waiting for a target state uses shared fields:
 * SetupWaitState runs before the request is written, and OnStatePacket sets the event when a reply
 * matches. Static helpers probe serial ports for the modem and open a USB modem port.
 */
using System;
using System.Threading;
using CALDAREX.Ycp;
using System.Diagnostics;
using CALDAREX.IO;

namespace CALDAREX.Connect.Modems
{
	public class TaltevanBleModem : IDisposable
	{
		public const string ModemName = "Son:BleModem";
		/// <summary>
		/// The values line up with Idle, PassiveScan and ActiveScan in ModemState, so Scan casts a
		/// mode straight to the state it waits for.
		/// </summary>
		public enum ScanMode { Disabled=0, Passive=1, Active=2 };
		/// <summary>
		/// Read from the modem as a signed byte; Unknown is used as a wait target that any reported
		/// state satisfies.
		/// </summary>
		public enum ModemState { Unknown=-127, SerialMode=-1, Idle=0, PassiveScan=1, ActiveScan=2, Connecting=3, Connected=4 }

		public struct RemoteSystemStats
		{
			public DateTime updateTime;
			public float voltageVolts;
			public float currentAmps;

			public float cpuUsagePercent;
			public float cpuFrequencyMhz;
			public float ramUsageKbytes;

			public override string ToString()
			{
				// Current is shown in milliamps by multiplying by 1000, e.g. 0.0125 A prints as
				// 12.50mA.
				return string.Format("V={0:N2}v I={1:N2}mA CPU={2:F2}% Clock={3:F0}MHz", voltageVolts, currentAmps * 1000f, cpuUsagePercent, cpuFrequencyMhz);
			}
		}

		public struct BleModemStats
		{
			public DateTime updateTime;
			public ModemState modemState;

			public sbyte rssiDbm;
			public uint txBytesLastSecond;
			public uint rxBytesLastSecond;

			public override string ToString()
			{
				return string.Format("ModemState={0} Rssi(dBm)={1} TX/RX={2:N0}/{3:N0}",
					modemState, rssiDbm, txBytesLastSecond, rxBytesLastSecond);
			}
		}

		public struct ModemInfo
		{
			public string ModemName { get; internal set; }
			public ushort FirmwareVersion { get; internal set; }
			public override string ToString()
			{
				return string.Format("{0} v{1}", ModemName, FirmwareVersion);
			}
		}

		public struct BleModemState
		{
			public string PeerAddress { get; internal set; }
			public sbyte RssiDbm { get; internal set; }
			public ModemState ModemState { get; internal set; }
			public ushort PhyRateKbps { get; internal set; }

			public override string ToString()
			{
				return string.Format("ModemState={0} Rssi(dBm)={1} Peer={2} Rate(kbps)={3}", ModemState, RssiDbm, PeerAddress, PhyRateKbps);
			}
		}

		public class ScanResult
		{
			public string PeerAddress { get; internal set; }
			public sbyte RssiDbm { get; internal set; }
			public string PeerName { get; internal set; }

			public override string ToString()
			{
				return string.Format("Addr={0} Name={1} Rssi(dBm)={2}", PeerAddress, PeerName, RssiDbm);
			}

			/// <summary>
			/// Reads address, RSSI and name in that order; any packet that is not a BLE ScanResult
			/// is rejected with InvalidParameter.
			/// </summary>
			internal static ScanResult FromPacket(YcpPacket packet)
			{
				if (packet.Type != (byte)YcpPacketType.BleModemPacket || packet.SubType != (byte)TaltevanBleModemPacketType.ScanResult)
					throw new C4Exception(ErrorCode.InvalidParameter);

				ScanResult result = new ScanResult();
				result.PeerAddress = packet.Data.Read<string>();
				result.RssiDbm = packet.Data.Read<sbyte>();
				result.PeerName = packet.Data.Read<string>();

				return result;
			}
		}

		// Status Fields
		RemoteSystemStats systemStats;
		BleModemStats modemStats;
		/// <summary>
		/// Target state that OnStatePacket compares against under the lock on targetStateEvent; it
		/// is shared between the caller that sets it and the handler that reads it.
		/// </summary>
		volatile ModemState waitModemState = ModemState.Unknown;
		/// <summary>
		/// Set when a State packet matches the wait target; the same object also serves as the lock
		/// for the target and the event.
		/// </summary>
		ManualResetEvent targetStateEvent = new ManualResetEvent(false);
		BleModemState modemState = new BleModemState { ModemState = ModemState.Idle, PeerAddress = "", RssiDbm = 0 };

		// RS-232
		const int detectResponseTimeoutMs = 150;
		const int extendedTimeoutMs_OldDongle = 10000;
		const int responseTimeoutMs_NewDongle = 1000;
		/// <summary>
		/// Static, so AdjustTimingsToOldDongle changes the timeout for every instance at once.
		/// </summary>
		static int responseTimeoutMs = responseTimeoutMs_NewDongle;
		public const int ModemBaudRate = 1000000;

		public event Action OnStateUpdated;
		public event Action OnSystemStatsUpdated;
		public event Action OnModemStatsUpdated;

		YcpMaster ycp;
		YcpPacketFilter bleSystemPacketFilter = new YcpPacketFilter(YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.SystemStats, true);
		YcpPacketFilter bleStatsPacketFilter = new YcpPacketFilter(YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.ModemStats, true);
		YcpPacketFilter bleStatePacketFilter = new YcpPacketFilter(YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.State, true);

		/// <summary>
		/// When false the filters are never registered, and the wait loops read packets directly.
		/// </summary>
		bool usePacketFilters;

		public TaltevanBleModem(YcpMaster ycp, bool usePacketFilters = true)
		{
			this.usePacketFilters = usePacketFilters;
			bleSystemPacketFilter.OnPacket += OnSystemStatsPacket;
			bleStatsPacketFilter.OnPacket += OnStatsPacket;
			bleStatePacketFilter.OnPacket += OnStatePacket;

			// A fixed past time marks the stats as never updated, and NaN current and voltage mark
			// that no reading has arrived yet.
			systemStats.updateTime = new DateTime(2000, 1, 1);
			systemStats.currentAmps = systemStats.voltageVolts = float.NaN;

			modemStats.updateTime = new DateTime(2000, 1, 1);
			modemStats.modemState = ModemState.Idle;

			// Goes through the property setter so the three filters get registered on the master.
			Ycp = ycp;
		}
		/// <summary>
		/// Runs under the same lock as the match test in OnStatePacket, so a packet cannot see the
		/// new target while the event is still set from an earlier match.
		/// </summary>
		void SetupWaitState(ModemState waitState)
		{
			lock (targetStateEvent)
			{
				waitModemState = waitState;
				targetStateEvent.Reset();
			}
		}

		private void OnStatePacket(YcpPacket packet)
		{
			BleModemState state = new BleModemState();

			// State payload: state (sbyte), RSSI (sbyte), peer address, then an optional 2-byte
			// PHY rate; when it is absent PhyRateKbps stays 0.
			state.ModemState = (ModemState)packet.Data.Read<sbyte>();
			state.RssiDbm = packet.Data.Read<sbyte>();
			state.PeerAddress = packet.Data.Read<string>();
			if (packet.Data.BytesLeft >= 2)
				state.PhyRateKbps = packet.Data.Read<ushort>();

			modemState = state;

			// reset stats when idle
			if (state.ModemState != ModemState.Connected)
			{
				BleModemStats stats = new BleModemStats();
				stats.updateTime = DateTime.Now;
				stats.modemState = state.ModemState;
				stats.rssiDbm = 0;
				stats.txBytesLastSecond = stats.rxBytesLastSecond = 0;
				modemStats = stats;
			}

			lock (targetStateEvent)
			{
				ModemState waitState = waitModemState;

				// match any state
				if (state.ModemState == waitState || waitState == ModemState.Unknown)
				{
					targetStateEvent.Set();
				}
			}
			if (OnStateUpdated != null)
				OnStateUpdated();
		}

		public YcpMaster Ycp
		{
			get { return ycp; }
			// Moves the three filters from the old master to the new one; setting null, as Dispose
			// does, only detaches them.
			set
			{
				if (ycp != null && usePacketFilters)
				{
					ycp.RemovePacketFilter(bleSystemPacketFilter);
					ycp.RemovePacketFilter(bleStatsPacketFilter);
					ycp.RemovePacketFilter(bleStatePacketFilter);
				}
				ycp = value;
				if (ycp != null && usePacketFilters)
				{
					ycp.AddPacketFilter(bleSystemPacketFilter);
					ycp.AddPacketFilter(bleStatsPacketFilter);
					ycp.AddPacketFilter(bleStatePacketFilter);
				}
			}
		}

		void OnStatsPacket(YcpPacket packet)
		{
			BleModemStats stats = new BleModemStats();
			stats.updateTime = DateTime.Now;
			stats.modemState = (ModemState)packet.Data.Read<sbyte>();
			stats.rssiDbm = packet.Data.Read<sbyte>();
			// Stats payload: state, RSSI, then the tx and rx byte counts for the last second as
			// 32-bit values.
			stats.txBytesLastSecond = packet.Data.Read<uint>();
			stats.rxBytesLastSecond = packet.Data.Read<uint>();

			modemStats = stats;

			if (OnModemStatsUpdated != null)
				OnModemStatsUpdated();
		}

		void OnSystemStatsPacket(YcpPacket packet)
		{
			// Voltage arrives in millivolts and current in microamps, e.g. 3300 and 12500 become
			// 3.3 V and 0.0125 A.
			uint voltageMV = packet.Data.Read<uint>();
			uint currentUA = packet.Data.Read<uint>();
			ushort cpuUsagePercent = 0;
			ushort cpuFreqMhz = 0;
			ushort ramKBytes = 0;
			ushort padding = 0;
			// The CPU, clock and RAM fields are read only when at least 8 more bytes follow;
			// otherwise they stay 0.
			if (packet.Data.BytesLeft >= 8)
			{
				cpuUsagePercent = packet.Data.Read<ushort>();
				cpuFreqMhz = packet.Data.Read<ushort>();
				ramKBytes= packet.Data.Read<ushort>();
				padding = packet.Data.Read<ushort>();
			}

			systemStats.currentAmps = (float)currentUA / 1e6f;
			systemStats.voltageVolts = (float)voltageMV / 1000;
			systemStats.updateTime = DateTime.Now;
			// CPU load arrives as a fraction of 65535, e.g. 32768 gives about 50.0 percent.
			systemStats.cpuUsagePercent = 100f * (cpuUsagePercent / 65535f);
			systemStats.cpuFrequencyMhz = cpuFreqMhz;
			systemStats.ramUsageKbytes = ramKBytes;

			if(OnSystemStatsUpdated != null)
				OnSystemStatsUpdated();
		}

		public BleModemState State { get { return modemState; } }
		public RemoteSystemStats SystemStats { get { return systemStats; } }
		public BleModemStats ModemStats { get { return modemStats; } }

		public static bool AdjustTimingsToOldDongle
		{
			// True means the 10000 ms timeout is in use instead of 1000 ms.
			get { return responseTimeoutMs == extendedTimeoutMs_OldDongle; }
			set { responseTimeoutMs = value ? extendedTimeoutMs_OldDongle : responseTimeoutMs_NewDongle; }
		}

		public ModemInfo GetModemInfo(WaitHandle abortEvent = null)
		{
			// Discards already-buffered input so the ModemInfo read below is a reply to this
			// request; throws ResponseTimeout if none comes within responseTimeoutMs.
			ycp.ClearReadBuffer();
			ycp.WritePacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.ModemInfo);
			YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.ModemInfo, responseTimeoutMs, abortEvent);
			if (packet == null)
				throw new C4Exception(ErrorCode.ResponseTimeout);

			// ModemInfo reply: the name string, then a 16-bit firmware version.
			string modemName = packet.Data.Read<string>();
			ushort version = packet.Data.Read<ushort>();

			return new ModemInfo { ModemName = modemName, FirmwareVersion = version };
		}

		public void UpdateState(WaitHandle abortEvent = null)
		{
			// Unknown as the target lets any State reply finish the wait, refreshing State with
			// whatever the modem reports.
			SetupWaitState(ModemState.Unknown);
			ycp.WritePacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.State);
			WaitStateEvent(responseTimeoutMs, abortEvent);
		}

		public void Scan(ScanMode scanMode, string nameFilter, byte durationSeconds = 5, byte maxResultAgeSeconds = 30, WaitHandle abortEvent = null)
		{
			// Scan payload: mode byte, name filter (null is sent as an empty string), scan
			// duration, and maximum result age in seconds.
			YcpPacket packet = new YcpPacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.Scan);
			Trace.WriteLine(String.Format("BLE Scan {0}", scanMode));

			packet.Data.Write<byte>((byte)scanMode);
			if (nameFilter == null)
				nameFilter = "";
			packet.Data.Write<string>(nameFilter);
			packet.Data.Write<byte>(durationSeconds);
			packet.Data.Write<byte>(maxResultAgeSeconds);

			// Waits for the matching state, e.g. Active (2) waits for ActiveScan and Disabled (0)
			// waits for Idle.
			SetupWaitState((ModemState)scanMode);
			YcpMaster localYcp = ycp;
			// If no master is attached, the request is dropped without an error.
			if (localYcp == null)
				return;
			localYcp.WritePacket(packet);
			WaitStateEvent(responseTimeoutMs, abortEvent);
		}

		public ScanResult ReadScanResult(int timeoutMs)
		{
			// Returns null on timeout; State packets met while waiting update State, and an Error
			// packet throws.
			YcpPacket packet = WaitPacketOrNull(TaltevanBleModemPacketType.ScanResult, timeoutMs, null);
			if (packet == null)
				return null;

			return ScanResult.FromPacket(packet);
		}

		public void Connect(string peerAddress, byte requestTimeoutSeconds, bool waitForConnection, WaitHandle abortEvent = null)
		{
			try
			{
				InternalConnect(peerAddress, requestTimeoutSeconds, waitForConnection, abortEvent);
			}
			catch
			{
				// A second attempt is made only when old-dongle timings are on; otherwise the
				// first failure propagates.
				if (!AdjustTimingsToOldDongle)
					throw;

				// For Rev A Dongles ONLY
				InternalConnect(peerAddress, requestTimeoutSeconds, waitForConnection, abortEvent);
			}
		}
		void InternalConnect(string peerAddress, byte requestTimeoutSeconds, bool waitForConnection, WaitHandle abortEvent)
		{
			YcpPacket packet = new YcpPacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.Connect);
			// Leading '*' characters are removed from the address before it is sent.
			peerAddress = peerAddress.TrimStart('*');
			packet.Data.Write<string>(peerAddress);
			packet.Data.Write<byte>(requestTimeoutSeconds);
			packet.Data.Write<byte>(1);

			SetupWaitState(ModemState.Connecting);
			ycp.WritePacket(packet);
			// Allows the response timeout, plus one second per requested timeout second, plus 400
			// ms. For example, 1000 + 5*1000 + 400 = 6400 ms, or 15400 ms with old-dongle timings.
			// Reaching Connecting ends this first wait.
			WaitStateEvent(responseTimeoutMs + requestTimeoutSeconds * responseTimeoutMs_NewDongle + 400, abortEvent);

			if (waitForConnection)
			{
				// Connected can follow Connecting later, so a second wait with the same budget
				// runs when the caller asks for it.
				SetupWaitState(ModemState.Connected);
				WaitState(ModemState.Connected, responseTimeoutMs + requestTimeoutSeconds * responseTimeoutMs_NewDongle + 400, abortEvent);
			}
		}

		public void SelectPhyRate(ushort phyRateKbps, WaitHandle abortEvent = null)
		{
			YcpPacket packet = new YcpPacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.SelectPhyRate);
			packet.Data.Write<UInt16>(phyRateKbps);
			// The request is followed by a wait of up to responseTimeoutMs for an OK packet;
			// PhyRateKbps in State only changes when a later State packet arrives.
			ycp.WritePacket(packet);

			// should return 'ack' vs the actual phyrate
			ycp.WaitForPacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.OK, responseTimeoutMs, abortEvent);
		}

		public void Disconnect(WaitHandle abortEvent)
		{
			// Disconnect reuses the Connect request with an empty address and waits for Idle.
			YcpPacket packet = new YcpPacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.Connect);
			packet.Data.Write<string>("");
			packet.Data.Write<byte>(1);

			// retry if necessary
			Exception lastException = null;
			// Up to three attempts are made, each waiting 1000 ms for Idle regardless of dongle
			// timings; after three failures the last exception is rethrown.
			for (int x = 0; x < 3; x++)
			{
				try
				{
					SetupWaitState(ModemState.Idle);
					ycp.WritePacket(packet);
					ycp.FlushWriteBuffer();
					WaitStateEvent(responseTimeoutMs_NewDongle, abortEvent);
				}
				catch (Exception exc)
				{
					lastException = exc;
					continue;
				}
				return;
			}
			throw lastException;
		}


		YcpPacket WaitPacketOrNull(TaltevanBleModemPacketType packetType, int timeoutMs, WaitHandle abortEvent)
		{
			// Deadline in TickCount milliseconds. Other BLE packets are consumed here: State
			// packets are routed to OnStatePacket, and an Error packet becomes an exception
			// carrying its message.
			int totalStartTickCount = Environment.TickCount;
			int totalTargetTickCount = totalStartTickCount + timeoutMs;
			while (true)
			{
				int now = Environment.TickCount;
				int tmo = totalTargetTickCount - now;
				if (tmo < 0)
					return null;

				int itmo = 10;
				if (tmo < itmo)
					itmo = tmo;

				// The field is copied once, so a master changed to null ends the wait with null
				// instead of a call on null.
				YcpMaster ycp = this.ycp;
				if (ycp == null)
					return null;
				YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.BleModemPacket, tmo, abortEvent);
				if (packet != null)
				{
					if (packet.SubType == (byte)packetType)
						return packet;
					if (packet.SubType == (byte)TaltevanBleModemPacketType.State)
						OnStatePacket(packet);
					if (packet.SubType == (byte)TaltevanBleModemPacketType.Error)
					{
						// Error payload: a 32-bit value that is skipped, then the error text.
						UInt32 deprecatedVal = packet.Data.Read<UInt32>();
						String err = packet.Data.Read<String>();
						throw new C4Exception(ErrorCode.NoError, err);
					}
				}
			}
		}

		private void WaitStateEvent(int timeoutMs, WaitHandle abortEvent)
		{
			// Loops until the target state is seen or the deadline passes, then throws
			// ResponseTimeout with a trace line.
			int totalStartTickCount = Environment.TickCount;
			int totalTargetTickCount = totalStartTickCount + timeoutMs;
			while (true)
			{
				int now = Environment.TickCount;
				int tmo = totalTargetTickCount - now;
				if (tmo < 0)
				{
					Trace.WriteLine(string.Format("Wait State Event TIMEOUT - {0}", timeoutMs));
					throw new C4Exception(ErrorCode.ResponseTimeout, "Modem response timeout");
				}

				int itmo = 10;
				if (tmo < itmo)
					itmo = tmo;

				// With filters and a background reader, State packets reach OnStatePacket on their
				// own. This branch therefore polls the event in slices of at most 10 ms and checks
				// for abort and error packets between slices.
				if (usePacketFilters && ycp.UseBackgroundReader)
				{
					// wait for the background thread to get the expected state
					if (targetStateEvent.WaitOne(itmo))
					{
						targetStateEvent.Reset();
						return;
					}

					// check if disconnecting
					if (abortEvent != null && abortEvent.WaitOne(0))
						throw new C4Exception(ErrorCode.Aborted);

					// check for error packets
					YcpMaster localYcp = this.ycp;
					if (localYcp == null)
						throw new C4Exception(ErrorCode.C4_NotConnected, "Disconnected");

					// A 1 ms read catches an Error packet; any other BLE packet returned here is
					// not processed further.
					YcpPacket errorPacket = localYcp.WaitForPacket((byte)YcpPacketType.BleModemPacket, 1, abortEvent);
					if (errorPacket == null)
						continue;
					if (errorPacket.SubType == (byte)TaltevanBleModemPacketType.Error)
					{
						UInt32 deprecatedVal = errorPacket.Data.Read<UInt32>();
						String err = errorPacket.Data.Read<String>();
						throw new C4Exception(ErrorCode.NoError, err);
					}
					continue;

				}

				// wait directly for packet stream
				YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.BleModemPacket, tmo, abortEvent);
				// Without the filter path, this loop must feed State packets to OnStatePacket
				// itself, then rewind to reread the state byte for the match.
				if (packet != null)
				{
					if (packet.SubType == (byte)TaltevanBleModemPacketType.State)
					{
						OnStatePacket(packet);	// may not have filter installed
						packet.Data.Rewind();
						ModemState state = (ModemState)packet.Data.Read<sbyte>();
						// Unknown matches any state, as in OnStatePacket.
						if (state == waitModemState || waitModemState == ModemState.Unknown)
							return;
					}
					if (packet.SubType == (byte)TaltevanBleModemPacketType.Error)
					{
						UInt32 deprecatedVal = packet.Data.Read<UInt32>();
						String err = packet.Data.Read<String>();
						throw new C4Exception(ErrorCode.NoError, err);
					}
				}
			}
		}


		/// <summary>
		/// Unlike WaitStateEvent, the filter path returns at once if the cached State already
		/// equals the target, so a Connected reported before this call still counts.
		/// </summary>
		private void WaitState(ModemState waitState, int timeoutMs, WaitHandle abortEvent)
		{
			int totalStartTickCount = Environment.TickCount;
			int totalTargetTickCount = totalStartTickCount + timeoutMs;
			while (true)
			{
				int now = Environment.TickCount;
				int tmo = totalTargetTickCount - now;
				if (tmo < 0)
				{
					Trace.WriteLine(string.Format("Wait State TIMEOUT - {0}", timeoutMs));
					throw new C4Exception(ErrorCode.ResponseTimeout, "Modem response timeout");
				}

				int itmo = 10;
				if (tmo < itmo)
					itmo = tmo;

				if (usePacketFilters && ycp.UseBackgroundReader)
				{
					// check if the background thread has already hit this state
					if (modemState.ModemState == waitModemState)
						return;

					// wait for the background thread to get the expected state
					if (targetStateEvent.WaitOne(itmo))
						targetStateEvent.Reset();

					// check if disconnecting
					if (abortEvent != null && abortEvent.WaitOne(0))
						throw new C4Exception(ErrorCode.Aborted);

					// check for error packets
					YcpMaster localYcp = this.ycp;
					if (localYcp == null)
						throw new C4Exception(ErrorCode.C4_NotConnected, "Disconnected");

					YcpPacket errorPacket = localYcp.WaitForPacket((byte)YcpPacketType.BleModemPacket, 1, abortEvent);
					if (errorPacket == null)
						continue;
					if (errorPacket.SubType == (byte)TaltevanBleModemPacketType.Error)
					{
						UInt32 deprecatedVal = errorPacket.Data.Read<UInt32>();
						String err = errorPacket.Data.Read<String>();
						throw new C4Exception(ErrorCode.NoError, err);
					}
					continue;

				}

				// wait directly for packet stream
				YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.BleModemPacket, tmo, abortEvent);
				if (packet != null)
				{
					if (packet.SubType == (byte)TaltevanBleModemPacketType.State)
					{
						OnStatePacket(packet);	// may not have filter installed
						packet.Data.Rewind();
						ModemState state = (ModemState)packet.Data.Read<sbyte>();
						// Only the exact waitState matches here; Unknown is not treated as a
						// wildcard.
						if (state == waitState)
							return;
					}
					if (packet.SubType == (byte)TaltevanBleModemPacketType.Error)
					{
						UInt32 deprecatedVal = packet.Data.Read<UInt32>();
						String err = packet.Data.Read<String>();
						throw new C4Exception(ErrorCode.NoError, err);
					}
				}
			}
		}


		public static ModemInfo DetectModem(ICommunicationStreamRS232 comStream, WaitHandle abortEvent = null)
		{
			// The master is disposed when detection ends; the baud rate is set to ModemBaudRate
			// before probing.
			YcpMaster ycp = new YcpMaster(comStream, false);
			using (ycp)
			{
				comStream.BaudRate = ModemBaudRate;
				return DetectModem(ycp, abortEvent);
			}
		}

		public static ConnectionAddress DetectModemPort(int timeoutMs = 30000, WaitHandle abortEvent = null)
		{
			int startTick = Environment.TickCount;
			while (true)
			{
				// Ports are enumerated afresh on every pass, so a port that appears during the
				// wait is also tried.
				string[] ports = Platform.PortProvider.EnumSerialPorts();
				foreach (string port in ports)
				{
					ICommunicationStreamRS232 comStream = null;
					// Any failure while opening or probing a port moves on to the next port.
					try
					{
						comStream = Connector.ConnectSerial(port, ModemBaudRate, true);
						DetectModem(comStream, abortEvent);
						// The result carries the stream's baud rate; the stream itself is closed
						// in finally, on success as well.
						return new ConnectionAddress(ConnectionType.Serial, port, 0, comStream.BaudRate, "", true);
					}
					catch { }
					finally
					{
						if (comStream != null)
							Connector.Close(comStream);
					}
					if (abortEvent != null && abortEvent.WaitOne(0))
						throw new C4Exception(ErrorCode.Aborted);

					// The timeout is checked between ports and after each pass, so one slow port can
					// run past it.
					if ((Environment.TickCount - startTick) > timeoutMs)
						throw new C4Exception(ErrorCode.C4_Connect_Timeout);
				}
				if (abortEvent != null && abortEvent.WaitOne(0))
					throw new C4Exception(ErrorCode.Aborted);
				if ((Environment.TickCount - startTick) > timeoutMs)
					throw new C4Exception(ErrorCode.C4_Connect_Timeout);
				continue;
			}
		}

		public static ModemInfo DetectModem(YcpMaster ycp, WaitHandle abortEvent)
		{
			// check link protocol by reseting parser
			ycp.WritePacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.Connect);		// respond with generic link packet
			// Each step waits only detectResponseTimeoutMs (150 ms), so a silent port fails fast.
			YcpPacket packet = ycp.WaitForPacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.State, detectResponseTimeoutMs, abortEvent);
			if (packet == null)
				throw new C4Exception(ErrorCode.ResponseTimeout);

			// check if this is our modem
			ycp.WritePacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.ModemInfo);
			packet = ycp.WaitForPacket((byte)YcpPacketType.BleModemPacket, (byte)TaltevanBleModemPacketType.ModemInfo, detectResponseTimeoutMs, abortEvent);
			if (packet == null)
				throw new C4Exception(ErrorCode.ResponseTimeout);

			string modemName = packet.Data.Read<string>();
			ushort version = packet.Data.Read<ushort>();

			return new ModemInfo { ModemName = modemName, FirmwareVersion = version };
		}

		/// <summary>
		/// Example sequence: scan actively for 10 s, poll for results, stop scanning, connect to a
		/// peer whose name starts with "SON", query system info, then disconnect and close the
		/// port.
		/// </summary>
		internal static void SampleUsage()
		{
			ICommunicationStreamRS232 comStream = Platform.PortProvider.OpenSerialPort("COM5", ModemBaudRate, true);

			YcpMaster ycp = new YcpMaster(comStream, true);
			TaltevanBleModem modem = new TaltevanBleModem(ycp);
			TaltevanBleModem.ModemInfo modemInfo = modem.GetModemInfo();

			modem.Scan(ScanMode.Active, "", 10, 30);

			ScanResult found = null;
			// The loop bound reuses responseTimeoutMs_NewDongle (1000) as an iteration count of 10
			// ms reads; the last matching result wins.
			for (int x = 0; x < responseTimeoutMs_NewDongle; x++)
			{
				TaltevanBleModem.ScanResult result = modem.ReadScanResult(10);
				if (result != null)
				{
					if (result.PeerName.ToUpper().StartsWith("SON"))
						found = result;
				}
			}

			modem.Scan(ScanMode.Disabled, "", 0, 0);

			if (found == null)
			{
				Platform.PortProvider.ClosePort(comStream);
				Console.WriteLine("Taltevan system not found. Exiting...");
				return;
			}
			modem.Connect(found.PeerAddress, 5, true);

			CALDAREX.Ycp.YcpSystemInfo info = ycp.GetSystemInfo(4000);

			modem.Disconnect(null);
			Platform.PortProvider.ClosePort(comStream);
		}

		/// <summary>
		/// Only detaches the filters; the master and the stream are not closed here.
		/// </summary>
		public void Dispose()
		{
			Ycp = null;
		}

		public static ICommunicationStream OpenUsbModem(out ConnectionAddress modemAddress)
		{
			// Each enumerated BLE modem port is opened at 2,000,000 baud, and the first that opens
			// is returned, with its address recording baud 0.
			string[] ports = Platform.PortProvider.EnumBleModemPorts();
			Exception lastException = null;

			// attempt each serial port connected to a Taltevan modem
			foreach (string port in ports)
			{

				try
				{
					ICommunicationStreamRS232 comStream = Connector.ConnectSerial(port, 2000000, false);
					modemAddress = new ConnectionAddress(ConnectionType.Serial, port, 0, 0, "", false);
					return comStream;
				}
				catch (Exception exc)
				{
					lastException = exc;
					continue;
				}
			}

			// attempt to detect a serial modem connected to a serial port
			// this may reset the modem baud rate to initial default values
			if (ports.Length == 0)
			{
				lastException = new C4Exception(ErrorCode.C4_PortNotFound, "Modem not found.");
				try
				{
					modemAddress = DetectModemPort();
					ICommunicationStreamRS232 comStream = Connector.ConnectSerial(modemAddress.Address, modemAddress.BaudRate, false);
					return comStream;
				}
				catch (Exception exc) { lastException = exc; }
			}
			throw lastException;
		}
	}
}
