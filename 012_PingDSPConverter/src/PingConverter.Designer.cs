namespace PingDSPConverter
{
    partial class PingConverter
    {
        private System.ComponentModel.IContainer components = null;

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
            this.buttonConvert = new System.Windows.Forms.Button();
            this.buttonOk = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.buttonFile = new System.Windows.Forms.Button();
            this.textBoxFile = new System.Windows.Forms.TextBox();
            this.labelInputFile = new System.Windows.Forms.Label();
            this.labelIniFile = new System.Windows.Forms.Label();
            this.textBoxIniFile = new System.Windows.Forms.TextBox();
            this.buttonIniFile = new System.Windows.Forms.Button();
            this.labelCurrentFile1 = new System.Windows.Forms.Label();
            this.labelCurrentFile2 = new System.Windows.Forms.Label();
            this.progressBar2 = new System.Windows.Forms.ProgressBar();
            this.labelCurrentFile4 = new System.Windows.Forms.Label();
            this.progressBar4 = new System.Windows.Forms.ProgressBar();
            this.labelCurrentFile3 = new System.Windows.Forms.Label();
            this.progressBar3 = new System.Windows.Forms.ProgressBar();
            this.labelCurrentFile6 = new System.Windows.Forms.Label();
            this.progressBar6 = new System.Windows.Forms.ProgressBar();
            this.labelCurrentFile5 = new System.Windows.Forms.Label();
            this.progressBar5 = new System.Windows.Forms.ProgressBar();
            this.labelCurrentFile8 = new System.Windows.Forms.Label();
            this.progressBar8 = new System.Windows.Forms.ProgressBar();
            this.labelCurrentFile7 = new System.Windows.Forms.Label();
            this.progressBar7 = new System.Windows.Forms.ProgressBar();
            this.groupBoxProgress = new System.Windows.Forms.GroupBox();
            this.groupBoxProgress.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonConvert
            // 
            this.buttonConvert.Location = new System.Drawing.Point(8, 99);
            this.buttonConvert.Name = "buttonConvert";
            this.buttonConvert.Size = new System.Drawing.Size(152, 31);
            this.buttonConvert.TabIndex = 0;
            this.buttonConvert.Text = "Convert";
            this.buttonConvert.UseVisualStyleBackColor = true;
            this.buttonConvert.Click += new System.EventHandler(this.buttonConvert_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Location = new System.Drawing.Point(410, 99);
            this.buttonOk.Name = "buttonOk";
            this.buttonOk.Size = new System.Drawing.Size(79, 31);
            this.buttonOk.TabIndex = 1;
            this.buttonOk.Text = "Exit";
            this.buttonOk.UseVisualStyleBackColor = true;
            this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Location = new System.Drawing.Point(236, 99);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(79, 31);
            this.buttonCancel.TabIndex = 2;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(1, 28);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(558, 11);
            this.progressBar1.TabIndex = 3;
            // 
            // buttonFile
            // 
            this.buttonFile.Location = new System.Drawing.Point(538, 67);
            this.buttonFile.Name = "buttonFile";
            this.buttonFile.Size = new System.Drawing.Size(27, 23);
            this.buttonFile.TabIndex = 4;
            this.buttonFile.Text = "...";
            this.buttonFile.UseVisualStyleBackColor = true;
            this.buttonFile.Click += new System.EventHandler(this.buttonFile_Click);
            // 
            // textBoxFile
            // 
            this.textBoxFile.Location = new System.Drawing.Point(10, 69);
            this.textBoxFile.Name = "textBoxFile";
            this.textBoxFile.ReadOnly = true;
            this.textBoxFile.Size = new System.Drawing.Size(523, 20);
            this.textBoxFile.TabIndex = 5;
            // 
            // labelInputFile
            // 
            this.labelInputFile.AutoSize = true;
            this.labelInputFile.Location = new System.Drawing.Point(7, 53);
            this.labelInputFile.Name = "labelInputFile";
            this.labelInputFile.Size = new System.Drawing.Size(53, 13);
            this.labelInputFile.TabIndex = 6;
            this.labelInputFile.Text = "Input File:";
            // 
            // labelIniFile
            // 
            this.labelIniFile.AutoSize = true;
            this.labelIniFile.Location = new System.Drawing.Point(6, 6);
            this.labelIniFile.Name = "labelIniFile";
            this.labelIniFile.Size = new System.Drawing.Size(80, 13);
            this.labelIniFile.TabIndex = 9;
            this.labelIniFile.Text = "Privotix Ini File:";
            // 
            // textBoxIniFile
            // 
            this.textBoxIniFile.Location = new System.Drawing.Point(9, 22);
            this.textBoxIniFile.Name = "textBoxIniFile";
            this.textBoxIniFile.ReadOnly = true;
            this.textBoxIniFile.Size = new System.Drawing.Size(523, 20);
            this.textBoxIniFile.TabIndex = 8;
            // 
            // buttonIniFile
            // 
            this.buttonIniFile.Location = new System.Drawing.Point(537, 20);
            this.buttonIniFile.Name = "buttonIniFile";
            this.buttonIniFile.Size = new System.Drawing.Size(27, 23);
            this.buttonIniFile.TabIndex = 7;
            this.buttonIniFile.Text = "...";
            this.buttonIniFile.UseVisualStyleBackColor = true;
            this.buttonIniFile.Click += new System.EventHandler(this.buttonIniFile_Click);
            // 
            // labelCurrentFile1
            // 
            this.labelCurrentFile1.AutoSize = true;
            this.labelCurrentFile1.Location = new System.Drawing.Point(1, 13);
            this.labelCurrentFile1.Name = "labelCurrentFile1";
            this.labelCurrentFile1.Size = new System.Drawing.Size(16, 13);
            this.labelCurrentFile1.TabIndex = 10;
            this.labelCurrentFile1.Text = "---";
            // 
            // labelCurrentFile2
            // 
            this.labelCurrentFile2.AutoSize = true;
            this.labelCurrentFile2.Location = new System.Drawing.Point(0, 45);
            this.labelCurrentFile2.Name = "labelCurrentFile2";
            this.labelCurrentFile2.Size = new System.Drawing.Size(16, 13);
            this.labelCurrentFile2.TabIndex = 12;
            this.labelCurrentFile2.Text = "---";
            this.labelCurrentFile2.Visible = false;
            // 
            // progressBar2
            // 
            this.progressBar2.Location = new System.Drawing.Point(0, 60);
            this.progressBar2.Name = "progressBar2";
            this.progressBar2.Size = new System.Drawing.Size(558, 11);
            this.progressBar2.TabIndex = 11;
            this.progressBar2.Visible = false;
            // 
            // labelCurrentFile4
            // 
            this.labelCurrentFile4.AutoSize = true;
            this.labelCurrentFile4.Location = new System.Drawing.Point(0, 109);
            this.labelCurrentFile4.Name = "labelCurrentFile4";
            this.labelCurrentFile4.Size = new System.Drawing.Size(16, 13);
            this.labelCurrentFile4.TabIndex = 16;
            this.labelCurrentFile4.Text = "---";
            this.labelCurrentFile4.Visible = false;
            // 
            // progressBar4
            // 
            this.progressBar4.Location = new System.Drawing.Point(0, 124);
            this.progressBar4.Name = "progressBar4";
            this.progressBar4.Size = new System.Drawing.Size(558, 11);
            this.progressBar4.TabIndex = 15;
            this.progressBar4.Visible = false;
            // 
            // labelCurrentFile3
            // 
            this.labelCurrentFile3.AutoSize = true;
            this.labelCurrentFile3.Location = new System.Drawing.Point(1, 77);
            this.labelCurrentFile3.Name = "labelCurrentFile3";
            this.labelCurrentFile3.Size = new System.Drawing.Size(16, 13);
            this.labelCurrentFile3.TabIndex = 14;
            this.labelCurrentFile3.Text = "---";
            this.labelCurrentFile3.Visible = false;
            // 
            // progressBar3
            // 
            this.progressBar3.Location = new System.Drawing.Point(1, 92);
            this.progressBar3.Name = "progressBar3";
            this.progressBar3.Size = new System.Drawing.Size(558, 11);
            this.progressBar3.TabIndex = 13;
            this.progressBar3.Visible = false;
            // 
            // labelCurrentFile6
            // 
            this.labelCurrentFile6.AutoSize = true;
            this.labelCurrentFile6.Location = new System.Drawing.Point(0, 173);
            this.labelCurrentFile6.Name = "labelCurrentFile6";
            this.labelCurrentFile6.Size = new System.Drawing.Size(16, 13);
            this.labelCurrentFile6.TabIndex = 20;
            this.labelCurrentFile6.Text = "---";
            this.labelCurrentFile6.Visible = false;
            // 
            // progressBar6
            // 
            this.progressBar6.Location = new System.Drawing.Point(0, 188);
            this.progressBar6.Name = "progressBar6";
            this.progressBar6.Size = new System.Drawing.Size(558, 11);
            this.progressBar6.TabIndex = 19;
            this.progressBar6.Visible = false;
            // 
            // labelCurrentFile5
            // 
            this.labelCurrentFile5.AutoSize = true;
            this.labelCurrentFile5.Location = new System.Drawing.Point(1, 141);
            this.labelCurrentFile5.Name = "labelCurrentFile5";
            this.labelCurrentFile5.Size = new System.Drawing.Size(16, 13);
            this.labelCurrentFile5.TabIndex = 18;
            this.labelCurrentFile5.Text = "---";
            this.labelCurrentFile5.Visible = false;
            // 
            // progressBar5
            // 
            this.progressBar5.Location = new System.Drawing.Point(1, 156);
            this.progressBar5.Name = "progressBar5";
            this.progressBar5.Size = new System.Drawing.Size(558, 11);
            this.progressBar5.TabIndex = 17;
            this.progressBar5.Visible = false;
            // 
            // labelCurrentFile8
            // 
            this.labelCurrentFile8.AutoSize = true;
            this.labelCurrentFile8.Location = new System.Drawing.Point(0, 237);
            this.labelCurrentFile8.Name = "labelCurrentFile8";
            this.labelCurrentFile8.Size = new System.Drawing.Size(16, 13);
            this.labelCurrentFile8.TabIndex = 24;
            this.labelCurrentFile8.Text = "---";
            this.labelCurrentFile8.Visible = false;
            // 
            // progressBar8
            // 
            this.progressBar8.Location = new System.Drawing.Point(0, 252);
            this.progressBar8.Name = "progressBar8";
            this.progressBar8.Size = new System.Drawing.Size(558, 11);
            this.progressBar8.TabIndex = 23;
            this.progressBar8.Visible = false;
            // 
            // labelCurrentFile7
            // 
            this.labelCurrentFile7.AutoSize = true;
            this.labelCurrentFile7.Location = new System.Drawing.Point(1, 205);
            this.labelCurrentFile7.Name = "labelCurrentFile7";
            this.labelCurrentFile7.Size = new System.Drawing.Size(16, 13);
            this.labelCurrentFile7.TabIndex = 22;
            this.labelCurrentFile7.Text = "---";
            this.labelCurrentFile7.Visible = false;
            // 
            // progressBar7
            // 
            this.progressBar7.Location = new System.Drawing.Point(1, 220);
            this.progressBar7.Name = "progressBar7";
            this.progressBar7.Size = new System.Drawing.Size(558, 11);
            this.progressBar7.TabIndex = 21;
            this.progressBar7.Visible = false;
            // 
            // groupBoxProgress
            // 
            this.groupBoxProgress.Controls.Add(this.progressBar1);
            this.groupBoxProgress.Controls.Add(this.labelCurrentFile8);
            this.groupBoxProgress.Controls.Add(this.labelCurrentFile1);
            this.groupBoxProgress.Controls.Add(this.progressBar8);
            this.groupBoxProgress.Controls.Add(this.progressBar2);
            this.groupBoxProgress.Controls.Add(this.labelCurrentFile7);
            this.groupBoxProgress.Controls.Add(this.labelCurrentFile2);
            this.groupBoxProgress.Controls.Add(this.progressBar7);
            this.groupBoxProgress.Controls.Add(this.progressBar3);
            this.groupBoxProgress.Controls.Add(this.labelCurrentFile6);
            this.groupBoxProgress.Controls.Add(this.labelCurrentFile3);
            this.groupBoxProgress.Controls.Add(this.progressBar6);
            this.groupBoxProgress.Controls.Add(this.progressBar4);
            this.groupBoxProgress.Controls.Add(this.labelCurrentFile5);
            this.groupBoxProgress.Controls.Add(this.labelCurrentFile4);
            this.groupBoxProgress.Controls.Add(this.progressBar5);
            this.groupBoxProgress.Location = new System.Drawing.Point(5, 139);
            this.groupBoxProgress.Name = "groupBoxProgress";
            this.groupBoxProgress.Size = new System.Drawing.Size(559, 271);
            this.groupBoxProgress.TabIndex = 25;
            this.groupBoxProgress.TabStop = false;
            // 
            // PingConverter
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(574, 415);
            this.ControlBox = false;
            this.Controls.Add(this.groupBoxProgress);
            this.Controls.Add(this.labelIniFile);
            this.Controls.Add(this.textBoxIniFile);
            this.Controls.Add(this.buttonIniFile);
            this.Controls.Add(this.labelInputFile);
            this.Controls.Add(this.textBoxFile);
            this.Controls.Add(this.buttonFile);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonOk);
            this.Controls.Add(this.buttonConvert);
            this.Name = "PingConverter";
            this.Text = "PingDSP Converter";
            this.Load += new System.EventHandler(this.PingConverter_Load);
            this.groupBoxProgress.ResumeLayout(false);
            this.groupBoxProgress.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button buttonConvert;
        private System.Windows.Forms.Button buttonOk;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.ProgressBar progressBar1;
        private System.Windows.Forms.Button buttonFile;
        private System.Windows.Forms.TextBox textBoxFile;
        private System.Windows.Forms.Label labelInputFile;
        private System.Windows.Forms.Label labelIniFile;
        private System.Windows.Forms.TextBox textBoxIniFile;
        private System.Windows.Forms.Button buttonIniFile;
        private System.Windows.Forms.Label labelCurrentFile1;
        private System.Windows.Forms.Label labelCurrentFile2;
        private System.Windows.Forms.ProgressBar progressBar2;
        private System.Windows.Forms.Label labelCurrentFile4;
        private System.Windows.Forms.ProgressBar progressBar4;
        private System.Windows.Forms.Label labelCurrentFile3;
        private System.Windows.Forms.ProgressBar progressBar3;
        private System.Windows.Forms.Label labelCurrentFile6;
        private System.Windows.Forms.ProgressBar progressBar6;
        private System.Windows.Forms.Label labelCurrentFile5;
        private System.Windows.Forms.ProgressBar progressBar5;
        private System.Windows.Forms.Label labelCurrentFile8;
        private System.Windows.Forms.ProgressBar progressBar8;
        private System.Windows.Forms.Label labelCurrentFile7;
        private System.Windows.Forms.ProgressBar progressBar7;
        private System.Windows.Forms.GroupBox groupBoxProgress;
    }
}
