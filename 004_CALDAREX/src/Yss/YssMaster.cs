/*
 * Controls sampling on a sensor through a YcpMaster. Start, stop and status requests are raw 0x75
 * packets, and their replies pass through one checker that turns error packets into exceptions.
 * Sample info, structure names and timings are named commands whose replies arrive as first,
 * middle and last result packets. UpdateSensorInfo combines these queries into a YssSensorInfo and
 * fetches again only what changed identifiers require. The latest sensor status is cached and
 * replaced by each status reply.
 */
using System;
using System.Collections.Generic;

namespace CALDAREX.Yss
{
	public class YssMaster
	{
		Ycp.YcpMaster				ycp;
		/// <summary>
		/// Replaced by each sensor-status reply that InternalWaitForSensorStatus receives;
		/// SensorStatus returns the latest one.
		/// </summary>
		YssSensorStatus				sensorStatus = new YssSensorStatus();

	//	API
		public YssMaster(Ycp.YcpMaster ycp)
		{
			this.ycp = ycp;
		}

		public YssSensorStatus SensorStatus
		{
			get {return sensorStatus;}
		}

		// YssGetSensorStatus
		public void ReadSensorStatus(IAbortHandler abortHandler)
		{
			// Clearing the read buffer first keeps an earlier, unread status packet from being
			// taken as the reply.
			ycp.ClearReadBuffer();
			ycp.WritePacket(0x75, 0x17);
			InternalWaitForSensorStatus(4000, abortHandler);
		}

		// YssGetSampleInfo
		public Ydf.YdfSampleStructure[] GetSampleInfo(IAbortHandler abortHandler)
		{
			ycp.ClearReadBuffer();
			ycp.SendCommand("GetSampleInfo");
			Ycp.YcpPacket packet = ycp.WaitForResultPacket(Peldetro.PeldetroDataType.Word, 4000, abortHandler);
			// The first result packet carries the 2-byte count and must be flagged first but not
			// last. Then count middle packets follow, each named "SampleInfo" in any case and
			// holding one sample structure, and a last packet closes the reply; two samples take
			// four packets.
			int count = packet.Data.Read<UInt16>();

			if (!packet.IsResultFirst  ||  packet.IsResultLast)
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

			Ydf.YdfSampleStructure[] ret = new Ydf.YdfSampleStructure[count];
			for (int i = 0; i < count; i++)
			{
				packet = ycp.WaitForResultPacket(Peldetro.PeldetroDataType.NoData, 4000, abortHandler);
				if (packet.IsResultFirst  ||  packet.IsResultLast  ||  !packet.HasResultVarName)
					throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

				string s = packet.Data.Read<string>();
				if (String.Compare(s, "SampleInfo", true) != 0)
					throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

				Ydf.YdfSampleStructure sample = Ydf.YdfSampleStructure.ReadFromBuffer(packet.Data);
				ret[i] = sample;
			}
			packet = ycp.WaitForResultPacket(Peldetro.PeldetroDataType.NoData, 4000, abortHandler);
			if (!packet.IsResultLast)
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

			Ydf.YdfSampleStructure[] orgRet = Ydf.YdfSampleStructure.OrganizeDataStructures(ret);
			return orgRet;
		}

