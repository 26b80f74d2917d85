using System.Collections.Generic;
using System.Threading;

using CALDAREX;
using CALDAREX.Ycp;
using CALDAREX.Peldetro;
using CALDAREX.Yss;
using CALDAREX.SessionModel;
using CALDAREX.Ydf;

namespace CALDAREX.Systems.Compass
{
	/// <summary>
	/// Drives a compass through a calibration run. Samples arrive on the sampler's callback thread
	/// and are handed to the caller through a queue and an event.
	/// </summary>
	public class CompassDriver
	{
		YcpMaster ycp;
		YssMaster yss;
		YssDataSampler sampler;

		// Access fields
		YdfDataAccess dataAccessSN;
		YdfDataAccess dataAccessM;
		YdfDataAccess dataAccessA;

		// Sample receiving queue
		Queue<CompassRawSample> sampleQueue = new Queue<CompassRawSample>();
		/// <summary>
		/// Manual reset, so it stays set until WaitSample, Start or Stop resets it. It is set only
		/// while holding the queue lock.
		/// </summary>
		ManualResetEvent sampleEvent = new ManualResetEvent(false);

		// Sample counter for dummy sample numbers
		uint sampleNumber;
		
		/// <summary>
		/// Subscribes to the sampler once here, so every sample for the life of this object goes
		/// through OnSample.
		/// </summary>
		public CompassDriver(YcpMaster ycp)
		{
			this.ycp = ycp;
			this.yss = new YssMaster(ycp);

			this.sampler = new YssDataSampler(yss);
			sampler.OnSample += OnSample;
		}

		/// <summary>
		/// Setup the Compass for calibration
		/// </summary>
		public void PrepareCal(int dataFormat = 3, WaitHandle abortEvent = null)
		{
			// Stop sampling
			yss.StopSampling(abortEvent);

			// Get setup
			PeldetroValue value = ycp.GetVarValue("Setup", 3000, null);

			// Setup calibration sample rate 600 Hz
			value["userSetup.SamplingRate"].Set<int>("Hz", 600);
			
			// Send calibration data format (default Data Format 3)
			value["userSetup.dataFormat"].Set(dataFormat);
			
			// Sampling is stopped before this write, so the new rate and format apply from the
			// next Start.
			ycp.SetVarValue("Setup", value, 4000, abortEvent);
		}

		/// <summary>
		/// Start sampling, call WaitSample repeatedly to get all samples until Stop is called
		/// </summary>
		public void Start(WaitHandle abortEvent = null)
		{
			// Plan fields, no actual data sampling 
			sampler.PreStart(abortEvent);

			// Get data fields
			YdfTable table = sampler.DataSession.Tables[0];

			// The sample number field is optional. When it is absent, OnSample falls back to a
			// plain running count.
			dataAccessSN	= table.Structure.GetFieldAccessOrNullAccess("SampleNumber");
			dataAccessM		= table.Structure.GetFieldAccess("M");
			dataAccessA		= table.Structure.GetFieldAccess("A");

			// Reset sample number
			sampleNumber = 0;

			// Clear queue
			sampleEvent.Reset();
			// Samples left over from an earlier run are dropped, so the first WaitSample returns
			// data from this run only.
			lock (sampleQueue)
			{
				sampleQueue.Clear();
			}

			// Start device sampling
			yss.StartSampling(abortEvent);
		}

		/// <summary>
		/// Wait for new raw data frame.
		/// </summary>
		public CompassRawSample WaitSample(int timeoutMs = 5000)
		{
			// Reset event
			sampleEvent.Reset();

			// Try to get a sample from the event queue
			lock (sampleQueue)
			{
				// Samples already queued are returned without waiting.
				if (sampleQueue.Count > 0)
				{
					return sampleQueue.Dequeue();
				}
			}

			// Wait for event
			if (sampleEvent.WaitOne(timeoutMs))
			{
				// The event is set inside the same lock as Enqueue, so a sample that arrives after
				// the first check still wakes this wait.
				lock (sampleQueue)
				{
					if (sampleQueue.Count > 0)
					{
						return sampleQueue.Dequeue();
					}
				}
			}

			// Also reached when the event fired but another caller already took the sample.
			throw new C4Exception(ErrorCode.ResponseTimeout);
		}

		/// <summary>
		/// Stop sampling
		/// </summary>
		public void Stop(WaitHandle abortEvent = null)
		{
			// Stop sampling
			sampler.Stop(abortEvent);

			// Clear queue
			sampleEvent.Reset();
			lock (sampleQueue)
			{
				sampleQueue.Clear();
			}
		}

		/// <summary>
		/// Called for each sample while sampling
		/// </summary>
		void OnSample(YdfSample sample)
		{
			// Runs on the sampler thread. The accessors must already be set by Start.
			CompassRawSample result = new CompassRawSample();

			// Try to read sample number, if available
			sampleNumber++;
			// The stream carries only the low 8 bits of the sample number. They are merged into a
			// 32-bit counter.
			if (!dataAccessSN.IsNull)
			{
				uint streamSn = (byte) sample.ReadField(dataAccessSN, 0);
				uint fixedSn = (byte) sampleNumber;
				// The difference is taken modulo 256, so the counter only ever moves forward, by 0
				// to 255 beyond the increment. Example: the counter is 256 (low byte 0) and the
				// stream reads 2, so the diff is 2 and the number becomes 258.
				byte diff = (byte) (streamSn - fixedSn);
				sampleNumber += diff;
			}
			result.sampleNumber = sampleNumber;

			// Index 0 to 2 are the x, y and z components of the M field. The same layout applies
			// to A below.
			result.mx = (short) sample.ReadField(dataAccessM,0);
			result.my = (short) sample.ReadField(dataAccessM,1);
			result.mz = (short) sample.ReadField(dataAccessM,2);

			result.ax = (short) sample.ReadField(dataAccessA,0);
			result.ay = (short) sample.ReadField(dataAccessA,1);
			result.az = (short) sample.ReadField(dataAccessA,2);

			lock (sampleQueue)
			{
				sampleQueue.Enqueue(result);
				sampleEvent.Set();
			}
		}
	}
}
