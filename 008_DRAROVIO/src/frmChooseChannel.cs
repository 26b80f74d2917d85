/*
 * Shows a window with one button per channel number passed to setChannels and records which one
 * was pressed. Each button carries DialogResult.OK, and its click handler stores a zero-based
 * index taken from the button's Name, which the caller reads back with getChannelIndex.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace DRAROVIO
{
    public class frmChooseChannel : Form
    {
        private int ChannelNumber;
        private int ChannelIndexStart;

        private IContainer components;
        private TableLayoutPanel tableLayoutPanel1;
        private Label lblMain;
        private FlowLayoutPanel pnlButtons;
        
        public frmChooseChannel()
        {
            InitializeComponent();

            this.Text = Defines.msg["IDS_UI_CCTITLE"];
        }

        public void setFilename(string fname)
        {
            this.Text = String.Format(Defines.msg["IDS_SELCHANNEL"], Path.GetFileName(fname));
        }

        public void setLabel(string text)
        {
            this.lblMain.Text = text;
        }

        /// <summary>
        /// Channel values become offsets from the smallest value in the list: for {3, 5} the
        /// buttons are labelled through IDS_CHANNUM with 1 and 3 and named "0" and "2". Buttons are
        /// appended to pnlButtons, so a second call adds a second set.
        /// </summary>
        public void setChannels(List<int> channels)
        {
            for (int i = 0; i < channels.Count; i++)
            {
                Button b = new Button();
                b.DialogResult = DialogResult.OK;

                // Need to work out the starting channel index;
                ChannelIndexStart = Int32.MaxValue;
                for (int c = 0; c < channels.Count; c++)
                {
                    if (channels[c] < ChannelIndexStart)
                        ChannelIndexStart = channels[c];
                } // for c

                b.Text = string.Format(Defines.msg["IDS_CHANNUM"], (channels[i] - ChannelIndexStart) + 1);
                // btnSelect_Click reads this back with int.Parse, so it must stay a bare integer.
                b.Name = string.Format("{0}",(channels[i] - ChannelIndexStart));
                b.Click += this.btnSelect_Click;

                this.pnlButtons.Controls.Add(b);
            } // for i
        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            Button sB = (Button)sender;
            this.ChannelNumber = int.Parse(sB.Name);
        }

        /// <summary>
        /// Stays 0 until a button has been clicked.
        /// </summary>
        public int getChannelIndex()
        {
            return this.ChannelNumber;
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
            this.lblMain = new Label();
            this.pnlButtons = new FlowLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblMain, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.pnlButtons, 0, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new Size(428, 96);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // lblMain
            // 
            this.lblMain.Anchor = AnchorStyles.None;
            this.lblMain.AutoSize = true;
            this.lblMain.Location = new Point(26, 18);
            this.lblMain.Name = "lblMain";
            this.lblMain.Size = new Size(375, 13);
            this.lblMain.TabIndex = 0;
            this.lblMain.Text = "There is more than 1 channel in this SEG-Y file. Select the channel to analyse.";
            this.lblMain.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // pnlButtons
            // 
            this.pnlButtons.Anchor = AnchorStyles.None;
            this.pnlButtons.AutoSize = true;
            this.pnlButtons.FlowDirection = FlowDirection.TopDown;
            this.pnlButtons.Location = new Point(214, 73);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new Size(0, 0);
            this.pnlButtons.TabIndex = 1;
            // 
            // frmChooseChannel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.AutoSize = true;
            this.ClientSize = new Size(428, 96);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "frmChooseChannel";
            this.ShowIcon = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Choose SEG-Y Channel";
            this.TopMost = true;
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
