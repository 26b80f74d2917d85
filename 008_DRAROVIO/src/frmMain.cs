/*
 * Sets up the program's main form, which works with a seabed and up to 20 reflector slots. The
 * constructor prepares the reflector array, the drag states, the cursors, the pick histories and
 * the helper objects, and builds the designer controls last. frmMain_Load runs start-up library
 * checks. Any failed check shows an error and closes the form at once, so none of the later set-up
 * happens. When the checks pass, it creates the companion windows, fills the info grid, and builds
 * the reflector combo, the export menus, five background workers and the tile-window menu. Native
 * setup through coRTL.dll starts in the constructor and ends in frmMain_FormClosing.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Linq;


namespace DRAROVIO
{
    partial class frmMain : Form
    {
        /// <summary>
        /// Five workers move long jobs off the UI thread. The read, image and FFT workers report
        /// progress through the shared worker_ProgressChanged handler, while the tracks and write
        /// workers support cancellation and report no progress.
        /// </summary>
        private BackgroundWorker bgworker_readfile;
        private BackgroundWorker bgworker_genimage;
        private BackgroundWorker bgworker_fft;
        private BackgroundWorker bgworker_viewtracks;
        private BackgroundWorker bgworker_write2file;
        /// <summary>
        /// Fixes the number of reflector slots. It sizes the line array and DrawReflector, and it
        /// sets how many labels cmbReflector and the isopach combos get. The export menus hold one
        /// more entry than this, with the seabed at index 0.
        /// </summary>
        public readonly int NREFLECTORS = 20;

        /// <summary>
        /// Both zoom factors start at 1, which is no scaling.
        /// </summary>
        public double zoomX = 1, zoomY = 1;
        /// <summary>
        /// Fixed drawing colours, one for each kind of overlay. Of these, only NodeColour is
        /// public.
        /// </summary>
        readonly Color SeabedColour = Color.Blue;
        readonly Color SeabedOldColour = Color.Gray;
        readonly Color RangeMarkersColour = Color.CornflowerBlue;
        readonly Color TargetsColour = Color.CornflowerBlue;
        readonly Color SwellCorrectColour = Color.DarkCyan;
        readonly Color FFTColour = Color.SkyBlue;
        readonly Color FFTFilterColour = Color.OrangeRed;
        public readonly Color NodeColour = Color.Black;
        readonly Color SnapNodeColour = Color.White;
        readonly Color TraceColour = Color.Lime;
        /// <summary>
        /// Dark green given as RGB (0, 100, 0), since 0x64 is 100.
        /// </summary>
        readonly Color TVGTraceColour = Color.FromArgb(0, 0x64, 0);
        readonly Color TracePosColour = Color.White;
        readonly Color TVGCurveColour = Color.LightGray;
        readonly Color TVGCurveNodeColour = Color.Red;
        readonly Color AnnotationColour = Color.Crimson;

        bool insertMode = true;
        public frmTracks vt;
        public frmSettings frmSet;
        frmFence frmfence;
        public SEGY segy;
        /// <summary>
        /// Holds one slot per reflector, indexed 0 to NREFLECTORS - 1. The constructor leaves every
        /// slot null.
        /// </summary>
        public Line[] line;
        /// <summary>
        /// Starts at 0, the first reflector slot. This matches cmbReflector.SelectedIndex = 0 in
        /// the load handler, which shows the label for reflector 1.
        /// </summary>
        int curr_line;
        public int offsetX, offsetY;
        Double offsetXdelta, offsetYdelta;
        Point dragging;
        Line manualSeaBed;
        /// <summary>
        /// The constructor resets both states with point -1 and isNew false. Because their members
        /// are assigned directly on an uninitialised field, Moving must be a value type.
        /// </summary>
        Moving moving, TVGmoving;
        public Layback layback;
        /// <summary>
        /// Ends false once frmMain_Load gets past loadConfiguration, because the success flag
        /// tested there is set to 1 just before the test.
        /// </summary>
        public bool startupConfig = true;
        private Configuration config;
        /// <summary>
        /// The constructor builds these from icon handles of embedded bitmaps, and Dispose releases
        /// them.
        /// </summary>
        Cursor delPointCursor, addPointCursor, normalCursor;
        public bool genImage = true;
        public Settings settings;
        public SVP svp;
        public Tide tide;
        public Seabed seabed;
        Point RightClickPos;
        Target target;
        List<targetsCurrentSEGY> targetpos;
        Bitmap bmpButton;
        public Geodesy geo;
        int currentTrace, currentYpos;
        /// <summary>
        /// Two separate pick histories, one general and one for the seabed. The constructor creates
        /// both empty.
        /// </summary>
        List<pickHistory> history, seabed_history;
        bool vtRedrawRequired;
        int line2write;
        bool writeRequired;
        bool zoomingToFit, mouseOnPic;
        bool exportAllXYZ = false, exportAllEDT = false;
        int exportAlli = 0, exportAllstart = 0, exportAllstop = 0, exportAlltype = 1;
        /// <summary>
        /// Each array holds NREFLECTORS + 1 items. Index 0 is the seabed entry and 1 to 20 are
        /// per-reflector submenus. Two arrays are needed because a WinForms menu item can belong to
        /// only one drop-down at a time.
        /// </summary>
        ToolStripMenuItem[] exportMenuItems, exportAllMenuItems;
        string exportAllFile = "";
        bool exportAllFence = false;
        bool manualSeabedIgnore;
        bool flagIgnoreEvents = false;
        bool cmbSEGYFilecanTrigger = false;
        DrawReflector drawReflector;
        /// <summary>
        /// frmMain_Load allocates three list slots here, but each slot is still null afterwards.
        /// </summary>
        List<Point>[] drawSeabed;
        draggingParameters imageDragPos;
        /// <summary>
        /// Two-element arrays. The constructor sets both slots to -1, which is outside every valid
        /// array index.
        /// </summary>
        public int[] snapNode;
        int[] RightClickNode;
        /// <summary>
        /// Both start as null in frmMain_Load.
        /// </summary>
        Point[] currentFFTFilter, currentFFTData;
        Hardlock hardlock;
        /// <summary>
        /// Becomes true only after the nps library file is found and hardlock.Check() succeeds.
        /// </summary>
        bool hardlockPass = false;
        public bool annotate_mode = false;
        public Annotation annotation;
        public List<IsopachPolygon> isopach_polygons;
        public Border border;
        TVG tvg;
        FormWindowState lastWindowState;
        bool bestFitAll = false;

        /// <summary>
        /// InitializeComponent creates the controls below. The constructor calls it last.
        /// </summary>
        private IContainer components;
        private StatusStrip statusMain;
        private MenuStrip menuStrip;
        private TableLayoutPanel tableLayoutPanel1;
        private ToolStripMenuItem calculateToolStripMenuItem;
        private TableLayoutPanel tableLayoutPanel2;
        private PictureBox picTrace;
        private DataGridView grdInfo;
        private DataGridViewTextBoxColumn Column1;
        private DataGridViewTextBoxColumn Column2;
        private Timer timer1;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripStatusLabel staLabel1;
        private Timer timer2;
        private ToolStripMenuItem exportxyzToolStripMenuItem;
        private ToolStripProgressBar staProgressBar;
        private Button btnShiftRight;
        private Button btnShiftLeft;
        private ContextMenuStrip cxtMainImage;
        private ToolStripMenuItem mnuAddTarget;
        private ToolStripMenuItem newProjectToolStripMenuItem;
        private ToolTip toolTip1;
        private ToolStripMenuItem addSEGYFileToProjectToolStripMenuItem;
        private ToolStripMenuItem exportEDTToolStripMenuItem;
        private ToolStripMenuItem removeSEGYFileFromProjectToolStripMenuItem;
        private Label lblUnits;
        private TableLayoutPanel tableLayoutPanel4;
        private Panel panel3;
        private ContextMenuStrip cxtReflectorButtons;
        private ToolStripMenuItem clearReflectorToolStripMenuItem;
        private ToolStripMenuItem clearAllReflectorsToolStripMenuItem;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem refreshToolStripMenuItem;
        private ToolStripMenuItem saveScreenshotToolStripMenuItem;
        private Label lblMode;
        private ToolStripStatusLabel stalblInsert;
        private ToolStripStatusLabel stalblSEGYfilename;
        private ToolStripMenuItem mnuEndNode;
        private ToolStripMenuItem reflectorsAndTargetsToolStripMenuItem;
        private ToolStripMenuItem deleteAllReflectorsToolStripMenuItem;
        private ToolStripMenuItem forThisSEGYFileToolStripMenuItem;
        private ToolStripMenuItem forAllSEGYFilesInThisProjectToolStripMenuItem;
        private ToolStripMenuItem deleteAllTargetsToolStripMenuItem;
        private ToolStripMenuItem forThisSEGYFileToolStripMenuItem1;
        private ToolStripMenuItem forAllSEGYFilesInThisProjectToolStripMenuItem1;
        private ToolStripMenuItem targetVisibilityToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem saveConfigurationToolStripMenuItem;
        private ToolStripMenuItem loadConfigurationToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private Timer tmrSaveConfig;
        private RadioButton rdoAdvance100;
        private RadioButton rdoAdvance80;
        private ToolStripMenuItem exportAllReflectorsxyzToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem allReflectorsToolStripMenuItem;
        private ToolStripMenuItem reflectorAllDepth;
        private ToolStripMenuItem reflectorAllIsopach;
        private ToolStripMenuItem reflectorAllBoth;
        private ToolStripMenuItem allReflectorsToolStripMenuItem1;
        private ToolStripMenuItem reflectorAllDepthAll;
        private ToolStripMenuItem reflectorAllIsopachAll;
        private ToolStripMenuItem reflectorAllBothAll;
        private ToolStripMenuItem clearAllProjectFilesToolStripMenuItem;
        private ToolStripMenuItem fullLineScreenshotToolStripMenuItem;
        private ToolStripMenuItem saveScreenshotnoInterpretationToolStripMenuItem;
        private ToolStripMenuItem fullLineScreenshotnoInterpretationToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem;
        private ToolStripMenuItem helpToolStripMenuItem1;
        private Label lblReflector;
        public PictureBox picMain;
        private ToolStripMenuItem settingsToolStripMenuItem;
        private ComboBox cmbSEGYFile;
        private Button btnSEGYPrev;
        private Button btnSEGYNext;
        private ToolStripMenuItem exportFence;
        private ToolStripMenuItem currentLineToolStripMenuItem;
        private ToolStripMenuItem allLinesToolStripMenuItem;
        private ToolStripMenuItem aboutToolStripMenuItem;
        private ToolStripMenuItem trackLinesToolStripMenuItem;
        private ToolStripMenuItem seabedToolStripMenuItem;
        private ToolStripMenuItem reflectorsToolStripMenuItem;
        private ToolStripMenuItem sEGYNavigationToolStripMenuItem;
        private ToolStripMenuItem changeReflectorColourToolStripMenuItem;
        public ComboBox cmbReflector;
        private ToolStripMenuItem exportEDTForAlLinesToolStripMenuItem;
        private ToolStripMenuItem seabedToolStripMenuItem1;
        private ToolStripMenuItem reflectorsToolStripMenuItem1;
        private Button btnRemoveFile;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem tileWindowsToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;

        /// <summary>
        /// Native setup and the en-US message dictionary load come first. InitializeComponent runs
        /// only after all non-designer state is in place.
        /// </summary>
        public frmMain()
        {
            // Paired with intfDefs_Dnit in frmMain_FormClosing.
            coRTL.dll.intfDefs_Init();
            LoadMessages.loadDictionary("en-US");
            line = new Line[NREFLECTORS];
            // Sets each slot to null explicitly, so no reflector has a Line at start.
            for (int i = 0; i < NREFLECTORS; i++)
                line[i] = null;
            curr_line = 0;
            // Both drag states start with point -1 and isNew false.
            moving.point = -1;
            TVGmoving.point = -1;
            moving.isNew = TVGmoving.isNew = false;
            // Two-element node arrays, with both slots -1 at start.
            snapNode = new int[] { -1, -1 };
            RightClickNode = new int[] { -1, -1 };
            svp = new SVP();
            tide = new Tide();

            // Each cursor wraps an icon handle made from an embedded bitmap. All three are
            // disposed in Dispose.
            IntPtr handle = Resource1.cross_minus.GetHicon();
            delPointCursor = new Cursor(handle);
            handle = Resource1.cross_plus.GetHicon();
            addPointCursor = new Cursor(handle);
            handle = Resource1.cross.GetHicon();
            normalCursor = new Cursor(handle);

            bmpButton = Resource1.button;

            // No Geodesy object exists at start, so geo stays null until something assigns it.
            geo = null;

            history = new List<pickHistory>();
            seabed_history = new List<pickHistory>();

            annotation = new Annotation();
            tvg = new TVG();

            isopach_polygons = new List<IsopachPolygon>();
            // DrawReflector is sized to the same NREFLECTORS count as the line array.
            drawReflector = new DrawReflector(NREFLECTORS);

            lastWindowState = this.WindowState;
            this.InitializeComponent();
        }

        void frmMain_Load(object sender, EventArgs e)
        {
            // The start-up checks run in a fixed order: the nps library that matches the process
            // bitness, then the hardlock, then the maths library. Each failure shows an error,
            // closes the form and returns, before any companion window, menu or worker is created.
            TestDLL td = new TestDLL();
            bool result;
            if (Environment.Is64BitProcess)
                result = td.CheckDLLExists("nps64.dll");
            else
                result = td.CheckDLLExists("nps.dll");
            if (!result)
            {
                // The same localized string is passed as both message arguments.
                Defines.MessageBox_Top(Defines.msg["IDS_NOHARDLOCK"],
                    Defines.msg["IDS_NOHARDLOCK"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }
            hardlock = new Hardlock();
            if (!hardlock.Check())
            {
                Defines.MessageBox_Top(Defines.msg["IDS_NOHARDLOCK"],
                    Defines.msg["IDS_NOHARDLOCK"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }
            // Reached only when the library file exists and the hardlock check passes.
            hardlockPass = true;

            String dllname;
            // The maths library also follows the process bitness: DRAROVIO_Math64.dll or
            // DRAROVIO_Math32.dll.
            if (Environment.Is64BitProcess)
                dllname = "DRAROVIO_Math64.dll";
            else
                dllname = "DRAROVIO_Math32.dll";
            result = td.CheckDLLExists(dllname);
            if (!result)
            {
                // The missing library name is inserted into the message. For example, a 64-bit
                // process reports DRAROVIO_Math64.dll.
                Defines.MessageBox_Top(string.Format(Defines.msg["IDS_NOSBPMATH"], dllname),
                    string.Format(Defines.msg["IDS_NOSBPMATH"], dllname),
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
                return;
            }

            // The companion windows are owned by this form and kept off the taskbar. The tracks
            // window is shown at once.
            vt = new frmTracks(this, NREFLECTORS);
            vt.Owner = this;
            vt.ShowInTaskbar = false;
            vt.Show();

            frmSet = new frmSettings(this);
            frmSet.Owner = this;
            frmSet.ShowInTaskbar = false;
            // The settings window is shown, but its panel stays disabled.
            frmSet.Show();
            frmSet.pnlSettings.Enabled = false;

            Screen.GetWorkingArea(this);

            // The fence window is created here but not shown.
            frmfence = new frmFence(this);
            frmfence.Owner = this;
            frmfence.ShowInTaskbar = false;
            updateFormText();
            // Adds 19 rows. Rows 0 to 10 get header and label text for time, position, shot,
            // trace, frequency, samples, range, data type and latitude/longitude. Rows 11 and 16
            // are styled as bold separators on the grid colour. Rows 12 to 15 and 17 to 18 carry
            // further labels.
            grdInfo.Rows.Add(19);
            grdInfo.Rows[0].HeaderCell.Value = Defines.msg["IDS_TIME"];
            grdInfo.Rows[1].HeaderCell.Value = Defines.msg["IDS_EASTING"];
            grdInfo.Rows[2].HeaderCell.Value = Defines.msg["IDS_NORTHING"];
            grdInfo.Rows[3].HeaderCell.Value = Defines.msg["IDS_SHOTNUM"];
            grdInfo.Rows[4].HeaderCell.Value = Defines.msg["IDS_TRACENUM"];
            grdInfo.Rows[5].HeaderCell.Value = Defines.msg["IDS_FREQ"];
            grdInfo.Rows[6].HeaderCell.Value = Defines.msg["IDS_NUMSAMPS"];
            grdInfo.Rows[7].HeaderCell.Value = Defines.msg["IDS_FULLRANGE"];
            grdInfo.Rows[8].HeaderCell.Value = Defines.msg["IDS_DATATYPE"];
            grdInfo.Rows[9].HeaderCell.Value = Defines.msg["IDS_LAT"];
            grdInfo.Rows[10].HeaderCell.Value = Defines.msg["IDS_LON"];
            grdInfo.Rows[11].HeaderCell.Value = "";
            grdInfo.Rows[12].HeaderCell.Value = Defines.msg["IDS_EASTING"];
            grdInfo.Rows[13].HeaderCell.Value = Defines.msg["IDS_NORTHING"];
            grdInfo.Rows[14].HeaderCell.Value = Defines.msg["IDS_DEPTH"];
            grdInfo.Rows[15].HeaderCell.Value = Defines.msg["IDS_THICKNESS"];
            grdInfo.Rows[0].Cells[0].Value = Defines.msg["IDS_TIME"];
            grdInfo.Rows[1].Cells[0].Value = Defines.msg["IDS_EASTING"];
            grdInfo.Rows[2].Cells[0].Value = Defines.msg["IDS_NORTHING"];
            grdInfo.Rows[3].Cells[0].Value = Defines.msg["IDS_SHOTNUM"];
            grdInfo.Rows[4].Cells[0].Value = Defines.msg["IDS_TRACENUM"];
            grdInfo.Rows[5].Cells[0].Value = Defines.msg["IDS_FREQ"];
            grdInfo.Rows[6].Cells[0].Value = Defines.msg["IDS_NUMSAMPS"];
            grdInfo.Rows[7].Cells[0].Value = Defines.msg["IDS_FULLRANGE"];
            grdInfo.Rows[8].Cells[0].Value = Defines.msg["IDS_DATATYPE"];
            grdInfo.Rows[9].Cells[0].Value = Defines.msg["IDS_LAT"];
            grdInfo.Rows[10].Cells[0].Value = Defines.msg["IDS_LON"];
            // Row 11 has an empty header and no label; only its styling marks it out.
            grdInfo.Rows[11].Cells[0].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            grdInfo.Rows[11].Cells[0].Style.Font = new System.Drawing.Font(grdInfo.Font, FontStyle.Bold);
            grdInfo.Rows[11].Cells[1].Style.Font = new System.Drawing.Font(grdInfo.Font, FontStyle.Bold);
            grdInfo.Rows[11].Cells[0].Style.BackColor = grdInfo.GridColor;
            grdInfo.Rows[11].Cells[1].Style.BackColor = grdInfo.GridColor;
            grdInfo.Rows[12].Cells[0].Value = Defines.msg["IDS_EASTING"];
            grdInfo.Rows[13].Cells[0].Value = Defines.msg["IDS_NORTHING"];
            grdInfo.Rows[14].Cells[0].Value = Defines.msg["IDS_DEPTH"];
            grdInfo.Rows[15].Cells[0].Value = Defines.msg["IDS_THICKNESS"];
            grdInfo.Rows[16].Cells[0].Style.Alignment = DataGridViewContentAlignment.MiddleRight;
            grdInfo.Rows[16].Cells[0].Style.Font = new System.Drawing.Font(grdInfo.Font, FontStyle.Bold);
            grdInfo.Rows[16].Cells[1].Style.Font = new System.Drawing.Font(grdInfo.Font, FontStyle.Bold);
            grdInfo.Rows[16].Cells[0].Style.BackColor = grdInfo.GridColor;
            grdInfo.Rows[16].Cells[1].Style.BackColor = grdInfo.GridColor;
            grdInfo.Rows[17].Cells[0].Value = Defines.msg["IDS_EASTING"];
            grdInfo.Rows[18].Cells[0].Value = Defines.msg["IDS_NORTHING"];

            // The label column sizes itself to its content and stays frozen when the grid scrolls
            // sideways.
            grdInfo.Columns[0].AutoSizeMode = DataGridViewAutoSizeColumnMode.AllCells;
            grdInfo.Columns[0].Frozen = true;

            picMain.Cursor = addPointCursor;
            lblMode.BackColor = menuStrip.BackColor;
            lblMode.Left = lblReflector.Left;
            cmbReflector.Top = menuStrip.Top+1;
            lblReflector.Top = cmbReflector.Top;
            // Items show 1-based labels, so index 0 is labelled reflector 1.
            for (int i = 0; i < NREFLECTORS; i++)
                cmbReflector.Items.Add(string.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1));
            cmbReflector.SelectedIndex = 0;
            cmbReflector.Left = lblReflector.Right + 5;
            // Owner draw hands item painting to cmbReflector_DrawItem.
            cmbReflector.DrawMode = DrawMode.OwnerDrawFixed;
            cmbReflector.DrawItem += new DrawItemEventHandler(cmbReflector_DrawItem);
            // lblMode spans from the reflector label to the right edge of the combo.
            lblMode.Width = cmbReflector.Right - lblReflector.Left;

            // The toolbar controls are chained left to right with 5-pixel gaps, 15 before the
            // remove button. Their heights are matched to the file combo.
            cmbSEGYFile.Top = menuStrip.Top + 1;
            btnSEGYPrev.Left = cmbReflector.Right + 5;
            cmbSEGYFile.Left = btnSEGYPrev.Right + 5;
            btnSEGYNext.Left = cmbSEGYFile.Right + 5;
            btnRemoveFile.Left = btnSEGYNext.Right + 15;
            btnRemoveFile.Top = cmbSEGYFile.Top;
            lblMode.Height = menuStrip.Height;
            lblReflector.Height = cmbReflector.Height;
            btnSEGYPrev.Height = cmbSEGYFile.Height;
            btnSEGYNext.Height = cmbSEGYFile.Height;
            btnRemoveFile.Height = cmbSEGYFile.Height;

            // Index 0 of both arrays is the seabed item and is wired straight to a click handler.
            // Indexes 1 to 20 are parent items whose three children carry the handler instead.
            exportMenuItems = new ToolStripMenuItem[NREFLECTORS + 1];
            exportAllMenuItems = new ToolStripMenuItem[NREFLECTORS + 1];
            exportMenuItems[0] = new ToolStripMenuItem();
            exportMenuItems[0].Name = "Seabed";
            exportMenuItems[0].Click += new System.EventHandler(this.depthToolStripMenuItem_Click);
            exportMenuItems[0].Text = Defines.msg["IDS_UI_MSEABEDREFL"];
            exportAllMenuItems[0] = new ToolStripMenuItem();
            exportAllMenuItems[0].Name = "Seabed";
            exportAllMenuItems[0].Click += new System.EventHandler(this.depthToolStripMenuItem1_Click);
            exportAllMenuItems[0].Text = Defines.msg["IDS_UI_MSEABEDREFL"];
            for (int i = 1; i <= NREFLECTORS; i++)
            {
                var depthExportItem = new ToolStripMenuItem[3];
                var depthExportItem1 = new ToolStripMenuItem[3];
                // Two separate child sets are built, because one item instance cannot sit under
                // both export menus.
                for (int j = 0; j < 3; j++)
                {
                    depthExportItem[j] = new ToolStripMenuItem();
                    depthExportItem[j].Click += new System.EventHandler(this.depthToolStripMenuItem_Click);
                    depthExportItem1[j] = new ToolStripMenuItem();
                    depthExportItem1[j].Click += new System.EventHandler(this.depthToolStripMenuItem1_Click);
                }
                // The {0:00} format pads the number, so reflector 3 gives reflector03Depth. Its
                // parent item is named reflector3, without padding.
                depthExportItem[0].Name = string.Format("reflector{0:00}Depth", i);
                depthExportItem[1].Name = string.Format("reflector{0:00}Isopach", i);
                depthExportItem[2].Name = string.Format("reflector{0:00}Both", i);
                depthExportItem1[0].Name = string.Format("reflector{0:00}Depth", i);
                depthExportItem1[1].Name = string.Format("reflector{0:00}Isopach", i);
                depthExportItem1[2].Name = string.Format("reflector{0:00}Both", i);
                depthExportItem[0].Text = Defines.msg["IDS_MENUDEPTH"];
                depthExportItem[1].Text = Defines.msg["IDS_MENUISOPACH"];
                depthExportItem[2].Text = Defines.msg["IDS_MENUBOTH"];
                depthExportItem1[0].Text = Defines.msg["IDS_MENUDEPTH"];
                depthExportItem1[1].Text = Defines.msg["IDS_MENUISOPACH"];
                depthExportItem1[2].Text = Defines.msg["IDS_MENUBOTH"];
                exportMenuItems[i] = new ToolStripMenuItem();
                exportMenuItems[i].Name = string.Format("reflector{0}", i);
                exportMenuItems[i].Text = string.Format(Defines.msg["IDS_REFLECTORLABEL"], i);
                exportMenuItems[i].DropDownItems.AddRange(depthExportItem);
                exportAllMenuItems[i] = new ToolStripMenuItem();
                exportAllMenuItems[i].Name = string.Format("reflector{0}", i);
                exportAllMenuItems[i].Text = string.Format(Defines.msg["IDS_REFLECTORLABEL"], i);
                exportAllMenuItems[i].DropDownItems.AddRange(depthExportItem1);
            }
            // The seabed item comes first in each export menu, followed by the twenty reflector
            // submenus.
            this.exportxyzToolStripMenuItem.DropDownItems.AddRange(exportMenuItems);
            this.exportAllReflectorsxyzToolStripMenuItem.DropDownItems.AddRange(exportAllMenuItems);

            // Both isopach lists use index 0 for the seabed and 1 to 20 for reflectors. So From
            // starts on the seabed and To starts on reflector 1.
            frmSet.cmbIsopachPolygonFrom.Items.Add(Defines.msg["IDS_UI_MSEABEDREFL"]);
            frmSet.cmbIsopachPolygonTo.Items.Add(Defines.msg["IDS_UI_MSEABEDREFL"]);
            for (int i = 0; i < NREFLECTORS; i++)
            {
                frmSet.cmbIsopachPolygonFrom.Items.Add(string.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1));
                frmSet.cmbIsopachPolygonTo.Items.Add(string.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1));
            }
            frmSet.cmbIsopachPolygonFrom.SelectedIndex = 0;
            frmSet.cmbIsopachPolygonTo.SelectedIndex = 1;

            // dragging starts at (-1, -1), outside any valid pixel index.
            dragging = new Point(-1, -1);
            this.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            this.UpdateStyles();
            // The read, image and FFT workers report progress to the one shared handler. The
            // tracks and write workers support cancellation and report nothing.
            bgworker_readfile = new BackgroundWorker();
            bgworker_readfile.WorkerReportsProgress = true;
            bgworker_readfile.ProgressChanged +=
                new ProgressChangedEventHandler(worker_ProgressChanged);
            bgworker_readfile.DoWork += new DoWorkEventHandler(worker_readfile_DoWork);
            bgworker_readfile.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_readfile_RunWorkerCompleted);

            bgworker_genimage = new BackgroundWorker();
            bgworker_genimage.WorkerReportsProgress = true;
            bgworker_genimage.ProgressChanged +=
                new ProgressChangedEventHandler(worker_ProgressChanged);
            bgworker_genimage.DoWork += new DoWorkEventHandler(worker_genimage_DoWork);
            bgworker_genimage.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_genimage_RunWorkerCompleted);

            bgworker_fft = new BackgroundWorker();
            bgworker_fft.WorkerReportsProgress = true;
            bgworker_fft.ProgressChanged +=
                new ProgressChangedEventHandler(worker_ProgressChanged);
            bgworker_fft.DoWork += new DoWorkEventHandler(worker_fft_DoWork);
            bgworker_fft.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_fft_RunWorkerCompleted);

            bgworker_viewtracks = new BackgroundWorker();
            bgworker_viewtracks.DoWork += new DoWorkEventHandler(worker_viewtracks_DoWork);
            bgworker_viewtracks.WorkerSupportsCancellation = true;
            bgworker_viewtracks.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_viewtracks_RunWorkerCompleted);

            bgworker_write2file = new BackgroundWorker();
            bgworker_write2file.DoWork += new DoWorkEventHandler(worker_write2file_DoWork);
            bgworker_write2file.WorkerSupportsCancellation = true;
            bgworker_write2file.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_write2file_RunWorkerCompleted);

            // Wheel handling on the main image is attached here in code.
            picMain.MouseWheel += new MouseEventHandler(picMain_MouseWheel);

            staLabel1.BorderSides = ToolStripStatusLabelBorderSides.Right;
            stalblInsert.BorderSides = ToolStripStatusLabelBorderSides.Left;
            stalblSEGYfilename.BorderSides = ToolStripStatusLabelBorderSides.Left;

            // An array of three lists. Each element is still null at this point.
            drawSeabed = new List<Point>[3];
            currentFFTData = null;
            currentFFTFilter = null;

            // Created just before loadConfiguration. That call runs only after the windows, menus
            // and workers above exist.
            layback = new Layback();
            config = new Configuration();
            loadConfiguration();
            int layback_cfg_success = 1;
            // Cleared after the load, so any value that loadConfiguration left in writeRequired is
            // overwritten.
            writeRequired = false;
            
            if (layback_cfg_success != 0)
                startupConfig = false;
            // With one screen, the tile item itself takes F2 and the click handler. With several
            // screens, one subitem per screen is added, and the primary screen's item gets the
            // "(primary)" suffix and F2. For example, with two screens where the second is
            // primary, the items are "Screen 1" and "Screen 2 (primary)", with F2 on the second.
            if (Screen.AllScreens.Count() == 1)
            {
                tileWindowsToolStripMenuItem.ShortcutKeys = Keys.F2;
                tileWindowsToolStripMenuItem.Click += new EventHandler(tileToolStripMenuItem_Click);
            }
            else
            {
                for (int i = 0; i < Screen.AllScreens.Count(); i++)
                {
                    ToolStripMenuItem tile = new ToolStripMenuItem();
                    tile.Text = "Screen " + (i + 1);
                    if (Screen.AllScreens[i].Primary)
                    {
                        tile.Text += " (primary)";
                        tile.ShortcutKeys = Keys.F2;
                    }
                    tile.Click += new EventHandler(tileToolStripMenuItem_Click);
                    tileWindowsToolStripMenuItem.DropDownItems.Add(tile);
                }
            }
        }

        /// <summary>
        /// The three custom cursors are released only in the disposing branch, and only when
        /// components is not null.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                addPointCursor.Dispose();
                normalCursor.Dispose();
                delPointCursor.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Shuts down the native setup that the constructor started with intfDefs_Init.
        /// </summary>
        void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            coRTL.dll.intfDefs_Dnit();
        }
    }
}
