/*
 * Edits the real-time system's output format as text and programs the system with it. The
 * RealtimeSession property must be set before the form loads, because the setter passes its data
 * session to the editor and every handler uses it. On load, the current format is read from the
 * system into the editor. The test button programs the editor text and, unless DisableTest is set,
 * starts sampling; on success it can close the form with OK. The open and save buttons only pick a
 * path and remember it in the session settings under "LastOpenFile".
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;

using Components3;
using Taltevan.C3.ToolsControls;

namespace Taltevan.C3
{
	public partial class CustomOutputForm : Form
	{
		/// <summary>
		/// If true, the control will try to close itself after programming
		/// the system.
		/// </summary>
		public bool CloseOnProgram { get { return closeOnProgram; } set { closeOnProgram = value; } }
		bool disableTest;

		/// <summary>
		/// If the value is true, the real-time system will not be started after 
		/// programming. The test button will read "Program".
		/// </summary>
		public bool DisableTest { get { return disableTest; } set {
			disableTest = value;
			// In a ToolStrip label, "&&" shows as one ampersand rather than marking a mnemonic
			// key.
			buttonTest.Text = disableTest ? "Program" : "Program && Test";
		} }

		/// <summary>
		/// The realtime session object to use.
		/// </summary>
		public RealtimeSession RealtimeSession {
			get {
				return realtimeSession;
			}
			set {
				realtimeSession = value;
				// Setting this to null throws here, since DataSession is read straight away.
				customOutputEditor.DataSession = realtimeSession.DataSession;
			}
		}
		string filePath = "";
		bool closeOnProgram;
		RealtimeSession realtimeSession;

		/// <summary>
		/// Constructor
		/// </summary>
		public CustomOutputForm()
		{
			InitializeComponent();
		}

		private bool ProgramSystem(StatusDialog statusDialog) {
			return realtimeSession.ProgramOutputFormat(customOutputEditor.Text);
		}

		private bool StartSystem(StatusDialog statusDialog) {
			YssMaster yss = realtimeSession.yss;
			// If either start step fails, false is returned at once and the later step is skipped.
			if (!yss.PreStartSampling(statusDialog.ErrorList))
				return false;
			if (!yss.StartSampleEx(0, 5, realtimeSession.sensorInfo.MasterTimings, false)) {
				return false;
			}
			return true;
		}

		private void buttonTest_Click(object sender, EventArgs e)
		{
			StatusDialog statusDialog = realtimeSession.StatusDialog;
			statusDialog.ShowEx((uint)(int)this.Handle, "Programming...", true, true, true);
			statusDialog.StartOperation("Programming system...");

			bool ret = ProgramSystem(statusDialog);
			statusDialog.Done(ret);

			// Sampling starts only after programming succeeds, so ret then holds the start result.
			if (ret && !disableTest) {
				statusDialog.StartOperation("Starting data acquisition...");
				ret = StartSystem(statusDialog);
				statusDialog.Done(ret);
			}

			// On failure the status dialog stays open with a message and the form stays open too.
			if (!ret) {
				statusDialog.WaitForClose("Failed.");
				return;
			}
			statusDialog.Hide();

			if (closeOnProgram) {
				DialogResult = DialogResult.OK;
				Close();
			}
		}

		private void buttonOpen_Click(object sender, EventArgs e)
		{
			// Select open path
			OpenFileDialog od = new OpenFileDialog();
			od.DefaultExt = "txt";
			od.Filter = "Output template files (*.txt)|*.txt";
			od.InitialDirectory = Components3.Directory.DataDirectory;

			Collection coll = realtimeSession.Settings["CustomOutputForm"];
			// If the stored path is missing or the file is gone, the dialog keeps the data
			// directory.
			string path = (string)coll.GetItemValue("LastOpenFile", "");
			if (File.Exists(path)) {
				od.FileName = Path.GetFileName(path);
				od.InitialDirectory = Path.GetDirectoryName(path);
			}

			if (DialogResult.OK != od.ShowDialog(this))
				return;

			string newPath = od.FileName;
			coll["LastOpenFile"] = newPath;
			this.filePath = newPath;
		}

		private void buttonSave_Click(object sender, EventArgs e)
		{
			// Select save path
			SaveFileDialog sd = new SaveFileDialog();
			sd.DefaultExt = "txt";
			sd.Filter = "Output template files (*.txt)|*.txt";
			sd.InitialDirectory = Components3.Directory.DataDirectory;

			Collection coll = realtimeSession.Settings["CustomOutputForm"];
			string path = this.filePath;
			// filePath starts empty, so the first save opens in the data directory.
			if (path.Length > 0) {
				sd.FileName = Path.GetFileName(path);
				sd.InitialDirectory = Path.GetDirectoryName(path);
			}

			if (DialogResult.OK != sd.ShowDialog(this))
				return;

			string newPath = sd.FileName;
			// Saving writes the same key as opening, so the next open starts at the saved file.
			coll["LastOpenFile"] = newPath;
			this.filePath = newPath;
		}

		private void CustomOutputForm_Load(object sender, EventArgs e)
		{
			StatusDialog sd = realtimeSession.StatusDialog;
			sd.ShowEx((uint)(int)Handle, "Reading...", true, true, true);
			sd.StartOperation("Reading from the system...");
			string text;
			bool isDefaultFormat;
			bool ret = realtimeSession.ReadOutputFormat(out text, out isDefaultFormat);

			// The reported result is true only when the read worked and the format is the default
			// one.
			sd.Done(ret && isDefaultFormat);
			if (!ret) {
				sd.WaitForClose("Failed to start.");
				return;
			}
			// A lone "\r" becomes "\n", and a "\r\n" pair becomes "\n\n".
			text = text.Replace("\r", "\n");
			customOutputEditor.Text = text;
			sd.Hide();
		}
	}
}
