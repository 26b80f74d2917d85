/*
 * Edits one vertical-beam entry of the session's "Setup" structure, picked by CfgIndex when
 * "VbSetup" is an array. Reload copies the ping count, cell profile and fixed sound speed into the
 * editors and records which optional fields exist. Apply writes the values back only for the
 * fields Reload found. The ping-count and cell-count handlers keep the panels enabled or disabled
 * to match the current values.
 */
using System;
using System.Windows.Forms;

namespace Taltevan.C3.SetupControls
{
	
	partial class VbSetupControl : UserControl, ISetupControl
	{
        private RealtimeSession realtimeSession;

        /// <summary>
        /// Reload sets these flags. Apply reads them to decide whether cellCount, cellSize and
        /// fixedSoundSpeed are written.
        /// </summary>
        private bool isProfileAvailable;
        private bool isSoundSpeedAvailable;

        uint cfgIndex;
        public uint CfgIndex
        {
            get { return cfgIndex; }
            set { cfgIndex = value; }
        }

		public VbSetupControl() 
		{
			InitializeComponent();
		}

        public RealtimeSession RealtimeSession {
            get { return realtimeSession; }
            set { realtimeSession = value; }
        }

        public void Reload()
        {
            // Without sensor info the whole control is disabled and the editors keep their earlier
            // text.
            if (realtimeSession == null || realtimeSession.sensorInfo == null)
            {
                Enabled = false;
                return;
            }
            Enabled = true;

            var setup = realtimeSession.sensorInfo.Structures["Setup"];
            var vbSetup = setup.At("VbSetup");
            // In the array form there is one entry per configuration, so cfgIndex 1 selects the
            // second entry.
            if (vbSetup.IsArray)
            {
                vbSetup = vbSetup.At(cfgIndex);
            }

            ushort vbPings = 0;
            if (vbSetup != null)
            {
                // BatchesPerSequence is preferred over PingsPerBatch. Apply makes the same choice,
                // so reading and writing use the same field.
                if (vbSetup.Has("BatchesPerSequence"))
                {
                    vbPings = (ushort)vbSetup.At("BatchesPerSequence").get_ValueEx("", YssFixedValueGetMode.Normalized);
                }
                else
                {
                    vbPings = (ushort)vbSetup.At("PingsPerBatch").get_ValueEx("", YssFixedValueGetMode.Normalized);
                }
            }
            vbPingsPerBatchControl.Value = (short)vbPings;
            vbPingsPerBatchControl.Caption = YdfUiHelp.GetStructureFriendlyName(realtimeSession.sensorInfo, "VbSetup", cfgIndex);

            isProfileAvailable = false;
            // The presence of cellCount decides whether the profile editors are in use. When it is
            // absent, editCells keeps its earlier text.
            var vbProfile = vbSetup.At("cellCount");
            if (vbProfile != null)
            {
                isProfileAvailable = true;
                editCells.Text = vbProfile.get_Value("").ToString();
                editCellSize.Text = vbSetup.At("cellSize").get_Value("m").ToString();
            }

            isSoundSpeedAvailable = false;
            var soundSpeedField = vbSetup.At("fixedSoundSpeed");
            if (soundSpeedField != null)
            {
                isSoundSpeedAvailable = true;
                var soundSpeed = (ushort)soundSpeedField.get_ValueEx("m/s", YssFixedValueGetMode.Normalized);
                // A stored speed of 0 is shown as an empty box. Apply parses empty text back to 0.
                editSoundSpeed.Text = soundSpeed > 0 ? soundSpeed.ToString() : "";
            }
            else
            {
                editSoundSpeed.Text = "";
            }

            RealtimeValidate();

            // The panels are enabled only when the ping count is above zero. A Value of 0 disables
            // both panels.
            panelProfileSetup.Enabled = isProfileAvailable && vbPingsPerBatchControl.Value > 0;
            flowPanelSoundSpeed.Enabled = isSoundSpeedAvailable && vbPingsPerBatchControl.Value > 0;
            editCellSize.Enabled = isProfileAvailable && vbPingsPerBatchControl.Value > 0 && editCells.Text != "";
        
        }
        public void RealtimeValidate()
        {
        }

        /// <summary>
        /// Apply looks up the same Setup entry that Reload did. It returns true whatever it writes.
        /// </summary>
        public bool Apply(Components3.IErrorHandler eh)
        {
            var setup = realtimeSession.sensorInfo.Structures["Setup"];
            var vbSetup = setup.At("VbSetup");
            if (vbSetup.IsArray)
            {
                vbSetup = vbSetup.At(cfgIndex);
            }
            if (vbSetup.Has("BatchesPerSequence")) {
                vbSetup.Set("BatchesPerSequence", "", (ushort)vbPingsPerBatchControl.Value);
            } else {
                vbSetup.Set("PingsPerBatch", "", (ushort)vbPingsPerBatchControl.Value);
            }

            if (isProfileAvailable)
            {
                uint cellCount = 0;
                // When TryParse fails, the value stays 0. Empty or non-numeric cells text is
                // written as 0 cells, which the tooltip describes as disabling the amplitude
                // profile.
                uint.TryParse(editCells.Text, out cellCount);
                double cellSize = 0;
                double.TryParse(editCellSize.Text, out cellSize);
                vbSetup.At("cellCount").set_Value("", cellCount);
                vbSetup.At("cellSize").set_Value("m", cellSize);
            }
            if (isSoundSpeedAvailable)
            {
                uint soundSpeed = 0;
                // Empty sound-speed text is written as 0, which the tooltip describes as using the
                // system sound speed.
                uint.TryParse(editSoundSpeed.Text, out soundSpeed);
                vbSetup.At("fixedSoundSpeed").set_Value("m/s", soundSpeed);
            }

            return true;
        }
        /// <summary>
        /// Repeats the enabling logic from Reload, and also disables the cell size box when the
        /// cell count is exactly "0".
        /// </summary>
        private void vbPingsPerBatchControl_OnValueChanged(int newValue)
        {
            panelProfileSetup.Enabled = isProfileAvailable && vbPingsPerBatchControl.Value > 0;
            flowPanelSoundSpeed.Enabled = isSoundSpeedAvailable && vbPingsPerBatchControl.Value > 0;
            editCellSize.Enabled = isProfileAvailable && vbPingsPerBatchControl.Value > 0 && editCells.Text != "" && editCells.Text != "0";
        }

        bool ISetupControl.Visible {
            get { return this.Visible; }
            set { this.Visible = value; }
        }


        /// <summary>
        /// Runs on every edit, so the cell size box follows the cell count as the user types.
        /// </summary>
        private void editCells_TextChanged(object sender, EventArgs e)
        {
            editCellSize.Enabled = isProfileAvailable && vbPingsPerBatchControl.Value > 0 && editCells.Text != "" && editCells.Text != "0";
        }
	}
}
