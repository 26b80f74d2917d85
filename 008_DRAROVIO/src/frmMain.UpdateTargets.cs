/*
 * Repositions each target listed in targetpos on the current SEGY file. For each one it takes
 * segy.getDepthms at the target's x and y. When a seabed pick exists, it also derives a
 * tide-corrected depth through svp.ms2depth and an isopach through svp.ms2isopach.
 * target.MoveTarget then places the target, using layback only when chkLayback is ticked, and
 * UpdateDatabase is called once after the loop.
 */
using System.Windows.Forms;
using SharpGL;

namespace DRAROVIO
{
    partial class frmMain : Form
    {
        private void updateTargets()
        {
            // Without seabed depths, target mode is unticked; targets still move, but with tisot
            // and isopach left at 0.0.
            if (seabed == null || seabed.depth == null)
            {
                if (frmSet.chkTargetMode.Checked)
                {
                    frmSet.chkTargetMode.Checked = false;
                }
            }

            if (targetpos == null)
            {
                return;
            }

            foreach (targetsCurrentSEGY a in targetpos)
            {
                double tglob = segy.getDepthms(a.x, a.y);
                double tisot = 0.0;
                double isopach = 0.0;
                if (seabed != null && seabed.depth != null)
                {
                    tisot = svp.ms2depth(tglob, segy.getDepthms(a.x, seabed.depth[a.x]), tide, segy.getDate(a.x), geo);
                    isopach = svp.ms2isopach(segy.getDepthms(a.x, a.y), segy.getDepthms(a.x, seabed.depth[a.x]), geo);
                }

                if (frmSet.chkLayback.Checked)
                {
                    target.MoveTarget(vt.tracks, a.n, ref segy, geo, isopach, a.x, a.y, layback, settings.active_channel_index, tisot);
                }
                else
                {
                    target.MoveTarget(vt.tracks, a.n, ref segy, geo, isopach, a.x, a.y, null, settings.active_channel_index, tisot);
                }
            }

            target.UpdateDatabase(geo, 0, true);
        }
    }
}
