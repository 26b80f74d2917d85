/*
 * Keeps a screen-space copy of each reflector line's nodes and draws the lines and node markers
 * onto a Graphics. The copy is built from main_form.line[i].nodes through ConvertCoord.convert in
 * data-to-screen mode, either whole in setDrawReflector or one node at a time after an insert or
 * move. The single-node paths invalidate only the area around the changed node on picMain.
 * renderReflectors draws from the copy for the zoomed view but recomputes points from the nodes in
 * off-screen bitmap coordinates for the full image; slot i in reflectors matches
 * main_form.line[i].
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;


namespace DRAROVIO
{
    class DrawReflector
    {
        /// <summary>
        /// One point list per reflector slot; a slot is null when that reflector has no line, and
        /// point j matches line node j.
        /// </summary>
        public List<Point>[] reflectors;
        public DrawReflector(int NREFLECTORS)
        {
            this.reflectors = new List<Point>[NREFLECTORS];
        }

        /// <summary>
        /// Empties and nulls the first NREFLECTORS slots; the array keeps its length.
        /// </summary>
        public void Clear(int NREFLECTORS)
        {
            for (int i=0;i<NREFLECTORS;i++)
            {
                if (this.reflectors[i] != null)
                {
                    this.reflectors[i].Clear();
                    this.reflectors[i] = null;
                }
            }
        }

        /// <summary>
        /// Rebuilds every slot from the nodes, so it must run after any change to zoom, offsets,
        /// border, delay or swell settings, because convert reads all of them; isopach polygons are
        /// refreshed in the same pass.
        /// </summary>
        public void setDrawReflector(frmMain main_form)
        {
            for (int i = 0; i < main_form.NREFLECTORS; i++)
            {
                // A reflector whose line was removed loses its cached points, so renderReflectors
                // skips it.
                if (main_form.line[i] == null)
                {
                    if (this.reflectors[i] != null)
                    {
                        this.reflectors[i].Clear();
                        this.reflectors[i] = null;
                    }
                    continue;
                }
                if (this.reflectors[i] == null)
                {
                    this.reflectors[i] = new List<Point>();
                }
                else
                {
                    this.reflectors[i].Clear();
                }
                for (int j=0; j < main_form.line[i].nodes.Count; j++)
                {
                    int x, y;
                    ConvertCoord.convert(main_form, main_form.line[i].nodes[j].X, main_form.line[i].nodes[j].Y, out x, out y, true);
                    this.reflectors[i].Add(new Point(x, y));
                }
            }
            for (int i=0;i<main_form.isopach_polygons.Count;i++)
            {
                main_form.isopach_polygons[i].setDrawPolygon(main_form);
            }
        }

        /// <summary>
        /// Call after node num has been inserted into line[reflector].nodes; the matching screen
        /// point goes in at the same index so the two lists stay aligned.
        /// </summary>
        public void addDrawReflector(frmMain main_form, int reflector, int num)
        {
            int x, y;
            ConvertCoord.convert(main_form, main_form.line[reflector].nodes[num].X, main_form.line[reflector].nodes[num].Y, out x, out y, true);
            if (this.reflectors[reflector] == null)
            {
                this.reflectors[reflector] = new List<Point>();
            }
            Point p = new Point(x, y);
            this.reflectors[reflector].Insert(num,p);

            int x0, x1, y0, y1;
            // The third entry stays at the new point's y, so the vertical extent covers the new
            // node; entries 0 and 1 take the neighbours' y when they exist.
            int[] y_values = new int[] { y, y, y };
            if (num==0)
            {
                x0 = x;
            }
            else
            {
                x0 = this.reflectors[reflector][num-1].X;
                y_values[0] = this.reflectors[reflector][num - 1].Y;
            }
            if (num == this.reflectors[reflector].Count-1)
            {
                x1 = x;
            }
            else
            {
                x1 = this.reflectors[reflector][num + 1].X;
                y_values[1] = this.reflectors[reflector][num + 1].Y;
            }

            y0 = y_values.Min();
            y1 = y_values.Max();

            List<Rectangle> rects = new List<Rectangle>();
            for (int i = 0; i < main_form.isopach_polygons.Count; i++)
            {
                main_form.isopach_polygons[i].setDrawPolygon(main_form);

                Rectangle rect = main_form.isopach_polygons[i].getBounds();
                rects.Add(rect);

            }
            // x1 (next node) is the left edge and x0 (previous node) the right, which fits screen
            // x falling as the node index rises under the mirrored mapping; 3 pixels of padding go
            // on each side. Example: neighbours at x 300 and 200 with y from 100 to 140 give the
            // rectangle (197, 97, 106, 46).
            Rectangle r = new Rectangle(x1 - 3, y0 - 3, x0 - x1 + 6, y1 - y0 + 6);
            main_form.picMain.Invalidate(r);
            // The isopach bounds were read after setDrawPolygon, so the new outlines are what gets
            // repainted.
            for (int i = 0; i < rects.Count; i++)
            {
                main_form.picMain.Invalidate(rects[i]);
            }
        }

        /// <summary>
        /// Call after node num of line[reflector] has moved; only the cached point is updated, and
        /// the area covering its old and new positions plus both neighbours is invalidated.
        /// </summary>
        public void moveDrawReflector(frmMain main_form, int reflector, int num)
        {
            int x, y;
            ConvertCoord.convert(main_form, main_form.line[reflector].nodes[num].X, main_form.line[reflector].nodes[num].Y, out x, out y, true);
            // Point is a struct, so this is a copy: it is changed and then stored back into the
            // list.
            Point p = this.reflectors[reflector][num];

            int left = p.X;
            int top = p.Y;

            p.X = x;
            p.Y = y;
            this.reflectors[reflector][num] = p;

            int x0, x1, y0, y1;
            // The old y fills the first three entries as placeholders and the new y is last; the
            // neighbours overwrite the first two, so min and max span the old spot, the new spot
            // and both links.
            int[] y_values = new int[] { top, top, top, y };
            if (num == 0)
            {
                // With no previous neighbour, the right edge is whichever of the old and new x is
                // larger, so both positions are repainted.
                x0 = Math.Max(x, left);
            }
            else
            {
                x0 = this.reflectors[reflector][num - 1].X;
                y_values[0] = this.reflectors[reflector][num - 1].Y;
            }
            if (num == this.reflectors[reflector].Count - 1)
            {
                // Likewise, at the last node the left edge is the smaller of the old and new x.
                x1 = Math.Min(x, left);
            }
            else
            {
                x1 = this.reflectors[reflector][num + 1].X;
                y_values[1] = this.reflectors[reflector][num + 1].Y;
            }

            y0 = y_values.Min();
            y1 = y_values.Max();

            Rectangle r = new Rectangle(x1 - 3, y0 - 3, x0 - x1 + 6, y1 - y0 + 6);
            main_form.picMain.Invalidate(r);



        }

        /// <summary>
        /// When full_image is false the cached screen points are drawn; otherwise points are
        /// rebuilt from the nodes in off-screen bitmap coordinates. In annotate mode, the y at
        /// which each reflector crosses column annotation.pos_current is appended to pos. The
        /// passed pen is recoloured and resized along the way and is left at NodeColour with width
        /// 2.
        /// </summary>
        public void renderReflectors(frmMain main_form, Graphics g, bool full_image, 
                                     Pen pen, SolidBrush brush, SolidBrush brushSnap, List<int> pos)
        {
            if (!full_image)
            {
                for (int i = 0; i < main_form.NREFLECTORS; i++)
                {
                    if (this.reflectors[i] != null)
                    {
                        pen.Color = main_form.settings.reflector_colour[i];
                        pen.Width = (float)main_form.frmSet.nudLineThickness.Value;
                        int n = this.reflectors[i].Count;
                        if (n > 1)
                        {
                            // A node flagged in endNode starts a new polyline: points start..j-1
                            // are drawn and the link from j-1 to j is left out. Example: 5 nodes
                            // with endNode set only at 2 draw 0-1 and 2-3-4.
                            int start = 0;
                            for (int j = 0; j < this.reflectors[i].Count; j++)
                            {
                                if (main_form.line[i].endNode[j])
                                {
                                    // DrawLines needs at least two points, hence this check; the
                                    // tail check below keeps the same rule.
                                    if (j - start > 1)
                                    {
                                        g.DrawLines(pen, this.reflectors[i].GetRange(start, j - start).ToArray());
                                    }
                                    start = j;
                                }
                            }
                            if (start < n - 1)
                            {
                                g.DrawLines(pen, this.reflectors[i].GetRange(start, n - start).ToArray());
                            }
                        }
                        pen.Color = main_form.NodeColour;
                        pen.Width = 2;
                        for (int j = 0; j < n; j++)
                        {
                            if (i == main_form.snapNode[0] && j == main_form.snapNode[1])
                            {
                                // Each marker is a square nudReflectorSize wide centred on the
                                // node; the snapped node is filled with brushSnap, end nodes are
                                // outlined, and the rest are filled with brush.
                                g.FillRectangle(brushSnap,(new Rectangle(this.reflectors[i][j].X - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                            this.reflectors[i][j].Y - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                            (int)main_form.frmSet.nudReflectorSize.Value, (int)main_form.frmSet.nudReflectorSize.Value)));
                            }
                            else if (main_form.line[i].endNode[j])
                            {
                                g.DrawRectangle(pen, new Rectangle(this.reflectors[i][j].X - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                            this.reflectors[i][j].Y - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                            (int)main_form.frmSet.nudReflectorSize.Value, (int)main_form.frmSet.nudReflectorSize.Value));
                            }
                            else
                            {
                                g.FillRectangle(brush, new Rectangle(this.reflectors[i][j].X - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                                this.reflectors[i][j].Y - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                                (int)main_form.frmSet.nudReflectorSize.Value, (int)main_form.frmSet.nudReflectorSize.Value));
                            }

                            if (main_form.annotate_mode && j != 0)
                            {
                                // Interpolates along the link from node j-1 to node j when the
                                // annotation column lies in [x_j, x_{j-1}); the strict test keeps
                                // the two x values apart, so the division is never by zero.
                                // Example: (300,100) to (200,140) at column 250 gives 140 + (-0.4
                                // * 50) = 120.
                                if (this.reflectors[i][j].X <= main_form.annotation.pos_current)
                                {
                                    if (this.reflectors[i][j - 1].X > main_form.annotation.pos_current)
                                    {
                                        // Line passes between these nodes
                                        double y = 1.0 * (this.reflectors[i][j - 1].Y - this.reflectors[i][j].Y) /
                                                     (this.reflectors[i][j - 1].X - this.reflectors[i][j].X) *
                                                     (main_form.annotation.pos_current - this.reflectors[i][j].X) +
                                                     this.reflectors[i][j].Y;
                                        pos.Add((int)Math.Round(y));
                                    }
                                }
                            }

                        }
                    }
                }
            }
            else
            {
                for (int i = 0; i < main_form.NREFLECTORS; i++)
                {
                    if (main_form.line[i] != null)
                    {
                        pen.Color = main_form.settings.reflector_colour[i];
                        pen.Width = (float)main_form.frmSet.nudLineThickness.Value;
                        int n = main_form.line[i].nodes.Count;
                        List<Point> r = new List<Point>();
                        for (int j = 0; j < main_form.line[i].nodes.Count; j++)
                        {
                            // Full-image points use only the mirror and swell correction, with no
                            // zoom, offset, border or delay, so they line up with the off-screen
                            // bitmap rather than the picture box.
                            int x = main_form.segy.offScreenBMP.Width - 1 - main_form.line[i].nodes[j].X;
                            int y = main_form.line[i].nodes[j].Y;

                            if (main_form.seabed.swellCorrection != null && main_form.frmSet.chkSwellCorrect.Checked)
                            {
                                // Swell is looked up by the node's data trace, not by the mirrored
                                // x.
                                y += main_form.seabed.swellCorrection[main_form.line[i].nodes[j].X];
                            }

                            r.Add(new Point(x, y));
                        }
                        if (n > 1)
                        {
                            int start = 0;
                            for (int j=0; j<r.Count;j++)
                            {
                                if (main_form.line[i].endNode[j])
                                {
                                    if (j-start > 1)
                                    {
                                        g.DrawLines(pen, r.GetRange(start, j - start).ToArray());
                                    }
                                    start = j;
                                }
                            }
                            if (start<n-1)
                            {
                                g.DrawLines(pen, r.GetRange(start, n - start).ToArray());
                            }
                        }
                        pen.Color = main_form.NodeColour;
                        pen.Width = 2;
                        for (int j = 0; j < n; j++)
                        {
                            if (i == main_form.snapNode[0] && j == main_form.snapNode[1])
                            {
                                g.FillRectangle(brushSnap, (new Rectangle(r[j].X - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                            r[j].Y - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                            (int)main_form.frmSet.nudReflectorSize.Value, (int)main_form.frmSet.nudReflectorSize.Value)));
                            }
                            else if (main_form.line[i].endNode[j])
                            {
                                g.DrawRectangle(pen, new Rectangle(r[j].X - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                            r[j].Y - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                            (int)main_form.frmSet.nudReflectorSize.Value, (int)main_form.frmSet.nudReflectorSize.Value));
                            }
                            else
                            {
                                g.FillRectangle(brush, new Rectangle(r[j].X - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                                r[j].Y - (int)main_form.frmSet.nudReflectorSize.Value / 2,
                                                                (int)main_form.frmSet.nudReflectorSize.Value, (int)main_form.frmSet.nudReflectorSize.Value));
                            }

                            if (main_form.annotate_mode && j != 0)
                            {
                                if (r[j].X <= main_form.annotation.pos_current)
                                {
                                    if (r[j - 1].X > main_form.annotation.pos_current)
                                    {
                                        // Line passes between these nodes
                                        double y = 1.0 * (r[j-1].Y - r[j].Y) / (r[j - 1].X - r[j].X) * (main_form.annotation.pos_current - r[j].X) + r[j].Y;
                                        pos.Add((int)Math.Round(y));
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
