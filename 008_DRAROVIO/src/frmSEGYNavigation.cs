/*
 * Shows one grid row per SEG-Y file, in the order of settings.SEGY_files, with the file's stored
 * navigation source shown as a Navigation.USE_NAV_FROM name picked from a combo column. After the
 * dialog, updateNav reads row i back as the choice for file i, so the rows must keep that order
 * and count; settings are saved once at the end.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DRAROVIO
{
    /// <summary>
    /// Chooses, per SEG-Y file, where its navigation comes from: the SEG-Y trace headers, the
    /// edited track (EDT) or the RAW logger file. updateNav stores the choices and drops the
    /// cached tracks and navigation of the files that changed, so they are built again.
    /// </summary>
    class frmSEGYNavigation : Form
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private DataGridView grdFiles;
        private DataGridViewTextBoxColumn colFile;
        private DataGridViewComboBoxColumn colNav;
        private FlowLayoutPanel pnlButtons;
        private Button btnOK;
        private Button btnCancel;

        public frmSEGYNavigation(frmMain main_form, Settings settings)
        {
            InitializeComponent();
            this.Text = Defines.msg["IDS_UI_NAVTITLE"];
            colFile.HeaderText = Defines.msg["IDS_UI_MSEGY"];
            colNav.HeaderText = Defines.msg["IDS_UI_NAVDEVICE"];
            btnOK.Text = Defines.msg["IDS_UI_OK"];
            btnCancel.Text = Defines.msg["IDS_UI_CANCEL"];
            // The combo offers exactly the enum names, so every cell value can be turned back into
            // its number by Enum.Parse in updateNav.
            colNav.Items.AddRange(Enum.GetNames(typeof(Navigation.USE_NAV_FROM)));
            for (int i = 0; i < settings.SEGY_files.Count; i++)
                grdFiles.Rows.Add(settings.SEGY_files[i], ((Navigation.USE_NAV_FROM)settings.use_nav_from[i]).ToString());
        }

        public void updateNav(Settings settings)
        {
            for (int i = 0; i < settings.SEGY_files.Count; i++)
            {
                // Cell 1 is the combo column; the chosen name becomes the integer form kept in
                // use_nav_from.
                int nav = (int)Enum.Parse(typeof(Navigation.USE_NAV_FROM), (string)grdFiles.Rows[i].Cells[1].Value);
                if (nav == settings.use_nav_from[i])
                    continue;
                settings.use_nav_from[i] = nav;
                settings.raw_nav_device[i] = -1;
                string cache = settings.projectPath + "\\DRAROVIO\\";
                // The tracks cache keeps the SEG-Y extension, e.g. "line1.sgy.tracks", while the
                // pattern below drops it and matches every "line1.processed.*.nav".
                File.Delete(cache + Path.GetFileName(settings.SEGY_files[i]) + ".tracks");
                foreach (string f in Directory.GetFiles(cache, Path.GetFileNameWithoutExtension(settings.SEGY_files[i]) + ".processed.*.nav"))
                    File.Delete(f);
            }
            // Runs even if no row changed.
            settings.WriteSettings();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.grdFiles = new DataGridView();
            this.colFile = new DataGridViewTextBoxColumn();
            this.colNav = new DataGridViewComboBoxColumn();
            this.pnlButtons = new FlowLayoutPanel();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.grdFiles)).BeginInit();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.grdFiles, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnlButtons, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // grdFiles
            // 
            this.grdFiles.AllowUserToAddRows = false;
            this.grdFiles.AllowUserToDeleteRows = false;
            this.grdFiles.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grdFiles.Columns.AddRange(new DataGridViewColumn[] { this.colFile, this.colNav });
            this.grdFiles.Dock = DockStyle.Fill;
            this.grdFiles.Name = "grdFiles";
            this.grdFiles.RowHeadersVisible = false;
            this.grdFiles.TabIndex = 0;
            // 
            // colFile
            // 
            this.colFile.FillWeight = 300F;
            this.colFile.HeaderText = "SEG-Y file";
            this.colFile.Name = "colFile";
            this.colFile.ReadOnly = true;
            // 
            // colNav
            // 
            this.colNav.HeaderText = "Navigation";
            this.colNav.Name = "colNav";
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnOK);
            this.pnlButtons.Dock = DockStyle.Fill;
            this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.TabIndex = 1;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            // 
            // frmSEGYNavigation
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(520, 320);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "frmSEGYNavigation";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "SEG-Y navigation";
            this.tableLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)(this.grdFiles)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
