/*
 * Builds and fills the coloured regions that lie between two horizons on a profile image. In the
 * form-driven paths the lower boundary is the seabed when lower_reflector is zero and a picked
 * line otherwise, and the upper boundary is always a picked line. updateSettings copies the choice
 * from the settings form, and setDrawPolygon then converts the horizons to screen points and
 * caches the result that renderPolygon and getBounds read, so setDrawPolygon must run again after
 * each settings or horizon change. getDrawPolygonsFullScreen and getDrawPolygonsFence build fresh
 * lists in bitmap or raw trace coordinates instead. All three builders split each horizon into
 * segments and pass them to findIntersection, which closes one outline for each overlapping pair
 * of segments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Drawing.Imaging;
using SharpGL;
using System.Windows.Forms;

namespace DRAROVIO
{
    class IsopachPolygon
    {
        /// <summary>
        /// Index into the horizon choices: 0 selects the seabed, and any value r above 0 reads
        /// main_form.line[r - 1].
        /// </summary>
        public int lower_reflector;
        /// <summary>
        /// Same indexing as lower_reflector, but the seabed case is never taken for it. It must
        /// exceed lower_reflector before anything is drawn, so the defaults (0 and 1) pair the
        /// seabed with the first line.
        /// </summary>
        public int upper_reflector = 1;
        public bool enabled;
        public Color colour;

        /// <summary>
        /// Screen-space outlines cached by setDrawPolygon. Null means nothing to draw, and
        /// renderPolygon and getBounds both treat it as empty.
        /// </summary>
        List<Point[]> drawPolygons;

        // Update the settings used to render an isopach polygon
        public void updateSettings(frmSettings frmSet, int num)
        {
            // The enabled flag always comes from the single checkbox, whichever row of controls is
            // read below.
            enabled = frmSet.chkIsopachPolygon.Checked;
            // num 0 reads the primary row of from/to/colour controls, and num n above 0 reads the
            // extra row isopach_controls[n - 1], so num 1 maps to element 0.
            if (num == 0)
            {
                lower_reflector = frmSet.cmbIsopachPolygonFrom.SelectedIndex;
                upper_reflector = frmSet.cmbIsopachPolygonTo.SelectedIndex;
                colour = frmSet.lblIsopachPolygonCol.BackColor;
            }
            else
            {
                lower_reflector = frmSet.isopach_controls[num - 1].from.SelectedIndex;
                upper_reflector = frmSet.isopach_controls[num - 1].to.SelectedIndex;
                colour = frmSet.isopach_controls[num - 1].colour.BackColor;
            }
        }

        // Return whether the settings are valid
        private bool isValid()
        {
            // Equal or inverted choices are rejected. With lower 2 and upper 2 there is no layer
            // between them, so every builder and renderer exits before reading any horizon.
            if (!enabled || upper_reflector <= lower_reflector) { return false; }

            return true;
        }

        public void renderPolygon(frmMain main_form, Graphics g, bool full_image)
        {
            // Both branches need a cached result. Even the full-image path, which builds its own
            // outlines, is skipped until setDrawPolygon has produced one.
            if (!isValid())
            { return; }

            // Render above horizons polygon
            if (drawPolygons == null) { return; }
            using (SolidBrush brush = new SolidBrush(colour))
            {
                if (full_image)
                {
                    // For a full-resolution image the outlines are rebuilt in bitmap pixel
                    // coordinates. They go into a local list that shadows the field, so the screen
                    // cache is left as it was.
                    List<Point[]> drawPolygons = new List<Point[]>();
                    getDrawPolygonsFullScreen(main_form, ref drawPolygons);
                    if (drawPolygons == null)
                    { return; }

                    for (int i = 0; i < drawPolygons.Count; i++)
                    {
                        // Each outline is filled on its own with the same brush.
                        g.FillPolygon(brush, drawPolygons[i]);
                    }
                }
                else
                {
                    // Otherwise the screen-space cache from setDrawPolygon is drawn as it stands.
                    for (int i = 0; i < this.drawPolygons.Count; i++)
                    {
                        g.FillPolygon(brush, this.drawPolygons[i]);
                    }
                }
            }
        }

        public Rectangle getBounds()
        {
            // An empty rectangle at the origin is what callers get when nothing valid is cached.
            Rectangle bounds = new Rectangle(0, 0, 0, 0);

            if (!isValid() || drawPolygons == null || drawPolygons.Count == 0)
            {
                return bounds;
            }

            // The extremes are seeded from the first outline, and the loop below widens them with
            // each later one.
            int minX = drawPolygons[0].Min(x => x.X);
            int maxX = drawPolygons[0].Max(x => x.X);
            int minY = drawPolygons[0].Min(x => x.Y);
            int maxY = drawPolygons[0].Max(x => x.Y);
            for (int i = 1; i < drawPolygons.Count; i++)
            {
                minX = Math.Min(drawPolygons[i].Min(x => x.X), minX);
                maxX = Math.Max(drawPolygons[i].Max(x => x.X), maxX);
                minY = Math.Min(drawPolygons[i].Min(x => x.Y), minY);
                maxY = Math.Max(drawPolygons[i].Max(x => x.Y), maxY);
            }

            bounds.X = minX;
            bounds.Y = minY;
            // Width and height count pixels inclusively: points spanning X 10 to 20 give X = 10
            // and Width = 11.
            bounds.Width = maxX - minX + 1;
            bounds.Height = maxY - minY + 1;

            return bounds;
        }

        /// <summary>
        /// Validity is checked before polygons is replaced, so an invalid setting leaves the
        /// caller's list as it was passed in. Any later early return leaves the list empty but not
        /// null.
        /// </summary>
        public void getDrawPolygonsFullScreen(frmMain main_form, ref List<Point[]> polygons)
        {
            if (!isValid())
            { return; }

            // p0 collects the lower horizon and p1 the upper one, each as a list of segments.
            List<List<Point>> p0 = new List<List<Point>>(), p1 = new List<List<Point>>();
            polygons = new List<Point[]>();

            // With lower choice 0 the seabed is the lower boundary. It forms one continuous run
            // with a point for every trace.
            if (lower_reflector == 0)
            {
                // Get seabed coords and correct for reverse if needed
                int ref1 = upper_reflector - 1;
                // A missing seabed or upper line returns with polygons empty.
                if (main_form.seabed == null || main_form.line[ref1] == null)
                { return; }

                // Get the seabed coordinates scaled properly
                List<Point> temp = new List<Point>();
                for (int i = 0; i < main_form.seabed.depth.Length; i++)
                {
                    // X is mirrored across the off-screen bitmap. With a width of 1000, trace 0
                    // lands at X 999 and trace 999 at X 0.
                    int X = main_form.segy.offScreenBMP.Width - 1 - i;
                    int Y = main_form.seabed.depth[i];
                    // The swell offset is added only when the array exists and the form's checkbox
                    // is ticked. It is indexed by trace number.
                    if (main_form.seabed.swellCorrection != null
                            && main_form.frmSet.chkSwellCorrect.Checked)
                        Y += main_form.seabed.swellCorrection[i];

                    temp.Add(new Point(X, Y));
                }
                p0.Add(new List<Point>(temp));
                temp.Clear();

                // Get all the polygon points as we loop
                for (int i = 0; i < main_form.line[ref1].nodes.Count; i++)
                {
                    // Line nodes are mirrored the same way. The swell offset below is looked up by
                    // the node's own trace X, taken before mirroring.
                    int X = main_form.segy.offScreenBMP.Width - 1 - main_form.line[ref1].nodes[i].X;
                    int Y = main_form.line[ref1].nodes[i].Y;
                    if (main_form.seabed.swellCorrection != null
                            && main_form.frmSet.chkSwellCorrect.Checked)
                        Y += main_form.seabed.swellCorrection[main_form.line[ref1].nodes[i].X];

                    // A set endNode flag closes the current run and starts a new one at this node.
                    // A run is kept only if it has at least two points. Example: flags F,T,T,F on
                    // four nodes drop nodes 0 and 1 as single runs and keep nodes 2 and 3.
                    if (main_form.line[ref1].endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            p1.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                // The trailing run is added without the two-point check.
                p1.Add(new List<Point>(temp));
            }
            else
            {
                // Get the lower and upper reflectors and make sure they aren't null
                int ref0 = lower_reflector - 1;
                int ref1 = upper_reflector - 1;
                if (main_form.line[ref0] == null || main_form.line[ref1] == null)
                { return; }

                List<Point> temp = new List<Point>();
                for (int i = 0; i < main_form.line[ref0].nodes.Count; i++)
                {
                    int X = main_form.segy.offScreenBMP.Width - 1 - main_form.line[ref0].nodes[i].X;
                    int Y = main_form.line[ref0].nodes[i].Y;
                    // In this branch the seabed may not be loaded, so it is null-checked before
                    // swellCorrection is read.
                    if (main_form.seabed != null && main_form.seabed.swellCorrection != null
                            && main_form.frmSet.chkSwellCorrect.Checked)
                        Y += main_form.seabed.swellCorrection[main_form.line[ref0].nodes[i].X];

                    if (main_form.line[ref0].endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            p0.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                p0.Add(new List<Point>(temp));
                temp.Clear();

                // The upper line is split into segments exactly as the lower one was.
                for (int i = 0; i < main_form.line[ref1].nodes.Count; i++)
                {
                    int X = main_form.segy.offScreenBMP.Width - 1 - main_form.line[ref1].nodes[i].X;
                    int Y = main_form.line[ref1].nodes[i].Y;
                    if (main_form.seabed != null && main_form.seabed.swellCorrection != null
                            && main_form.frmSet.chkSwellCorrect.Checked)
                        Y += main_form.seabed.swellCorrection[main_form.line[ref1].nodes[i].X];

                    if (main_form.line[ref1].endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            p1.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                p1.Add(new List<Point>(temp));
            }

            // Reverse everything
            for (int i = 0; i < p0.Count; i++)
            {
                p0[i].Reverse();
            }
            for (int i = 0; i < p1.Count; i++)
            {
                p1[i].Reverse();
            }
            p0.Reverse();
            p1.Reverse();

            // Edge indices are not needed here and are discarded.
            List<int> edges;
            findIntersection(p0, p1, ref polygons, out edges);
        }

        /// <summary>
        /// Builds outlines for a fence view between two given lines in raw trace coordinates, with
        /// no mirroring and no reversal. A null line1 makes the seabed the lower boundary, and a
        /// null line2 makes it the upper one. Every segment longer than 250 points is cut to 250 by
        /// Numerical.downsample. edges returns, for each outline, the index at which it switches
        /// boundary.
        /// </summary>
        public void getDrawPolygonsFence(frmSettings frmSet, Line line1, Line line2, ref List<Point[]> polygons, Seabed seabed, out List<int> edges)
        {
            List<List<Point>> p0 = new List<List<Point>>(), p1 = new List<List<Point>>();
            polygons = new List<Point[]>();
            edges = new List<int>();

            if (line1 == null)
            {
                // Get depth/seabed coordinates for "from" line
                List<Point> temp = new List<Point>();
                // X rises by one each step, so the change test can only drop the first point, and
                // only when its Y is 0, because pX and pY start at zero.
                int pX = 0, pY = 0;
                if (seabed != null && seabed.depth != null)
                {
                    for (int i = 0; i < seabed.depth.Length; i++)
                    {
                        int X = i;
                        int Y = seabed.depth[i];
                        if (seabed.swellCorrection != null
                                && frmSet.chkSwellCorrect.Checked)
                            Y += seabed.swellCorrection[i];

                        if (X != pX || Y != pY)
                        {
                            pX = X;
                            pY = Y;
                            temp.Add(new Point(X, Y));
                        }
                    }
                    // The seabed run is downsampled once, as a whole, after the loop.
                    if (temp.Count > 250)
                        Numerical.downsample(ref temp, 250);
                }
                else
                {
                    // Without seabed depths there is no lower boundary, so polygons and edges are
                    // returned empty.
                    return;
                }

                p0.Add(new List<Point>(temp));
                temp.Clear();

                // Get depth/seabed coordinates for "to" line
                pX = 0;
                pY = 0;
                for (int i = 0; i < line2.nodes.Count; i++)
                {
                    int X = line2.nodes[i].X;
                    int Y = line2.nodes[i].Y;
                    // seabed is known to be non-null here, because it passed the depth check
                    // above.
                    if (seabed.swellCorrection != null
                            && frmSet.chkSwellCorrect.Checked)
                        Y += seabed.swellCorrection[line2.nodes[i].X];

                    // Runs are split on endNode as in the other builders. Single-point runs are
                    // dropped, but the trailing run is always kept.
                    if (line2.endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            // Each finished segment is downsampled before it is stored, so no
                            // stored segment exceeds 250 points.
                            if (temp.Count > 250)
                                Numerical.downsample(ref temp, 250);

                            p1.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                if (temp.Count > 250)
                    Numerical.downsample(ref temp, 250);

                p1.Add(new List<Point>(temp));
            }
            else if (line2 == null)
            {
                // Get depth/seabed coordinates for "from" line
                List<Point> temp = new List<Point>();
                // Here line1 is the lower boundary, and the seabed is read only afterwards as the
                // upper one.
                for (int i = 0; i < line1.nodes.Count; i++)
                {
                    int X = line1.nodes[i].X;
                    int Y = line1.nodes[i].Y;
                    if (seabed != null && seabed.swellCorrection != null
                            && frmSet.chkSwellCorrect.Checked)
                        Y += seabed.swellCorrection[line1.nodes[i].X];

                    if (line1.endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            if (temp.Count > 250)
                                Numerical.downsample(ref temp, 250);

                            p0.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                if (temp.Count > 250)
                    Numerical.downsample(ref temp, 250);

                p0.Add(new List<Point>(temp));
                temp.Clear();

                // Get depth/seabed coordinates for "to" line
                if (seabed == null || seabed.depth == null)
                    return;

                for (int i = 0; i < seabed.depth.Length; i++)
                {
                    int X = i;
                    int Y = seabed.depth[i];
                    if (seabed.swellCorrection != null
                            && frmSet.chkSwellCorrect.Checked)
                        Y += seabed.swellCorrection[i];

                    temp.Add(new Point(X, Y));
                }
                if (temp.Count > 250)
                    Numerical.downsample(ref temp, 250);

                p1.Add(new List<Point>(temp));
            }
            else
            {
                // Get depth/seabed coordinates for "from" line
                List<Point> temp = new List<Point>();
                // When both lines are given, line1 is the lower boundary and line2 the upper one,
                // and both are segmented the same way.
                for (int i = 0; i < line1.nodes.Count; i++)
                {
                    int X = line1.nodes[i].X;
                    int Y = line1.nodes[i].Y;
                    if (seabed != null && seabed.swellCorrection != null
                            && frmSet.chkSwellCorrect.Checked)
                        Y += seabed.swellCorrection[line1.nodes[i].X];

                    if (line1.endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            if (temp.Count > 250)
                                Numerical.downsample(ref temp, 250);

                            p0.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                if (temp.Count > 250)
                    Numerical.downsample(ref temp, 250);

                p0.Add(new List<Point>(temp));
                temp.Clear();

                // Get depth/seabed coordinates for "to" line
                for (int i = 0; i < line2.nodes.Count; i++)
                {
                    int X = line2.nodes[i].X;
                    int Y = line2.nodes[i].Y;
                    if (seabed != null && seabed.swellCorrection != null
                            && frmSet.chkSwellCorrect.Checked)
                        Y += seabed.swellCorrection[line2.nodes[i].X];

                    if (line2.endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            if (temp.Count > 250)
                                Numerical.downsample(ref temp, 250);

                            p1.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                if (temp.Count > 250)
                    Numerical.downsample(ref temp, 250);

                p1.Add(new List<Point>(temp));
            }

            // The edges list that findIntersection fills is handed straight back to the caller.
            findIntersection(p0, p1, ref polygons, out edges);
        }

        /// <summary>
        /// Rebuilds the screen-space cache read by renderPolygon and getBounds. Every point goes
        /// through ConvertCoord.convert with the same flag arguments. An invalid setting returns
        /// without touching the cache.
        /// </summary>
        public void setDrawPolygon(frmMain main_form)
        {
            if (!isValid())
            {
                return;
            }

            List<List<Point>> p0 = new List<List<Point>>(), p1 = new List<List<Point>>();

            if (lower_reflector == 0)
            {
                // Get seabed coords and correct for reverse if needed
                int ref1 = upper_reflector - 1;
                // A missing seabed or upper line clears and nulls the cache, so neither render nor
                // bounds uses outlines from an earlier horizon.
                if (main_form.seabed == null || main_form.line[ref1] == null)
                {
                    if (drawPolygons != null)
                    {
                        drawPolygons.Clear();
                        drawPolygons = null;
                    }
                    return;
                }

                // Get the seabed coordinates scaled properly
                List<Point> temp = new List<Point>();
                int pX = 0, pY = 0, X, Y;

                // A seabed without a depth array returns and keeps whatever was cached before.
                if (main_form.seabed == null || main_form.seabed.depth == null)
                {
                    return;
                }

                for (int i = 0; i < main_form.seabed.depth.Length; i++)
                {
                    // Consecutive traces that convert to the same screen point are dropped.
                    // Because pX and pY start at zero, a first point that converts to (0, 0) is
                    // dropped too.
                    ConvertCoord.convert(main_form, i, main_form.seabed.depth[i], out X, out Y, true, true, false);
                    if (X != pX || Y != pY)
                    {
                        pX = X;
                        pY = Y;
                        temp.Add(new Point(X, Y));
                    }
                }
                p0.Add(new List<Point>(temp));
                temp.Clear();

                // Get all the polygon points as we loop
                for (int i = 0; i < main_form.line[ref1].nodes.Count; i++)
                {
                    // Line nodes are converted without duplicate filtering and then split on
                    // endNode.
                    ConvertCoord.convert(main_form, main_form.line[ref1].nodes[i].X,
                                                    main_form.line[ref1].nodes[i].Y, out X, out Y, true, true, false);

                    if (main_form.line[ref1].endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            p1.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                p1.Add(new List<Point>(temp));
            }
            else
            {
                // Get the lower and upper reflectors and make sure they aren't null
                int ref0 = lower_reflector - 1;
                int ref1 = upper_reflector - 1;
                // Either line missing empties and nulls the cache, as in the seabed case.
                if (main_form.line[ref0] == null || main_form.line[ref1] == null)
                {
                    if (drawPolygons != null)
                    {
                        drawPolygons.Clear();
                        drawPolygons = null;
                    }
                    return;
                }

                List<Point> temp = new List<Point>();
                int X, Y;
                for (int i = 0; i < main_form.line[ref0].nodes.Count; i++)
                {
                    ConvertCoord.convert(main_form, main_form.line[ref0].nodes[i].X, 
                                                    main_form.line[ref0].nodes[i].Y, out X, out Y, true, true, false);
                    if (main_form.line[ref0].endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            p0.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                p0.Add(new List<Point>(temp));
                temp.Clear();

                for (int i = 0; i < main_form.line[ref1].nodes.Count; i++)
                {
                    ConvertCoord.convert(main_form, main_form.line[ref1].nodes[i].X, 
                                                    main_form.line[ref1].nodes[i].Y, out X, out Y, true, true, false);
                    if (main_form.line[ref1].endNode[i])
                    {
                        // We are at the end of this node segment and need to grab all the points
                        if (temp.Count > 1)
                        {
                            p1.Add(new List<Point>(temp));
                        }
                        temp.Clear();
                    }

                    temp.Add(new Point(X, Y));
                }
                p1.Add(new List<Point>(temp));
            }

            // Reverse everything
            for (int i = 0; i < p0.Count; i++)
            {
                p0[i].Reverse();
            }
            for (int i = 0; i < p1.Count; i++)
            {
                p1[i].Reverse();
            }
            p0.Reverse();
            p1.Reverse();

            List<int> edges; // Ignore edges in this method
            // Passing the field by ref lets findIntersection refill an existing cache list in
            // place, or create one when the field is null.
            findIntersection(p0, p1, ref drawPolygons, out edges);
        }

        /// <summary>
        /// Pairs every lower segment with every upper segment whose X range overlaps it and builds
        /// one closed outline per pair. It walks one boundary left to right and clips it with an
        /// interpolated point at the overlap's right edge, then walks the other boundary right to
        /// left back to the overlap's left edge. edges gets, for each outline, the index of that
        /// first clipping point, or 0 when no such point was inserted.
        /// </summary>
        private void findIntersection(List<List<Point>> p0, List<List<Point>> p1,
                                      ref List<Point[]> draw_polygons, out List<int> edges)
        {
            int count0 = p0.Count;
            int count1 = p1.Count;

            // An existing list is cleared and reused rather than replaced, which keeps the
            // caller's reference valid.
            if (draw_polygons == null)
            {
                draw_polygons = new List<Point[]>();
            }
            else
            {
                draw_polygons.Clear();
            }

            edges = new List<int>();

            // Calculate the intersection between every combination of p0 - p1 pairs of polygons
            for (int i = 0; i < count0; i++)
            {
                int count0i = p0[i].Count;
                for (int j = 0; j < count1; j++)
                {
                    int count1j = p1[j].Count;

                    // Make sure the polygons have overlap, if not just skip this combo
                    // Need to look back and forward for overlap
                    if (p1[j][0].X > p0[i][count0i - 1].X || p1[j][count1j - 1].X < p0[i][0].X)
                    { continue; }

                    // Now we know the polygons overlap, find the intersection points and create
                    // the appropriate draw polygon 
                    List<Point> drawPolygon;

                    int edgeIndex = 0;
                    // The code branches on which segment starts further left and then on which
                    // ends further right, giving four layouts.
                    if (p0[i][0].X > p1[j][0].X)
                    {
                        // p0's polygon originates to the right of p1's polygon
                        if (p0[i][count0i - 1].X < p1[j][count1j - 1].X)
                        {
                            // p0's polygon ends to the left of p1's polygon
                            // Start building the polygon with end of p0's polygon
                            drawPolygon = new List<Point>(p0[i]);

                            bool found = true;
                            // The k + 1 neighbour always exists at the first hit, because p1 ends
                            // right of p0 and so its last point never passes the test.
                            for (int k = count1j - 1; k >= 0; k--)
                            {
                                if (p1[j][k].X < p0[i][count0i - 1].X)
                                {
                                    // Intersection is to the left of p0's end, need to potentially
                                    // insert a line to the intersect point
                                    if (found)
                                    {
                                        // If p1 doesn't have a node exactly at p0's end then
                                        // need to insert a node at the intersection
                                        edgeIndex = drawPolygon.Count;
                                        drawPolygon.Add(new Point(p0[i][count0i - 1].X,
                                            interp(p1[j][k].X, p1[j][k].Y,
                                                   p1[j][k + 1].X, p1[j][k + 1].Y, p0[i][count0i - 1].X)));

                                        found = false;
                                    }

                                    // The same k then falls through here, so the point that
                                    // triggered the crossing is itself added, or clipped at p0's
                                    // start.
                                    if (!found)
                                    {
                                        // The interection has been found so need to add the
                                        // rest of p1's nodes until the edge is found
                                        if (p1[j][k].X > p0[i][0].X)
                                        {
                                            drawPolygon.Add(new Point(p1[j][k].X, p1[j][k].Y));
                                        }
                                        else
                                        {
                                            drawPolygon.Add(new Point(p0[i][0].X,
                                                interp(p1[j][k].X, p1[j][k].Y,
                                                       p1[j][k + 1].X, p1[j][k + 1].Y, p0[i][0].X)));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // p0's polygon ends to the right of p1's polygon
                            // Start building the polygon with p0's polygon
                            drawPolygon = new List<Point>();
                            drawPolygon.Add(p0[i][0]);

                            for (int k = 1; k < count0i; k++)
                            {
                                if (p0[i][k].X > p1[j][count1j - 1].X)
                                {
                                    // If p0 ends exactly at p1's end, no point passes it, so no
                                    // clipping point is added and edgeIndex stays 0.
                                    edgeIndex = drawPolygon.Count;
                                    drawPolygon.Add(new Point(p1[j][count1j - 1].X, 
                                        interp(p0[i][k - 1].X, p0[i][k - 1].Y,
                                               p0[i][k].X, p0[i][k].Y, p1[j][count1j - 1].X)));
                                    break;
                                }
                                else
                                {
                                    drawPolygon.Add(new Point(p0[i][k].X, p0[i][k].Y));
                                }
                            }

                            // This walk starts at p1's last point, which lies within p0's span,
                            // and is clipped at p0's start.
                            for (int k = count1j - 1; k >= 0; k--)
                            {
                                if (p1[j][k].X < p0[i][0].X)
                                {
                                    drawPolygon.Add(new Point(p0[i][0].X, 
                                        interp(p1[j][k].X, p1[j][k].Y,
                                               p1[j][k + 1].X, p1[j][k + 1].Y, p0[i][0].X)));
                                    break;
                                }
                                else
                                {
                                    drawPolygon.Add(new Point(p1[j][k].X, p1[j][k].Y));
                                }
                            }
                        }
                    }
                    else
                    {
                        // p1 originates to the left of p0 and ends to the right
                        if (p1[j][count1j - 1].X > p0[i][count0i - 1].X)
                        {
                            drawPolygon = new List<Point>();
                            drawPolygon.Add(p1[j][0]);

                            for (int k = 1; k < count1j; k++)
                            {
                                if (p1[j][k].X > p0[i][count0i - 1].X)
                                {
                                    // p1's polygon edge has extended beyond p0's
                                    edgeIndex = drawPolygon.Count;
                                    drawPolygon.Add(new Point(p0[i][count0i - 1].X,
                                                    interp(p1[j][k - 1].X, p1[j][k - 1].Y,
                                                           p1[j][k].X, p1[j][k].Y, p0[i][count0i - 1].X)));
                                    break;
                                }
                                else
                                {
                                    drawPolygon.Add(new Point(p1[j][k].X, p1[j][k].Y));
                                }
                            }

                            for (int k = count0i - 1; k >= 0; k--)
                            {
                                if (p0[i][k].X < p1[j][0].X)
                                {
                                    drawPolygon.Add(new Point(p1[j][0].X, 
                                                    interp(p0[i][k].X, p0[i][k].Y,
                                                           p0[i][k + 1].X, p0[i][k + 1].Y, p1[j][0].X)));
                                    break;
                                }
                                else
                                {
                                    drawPolygon.Add(new Point(p0[i][k].X, p0[i][k].Y));
                                }
                            }
                        }
                        else
                        {
                            // p1 is totally contained within p0
                            // Insert at the end of p0
                            drawPolygon = new List<Point>(p1[j]);

                            bool found = true;
                            for (int k = count0i - 1; k >= 0; k--)
                            {
                                if (p0[i][k].X < p1[j][count1j - 1].X)
                                {
                                    // Intersection is to the left of p0's end, need to potentially
                                    // insert a line to the intersect point
                                    if (found)
                                    {
                                        // If p1 doesn't have a node exactly at p0's end then
                                        // need to insert a node at the intersection
                                        edgeIndex = drawPolygon.Count;
                                        drawPolygon.Add(new Point(p1[j][count1j - 1].X,
                                            interp(p0[i][k].X, p0[i][k].Y,
                                                   p0[i][k + 1].X, p0[i][k + 1].Y, p1[j][count1j - 1].X)));
                                        found = false;
                                    }

                                    if (!found)
                                    {
                                        // The interection has been found so need to add the
                                        // rest of p0's nodes until the edge is found
                                        if (p0[i][k].X > p1[j][0].X)
                                        {
                                            drawPolygon.Add(new Point(p0[i][k].X, p0[i][k].Y));
                                        }
                                        else
                                        {
                                            drawPolygon.Add(new Point(p1[j][0].X,
                                                interp(p0[i][k].X, p0[i][k].Y,
                                                       p0[i][k + 1].X, p0[i][k + 1].Y, p1[j][0].X)));
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The outline is stored as an array, and its edge index sits at the same
                    // position in edges.
                    draw_polygons.Add(drawPolygon.ToArray());
                    edges.Add(edgeIndex);
                }
            }
        }

        // Linearly interpolate
        private int interp(double x0, double y0, double x1, double y1, double x)
        {
            // Gives the straight-line value at x through (x0, y0) and (x1, y1); through (0, 50)
            // and (30, 80) at x 20 it yields 70. Math.Round rounds halves to even by default, so
            // 62.5 becomes 62.
            return (int)Math.Round(y0 + (y1 - y0) / (x1 - x0) * (x - x0));
        }
    }
}
