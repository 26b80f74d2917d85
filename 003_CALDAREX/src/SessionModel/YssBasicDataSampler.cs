/*
 * Drives live sampling from a YssMaster into a new DataSession per run. PreStart stops any running
 * acquisition, refreshes sensor info, and creates a fresh session and a strict YdfFrameParser.
 * Start or StartEx then begins sampling, and ReadSamples passes YDF packets to the parser until
 * its timeout passes. Stop drops the parser, so ReadSamples needs a prior start.
 */
using System;
using CALDAREX.Collections;
using CALDAREX.Ycp;
using CALDAREX.Ydf;
using CALDAREX.Peldetro;
using CALDAREX.Yss;

namespace CALDAREX.SessionModel
{
	/// <summary>
	/// Implements a simple basic data sampling scheme from an
	/// YSS instrument into a fresh <see cref="DataSession"/>.
	/// </summary>
	public class YssBasicDataSampler
	{
		private DataSession dataSession;
		private YssMaster yss;
		private YssSensorInfo sensorInfo;
        private bool running;
        private YdfFrameParser ydfParser;
        private ErrorHandler dataErrorHandler;
        
        public YssBasicDataSampler(YssMaster yss)
            : this(yss, null)
        {
        }
        public YssBasicDataSampler(YssMaster yss, YssSensorInfo sensorInfo)
        {
            this.yss = yss;
            this.sensorInfo = sensorInfo;
            ydfParser = null;
        }
		public DataSession DataSession
		{
			get { return dataSession; }
		}
		public YssSensorInfo SensorInfo
		{
			get { return sensorInfo; }
		}
        public ErrorHandler DataErrorHandler
        {
            get { return dataErrorHandler; }
            // The handler is also forwarded to the current parser, and PreStart copies it onto
            // each new parser.
            set { dataErrorHandler = value; if (ydfParser != null) ydfParser.ErrorHandler = value; }
        }
        public bool IsRunning
        {
            get { return running; }
        }

        public void StartEx(UInt32 samplesToCollect, YssSampleTimings timings, System.Threading.WaitHandle abortHandler = null)
        {
            PreStart(abortHandler);
            yss.StartSampleEx(samplesToCollect, timings, abortHandler);
            running = true;
        }
        public void Start(System.Threading.WaitHandle abortHandler = null)
        {
            PreStart(abortHandler);
            yss.StartSampling(abortHandler);
            running = true;
        }
        public void PreStart(System.Threading.WaitHandle abortHandler = null)
        {
            yss.ReadSensorStatus(abortHandler);
            // A parser left from an earlier run, or an instrument already reporting Sampling, is
            // stopped first so the new run begins from a stopped instrument.
            if (ydfParser != null || yss.SensorStatus.SamplingStatus == YssStatus.Sampling)
                Stop(abortHandler);

            yss.PreStartSampling(abortHandler);

            // Get sensor info
            if (sensorInfo == null)
                sensorInfo = new YssSensorInfo();

            yss.UpdateSensorInfo(sensorInfo, abortHandler);

            // Each start gets a new DataSession, so an earlier run's data stays in the old session
            // object.
            InitDataSession();

            ydfParser = new YdfFrameParser(dataSession.tables, YdfFrameParser.ComplexSampleHandling.Strict);
            ydfParser.ErrorHandler = dataErrorHandler;

            sensorInfo.SystemInfo.SensorStatus = yss.SensorStatus.SamplingStatus;
        }
        public bool ReadSamples()
        {
            return ReadSamples(1);
        }
        /// <summary>
        /// Keeps waiting for packets, even after frames arrive, until more than timeoutMs has
        /// passed, then reports whether any frame was parsed. TickCount differences stay correct
        /// across the counter's wraparound. For example, timeoutMs 1 drains whatever arrives within
        /// about one to two milliseconds.
        /// </summary>
        public bool ReadSamples(int timeoutMs)
        {
            bool dataRead = false;
            YcpPacket packet = null;

            int startTime = Environment.TickCount;
            int elapsedTime = 0;

            while (true)
            {
                if (elapsedTime > timeoutMs)
                    return dataRead;

                int timeout = timeoutMs - elapsedTime;

                packet = yss.WaitYdfPacket(timeout);

                if (packet != null)
                {
                    ydfParser.ParseYdfFrame((YdfFrameCode)packet.SubType, packet.Data.Data);
                    dataRead = true;
                }

                elapsedTime = Environment.TickCount - startTime;
            }
        }
        public void Stop(System.Threading.WaitHandle abortHandler = null)
        {
            // With the parser cleared, a later PreStart stops the instrument only if it still
            // reports Sampling.
            ydfParser = null;
            running = false;
            yss.StopSampling(abortHandler);
        }

        private void InitDataSession()
        {
            dataSession = new DataSession(sensorInfo);
        }
    }
}
