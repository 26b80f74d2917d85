/*
 * Groups what is known about one sensor: system info, type set, configuration, sample tables and
 * timing. The fields are internal so code in the library can fill them, while outside callers get
 * only the read-only properties.
 */
using System;
using CALDAREX.Ycp;
using CALDAREX.Peldetro;
using CALDAREX.Ydf;

namespace CALDAREX.Yss
{
	public struct YssSampleTimingLimits {
		internal int warmupTime;
		internal int minSampleDuration, maxSampleDuration;
		internal int minTimeBetweenSamples, maxTimeBetweenSamples;
		public int WarmupTime { get { return warmupTime; } }
		public int MinSampleDuration { get { return minSampleDuration; } }
		public int MaxSampleDuration { get { return maxSampleDuration; } }
		public int MinTimeBetweenSamples { get { return minTimeBetweenSamples; } }
		public int MaxTimeBetweenSamples { get { return maxTimeBetweenSamples; } }
	}

	public class YssSensorInfo
	{
		internal YcpSystemInfo systemInfo;
		internal PeldetroTypeSet typeSet;
		internal PeldetroStructureList configurationStructures;
		internal YdfSampleStructure[] sampleTables;
		internal YssSampleTimingLimits timingLimits;
		internal YssSampleTimings masterTimings;
		internal DateTime updateTime;

		public YcpSystemInfo SystemInfo { get { return systemInfo; } }
		public PeldetroTypeSet TypeSet { get { return typeSet; } }
		public PeldetroStructureList SensorConfiguration { get { return configurationStructures; } }
		public YdfSampleStructure[] SampleTables { get { return sampleTables; } }
		public YssSampleTimingLimits TimingLimits { get { return timingLimits; } }
		public YssSampleTimings Timings { get { return masterTimings; } }

		/// <summary>
		/// Looks up "Info.InstrumentOptions." plus the name in the configuration; name "X" reads
		/// the path Info.InstrumentOptions.X as a bool.
		/// </summary>
		public bool GetInstrumentOption(string name) {
			bool result = SensorConfiguration["Info.InstrumentOptions."+name].Get<bool>();
			return result;
		}
	}

	internal class NamespaceDoc {
	}
}
