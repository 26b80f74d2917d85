/*
 * Builds the OpenGL display lists and textures for a 3D fence diagram of the selected `.fence`
 * profiles in the project's DRAROVIO folder. `set_path` reads every selected file once to get the
 * shared X/Y bounds. It then compiles reflector ribbons, isopach polygons, axes with tick marks,
 * and one textured curtain per profile. All of these are placed in the same cube, with X, Y and Z
 * from -0.5 to 0.5. The caller keeps the list numbers it passes by `ref` and must hand them back
 * on the next call so the old lists can be deleted. Axis label text is only collected while the
 * lists are built and is drawn later, immediate-mode, by `renderText`.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SharpGL;
using System.Runtime.InteropServices;
using System.IO;
using System.Drawing;

namespace DRAROVIO
{
    /// <summary>
    /// Holds the GL texture names and per-profile data from the last `set_path` call, plus the axis
    /// label text that `renderText` draws each frame.
    /// </summary>
    class Texture
    {
        /// <summary>
        /// Upper limit on how many track positions are used as quad edges along one profile
        /// curtain, whatever its trace count.
        /// </summary>
        const int MAX_SEGMENTS = 200;
        /// <summary>
        /// One GL texture name per loaded profile, in the same order as the filtered file list;
        /// null until the first `set_path`, which is why `nTextures` checks for it.
        /// </summary>
        uint[] texture_names;
        /// <summary>
        /// Draw order of the profile display lists; `set_path` resets it to the identity 0..n-1 and
        /// callers may reorder it.
        /// </summary>
        public uint[] sort_order;
        /// <summary>
        /// Centre of each profile in cube coordinates, filled by `raw_texture_load` from the mean
        /// track X and Y, with Z always 0.
        /// </summary>
        public texture_centre[] centres;
        /// <summary>
        /// One label to draw: its position is in 0..1 space (`renderText` subtracts 0.5 from X and
        /// Y), plus three rotation angles, the string and a scale factor.
        /// </summary>
        struct text_details
        {
            public double x;
            public double y;
            public double z;
            public float angleX;
            public float angleY;
            public float angleZ;
            public string text;
            public double fontSize;
        }

        /// <summary>
        /// True only when the last `drawAxesLabels` ran with axes enabled; `renderText` draws
        /// nothing while it is false.
        /// </summary>
        bool draw_text;
        /// <summary>
        /// Labels gathered by `drawAxesLabels`; cleared and refilled each time the axes list is
        /// rebuilt.
        /// </summary>
        List<text_details> text;

        public struct texture_centre
        {
            public double x;
            public double y;
            public double z;
        }

        /// <summary>
        /// The GL context from the latest `set_path`, stored in a static so it is shared by every
        /// instance.
        /// </summary>
        static OpenGL gl_callbacks;

        public Texture()
        {
            texture_names = null;
            sort_order = null;
            centres = null;
            text = new List<text_details>();
        }

        /// <summary>
        /// Number of profile textures made by the last `set_path`, or 0 before any has run.
        /// </summary>
        public int nTextures()
        {
            if (texture_names == null)
            {
                return 0;
            }
            else
            {
                return (texture_names.Length);
            }
        }

        /// <summary>
        /// Draws the axis labels each frame, one 3D text object per entry in `text`, each inside
        /// its own push/pop so transforms do not accumulate.
        /// </summary>
        public void renderText(OpenGL gl)
        {
            if (draw_text == false)
            {
                return;
            }
            for (int n = 0; n < text.Count; n++)
            {
                gl.PushMatrix();
                // The -0.5 on X and Y moves the stored 0..1 positions into the centred cube; Z is
                // stored already centred.
                gl.Translate(text[n].x - 0.5, text[n].y - 0.5, text[n].z);
                gl.Rotate(text[n].angleX, text[n].angleY, text[n].angleZ);
                // Uniform scaling, so `fontSize` alone sets the glyph size in cube units.
                gl.Scale(text[n].fontSize, text[n].fontSize, text[n].fontSize);
                // Extruded Arial glyphs with a thin depth of 0.01 before scaling.
                gl.DrawText3D("Arial", 15, 1, 0.01f, text[n].text);
                gl.PopMatrix();
            }
            return;
        }

        /// <summary>
        /// Rebuilds every fence display list and texture for the profiles named in `selected`.
        /// `start_number` and `axes_number` use `uint.MaxValue` to mean nothing was allocated
        /// before. Each list entry's `file_number` is an index into the filtered, sorted file list.
        /// </summary>
        public void set_path(frmMain main_form, List<string> selected, OpenGL gl, ref uint start_number, List<int> selected_reflectors, ref List<frmFence.call_lists> reflector_list, ref uint axes_number, ref List<frmFence.call_lists> isopach_polygon_list)
        {
            // Only the top directory is searched; the `selected` names are matched against file
            // names without the extension.
            string[] files = Directory.GetFiles(main_form.settings.projectPath + "\\DRAROVIO\\", "*.fence", SearchOption.TopDirectoryOnly);
            // Sorting fixes the order of the files, so index n means the same profile in the
            // textures, reflector lists and polygon lists.
            Array.Sort(files, StringComparer.InvariantCulture);

            List<string> subset_files = new List<string>();
            for (int n = 0; n < files.Length; n++)
            {
                if (selected.Contains(Path.GetFileNameWithoutExtension(files[n])))
                {
                    subset_files.Add(files[n]);
                }
            }
            int nFiles = subset_files.Count;

            // Shared bounds `[xmin, xmax, ymin, ymax]` over all selected profiles. They start at
            // ±1e99 so the first file's values always replace them.
            double[] overall_limits = new double[4];
            overall_limits[0] = 1e+99;
            overall_limits[1] = -1e+99;
            overall_limits[2] = 1e+99;
            overall_limits[3] = -1e+99;

            int[] nSamples_unscaled = new int[nFiles];
            int[] nSamples = new int[nFiles];
            double[] depth_range = new double[nFiles];
            int[] border_start = new int[nFiles];
            Array.Clear(border_start, 0, nFiles);
            int[] border_end = new int[nFiles];
            Array.Clear(border_end, 0, nFiles);

            int[] nTraces = new int[nFiles];
            for (int n = 0; n < nFiles; n++)
            {
                nTraces[n] = 0;
                nSamples[n] = 0;
                nSamples_unscaled[n] = 0;
                double[] x = null;
                double[] y = null;
                byte[] data = null;
                int[] seabed = null;
                // First pass: load each profile only for its sizes, borders, depth range and
                // coordinates; the pixel data is discarded and read again later.
                load_from_file(subset_files[n], ref nSamples_unscaled[n], ref nTraces[n], ref nSamples[n], ref data, ref x, ref y, main_form.frmSet.rdoFenceAlphaFixed.Checked, (int)main_form.frmSet.nudFenceAlpha.Value, main_form.frmSet.chkFenceWaterTransparent.Checked, ref depth_range[n], ref border_start[n], ref border_end[n], ref seabed);
                // Every later coordinate is mapped as `(v - min) / (max - min) - 0.5`. For
                // example, with `xmin` 1000 and `xmax` 3000, a trace at X 2500 lands at 0.25.
                overall_limits[0] = Math.Min(overall_limits[0], x.Min());
                overall_limits[1] = Math.Max(overall_limits[1], x.Max());
                overall_limits[2] = Math.Min(overall_limits[2], y.Min());
                overall_limits[3] = Math.Max(overall_limits[3], y.Max());
            }

            // Lists from the previous call are freed before new ones are generated, so repeated
            // calls do not leak display lists.
            for (int n = 0; n < reflector_list.Count; n++)
            {
                gl.DeleteLists(reflector_list[n].list_number, reflector_list[n].num_lists);
            }
            reflector_list.Clear();
            for (int n = 0; n < nFiles; n++)
            {
                // One list per profile holds all its selected reflectors. It is kept only if the
                // profile has a navigation track.
                uint refl_num = gl.GenLists(1);
                gl.NewList(refl_num, OpenGL.GL_COMPILE);
                int trk_index = 0;
                // The track is found by substring match of the profile name in the track file
                // name; the first match wins.
                for (; trk_index < main_form.vt.tracks.positions.Count; trk_index++)
                {
                    if (main_form.vt.tracks.positions[trk_index].filename.Contains(Path.GetFileNameWithoutExtension(subset_files[n])))
                    {
                        break;
                    }
                }
                if (trk_index != main_form.vt.tracks.positions.Count)
                {  //can be no match, which is OK
                    for (int ref_index = 0; ref_index < selected_reflectors.Count; ref_index++)
                    {
                        int reflector = selected_reflectors[ref_index];
                        // The reflector index is passed straight through to `Line`, with no
                        // offset.
                        Line line = new Line(main_form.settings.projectPath, Path.GetFileNameWithoutExtension(subset_files[n]), reflector, main_form.settings, main_form.settings.active_channel_index);
                        // A line needs at least two nodes to make any segment.
                        if (line.nodes != null && line.nodes.Count >= 2)
                        {
                            int vert_index = 0;
                            for (int i = 0; i < line.nodes.Count; i++)
                            {
                                // `endNode` marks the last node of a run. The run from
                                // `vert_index` to i-1 is drawn only if it has at least two nodes;
                                // for example, an end at i=5 with `vert_index`=2 draws nodes 2 to
                                // 4.
                                if (line.endNode[i])
                                {
                                    if (i - vert_index > 1)
                                    {
                                        //draw course between vert_index and i
                                        drawNodes(vert_index, i - 1, gl, line, nSamples_unscaled[n], overall_limits, main_form.vt.tracks, main_form.settings.active_channel_index, trk_index, (int)main_form.frmSet.nudFenceThickness.Value, main_form.settings.reflector_colour[reflector], border_start[n], border_end[n], nSamples[n]);
                                    }
                                    vert_index = i;
                                }
                            }
                            // The trailing run after the last end marker is drawn if at least two
                            // nodes remain.
                            if (vert_index < (line.nodes.Count - 1))
                            {
                                //draw course between vert_index and end
                                drawNodes(vert_index, line.nodes.Count - 1, gl, line, nSamples_unscaled[n], overall_limits, main_form.vt.tracks, main_form.settings.active_channel_index, trk_index, (int)main_form.frmSet.nudFenceThickness.Value, main_form.settings.reflector_colour[reflector], border_start[n], border_end[n], nSamples[n]);
                            }
                        }
                    }
                    // EndList closes the list for a matched profile. The list opened for an
                    // unmatched profile is closed and deleted below.
                    gl.EndList();
                    // A `num_lists` of 1 matches the single list made by `GenLists(1)` above.
                    frmFence.call_lists list = new frmFence.call_lists();
                    list.list_number = refl_num;
                    list.num_lists = 1;
                    list.file_number = n;
                    reflector_list.Add(list);
                }
                else
                {
                    // The list was already opened with `NewList`, so it has to be closed before it
                    // can be deleted.
                    gl.EndList();
                    gl.DeleteLists(refl_num, 1);
                }
            }

            // Isopach lists are always cleared, even when the polygon option is now off, so
            // switching it off removes the old polygons.
            for (int n = 0; n < isopach_polygon_list.Count; n++)
            {
                gl.DeleteLists(isopach_polygon_list[n].list_number, isopach_polygon_list[n].num_lists);
            }
            isopach_polygon_list.Clear();
            IsopachPolygon isopach = new IsopachPolygon();
            // Set before any `drawPolygons` call.
            gl_callbacks = gl;
            if (main_form.frmSet.chkIsopachPolygon.Checked)
            {
                for (int n = 0; n < nFiles; n++)
                {
                    int trk_index = 0;
                    for (; trk_index < main_form.vt.tracks.positions.Count; trk_index++)
                    {
                        if (main_form.vt.tracks.positions[trk_index].filename.Contains(Path.GetFileNameWithoutExtension(subset_files[n])))
                        {
                            break;
                        }
                    }
                    if (trk_index != main_form.vt.tracks.positions.Count)
                    {  //can be no match, which is OK
                        // Index 0 uses the main From/To combo boxes and indices 1..Count use the
                        // extra isopach controls, so the loop runs one more time than there are
                        // controls.
                        for (int ctl = 0; ctl < main_form.frmSet.isopach_controls.Count + 1; ctl++)
                        {
                            Line line1 = null;
                            Line line2 = null;
                            if (ctl == 0)
                            {
                                // Combo index 0 means no reflector; index k chooses reflector k-1.
                                if (main_form.frmSet.cmbIsopachPolygonFrom.SelectedIndex > 0)
                                {
                                    line1 = new Line(main_form.settings.projectPath, Path.GetFileNameWithoutExtension(subset_files[n]), main_form.frmSet.cmbIsopachPolygonFrom.SelectedIndex - 1, main_form.settings, main_form.settings.active_channel_index);
                                }
                                if (main_form.frmSet.cmbIsopachPolygonTo.SelectedIndex > 0)
                                {
                                    line2 = new Line(main_form.settings.projectPath, Path.GetFileNameWithoutExtension(subset_files[n]), main_form.frmSet.cmbIsopachPolygonTo.SelectedIndex - 1, main_form.settings, main_form.settings.active_channel_index);
                                }
                            }
                            else
                            {
                                if (main_form.frmSet.isopach_controls[ctl - 1].from.SelectedIndex > 0)
                                {
                                    line1 = new Line(main_form.settings.projectPath, Path.GetFileNameWithoutExtension(subset_files[n]), main_form.frmSet.isopach_controls[ctl - 1].from.SelectedIndex - 1, main_form.settings, main_form.settings.active_channel_index);
                                }
                                if (main_form.frmSet.isopach_controls[ctl - 1].to.SelectedIndex > 0)
                                {
                                    line2 = new Line(main_form.settings.projectPath, Path.GetFileNameWithoutExtension(subset_files[n]), main_form.frmSet.isopach_controls[ctl - 1].to.SelectedIndex - 1, main_form.settings, main_form.settings.active_channel_index);
                                }
                            }
                            // A polygon needs at least one bounding reflector, and any reflector
                            // chosen must have loaded nodes. One missing side is left for
                            // `getDrawPolygonsFence` to handle, with the seabed passed as well.
                            if (line1 != null || line2 != null)
                            {
                                if ((line1 == null || line1.nodes != null) && (line2 == null || line2.nodes != null))
                                {
                                    Seabed seabed = new Seabed(main_form.settings.projectPath, Path.GetFileNameWithoutExtension(subset_files[n]), main_form.settings.active_channel_index);
                                    List<Point[]> polygons = new List<Point[]>();
                                    List<int> edges;
                                    // `polygons` is filled in trace/sample coordinates (X is a
                                    // trace index, Y is an unscaled sample).
                                    isopach.getDrawPolygonsFence(main_form.frmSet, line1, line2, ref polygons, seabed, out edges);
                                    if (polygons.Count != 0)
                                    {
                                        uint polygon_num = 0;
                                        if (ctl == 0)
                                        {
                                            drawPolygons(polygons, gl, nSamples_unscaled[n], overall_limits, main_form.vt.tracks, main_form.settings.active_channel_index, trk_index, main_form.frmSet.lblIsopachPolygonCol.BackColor, border_start[n], border_end[n], ref polygon_num, edges);
                                        }
                                        else
                                        {
                                            drawPolygons(polygons, gl, nSamples_unscaled[n], overall_limits, main_form.vt.tracks, main_form.settings.active_channel_index, trk_index, main_form.frmSet.isopach_controls[ctl - 1].colour.BackColor, border_start[n], border_end[n], ref polygon_num, edges);
                                        }
                                        // A `polygon_num` of 0 from the tessellator means no list
                                        // was made, so nothing is recorded.
                                        if (polygon_num > 0)
                                        {
                                            frmFence.call_lists list = new frmFence.call_lists();
                                            list.list_number = polygon_num;
                                            // Records `polygons.Count` lists starting at
                                            // `polygon_num`, so that many are freed on the next
                                            // call.
                                            list.num_lists = polygons.Count;
                                            list.file_number = n;
                                            isopach_polygon_list.Add(list);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // Compiles the axes list and refills `text`; it must come after `overall_limits` is
            // final.
            drawAxesLabels(ref axes_number, gl, main_form.frmSet.chkFenceAxes.Checked, nFiles, main_form.vt.tracks, (int)main_form.frmSet.nudFenceThickness.Value, main_form.settings.active_channel_index, border_start, border_end, overall_limits, subset_files, depth_range, main_form.geo);

            // Frees the previous textures and profile lists. `start_number` is `uint.MaxValue`
            // when no lists exist yet.
            if (texture_names != null && texture_names.Length != 0)
            {
                gl.DeleteTextures(texture_names.Length, texture_names);
            }
            if (start_number != uint.MaxValue)
            {
                gl.DeleteLists(start_number, texture_names.Length);
            }
            // One texture, one centre and one sort slot per profile, whether or not it has a
            // track.
            texture_names = new uint[nFiles];
            gl.GenTextures(nFiles, texture_names);
            sort_order = new uint[nFiles];
            centres = new texture_centre[nFiles];
            // `GenLists(nFiles)` returns consecutive numbers, so profile n uses list `start_number
            // + n`.
            start_number = gl.GenLists(nFiles);
            for (int n = 0; n < nFiles; n++)
            {
                // Second read of each file, this time keeping the pixel data; the bounds from the
                // first pass are now known for all files.
                raw_texture_load(texture_names[n], (uint)(n + start_number), subset_files[n], overall_limits, gl, main_form.frmSet.rdoFenceAlphaFixed.Checked, (int)main_form.frmSet.nudFenceAlpha.Value, main_form.frmSet.chkFenceWaterTransparent.Checked, n);
                sort_order[n] = (uint)n;
            }
        }

        /// <summary>
        /// Draws one reflector run (nodes n1..n2) as a chain of thick ribbons, one ribbon between
        /// each pair of neighbouring traces inside the profile borders.
        /// </summary>
        private void drawNodes(int n1, int n2, OpenGL gl, Line line, int nSamples_unscaled, double[] limits, Tracks tracks, int channel, int indx, int thickness, Color col, int border_start, int border_end, int nSamples)
        {
            // Colour bytes are scaled to OpenGL's 0..1 range.
            double r = (double)col.R / 255.0;
            double g = (double)col.G / 255.0;
            double b = (double)col.B / 255.0;
            double[] P1 = new double[3];
            double[] P2 = new double[3];
            bool first = false;

            for (int n = 0; n < (n2 - n1); n++)
            {
                int trace1 = line.nodes[n1 + n].X;
                int trace2 = line.nodes[n1 + n + 1].X;
                // Node Y is a sample index, so dividing by `nSamples_unscaled` gives a depth
                // fraction from 0 at the top to 1 at the bottom.
                double s1 = (double)line.nodes[n1 + n].Y / (double)(nSamples_unscaled);
                double s2 = (double)line.nodes[n1 + n + 1].Y / (double)(nSamples_unscaled);
                // Every trace between two nodes gets a point, so the ribbon follows the track's
                // bends, not a straight chord.
                for (int trace = trace1; trace <= trace2; trace++)
                {
                    // Traces outside the stored borders are skipped; the next point inside them
                    // connects straight to the last one drawn.
                    if (trace >= border_start && trace <= border_end)
                    {
                        double longitude = (tracks.positions[indx].X[channel][trace] - limits[0]) / (limits[1] - limits[0]);
                        double latitude = (tracks.positions[indx].Y[channel][trace] - limits[2]) / (limits[3] - limits[2]);
                        // Linear interpolation of depth. For example, s1=0.2, s2=0.4, trace1=10,
                        // trace2=20 gives 0.3 at trace 15.
                        double depth = ((s2 - s1) * (trace - trace1) / (trace2 - trace1)) + s1;

                        // The first valid point only seeds P2; each later point draws from the
                        // previous one.
                        if (!first)
                        {
                            P2[0] = longitude - 0.5;
                            P2[1] = latitude - 0.5;
                            P2[2] = 0.5 - depth;
                            first = true;
                        }
                        else
                        {
                            Array.Copy(P2, P1, 3);
                            P2[0] = longitude - 0.5;
                            P2[1] = latitude - 0.5;
                            P2[2] = 0.5 - depth;
                            // Ribbon width is the thickness setting in samples divided by the
                            // profile's sample count, so it scales with the vertical axis.
                            thickLine(P1[0], P1[1], P1[2], P2[0], P2[1], P2[2], gl, (double)thickness / (double)nSamples, r, g, b);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a flat band of width `thickness` centred on the segment. The band lies in the
        /// vertical plane through the segment, so it lies flat on the fence curtain.
        /// </summary>
        private void thickLine(double x0, double y0, double z0, double x1, double y1, double z1, OpenGL gl, double thickness, double r, double g, double b)
        {
            //normalise the input vector
            double ux = x1 - x0;
            // u becomes the unit direction of the segment.
            double uy = y1 - y0;
            double uz = z1 - z0;
            double magnitude = Math.Sqrt(ux * ux + uy * uy + uz * uz);
            ux = ux / magnitude;
            uy = uy / magnitude;
            uz = uz / magnitude;

            //cross-product, vector v, with the z-axis to find a vector that's perpendicular to our line
            double vx = uy;
            // `v = u × (0,0,1)` is horizontal and perpendicular to the segment.
            double vy = -ux;
            double vz = 0.0;

            //normalise v
            double mag = Math.Sqrt(vx * vx + vy * vy + vz * vz);
            vx = vx / mag;
            vy = vy / mag;

            //cross-product, vector w, of u and v to find the other normal vector
            double wx = uy * vz - uz * vy;
            // `w = u × v` lies in the vertical plane of the segment. For a horizontal segment
            // u=(1,0,0): v=(0,-1,0) and w=(0,0,-1).
            double wy = uz * vx - ux * vz;
            double wz = ux * vy - uy * vx;

            // w is scaled to half the width, so the band runs ±thickness/2 either side of the
            // line.
            wx = wx * (thickness / 2);
            wy = wy * (thickness / 2);
            wz = wz * (thickness / 2);

            // Four vertices in strip order make the two triangles of the band.
            gl.Begin(OpenGL.GL_TRIANGLE_STRIP);
            gl.Color(r, g, b);
            gl.Vertex(x0 - wx, y0 - wy, z0 - wz);
            gl.Vertex(x0 + wx, y0 + wy, z0 + wz);
            gl.Vertex(x1 - wx, y1 - wy, z1 - wz);
            gl.Vertex(x1 + wx, y1 + wy, z1 + wz);
            gl.End();

            return;
        }
        /// <summary>
        /// Turns polygons given in trace/sample points into cube-space vertex rings and passes them
        /// to the tessellator. `list_start` receives the first display list it returns.
        /// </summary>
        private void drawPolygons(List<Point[]> polygons, OpenGL gl, int nSamples_unscaled, double[] limits, Tracks tracks, int channel, int indx, Color col, int border_start, int border_end, ref uint list_start, List<int> edges)
        {
            int nPolygons = polygons.Count;
            // The alpha channel is passed on with the colour bytes.
            byte[] colour = new byte[] { col.R, col.G, col.B, col.A };
            int[] nVertices = new int[polygons.Count];
            List<double> vertices = new List<double>();
            List<double> edge_nodes = new List<double>();
            for (int p = 0; p < nPolygons; p++)
            {
                nVertices[p] = 0;
                //draw from node1 until node2
                for (int i = 0; i < polygons[p].Length - 1; i++)
                {
                    int node1 = polygons[p][i].X;
                    int node2 = polygons[p][i + 1].X;
                    double s1 = (double)polygons[p][i].Y / (double)(nSamples_unscaled);
                    double s2 = (double)polygons[p][i + 1].Y / (double)(nSamples_unscaled);
                    // Edges are sampled every 5 traces, or every trace when the edge spans fewer
                    // than 5, so short edges keep their points.
                    int step = 5;
                    if (Math.Abs(node2 - node1) < step)
                    {
                        step = 1;
                    }
                    // Edges may run either way along the profile; both branches stop before
                    // `node2`, so a shared corner is not added twice. For example, node1=10 and
                    // node2=23 give traces 10, 15 and 20.
                    if (node2 >= node1)
                    {
                        for (int trace = node1; trace < node2; trace += step)
                        {
                            if (trace >= border_start && trace <= border_end)
                            {
                                vertices.Add(((tracks.positions[indx].X[channel][trace] - limits[0]) / (limits[1] - limits[0])) - 0.5);
                                vertices.Add(((tracks.positions[indx].Y[channel][trace] - limits[2]) / (limits[3] - limits[2])) - 0.5);
                                // Same depth interpolation as `drawNodes`, turned into Z by `0.5 -
                                // depth`.
                                vertices.Add(0.5 - (((s2 - s1) * (trace - node1) / (node2 - node1)) + s1));
                                nVertices[p]++;
                            }
                        }
                    }
                    else
                    {
                        for (int trace = node1; trace > node2; trace -= step)
                        {
                            if (trace >= border_start && trace <= border_end)
                            {
                                vertices.Add(((tracks.positions[indx].X[channel][trace] - limits[0]) / (limits[1] - limits[0])) - 0.5);
                                vertices.Add(((tracks.positions[indx].Y[channel][trace] - limits[2]) / (limits[3] - limits[2])) - 0.5);
                                vertices.Add(0.5 - (((s2 - s1) * (trace - node1) / (node2 - node1)) + s1));
                                nVertices[p]++;
                            }
                        }
                    }
                }
                // Three NaNs are added per polygon to `edge_nodes`.
                edge_nodes.Add(double.NaN);
                edge_nodes.Add(double.NaN);
                edge_nodes.Add(double.NaN);
            }
            DRAROVIO_Math drarovio_math = new DRAROVIO_Math();
            drarovio_math.init_Tessellate();
            // `nVertices[p]` tells the tessellator how many of the flat X,Y,Z triples belong to
            // polygon p.
            list_start = drarovio_math.doTessellate(nPolygons, colour, nVertices, vertices.ToArray(), edge_nodes.ToArray());
            vertices.Clear();
        }

        /// <summary>
        /// Compiles the axes list for each profile: a distance axis along the top of the profile
        /// and a vertical depth axis at one end, each with major and minor ticks. It also stores
        /// the matching labels in `text` for `renderText`.
        /// </summary>
        private void drawAxesLabels(ref uint axes_number, OpenGL gl, bool draw_axes, int nFiles, Tracks tracks, int thickness, int channel, int[] border_start, int[] border_end, double[] limits, List<string> files, double[] depths, Geodesy geo)
        {
            // The old axes list is freed; `uint.MaxValue` means none exists yet.
            if (axes_number != uint.MaxValue)
            {
                gl.DeleteLists(axes_number, 1);
            }
            axes_number = gl.GenLists(1);
            gl.NewList(axes_number, OpenGL.GL_COMPILE);
            // Labels are cleared even when the axes are off, so stale labels never show.
            text.Clear();
            if (draw_axes)
            {
                draw_text = true;
                for (int n = 0; n < nFiles; n++)
                {
                    //find the track index
                    int trk_index = 0;
                    for (; trk_index < tracks.positions.Count; trk_index++)
                    {
                        if (tracks.positions[trk_index].filename.Contains(Path.GetFileNameWithoutExtension(files[n])))
                        {
                            break;
                        }
                    }
                    // A profile needs a track and a nonzero `border_end`; that value stays 0 when
                    // the file has no border data.
                    if (trk_index != tracks.positions.Count && border_end[n] > 0)
                    {  //can be no match, that's OK
                        gl.LineWidth(1f);
                        gl.Begin(OpenGL.GL_LINES);
                        gl.Color(0.3f, 0.3f, 0.3f);

                        //Find the ends of the profile
                        double x1 = tracks.positions[trk_index].X[channel][border_start[n]];
                        // The profile ends are the first and last traces inside the borders;
                        // `border_end` is treated as exclusive.
                        double y1 = tracks.positions[trk_index].Y[channel][border_start[n]];
                        double x2 = tracks.positions[trk_index].X[channel][border_end[n] - 1];
                        double y2 = tracks.positions[trk_index].Y[channel][border_end[n] - 1];
                        // Endpoints are mapped into 0..1 space, without the -0.5 offset, matching
                        // how labels are stored.
                        double x1_norm = (x1 - limits[0]) / (limits[1] - limits[0]);
                        double y1_norm = (y1 - limits[2]) / (limits[3] - limits[2]);
                        double x2_norm = (x2 - limits[0]) / (limits[1] - limits[0]);
                        double y2_norm = (y2 - limits[2]) / (limits[3] - limits[2]);
                        // After the swap, end 1 always has the larger normalised X; ticks count
                        // from end 2 and the depth axis stands beyond end 1.
                        if (x1_norm < x2_norm)
                        {
                            //swap coordinates if first x coordinate is less than the 2nd
                            double tmp = x1_norm;
                            x1_norm = x2_norm;
                            x2_norm = tmp;

                            tmp = y1_norm;
                            y1_norm = y2_norm;
                            y2_norm = tmp;
                        }
                        // The real-world length of the profile, turned into the display units by
                        // `Pos2WorkUnits`.
                        double distance = Math.Sqrt(((x2 - x1) * (x2 - x1)) + ((y2 - y1) * (y2 - y1)));
                        geo.Pos2WorkUnits(ref distance);
                        double ln_norm = Math.Sqrt(((x2_norm - x1_norm) * (x2_norm - x1_norm)) + ((y2_norm - y1_norm) * (y2_norm - y1_norm)));
                        double inc = 1;
                        // Finds the smallest power of ten giving at most 20 major ticks. For
                        // example, 350 units: 350 and 35 are both above 20, so the loop stops at
                        // 100, giving ticks 0, 100, 200 and 300.
                        for (; (distance / inc) > 20; inc *= 10) ;
                        // Converts one major tick step from work units into normalised length
                        // along the axis.
                        double ln_inc = (inc / distance) * ln_norm;
                        // The tick direction comes from the slope. Since end 1 has X ≥ end 2's,
                        // the cosine is positive and steps move toward larger X from end 2.
                        double angle = Math.Atan((y2_norm - y1_norm) / (x2_norm - x1_norm));
                        double ln_inc_x = ln_inc * Math.Cos(angle);
                        double ln_inc_y = ln_inc * Math.Sin(angle);
                        // Unit vector from end 1 toward end 2. It is used to push the depth axis
                        // 0.02 beyond end 1 and to set the label rotation.
                        double x2_tick_norm = (x2_norm - x1_norm) / ln_norm;
                        double y2_tick_norm = (y2_norm - y1_norm) / ln_norm;
                        double x1_text = x1_norm - (0.02 * x2_tick_norm);
                        double y1_text = y1_norm - (0.02 * y2_tick_norm);
                        // The distance axis floats just above the cube top, at Z 0.55.
                        gl.Vertex(x1_norm - 0.5, y1_norm - 0.5, 0.55);
                        gl.Vertex(x2_norm - 0.5, y2_norm - 0.5, 0.55);
                        text_details line_details;
                        line_details.angleX = 90;
                        // Labels are stood upright (90° about X) and turned about Y by the angle
                        // of the axis direction.
                        line_details.angleY = (float)(180 + (Math.Acos(x2_tick_norm) * 180 / Math.PI));
                        line_details.angleZ = 0;
                        line_details.z = 0.58;
                        line_details.fontSize = 0.025;
                        double tick_x = x2_norm - 0.5;
                        double tick_y = y2_norm - 0.5;
                        // Major ticks run from Z 0.53 to 0.57; each gets a label with its
                        // whole-number distance.
                        for (int tick = 0; (tick * ln_inc) <= ln_norm; tick++)
                        {
                            line_details.x = x2_norm + (ln_inc_x * tick);
                            line_details.y = y2_norm + (ln_inc_y * tick);
                            line_details.text = string.Format("{0:F0}", tick * inc);
                            text.Add(line_details);
                            gl.Vertex(tick_x, tick_y, 0.53);
                            gl.Vertex(tick_x, tick_y, 0.57);
                            tick_x += ln_inc_x;
                            tick_y += ln_inc_y;
                        }
                        tick_x = x2_norm - 0.5;
                        tick_y = y2_norm - 0.5;
                        // Minor ticks come every fifth of a major step and are shorter (0.54 to
                        // 0.56).
                        for (int tick = 0; (tick * ln_inc * 0.2) <= ln_norm; tick++)
                        {
                            gl.Vertex(tick_x, tick_y, 0.54);
                            gl.Vertex(tick_x, tick_y, 0.56);
                            tick_x += (ln_inc_x * 0.2);
                            tick_y += (ln_inc_y * 0.2);
                        }

                        //Draw depth axis
                        //Find the start point in normalised coordinates
                        gl.Vertex(x1_text - 0.5, y1_text - 0.5, 0.55);
                        // The depth axis is a vertical line from above the top to below the bottom
                        // of the cube, beside end 1.
                        gl.Vertex(x1_text - 0.5, y1_text - 0.5, -0.55);
                        // `depths[n]` is the profile's depth range from the file (0 if the file
                        // lacks it), in the same unit conversion as distance.
                        double depth = depths[n];
                        geo.Pos2WorkUnits(ref depth);
                        double inc_z = 1;
                        // Same power-of-ten rule as the distance axis: at most 20 major depth
                        // ticks.
                        for (; (depth / inc_z) > 20; inc_z *= 10) ;
                        line_details.x = x1_text + (0.02 * Math.Cos(angle));
                        line_details.y = y1_text + (0.02 * Math.Sin(angle));
                        // The fraction of the cube height per major depth step; ticks start at the
                        // top, Z 0.5, and go down.
                        double z_inc = inc_z / depth;
                        double z = 0.5;
                        double inc_x = 0.02 * Math.Cos(angle);
                        double inc_y = 0.02 * Math.Sin(angle);
                        // Major depth ticks are short horizontal strokes ±0.02 along the axis
                        // direction, each labelled with its depth.
                        for (int tick = 0; (tick * inc_z) <= depth; tick++)
                        {
                            line_details.z = z;
                            line_details.text = string.Format("{0:F0}", tick * inc_z);
                            text.Add(line_details);
                            gl.Vertex(x1_text - 0.5 + inc_x, y1_text - 0.5 + inc_y, z);
                            gl.Vertex(x1_text - 0.5 - inc_x, y1_text - 0.5 - inc_y, z);
                            z -= z_inc;
                        }
                        z = 0.5;
                        inc_x = 0.01 * Math.Cos(angle);
                        inc_y = 0.01 * Math.Sin(angle);
                        // Minor depth ticks are half as long and come every fifth of a major step.
                        for (int tick = 0; (tick * inc_z * 0.2) <= depth; tick++)
                        {
                            gl.Vertex(x1_text - 0.5 + inc_x, y1_text - 0.5 + inc_y, z);
                            gl.Vertex(x1_text - 0.5 - inc_x, y1_text - 0.5 - inc_y, z);
                            z -= (z_inc * 0.2);
                        }
                        gl.End();

                        // A unit-name label is placed at the middle of the distance axis, higher
                        // and larger than the tick labels.
                        line_details.x = (x1_norm + x2_norm) / 2;
                        line_details.y = (y1_norm + y2_norm) / 2;
                        line_details.z = 0.62;
                        string units_name = geo.GetWorkUnitsName();
                        // The unit name is shown with its first letter capitalised.
                        line_details.text = units_name[0].ToString().ToUpper() + units_name.Substring(1);
                        line_details.fontSize = 0.05;
                        text.Add(line_details);
                        line_details.x = x1_text + (0.08 * Math.Cos(angle));
                        line_details.y = y1_text + (0.08 * Math.Sin(angle));
                        line_details.z = 0;
                        // The second unit label goes beside the depth axis, turned 270° about Z,
                        // and is drawn at Z 0.
                        line_details.angleZ = 270;
                        line_details.text = units_name[0].ToString().ToUpper() + units_name.Substring(1);
                        line_details.fontSize = 0.05;
                        text.Add(line_details);
                    }
                }
            }
            else
            {
                draw_text = false;
            }
            // `EndList` runs whether or not axes are on, so the list always exists, even if it is
            // empty.
            gl.EndList();
        }

        /// <summary>
        /// Reloads one profile, uploads its pixels as a mipmapped texture, and compiles a display
        /// list. The list binds that texture and draws it on a curtain of quads that hangs below
        /// the track line, ending at Z -0.5.
        /// </summary>
        private void raw_texture_load(uint texture, uint list_number, string filename, double[] limits, OpenGL gl, bool alpha_fixed, int alpha, bool transparent_water, int centres_index)
        {
            byte[] data = null;
            double[] x = null;
            double[] y = null;
            int nSamples = 0;
            int nTraces = 0;
            int nSamples_unscaled = 0;
            double depth_range = 0.0;
            int border_start = 0;
            int border_end = 0;
            int[] seabed = null;
            // Reading the file again gives the pixel data with alpha and water transparency
            // applied.
            load_from_file(filename, ref nSamples_unscaled, ref nTraces, ref nSamples, ref data, ref x, ref y, alpha_fixed, alpha, transparent_water, ref depth_range, ref border_start, ref border_end, ref seabed);
            gl.NewList(list_number, OpenGL.GL_COMPILE);
            gl.BindTexture(OpenGL.GL_TEXTURE_2D, texture);
            // `GL_REPLACE` makes the texture colour replace the current colour, so an earlier
            // `gl.Color` call does not tint the profile.
            gl.TexEnv(OpenGL.GL_TEXTURE_ENV, OpenGL.GL_TEXTURE_ENV_MODE, OpenGL.GL_REPLACE);
            gl.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MAG_FILTER, OpenGL.GL_LINEAR);
            gl.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MIN_FILTER, OpenGL.GL_NEAREST_MIPMAP_LINEAR);
            gl.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MIN_FILTER, OpenGL.GL_LINEAR_MIPMAP_NEAREST);
            gl.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_MAG_FILTER, OpenGL.GL_LINEAR);
            gl.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_WRAP_S, OpenGL.GL_REPEAT);
            gl.TexParameter(OpenGL.GL_TEXTURE_2D, OpenGL.GL_TEXTURE_WRAP_T, OpenGL.GL_REPEAT);
            // The managed bytes are copied to unmanaged memory for the upload and freed right
            // after. The texture width is the trace count and its height is the sample count, in
            // BGRA byte order.
            IntPtr ptr = Marshal.AllocHGlobal(data.Length);
            Marshal.Copy(data, 0, ptr, data.Length);
            gl.Build2DMipmaps(OpenGL.GL_TEXTURE_2D, OpenGL.GL_RGBA, nTraces, nSamples, OpenGL.GL_BGRA_EXT, OpenGL.GL_UNSIGNED_BYTE, ptr);
            Marshal.FreeHGlobal(ptr);

            gl.Begin(OpenGL.GL_QUADS);
            int nStrips;
            // At most 200 vertical edges are used; short profiles use one edge per trace.
            if (nTraces < MAX_SEGMENTS)
            {
                nStrips = nTraces;
            }
            else
            {
                nStrips = MAX_SEGMENTS;
            }
            // The first trace is the left edge of the first quad.
            double x0 = ((x[0] - limits[0]) / (limits[1] - limits[0])) - 0.5;
            double y0 = ((y[0] - limits[2]) / (limits[3] - limits[2])) - 0.5;
            double s0 = 0.0;
            // The centre is the mean track position, mapped into the cube the same way as the
            // vertices.
            centres[centres_index].x = (((x.Average() - limits[0]) / (limits[1] - limits[0])) - 0.5);
            centres[centres_index].y = (((y.Average() - limits[2]) / (limits[3] - limits[2])) - 0.5);
            centres[centres_index].z = 0;
            // Starting at 1 draws `nStrips-1` quads, each between the last edge and the current
            // one.
            for (int strip = 1; strip < nStrips; strip++)
            {
                int trace;
                double trace_norm;
                // Below the cap, trace and texture coordinate follow the strip index directly. For
                // example, with 101 traces, strip 50 maps to trace 50 and coordinate 0.5.
                if (nTraces < MAX_SEGMENTS)
                {
                    trace = strip;
                    trace_norm = (double)strip / (double)(nTraces - 1);
                }
                else
                {
                    // Above the cap, traces are spread evenly and rounded. For example, with 1000
                    // traces and 200 strips, strip 100 gives round(100·999/199) = 502.
                    trace = (int)(Math.Round(((double)strip * (double)(nTraces - 1)) / (nStrips - 1)));
                    trace_norm = (double)strip / (double)(nStrips - 1);
                }
                // Without seabed data the texture starts at its top row and the quad starts at Z
                // 0.5.
                double seabed_norm = 0;
                if (seabed != null)
                {
                    // With seabed data, the texture rows above the seabed are skipped.
                    seabed_norm = (double)(seabed[trace]) / (nSamples - 1);
                }
                double x1 = ((x[trace] - limits[0]) / (limits[1] - limits[0])) - 0.5;
                double y1 = ((y[trace] - limits[2]) / (limits[3] - limits[2])) - 0.5;
                // With seabed data, the quad top drops to the seabed depth, which clips the water
                // column from the geometry as well.
                double s_norm = 0.5;
                if (seabed != null)
                {
                    s_norm = 0.5 - ((double)(seabed[trace]) / (nSamples - 1));
                }

                // Horizontal coordinates are mirrored (`1 - position`) to match the data's column
                // order. In `load_from_file`, trace `trc` is stored in column `nTraces-1-trc`.
                gl.TexCoord(1.0 - s0, 1.0);
                gl.Vertex(x0, y0, -0.5);
                gl.TexCoord(1.0 - s0, seabed_norm);
                gl.Vertex(x0, y0, s_norm);
                gl.TexCoord(1.0 - trace_norm, seabed_norm);
                gl.Vertex(x1, y1, s_norm);
                gl.TexCoord(1.0 - trace_norm, 1.0);
                gl.Vertex(x1, y1, -0.5);

                // The current edge becomes the left edge of the next quad.
                s0 = trace_norm;
                x0 = x1;
                y0 = y1;
            }
            gl.End();

            gl.EndList();

            return;
        }

        /// <summary>
        /// Reads one `.fence` file. Its layout is three int32 sizes, nTraces X doubles, nTraces Y
        /// doubles, and nTraces·nSamples BGRA pixels stored row by row by sample. Then come
        /// optional parts, in order: int32 seabed samples per trace, a double depth range, and
        /// int32 start and end borders. It then rewrites the alpha of every pixel.
        /// </summary>
        private void load_from_file(string fname, ref int nSamples_unscaled, ref int nTraces, ref int nSamples, ref byte[] data, ref double[] x, ref double[] y, bool alpha_fixed, int alpha, bool transparent_water, ref double depth_range, ref int border_start, ref int border_end, ref int[] seabed)
        {
            FileStream fs = new FileStream(fname, FileMode.Open, FileAccess.Read);
            BinaryReader br = new BinaryReader(fs);
            // `nSamples_unscaled` is the sample count that reflector and polygon Y values are
            // divided by; `nSamples` is the texture height.
            nSamples_unscaled = br.ReadInt32();
            nTraces = br.ReadInt32();
            nSamples = br.ReadInt32();
            // The size check uses long arithmetic so huge counts cannot wrap before being compared
            // with the bytes left. It needs 16 bytes of coordinates plus 4 bytes of pixels per
            // trace per sample.
            if (nSamples_unscaled < 0 || nTraces < 0 || nSamples < 0 || ((long)nTraces * 16) + ((long)nTraces * nSamples * 4) > (fs.Length - fs.Position))
            {
                br.Close();
                throw new InvalidDataException("Invalid fence file header: " + fname);
            }
            x = new double[nTraces];
            y = new double[nTraces];
            // The buffer holds nTraces·8 bytes and is reused for X, Y and the shorter seabed
            // block.
            byte[] buffer = new byte[nTraces * 8];
            br.Read(buffer, 0, nTraces * 8);
            Buffer.BlockCopy(buffer, 0, x, 0, nTraces * 8);
            br.Read(buffer, 0, nTraces * 8);
            Buffer.BlockCopy(buffer, 0, y, 0, nTraces * 8);
            data = new byte[nTraces * nSamples * 4];
            br.Read(data, 0, nTraces * nSamples * 4);
            // The seabed block is read if enough bytes remain, even when it will be ignored. This
            // keeps the depth range and borders that follow correctly aligned.
            if (fs.Position <= (fs.Length - (nTraces * 4)))
            {
                //seabed
                br.Read(buffer, 0, nTraces * 4);
                // Seabed values are kept only when water transparency is wanted; otherwise
                // `seabed` stays null and the curtain keeps its full height.
                if (transparent_water)
                {
                    seabed = new int[nTraces];
                    Buffer.BlockCopy(buffer, 0, seabed, 0, nTraces * 4);
                }
            }
            // Each optional part is read only if its bytes are present; a missing part leaves the
            // caller's value unchanged.
            if (fs.Position <= (fs.Length - 8))
            {
                depth_range = br.ReadDouble();
            }
            // The two int32 borders take 8 bytes together.
            if (fs.Position <= (fs.Length - 8))
            {
                border_start = br.ReadInt32();
                border_end = br.ReadInt32();
                if (border_start < 0 || border_end < border_start)
                {
                    br.Close();
                    throw new InvalidDataException("Invalid fence file borders: " + fname);
                }
            }
            br.Close();
            fs.Close();

            //
            // Reset alphas
            //
            if (alpha_fixed)
            {
                // Fixed mode: `alpha` is a 0–100 percentage. For example, 40 gives 255 -
                // round(102) = 153 for every pixel.
                byte alpha_value = (byte)(255.0 - (Math.Round(alpha * 2.55)));
                for (int samp = 0; samp < nTraces * nSamples; samp++)
                {
                    data[(samp * 4) + 3] = alpha_value;
                }
            }
            else
            {
                for (int samp = 0; samp < nTraces * nSamples; samp++)
                {
                    // Variable mode: brighter pixels become more transparent. With `alpha` 100,
                    // white gives 0 and black gives 255; with `alpha` 50, mid-grey 128 gives 255 -
                    // 64 = 191.
                    data[(samp * 4) + 3] = (byte)(255.0 - ((double)(alpha) / 100.0 * (data[samp * 4] + data[(samp * 4) + 1] + data[(samp * 4) + 2]) / 3.0));
                }
            }

            //
            // set transparency of water column
            //
            if (transparent_water && seabed != null)
            {
                for (int trc = 0; trc < nTraces; trc++)
                {
                    // Seabed values are clamped to the sample count so the row index stays inside
                    // the data.
                    int water_samples = Math.Min(seabed[trc], nSamples);
                    for (int sample = 0; sample < water_samples; sample++)
                    {
                        // Pixel (sample, column) sits at `(sample·nTraces + column)·4`; trace
                        // `trc` uses the mirrored column, and byte 3 is alpha.
                        data[(sample * nTraces * 4) + ((nTraces - 1 - trc) * 4) + 3] = 0;
                    }
                }
            }
        }
    }
}