		public void UpdateSensorInfo(YssSensorInfo sensorInfo, IAbortHandler abortHandler)
		{
			Ycp.YcpSystemInfo si = ycp.GetSystemInfo(4000, abortHandler);
			Ycp.YcpSystemInfo siOld = sensorInfo.SystemInfo;
			// Fast path: if version, build time, configuration time and serial number all match,
			// and sample tables exist or the sensor status is 0, only the system info is
			// refreshed.
			if	(siOld != null
				&&  si.InstrumentVersion == siOld.InstrumentVersion  &&  si.BuildTime == siOld.BuildTime
				&&  si.ConfigTime == siOld.ConfigTime  &&  si.SerialNumber == siOld.SerialNumber
				&&  (sensorInfo.sampleTables.Length > 0  ||  (int)si.SensorStatus == 0)
				)
			{// Set OK.
				sensorInfo.systemInfo = si;
				return;
			}

			Peldetro.PeldetroTypeSet typeSet = sensorInfo.typeSet;
			bool bGetVarInfo = false;
			// The structure type set is fetched again only when version or build time changed or
			// no type set is cached. A changed configuration time or serial number keeps the old
			// types but rereads everything else.
			if (siOld == null
				||  si.InstrumentVersion != siOld.InstrumentVersion 
				||  si.BuildTime != siOld.BuildTime
				||  sensorInfo.typeSet == null
				||  sensorInfo.typeSet.Count == 0
				)
			{
				bGetVarInfo = true;
			}

			if (bGetVarInfo)
			{
				string[] structNames = GetStructureNames(abortHandler);
				typeSet = GetStructuresTypeSet(structNames, abortHandler);
			}

			// Sample tables, configuration values and timings are read into locals first.
			// sensorInfo is written only after all queries succeed, so an exception leaves it
			// unchanged.
			Ydf.YdfSampleStructure[] sampleTables	= GetSampleInfo(abortHandler);
			Peldetro.PeldetroStructureList configStructures	= ReadSensorStructures(typeSet, abortHandler);

			YssSampleTimings samplingTimings;
			YssSampleTimingLimits samplingTimingLimits;
			GetSampleTimingsAndLimits(abortHandler, out samplingTimings, out samplingTimingLimits);
		
			sensorInfo.systemInfo				= si;
			sensorInfo.typeSet					= typeSet;
			sensorInfo.configurationStructures	= configStructures;
			sensorInfo.sampleTables				= sampleTables;
			sensorInfo.timingLimits				= samplingTimingLimits;
			sensorInfo.masterTimings			= samplingTimings;
			sensorInfo.updateTime				= DateTime.Now;
		}
		
		// YssSetSampleTimings
		public void SetSampleTimings(YssSampleTimings newTimings, IAbortHandler abortHandler)
		{
			// Stream id 0; both durations are sent as 32-bit unsigned values.
			ycp.SendCommand("SetStreamTiming", (ushort)0, (uint)newTimings.sampleDuration, (uint)newTimings.timeBetweenSamples);
			ycp.WaitForResultPacket(Peldetro.PeldetroDataType.NoData, 4000, abortHandler);
		}

		// YssPrestartSampling
		public void PreStartSampling(IAbortHandler abortHandler)
		{
			ycp.WritePacket(0x75, 0x01);
			InternalWaitForSensorStatus(4000, abortHandler);
		}

		// YssStartSampling
		public void StartSampling(IAbortHandler abortHandler)
		{
			ycp.WritePacket(0x75, 0x0b);
			InternalWaitForSensorStatus(4000, abortHandler);
		}

		// YssStartSampleEx
		public void StartSampleEx(uint sampleCount, YssSampleTimings timings, IAbortHandler abortHandler)
		{
			// The payload is stream id, sample count and both timings: 2 + 4 + 4 + 4 = 14 bytes.
			Ycp.YcpPacket packet = new Ycp.YcpPacket(0x75, 0x0e);
			packet.Data.Write<UInt16>((ushort)0);	// StreamId
			packet.Data.Write<UInt32>(sampleCount);
			packet.Data.Write<UInt32>((uint)timings.sampleDuration);
			packet.Data.Write<UInt32>((uint)timings.timeBetweenSamples);
			ycp.WritePacket(packet);
			// The stream-status reply is awaited first; ReadSensorStatus then clears the buffer
			// and requests sensor status separately.
			InternalWaitForStreamStatus(4000, abortHandler);
			ReadSensorStatus(abortHandler);
		}

		// YssStartSample
		public void StartSample(ushort streamId, IAbortHandler abortHandler)
		{
			Ycp.YcpPacket packet = new Ycp.YcpPacket(0x75, 0x0d);
			packet.Data.Write<UInt16>(streamId);
			ycp.WritePacket(packet);
			InternalWaitForStreamStatus(4000, abortHandler);
			//	Set sensor status as a support for old instruments.
			ReadSensorStatus(abortHandler);
		}

		// YssStopSampling
		public void StopSampling(IAbortHandler abortHandler)
		{
			ycp.WritePacket(0x75, 0x1f);
			InternalWaitForSensorStatus(4000, abortHandler);
		}

	//	Private:
		internal Ycp.YcpPacket WaitYdfPacket(int msTimeout)
		{
			// Waits on the 0x76 family with no abort handler.
			return ycp.WaitForPacket(0x76, msTimeout, null);
		}

