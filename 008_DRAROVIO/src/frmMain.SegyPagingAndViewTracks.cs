/*
 * Handles moving between SEGY files and the settings that drive vt. A new combo selection,
 * including one made by the Prev and Next buttons, is resolved to a full path and passed to
 * ChangeSEGY. This is skipped when startupConfig is set or cmbSEGYFilecanTrigger is lowered,
 * because the change then came from code. The VT methods read frmSet controls and pass them to vt,
 * converting limits through geo between work units for display and meters for vt. In the limit
 * array from vt.getLimits, a minimum above 1e90 or a maximum below -1e90 counts as unset.
 */
using System;
using System.Windows.Forms;
using SharpGL;

namespace DRAROVIO
{
    partial class frmMain : Form
    {
        private void cmbSEGYFile_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (startupConfig)
            {
                return;
            }
            if (!cmbSEGYFilecanTrigger)
            {
                return;
            }

            // Relative entries are resolved under the project's Raw folder. The combo's item order
            // must match SEGY_files for the index to pick the right entry.
            string s = settings.SEGY_files[cmbSEGYFile.SelectedIndex];
            if (!System.IO.Path.IsPathRooted(s))
            {
                s = settings.projectPath + "\\Raw\\" + s;
            }

            ChangeSEGY(s);
        }

        private void btnSEGYPrev_Click(object sender, EventArgs e)
        {
            // Only the selected index changes here; the resulting SelectedIndexChanged event does
            // the file switch. The check stops at the first file.
            if (cmbSEGYFile.SelectedIndex > 0)
            {
                cmbSEGYFile.SelectedIndex--;
            }
        }

        private void btnSEGYNext_Click(object sender, EventArgs e)
        {
            // As with Prev, the event does the switch, and the check stops at the last file.
            if (cmbSEGYFile.SelectedIndex < cmbSEGYFile.Items.Count - 1)
            {
                cmbSEGYFile.SelectedIndex++;
            }
        }

        /// <summary>
        /// Applies the chkShowTargets state: Checked calls target.SetVisibility with true flags,
        /// Unchecked with false ones, and Indeterminate changes no target. During startup nothing
        /// is applied. With flagIgnoreEvents set, targets are still updated but
        /// vt.setDisplayTargets is skipped.
        /// </summary>
        public void VTShowTargets()
        {
            if (frmSet.chkShowTargets.CheckState == CheckState.Checked)
            {
                frmSet.chkShowTargets.ThreeState = false;
                if (startupConfig)
                {
                    return;
                }
                target.SetVisibility(0, true, true, geo, true, false);
            }
            else if (frmSet.chkShowTargets.CheckState == CheckState.Unchecked)
            {
                frmSet.chkShowTargets.ThreeState = false;
                if (startupConfig)
                {
                    return;
                }
                target.SetVisibility(0, false, false, geo);
            }
            if (startupConfig || flagIgnoreEvents)
            {
                return;
            }
            vt.setDisplayTargets(ref target);
        }

