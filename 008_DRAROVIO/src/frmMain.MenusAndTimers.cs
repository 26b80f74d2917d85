using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using SharpGL;
using System.Linq;


namespace DRAROVIO
{
    internal partial class frmMain : Form
    {
        /// <summary>
        /// Event handler for the export depth/depth isopach/time isopach to depth xyz/atn/txt from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>
        private void depthToolStripMenuItem_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem tsm = (ToolStripMenuItem)sender;

            int type;
            if (tsm.Name.Contains("Depth"))
            {
                type = 1;
            }
            else if (tsm.Name.Contains("Isopach"))
            {
                type = 2;
            }
            else
            {
                type = 3;
            }

            // startR of -1 stands for the seabed. stopR of -1 with startR of -1 means the seabed
            // only. Otherwise the range runs up to the last reflector index.
            int startR = -1;
            int stopR = NREFLECTORS - 1;
            if (tsm.Name.Contains("Seabed")) 
            {
                startR = -1;
                stopR = -1;
            }
            // "reflectorAll" is tested before plain "reflector" because Contains("reflector") also
            // matches "reflectorAll".
            if (tsm.Name.Contains("reflectorAll"))
            {
                startR = -1;
                stopR = NREFLECTORS-1;
            }
            else if (tsm.Name.Contains("reflector"))
            {
                // Takes the two characters after "reflector" as a 1-based reflector number and
                // makes it 0-based, so "reflector03" gives index 2. Menu item names must carry
                // exactly two digits there.
                startR = stopR = Int32.Parse(tsm.Name.Substring(tsm.Name.IndexOf("reflector")+9, 2)) - 1;
            }