		Ycp.YcpPacket InternalWaitForYssPacket(YssPacketType subType, int timeoutMs, IAbortHandler abortHandler)
		{
			// Each wait here, including those for following error packets, lasts up to 4000 ms; no
			// first packet throws Ycp_ResponseTimeout.
			Ycp.YcpPacket packet = ycp.WaitForPacket(0x75, 4000, abortHandler);

			if (packet == null)
				throw new C4Exception(ErrorCode.Ycp_ResponseTimeout);

			// A different subtype starts error collection: each consecutive 0x67 packet adds a
			// code and a message. A following 0x65 packet is thrown on its own if it is the only
			// error and otherwise added. Collected errors throw Yss_PrestartError, and nothing
			// recognised throws Ycp_InvalidResponse.
			if (packet.SubType != (byte)subType)
			{
				List<ErrorInfo> errors = new List<ErrorInfo>();
				while (packet != null  &&  packet.SubType == 0x67)
				{
					UInt32 code	= packet.Data.Read<UInt32>();
					string msg	= packet.Data.Read<String>();
					errors.Add(new ErrorInfo((ErrorCode)code, msg));
					packet = ycp.WaitForPacket(0x75, 4000, abortHandler);
				}

				if (packet != null  &&  packet.SubType == 0x65)
				{
					UInt32 code	= packet.Data.Read<UInt32>();
					string msg	= packet.Data.Read<String>();
					if (errors.Count == 0)
						throw new C4Exception((ErrorCode)code, msg);

					errors.Add(new ErrorInfo((ErrorCode)code, msg));
				}

				if (errors.Count > 0)
					throw new C4Exception(ErrorCode.Yss_PrestartError, errors.ToArray());

				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
			}
			return packet;
		}

		YssStreamStatus InternalWaitForStreamStatus(int timeoutMs, IAbortHandler abortHandler)
		{
			Ycp.YcpPacket packet = InternalWaitForYssPacket(YssPacketType.StreamStatus, timeoutMs, abortHandler);
			return YssStreamStatus.FromPacket(packet);
		}

		YssSensorStatus InternalWaitForSensorStatus(int timeoutMs, IAbortHandler abortHandler)
		{
			Ycp.YcpPacket packet = InternalWaitForYssPacket(YssPacketType.SensorStatus, timeoutMs, abortHandler);
			// Stored so the SensorStatus property reflects this reply.
			sensorStatus = YssSensorStatus.FromPacket(packet);
			return sensorStatus;
		}

		string[] GetStructureNames(IAbortHandler abortHandler)
		{
			ycp.SendCommand("GetSensorStructures");
			Ycp.YcpPacket packet = ycp.WaitForResultPacket(Peldetro.PeldetroDataType.Word, 4000, abortHandler);
			// The first packet must be flagged first and be Word-typed, holding the count of name
			// packets.
			if (!packet.IsResultFirst  ||  packet.ResultDataType != Peldetro.PeldetroDataType.Word)
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

			ushort count = packet.Data.Read<UInt16>();
			List<string> nameList = new List<string>();
			for (ushort i = 0; i < count; i++)
			{
				packet = ycp.WaitForResultPacket(Peldetro.PeldetroDataType.String, 4000, abortHandler);
				if (packet.IsResultLast)
					throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
				// One packet may hold several names, read until it is empty, so the list can be
				// longer than count. Only the packet count is checked, against the Word in the
				// last packet.
				while (packet.Data.BytesLeft > 0)
				{
					string s = packet.Data.Read<string>();
					nameList.Add(s);
				}
			}
			packet = ycp.WaitForResultPacket(Peldetro.PeldetroDataType.Word, 4000, abortHandler);
			if (!packet.IsResultLast)
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
			ushort resultNumber = packet.Data.Read<UInt16>();
			if (resultNumber != count)
				throw new C4Exception(ErrorCode.Ycp_InvalidResponse);
			return nameList.ToArray();
		}

