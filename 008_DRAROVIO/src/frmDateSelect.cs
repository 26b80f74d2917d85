/*
 * Fixed dialog with a short-format date picker and OK/Cancel buttons whose DialogResult closes it,
 * with Enter and Escape mapped to them; the caller reads dtpDate after ShowDialog.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DRAROVIO
{
    /// <summary>
    /// Asks for the date of a tide file whose name carries none.
    /// </summary>
    public class frmDateSelect : Form
    {
        private IContainer components;
        public DateTimePicker dtpDate;
        private Button btnOK;
        private Button btnCancel;

        public frmDateSelect()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which sets English captions that these lookups
            // overwrite.
            this.Text = Defines.msg["IDS_UI_DSTITLE"];
            btnOK.Text = Defines.msg["IDS_UI_OK"];
            btnCancel.Text = Defines.msg["IDS_UI_CANCEL"];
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
            this.dtpDate = new DateTimePicker();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // dtpDate
            // 
            this.dtpDate.Format = DateTimePickerFormat.Short;
            this.dtpDate.Location = new Point(12, 12);
            this.dtpDate.Name = "dtpDate";
            this.dtpDate.Size = new Size(200, 20);
            this.dtpDate.TabIndex = 0;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new Point(56, 44);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 1;
            this.btnOK.Text = "OK";
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(137, 44);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 2;
            this.btnCancel.Text = "Cancel";
            // 
            // frmDateSelect
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(224, 79);
            this.Controls.Add(this.dtpDate);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmDateSelect";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "Select date";
            this.ResumeLayout(false);
        }
    }
}
