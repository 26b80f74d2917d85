using Components3;

namespace Taltevan.C3
{
    /// <summary>
    /// Collects the samples an instrument streams into the tables of a data session, through the
    /// Components3 sampling reader.
    /// </summary>
    public class RealtimeDataReader
    {
        private readonly YssDataReader _reader = new YssDataReaderClass();

        public RealtimeDataReader(YssMaster yss, YssSensorInfo sensorInfo, DataSession dataSession)
        {
            DataSession = dataSession;
            if (dataSession.YdfSession == null)
            {
                dataSession.OpenYdfSession(null, new YdfDataSessionClass());
            }

            _reader.Init(yss, sensorInfo, dataSession.YdfSession);
        }

        public DataSession DataSession { get; private set; }

        /// <summary>
        /// Takes in what the instrument has sent; false when nothing could be read.
        /// </summary>
        public bool ReadSamples()
        {
            return _reader.ReadSamples();
        }

        internal bool Start(uint samplesToCollect)
        {
            return _reader.StartEx(samplesToCollect, true, null);
        }

        internal void Stop()
        {
            _reader.Stop();
        }
    }
}
