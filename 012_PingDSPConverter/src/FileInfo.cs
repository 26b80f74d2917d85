/*
 * Holds the state kept for one input file: its name, a zone starting at -100, a ping count and a
 * north flag.
 */
namespace PingDSPConverter
{
    public class FileInfo
    {
        public string _fname;
        public int _zone;
        public int _numpings;
        public bool _north;

        public FileInfo(string fname)
        {
            _fname = fname;
            _zone = -100;
            _numpings = 0;
            _north = true;
        }
    }
}
