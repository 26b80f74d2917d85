using System;
using System.Drawing;
using System.Windows.Forms;
using Components3;



namespace Taltevan.C3
{
	internal partial class ProfilerSetupControl : UserControl, ISetupControl
	{
		/// <summary>
		/// Setup record for the selected configuration. Apply writes into it, so Reload must have
		/// run first.
		/// </summary>
		PeldetroFixedValue structAdpSetup;
		UInt16 beamSetId = 0;
		RealtimeSession realtimeSession = null;
		UInt32 cfgIndex = 0;

		/// <summary>
		/// Profile limits read from the device. RealtimeValidate checks the entries against them.
		/// </summary>
		struct Limits
		{
			public double minBD;
			public double maxBD;
			public UInt32 minCC;
			public UInt32 maxCC;
			public double minCS;
			public double maxCS;
			public double maxRange;
		}

		Limits limits = new Limits();

		public ProfilerSetupControl()
		{
			InitializeComponent();
		}

		public RealtimeSession RealtimeSession
		{
			set { realtimeSession = value; }
			get { return realtimeSession; }
		}

		public PingsPerBatchControl PingsPerBatchControl {
			get { return pingsPerBatchControl; }
		}

		public UInt32 CfgIndex
		{
			set { cfgIndex = value; }
			get { return cfgIndex; }
		}

		/// <summary>
		/// Prefix of the looked-up structure names; "Adp" gives "AdpSetup" and "AdpSetupLimits".
		/// </summary>
		string cfgPreffix = "Adp";

		public string CfgPreffix
		{
			set { cfgPreffix = value; }
			get { return cfgPreffix; }
		}

		private void ReloadStructures()
		{
			// Without a connection nothing is read, and limits and structAdpSetup keep whatever
			// they held before.
			if (!realtimeSession.IsConnected)
				return;

			PeldetroFixedValue ssSetup = (PeldetroFixedValue)realtimeSession.sensorInfo.get_Structures("Setup");
			structAdpSetup = (PeldetroFixedValue)((PeldetroFixedValue)ssSetup.get_At(cfgPreffix + "Setup")).get_At(cfgIndex);

			PeldetroFixedValue ssSetupLimits = (PeldetroFixedValue)((PeldetroFixedValue)realtimeSession.sensorInfo.get_Structures("Limits")).get_At(cfgPreffix + "SetupLimits");
			PeldetroFixedValue ssSetupLimitsCfg = (PeldetroFixedValue)ssSetupLimits.get_At(cfgIndex);

			PeldetroFixedValue ssAdpCfg = (PeldetroFixedValue)((PeldetroFixedValue)realtimeSession.sensorInfo.get_Structures("Cfg")).get_At("AdpCfg");
			PeldetroFixedValue adpCfg = (PeldetroFixedValue)ssAdpCfg.get_At(cfgIndex);
			beamSetId = (UInt16)((PeldetroFixedValue)adpCfg.get_At("beamSetId")).get_Value("");

			PeldetroFixedValue ssBeamSetInfoTable = (PeldetroFixedValue)((PeldetroFixedValue)realtimeSession.sensorInfo.get_Structures("Info")).get_At("BeamSetInfo");
			PeldetroFixedValue ssBeamSetInfo = (PeldetroFixedValue)ssBeamSetInfoTable.get_At(beamSetId);

			limits.minCS = (double)((PeldetroFixedValue)ssSetupLimitsCfg.get_At("MinCellSize")).get_ValueEx("m", 12);
			limits.maxCS = (double)((PeldetroFixedValue)ssSetupLimitsCfg.get_At("MaxCellSize")).get_ValueEx("m", 12);
			// The minimum cell count is fixed at one and not read from the device.
			limits.minCC = 1;
			limits.maxCC = (UInt32)((PeldetroFixedValue)ssSetupLimitsCfg.get_At("MaxCellCount")).get_ValueEx("", 8);

			limits.minBD = (double)((PeldetroFixedValue)ssBeamSetInfo.get_At("MinimumBlankingDistance")).get_ValueEx("m", 12);
			limits.maxRange = (double)((PeldetroFixedValue)ssBeamSetInfo.get_At("MaximumRange")).get_ValueEx("m", 12);

			// This leaves room for at least one minimum-size cell. A 30 m range and a 0.5 m
			// minimum cell give a maximum blanking of 29.5 m.
			limits.maxBD = limits.maxRange - limits.minCS;

			// The lower bound is the shortest profile: minimum blanking plus one minimum-size
			// cell.
			string rangeMessage = string.Format("\nRange=BD+CC*CS ({0:0.00}-{1:0.00} m)", limits.minBD+limits.minCS, limits.maxRange);

			string tempMessage = string.Format("Blanking distance ({0:0.00}-{1:0.00} m)", limits.minBD, limits.maxBD);
			toolTip.SetToolTip(editBD, tempMessage + rangeMessage);

			tempMessage = string.Format("Number of cells in profile ({0}-{1})", limits.minCC, limits.maxCC);
			toolTip.SetToolTip(editCells, tempMessage + rangeMessage + "\nMore than 25 cells may affect the data quality and performance.");

			tempMessage = string.Format("Cell size ({0:0.00}-{1:0.00}) m", limits.minCS, limits.maxCS);
			toolTip.SetToolTip(editCellSize,  tempMessage + rangeMessage);
		}

