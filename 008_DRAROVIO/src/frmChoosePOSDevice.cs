/*
 * Shows one button per positioning device, with its description beside it, and records the number
 * of the one clicked. setDevices fills the list before the form is shown, and getDevice is read
 * after the dialog returns.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace DRAROVIO
{
    public partial class frmChoosePOSDevice : Form
    {
        /// <summary>
        /// Stays 0 until a device button is clicked.
        /// </summary>
        private int DeviceNumber;

        public frmChoosePOSDevice()
        {
            InitializeComponent();
            this.Text = Defines.msg["IDS_UI_CPDTITLE"];
            lblMain.Text = Defines.msg["IDS_UI_CPDLABEL"];
        }

        public void setDevices(List<String> devices)
        {
            for (int i = 0; i < devices.Count; i++)
            {
                // Each entry is split on single spaces: token 1 is the device number and tokens 2
                // onward form the label. Example: "dev 3 Port A" gives button "Device 3" and label
                // "Port A"; fewer than three tokens throws.
                string[] line = devices[i].Split(new char[] { ' ' });
                FlowLayoutPanel f = new FlowLayoutPanel();
                f.FlowDirection = FlowDirection.LeftToRight;
                f.AutoSize = true;
                f.AutoSizeMode = AutoSizeMode.GrowOnly;
                Button b = new Button();
                // DialogResult OK closes a modally shown form once the click has been handled.
                b.DialogResult = DialogResult.OK;
                b.Text = string.Format("Device {0}",line[1]);
                b.Name = line[1];
                b.Click += new EventHandler(btnSelect_Click);
                f.Controls.Add(b);
                Label l = new Label();
                l.AutoSize = true;
                l.Anchor = AnchorStyles.Left;
                l.Text = line[2];
                for (int j=3;j<line.Length;j++)
                {
                    l.Text += " " + line[j];
                }
                f.Controls.Add(l);
                this.pnlButtons.Controls.Add(f);
            }

        }

        private void btnSelect_Click(object sender, EventArgs e)
        {
            Button b = (Button)sender;
            // The button's Name holds the device number token; int.Parse throws if it is not an
            // integer.
            this.DeviceNumber = int.Parse(b.Name);
        }

        public int getDevice()
        {
            return this.DeviceNumber;
        }
    }
}
