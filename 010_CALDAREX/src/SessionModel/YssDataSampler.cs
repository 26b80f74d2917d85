using System;
using System.Collections.Generic;
using System.Threading;
using CALDAREX.Ycp;
using CALDAREX.Ydf;
using CALDAREX.Connect;
using CALDAREX.Peldetro;
using CALDAREX.Yss;
using CALDAREX.SessionModel.Readers;

namespace CALDAREX.SessionModel
{
	/// <summary>
	/// YssDataSampler provides an interface to retrieve data (YDF samples) 
	/// in real time from an attached YSS sensor. 
	/// </summary>
	public class YssDataSampler
    {
		/// <summary>
		/// Create a YssDataSampler instance
		/// </summary>
		/// <param name="yss">YSS Master object corresponding to an attached (connected) sensor</param>
		public YssDataSampler(YssMaster yss) : this(yss, null)
		{

		}

		/// <summary>
		/// If you've already read the YssSensorInfo, pass it here.  Otherwise passing null will cause
		/// YssDataSampler to request the sensor info from YSS Master.
		/// </summary>
		/// <param name="yss"></param>
		/// <param name="sensorInfo"></param>
		public YssDataSampler(YssMaster yss, YssSensorInfo sensorInfo)
		{
			this.yss = yss;
			this.sensorInfo = sensorInfo;
			this.ydfParser = null;
            this.frameParser = null;
		}

		public DataSession DataSession
		{
			get { return this.dataSession; }
		}

        public YssSensorInfo SensorInfo
        {
            get { return this.sensorInfo; }
        }

        public Yss2RealtimeFrameParser Yss2FrameParser
        {
            get { return this.frameParser; }
        }

        ErrorHandler dataErrorHandler = null;

        string recordingPath = "";

        YdffDataWriter dataWriter = null;

        public ErrorHandler DataErrorHandler
        {
            get { return dataErrorHandler; }
            set
            {
                dataErrorHandler = value;
                if (ydfParser != null) ydfParser.ErrorHandler = value;
                if (frameParser != null) frameParser.ErrorHandler = value;
            }
        }

		/// <summary>
		/// Occurs when sample.
		/// </summary>
		public event YdfSampleHandler OnSample;

		/// <summary>
		/// Batch of YdfSamples handler
		/// </summary>
		public event YdfSamplesHandler OnSamples;

		/// <summary>
		/// True while we are attached and looking for YDF frames from the sensor
		/// </summary>
		public bool IsRunning { get { return this.running; } }


		/// <summary>
		/// Attaches, reads the header info and
		/// starts the attached sensor sampling.
		/// </summary>
		public void Start(WaitHandle abortEvent = null)
		{
			// PreStart builds the session and attaches before anything is started, so no early
			// frames are missed.
			PreStart(abortEvent);
            // yss2 exists only when the sensor supports the Sensor2 service; that path starts
            // through Yss2Master instead of StartSampling.
            if (yss2 != null)
            {
                yss2.Start(uint.MaxValue, 0, abortEvent);
            }
            else
            { 
			yss.StartSampling(abortEvent);
		}
        }

		/// <summary>
		/// PreSTart attaches to the YssMaster's YCP channel, issues
		/// the YSS command "PreStart" and builds the data session.
		/// This does NOT start the sensor, use Start method to do that.  If you want to
		/// issue data mode and sensor start commands, use DataCollect instead of YssSampler.
		/// </summary>
		/// <param name="abortEvent"></param>
		public void PreStart(WaitHandle abortEvent = null)
		{	
            yss.ReadSensorStatus(abortEvent);

			// A parser left from an earlier attach, or a sensor that is already sampling, is
			// stopped first so that a fresh session is built.
			if (this.frameParser != null || this.ydfParser != null 
                || yss.SensorStatus.SamplingStatus == YssStatus.Sampling)
			{
				this.Stop(abortEvent);
			}

			yss.PreStartSampling(abortEvent);
			
			// The sensor info object is reused and filled in place when one was supplied to the
			// constructor.
			if (sensorInfo == null) {
				sensorInfo = new YssSensorInfo();
			}

			yss.UpdateSensorInfo(sensorInfo, abortEvent);

			Attach(sensorInfo, sensorInfo.sampleTables);

        }

