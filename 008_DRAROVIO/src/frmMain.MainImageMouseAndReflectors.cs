/*
 * Handles mouse and menu input on the main seismic picture: picking, moving and deleting nodes of
 * the reflector lines, the manual seabed line and targets, adding annotations, panning and wheel
 * zoom, plus renaming, recolouring and clearing reflectors. The active mode comes from the
 * settings form's checkboxes, tested in a fixed order: pick bottom, then target mode, then
 * annotate, and otherwise the current reflector line. MouseDown fills the shared moving state
 * (point, min, max, isNew), MouseMove drags the point within those bounds, and MouseUp pushes the
 * result to the track view, database or file writer and resets moving.point to -1. Panning is
 * flagged by dragging.X >= 0, the snap highlight is kept in snapNode, and a right click copies
 * snapNode into RightClickNode for the context menu.
 */
using SharpGL;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DRAROVIO
{
    internal partial class frmMain : Form
    {
        /// <summary>
        /// A right click records the pointer and the snapped node and stops there. Any other button
        /// clears the snap highlight and then either starts a pan (Alt or middle button) or looks
        /// for the nearest item in the active mode. Depending on the distance and modifier keys it
        /// then deletes that item (Shift), starts dragging it, or adds a new point and starts
        /// dragging that.
        /// </summary>
        private void picMain_MouseDown(object sender, MouseEventArgs e)
        {
            if (segy == null)
                return;

            //right click position
            if (e.Button == MouseButtons.Right)
            {
                // Kept in picture coordinates; mnuAddTarget_Click converts it to trace coordinates
                // later.
                RightClickPos.X = e.X;
                RightClickPos.Y = e.Y;
                
                //snap to node
                RightClickNode[0] = snapNode[0];
                RightClickNode[1] = snapNode[1];

                return;
            }

            int x, y;

            //deselect snapNode
            //cannot use SnapNode because this event is also called on right mouse button click
            if (snapNode[0] != -1)
            {
                // With the two true flags the conversion result is used as a picture position, and
                // invalidating the 6x6 square around it erases the highlight.
                ConvertCoord.convert(this, line[snapNode[0]].nodes[snapNode[1]].X, line[snapNode[0]].nodes[snapNode[1]].Y, out x, out y, true, true);
                picMain.Invalidate(new Rectangle(x - 3, y - 3, 6, 6));
            }
            // Both indices are reset so the next MouseMove works out the highlight again from
            // scratch.
            snapNode[0] = snapNode[1] = -1;
            
            //move
            if ((Control.ModifierKeys & Keys.Alt) == Keys.Alt || e.Button == MouseButtons.Middle)
            {
                // dragging.X >= 0 is the pan flag that MouseMove reads and MouseUp clears to -1.
                // The fractional carries are zeroed so that no part-pixel left over from an
                // earlier drag is added to this one.
                dragging = new Point(e.X, e.Y);
                offsetXdelta = offsetYdelta = 0.0;
                picMain.Cursor = Cursors.Hand;
                return;
            }

            // After conversion x is a trace index. Clicks to the left or right of the loaded
            // traces are ignored.
            ConvertCoord.convert(this, e.X, e.Y, out x, out y);
            if (x < 0 || x >= segy.ntraces[segy.active_channel_index])
                return;

            //distance from a point
            double distance = 201;
            int insertBefore = -1;
            int loc = 0;

            // The modes are checked in the same order as in every other handler here, so only one
            // branch runs even if several checkboxes are ticked.
            if (frmSet.chkPickBottom.Checked && manualSeaBed != null)
                loc = manualSeaBed.FindNearest(x, y, out distance, out insertBefore);
            else if (frmSet.chkTargetMode.Checked && targetpos != null)
            {
                // Targets are compared by squared horizontal distance only. For targets at x 10
                // and 30 and a click at 24, d is 196 and then 36, so loc becomes 1.
                distance = (targetpos[0].x - x) * (targetpos[0].x - x);
                loc = 0;
                for (int i = 1; i < targetpos.Count; i++)
                {
                    double d = (targetpos[i].x - x) * (targetpos[i].x - x);
                    if (d < distance)
                    {
                        distance = d;
                        loc = i;
                    }
                }
            }
            else if (frmSet.chkAnnotate.Checked && annotation != null)
                loc = annotation.FindNearest(x, out distance, out insertBefore, cmbSEGYFile.SelectedIndex);
            else if (line[curr_line] != null)
                loc = line[curr_line].FindNearest(x, y, out distance, out insertBefore);
            
            // The effective insert mode is insertMode flipped by Ctrl. For example, insertMode
            // false with Ctrl held gives true. A hit on a segment (insertBefore >= 0) or a held
            // Shift then turns it off again.
            bool insertmode = false;
            if ((Control.ModifierKeys & Keys.Control) == 0)
                if (insertMode == true) insertmode = true;
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
                if (insertMode == false) insertmode = true;
            if (insertBefore >= 0) insertmode = false;
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift) insertmode = false;
                
            // In insert mode the found distance is pushed past the threshold, so the click adds a
            // point instead of grabbing a nearby node.
            if (insertmode) distance = 201;

            //ignore if distance is too far and delete flag is not on
            if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift &&
                distance >= 200)
                return;

            // insertBefore stays -1 in target mode and in the initial state. When the search sets
            // it, distance 199 forces the move branch below, acting on the node at that index.
            if (insertBefore >= 0) // close to a line: move that point
            {
                distance = 199;
                loc = insertBefore;
            }
            //close to a node
            if (distance < 200)
            {
                //delete
                if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                {
                    if (frmSet.chkPickBottom.Checked)
                    {
                        // After node loc is removed, history entries for it are dropped and those
                        // with higher indices move down by one, so each entry keeps pointing at
                        // the same node. Deleting node 2 turns entry 4 into 3. The loop runs
                        // backwards so RemoveAt does not skip the entry after a removed one.
                        manualSeaBed.DelPoint(loc);

                        for (int i = seabed_history.Count - 1; i >= 0; i--)
                        {
                            if (seabed_history[i].point == loc)
                                seabed_history.RemoveAt(i);
                            else if (seabed_history[i].point > loc)
                                seabed_history[i] = new pickHistory(0, seabed_history[i].point - 1);
                        }

                        // An empty seabed becomes null, so the next pick creates it again through
                        // new Line.
                        if (manualSeaBed.nodes.Count == 0)
                            manualSeaBed = null;

                        // vt gets the changed seabed. If its background worker is busy,
                        // vtRedrawRequired is set and the worker is cancelled; otherwise the
                        // worker is started directly after the update.
                        if (frmSet.chkViewTracks.Checked && frmSet.cmbShowReflector.SelectedIndex >= 0)
                        {
                            if (bgworker_viewtracks.IsBusy == true)
                            {
                                vtRedrawRequired = true;
                                bgworker_viewtracks.CancelAsync();
                                vt.updateSeabedReflector(segy.fname, seabed, manualSeaBed, segy.active_channel_index);
                                UpdateVTLimits();
                            }
                            else
                            {
                                vt.updateSeabedReflector(segy.fname, seabed, manualSeaBed, segy.active_channel_index);
                                bgworker_viewtracks.RunWorkerAsync();
                                UpdateVTLimits();
                            }
                        }
                    }
                    else if (frmSet.chkTargetMode.Checked)
                    {
                        // Guards against a loc beyond the target list.
                        if (targetpos != null && targetpos.Count > loc)
                        {
                            // Targets numbered above the deleted one are renumbered down by one to
                            // stay in step with DelTarget. Then the entry itself is removed.
                            target.DelTarget(targetpos[loc].n, geo);
                            for (int i = 0; i < targetpos.Count; i++)
                                if (targetpos[i].n > targetpos[loc].n)
                                {
                                    // targetsCurrentSEGY is a struct, so the list indexer returns
                                    // a copy; the copy is changed and written back.
                                    var temp = targetpos[i];
                                    temp.n--;
                                    targetpos[i] = temp;
                                }
                            targetpos.RemoveAt(loc);
                            // Returning to null keeps the targetpos != null checks elsewhere
                            // meaningful.
                            if (targetpos.Count == 0) targetpos = null;
                            vt.setTargets(ref target);
                        }
                    }
                    else if (frmSet.chkAnnotate.Checked)
                    {
                        annotation.Delete(loc);
                    }
                    else
                    {
                        // The same index shifting as for the seabed is applied, but only to
                        // history entries that belong to curr_line.
                        line[curr_line].DelPoint(loc);
                        for (int i = history.Count - 1; i >= 0; i--)
                        {
                            if (history[i].line == curr_line)
                            {
                                if (history[i].point == loc)
                                    history.RemoveAt(i);
                                else if (history[i].point > loc)
                                    history[i] = new pickHistory(curr_line, history[i].point - 1);
                            }
                        }
                        //remove the manual line altogether
                        if (line[curr_line].nodes.Count == 0) line[curr_line] = null;

                        // The track view is touched only when it shows this reflector, which
                        // cmbShowReflector lists at index curr_line + 1.
                        if (frmSet.chkViewTracks.Checked && frmSet.cmbShowReflector.SelectedIndex == curr_line + 1)
                        {
                            if (bgworker_viewtracks.IsBusy == true)
                            {
                                vtRedrawRequired = true;
                                bgworker_viewtracks.CancelAsync();
                                vt.delReflector(curr_line + 1, segy.fname, loc);
                                UpdateVTLimits();
                            }
                            else
                            {
                                vt.delReflector(curr_line + 1, segy.fname, loc);
                                UpdateVTLimits();
                                bgworker_viewtracks.RunWorkerAsync();
                            }
                        }
                    }

                    // Deleting ends the click; no drag starts.
                    DrawLines();
                    return;
                }

                // Annotations are not dragged.
                if (frmSet.chkAnnotate.Checked)
                    return;

                // min and max keep a dragged node strictly between its neighbours' X values. A
                // node whose neighbours sit at X 100 and 140 may move within 101..139, so nodes
                // stay ordered by trace and no two share one.
                moving.point = loc;
                if (frmSet.chkPickBottom.Checked)
                {
                    if (loc == 0)
                        moving.min = 0;
                    else
                        moving.min = manualSeaBed.nodes[loc - 1].X + 1;

                    // The last node has no right neighbour. Its upper bound is the trace returned
                    // for picture point (0,0), clamped into 0..ntraces-1.
                    if (loc == manualSeaBed.nodes.Count - 1)
                    {
                        int maxX, maxY;
                        ConvertCoord.convert(this, 0, 0, out maxX, out maxY);
                        if (maxX < 0)
                            maxX = 0;
                        else if (maxX >= segy.ntraces[segy.active_channel_index])
                            maxX = segy.ntraces[segy.active_channel_index] - 1;

                        moving.max = maxX;
                    }
                    else
                        moving.max = manualSeaBed.nodes[loc + 1].X - 1;

                    // The grabbed node jumps to the click position at once and is redrawn.
                    manualSeaBed.MovePoint(loc, x, y);
                    moveDrawManualSeabed(loc);
                }
                else if (frmSet.chkTargetMode.Checked)
                {
                    // A target is not bounded by neighbours, only by 0 and the clamped trace for
                    // picture point (0,0).
                    moving.min = 0;
                    ConvertCoord.convert(this, 0, 0, out x, out y);
                    if (x < 0)
                        x = 0;
                    else if (x >= segy.ntraces[segy.active_channel_index])
                        x = segy.ntraces[segy.active_channel_index] - 1;
                    moving.max = x;
                }
                else
                {
                    if (loc == 0)
                        moving.min = 0;
                    else
                        moving.min = line[curr_line].nodes[loc - 1].X + 1;

                    if (loc == line[curr_line].nodes.Count - 1)
                    {
                        int maxX, maxY;
                        ConvertCoord.convert(this, 0, 0, out maxX, out maxY);
                        if (maxX < 0)
                            maxX = 0;
                        else if (maxX >= segy.ntraces[segy.active_channel_index])
                            maxX = segy.ntraces[segy.active_channel_index] - 1;

                        moving.max = maxX;
                    }
                    else
                        moving.max = line[curr_line].nodes[loc + 1].X - 1;

                    // isNew false makes MouseUp call moveReflector rather than addReflector.
                    moving.isNew = false;
                    line[curr_line].MovePoint(loc, x, y);
                    drawReflector.moveDrawReflector(this, curr_line, loc);
                }
                return;
            }

            //close to a line: create new point
            //and move it to catch the mouse button
            if (frmSet.chkPickBottom.Checked)
            {
                // Comparing the node count before and after AddPoint shows whether a node was
                // actually added. If the count is unchanged, the history update and the
                // add-drawing are skipped.
                int curr_np;
                bool newline = false;
                if (manualSeaBed == null)
                {
                    // A new seabed starts with the clicked node, so a history entry for node 0 is
                    // recorded here.
                    manualSeaBed = new Line(x, y);
                    seabed_history.Add(new pickHistory(0, 0));
                    curr_np = manualSeaBed.nodes.Count;
                    newline = true;
                }
                else
                    curr_np = manualSeaBed.nodes.Count;
                loc = manualSeaBed.AddPoint(x, y);
                int new_np = manualSeaBed.nodes.Count;

                //update history list if this is a new point
                if (curr_np != new_np)
                {
                    // Entries at or after the insert index move up by one before the new entry is
                    // appended. Inserting at 2 turns entries 2 and 3 into 3 and 4, and then (0, 2)
                    // goes at the end, so the last history entry is always the latest pick.
                    for (int i = 0; i < seabed_history.Count; i++)
                        if (seabed_history[i].point >= loc)
                            seabed_history[i] = new pickHistory(0, seabed_history[i].point + 1);

                    seabed_history.Add(new pickHistory(0, loc));
                }

                moving.point = loc;
                if (loc == 0)
                    moving.min = 0;
                else
                    moving.min = manualSeaBed.nodes[loc - 1].X + 1;

                if (loc == manualSeaBed.nodes.Count - 1)
                {
                    int maxX, maxY;
                    ConvertCoord.convert(this, 0, 0, out maxX, out maxY);
                    if (maxX < 0)
                        maxX = 0;
                    else if (maxX >= segy.ntraces[segy.active_channel_index])
                        maxX = segy.ntraces[segy.active_channel_index] - 1;

                    moving.max = maxX;
                }
                else
                    moving.max = manualSeaBed.nodes[loc + 1].X - 1;

                // Newly created nodes or lines are drawn with the add routine; moves use
                // moveDrawManualSeabed.
                if (curr_np != new_np || newline)
                    addDrawManualSeabed(loc);

                // Shows the picked position in the table right away.
                UpdateTableLastPick(x, y);
            }
            else if (frmSet.chkTargetMode.Checked)
            {
                // Only a successfully added target is dragged. It is taken to be the last entry of
                // targetpos.
                if (addTarget(x, y))
                {
                    moving.point = targetpos.Count - 1;
                    moving.min = 0;
                    int maxX, maxY;
                    ConvertCoord.convert(this, 0, 0, out maxX, out maxY);
                    if (maxX < 0)
                        maxX = 0;
                    else if (maxX >= segy.ntraces[segy.active_channel_index])
                        maxX = segy.ntraces[segy.active_channel_index] - 1;
                    moving.max = maxX;

                    DrawLines();

                    UpdateTableLastPick(x, y);
                }
            }
            else if (frmSet.chkAnnotate.Checked)
            {
                // Annotations are added in place and never dragged.
                if (annotation != null) annotation.Add();
                return;
            }
            else
            {
                // The first click on an empty reflector creates its Line from the project path,
                // file name, line index, settings and active channel, and records history for node
                // 0.
                bool newline = false;
                if (line[curr_line] == null)
                {
                    line[curr_line] = new Line(x, y, settings.projectPath, segy.fname, curr_line, settings, segy.active_channel_index);
                    history.Add(new pickHistory(curr_line, 0));
                    newline = true;
                }
                // The count is read after any construction, so the constructor's first node is
                // included in curr_np.
                int curr_np = line[curr_line].nodes.Count;
                loc = line[curr_line].AddPoint(x, y);
                int new_np = line[curr_line].nodes.Count;

                //update history list if this is a new point
                if (curr_np != new_np)
                {
                    for (int i = 0; i < history.Count; i++)
                        if (history[i].line == curr_line && history[i].point >= loc)
                            history[i] = new pickHistory(curr_line, history[i].point + 1);

                    history.Add(new pickHistory(curr_line, loc));
                }

                //ready to move
                moving.point = loc;
                if (loc == 0)
                    moving.min = 0;
                else
                    moving.min = line[curr_line].nodes[loc - 1].X + 1;

                if (loc == line[curr_line].nodes.Count - 1)
                {
                    int maxX, maxY;
                    ConvertCoord.convert(this, 0, 0, out maxX, out maxY);
                    if (maxX < 0)
                        maxX = 0;
                    else if (maxX >= segy.ntraces[segy.active_channel_index])
                        maxX = segy.ntraces[segy.active_channel_index] - 1;

                    moving.max = maxX;
                }
                else
                    moving.max = line[curr_line].nodes[loc + 1].X - 1;
                // Flags the node as new so MouseUp adds it to the track view instead of moving an
                // existing one.
                moving.isNew = true;

                // A brand-new line is drawn even if AddPoint did not change the count.
                if (curr_np != new_np || newline)
                    drawReflector.addDrawReflector(this, curr_line, loc);

                UpdateTableLastPick(x, y);
            }
        }

        /// <summary>
        /// Updates the hover state and runs any active drag. A pan shifts the view offsets by the
        /// pointer movement, a node drag moves the dragged node within moving.min..max, and
        /// otherwise the nearest reflector node is highlighted and the status bar, table and trace
        /// view follow the pointer.
        /// </summary>
        private void picMain_MouseMove(object sender, MouseEventArgs e)
        {
            // Focusing the picture lets it receive wheel events, which WinForms sends to the
            // focused control.
            picMain.Focus();

            if (segy == null || segy.traces == null)
                return;

            // Invalidates the strip between the old and new pointer x, widened by
            // annotation_width. Moving from 100 to 120 with width 50 repaints x 100 to 170.
            if (annotate_mode)
            {
                int oldpos = annotation.pos_current;
                annotation.pos_current = e.X;
                if (oldpos != e.X) //only redraw if we have moved the mouse
                {
                    int x0 = Math.Min(oldpos, e.X);      //the position of the line tags we want to erase
                    int x1 = Math.Max(oldpos, e.X);
                    picMain.Invalidate(new System.Drawing.Rectangle(x0, 0, x1 - x0 + annotation.annotation_width, picMain.Height));
                }
            }

            //move picture around 
            if (dragging.X >= 0)
            {
                // A pan goes on only while the middle button, or the left button with Alt, is
                // held. Otherwise the pan is ended through MouseUp.
                if (e.Button != MouseButtons.Middle && (e.Button != MouseButtons.Left || 
                    (Control.ModifierKeys & Keys.Alt) != Keys.Alt))
                {
                    picMain_MouseUp(sender, e);
                    return;
                }

                // The pixel move divided by the zoom, plus the carried fraction, is split into a
                // whole step and a new carry. A sum of 2.75 adds 2 to offsetX and carries 0.75, so
                // slow drags still move the view. Offsets are clamped only at 0.
                double temp = (e.X - dragging.X) / zoomX + offsetXdelta;
                offsetXdelta = temp - Math.Floor(temp);
                offsetX += (int)Math.Floor(temp);
                if (offsetX < 0) offsetX = 0;

                // The Y term is dragging.Y - e.Y, the reverse of the X term, so moving the pointer
                // up raises offsetY.
                temp = (dragging.Y - e.Y) / zoomY + offsetYdelta;
                offsetYdelta = temp - Math.Floor(temp); 
                offsetY += (int)Math.Floor(temp);
                if (offsetY < 0) offsetY = 0;

                
                dragging.X = e.X;
                dragging.Y = e.Y;

                UpdateMainImage();
                //don't redraw straight after this: choppy redraw
                timer2.Stop();
                timer2.Start();
                return;
            }

            // Unlike MouseDown, the trace index is clamped rather than rejected, so the readouts
            // stay valid at the picture edges.
            int x, y;
            ConvertCoord.convert(this, e.X, e.Y, out x, out y);
            if (x < 0)
                x = 0;
            else if (x >= segy.ntraces[segy.active_channel_index])
                x = segy.ntraces[segy.active_channel_index] - 1;

            //move a node
            if (moving.point >= 0)
            {
                // A drag lasts only while the left button is held. If the button was released
                // unnoticed, MouseUp commits the move.
                if (e.Button != MouseButtons.Left)
                {
                    picMain_MouseUp(sender, e);
                    return;
                }

                if (frmSet.chkPickBottom.Checked)
                {
                    // Math.Min(Math.Max(min, x), max) clamps x into the neighbour bounds set at
                    // MouseDown.
                    manualSeaBed.MovePoint(moving.point, Math.Min(Math.Max(moving.min, x), moving.max), y);
                    moveDrawManualSeabed(moving.point);
                }
                else if (frmSet.chkTargetMode.Checked)
                {
                    // The struct entry is rebuilt with the clamped position and the target's
                    // number, then stored back.
                    targetsCurrentSEGY temp;
                    temp.x = Math.Min(Math.Max(moving.min, x), moving.max);
                    temp.y = y;
                    temp.n = targetpos[moving.point].n;
                    targetpos[moving.point] = temp;

                    // generate sample as given by depth
                    double z = segy.getDepthms(temp.x, temp.y);
                    // The pointer's time in ms is converted to a depth using the seabed time at
                    // the same trace, the tide, the trace date and geo. The isopach comes from the
                    // same two times. The layback is passed only when its checkbox is ticked;
                    // otherwise null.
                    double z_d = svp.ms2depth(z, segy.getDepthms(temp.x, seabed.depth[temp.x]),
                        tide, segy.getDate(temp.x), geo);
                    double iso = svp.ms2isopach(segy.getDepthms(temp.x, temp.y), segy.getDepthms(temp.x, seabed.depth[temp.x]), geo);
                    if (frmSet.chkLayback.Checked)
                        target.MoveTarget(vt.tracks, temp.n, ref segy, geo, iso, temp.x, temp.y, layback, settings.active_channel_index, z_d);
                    else target.MoveTarget(vt.tracks, temp.n, ref segy, geo, iso, temp.x, temp.y, null, settings.active_channel_index, z_d);
                    DrawLines();
                }
                else
                {
                    line[curr_line].MovePoint(moving.point, Math.Min(Math.Max(moving.min, x), moving.max), y);
                    drawReflector.moveDrawReflector(this, curr_line, moving.point);
                }

                UpdateTableLastPick(x, y);
                return;
            }

            //snap to line
            double distance = 1e99;
            int cloesestLine = -1, cloesestPoint = -1; //snap to nearest node

            //find nearest point
            for (int i = 0; i < NREFLECTORS; i++)
                if (line[i] != null && line[i].nodes != null)
                    for (int j = 0; j < line[i].nodes.Count; j++)
                    {
                        if (Math.Abs(line[i].nodes[j].X - x) > 10)
                            continue;
                        if (Math.Abs(line[i].nodes[j].Y - y) > 10)
                            continue;

                        double d = (x - line[i].nodes[j].X) * (x - line[i].nodes[j].X) +
                                   (y - line[i].nodes[j].Y) * (y - line[i].nodes[j].Y);
                        if (d > 100) continue;
                        if (d < distance)
                        {
                            distance = d;
                            cloesestLine = i;
                            cloesestPoint = j;
                        }
                    }

            // The squares are repainted only when the nearest node changes: the old one is
            // invalidated to erase it, then the new one to draw it.
            if (snapNode[0] != cloesestLine || snapNode[1] != cloesestPoint)
            {
                int tx, ty;

                //erase
                if (snapNode[0] != -1)
                {
                    ConvertCoord.convert(this, line[snapNode[0]].nodes[snapNode[1]].X, line[snapNode[0]].nodes[snapNode[1]].Y, out tx, out ty, true, true);
                    picMain.Invalidate(new Rectangle(tx - 3, ty - 3, 6, 6));
                }

                snapNode[0] = cloesestLine;
                snapNode[1] = cloesestPoint;

                //draw
                if (snapNode[0] != -1)
                {
                    ConvertCoord.convert(this, line[snapNode[0]].nodes[snapNode[1]].X, line[snapNode[0]].nodes[snapNode[1]].Y, out tx, out ty, true, true);
                    picMain.Invalidate(new Rectangle(tx - 3, ty - 3, 6, 6));
                }
            }

            // The status bar, table and trace view follow the clamped pointer position.
            // currentTrace and currentYpos are set before UpdateTrace reads them.
            staLabel1.Text = string.Format(Defines.msg["IDS_DEPTHLABEL"], segy.getDepthms(x, y), Defines.msg["IDS_MS"]);
            UpdateTable(x);

            currentTrace = x;
            currentYpos = y;
            UpdateTrace();
        }

        /// <summary>
        /// Finishes a node drag or a pan. MouseMove also calls it to end drags whose button is no
        /// longer held. A right-button release is ignored, so opening the context menu leaves drag
        /// state untouched.
        /// </summary>
        private void picMain_MouseUp(object sender, MouseEventArgs e)
        {
            if (segy == null) return;

            //ignore for right mouse button
            if (e.Button == MouseButtons.Right)
                return;

            if (moving.point >= 0)
            {
                // The seabed is pushed to the track view once, on release, instead of on every
                // move, using the same busy-worker handling as on delete.
                if (frmSet.chkPickBottom.Checked)
                {
                    //do not save to database on mouse move since it's too freaking slow

                    if (frmSet.chkViewTracks.Checked && frmSet.cmbShowReflector.SelectedIndex >= 0)
                    {
                        if (bgworker_viewtracks.IsBusy == true)
                        {
                            vtRedrawRequired = true;
                            bgworker_viewtracks.CancelAsync();
                            vt.updateSeabedReflector(segy.fname, seabed, manualSeaBed, segy.active_channel_index);
                            UpdateVTLimits();
                        }
                        else
                        {
                            vt.updateSeabedReflector(segy.fname, seabed, manualSeaBed, segy.active_channel_index);
                            UpdateVTLimits();
                            bgworker_viewtracks.RunWorkerAsync();
                        }
                    }
                }
                else if (frmSet.chkTargetMode.Checked)
                {
                    // A moved target is stored with UpdateDatabase and writeLUfile. The track view
                    // is refreshed only when targets are shown.
                    if (targetpos != null && targetpos.Count > moving.point)
                    {
                        target.UpdateDatabase(geo, targetpos[moving.point].n);
                        target.writeLUfile(geo);
                        if (frmSet.chkShowTargets.Checked) vt.setTargets(ref target);
                    }
                }
                else if (!frmSet.chkAnnotate.Checked)
                {
                    // line2write tells the file writer which line to save. If the writer is busy,
                    // writeRequired is set and the writer is cancelled; otherwise it starts now.
                    line2write = curr_line;
                    if (bgworker_write2file.IsBusy == true)
                    {
                        writeRequired = true;
                        bgworker_write2file.CancelAsync();
                    }
                    else
                        bgworker_write2file.RunWorkerAsync();

                    if (frmSet.chkViewTracks.Checked && frmSet.cmbShowReflector.SelectedIndex == curr_line + 1)
                    {

                        // A new node is added to the track view without touching the worker. A
                        // moved one uses moveReflector with cmbShowReflector's index, which here
                        // equals curr_line + 1.
                        if (moving.isNew == true)
                        {
                            vt.addReflector(curr_line + 1, segy.fname, seabed,
                                line[curr_line].nodes[moving.point].X,
                                line[curr_line].nodes[moving.point].Y,
                                segy.active_channel_index,
                                moving.point);
                            UpdateVTLimits();
                        }
                        else
                        {
                            if (bgworker_viewtracks.IsBusy == true)
                            {
                                vtRedrawRequired = true;
                                bgworker_viewtracks.CancelAsync();
                                vt.moveReflector(frmSet.cmbShowReflector.SelectedIndex, segy.fname, seabed,
                                    line[curr_line].nodes[moving.point].X,
                                    line[curr_line].nodes[moving.point].Y,
                                    segy.active_channel_index, moving.point);
                                UpdateVTLimits();
                            }
                            else
                            {
                                vt.moveReflector(frmSet.cmbShowReflector.SelectedIndex, segy.fname, seabed,
                                    line[curr_line].nodes[moving.point].X,
                                    line[curr_line].nodes[moving.point].Y,
                                    segy.active_channel_index, moving.point);
                                UpdateVTLimits();
                                bgworker_viewtracks.RunWorkerAsync();
                            }
                        }
                    }
                }

                // Ends the node drag, so MouseMove goes back to snapping.
                moving.point = -1;
            }
            // Clears the pan flag, redraws, and restores the cursor that matches insertMode.
            if (dragging.X >= 0)
            {
                dragging.X = -1;
                UpdateMainImage();
                picMain.Cursor = insertMode ? addPointCursor : normalCursor;
            }
        }

        /// <summary>
        /// Each notch changes the ticked zoom controls, X by 0.1 and Y by 0.01, and both move if
        /// both are ticked. Any Delta that is not positive zooms out. Values are clamped first,
        /// because setting NumericUpDown.Value outside Minimum..Maximum throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void picMain_MouseWheel(object sender, MouseEventArgs e)
        {
            if (segy == null) return;

            if (frmSet.chkZoomX.Checked)
            {
                if (e.Delta > 0)
                {
                    decimal x = frmSet.nudZoomX.Value + 0.1M;

                    if (x > frmSet.nudZoomX.Maximum) x = frmSet.nudZoomX.Maximum;

                    frmSet.nudZoomX.Value = x;
                }
                else
                {
                    decimal x = frmSet.nudZoomX.Value - 0.1M;

                    if (x < frmSet.nudZoomX.Minimum) x = frmSet.nudZoomX.Minimum;

                    frmSet.nudZoomX.Value = x;
                }
            }

            if (frmSet.chkZoomY.Checked)
            {
                if (e.Delta > 0)
                {
                    decimal x = frmSet.nudZoomY.Value + 0.01M;

                    if (x > frmSet.nudZoomY.Maximum) x = frmSet.nudZoomY.Maximum;

                    frmSet.nudZoomY.Value = x;
                }
                else
                {
                    decimal x = frmSet.nudZoomY.Value - 0.01M;

                    if (x < frmSet.nudZoomY.Minimum) x = frmSet.nudZoomY.Minimum;

                    frmSet.nudZoomY.Value = x;
                }
            }
        }

        /// <summary>
        /// Marks the pointer as over the picture and, when a node was captured by a right click,
        /// releases it and repaints its square. The guards skip the repaint if that line was
        /// cleared or the node index no longer exists.
        /// </summary>
        private void picMain_MouseEnter(object sender, EventArgs e)
        {            
            if (segy == null) return;           

            mouseOnPic = true;

            if (RightClickNode[0] == -1) return;
            if (RightClickNode[1] == -1) return;

            int i = RightClickNode[0];
            int j = RightClickNode[1];

            //now deselect
            RightClickNode[0] = -1;
            RightClickNode[1] = -1;
            if (line[i] == null) return;
            if (j >= line[i].nodes.Count) return;
            int x, y;
            ConvertCoord.convert(this, line[i].nodes[j].X, line[i].nodes[j].Y, out x, out y, true, true);
            picMain.Invalidate(new Rectangle(x - 3, y - 3, 6, 6));
        }

        /// <summary>
        /// Removes the snap highlight, marks the pointer as outside the picture, and in annotate
        /// mode sets pos_current to -1 and invalidates around the last position.
        /// </summary>
        private void picMain_MouseLeave(object sender, EventArgs e)
        {            
            if (segy == null) return;            

            //deselect
            if (snapNode[0] != -1)
            {
                int x, y;
                ConvertCoord.convert(this, line[snapNode[0]].nodes[snapNode[1]].X, line[snapNode[0]].nodes[snapNode[1]].Y, out x, out y, true, true);
                picMain.Invalidate(new Rectangle(x - 3, y - 3, 6, 6));
            }
            snapNode[0] = snapNode[1] = -1;

            mouseOnPic = false;

            if (annotate_mode)
            {
                int oldpos = annotation.pos_current;
                annotation.pos_current = -1;
                picMain.Invalidate(new System.Drawing.Rectangle(oldpos, 0, oldpos + annotation.annotation_width, picMain.Height));
            }
        }

        #region CONTEXT MENU

        /// <summary>
        /// The end-node item appears only when a node was highlighted as the menu opened;
        /// RightClickNode holds that same node.
        /// </summary>
        private void cxtMainImage_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (snapNode[0] == -1)
            {
                mnuEndNode.Enabled = mnuEndNode.Visible = false;
            }
            else
            {
                mnuEndNode.Enabled = mnuEndNode.Visible = true;
            }
        }

        /// <summary>
        /// Adds a target at the right-click position. A position outside the trace range does
        /// nothing.
        /// </summary>
        private void mnuAddTarget_Click(object sender, EventArgs e)
        {
            int x, y;
            ConvertCoord.convert(this, RightClickPos.X, RightClickPos.Y, out x, out y);
            if (x < 0 || x >= segy.ntraces[segy.active_channel_index])
                return;
            addTarget(x, y);
            UpdateTableLastPick(x, y);
        }

        /// <summary>
        /// Toggles the end-node state of the node captured at the right click and repaints the
        /// whole picture.
        /// </summary>
        private void mnuEndNode_Click(object sender, EventArgs e)
        {
            if (RightClickNode[0] == -1) return;

            line[RightClickNode[0]].ToggleEndNode(RightClickNode[1]);
            picMain.Invalidate();
        }
        #endregion

        /// <summary>
        /// Makes the chosen reflector current. The track view's reflector list is kept one entry
        /// ahead (index + 1), and the colour label and clear-menu text follow. Skipped while
        /// startupConfig is set.
        /// </summary>
        private void cmbReflector_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (startupConfig) return;

            curr_line = cmbReflector.SelectedIndex;
            frmSet.cmbShowReflector.SelectedIndex = curr_line + 1;
            lblReflector.BackColor = settings.reflector_colour[curr_line];

            cxtReflectorButtons.Items[0].Text = string.Format(Defines.msg["IDS_REFLECTORCLEAR"], curr_line + 1);
        }

        /// <summary>
        /// Saves a typed reflector name and relabels every control that lists reflectors. The early
        /// returns skip writing settings when the text matches the stored name, or when an unnamed
        /// reflector still shows its default label.
        /// </summary>
        private void cmbReflector_TextUpdate(object sender, EventArgs e)
        {
            if (startupConfig) return;

            //it is already the same. this routine causes problems now because of control flow
            //exit
            if (settings.reflector_name[curr_line] != null && settings.reflector_name[curr_line].Equals(cmbReflector.Text)) return;

            // An unnamed reflector whose text is still the IDS_REFLECTORLABEL default is treated
            // as unchanged.
            if ((settings.reflector_name[curr_line] == null ||
                 settings.reflector_name[curr_line].Equals("")) &&
                cmbReflector.Text.Equals(string.Format(Defines.msg["IDS_REFLECTORLABEL"], curr_line + 1)))
                return;

            settings.reflector_name[curr_line] = cmbReflector.Text;
            settings.WriteSettings();

            // An empty name restores default labels, and the combo shows just the number.
            // cmbReflector and lstFenceReflectors are indexed by curr_line; the export menus and
            // isopach combos by curr_line + 1, since their lists start with one extra entry.
            if (settings.reflector_name[curr_line].Length == 0)
            {
                cmbReflector.Items[curr_line] = string.Format("{0}", curr_line + 1);
                exportMenuItems[curr_line + 1].Text = string.Format(Defines.msg["IDS_REFLECTORLABEL"], curr_line + 1);
                exportAllMenuItems[curr_line + 1].Text = string.Format(Defines.msg["IDS_REFLECTORLABEL"], curr_line + 1);

                frmSet.lstFenceReflectors.Items[curr_line] = string.Format(Defines.msg["IDS_REFLECTORLABEL"], curr_line + 1);
                frmSet.cmbIsopachPolygonFrom.Items[curr_line + 1] = string.Format(Defines.msg["IDS_REFLECTORLABEL"], curr_line + 1);
                frmSet.cmbIsopachPolygonTo.Items[curr_line + 1] = string.Format(Defines.msg["IDS_REFLECTORLABEL"], curr_line + 1);
                for (int i = 0; i < frmSet.isopach_controls.Count; i++)
                {
                    frmSet.isopach_controls[i].from.Items[curr_line + 1] = string.Format(Defines.msg["IDS_REFLECTORLABEL"], curr_line + 1);
                    frmSet.isopach_controls[i].to.Items[curr_line + 1] = string.Format(Defines.msg["IDS_REFLECTORLABEL"], curr_line + 1);
                }
            }
            else
            {
                cmbReflector.Items[curr_line] = string.Format("{0}", settings.reflector_name[curr_line]);
                exportMenuItems[curr_line + 1].Text = string.Format(Defines.msg["IDS_REFLECTORLABEL1"], curr_line + 1, settings.reflector_name[curr_line]);
                exportAllMenuItems[curr_line + 1].Text = string.Format(Defines.msg["IDS_REFLECTORLABEL1"], curr_line + 1, settings.reflector_name[curr_line]);

                frmSet.lstFenceReflectors.Items[curr_line] = string.Format(Defines.msg["IDS_REFLECTORLABEL1"], curr_line + 1, settings.reflector_name[curr_line]); ;
                frmSet.cmbIsopachPolygonFrom.Items[curr_line + 1] = string.Format(Defines.msg["IDS_REFLECTORLABEL1"], curr_line + 1, settings.reflector_name[curr_line]);
                frmSet.cmbIsopachPolygonTo.Items[curr_line + 1] = string.Format(Defines.msg["IDS_REFLECTORLABEL1"], curr_line + 1, settings.reflector_name[curr_line]);
                for (int i = 0; i < frmSet.isopach_controls.Count; i++)
                {
                    frmSet.isopach_controls[i].from.Items[curr_line + 1] = string.Format(Defines.msg["IDS_REFLECTORLABEL1"], curr_line + 1, settings.reflector_name[curr_line]);
                    frmSet.isopach_controls[i].to.Items[curr_line + 1] = string.Format(Defines.msg["IDS_REFLECTORLABEL1"], curr_line + 1, settings.reflector_name[curr_line]);
                }
            }

            // The line object, if one exists, gets the new name too.
            if (line != null && line[curr_line] != null)
                line[curr_line].UpdateLineName(settings, curr_line);
        }

        #region CONTEXT MENU2
        /// <summary>
        /// The emptied line is written to file before being set to null, so the stored file matches
        /// the empty reflector. Its history entries are removed and the drawing is rebuilt with
        /// setDrawReflector.
        /// </summary>
        private void clearReflectorToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (line[curr_line] == null) return;
            line[curr_line].nodes.Clear();
            line[curr_line].write2file();
            line[curr_line] = null;
            for (int i = history.Count - 1; i >= 0; i--)
                if (history[i].line == curr_line)
                    history.RemoveAt(i);

            drawReflector.setDrawReflector(this);

            if (frmSet.chkViewTracks.Checked && frmSet.cmbShowReflector.SelectedIndex == curr_line + 1)
            {
                if (bgworker_viewtracks.IsBusy == true)
                {
                    vtRedrawRequired = true;
                    bgworker_viewtracks.CancelAsync();
                    vt.clearReflector(curr_line + 1, segy.fname);
                    UpdateVTLimits();
                }
                else
                {
                    vt.clearReflector(curr_line + 1, segy.fname);
                    UpdateVTLimits();

                    bgworker_viewtracks.RunWorkerAsync();
                }
            }
            picMain.Invalidate();
        }

        /// <summary>
        /// A chosen colour is saved to settings, then the label and picture are updated. Cancelling
        /// changes nothing.
        /// </summary>
        private void changeReflectorColourToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ColorDialog cd = new ColorDialog();
            cd.Color = settings.reflector_colour[curr_line];

            if (cd.ShowDialog().Equals(DialogResult.OK))
            {
                settings.reflector_colour[curr_line] = cd.Color;
                settings.WriteSettings();
                lblReflector.BackColor = cd.Color;
                picMain.Invalidate();
            }
        }

        /// <summary>
        /// Empties and writes each existing reflector, clears the whole pick history and redraws.
        /// When the track view shows a reflector (index above 0), that entry is cleared there.
        /// </summary>
        private void clearAllReflectorsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < NREFLECTORS; i++)
            {
                if (line[i] == null) continue;
                line[i].nodes.Clear();
                line[i].write2file();
                line[i] = null;
            }
            history.Clear();
            drawReflector.setDrawReflector(this);
            picMain.Invalidate();

            if (frmSet.chkViewTracks.Checked && frmSet.cmbShowReflector.SelectedIndex > 0)
            {
                if (bgworker_viewtracks.IsBusy == true)
                {
                    vtRedrawRequired = true;
                    bgworker_viewtracks.CancelAsync();
                    vt.clearReflector(frmSet.cmbShowReflector.SelectedIndex, segy.fname);
                    UpdateVTLimits();
                }
                else
                {
                    vt.clearReflector(frmSet.cmbShowReflector.SelectedIndex, segy.fname);
                    UpdateVTLimits();
                    bgworker_viewtracks.RunWorkerAsync();
                }
            }
        }

        #endregion
    }
}
