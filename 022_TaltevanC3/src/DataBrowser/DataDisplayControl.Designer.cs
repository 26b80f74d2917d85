namespace Taltevan.C3.DataBrowser
{
    partial class DataDisplayControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DataDisplayControl));
            this.panelControls = new System.Windows.Forms.Panel();
            this.statusStrip = new System.Windows.Forms.StatusStrip();
            this.labelStatus = new System.Windows.Forms.ToolStripStatusLabel();
            this.buttonDeleteAll = new System.Windows.Forms.ToolStripButton();
            this.buttonPlot = new System.Windows.Forms.ToolStripButton();
            this.buttonTable = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.statusStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControls
            // 
            this.panelControls.AllowDrop = true;
            this.panelControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControls.Location = new System.Drawing.Point(0, 0);
            this.panelControls.Name = "panelControls";
            this.panelControls.Size = new System.Drawing.Size(660, 427);
            this.panelControls.TabIndex = 3;
            this.panelControls.Resize += new System.EventHandler(this.panelControls_Resize);
            // 
            // statusStrip
            // 
            this.statusStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.labelStatus,
            this.buttonPlot,
            this.buttonTable,
            this.toolStripSeparator1,
            this.buttonDeleteAll});
            this.statusStrip.Location = new System.Drawing.Point(0, 427);
            this.statusStrip.Name = "statusStrip";
            this.statusStrip.Size = new System.Drawing.Size(660, 23);
            this.statusStrip.SizingGrip = false;
            this.statusStrip.TabIndex = 0;
            // 
            // labelStatus
            // 
            this.labelStatus.AutoSize = false;
            this.labelStatus.BackColor = System.Drawing.Color.LemonChiffon;
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.Size = new System.Drawing.Size(456, 17);
            this.labelStatus.Spring = true;
            this.labelStatus.Text = "toolStripStatusLabel1";
            this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // buttonDeleteAll
            // 
            this.buttonDeleteAll.Image = ((System.Drawing.Image)(resources.GetObject("buttonDeleteAll.Image")));
            this.buttonDeleteAll.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.buttonDeleteAll.Name = "buttonDeleteAll";
            this.buttonDeleteAll.Size = new System.Drawing.Size(54, 20);
            this.buttonDeleteAll.Text = "Clear";
            this.buttonDeleteAll.Click += new System.EventHandler(this.buttonDeleteAll_Click);
            // 
            // buttonPlot
            // 
            this.buttonPlot.Image = ((System.Drawing.Image)(resources.GetObject("buttonPlot.Image")));
            this.buttonPlot.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.buttonPlot.Name = "buttonPlot";
            this.buttonPlot.Size = new System.Drawing.Size(48, 20);
            this.buttonPlot.Text = "Plot";
            this.buttonPlot.Click += new System.EventHandler(this.buttonPlot_Click);
            // 
            // buttonTable
            // 
            this.buttonTable.Image = ((System.Drawing.Image)(resources.GetObject("buttonTable.Image")));
            this.buttonTable.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.buttonTable.Name = "buttonTable";
            this.buttonTable.Size = new System.Drawing.Size(56, 21);
            this.buttonTable.Text = "Table";
            this.buttonTable.Click += new System.EventHandler(this.buttonTable_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 23);
            // 
            // DataDisplayControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControls);
            this.Controls.Add(this.statusStrip);
            this.Name = "DataDisplayControl";
            this.Size = new System.Drawing.Size(660, 450);
            this.Load += new System.EventHandler(this.DataDisplayControl_Load);
            this.statusStrip.ResumeLayout(false);
            this.statusStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Panel panelControls;
        private System.Windows.Forms.StatusStrip statusStrip;
        private System.Windows.Forms.ToolStripStatusLabel labelStatus;
        private System.Windows.Forms.ToolStripButton buttonDeleteAll;
        private System.Windows.Forms.ToolStripButton buttonPlot;
        private System.Windows.Forms.ToolStripButton buttonTable;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
    }
}
