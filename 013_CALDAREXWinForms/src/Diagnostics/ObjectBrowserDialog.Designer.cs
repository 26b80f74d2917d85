namespace CALDAREX.WinForms.Diagnostics
{
    partial class ObjectBrowserDialog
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.objectBrowserControl = new CALDAREX.WinForms.Diagnostics.ObjectBrowserControl();
            this.SuspendLayout();
            // 
            // objectBrowserControl
            // 
            this.objectBrowserControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.objectBrowserControl.Location = new System.Drawing.Point(0, 0);
            this.objectBrowserControl.Margin = new System.Windows.Forms.Padding(2);
            this.objectBrowserControl.Modified = false;
            this.objectBrowserControl.Name = "objectBrowserControl";
            this.objectBrowserControl.ReadOnly = false;
            this.objectBrowserControl.SelectedObject = null;
            this.objectBrowserControl.Size = new System.Drawing.Size(490, 478);
            this.objectBrowserControl.TabIndex = 0;
            // 
            // ObjectBrowserDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(490, 478);
            this.Controls.Add(this.objectBrowserControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Margin = new System.Windows.Forms.Padding(2);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ObjectBrowserDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "ObjectBrowserDialog";
            this.ResumeLayout(false);

        }

        #endregion

        private ObjectBrowserControl objectBrowserControl;
    }
}