		public void Reload()
		{
			if (realtimeSession != null && realtimeSession.sensorInfo != null)
			{
				// Limits must be loaded before the boxes are filled, because each text change runs
				// validation against them.
				ReloadStructures();

				object oBatchesPerSequence = ((PeldetroFixedValue)structAdpSetup.get_At("BatchesPerSequence")).SimpleValue;
				pingsPerBatchControl.Value = (short)(UInt16)oBatchesPerSequence;
				pingsPerBatchControl.Caption = YdfUiHelp.GetStructureFriendlyName(realtimeSession.sensorInfo, cfgPreffix + "Setup", cfgIndex);
				editBD.Text = ((PeldetroFixedValue)structAdpSetup.get_At("blankingDistance")).get_Value("m").ToString();
				editCells.Text = ((PeldetroFixedValue)structAdpSetup.get_At("cellCount")).get_Value("").ToString();
				editCellSize.Text = ((PeldetroFixedValue)structAdpSetup.get_At("cellSize")).get_Value("m").ToString();

				Enabled = true;
				RealtimeValidate();
			}
			else
			{
				Enabled = false;
			}
		}

		public void RealtimeValidate()
		{
			double bd = limits.minBD;
			UInt32 cc = 1;
			double cellSize = limits.minCS;
			// On failure TryParse sets its out value to zero, replacing the defaults above. The
			// error flag already marks that box.
			bool isBdError = !double.TryParse(editBD.Text, out bd);
			bool isCcError = !UInt32.TryParse(editCells.Text, out cc);
			bool isCsError = !double.TryParse(editCellSize.Text, out cellSize);

			if (bd < limits.minBD || bd > limits.maxBD)
				isBdError = true;
			if (cc < limits.minCC || cc > limits.maxCC)
				isCcError = true;
			if (cellSize < limits.minCS || cellSize > limits.maxCS)
				isCsError = true;

			// For example, 1.0 m blanking plus 20 cells of 0.5 m gives 11.0 m. A range above the
			// device maximum turns all three boxes red, since reducing any of them can fix it.
			double range = bd + cc * cellSize;
			if (range > limits.maxRange)
				isCsError = isCcError = isBdError = true;

			// Above 25 cells the box only shows a bisque warning, matching the tooltip. An
			// out-of-limit count still shows red.
			bool isWarning = cc > 25;

			editBD.BackColor = isBdError ? Color.Red : Color.White;
			editCells.BackColor = isCcError ? Color.Red : (isWarning ? Color.Bisque : Color.White);
			editCellSize.BackColor = isCsError ? Color.Red : Color.White;
		}

		public bool Validate(IErrorHandler eh)
		{
			return true;
		}

		public bool Apply(IErrorHandler eh)
		{
			((PeldetroFixedValue)structAdpSetup.get_At("BatchesPerSequence")).SimpleValue = (UInt16)pingsPerBatchControl.Value;

			double value;
			if (!double.TryParse(editBD.Text, out value))
				return false;
			((PeldetroFixedValue)structAdpSetup.get_At("blankingDistance")).set_Value("m", value);

			if (!double.TryParse(editCells.Text, out value))
				return false;
			((PeldetroFixedValue)structAdpSetup.get_At("cellCount")).set_Value("", value);

			if (!double.TryParse(editCellSize.Text, out value))
				return false;
			((PeldetroFixedValue)structAdpSetup.get_At("cellSize")).set_Value("m", value);

			return true;
		}

		private void pingsPerBatchControl_OnValueChanged(int newValue)
		{
			// A value of zero disables the profile layout boxes.
			flowPanelProfileSetup.Enabled = newValue != 0;
		}

		#region ISetupControl Members

		bool ISetupControl.Visible
		{
			get { return this.Visible; }
			set { this.Visible = value; }
		}

		#endregion

		private void edit_TextChanged(object sender, EventArgs e)
		{
			RealtimeValidate();
		}
	}
}
