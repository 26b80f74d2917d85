/*
 * Converts sonar recordings read through the Dx stream reader into text HSX files. Each file gets
 * a header, then position, heading, motion, draft, sidescan and bathymetry records. Settings come
 * from a command-line log file (remote mode) or from the form's file pickers. On Convert, a
 * manager BackgroundWorker hands files to at most eight PingDSPBackgroundWorker instances, and
 * each one drives a progress-bar row. Workers take `_fileManager` as a lock so that only one reads
 * pings or writes output at a time, while they build text in a private char buffer. `_bCancel` is
 * shared by all of them and stops the work. In remote mode a result file lists each converted
 * file's ping count and zone, and then the form disposes itself.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using Dx = PingDsp.SoftSonar.ThreeDss.Dx;
using Common = PingDsp.SoftSonar.ThreeDss.Common;
using sysMath = System.Math;

namespace PingDSPConverter
{
    public partial class PingConverter : Form
    {
        /// <summary>
        /// Device numbers that start every record and header entry: 2 for the sonar, 1 for the
        /// motion unit, 0 for navigation. The DEV/DV2/OF2 header lines and the records written
        /// later must use the same numbers.
        /// </summary>
        private const int DEVICE_NUM = 2;
        private const int DEVICE_NUM_MRU = 1;
        private const int DEVICE_NUM_POS = 0;

        /// <summary>
        /// An empty path makes CreatePOSString use its built-in transverse Mercator parameters, and
        /// ConvertPingDsp skips loading Geodesy.
        /// </summary>
        private string _privotixIniFile = "";			//Privotix ini file used for geodesy
        int _EllipoidToUse = -100;
        /// <summary>
        /// Stays -1 unless FILESIZELIMIT supplies a value. ProcessCommandLine converts a positive
        /// value from megabytes to bytes. Zero or less means output is never split.
        /// </summary>
        int _FileSizeLimit = -1;
        /// <summary>
        /// Form position in pixels, set by SCREENLOCATION and applied only in remote mode on load.
        /// </summary>
        int _top = 0;
        int _left = 0;
        bool _bRemote = false;				//indicates whether remote program
        /// <summary>
        /// Path given by the LOGFILE argument. Remote runs delete it when they finish or are
        /// cancelled, and CreateResultFile writes its output into the same directory.
        /// </summary>
        private string _remoteLogFile = "";
        /// <summary>
        /// When not empty, every worker appends the name of its last output file to this file after
        /// it finishes.
        /// </summary>
        string m_csLogFileName = "";

        /// <summary>
        /// Binning mode for ProcessBathy and the header's MBI line. Nonzero means raw beams.
        /// Otherwise a nonzero `m_bPingDSPBinning` uses the device's own bathymetry, and the
        /// fallback is this class's binning, equi-angle or downsampled.
        /// </summary>
        int m_bNoBinning = 0;
        int m_bPingDSPBinning = 0;
        bool m_bEquiAngle = false;
        double m_dBeamAngleBinWidth = 0;
        double m_dMaxBeamAngle = 0;
        double m_dDownsamplingRange = 0;
        double m_dDownsamplingTrack = 0;
        /// <summary>
        /// Derived in ProcessCommandLine from BINNINGINFO. They size ProcessBathy's bin arrays and
        /// stay 0 when no BINNINGINFO line was read.
        /// </summary>
        int m_iNumBinsPerSide = 0;
        int m_iTotalBins = 0;
        double m_MaxValuePerSide = 0;

        /// <summary>
        /// Each entry carries `_fname`, `_zone`, `_north` and `_numpings`. Workers fill these in
        /// and CreateResultFile reads them. A `_zone` of -1 marks a file whose conversion threw.
        /// </summary>
        List<FileInfo> _fileArray = new List<FileInfo>();
        /// <summary>
        /// Workers are created once per run slot and reused for later files. Each one keeps the
        /// progress bar and label of the slot it was created for.
        /// </summary>
        List<PingDSPBackgroundWorker> _threadList = new List<PingDSPBackgroundWorker>();

        /// <summary>
        /// Upper bound on concurrent workers. manageFiles indexes `_progressBars` and `_labels`
        /// with slot numbers below this, so it must not exceed the eight rows filled on load.
        /// </summary>
        private int _numCores = 8;
        /// <summary>
        /// Filled in row order on load, so index i in both lists is the row of worker slot i.
        /// </summary>
        List<ProgressBar> _progressBars = new List<ProgressBar>();
        List<Label> _labels = new List<Label>();
        /// <summary>
        /// Runs manageFiles. It also serves as the monitor object that ConvertPingDsp locks around
        /// reading, header building, writing and closing, so it must exist before any worker
        /// starts.
        /// </summary>
        BackgroundWorker _fileManager;
        /// <summary>
        /// Set by Cancel. Workers poll it between batches, pings and sentences, and manageFiles
        /// stops handing out files once it is set. manageFiles clears it at start and end.
        /// </summary>
        bool _bCancel = false;

        public PingConverter()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Any argument puts the form in remote mode. Each argument is split on '='. Only a LOGFILE
        /// argument is acted on: its file is read line by line as KEY=value records. Returns false
        /// only when that file is missing.
        /// </summary>
        public bool ProcessCommandLine(string[] args)
        {
            char[] delimiters = { '=' };
            string csPath = "";

            if (args.Count() == 0)	//if there are not arguments, not a remote program
            {
                _bRemote = false;
                return true;
            }

            _bRemote = true;

            foreach (string a in args)									//cycle through argument list
            {
                // The value is the text between the first and the second '='. For example,
                // LOGFILE=C:\run\list.txt gives C:\run\list.txt.
                string[] substrings = a.Split(delimiters);
                if (substrings[0].ToUpper() == "LOGFILE")				//continue cycling through to find log file
                {
                    _remoteLogFile = substrings[1];
                    if (!File.Exists(_remoteLogFile))
                    {
                        MessageBox.Show("A problem accessing the data has occurred.  Cancel and check that the directory is accessible.", "Error");
                        return false;
                    }
                    // Opened read-only and shared for reading, so other readers of the log file
                    // are not blocked.
                    FileStream fin = new FileStream(_remoteLogFile, FileMode.Open, FileAccess.Read, FileShare.Read);
                    StreamReader sr = new StreamReader(fin);
                    if (sr == null)										//cannot open log file - error!
                        return false;
                    while (!sr.EndOfStream)
                    {
                        string strLine = sr.ReadLine();
                        string[] token = strLine.Split(delimiters);
                        // This key sets the geodesy ini path that selects the Geodesy branch in
                        // CreatePOSString and ConvertPingDsp.
                        if (token[0].ToUpper() == "HYPACKINI")			//gets the privotix ini file if necessary
                        {
                            _privotixIniFile = token[1];
                        }

                        else if (token[0].ToUpper() == "PATH")			//gets the directory name of where the file is
                        {
                            csPath = token[1];
                            // A trailing backslash is added so that FILE names can be appended.
                            // PATH=C:\data followed by FILE=a.3dss-dx yields C:\data\a.3dss-dx. A
                            // PATH line therefore has to come before the FILE lines it applies to.
                            if (csPath.Substring(csPath.Length - 1) != "\\")
                            {
                                csPath += "\\";
                            }
                        }

                        else if (token[0].ToUpper() == "FILE")			//gets the name of a file to process
                        {
                            _fileArray.Add(new FileInfo(csPath + token[1]));
                        }

                        else if (token[0].ToUpper() == "ELLIPSOID")		//the ellipsoid
                        {
                            _EllipoidToUse = Int32.Parse(token[1]);
                        }

                        else if (token[0].ToUpper() == "FILESIZELIMIT")		//the file size limit
                        {
                            // The value is in megabytes. For example, 10 becomes 10 × 1024 × 1024
                            // = 10,485,760 bytes.
                            _FileSizeLimit = Int32.Parse(token[1]);
                            if (_FileSizeLimit > 0)
                            {
                                _FileSizeLimit *= 1024 * 1024;
                            }
                        }

                        else if (token[0].ToUpper() == "SCREENLOCATION")		//the screen location
                        {
                            // The line carries two '='-separated values, left first and then top,
                            // as in SCREENLOCATION=100=200.
                            _left = Int32.Parse(token[1]);
                            _top = Int32.Parse(token[2]);
                        }

                        else if (token[0].ToUpper() == "LOGFILE")		//log this file
                        {
                            // A LOGFILE key inside the log file names the list that receives
                            // output file names. This differs from the command-line LOGFILE.
                            m_csLogFileName = token[1];
                        }

                        else if (token[0].ToUpper() == "BINNINGINFO")
                        {
                            // Seven '='-separated fields in fixed order: raw flag, device-binning
                            // flag, equi-angle flag, bin width, maximum beam angle, downsampling
                            // range and downsampling track.
                            m_bNoBinning = Int32.Parse(token[1]);
                            m_bPingDSPBinning = Int32.Parse(token[2]);
                            m_bEquiAngle = Int32.Parse(token[3]) == 0 ? false : true;
                            m_dBeamAngleBinWidth = Double.Parse(token[4]);
                            m_dMaxBeamAngle = Double.Parse(token[5]);
                            m_dDownsamplingRange = Double.Parse(token[6]);
                            m_dDownsamplingTrack = Double.Parse(token[7]);

                            //calculate the bin values we'll be using
                            if (m_bEquiAngle)
                            {
                                // Equi-angle: a maximum angle of 60 with a width of 0.5 gives 120
                                // bins per side and 240 in total.
                                m_iNumBinsPerSide = (int)(m_dMaxBeamAngle / m_dBeamAngleBinWidth);
                                m_iTotalBins = m_iNumBinsPerSide * 2;
                            }

                            else
                            {
                                // Downsampling: range 50 and track 25 give 100/25 = 4 bins per
                                // unit, so 200 bins in total, with 25 as the maximum per side.
                                double dBinsPerUnit = 100.0 / m_dDownsamplingTrack;
                                m_iTotalBins = (int)(m_dDownsamplingRange * dBinsPerUnit);
                                // An odd total is rounded up to the next even number so that both
                                // halves are equal. For example, 201 becomes 202.
                                m_iTotalBins = m_iTotalBins + (m_iTotalBins % 2);
                                m_MaxValuePerSide = m_dDownsamplingRange / 2.0;
                            }

                            // In both branches the per-side count is recomputed as half of the
                            // even total, so 202 gives 101.
                            m_iNumBinsPerSide = m_iTotalBins / 2;
                        }
                    }
                    sr.Close();
                    fin.Close();
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the per-row control lists that manageFiles relies on. In interactive mode it
        /// clears file fields whose paths no longer exist. In remote mode it hides the pickers,
        /// moves Cancel and the progress box to the top, and starts converting at once.
        /// </summary>
        private void PingConverter_Load(object sender, EventArgs e)
        {
            _progressBars.Add(progressBar1);
            _progressBars.Add(progressBar2);
            _progressBars.Add(progressBar3);
            _progressBars.Add(progressBar4);
            _progressBars.Add(progressBar5);
            _progressBars.Add(progressBar6);
            _progressBars.Add(progressBar7);
            _progressBars.Add(progressBar8);

            _labels.Add(labelCurrentFile1);
            _labels.Add(labelCurrentFile2);
            _labels.Add(labelCurrentFile3);
            _labels.Add(labelCurrentFile4);
            _labels.Add(labelCurrentFile5);
            _labels.Add(labelCurrentFile6);
            _labels.Add(labelCurrentFile7);
            _labels.Add(labelCurrentFile8);

            if (!_bRemote)
            {
                if (_fileArray.Count > 0)
                {
                    textBoxFile.Text = _fileArray[0]._fname;
                }
                textBoxIniFile.Text = _privotixIniFile;
                // A path is shown only if the file exists. With no input file, Convert stays
                // disabled.
                if (!File.Exists(textBoxFile.Text))
                    textBoxFile.Text = "";
                if (!File.Exists(_privotixIniFile))
                    textBoxIniFile.Text = "";
                if (textBoxFile.Text.Length == 0)
                    buttonConvert.Enabled = false;
            }
            else
            {
                // Places the form at the position read from SCREENLOCATION.
                this.Location = new System.Drawing.Point(_left, _top);
                buttonFile.Visible = textBoxFile.Visible = labelInputFile.Visible =
                                     buttonIniFile.Visible = textBoxIniFile.Visible = labelIniFile.Visible =
                                     buttonOk.Visible = buttonConvert.Visible = false;
                buttonCancel.Enabled = true;
                buttonCancel.Location = new System.Drawing.Point(buttonCancel.Location.X, 4);

                // Puts the progress box 8 px below Cancel. Cancel at y = 4 with height 31 gives y
                // = 43. buttonConvert_Click then sizes the form from this position.
                groupBoxProgress.Location = new System.Drawing.Point(groupBoxProgress.Location.X, buttonCancel.Location.Y + buttonCancel.Size.Height + 8);

                // The handler ignores its arguments, so passing nulls starts the same run a click
                // would.
                buttonConvert_Click(null, null);
            }
        }

        /// <summary>
        /// Exit closes the form by disposing it. Workers are not told to stop.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            Dispose();

        }

        /// <summary>
        /// Sets the flag that workers and the manager poll. In remote mode it also deletes the log
        /// file and writes the result file from the zones and ping counts recorded so far, then
        /// disposes the form after half a second.
        /// </summary>
        private void buttonCancel_Click(object sender, EventArgs e)
        {
            _bCancel = true;

            if (_bRemote)
            {
                if (File.Exists(_remoteLogFile))
                    File.Delete(_remoteLogFile);
                CreateResultFile();
                System.Threading.Thread.Sleep(500);
                Dispose();
            }
        }

        private delegate void SetCurrentFileDelegate(string fname, Label labelCurrentFile);
        /// <summary>
        /// Workers call this with output file names and error messages. Invoke blocks the worker
        /// until the UI thread has set the label.
        /// </summary>
        private void SetCurrentFile(string fname, Label labelCurrentFile)
        {
            if (this.InvokeRequired)
            {
                // It's on a different thread, so use Invoke
                this.Invoke(new SetCurrentFileDelegate(SetCurrentFile), new object[] { fname, labelCurrentFile });
            }
            else
            {
                // It's on the same thread, no need for Invoke
                labelCurrentFile.Text = fname;
            }
        }

        private delegate void EnableButtonDelegate(bool bEnable);
        /// <summary>
        /// During a run (bEnable false) only Cancel is usable. When idle, the picker controls are
        /// enabled only if an input file is shown.
        /// </summary>
        private void EnableRunButtons(bool bEnable)
        {
            if (this.InvokeRequired)
            {
                // It's on a different thread, so use Invoke
                this.Invoke(new EnableButtonDelegate(EnableRunButtons), new object[] { bEnable });
            }
            else
            {
                // It's on the same thread, no need for Invoke
                buttonCancel.Enabled = !bEnable;
                buttonConvert.Enabled = bEnable;
                buttonOk.Enabled = bEnable;
                buttonFile.Enabled = textBoxFile.Enabled = labelInputFile.Enabled =
                     buttonIniFile.Enabled = textBoxIniFile.Enabled = labelIniFile.Enabled = bEnable && (textBoxFile.Text.Length != 0);
            }
        }

        private delegate void ProgressChangedDelegate(object sender, ProgressChangedEventArgs e);
        /// <summary>
        /// ProgressChanged is raised on the thread that called RunWorkerAsync. Here that is the
        /// manager's pool thread, so this handler can run off the UI thread and is re-invoked on
        /// it.
        /// </summary>
        private void worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new ProgressChangedDelegate(worker_ProgressChanged), new object[] { sender, e });
            }
            else
            {
                // Values outside 0–100 are dropped, so the bar's Value is never set out of its
                // range.
                if (e.ProgressPercentage < 0 || e.ProgressPercentage > 100)
                    return;
                PingDSPBackgroundWorker self = sender as PingDSPBackgroundWorker;
                // The sender is the worker, and the bar is the one bound to its slot.
                self._progress.Value = e.ProgressPercentage;
            }
        }

        /// <summary>
        /// Runs one file conversion on the worker's thread. The worker itself is passed through so
        /// that ConvertPingDsp can read its file and report progress.
        /// </summary>
        private void worker_readfile_DoWork(object sender, DoWorkEventArgs e)
        {
            ConvertPingDsp(sender);
        }

        private void worker_readfile_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // An exception thrown by ConvertPingDsp arrives here as e.Error instead of reaching
            // the manager.
            PingDSPBackgroundWorker self = sender as PingDSPBackgroundWorker;
            if (e.Error != null)
            {
                // A failed file is left out of the result file and its label shows the error.
                self._finfo._zone = -1;
                SetCurrentFile(e.Error.Message, self._label);
            }
            // Also needed when ConvertPingDsp returns early because geodesy failed to load, since
            // that path never sets `_bDone` itself.
            self._bDone = true;
        }

        /// <summary>
        /// Runs on the manager's thread. It starts one worker per slot for the first files, then
        /// polls every second for finished workers and gives them the next file. Finally it waits
        /// until every worker reports done. With 10 files and 8 slots, files 0–7 start at once, and
        /// the first two slots to finish take files 8 and 9.
        /// </summary>
        private void manageFiles(object sender, DoWorkEventArgs e)
        {
            _bCancel = false;
            // setup start threads on the first _numCores processes
            int readFileIndex = 0;
            for (; readFileIndex < _numCores && readFileIndex < _fileArray.Count; readFileIndex++)
            {
                FileInfo f = _fileArray[readFileIndex];
                // Slot index i binds `_progressBars[i]` and `_labels[i]` to this worker for its
                // whole life.
                PingDSPBackgroundWorker newConvertFileThread = new PingDSPBackgroundWorker(f, _progressBars[readFileIndex], _labels[readFileIndex]);
                newConvertFileThread.WorkerReportsProgress = true;
                newConvertFileThread.ProgressChanged += worker_ProgressChanged;
                newConvertFileThread.DoWork += worker_readfile_DoWork;
                newConvertFileThread.RunWorkerCompleted += worker_readfile_RunWorkerCompleted;
                _threadList.Add(newConvertFileThread);
                newConvertFileThread.RunWorkerAsync();
            }

            IEnumerable<PingDSPBackgroundWorker> completedThreads = null;

            // Cancelling stops the hand-out of new files. Files already running stop on their own,
            // because they poll `_bCancel`.
            while (readFileIndex < _fileArray.Count && !_bCancel)
            {
                // A worker sets `_bDone` in ConvertPingDsp before its DoWork returns. IsBusy is
                // also checked because RunWorkerAsync throws InvalidOperationException on a worker
                // that is still busy.
                completedThreads = _threadList.Where(convertFile => convertFile._bDone && !convertFile.IsBusy);
                if (completedThreads.Count() == 0)
                {
                    System.Threading.Thread.Sleep(1000);
                }

                else
                {
                    foreach (PingDSPBackgroundWorker pingWorker in completedThreads)
                    {
                        // Several workers can finish together, so the loop stops when fewer files
                        // remain than idle workers.
                        if (readFileIndex >= _fileArray.Count)
                            break;
                        // Only the file changes. The worker keeps its original bar and label, so a
                        // later file's progress appears on the same row.
                        pingWorker._finfo = _fileArray[readFileIndex];
                        pingWorker._bDone = false;
                        pingWorker.RunWorkerAsync();
                        readFileIndex++;
                    }
                }
            }

            // wait until all files are converted
            do
            {
                // Sleeps at least once, then repeats until every worker in `_threadList` has
                // `_bDone` set.
                System.Threading.Thread.Sleep(1000);
                completedThreads = _threadList.Where(convertFile => !convertFile._bDone);
            }

            while (completedThreads.Count() != 0);
            // Cleared so that a cancelled run does not make the next run stop immediately.
            _bCancel = false;
        }
        private void manageFilesCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (_bRemote)
            {
                if (File.Exists(_remoteLogFile))
                    File.Delete(_remoteLogFile);
                CreateResultFile();
                Dispose();							//close the entire program if running remotely
            }

            else
            {
                // Interactive runs end by giving back Convert, Exit and the pickers, and disabling
                // Cancel.
                EnableRunButtons(true);
            }
        }

        /// <summary>
        /// Writes ~pingDspResult.txt next to the remote log file. It has one line per file whose
        /// `_zone` is 0 or more, which means a POS record was written and the conversion did not
        /// throw. A sample line is "C:\d\a.3dss-dx  Pings: 120  Zone: 20 N". The ping count is
        /// `_numpings`, which holds the number the next ping would have received.
        /// </summary>
        private void CreateResultFile()
        {
            string directory = Path.GetDirectoryName(_remoteLogFile) + "\\~pingDspResult.txt";

            StreamWriter writer = new StreamWriter(directory);
            for (int i = 0; i < _fileArray.Count; i++)
            {
                if (_fileArray[i]._zone >= 0)
                {
                    string fname = _fileArray[i]._fname;
                    int zone = _fileArray[i]._zone;
                    string north = _fileArray[i]._north ? "N" : "S";
                    int numpings = _fileArray[i]._numpings;
                    string line = fname + "  Pings: " + numpings.ToString() + "  Zone: " + zone.ToString() + " " + north;
                    writer.WriteLine(line);
                }
            }
            writer.Close();
        }

        /// <summary>
        /// Shows one progress row per file, up to eight, and resets each row to 0. It shrinks or
        /// grows the form to end just below the last visible bar, then starts a new manager.
        /// </summary>
        private void buttonConvert_Click(object sender, EventArgs e)
        {
            if (!_bRemote)
            {
                EnableRunButtons(false);
            }

            // All rows are hidden first, so rows left over from a larger earlier run disappear.
            for (int i = 0; i < _progressBars.Count; i++)
            {
                _progressBars[i].Visible = _labels[i].Visible = false;
            }

            for (int i = 0; i < _fileArray.Count && i < _progressBars.Count; i++)
            {
                _progressBars[i].Visible = _labels[i].Visible = true;
                _progressBars[i].Value = 0;
            }

            // Index of the last visible bar. It is -1 when no file is chosen, and then the form
            // keeps its size.
            int pb = sysMath.Min(_fileArray.Count, _progressBars.Count) - 1;
            if (pb >= 0)
            {
                // For 3 files this is bar 3: y 92 + height 11, plus the caption, both frame
                // borders and 4 px, plus the box's y of 139.
                int height = _progressBars[pb].Location.Y + _progressBars[pb].Size.Height +
                    SystemInformation.CaptionHeight + 2 * SystemInformation.FrameBorderSize.Height + 4;
                height += groupBoxProgress.Location.Y;
                this.Size = new System.Drawing.Size(this.Size.Width, height);
            }

            // A new manager is created for every run. Workers lock this same object, so all reads
            // and writes in one run are serialized on it.
            _fileManager = new BackgroundWorker();
            _fileManager.DoWork += manageFiles;
            _fileManager.RunWorkerCompleted += manageFilesCompleted;
            _fileManager.RunWorkerAsync();
        }

        /// <summary>
        /// Header text shared by every worker. Each worker builds it under the `_fileManager` lock
        /// and copies it to a local variable, then puts that copy back before writing a split
        /// file's header.
        /// </summary>
        string _hsxHeader = "";
        private void WriteHsxHeader(StreamWriter sw)
        {
            sw.WriteLine(_hsxHeader);
        }

        /// <summary>
        /// Builds the header from the first ping of a file. The lines are FTP/HSX, a TND time line
        /// and an INF line with the face sound speed. Three devices follow (navigation 0, motion 1,
        /// sonar 2), each with DEV/DV2 and zero OF2 offsets. Then come MBI, SSI and EOH. The text
        /// is stored in `_hsxHeader` and written to sw.
        /// </summary>
        private void WriteHsxHeader(Dx.ThreeDssDxData dxData, StreamWriter sw)
        {
            _hsxHeader = "";
            string line = "FTP NEW 2";
            _hsxHeader += line + Environment.NewLine;

            line = "HSX";
            _hsxHeader += line + Environment.NewLine;

            DateTime sttime = dxData.Timestamp.ToDateTime();
            // The format "##" drops leading zeros, so month 3 and day 5 print as 3/5, while the
            // time keeps two-digit fields.
            string timestr = dxData.Timestamp.ToDateTime().ToString("HH:mm:ss") + " " + sttime.Month.ToString("##") + "/" +
                sttime.Day.ToString("##") + "/" + sttime.Year.ToString("####");
            line = "TND " + timestr + " ";
            _hsxHeader += line + Environment.NewLine;

            line = "INF \"\" \"\" \"\" \"\" 0.00 0.00 " + dxData.Parameters.SoundVelocity.Face.ToString();
            _hsxHeader += line + Environment.NewLine;

            // navigation data
            line = "DEV " + DEVICE_NUM_POS.ToString() + " 4 \"Navigation\"";
            _hsxHeader += line + Environment.NewLine;
            line = "DV2 " + DEVICE_NUM_POS.ToString() + " 4 0 1";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM_POS.ToString() + " 1 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM_POS.ToString() + " 2 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM_POS.ToString() + " 3 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;
            line = "PRI " + DEVICE_NUM_POS.ToString(); // 0 is highest priority
            _hsxHeader += line + Environment.NewLine;

            // motion reference unit
            line = "DEV " + DEVICE_NUM_MRU.ToString() + " 560 \"MRU\"";
            _hsxHeader += line + Environment.NewLine;
            line = "DV2 " + DEVICE_NUM_MRU.ToString() + " 220 0 1";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM_MRU.ToString() + " 1 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM_MRU.ToString() + " 2 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM_MRU.ToString() + " 3 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;

            // sonar
            line = "DEV " + DEVICE_NUM.ToString() + " 33312 \"Ping DSP 3DSS-DX\"";
            _hsxHeader += line + Environment.NewLine;
            line = "DV2 " + DEVICE_NUM.ToString() + " 229 0 1";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM.ToString() + " 1 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM.ToString() + " 2 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM.ToString() + " 3 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;
            line = "OF2 " + DEVICE_NUM.ToString() + " 4 0.0 0.0 0.0 0.00 0.00 0.00 0.00";
            _hsxHeader += line + Environment.NewLine;

            // MBI's two per-side beam counts follow the same mode test as ProcessBathy. Raw mode
            // uses this first ping's full 3D sidescan counts per side. Device binning uses its
            // bathymetry counts. Otherwise both counts are `m_iNumBinsPerSide`, for example "120
            // 120" for 240 bins.
            if (this.m_bNoBinning != 0)
            {
                line = "MBI " + DEVICE_NUM.ToString() + " 2 204 1081 " + dxData.PortSidescan3D.Points.Count().ToString() + " " + dxData.StarboardSidescan3D.Points.Count().ToString() + " " + "0.000 0.000";
            }

            else if (this.m_bPingDSPBinning != 0 && dxData.PortBathymetry != null && dxData.StarboardBathymetry != null && dxData.PortBathymetry.Points.Count() > 0 && dxData.StarboardBathymetry.Points.Count() > 0)
            {
                line = "MBI " + DEVICE_NUM.ToString() + " 2 204 1081 " + dxData.PortBathymetry.Points.Count().ToString() + " " + dxData.StarboardBathymetry.Points.Count().ToString() + " " + "0.000 0.000";
            }

            else
            {
                line = "MBI " + DEVICE_NUM.ToString() + " 2 204 1081 " + m_iNumBinsPerSide.ToString() + " " + m_iNumBinsPerSide.ToString() + " 0.000 0.000";
            }
            _hsxHeader += line + Environment.NewLine;

            line = "SSI " + DEVICE_NUM.ToString() + " 0 4096 4096";
            _hsxHeader += line + Environment.NewLine;

            line = "EOH";
            _hsxHeader += line;
            sw.WriteLine(_hsxHeader);

        }



        /// <summary>
        /// Returns a POS record with the projected coordinates of a fix, or an empty string when
        /// the built-in projection cannot be loaded. ZoneNumber is computed only while negative, so
        /// every later fix in the file stays in the zone of the first fix.
        /// </summary>
        private string CreatePOSString(double lat, double lon, ref int ZoneNumber, string timeOfDay, Geodesy geo)
        {
            // calculate the geodetic values				
            double XValue = 0, YValue = 0;

            if (ZoneNumber < 0)					//-1 is value if zone number not assigned yet
            {
                // Standard 6° zones. A longitude of -64.5 gives floor(115.5 / 6) + 1 = 20. The
                // checks below move the southwest Norway band to zone 32 and the Svalbard bands to
                // 31, 33, 35 or 37.
                ZoneNumber = (int)(sysMath.Floor((lon + 180.0) / 6) + 1.0);
                if (lat >= 56.0 && lat < 64.0 && lon >= 3.0 && lon < 12.0)
                    ZoneNumber = 32;
                /* Special zones for Svalbard	*/
                if (lat >= 72.0 && lat < 84.0)
                {
                    if (lon >= 0.0 && lon < 9.0)
                        ZoneNumber = 31;
                    else if (lon >= 9.0 && lon < 21.0)
                        ZoneNumber = 33;
                    else if (lon >= 21.0 && lon < 33.0)
                        ZoneNumber = 35;
                    else if (lon >= 33.0 && lon < 42.0)
                        ZoneNumber = 37;
                }
            }


            // Without an ini file, a UTM projection is built from fixed parameters: scale 0.9996
            // and a false easting of 500,000. A false northing of 10,000,000 is added when this
            // fix lies south of the equator.
            if (_privotixIniFile.Length == 0)		//use hardcoded values
            {
                geo32dll.tag_GEOPARAMS g;
                g = new geo32dll.tag_GEOPARAMS();
                g.a = 6378137.0;
                g.f_1 = 298.257223563;
                g.projid = 3; // TRANS_MERCATOR;
                g.unit = 1.0; //METERS;
                g.scale = 0.9996;
                g.feast = 500000;
                if (lat < 0)
                    g.fnorth = 10000000.0;
                // Both branches give (zone − 1) × 6 − 177 degrees for the central meridian. Zone
                // 20 gives -63 and zone 32 gives 9. The value is then converted to radians.
                if (ZoneNumber < 31)
                {
                    g.reflon = ((ZoneNumber - 1) * 6.0 - 177);
                }
                else
                {
                    g.reflon = ((ZoneNumber - 31) * 6.0 + 3);
                }
                g.reflon = g.reflon * sysMath.PI / 180.0;
                Geodesy geo32Dll = new Geodesy();
                if (geo32Dll != null)
                {
                    // The parameter struct is copied into unmanaged memory for LoadGeodesy and
                    // freed once the conversion has run. On failure the empty return makes callers
                    // skip the POS record and leave `_zone` unchanged.
                    IntPtr lpGeo = Marshal.AllocHGlobal(Marshal.SizeOf(g));
                    Marshal.StructureToPtr(g, lpGeo, false);
                    bool bSuccess = geo32Dll.LoadGeodesy(lpGeo);
                    if (bSuccess)
                        geo32Dll.LLtoXY(ref YValue, ref XValue, lat, lon, true);
                    Marshal.FreeHGlobal(lpGeo);
                    if (!bSuccess)
                        return "";
                }
                else
                    return "";
            }

            else	//use default projection from the ini file
            {
                // With an ini file, the Geodesy object loaded once in ConvertPingDsp is reused.
                // The zone is still computed for the result file.
                geo.LLtoXY(ref YValue, ref XValue, lat, lon, true);
            }

            //return the position string
            string line = "POS " + DEVICE_NUM_POS.ToString() + " " + timeOfDay + " " +
                    YValue.ToString("#.##") + " " + XValue.ToString("#.##") + Environment.NewLine;
            return line;
        }


        /// <summary>
        /// Converts one input file on a worker thread. Each batch reads up to `num_chunks` pings
        /// under the `_fileManager` lock, and the first ping also builds the header. Without the
        /// lock, each ping's sentences and sonar data become text in a private char buffer. The
        /// buffer is then written under the lock, split at the size limit if needed. The batch size
        /// adapts to the buffer, and progress is reported as a percentage of bytes read.
        /// </summary>
        public void ConvertPingDsp(Object worker)
        {
            PingDSPBackgroundWorker bw = worker as PingDSPBackgroundWorker;
            bw.ReportProgress(0);

            Geodesy geo = null;									//PRIVOTIX only object
            bool bIniExists, bIniSuccess;
            // With an ini file, geodesy must load. Otherwise the method returns before creating
            // any output, and the completion handler marks the worker done.
            if (_privotixIniFile.Length > 0)						//if PRIVOTIX files exist
            {
                geo = new Geodesy();
                bIniExists = geo.CheckDLLExists();
                bIniSuccess = geo.LoadSurveyINIFromFilename(_privotixIniFile);
                geo.isValid = ((!bIniSuccess) ? false : bIniExists);
                if (!geo.isValid)
                    return;										//if PRIVOTIX files don't exist
            }


            char[] delimiters = { ',' };
            // Any negative value makes the first CreatePOSString call compute the zone.
            int curZoneNumber = -100; // an arbitrary value that is less than zero
            // Starting position used until a fix is parsed. It is also what RMC-free files carry
            // into CreatePOSString when an OTPOS fix is the first one.
            double trueLatitude = 40.14928549;	//LAT
            double trueLongitude = -64.567129;	//LONG
            double trueSpeed = 0;

            int iNumberOfFiles = 0;

            // Seconds-of-day of the last emitted record of each kind. Sentences repeated across
            // pings are written once, because a record is emitted only when strictly later.
            // lastMotion is shared by all three HCP sources and lastNmea by both position sources,
            // so each time gets at most one.
            double lastNmea = -1; // initializing to an invalid number
            double lastMotion = -1; // initializing to an invalid number
            double lastTSS = -1; // initializing to an invalid number
            double lastAttitude = -1; // initializing to an invalid number
            double lastPosition = -1; // initializing to an invalid number
            double lastGyro = -1; // initializing to an invalid number

            // Its byte length is the denominator for the progress percentage.
            FileStream fin = File.Open(bw._finfo._fname , FileMode.Open, FileAccess.Read);
            double onePercent = fin.Length;

            // The first output sits next to the input, with the extension changed to .HSX.
            string strOutputFilename = Path.ChangeExtension(bw._finfo._fname, ".HSX");
            StreamWriter sw = new StreamWriter(strOutputFilename);
            SetCurrentFile(strOutputFilename, bw._label);

            Dx.ThreeDssDxStreamReader reader = new Dx.ThreeDssDxStreamReader(fin);

            int pingNumber = 1;
            string tempstring;
            double heaveXWaveValue = 0;
            double pitchXWaveValue = 0;
            double rollXWaveValue = 0;
            double headingXWaveValue = 0;
            double altitudeValue = 0;
            bool bFirstTime = true;
            string hsxHeader = "";
            List<Dx.ThreeDssDxData> dxDataArray = new List<Dx.ThreeDssDxData>();

            int estimated_length = 0;
            // Start with 5 pings per batch. After each batch the count is rescaled so that the
            // next batch's text fits in the 10M-char buffer.
            int num_chunks = 5;
            int num_bytes_per_chunk = 1024 * 1024 * 10;

            char[] buffer = new char[num_bytes_per_chunk];
            int buffer_curr_length = 0;

            while (!_bCancel)
            {
                dxDataArray.Clear();

                // lock the read from the file system
                int readSizeCount = 0;
                // Reading and header building are done under the shared lock. Only one worker
                // touches the disk at a time, and `_hsxHeader` is not overwritten mid-build.
                System.Threading.Monitor.Enter(_fileManager);
                try
                {
                estimated_length = 0;
                for (; readSizeCount < num_chunks; readSizeCount++)
                {
                    Dx.ThreeDssDxData dxData = reader.Read();
                    if (dxData == null)
                        break;
                    dxDataArray.Add(dxData);
                    // The size guess is about 120 chars per ping plus 12 per point, plus each
                    // sentence's length and 56. For 200 bathymetry, 2000 sidescan and 2000 3D
                    // points, that is 120 + 12 × 4200 = 50,520. It only feeds the batch-size
                    // formula.
                    estimated_length += 10; // estimate of beginning of every POS, SIM, MRU, and GYRO
                    estimated_length += 60; // estimate of pitch roll heave string
                    estimated_length += 50; // estimate of XYZ string
                    estimated_length += 12 * (dxData.PortBathymetry.Points.Count() + dxData.StarboardBathymetry.Points.Count() +
                        dxData.PortSidescan.Points.Count() + dxData.StarboardSidescan.Points.Count() +
                        dxData.PortSidescan3D.Points.Count() + dxData.StarboardSidescan3D.Points.Count()); // 12 is about as much space as we'll need for each measurement
                    foreach (var nmea in dxData.AsciiSentences)
                    {
                        estimated_length += nmea.String.Length;
                        estimated_length += 56; // estimate of beginning POS string
                    }
                }

                // The header comes from the file's first ping, and a copy is kept for split files.
                if (bFirstTime && dxDataArray.Count() > 0)
                {
                    bFirstTime = false;
                    WriteHsxHeader(dxDataArray[0], sw);
                    hsxHeader = _hsxHeader;
                }
                }
                finally
                {
                System.Threading.Monitor.Exit(_fileManager);
                }

                // An empty batch means the reader returned null on its first read, so the file is
                // finished.
                if (dxDataArray.Count == 0)
                    break;


                readSizeCount = 0;
                for (; readSizeCount < dxDataArray.Count; readSizeCount++)
                {
                    Dx.ThreeDssDxData dxData = dxDataArray[readSizeCount];
                    // Per-ping flags make RMC positions and headings take precedence over GPHDT
                    // and OTPOS. TSS motion takes precedence over VNYCM and OTPOS.
                    bool bProcessedGPRMC = false;
                    bool bProcessedGPHDT = false;
                    bool bProcessedPOS = false;
                    bool bProcessedTSS = false;

                    foreach (var nmea in dxData.AsciiSentences.Where(a => a.String.StartsWith("$GPRMC")))
                    {
                        if (_bCancel)
                            break;
                        double dtimeOfDay = GetTimeOfDay(nmea.Timestamp);
                        if (dtimeOfDay > lastNmea)
                        {
                            lastNmea = dtimeOfDay;
                            double speed, heading;
                            speed = 0; heading = 0;
                            string strTimeOfDay = dtimeOfDay.ToString("#.000");
                            // Only $GPRMC sentences reach this call, and the parser returns 4 for
                            // them, so speed, heading and the GYR and GPS records are all set. A
                            // malformed sentence throws and fails the whole file.
                            int countValues = ParseNMEAString(nmea.String, ref trueLongitude, ref trueLatitude, ref speed, ref heading);
                            if (countValues >= 3)
                            {
                                trueSpeed = speed;
                                bProcessedGPRMC = true;
                            }
                            if (countValues == 4)
                            {
                                headingXWaveValue = heading;
                                bProcessedGPHDT = true;
                                tempstring = "GYR " + DEVICE_NUM_MRU.ToString() + " " + strTimeOfDay + " " + headingXWaveValue.ToString("0.##") + Environment.NewLine;
                                tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                                buffer_curr_length += tempstring.Length;
                                // GPS record fields: device 0, time, heading and speed to two
                                // decimals, then three zeros.
                                tempstring = "GPS " + DEVICE_NUM_POS.ToString() + " " + strTimeOfDay + " " + headingXWaveValue.ToString("0.##") + " " + trueSpeed.ToString("0.##") + " 0 0 0" + Environment.NewLine;
                                tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                                buffer_curr_length += tempstring.Length;
                            }
                            // A POS record is attempted even when parsing gave no new fix.
                            // bProcessedPOS is set whether or not a record was produced.
                            tempstring = CreatePOSString(trueLatitude, trueLongitude, ref curZoneNumber, strTimeOfDay, geo);
                            if (tempstring.Length > 0)
                            {
                                tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                                buffer_curr_length += tempstring.Length;
                                // Zone and hemisphere are updated after every written POS.
                                // CreateResultFile reports the last values.
                                bw._finfo._zone = curZoneNumber;
                                bw._finfo._north = trueLatitude >= 0;
                            }
                            bProcessedPOS = true;
                        }
                    }

                    // GPHDT supplies the heading only when no RMC heading came in this ping.
                    // "$GPHDT,123.4,T" gives 123.4. A GPS record is added only if RMC already gave
                    // a speed this ping.
                    if (!bProcessedGPHDT)
                    {
                        foreach (var nmea in dxData.AsciiSentences.Where(a => a.String.StartsWith("$GPHDT")))
                        {
                            if (_bCancel)
                                break;
                            double dtimeOfDay = GetTimeOfDay(nmea.Timestamp);
                            if (dtimeOfDay > lastGyro)
                            {
                                lastGyro = dtimeOfDay;
                                string strTimeOfDay = dtimeOfDay.ToString("#.000");
                                string[] gps = nmea.String.Split(delimiters);
                                headingXWaveValue = Double.Parse(gps[1]);

                                tempstring = "GYR " + DEVICE_NUM_MRU.ToString() + " " + strTimeOfDay + " " + headingXWaveValue.ToString("0.##") + Environment.NewLine;
                                tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                                buffer_curr_length += tempstring.Length;
                                if (bProcessedGPRMC)
                                {
                                    tempstring = "GPS " + DEVICE_NUM_POS.ToString() + " " + strTimeOfDay + " " + headingXWaveValue.ToString("0.##") + " " + trueSpeed.ToString("0.##") + " 0 0 0" + Environment.NewLine;
                                    tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                                    buffer_curr_length += tempstring.Length;
                                }
                            }
                        }
                    }
                    // This is the pitch, roll, and heave
                    bool bProcessedHCP = false;
                    // Sentences starting with ':' are parsed by ParseTSS. The values are divided
                    // by 100, so a heave field of -0012 is written as -0.12. The HCP field order
                    // is heave, roll, pitch.
                    foreach (var nmea in dxData.AsciiSentences.Where(a => a.String.StartsWith(":")))
                    {
                        if (_bCancel)
                            break;
                        double dtimeOfDay = GetTimeOfDay(nmea.Timestamp);
                        // The sentence must be newer than both the last TSS and the last HCP from
                        // any source.
                        if (dtimeOfDay > lastTSS && dtimeOfDay > lastMotion)
                        {
                            lastTSS = lastMotion = dtimeOfDay;
                            ParseTSS(nmea.String, ref heaveXWaveValue, ref pitchXWaveValue, ref rollXWaveValue);
                            tempstring = "HCP " + DEVICE_NUM_MRU.ToString() + " " + GetTimeOfDay(nmea.Timestamp).ToString() + " " + (heaveXWaveValue / 100.0).ToString("0.##") + " " + (rollXWaveValue / 100.0).ToString("0.##") + " " + (pitchXWaveValue / 100.0).ToString("0.##") + Environment.NewLine;
                            tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                            buffer_curr_length += tempstring.Length;
                            bProcessedTSS = bProcessedHCP = true;
                        }
                    }
                    if (!bProcessedHCP)
                    {
                        // Fallback motion source. Field 2 is pitch and field 3 is roll, written
                        // unscaled to three decimals, with heave fixed at 0.
                        foreach (var nmea in dxData.AsciiSentences.Where(a => a.String.StartsWith("$VNYCM")))
                        {
                            if (_bCancel)
                                break;
                            double dtimeOfDay = GetTimeOfDay(nmea.Timestamp);
                            if (dtimeOfDay > lastAttitude && dtimeOfDay > lastMotion)
                            {
                                lastAttitude = lastMotion = dtimeOfDay;

                                string[] tss = nmea.String.Split(delimiters);
                                heaveXWaveValue = 0;
                                pitchXWaveValue = Double.Parse(tss[2]);
                                rollXWaveValue = Double.Parse(tss[3]);

                                tempstring = "HCP " + DEVICE_NUM_MRU.ToString() + " " + GetTimeOfDay(nmea.Timestamp).ToString() + " " + heaveXWaveValue.ToString("0.##") + " " + rollXWaveValue.ToString("0.###") + " " + pitchXWaveValue.ToString("0.###") + Environment.NewLine;
                                tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                                buffer_curr_length += tempstring.Length;
                                bProcessedTSS = true;
                            }
                        }
                    }

                    // now the GPS values
                    foreach (var nmea in dxData.AsciiSentences.Where(a => a.String.StartsWith("$OTPOS")))
                    {
                        if (_bCancel)
                            break;
                        string[] otpos = nmea.String.Split(delimiters);

                        double dtimeOfDay = GetTimeOfDay(nmea.Timestamp);
                        // Altitude is taken from every OTPOS sentence, including ones too old to
                        // emit, and is kept for later pings.
                        altitudeValue = Double.Parse(otpos[10]);
                        if (dtimeOfDay > lastPosition)
                        {
                            lastPosition = dtimeOfDay;
                            string strTimeOfDay = dtimeOfDay.ToString("#.000");
                            // Motion from OTPOS only when neither TSS nor VNYCM produced an HCP
                            // this ping.
                            if (!bProcessedTSS && dtimeOfDay > lastMotion)
                            {
                                lastMotion = dtimeOfDay;
                                tempstring = "HCP " + DEVICE_NUM_MRU.ToString() + " " + strTimeOfDay + " " + "0.00 " + otpos[6] + " " + otpos[7] + Environment.NewLine;
                                tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                                buffer_curr_length += tempstring.Length;
                            }
                            // Position and heading from OTPOS only when no RMC fix was written
                            // this ping.
                            if (!bProcessedPOS && dtimeOfDay > lastNmea)
                            {
                                lastNmea = dtimeOfDay;
                                trueLatitude = Double.Parse(otpos[3]);
                                trueLongitude = Double.Parse(otpos[4]);

                                tempstring = CreatePOSString(trueLatitude, trueLongitude, ref curZoneNumber, strTimeOfDay, geo);
                                if (tempstring.Length > 0)
                                {
                                    tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                                    buffer_curr_length += tempstring.Length;
                                    bw._finfo._zone = curZoneNumber;
                                    bw._finfo._north = trueLatitude >= 0;
                                }

                                tempstring = "GYR " + DEVICE_NUM_MRU.ToString() + " " + strTimeOfDay + " " + otpos[5] + Environment.NewLine;
                                tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                                buffer_curr_length += tempstring.Length;
                            }

                            // A DFT record is written for every new OTPOS time, whatever else was
                            // written.
                            tempstring = "DFT " + DEVICE_NUM_MRU.ToString() + " " + strTimeOfDay + " " + otpos[9] + Environment.NewLine;
                            tempstring.CopyTo(0, buffer, buffer_curr_length, tempstring.Length);
                            buffer_curr_length += tempstring.Length;
                        }
                    }

                    // change from DEGs to RADs
                    double portTiltRads = dxData.System.PortTransducerAngle * Math.PI / 180.0;
                    double stbdTiltRads = dxData.System.StarboardTransducerAngle * Math.PI / 180.0;

                    // These are deferred LINQ queries, so every Count() or enumeration in the
                    // callees re-filters the points.
                    var goodValuesPort = dxData.PortSidescan3D.Points.Where(point => point.Angle < portTiltRads);
                    var goodValuesStbd = dxData.StarboardSidescan3D.Points.Where(point => point.Angle < stbdTiltRads);
                    if (_bCancel)
                        break;

                    // If any 3D point survives, the ping yields an RSS record from the 3D
                    // amplitudes and an RMB bathymetry record. Otherwise it yields an RSS record
                    // from the 2D sidescan and no RMB. Either way the ping number advances.
                    if (goodValuesPort.Count() > 0 || goodValuesStbd.Count() > 0)
                    {
                        ProcessSidescan(dxData, buffer, ref buffer_curr_length, pingNumber, altitudeValue, goodValuesPort, goodValuesStbd);

                        if (_bCancel)
                            break;
                        ProcessBathy(dxData, buffer, ref buffer_curr_length, pingNumber, goodValuesPort, goodValuesStbd);
                        // `_numpings` holds the number the next ping will receive.
                        bw._finfo._numpings = ++pingNumber;

                    }

                    else
                    {
                        ProcessSidescan2D(dxData, buffer, ref buffer_curr_length, pingNumber, altitudeValue);
                        bw._finfo._numpings = ++pingNumber;
                    }

                    if (_bCancel)
                        break;
                }// advance to the next ping


                 // lock the write to the file system
                System.Threading.Monitor.Enter(_fileManager);

                // ensure that the file does not exceed any size limit
                int filesize = (int)sw.BaseStream.Length;
                int i = 0;
                // Splitting example with a limit of 1,000,000, a file at 990,000 and 30,000
                // buffered chars. k starts at 10,000 and moves back to the first capital of the
                // nearest record keyword. buffer[0..k) finishes the current file, and name_1.HSX
                // starts with the saved header. If the remaining 20,000 chars plus the header fit,
                // they are written after the loop.
                if (_FileSizeLimit > 0)
                {
                    if (filesize + buffer_curr_length - i > _FileSizeLimit)
                    {
                        while (filesize + buffer_curr_length - i > _FileSizeLimit)
                        {
                            // j is the room left in the current file. k = j + i converts it to a
                            // buffer index past the chars already written.
                            int j = _FileSizeLimit - filesize;
                            int k = j + i;

                            // backup so as not to end a line in the middle - find the next "heading"
                            for (; k > i; k--)
                            {
                                // Record keywords are the only capital letters in record text.
                                // Stepping back over the whole capital run leaves k on the
                                // keyword's first letter, so each file ends on a complete line.
                                if (buffer[k] >= 'A' && buffer[k] <= 'Z')
                                {
                                    for (; k > i; k--)
                                    {
                                        if (buffer[k] < 'A' || buffer[k] > 'Z')
                                            break;
                                    }
                                    if (k <= 0)			// error, no new sentence found
                                        break;
                                    k++;
                                    break;
                                }
                            }

                            sw.Write(buffer, i, k - i);
                            sw.Close();

                            // The rest of the buffer, from k on, becomes the start of the next
                            // file.
                            i = k;
                            if (i < buffer_curr_length)		// more data to start a new file with
                            {
                                // Split names count up from the input name. D:\s\line1.3dss-dx
                                // produces D:\s\line1_1.HSX, then D:\s\line1_2.HSX, while the
                                // first part stays line1.HSX.
                                string path = Path.GetDirectoryName(bw._finfo._fname) + "\\";
                                path += Path.GetFileNameWithoutExtension(bw._finfo._fname);
                                iNumberOfFiles++;
                                strOutputFilename = path + "_" + iNumberOfFiles.ToString() + ".HSX";
                                sw = new StreamWriter(strOutputFilename);
                                SetCurrentFile(strOutputFilename, bw._label);
                                // Restores this file's own header, because another worker may have
                                // rebuilt `_hsxHeader` for its file.
                                _hsxHeader = hsxHeader;
                                WriteHsxHeader(sw);
                                sw.Flush();
                                // The new file's size starts at the header length. That length is
                                // in bytes, while the buffer counts chars, and the two are equal
                                // for this single-byte text.
                                filesize = (int)sw.BaseStream.Length;
                            }
                        }
                        if (i < buffer_curr_length)		// need to write any extra files
                        {
                            sw.Write(buffer, i, buffer_curr_length - i);
                            sw.Flush();
                        }
                    }

                    else
                    {
                        // The buffer fits under the limit, so it is written whole and flushed.
                        // BaseStream.Length then shows the true size for the next batch's check.
                        sw.Write(buffer, 0, buffer_curr_length);
                        sw.Flush();
                    }
                }

                else
                {
                    // With no limit the writer's own buffering is left alone.
                    sw.Write(buffer, 0, buffer_curr_length);
                }
                System.Threading.Monitor.Exit(_fileManager);

                // The batch size scales so that the next batch fills about one buffer. After 5
                // pings, 400,000 written chars and a 350,000 estimate give 10,485,760 × 5 /
                // 750,000 = 69 pings next. The product is computed in long so it cannot overflow
                // int, and the result is at least 1.
                num_chunks = (int)sysMath.Max(1L, ((long)num_bytes_per_chunk * num_chunks) / (buffer_curr_length + estimated_length));
                // The buffer is reused from position 0 for the next batch.
                buffer_curr_length = 0;

                // update the progress bar
                double curFileOffset = fin.Position;
                // The percentage comes from the byte position. 3,000,000 of 12,000,000 bytes gives
                // 25.
                double percentComplete = (curFileOffset / onePercent) * 100;
                bw.ReportProgress((int)percentComplete);
            }

            // The writer is closed and the output name logged under the same lock, so lines
            // appended by different workers do not interleave. The name logged is the last split
            // file.
            System.Threading.Monitor.Enter(_fileManager);
            sw.Close();
            fin.Close();

            if (m_csLogFileName.Length != 0)		//if must log the filenames
            {
                StreamWriter writer = new StreamWriter(m_csLogFileName, true);
                writer.WriteLine(strOutputFilename);			//write the output filename to the log file
                writer.Close();
            }

            System.Threading.Monitor.Exit(_fileManager);
            // Marks the worker as finished for manageFiles. A file that throws reaches this point
            // only through the completion handler.
            bw._bDone = true;
        }

        /// <summary>
        /// Seconds since midnight including milliseconds. 13:45:10.250 gives 49,510.25. Values
        /// restart at 0 after midnight.
        /// </summary>
        private double GetTimeOfDay(PingDsp.SoftSonar.Timestamp ts)
        {
            DateTime timeOfDay = ts.ToDateTime();
            double dTimeOfDay = timeOfDay.Hour * (3600) + timeOfDay.Minute * (60) + (double)timeOfDay.Second + (double)timeOfDay.Millisecond*.001;
            return dTimeOfDay;
        }



        /// <summary>
        /// One beam sample held while equi-angle bins pick their median by depth.
        /// </summary>
        private class IndexValues
        {
            public double range;
            public double angle;
            public double depth;

            public IndexValues(double r, double a, double z)
            {
                range = r;
                angle = a;
                depth = z;
            }
        }

        /// <summary>
        /// Writes an RSS record from the 2D sidescan: a header line, then the port and starboard
        /// amplitude lines. Both lines are padded to the longer side's count, and an empty side is
        /// written as a single 0.
        /// </summary>
        private bool ProcessSidescan2D(Dx.ThreeDssDxData dxData, char[] strbuf, ref int strIndex, int pingNumber, double altitude)
        {
            // We need to write out three parts:
            //   1) start of port and stbd waterfall string
            //   2) port waterfall string
            //   3) starboard waterfall string

            string line = "";
            string str;

            double soundSpeed = dxData.Parameters.SoundVelocity.Face;

            // Zero altitude is written as "0.0". Otherwise it is written with two decimals, so
            // 12.3 becomes "12.30".
            string strAlt = (altitude == 0) ? "0.0" : altitude.ToString("#.00");

            float maxRangePort = 0, maxRangeStbd = 0;
            if (dxData.PortSidescan.Points.Count() > 0)
                maxRangePort = dxData.PortSidescan.Points.Select(point => point.Range).Max();
            if (dxData.StarboardSidescan.Points.Count() > 0)
                maxRangeStbd = dxData.StarboardSidescan.Points.Select(point => point.Range).Max();
            float maxRange = Math.Max(maxRangePort, maxRangeStbd);

            // Both sides share one bin count. Port 800 and starboard 750 points give 800, and the
            // starboard line begins with 50 zeros.
            int numBins = Math.Max(dxData.PortSidescan.Points.Count(), dxData.StarboardSidescan.Points.Count());
            int iLinesPort = (dxData.PortSidescan.Points.Count() > 0) ? numBins : 0;
            int iLinesStbd = (dxData.StarboardSidescan.Points.Count() > 0) ? numBins : 0;

            // maxRange 75 m at 1500 m/s gives 75 / 750 = 0.1. With 800 bins, dRfac = 8000 bins per
            // second.
            double dReso = maxRange / (soundSpeed / 2.0); // meters/sec * 2 one-way trips = seconds per lines
            double dRfac = numBins / dReso;               // number of bins * rate of change = number of bins / second

            line = "RSS " + DEVICE_NUM.ToString() + " " + GetTimeOfDay(dxData.Timestamp).ToString() + " 0 "
                + iLinesPort.ToString() + " " + iLinesStbd.ToString() + " " + soundSpeed.ToString("#.00") + " "
                + pingNumber.ToString() + " " + strAlt + " " + dRfac.ToString("#.#") + " 0 4294967295 0 0"
                + Environment.NewLine;

            line.CopyTo(0, strbuf, strIndex, line.Length);
            strIndex += line.Length;
            line = "";

            // output the port side
            int diff = numBins - dxData.PortSidescan.Points.Count();
            // Padding zeros go before the real amplitudes, so the shorter side is filled at the
            // start of its line.
            if (iLinesPort > 0)
            {
                for (int i = 0; i < diff; i++)
                    line += ("0 ");
                foreach (var point in dxData.PortSidescan.Points)
                {
                    str = point.Amplitude.ToString("0");
                    line += str + " ";
                }
            }
            else
                line = "0";
            line += Environment.NewLine;
            line.CopyTo(0, strbuf, strIndex, line.Length);
            strIndex += line.Length;
            line = "";

            // output the starboard side
            if (iLinesStbd > 0)
            {
                diff = numBins - dxData.StarboardSidescan.Points.Count();
                for (int i = 0; i < diff; i++)
                    line += ("0 ");
                foreach (var point in dxData.StarboardSidescan.Points)
                {
                    str = point.Amplitude.ToString("0");
                    line += str + " ";
                }
            }
            else
                line = "0";
            line += Environment.NewLine;

            line.CopyTo(0, strbuf, strIndex, line.Length);
            strIndex += line.Length;
            line = "";

            return true;
        }

        /// <summary>
        /// Same RSS layout as ProcessSidescan2D, but built only from the tilt-filtered 3D points
        /// and with a time of three decimals. The altitude is the last value taken from OTPOS.
        /// </summary>
        private bool ProcessSidescan(Dx.ThreeDssDxData dxData, char[] strbuf, ref int strIndex, int pingNumber, double altitude,
            IEnumerable<Common.Sidescan3DPoint> goodValuesPort, IEnumerable<Common.Sidescan3DPoint> goodValuesStbd)
        {
            // We need to write out three parts:
            //   1) start of port and stbd waterfall string
            //   2) port waterfall string
            //   3) starboard waterfall string

            string line = "";
            string str;

            double soundSpeed = dxData.Parameters.SoundVelocity.Face;

            string strAlt = (altitude == 0) ? "0.0" : altitude.ToString("#.00");

            float maxRangePort = 0, maxRangeStbd = 0;
            if (goodValuesPort.Count() > 0)
                maxRangePort = goodValuesPort.Select(point => point.Range).Max();
            if (goodValuesStbd.Count() > 0)
                maxRangeStbd = goodValuesStbd.Select(point => point.Range).Max();
            float maxRange = Math.Max(maxRangePort, maxRangeStbd);

            // Each Count() on these deferred queries re-runs the tilt filter over the point list.
            int numBins = Math.Max(goodValuesStbd.Count(), goodValuesPort.Count());
            int iLinesPort = (goodValuesPort.Count() > 0) ? numBins : 0;
            int iLinesStbd = (goodValuesStbd.Count() > 0) ? numBins : 0;

            double dReso = maxRange / (soundSpeed / 2.0); // meters/sec * 2 one-way trips = seconds per lines
            double dRfac = numBins / dReso;               // number of bins * rate of change = number of bins / second

            line = "RSS " + DEVICE_NUM.ToString() + " " + GetTimeOfDay(dxData.Timestamp).ToString("#.000") + " 0 "
                + iLinesPort.ToString() + " " + iLinesStbd.ToString() + " " + soundSpeed.ToString("#.00") + " "
                + pingNumber.ToString() + " " + strAlt + " " + dRfac.ToString("#.#") + " 0 4294967295 0 0"
                + Environment.NewLine;

            line.CopyTo(0, strbuf, strIndex, line.Length);
            strIndex += line.Length;
            line = "";

            // output the port side
            int diff = numBins - goodValuesPort.Count();
            if (iLinesPort > 0)
            {
                for (int i = 0; i < diff; i++)
                    line += ("0 ");
                foreach (var point in goodValuesPort)
                {
                    str = point.Amplitude.ToString("0");
                    line += str + " ";
                }
            }
            else
                line = "0";
            line += Environment.NewLine;
            line.CopyTo(0, strbuf, strIndex, line.Length);
            strIndex += line.Length;
            line = "";

            // output the starboard side
            if (iLinesStbd > 0)
            {
                diff = numBins - goodValuesStbd.Count();
                for (int i = 0; i < diff; i++)
                    line += ("0 ");
                foreach (var point in goodValuesStbd)
                {
                    str = point.Amplitude.ToString("0");
                    line += str + " ";
                }
            }
            else
                line = "0";
            line += Environment.NewLine;

            line.CopyTo(0, strbuf, strIndex, line.Length);
            strIndex += line.Length;
            line = "";

            return true;
        }

        /// <summary>
        /// Writes one RMB record: a header line, then lines of slant ranges, beam angles and flags,
        /// one value per beam, port before starboard. The beam count in the header comes from
        /// m_iTotalBins, or from this ping's own count in the first two modes.
        /// </summary>
        private bool ProcessBathy(Dx.ThreeDssDxData dxData, char[] strbuf, ref int strIndex, int pingNumber,
            IEnumerable<Common.Sidescan3DPoint> goodValuesPort, IEnumerable<Common.Sidescan3DPoint> goodValuesStbd)
        {
            // change from DEGs to RADs
            double portTiltRads = dxData.System.PortTransducerAngle * Math.PI / 180.0;
            double stbdTiltRads = dxData.System.StarboardTransducerAngle * Math.PI / 180.0;

            double soundSpeed = dxData.Parameters.SoundVelocity.Face;

            string outputLine;
            int j;
            // Default beam count for the header. The raw and device-binning modes replace it with
            // the actual port plus starboard counts.
            int iTotalBins = m_iTotalBins;
            string line = "";
            string widthLineRangePart = "";
            string widthLineAnglePart = "";
            string typeLinePart = "";

            // NO BINNING
            if (m_bNoBinning != 0)
            {
                // Raw mode writes one beam per filtered point, port last-to-first and then
                // starboard in order. Example: angle 0.2 rad, tilt 0.5236 and range 20 give cross
                // 18.96 and down 6.36. That is atan(2.98) = 71.45° with slant 20 and flag 1.
                iTotalBins = goodValuesPort.Count() + goodValuesStbd.Count();
                for (j = goodValuesPort.Count() - 1; j > -1; j--)
                {
                    var point = goodValuesPort.ElementAt<Common.Sidescan3DPoint>(j);
                    double dAngle = point.Angle;
                    double dRange = point.Range;

                    dAngle -= portTiltRads; // tilt

                    // ALB
                    double cross = dRange * Math.Cos(dAngle);
                    double down = -dRange * Math.Sin(dAngle);
                    // A zero down component gives angle 0, which avoids dividing by zero.
                    double angle = (down != 0) ? Math.Atan(cross / down) : 0;
                    angle *= 180.0 / Math.PI;

                    // ExactSlant
                    double slant = Math.Sqrt(cross * cross + down * down);

                    outputLine = slant.ToString("##.##");
                    widthLineRangePart += outputLine + " ";
                    // Port angles are written positive and starboard angles negative. The flag is
                    // 1 only for angles strictly between 0 and 90.
                    outputLine = Math.Abs(angle).ToString("0.0#");
                    widthLineAnglePart += outputLine + " ";

                    if (angle < 90 && angle > 0)
                        typeLinePart += "1 ";
                    else
                        typeLinePart += "0 ";
                }

                foreach (var point in goodValuesStbd)
                {
                    double dAngle = point.Angle;
                    double dRange = point.Range;

                    dAngle -= stbdTiltRads; // tilt

                    // ALB
                    double cross = dRange * Math.Cos(dAngle);
                    double down = -dRange * Math.Sin(dAngle);
                    double angle = (down != 0) ? Math.Atan(cross / down) : 0;
                    angle *= 180.0 / Math.PI;

                    // ExactSlant
                    double slant = Math.Sqrt(cross * cross + down * down);

                    outputLine = slant.ToString("0.##");
                    widthLineRangePart += outputLine + " ";
                    outputLine = (-Math.Abs(angle)).ToString("0.0#");
                    widthLineAnglePart += outputLine + " ";

                    if (angle < 90 && angle > 0)
                        typeLinePart += "1 ";
                    else
                        typeLinePart += "0 ";
                }
            }

            // USE PINGDSPs BINNING
            else if (m_bPingDSPBinning != 0 && dxData.PortBathymetry != null && dxData.StarboardBathymetry != null && dxData.PortBathymetry.Points.Count() > 0 && dxData.StarboardBathymetry.Points.Count() > 0)
            {
                // Device binning uses the device's own bathymetry beams. Each angle is converted
                // to degrees after removing the tilt, then shifted by 90. A point at 0 rad with a
                // 30° tilt becomes 60 and gets flag 1.
                iTotalBins = dxData.PortBathymetry.Points.Count() + dxData.StarboardBathymetry.Points.Count();

                for (j = 0; j < dxData.PortBathymetry.Points.Count(); j++)
                {
                    var point = dxData.PortBathymetry.Points[j];
                    // range
                    double dRange = point.Range;
                    widthLineRangePart += dRange.ToString("##.##") + " ";

                    // beam angle
                    double angle = point.Angle;
                    angle -= portTiltRads;
                    angle *= 180.0 / Math.PI;

                    // This will make 180 = straight down, 0, = horizontal pointing port.
                    angle = 90 + angle;

                    widthLineAnglePart += Math.Abs(angle).ToString("0.0#") + " ";	// assumes that bathymetry comes in angle with mid point being zero or the transducer.
                    if (angle < 90 && angle > 0)
                        typeLinePart += "1 ";
                    else
                        typeLinePart += "0 ";
                }

                for (j = 0; j < dxData.StarboardBathymetry.Points.Count(); j++)
                {
                    var point = dxData.StarboardBathymetry.Points[j];

                    // range
                    double dRange = point.Range;
                    widthLineRangePart += dRange.ToString("##.##") + " ";

                    // beam angle
                    double angle = point.Angle;
                    angle -= stbdTiltRads;
                    angle *= 180.0 / Math.PI;

                    // This will make 180 = straight down, 0, = horizontal pointing starboard.
                    angle = 90 + angle;

                    widthLineAnglePart += (-Math.Abs(angle)).ToString("0.0#") + " ";   // assumes that bathymetry comes in angle with mid point being zero or the transducer.
                    if (angle < 90 && angle > 0)
                        typeLinePart += "1 ";
                    else
                        typeLinePart += "0 ";
                }
            }

            // Use our binning
            else
            {
                // Bin arrays have `m_iTotalBins` entries, with port bins first. Bins that receive
                // no point are written with range 0 and angle 0.
                ushort[] pathymetryCount = new ushort[m_iTotalBins]; // this includes uninitialized values
                double[] bathymetryAngle = new double[m_iTotalBins];
                double[] bathymetryDepth = new double[m_iTotalBins];
                int index;
                // Equi-angle bins are `m_dBeamAngleBinWidth` wide. Port bins count down from the
                // middle and starboard bins up. With width 0.5 and 120 per side, port 30.2° goes
                // to index 120 − 60 = 60 and starboard 30.2° to 180. Indexes outside the array are
                // dropped.
                if (m_bEquiAngle)
                {
                    List<IndexValues>[] list = new List<IndexValues>[m_iTotalBins];
                    double iBinSize = m_dBeamAngleBinWidth;
                    for (j = goodValuesPort.Count() - 1; j > -1; j--)
                    {
                        var point = goodValuesPort.ElementAt<Common.Sidescan3DPoint>(j);
                        double dAngle = point.Angle;
                        double dRange = point.Range;

                        dAngle -= portTiltRads; // tilt

                        // ALB
                        double cross = dRange * Math.Cos(dAngle);
                        double down = -dRange * Math.Sin(dAngle);
                        double angle = (down != 0) ? Math.Atan(cross / down) : 0;
                        angle *= 180.0 / Math.PI;

                        // ExactSlant
                        double slant = Math.Sqrt(cross * cross + down * down);

                        index = (int)(angle / iBinSize);
                        index = m_iNumBinsPerSide - index;

                        if (index < m_iTotalBins && index >= 0)
                        {
                            if (list[index] == null)
                                list[index] = new List<IndexValues>();
                            list[index].Add(new IndexValues(slant, angle, down));
                        }
                    }
                    for (j = 0; j < goodValuesStbd.Count(); j++)
                    {
                        var point = goodValuesStbd.ElementAt<Common.Sidescan3DPoint>(j);
                        double dAngle = point.Angle;
                        double dRange = point.Range;

                        dAngle -= stbdTiltRads; // tilt

                        // ALB
                        double cross = dRange * Math.Cos(dAngle);
                        double down = -dRange * Math.Sin(dAngle);
                        double angle = (down != 0) ? Math.Atan(cross / down) : 0;
                        angle *= 180.0 / Math.PI;

                        // ExactSlant
                        double slant = Math.Sqrt(cross * cross + down * down);

                        index = (int)(angle / iBinSize) + m_iNumBinsPerSide;
                        if (index < m_iTotalBins && index >= 0)
                        {
                            if (list[index] == null)
                                list[index] = new List<IndexValues>();
                            list[index].Add(new IndexValues(slant, angle, down));
                        }
                    }
                    // Each bin takes the median sample by depth. Four samples average the 2nd and
                    // 3rd, three use the 2nd, and one uses itself. The stored "depth" is that
                    // sample's slant range, not its down component.
                    for (j = 0; j < m_iTotalBins; j++)
                    {
                        if (list[j] != null)
                        {
                            int medSize = list[j].Count() / 2;
                            if (medSize > 0)
                            {
                                var orderedValues = list[j].OrderBy(a => a.depth);
                                if (list[j].Count() % 2 == 0)		// if there are an even number of points, then combine the two middle values
                                {
                                    bathymetryAngle[j] = (orderedValues.ElementAt(medSize).angle + orderedValues.ElementAt(medSize - 1).angle) / 2;
                                    bathymetryDepth[j] = (orderedValues.ElementAt(medSize).range + orderedValues.ElementAt(medSize - 1).range) / 2;
                                }
                                else								// if there are an odd number of values, then use the middle value to determine the angle and range
                                {
                                    bathymetryAngle[j] = orderedValues.ElementAt(medSize).angle;
                                    bathymetryDepth[j] = orderedValues.ElementAt(medSize).range;
                                }

                            }
                            else
                            {
                                bathymetryAngle[j] = list[j][0].angle;
                                bathymetryDepth[j] = list[j][0].range;
                            }
                            pathymetryCount[j] = 1;
                        }

                    }
                }


                else // Regular Downsampling at level X
                {
                    // Downsampling bins are equal slices of across-track distance. 25 / 100 gives
                    // 0.25 m. Port cross 18.96 goes to 100 − 75 = 25 and starboard to 175. Angles
                    // and slants are summed for each bin.
                    double iBinSize = m_MaxValuePerSide / m_iNumBinsPerSide;
                    for (j = goodValuesPort.Count() - 1; j > -1; j--)
                    {
                        var point = goodValuesPort.ElementAt<Common.Sidescan3DPoint>(j);
                        double dAngle = point.Angle;
                        double dRange = point.Range;

                        dAngle -= portTiltRads; // tilt

                        // ALB
                        double cross = dRange * Math.Cos(dAngle);
                        double down = -dRange * Math.Sin(dAngle);
                        double angle = (down != 0) ? Math.Atan(cross / down) : 0;
                        angle *= 180.0 / Math.PI;

                        // ExactSlant
                        double slant = Math.Sqrt(cross * cross + down * down);

                        index = (int)(cross / iBinSize);
                        index = m_iNumBinsPerSide - index;

                        if (index < m_iTotalBins && index >= 0)
                        {
                            pathymetryCount[index]++;
                            bathymetryAngle[index] += angle;
                            bathymetryDepth[index] += slant;
                        }
                    }
                    for (j = 0; j < goodValuesStbd.Count(); j++)
                    {
                        var point = goodValuesStbd.ElementAt<Common.Sidescan3DPoint>(j);
                        double dAngle = point.Angle;
                        double dRange = point.Range;

                        dAngle -= stbdTiltRads; // tilt

                        // ALB
                        double cross = dRange * Math.Cos(dAngle);
                        double down = -dRange * Math.Sin(dAngle);
                        double angle = (down != 0) ? Math.Atan(cross / down) : 0;
                        angle *= 180.0 / Math.PI;

                        // ExactSlant
                        double slant = Math.Sqrt(cross * cross + down * down);

                        index = (int)(cross / iBinSize) + m_iNumBinsPerSide;
                        if (index < m_iTotalBins && index >= 0)
                        {
                            pathymetryCount[index]++;
                            bathymetryAngle[index] += angle;
                            bathymetryDepth[index] += slant;
                        }
                    }
                    // Sums become means. Empty bins keep 0.
                    for (j = 0; j < m_iTotalBins; j++)
                    {
                        if (pathymetryCount[j] != 0)
                        {
                            bathymetryAngle[j] /= pathymetryCount[j];
                            bathymetryDepth[j] /= pathymetryCount[j];
                        }
                    }

                }
                // The first half is written as port with positive angles and the second half as
                // starboard with negative angles. The flag tests the signed mean angle.
                for (j = 0; j < m_iNumBinsPerSide; j++)
                {
                    outputLine = bathymetryDepth[j].ToString("0.##");
                    widthLineRangePart += outputLine + " ";
                    outputLine = Math.Abs(bathymetryAngle[j]).ToString("0.0#");
                    widthLineAnglePart += outputLine + " ";

                    if (bathymetryAngle[j] < 90 && bathymetryAngle[j] > 0)
                        typeLinePart += "1 ";
                    else
                        typeLinePart += "0 ";
                }
                for (; j < m_iTotalBins; j++)
                {
                    outputLine = bathymetryDepth[j].ToString("0.##");
                    widthLineRangePart += outputLine + " ";
                    outputLine = (-Math.Abs(bathymetryAngle[j])).ToString("0.0#");
                    widthLineAnglePart += outputLine + " ";

                    if (bathymetryAngle[j] < 90 && bathymetryAngle[j] > 0)
                        typeLinePart += "1 ";
                    else
                        typeLinePart += "0 ";
                }
            }

            // The RMB line carries the time, the beam count and the sound speed. The ranges,
            // angles and flags that follow each have exactly iTotalBins values, in that order.
            line = "RMB " + DEVICE_NUM.ToString() + " " + GetTimeOfDay(dxData.Timestamp).ToString("#.000") +
                " 2 204 1081 " +          // 2 means the two values written are MBI and MBA.  204, 1081 is the synchronization bit.
                iTotalBins.ToString() + " " + soundSpeed.ToString() + " " + pingNumber.ToString() + Environment.NewLine;
            {
                line.CopyTo(0, strbuf, strIndex, line.Length);
                strIndex += line.Length;


                widthLineRangePart += Environment.NewLine;
                typeLinePart += Environment.NewLine;
                widthLineAnglePart += Environment.NewLine;

                widthLineRangePart.CopyTo(0, strbuf, strIndex, widthLineRangePart.Length);
                strIndex += widthLineRangePart.Length;

                widthLineAnglePart.CopyTo(0, strbuf, strIndex, widthLineAnglePart.Length);
                strIndex += widthLineAnglePart.Length;

                typeLinePart.CopyTo(0, strbuf, strIndex, typeLinePart.Length);
                strIndex += typeLinePart.Length;
                return true;
            }

        }

        /// <summary>
        /// Fixed-column motion sentence. After 8 leading characters, heave takes 5, a separator is
        /// skipped, roll takes 5, another separator is skipped, and the rest is pitch. Parse errors
        /// throw and fail the file's conversion.
        /// </summary>
        bool ParseTSS(string tss, ref double heave, ref double pitch, ref double roll)
        {
            tss = tss.Substring(8);
            string value = tss.Substring(0, 5);
            heave = Double.Parse(value);
            tss = tss.Substring(6);
            value = tss.Substring(0, 5);
            roll = Double.Parse(value);
            tss = tss.Substring(6);
            pitch = Double.Parse(tss);

            return true;
        }


        // returns -1 if not a supported sentence - returns 4 if there is speed and heading information
        private int ParseNMEAString(string csNmea, ref double X, ref double Y, ref double speed, ref double heading)
        {
            // The first five characters match IDs written without '$', such as INGGA. The
            // six-character check covers the $-prefixed IDs.
            string csID = csNmea.Substring(0, 5).ToUpper();
            bool bGGA = (csID.CompareTo("INGGA") == 0 || csID.CompareTo("PHGGA") == 0 || csID.CompareTo("PHGGA") == 0);
            csID = csNmea.Substring(0, 6).ToUpper();
            if (!bGGA)
                bGGA = (csID.CompareTo("$GPGGA") == 0);
            bool bGLL = (csID.CompareTo("$GPGLL") == 0);
            bool bRMC = (csID.CompareTo("$GPRMC") == 0);
            bool fGood = false;

            if (bGGA)
                fGood = true;
            else if (bGLL)
                fGood = true;
            else if (bRMC)
                fGood = true;
            if (!fGood)
                return -1;

            int index = csNmea.IndexOf(',');							//find first comma
            csNmea = csNmea.Substring(index + 1);						//delete first comma

            // GGA and RMC have a time field before the latitude, and RMC also has a status field,
            // so these are skipped. GLL starts directly with the latitude.
            if (bGGA || bRMC)																//skip the UTC time
            {
                index = csNmea.IndexOf(',');							//find first comma
                csNmea = csNmea.Substring(index + 1);					//delete first comma
                if (bRMC)	//skip the status
                {
                    index = csNmea.IndexOf(',');							//find first comma
                    csNmea = csNmea.Substring(index + 1);					//delete first comma
                }
            }

            int tempIndex = csNmea.IndexOf(',');						//find next comma
            string temp = csNmea.Substring(0, tempIndex);				//get string up to the comma

            Y = Double.Parse(temp);											//Latitude
            Y = Y / 100;											//convert DDMM.mmm to DD.ddd format
            int intValue = (int)Y;											//remove the integer bit
            Y = Y - intValue;										//remove the integer bits
            Y = Y * 100;											//convert MM.mm to .mmmm
            Y = Y / 60;												//convert .mmmm to .dddd
            Y = Y + intValue;										//pad with degrees bits
            csNmea = csNmea.Substring(tempIndex + 1);					//cut string after first comma
            tempIndex = csNmea.IndexOf(',');							//find next comma
            temp = csNmea.Substring(0, tempIndex);						//string up to the comma - should be N or S

            if (temp.IndexOf('N') < 0)											//if it's a southern latitude
                Y = -Y;												//latitude is less than zero
            csNmea = csNmea.Substring(tempIndex + 1);					//cut string after the second comma
            tempIndex = csNmea.IndexOf(',');							//find next comma
            temp = csNmea.Substring(0, tempIndex);						//string up to the comma - the longitude

            X = Double.Parse(temp);											//longitude
            X = X / 100;											//convert DDMM.mmm to DD.ddd format
            intValue = (int)X;												//remove the integer bit
            X = X - intValue;										//remove the integer bits
            X = X * 100;											//convert MM.mm to .mmmm
            X = X / 60;												//convert .mmmm to .dddd
            X = X + intValue;										//pad with degrees bits
            // This skips the longitude so that temp becomes the E/W field.
            tempIndex = csNmea.IndexOf(',');							//find next comma
            csNmea = csNmea.Substring(tempIndex + 1);					//cut text out
            tempIndex = csNmea.IndexOf(',');							//find next comma
            temp = csNmea.Substring(0, tempIndex);						//cut string up to next comma

            if (temp.IndexOf('E') < 0)											//if W, longitude is negative
                X = -X;

            // For RMC the two fields after E/W are read in order as speed in knots and then
            // course. Both are parsed, so empty fields throw.
            if (bRMC)
            {
                index = csNmea.IndexOf(',');							//find first comma
                csNmea = csNmea.Substring(index + 1);                   //advance text past comma
                index = csNmea.IndexOf(',');                            //find first comma
                temp = csNmea.Substring(0, index);                      //cut string up to first comma

                speed = Double.Parse(temp);                                 //speed in knots

                index = csNmea.IndexOf(',');                            //find first comma
                csNmea = csNmea.Substring(index + 1);                   //advance text past comma
                index = csNmea.IndexOf(',');                            //find first comma
                temp = csNmea.Substring(0, index);                      //cut string up to first comma

                heading = Double.Parse(temp);                               //heading value

                return 4;												//return value 4 if it includes speed and heading
            }

            return 2;													//return value 2 if it only has latitude and longitude
        }

        private void buttonFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.DefaultExt = ".3dss-dx";
            ofd.Filter = "PingDSP Files (*.3dss-dx)|*.3dss-dx";
            ofd.Title = "Open PingDSP File";
            // Several files can be selected, and each becomes one conversion job.
            ofd.Multiselect = true;
            DialogResult res = ofd.ShowDialog();
            if (res.Equals(DialogResult.OK))
            {
                // A new pick replaces the whole file list from any earlier pick.
                _fileArray = new List<FileInfo>();
                textBoxFile.Text = ofd.FileName;
                if (ofd.FileName.Count() > 1)
                {
                    for (int i = 0; i < ofd.FileNames.Count(); i++)
                        _fileArray.Add(new FileInfo(ofd.FileNames[i]));
                }

                else
                    _fileArray.Add(new FileInfo(ofd.FileName));

                if (!_bRemote)
                    buttonConvert.Enabled = (textBoxIniFile.Text.Length > 0);
                buttonConvert.Enabled = true;
            }

        }

        /// <summary>
        /// The chosen path is used by every later conversion. A non-empty path makes ConvertPingDsp
        /// require Geodesy to load and makes CreatePOSString project through that object.
        /// </summary>
        private void buttonIniFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.DefaultExt = ".ini";
            ofd.Filter = "Privotix Ini File (*.ini)|*.ini";
            ofd.Title = "Open Privotix Ini File for Geodesy";
            DialogResult res = ofd.ShowDialog();
            if (res.Equals(DialogResult.OK))
            {
                textBoxIniFile.Text = _privotixIniFile = ofd.FileName;
                buttonConvert.Enabled = true;
            }
        }
    }
}
