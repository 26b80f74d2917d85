using Components3;

namespace Taltevan.C3
{
    /// <summary>
    /// A set of data tables, from a recorded file or filled by a real-time reader, held in a
    /// Components3 data session.
    /// </summary>
    public class DataSession
    {
        public DataSession()
        {
            Tables = new TableList(this);
        }

        public AppSettings Settings { get; set; }

        /// <summary>
        /// Whether derived fields are computed as tables fill (the instrument's own are kept
        /// either way).
        /// </summary>
        public bool ComputeDerivedData { get; set; }

        public string FilePath { get; private set; }

        public YdfDataSession YdfSession { get; private set; }

        public YssSensorInfo SensorInfo
        {
            get { return YdfSession == null ? null : YdfSession.SensorInfo; }
        }

        public TableList Tables { get; private set; }

        /// <summary>
        /// A table by its index or its name.
        /// </summary>
        public YdfTable this[object index]
        {
            get { return YdfSession.get_Tables(index); }
        }

        /// <summary>
        /// Takes over an open Components3 session of the file, or opens the file itself when none
        /// is given.
        /// </summary>
        public bool OpenYdfSession(string filePath, YdfDataSession ydfSession)
        {
            Close();
            FilePath = filePath;
            if (ydfSession == null)
            {
                ydfSession = new YdfDataSessionClass();
                if (!ydfSession.OpenDirectFile(filePath, 0, null))
                {
                    return false;
                }
            }

            YdfSession = ydfSession;
            return true;
        }

        public void Close()
        {
            if (YdfSession != null)
            {
                YdfSession.Close();
                YdfSession = null;
            }
        }

        public class TableList
        {
            private readonly DataSession _session;

            internal TableList(DataSession session)
            {
                _session = session;
            }

            public YdfTable this[object index]
            {
                get { return _session[index]; }
            }
        }
    }
}
