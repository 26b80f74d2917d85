namespace Taltevan.C3.ComputedData.AdpData
{
    partial class FormDataProcessingSetup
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
            this.panelPlotProperties = new System.Windows.Forms.Panel();
            this.textBoxMagDec = new System.Windows.Forms.TextBox();
            this.label1 = new System.Windows.Forms.Label();
            this.buttonOk = new System.Windows.Forms.Button();
            this.chkUseMultiProcessing = new System.Windows.Forms.CheckBox();
            this.panelPlotProperties.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelPlotProperties
            // 
            this.panelPlotProperties.Controls.Add(this.chkUseMultiProcessing);
            this.panelPlotProperties.Controls.Add(this.textBoxMagDec);
            this.panelPlotProperties.Controls.Add(this.label1);
            this.panelPlotProperties.Location = new System.Drawing.Point(4, 4);
            this.panelPlotProperties.Margin = new System.Windows.Forms.Padding(0);
            this.panelPlotProperties.Name = "panelPlotProperties";
            this.panelPlotProperties.Size = new System.Drawing.Size(211, 60);
            this.panelPlotProperties.TabIndex = 4;
            // 
            // textBoxMagDec
            // 
            this.textBoxMagDec.Location = new System.Drawing.Point(146, 3);
            this.textBoxMagDec.Name = "textBoxMagDec";
            this.textBoxMagDec.Size = new System.Drawing.Size(58, 20);
            this.textBoxMagDec.TabIndex = 1;
            this.textBoxMagDec.TextAlign = System.Windows.Forms.HorizontalAlignment.Right;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(4, 7);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(132, 13);
            this.label1.TabIndex = 7;
            this.label1.Text = "Magnetic declination (deg)";
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonOk.Location = new System.Drawing.Point(83, 72);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(66, 23);
            this.buttonOk.TabIndex = 5;
            this.buttonOk.Text = "OK";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // chkUseMultiProcessing
            // 
            this.chkUseMultiProcessing.AutoSize = true;
            this.chkUseMultiProcessing.Location = new System.Drawing.Point(8, 34);
            this.chkUseMultiProcessing.Name = "chkUseMultiProcessing";
            this.chkUseMultiProcessing.Size = new System.Drawing.Size(147, 17);
            this.chkUseMultiProcessing.TabIndex = 10;
            this.chkUseMultiProcessing.Text = "Use multi-core processing";
            this.chkUseMultiProcessing.UseVisualStyleBackColor = true;
            // 
            // FormDataProcessingSetup
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonOk;
            this.ClientSize = new System.Drawing.Size(220, 100);
            this.Controls.Add(this.panelPlotProperties);
            this.Controls.Add(this.buttonOk);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FormDataProcessingSetup";
            this.Text = "Data processing setup";
            this.panelPlotProperties.ResumeLayout(false);
            this.panelPlotProperties.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Panel panelPlotProperties;
        private System.Windows.Forms.TextBox textBoxMagDec;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.CheckBox chkUseMultiProcessing;
    }
}