		Peldetro.PeldetroTypeSet GetStructuresTypeSet(string[] names, IAbortHandler abortHandler)
		{
			Peldetro.PeldetroTypeSet retSet = new Peldetro.PeldetroTypeSet();
			foreach (string s in names)
			{
				Peldetro.PeldetroType t = ycp.GetVarInfo(s, 4000, abortHandler);
				// Every listed name must resolve to a structure type, or the whole set is
				// rejected.
				if (t.DataType != Peldetro.PeldetroDataType.Structure)
					throw new C4Exception(ErrorCode.Ycp_InvalidResponse);

				retSet.Add((Peldetro.PeldetroStructureType)t);
			}
			return retSet;
		}

		Peldetro.PeldetroStructureList ReadSensorStructures(Peldetro.PeldetroTypeSet typeSet, IAbortHandler abortHandler)
		{
			int count = typeSet.Count;
			Peldetro.PeldetroStructureList structList = new Peldetro.PeldetroStructureList();
			for (int i = 0; i < count; i++)
			{
				Peldetro.PeldetroStructureType t = typeSet[i];
				// Each structure's current value is read by its type name in type-set order, so
				// the list matches the type set index by index.
				Peldetro.PeldetroValue v = ycp.GetVarValue(t.TypeName, 4000, t, abortHandler);
				structList.Add(v);
			}
			return structList;
		}

		void GetSampleTimingsAndLimits(IAbortHandler abortHandler, out YssSampleTimings timings, out YssSampleTimingLimits limits)
		{
			ycp.SendCommand("GetStreamTiming", (ushort)0);
			// Uses 1000 ms and no abort handler. The reply is seven 32-bit values in fixed order,
			// the two timings followed by the five limits, each cast to int.
			Ycp.YcpPacket packet = ycp.WaitForResultPacket(Peldetro.PeldetroDataType.NoData, 1000, null);

			timings							= new YssSampleTimings();
			timings.sampleDuration			= (int)packet.Data.Read<UInt32>();
			timings.timeBetweenSamples		= (int)packet.Data.Read<UInt32>();

			limits							= new YssSampleTimingLimits();
			limits.warmupTime				= (int)packet.Data.Read<UInt32>();
			limits.minSampleDuration		= (int)packet.Data.Read<UInt32>();
			limits.maxSampleDuration		= (int)packet.Data.Read<UInt32>();
			limits.minTimeBetweenSamples	= (int)packet.Data.Read<UInt32>();
			limits.maxTimeBetweenSamples	= (int)packet.Data.Read<UInt32>();
		}

	}

	/// <summary>
	/// Filled only by GetSampleTimingsAndLimits and exposed read-only.
	/// </summary>
	public struct YssSampleTimingLimits
	{
		internal int warmupTime;
		internal int minSampleDuration;
		internal int maxSampleDuration;
		internal int minTimeBetweenSamples;
		internal int maxTimeBetweenSamples;

		public int WarmupTime
		{
			get {return warmupTime;}
		}

		public int MinSampleDuration
		{
			get {return minSampleDuration;}
		}

		public int MaxSampleDuration
		{
			get {return maxSampleDuration;}
		}

		public int MinTimeBetweenSamples
		{
			get {return minTimeBetweenSamples;}
		}

		public int MaxTimeBetweenSamples
		{
			get {return maxTimeBetweenSamples;}
		}
	}

	/// <summary>
	/// A snapshot assembled by UpdateSensorInfo. updateTime is set only on a full refresh and has
	/// no public property.
	/// </summary>
	public class YssSensorInfo
	{
		internal Ycp.YcpSystemInfo				systemInfo;
		internal Peldetro.PeldetroTypeSet					typeSet;
		internal Peldetro.PeldetroStructureList			configurationStructures;
		internal Ydf.YdfSampleStructure[]		sampleTables;
		internal YssSampleTimingLimits			timingLimits;
		internal YssSampleTimings				masterTimings;
		internal DateTime						updateTime;

		public Ycp.YcpSystemInfo SystemInfo
		{
			get {return systemInfo;}
		}

		public Peldetro.PeldetroTypeSet TypeSet
		{
			get {return typeSet;}
		}

		public Peldetro.PeldetroStructureList Configuration
		{
			get {return configurationStructures;}
		}

		public Ydf.YdfSampleStructure[] SampleTables
		{
			get {return sampleTables;}
		}

		public YssSampleTimingLimits TimingLimits
		{
			get {return timingLimits;}
		}

		public YssSampleTimings Timings
		{
			get {return masterTimings;}
		}
	}
}