		public void Attach(YssSensorInfo sensorInfo, YdfSampleStructure[] sampleTables = null)
		{
			if (running) {
				Detach();
			}

            // Holds the same lock as OnSamplePacket, so packets cannot be parsed while the parsers
            // and session are being replaced.
            lock (this)
            {
                if (sampleTables == null)
                {
                    sampleTables = sensorInfo.sampleTables;
                }

                InitDataSession(sensorInfo, sampleTables);

                this.ydfParser = new YdfFrameParser(dataSession.tables,
                        YdfFrameParser.ComplexSampleHandling.Strict);
                ydfParser.SampleHandler = new YdfSampleHandler(OnParserSample);

                ydfParser.ErrorHandler = dataErrorHandler;

                if (sensorInfo.systemInfo.CheckIsServiceSupported(YcpServiceCode.Sensor2))
                {
                    this.yss2 = new Yss2Master(yss.Ycp);
                    this.frameParser = new Yss2RealtimeFrameParser(dataSession.Tables);
                    this.frameParser.TrackMissingSamples = this.TrackMissingSamples;
                    frameParser.ErrorHandler = dataErrorHandler;
                    // A filter is added only once; Detach clears it so that the next Attach
                    // registers it again.
                    if (this.frameResponsePacketFilter == null)
                    { 
			            this.frameResponsePacketFilter = new YcpPacketFilter(YcpPacketType.Yss2Packet, (byte)Yss2PacketType.FramesResponse, false);
                        yss.Ycp.AddPacketFilter(this.frameResponsePacketFilter);
                        this.frameResponsePacketFilter.OnPacket += new YcpPacketFilter.PacketHandler(OnFrameResponsePacket);
                    }
                }

                sensorInfo.SystemInfo.SensorStatus = yss.SensorStatus.SamplingStatus;

                // A recording path set before a session existed is opened here and then cleared,
                // so RecordingPath now reports the writer's path.
                if (!String.IsNullOrEmpty(recordingPath))
                {
                    dataWriter = new YdffDataWriter();
                    dataWriter.StartFile(recordingPath, dataSession, Ydff.YdffFormatVersion.Default);
                    recordingPath = "";
                }

                if (samplePacketFilter == null)
                {
			        samplePacketFilter = new YcpPacketFilter(YcpPacketType.YdfFramePacket, 0, false);
                    yss.Ycp.AddPacketFilter(samplePacketFilter);
                    samplePacketFilter.OnPacket += new YcpPacketFilter.PacketHandler(OnSamplePacket);
                }

                running = true;
            }
        }

		/// <summary>
		/// Does nothing unless a Sensor2 parser is tracking missing samples; each request packet is
		/// written on the Yss2 YCP channel.
		/// </summary>
		public void HandleMissingFrames()
		{
            // The field is copied once because Detach can set it to null on another thread.
            var parser = this.frameParser;
			if (parser == null) return;
			if (!parser.TrackMissingSamples) return;
			var frameRequests = parser.GetFrameRequests();
			if (frameRequests == null) return;
			var master = yss2?.Ycp;
			if (master == null) return;

            foreach (YcpPacket packet in frameRequests)
            {
                master.WritePacket(packet);
            }
 		}

        void OnFrameResponsePacket(YcpPacket packet)
        {
            var parser = this.frameParser;
            if (parser == null) return;
            if (!parser.TrackMissingSamples) return; 
            parser.OnFrameResponsePacket(packet);
        }

		/// <summary>
		/// The parser raises this while the lock on this is held; samples wait here until that lock
		/// is released.
		/// </summary>
		void OnParserSample(YdfSample sample)
		{
			lock(pendingSamples)
			{
				pendingSamples.Add(sample);
			}		
		}


        /// <summary>
        /// Parsing and recording happen under the lock; handlers run afterwards, outside it, so
        /// they can call back into the sampler.
        /// </summary>
        void OnSamplePacket(YcpPacket packet)
        {
			YdfSampleHandler handler;
			YdfSamplesHandler batchHandler;

            lock (this) {
                if (!running) return;

                YdfFrameCode code = (YdfFrameCode)packet.SubType;

                if (code >= YdfFrameCode.SFrameFirstCode && code <= YdfFrameCode.SFrameLastCode)
                {
                    // S-frame codes only reach frameParser, which Attach creates only when Sensor2
                    // is supported.
                    var frames = frameParser.ParseSFrame((YdfFrameCode)packet.SubType, packet.Data.Data);
					if (frames != null)
					{
                        foreach (var frame in frames)
                        {
                            if (this.dataWriter != null)
                            {
                                dataWriter.WriteSFrame(frame.SampleFrameId, frame.YdfSamples);
                            }
                            lock (pendingSamples)
                            {
                                pendingSamples.AddRange(frame.YdfSamples);
                            }
                        }
					}
				} else { 
                ydfParser.ParseYdfFrame((YdfFrameCode)packet.SubType, packet.Data.Data, 0);
                    if (this.dataWriter != null)
                    {
                        dataWriter.WriteYdfFrame(packet.SubType, packet.Data.Data);
                    }
                }
 			}

			// The delegates are copied once so that removing a handler during dispatch does not
			// affect this batch.
			handler = OnSample;
			batchHandler = OnSamples;

			lock(pendingSamples)
			{
				if (pendingSamples.Count > 0)
				{
					if (handler != null)
					{
						foreach(var sample in pendingSamples) {
							handler(sample);
						}
					}
					if (batchHandler != null)
					{
						// The batch handler gets the live list, which is cleared right after it
						// returns, so it must copy anything it keeps.
						batchHandler(pendingSamples);
					}
					pendingSamples.Clear();
				}
			}

			// Table data is dropped once handlers have run, so with this set the tables hold no
			// history.
			if (this.discardDataOnArrival)
            {
 				// Iterate over all tables and remove all pending samples.
				lock (this) 
				{
					foreach (var table in this.dataSession.Tables)
					{
						table.RemoveAllData();
					}
				}
            }
        }

