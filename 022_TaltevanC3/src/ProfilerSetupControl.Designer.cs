namespace Taltevan.C3
{
	partial class ProfilerSetupControl
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.editBD = new System.Windows.Forms.TextBox();
			this.editCells = new System.Windows.Forms.TextBox();
			this.editCellSize = new System.Windows.Forms.TextBox();
			this.flowPanelProfileSetup = new System.Windows.Forms.FlowLayoutPanel();
			this.toolTip = new System.Windows.Forms.ToolTip(this.components);
			this.pingsPerBatchControl = new Taltevan.C3.PingsPerBatchControl();
			this.flowPanelProfileSetup.SuspendLayout();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(0, 0);
			this.label1.Margin = new System.Windows.Forms.Padding(0);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(22, 19);
			this.label1.TabIndex = 0;
			this.label1.Text = "BD";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(53, 0);
			this.label2.Margin = new System.Windows.Forms.Padding(0);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(29, 19);
			this.label2.TabIndex = 2;
			this.label2.Text = "Cells";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(107, 0);
			this.label3.Margin = new System.Windows.Forms.Padding(0);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(12, 19);
			this.label3.TabIndex = 4;
			this.label3.Text = "x";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(150, 0);
			this.label4.Margin = new System.Windows.Forms.Padding(0);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(24, 19);
			this.label4.TabIndex = 6;
			this.label4.Text = "m";
			this.label4.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// editBD
			// 
			this.editBD.BackColor = System.Drawing.Color.Bisque;
			this.editBD.Location = new System.Drawing.Point(22, 0);
			this.editBD.Margin = new System.Windows.Forms.Padding(0);
			this.editBD.MaxLength = 4;
			this.editBD.Name = "editBD";
			this.editBD.Size = new System.Drawing.Size(31, 20);
			this.editBD.TabIndex = 1;
			this.editBD.Text = "8888";
			this.editBD.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
			this.toolTip.SetToolTip(this.editBD, "Blanking distance in meters.");
			this.editBD.TextChanged += new System.EventHandler(this.edit_TextChanged);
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
			this.toolTip.SetToolTip(this.editCells, "Number of cells in the velocity profile.");
			this.editCells.TextChanged += new System.EventHandler(this.edit_TextChanged);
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
			this.editCellSize.TextChanged += new System.EventHandler(this.edit_TextChanged);
			// 
			// flowPanelProfileSetup
			// 
			this.flowPanelProfileSetup.AutoSize = true;
			this.flowPanelProfileSetup.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.flowPanelProfileSetup.Controls.Add(this.label1);
			this.flowPanelProfileSetup.Controls.Add(this.editBD);
			this.flowPanelProfileSetup.Controls.Add(this.label2);
			this.flowPanelProfileSetup.Controls.Add(this.editCells);
			this.flowPanelProfileSetup.Controls.Add(this.label3);
			this.flowPanelProfileSetup.Controls.Add(this.editCellSize);
			this.flowPanelProfileSetup.Controls.Add(this.label4);
			this.flowPanelProfileSetup.Location = new System.Drawing.Point(110, 0);
			this.flowPanelProfileSetup.Margin = new System.Windows.Forms.Padding(1);
			this.flowPanelProfileSetup.Name = "flowPanelProfileSetup";
			this.flowPanelProfileSetup.Size = new System.Drawing.Size(174, 20);
			this.flowPanelProfileSetup.TabIndex = 10;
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
			// pingsPerBatchControl
			// 
			this.pingsPerBatchControl.Caption = "WB-9999";
			this.pingsPerBatchControl.Location = new System.Drawing.Point(0, 0);
			this.pingsPerBatchControl.Margin = new System.Windows.Forms.Padding(0);
			this.pingsPerBatchControl.Name = "pingsPerBatchControl";
			this.pingsPerBatchControl.Size = new System.Drawing.Size(106, 20);
			this.pingsPerBatchControl.TabIndex = 0;
			this.pingsPerBatchControl.Value = 99;
			this.pingsPerBatchControl.OnValueChanged += new Taltevan.C3.PingsPerBatchControl.ValueChangedHandler(this.pingsPerBatchControl_OnValueChanged);
			// 
			// ProfilerSetupControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoSize = true;
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.pingsPerBatchControl);
			this.Controls.Add(this.flowPanelProfileSetup);
			this.Margin = new System.Windows.Forms.Padding(0);
			this.Name = "ProfilerSetupControl";
			this.Size = new System.Drawing.Size(285, 21);
			this.flowPanelProfileSetup.ResumeLayout(false);
			this.flowPanelProfileSetup.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.TextBox editBD;
		private System.Windows.Forms.TextBox editCells;
		private System.Windows.Forms.TextBox editCellSize;
		private System.Windows.Forms.FlowLayoutPanel flowPanelProfileSetup;
		private PingsPerBatchControl pingsPerBatchControl;
		private System.Windows.Forms.ToolTip toolTip;
	}
}
