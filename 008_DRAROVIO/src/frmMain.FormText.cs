/*
 * Builds the display text of the main window and of the settings form frmSet from the message
 * table Defines.msg, using each control's string key. updateFormText reads that table and writes
 * captions, tooltips, combo-box entries and the fence reflector list; it changes no other state.
 * It must run after Defines.msg is filled and after frmSet and its controls exist, because it
 * reaches into frmSet's tabs, labels and item collections. Small private structs at the end carry
 * pick, drag and target data for the rest of the partial class.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.IO;                       // For StreamReader, others parsing text files
using SharpGL;

namespace DRAROVIO
{
    partial class frmMain : Form
    {
        /// <summary>
        /// Every assignment is a plain key lookup, so calling this again after Defines.msg is
        /// reloaded relabels the whole interface in place. Each key used here must be present in
        /// Defines.msg. The reflector list near the end is cleared before it is refilled, so
        /// repeated calls do not pile up duplicate entries.
        /// </summary>
        private void updateFormText()
        {
            // The window title and the top-level menu captions come first; the same message table
            // drives the mode label and the navigation menu item.
            this.Text = Defines.msg["IDS_UI_MSBP"];
            fileToolStripMenuItem.Text = Defines.msg["IDS_UI_MFILE"];
            openToolStripMenuItem.Text = Defines.msg["IDS_UI_MOPENPROJECT"];
            newProjectToolStripMenuItem.Text = Defines.msg["IDS_UI_MNEWPROJECT"];
            addSEGYFileToProjectToolStripMenuItem.Text = Defines.msg["IDS_UI_MADDSEGY"];
            removeSEGYFileFromProjectToolStripMenuItem.Text = Defines.msg["IDS_UI_MREMOVESEGY"];
            clearAllProjectFilesToolStripMenuItem.Text = Defines.msg["IDS_UI_MCLEARALLFILES"];
            lblMode.Text = Defines.msg["IDS_UI_MSEABEDMODE"];
            sEGYNavigationToolStripMenuItem.Text = Defines.msg["IDS_UI_NAVTITLE"];

            // Tabs
            frmSet.tabDisplay.Text = Defines.msg["IDS_UI_MTABHEADING0"];
            // Tab headings use consecutive keys IDS_UI_MTABHEADING0 to 8 in tab order, from
            // display through latency.
            frmSet.tabDynamicRange.Text = Defines.msg["IDS_UI_MTABHEADING1"];
            frmSet.tabTVG.Text = Defines.msg["IDS_UI_MTABHEADING2"];
            frmSet.tabFreqFilter.Text = Defines.msg["IDS_UI_MTABHEADING3"];
            frmSet.tabBottomTracking.Text = Defines.msg["IDS_UI_MTABHEADING4"];
            frmSet.tabSV.Text = Defines.msg["IDS_UI_MTABHEADING5"];
            frmSet.tabVT.Text = Defines.msg["IDS_UI_MTABHEADING6"];
            frmSet.tabLayback.Text = Defines.msg["IDS_UI_MTABHEADING7"];
            frmSet.tabLatency.Text = Defines.msg["IDS_UI_MTABHEADING8"];
            // The fence diagram tab reuses its feature name as the heading instead of continuing
            // the numbered heading keys.
            frmSet.tabFence.Text = Defines.msg["IDS_UI_FENCEDIAGRAM"];

            // Main UI elements
            toolTip1.SetToolTip(btnShiftLeft, Defines.msg["IDS_UI_MTOOLTIPLEFT"]);
            // The shift buttons get their text as tooltips through toolTip1, not as captions, so
            // the text appears only on hover.
            toolTip1.SetToolTip(btnShiftRight, Defines.msg["IDS_UI_MTOOLTIPRIGHT"]);

            // Status strip
            staLabel1.Text = Defines.msg["IDS_UI_MSTATUS1"];
            // The insert label is set to the IDS_INSERTON text on every call, whatever value it
            // held before.
            stalblInsert.Text = Defines.msg["IDS_INSERTON"];

            // Export menu
            exportEDTToolStripMenuItem.Text = Defines.msg["IDS_UI_MEXPORTEDT"];
            // Export entries follow the menu nesting: the fence export parent, then its
            // current-line and all-lines children.
            exportxyzToolStripMenuItem.Text = Defines.msg["IDS_UI_MEXPORTXYZ"];
            exportFence.Text = Defines.msg["IDS_UI_EXPORTFENCE"];
            currentLineToolStripMenuItem.Text = Defines.msg["IDS_UI_EXPORTFENCECURRENT"];
            allLinesToolStripMenuItem.Text = Defines.msg["IDS_UI_EXPORTFENCEALL"];
            // These three children and the parent share keys IDS_UI_MEXPORTXYZ1 to 4 with the
            // matching items in the all-files submenu below, so both submenus show identical
            // labels.
            allReflectorsToolStripMenuItem.Text = Defines.msg["IDS_UI_MEXPORTXYZ1"];
            reflectorAllDepth.Text = Defines.msg["IDS_UI_MEXPORTXYZ2"];
            reflectorAllIsopach.Text = Defines.msg["IDS_UI_MEXPORTXYZ3"];
            reflectorAllBoth.Text = Defines.msg["IDS_UI_MEXPORTXYZ4"];
            exportAllReflectorsxyzToolStripMenuItem.Text = Defines.msg["IDS_UI_MEXPORTXYZ5"];
            // Same key as allReflectorsToolStripMenuItem above; the "All" suffix on the following
            // items marks the all-files copy of that submenu.
            allReflectorsToolStripMenuItem1.Text = Defines.msg["IDS_UI_MEXPORTXYZ1"];
            reflectorAllDepthAll.Text = Defines.msg["IDS_UI_MEXPORTXYZ2"];
            reflectorAllIsopachAll.Text = Defines.msg["IDS_UI_MEXPORTXYZ3"];
            reflectorAllBothAll.Text = Defines.msg["IDS_UI_MEXPORTXYZ4"];
            saveConfigurationToolStripMenuItem.Text = Defines.msg["IDS_UI_MSAVECONFIG"];
            loadConfigurationToolStripMenuItem.Text = Defines.msg["IDS_UI_MLOADCONFIG"];
            exitToolStripMenuItem.Text = Defines.msg["IDS_UI_MEXIT"];

            // View menu
            viewToolStripMenuItem.Text = Defines.msg["IDS_UI_MVIEW"];
            refreshToolStripMenuItem.Text = Defines.msg["IDS_UI_MREFRESH"];
            saveScreenshotToolStripMenuItem.Text = Defines.msg["IDS_UI_MSCREENSHOT"];
            // Each screenshot command has a twin whose key ends in 1, used for the variant without
            // interpretation.
            saveScreenshotnoInterpretationToolStripMenuItem.Text = Defines.msg["IDS_UI_MSCREENSHOT1"];
            fullLineScreenshotToolStripMenuItem.Text = Defines.msg["IDS_UI_MSCREENSHOTFULL"];
            fullLineScreenshotnoInterpretationToolStripMenuItem.Text = Defines.msg["IDS_UI_MSCREENSHOTFULL1"];
            reflectorsAndTargetsToolStripMenuItem.Text = Defines.msg["IDS_UI_MREFL"];
            targetVisibilityToolStripMenuItem.Text = Defines.msg["IDS_UI_MTGTVIS"];
            deleteAllReflectorsToolStripMenuItem.Text = Defines.msg["IDS_UI_MDELREFL"];
            // The delete-reflector and delete-target submenus each have a this-file child and a
            // whole-project child; keys ending in 1 and 2 keep them apart.
            forThisSEGYFileToolStripMenuItem.Text = Defines.msg["IDS_UI_MDELREFL1"];
            forAllSEGYFilesInThisProjectToolStripMenuItem.Text = Defines.msg["IDS_UI_MDELREFL2"];
            deleteAllTargetsToolStripMenuItem.Text = Defines.msg["IDS_UI_MDELTGT"];
            forThisSEGYFileToolStripMenuItem1.Text = Defines.msg["IDS_UI_MDELTGT1"];
            forAllSEGYFilesInThisProjectToolStripMenuItem1.Text = Defines.msg["IDS_UI_MDELTGT2"];

            // Edit menu
            calculateToolStripMenuItem.Text = Defines.msg["IDS_UI_MCALCULATE"];
            // Edit menu captions for target adding, ending a node and reflector clearing and
            // colouring.
            mnuAddTarget.Text = Defines.msg["IDS_UI_MADDTGT"];
            mnuEndNode.Text = Defines.msg["IDS_UI_MENDNODE"];
            clearReflectorToolStripMenuItem.Text = Defines.msg["IDS_UI_MREFLCLEAR"];
            changeReflectorColourToolStripMenuItem.Text = Defines.msg["IDS_UI_MREFCOLOUR"];
            clearAllReflectorsToolStripMenuItem.Text = Defines.msg["IDS_UI_MREFLCLEARALL"];

            // Settings Form
            frmSet.btnSelectChannel.Text = string.Format(Defines.msg["IDS_SEGYCHANNELNUM"], 1);

            // -- Display tab
            frmSet.chkZoomToFitX.Text = Defines.msg["IDS_UI_MZOOMWIDTH"];
            frmSet.chkZoomToFitY.Text = Defines.msg["IDS_UI_MZOOMHEIGHT"];
            frmSet.rdoAlignTrace.Text= Defines.msg["IDS_UI_MALIGNTRACE"];
            frmSet.rdoTraceStretch.Text=Defines.msg["IDS_UI_MFITTRACE"];
            frmSet.chkTargetMode.Text=Defines.msg["IDS_UI_MTGTMODE"];   
            // Shares key IDS_UI_MVIEWTRACKS4 with lblVTTargetSize on the view-in-time tab, so both
            // target-size labels read the same.
            frmSet.lblTargetSize.Text=Defines.msg["IDS_UI_MVIEWTRACKS4"];
            frmSet.chkAnnotate.Text=Defines.msg["IDS_UI_MANNOTATE"];
            // Point size for reflectors has its own key, unlike the view-in-time reflector size
            // label, which uses IDS_UI_MVIEWTRACKS5.
            frmSet.lblReflectorSize.Text = Defines.msg["IDS_UI_POINTSIZE"];
            frmSet.chkShowSC.Text = Defines.msg["IDS_UI_MSWELLSHOW"];
            frmSet.chkShowSeabed.Text = Defines.msg["IDS_UI_MSEABEDSHOW"];
            frmSet.lblLineThickness.Text = Defines.msg["IDS_UI_MLINETHICK"];
            frmSet.chkZoomY.Text = Defines.msg["IDS_UI_MZOOMY"];
            frmSet.chkZoomX.Text = Defines.msg["IDS_UI_MZOOMX"];
            frmSet.lblSpacing.Text = Defines.msg["IDS_UI_MSPACING"];
            frmSet.chkEventMarkers.Text = Defines.msg["IDS_UI_MTGTSHOW"];
            frmSet.chkRangeMarkers.Text = Defines.msg["IDS_UI_MRANGESHOW"];
            frmSet.chkIsopachPolygon.Text = Defines.msg["IDS_UI_ISOPACHPOLYGON"];
            frmSet.lblIsopachPolygonAlpha.Text = Defines.msg["IDS_UI_TRANSPARENCY"];
            frmSet.btnNewIsopachPolygon.Text = Defines.msg["IDS_UI_ISOPACHPOLYGONADD"];

            // -- Min/max tab
            frmSet.rdoTraceNormal.Text = Defines.msg["IDS_UI_MFULLRANGE"];
            // The two radio pairs cover range handling (full versus clipped trace) and polarity
            // (clip, invert, normal).
            frmSet.rdoTraceScaled.Text = Defines.msg["IDS_UI_MCLIPTRACE"];
            frmSet.rdoPolarityClip.Text = Defines.msg["IDS_UI_MCLIPNEG"];
            frmSet.rdoPolarityRectified.Text = Defines.msg["IDS_UI_MINVNEG"];
            frmSet.rdoPolarityNormal.Text = Defines.msg["IDS_UI_MNORMAL"];
            // Both limits are formatted with 0 as the value, so each label shows its message with
            // 0 filled in.
            frmSet.lblMaxVal.Text = string.Format(Defines.msg["IDS_DATAMAX"], 0);
            frmSet.lblMinVal.Text = string.Format(Defines.msg["IDS_DATAMIN"], 0);

            // -- TVG tab
            frmSet.lblGain.Text = Defines.msg["IDS_UI_MGAIN"];
            // TVG keys IDS_UI_MTVG to IDS_UI_MTVG5 cover the button, the two mode radios, the
            // slope label, the enable box and the group caption.
            frmSet.btnTVG.Text = Defines.msg["IDS_UI_MTVG"];
            frmSet.rdoTVGUser.Text = Defines.msg["IDS_UI_MTVG1"];
            frmSet.lblSlope.Text = Defines.msg["IDS_UI_MTVG2"];
            frmSet.rdoTVGExponential.Text = Defines.msg["IDS_UI_MTVG3"];
            frmSet.chkTVG.Text = Defines.msg["IDS_UI_MTVG4"];
            frmSet.grpTVGMode.Text=Defines.msg["IDS_UI_MTVG5"];
            frmSet.btnTVGImport.Text = Defines.msg["IDS_UI_TVGIMPORT"];
            frmSet.btnTVGExport.Text = Defines.msg["IDS_UI_TVGEXPORT"];

            // -- Frequency filter tab
            frmSet.lblHighInvalid.Text = Defines.msg["IDS_UI_MFFTBADHIGH"];
            frmSet.lblLowInvalid.Text = Defines.msg["IDS_UI_MFFTBADLOW"];
            frmSet.lblPowerSpectrum.Text = Defines.msg["IDS_UI_MFFTPS"];
            frmSet.btnBandPass.Text = Defines.msg["IDS_UI_MFFT1"];
            frmSet.lblCutoffSharpness.Text = Defines.msg["IDS_UI_MFFT2"];
            frmSet.lblHighFreqCutoff.Text = Defines.msg["IDS_UI_MFFT3"];
            frmSet.lblLowFreqCutoff.Text = Defines.msg["IDS_UI_MFFT4"];
            frmSet.chkBandPass.Text = Defines.msg["IDS_UI_MFFT5"];

            // -- Seabed tab
            frmSet.chkSeabedUseRaw.Text = Defines.msg["IDS_UI_MSEABED"];
            frmSet.lblIgnoreFirst.Text = Defines.msg["IDS_UI_MSEABED1"];
            frmSet.lblTraces.Text = Defines.msg["IDS_UI_MSEABED2"];
            frmSet.chkFilterSeabed.Text = Defines.msg["IDS_UI_MSEABED3"];
            frmSet.btnSeabedRevert.Text = Defines.msg["IDS_UI_MSEABED4"];
            frmSet.btnSeabedClear.Text = Defines.msg["IDS_UI_MSEABED5"];
            frmSet.btnEstimateThld.Text = Defines.msg["IDS_UI_MSEABED6"];
            // lblms uses IDS_MS, the same key later used for the first entry of cmbUnits.
            frmSet.lblms.Text = Defines.msg["IDS_MS"];
            frmSet.chkMedianSeabed.Text = Defines.msg["IDS_UI_MSEABED7"];
            frmSet.btnCalculateSeabed.Text = Defines.msg["IDS_UI_MSEABED8"];
            frmSet.lblThreshold.Text = Defines.msg["IDS_UI_MSEABED9"];
            frmSet.lblBangPulseDuration.Text = Defines.msg["IDS_UI_MSEABED10"];
            frmSet.lblSmoothingWidth.Text = Defines.msg["IDS_UI_MSEABED11"];
            frmSet.btnSmoothBottom.Text = Defines.msg["IDS_UI_MSEABED12"];
            frmSet.chkPickBottom.Text = Defines.msg["IDS_UI_MSEABED13"];
            frmSet.chkSwellCorrect.Text = Defines.msg["IDS_UI_MSEABED14"];
            // The ignore-delay checkbox has a key outside the IDS_UI_MSEABED sequence used by the
            // rest of this tab.
            frmSet.chkNoDelay.Text = Defines.msg["IDS_UI_MIGNORE_DELAY"];

            // -- Sound velocity tab
            frmSet.lblSVWaterUnits.Text = Defines.msg["IDS_METRESPERSECOND"];
            // Both velocity unit labels use IDS_METRESPERSECOND.
            frmSet.lblSVSedimentUnits.Text = Defines.msg["IDS_METRESPERSECOND"];
            frmSet.btnSVPFile.Text = Defines.msg["IDS_UI_MSVP"];
            // The checkbox text joins two messages with a single space; the second,
            // IDS_ONLY_APPLIED, is appended the same way to the tide, layback and latency
            // captions.
            frmSet.chkSVPFile.Text = Defines.msg["IDS_UI_MSVP1"] + " "+ Defines.msg["IDS_ONLY_APPLIED"];
            frmSet.lblSVSediment.Text = Defines.msg["IDS_UI_MSVP2"];
            frmSet.lblSVWater.Text = Defines.msg["IDS_UI_MSVP3"];
            // The tide file button reuses IDS_UI_MSVP, the key of the SVP file button;
            // btnBorderFile uses it as well.
            frmSet.btnTideFile.Text = Defines.msg["IDS_UI_MSVP"];
            frmSet.chkTideFile.Text = Defines.msg["IDS_UI_MTIDE"] + " " + Defines.msg["IDS_ONLY_APPLIED"];
            
            // -- view in time tab
            frmSet.btnRecalculate.Text = Defines.msg["IDS_UI_MVIEWTRACKS"];
            frmSet.chkVTForceZero.Text=Defines.msg["IDS_UI_MVIEWTRACKS1"];
            frmSet.chkVTLock.Text=Defines.msg["IDS_UI_MVIEWTRACKS2"];
            frmSet.btnResetPos.Text = Defines.msg["IDS_UI_MVIEWTRACKS3"];
            // Both scale limits show the IDS_METRES unit text.
            frmSet.lblVTScaleMax.Text = Defines.msg["IDS_METRES"];
            frmSet.lblVTScaleMin.Text = Defines.msg["IDS_METRES"];
            frmSet.lblVTTargetSize.Text = Defines.msg["IDS_UI_MVIEWTRACKS4"];
            frmSet.lblVTReflectorSize.Text = Defines.msg["IDS_UI_MVIEWTRACKS5"];
            frmSet.lblShowReflectorNum.Text = Defines.msg["IDS_UI_MVIEWTRACKS6"];
            frmSet.rdoIsopach.Text=Defines.msg["IDS_UI_MVIEWTRACKS7"];
            frmSet.rdoShowDepth.Text = Defines.msg["IDS_UI_MVIEWTRACKS8"];
            frmSet.chkShowTargets.Text = Defines.msg["IDS_UI_MVIEWTRACKS9"];
            frmSet.chkViewTracks.Text = Defines.msg["IDS_UI_MVIEWTRACKS10"];

            // -- Layback tab
            frmSet.btnLaybackTargets.Text = Defines.msg["IDS_UI_MLAYBACK"];
            // Layback uses the same two-part caption, and all three of its unit labels share
            // IDS_METRES.
            frmSet.chkLayback.Text = Defines.msg["IDS_UI_MLAYBACK1"] + " " + Defines.msg["IDS_ONLY_APPLIED"];
            frmSet.lblLaybackOffset.Text=Defines.msg["IDS_UI_MLAYBACK2"];
            frmSet.lblLaybackDepth.Text = Defines.msg["IDS_UI_MLAYBACK3"];
            frmSet.lblLaybackLength.Text = Defines.msg["IDS_UI_MLAYBACK4"];
            frmSet.lblLaybackLengthUnits.Text=Defines.msg["IDS_METRES"];
            frmSet.lblLaybackOffsetUnits.Text=Defines.msg["IDS_METRES"];
            frmSet.lblLaybackDepthUnits.Text=Defines.msg["IDS_METRES"];

            // -- Latency tab
            frmSet.lblNoteTimeTracks.Text=Defines.msg["IDS_UI_MLATENCY"];
            // The current-latency label joins its message to IDS_ONLY_APPLIED, as the file and
            // layback checkboxes do.
            frmSet.lblCurrentLatency.Text = Defines.msg["IDS_UI_MLATENCY1"] + " " + Defines.msg["IDS_ONLY_APPLIED"];
            frmSet.btnLatencyCorrect.Text=Defines.msg["IDS_UI_MLATENCY2"];
            frmSet.lblNewLatency.Text = Defines.msg["IDS_UI_MLATENCY3"];
            frmSet.lblLatencyS.Text = Defines.msg["IDS_SECONDS"];

            // -- Fence diagram tab
            frmSet.chkShowFence.Text = Defines.msg["IDS_UI_SHOWFENCEDIAGRAM"];
            frmSet.lblFenceBackground.Text = Defines.msg["IDS_UI_FENCEBACKGROUND"];
            frmSet.lblFenceFiles.Text = Defines.msg["IDS_UI_FENCELINESSHOW"];
            // The fence screenshot button reuses the main View menu screenshot key
            // IDS_UI_MSCREENSHOT.
            frmSet.btnFenceScreenshot.Text = Defines.msg["IDS_UI_MSCREENSHOT"];
            frmSet.lblFenceReflectors.Text = Defines.msg["IDS_UI_FENCEREFLECTORS"];
            frmSet.btnReloadFence.Text = Defines.msg["IDS_UI_FENCERELOADDATA"];
            frmSet.lblFenceThickness.Text = Defines.msg["IDS_UI_FENCETHICKNESS"];
            // Fixed and variable alpha are the two radio choices for fence transparency.
            frmSet.rdoFenceAlphaFixed.Text = Defines.msg["IDS_UI_FENCEALPHAFIXED"];
            frmSet.rdoFenceAlphaVariable.Text = Defines.msg["IDS_UI_FENCEALPHAVAR"];
            frmSet.chkFenceWaterTransparent.Text = Defines.msg["IDS_UI_FENCETRANSPARENTWATER"];
            frmSet.chkFenceAxes.Text = Defines.msg["IDS_UI_FENCEDRAWSCALE"];

            // Export border tab
            frmSet.tabBorder.Text = Defines.msg["IDS_UI_BORDER"];
            // One checkbox per output (display, EDT, XYZ, fence) decides where the border applies.
            frmSet.chkBorderDisplay.Text = Defines.msg["IDS_UI_BORDERDISPLAY"];
            frmSet.chkBorderEDT.Text = Defines.msg["IDS_UI_BORDEREDT"];
            frmSet.chkBorderXYZ.Text= Defines.msg["IDS_UI_BORDERXYZ"];
            frmSet.chkBorderFence.Text = Defines.msg["IDS_UI_BORDERFENCE"];
            frmSet.btnBorderFile.Text = Defines.msg["IDS_UI_MSVP"];

            // Miscellany
            rdoAdvance100.Text = Defines.msg["IDS_UI_MSCROLL100"];
            rdoAdvance80.Text = Defines.msg["IDS_UI_MSCROLL80"];
            lblUnits.Text = Defines.msg["IDS_UI_MGEODESYUNITS"];

            // Assigning by index replaces the text of existing combo-box items, so cmbSeabedMethod
            // must already hold at least three items; a smaller collection makes the indexer throw
            // ArgumentOutOfRangeException.
            frmSet.cmbSeabedMethod.Items[0] = Defines.msg["IDS_UI_MSEABEDMETHOD1"];
            frmSet.cmbSeabedMethod.Items[1] = Defines.msg["IDS_UI_MSEABEDMETHOD2"];
            frmSet.cmbSeabedMethod.Items[2] = Defines.msg["IDS_UI_MSEABEDMETHOD3"];


            // cmbUnits needs at least two existing items: index 0 gets the IDS_MS text and index 1
            // gets the IDS_METRES text.
            frmSet.cmbUnits.Items[0] = Defines.msg["IDS_MS"];
            frmSet.cmbUnits.Items[1] = Defines.msg["IDS_METRES"];

            // The colour-table combo box needs at least five items, relabelled in order from
            // IDS_UI_MCT1 to IDS_UI_MCT5.
            frmSet.cmbCTable.Items[0] = Defines.msg["IDS_UI_MCT1"];
            frmSet.cmbCTable.Items[1] = Defines.msg["IDS_UI_MCT2"];
            frmSet.cmbCTable.Items[2] = Defines.msg["IDS_UI_MCT3"];
            frmSet.cmbCTable.Items[3] = Defines.msg["IDS_UI_MCT4"];
            frmSet.cmbCTable.Items[4] = Defines.msg["IDS_UI_MCT5"];

            // Only entry 0 of cmbShowReflector is relabelled here; any later entries keep their
            // current text.
            frmSet.cmbShowReflector.Items[0] = Defines.msg["IDS_UI_MSEABEDREFL"];

            settingsToolStripMenuItem.Text = Defines.msg["IDS_UI_SETTINGS"];
            // The settings form title uses the menu caption with every & removed, because a form
            // title shows the ampersand as text where a menu item treats it as a mnemonic marker.
            frmSet.Text = Defines.msg["IDS_UI_SETTINGS"].Replace("&", "");

            // Clearing first lets the loop rebuild the list from scratch on each call.
            frmSet.lstFenceReflectors.Items.Clear();
            // Labels are numbered from one while list indexes start at zero: with NREFLECTORS
            // equal to 3, indexes 0, 1 and 2 hold the label formatted with 1, 2 and 3.
            for (int i = 0; i < NREFLECTORS; i++)
                frmSet.lstFenceReflectors.Items.Add(string.Format(Defines.msg["IDS_REFLECTORLABEL"], i + 1));

            // The auto-settings button is labelled last, after the fence reflector list has been
            // rebuilt.
            frmSet.btnAutoSettings.Text = Defines.msg["IDS_AUTOSETTINGS"];
        }

        /// <summary>
        /// Pairs a line index with a point index; the constructor sets both fields from its
        /// arguments.
        /// </summary>
        private struct pickHistory { public int line; public int point; public pickHistory(int line, int point) { this.point = point; this.line = line; } }
        /// <summary>
        /// Holds a point index, a min and max pair, and an isNew flag as one value-type record.
        /// </summary>
        private struct Moving { public int point; public int min; public int max; public bool isNew; }
        /// <summary>
        /// Keeps a Rectangle together with separate x, y, w and h integers, so both forms are
        /// available in one record.
        /// </summary>
        private struct draggingParameters { public Rectangle rect; public int x; public int y; public int w; public int h; }

        // Current file targets
        private struct targetsCurrentSEGY {public int n; public int x; public int y;  } 
    }
}