            //Check that tow parameters are OK.
            if (frmSet.chkLayback.Checked)
            {
                double grab;
                if (!Double.TryParse(frmSet.txtLaybackDepth.Text, out grab))
                {
                    Defines.MessageBox_Top(Defines.msg["IDS_BADTOWDEPTH"], Defines.msg["IDS_ERRORPARSE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                if (!Double.TryParse(frmSet.txtLaybackLength.Text, out grab))
                {
                    Defines.MessageBox_Top(Defines.msg["IDS_BADTOWLENGTH"], Defines.msg["IDS_ERRORPARSE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                if (!Double.TryParse(frmSet.txtLaybackOffset.Text, out grab))
                {
                    Defines.MessageBox_Top(Defines.msg["IDS_BADTOWGPS"], Defines.msg["IDS_ERRORPARSE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
                if (!layback.isValid())
                {
                    Defines.MessageBox_Top(Defines.msg["IDS_BADTOWDIMS"], Defines.msg["IDS_ERRORINCONSISTENT"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    return;
                }
            }

            DialogResult result = Defines.MessageBox_Top(generateExportConfirmationString(), Defines.msg["IDS_CONFIRMONEXPORTCAPTION"], MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            // Anything but OK, including closing the box, cancels the export.
            if (!result.Equals( DialogResult.OK ))
            {
                return;
            }

            // The seabed is handled apart from the reflector loop because it has its own writer
            // and log index of -1.
            if (startR == -1)
            {
                if (seabed != null && seabed.depth != null)
                { 
                    if (frmSet.chkLayback.Checked)
                    {
                        seabed.write2xyz(this, layback);
                    }
                    else
                    {
                        seabed.write2xyz(this, null);
                    }
                }
                WriteLogFile(-1, true);

                // A seabed-only export stops here. Otherwise the loop carries on with reflectors
                // from index 0.
                if (stopR == -1)
                {
                    return;
                }
                else
                {
                    startR = 0;
                }
            }
            for (int i = startR; i <= stopR; i++)
            { 
                // Empty or unset reflectors are skipped, so no file is written and nothing is
                // logged for them.
                if (line[i] != null && line[i].nodes.Count != 0)
                {
                    if (frmSet.chkLayback.Checked)
                    {
                        line[i].write2xyz(this, type, layback);
                    }
                    else
                    {
                        line[i].write2xyz(this, type, null);
                    }
                    WriteLogFile(i, true);
                }
            }
        }

        /// <summary>
        /// Event handler for the export depth/depth isopach/time isopach to depth xyz/atn/txt from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>
        private void depthToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem tsm = (ToolStripMenuItem)sender;

            DialogResult result = Defines.MessageBox_Top(generateExportConfirmationString(), Defines.msg["IDS_CONFIRMONEXPORTCAPTION"], MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (!result.Equals(DialogResult.OK))
            {
                return;
            }
            if (tsm.Name.Contains("Depth"))
            {
                exportAlltype = 1;
            }
            else if (tsm.Name.Contains("Isopach"))
            {
                exportAlltype = 2;
            }
            else
            {
                exportAlltype = 3;
            }

            exportAllXYZ = true;
            // Records the file shown now, or an empty string when none is loaded. The export-all
            // fields are set here before the first file is loaded.
            exportAllFile = (segy == null) ? "":segy.fname;

            // Same range scheme as the single-file export: -1 is the seabed, and 0 to
            // NREFLECTORS-1 are reflectors.
            exportAllstart = -1;
            exportAllstop = NREFLECTORS - 1;
            if (tsm.Name.Contains("Seabed")) {
                exportAllstart = -1;
                exportAllstop = -1;
            } 
            else if (tsm.Name.Contains("reflectorAll"))
            {
                exportAllstart = -1;
                exportAllstop = NREFLECTORS - 1;
            }
            else if (tsm.Name.Contains("reflector"))
            {
                exportAllstart = Int32.Parse(tsm.Name.Substring(tsm.Name.IndexOf("reflector") + 9, 2)) - 1;
                exportAllstop = exportAllstart;
            }

            //We have to find the first SEGY file to load.  How we go about it will depend upon the what we are exporting.
            bool found = false;
            // Finds the first project file that has at least one saved horizon file in the
            // requested range. Files with no matching horizon files come before it and are passed
            // over. exportAlli is left pointing at the file that was found.
            exportAlli = 0;
            while (exportAlli < settings.SEGY_files.Count)
            {
                for (int i = exportAllstart; i <= exportAllstop; i++) 
                { 
                    Array result2;
                    if (i == -1)
                    {
                        // Horizon files sit in the project's DRAROVIO folder and are named after the
                        // SEGY file name, followed by any text and then the horizon extension.
                        result2 = Directory.GetFiles(settings.projectPath + "\\DRAROVIO\\", Path.GetFileName(settings.SEGY_files[exportAlli]) + "*.seabed");
                    }
                    else
                    {
                        // The reflector extension uses the 1-based number, so index i is searched
                        // as ".reflector" + (i + 1).
                        result2 = Directory.GetFiles(settings.projectPath + "\\DRAROVIO\\", Path.GetFileName(settings.SEGY_files[exportAlli]) + "*.reflector" + (i + 1));
                    }
                    if (result2.Length > 0)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
                exportAlli++;
            }

            // When no file has matching horizons, nothing is loaded and the export-all fields stay
            // as set above.
            if (found)
            {
                // Rooted entries are used as they are. Relative entries are looked up under the
                // project's Raw folder.
                if (Path.IsPathRooted(settings.SEGY_files[exportAlli]))
                {
                    ChangeSEGY(settings.SEGY_files[exportAlli]);
                }
                else
                { 
                    // Only the file name part of a relative entry is kept when building the Raw
                    // path.
                    ChangeSEGY(settings.projectPath + "\\Raw\\" + Path.GetFileName(settings.SEGY_files[exportAlli]));
                }
            }
        }

        /// <summary>
        /// Event handler for the export SEABED to xyz/atn/txt from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary> 
        private void seabedToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = Defines.MessageBox_Top(generateExportConfirmationString(), Defines.msg["IDS_CONFIRMONEXPORTCAPTION"], MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (!result.Equals(DialogResult.OK))
            {
                return;
            }
            if (seabed != null && seabed.depth != null)
            { 
                if (frmSet.chkLayback.Checked)
                {
                    seabed.write2edt(this, layback);
                }
                else
                {
                    seabed.write2edt(this, null);
                }
                WriteLogFile(-1, false);
            }
        }

        /// <summary>
        /// Event handler for the export EDT from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary> 
        private void exportEDTToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = Defines.MessageBox_Top(generateExportConfirmationString(), Defines.msg["IDS_CONFIRMONEXPORTCAPTION"], MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (!result.Equals(DialogResult.OK))
            {
                return;
            }
            for (int i = 0; i < NREFLECTORS; i++)
            {
                if (line[i] != null && line[i].nodes.Count != 0)
                {
                    if (frmSet.chkLayback.Checked)
                    {
                        line[i].write2edt(this, layback);
                    }
                    else
                    {
                        line[i].write2edt(this, null);
                    }
                    WriteLogFile(i, false);
                }
            }
        }

        /// <summary>
        /// Event handler for the export EDT seabed for all SEGY files fron mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary> 
        private void seabedAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = Defines.MessageBox_Top(generateExportConfirmationString(), Defines.msg["IDS_CONFIRMONEXPORTCAPTION"], MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (!result.Equals(DialogResult.OK))
            {
                return;
            }

            exportAllEDT = true;
            exportAllFile = (segy == null) ? "" : segy.fname;

            // -1 to -1 limits the run to the seabed.
            exportAllstart = -1;
            exportAllstop = -1;

            //We have to find the first SEGY file to load.
            bool found = false;
            exportAlli = 0;
            while (exportAlli < settings.SEGY_files.Count)
            {
                // Only seabed files decide which file is loaded first.
                Array result2 = Directory.GetFiles(settings.projectPath + "\\DRAROVIO\\", Path.GetFileName(settings.SEGY_files[exportAlli]) + "*.seabed");
                if (result2.Length > 0)
                {
                    found = true;
                    break;
                }
                exportAlli++;
            }

            if (found)
            {
                if (Path.IsPathRooted(settings.SEGY_files[exportAlli]))
                {
                    ChangeSEGY(settings.SEGY_files[exportAlli]);
                }
                else
                {
                    ChangeSEGY(settings.projectPath + "\\Raw\\" + settings.SEGY_files[exportAlli]);
                }
            }
        }

        /// <summary>
        /// Event handler for the export EDT for all SEGY files fron mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary> 
        private void exportEDTAllToolStripMenuItem_Click(object sender, EventArgs e)
        {
            DialogResult result = Defines.MessageBox_Top(generateExportConfirmationString(), Defines.msg["IDS_CONFIRMONEXPORTCAPTION"], MessageBoxButtons.OKCancel, MessageBoxIcon.Question);
            if (!result.Equals(DialogResult.OK))
            {
                return;
            }

            exportAllEDT = true;
            exportAllFile = (segy == null) ? "" : segy.fname;

            // Starts at 0, so the seabed is left out of this run.
            exportAllstart = 0;
            exportAllstop = NREFLECTORS - 1;

            //We have to find the first SEGY file to load.
            bool found = false;
            exportAlli = 0;
            while (exportAlli < settings.SEGY_files.Count)
            {
                for (int i = exportAllstart; i <= exportAllstop; i++) 
                { 
                    Array result2 = Directory.GetFiles(settings.projectPath + "\\DRAROVIO\\", Path.GetFileName(settings.SEGY_files[exportAlli]) + "*.reflector" + (i + 1));
                    if (result2.Length > 0)
                    {
                        found = true;
                        break;
                    }
                }
                if (found)
                {
                    break;
                }
                exportAlli++;
            }

            if (found)
            {
                if (Path.IsPathRooted(settings.SEGY_files[exportAlli]))
                {
                    ChangeSEGY(settings.SEGY_files[exportAlli]);
                }
                else
                { 
                    ChangeSEGY(settings.projectPath + "\\Raw\\" + settings.SEGY_files[exportAlli]);
                }
            }
        }

        /// <summary>
        /// Event handler for the OpenExisting SEGY file selection from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary> 
        private void openToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.FileName = "DRAROVIO.xml";
            openFileDialog.DefaultExt = ".xml";
            IntPtr filename = coRTL.dll.pIProject.GetProjDir(dir_id.dir_prj, true);
            openFileDialog.InitialDirectory = coRTL.dll.MarshalA(filename);
            // Each filter string ends in '|', so the last one is trimmed to keep the joined filter
            // valid.
            openFileDialog.Filter = (Defines.msg["IDS_SBPFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"]).TrimEnd(new char[] { '|' }); 
            openFileDialog.Title = Defines.msg["IDS_FILETITLE"];

            if (openFileDialog.ShowDialog().Equals( DialogResult.OK ))
            {
                LoadProject(openFileDialog.FileName, "");
            }
        }

        /// <summary>
        /// Event handler for the New Project selection from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>         
        private void newProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".SEG";
            IntPtr filename = coRTL.dll.pIProject.GetProjDir(dir_id.dir_raw, true);
            openFileDialog.InitialDirectory = coRTL.dll.MarshalA(filename);
            openFileDialog.Filter = (Defines.msg["IDS_JSFFILES"] + Defines.msg["IDS_LOGFILEFILTER"] + Defines.msg["IDS_SEGFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"]).TrimEnd(new char[] { '|' }); 
            openFileDialog.Title = Defines.msg["IDS_SEGFILETITLE"];
            // FilterIndex is 1-based, so 3 picks the third filter pair.
            openFileDialog.FilterIndex = 3;
            openFileDialog.Multiselect = true;

            if (openFileDialog.ShowDialog().Equals( DialogResult.OK ) )
            {
                NewProject(openFileDialog.FileNames);
            }
        }

        /// <summary>
        /// Event handler for closing the application 
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>
        private void exitToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Event handler for selecting a file in the SEGY files list
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>
        private void SelectSEGYMenu_Click(object sender, EventArgs e)
        {
            // The menu item's text is the file entry as stored in the project.
            String item = sender.ToString();
            if (!Path.IsPathRooted(item))
            { 
                // Relative entries are taken to be in the project's Raw folder.
                item = settings.projectPath + "\\Raw\\" + item;
            }
            ChangeSEGY(item);
        }

        /// <summary>
        /// Event handler for adding SEGY files to the project from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>   
        private void addSEGYFileToProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.DefaultExt = ".SEG";
            IntPtr filename = coRTL.dll.pIProject.GetProjDir(dir_id.dir_raw, true);
            openFileDialog.InitialDirectory = coRTL.dll.MarshalA(filename);
            openFileDialog.Filter = (Defines.msg["IDS_JSFFILES"] + Defines.msg["IDS_LOGFILEFILTER"] + Defines.msg["IDS_SEGFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"]).TrimEnd(new char[] { '|' }); 
            openFileDialog.Title = Defines.msg["IDS_SEGFILETITLE"];
            openFileDialog.FilterIndex = 3;
            openFileDialog.Multiselect = true;

            if (openFileDialog.ShowDialog().Equals( DialogResult.OK ))
            {
                addListOfFiles(openFileDialog.FileNames);
            }
        }

        /// <summary>
        /// Insert a list of SEGY files into the settings file
        /// @param files The list of files to insert into the project
        /// </summary>
        private void addListOfFiles(string[] files)
        {
            string current = "";
            if (cmbSEGYFile.SelectedIndex != -1)
            {
                // Remember the selected file by path before the list is sorted, so it can be
                // selected again at its new index.
                current = settings.SEGY_files[cmbSEGYFile.SelectedIndex];
            }

            //Update the settings file
            for (int i = 0; i < files.Length; i++)
            {
                // Files already in the project are not added twice.
                if (!settings.SEGY_files.Contains(files[i]))
                {
                    settings.SEGY_files.Add(files[i]);
                    // Each new file also gets an entry in use_nav_from and raw_nav_device, with
                    // defaults 0 and -1.
                    settings.use_nav_from.Add(0);
                    settings.raw_nav_device.Add(-1);
                }
            }
            sortSEGYFiles();
            settings.WriteSettings();

            //Now remove the existing file names and then add the sorted list back in
            cmbSEGYFilecanTrigger = false;
            cmbSEGYFile.Items.Clear();
            int loc = -1;
            for (int i = 0; i < settings.SEGY_files.Count; i++)
            {
                // The combo box shows shortened paths, so settings.SEGY_files holds the full names
                // and the list index links the two.
                cmbSEGYFile.Items.Add(abbreviatePath(settings.SEGY_files[i], cmbSEGYFile.Font, cmbSEGYFile.Size, true));
                if (current.Equals(settings.SEGY_files[i]))
                {
                    loc = i;
                }
            }
            // loc stays -1 when nothing was selected, which leaves the combo box with no
            // selection.
            cmbSEGYFile.SelectedIndex = loc;
            cmbSEGYFile.Enabled = true;
            cmbSEGYFilecanTrigger = true;

            // Input is blocked while the tracks are rebuilt and turned back on before the
            // reflectors load.
            frmSet.pnlSettings.Enabled = false;
            this.Enabled = false;
            vt.initTracks(settings, stalblSEGYfilename);
            this.Enabled = true;
            frmSet.pnlSettings.Enabled = true;
            vt.loadAllReflectors(settings.SEGY_files, settings.projectPath, settings.active_channel_index, stalblSEGYfilename);

            // Prev and Next are turned off at the ends of the list.
            btnSEGYPrev.Enabled = (cmbSEGYFile.SelectedIndex != 0);
            btnSEGYNext.Enabled = (cmbSEGYFile.SelectedIndex != cmbSEGYFile.Items.Count - 1);
            // Removing is only allowed while more than one file is in the project.
            if (settings.SEGY_files.Count > 1)
            {
                btnRemoveFile.Enabled = true;
            }
            else
            {
                btnRemoveFile.Enabled = false;
            }
        }

        /// <summary>
        /// Sorts the SEGY file list and keeps the parallel navigation lists in the same order
        /// </summary>
        private void sortSEGYFiles()
        {
            List<int> order = Enumerable.Range(0, settings.SEGY_files.Count).OrderBy(k => settings.SEGY_files[k]).ToList();
            var sortedFiles = order.Select(k => settings.SEGY_files[k]).ToList();
            var sortedNav = order.Select(k => settings.use_nav_from[k]).ToList();
            var sortedDevice = order.Select(k => settings.raw_nav_device[k]).ToList();
            settings.SEGY_files.Clear();
            settings.SEGY_files.AddRange(sortedFiles);
            settings.use_nav_from.Clear();
            settings.use_nav_from.AddRange(sortedNav);
            settings.raw_nav_device.Clear();
            settings.raw_nav_device.AddRange(sortedDevice);
        }

        /// <summary>
        /// Event handler for removing SEGY files from the project from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void removeSEGYFileFromProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // With no files there is nothing to offer in the selection dialog.
            if (settings.SEGY_files.Count == 0)
            {
                Defines.MessageBox_Top(Defines.msg["IDS_NOSEGYFILES"], Defines.msg["IDS_NOFILESREMOVE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            frmFileSelect ffs = new frmFileSelect();
            ffs.setList(settings.SEGY_files);
            DialogResult result = ffs.ShowDialog();
            String[] files = null;
            if (result.Equals( DialogResult.OK ))
            {
                files = ffs.getFiles();
                for (int i = 0; i < files.Length; i++)
                {
                    int idx = settings.SEGY_files.IndexOf(files[i]);
                    if (idx != -1)
                    {
                        settings.SEGY_files.RemoveAt(idx);
                        settings.use_nav_from.RemoveAt(idx);
                        settings.raw_nav_device.RemoveAt(idx);
                    }
                }
                sortSEGYFiles();
                settings.WriteSettings();
                FileRemoved();
            }
            // The dialog is disposed whether or not OK was pressed.
            ffs.Dispose();
        }

        /// <summary>
        /// Event handler for setting the SEGY file navigations from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void sEGYNavigationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            using (frmSEGYNavigation form = new frmSEGYNavigation(this, settings))
            {
                if (form.ShowDialog().Equals( DialogResult.OK ))
                {
                    //OK, now this gets ugly.  We have to go through and force the SEGYReader to recalcuate it's navigation.
                    frmSet.pnlSettings.Enabled = false;
                    this.Enabled = false;

                    // The navigation is updated first, then the tracks are rebuilt from the new
                    // settings, then reflectors load.
                    form.updateNav(settings);
                    vt.initTracks(settings, stalblSEGYfilename);

                    this.Enabled = true;
                    frmSet.pnlSettings.Enabled = true;
                    vt.loadAllReflectors(settings.SEGY_files, settings.projectPath, settings.active_channel_index, stalblSEGYfilename);
                    // Reloads the file on display so it picks up the new navigation.
                    ChangeSEGY(segy.fname);
                }
            }
        }

        /// <summary>
        /// Event handler for deleting all reflectors for the current SEGY file from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void forThisSEGYFileToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A null sender means the call came from code, so no confirmation is shown and the
            // reflectors are cleared straight away.
            if (sender != null)
            {
                //A message box is implied if this was called from the Reflectors menu, so ask for confirmation (otherwise, just delete the reflectors.
                if (!Defines.MessageBox_Top(Defines.msg["IDS_CONFIRMDELREFL"], Defines.msg["IDS_CONFIRMDELETE"], MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning).Equals(DialogResult.Yes))
                {
                    return;
                }
            } 
            clearAllReflectorsToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Event handler for deleting all reflectors for all SEGY files in the project from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void forAllSEGYFilesInThisProjectToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (!Defines.MessageBox_Top(Defines.msg["IDS_CONFIRMDELALLREFL"], Defines.msg["IDS_CONFIRMDELETE"], MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning).Equals( DialogResult.Yes) )
            {
                return;
            }
            // The file on display is skipped here. Its reflectors are cleared through the handler
            // called at the end, which also resets what is shown.
            foreach (string file in settings.SEGY_files)
            {
                if (!Path.GetFileName(file).Equals(Path.GetFileName(segy.fname)))
                {
                    //Find the reflectors associated with those files.  This should be done by inserting the 
                    //reflector index in the filename (pre-version 20 semantics)
                    string[] ref_files = Directory.GetFiles(settings.projectPath + "\\DRAROVIO\\", Path.GetFileName(file) + "*.reflector??");
                    foreach (string r_file in ref_files)
                    {
                        try
                        {
                            File.Delete(r_file);
                        }
                        catch (System.IO.IOException ex) {
                            Defines.MessageBox_Top(String.Format(Defines.msg["IDS_UNABLEDELETE"], ex.ToString()), Defines.msg["IDS_ERRORDELETE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        }
                    }
                }
            }
            // Passes a null sender so no second confirmation is shown.
            forThisSEGYFileToolStripMenuItem_Click(null, null);
        }

        /// <summary>
        /// Event handler for deleting all targets for the current SEGY file from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void forThisSEGYFileToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // A null targetpos means there are no targets on this file, so no confirmation is
            // shown.
            if (targetpos == null)
            {
                return;
            }
            if (!Defines.MessageBox_Top(Defines.msg["IDS_CONFIRMDELTGT"], Defines.msg["IDS_CONFIRMDELETE"], MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning).Equals(DialogResult.Yes))
            {
                return;
            }
            // Deletes from last to first so indices not yet used are not moved by each removal.
            for (int i = targetpos.Count - 1; i > -1; i--)
            {
                target.DelTarget(targetpos[i].n, geo); 
            }
            targetpos.Clear();
            // Set to null as well as cleared, matching the null check above.
            targetpos = null;
            vt.setTargets(ref target);
            
            DrawLines();
        }

        /// <summary>
        /// Event handler for deleting all targets for all SEGY files in the project from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void forAllSEGYFilesInThisProjectToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            if (!Defines.MessageBox_Top(Defines.msg["IDS_CONFIRMDELALLTGT"], Defines.msg["IDS_CONFIRMDELETE"], MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning).Equals(DialogResult.Yes))
            {
                return;
            }

            target.DelAllTargets();

            if (targetpos != null)
            {
                targetpos.Clear();
            }
            targetpos = null;
            vt.setTargets(ref target);

            DrawLines();
        }

        /// <summary>
        /// Event handler for changing target visibility settings from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void targetVisibilityToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmTarget ft = new frmTarget();
            ft.setList(target);
            if (ft.ShowDialog().Equals( DialogResult.OK ))
            {
                bool[] eventsDisplay;
                bool[] showTargets;
                ft.getValues(out eventsDisplay, out showTargets);
                // Each flag holds 0 when all are off, 1 when all are on, and 2 when mixed. It is
                // seeded from the first entry, so the lists must not be empty.
                int eventsDisplay_mult = eventsDisplay[0] ? 1 : 0;
                int showTargets_mult = showTargets[0] ? 1 : 0;

                for (int i = 0; i < eventsDisplay.Length; i++)
                {
                    target.SetVisibility(i, eventsDisplay[i], showTargets[i], geo, false, false, false);
                    // Once a flag is mixed it stays mixed.
                    if (eventsDisplay_mult != 2)
                    {
                        if ((eventsDisplay[i] ? 1 : 0) != eventsDisplay_mult)
                        {
                            eventsDisplay_mult = 2;
                        }
                    }
                    if (showTargets_mult != 2)
                    {
                        if ((showTargets[i] ? 1 : 0) != showTargets_mult)
                        {
                            showTargets_mult = 2;
                        }
                    }
                }
                if (eventsDisplay_mult == 0)
                {
                    frmSet.chkEventMarkers.ThreeState = false;
                    frmSet.chkEventMarkers.CheckState = CheckState.Unchecked;
                }
                else if (eventsDisplay_mult == 1)
                {
                    frmSet.chkEventMarkers.ThreeState = false;
                    frmSet.chkEventMarkers.CheckState = CheckState.Checked;
                }
                else
                {
                    // Mixed visibility is shown as an indeterminate check box, which needs
                    // ThreeState on.
                    frmSet.chkEventMarkers.ThreeState = true;
                    frmSet.chkEventMarkers.CheckState = CheckState.Indeterminate;
                }

                if (showTargets_mult == 0)
                {
                    frmSet.chkShowTargets.ThreeState = false;
                    frmSet.chkShowTargets.CheckState = CheckState.Unchecked;
                }
                else if (showTargets_mult == 1)
                {
                    frmSet.chkShowTargets.ThreeState = false;
                    frmSet.chkShowTargets.CheckState = CheckState.Checked;
                }
                else
                {
                    frmSet.chkShowTargets.ThreeState = true;
                    frmSet.chkShowTargets.CheckState = CheckState.Indeterminate;
                }
            }
            ft.Dispose();
            picMain.Invalidate();
            vt.setDisplayTargets(ref target);
        }

        /// <summary>
        /// Event handler for saving a configuration from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void saveConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog sFD = new SaveFileDialog();
            sFD.FileName = "DRAROVIO.config";
            sFD.DefaultExt = ".config";
            sFD.Filter = (Defines.msg["IDS_CONFIGFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"]).TrimEnd( new char[] { '|' } );
            sFD.Title = Defines.msg["IDS_CONFIGFILETITLE"];
            IntPtr filename = coRTL.dll.pIProject.GetProjDir(dir_id.dir_prj, true);
            sFD.InitialDirectory = coRTL.dll.MarshalA(filename);

            if (sFD.ShowDialog().Equals( DialogResult.OK ))
            {
                updateConfiguration();
                config.WriteToFile(sFD.FileName);
            }
        }

        /// <summary>
        /// Event handler for loading a configuration from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void loadConfigurationToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.FileName = "DRAROVIO.config";
            openFileDialog.DefaultExt = ".config";
            openFileDialog.Filter = (Defines.msg["IDS_CONFIGFILEFILTER"] + Defines.msg["IDS_ALLFILEFILTER"]).TrimEnd(new char[] { '|' }); 
            openFileDialog.Title = Defines.msg["IDS_CONFIGFILETITLE"];
            IntPtr filename = coRTL.dll.pIProject.GetProjDir(dir_id.dir_prj, true);
            openFileDialog.InitialDirectory = coRTL.dll.MarshalA(filename);

            if (openFileDialog.ShowDialog().Equals( DialogResult.OK ))
            {
                config.ReadFromFile(openFileDialog.FileName);
                loadConfiguration();
            }
        }

        /// <summary>
        /// Event handler for saving a screenshot from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        private void saveScreenshotToolStripMenuItem_Click(object sender, EventArgs e)
        {
            bool interp = true;
            // The screenshot mode comes from which menu item raised the event, so all four items
            // share this handler.
            if (sender.Equals(saveScreenshotnoInterpretationToolStripMenuItem) || sender.Equals(fullLineScreenshotnoInterpretationToolStripMenuItem))
            {
                interp = false;
            }

            bool entiresegy = false;
            if (sender.Equals(fullLineScreenshotToolStripMenuItem) || sender.Equals(fullLineScreenshotnoInterpretationToolStripMenuItem))
            {
                entiresegy = true;
            }
            Screenshot.screenshot(this, interp, entiresegy);
        }

        /// <summary>
        /// Event handler for turning the settings window on and off from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>  
        public void settingsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (frmSet.Visible)
            { 
                frmSet.Hide();
            }
            else
            {
                frmSet.Show();
            }
        }

        /// <summary>
        /// Event handler for exporting a fence from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>
        private void exportFence_Click(object sender, EventArgs e)
        {
            // The fence tab is shown first so the lists filled below are visible.
            frmSet.tabControl1.SelectedTab = frmSet.tabFence;
            
            // Input is blocked while the fence is exported and loaded again.
            this.Enabled = false;
            frmSet.pnlSettings.Enabled = false;

            Fence fence = new Fence(this);
            fence.exportToFile();

            FencePopulateFiles(true);
            frmSet.chkShowFence.Checked = true;

            FenceLoadData();

            this.Enabled = true;
            frmSet.pnlSettings.Enabled = true;
        }

        /// <summary>
        /// Event handler for exporting all fences from mainWindow
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>
        private void allLinesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            frmSet.tabControl1.SelectedTab = frmSet.tabFence;

            // Every project file is visited, starting from the first. SEGY_files must not be empty
            // here.
            exportAllFence = true;
            exportAllFile = (segy == null) ? "" : segy.fname;

            exportAlli = 0;
            if (Path.IsPathRooted(settings.SEGY_files[exportAlli]))
            {
                ChangeSEGY(settings.SEGY_files[exportAlli]);
            }
            else
            {
                ChangeSEGY(settings.projectPath + "\\Raw\\" + settings.SEGY_files[exportAlli]);
            }
        }

        /// <summary>
        /// Event handler for timer1; Used starting a redraw and to fit the image to the screen. Also
        /// has to slow down time linear gain calculations if a file is being browsed
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e) 
        {
            // While a worker is reading, rendering or running an FFT, the tick is retried every
            // 100 ms and zoom is not changed.
            if (bgworker_readfile.IsBusy || bgworker_genimage.IsBusy || bgworker_fft.IsBusy)
            { // don't change zoom or update image while it is being rendered
                timer1.Interval = 100; // wait 100 more miliseconds
                return;
            }
            // Stopped so the fit and redraw run once for each start. The interval goes back to 1
            // ms for the next start.
            timer1.Stop();
            timer1.Interval = 1;

            if (frmSet.chkZoomToFitX.Checked)
            {
                // zoomingToFit is on while the zoom controls are set from code.
                zoomingToFit = true;
                if (border != null && frmSet.chkBorderDisplay.Checked)
                {
                    // Fits the width to the border points when a border is shown, and otherwise to
                    // the traces on the active channel. For example, 1000 pixels over 2000 traces
                    // gives 0.5.
                    zoomX = (double)picMain.Width / (double)border.num_points;
                }
                else
                {
                    zoomX = (double)picMain.Width / (double)segy.ntraces[segy.active_channel_index];
                }
                // The value is rounded to two places and kept within the control's range, because
                // a NumericUpDown throws when Value falls outside Minimum and Maximum.
                decimal newVal = decimal.Round((decimal)zoomX, 2);
                if (newVal < frmSet.nudZoomX.Minimum)
                {
                    frmSet.nudZoomX.Value = frmSet.nudZoomX.Minimum;
                }
                else if (newVal > frmSet.nudZoomX.Maximum)
                {
                    frmSet.nudZoomX.Value = frmSet.nudZoomX.Maximum;
                }
                else
                {
                    frmSet.nudZoomX.Value = newVal;
                }
                zoomingToFit = false;
            }
            if (frmSet.chkZoomToFitY.Checked)
            {
                zoomingToFit = true;
                // The samples plus the delay samples of the active channel fill the height. For
                // example, 800 pixels over 1500 + 100 samples gives 0.5.
                zoomY = (double)picMain.Height / (double)(segy.maxsamps + segy.maxsamps_delay[segy.active_channel_index]);
                decimal newVal = decimal.Round((decimal)zoomY, 2);
                if (newVal < frmSet.nudZoomY.Minimum)
                {
                    frmSet.nudZoomY.Value = frmSet.nudZoomY.Minimum;
                }
                else if (newVal > frmSet.nudZoomY.Maximum)
                {
                    frmSet.nudZoomY.Value = frmSet.nudZoomY.Maximum;
                }
                else
                {
                    frmSet.nudZoomY.Value = newVal;
                }
                zoomingToFit = false;
            }

            UpdateMainImage();
        }

        /// <summary>
        /// Event handler for timer2; introduces a delay for updating the lines (reflectors and lines)
        /// now that locations from the seabed are being estimated. I want the targets to appear first,
        /// then the lines
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>        
        private void timer2_Tick(object sender, EventArgs e)
        {
            // A one-shot delay: the lines are drawn once and the timer stops.
            DrawLines();
            timer2.Stop();
        }

        /// <summary>
        /// Event handler for resizing the picMain element
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>   
        private void picMain_SizeChanged(object sender, EventArgs e)
        {
            if (segy == null)
            {
                return;
            }
            // Resizing only restarts the timer, so a run of size changes leads to one fit and
            // redraw.
            timer1.Start();
        }

        public void UpdateRangeMarkers()
        {
            double spacing;
            // The spacing must be a positive number. Otherwise it goes back to 2 and nothing is
            // redrawn.
            if (!Double.TryParse(frmSet.txtRangeSpacing.Text, out spacing) || spacing <= 0)
            {
                Defines.MessageBox_Top(Defines.msg["IDS_BADSPACING"], Defines.msg["IDS_INVALIDVALUE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                frmSet.txtRangeSpacing.Text = "2";
                return;
            }
            picMain.Invalidate();
        }

        /// <summary>
        /// Event handler for redisplaying the SEGY data
        /// @param sender Pointer for object sending the event
        /// @param e Event structure
        /// </summary>   
        private void picMain_Paint(object sender, PaintEventArgs e)
        {
            // Nothing is painted while a worker may still be changing the image.
            if (bgworker_readfile.IsBusy || bgworker_genimage.IsBusy || bgworker_fft.IsBusy)
            {
                return;
            }
            if (segy == null)
            {
                picMain.BackgroundImage = null;
                return;
            }
            // Painting is skipped while the start-up configuration is applied or before an image
            // exists.
            if (startupConfig || segy.offScreenBMP == null)
            {
                return;
            }

            // A non-negative dragging.X means a drag is under way, so the cached image is drawn at
            // its dragged offset.
            if (dragging.X >= 0)
            {
                e.Graphics.DrawImage(segy.offScreenBMP, imageDragPos.rect, imageDragPos.x, imageDragPos.y, imageDragPos.w, imageDragPos.h, GraphicsUnit.Pixel);
            }
            renderGraphics(e.Graphics, false);
        }

        /// <summary>
        /// Moves a manual seabed node on screen and redraws only the area covering it, its old
        /// place and its neighbours.
        /// </summary>
        private void moveDrawManualSeabed(int num)
        {
            int x,y;
            ConvertCoord.convert(this, manualSeaBed.nodes[num].X, manualSeaBed.nodes[num].Y, out x, out y, true, true, false);
            Point current = drawSeabed[1][num];
            int cx = current.X;
            int cy = current.Y;
            current.X = x;
            current.Y = y;
            drawSeabed[1][num] = current;

            int xp,xn,yu,yl;
            // Holds the previous neighbour's y, the next neighbour's y, the old y and the new y.
            // Neighbour slots keep the old y at the ends of the list.
            int[] yv = new int[] { cy, cy, cy, y };
            if (num == 0)
            {
                // At the first node there is no neighbour before it, so the old and new x set the
                // edge.
                xp = Math.Max(x, cx); // worst case
            }
            else
            {
                xp = drawSeabed[1][num - 1].X;
                yv[0] = drawSeabed[1][num - 1].Y;
            }
            if (num == drawSeabed[1].Count - 1)
            {
                xn = Math.Min(x, cx);
            }
            else
            {
                xn = drawSeabed[1][num + 1].X;
                yv[1] = drawSeabed[1][num + 1].Y;
            }
            yl = yv.Min();
            yu = yv.Max();
            // A 3-pixel margin on each side covers the line width. For example, xn 100, xp 140, yl
            // 50 and yu 80 give a rectangle at (97, 47) of 46 by 36.
            Rectangle myrect = new Rectangle(xn - 3, yl - 3, xp - xn + 6, yu - yl + 6);
            picMain.Invalidate(myrect);
        }

        /// <summary>
        /// Inserts a new manual seabed node at screen position num and redraws the area around it.
        /// </summary>
        private void addDrawManualSeabed(int num)
        {
            int x, y;
            ConvertCoord.convert(this, manualSeaBed.nodes[num].X, manualSeaBed.nodes[num].Y, out x, out y, true, true, false);
            // The drawn list is created on the first insert.
            if (drawSeabed[1] == null)
            {
                drawSeabed[1] = new List<Point>();
            }
            Point newVal = new Point(x, y);
            drawSeabed[1].Insert(num, newVal);

            int xp,xn,yu,yl;
            // Five slots hold the previous neighbour's y, the next neighbour's y, the new y, and
            // the screen y of the lowest and highest seabed depths. The last two stay at the new y
            // when there is no seabed.
            int[] yv = new int[] { y, y, y, y, y };
            if (num == 0)
            {
                xp = x; // worst case
            }
            else
            {
                xp = drawSeabed[1][num - 1].X;
                yv[0] = drawSeabed[1][num - 1].Y;
            }
            if (num == drawSeabed[1].Count - 1)
            {
                xn = x;
            }
            else
            {
                xn = drawSeabed[1][num + 1].X;
                yv[1] = drawSeabed[1][num + 1].Y;
            }

            // The full seabed depth range at this x is included so the area redrawn covers the
            // whole seabed span.
            if (seabed != null && seabed.depth != null)
            {
                ConvertCoord.convert(this, manualSeaBed.nodes[num].X, seabed.depth.Min(), out x, out y, true, true, false);
                yv[3] = y;
                ConvertCoord.convert(this, manualSeaBed.nodes[num].X, seabed.depth.Max(), out x, out y, true, true, false);
                yv[4] = y;
            }
            yl = yv.Min();
            yu = yv.Max();
            Rectangle myrect = new Rectangle(xn - 3, yl - 3, xp - xn + 6, yu - yl + 6);
            picMain.Invalidate(myrect);
        }
    }
}
