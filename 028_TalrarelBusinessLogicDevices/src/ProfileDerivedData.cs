/*
 * Loads one sample's per-beam profile data from a recorded device file. Each constructor first
 * moves to the nearest sample that has a profile. It then opens the file directly through a
 * Components3 session, reads the "flowData" and "FlowSubData" tables, and unloads them and closes
 * the session in a finally block. ProfileDerivedData turns one field into plot points per beam:
 * the value paired with the cell depth. The value is amplitude, SNR against noise, or velocity
 * rotated by a matrix built from the beam geometry. ProfileData keeps the raw values of the fields
 * the caller selects. When the workspace file holds a positive sound speed ratio, both classes
 * scale the loaded values by it before using them.
 */
namespace Talrarel.BusinessLogic.Devices
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;

    using Talrarel.Framework;
    using Talrarel.Framework.Units;
    using Talrarel.Globals.Data;
    using Talrarel.Globals.Localization;

    using Point = System.Windows.Point;

    /// <summary>
    /// Builds plot-ready profiles for a single sample, choosing the conversion by DerivedDataType;
    /// all properties are fixed once the constructor returns.
    /// </summary>
    public class ProfileDerivedData
    {
        /// <summary>
        /// Selects which field is loaded for each beam and how the constructor converts it into
        /// Data.
        /// </summary>
        public enum DerivedDataType
        {
            /// <summary>
            /// Signal strength per cell; instruments older than version 2201 are rescaled first.
            /// </summary>
            Amp,
            /// <summary>
            /// Signal strength minus that beam's noise level for the sample, divided by 10.
            /// </summary>
            Snr,
            /// <summary>
            /// Beam velocities of beams 0-3 converted through GetTransformationMatrix into four
            /// profiles.
            /// </summary>
            VelocityXyz,
            /// <summary>
            /// Beam velocities of beams 0 and 1 converted into two profiles.
            /// </summary>
            VelocityObs
        }

        /// <summary>
        /// Index of the sample actually used, which may differ from the index passed in when that
        /// sample has no profile.
        /// </summary>
        public int SampleIndex { get; private set; }

        public int SampleNumber { get; private set; }

        public DateTime SampleTime { get; private set; }

        // Read from table. Unit is M
        public double Depth { get; private set; }

        // In a two item array contains subsampleIndex and ProfileDataPerBeam for 5 Beam.
        // If TransformationDone is true then after profile is derived. Ex. from ADCP
        // coordinates to Flow Coordinates.
        // Read 'Talrarel.BusinessLogic.Devices.FileData.ProfileFields.AllProfileFields' to
        // learn about Beams[i].FieldValues[j] Index j value and field name and unit.
        public ProfileDataPerBeam[] Beams { get; private set; }

        /// <summary>
        /// Four entries for beams 0-3, copied from the BeamGoodCells row of the sample's first
        /// subsample and truncated to ushort.
        /// </summary>
        public ushort[] GoodCells { get; private set; }

        /// <summary>
        /// One point array per output profile, with X as the converted value and Y as the beam's
        /// cell depth. It has 5 arrays for Amp and Snr, where the fifth is null unless service mode
        /// is on. It has 4 arrays for VelocityXyz and 2 for VelocityObs.
        /// </summary>
        public Point[][] Data { get; private set; }

        /// <summary>
        /// A negative result from the nearest-sample search throws IOException with the no-profiles
        /// message before any file is opened; every later failure surfaces as a bare IOException.
        /// </summary>
        public ProfileDerivedData(DeviceFileData deviceFileData, int sampleIndex, ProfileDerivedData.DerivedDataType derivedDataType, bool isServiceModeEnabled)
        {
            sampleIndex = deviceFileData.FindIndexOfNearestSampleWithProfile(sampleIndex);
            if (sampleIndex < 0)
            {
                throw new IOException(Lang.Exceptions_Noprofiles);
            }

            this.SampleIndex = sampleIndex;
            this.SampleNumber = deviceFileData.SampleNumber[this.SampleIndex];
            this.SampleTime = deviceFileData.SampleTime[this.SampleIndex];

            // Sign factor fed into the transformation matrix: -1 when reverse flow is configured,
            // otherwise 1.
            double reverseFlow = 1;
            if (deviceFileData.DeviceConfiguration.FlowSettingsConfiguration.UseReverseFlow)
            {
                reverseFlow = -1;
            }

            // Per-beam profiles and good cells are read by subsample index, while Depth and
            // NoiseLevel are read by sample index.
            int subsampleIndex = deviceFileData.FistSubsampleIndex[this.SampleIndex];
            var c3Session = new Components3.YdfDataSessionClass();

            // Flow.ydf does not have a workspace project file. We cannot apply any corrections.
            if (!c3Session.OpenDirectFile(deviceFileData.FilePath, 0, null))
            {
                throw new IOException();
            }

            // The catch below replaces any exception raised in this block with an IOException that
            // carries no message or inner exception. This includes the ArgumentOutOfRangeException
            // for an unknown DerivedDataType.
            try
            {
                // Always apply SoundSpeedRatio to collected data. It is false when applying PC code.
                var soundSpeedRatio = 1d;
                // Only a workspace file with a positive SoundSpeedRatio enables correction. A
                // missing file, or a ratio of zero or less, leaves the ratio at 1 and skips the
                // multiplication.
                var doSoundSpeedCorrection = false;

                var cachedFileInfo = new RecordedFileInfo(deviceFileData.FilePath);
                if (cachedFileInfo.WorkspaceFile != null)
                {
                    var ssRatio = cachedFileInfo.WorkspaceFile.SoundSpeedRatio;
                    if (ssRatio > 0)
                    {
                        soundSpeedRatio = ssRatio;
                        doSoundSpeedCorrection = true;
                    }
                }

                Components3.YdfTable flowTable = null;
                var flowSubsampleTable = (Components3.YdfTable)null;
                // The finally releases both tables and the session even when reading fails; the
                // null checks cover a get_Tables call that throws before assignment.
                try
                {
                    // Receives a beam and its index; only the Snr branch uses the index, to pick
                    // that beam's noise column.
                    var processBeamProfilesFunc = default(Func<ProfileDataPerBeam, int, Point[]>);
                    flowTable = c3Session.get_Tables("flowData");
                    flowSubsampleTable = c3Session.get_Tables("FlowSubData");

                    // BeamInfo must hold at least five entries; a shorter array throws on indexing
                    // and ends up as IOException.
                    var endFileDataBuilderInfo = deviceFileData.DeviceConfiguration.BeamInfo;
                    var beam1SnrScale = endFileDataBuilderInfo[0].SnrScale;
                    var beam2SnrScale = endFileDataBuilderInfo[1].SnrScale;
                    var beam3SnrScale = endFileDataBuilderInfo[2].SnrScale;
                    var beam4SnrScale = endFileDataBuilderInfo[3].SnrScale;
                    var beam5SnrScale = endFileDataBuilderInfo[4].SnrScale;
                    var beam1SnrOffset = endFileDataBuilderInfo[0].SnrOffset;
                    var beam2SnrOffset = endFileDataBuilderInfo[1].SnrOffset;
                    var beam3SnrOffset = endFileDataBuilderInfo[2].SnrOffset;
                    var beam4SnrOffset = endFileDataBuilderInfo[3].SnrOffset;
                    var beam5SnrOffset = endFileDataBuilderInfo[4].SnrOffset;

                    // RT72 backward compatibility
                    var sensorVersion = c3Session.SensorInfo.SystemInfo.InstrumentVersion;
                    var ampScale = 1.0d;
                    var ampOffset = 0.0d;
                    // For versions below 2201 each amplitude v becomes (v + 62.25) / 1.1982. For
                    // example, a raw 0 gives about 51.95. Newer versions keep v, because the scale
                    // is 1 and the offset is 0.
                    if (sensorVersion < 2201)
                    {
                        ampScale = 1.1982d;
                        ampOffset = 62.25d;
                    }

                    // Reads one Depth value for this sample in the base length unit with NaN as
                    // the missing-value default, which is then stored as 0.
                    this.Depth = ((double[])DeviceFileData.GetTableFieldData<double>(flowTable, "Depth", (uint)sampleIndex, 1, 0, BaseUnits.Length.IqUnitName, double.NaN))[0];
                    if (double.IsNaN(this.Depth))
                    {
                        this.Depth = 0;
                    }

                    this.GoodCells = new ushort[4];
                    this.GoodCells[0] = (ushort)deviceFileData.BeamGoodCells[subsampleIndex, 0];
                    this.GoodCells[1] = (ushort)deviceFileData.BeamGoodCells[subsampleIndex, 1];
                    this.GoodCells[2] = (ushort)deviceFileData.BeamGoodCells[subsampleIndex, 2];
                    this.GoodCells[3] = (ushort)deviceFileData.BeamGoodCells[subsampleIndex, 3];
                    switch (derivedDataType)
                    {
                        case DerivedDataType.Amp:
                            this.Beams = Enumerable.Range(0, 5).Select(i => new ProfileDataPerBeam(flowSubsampleTable, subsampleIndex, i, ProfileFields.GetSingleFieldToLoad(ProfileFields.SignalStrength))).ToArray();
                            // Each cell index vi becomes a point whose X is the rescaled amplitude
                            // and whose Y is that beam's depth for cell vi.
                            processBeamProfilesFunc = (b, bi) => b.FieldValues[ProfileFields.SignalStrength.FieldIndex].Select((v, vi) => new Point((v + ampOffset) / ampScale, b.GetCellDepth(vi))).ToArray();
                            this.Data = this.Beams.Select(processBeamProfilesFunc).ToArray();

                            // Only 4 beams, ready for velocity.
                            if (!isServiceModeEnabled && this.Data.Length >= 5)
                            {
                                this.Data[4] = null;
                            }

                            break;
                        case DerivedDataType.Snr:
                            this.Beams = Enumerable.Range(0, 5).Select(i => new ProfileDataPerBeam(flowSubsampleTable, subsampleIndex, i, ProfileFields.GetSingleFieldToLoad(ProfileFields.SignalStrength))).ToArray();
                            // Reads one row of five noise values for the sample, one column per
                            // beam.
                            double[,] noise = (double[,])DeviceFileData.GetTableFieldData<double>(flowTable, "NoiseLevel", (uint)sampleIndex, 1, 5, "", double.NaN);
                            // The noise column is chosen by beam index. For example, a signal of
                            // 500 with noise 300 gives X = (500 - 300) / 10 = 20.
                            processBeamProfilesFunc = (b, bi) => b.FieldValues[ProfileFields.SignalStrength.FieldIndex].Select((v, vi) => new Point((v - noise[0, bi]) / 10, b.GetCellDepth(vi))).ToArray();
                            this.Data = this.Beams.Select(processBeamProfilesFunc).ToArray();

                            // Only 4 beams, ready for velocity.
                            if (!isServiceModeEnabled && this.Data.Length >= 5)
                            {
                                this.Data[4] = null;
                            }

                            break;
                        case DerivedDataType.VelocityXyz:
                            this.Beams = Enumerable.Range(0, 5).Select(i => new ProfileDataPerBeam(flowSubsampleTable, subsampleIndex, i, ProfileFields.GetSingleFieldToLoad(ProfileFields.VelocityBeam))).ToArray();
                            // Multiplies the first field array of every beam in place by the
                            // ratio, so for example 0.5 with ratio 1.02 becomes 0.51; this must
                            // happen before the matrix is applied.
                            if (doSoundSpeedCorrection)
                            {
                                foreach (var beam in this.Beams)
                                {
                                    if (beam.FieldValues[0] != null)
                                    {
                                        for (int profileIndex = 0; profileIndex < beam.FieldValues[0].Length; profileIndex++)
                                        {
                                            beam.FieldValues[0][profileIndex] *= soundSpeedRatio;
                                        }
                                    }
                                }
                            }

                            // The matrix is read from the still-open session, so this call has to
                            // stay inside the inner try before Close runs.
                            this.Data = GetVelocityXyz(this.Beams, GetTransformationMatrix(c3Session, reverseFlow));
                            break;
                        case DerivedDataType.VelocityObs:
                            this.Beams = Enumerable.Range(0, 5).Select(i => new ProfileDataPerBeam(flowSubsampleTable, subsampleIndex, i, ProfileFields.GetSingleFieldToLoad(ProfileFields.VelocityBeam))).ToArray();
                            // Same in-place sound speed scaling as the VelocityXyz branch, applied
                            // before the conversion.
                            if (doSoundSpeedCorrection)
                            {
                                foreach (var beam in this.Beams)
                                {
                                    if (beam.FieldValues[0] != null)
                                    {
                                        for (int profileIndex = 0; profileIndex < beam.FieldValues[0].Length; profileIndex++)
                                        {
                                            beam.FieldValues[0][profileIndex] *= soundSpeedRatio;
                                        }
                                    }
                                }
                            }

                            this.Data = GetVelocityObs(this.Beams, GetTransformationMatrix(c3Session, reverseFlow));
                            break;
                        default:
                            throw new ArgumentOutOfRangeException(nameof(derivedDataType));
                    }
                }
                finally
                {
                    flowTable?.Unload();
                    flowSubsampleTable?.Unload();
                    c3Session.Close();
                }
            }
            catch (Exception)
            {
                throw new IOException();
            }
        }

        /// <summary>
        /// Builds a 4x4 matrix from the elevation and azimuth of beams 0-3 in the sensor's Info
        /// structure. Rows 0 and 1 mix beams 0 and 1; rows 2 and 3 only have a diagonal entry for
        /// their own beam. All other entries stay 0.
        /// </summary>
        internal static double[,] GetTransformationMatrix(Components3.YdfDataSession c3Session, double reverseFlow)
        {
            var info = c3Session.SensorInfo.get_Structures("Info");
            var el = Math.Sin((double)info.Get("beamInfo[0].beamElevation", UnitString.Radians, (byte)Components3.FastArrayType.FAT_DOUBLE));
            var cel = Math.Cos((double)info.Get("beamInfo[0].beamElevation", UnitString.Radians, (byte)Components3.FastArrayType.FAT_DOUBLE));
            var ccos = Math.Cos((double)info.Get("beamInfo[0].beamAzimuth", UnitString.Radians, (byte)Components3.FastArrayType.FAT_DOUBLE));

            var fl = Math.Sin((double)info.Get("beamInfo[1].beamElevation", UnitString.Radians, (byte)Components3.FastArrayType.FAT_DOUBLE));
            var cfl = Math.Cos((double)info.Get("beamInfo[1].beamElevation", UnitString.Radians, (byte)Components3.FastArrayType.FAT_DOUBLE));
            var fcos = Math.Cos((double)info.Get("beamInfo[1].beamAzimuth", UnitString.Radians, (byte)Components3.FastArrayType.FAT_DOUBLE));

            // reverseFlow enters ox but not oy, so reverse flow flips the sign of row 0 and of
            // rows 2-3 while row 1 keeps its sign.
            var ox = reverseFlow * ((el * ccos * cfl) - (fl * fcos * cel));
            var oy = (cel * fl * fcos) - (cfl * el * ccos);

            var matrix = new double[4, 4];
            // Example: both elevations E with azimuths 0 and 180 give ox = 2·r·sinE·cosE. Then x =
            // r·(v0 - v1) / (2·sinE), where r is reverseFlow. A zero ox or oy yields infinite or
            // NaN entries rather than an exception.
            matrix[0, 0] = cfl / ox;
            matrix[0, 1] = -cel / ox;
            matrix[1, 0] = (fl * fcos) / oy;
            matrix[1, 1] = -(el * ccos) / oy;
            // Each of beams 2 and 3 gets reverseFlow / (sin(elevation) · cos(azimuth)), so its
            // converted velocity depends on its own beam only.
            for (int i = 2; i < 4; i++)
            {
                matrix[i, i] = reverseFlow / (Math.Sin((double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].beamElevation", UnitString.Radians, (byte)Components3.FastArrayType.FAT_DOUBLE)) * Math.Cos((double)info.Get("beamInfo[" + i.ToString(NumberFormatInfo.InvariantInfo) + "].beamAzimuth", UnitString.Radians, (byte)Components3.FastArrayType.FAT_DOUBLE)));
            }

            return matrix;
        }

        /// <summary>
        /// Converts the first four beams' velocity profiles into four profiles. Row i of the output
        /// is plotted against beam i's cell depths and has the length of beam i's profile.
        /// </summary>
        public static Point[][] GetVelocityXyz(ProfileDataPerBeam[] beams, double[,] transofmrationMatrix)
        {
            var beamVelocity = beams.Where((b, i) => i < 4).Select(b => b.FieldValues[ProfileFields.VelocityBeam.FieldIndex]).ToArray();
            var xyzVelocityProfiles = beamVelocity.Select(p => new double[p.Length]).ToArray();

            // Calculate beam12 velocity to xyz-1 and xyz-2 Systems.
            for (int i = 0; i < Math.Max(beamVelocity[0].Length, beamVelocity[1].Length); i++)
            {
                if ((i < beamVelocity[0].Length) && (i < beamVelocity[1].Length) && (double.IsNaN(beamVelocity[0][i]) == false) && (double.IsNaN(beamVelocity[1][i]) == false))
                {
                    for (int index = 0; index < 2; index++)
                    {
                        xyzVelocityProfiles[index][i] = (transofmrationMatrix[index, 0] * beamVelocity[0][i]) + (transofmrationMatrix[index, 1] * beamVelocity[1][i]);
                    }
                }
                else
                {
                    if (i < beamVelocity[0].Length)
                    {
                        xyzVelocityProfiles[0][i] = double.NaN;
                    }

                    if (i < beamVelocity[1].Length)
                    {
                        xyzVelocityProfiles[1][i] = double.NaN;
                    }
                }
            }

            // Calculate beam34 velocity to xyz-1, xyz-2 Systems.
            for (int index = 2; index < 4; index++)
            {
                for (int i = 0; i < beamVelocity[index].Length; i++)
                {
                    if (double.IsNaN(beamVelocity[index][i]) == false)
                    {
                        xyzVelocityProfiles[index][i] = transofmrationMatrix[index, index] * beamVelocity[index][i];
                    }
                    else
                    {
                        xyzVelocityProfiles[index][i] = double.NaN;
                    }
                }
            }

            // Convert profile xyz velocity profile to beam-depth points
            return xyzVelocityProfiles.Select((profileArray, arrayIndex) => profileArray.Select((d, iC) => new Point(d, beams[arrayIndex].GetCellDepth(iC))).ToArray()).ToArray();
        }

        /// <summary>
        /// Overwrites GoodCells[0..3] with NumberGoodCells read from the "UswFlow" subsample of the
        /// given subsample row; GoodCells must already be allocated.
        /// </summary>
        private void GetGoodCellsPerBeam(Components3.YdfTable subsamplesTable, int subsampleIndex)
        {
            var subSampleName = "UswFlow";
            var subSample = subsamplesTable.get_Samples((uint)subsampleIndex).get_SubSamples(subSampleName);
            for (int beamIndex = 0; beamIndex < 4; beamIndex++)
            {
                this.GoodCells[beamIndex] = (ushort)subSample.ReadFieldEx("NumberGoodCells", (uint)beamIndex, string.Empty, 6);
            }
        }

        /// <summary>
        /// Converts beams 0 and 1 using only row 0 of the matrix, each doubled. In the symmetric
        /// example above this gives r·v0/sinE and -r·v1/sinE. Each output profile keeps its own
        /// beam's length and cell depths.
        /// </summary>
        public static Point[][] GetVelocityObs(ProfileDataPerBeam[] beams, double[,] transofmrationMatrix)
        {
            var beamVelocity = beams.Where((b, i) => i < 2).Select(b => b.FieldValues[ProfileFields.VelocityBeam.FieldIndex]).ToArray();
            var obsVelocityProfiles = beamVelocity.Select(p => new double[p.Length]).ToArray();

            // Calculate beam12 velocity to obs1 and obs2 Systems.
            for (int i = 0; i < Math.Max(beamVelocity[0].Length, beamVelocity[1].Length); i++)
            {
                // A cell needs finite values in both beams; a NaN in either sets that cell to NaN
                // in both outputs.
                if ((i < beamVelocity[0].Length) && (i < beamVelocity[1].Length) && (double.IsNaN(beamVelocity[0][i]) == false) && (double.IsNaN(beamVelocity[1][i]) == false))
                {
                    obsVelocityProfiles[0][i] = transofmrationMatrix[0, 0] * beamVelocity[0][i] * 2;
                    obsVelocityProfiles[1][i] = transofmrationMatrix[0, 1] * beamVelocity[1][i] * 2;
                }
                else
                {
                    if (i < beamVelocity[0].Length)
                    {
                        obsVelocityProfiles[0][i] = double.NaN;
                    }

                    if (i < beamVelocity[1].Length)
                    {
                        obsVelocityProfiles[1][i] = double.NaN;
                    }
                }
            }

            return obsVelocityProfiles.Select((profileArray, arrayIndex) => profileArray.Select((d, iC) => new Point(d, beams[arrayIndex].GetCellDepth(iC))).ToArray()).ToArray();
        }
    }

    /// <summary>
    /// Loads the raw per-beam field values selected by fieldsToLoad for one sample, without
    /// converting them into points.
    /// </summary>
    public class ProfileData
    {
        public const int BeamCount = 5;

        public ProfileDataPerBeam[] Beams { get; private set; }

        public ushort[] GoodCells { get; private set; }

        public int SampleIndex { get; private set; }

        public int SampleNumber { get; private set; }

        public DateTime SampleTime { get; private set; }

        // Read from table. Unit is M
        public double Depth { get; private set; }

        /// <summary>
        /// fieldsToLoad needs one flag per entry of ProfileFields.AllProfileFields; a length
        /// mismatch throws ArgumentException before the file is opened.
        /// </summary>
        public ProfileData(DeviceFileData deviceFileData, int sampleIndex, bool[] fieldsToLoad)
        {
            if (fieldsToLoad.Length != ProfileFields.AllProfileFields.Count)
            {
                throw new ArgumentException();
            }

            // Moves to the nearest sample that has a profile; a negative result means the file has
            // none.
            sampleIndex = deviceFileData.FindIndexOfNearestSampleWithProfile(sampleIndex);
            if (sampleIndex < 0)
            {
                throw new IOException(Lang.Exceptions_Noprofiles);
            }

            this.SampleIndex = sampleIndex;
            this.SampleNumber = deviceFileData.SampleNumber[this.SampleIndex];
            this.SampleTime = deviceFileData.SampleTime[this.SampleIndex];

            int subsampleIndex = deviceFileData.FistSubsampleIndex[this.SampleIndex];
            var c3Session = new Components3.YdfDataSessionClass();

            // Flow.ydf does not have a workspace project file. We cannot apply any corrections.
            if (!c3Session.OpenDirectFile(deviceFileData.FilePath, 0, null))
            {
                throw new IOException();
            }

            // As in ProfileDerivedData, any failure inside this block is rethrown as a bare
            // IOException.
            try
            {
                // Always apply SoundSpeedRatio to collected data. It is false when applying PC code.
                var soundSpeedRatio = 1d;
                var doSoundSpeedCorrection = false;

                var cachedFileInfo = new RecordedFileInfo(deviceFileData.FilePath);
                if (cachedFileInfo.WorkspaceFile != null)
                {
                    var ssRatio = cachedFileInfo.WorkspaceFile.SoundSpeedRatio;
                    if (ssRatio > 0)
                    {
                        soundSpeedRatio = ssRatio;
                        doSoundSpeedCorrection = true;
                    }
                }

                Components3.YdfTable flowTable = null;
                var flowSubsampleTable = (Components3.YdfTable)null;
                try
                {
                    flowTable = c3Session.get_Tables("flowData");
                    flowSubsampleTable = c3Session.get_Tables("FlowSubData");

                    this.Depth = ((double[])DeviceFileData.GetTableFieldData<double>(flowTable, "Depth", (uint)sampleIndex, 1, 0, BaseUnits.Length.IqUnitName, double.NaN))[0];
                    if (double.IsNaN(this.Depth))
                    {
                        this.Depth = 0;
                    }

                    // Beam 4 has no entry; only beams 0-3 are copied from the first subsample's
                    // row.
                    this.GoodCells = new ushort[4];
                    this.GoodCells[0] = (ushort)deviceFileData.BeamGoodCells[subsampleIndex, 0];
                    this.GoodCells[1] = (ushort)deviceFileData.BeamGoodCells[subsampleIndex, 1];
                    this.GoodCells[2] = (ushort)deviceFileData.BeamGoodCells[subsampleIndex, 2];
                    this.GoodCells[3] = (ushort)deviceFileData.BeamGoodCells[subsampleIndex, 3];
                    // Loads all five beams with the same field selection, reading each beam's
                    // values from the subsample table.
                    this.Beams = Enumerable.Range(0, ProfileData.BeamCount).Select(i => new ProfileDataPerBeam(flowSubsampleTable, subsampleIndex, i, fieldsToLoad)).ToArray();
                    // Scales the first two field arrays of every beam in place by the ratio; a
                    // null array is skipped, so unloaded fields stay null.
                    if (doSoundSpeedCorrection)
                    {
                        foreach (var beam in this.Beams)
                        {
                            if (beam.FieldValues[0] != null)
                            {
                                for (int profileIndex = 0; profileIndex < beam.FieldValues[0].Length; profileIndex++)
                                {
                                    beam.FieldValues[0][profileIndex] *= soundSpeedRatio;
                                }
                            }

                            if (beam.FieldValues[1] != null)
                            {
                                for (int profileIndex = 0; profileIndex < beam.FieldValues[1].Length; profileIndex++)
                                {
                                    beam.FieldValues[1][profileIndex] *= soundSpeedRatio;
                                }
                            }
                        }
                    }
                }
                finally
                {
                    flowTable?.Unload();
                    flowSubsampleTable?.Unload();
                    c3Session.Close();
                }
            }
            catch (Exception)
            {
                throw new IOException();
            }
        }

        /// <summary>
        /// Overwrites GoodCells[0..3] with NumberGoodCells from the "UswFlow" subsample of the
        /// given row; GoodCells must be allocated before the call.
        /// </summary>
        private void GetGoodCellsPerBeam(Components3.YdfTable subsamplesTable, int subsampleIndex)
        {
            var subSampleName = "UswFlow";
            var subSample = subsamplesTable.get_Samples((uint)subsampleIndex).get_SubSamples(subSampleName);
            for (int beamIndex = 0; beamIndex < 4; beamIndex++)
            {
                this.GoodCells[beamIndex] = (ushort)subSample.ReadFieldEx("NumberGoodCells", (uint)beamIndex, string.Empty, 6);
            }
        }
    }
}
