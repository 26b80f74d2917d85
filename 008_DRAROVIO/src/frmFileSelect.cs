/*
 * Checklist dialog: the caller loads entries with setList, shows it, then reads the ticked ones
 * back via getFiles; captions are localized after the designer layout is built, and one click
 * toggles a tick.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace DRAROVIO
{
    /// <summary>
    /// Dialog listing the project's SEG-Y files; the ticked ones are returned by getFiles.
    /// </summary>
    public class frmFileSelect : Form
    {
        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private CheckedListBox lstFiles;
        private FlowLayoutPanel pnlButtons;
        private Button btnOK;
        private Button btnCancel;

        public frmFileSelect()
        {
            InitializeComponent();
            this.Text = Defines.msg["IDS_UI_FSTITLE"];
            btnOK.Text = Defines.msg["IDS_UI_OK"];
            btnCancel.Text = Defines.msg["IDS_UI_CANCEL"];
        }

        public void setList(List<string> files)
        {
            // Clearing first makes a repeated call replace the entries instead of appending to
            // them.
            lstFiles.Items.Clear();
            foreach (string f in files)
                lstFiles.Items.Add(f);
        }

        public string[] getFiles()
        {
            // Returns the ticked items' text in list order, or an empty array when nothing is
            // ticked.
            return lstFiles.CheckedItems.Cast<object>().Select(o => o.ToString()).ToArray();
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
            this.lstFiles = new CheckedListBox();
            this.pnlButtons = new FlowLayoutPanel();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.tableLayoutPanel1.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lstFiles, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnlButtons, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 36F));
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // lstFiles
            // 
            this.lstFiles.CheckOnClick = true;
            this.lstFiles.Dock = DockStyle.Fill;
            this.lstFiles.Name = "lstFiles";
            this.lstFiles.TabIndex = 0;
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
            // frmFileSelect
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(400, 300);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "frmFileSelect";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select files";
            this.tableLayoutPanel1.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
