/*
 * Holds shared constants and a helper: folder fragments that are appended to a project path, a
 * table of interface strings looked up by key, two enums for settings, and a way to show a message
 * box in front of other windows.
 */
using SharpGL;
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace DRAROVIO
{
    static public class Defines
    {
        /// <summary>
        /// Each fragment starts and ends with a backslash so it can sit between a project path and
        /// a file name, as Fence does with TRACKS_LOC.
        /// </summary>
        public const String SEGY_LOC = "\\Raw\\";
        public const String TRACKS_LOC = "\\DRAROVIO\\";
        public const String REFLECTOR_LOC = "\\DRAROVIO\\";
        public const String SEABED_LOC = "\\DRAROVIO\\";
        public const String EDT_LOC = "\\Edit\\";
        public const String TGT_LOC = "\\";
        public const String TGTLU_LOC = "\\DRAROVIO\\";
        public const String XYZ_LOC = "\\Sort\\";
        public const String RAW_LOC = "\\Raw\\";
        public const String FENCE_LOC = "\\DRAROVIO\\";
        public const String TVG_LOC = "\\DRAROVIO\\";
        public const String PROCESSED_LOC = "\\DRAROVIO\\";
        /// <summary>
        /// Interface strings keyed by message id; forms index it directly, so it must hold the
        /// needed keys before those forms are built.
        /// </summary>
        public static Dictionary<string,string> msg;

        /// <summary>
        /// Vertical units of the cmbUnits combo, in its item order: milliseconds, metres.
        /// </summary>
        public enum units { nanoseconds, meters };

        /********************************************************************************/
        /* MessageBox_Top																*/
        /********************************************************************************/
        public static DialogResult MessageBox_Top(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // An invisible owner form with TopMost set makes the message box open in front of
            // other windows; the owner is closed once the box returns.
            Form form = new Form();
            form.TopMost = true;
            DialogResult result = MessageBox.Show(form, text, caption, buttons, icon);
            form.Close();
            return result;
        }
    }

    /// <summary>
    /// Polarity radio button stored in the configuration, in SEGY.setPolarity's order.
    /// </summary>
    public enum rdoPolarityState { Normal, Rect, Clip };
}
