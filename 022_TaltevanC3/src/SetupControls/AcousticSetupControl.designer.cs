namespace Taltevan.C3.SetupControls {
	partial class AcousticSetupControl {
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AcousticSetupControl));
			this.flowLayoutPanel1 = new System.Windows.Forms.FlowLayoutPanel();
			this.toolStripAcousticSetup = new System.Windows.Forms.ToolStrip();
			this.toolStripLabel2 = new System.Windows.Forms.ToolStripLabel();
			this.icAdpSetupControl0 = new Taltevan.C3.SetupControls.AdpSetupControl();
			this.icAdpSetupControl1 = new Taltevan.C3.SetupControls.AdpSetupControl();
			this.pcAdpSetupControl0 = new Taltevan.C3.SetupControls.PcAdpSetupControl();
			this.pcAdpSetupControl1 = new Taltevan.C3.SetupControls.PcAdpSetupControl();
			this.btSetupControl0 = new Taltevan.C3.SetupControls.BtSetupControl();
			this.btSetupControl1 = new Taltevan.C3.SetupControls.BtSetupControl();
			this.vbSetupControl0 = new Taltevan.C3.SetupControls.VbSetupControl();
			this.vbSetupControl1 = new Taltevan.C3.SetupControls.VbSetupControl();
			this.esSetupControl = new Taltevan.C3.SetupControls.EsSetupControl();
			this.flexProfilerSetupControl = new Taltevan.C3.SetupControls.FlexProfilerSetupControl();
			this.flowLayoutPanel1.SuspendLayout();
			this.toolStripAcousticSetup.SuspendLayout();
			this.SuspendLayout();
			// 
			// flowLayoutPanel1
			// 
			this.flowLayoutPanel1.AutoSize = true;
			this.flowLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.flowLayoutPanel1.Controls.Add(this.toolStripAcousticSetup);
			this.flowLayoutPanel1.Controls.Add(this.icAdpSetupControl0);
			this.flowLayoutPanel1.Controls.Add(this.icAdpSetupControl1);
			this.flowLayoutPanel1.Controls.Add(this.pcAdpSetupControl0);
			this.flowLayoutPanel1.Controls.Add(this.pcAdpSetupControl1);
			this.flowLayoutPanel1.Controls.Add(this.btSetupControl0);
			this.flowLayoutPanel1.Controls.Add(this.btSetupControl1);
			this.flowLayoutPanel1.Controls.Add(this.vbSetupControl0);
			this.flowLayoutPanel1.Controls.Add(this.vbSetupControl1);
			this.flowLayoutPanel1.Controls.Add(this.esSetupControl);
			this.flowLayoutPanel1.Controls.Add(this.flexProfilerSetupControl);
			this.flowLayoutPanel1.FlowDirection = System.Windows.Forms.FlowDirection.TopDown;
			this.flowLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.flowLayoutPanel1.Name = "flowLayoutPanel1";
			this.flowLayoutPanel1.Size = new System.Drawing.Size(291, 571);
			this.flowLayoutPanel1.TabIndex = 0;
			this.flowLayoutPanel1.WrapContents = false;
			// 
			// toolStripAcousticSetup
			// 
			this.toolStripAcousticSetup.AutoSize = false;
			this.toolStripAcousticSetup.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.toolStripAcousticSetup.GripMargin = new System.Windows.Forms.Padding(0);
			this.toolStripAcousticSetup.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStripAcousticSetup.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripLabel2});
			this.toolStripAcousticSetup.Location = new System.Drawing.Point(0, 0);
			this.toolStripAcousticSetup.Name = "toolStripAcousticSetup";
			this.toolStripAcousticSetup.Size = new System.Drawing.Size(291, 22);
			this.toolStripAcousticSetup.Stretch = true;
			this.toolStripAcousticSetup.TabIndex = 24;
			this.toolStripAcousticSetup.Text = "toolStrip2";
			// 
			// toolStripLabel2
			// 
			this.toolStripLabel2.ForeColor = System.Drawing.SystemColors.ControlText;
			this.toolStripLabel2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripLabel2.Image")));
			this.toolStripLabel2.Name = "toolStripLabel2";
			this.toolStripLabel2.Size = new System.Drawing.Size(106, 19);
			this.toolStripLabel2.Text = "Acoustic setup";
			// 
			// icAdpSetupControl0
			// 
			this.icAdpSetupControl0.AutoSize = true;
			this.icAdpSetupControl0.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.icAdpSetupControl0.CfgIndex = ((uint)(0u));
			this.icAdpSetupControl0.CfgPreffix = "Adp";
			this.icAdpSetupControl0.Location = new System.Drawing.Point(0, 22);
			this.icAdpSetupControl0.Margin = new System.Windows.Forms.Padding(0);
			this.icAdpSetupControl0.Name = "icAdpSetupControl0";
			this.icAdpSetupControl0.RealtimeSession = null;
			this.icAdpSetupControl0.Size = new System.Drawing.Size(285, 21);
			this.icAdpSetupControl0.TabIndex = 16;
			// 
			// icAdpSetupControl1
			// 
			this.icAdpSetupControl1.AutoSize = true;
			this.icAdpSetupControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.icAdpSetupControl1.CfgIndex = ((uint)(1u));
			this.icAdpSetupControl1.CfgPreffix = "Adp";
			this.icAdpSetupControl1.Location = new System.Drawing.Point(0, 43);
			this.icAdpSetupControl1.Margin = new System.Windows.Forms.Padding(0);
			this.icAdpSetupControl1.Name = "icAdpSetupControl1";
			this.icAdpSetupControl1.RealtimeSession = null;
			this.icAdpSetupControl1.Size = new System.Drawing.Size(285, 21);
			this.icAdpSetupControl1.TabIndex = 17;
			// 
			// pcAdpSetupControl0
			// 
			this.pcAdpSetupControl0.AutoSize = true;
			this.pcAdpSetupControl0.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.pcAdpSetupControl0.CfgIndex = ((uint)(0u));
			this.pcAdpSetupControl0.Location = new System.Drawing.Point(0, 64);
			this.pcAdpSetupControl0.Margin = new System.Windows.Forms.Padding(0);
			this.pcAdpSetupControl0.Name = "pcAdpSetupControl0";
			this.pcAdpSetupControl0.RealtimeSession = null;
			this.pcAdpSetupControl0.Size = new System.Drawing.Size(285, 44);
			this.pcAdpSetupControl0.TabIndex = 18;
			// 
			// pcAdpSetupControl1
			// 
			this.pcAdpSetupControl1.AutoSize = true;
			this.pcAdpSetupControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.pcAdpSetupControl1.CfgIndex = ((uint)(1u));
			this.pcAdpSetupControl1.Location = new System.Drawing.Point(0, 108);
			this.pcAdpSetupControl1.Margin = new System.Windows.Forms.Padding(0);
			this.pcAdpSetupControl1.Name = "pcAdpSetupControl1";
			this.pcAdpSetupControl1.RealtimeSession = null;
			this.pcAdpSetupControl1.Size = new System.Drawing.Size(285, 44);
			this.pcAdpSetupControl1.TabIndex = 19;
			// 
			// btSetupControl0
			// 
			this.btSetupControl0.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btSetupControl0.CfgIndex = ((uint)(0u));
			this.btSetupControl0.Location = new System.Drawing.Point(0, 152);
			this.btSetupControl0.Margin = new System.Windows.Forms.Padding(0);
			this.btSetupControl0.Name = "btSetupControl0";
			this.btSetupControl0.RealtimeSession = null;
			this.btSetupControl0.Size = new System.Drawing.Size(285, 44);
			this.btSetupControl0.TabIndex = 20;
			// 
			// btSetupControl1
			// 
			this.btSetupControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.btSetupControl1.CfgIndex = ((uint)(1u));
			this.btSetupControl1.Location = new System.Drawing.Point(0, 196);
			this.btSetupControl1.Margin = new System.Windows.Forms.Padding(0);
			this.btSetupControl1.Name = "btSetupControl1";
			this.btSetupControl1.RealtimeSession = null;
			this.btSetupControl1.Size = new System.Drawing.Size(285, 44);
			this.btSetupControl1.TabIndex = 21;
			// 
			// vbSetupControl0
			// 
			this.vbSetupControl0.AutoSize = true;
			this.vbSetupControl0.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.vbSetupControl0.CfgIndex = ((uint)(0u));
			this.vbSetupControl0.Location = new System.Drawing.Point(0, 240);
			this.vbSetupControl0.Margin = new System.Windows.Forms.Padding(0);
			this.vbSetupControl0.Name = "vbSetupControl0";
			this.vbSetupControl0.RealtimeSession = null;
			this.vbSetupControl0.Size = new System.Drawing.Size(277, 42);
			this.vbSetupControl0.TabIndex = 22;
			// 
			// vbSetupControl1
			// 
			this.vbSetupControl1.AutoSize = true;
			this.vbSetupControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.vbSetupControl1.CfgIndex = ((uint)(1u));
			this.vbSetupControl1.Location = new System.Drawing.Point(0, 282);
			this.vbSetupControl1.Margin = new System.Windows.Forms.Padding(0);
			this.vbSetupControl1.Name = "vbSetupControl1";
			this.vbSetupControl1.RealtimeSession = null;
			this.vbSetupControl1.Size = new System.Drawing.Size(277, 42);
			this.vbSetupControl1.TabIndex = 25;
			// 
			// esSetupControl
			// 
			this.esSetupControl.AutoSize = true;
			this.esSetupControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.esSetupControl.Location = new System.Drawing.Point(0, 324);
			this.esSetupControl.Margin = new System.Windows.Forms.Padding(0);
			this.esSetupControl.Name = "esSetupControl";
			this.esSetupControl.RealtimeSession = null;
			this.esSetupControl.Size = new System.Drawing.Size(266, 20);
			this.esSetupControl.TabIndex = 23;
			// 
			// flexProfilerSetupControl
			// 
			this.flexProfilerSetupControl.Font = new System.Drawing.Font("Microsoft Sans Serif", 8F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.flexProfilerSetupControl.Location = new System.Drawing.Point(3, 348);
			this.flexProfilerSetupControl.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.flexProfilerSetupControl.Name = "flexProfilerSetupControl";
			this.flexProfilerSetupControl.RealtimeSession = null;
			this.flexProfilerSetupControl.Size = new System.Drawing.Size(285, 219);
			this.flexProfilerSetupControl.TabIndex = 26;
			// 
			// AcousticSetupControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.flowLayoutPanel1);
			this.Name = "AcousticSetupControl";
			this.Size = new System.Drawing.Size(294, 574);
			this.flowLayoutPanel1.ResumeLayout(false);
			this.flowLayoutPanel1.PerformLayout();
			this.toolStripAcousticSetup.ResumeLayout(false);
			this.toolStripAcousticSetup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.FlowLayoutPanel flowLayoutPanel1;
		private System.Windows.Forms.ToolStrip toolStripAcousticSetup;
		private System.Windows.Forms.ToolStripLabel toolStripLabel2;
		private AdpSetupControl icAdpSetupControl0;
		private EsSetupControl esSetupControl;
		private VbSetupControl vbSetupControl1;
		private VbSetupControl vbSetupControl0;
		private BtSetupControl btSetupControl1;
		private BtSetupControl btSetupControl0;
		private PcAdpSetupControl pcAdpSetupControl1;
		private PcAdpSetupControl pcAdpSetupControl0;
		private AdpSetupControl icAdpSetupControl1;
        private FlexProfilerSetupControl flexProfilerSetupControl;
	}
}
