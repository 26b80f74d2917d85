using System;

using Components3;


namespace Taltevan.C3.ComputedFields
{
	/// <summary>
	/// The dialog returns OK only when the OK click actually changed a setting. Otherwise it
	/// returns Cancel.
	/// </summary>
	public class FormDataProcessingSetup : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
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

		private DataProcessingSetup setup;

		private PeldetroUnit peldetroUnit = new PeldetroUnit();
		private Components3Configuration c3cfg = new Components3Configuration();

		/// <summary>
		/// Assign this before showing the form. The setter fills the controls, and the OK click
		/// writes back into this object.
		/// </summary>
		public DataProcessingSetup Setup
		{
			set 
			{
				setup = value;

				textBoxMagDec.Text = peldetroUnit.Convert("rad", "deg", setup.magneticDeclinationRad).ToString("0.0");

				chkUseMultiProcessing.Checked = c3cfg.EnableMp;
			}

			get { return setup; }
		}

		public FormDataProcessingSetup()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The OK button is both AcceptButton and CancelButton, so Enter and Esc also run this
		/// handler.
		/// </summary>
		private void buttonOk_Click(object sender, EventArgs e)
		{
			DialogResult = System.Windows.Forms.DialogResult.Cancel;

			// The multi-core flag is written straight to the shared configuration, not into Setup.
			if (c3cfg.EnableMp != chkUseMultiProcessing.Checked)
			{
				c3cfg.EnableMp = chkUseMultiProcessing.Checked;
				DialogResult = System.Windows.Forms.DialogResult.OK;
			}

			double magDec;
			// Text that does not parse leaves the declination unchanged. The one-decimal display
			// can differ from the stored value: 0.1234 rad shows as 7.1 deg and reads back as
			// about 0.1239 rad, which counts as a change.
			if (double.TryParse(textBoxMagDec.Text, out magDec))
			{
				float magDecRad = (float)peldetroUnit.Convert("deg", "rad", magDec);
				if (magDecRad != setup.magneticDeclinationRad)
				{
					setup.magneticDeclinationRad = magDecRad;
					DialogResult = System.Windows.Forms.DialogResult.OK;
				}
			}

			Close();
		}

	}
}