        /// <summary>
        /// Refreshes the min and max text boxes from vt.getLimits, unless the limits are locked or
        /// no file is open. The first argument is 1e6 / Nyquist / 2, e.g. 50 for a Nyquist of
        /// 10000. With chkVTForceZero ticked, both minimum slots are set to 1e99, which the checks
        /// below read as unset, so the minimum box shows 0.0. Set values are converted with
        /// Depth2WorkUnits and shown with one decimal.
        /// </summary>
        private void UpdateVTLimits()
        {
            if (frmSet.chkVTLock.Checked)
            {
                return;
            }
            if (segy == null)
            {
                return;
            }
            double[] d = vt.getLimits(1e6 / (double)segy.Nyquist / 2,
                                      svp.WaterColumn,
                                      segy.delay_min[segy.active_channel_index]);

            if (frmSet.chkVTForceZero.Checked)
            {
                d[0] = d[2] = 1e99;
            }

            // Isopach mode reads slots 2 and 3, depth mode slots 0 and 1.
            if (frmSet.rdoIsopach.Checked)
            {
                if (d[2] > 1e90)
                {
                    frmSet.txtVTScaleMin.Text = "0.0";
                }
                else
                {
                    double temp = d[2];
                    geo.Depth2WorkUnits(ref temp);
                    frmSet.txtVTScaleMin.Text = String.Format("{0:0.0}", temp);
                }

                if (d[3] < -1e90)
                {
                    frmSet.txtVTScaleMax.Text = "1.0";
                }
                else
                {
                    double temp = d[3];
                    geo.Depth2WorkUnits(ref temp);
                    frmSet.txtVTScaleMax.Text = String.Format("{0:0.0}", temp);
                }
            }
            else
            {
                if (d[0] > 1e90)
                {
                    frmSet.txtVTScaleMin.Text = "0.0";
                }
                else
                {
                    double temp = d[0];
                    geo.Depth2WorkUnits(ref temp);
                    frmSet.txtVTScaleMin.Text = String.Format("{0:0.0}", temp);
                }

                if (d[1] < -1e90)
                {
                    frmSet.txtVTScaleMax.Text = "1.0";
                }
                else
                {
                    double temp = d[1];
                    geo.Depth2WorkUnits(ref temp);
                    frmSet.txtVTScaleMax.Text = String.Format("{0:0.0}", temp);
                }
            }
        }

        /// <summary>
        /// During startup, only the mode is passed to vt, with false as the second argument.
        /// Afterwards true is passed and the limit boxes are refreshed.
        /// </summary>
        public void VTShowDepthIsopach()
        {
            if (segy == null)
            {
                return;
            }
            if (startupConfig)
            {
                vt.setIsopach(frmSet.rdoIsopach.Checked, false);
            }
            else
            {
                vt.setIsopach(frmSet.rdoIsopach.Checked, true);
                UpdateVTLimits();
            }
        }

        /// <summary>
        /// Switches vt to the reflector chosen in cmbShowReflector and redraws on
        /// bgworker_viewtracks. Reflector 0 forces the depth view and disables the isopach option.
        /// A busy worker is cancelled and vtRedrawRequired is set instead of starting another run,
        /// because BackgroundWorker.RunWorkerAsync throws while IsBusy is true.
        /// </summary>
        public void VTShowReflector()
        {
            if (startupConfig)
            {
                return;
            }
            if (segy != null)
            {
                frmSet.pnlSettings.Enabled = false;
                this.Enabled = false;
                if (frmSet.cmbShowReflector.SelectedIndex == 0 && frmSet.rdoIsopach.Checked)
                {
                    frmSet.rdoShowDepth.Checked = true;
                }

                vtRedrawRequired = false;
                if (bgworker_viewtracks.IsBusy)
                {
                    vtRedrawRequired = true;
                    bgworker_viewtracks.CancelAsync();
                    vt.setCurrentReflector(frmSet.cmbShowReflector.SelectedIndex);
                }
                else
                {
                    vt.setCurrentReflector(frmSet.cmbShowReflector.SelectedIndex);
                    bgworker_viewtracks.RunWorkerAsync();
                }
                UpdateVTLimits();

                if (frmSet.cmbShowReflector.SelectedIndex == 0)
                {
                    frmSet.rdoIsopach.Enabled = false;
                }
                else
                {
                    frmSet.rdoIsopach.Enabled = true;
                }

                frmSet.pnlSettings.Enabled = true;
                this.Enabled = true;
            }
        }

        public void VTTargetSize()
        {
            vt.setTargetSize((int)frmSet.nudVTTargetSize.Value);
        }

        public void VTReflectorSize()
        {
            vt.setDepthSize((int)frmSet.nudVTReflectorSize.Value);
        }

