using System;
using System.Windows.Forms;
namespace Taltevan.C3.SetupControls {
	partial class VbSetupControl {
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
            this.components = new System.ComponentModel.Container();
            this.vbPingsPerBatchControl = new Taltevan.C3.SetupControls.PingsPerBatchControl();
            this.flowPanelSoundSpeed = new System.Windows.Forms.FlowLayoutPanel();
            this.label1 = new System.Windows.Forms.Label();
            this.editSoundSpeed = new System.Windows.Forms.TextBox();
            this.label14 = new System.Windows.Forms.Label();
            this.toolTip = new System.Windows.Forms.ToolTip(this.components);
            this.editCells = new System.Windows.Forms.TextBox();
            this.editCellSize = new System.Windows.Forms.TextBox();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.panelProfileSetup = new System.Windows.Forms.Panel();
            this.flowPanelSoundSpeed.SuspendLayout();
            this.panelProfileSetup.SuspendLayout();
            this.SuspendLayout();
            // 
            // vbPingsPerBatchControl
            // 
            this.vbPingsPerBatchControl.Caption = "VB-500";
            this.vbPingsPerBatchControl.Location = new System.Drawing.Point(0, 0);
            this.vbPingsPerBatchControl.Margin = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.vbPingsPerBatchControl.Name = "vbPingsPerBatchControl";
            this.vbPingsPerBatchControl.Size = new System.Drawing.Size(106, 20);
            this.vbPingsPerBatchControl.TabIndex = 14;
            this.vbPingsPerBatchControl.Value = 0;
            this.vbPingsPerBatchControl.OnValueChanged += new Taltevan.C3.SetupControls.PingsPerBatchControl.ValueChangedHandler(this.vbPingsPerBatchControl_OnValueChanged);
            // 
            // flowPanelSoundSpeed
            // 
            this.flowPanelSoundSpeed.AutoSize = true;
            this.flowPanelSoundSpeed.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowPanelSoundSpeed.Controls.Add(this.label1);
            this.flowPanelSoundSpeed.Controls.Add(this.editSoundSpeed);
            this.flowPanelSoundSpeed.Controls.Add(this.label14);
            this.flowPanelSoundSpeed.Location = new System.Drawing.Point(110, 22);
            this.flowPanelSoundSpeed.Margin = new System.Windows.Forms.Padding(1);
            this.flowPanelSoundSpeed.Name = "flowPanelSoundSpeed";
            this.flowPanelSoundSpeed.Size = new System.Drawing.Size(157, 20);
            this.flowPanelSoundSpeed.TabIndex = 15;
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(0, 0);
            this.label1.Margin = new System.Windows.Forms.Padding(0);
            this.label1.Name = "label1";
            this.label1.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.label1.Size = new System.Drawing.Size(101, 18);
            this.label1.TabIndex = 3;
            this.label1.Text = "Fixed sound speed";
            this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // editSoundSpeed
            // 
            this.editSoundSpeed.Location = new System.Drawing.Point(101, 0);
            this.editSoundSpeed.Margin = new System.Windows.Forms.Padding(0);
            this.editSoundSpeed.Name = "editSoundSpeed";
            this.editSoundSpeed.Size = new System.Drawing.Size(31, 20);
            this.editSoundSpeed.TabIndex = 4;
            this.editSoundSpeed.Text = "8888";
            this.editSoundSpeed.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toolTip.SetToolTip(this.editSoundSpeed, "Fixed sound speed to be used for range computations.\r\n0 - use the system sound sp" +
                    "eed\r\n");
            // 
            // label14
            // 
            this.label14.Location = new System.Drawing.Point(132, 0);
            this.label14.Margin = new System.Windows.Forms.Padding(0);
            this.label14.Name = "label14";
            this.label14.Size = new System.Drawing.Size(25, 19);
            this.label14.TabIndex = 5;
            this.label14.Text = "m/s";
            this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // toolTip
            // 
            this.toolTip.AutomaticDelay = 250;
            this.toolTip.AutoPopDelay = 10000;
            this.toolTip.InitialDelay = 100;
            this.toolTip.IsBalloon = true;
            this.toolTip.ReshowDelay = 50;
            this.toolTip.ShowAlways = true;
            // 
            // editCells
            // 
            this.editCells.Location = new System.Drawing.Point(82, 0);
            this.editCells.Margin = new System.Windows.Forms.Padding(0);
            this.editCells.MaxLength = 3;
            this.editCells.Name = "editCells";
            this.editCells.Size = new System.Drawing.Size(25, 20);
            this.editCells.TabIndex = 3;
            this.editCells.Text = "888";
            this.editCells.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toolTip.SetToolTip(this.editCells, "Number of cells in the amplitude profile.\r\n0 - disable amplitude profile.");
            this.editCells.TextChanged += new System.EventHandler(this.editCells_TextChanged);
            // 
            // editCellSize
            // 
            this.editCellSize.Location = new System.Drawing.Point(119, 0);
            this.editCellSize.Margin = new System.Windows.Forms.Padding(0);
            this.editCellSize.MaxLength = 4;
            this.editCellSize.Name = "editCellSize";
            this.editCellSize.Size = new System.Drawing.Size(31, 20);
            this.editCellSize.TabIndex = 5;
            this.editCellSize.Text = "8888";
            this.editCellSize.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            this.toolTip.SetToolTip(this.editCellSize, "Cell size in meters.\r\n");
            // 
            // label3
            // 
            this.label3.Location = new System.Drawing.Point(53, 0);
            this.label3.Margin = new System.Windows.Forms.Padding(0);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(29, 19);
            this.label3.TabIndex = 2;
            this.label3.Text = "Cells";
            this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(107, 0);
            this.label4.Margin = new System.Windows.Forms.Padding(0);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(12, 19);
            this.label4.TabIndex = 4;
            this.label4.Text = "x";
            this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // label5
            // 
            this.label5.Location = new System.Drawing.Point(150, 0);
            this.label5.Margin = new System.Windows.Forms.Padding(0);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(24, 19);
            this.label5.TabIndex = 6;
            this.label5.Text = "m";
            this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // panelProfileSetup
            // 
            this.panelProfileSetup.Controls.Add(this.label3);
            this.panelProfileSetup.Controls.Add(this.editCells);
            this.panelProfileSetup.Controls.Add(this.label5);
            this.panelProfileSetup.Controls.Add(this.label4);
            this.panelProfileSetup.Controls.Add(this.editCellSize);
            this.panelProfileSetup.Location = new System.Drawing.Point(110, 0);
            this.panelProfileSetup.Margin = new System.Windows.Forms.Padding(0);
            this.panelProfileSetup.Name = "panelProfileSetup";
            this.panelProfileSetup.Size = new System.Drawing.Size(167, 20);
            this.panelProfileSetup.TabIndex = 16;
            // 
            // VbSetupControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.panelProfileSetup);
            this.Controls.Add(this.flowPanelSoundSpeed);
            this.Controls.Add(this.vbPingsPerBatchControl);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "VbSetupControl";
            this.Size = new System.Drawing.Size(286, 44);
            this.flowPanelSoundSpeed.ResumeLayout(false);
            this.flowPanelSoundSpeed.PerformLayout();
            this.panelProfileSetup.ResumeLayout(false);
            this.panelProfileSetup.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}

        #endregion

        private PingsPerBatchControl vbPingsPerBatchControl;
        private System.Windows.Forms.FlowLayoutPanel flowPanelSoundSpeed;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox editSoundSpeed;
        private System.Windows.Forms.Label label14;
        private ToolTip toolTip;
        private Label label3;
        private TextBox editCells;
        private Label label4;
        private TextBox editCellSize;
        private Label label5;
        private Panel panelProfileSetup;
    }
}
