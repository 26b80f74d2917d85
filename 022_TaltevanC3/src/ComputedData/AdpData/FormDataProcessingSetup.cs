/*
 * Lets the user edit a DataProcessingSetup's magnetic declination and the shared multi-core
 * processing flag, closing with OK only when one of them changed. The Setup property must be
 * assigned before the form is shown, because its setter fills the controls and the OK handler
 * writes back into that same object.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Components3;

namespace Taltevan.C3.ComputedData.AdpData
{
    public partial class FormDataProcessingSetup : Form
    {
        DataProcessingSetup setup;

        public DataProcessingSetup Setup
        {
            get
            {
                return setup;
            }
            set
            {
                setup = value;
                // The setup keeps radians, while the box shows degrees to one decimal place.
                this.textBoxMagDec.Text = peldetroUnit.Convert("rad","deg",setup.magneticDeclinationRad).ToString("0.0");
                this.chkUseMultiProcessing.Checked = c3cfg.EnableMp;
            }
        }
        
        PeldetroUnit peldetroUnit = new PeldetroUnitClass();
        Components3Configuration c3cfg = new Components3ConfigurationClass();

        public FormDataProcessingSetup()
        {
            InitializeComponent();
        }

        private void buttonOk_Click(object sender, EventArgs e)
        {
            // Cancel is the default, and either changed setting below raises it to OK. Text that
            // does not parse as a number leaves the declination untouched.
            DialogResult = DialogResult.Cancel;

            if (c3cfg.EnableMp != chkUseMultiProcessing.Checked)
            {
                c3cfg.EnableMp = chkUseMultiProcessing.Checked;
                DialogResult = DialogResult.OK;
            }

            double num;
            if (double.TryParse(textBoxMagDec.Text, out num))
            {
                float newDec = (float)peldetroUnit.Convert("deg", "rad", num);
                if (newDec != setup.magneticDeclinationRad)
                {
                    setup.magneticDeclinationRad = newDec;
                    DialogResult = DialogResult.OK;
                }
            }
            Close();
        }

    }
}
