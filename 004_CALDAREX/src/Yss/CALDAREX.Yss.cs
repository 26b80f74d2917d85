/*
 * Decodes status replies carried in YCP packets into read-only structs. One reports a sensor's
 * sampling status, configuration time and the wait until a sample is ready. The other reports that
 * status for one stream, along with its sample number and buffered sample count.
 */
using System;
using CALDAREX.Collections;
using CALDAREX.Peldetro;
using CALDAREX.Ydf;
using CALDAREX.Ycp;

namespace CALDAREX.Yss
{
public struct YssSensorStatus
{
	private YssStatus samplingStatus;
	private System.DateTime sensorConfigTime;
	private uint timeTillSampleReadyMs;

	public YssStatus SamplingStatus { get { return samplingStatus;  } }
	public DateTime SensorConfigTime { get { return sensorConfigTime;  } }
	public uint TimeTillSampleReadyMs { get { return timeTillSampleReadyMs;  } }


	/// <summary>
	/// Reads the status, the configuration time and the wait in milliseconds from packet.Data in
	/// that fixed order, so the order must follow the packet layout.
	/// </summary>
	public static YssSensorStatus FromPacket(YcpPacket packet)
	{
		YssSensorStatus sst = new YssSensorStatus();
		sst.samplingStatus = (YssStatus)packet.Data.Read<ushort>();
		sst.sensorConfigTime = packet.Data.Read<System.DateTime>();
		sst.timeTillSampleReadyMs = packet.Data.Read<uint>();
		return sst;
	}

	public override string ToString()
	{
		return string.Format("{0} CfgTime={1} TimeToSample(ms)={2}",
		                     samplingStatus,
		                     sensorConfigTime,
		                     timeTillSampleReadyMs);
	}
}

public struct YssStreamStatus
{
	private ushort streamNumber;
	private YssStatus samplingStatus;
	private uint timeTillSampleReadyMs;
	private uint sampleNumber;
	private ushort samplesInBuffer;

	public ushort StreamNumber { get { return streamNumber;  } }
	public YssStatus SamplingStatus { get { return samplingStatus;  } }
	public uint TimeTillSampleReadyMs { get { return timeTillSampleReadyMs;  } }
	public uint SampleNumber { get { return sampleNumber;  } }
	public ushort SamplesInBuffer { get { return samplesInBuffer;  } }


	/// <summary>
	/// Reads the stream number, status, wait in milliseconds, sample number and buffered sample
	/// count from packet.Data in that fixed order.
	/// </summary>
	public static YssStreamStatus FromPacket(YcpPacket packet)
	{
		YssStreamStatus sst = new YssStreamStatus();
		sst.streamNumber = packet.Data.Read<ushort>();
		sst.samplingStatus = (YssStatus)packet.Data.Read<ushort>();
		sst.timeTillSampleReadyMs = packet.Data.Read<uint>();
		sst.sampleNumber = packet.Data.Read<uint>();
		sst.samplesInBuffer = packet.Data.Read<ushort>();
		return sst;
	}
}
}
