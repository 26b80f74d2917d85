/*
 * Maps points between data coordinates (trace index across, sample down) and display coordinates,
 * in both directions, for either the zoomed picture box or the unzoomed full off-screen bitmap.
 * convert picks one of four routines from the inverse and full_image flags, and inverse=true goes
 * from data to screen. Each screen-to-data routine undoes its data-to-screen partner. x is
 * mirrored about the right edge, swell correction is added going to screen and subtracted coming
 * back, and the per-trace delay is subtracted going to screen and added back, with the steps run
 * in reverse order on the return trip.
 */
using System;

namespace DRAROVIO
{
    class ConvertCoord
    {
        /// <summary>
        /// With the defaults (inverse=false, full_image=false) a screen point becomes a data point;
        /// swell_correct=false skips swell correction even when it is switched on in the settings.
        /// </summary>
        public static void convert(frmMain main_form, 
                                   int x_in, int y_in, 
                                   out int x_out, out int y_out,
                                   bool inverse = false, bool swell_correct=true, 
                                   bool full_image = false)
        {
            if (full_image && inverse)
            {
                dataToScreenFull(main_form, x_in, y_in, out x_out, out y_out, swell_correct);
            }
            else if (full_image && !inverse)
            {
                screenToDataFull(main_form, x_in, y_in, out x_out, out y_out, swell_correct);
            }
            else if (!full_image && inverse)
            {
                dataToScreen(main_form, x_in, y_in, out x_out, out y_out, swell_correct);
            }
            else
            {
                screenToData(main_form, x_in, y_in, out x_out, out y_out, swell_correct);
            }
        }

        public static void dataToScreenFull(frmMain main_form, 
                                            int x_in, int y_in, 
                                            out int x_out, out int y_out, 
                                            bool swell_correct)
        {
            // Trace 0 lands on the rightmost bitmap column: with a 1000-wide bitmap, x_in 0 gives
            // 999 and x_in 999 gives 0.
            x_out = main_form.segy.offScreenBMP.Width - 1 - x_in;
            if (swell_correct && main_form.seabed.swellCorrection != null && main_form.frmSet.chkSwellCorrect.Checked)
            {
                y_in += main_form.seabed.swellCorrection[x_in];
            }
            y_out = y_in;
            if (main_form.segy.ignore_delay)
            {
                y_out -= main_form.segy.getDelaySamples(x_in);
            }
        }

        public static void screenToDataFull(frmMain main_form, 
                                            int x_in, int y_in, 
                                            out int x_out, out int y_out, 
                                            bool swell_correct)
        {
            x_out = main_form.segy.offScreenBMP.Width - 1 - x_in;
            if (main_form.segy.ignore_delay)
            {
                y_in += main_form.segy.getDelaySamples(x_out);
            }
            // The trace range is checked before reading swellCorrection because a clicked column
            // can fall outside the traces of the active channel.
            if ((x_out >= 0 && x_out < main_form.segy.ntraces[main_form.segy.active_channel_index]) && swell_correct && 
                main_form.seabed.swellCorrection != null && main_form.frmSet.chkSwellCorrect.Checked)
            {
                y_in -= main_form.seabed.swellCorrection[x_out];
            }

            y_out = y_in;
        }

        public static void dataToScreen(frmMain main_form,
                                        int x_in, int y_in,
                                        out int x_out, out int y_out,
                                        bool swell_correct)
        {
            // Apply border limits
            if (main_form.border == null || !main_form.frmSet.chkBorderDisplay.Checked)
            {
                // Example: picture width 800, offsetX 100, zoomX 2 and x_in 150 give 799 - 50*2 =
                // 699; screenToData maps 699 back to 150.
                x_out = (int)Math.Round(main_form.picMain.Width - 1 - (x_in - main_form.offsetX) * main_form.zoomX);
            }
            else
            {
                // With a border shown, x is measured from the first border trace, so trace
                // border.limits[0] sits at the right edge when offsetX is 0.
                x_out = (int)Math.Round(main_form.picMain.Width - 1 - (x_in - main_form.border.limits[0] - main_form.offsetX) * main_form.zoomX);
            }

            if (swell_correct && main_form.seabed.swellCorrection != null && main_form.frmSet.chkSwellCorrect.Checked)
            {
                y_in += main_form.seabed.swellCorrection[x_in];
            }
            // Example: offsetY 50, zoomY 0.5 and y_in 250 give (250-50)*0.5 = 100.
            y_out = (int)Math.Round((y_in - main_form.offsetY) * main_form.zoomY);
            if (main_form.segy.ignore_delay)
            {
                // The delay is subtracted after zooming, so it is scaled by zoomY to match the
                // screen units of y_out.
                y_out -= (int)Math.Round(main_form.segy.getDelaySamples(x_in) * main_form.zoomY);
            }
        }

        public static void screenToData(frmMain main_form,
                                        int x_in, int y_in,
                                        out int x_out, out int y_out,
                                        bool swell_correct)
        {
            // Apply border limits
            if (main_form.border == null || !main_form.frmSet.chkBorderDisplay.Checked)
            {
                // Inverse of dataToScreen's x mapping: 699 with width 800, zoomX 2 and offsetX 100
                // returns (799-699)/2 + 100 = 150.
                x_out = (int)Math.Round((main_form.picMain.Width - 1 - (double)x_in) / main_form.zoomX + main_form.offsetX);
            }
            else
            {
                x_out = (int)Math.Round((main_form.picMain.Width - 1 - (double)x_in) / main_form.zoomX + main_form.offsetX + main_form.border.limits[0]);
            }

            // Delay and swell shifts are applied in screen units here, scaled by zoomY, because
            // y_in has not yet been divided by zoomY; both use x_out, the data trace, rather than
            // the screen column.
            if (main_form.segy.ignore_delay)
            {
                y_in += (int)Math.Round(main_form.segy.getDelaySamples(x_out) * main_form.zoomY);
            }
            if ((x_out >= 0 && x_out < main_form.segy.ntraces[main_form.segy.active_channel_index]) && swell_correct && 
                main_form.seabed.swellCorrection != null && main_form.frmSet.chkSwellCorrect.Checked)
            {
                y_in -= (int)Math.Round(main_form.seabed.swellCorrection[x_out] * main_form.zoomY);
            }

            // Undoes the forward scaling: 100 with zoomY 0.5 and offsetY 50 returns 250.
            y_out = (int)Math.Round(y_in / main_form.zoomY + main_form.offsetY);
        }
            
    }
}
