/*
 * Loads per-beam profile data from a recorded device file for export. OpenExportFile first probes
 * the file with a direct session to check that it has flowData samples. It then reopens the file
 * through DeviceFileData with workspace changes applied, and keeps the session, the flowData and
 * FlowSubData tables and the per-sample sound-speed ratios in public fields. GetProfileData then
 * fills Beams, Data and GoodCells for one subsample, from either a native field or a derived SNR
 * or velocity quantity. CloseExportFile unloads the tables and closes the session that
 * OpenExportFile set.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows;
using Components3;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Globals.Localization;

namespace Talrarel.BusinessLogic.Export
{
    public class ProfileExporter
    {
        public const int BeamCount = 5;

        /// <summary>
        /// Set by OpenExportFile from the reopened session; flowData supplies per-sample values
        /// such as NoiseLevel, while FlowSubsampleTable (FlowSubData) supplies per-cell beam
        /// profiles.
        /// </summary>
        public YdfTable FlowTable;
        public YdfTable FlowSubsampleTable;
        public YdfDataSession C3Session;

        /// <summary>
        /// One point array per beam, with X the field value and Y the cell depth; a native-field
        /// entry is null when that beam has no values for the field.
        /// </summary>
        public Point[][] Data;
        public ProfileDataPerBeam[] Beams;
        /// <summary>
        /// NumberGoodCells for beams 0 to 3 of the subsample loaded last.
        /// </summary>
        public UInt16[] GoodCells;
        /// <summary>
        /// Indexed by sample number; filled while OpenExportFile reopens the file, and used to
        /// scale depths.
        /// </summary>
        public double[] SoundSpeedRatio;
        /// <summary>
        /// True only when the recorded file has a workspace file, whose changes can alter sound
        /// speed.
        /// </summary>
        public bool correctForSoundSpeedChange = false;

        /// <summary>
        /// Returns false when the direct open fails but the session still reports a format match.
        /// Other open failures, a missing flowData table and a zero sample count all end as
        /// IOException, because the catch rewraps every exception with only its message.
        /// </summary>
        public bool OpenExportFile(string filePath)
        {
            Int32 sampleCount = 0;
            try
            {
                YdfDataSession session = new YdfDataSessionClass();
                // This session is only a probe and is closed again once the samples are counted.
                if (!session.OpenDirectFile(filePath, 0x200000, null))
                {
                    if (session.SessionState != eYdfSessionState.YdfSessionFormatMatch)
                    {
                        throw new IOException();
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    // A missing flowData table counts as zero samples and is rejected just below.
                    YdfTable ydfTableRef = session.get_Tables("flowData");
                    if(ydfTableRef != null)
                    {
                        sampleCount = (int)ydfTableRef.SampleCount;
                    }
                    else
                    {
                        sampleCount = 0;
                    }

                    if (sampleCount == 0)
                    {
                        throw new IOException(Lang.Common_NoSamples);
                    }

                    session.Close();
                }
            }
            catch (Exception ex)
            {
                throw new IOException(ex.Message);
            }
            // Sized by the probe's sample count; the reopen writes per-sample flags and
            // sound-speed ratios into these.
            var sampleFlags = new byte[sampleCount];
            var currentSoundSpeedRatio = new double[sampleCount];

            var di = new RecordedFileInfo(filePath);
            correctForSoundSpeedChange = (di.WorkspaceFile != null);

            var cancel = new CancellationTokenSource();
            // This second session stays open and is the one CloseExportFile closes.
            C3Session = DeviceFileData.OpenFileAndApplyWorkspaceFileChanges(filePath, cancel, sampleFlags, currentSoundSpeedRatio);
            SoundSpeedRatio = currentSoundSpeedRatio;
            FlowTable = C3Session.get_Tables("flowData");
            FlowSubsampleTable = C3Session.get_Tables("FlowSubData");

            return true;

        }
		/// <summary>
		/// Always returns true; the tables are null-checked but C3Session is not, so a successful
		/// OpenExportFile must come first.
		/// </summary>
		public bool CloseExportFile()
		{
			if (FlowTable != null)
				FlowTable.Unload();

			if (FlowSubsampleTable != null)
				FlowSubsampleTable.Unload();

            C3Session.Close();

			return true;

		}
        /// <summary>
        /// Dispatches to the native-field or derived-data loader. An IOException from either yields
        /// false, while other exceptions propagate. selectedDeviceFileData is read only on the
        /// derived path, for its reverse-flow setting.
        /// </summary>
        public bool GetProfileData(int subsampleIndex, DeviceFileData selectedDeviceFileData, ProfileDerivedData.DerivedDataType derivedData, bool[] fieldsToLoad, bool bNativeField, int fieldIndex, bool isServiceModeEnabled, bool isVelocity)
        {
            try
            {
                if(bNativeField == true)
                {
                    ProfileData(subsampleIndex, fieldsToLoad, fieldIndex, isVelocity);
                }
                else
                {
                    ProfileDerivedData(subsampleIndex, derivedData, isServiceModeEnabled, selectedDeviceFileData.DeviceConfiguration.FlowSettingsConfiguration.UseReverseFlow, isVelocity);
                }
            }
            catch (IOException)
            {
                return false;
            }

            return true;
        }

        #region Private Methods

        private void ProfileData(int subsampleIndex, bool[] fieldsToLoad, int fieldIndex, bool isVelocity)
        {
            // fieldsToLoad needs one flag per known profile field, so that fieldIndex lines up
            // with FieldValues.
            if (fieldsToLoad.Length != ProfileFields.AllProfileFields.Count)
                throw new ArgumentException();

            GoodCells = new ushort[4];
            // Average all cells
            Beams = Enumerable.Range(0, 5).Select(
                i => new ProfileDataPerBeam(FlowSubsampleTable, subsampleIndex, i, fieldsToLoad))
                .ToArray();
            GetGoodCellsPerBeam(FlowSubsampleTable, subsampleIndex);

            // Example: cell values [0.2, 0.3] give the points (0.2, depth of cell 0) and (0.3,
            // depth of cell 1).
            Data = (from b in Beams
                    select b.FieldValues[fieldIndex] == null
                        ? null
                        : b.FieldValues[fieldIndex].Select((v, vi) => new Point(v, b.GetCellDepth(vi))).ToArray()
                   ).ToArray();

            if (correctForSoundSpeedChange)
            {
                CorrectProfileForSoundSpeed(ref Data, subsampleIndex, isVelocity);
            }
        }

        /// <summary>
        /// Builds SNR, XYZ velocity or two-beam velocity profiles; any other type throws
        /// NotSupportedException, and every handled type ends by refreshing GoodCells.
        /// </summary>
        private void ProfileDerivedData(int subsampleIndex, ProfileDerivedData.DerivedDataType derivedData, bool isServiceModeEnabled, bool reverseFlow, bool isVelocity)
        {
            switch (derivedData)
            {
                case Devices.ProfileDerivedData.DerivedDataType.Snr:
                    {
                    // Read the scale & offsets for Amplitude<->SNR conversion
                    PeldetroFixedValue infoValues = this.C3Session.SensorInfo.get_Structures("Info");
                    // Per-beam defaults are scale 0.1 and offset 0, and instruments at or above
                    // version 0x0899 may override them from the sensor's Info structure.
                    double[] snrScale = new double[] { 0.1, 0.1, 0.1, 0.1, 0.1 };
                    double[] snrOffset = new double[5];
                    double ampScale = 1.0;
                    double ampOffset = 0.0;
                    if (this.C3Session.SensorInfo.SystemInfo.InstrumentVersion >= 0x0899)
                    {
                        const double MAGIC_EPSILON = 0.0001;    // if an offset or scale is too small, use the defaults
                        // Each of the five beams reads its own scale and offset pair, and a stored
                        // value whose magnitude is at most MAGIC_EPSILON keeps the default.
                        double scale = (double)infoValues.Get("beamInfo[0].snrScale", "", 0x0C);
                        double offset = (double)infoValues.Get("beamInfo[0].snrOffset", "", 0x0C);
                        if (Math.Abs(scale) > MAGIC_EPSILON)
                            snrScale[0] = scale;
                        if (Math.Abs(offset) > MAGIC_EPSILON)
                            snrOffset[0] = offset;

                        scale = (double)infoValues.Get("beamInfo[1].snrScale", "", 0x0C);
                        offset = (double)infoValues.Get("beamInfo[1].snrOffset", "", 0x0C);
                        if (Math.Abs(scale) > MAGIC_EPSILON)
                            snrScale[1] = scale;
                        if (Math.Abs(offset) > MAGIC_EPSILON)
                            snrOffset[1] = offset;

                        scale = (double)infoValues.Get("beamInfo[2].snrScale", "", 0x0C);
                        offset = (double)infoValues.Get("beamInfo[2].snrOffset", "", 0x0C);
                        if (Math.Abs(scale) > MAGIC_EPSILON)
                            snrScale[2] = scale;
                        if (Math.Abs(offset) > MAGIC_EPSILON)
                            snrOffset[2] = offset;

                        scale = (double)infoValues.Get("beamInfo[3].snrScale", "", 0x0C);
                        offset = (double)infoValues.Get("beamInfo[3].snrOffset", "", 0x0C);
                        if (Math.Abs(scale) > MAGIC_EPSILON)
                            snrScale[3] = scale;
                        if (Math.Abs(offset) > MAGIC_EPSILON)
                            snrOffset[3] = offset;

                        scale = (double)infoValues.Get("beamInfo[4].snrScale", "", 0x0C);
                        offset = (double)infoValues.Get("beamInfo[4].snrOffset", "", 0x0C);
                        if (Math.Abs(scale) > MAGIC_EPSILON)
                            snrScale[4] = scale;
                        if (Math.Abs(offset) > MAGIC_EPSILON)
                            snrOffset[4] = offset;
                    }
                    else
                    {
                        // Older instruments first convert amplitude with this fixed offset and
                        // scale before the noise is subtracted.
                        ampOffset = 62.25;
                        ampScale = 1.1982;
                    }

                    // Read Signal Strength
                    this.Beams = Enumerable.Range(0, 4).Select(
                        i => new ProfileDataPerBeam(this.FlowSubsampleTable, subsampleIndex, i, ProfileFields.GetSingleFieldToLoad(ProfileFields.SignalStrength))
                    ).ToArray();

                    // Read noise level
                    var noise = (double[,])
                        DeviceFileData.GetTableFieldData<double>(
                            FlowTable,
                            "NoiseLevel",
                            (uint)subsampleIndex, 1, 5, "", Double.NaN);

                    // SNR = ((signal + ampOffset) / ampScale − beam noise) × snrScale + snrOffset.
                    // For example, a newer instrument with default values, signal 120 and noise 20
                    // gives (120 − 20) × 0.1 + 0 = 10.
                    this.Data = this.Beams.Select((b, bi) =>
                            b.FieldValues[ProfileFields.SignalStrength.FieldIndex].Select((v, vi) =>
                                new Point(((v + ampOffset) / ampScale - noise[0, bi]) * snrScale[bi] + snrOffset[bi],
                                        b.GetCellDepth(vi))
                            ).ToArray()
                    ).ToArray();

                    if (!isServiceModeEnabled && this.Data.Length >= 5)
                        this.Data[4] = null;

                    if (correctForSoundSpeedChange)
                    {
                        this.CorrectProfileForSoundSpeed(ref this.Data, subsampleIndex, isVelocity);
                    }

                        break;
                    }
                // Beam velocities of all five beams go through the sensor's transformation matrix,
                // and reverse flow flips their sign through the polarity multiplier.
                case Devices.ProfileDerivedData.DerivedDataType.VelocityXyz:
                    this.Beams = Enumerable.Range(0, 5).Select(i => new ProfileDataPerBeam(this.FlowSubsampleTable, subsampleIndex, i, ProfileFields.GetSingleFieldToLoad(ProfileFields.VelocityBeam))).ToArray();

                    double polarityMultiplier = 1.0;
                    if (reverseFlow)
                        polarityMultiplier = -1.0;

                    this.Data = Devices.ProfileDerivedData.GetVelocityXyz(this.Beams, Devices.ProfileDerivedData.GetTransformationMatrix(C3Session, polarityMultiplier));

                    if (correctForSoundSpeedChange)
                    {
                        CorrectProfileForSoundSpeed(ref Data, subsampleIndex, isVelocity);
                    }
                        break;
                case Devices.ProfileDerivedData.DerivedDataType.VelocityObs:
                    // Only beams 0 and 1 are read for this type.
                    this.Beams = Enumerable.Range(0, 2).Select(i => new ProfileDataPerBeam(this.FlowSubsampleTable, subsampleIndex, i, ProfileFields.GetSingleFieldToLoad(ProfileFields.VelocityBeam))).ToArray();
                    
                    double polarityMultiplier2 = 1.0;
                    if (reverseFlow)
                        polarityMultiplier2 = -1.0;
                    
                    this.Data = Devices.ProfileDerivedData.GetVelocityObs(this.Beams, Devices.ProfileDerivedData.GetTransformationMatrix(C3Session, polarityMultiplier2));

                    if (correctForSoundSpeedChange)
                    {
                        CorrectProfileForSoundSpeed(ref Data, subsampleIndex, isVelocity);
                    }
                    break;
                default:
                    throw new NotSupportedException();
            }
            // GoodCells is reallocated here because GetGoodCellsPerBeam writes into an existing
            // array.
            this.GoodCells = new ushort[4];
            GetGoodCellsPerBeam(FlowSubsampleTable, subsampleIndex);
        }

        /// <summary>
        /// Multiplies the depth (Y) of every point in beams 0 to 3 by the ratio of the given
        /// sample, leaving null beams and any later beam untouched. For example, a ratio of 1.02
        /// turns depth 2.0 into 2.04. Point is a value type, so each element is changed through the
        /// array index.
        /// </summary>
        private void CorrectProfileForSoundSpeed(ref Point[][] data, int sampleNumber, bool isVelocity)
        {
            for (int i = 0; i < 4; i++)
            {
                Point[] beam = data[i];
                if (beam == null)
                    continue;
                for (int j = 0; j < beam.GetLength(0); j++)
                {
                    data[i][j].Y = data[i][j].Y * this.SoundSpeedRatio[sampleNumber];
                }
            }
        }

        /// <summary>
        /// Reads NumberGoodCells from the UswFlow sub-sample for beams 0 to 3. The boxed value is
        /// unboxed straight to ushort, so any other stored type throws InvalidCastException.
        /// </summary>
        private void GetGoodCellsPerBeam(YdfTable subsamplesTable, int subsampleIndex)
        {
            const string subsample = "UswFlow";

            YdfSample subsampleData = subsamplesTable.get_Samples((uint)subsampleIndex).get_SubSamples(subsample);
            for (int bi = 0; bi < 4; bi++)
            {
                object val = subsampleData.ReadFieldEx("NumberGoodCells", (uint)bi, "", 6);
                this.GoodCells[bi] = (ushort)val;
            }
        }

        #endregion // Private Methods
    }
}