		/// <summary>
		/// Detach from YCP channel, undo changes done by Attach.
		/// </summary>
		public void Detach()
		{
			lock (this)
			{
				// Cleared first, so packets already queued return at once in OnSamplePacket.
				running = false;

				if (ydfParser != null) {
					ydfParser.SampleHandler = null;
				}
				ydfParser = null;

			    if (this.samplePacketFilter != null)
			    {
				    yss.Ycp.RemovePacketFilter(this.samplePacketFilter);
				    this.samplePacketFilter = null;
			    }

                if (frameResponsePacketFilter != null)
                {
                    yss.Ycp.RemovePacketFilter(this.frameResponsePacketFilter);
                    this.frameResponsePacketFilter = null;
                }

                if (yss2 != null)
                {
                    this.yss2 = null;
                }

                if (this.frameParser != null)
                {
                    this.frameParser = null;
                }
            }

            // Closes any active recording file.
            this.RecordingPath = "";
        }

		public void Stop(WaitHandle abortEvent)
		{
			this.Detach();

			// Detach runs first so that frames arriving during the stop are ignored.
			yss.StopSampling(abortEvent);

            RecordingPath = "";
        }

        public bool IsRecording
        {
            get { return this.dataWriter != null; }
        }

        public string RecordingPath
        {
            get 
            { 
                return this.dataWriter == null ? recordingPath : this.dataWriter.FilePath;
            }

            // Assigning always closes the current file; an empty value only stops recording.
            // Before any data session exists, the path is only stored and then opened by Attach.
            set
            {
                if (this.dataWriter != null)
                {
                    this.dataWriter.Close();
                    this.dataWriter = null;
                }
                recordingPath = value;
                if (!String.IsNullOrEmpty(value))
                {
                    if (this.sensorInfo == null || this.dataSession == null) return;

                    var writer = new YdffDataWriter();
                    writer.StartFile(value, this.dataSession, Ydff.YdffFormatVersion.Default);
                    dataWriter = writer;
                    // While a writer is open, the getter reports the writer's own path.
                    recordingPath = "";
                }
            }
        }

        public long RecordingFileSize
        {
            get { return (this.dataWriter == null) ? (long)0 : this.dataWriter.FileSize; }
        }

        public bool TrackMissingSamples {
            get { return trackMissingSamples; }
            set 
            {
                trackMissingSamples = value;
                if (frameParser != null) frameParser.TrackMissingSamples = value;
            }
        }

        public bool DiscardDataOnArrival 
        {
            get { return discardDataOnArrival; }
            set { discardDataOnArrival = value; }
        }

		/// <summary>
		/// The YdfSamplesHandler delegate provides the OnSamples method signature 
		/// for a handler for YdfSample notifications.
		/// </summary>
		public delegate void YdfSamplesHandler(IEnumerable<YdfSample> samples);

		/// <summary>
		/// CollectSamples helper method uses a YssDataSampler object to attach to
		/// a YSS sensor and collect samples to fill a DataSession object until
		/// we've received the requested number of samples.
		/// </summary>
		public static DataSession CollectSamples(Connection connection,
				int sampleCount, 
				WaitHandle abortEvent = null,
				YdfSampleHandler sampleHandler = null)
		{
			var yss = new YssMaster(connection.Ycp);
			yss.StopSampling(null);

			var sampler = new YssDataSampler(yss);

			if (sampleHandler != null) {
				sampler.OnSample += sampleHandler;
			}

			sampler.Start();
		
			var session = sampler.DataSession;

			// Counts only the first table; the loop waits in 100 ms steps until that table has
			// enough samples or the abort event is set.
			while (session.Tables[0].SampleCount < sampleCount)
			{
				// Check if we should abort; sleep for the specified duration
				if (abortEvent != null) {
					if (abortEvent.WaitOne(100)) break;
					continue;
				}

				// No wait handle specified. Just sleep for 100 ms.
				Thread.Sleep(100);
			}

			// If Stop throws, a second StopSampling is tried, and then the exception is dropped.
			try {
				yss.StopSampling(null);
				sampler.Stop(null);
			} catch {
				yss.StopSampling(null);
			}

			if (sampleHandler != null) {
				sampler.OnSample -= sampleHandler;
			}
			return session;
		}

        void InitDataSession(YssSensorInfo sensorInfo, YdfSampleStructure[] sampleTables)
        {
			// Live sessions use the local start time and have no file path.
			dataSession = new DataSession(
                InstrumentInfo.FromYcp(sensorInfo.systemInfo, DateTime.Now),
                sensorInfo.TypeSet,
                sensorInfo.SensorConfiguration,
				sampleTables,
				"");
		}

        private DataSession dataSession;

        private Yss2Master yss2;

        private YssMaster yss;
        private YssSensorInfo sensorInfo;

        private bool running;
        private YdfFrameParser ydfParser;
        private Yss2RealtimeFrameParser frameParser;
		private List<YdfSample> pendingSamples = new List<YdfSample>();

		private YcpPacketFilter samplePacketFilter;
		private YcpPacketFilter frameResponsePacketFilter;
        bool trackMissingSamples = false;
        bool discardDataOnArrival = false;
    }
}