        /// <summary>
        /// Parses the typed minimum in work units, converts it to meters, and stores it in slot 2
        /// for isopach or slot 0 for depth. Text that does not parse shows an error and changes
        /// nothing. segy must be open, as Nyquist and delay_min are read from it.
        /// </summary>
        public void VTScaleMin()
        {
            double trimit;
            if (!double.TryParse(frmSet.txtVTScaleMin.Text, out trimit))
            {
                Defines.MessageBox_Top(Defines.msg["IDS_INVALIDENTRY"], Defines.msg["IDS_INVALIDVALUE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            geo.Depth2meters(ref trimit);
            if (frmSet.rdoIsopach.Checked)
            {
                vt.setLimits(2,
                             trimit,
                             1e6 / (double)segy.Nyquist / 2,
                             svp.WaterColumn,
                             segy.delay_min[segy.active_channel_index],
                             true);
            }
            else
            {
                vt.setLimits(0,
                             trimit,
                             1e6 / (double)segy.Nyquist / 2,
                             svp.WaterColumn,
                             segy.delay_min[segy.active_channel_index],
                             true);
            }
        }

        /// <summary>
        /// Works like VTScaleMin for the maximum, using slot 3 for isopach or slot 1 for depth.
        /// </summary>
        public void VTScaleMax()
        {
            double trimit;
            if (!double.TryParse(frmSet.txtVTScaleMax.Text, out trimit))
            {
                Defines.MessageBox_Top(Defines.msg["IDS_INVALIDENTRY"], Defines.msg["IDS_INVALIDVALUE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }
            geo.Depth2meters(ref trimit);
            if (frmSet.rdoIsopach.Checked)
            {
                vt.setLimits(3,
                             trimit,
                             1e6 / (double)segy.Nyquist / 2,
                             svp.WaterColumn,
                             segy.delay_min[segy.active_channel_index],
                             true);
            }
            else
            {
                vt.setLimits(1,
                             trimit,
                             1e6 / (double)segy.Nyquist / 2,
                             svp.WaterColumn,
                             segy.delay_min[segy.active_channel_index],
                             true);
            }
        }

        public void VTResetPos()
        {
            vt.resetPosition();
        }

        public void VTLock()
        {
            if (vt == null)
            {
                return;
            }
            vt.lock_limits = frmSet.chkVTLock.Checked;
        }

        /// <summary>
        /// Stores the force-zero flag on vt. When ticked, it also sets the minimum slot (2 for
        /// isopach, 0 for depth) to 0, passing 1 and 1 where the other setters pass 1e6 / Nyquist /
        /// 2 and svp.WaterColumn. Unticking only clears the flag.
        /// </summary>
        public void VTForceZero()
        {
            if (startupConfig)
            {
                return;
            }
            vt.forceMinZero = frmSet.chkVTForceZero.Checked;

            if (frmSet.chkVTForceZero.Checked)
            {
                if (frmSet.rdoIsopach.Checked)
                {
                    vt.setLimits(2,
                                 0,
                                 1,
                                 1,
                                 segy.delay_min[segy.active_channel_index],
                                 true);
                }
                else
                {
                    vt.setLimits(0,
                                 0,
                                 1,
                                 1,
                                 segy.delay_min[segy.active_channel_index],
                                 true);
                }
            }

        }

        public void VTRecalculate()
        {
            if (startupConfig)
            {
                return;
            }

            // The limits are recalculated in vt before they are read back, so the boxes show the
            // new values.
            vt.recalculateLimits();
            double[] d = vt.getLimits(1e6 / (double)segy.Nyquist / 2,
                                      svp.WaterColumn,
                                      segy.delay_min[segy.active_channel_index]);

            // Slots 2 and 3 hold the isopach limits and slots 0 and 1 the depth limits; they are
            // shown in work units, or as defaults of 0.0 and 1.0 when unset.
            int i = frmSet.rdoIsopach.Checked ? 2 : 0;
            double lo = d[i], hi = d[i + 1];
            geo.Depth2WorkUnits(ref lo);
            geo.Depth2WorkUnits(ref hi);
            frmSet.txtVTScaleMin.Text = d[i] > 1e90 ? "0.0" : String.Format("{0:0.0}", lo);
            frmSet.txtVTScaleMax.Text = d[i + 1] < -1e90 ? "1.0" : String.Format("{0:0.0}", hi);
        }
    }
}
