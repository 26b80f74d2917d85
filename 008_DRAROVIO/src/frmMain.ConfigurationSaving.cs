/*
 * Moves form state to and from the config object. loadConfiguration has config fill this form,
 * frmSet, vt and frmfence and write tvg.line. updateConfiguration sends the same objects back,
 * together with the current XML and SEGY file names.
 */
using System;
using System.Windows.Forms;
using SharpGL;

namespace DRAROVIO
{
    partial class frmMain : Form
    {
        #region MENUITEMS
        private void loadConfiguration()
        {
            config.Load(this, frmSet, vt, frmfence, out tvg.line);
        }

        private void updateConfiguration()
        {
            config.Update(this, frmSet, vt, frmfence, tvg.line);
            config.xmlFile = (settings == null) ? "" : settings.XMLFileName;
            config.SEGYFile = (segy == null) ? "" : segy.fname;
        }

        private void tmrSaveConfig_Tick(object sender, EventArgs e)
        {
            // The timer does nothing until a project has been loaded.
            if (config == null || settings == null)
            {
                return;
            }
            // No open SEGY file is recorded as an empty file name, as in updateConfiguration.
            if (segy == null)
            {
                config.UpdateChanged(this, frmSet, vt, frmfence, tvg.line, settings.XMLFileName, "");
            }
            else
            {
                config.UpdateChanged(this, frmSet, vt, frmfence, tvg.line, settings.XMLFileName,segy.fname);
            }
        }
        #endregion
    }
}
