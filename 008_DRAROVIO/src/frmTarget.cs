/*
 * Dialog with one grid row per target and two ticks each, one for the display and one for the
 * tracks. The caller fills it with setList before showing it. After OK, the caller reads the ticks
 * back with getValues, whose arrays follow the order of target.targets.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAROVIO
{
    /// <summary>
    /// Lists the targets with one tick for showing each on the profile and one for showing it
    /// in the track view.
    /// </summary>
    class frmTarget : Form
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private DataGridView grdTargets;
        private DataGridViewTextBoxColumn colIndex;
        private DataGridViewTextBoxColumn colName;
        private DataGridViewCheckBoxColumn colDisplay;
        private DataGridViewCheckBoxColumn colTracks;
        private FlowLayoutPanel pnlButtons;
        private Button btnOK;
        private Button btnCancel;

        public frmTarget()
        {
            // This must run first because it creates the controls whose designer texts the
            // following lines replace with strings from Defines.msg.
            InitializeComponent();
            this.Text = Defines.msg["IDS_UI_TGTITLE"];
            colIndex.HeaderText = Defines.msg["IDS_UI_TGINDEX"];
            colName.HeaderText = Defines.msg["IDS_UI_TGTITLE1"];
            colDisplay.HeaderText = Defines.msg["IDS_UI_TGVISIBLEDISP"];
            colTracks.HeaderText = Defines.msg["IDS_UI_TGVISIBLETRACKS"];
            btnOK.Text = Defines.msg["IDS_UI_OK"];
            btnCancel.Text = Defines.msg["IDS_UI_CANCEL"];
        }

        public void setList(Target target)
        {
            grdTargets.Rows.Clear();
            // Row i holds targets[i], shown numbered from 1, and both ticks start from that
            // target's current visibleDisplay and visibleVT.
            for (int i = 0; i < target.targets.Count; i++)
                grdTargets.Rows.Add(i + 1, target.targets[i].name, target.targets[i].visibleDisplay, target.targets[i].visibleVT);
        }

        public void getValues(out bool[] eventsDisplay, out bool[] showTargets)
        {
            // The row count equals the target count of the last setList because the grid allows no
            // added or deleted rows, so no empty new row is counted.
            eventsDisplay = new bool[grdTargets.Rows.Count];
            showTargets = new bool[grdTargets.Rows.Count];
            for (int i = 0; i < grdTargets.Rows.Count; i++)
            {
                // Cell 2 is the display tick and cell 3 the tracks tick, following the column
                // order set in InitializeComponent.
                eventsDisplay[i] = (bool)grdTargets.Rows[i].Cells[2].Value;
                showTargets[i] = (bool)grdTargets.Rows[i].Cells[3].Value;
            }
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
            this.grdTargets = new DataGridView();
            this.colIndex = new DataGridViewTextBoxColumn();
            this.colName = new DataGridViewTextBoxColumn();
            this.colDisplay = new DataGridViewCheckBoxColumn();
            this.colTracks = new DataGridViewCheckBoxColumn();
            this.pnlButtons = new FlowLayoutPanel();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)(this.grdTargets)).BeginInit();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.grdTargets, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnlButtons, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // grdTargets
            // 
            this.grdTargets.AllowUserToAddRows = false;
            this.grdTargets.AllowUserToDeleteRows = false;
            this.grdTargets.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.grdTargets.Columns.AddRange(new DataGridViewColumn[] { this.colIndex, this.colName, this.colDisplay, this.colTracks });
            this.grdTargets.Dock = DockStyle.Fill;
            this.grdTargets.Name = "grdTargets";
            this.grdTargets.RowHeadersVisible = false;
            this.grdTargets.TabIndex = 0;
            // 
            // colIndex
            // 
            this.colIndex.HeaderText = "#";
            this.colIndex.Name = "colIndex";
            this.colIndex.ReadOnly = true;
            // 
            // colName
            // 
            this.colName.HeaderText = "Target";
            this.colName.Name = "colName";
            this.colName.ReadOnly = true;
            // 
            // colDisplay
            // 
            this.colDisplay.HeaderText = "Visible on display";
            this.colDisplay.Name = "colDisplay";
            // 
            // colTracks
            // 
            this.colTracks.HeaderText = "Visible on tracks";
            this.colTracks.Name = "colTracks";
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
            // frmTarget
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(460, 320);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "frmTarget";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Target visibility";
            this.tableLayoutPanel1.ResumeLayout(false);
            ((ISupportInitialize)(this.grdTargets)).EndInit();
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
