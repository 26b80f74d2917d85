namespace Taltevan.C3
{
	partial class CustomOutputForm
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CustomOutputForm));
			this.toolStrip1 = new System.Windows.Forms.ToolStrip();
			this.buttonTest = new System.Windows.Forms.ToolStripButton();
			this.buttonOpen = new System.Windows.Forms.ToolStripButton();
			this.buttonSave = new System.Windows.Forms.ToolStripButton();
			this.openFileDialog = new System.Windows.Forms.OpenFileDialog();
			this.customOutputEditor = new Taltevan.C3.ToolsControls.CustomOutputEditorControl();
			this.toolStrip1.SuspendLayout();
			this.SuspendLayout();
			// 
			// toolStrip1
			// 
			this.toolStrip1.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.buttonTest,
			this.buttonOpen,
			this.buttonSave});
			this.toolStrip1.Location = new System.Drawing.Point(0, 0);
			this.toolStrip1.Name = "toolStrip1";
			this.toolStrip1.Size = new System.Drawing.Size(1118, 25);
			this.toolStrip1.TabIndex = 0;
			this.toolStrip1.Text = "toolStrip1";
			// 
			// buttonTest
			// 
			this.buttonTest.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
			this.buttonTest.Image = ((System.Drawing.Image)(resources.GetObject("buttonTest.Image")));
			this.buttonTest.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonTest.Name = "buttonTest";
			this.buttonTest.Size = new System.Drawing.Size(111, 22);
			this.buttonTest.Text = "Program && Test";
			this.buttonTest.ToolTipText = "Program the system output and run test data acquisition for 2 samples.";
			this.buttonTest.Click += new System.EventHandler(this.buttonTest_Click);
			// 
			// buttonOpen
			// 
			this.buttonOpen.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonOpen.Image = ((System.Drawing.Image)(resources.GetObject("buttonOpen.Image")));
			this.buttonOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonOpen.Name = "buttonOpen";
			this.buttonOpen.Size = new System.Drawing.Size(23, 22);
			this.buttonOpen.Text = "Open template";
			this.buttonOpen.Click += new System.EventHandler(this.buttonOpen_Click);
			// 
			// buttonSave
			// 
			this.buttonSave.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
			this.buttonSave.Image = ((System.Drawing.Image)(resources.GetObject("buttonSave.Image")));
			this.buttonSave.ImageTransparentColor = System.Drawing.Color.Magenta;
			this.buttonSave.Name = "buttonSave";
			this.buttonSave.Size = new System.Drawing.Size(23, 22);
			this.buttonSave.Text = "Save template";
			this.buttonSave.Click += new System.EventHandler(this.buttonSave_Click);
			// 
			// openFileDialog
			// 
			this.openFileDialog.DefaultExt = "txt";
			this.openFileDialog.Filter = "\"Text files (*.txt)|*.txt";
			this.openFileDialog.Title = "Select output template";
			// 
			// customOutputEditor
			// 
			this.customOutputEditor.DataSession = null;
			this.customOutputEditor.Dock = System.Windows.Forms.DockStyle.Fill;
			this.customOutputEditor.Location = new System.Drawing.Point(0, 25);
			this.customOutputEditor.Name = "customOutputEditor";
			this.customOutputEditor.Size = new System.Drawing.Size(1118, 519);
			this.customOutputEditor.TabIndex = 2;
			// 
			// CustomOutputForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(1118, 544);
			this.Controls.Add(this.customOutputEditor);
			this.Controls.Add(this.toolStrip1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
			this.Name = "CustomOutputForm";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Custom output format";
			this.Load += new System.EventHandler(this.CustomOutputForm_Load);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private System.Windows.Forms.ToolStrip toolStrip1;
		private System.Windows.Forms.ToolStripButton buttonTest;
		private System.Windows.Forms.ToolStripButton buttonOpen;
		private System.Windows.Forms.ToolStripButton buttonSave;
		private System.Windows.Forms.OpenFileDialog openFileDialog;
		private Taltevan.C3.ToolsControls.CustomOutputEditorControl customOutputEditor;
	}
}
