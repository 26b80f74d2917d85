/*
 * Opens, creates and switches projects. NewProject builds the project folders and a fresh Settings
 * for the chosen SEGY files, or for the names listed in a .LOG file, then hands over to
 * LoadProject. LoadProject loads geodesy, fills the GUI through LoadSettings, prunes missing
 * files, loads targets and track data, and opens a file with ChangeSEGY. ChangeSEGY resets
 * per-file state, builds the SEGY object and starts the background read. The flags startupConfig,
 * cmbSEGYFilecanTrigger and flagIgnoreEvents are raised around GUI updates so that the form's
 * event handlers skip their work.
 */
using System;
using System.Windows.Forms;
using SharpGL;
using System.IO;

namespace DRAROVIO
{
    partial class frmMain : Form
    {
        /// <summary>
        /// Copies the loaded settings into controls: reflector labels, latency, the sound-velocity,
        /// tide and border files, and the water and sediment speeds. Each list is written by index,
        /// and Items[i] = ... replaces an existing entry rather than adding one, so every list must
        /// already hold enough items.
        /// </summary>
        private void LoadSettings()
        {
            //create labels for reflector combobox
            for (int i = 0; i < NREFLECTORS; i++)
            {
                // An empty or null name falls back to the numbered IDS_REFLECTORLABEL text, and a
                // named reflector uses IDS_REFLECTORLABEL1 with its number and name. cmbReflector
                // and lstFenceReflectors are filled from slot 0. The export menus and both isopach
                // combos are offset by one, so reflector i lands in their slot i + 1 and their
                // slot 0 keeps its own entry. Example: reflector index 0 is labelled as number 1.
                if (settings.reflector_name[i] == null || settings.reflector_name[i].Length == 0)
                {
                    cmbReflector.Items[i] = String.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1);
                    exportMenuItems[i + 1].Text = String.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1);
                    exportAllMenuItems[i + 1].Text = String.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1);
                    frmSet.lstFenceReflectors.Items[i] = String.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1);
                    frmSet.cmbIsopachPolygonFrom.Items[i + 1] = String.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1);
                    frmSet.cmbIsopachPolygonTo.Items[i + 1] = String.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1);
                }
                else
                {
                    cmbReflector.Items[i] = String.Format("{0}", settings.reflector_name[i]);
                    exportMenuItems[i + 1].Text = String.Format(Defines.msg["IDS_REFLECTORLABEL1"], i + 1, settings.reflector_name[i]);
                    exportAllMenuItems[i + 1].Text = String.Format(Defines.msg["IDS_REFLECTORLABEL1"], i + 1, settings.reflector_name[i]);
                    frmSet.lstFenceReflectors.Items[i] = String.Format(Defines.msg["IDS_REFLECTORLABEL1"], i + 1, settings.reflector_name[i]);
                    frmSet.cmbIsopachPolygonFrom.Items[i + 1] = String.Format(Defines.msg["IDS_REFLECTORLABEL1"], i + 1, settings.reflector_name[i]);
                    frmSet.cmbIsopachPolygonTo.Items[i + 1] = String.Format(Defines.msg["IDS_REFLECTORLABEL1"], i + 1, settings.reflector_name[i]);
                }
            }

            //labels
            btnUnits_Click(null, null);
            frmSet.lblCurrentLatency.Text = String.Format(Defines.msg["IDS_LATENCY"] + " " + Defines.msg["IDS_ONLY_APPLIED"], settings.latency);
            // The handler is detached while the text is set, so frmSet.txtLatency_TextChanged does
            // not run for this programmatic change; it is reattached right after.
            frmSet.txtLatency.TextChanged -= frmSet.txtLatency_TextChanged;
            frmSet.txtLatency.Text = settings.latency.ToString();
            frmSet.txtLatency.TextChanged += frmSet.txtLatency_TextChanged;

            //speed of sound
            if (File.Exists(settings.SVP_file))
            {
                // When the stored sound-velocity file exists, it is shown, its box is ticked and
                // it is read into svp using geo.
                frmSet.txtSVPFile.Text = settings.SVP_file;
                frmSet.chkSVPFile.Checked = true;
                svp.readFile(settings.SVP_file, geo);
            }
            else
            {
                // A missing file is reported only if a name was stored; an empty name passes
                // silently. The tide and border files follow the same pattern.
                if (settings.SVP_file.Length > 0)
                {
                    Defines.MessageBox_Top(String.Format(Defines.msg["IDS_ERRORFINDFILE"], settings.SVP_file), Defines.msg["IDS_ERRORFINDFILE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

            //tides
            if (File.Exists(settings.tide_file))
            {
                // The tide file is read only when its checkbox is already ticked; otherwise its
                // name is neither shown nor loaded.
                if (frmSet.chkTideFile.Checked)
                {
                    frmSet.txtTideFile.Text = settings.tide_file;
                    tide.readFile(settings.tide_file, geo);
                }
            }
            else
            {
                if (settings.tide_file.Length > 0)
                {
                    Defines.MessageBox_Top(String.Format(Defines.msg["IDS_ERRORFINDFILE"], settings.tide_file), Defines.msg["IDS_ERRORFINDFILE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

            //borders
            border = null;
            // border was cleared just above, so a missing file or a failed init leaves no border
            // from an earlier project.
            if (File.Exists(settings.border_file))
            {
                frmSet.txtBorderFile.Text = settings.border_file;
                border = new Border();

                // If init reports failure the new object is dropped, so border ends up either
                // initialised or null.
                if (!border.init(settings.border_file, this))
                {
                    border = null;
                }
            }
            else
            {
                if (settings.border_file.Length > 0)
                {
                    Defines.MessageBox_Top(String.Format(Defines.msg["IDS_ERRORFINDFILE"], settings.border_file), Defines.msg["IDS_ERRORFINDFILE"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                }
            }

            //yield
            frmSet.txtSVWater.Text = settings.sv_water.ToString();
            frmSet.txtSVSediment.Text = settings.sv_sediment.ToString();
            // The fence form's background follows the colour currently on frmSet.btnFenceColour.
            frmfence.SetBackgroundColour(frmSet.btnFenceColour.BackColor);
        }

        /// <summary>
        /// Loads the project whose settings XML is filename. With an empty SEGYfilename, a new
        /// Settings is read from that XML and the first listed file is opened. With a SEGYfilename,
        /// the current settings object is reused without reading the XML, and that file is opened;
        /// this is how NewProject passes in the file it just added. Returns early if the XML read
        /// fails or no settings exist.
        /// </summary>
        private void LoadProject(string filename, string SEGYfilename = "")
        {
            //create and load up settings file
            if (SEGYfilename.Equals(""))
            {
                settings = new Settings(NREFLECTORS, filename);
                if (settings.bad_read)
                {
                    return;
                }
            }

            // Reached with a SEGY name but no earlier Settings, there is nothing to load.
            if (settings == null)
            {
                return;
            }

            //create new geodesy object
            geo = new Geodesy();

            //load survey parameters
            if (!geo.LoadSurveyINIFile(settings.projectPath))
            {
                // A failed survey INI load shows an error and asks the application to exit.
                Defines.MessageBox_Top(String.Format(Defines.msg["IDS_GEODESYERROR3"], settings.projectPath), Defines.msg["IDS_GEODESYERROR4"], MessageBoxButtons.OK, MessageBoxIcon.Hand);
                Application.Exit();
            }
            lblUnits.Text = String.Format(Defines.msg["IDS_GEODESYUNITS2"], geo.GetWorkUnitsName());

            //speed of sound updates
            if (settings.sv_water == 0)
            {
                // A stored water speed of 0 means none was set. The defaults 1500 and 1600 are
                // converted with Pos2WorkUnits, then rounded to the nearest 10 by dividing,
                // rounding and multiplying back. Example: a converted 4921.3 becomes
                // Math.Round(492.13) * 10 = 4920, and an unchanged 1500 stays 1500. Math.Round
                // sends halves to the even neighbour, so 4925 gives 4920.
                settings.sv_water = 1500;
                settings.sv_sediment = 1600;
                geo.Pos2WorkUnits(ref settings.sv_water);
                settings.sv_water = Math.Round(settings.sv_water / 10) * 10;
                geo.Pos2WorkUnits(ref settings.sv_sediment);
                settings.sv_sediment = Math.Round(settings.sv_sediment / 10) * 10;
            }

            //create directories
            CreateDirectories(settings.projectPath);

            //apply settings to labels, speed of sound etc.
            LoadSettings();

            //make sure all files still exist
            bool anyDeleted = false;
            // Drops each listed SEGY file that is no longer on disk, with one warning per file.
            for (int i = 0; i < settings.SEGY_files.Count; i++)
            {
                //path conversion for files in project folder only
                string s = settings.SEGY_files[i];
                // Relative entries are stored relative to the project's Raw folder; rooted entries
                // are used as they are.
                if (!Path.IsPathRooted(s))
                {
                    s = settings.projectPath + "\\Raw\\" + s;
                }

                //unrooted may have been converted so make sure check is done after reconstruction of rooted path
                if (!File.Exists(s))
                {
                    Defines.MessageBox_Top(String.Format(Defines.msg["IDS_SEGYFILEMISSING"], s), Defines.msg["IDS_FILENOTFOUND"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    anyDeleted = true;
                    // The index steps back after RemoveAt so that the entry moved into slot i is
                    // also checked. The parallel lists use_nav_from and raw_nav_device are
                    // trimmed with it.
                    settings.SEGY_files.RemoveAt(i);
                    settings.use_nav_from.RemoveAt(i);
                    settings.raw_nav_device.RemoveAt(i);
                    i--;
                }
            }
            // Only when something was removed is the list re-sorted and the settings written back,
            // so the XML stops naming the missing files.
            if (anyDeleted)
            {
                sortSEGYFiles();
                settings.WriteSettings();
            }

            //populate drarovio list
            cmbSEGYFilecanTrigger = false;
            // While cmbSEGYFilecanTrigger is false, cmbSEGYFile_SelectedIndexChanged returns at
            // once, so rebuilding the items cannot start a ChangeSEGY. Each item is a path
            // shortened by abbreviatePath to fit the combo's font and size. Item order matches
            // SEGY_files, which the handler relies on when it indexes SEGY_files by SelectedIndex.
            cmbSEGYFile.Items.Clear();
            if (settings.SEGY_files.Count > 0)
            {
                for (int i = 0; i < settings.SEGY_files.Count; i++)
                {
                    cmbSEGYFile.Items.Add(abbreviatePath(settings.SEGY_files[i], cmbSEGYFile.Font, cmbSEGYFile.Size, true));
                }
            }
            cmbSEGYFile.Enabled = true;
            cmbSEGYFilecanTrigger = true;

            //load targets
            if (targetpos != null)
            {
                // Targets positioned on the previous file are dropped before the new Target is
                // built from the project folder.
                targetpos.Clear();
            }
            target = new Target(settings.projectPath, geo);

            //update part of GUI
            int showtargets = 1, targetmarkers = 1;
            // Reduces the per-target flags to 0 (all off), 1 (all on) or 2 (mixed), starting from
            // the first target; once a value reaches 2 it stays there. Example: visibleDisplay
            // values true, true, false give 1, then 1, then 2. With no targets, both values stay 1
            // and both boxes come out checked.
            if (target.targets.Count > 0)
            {
                showtargets = target.targets[0].visibleDisplay ? 1 : 0;
                targetmarkers = target.targets[0].visibleVT ? 1 : 0;

                for (int i = 1; i < target.targets.Count; i++)
                {
                    if (showtargets != 2)
                    {
                        if ((target.targets[i].visibleDisplay ? 1 : 0) != showtargets)
                        {
                            showtargets = 2;
                        }
                    }
                    if (targetmarkers != 2)
                    {
                        if ((target.targets[i].visibleVT ? 1 : 0) != targetmarkers)
                        {
                            targetmarkers = 2;
                        }
                    }
                }
            }

            //clicking will invoke changing the events to support indeterminant checkbox
            flagIgnoreEvents = true;
            // chkEventMarkers follows the visibleDisplay result and chkShowTargets the visibleVT
            // result. ThreeState is enabled only in the mixed case, so otherwise a click toggles
            // just between checked and unchecked.
            if (showtargets == 0)
            {
                frmSet.chkEventMarkers.ThreeState = false;
                frmSet.chkEventMarkers.CheckState = CheckState.Unchecked;
            }
            else if (showtargets == 1)
            {
                frmSet.chkEventMarkers.ThreeState = false;
                frmSet.chkEventMarkers.CheckState = CheckState.Checked;
            }
            else
            {
                frmSet.chkEventMarkers.ThreeState = true;
                frmSet.chkEventMarkers.CheckState = CheckState.Indeterminate;
            }
            if (targetmarkers == 0)
            {
                frmSet.chkShowTargets.ThreeState = false;
                frmSet.chkShowTargets.CheckState = CheckState.Unchecked;
            }
            else if (targetmarkers == 1)
            {
                frmSet.chkShowTargets.ThreeState = false;
                frmSet.chkShowTargets.CheckState = CheckState.Checked;
            }
            else
            {
                frmSet.chkShowTargets.ThreeState = true;
                frmSet.chkShowTargets.CheckState = CheckState.Indeterminate;
            }
            flagIgnoreEvents = false;

            //select first SEGY file in the list of drarovio files
            if (SEGYfilename.Equals("") && settings.SEGY_files.Count > 0)
            {
                // Without a requested file, the first listed one is opened, resolved under Raw
                // when it is stored relative.
                if (Path.IsPathRooted(settings.SEGY_files[0]))
                {
                    SEGYfilename = settings.SEGY_files[0];
                }
                else
                {
                    SEGYfilename = settings.projectPath + "\\Raw\\" + settings.SEGY_files[0];
                }
            }

            // The panels are disabled while vt loads tracks, targets and the reflectors of all
            // files. stalblSEGYfilename is handed to vt during the load and blanked after it.
            // vt.setTargets receives the Target just created above.
            if (settings.SEGY_files.Count > 0)
            {
                //initialise tracks and overview window
                frmSet.pnlSettings.Enabled = false;
                this.Enabled = false;
                vt.setCurrentChannel(settings.active_channel_index);
                vt.initTracks(settings, stalblSEGYfilename);
                vt.setTargets(ref target);
                vt.loadAllReflectors(settings.SEGY_files, settings.projectPath, settings.active_channel_index, stalblSEGYfilename);
                stalblSEGYfilename.Text = "";
                vt.setCurrentReflector(frmSet.cmbShowReflector.SelectedIndex);
                this.Enabled = true;
                frmSet.pnlSettings.Enabled = true;
            }

            //fence diagram
            FencePopulateFiles();
            FenceLoadData();

            // If a file is known, ChangeSEGY opens it and starts a background read. Otherwise segy
            // is cleared, every menu item that needs an open file is disabled, and picMain is
            // invalidated so it redraws without a file.
            if (!SEGYfilename.Equals(""))
            {
                //change to SEGY file if required only
                ChangeSEGY(SEGYfilename);
            }
            else
            {
                segy = null;
                exportxyzToolStripMenuItem.Enabled = false;
                exportAllReflectorsxyzToolStripMenuItem.Enabled = false;
                exportEDTToolStripMenuItem.Enabled = false;
                exportEDTForAlLinesToolStripMenuItem.Enabled = false;
                seabedToolStripMenuItem.Enabled = false;
                reflectorsToolStripMenuItem.Enabled = false;
                seabedToolStripMenuItem1.Enabled = false;
                reflectorsToolStripMenuItem1.Enabled = false;
                exportFence.Enabled = false;
                saveScreenshotToolStripMenuItem.Enabled = false;
                fullLineScreenshotToolStripMenuItem.Enabled = false;
                refreshToolStripMenuItem.Enabled = false;
                reflectorsAndTargetsToolStripMenuItem.Enabled = false;
                picMain.Invalidate();
            }

            //enable the menus
            if (!addSEGYFileToProjectToolStripMenuItem.Enabled)
            {
                // Project-level menu items are enabled once any project is loaded, whether or not
                // it has files.
                addSEGYFileToProjectToolStripMenuItem.Enabled = true;
            }
            if (!removeSEGYFileFromProjectToolStripMenuItem.Enabled)
            {
                removeSEGYFileFromProjectToolStripMenuItem.Enabled = true;
            }
            if (!sEGYNavigationToolStripMenuItem.Enabled)
            {
                sEGYNavigationToolStripMenuItem.Enabled = true;
            }
            if (!saveConfigurationToolStripMenuItem.Enabled)
            {
                saveConfigurationToolStripMenuItem.Enabled = true;
            }
            if (!loadConfigurationToolStripMenuItem.Enabled)
            {
                loadConfigurationToolStripMenuItem.Enabled = true;
            }
            if (!clearAllProjectFilesToolStripMenuItem.Enabled)
            {
                clearAllProjectFilesToolStripMenuItem.Enabled = true;
            }
        }

        /// <summary>
        /// Creates a project, in the directory returned by coRTL.dll.pIProject.GetProjDir, for the
        /// given SEGY names. Only SEGYfilenames[0] is checked, and if it is missing nothing is
        /// done. startupConfig is raised while the project is built, so handlers guarded by it,
        /// such as cmbSEGYFile_SelectedIndexChanged, return early.
        /// </summary>
        private void NewProject(string[] SEGYfilenames)
        {
            if (!File.Exists(SEGYfilenames[0]))
            {
                return;
            }

            //create folder for project, set up folder structure
            var projPtr = coRTL.dll.pIProject.GetProjDir(dir_id.dir_prj, true);
            string projectPath = coRTL.dll.MarshalA(projPtr);
            string Xmlname = projectPath + "DRAROVIO.xml";
            startupConfig = true;

            //create folders for survey and load packets
            CreateDirectories(projectPath);

            //create xml file with info
            settings = new Settings(NREFLECTORS, Xmlname, projectPath);
            if (settings.bad_read)
            {
                return;
            }
            // The three parallel lists are cleared together and then grown together, one entry per
            // file, keeping their indexes in step.
            settings.SEGY_files.Clear();
            settings.use_nav_from.Clear();
            settings.raw_nav_device.Clear();
            string dir;
            dir = Path.GetDirectoryName(SEGYfilenames[0]) + Path.DirectorySeparatorChar;
            // A .LOG file, matched regardless of case, is read as a list of line names in its own
            // folder. Each line loses its last extension, and the root is tried with .sgy, .segy,
            // .seg and .jsf in that order. The first existing file is added with nav values 0 and
            // -1, and a line with no match is skipped. Example: "L012.raw" becomes "L012"; if both
            // L012.sgy and L012.jsf exist, only L012.sgy is added.
            if (Path.GetExtension(SEGYfilenames[0]).Equals(".LOG", StringComparison.OrdinalIgnoreCase))
            {
                foreach (string line in File.ReadLines(SEGYfilenames[0]))
                {
                    // A log line without a '.' is taken whole as the line name.
                    int dot = line.LastIndexOf('.');
                    string root = dot < 0 ? line : line.Substring(0, dot);
                    string[] ext = new string[] { ".sgy", ".segy", ".seg", ".jsf" };
                    for (int x = 0; x < ext.Length; x++)
                    {
                        string name = root + ext[x];
                        if (File.Exists(dir + name))
                        {
                            settings.SEGY_files.Add(dir + name);
                            settings.use_nav_from.Add(0);
                            settings.raw_nav_device.Add(-1);
                            break;
                        }
                    }
                }
                // Sorting only SEGY_files keeps the lists in step, because every entry added here
                // has the same 0 and -1 values. LoadProject then gets no file name, so it re-reads
                // the written XML and opens the first file.
                settings.SEGY_files.Sort();
                settings.WriteSettings();
                LoadProject(Xmlname, "");
            }
            else
            {
                // A single SEGY file is added and passed to LoadProject, which keeps this Settings
                // object and opens that file directly.
                settings.SEGY_files.Add(SEGYfilenames[0]);
                settings.use_nav_from.Add(0);
                settings.raw_nav_device.Add(-1);
                settings.WriteSettings();

                LoadProject(Xmlname, SEGYfilenames[0]);
            }
            // When several names were given, the whole array goes to addListOfFiles after the
            // project is loaded.
            if (SEGYfilenames.Length > 1)
            {
                addListOfFiles(SEGYfilenames);
            }
            startupConfig = false;
        }

        /// <summary>
        /// Makes filename the current SEGY file. It stops bottom picking, resets histories and
        /// drawings, builds a new SEGY object with the file's navigation settings, updates menus,
        /// combo and status, then starts bgworker_readfile. The method returns while the file is
        /// still being read.
        /// </summary>
        private void ChangeSEGY(string filename)
        {
            if (settings == null)
            {
                return;
            }

            //stop what we might be doing last file
            if (frmSet.chkPickBottom.Checked)
            {
                manualSeabedIgnore = true;
                frmSet.chkPickBottom.Checked = false;
            }

            //undo seabed redo histories
            seabed_history.Clear();

            //load sgy, ignore header
            int i = settings.SEGY_files.IndexOf(Path.GetFileName(filename));
            // SEGY_files may hold bare names for files in Raw or full paths, so the lookup tries
            // the file name first and then the full path. The index found selects the matching
            // use_nav_from and raw_nav_device entries, and later the combo item.
            if (i == -1)
            {
                i = settings.SEGY_files.IndexOf(filename);
            }

            //housekeeping and update internal variables for new file
            segy = null;
            segy = new SEGY(settings.projectPath, filename, settings.use_nav_from[i], settings.raw_nav_device[i]);
            // No image exists yet: the table is applied by the first generateImage.
            segy.setCTable(frmSet.cmbCTable.SelectedIndex, false);
            // The data offset is applied only when the text parses as an integer; otherwise
            // setDataOffset is not called.
            int offset = 0;
            if (int.TryParse(frmSet.txtDataOffset.Text, out offset))
            {
                segy.setDataOffset(offset);
            }

            //if file has no settings, then change frmSet.chkZoom...() behaviour temporarily. Will be overwritten on average position change if .tracks doesn't exist
            if (!System.IO.File.Exists(settings.projectPath + "\\DRAROVIO\\" + Path.GetFileName(filename) + ".tracks"))
            {
                // startupConfig is raised while the zoom boxes are set, then restored to its
                // earlier value rather than cleared. A call made during NewProject, where the flag
                // is already true, therefore leaves it true.
                bool temp = startupConfig;
                startupConfig = true;
                frmSet.chkZoomToFitX.Checked = true;
                frmSet.chkZoomToFitY.Checked = true;
                frmSet.chkZoomX.Checked = false;
                frmSet.chkZoomY.Checked = false;
                startupConfig = temp;
            }
            // Reflector drawings are reset for NREFLECTORS, and only the first three seabed
            // drawings are cleared and set to null.
            drawReflector.Clear(NREFLECTORS);
            for (int a = 0; a < 3; a++)
            { //don't clear all - need the cross sectional ones
                if (drawSeabed[a] != null)
                {
                    drawSeabed[a].Clear();
                    drawSeabed[a] = null;
                }
            }
            if (frmSet.cmbShowReflector.SelectedIndex == 0)
            { //prev. tracks could be at the first tick, now it's not
                // Reflector index 0 has no isopach, so the view falls back to depth and the
                // isopach option is disabled before vt.setIsopach receives the result, with false
                // as its second argument.
                if (frmSet.rdoIsopach.Checked)
                {
                    frmSet.rdoShowDepth.Checked = true;
                }
                frmSet.rdoIsopach.Enabled = false;
            }
            vt.setIsopach(frmSet.rdoIsopach.Checked, false);

            //enable export menu items on file change
            if (!exportxyzToolStripMenuItem.Enabled)
            {
                // These items need an open file; LoadProject disables them for a project with no
                // files, and clearAllProjectFilesToolStripMenuItem_Click disables them too. Here
                // they are enabled again.
                exportxyzToolStripMenuItem.Enabled = true;
            }
            if (!exportAllReflectorsxyzToolStripMenuItem.Enabled)
            {
                exportAllReflectorsxyzToolStripMenuItem.Enabled = true;
            }
            if (!exportEDTToolStripMenuItem.Enabled)
            {
                exportEDTToolStripMenuItem.Enabled = true;
            }
            if (!exportEDTForAlLinesToolStripMenuItem.Enabled)
            {
                exportEDTForAlLinesToolStripMenuItem.Enabled = true;
            }
            if (!seabedToolStripMenuItem.Enabled)
            {
                seabedToolStripMenuItem.Enabled = true;
            }
            if (!reflectorsToolStripMenuItem.Enabled)
            {
                reflectorsToolStripMenuItem.Enabled = true;
            }
            if (!seabedToolStripMenuItem1.Enabled)
            {
                seabedToolStripMenuItem1.Enabled = true;
            }
            if (!reflectorsToolStripMenuItem1.Enabled)
            {
                reflectorsToolStripMenuItem1.Enabled = true;
            }
            if (!exportFence.Enabled)
            {
                exportFence.Enabled = true;
            }
            if (!saveScreenshotToolStripMenuItem.Enabled)
            {
                saveScreenshotToolStripMenuItem.Enabled = true;
            }
            if (!fullLineScreenshotToolStripMenuItem.Enabled)
            {
                fullLineScreenshotToolStripMenuItem.Enabled = true;
            }
            if (!refreshToolStripMenuItem.Enabled)
            {
                refreshToolStripMenuItem.Enabled = true;
            }
            if (!reflectorsAndTargetsToolStripMenuItem.Enabled)
            {
                reflectorsAndTargetsToolStripMenuItem.Enabled = true;
            }

            //clear undo histories
            history.Clear();
            seabed_history.Clear();

            //no change on reflector export
            if (!exportAllXYZ && !exportAllEDT)
            {
                // During an export over all lines, the status shows the file with its position.
                // Example: exportAlli 2 with 5 files gives position 3 of 5.
                stalblSEGYfilename.Text = Path.GetFileName(filename);
            }
            else
            {
                stalblSEGYfilename.Text = String.Format(Defines.msg["IDS_READCOUNT"], Path.GetFileName(filename), exportAlli + 1, settings.SEGY_files.Count);
            }

            // The trigger flag is lowered while the combo index is set, so
            // cmbSEGYFile_SelectedIndexChanged does not call ChangeSEGY again for the same file.
            cmbSEGYFilecanTrigger = false;
            cmbSEGYFile.SelectedIndex = i;
            cmbSEGYFilecanTrigger = true;

            // Prev is disabled at the first file and Next at the last. With 3 items, i = 0
            // disables Prev and i = 2 disables Next.
            btnSEGYPrev.Enabled = i == 0 ? false : true;
            btnSEGYNext.Enabled = (i == cmbSEGYFile.Items.Count - 1) ? false : true;

            //clear snap line
            snapNode[0] = snapNode[1] = -1;
            //clear once
            staLabel1.Text = Defines.msg["IDS_READING"];

            //read data
            bgworker_readfile.RunWorkerAsync();

            //disable inputs while the file is read
            frmSet.pnlSettings.Enabled = false;
            this.Enabled = false;
        }

        /// <summary>
        /// Reopens the current file through ChangeSEGY, which also clears undo histories and resets
        /// per-file state. Does nothing when no file is open.
        /// </summary>
        public void ReloadSEGY()
        {
            if (segy == null)
            {
                return;
            }
            ChangeSEGY(segy.fname);
        }

        /// <summary>
        /// Makes sure the project root and its Raw, DRAROVIO, Edit and Sort subfolders exist.
        /// Directory.CreateDirectory also creates any missing parent folders and leaves existing
        /// ones as they are.
        /// </summary>
        private void CreateDirectories(string root)
        {
            if (!Directory.Exists(root + "\\Raw\\"))
            {
                Directory.CreateDirectory(root + "\\Raw\\");
            }
            if (!Directory.Exists(root + "\\DRAROVIO\\"))
            {
                Directory.CreateDirectory(root + "\\DRAROVIO\\");
            }
            if (!Directory.Exists(root + "\\DRAROVIO\\"))
            {
                Directory.CreateDirectory(root + "\\DRAROVIO\\");
            }
            if (!Directory.Exists(root + "\\DRAROVIO\\"))
            {
                Directory.CreateDirectory(root + "\\DRAROVIO\\");
            }
            if (!Directory.Exists(root + "\\Edit\\"))
            {
                Directory.CreateDirectory(root + "\\Edit\\");
            }
            if (!Directory.Exists(root + "\\"))
            {
                Directory.CreateDirectory(root + "\\");
            }
            if (!Directory.Exists(root + "\\Sort\\"))
            {
                Directory.CreateDirectory(root + "\\Sort\\");
            }
            if (!Directory.Exists(root + "\\Raw\\"))
            {
                Directory.CreateDirectory(root + "\\Raw\\");
            }

        }

        private void clearAllProjectFilesToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only an explicit Yes proceeds; No and Cancel both return without deleting.
            if (!Defines.MessageBox_Top(Defines.msg["IDS_CONFIRMDELALL"], Defines.msg["IDS_CONFIRMDELETE"], MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning).Equals(DialogResult.Yes))
            {
                return;
            }
            DeleteDRAROVIOFolder();

            //disable the program - user needs to restart to create new folders
            tableLayoutPanel1.Enabled = false;
            // Every control that could act on the deleted data is disabled, and nothing in this
            // method enables them again.
            frmSet.pnlSettings.Enabled = false;
            cmbSEGYFile.Enabled = false;

            reflectorsAndTargetsToolStripMenuItem.Enabled = false;
            refreshToolStripMenuItem.Enabled = false;
            saveScreenshotToolStripMenuItem.Enabled = false;
            fullLineScreenshotToolStripMenuItem.Enabled = false;
            exportxyzToolStripMenuItem.Enabled = false;
            exportAllReflectorsxyzToolStripMenuItem.Enabled = false;
            exportEDTToolStripMenuItem.Enabled = false;
            exportEDTForAlLinesToolStripMenuItem.Enabled = false;
            seabedToolStripMenuItem.Enabled = false;
            reflectorsToolStripMenuItem.Enabled = false;
            seabedToolStripMenuItem1.Enabled = false;
            reflectorsToolStripMenuItem1.Enabled = false;
            exportFence.Enabled = false;
            addSEGYFileToProjectToolStripMenuItem.Enabled = false;
            removeSEGYFileFromProjectToolStripMenuItem.Enabled = false;
            sEGYNavigationToolStripMenuItem.Enabled = false;
            saveConfigurationToolStripMenuItem.Enabled = false;
            loadConfigurationToolStripMenuItem.Enabled = false;
            clearAllProjectFilesToolStripMenuItem.Enabled = false;

            cmbReflector.Enabled = false;
            lblReflector.Enabled = false;
        }
    }
}
