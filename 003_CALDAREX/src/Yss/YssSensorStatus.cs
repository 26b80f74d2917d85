using System;
using CALDAREX.Ycp;

namespace CALDAREX.Yss {
  public struct YssSensorStatus {
    /// <summary>
    /// Convenience method to help you read the status and not bother with having to test against various bitfields.\n
    /// See YssStatus class for details.
    /// </summary>
    public YssStatus SamplingStatus {
      get {
        return samplingStatus;
      }
    }

    public DateTime SensorConfigTime {
      get {
        return sensorConfigTime;
      }
    }

    public UInt32 TimeTillSampleReadyMs {
      get {
        return timeTillSampleReadyMs;
      }
    }

    YssStatus samplingStatus;
    DateTime sensorConfigTime;
    UInt32 timeTillSampleReadyMs;

    /// <summary>
    /// Fields are read in packet order, status then config time then time to sample; reordering
    /// these initializers changes the parsing.
    /// </summary>
    public static YssSensorStatus FromPacket(YcpPacket packet) {
      return new YssSensorStatus() {
        samplingStatus = (YssStatus)packet.Data.Read<UInt16>(),
        sensorConfigTime = packet.Data.Read<DateTime>(),
        timeTillSampleReadyMs = packet.Data.Read<UInt32>(),
      };
    }

    public override string ToString() {
      return String.Format("{0} CfgTime={1} TimeToSample(ms)={2}",
            samplingStatus, sensorConfigTime, timeTillSampleReadyMs);
    }
  }
}
