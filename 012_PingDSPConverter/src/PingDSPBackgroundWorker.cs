/*
 * A BackgroundWorker that also carries a FileInfo, a ProgressBar and a Label; the three-argument
 * constructor stores them and clears the done flag, while the empty constructor sets nothing.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace PingDSPConverter
{
    public class PingDSPBackgroundWorker : BackgroundWorker
    {
        public FileInfo _finfo;
        public bool _bDone;
        public ProgressBar _progress;
        public Label _label;

        public PingDSPBackgroundWorker(FileInfo finfo, ProgressBar progress, Label label)
        {
            _finfo = finfo;
            _progress = progress;
            _label = label;
            _bDone = false;
        }

        public PingDSPBackgroundWorker()
        {

        }
    }
}
