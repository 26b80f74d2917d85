using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAROVIO
{
    partial class frmMain
    {
        private void InitializeComponent()
        {
            this.components = new Container();
            this.newProjectToolStripMenuItem = new ToolStripMenuItem();
            this.openToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem1 = new ToolStripSeparator();
            this.addSEGYFileToProjectToolStripMenuItem = new ToolStripMenuItem();
            this.removeSEGYFileFromProjectToolStripMenuItem = new ToolStripMenuItem();
            this.clearAllProjectFilesToolStripMenuItem = new ToolStripMenuItem();
            this.sEGYNavigationToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.saveConfigurationToolStripMenuItem = new ToolStripMenuItem();
            this.loadConfigurationToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.exitToolStripMenuItem = new ToolStripMenuItem();
            this.fileToolStripMenuItem = new ToolStripMenuItem();
            this.reflectorAllDepth = new ToolStripMenuItem();
            this.reflectorAllIsopach = new ToolStripMenuItem();
            this.reflectorAllBoth = new ToolStripMenuItem();
            this.reflectorAllDepthAll = new ToolStripMenuItem();
            this.reflectorAllIsopachAll = new ToolStripMenuItem();
            this.reflectorAllBothAll = new ToolStripMenuItem();
            this.allReflectorsToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripSeparator3 = new ToolStripSeparator();
            this.exportxyzToolStripMenuItem = new ToolStripMenuItem();
            this.allReflectorsToolStripMenuItem1 = new ToolStripMenuItem();
            this.exportAllReflectorsxyzToolStripMenuItem = new ToolStripMenuItem();
            this.seabedToolStripMenuItem = new ToolStripMenuItem();
            this.reflectorsToolStripMenuItem = new ToolStripMenuItem();
            this.exportEDTToolStripMenuItem = new ToolStripMenuItem();
            this.seabedToolStripMenuItem1 = new ToolStripMenuItem();
            this.reflectorsToolStripMenuItem1 = new ToolStripMenuItem();
            this.exportEDTForAlLinesToolStripMenuItem = new ToolStripMenuItem();
            this.currentLineToolStripMenuItem = new ToolStripMenuItem();
            this.allLinesToolStripMenuItem = new ToolStripMenuItem();
            this.exportFence = new ToolStripMenuItem();
            this.calculateToolStripMenuItem = new ToolStripMenuItem();
            this.refreshToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem2 = new ToolStripSeparator();
            this.saveScreenshotToolStripMenuItem = new ToolStripMenuItem();
            this.saveScreenshotnoInterpretationToolStripMenuItem = new ToolStripMenuItem();
            this.fullLineScreenshotToolStripMenuItem = new ToolStripMenuItem();
            this.fullLineScreenshotnoInterpretationToolStripMenuItem = new ToolStripMenuItem();
            this.toolStripMenuItem3 = new ToolStripSeparator();
            this.settingsToolStripMenuItem = new ToolStripMenuItem();
            this.trackLinesToolStripMenuItem = new ToolStripMenuItem();
            this.tileWindowsToolStripMenuItem = new ToolStripMenuItem();
            this.viewToolStripMenuItem = new ToolStripMenuItem();
            this.forThisSEGYFileToolStripMenuItem = new ToolStripMenuItem();
            this.forAllSEGYFilesInThisProjectToolStripMenuItem = new ToolStripMenuItem();
            this.deleteAllReflectorsToolStripMenuItem = new ToolStripMenuItem();
            this.forThisSEGYFileToolStripMenuItem1 = new ToolStripMenuItem();
            this.forAllSEGYFilesInThisProjectToolStripMenuItem1 = new ToolStripMenuItem();
            this.deleteAllTargetsToolStripMenuItem = new ToolStripMenuItem();
            this.targetVisibilityToolStripMenuItem = new ToolStripMenuItem();
            this.reflectorsAndTargetsToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem1 = new ToolStripMenuItem();
            this.aboutToolStripMenuItem = new ToolStripMenuItem();
            this.helpToolStripMenuItem = new ToolStripMenuItem();
            this.menuStrip = new MenuStrip();
            this.mnuAddTarget = new ToolStripMenuItem();
            this.mnuEndNode = new ToolStripMenuItem();
            this.cxtMainImage = new ContextMenuStrip(this.components);
            this.clearReflectorToolStripMenuItem = new ToolStripMenuItem();
            this.changeReflectorColourToolStripMenuItem = new ToolStripMenuItem();
            this.clearAllReflectorsToolStripMenuItem = new ToolStripMenuItem();
            this.cxtReflectorButtons = new ContextMenuStrip(this.components);
            this.staLabel1 = new ToolStripStatusLabel();
            this.staProgressBar = new ToolStripProgressBar();
            this.stalblInsert = new ToolStripStatusLabel();
            this.stalblSEGYfilename = new ToolStripStatusLabel();
            this.statusMain = new StatusStrip();
            this.lblReflector = new Label();
            this.cmbReflector = new ComboBox();
            this.lblMode = new Label();
            this.btnSEGYPrev = new Button();
            this.cmbSEGYFile = new ComboBox();
            this.btnSEGYNext = new Button();
            this.btnRemoveFile = new Button();
            this.picMain = new PictureBox();
            this.picTrace = new PictureBox();
            this.Column1 = new DataGridViewTextBoxColumn();
            this.Column2 = new DataGridViewTextBoxColumn();
            this.grdInfo = new DataGridView();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.btnShiftLeft = new Button();
            this.btnShiftRight = new Button();
            this.rdoAdvance100 = new RadioButton();
            this.rdoAdvance80 = new RadioButton();
            this.lblUnits = new Label();
            this.panel3 = new Panel();
            this.tableLayoutPanel4 = new TableLayoutPanel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.toolTip1 = new ToolTip(this.components);
            this.timer1 = new Timer(this.components);
            this.timer2 = new Timer(this.components);
            this.tmrSaveConfig = new Timer(this.components);
            this.menuStrip.SuspendLayout();
            this.statusMain.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.tableLayoutPanel4.SuspendLayout();
            this.panel3.SuspendLayout();
            ((ISupportInitialize)(this.picMain)).BeginInit();
            ((ISupportInitialize)(this.picTrace)).BeginInit();
            ((ISupportInitialize)(this.grdInfo)).BeginInit();
            this.SuspendLayout();
            // 
            // newProjectToolStripMenuItem
            // 
            this.newProjectToolStripMenuItem.Text = "New project";
            this.newProjectToolStripMenuItem.Click += new EventHandler(this.newProjectToolStripMenuItem_Click);
            // 
            // openToolStripMenuItem
            // 
            this.openToolStripMenuItem.Text = "Open project";
            this.openToolStripMenuItem.Click += new EventHandler(this.openToolStripMenuItem_Click);
            // 
            // addSEGYFileToProjectToolStripMenuItem
            // 
            this.addSEGYFileToProjectToolStripMenuItem.Text = "Add SEG-Y file to project";
            this.addSEGYFileToProjectToolStripMenuItem.Click += new EventHandler(this.addSEGYFileToProjectToolStripMenuItem_Click);
            // 
            // removeSEGYFileFromProjectToolStripMenuItem
            // 
            this.removeSEGYFileFromProjectToolStripMenuItem.Text = "Remove SEG-Y file from project";
            this.removeSEGYFileFromProjectToolStripMenuItem.Click += new EventHandler(this.removeSEGYFileFromProjectToolStripMenuItem_Click);
            // 
            // clearAllProjectFilesToolStripMenuItem
            // 
            this.clearAllProjectFilesToolStripMenuItem.Text = "Clear all project files";
            this.clearAllProjectFilesToolStripMenuItem.Click += new EventHandler(this.clearAllProjectFilesToolStripMenuItem_Click);
            // 
            // sEGYNavigationToolStripMenuItem
            // 
            this.sEGYNavigationToolStripMenuItem.Text = "SEG-Y navigation";
            this.sEGYNavigationToolStripMenuItem.Click += new EventHandler(this.sEGYNavigationToolStripMenuItem_Click);
            // 
            // saveConfigurationToolStripMenuItem
            // 
            this.saveConfigurationToolStripMenuItem.Text = "Save configuration";
            this.saveConfigurationToolStripMenuItem.Click += new EventHandler(this.saveConfigurationToolStripMenuItem_Click);
            // 
            // loadConfigurationToolStripMenuItem
            // 
            this.loadConfigurationToolStripMenuItem.Text = "Load configuration";
            this.loadConfigurationToolStripMenuItem.Click += new EventHandler(this.loadConfigurationToolStripMenuItem_Click);
            // 
            // exitToolStripMenuItem
            // 
            this.exitToolStripMenuItem.Text = "Exit";
            this.exitToolStripMenuItem.Click += new EventHandler(this.exitToolStripMenuItem_Click);
            // 
            // fileToolStripMenuItem
            // 
            this.fileToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.newProjectToolStripMenuItem, this.openToolStripMenuItem, this.toolStripMenuItem1, this.addSEGYFileToProjectToolStripMenuItem, this.removeSEGYFileFromProjectToolStripMenuItem, this.clearAllProjectFilesToolStripMenuItem, this.sEGYNavigationToolStripMenuItem, this.toolStripSeparator1, this.saveConfigurationToolStripMenuItem, this.loadConfigurationToolStripMenuItem, this.toolStripSeparator2, this.exitToolStripMenuItem });
            this.fileToolStripMenuItem.Text = "File";
            // 
            // reflectorAllDepth
            // 
            this.reflectorAllDepth.Text = "Depth";
            this.reflectorAllDepth.Click += new EventHandler(this.depthToolStripMenuItem_Click);
            // 
            // reflectorAllIsopach
            // 
            this.reflectorAllIsopach.Text = "Isopach";
            this.reflectorAllIsopach.Click += new EventHandler(this.depthToolStripMenuItem_Click);
            // 
            // reflectorAllBoth
            // 
            this.reflectorAllBoth.Text = "Both";
            this.reflectorAllBoth.Click += new EventHandler(this.depthToolStripMenuItem_Click);
            // 
            // reflectorAllDepthAll
            // 
            this.reflectorAllDepthAll.Text = "Depth";
            this.reflectorAllDepthAll.Click += new EventHandler(this.depthToolStripMenuItem1_Click);
            // 
            // reflectorAllIsopachAll
            // 
            this.reflectorAllIsopachAll.Text = "Isopach";
            this.reflectorAllIsopachAll.Click += new EventHandler(this.depthToolStripMenuItem1_Click);
            // 
            // reflectorAllBothAll
            // 
            this.reflectorAllBothAll.Text = "Both";
            this.reflectorAllBothAll.Click += new EventHandler(this.depthToolStripMenuItem1_Click);
            // 
            // allReflectorsToolStripMenuItem
            // 
            this.allReflectorsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.reflectorAllDepth, this.reflectorAllIsopach, this.reflectorAllBoth });
            this.allReflectorsToolStripMenuItem.Text = "All reflectors";
            // 
            // exportxyzToolStripMenuItem
            // 
            this.exportxyzToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.allReflectorsToolStripMenuItem, this.toolStripSeparator3 });
            this.exportxyzToolStripMenuItem.Enabled = false;
            this.exportxyzToolStripMenuItem.Text = "Export XYZ";
            // 
            // allReflectorsToolStripMenuItem1
            // 
            this.allReflectorsToolStripMenuItem1.DropDownItems.AddRange(new ToolStripItem[] { this.reflectorAllDepthAll, this.reflectorAllIsopachAll, this.reflectorAllBothAll });
            this.allReflectorsToolStripMenuItem1.Text = "All reflectors";
            // 
            // exportAllReflectorsxyzToolStripMenuItem
            // 
            this.exportAllReflectorsxyzToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.allReflectorsToolStripMenuItem1 });
            this.exportAllReflectorsxyzToolStripMenuItem.Enabled = false;
            this.exportAllReflectorsxyzToolStripMenuItem.Text = "Export XYZ for all lines";
            // 
            // seabedToolStripMenuItem
            // 
            this.seabedToolStripMenuItem.Text = "Seabed";
            this.seabedToolStripMenuItem.Click += new EventHandler(this.seabedToolStripMenuItem_Click);
            // 
            // reflectorsToolStripMenuItem
            // 
            this.reflectorsToolStripMenuItem.Text = "Reflectors";
            this.reflectorsToolStripMenuItem.Click += new EventHandler(this.exportEDTToolStripMenuItem_Click);
            // 
            // exportEDTToolStripMenuItem
            // 
            this.exportEDTToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.seabedToolStripMenuItem, this.reflectorsToolStripMenuItem });
            this.exportEDTToolStripMenuItem.Enabled = false;
            this.exportEDTToolStripMenuItem.Text = "Export EDT";
            // 
            // seabedToolStripMenuItem1
            // 
            this.seabedToolStripMenuItem1.Text = "Seabed";
            this.seabedToolStripMenuItem1.Click += new EventHandler(this.seabedAllToolStripMenuItem_Click);
            // 
            // reflectorsToolStripMenuItem1
            // 
            this.reflectorsToolStripMenuItem1.Text = "Reflectors";
            this.reflectorsToolStripMenuItem1.Click += new EventHandler(this.exportEDTAllToolStripMenuItem_Click);
            // 
            // exportEDTForAlLinesToolStripMenuItem
            // 
            this.exportEDTForAlLinesToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.seabedToolStripMenuItem1, this.reflectorsToolStripMenuItem1 });
            this.exportEDTForAlLinesToolStripMenuItem.Enabled = false;
            this.exportEDTForAlLinesToolStripMenuItem.Text = "Export EDT for all lines";
            // 
            // currentLineToolStripMenuItem
            // 
            this.currentLineToolStripMenuItem.Text = "Current line";
            this.currentLineToolStripMenuItem.Click += new EventHandler(this.exportFence_Click);
            // 
            // allLinesToolStripMenuItem
            // 
            this.allLinesToolStripMenuItem.Text = "All lines";
            this.allLinesToolStripMenuItem.Click += new EventHandler(this.allLinesToolStripMenuItem_Click);
            // 
            // exportFence
            // 
            this.exportFence.DropDownItems.AddRange(new ToolStripItem[] { this.currentLineToolStripMenuItem, this.allLinesToolStripMenuItem });
            this.exportFence.Enabled = false;
            this.exportFence.Text = "Export fence";
            // 
            // calculateToolStripMenuItem
            // 
            this.calculateToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.exportxyzToolStripMenuItem, this.exportAllReflectorsxyzToolStripMenuItem, this.exportEDTToolStripMenuItem, this.exportEDTForAlLinesToolStripMenuItem, this.exportFence });
            this.calculateToolStripMenuItem.Text = "Export";
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Enabled = false;
            this.refreshToolStripMenuItem.ShortcutKeys = Keys.F5;
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new EventHandler(this.rRefreshToolStripMenuItem_Click);
            // 
            // saveScreenshotToolStripMenuItem
            // 
            this.saveScreenshotToolStripMenuItem.Enabled = false;
            this.saveScreenshotToolStripMenuItem.Text = "Screenshot";
            this.saveScreenshotToolStripMenuItem.Click += new EventHandler(this.saveScreenshotToolStripMenuItem_Click);
            // 
            // saveScreenshotnoInterpretationToolStripMenuItem
            // 
            this.saveScreenshotnoInterpretationToolStripMenuItem.Text = "Screenshot";
            this.saveScreenshotnoInterpretationToolStripMenuItem.Click += new EventHandler(this.saveScreenshotToolStripMenuItem_Click);
            // 
            // fullLineScreenshotToolStripMenuItem
            // 
            this.fullLineScreenshotToolStripMenuItem.Enabled = false;
            this.fullLineScreenshotToolStripMenuItem.Text = "Screenshot";
            this.fullLineScreenshotToolStripMenuItem.Click += new EventHandler(this.saveScreenshotToolStripMenuItem_Click);
            // 
            // fullLineScreenshotnoInterpretationToolStripMenuItem
            // 
            this.fullLineScreenshotnoInterpretationToolStripMenuItem.Text = "Screenshot";
            this.fullLineScreenshotnoInterpretationToolStripMenuItem.Click += new EventHandler(this.saveScreenshotToolStripMenuItem_Click);
            // 
            // settingsToolStripMenuItem
            // 
            this.settingsToolStripMenuItem.ShortcutKeys = Keys.F9;
            this.settingsToolStripMenuItem.Text = "Settings";
            this.settingsToolStripMenuItem.Click += new EventHandler(this.settingsToolStripMenuItem_Click);
            // 
            // trackLinesToolStripMenuItem
            // 
            this.trackLinesToolStripMenuItem.Text = "Track lines";
            this.trackLinesToolStripMenuItem.Click += new EventHandler(this.trackLinesToolStripMenuItem_Click);
            // 
            // tileWindowsToolStripMenuItem
            // 
            this.tileWindowsToolStripMenuItem.Text = "Tile windows";
            // 
            // viewToolStripMenuItem
            // 
            this.viewToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.refreshToolStripMenuItem, this.toolStripMenuItem2, this.saveScreenshotToolStripMenuItem, this.saveScreenshotnoInterpretationToolStripMenuItem, this.fullLineScreenshotToolStripMenuItem, this.fullLineScreenshotnoInterpretationToolStripMenuItem, this.toolStripMenuItem3, this.settingsToolStripMenuItem, this.trackLinesToolStripMenuItem, this.tileWindowsToolStripMenuItem });
            this.viewToolStripMenuItem.Text = "View";
            // 
            // forThisSEGYFileToolStripMenuItem
            // 
            this.forThisSEGYFileToolStripMenuItem.Text = "For this SEG-Y file";
            this.forThisSEGYFileToolStripMenuItem.Click += new EventHandler(this.forThisSEGYFileToolStripMenuItem_Click);
            // 
            // forAllSEGYFilesInThisProjectToolStripMenuItem
            // 
            this.forAllSEGYFilesInThisProjectToolStripMenuItem.Text = "For all SEG-Y files in this project";
            this.forAllSEGYFilesInThisProjectToolStripMenuItem.Click += new EventHandler(this.forAllSEGYFilesInThisProjectToolStripMenuItem_Click);
            // 
            // deleteAllReflectorsToolStripMenuItem
            // 
            this.deleteAllReflectorsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.forThisSEGYFileToolStripMenuItem, this.forAllSEGYFilesInThisProjectToolStripMenuItem });
            this.deleteAllReflectorsToolStripMenuItem.Text = "Delete all reflectors";
            // 
            // forThisSEGYFileToolStripMenuItem1
            // 
            this.forThisSEGYFileToolStripMenuItem1.Text = "For this SEG-Y file";
            this.forThisSEGYFileToolStripMenuItem1.Click += new EventHandler(this.forThisSEGYFileToolStripMenuItem1_Click);
            // 
            // forAllSEGYFilesInThisProjectToolStripMenuItem1
            // 
            this.forAllSEGYFilesInThisProjectToolStripMenuItem1.Text = "For all SEG-Y files in this project";
            this.forAllSEGYFilesInThisProjectToolStripMenuItem1.Click += new EventHandler(this.forAllSEGYFilesInThisProjectToolStripMenuItem1_Click);
            // 
            // deleteAllTargetsToolStripMenuItem
            // 
            this.deleteAllTargetsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.forThisSEGYFileToolStripMenuItem1, this.forAllSEGYFilesInThisProjectToolStripMenuItem1 });
            this.deleteAllTargetsToolStripMenuItem.Text = "Delete all targets";
            // 
            // targetVisibilityToolStripMenuItem
            // 
            this.targetVisibilityToolStripMenuItem.Text = "Target visibility";
            this.targetVisibilityToolStripMenuItem.Click += new EventHandler(this.targetVisibilityToolStripMenuItem_Click);
            // 
            // reflectorsAndTargetsToolStripMenuItem
            // 
            this.reflectorsAndTargetsToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.deleteAllReflectorsToolStripMenuItem, this.deleteAllTargetsToolStripMenuItem, this.targetVisibilityToolStripMenuItem });
            this.reflectorsAndTargetsToolStripMenuItem.Enabled = false;
            this.reflectorsAndTargetsToolStripMenuItem.Text = "Reflectors and targets";
            // 
            // helpToolStripMenuItem1
            // 
            this.helpToolStripMenuItem1.ShortcutKeys = Keys.F1;
            this.helpToolStripMenuItem1.Text = "Help";
            this.helpToolStripMenuItem1.Click += new EventHandler(this.helpToolStripMenuItem1_Click);
            // 
            // aboutToolStripMenuItem
            // 
            this.aboutToolStripMenuItem.Text = "About";
            this.aboutToolStripMenuItem.Click += new EventHandler(this.aboutToolStripMenuItem_Click);
            // 
            // helpToolStripMenuItem
            // 
            this.helpToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[] { this.helpToolStripMenuItem1, this.aboutToolStripMenuItem });
            this.helpToolStripMenuItem.Text = "Help";
            // 
            // menuStrip
            // 
            this.menuStrip.Items.AddRange(new ToolStripItem[] { this.fileToolStripMenuItem, this.calculateToolStripMenuItem, this.viewToolStripMenuItem, this.reflectorsAndTargetsToolStripMenuItem, this.helpToolStripMenuItem });
            this.menuStrip.Location = new Point(0, 0);
            this.menuStrip.Name = "menuStrip";
            this.menuStrip.Size = new Size(1200, 24);
            // 
            // mnuAddTarget
            // 
            this.mnuAddTarget.Text = "Add target";
            this.mnuAddTarget.Click += new EventHandler(this.mnuAddTarget_Click);
            // 
            // mnuEndNode
            // 
            this.mnuEndNode.Text = "End node";
            this.mnuEndNode.Click += new EventHandler(this.mnuEndNode_Click);
            // 
            // cxtMainImage
            // 
            this.cxtMainImage.Items.AddRange(new ToolStripItem[] { this.mnuAddTarget, this.mnuEndNode });
            this.cxtMainImage.Name = "cxtMainImage";
            this.cxtMainImage.Opening += new CancelEventHandler(this.cxtMainImage_Opening);
            // 
            // clearReflectorToolStripMenuItem
            // 
            this.clearReflectorToolStripMenuItem.Text = "Clear reflector";
            this.clearReflectorToolStripMenuItem.Click += new EventHandler(this.clearReflectorToolStripMenuItem_Click);
            // 
            // changeReflectorColourToolStripMenuItem
            // 
            this.changeReflectorColourToolStripMenuItem.Text = "Change reflector colour";
            this.changeReflectorColourToolStripMenuItem.Click += new EventHandler(this.changeReflectorColourToolStripMenuItem_Click);
            // 
            // clearAllReflectorsToolStripMenuItem
            // 
            this.clearAllReflectorsToolStripMenuItem.Text = "Clear all reflectors";
            this.clearAllReflectorsToolStripMenuItem.Click += new EventHandler(this.clearAllReflectorsToolStripMenuItem_Click);
            // 
            // cxtReflectorButtons
            // 
            this.cxtReflectorButtons.Items.AddRange(new ToolStripItem[] { this.clearReflectorToolStripMenuItem, this.changeReflectorColourToolStripMenuItem, this.clearAllReflectorsToolStripMenuItem });
            this.cxtReflectorButtons.Name = "cxtReflectorButtons";
            // 
            // staLabel1
            // 
            this.staLabel1.Spring = true;
            this.staLabel1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // staProgressBar
            // 
            this.staProgressBar.Size = new Size(200, 16);
            // 
            // statusMain
            // 
            this.statusMain.Items.AddRange(new ToolStripItem[] { this.staLabel1, this.staProgressBar, this.stalblInsert, this.stalblSEGYfilename });
            this.statusMain.Name = "statusMain";
            // 
            // lblReflector
            // 
            this.lblReflector.AutoSize = false;
            this.lblReflector.Location = new Point(420, 1);
            this.lblReflector.Name = "lblReflector";
            this.lblReflector.Size = new Size(60, 21);
            this.lblReflector.Text = "Reflector";
            this.lblReflector.TextAlign = ContentAlignment.MiddleCenter;
            this.lblReflector.ContextMenuStrip = this.cxtReflectorButtons;
            // 
            // cmbReflector
            // 
            this.cmbReflector.Location = new Point(485, 1);
            this.cmbReflector.Name = "cmbReflector";
            this.cmbReflector.Size = new Size(160, 21);
            this.cmbReflector.ContextMenuStrip = this.cxtReflectorButtons;
            this.cmbReflector.SelectedIndexChanged += new EventHandler(this.cmbReflector_SelectedIndexChanged);
            this.cmbReflector.TextUpdate += new EventHandler(this.cmbReflector_TextUpdate);
            // 
            // lblMode
            // 
            this.lblMode.AutoSize = false;
            this.lblMode.ForeColor = Color.Red;
            this.lblMode.Location = new Point(420, 1);
            this.lblMode.Name = "lblMode";
            this.lblMode.Size = new Size(225, 22);
            this.lblMode.TextAlign = ContentAlignment.MiddleCenter;
            this.lblMode.Visible = false;
            // 
            // btnSEGYPrev
            // 
            this.btnSEGYPrev.Location = new Point(650, 1);
            this.btnSEGYPrev.Name = "btnSEGYPrev";
            this.btnSEGYPrev.Size = new Size(24, 21);
            this.btnSEGYPrev.Text = "<";
            this.btnSEGYPrev.Click += new EventHandler(this.btnSEGYPrev_Click);
            // 
            // cmbSEGYFile
            // 
            this.cmbSEGYFile.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cmbSEGYFile.Enabled = false;
            this.cmbSEGYFile.Location = new Point(679, 1);
            this.cmbSEGYFile.Name = "cmbSEGYFile";
            this.cmbSEGYFile.Size = new Size(300, 21);
            this.cmbSEGYFile.SelectedIndexChanged += new EventHandler(this.cmbSEGYFile_SelectedIndexChanged);
            // 
            // btnSEGYNext
            // 
            this.btnSEGYNext.Location = new Point(984, 1);
            this.btnSEGYNext.Name = "btnSEGYNext";
            this.btnSEGYNext.Size = new Size(24, 21);
            this.btnSEGYNext.Text = ">";
            this.btnSEGYNext.Click += new EventHandler(this.btnSEGYNext_Click);
            // 
            // btnRemoveFile
            // 
            this.btnRemoveFile.Enabled = false;
            this.btnRemoveFile.Location = new Point(1023, 1);
            this.btnRemoveFile.Name = "btnRemoveFile";
            this.btnRemoveFile.Size = new Size(24, 21);
            this.btnRemoveFile.Text = "X";
            this.btnRemoveFile.Click += new EventHandler(this.btnRemoveFile_Click);
            // 
            // picMain
            // 
            this.picMain.BackgroundImageLayout = ImageLayout.None;
            this.picMain.ContextMenuStrip = this.cxtMainImage;
            this.picMain.Dock = DockStyle.Fill;
            this.picMain.Name = "picMain";
            this.picMain.TabStop = false;
            this.picMain.Paint += new PaintEventHandler(this.picMain_Paint);
            this.picMain.MouseDown += new MouseEventHandler(this.picMain_MouseDown);
            this.picMain.MouseMove += new MouseEventHandler(this.picMain_MouseMove);
            this.picMain.MouseUp += new MouseEventHandler(this.picMain_MouseUp);
            this.picMain.MouseEnter += new EventHandler(this.picMain_MouseEnter);
            this.picMain.MouseLeave += new EventHandler(this.picMain_MouseLeave);
            this.picMain.SizeChanged += new EventHandler(this.picMain_SizeChanged);
            // 
            // picTrace
            // 
            this.picTrace.BackColor = Color.Black;
            this.picTrace.Dock = DockStyle.Fill;
            this.picTrace.Name = "picTrace";
            this.picTrace.TabStop = false;
            this.picTrace.MouseDown += new MouseEventHandler(this.picTrace_MouseDown);
            this.picTrace.MouseMove += new MouseEventHandler(this.picTrace_MouseMove);
            this.picTrace.MouseUp += new MouseEventHandler(this.picTrace_MouseUp);
            // 
            // Column1
            // 
            this.Column1.HeaderText = "";
            this.Column1.Name = "Column1";
            this.Column1.ReadOnly = true;
            // 
            // Column2
            // 
            this.Column2.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.Column2.HeaderText = "";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            // 
            // grdInfo
            // 
            this.grdInfo.AllowUserToAddRows = false;
            this.grdInfo.AllowUserToDeleteRows = false;
            this.grdInfo.ColumnHeadersVisible = false;
            this.grdInfo.Columns.AddRange(new DataGridViewColumn[] { this.Column1, this.Column2 });
            this.grdInfo.Dock = DockStyle.Fill;
            this.grdInfo.Name = "grdInfo";
            this.grdInfo.ReadOnly = true;
            this.grdInfo.RowHeadersVisible = false;
            this.grdInfo.RowPostPaint += new DataGridViewRowPostPaintEventHandler(this.grdInfo_RowPostPaint);
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.picTrace, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.grdInfo, 0, 1);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 45F));
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 55F));
            // 
            // btnShiftLeft
            // 
            this.btnShiftLeft.Dock = DockStyle.Fill;
            this.btnShiftLeft.Name = "btnShiftLeft";
            this.btnShiftLeft.Text = "<<";
            this.btnShiftLeft.Click += new EventHandler(this.btnShiftLeft_Click);
            // 
            // btnShiftRight
            // 
            this.btnShiftRight.Dock = DockStyle.Fill;
            this.btnShiftRight.Name = "btnShiftRight";
            this.btnShiftRight.Text = ">>";
            this.btnShiftRight.Click += new EventHandler(this.btnShiftRight_Click);
            // 
            // rdoAdvance100
            // 
            this.rdoAdvance100.AutoSize = true;
            this.rdoAdvance100.Checked = true;
            this.rdoAdvance100.Location = new Point(3, 5);
            this.rdoAdvance100.Name = "rdoAdvance100";
            this.rdoAdvance100.Text = "100%";
            // 
            // rdoAdvance80
            // 
            this.rdoAdvance80.AutoSize = true;
            this.rdoAdvance80.Location = new Point(120, 5);
            this.rdoAdvance80.Name = "rdoAdvance80";
            this.rdoAdvance80.Text = "80%";
            // 
            // lblUnits
            // 
            this.lblUnits.AutoSize = true;
            this.lblUnits.Location = new Point(240, 7);
            this.lblUnits.Name = "lblUnits";
            // 
            // panel3
            // 
            this.panel3.Controls.Add(this.rdoAdvance100);
            this.panel3.Controls.Add(this.rdoAdvance80);
            this.panel3.Controls.Add(this.lblUnits);
            this.panel3.Dock = DockStyle.Fill;
            this.panel3.Name = "panel3";
            // 
            // tableLayoutPanel4
            // 
            this.tableLayoutPanel4.ColumnCount = 3;
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 60F));
            this.tableLayoutPanel4.Controls.Add(this.btnShiftLeft, 0, 0);
            this.tableLayoutPanel4.Controls.Add(this.panel3, 1, 0);
            this.tableLayoutPanel4.Controls.Add(this.btnShiftRight, 2, 0);
            this.tableLayoutPanel4.Dock = DockStyle.Fill;
            this.tableLayoutPanel4.Margin = new Padding(0);
            this.tableLayoutPanel4.Name = "tableLayoutPanel4";
            this.tableLayoutPanel4.RowCount = 1;
            this.tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 75F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
            this.tableLayoutPanel1.Controls.Add(this.picMain, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel4, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 24);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
            // 
            // toolTip1
            // 
            // 
            // timer1
            // 
            this.timer1.Interval = 1;
            this.timer1.Tick += new EventHandler(this.timer1_Tick);
            // 
            // timer2
            // 
            this.timer2.Interval = 200;
            this.timer2.Tick += new EventHandler(this.timer2_Tick);
            // 
            // tmrSaveConfig
            // 
            this.tmrSaveConfig.Enabled = true;
            this.tmrSaveConfig.Interval = 10000;
            this.tmrSaveConfig.Tick += new EventHandler(this.tmrSaveConfig_Tick);
            // 
            // frmMain
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1200, 760);
            this.Controls.Add(this.lblMode);
            this.Controls.Add(this.lblReflector);
            this.Controls.Add(this.cmbReflector);
            this.Controls.Add(this.btnSEGYPrev);
            this.Controls.Add(this.cmbSEGYFile);
            this.Controls.Add(this.btnSEGYNext);
            this.Controls.Add(this.btnRemoveFile);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Controls.Add(this.statusMain);
            this.Controls.Add(this.menuStrip);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip;
            this.Name = "frmMain";
            this.Text = "DRAROVIO";
            this.FormClosing += new FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new EventHandler(this.frmMain_Load);
            this.KeyDown += new KeyEventHandler(this.frmMain_KeyDown);
            this.KeyUp += new KeyEventHandler(this.frmMain_KeyUp);
            this.menuStrip.ResumeLayout(false);
            this.menuStrip.PerformLayout();
            this.statusMain.ResumeLayout(false);
            this.statusMain.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel4.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            ((ISupportInitialize)(this.picMain)).EndInit();
            ((ISupportInitialize)(this.picTrace)).EndInit();
            ((ISupportInitialize)(this.grdInfo)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
