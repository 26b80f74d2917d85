/*
 * Draws the seismic section's overlays (seabed, manual seabed, swell line, reflectors, isopach
 * polygons, range markers, targets and annotations) and edits the gain curve shown beside one
 * trace. The set* methods turn seabed data into screen points in the drawSeabed slots, and
 * DrawLines refreshes them with the reflectors before a repaint. renderGraphics then draws every
 * layer onto either the visible control or the full off-screen bitmap, where columns are mirrored
 * as Width - 1 - index. UpdateMainImage copies the zoomed, scrolled window of the section into
 * picMain, and UpdateTrace plots the current trace with its gain curve. The picTrace mouse
 * handlers add, drag and delete that curve's nodes, holding the node being dragged in TVGmoving
 * between down, move and up.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAROVIO
{
    internal partial class frmMain : Form
    {
        /// <summary>
        /// Rebuilds slot 1 of drawSeabed as the screen points of the manual seabed nodes. Node X is
        /// a trace index and node Y a sample row, the same coordinates as the seabed.depth indexes
        /// and values. With no manual seabed or no nodes, the slot is set to null rather than left
        /// empty, so readers must check for null.
        /// </summary>
        private void setDrawManualSeabed()
        {
            // The list is reused when it already exists and only created on first use.
            if (drawSeabed[1] == null)
            {
                drawSeabed[1] = new List<Point>();
            }
            else
            {
                drawSeabed[1].Clear();
            }

            if (manualSeaBed == null || manualSeaBed.nodes.Count == 0)
            {
                drawSeabed[1].Clear();
                drawSeabed[1] = null;
                return;
            }

            int x;
            int y;
            for (int i = 0; i < manualSeaBed.nodes.Count; i++)
            {
                ConvertCoord.convert(this, manualSeaBed.nodes[i].X, manualSeaBed.nodes[i].Y, out x, out y, true, true, false);
                drawSeabed[1].Add(new Point(x, y));
            }
        }

        /// <summary>
        /// Rebuilds slot 0 (picked seabed) and slot 2 (swell line) of drawSeabed, one screen point
        /// per trace from seabed.depth. Both lists are cleared first, so with no seabed data they
        /// stay empty rather than null. Slot 2 is what renderGraphics draws for the swell line on
        /// screen.
        /// </summary>
        private void setDrawSeabed()
        {
            if (drawSeabed[0] == null)
            {
                drawSeabed[0] = new List<Point>();
            }
            else
            {
                drawSeabed[0].Clear();
            }

            if (drawSeabed[2] == null)
            {
                drawSeabed[2] = new List<Point>();
            }
            else
            {
                drawSeabed[2].Clear();
            }

            // Without depth data the method ends here after requesting a repaint, leaving both
            // slots empty.
            if (seabed == null || seabed.depth == null)
            {
                if (genImage)
                {
                    picMain.Invalidate();
                }

                return;
            }

            int x;
            int y;
            for (int i = 0; i < seabed.depth.Length; i++)
            {
                ConvertCoord.convert(this, i, seabed.depth[i], out x, out y, true, true, false);
                drawSeabed[0].Add(new Point(x, y));
                // With swell correction enabled, the second line uses the plain depth converted
                // with a different fourth flag; otherwise it adds the per-trace swellCorrection,
                // or 0 when there is none.
                if (frmSet.chkSwellCorrect.Checked)
                {
                    ConvertCoord.convert(this, i, seabed.depth[i], out x, out y, true, false, false);
                }
                else
                {
                    ConvertCoord.convert(this, i, seabed.depth[i] + (seabed.swellCorrection != null ? seabed.swellCorrection[i] : 0), out x, out y, true, true, false);
                }

                drawSeabed[2].Add(new Point(x, y));
            }

            // The repaint is requested only while genImage is set, so a batch of updates can
            // rebuild the points without redrawing each time.
            if (genImage)
            {
                picMain.Invalidate();
            }
        }

        /// <summary>
        /// Recomputes the screen points of the reflectors, manual seabed and seabed, then repaints.
        /// The cached points are in screen coordinates, so this has to run after anything that
        /// changes zoom, scroll or the data before the next paint.
        /// </summary>
        private void DrawLines()
        {
            drawReflector.setDrawReflector(this);
            setDrawManualSeabed();
            setDrawSeabed();
            picMain.Invalidate();
        }

        /// <summary>
        /// Draws every overlay onto a bitmap the caller supplies, such as a full-size export.
        /// Nothing is drawn while no SEG-Y file is loaded.
        /// </summary>
        public void drawBitmap(Bitmap bm, bool full_image)
        {
            if (segy == null)
            {
                return;
            }

            Graphics g = Graphics.FromImage(bm);
            renderGraphics(g, full_image);
        }

        /// <summary>
        /// Draws all overlay layers in a fixed order onto g. When full_image is true, coordinates
        /// are in off-screen bitmap pixels; otherwise they are in picMain pixels. The pen and
        /// brushes are shared and recoloured by each layer, then disposed at the end. The pos list
        /// gathers the row where each drawn horizon crosses the annotation column and is passed to
        /// each layer in turn. Annotations are drawn last because they read pos.
        /// </summary>
        private void renderGraphics(Graphics g, bool full_image)
        {
            Pen pen = new Pen(SeabedColour, (float)frmSet.nudLineThickness.Value);
            SolidBrush brush = new SolidBrush(NodeColour);
            SolidBrush brushSnap = new SolidBrush(SnapNodeColour);
            List<int> pos = new List<int>();
            if (seabed != null && seabed.depth != null)
            {
                renderGraphicsSeabed(g, full_image, pen, brush, brushSnap, pos);
            }

            if (frmSet.chkPickBottom.Checked && manualSeaBed != null)
            {
                renderGraphicsManualSeabed(g, full_image, pen, brush, brushSnap, pos);
            }

            int x;
            int y;
            // On screen, the swell line uses the points cached in drawSeabed[2]. For the full
            // image, it is rebuilt from seabed.depth in mirrored bitmap columns.
            if (seabed != null && seabed.depth != null && seabed.swellCorrection != null && frmSet.chkShowSC.Checked && drawSeabed[2].Count != 0 && !full_image)
            {
                pen.Color = SwellCorrectColour;
                pen.Width = 2f;
                g.DrawLines(pen, drawSeabed[2].ToArray());
            }
            else if (seabed != null && seabed.depth != null && seabed.swellCorrection != null && frmSet.chkShowSC.Checked && full_image)
            {
                pen.Color = SwellCorrectColour;
                pen.Width = 2f;
                Point[] pts = new Point[seabed.depth.Length];
                for (int j = 0; j < seabed.depth.Length; j++)
                {
                    // Trace j goes in column Width - 1 - j. For example, with a 1000-pixel-wide
                    // bitmap, trace 0 lands in column 999.
                    pts[j].X = segy.offScreenBMP.Width - 1 - j;
                    pts[j].Y = seabed.depth[j];
                    if (!frmSet.chkSwellCorrect.Checked)
                    {
                        pts[j].Y = seabed.depth[j] + seabed.swellCorrection[j];
                    }
                }

                g.DrawLines(pen, pts);
            }

            drawReflector.renderReflectors(this, g, full_image, pen, brush, brushSnap, pos);
            for (int i = 0; i < isopach_polygons.Count; i++)
            {
                isopach_polygons[i].renderPolygon(this, g, full_image);
            }

            renderGraphicsRangeMarkers(g, full_image, pen, brush, brushSnap, pos);
            // Checked shows every target. Indeterminate shows only targets whose visibleDisplay is
            // set. Any other state draws no targets.
            if (frmSet.chkEventMarkers.CheckState == CheckState.Checked || frmSet.chkEventMarkers.CheckState == CheckState.Indeterminate)
            {
                if (targetpos != null)
                {
                    Font font = new Font("Arial", 11f);
                    pen.Color = TargetsColour;
                    pen.Width = 5f;
                    Pen targetPen = new Pen(TargetsColour);
                    brush.Color = TargetsColour;
                    // The right and bottom limits are the last pixel of the bitmap or of picMain,
                    // matching the coordinate space chosen by full_image.
                    int width = (full_image ? (segy.offScreenBMP.Width - 1) : (picMain.Width - 1));
                    int height = (full_image ? (segy.offScreenBMP.Height - 1) : (picMain.Height - 1));
                    for (int k = 0; k < targetpos.Count; k++)
                    {
                        if (frmSet.chkEventMarkers.CheckState != CheckState.Indeterminate || target.targets[targetpos[k].n].visibleDisplay)
                        {
                            ConvertCoord.convert(this, targetpos[k].x, targetpos[k].y, out x, out y, true, true, full_image);
                            // Each target gets a full-height vertical line, plus a horizontal bar
                            // nudTargetSize pixels to each side at the target's depth. The bar is
                            // clipped to 0..width, so a target at x = 5 with size 10 spans 0..15.
                            g.DrawLine(targetPen, x, 0, x, height);
                            int x2 = x - (int)frmSet.nudTargetSize.Value;
                            if (x2 < 0)
                            {
                                x2 = 0;
                            }

                            int x3 = x + (int)frmSet.nudTargetSize.Value;
                            if (x3 > width)
                            {
                                x3 = width;
                            }

                            pen.Width = (float)frmSet.nudTargetSize.Value;
                            g.DrawLine(pen, x2, y, x3, y);
                            // The name sits 4 pixels right of the line and is centred vertically
                            // on the target depth by subtracting half the font height.
                            g.DrawString(target.targets[targetpos[k].n].name, font, brush, new PointF((float)(x + 4), (float)y - font.GetHeight() / 2f));
                        }
                    }

                    targetPen.Dispose();
                }
            }

            renderGraphicsAnnotations(g, full_image, pen, brush, brushSnap, pos);
            pen.Dispose();
            brush.Dispose();
            brushSnap.Dispose();
        }

        /// <summary>
        /// Draws the picked seabed as 1x1 squares, one per trace. It also records the seabed row at
        /// the annotation column in pos. Traces inside the manual seabed's span are drawn in
        /// SeabedOldColour, because the manual line replaces them there.
        /// </summary>
        private void renderGraphicsSeabed(Graphics g, bool full_image, Pen pen, SolidBrush brush, SolidBrush brushSnap, List<int> pos)
        {
            bool foundPos = false;
            int manSeabedBegin;
            int manSeabedEnd;
            // The span runs from the first to the last manual node's X, so nodes are expected in
            // increasing X. Without manual picking, both ends are set to the trace count, which
            // puts the span at or past the last trace index.
            if (frmSet.chkPickBottom.Checked && manualSeaBed != null && manualSeaBed.nodes.Count > 0)
            {
                manSeabedBegin = manualSeaBed.nodes[0].X;
                manSeabedEnd = manualSeaBed.nodes[manualSeaBed.nodes.Count - 1].X;
            }
            else
            {
                manSeabedBegin = segy.ntraces[segy.active_channel_index];
                manSeabedEnd = segy.ntraces[segy.active_channel_index];
            }

            int x;
            if (frmSet.chkShowSeabed.Checked && drawSeabed[0] != null && !full_image)
            {
                for (x = 0; x < drawSeabed[0].Count; x++)
                {
                    if (x >= manSeabedBegin && x <= manSeabedEnd)
                    {
                        pen.Color = SeabedOldColour;
                    }
                    else
                    {
                        pen.Color = SeabedColour;
                    }

                    g.DrawRectangle(pen, drawSeabed[0][x].X, drawSeabed[0][x].Y, 1, 1);
                    // On screen, only the first point whose column equals annotation.pos_current
                    // is recorded, so each horizon adds at most one entry to pos.
                    if (annotate_mode && !foundPos && drawSeabed[0][x].X == annotation.pos_current)
                    {
                        pos.Add(drawSeabed[0][x].Y);
                        foundPos = true;
                    }
                }
            }
            else if (frmSet.chkShowSeabed.Checked && full_image && seabed != null && seabed.depth != null)
            {
                for (x = 0; x < seabed.depth.Length; x++)
                {
                    if (x >= manSeabedBegin && x <= manSeabedEnd)
                    {
                        pen.Color = SeabedOldColour;
                    }
                    else
                    {
                        pen.Color = SeabedColour;
                    }

                    int depth = seabed.depth[x];
                    // In full-image mode the swell correction is added to the depth when
                    // chkSwellCorrect is checked.
                    if (seabed.swellCorrection != null && frmSet.chkSwellCorrect.Checked)
                    {
                        depth += seabed.swellCorrection[x];
                    }

                    // The column is mirrored as in the swell line, and the annotation match
                    // compares against that mirrored column.
                    g.DrawRectangle(pen, segy.offScreenBMP.Width - 1 - x, depth, 1, 1);
                    if (annotate_mode && segy.offScreenBMP.Width - 1 - x == annotation.pos_current)
                    {
                        pos.Add(depth);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the manual seabed as a polyline with filled square handles of nudReflectorSize
        /// pixels centred on each node. On screen it uses the cached drawSeabed[1] points. For the
        /// full image it mirrors the node X values into bitmap columns directly.
        /// </summary>
        private void renderGraphicsManualSeabed(Graphics g, bool full_image, Pen pen, SolidBrush brush, SolidBrush brushSnap, List<int> pos)
        {
            if (!full_image)
            {
                pen.Color = SeabedColour;
                // DrawLines needs at least two points, so a single node is drawn as a handle only.
                if (manualSeaBed.nodes.Count > 1)
                {
                    g.DrawLines(pen, drawSeabed[1].ToArray());
                }

                for (int i = 0; drawSeabed[1] != null && i < drawSeabed[1].Count; i++)
                {
                    g.FillRectangle(brush, new Rectangle(drawSeabed[1][i].X - (int)frmSet.nudReflectorSize.Value / 2, drawSeabed[1][i].Y - (int)frmSet.nudReflectorSize.Value / 2, (int)frmSet.nudReflectorSize.Value, (int)frmSet.nudReflectorSize.Value));
                }
            }
            else
            {
                pen.Color = SeabedColour;
                // ToArray gives a separate array of Point structs, so mirroring X here leaves
                // manualSeaBed.nodes unchanged.
                Point[] pts = manualSeaBed.nodes.ToArray();
                for (int j = 0; j < pts.Length; j++)
                {
                    pts[j].X = segy.offScreenBMP.Width - 1 - pts[j].X;
                }

                if (pts.Length > 1)
                {
                    g.DrawLines(pen, pts);
                }

                for (int k = 0; k < manualSeaBed.nodes.Count; k++)
                {
                    g.FillRectangle(brush, new Rectangle(segy.offScreenBMP.Width - 1 - manualSeaBed.nodes[k].X - (int)frmSet.nudReflectorSize.Value / 2, manualSeaBed.nodes[k].Y - (int)frmSet.nudReflectorSize.Value / 2, (int)frmSet.nudReflectorSize.Value, (int)frmSet.nudReflectorSize.Value));
                }
            }
        }

        /// <summary>
        /// Draws horizontal range markers and their labels, either in time or in depth depending on
        /// cmbUnits. Lines are drawn only when chkRangeMarkers is checked, but the labels are
        /// always drawn at the right edge. Markers are aligned so labels fall on whole multiples of
        /// the spacing.
        /// </summary>
        private void renderGraphicsRangeMarkers(Graphics g, bool full_image, Pen pen, SolidBrush brush, SolidBrush brushSnap, List<int> pos)
        {
            pen.Color = RangeMarkersColour;
            pen.Width = 1f;
            Font font = new Font("Arial", 10f);
            brush.Color = RangeMarkersColour;
            // Sample interval in milliseconds. For example, Nyquist 5000 gives 1000000 / 5000 / 2
            // = 100 µs, which is 0.1 ms. A 2000-row bitmap then covers max_depth_ms = 200 ms.
            double si_ms = 1000000.0 / (double)segy.Nyquist / 2.0 * 0.001;
            double max_depth_ms = (double)segy.offScreenBMP.Height * si_ms;
            // Text that does not parse, or a spacing of zero or less, falls back to 2 units. This
            // also keeps the loop divisions below away from zero.
            if (!double.TryParse(frmSet.txtRangeSpacing.Text, out var range_spacing) || range_spacing <= 0.0)
            {
                range_spacing = 2.0;
            }

            double range_spacing_meters = range_spacing;
            geo.Depth2meters(ref range_spacing_meters);
            double min_depth_ms = segy.delay_min[segy.active_channel_index];
            StringFormat format = new StringFormat();
            format.Alignment = StringAlignment.Far;
            int width;
            int height;
            int x;
            int y;
            if (frmSet.cmbUnits.SelectedIndex == 1)
            {
                // Depth branch. The spacing is turned into bitmap rows by dividing by half of
                // svp.WaterColumn and multiplying by 2 × Nyquist. For example, 2 m with
                // WaterColumn 1500 and Nyquist 5000 gives 2 / 750 × 10000 ≈ 26.7 rows.
                double range_spacing_ms = range_spacing_meters / (svp.WaterColumn / 2.0) * (double)segy.Nyquist * 2.0;
                min_depth_ms = min_depth_ms * 0.001 * (svp.WaterColumn / 2.0);
                // The minimum delay, now in metres, is rounded up to the next multiple of the
                // spacing. For example, 3 ms becomes 2.25 m, and the extra 1.75 m shifts the first
                // marker down by about 23.3 rows, so it is labelled 4 m.
                double extera_space = (double)(int)Math.Ceiling(min_depth_ms / range_spacing_meters) * range_spacing_meters - min_depth_ms;
                double ms_dalta = extera_space / (svp.WaterColumn / 2.0) * (double)segy.Nyquist * 2.0;
                min_depth_ms += extera_space;
                double i = min_depth_ms;
                // The label base is converted to the working units, while each step adds the
                // user-entered spacing unchanged.
                geo.Pos2WorkUnits(ref i);
                string metricString = "{0}" + Defines.msg["IDS_METRES"];
                if (!geo.GetWorkUnitsName().Equals("meters", StringComparison.OrdinalIgnoreCase))
                {
                    metricString = "{0}" + Defines.msg["IDS_FEET"];
                }

                width = (full_image ? (segy.offScreenBMP.Width - 1) : (picMain.Width - 1));
                height = (full_image ? segy.offScreenBMP.Height : picMain.Height);
                for (int j = 0; (double)j < Math.Floor(max_depth_ms * 0.001 * svp.WaterColumn / 2.0 / range_spacing_meters); j++)
                {
                    // With no extra offset, the first marker would sit on the top row, so it is
                    // skipped.
                    if (j == 0 && ms_dalta == 0.0)
                    {
                        continue;
                    }

                    ConvertCoord.convert(this, 0, (int)Math.Round(ms_dalta + (double)j * range_spacing_ms), out x, out y, true, true, full_image);
                    // Markers that map outside the visible height are skipped, so only the
                    // scrolled-in range is labelled.
                    if (y >= 0 && y < height)
                    {
                        if (frmSet.chkRangeMarkers.Checked)
                        {
                            g.DrawLine(pen, 0, y, width, y);
                        }

                        g.DrawString(string.Format(metricString, i + (double)j * range_spacing), font, brush, new PointF(width - 10, y - font.Height), format);
                    }
                }
            }
            else
            {
                // Time branch, where spacing is in ms. At 0.1 ms per row, a 2 ms spacing is 20
                // rows. A minimum delay of 3 ms gives extra space ceil(3 / 2) × 2 − 3 = 1 ms,
                // which is 10 rows, so the first label reads 4 ms at row 10.
                double range_spacing_pixels = range_spacing / si_ms;
                double extera_space = (double)(int)Math.Ceiling(min_depth_ms / range_spacing) * range_spacing - min_depth_ms;
                double ms_dalta = extera_space * 0.001 * (double)segy.Nyquist * 2.0;
                min_depth_ms += extera_space;
                width = (full_image ? (segy.offScreenBMP.Width - 1) : (picMain.Width - 1));
                height = (full_image ? segy.offScreenBMP.Height : picMain.Height);
                for (int i = 0; (double)i < max_depth_ms / range_spacing; i++)
                {
                    if (i == 0 && ms_dalta == 0.0)
                    {
                        continue;
                    }

                    ConvertCoord.convert(this, 0, (int)Math.Round(ms_dalta + (double)i * range_spacing_pixels), out x, out y, true, true, full_image);
                    if (y >= 0 && y < height)
                    {
                        if (frmSet.chkRangeMarkers.Checked)
                        {
                            g.DrawLine(pen, 0, y, width, y);
                        }

                        g.DrawString(string.Format("{0}" + Defines.msg["IDS_MS"], min_depth_ms + (double)i * range_spacing), font, brush, new PointF(width - 10, y - font.Height), format);
                    }
                }
            }

            font.Dispose();
        }

        /// <summary>
        /// Draws the saved annotation columns and labels for the selected SEG-Y file, then the live
        /// annotation at pos_current. The live labels are built from the horizon rows gathered in
        /// pos. They are stored back through annotation.Set so they persist with that image.
        /// </summary>
        private void renderGraphicsAnnotations(Graphics g, bool full_image, Pen pen, SolidBrush brush, SolidBrush brushSnap, List<int> pos)
        {
            Font font = new Font("Arial", 11f);
            pen.Color = AnnotationColour;
            pen.Width = 1f;
            brush.Color = AnnotationColour;
            int x = 0;
            int y = 0;
            int image = cmbSEGYFile.SelectedIndex;
            // The outer lists are indexed by the cmbSEGYFile selection, so a selection with no
            // entry, including −1, skips the saved annotations.
            if (image >= 0 && image < annotation.pos_proj.Count)
            {
                for (int i = 0; i < annotation.pos_proj[image].Count; i++)
                {
                    ConvertCoord.convert(this, annotation.pos_proj[image][i], 0, out x, out y, true, true, full_image);
                    g.DrawLine(pen, x, 0, x, full_image ? (segy.offScreenBMP.Height - 1) : (picMain.Height - 1));
                    // Labels are drawn only up to the shorter of the position and text lists, so
                    // mismatched lengths do not throw.
                    for (int j = 0; j < annotation.label_pos_proj[image][i].Count && j < annotation.label_text_proj[image][i].Count; j++)
                    {
                        ConvertCoord.convert(this, annotation.pos_proj[image][i], annotation.label_pos_proj[image][i][j], out x, out y, true, true, full_image);
                        g.DrawString(annotation.label_text_proj[image][i][j], font, brush, new PointF(x, y));
                    }
                }
            }

            if (annotation.pos_current >= 0)
            {
                g.DrawLine(pen, annotation.pos_current, 0, annotation.pos_current, full_image ? (segy.offScreenBMP.Height - 1) : (picMain.Height - 1));
                // Sorting puts the horizons top to bottom. The first label is then the absolute
                // depth, and each later label is the thickness between it and the horizon above.
                pos.Sort();
                string metricString = Defines.msg["IDS_METRES"];
                if (!geo.GetWorkUnitsName().Equals("meters", StringComparison.OrdinalIgnoreCase))
                {
                    metricString = Defines.msg["IDS_FEET"];
                }

                int[] pos_label = new int[pos.Count];
                string[] label = new string[pos.Count];
                double prev_depth = 0.0;
                for (int i = 0; i < pos.Count; i++)
                {
                    if (i == 0)
                    {
                        // The row is converted with the first flag false and turned into a time
                        // and then a depth. When seabed depths exist, the seabed time at this
                        // trace is passed to ms2depth; otherwise 1E+10 is passed in its place.
                        ConvertCoord.convert(this, annotation.pos_current, pos[0], out x, out y, false, true, full_image);
                        prev_depth = segy.getDepthms(x, y);
                        if (seabed == null || seabed.depth == null)
                        {
                            prev_depth = svp.ms2depth(prev_depth, 1E+10, tide, segy.getDate(x), geo);
                        }
                        else
                        {
                            prev_depth = svp.ms2depth(prev_depth, segy.getDepthms(x, seabed.depth[x]), tide, segy.getDate(x), geo);
                        }

                        label[0] = string.Format("{0:0.0}", prev_depth) + metricString;
                        // Each label is centred halfway between its horizon and the one above, or
                        // the top for the first. For example, rows 100 and 160 give label centres
                        // at 50 and 130, each raised by half the font height.
                        pos_label[0] = pos[0] / 2 - font.Height / 2;
                        continue;
                    }

                    ConvertCoord.convert(this, annotation.pos_current, pos[i], out x, out y, false, true, full_image);
                    double depth = segy.getDepthms(x, y);
                    if (seabed == null || seabed.depth == null)
                    {
                        depth = svp.ms2depth(depth, 1E+10, tide, segy.getDate(x), geo);
                    }
                    else
                    {
                        depth = svp.ms2depth(depth, segy.getDepthms(x, seabed.depth[x]), tide, segy.getDate(x), geo);
                    }

                    label[i] = string.Format("{0:0.0}", depth - prev_depth) + metricString;
                    pos_label[i] = (pos[i - 1] + pos[i]) / 2 - font.Height / 2;
                    prev_depth = depth;
                }

                annotation.Set(this, annotation.pos_current, pos_label, label, image);
                for (int i = 0; i < pos.Count; i++)
                {
                    g.DrawString(label[i], font, brush, new PointF(annotation.pos_current, pos_label[i]));
                }
            }
        }

        /// <summary>
        /// Copies the visible window of the off-screen section into picMain. offsetX counts traces
        /// back from the right-hand end of the data, so x = traceCount − visibleTraces − offsetX.
        /// For example, 2000 traces at zoomX 1 in an 800-pixel box gives x = 1200 when offsetX is
        /// 0. While dragging, it draws straight onto the control. Otherwise it replaces the
        /// background image and starts timer2.
        /// </summary>
        public void UpdateMainImage()
        {
            Rectangle r = picMain.DisplayRectangle;
            int x;
            int wx;
            if (!frmSet.chkBorderDisplay.Checked || border == null)
            {
                // zoomX is held at no less than width ÷ trace count, so zooming out cannot show
                // fewer traces than fit across the box.
                double min_zoom = (double)picMain.Width / (double)segy.ntraces[segy.active_channel_index];
                if (zoomX <= min_zoom)
                {
                    zoomX = min_zoom;
                }

                x = (int)Math.Round((double)segy.ntraces[segy.active_channel_index] - (double)picMain.Width / zoomX - (double)offsetX);
                // Scrolling past the oldest trace pins x to 0 and recomputes offsetX to match. If
                // offsetX is still negative, the data is narrower than the box: the destination
                // rectangle is moved right by the uncovered pixels and narrowed by the same
                // amount.
                if (x < 0)
                {
                    x = 0;
                    offsetX = (int)Math.Round((double)segy.ntraces[segy.active_channel_index] - (double)picMain.Width / zoomX);
                    if (offsetX < 0)
                    {
                        int correction2 = (int)Math.Round((double)(-offsetX) * zoomX);
                        r.X += correction2;
                        r.Width -= correction2;
                        offsetX = 0;
                    }
                }

                wx = (int)Math.Round((double)picMain.Width / zoomX);
            }
            else
            {
                // With border display, the limits come from border.image_limits (left and right
                // columns) and border.num_points instead of the trace count. x is clamped to that
                // range from both ends.
                double min_zoom2 = (double)picMain.Width / (double)border.num_points;
                if (zoomX <= min_zoom2)
                {
                    zoomX = min_zoom2;
                }

                x = (int)Math.Round((double)border.image_limits[1] - (double)picMain.Width / zoomX - (double)offsetX);
                wx = (int)Math.Round((double)picMain.Width / zoomX);
                if ((double)x + (double)picMain.Width / zoomX > (double)border.image_limits[1])
                {
                    x = (int)Math.Round((double)border.image_limits[1] - (double)picMain.Width / zoomX);
                    offsetX = 0;
                }

                if (x < border.image_limits[0])
                {
                    x = border.image_limits[0];
                    offsetX = (int)Math.Round((double)border.image_limits[1] - (double)picMain.Width / zoomX - (double)x);
                    if (offsetX < 0)
                    {
                        int correction = (int)Math.Round((double)(-offsetX) * zoomX);
                        r.X += correction;
                        r.Width -= correction;
                        offsetX = 0;
                    }
                }

                // The source width is capped at border.num_points so the copy never asks for more
                // columns than the border covers.
                if (wx > border.num_points)
                {
                    wx = border.num_points;
                }
            }

            int y = offsetY;
            if (y < 0)
            {
                y = (offsetY = 0);
            }

            int wy = (int)Math.Round((double)picMain.Height / zoomY);
            // The vertical window is clamped so y + wy stays inside the bitmap height. If the
            // bitmap is shorter than the window, both y and offsetY go to 0.
            if (y + wy >= segy.offScreenBMP.Height)
            {
                y = segy.offScreenBMP.Height - 1 - wy;
                offsetY = y;
                if (y < 0)
                {
                    y = (offsetY = 0);
                }
            }

            // A non-negative dragging.X marks a drag in progress. The source and destination are
            // saved in imageDragPos, presumably for reuse while the drag continues.
            if (dragging.X >= 0)
            {
                picMain.CreateGraphics().DrawImage(segy.offScreenBMP, r, x, y, wx, wy, GraphicsUnit.Pixel);
                imageDragPos.rect = r;
                imageDragPos.x = x;
                imageDragPos.y = y;
                imageDragPos.w = wx;
                imageDragPos.h = wy;
            }
            else
            {
                // A fresh bitmap the size of picMain is drawn and made the background, replacing
                // the previous one.
                Bitmap thisPicture = new Bitmap(picMain.Width, picMain.Height);
                Graphics.FromImage(thisPicture).DrawImage(segy.offScreenBMP, r, x, y, wx, wy, GraphicsUnit.Pixel);
                picMain.BackgroundImage = thisPicture;
                timer2.Start();
            }
        }

        /// <summary>
        /// Resizes isopach_polygons to one more entry than frmSet.isopach_controls by adding or
        /// removing at the end. It then pushes each polygon's settings by index and redraws, except
        /// during startup configuration.
        /// </summary>
        public void changeIsopachPolygon()
        {
            int cnt = frmSet.isopach_controls.Count + 1;
            int cnt_current = isopach_polygons.Count;
            if (cnt_current < cnt)
            {
                for (int i = 0; i < cnt - cnt_current; i++)
                {
                    isopach_polygons.Add(new IsopachPolygon());
                }
            }
            else if (cnt_current > cnt)
            {
                for (int j = 0; j < cnt_current - cnt; j++)
                {
                    isopach_polygons.RemoveAt(isopach_polygons.Count - 1);
                }
            }

            for (int i = 0; i < isopach_polygons.Count; i++)
            {
                isopach_polygons[i].updateSettings(frmSet, i);
            }

            if (!startupConfig)
            {
                DrawLines();
                picMain.Invalidate();
            }
        }

        /// <summary>
        /// Plots the current trace into picTrace: amplitude across, samples down. With TVG on, it
        /// also draws the trace before gain and the gain curve with its user nodes. Nothing is
        /// drawn when genImage is off, the trace index is past the trace count, or the trace has no
        /// samples.
        /// </summary>
        private void UpdateTrace()
        {
            if (!genImage)
            {
                return;
            }

            int trace = currentTrace;
            if (trace >= segy.ntraces[segy.active_channel_index])
            {
                return;
            }

            if (segy.traces[trace].nsamps <= 0)
            {
                return;
            }

            int width = picTrace.Width;
            int height = picTrace.Height;
            double minVal = segy.minval[segy.active_channel_index];
            double maxVal = segy.maxval[segy.active_channel_index];
            // Scaled mode takes the amplitude limits from the text boxes, falling back to the
            // channel's min and max for any box that does not parse.
            if (frmSet.rdoTraceScaled.Checked)
            {
                if (!double.TryParse(frmSet.txtScaleMin.Text, out minVal))
                {
                    minVal = segy.minval[segy.active_channel_index];
                }

                if (!double.TryParse(frmSet.txtScaleMax.Text, out maxVal))
                {
                    maxVal = segy.maxval[segy.active_channel_index];
                }
            }

            // When aligned, the plot has one row per off-screen bitmap row, so it tracks the main
            // image's vertical scroll and zoom. Otherwise it has one row per sample of this trace,
            // stretched to the box height.
            int num_traces = ((!frmSet.rdoAlignTrace.Checked) ? segy.traces[trace].nsamps : segy.offScreenBMP.Height);
            Point[] pts = new Point[num_traces];
            Point[] pts2 = new Point[num_traces];
            Point[] pts3 = new Point[num_traces];
            double[] dataSpectrum = new double[num_traces];
            bool pickFFT = false;
            if (frmSet.chkBandPass.Checked && frmSet.tabControl1.SelectedIndex == frmSet.tabControl1.TabPages.IndexOf(frmSet.tabFreqFilter))
            {
                pickFFT = true;
            }

            double[] tvgC;
            int gain = (int)frmSet.nudTVGGain.Value;
            if (frmSet.chkTVG.Checked)
            {
                tvg.generate(this, segy.traces[trace].nsamps, out tvgC);
            }
            else
            {
                tvgC = new double[(int)segy.traces[trace].nsamps];
            }

            int offset = 0;
            // The offset is how many samples this trace's delay sits below the channel's minimum
            // delay. For example, a 12 ms delay with a 10 ms minimum and 100 µs sampling gives
            // 1000 × 2 / 100 = 20 samples. It is only computed when aligned and the delays differ.
            if (frmSet.rdoAlignTrace.Checked && segy.delay_max[segy.active_channel_index] != segy.delay_min[segy.active_channel_index])
            {
                offset = (int)Math.Round(1000.0 * (segy.getDelaymils(trace) - segy.delay_min[segy.active_channel_index]) / (double)segy.traces[trace].si_micros);
            }

            for (int i = 0; i < num_traces; i++)
            {
                double val = segy.getValue(trace, i, noTVG: false, 1, !frmSet.rdoAlignTrace.Checked);
                // Amplitude is mapped linearly onto 0..width−1 and clamped. For example, with
                // limits −1..1 and a 201-pixel box, 0 maps to column 100.
                int x = (int)Math.Round((val - minVal) / (maxVal - minVal) * (double)(width - 1));
                if (x < 0)
                {
                    x = 0;
                }

                if (x >= width)
                {
                    x = width - 1;
                }

                int y = ((!frmSet.rdoAlignTrace.Checked) ? ((int)Math.Round((double)i * 1.0 / (double)(segy.traces[trace].nsamps - 1) * (double)(height - 1))) : ((int)Math.Round((double)(i - offsetY) * zoomY)));
                pts[i] = new Point(x, y);
                if (pickFFT)
                {
                    dataSpectrum[i] = val;
                }

                if (frmSet.chkTVG.Checked)
                {
                    // iOld maps a plotted row back to this trace's own sample index, so the gain
                    // curve lines up with the delayed trace. Rows with no matching sample are
                    // drawn at column 0.
                    int iOld = i - offset;
                    if (iOld < 0 || iOld >= tvgC.Length)
                    {
                        x = 0;
                    }
                    else
                    {
                        double valOrg = segy.getValue(trace, i, noTVG: true, 1, !frmSet.rdoAlignTrace.Checked);
                        x = (int)Math.Round((valOrg - minVal) / (maxVal - minVal) * (double)(width - 1));
                    }

                    if (x < 0)
                    {
                        x = 0;
                    }

                    if (x >= width)
                    {
                        x = width - 1;
                    }

                    pts2[i] = new Point(x, y);
                    if (iOld < 0 || iOld >= tvgC.Length)
                    {
                        pts3[i] = new Point(0, y);
                    }
                    else
                    {
                        // The gain value is scaled so a gain equal to nudTVGGain reaches the full
                        // width.
                        pts3[i] = new Point((int)Math.Round((double)width * tvgC[iOld] / (double)gain), y);
                    }
                }
            }

            Graphics g = picTrace.CreateGraphics();
            g.Clear(picTrace.BackColor);
            Pen pen = new Pen(TraceColour);
            // With TVG on, the gained trace is drawn in TVGTraceColour and the ungained one in
            // TraceColour on top.
            if (frmSet.chkTVG.Checked)
            {
                pen.Color = TVGTraceColour;
                g.DrawLines(pen, pts);
                pen.Color = TraceColour;
                g.DrawLines(pen, pts2);
            }
            else
            {
                g.DrawLines(pen, pts);
            }

            if (currentYpos > 0)
            {
                int currentY;
                if (frmSet.rdoAlignTrace.Checked)
                {
                    currentY = (int)Math.Round((double)(currentYpos - offsetY) * zoomY);
                }
                else
                {
                    // In unaligned mode, the cursor row is scaled by the plotted row count to the
                    // box height.
                    currentY = (int)Math.Round((double)currentYpos * 1.0 / (double)num_traces * (double)height);
                }

                pen.Color = TracePosColour;
                g.DrawLine(pen, 0, currentY, width, currentY);
            }

            if (frmSet.chkTVG.Checked)
            {
                pen.Color = TVGCurveColour;
                pen.Width = 2f;
                g.DrawLines(pen, pts3);
                if (frmSet.rdoTVGUser.Checked)
                {
                    SolidBrush brush = new SolidBrush(TVGCurveNodeColour);
                    for (int j = 0; j < tvg.line.nodes.Count; j++)
                    {
                        int y;
                        if (frmSet.rdoAlignTrace.Checked)
                        {
                            // Node X is a sample index and node Y a percentage of the width. Node
                            // positions are clamped to at least 3 so the 5x5 handle drawn at x−3,
                            // y−3 does not start off the edge.
                            y = (int)Math.Round((double)(tvg.line.nodes[j].X + offset - offsetY) * zoomY);
                        }
                        else
                        {
                            y = tvg.line.nodes[j].X * height / num_traces;
                        }

                        if (y < 3)
                        {
                            y = 3;
                        }

                        int x = tvg.line.nodes[j].Y * width / 100;
                        if (x < 3)
                        {
                            x = 3;
                        }

                        g.FillRectangle(brush, x - 3, y - 3, 5, 5);
                    }

                    brush.Dispose();
                }
            }

            pen.Dispose();
            // The spectrum is sent only when band-pass is enabled and the frequency filter tab is
            // showing, matching the condition that filled dataSpectrum.
            if (frmSet.chkBandPass.Checked && frmSet.tabControl1.SelectedIndex == frmSet.tabControl1.TabPages.IndexOf(frmSet.tabFreqFilter))
            {
                UpdateFFTPic(dataSpectrum);
            }
        }

        /// <summary>
        /// In user TVG mode, a press near an existing node grabs it, and a press elsewhere adds a
        /// new node and grabs that. The mouse position becomes a sample index and a 0–100
        /// percentage, the inverse of the mapping in UpdateTrace. TVGmoving.min and max are set to
        /// one sample inside the neighbouring nodes so a drag cannot reorder the nodes. The first
        /// node is pinned to sample 0 and the last to segy.maxsamps.
        /// </summary>
        private void picTrace_MouseDown(object sender, MouseEventArgs e)
        {
            if (frmSet.rdoTVGUser.Checked)
            {
                int val = 100 * e.X / picTrace.Width;
                int y;
                if (frmSet.rdoAlignTrace.Checked)
                {
                    int offset = 0;
                    if (segy.delay_max[segy.active_channel_index] != segy.delay_min[segy.active_channel_index])
                    {
                        offset = (int)Math.Round(1000.0 * (segy.getDelaymils(currentTrace) - segy.delay_min[segy.active_channel_index]) / (double)segy.traces[currentTrace].si_micros);
                    }

                    y = (int)Math.Round((double)e.Y / zoomY + (double)offsetY - (double)offset);
                }
                else
                {
                    y = e.Y * segy.maxsamps / picTrace.Height;
                }

                int point = tvg.line.FindNearest(y, val, out var dist, out var index);
                // The pick threshold grows with the sample count and shrinks with the box size.
                // For example, 4000 samples in a 400×400 box gives 40000 × 4000 / 400 / 400 =
                // 1000.
                int dist_thresh = 40000 * segy.maxsamps / picTrace.Width / picTrace.Height;
                if (dist < (double)dist_thresh)
                {
                    TVGmoving.point = point;
                    if (point == 0)
                    {
                        TVGmoving.max = (TVGmoving.min = 0);
                    }
                    else
                    {
                        TVGmoving.min = tvg.line.nodes[point - 1].X + 1;
                    }

                    if (point == tvg.line.nodes.Count - 1)
                    {
                        TVGmoving.min = (TVGmoving.max = segy.maxsamps);
                        return;
                    }

                    TVGmoving.max = (point == 0) ? 0 : tvg.line.nodes[point + 1].X - 1;
                    return;
                }

                // AddPoint returns the index the new node took, and the bounds are computed from
                // its neighbours at that index.
                point = tvg.line.AddPoint(y, val);
                TVGmoving.point = point;
                if (point == 0)
                {
                    TVGmoving.max = (TVGmoving.min = 0);
                }
                else
                {
                    TVGmoving.min = tvg.line.nodes[point - 1].X + 1;
                }

                if (point == tvg.line.nodes.Count - 1)
                {
                    TVGmoving.min = (TVGmoving.max = segy.maxsamps);
                }
                else
                {
                    TVGmoving.max = (point == 0) ? 0 : tvg.line.nodes[point + 1].X - 1;
                }

                UpdateTrace();
            }
        }

        /// <summary>
        /// Drags the grabbed node while TVGmoving.point is non-negative, keeping it within the
        /// bounds set on mouse-down. Moving more than 30% of the width past either side deletes an
        /// interior node and ends the drag. The first and last nodes cannot be deleted this way.
        /// </summary>
        private void picTrace_MouseMove(object sender, MouseEventArgs e)
        {
            if (TVGmoving.point < 0)
            {
                return;
            }

            int val = 100 * e.X / picTrace.Width;
            int y;
            if (frmSet.rdoAlignTrace.Checked)
            {
                int offset = 0;
                if (segy.delay_max[segy.active_channel_index] != segy.delay_min[segy.active_channel_index])
                {
                    offset = (int)Math.Round(1000.0 * (segy.getDelaymils(currentTrace) - segy.delay_min[segy.active_channel_index]) / (double)segy.traces[currentTrace].si_micros);
                }

                y = (int)Math.Round((double)e.Y / zoomY + (double)offsetY - (double)offset);
            }
            else
            {
                y = e.Y * segy.maxsamps / picTrace.Height;
            }

            if ((val < -30 || val > 130) && TVGmoving.point != 0 && TVGmoving.point != tvg.line.nodes.Count - 1)
            {
                tvg.line.DelPoint(TVGmoving.point);
                // A curve left with no nodes is replaced by null.
                if (tvg.line.nodes.Count == 0)
                {
                    tvg.line = null;
                }

                UpdateTrace();
                TVGmoving.point = -1;
            }
            else
            {
                // The percentage is clamped to 0..100 for a normal move, and the sample index to
                // the TVGmoving range.
                if (val < 0)
                {
                    val = 0;
                }
                else if (val > 100)
                {
                    val = 100;
                }

                tvg.line.MovePoint(TVGmoving.point, Math.Min(Math.Max(TVGmoving.min, y), TVGmoving.max), val);
                UpdateTrace();
            }
        }

        /// <summary>
        /// Ends any drag, so later MouseMove events are ignored until the next press grabs a node.
        /// </summary>
        private void picTrace_MouseUp(object sender, MouseEventArgs e)
        {
            if (TVGmoving.point >= 0)
            {
                TVGmoving.point = -1;
            }
        }
    }
}
