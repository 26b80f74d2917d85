/*
 * Shows survey tracks in a plan view that can be panned, zoomed and rotated, with optional targets
 * and with depth or isopach points for the seabed and numbered reflectors, coloured through a
 * rainbow colour map. Each full redraw in drawTracks renders two new bitmaps: a foreground with
 * track pixels, borders, targets and depth points, and a background with charts from coRTL.dll and
 * a colour bar. When the redraw runs off the UI thread, both bitmaps are handed back through
 * Invoke and installed in the PictureBox there. World coordinates pass through transform(), which
 * fits the track extents to the picture box and then applies the 3x3 view matrix that the mouse
 * handlers change; untransform() reverses it. The depths cache keeps one entry per loaded file in
 * every reflector list, built by loadAllReflectors and edited by the add/move/delete/clear
 * methods, which also keep the min/max limits that scale the colours.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using DRAROVIO;

namespace DRAROVIO
{
    /// <summary>
    /// The parent frmMain supplies geo conversions, settings, borders and the settings form, whose
    /// controls this class both reads and writes.
    /// </summary>
    internal class frmTracks : Form
    {
        /// <summary>
        /// Track positions and extents. transform() and Center() use it without a null check, so
        /// they need initTracks to have run first; drawTracks returns early while it is null.
        /// </summary>
        public Tracks tracks;
        /// <summary>
        /// Screen rectangle covered by the last cross drawn by setCurrentPosition; the next call
        /// invalidates it so the old marker is repainted away.
        /// </summary>
        private Rectangle old_pos;

        // Position of the optional target(s)
        // =========================================
        private double[] target_x;
        /// <summary>
        /// Parallel to target_x, target_text and showTargets, one slot per target; setTargets sets
        /// all four to null together when there are no targets.
        /// </summary>
        private double[] target_y;
        private string[] target_text;
        /// <summary>
        /// Per-target visibility flag; drawTargets skips any target whose flag is false.
        /// </summary>
        private bool[] showTargets;

        // Depth/isopach grid
        // =========================================
        private readonly int NREFLECTORS = 20;
        /// <summary>
        /// When true, points are coloured by isopach instead of depth, and files without a seabed
        /// are left out.
        /// </summary>
        private bool showIsopach;
        /// <summary>
        /// Cached render data for one file on one list: nDepths points held in parallel northing,
        /// easting, depth, isopach and tracenum arrays, which stay null when nDepths is 0. Seabed
        /// entries at index 0 also keep isopach and tracenum null.
        /// </summary>
        private struct Depths
        {
            public string filename;
            public int nDepths;
            public double[] northing;
            public double[] easting;
            public double[] depth;
            /// <summary>
            /// Reflector depth minus the seabed depth at the same trace, or the plain depth when
            /// the file had no seabed.
            /// </summary>
            public double[] isopach;
            /// <summary>
            /// Whether the file had a seabed when the entry was built; isopach drawing skips
            /// entries where this is false.
            /// </summary>
            public bool seabed_available;
            /// <summary>
            /// Trace index of each point, used to look up the seabed depth again when the seabed
            /// changes.
            /// </summary>
            public int[] tracenum;
        }

        /// <summary>
        /// Index 0 holds seabed entries and 1..NREFLECTORS hold reflectors. Every non-null list has
        /// one entry per loaded file in load order, so a position found in one list addresses the
        /// same file in all of them.
        /// </summary>
        private List<Depths>[] depths;
        /// <summary>
        /// Data extremes. The *_scale fields are the range actually used for colouring, and they
        /// are copied from these extremes unless lock_limits is set.
        /// </summary>
        private double min_isopach;
        private double max_isopach = 1.0;
        /// <summary>
        /// Lower bound of the depth colour range. A point's colour index is round((value - min) /
        /// (max - min) * 255), clamped to 0..255.
        /// </summary>
        private double min_depth_scale;
        private double max_depth_scale = 1.0;
        private double min_isopach_scale;
        private double max_isopach_scale = 1.0;

        /// <summary>
        /// Smallest depth over the loaded seabed and reflector data; only the load and edit methods
        /// below set it.
        /// </summary>
        public double min_depth
        {
            get;
            private set;
        }

        public double max_depth
        {
            get;
            private set;
        }

        /// <summary>
        /// When true, data loads and edits leave the four *_scale fields alone, so only setLimits
        /// changes them.
        /// </summary>
        public bool lock_limits;
        /// <summary>
        /// Pixel diameter of the target circle; the triangle size and label offset are derived from
        /// it.
        /// </summary>
        private int target_size;
        /// <summary>
        /// Pixel diameter of each depth point.
        /// </summary>
        private int depth_size;

        // Position
        // =========================================
        private Point dragging;
        /// <summary>
        /// dragging.X is -1 when no pan is in progress (set in frmTracks_Load and MouseUp);
        /// otherwise dragging holds the last mouse position of the pan. rotating marks a Shift+left
        /// drag.
        /// </summary>
        private bool rotating;
        /// <summary>
        /// Pointer angle around the picture centre at the last rotate step, in radians.
        /// </summary>
        private double starting_rotation;
        /// <summary>
        /// Affine view transform stored as a 3x3 array. Row 2 is [0,0,1] after every matrix
        /// operation. Rows 0-1 map fit-to-window coordinates, relative to the picture centre with y
        /// pointing up, to screen offsets.
        /// </summary>
        private double[,] matrix;

        // General Stuff
        // =========================================
        private frmMain parent;
        /// <summary>
        /// When true, data changes do not update the minimum colour limits, so they keep their
        /// current value (0 until setLimits changes them).
        /// </summary>
        public bool forceMinZero;
        /// <summary>
        /// Channel index into each track's X/Y position lists; tracks without this channel are
        /// skipped when drawing.
        /// </summary>
        private int CurrentChannel;
        /// <summary>
        /// Index into depths. It starts at 1, the first reflector, rather than at 0, the seabed
        /// list.
        /// </summary>
        private int CurrentReflector;
        /// <summary>
        /// Colour bar copied and rotated once from the first bitmap given to drawColourBar, then
        /// reused on later calls; released in Dispose.
        /// </summary>
        private Bitmap colbar;

        private System.ComponentModel.IContainer components = null;
        private PictureBox picTracks;

        /// <summary>
        /// Besides the designer container, releases the cached colour-bar bitmap.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            if (disposing && (colbar != null))
                colbar.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// nReflectors replaces the default NREFLECTORS before depths is sized; depths needs one
        /// slot more than that for the seabed at index 0.
        /// </summary>
        public frmTracks(frmMain parentForm, int nReflectors)
        {
            NREFLECTORS = nReflectors;
            InitializeComponent();

            showIsopach = false;
            target_size = 8;
            depth_size = 8;
            lock_limits = false;
            forceMinZero = false;

            CurrentChannel = 0;
            CurrentReflector = 1;

            depths = new List<Depths>[NREFLECTORS + 1];

            parent = parentForm;
            // The title from the message table replaces the designer text set in
            // InitializeComponent.
            Text = Defines.msg["IDS_UI_TRTITLE"];
        }

        /// <summary>
        /// Designer layout: one black PictureBox fills the form and carries the mouse handlers.
        /// KeyPreview lets the form see F9 before the picture box does. The wheel handler is
        /// attached later, in frmTracks_Load.
        /// </summary>
        private void InitializeComponent()
        {
            this.picTracks = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.picTracks)).BeginInit();
            this.SuspendLayout();
            // 
            // picTracks
            // 
            this.picTracks.BackColor = System.Drawing.Color.Black;
            this.picTracks.Dock = System.Windows.Forms.DockStyle.Fill;
            this.picTracks.Location = new System.Drawing.Point(0, 0);
            this.picTracks.Name = "picTracks";
            this.picTracks.Size = new System.Drawing.Size(550, 470);
            this.picTracks.TabIndex = 0;
            this.picTracks.TabStop = false;
            this.picTracks.SizeChanged += new System.EventHandler(this.picTracks_SizeChanged);
            this.picTracks.MouseDown += new System.Windows.Forms.MouseEventHandler(this.picTracks_MouseDown);
            this.picTracks.MouseMove += new System.Windows.Forms.MouseEventHandler(this.picTracks_MouseMove);
            this.picTracks.MouseUp += new System.Windows.Forms.MouseEventHandler(this.picTracks_MouseUp);
            // 
            // frmTracks
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(550, 470);
            this.Controls.Add(this.picTracks);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.KeyPreview = true;
            this.Name = "frmTracks";
            this.Text = "View Tracks";
            this.Load += new System.EventHandler(this.frmTracks_Load);
            this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.frmTracks_KeyUp);
            ((System.ComponentModel.ISupportInitialize)(this.picTracks)).EndInit();
            this.ResumeLayout(false);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmTracks_FormClosing);
        }

        /// <summary>
        /// F9 anywhere in the window opens the settings through the parent's menu handler, passing
        /// a null sender and null arguments.
        /// </summary>
        private void frmTracks_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.F9)
            {
                parent.settingsToolStripMenuItem_Click(null, null);
            }
        }

        /// <summary>
        /// Asks coRTL.dll to draw charts straight into bmp through a GDI device context. The view
        /// is passed as three values read back from the view matrix: the world point under the
        /// bitmap centre, the world distance per pixel and the rotation angle. The charts therefore
        /// follow the same pan, zoom and rotation as the tracks.
        /// </summary>
        public void drawCharts(Bitmap bmp)
        {
            Point pt = new Point();
            pt.X = bmp.Width / 2;
            pt.Y = bmp.Height / 2;

            // World units per pixel needed to fit the whole track extent, with the larger axis
            // ratio winning, as in transform(). Example: a 1100 by 470 extent in a 550 by 470
            // bitmap gives 2 and 1, so 2.
            double xdist = (tracks.xmax - tracks.xmin) / bmp.Width;
            double ydist = (tracks.ymax - tracks.ymin) / bmp.Height;
            double dist;
            if (xdist > ydist) dist = xdist;
            else dist = ydist;
            // Divides by the length of the matrix's first column, which equals the zoom factor
            // whatever the rotation. After two wheel zoom-ins that length is 4, so the 2 above
            // becomes 0.5.
            dist /= Math.Sqrt(matrix[0, 0] * matrix[0, 0] + matrix[1, 0] * matrix[1, 0]);

            pt2D_t center = default(pt2D_t);
            // World point under the bitmap centre. A matrix that cannot be inverted gives no such
            // point, and nothing is drawn.
            if (!untransform(pt, out center.x, out center.y))
                return;
            // The centre and the distance are converted with parent.geo.Pos2WorkUnits before they
            // reach the library.
            parent.geo.Pos2WorkUnits(ref center.x);
            parent.geo.Pos2WorkUnits(ref center.y);
            parent.geo.Pos2WorkUnits(ref dist);

            Rectangle rect = new Rectangle();
            rect.Y = 0;
            rect.X = 0;
            rect.Width = bmp.Width;
            rect.Height = bmp.Height;

            Graphics dc = Graphics.FromImage(bmp);
            // The HDC is released after the try block, and the catch swallows library exceptions,
            // so the handle is freed even when chart drawing fails.
            IntPtr dcHandle = dc.GetHdc();

            try
            {
                // Rotation angle of the view, read from the first matrix column, which holds cos
                // and sin scaled by the zoom.
                double angle = Math.Atan2(matrix[1, 0], matrix[0, 0]);
                coRTL.dll.pIDC2.SetHandle(dcHandle);
                coRTL.dll.pIDC2.SetXForm1(dist, ref center, ref rect, angle);
                coRTL.dll.DrawCharts();
            }
            catch (Exception e)
            {
            }

            dc.ReleaseHdc(dcHandle);
        }

        /// <summary>
        /// Entry point for every redraw; it can be called on the UI thread or from a
        /// BackgroundWorker. Called without bitmaps, it renders a new frame. Called with background
        /// set, it is the UI-thread second half, which adds charts and the colour bar to the
        /// rendered background and installs both images. A pending cancellation on worker cuts the
        /// per-point loops short.
        /// </summary>
        public void drawTracks(BackgroundWorker worker = null, Bitmap background = null,
            Bitmap foreground = null, Bitmap colour_bar = null)
        {
            if (tracks == null)
                return;
            if (tracks.positions == null)
                return;
            // Nothing is drawn until tracks and positions exist and the picture box has a size,
            // because a Bitmap with zero width or height cannot be created.
            if ((picTracks.Width == 0) || (picTracks.Height == 0))
                return;

            // Called back on the UI thread with the bitmaps already rendered
            if (background != null)
            {
                // Frames rendered off the UI thread get their charts and colour bar here, on the
                // UI thread; frames rendered on the UI thread already got them below.
                drawCharts(background);
                using (Graphics dc = Graphics.FromImage(background))
                {
                    drawColourBar(dc, background.Width, background.Height, ref colour_bar);
                }

                // The old images are captured before the new ones are assigned and are disposed
                // only afterwards, so the PictureBox never holds a disposed image.
                Image oldBack = picTracks.BackgroundImage;
                Image oldFore = picTracks.Image;
                picTracks.BackgroundImage = background;
                picTracks.Image = foreground;
                if (oldBack != null)
                    oldBack.Dispose();
                if (oldFore != null)
                    oldFore.Dispose();
                
                return;
            }

            // Point budgets used while subsampling, counted across all tracks, targets or files.
            // Subsampling is active during a pan (dragging.X >= 0) or a rotation so mouse moves
            // stay quick; MouseUp then redraws at full detail.
            int NPOINTS = 5000;
            int NTARGETS = 50;
            int NDEPTHS = 100;

            // Subsample while we're panning/rotating
            bool flag_subsample = (dragging.X >= 0) || rotating;

            // Both bitmaps are new on each call, and the PictureBox owns them once they are
            // assigned.
            foreground = new Bitmap(picTracks.Width, picTracks.Height);
            background = new Bitmap(picTracks.Width, picTracks.Height);
            using (Graphics dc = Graphics.FromImage(background))
            {
                using (Graphics dc_foreground = Graphics.FromImage(foreground))
                {
                    // On a worker thread, chart and colour-bar drawing is skipped here and done in
                    // the Invoke callback instead.
                    if (!InvokeRequired)
                    {
                        drawCharts(background);
                        drawColourBar(dc, background.Width, background.Height, ref colour_bar);
                    }
                    // Track pixels go onto the foreground bitmap, which the private overload
                    // receives as its background parameter. Borders, targets and depth points are
                    // then drawn over them, in that order.
                    drawTracks(foreground, flag_subsample, NPOINTS, worker);

                    // Draw borders onto the foreground
                    if (parent.border != null)
                        parent.border.drawBordersOnTracksWindow(dc_foreground, this);

                    if (target_x != null)
                        drawTargets(dc_foreground, flag_subsample, NTARGETS, worker);
                    if (depths != null)
                    {
                        // A null list means that reflector index is not loaded: either
                        // loadAllReflectors has not run, or it returned early for an empty file
                        // list.
                        if (depths[CurrentReflector] != null)
                            drawDepths(dc_foreground, flag_subsample, NDEPTHS, worker);
                    }
                }
            }

            // Off the UI thread, the finished bitmaps are sent back with Invoke, which blocks this
            // worker until the callback has installed them.
            if (InvokeRequired)
            {
                MethodInvoker methodInvokerDelegate = delegate()
                {
                    drawTracks(worker, background, foreground, colour_bar);
                };
                Invoke(methodInvokerDelegate);
            }
            else
            {
                Image oldBack = picTracks.BackgroundImage;
                Image oldFore = picTracks.Image;
                picTracks.BackgroundImage = background;
                picTracks.Image = foreground;
                if (oldBack != null)
                    oldBack.Dispose();
                if (oldFore != null)
                    oldFore.Dispose();
            }
        }

        /// <summary>
        /// Writes track points as single pixels directly into locked bitmap memory. Other tracks
        /// are drawn grey first and the current track yellow last, so it stays on top. The bitmap
        /// comes from new Bitmap(width, height), which uses 32-bit ARGB pixels, so each pixel is
        /// one uint and a row is Stride / 4 uints. The bitmap is unlocked on every exit path.
        /// </summary>
        private unsafe void drawTracks(Bitmap background, bool flag_subsample, int NPOINTS,
            BackgroundWorker worker)
        {
            // Lock the bitmaps for pointer access
            var dataBack = background.LockBits(new Rectangle(0, 0, picTracks.Width, picTracks.Height),
                    ImageLockMode.WriteOnly, background.PixelFormat);

            // Pointer for background bitmap
            uint* imgBack = (uint*)dataBack.Scan0;

            // Draw track nodes if they fall within
            int incr = Math.Max(NPOINTS / Math.Max(tracks.positions.Count, 1), 1);

            // incr is each track's share of NPOINTS. Example: 10 tracks give incr 500. A
            // 20000-sample track then gets a step of 40 and draws 500 points, while a 300-sample
            // track gets step 0, which is raised to 1.
            for (int k = 0; k < tracks.positions.Count; k++)
            {
                // The current track is skipped here and drawn after this loop.
                if (k == tracks.currentTrack)
                    continue;
                // Tracks without the selected channel are skipped.
                if ((CurrentChannel < 0) || (CurrentChannel > tracks.positions[k].X.Count - 1))
                    continue;

                int NPOINTS2 = 1;
                if (flag_subsample)
                {
                    NPOINTS2 = tracks.positions[k].X[CurrentChannel].Length / incr;
                    if (NPOINTS2 < 1)
                        NPOINTS2 = 1;
                }

                for (int i = 0; i < tracks.positions[k].X[CurrentChannel].Length; i += NPOINTS2)
                {
                    Point pt = transform(tracks.positions[k].X[CurrentChannel][i], tracks.positions[k].Y[CurrentChannel][i]);
                    // Points that land outside the bitmap are skipped; writing them would go past
                    // the locked buffer.
                    if ((pt.X < 0) || (pt.Y < 0) || (pt.X > background.Width - 1) || (pt.Y > background.Height - 1))
                        continue;

                    // Row-major offset: Y rows of Stride/4 pixels, plus X. 0xFF505050 is opaque
                    // dark grey in ARGB.
                    imgBack[pt.Y * dataBack.Stride / 4 + pt.X] = 0xFF505050;
                    // Cancellation is checked after each drawn point, and the bitmap must be
                    // unlocked before returning.
                    if (worker != null && (worker.CancellationPending))
                    {
                        background.UnlockBits(dataBack);
                        return;
                    }
                }
            }

            int cur_track = tracks.currentTrack;
            // The current track index is range-checked because it may be negative or lie outside
            // the position list.
            if ((cur_track >= 0) && (cur_track < tracks.positions.Count) &&
                (CurrentChannel < tracks.positions[cur_track].X.Count))
            {
                int NPOINTS2 = 1;
                if (flag_subsample)
                {
                    NPOINTS2 = tracks.positions[cur_track].X[CurrentChannel].Length / incr;
                    if (NPOINTS2 < 1)
                        NPOINTS2 = 1;
                }

                for (int i = 0; i < tracks.positions[cur_track].X[CurrentChannel].Length; i += NPOINTS2)
                {
                    Point pt = transform(tracks.positions[cur_track].X[CurrentChannel][i], tracks.positions[cur_track].Y[CurrentChannel][i]);
                    if ((pt.X < 0) || (pt.Y < 0) || (pt.X > background.Width - 1) || (pt.Y > background.Height - 1))
                        continue;

                    // Opaque yellow marks the current track.
                    imgBack[pt.Y * dataBack.Stride / 4 + pt.X] = 0xFFFFFF00;
                    if (worker != null && (worker.CancellationPending))
                    {
                        background.UnlockBits(dataBack);
                        return;
                    }
                }
            }

            background.UnlockBits(dataBack);
        }

        /// <summary>
        /// Draws the vertical colour scale at the right edge, with its limit labels. Below 400
        /// pixels, the bar's position and size scale with the window. From 400 pixels up, a fixed
        /// 20-pixel bar sits 40 pixels from the right edge and 20 pixels from the top and bottom.
        /// Example: a 300 by 300 bitmap gives x 270, width 15, y 15, height 270.
        /// </summary>
        private void drawColourBar(Graphics dc, int width, int height, ref Bitmap colour_bar)
        {
            // Nothing is drawn until a colour-bar bitmap has been passed in at least once.
            if ((colour_bar == null) && (colbar == null))
                return;

            int cb_x, cb_y, cb_w, cb_h;
            if (width < 400)
            {
                cb_x = (int)Math.Round(0.9 * width);
                cb_w = (int)Math.Round(0.05 * width);
            }
            else
            {
                cb_x = width - 40;
                cb_w = 20;
            }

            if (height < 400)
            {
                cb_y = (int)Math.Round(0.05 * height);
                cb_h = (int)Math.Round(0.9 * height);
            }
            else
            {
                cb_y = 20;
                cb_h = height - 40;
            }

            // The first bitmap passed in is copied and rotated 270 degrees into colbar; later
            // calls draw the cached copy, whatever colour_bar holds.
            if (colbar == null)
            {
                colbar = new Bitmap(colour_bar);
                colbar.RotateFlip(RotateFlipType.Rotate270FlipNone);
            }

            using (ImageAttributes wrapMode = new ImageAttributes())
            {
                // Tile wrap mode makes GDI+ take the stretched image's edge pixels from the image
                // itself rather than blending them toward transparent.
                wrapMode.SetWrapMode(System.Drawing.Drawing2D.WrapMode.Tile);
                dc.DrawImage(colbar, new Rectangle(cb_x, cb_y, cb_w, cb_h), 0, 0, colbar.Width, colbar.Height, GraphicsUnit.Pixel, wrapMode);
            }

            // The labels come from the settings form's text boxes exactly as typed. The max label
            // sits above the bar (LineAlignment Far at cb_y) and the min label below it (Near at
            // cb_y + cb_h).
            using (Font semiboldArial = new Font("Arial", 12, FontStyle.Bold))
            {
                StringFormat string_fmt = new StringFormat(StringFormatFlags.NoClip);
                string_fmt.Alignment = StringAlignment.Center;
                
                using (SolidBrush sb = new SolidBrush(Color.DarkSlateGray))
                {
                    // Four dark copies, each offset by one pixel in a different direction, form an
                    // outline; the ivory copies drawn last sit on top, so the text stands out over
                    // any chart colour.
                    string_fmt.LineAlignment = StringAlignment.Far;
                    dc.DrawString(parent.frmSet.txtVTScaleMax.Text, semiboldArial, sb, cb_x + cb_w / 2f - 1, cb_y, string_fmt);
                    dc.DrawString(parent.frmSet.txtVTScaleMax.Text, semiboldArial, sb, cb_x + cb_w / 2f + 1, cb_y, string_fmt);
                    dc.DrawString(parent.frmSet.txtVTScaleMax.Text, semiboldArial, sb, cb_x + cb_w / 2f, cb_y + 1, string_fmt);
                    dc.DrawString(parent.frmSet.txtVTScaleMax.Text, semiboldArial, sb, cb_x + cb_w / 2f, cb_y - 1, string_fmt);

                    string_fmt.LineAlignment = StringAlignment.Near;
                    dc.DrawString(parent.frmSet.txtVTScaleMin.Text, semiboldArial, sb, cb_x + cb_w / 2f - 1, cb_y + cb_h, string_fmt);
                    dc.DrawString(parent.frmSet.txtVTScaleMin.Text, semiboldArial, sb, cb_x + cb_w / 2f + 1, cb_y + cb_h, string_fmt);
                    dc.DrawString(parent.frmSet.txtVTScaleMin.Text, semiboldArial, sb, cb_x + cb_w / 2f, cb_y + cb_h - 1, string_fmt);
                    dc.DrawString(parent.frmSet.txtVTScaleMin.Text, semiboldArial, sb, cb_x + cb_w / 2f, cb_y + cb_h + 1, string_fmt);

                    sb.Color = Color.Ivory;
                    string_fmt.LineAlignment = StringAlignment.Far;
                    dc.DrawString(parent.frmSet.txtVTScaleMax.Text, semiboldArial, sb, cb_x + cb_w / 2f, cb_y, string_fmt);

                    string_fmt.LineAlignment = StringAlignment.Near;
                    dc.DrawString(parent.frmSet.txtVTScaleMin.Text, semiboldArial, sb, cb_x + cb_w / 2f, cb_y + cb_h, string_fmt);
                }
            }
        }

        /// <summary>
        /// Draws each visible target as a circle, a centre dot, an enclosing triangle and its name,
        /// all in cyan. When subsampling, only every incr-th target is considered; for example, 400
        /// targets with a budget of 50 give incr 8.
        /// </summary>
        private void drawTargets(Graphics dc, bool flag_subsample, int NTARGETS, BackgroundWorker worker)
        {
            Brush sb_cyan = new SolidBrush(Color.Cyan);
            Pen red_pen = new Pen(Color.Cyan);
            Font semiboldArial = new Font("Arial", target_size + 2);

            // Define corner points of triangle
            PointF[] triangle = new PointF[3];
            // trilen = size/2 * sqrt(3) puts the base corners at plus and minus trilen, size/2
            // below the centre, and the apex size above the centre. For size 8: the base is at
            // y+4, the apex at y-8 and the height is 12, so the equilateral triangle's incircle
            // (radius height/3 = 4) is the target circle.
            double sqrt3 = Math.Sqrt(3);
            int incr = 1;
            if (flag_subsample)
            {
                incr = target_x.Length / NTARGETS;
                if (incr < 1)
                    incr = 1;
            }

            int k = 0;
            while (k < target_x.Length)
            {
                if (showTargets[k])
                {
                    // Targets are not clipped here; GDI+ simply discards drawing that falls
                    // outside the bitmap.
                    Point pt = transform(target_x[k], target_y[k]);

                    double trilen = target_size / 2.0 * sqrt3;
                    triangle[0].X = (float)(pt.X - trilen);
                    triangle[1].X = (float)(pt.X + trilen);
                    triangle[2].X = (float)(pt.X);

                    triangle[0].Y = (float)(pt.Y + target_size / 2.0);
                    triangle[1].Y = (float)(pt.Y + target_size / 2.0);
                    triangle[2].Y = (float)(pt.Y - (trilen * sqrt3 - target_size / 2.0));

                    // Draw the target symbol
                    dc.DrawEllipse(red_pen, (float)(pt.X - target_size / 2.0), (float)(pt.Y - target_size / 2.0), target_size, target_size);
                    dc.FillEllipse(sb_cyan, pt.X - 2, pt.Y - 2, 4, 4);
                    dc.DrawPolygon(red_pen, triangle);
                    // The name is placed up and to the right of the symbol, offset by one target
                    // size on each axis.
                    dc.DrawString(target_text[k], semiboldArial, sb_cyan, new PointF(pt.X + target_size, pt.Y - target_size));

                    // Cancellation is checked only after a target has been drawn.
                    if (worker != null && (worker.CancellationPending))
                    {
                        return;
                    }
                }
                k += incr;
            }

            sb_cyan.Dispose();
            red_pen.Dispose();
            semiboldArial.Dispose();
        }

        /// <summary>
        /// Draws every point of the current reflector as a filled circle, coloured from the rainbow
        /// tables by depth or, in isopach mode, by isopach. When subsampling, NDEPTHS is split
        /// evenly across files: incr is each file's share, and each file's step is its point count
        /// divided by that share.
        /// </summary>
        private void drawDepths(Graphics dc, bool flag_subsample, int NDEPTHS, BackgroundWorker worker)
        {
            Brush sb_pale_green = new SolidBrush(Color.PaleGreen);

            int colour;
            cmap colmap = new cmap();

            // A non-null list holds one entry per loaded file, so Count is at least 1 here.
            // Example: 4 files give incr 25, and a file with 1000 points then uses step 40.
            int incr = NDEPTHS / depths[CurrentReflector].Count;
            if (incr < 1)
                incr = 1;

            for (int i = 0; i < depths[CurrentReflector].Count; i++)
            {
                // Skip this track if we're displaying the isopach and we don't have a 0 reflector
                if ((showIsopach) && (!depths[CurrentReflector][i].seabed_available))
                    continue;

                int NPOINTS2 = 1;
                if (flag_subsample)
                {
                    NPOINTS2 = depths[CurrentReflector][i].nDepths / incr;
                    if (NPOINTS2 < 1)
                        NPOINTS2 = 1;
                }

                int j = 0;
                while (j < depths[CurrentReflector][i].nDepths)
                {
                    Point pt = transform(depths[CurrentReflector][i].easting[j], depths[CurrentReflector][i].northing[j]);

                    // Colour index example: with scale limits 100..300, a depth of 200 gives 0.5 *
                    // 255 = 127.5, which Math.Round (half to even) turns into 128. Values outside
                    // the limits are clamped below, so they take the end colours.
                    if (showIsopach)
                        colour = (int)Math.Round((depths[CurrentReflector][i].isopach[j] - min_isopach_scale) / (max_isopach_scale - min_isopach_scale) * 255);
                    else
                        colour = (int)Math.Round((depths[CurrentReflector][i].depth[j] - min_depth_scale) / (max_depth_scale - min_depth_scale) * 255);

                    if (colour > 255)
                        colour = 255;
                    else if (colour < 0)
                        colour = 0;

                    // A brush is built for each point from cmap's rainbow tables, indexed 0..255.
                    dc.FillEllipse(new SolidBrush(Color.FromArgb(colmap.rainbow_r[colour], colmap.rainbow_g[colour], colmap.rainbow_b[colour])), pt.X - depth_size / 2,
                        pt.Y - depth_size / 2, depth_size, depth_size);

                    if (worker != null && (worker.CancellationPending))
                        return;

                    j += NPOINTS2;
                }
            }

            sb_pale_green.Dispose();
        }

        /// <summary>
        /// Marks filename as current in the track store and redraws, so its track is drawn yellow.
        /// </summary>
        public void setCurrent(string filename)
        {
            if (tracks != null)
            {
                tracks.setCurrent(filename);
                drawTracks();
            }
        }

        /// <summary>
        /// Draws a translucent white cross at a world position directly onto the control surface,
        /// not into the bitmaps, so it disappears at the next repaint. Positions within 12 pixels
        /// of an edge are ignored, which keeps the 24-pixel marker box inside the picture.
        /// </summary>
        public void setCurrentPosition(double x, double y)
        {
            Point pt = transform(x, y);

            if ((pt.X < 12) || (pt.X > picTracks.Width - 13) ||
                (pt.Y < 12) || (pt.Y > picTracks.Height - 13))
                return;

            // Invalidate followed by Update repaints the old marker's area from the stored images
            // right away, erasing the previous cross before the new one is drawn.
            picTracks.Invalidate(old_pos);
            picTracks.Update();

            Graphics dc = picTracks.CreateGraphics();
            Pen shadow = new Pen(Color.FromArgb(128, Color.White), 3);
            dc.DrawLine(shadow, pt.X - 10, pt.Y - 10, pt.X + 10, pt.Y + 10);
            dc.DrawLine(shadow, pt.X - 10, pt.Y + 10, pt.X + 10, pt.Y - 10);
            // Remembered so that the next call can erase this cross.
            old_pos = new Rectangle(pt.X - 12, pt.Y - 12, 24, 24);
        }

        // =========================================
        // Data processing stuff
        // =========================================
        public void initTracks(Settings settings, ToolStripStatusLabel status)
        {
            // Replaces the track store and resets the reflector cache and the view. Center() reads
            // the new store's extents, so it must run after the Tracks construction.
            tracks = new Tracks(parent, settings, status);

            depths = null;
            // A fresh array of null lists drops all reflector data until loadAllReflectors runs
            // again.
            depths = new List<Depths>[NREFLECTORS + 1];

            // This also resets the zoom/orientation
            matrixClear();
            // Centring right after matrixClear gives the default fit, with no zoom or rotation.
            Center();

            // Wipe the old image
            drawTracks();
        }

        // =========================================
        // Targets
        // =========================================
        public void setTargets(ref Target targets)
        {
            // Copies target positions, names and visibility flags into the parallel arrays and
            // redraws. A null or empty target set clears all four arrays, so no targets are drawn.
            if (targets == null)
            {
                target_x = null;
                target_y = null;
                target_text = null;
                showTargets = null;
                drawTracks();
                return;
            }

            int NTARGETS = targets.targets.Count;
            if (NTARGETS == 0)
            {
                target_x = null;
                target_y = null;
                target_text = null;
                showTargets = null;
                drawTracks();
                return;
            }

            target_x = new double[NTARGETS];
            target_y = new double[NTARGETS];
            target_text = new string[NTARGETS];
            showTargets = new bool[NTARGETS];

            for (int i = 0; i < NTARGETS; i++)
            {
                target_x[i] = targets.targets[i].x_pos;
                target_y[i] = targets.targets[i].y_pos;
                // Positions are converted in place with parent.geo.Pos2Meters, and transform()
                // later receives these converted values.
                parent.geo.Pos2Meters(ref target_x[i]);
                parent.geo.Pos2Meters(ref target_y[i]);
                target_text[i] = targets.targets[i].name;
                showTargets[i] = targets.targets[i].visibleVT;
            }
            drawTracks();
        }

        // =========================================
        // Repaint stuff
        // =========================================
        private void picTracks_SizeChanged(object sender, EventArgs e)
        {
            // Resizing needs a full redraw: the bitmaps are created at the picture box size, and
            // transform() fits the extents to it.
            if (tracks != null)
                drawTracks();
        }

        /// <summary>
        /// Refreshes only the visibility flags, reallocating the array when the target count
        /// differs; positions and names stay as setTargets left them. target must not be null.
        /// </summary>
        public void setDisplayTargets(ref Target target)
        {
            int target_count = target.targets.Count;
            if ((showTargets == null) || (showTargets.Length != target_count))
                showTargets = new bool[target.targets.Count];

            for (int i = 0; i < target_count; i++)
                showTargets[i] = target.targets[i].visibleVT;
            drawTracks();
        }

        public void setIsopach(bool val, bool redraw = true)
        {
            // With redraw set to false, a caller can change several display settings and then draw
            // once.
            showIsopach = val;
            if (redraw)
                drawTracks();
        }

        // =========================================
        // Depth / Isopach reflectors
        // =========================================
        public void loadAllReflectors(List<string> filenames, string projectPath, int channel, ToolStripStatusLabel status)
        {
            // Builds the whole depths cache from disk. For each file it reads the seabed into
            // depths[0] and each reflector into depths[1..NREFLECTORS], always adding one entry
            // per list so positions line up across lists, and it widens the min/max limits. With
            // an empty file list, every slot stays null.
            depths = null;
            depths = new List<Depths>[NREFLECTORS + 1];
            if (filenames.Count == 0)
                return;

            // Keep track of files that are not available
            List<string> err_file_not_avail = new List<string>();
            // Sentinel values, so the first real value replaces them; if no file yields any points
            // they stay at 1e99 and -1e99.
            min_depth = min_isopach = 1e99;
            max_depth = max_isopach = -1e99;

            // For each file read the seabed reflector and add it to the track...
            for (int k = 0; k < filenames.Count; k++)
            {
                status.Text = String.Format(Defines.msg["IDS_TRACKSLOADDEPTH"], filenames[k], (k + 1), filenames.Count);
                // DoEvents lets the status label repaint while the load loop runs.
                Application.DoEvents();

                string path;
                // Relative names are resolved under the project's Raw folder.
                if (Path.IsPathRooted(filenames[k]))
                    path = filenames[k];
                else
                    path = projectPath + "\\Raw\\" + filenames[k];

                Seabed seabed = new Seabed(projectPath, path, channel);
                // A seabed counts as available when its depth array was loaded.
                bool seabed_available = (seabed.depth != null);

                if (depths[0] == null)
                    depths[0] = new List<Depths>();

                // Depths is a struct, so each Add stores a copy. The same variable is reused for
                // every reflector below without the stored entries sharing fields, and the arrays
                // come from ToArray, so they are not shared either.
                Depths depth = new Depths();
                depth.filename = filenames[k];
                depth.seabed_available = false;

                List<double> nor = new List<double>();
                List<double> eas = new List<double>();
                List<double> dep = new List<double>();
                int last_pos = -1;

                // Jump to the next one in the list if missing and add empty foldercontents
                // to keep indexes sensible
                if (!seabed_available)
                {
                    depth.nDepths = 0;
                    depths[0].Add(depth);
                }
                else
                {
                    depth.nDepths = seabed.depth.Length;
                    for (int i = 0; i < seabed.depth.Length; i++)
                    {
                        // Seabed sample i is located with getLat/getLon. last_pos is passed by ref
                        // across these calls and starts at -1 for this pass.
                        nor.Add(tracks.getLat(path, i, channel, ref last_pos));
                        eas.Add(tracks.getLon(path, i, channel, ref last_pos));
                        dep.Add(seabed.depth[i]);
                    }

                    if (dep.Min() < min_depth)
                        min_depth = dep.Min();
                    if (dep.Max() > max_depth)
                        max_depth = dep.Max();

                    depth.northing = nor.ToArray();
                    depth.easting = eas.ToArray();
                    depth.depth = dep.ToArray();
                    depth.isopach = null;
                    depth.tracenum = null;
                    depths[0].Add(depth);
                }

                // For the reflector points add them only if they're available
                List<double> iso = new List<double>();
                List<int> tracenum = new List<int>();
                // Reflector i is stored at depths[i] but read from file index i - 1.
                for (int i = 1; i <= NREFLECTORS; i++)
                {
                    status.Text = String.Format(Defines.msg["IDS_TRACKSLOADDEPTH1"],
                        new object[] { filenames[k], (k + 1), filenames.Count, i });
                    Application.DoEvents();

                    Line line = new Line(projectPath, path, i - 1, parent.settings, channel);

                    if (depths[i] == null)
                        depths[i] = new List<Depths>();

                    // Clear it
                    depth.filename = filenames[k];
                    depth.northing = null;
                    depth.easting = null;
                    depth.depth = null;
                    depth.isopach = null;
                    // Every reflector entry records whether its file had a seabed, so isopach
                    // display can skip it.
                    depth.seabed_available = seabed_available;
                    depth.tracenum = null;

                    // A missing or empty node list still adds an entry, with nDepths 0 and null
                    // arrays.
                    if (line.nodes == null)
                    {
                        depth.nDepths = 0;
                        depths[i].Add(depth);
                    }
                    else
                    {
                        depth.nDepths = line.nodes.Count;
                        if (line.nodes.Count == 0)
                        {
                            // Sometimes this saves an empty Reflector file
                            depths[i].Add(depth);
                        }
                        else
                        {
                            nor.Clear();
                            eas.Clear();
                            dep.Clear();
                            iso.Clear();
                            tracenum.Clear();

                            last_pos = -1;
                            for (int j = 0; j < line.nodes.Count; j++)
                            {
                                nor.Add(tracks.getLat(path, line.nodes[j].X, channel, ref last_pos));
                                eas.Add(tracks.getLon(path, line.nodes[j].X, channel, ref last_pos));
                                dep.Add(line.nodes[j].Y);
                                double val = line.nodes[j].Y;
                                // Isopach is the node's depth minus the seabed depth at the node's
                                // trace. Example: a node at trace 40 with Y 250, over a seabed
                                // depth of 180, gives 70. Without a seabed, the isopach equals the
                                // depth.
                                if (seabed_available)
                                    val -= seabed.depth[line.nodes[j].X];
                                iso.Add(val);
                                // The trace index is kept so that updateSeabedReflector can
                                // recompute the isopach later.
                                tracenum.Add(line.nodes[j].X);
                            }

                            // Seabed and reflector depths share min_depth/max_depth, but only
                            // reflectors feed the isopach range.
                            if (dep.Min() < min_depth)
                                min_depth = dep.Min();
                            if (iso.Min() < min_isopach)
                                min_isopach = iso.Min();

                            if (dep.Max() > max_depth)
                                max_depth = dep.Max();
                            if (iso.Max() > max_isopach)
                                max_isopach = iso.Max();

                            depth.northing = nor.ToArray();
                            depth.easting = eas.ToArray();
                            depth.depth = dep.ToArray();
                            depth.isopach = iso.ToArray();
                            depth.tracenum = tracenum.ToArray();
                            depths[i].Add(depth);
                        }
                    }
                }
                status.Text = Defines.msg["IDS_TRACKSDONE"];
                Application.DoEvents();

                if (!seabed_available)
                    err_file_not_avail.Add(filenames[k]);
            }

            // Limits for drawing purposes
            if (!lock_limits)
            {
                // Unless the limits are locked, the colour range follows the data; with
                // forceMinZero, the lower bounds keep their current values.
                max_depth_scale = max_depth;
                max_isopach_scale = max_isopach;
                if (!forceMinZero)
                {
                    min_depth_scale = min_depth;
                    min_isopach_scale = min_isopach;
                }
            }
        }

        // Update seabed.  Note that the list of reflectors stores information on 
        // the different tracks to display in a cached 'fast-render' format.  This
        // update doesn't recalculate all of the reflector positions because they do
        // not depend on the seabed (except for the isopach).
        public void updateSeabedReflector(string filename, Seabed seabed, Line line, int channel)
        {
            // Rebuilds one file's seabed entry and recomputes the isopach values of that file's
            // reflectors, without recomputing reflector positions. Between the X of the line's
            // first node and the X of its last node, the line's nodes take the place of the seabed
            // samples; outside that span, the seabed samples are used.
            bool seabed_available = (seabed != null && seabed.depth != null);
            if (depths == null)
                return;

            // The file is looked up by name in the seabed list; the same position addresses it in
            // every reflector list.
            int filepos = 0;
            for (; filepos < depths[0].Count; filepos++)
            {
                if (filename.Equals(depths[0][filepos].filename))
                    break;
            }

            // Files that are not in the cache are ignored.
            if (filepos == depths[0].Count)
                return;

            // Clear it
            Depths depth = new Depths();
            depth.filename = depths[0][filepos].filename;
            depth.seabed_available = false;
            depth.nDepths = 0;

            // Is seabed available?
            if ((seabed == null) || (seabed.depth == null))
            {
                // Without a seabed, the entry is emptied and the method returns before any
                // reflector's isopach is touched, so those values stay as they were.
                depth.nDepths = 0;
                depths[0][filepos] = depth;
                return;
            }

            int snip_left, snip_right;
            if ((line == null) || (line.nodes == null) || (line.nodes.Count == 0))
            {
                // With no line, snip_left past the end and snip_right of -1 make the test below
                // true for every sample, so the whole seabed is used.
                snip_left = seabed.depth.Length + 1;
                snip_right = -1;
            }
            else
            {
                snip_left = line.nodes[0].X;
                snip_right = line.nodes[line.nodes.Count - 1].X;
            }

            List<double> nor = new List<double>();
            List<double> eas = new List<double>();
            List<double> dep = new List<double>();
            int last_index = -1;
            // Example: 1000 seabed samples and 5 line nodes spanning X 200 to 350 keep samples
            // 0..199 and 351..999 (849 points); the nodes are then appended after them, for an
            // nDepths of 854.
            for (int j = 0; j < seabed.depth.Length; j++)
            {
                if ((j < snip_left) || (j > snip_right))
                {
                    nor.Add(tracks.getLat(filename, j, channel, ref last_index));
                    eas.Add(tracks.getLon(filename, j, channel, ref last_index));
                    dep.Add(seabed.depth[j]);
                    depth.nDepths++;
                }
            }

            if (line != null && line.nodes != null)
            {
                depth.nDepths += line.nodes.Count;
                for (int j = 0; j < line.nodes.Count; j++)
                {
                    nor.Add(tracks.getLat(filename, line.nodes[j].X, channel, ref last_index));
                    eas.Add(tracks.getLon(filename, line.nodes[j].X, channel, ref last_index));
                    dep.Add(line.nodes[j].Y);
                    // Here only the line nodes widen min_depth/max_depth; the seabed samples do
                    // not.
                    if (line.nodes[j].Y < min_depth)
                        min_depth = line.nodes[j].Y;
                    if (line.nodes[j].Y > max_depth)
                        max_depth = line.nodes[j].Y;
                }
            }

            depth.northing = nor.ToArray();
            depth.easting = eas.ToArray();
            depth.depth = dep.ToArray();
            depth.isopach = null;
            depth.tracenum = null;
            depths[0][filepos] = depth;

            List<double> iso = new List<double>();
            List<int> tracenum = new List<int>();
            for (int i = 1; i <= NREFLECTORS; i++)
            {
                // For each reflector with points in this file, the isopach is recomputed from the
                // stored depth and tracenum against the new seabed. depth is a copy of the struct
                // and is written back after the change; the isopach array is replaced rather than
                // edited.
                if (depths[i][filepos].nDepths > 0)
                {
                    depth = depths[i][filepos];
                    iso.Clear();
                    last_index = -1;

                    for (int j = 0; j < depth.nDepths; j++)
                    {
                        double val = depths[i][filepos].depth[j];
                        if (seabed_available)
                            val -= seabed.depth[depths[i][filepos].tracenum[j]];
                        iso.Add(val);
                    }

                    double min_val = iso.Min();
                    if (min_val < min_isopach)
                        min_isopach = min_val;

                    double max_val = iso.Max();
                    if (max_val > max_isopach)
                        max_isopach = max_val;

                    depth.seabed_available = seabed_available;
                    depth.isopach = iso.ToArray();
                    depths[i][filepos] = depth;
                }
            }

            // Only the isopach scales follow the data here; the depth scales are left alone even
            // when min_depth/max_depth have widened.
            if (!lock_limits)
            {
                max_isopach_scale = max_isopach;
                if (!forceMinZero)
                {
                    min_isopach_scale = min_isopach;
                }
            }
        }

        // Signal that a reflector node has been added
        public void addReflector(int reflector, string filename, Seabed seabed, int x, int y, int channel, int pos)
        {
            // Inserts a new node at index pos of a reflector's entry for a file, updates the
            // limits and paints just that point onto a copy of the current background image rather
            // than redrawing everything. seabed must be non-null (only its depth may be null), pos
            // must lie in 0..nDepths, and a background image must already be installed.
            bool seabed_available = (seabed.depth != null);
            if (depths == null)
                return;

            // Index 0 is the seabed list, which these edit methods never change.
            if (reflector <= 0)
                return;
            int filepos = 0;
            for (; filepos < depths[reflector].Count; filepos++)
            {
                if (filename.Equals(depths[reflector][filepos].filename))
                    break;
            }

            if (filepos == depths[reflector].Count)
                return;

            // Builds a new entry one element longer: items before pos are copied unchanged, the
            // new node goes at pos and the rest move up one slot. Example: nDepths 4 and pos 2
            // copy items 0-1, write index 2 and move the old items 2-3 to 3-4. An empty entry has
            // null arrays, so only pos 0 works there, where neither copy runs.
            Depths depth = new Depths();
            depth.nDepths = depths[reflector][filepos].nDepths + 1;
            depth.northing = new double[depth.nDepths];
            depth.easting = new double[depth.nDepths];
            depth.depth = new double[depth.nDepths];
            depth.isopach = new double[depth.nDepths];
            depth.tracenum = new int[depth.nDepths];
            depth.seabed_available = seabed_available;
            depth.filename = depths[reflector][filepos].filename;

            if (pos > 0)
            {
                Array.Copy(depths[reflector][filepos].northing, depth.northing, pos);
                Array.Copy(depths[reflector][filepos].easting, depth.easting, pos);
                Array.Copy(depths[reflector][filepos].depth, depth.depth, pos);
                Array.Copy(depths[reflector][filepos].isopach, depth.isopach, pos);
                Array.Copy(depths[reflector][filepos].tracenum, depth.tracenum, pos);
            }

            int last_pos = -1;
            // A single lookup, so getLat/getLon start from a fresh last_pos of -1.
            depth.northing[pos] = tracks.getLat(filename, x, channel, ref last_pos);
            depth.easting[pos] = tracks.getLon(filename, x, channel, ref last_pos);
            depth.depth[pos] = y;
            double val = y;
            if (seabed_available)
                val -= seabed.depth[x];
            depth.isopach[pos] = val;
            depth.tracenum[pos] = x;

            // The limits are only widened here; they shrink only in recalculateLimits.
            if (y < min_depth)
                min_depth = y;
            if (val < min_isopach)
                min_isopach = val;
            if (y > max_depth)
                max_depth = y;
            if (val > max_isopach)
                max_isopach = val;

            // Limits for drawing purposes
            if (!lock_limits)
            {
                max_depth_scale = max_depth;
                max_isopach_scale = max_isopach;
                if (!forceMinZero)
                {
                    min_depth_scale = min_depth;
                    min_isopach_scale = min_isopach;
                }
            }


            // Items from pos onward move up one slot; when inserting at the end this copy is
            // skipped.
            if (pos < depths[reflector][filepos].nDepths)
            {
                Array.Copy(depths[reflector][filepos].northing, pos, depth.northing, pos + 1, depths[reflector][filepos].nDepths - pos);
                Array.Copy(depths[reflector][filepos].easting, pos, depth.easting, pos + 1, depths[reflector][filepos].nDepths - pos);
                Array.Copy(depths[reflector][filepos].depth, pos, depth.depth, pos + 1, depths[reflector][filepos].nDepths - pos);
                Array.Copy(depths[reflector][filepos].isopach, pos, depth.isopach, pos + 1, depths[reflector][filepos].nDepths - pos);
                Array.Copy(depths[reflector][filepos].tracenum, pos, depth.tracenum, pos + 1, depths[reflector][filepos].nDepths - pos);
            }

            depths[reflector][filepos] = depth;

            // In isopach mode, a file without a seabed is not painted, matching drawDepths.
            if ((showIsopach) && (!seabed_available))
                return;

            cmap colmap = new cmap();
            Point pt = transform(depth.easting[pos], depth.northing[pos]);
            // Only negative coordinates are rejected; points past the right or bottom edge are
            // left for GDI+ to clip.
            if ((pt.X < 0) || (pt.Y < 0))
                return;

            int colour;
            // Same colour mapping and clamping as in drawDepths.
            if (showIsopach)
                colour = (int)Math.Round((val - min_isopach_scale) / (max_isopach_scale - min_isopach_scale) * 255);
            else
                colour = (int)Math.Round((y - min_depth_scale) / (max_depth_scale - min_depth_scale) * 255);

            if (colour > 255)
                colour = 255;
            else if (colour < 0)
                colour = 0;

            // The point is painted on a copy of the background image, which then replaces the old
            // image, and the old one is disposed. The next full redraw paints it again through
            // drawDepths.
            Bitmap foreground = new Bitmap(picTracks.BackgroundImage);
            Graphics dc = Graphics.FromImage(foreground);
            Brush b = new SolidBrush(Color.FromArgb(colmap.rainbow_r[colour], colmap.rainbow_g[colour], colmap.rainbow_b[colour]));

            dc.FillEllipse(b, pt.X - depth_size / 2, pt.Y - depth_size / 2,
                depth_size, depth_size);

            Image oldBack = picTracks.BackgroundImage;
            picTracks.BackgroundImage = foreground;
            oldBack.Dispose();

            b.Dispose();
        }

        // Signal that a reflector node has been moved
        public void moveReflector(int reflector, string filename, Seabed seabed, int x, int y, int channel, int pos)
        {
            // Moves node pos of a reflector's entry in place. Depths is a struct, so the list
            // returns a copy, but its arrays are shared references, so writing their elements
            // updates the cached entry. The limits are only widened, so moving a node away from an
            // extreme keeps the old extreme until recalculateLimits runs.
            bool seabed_available = (seabed != null && seabed.depth != null);
            if (depths == null)
                return;

            if (reflector <= 0)
                return;
            if (depths[reflector] == null)
                return;

            int filepos = 0;
            for (; filepos < depths[reflector].Count; filepos++)
            {
                if (filename.Equals(depths[reflector][filepos].filename))
                    break;
            }

            if (filepos == depths[reflector].Count)
                return;
            // pos must index an existing node; positions out of range are ignored.
            if ((depths[reflector].Count <= filepos) ||
                (depths[reflector][filepos].northing.Count() <= pos))
                return;

            int last_pos = -1;
            depths[reflector][filepos].northing[pos] = tracks.getLat(filename, x, channel, ref last_pos);
            depths[reflector][filepos].easting[pos] = tracks.getLon(filename, x, channel, ref last_pos);
            depths[reflector][filepos].depth[pos] = y;
            double val = y;
            if (seabed_available)
                val -= seabed.depth[x];
            depths[reflector][filepos].isopach[pos] = val;
            depths[reflector][filepos].tracenum[pos] = x;

            if (y < min_depth)
                min_depth = y;
            if (val < min_isopach)
                min_isopach = val;
            if (y > max_depth)
                max_depth = y;
            if (val > max_isopach)
                max_isopach = val;

            // Limits for drawing purposes
            if (!lock_limits)
            {
                max_depth_scale = max_depth;
                max_isopach_scale = max_isopach;
                if (!forceMinZero)
                {
                    min_depth_scale = min_depth;
                    min_isopach_scale = min_isopach;
                }
            }
        }

        // Signal that a reflector node has been deleted
        public void delReflector(int reflector, string filename, int pos)
        {
            // Removes node pos from a reflector's entry by building arrays one element shorter.
            // When the entry becomes empty, its arrays stay null, as in an entry that never had
            // nodes.
            if (depths == null)
                return;

            if (reflector <= 0)
                return;
            int filepos = 0;
            for (; filepos < depths[reflector].Count; filepos++)
            {
                if (filename.Equals(depths[reflector][filepos].filename))
                    break;
            }

            if (filepos == depths[reflector].Count)
                return;

            Depths d = new Depths();
            d.nDepths = depths[reflector][filepos].nDepths - 1;
            // The count never goes below 0, even if the entry was already empty.
            if (d.nDepths < 0)
                d.nDepths = 0;
            d.seabed_available = depths[reflector][filepos].seabed_available;

            bool refreshLimits = true;
            if (d.nDepths > 0)
            {
                d.northing = new double[d.nDepths];
                d.easting = new double[d.nDepths];
                d.depth = new double[d.nDepths];
                d.isopach = new double[d.nDepths];
                d.tracenum = new int[d.nDepths];

                if (pos > 0)
                {
                    Array.Copy(depths[reflector][filepos].northing, d.northing, pos);
                    Array.Copy(depths[reflector][filepos].easting, d.easting, pos);
                    Array.Copy(depths[reflector][filepos].depth, d.depth, pos);
                    Array.Copy(depths[reflector][filepos].isopach, d.isopach, pos);
                    Array.Copy(depths[reflector][filepos].tracenum, d.tracenum, pos);
                }

                // Limits are recalculated only when the removed depth was within 1e-6 of min_depth
                // or max_depth, or when the entry became empty (refreshLimits then stays true).
                refreshLimits = (Math.Abs(depths[reflector][filepos].depth[pos] - min_depth) < 1e-6) ||
                    (Math.Abs(depths[reflector][filepos].depth[pos] - max_depth) < 1e-6);

                if (pos < depths[reflector][filepos].nDepths)
                {
                    // Tail copy: items after pos move down one slot. Example: nDepths 5 and pos 1
                    // copy item 0 first, then move items 2-4 to indexes 1-3.
                    Array.Copy(depths[reflector][filepos].northing, pos + 1, d.northing, pos, depths[reflector][filepos].nDepths - pos - 1);
                    Array.Copy(depths[reflector][filepos].easting, pos + 1, d.easting, pos, depths[reflector][filepos].nDepths - pos - 1);
                    Array.Copy(depths[reflector][filepos].depth, pos + 1, d.depth, pos, depths[reflector][filepos].nDepths - pos - 1);
                    Array.Copy(depths[reflector][filepos].isopach, pos + 1, d.isopach, pos, depths[reflector][filepos].nDepths - pos - 1);
                    Array.Copy(depths[reflector][filepos].tracenum, pos + 1, d.tracenum, pos, depths[reflector][filepos].nDepths - pos - 1);
                }
            }

            d.filename = depths[reflector][filepos].filename;
            depths[reflector][filepos] = d;

            if (refreshLimits)
                recalculateLimits();
        }

        // Signal that a reflector has been cleared
        public void clearReflector(int reflector, string filename)
        {
            // Empties a reflector's entry for a file but keeps its filename and seabed flag, so
            // later lookups still find it, then recalculates the limits.
            if (depths == null)
                return;

            if (reflector <= 0)
                return;
            int filepos = 0;
            for (; filepos < depths[reflector].Count; filepos++)
            {
                if (filename.Equals(depths[reflector][filepos].filename))
                    break;
            }

            if (filepos == depths[reflector].Count)
                return;

            Depths d = new Depths();
            d.nDepths = 0;
            d.filename = depths[reflector][filepos].filename;
            d.seabed_available = depths[reflector][filepos].seabed_available;

            depths[reflector][filepos] = d;

            recalculateLimits();
        }

        public void setTargetSize(int size)
        {
            // Sizes are in pixels and take effect in the redraw that follows.
            target_size = size;
            drawTracks();
        }

        public void setDepthSize(int size)
        {
            depth_size = size;
            drawTracks();
        }

        // Recalculate the min/max of depth and isopach across all reflectors
        public void recalculateLimits()
        {
            // Rescans every reflector point for depth and isopach extremes; the seabed list at
            // index 0 is not included. Entries with null depth arrays are skipped, and if none
            // have points the sentinels 1e99 and -1e99 remain.
            min_depth = min_isopach = 1e99;
            max_depth = max_isopach = -1e99;

            for (int i = 1; i <= NREFLECTORS; i++)
            {
                for (int j = 0; j < depths[i].Count; j++)
                {
                    if (depths[i][j].depth != null)
                    {
                        double val = depths[i][j].depth.Min();
                        if (val < min_depth)
                            min_depth = val;

                        val = depths[i][j].isopach.Min();
                        if (val < min_isopach)
                            min_isopach = val;

                        val = depths[i][j].depth.Max();
                        if (val > max_depth)
                            max_depth = val;

                        val = depths[i][j].isopach.Max();
                        if (val > max_isopach)
                            max_isopach = val;
                    }
                }
            }

            // Limits for drawing purposes
            if (!lock_limits)
            {
                max_depth_scale = max_depth;
                max_isopach_scale = max_isopach;
                if (!forceMinZero)
                {
                    min_depth_scale = min_depth;
                    min_isopach_scale = min_isopach;
                }
                // The redraw is inside the unlocked branch, so with locked limits the picture is
                // not refreshed here.
                drawTracks();
            }
        }

        /// <summary>
        /// Converts the colour scale limits from stored depth units to distances: depth * (us *
        /// 1e-6) * sv / 2, plus delay * 0.001 * sv / 2 for the two depth limits only. Example: us
        /// 10 and sv 1500 give 0.0075 per unit, so a limit of 200 becomes 1.5, and delay 2 adds 1.5
        /// for 3.0. The result order is min depth, max depth, min isopach, max isopach.
        /// </summary>
        public double[] getLimits(double us, double sv, double delay)
        {
            double constant = (us * 1e-6) * sv / 2.0;
            double[] limits = { min_depth_scale * constant + delay * 0.001 * sv / 2.0,
                max_depth_scale * constant + delay * 0.001 * sv / 2.0,
                min_isopach_scale * constant, max_isopach_scale * constant};
            return limits;
        }

        /// <summary>
        /// Inverse of getLimits for one limit. Types 0/1 are min/max depth and subtract the delay
        /// term; types 2/3 are min/max isopach; any other type sets nothing. Example: 3.0 with us
        /// 10, sv 1500 and delay 2 gives 2*3/0.015 = 400, minus 0.002/1e-5 = 200, leaving 200,
        /// which matches getLimits.
        /// </summary>
        public void setLimits(int type, double val, double us, double sv, double delay, bool redraw = true)
        {
            val = 2 * val / ((us * 1e-6) * sv);
            if ((type == 0) || (type == 1))
                val -= delay * 0.001 / (us * 1e-6);

            if (type == 0)
                min_depth_scale = val;
            else if (type == 1)
                max_depth_scale = val;
            else if (type == 2)
                min_isopach_scale = val;
            else if (type == 3)
                max_isopach_scale = val;

            if (redraw)
                drawTracks();
        }

        /// <summary>
        /// Neither setter redraws, so the change appears at the next drawTracks.
        /// </summary>
        public void setCurrentChannel(int channel)
        {
            CurrentChannel = channel;
        }

        public void setCurrentReflector(int reflector)
        {
            CurrentReflector = reflector;
        }
        // =========================================
        // Position stuff
        // =========================================
        private void frmTracks_Load(object sender, EventArgs e)
        {
            // The wheel handler is attached here. dragging.X = -1 marks that no pan is in
            // progress, which the subsampling test and the mouse handlers rely on.
            this.picTracks.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.picTracks_MouseWheel);
            matrixClear();
            dragging.X = -1;
            rotating = false;
        }

        private void picTracks_MouseDown(object sender, MouseEventArgs e)
        {
            // No gesture starts before tracks exist. The right button starts a pan from the
            // pressed point; Shift+left starts a rotation.
            if (tracks == null)
                return;

            if (e.Button == MouseButtons.Right)
            {
                dragging = new Point(e.X, e.Y);
                picTracks.Cursor = Cursors.Hand;
            }
            else if (((Control.ModifierKeys & Keys.Shift) == Keys.Shift) && (e.Button == MouseButtons.Left))
            {
                rotating = true;
                // Angle of the pointer around the picture centre, with y flipped to point up as in
                // matrix space.
                double dx = e.X - picTracks.Width / 2;
                double dy = picTracks.Height / 2 - e.Y;
                starting_rotation = Math.Atan2(dy, dx);
            }
        }

        private void picTracks_MouseUp(object sender, MouseEventArgs e)
        {
            // Finished dragging
            if (dragging.X >= 0)
            {
                // Ending either gesture redraws once more, now without subsampling, because
                // flag_subsample is false again.
                dragging.X = -1;
                drawTracks();
                picTracks.Cursor = Cursors.Arrow;
            }
            if (rotating)
            {
                rotating = false;
                drawTracks();
            }
        }

        private void picTracks_MouseMove(object sender, MouseEventArgs e)
        {
            // Focus is taken on every move so the picture box gets wheel events, which go to the
            // focused control.
            picTracks.Focus();

            // Pan: the mouse delta is added to the matrix translation, with y negated because
            // matrix space points up. The stored point then advances, so each move adds only its
            // own delta.
            if (dragging.X >= 0)
            {
                // Modify x/y translation
                matrixTranslate(e.X - dragging.X, dragging.Y - e.Y);
                dragging.X = e.X;
                dragging.Y = e.Y;
                drawTracks();
            }
            else if (rotating)
            {
                double dy = picTracks.Height / 2 - e.Y;
                double dx = e.X - picTracks.Width / 2;
                double angle = Math.Atan2(dy, dx);
                // Only the angle change since the last move is applied, and the new angle is
                // stored for the next move.
                matrixRotate(angle - starting_rotation);
                starting_rotation = angle;
                drawTracks();
            }
        }

        private void picTracks_MouseWheel(object sender, MouseEventArgs e)
        {
            // Zooms by 2 or 0.5 per wheel event around the cursor: move the cursor point to the
            // centre, scale about the centre, then move it back. Example: with the cursor 100
            // right of centre, a point 150 right becomes 50, then 100, then 200, so its distance
            // from the cursor doubles from 50 to 100 while the cursor point stays put.
            matrixTranslate(picTracks.Width / 2 - e.X, e.Y - picTracks.Height / 2);
            double scale;
            if (e.Delta > 0)
                scale = 2.0;
            else
                scale = 0.5;

            matrixScale(scale);
            matrixTranslate(e.X - picTracks.Width / 2, picTracks.Height / 2 - e.Y);
            drawTracks();
        }

        // Zero the transform
        public void resetPosition()
        {
            // Back to the default fit: the identity matrix, then centring of the track extents.
            matrixClear();
            Center();
            drawTracks();
        }

        // Apply the transform to the input point
        public Point transform(double x, double y)
        {
            // Maps world coordinates to picture-box pixels. The extents are fitted with one
            // world-per-pixel factor, the larger axis ratio, and shifted so that (xmin, ymin) sits
            // at minus half the picture size. The view matrix is then applied, and the result is
            // moved back to pixel space with y flipped. Example: extent 0..1100 by 0..470 in a 550
            // by 470 picture gives div 2, and with the identity matrix (1100, 470) lands at pixel
            // (550, 234).
            double div = 1.0;
            double xdist = (tracks.xmax - tracks.xmin) / picTracks.Width;
            double ydist = (tracks.ymax - tracks.ymin) / picTracks.Height;
            if (xdist > ydist)
                div = xdist;
            else
                div = ydist;

            double xx = (x - tracks.xmin) / div - picTracks.Width / 2;
            double yy = (y - tracks.ymin) / div - picTracks.Height / 2;

            double x_out;
            double y_out;

            matrixApply(xx, yy, out x_out, out y_out);
            return new Point((int)(Math.Round(x_out) + picTracks.Width / 2), picTracks.Height - 1 - ((int)Math.Round(y_out) + picTracks.Height / 2));
        }

        // Revert from screen space to global space
        private bool untransform(Point pt, out double x, out double y)
        {
            // Reverses transform(): undoes the centre shift and y flip, inverts the matrix, then
            // undoes the fit. When the matrix cannot be inverted it returns false, with x and y
            // left as the raw screen offsets.
            pt.X -= picTracks.Width / 2;
            pt.Y = -(pt.Y - (picTracks.Height / 2 - 1));

            if (!matrixUnapply(pt.X, pt.Y, out x, out y))
                return false;

            double div = 1.0;
            double xdist = (tracks.xmax - tracks.xmin) / picTracks.Width;
            double ydist = (tracks.ymax - tracks.ymin) / picTracks.Height;
            if (xdist > ydist)
                div = xdist;
            else
                div = ydist;

            x = (x + picTracks.Width / 2) * div + tracks.xmin;
            y = (y + picTracks.Height / 2) * div + tracks.ymin;

            return true;
        }

        private void matrixClear()
        {
            // Identity matrix: no pan, rotation or zoom.
            matrix = new double[3, 3];
            matrix[0, 0] = matrix[1, 1] = matrix[2, 2] = 1.0;
            matrix[0, 1] = matrix[0, 2] = matrix[1, 0] = matrix[1, 2] = matrix[2, 0] = matrix[2, 1] = 0;
        }

        private void matrixApply(double x_in, double y_in, out double x_out, out double y_out)
        {
            // Row 2 is never read; the matrix acts as a 2x3 affine map.
            x_out = x_in * matrix[0, 0] + y_in * matrix[0, 1] + matrix[0, 2];
            y_out = x_in * matrix[1, 0] + y_in * matrix[1, 1] + matrix[1, 2];
        }

        private bool matrixUnapply(double x_in, double y_in, out double x_out, out double y_out)
        {
            // Expanded form of x_out = (m11(x - m02) - m01(y - m12)) / det and y_out = (m00(y -
            // m12) - m10(x - m02)) / det. A zero determinant has no inverse, so the method returns
            // false.
            double det = matrix[0, 0] * matrix[1, 1] - matrix[0, 1] * matrix[1, 0];

            if (det == 0.0)
            {
                x_out = x_in;
                y_out = y_in;
                return false;
            }

            x_out = (x_in * matrix[1, 1] - y_in * matrix[0, 1] + matrix[0, 1] * matrix[1, 2] - matrix[0, 2] * matrix[1, 1]) / det;
            y_out = (-x_in * matrix[1, 0] + y_in * matrix[0, 0] + matrix[0, 2] * matrix[1, 0] - matrix[0, 0] * matrix[1, 2]) / det;
            return true;
        }

        // Panning stuff
        private void matrixTranslate(double dx, double dy)
        {
            // Adds to the translation column, so the shift applies after the existing rotation and
            // zoom, in screen pixels.
            double[,] temp = {{matrix[0, 0], matrix[0, 1], matrix[0, 2] + dx},
                {matrix[1, 0], matrix[1, 1], matrix[1, 2] + dy},
                {0,0,1}};
            Array.Copy(temp, matrix, matrix.Length);
        }

        // Rotating the display, doesn't affect scale
        private void matrixRotate(double angle)
        {
            // Left-multiplies by a rotation, so the view turns about the picture centre and the
            // translation turns with it. Zoom is unchanged because a rotation keeps column
            // lengths.
            double[,] temp = new double[3, 3];
            double cos_angle = Math.Cos(angle);
            double sin_angle = Math.Sin(angle);

            temp[0, 0] = matrix[0, 0] * cos_angle - matrix[1, 0] * sin_angle;
            temp[0, 1] = matrix[0, 1] * cos_angle - matrix[1, 1] * sin_angle;
            temp[0, 2] = matrix[0, 2] * cos_angle - matrix[1, 2] * sin_angle;

            temp[1, 0] = matrix[0, 0] * sin_angle + matrix[1, 0] * cos_angle;
            temp[1, 1] = matrix[0, 1] * sin_angle + matrix[1, 1] * cos_angle;
            temp[1, 2] = matrix[0, 2] * sin_angle + matrix[1, 2] * cos_angle;

            temp[2, 0] = 0.0;
            temp[2, 1] = 0.0;
            temp[2, 2] = 1.0;

            Array.Copy(temp, matrix, matrix.Length);
        }

        // Scalinging stuff
        private void matrixScale(double scale)
        {
            // Left-multiplies by a uniform scale, which scales the translation too, so the zoom is
            // about the picture centre; picTracks_MouseWheel shifts first so the zoom is about the
            // cursor instead.
            double[,] temp = {{matrix[0, 0] * scale, matrix[0, 1] * scale, matrix[0, 2] * scale},
            {matrix[1, 0] * scale, matrix[1, 1] * scale, matrix[1, 2] * scale},
            {0,0,1}};
            Array.Copy(temp, matrix, matrix.Length);
        }

        // Prevent the user from closing this window via the X
        private void frmTracks_FormClosing(object sender, FormClosingEventArgs e)
        {
            // A close by the user is cancelled: the window stays open and the view-tracks checkbox
            // on the settings form is unchecked. Closes for any other reason go ahead.
            if (e.CloseReason != CloseReason.UserClosing)
                return;

            e.Cancel = true;
            parent.frmSet.chkViewTracks.Checked = false;
        }

        // Center the view, but don't zoom in or out
        public void Center()
        {
            // Shifts the view so the screen box of the track extents is centred, leaving zoom and
            // rotation alone. The corners used are (xmin, ymax) and (xmax, ymin), top-left and
            // bottom-right on screen. Example with the extents from transform(): corners at rows
            // 234 and 469 give an offset of 117 and a shift of 235 - 117 = 118 up, placing the
            // 235-pixel-high data between rows 116 and 351.
            Point pt1 = transform(tracks.xmin, tracks.ymax);
            Point pt2 = transform(tracks.xmax, tracks.ymin);
            double offset_x = (pt2.X - pt1.X) / 2;
            double ofs_x = picTracks.Width / 2 - offset_x;

            double offset_y = (pt2.Y - pt1.Y) / 2;
            double ofs_y = picTracks.Height / 2 - offset_y;
            matrixTranslate(ofs_x, ofs_y);
        }
    }
}
