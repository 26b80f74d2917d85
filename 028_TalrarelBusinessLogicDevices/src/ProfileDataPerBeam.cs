namespace Talrarel.BusinessLogic.Devices
{
    using Talrarel.Framework.Units;
    using System;
    using System.Linq;
    using Talrarel.Globals;


    /// <summary>
    /// Encapsulates all the profile data from a single beam from a specified profile.
    /// </summary>
    public class ProfileDataPerBeam
    {

        /// <summary>
        /// Ping type.
		/// </summary>
        public enum EPingMethod
        {
            Incoherent = 0,
            PulseCoherent = 1,
            Broadband = 2
        }
        /// <summary>
        /// The ping method of the profile.
        /// </summary>
        public EPingMethod PingMethod;
		/// <summary>
        /// Gets or sets the blanking distance.
        /// <para>This is the distance to the beginning of the first bin, in meters.</para>
        /// </summary>
        public double BlankingDistance { get; private set; }
        /// <summary>
        /// Gets or sets the bin size.
        /// </summary>
        /// <value>Bin size, in meters.</value>
        public double CellSize { get; private set; }

        /// <summary>
        /// Gets or sets the length of pulse transmitted.
        /// </summary>
        /// <value>The pulse length, in meters.</value>
        public double PulseLength { get; private set; }

        /// <summary>
        /// Gets or sets the pulse separation.
        /// </summary>
        /// <value>The pulse separation, in meters.</value>
        public double PulseSeparation { get; private set; }

        /// <summary>
        /// Gets or sets the number of pings averaged per ensemble.
        /// </summary>
        /// <value>Number of pings averaged per ensemble.</value>
        public double Pings { get; private set; }

        /// <summary>
        /// Gets or sets the maximum measurable velocity in flow.
        /// </summary>
        /// <value>Maximum measurable velocity in flow, in m/s.</value>
        public double VelAmbiguity { get; private set; }

        /// <summary>
        /// Gets or sets the number of bins (cells).
        /// </summary>
        /// <value>Number of bins.</value>
        public int CellCount { get; private set; }

        /// <summary>
        /// The depth of the center of the first cell.
        /// </summary>
        public double? DepthMin { get; private set; }

        /// <summary>
        /// The depth of the center of the last cell.
        /// </summary>
        public double? DepthMax { get; private set; }

        /// <summary>
        /// Gets or sets the sample values.
        /// </summary>
        /// <value>The sample values for each field. The first index is the fieldIndex. The second index is the cellIndex.</value>
        public double[][] FieldValues { get; private set; }

        /// <summary>
        /// The minimum value for each field set.
        /// </summary>
        public double?[] FieldMin { get; private set; }

        /// <summary>
        /// The maximum value for each field set.
        /// </summary>
        public double?[] FieldMax { get; private set; }

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="subsamplesTable">The SubSamples table (for the specified vertical velocity profile) read from an YDF.</param>
        /// <param name="subsampleIndex">The index of the subsample.</param>
        /// <param name="beamId">The beam number (e.g. 1, 2, 3, 4).</param>
        /// <param name="fieldsToLoad">An array of booleans indicating which fields to load.</param>
        public ProfileDataPerBeam(Components3.YdfTable subsamplesTable, int subsampleIndex, int beamId, bool[] fieldsToLoad)
        {
            // The array is sized by the largest FieldIndex rather than the field count, so the
            // indexes don't need to be contiguous. With indexes 0 to 3 it holds 4 slots. A slot
            // stays null when its field is not requested or has no column.
            FieldValues = new double[ProfileFields.AllProfileFields.Max(f => f.FieldIndex) + 1][];
            FieldMin = new double?[FieldValues.Length];
            FieldMax = new double?[FieldValues.Length];

            // Parse the beam-related fields.
            string samplesName = beamId == 4 ? "VB" : "PrfHeader-" + beamId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // Beam 4 uses the "VB" subsample, and beams 1 to 3 use "PrfHeader-<n>". The number is
            // formatted with the invariant culture so the key matches regardless of the current
            // culture.
            Components3.YdfSample sample = subsamplesTable.get_Samples((uint)subsampleIndex).get_SubSamples(samplesName);

            // The stored byte is cast straight to the enum. A value outside 0 to 2 gives an
            // unnamed EPingMethod and does not throw.
            PingMethod = (EPingMethod)Convert.ToByte(sample.ReadFieldEx("PingMethod", 0, "", Components3.eYdfFieldFormat.YDF_UINT8));
            BlankingDistance = (double)sample.ReadFieldEx("BlankingDistance", 0, LengthMeasurementType.Instance.BaseUnit.IqUnitName, Components3.eYdfFieldFormat.YDF_REAL64);
            CellSize = (double)sample.ReadFieldEx("CellSize", 0,  LengthMeasurementType.Instance.BaseUnit.IqUnitName, Components3.eYdfFieldFormat.YDF_REAL64);
            PulseLength = (double)sample.ReadFieldEx("PulseLength", 0, LengthMeasurementType.Instance.BaseUnit.IqUnitName, Components3.eYdfFieldFormat.YDF_REAL64);
            PulseSeparation = (double)sample.ReadFieldEx("PulseSeparation", 0, LengthMeasurementType.Instance.BaseUnit.IqUnitName, Components3.eYdfFieldFormat.YDF_REAL64);
            Pings = (double)sample.ReadFieldEx("Pings", 0, "", Components3.eYdfFieldFormat.YDF_REAL64);
            VelAmbiguity = (double)sample.ReadFieldEx("VelAmbiguity", 0, VelocityMeasurementType.Instance.BaseUnit.IqUnitName, Components3.eYdfFieldFormat.YDF_REAL64);
            
            // Parse the cell related fields.
            string bottomName = beamId == 4 ? "VbProfile" : "Profile-" + beamId.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // The burst table is chosen with the same rule as the header: beam 4 reads "VbProfile"
            // and other beams read "Profile-<n>". Its SampleCount is the number of cells.
            Components3.YdfTable burstsTable = subsamplesTable.get_BurstTables(bottomName).get_Bursts((uint)subsampleIndex);
            CellCount = (int)burstsTable.SampleCount;
            // A zero or negative cell size is replaced by half the pulse length. For example, a
            // 0.4 m pulse gives 0.2 m cells. This has to happen before any depth is computed.
            if (CellSize <= 0.0)
            {
                CellSize = PulseLength / 2.0;
            }

            // Load the table temporarily, if not already loaded.
            bool cleanupRequired = !burstsTable.Loaded;
            if (!burstsTable.Loaded)
            {
                burstsTable.Load();
            }
            
            try
            {
                // fieldsToLoad is indexed by position in AllProfileFields, so it needs at least
                // AllProfileFields.Count entries. A shorter array throws IndexOutOfRangeException.
                for (int fieldIndex = 0; fieldIndex < ProfileFields.AllProfileFields.Count; fieldIndex++)
                {
                    if (fieldsToLoad[fieldIndex])
                    {
                        var profileField = ProfileFields.AllProfileFields[fieldIndex];

                        // Two fields that share a FieldIndex would overwrite each other's values,
                        // so a second write to the same slot is rejected.
                        if (FieldValues[profileField.FieldIndex] != null)
                        {
                            throw new ArgumentException(Talrarel.Globals.Localization.Lang.Exceptions_Duplicatefieldindex);
                        }

                        // populate one of the four sample field sets.
                        Components3.YdfColumn col = burstsTable.GetColumn(profileField.NativeName, 0);
                        // When the table has no column for this field, the slot is left null, and
                        // FieldMin and FieldMax for it stay null too.
                        if (col != null)
                        {
                            FieldValues[profileField.FieldIndex] = (double[])col.ReadSafeArray(0, (uint)CellCount, profileField.UnitsNativeName);
                        }
                    }
                }
            }
            finally
            {
                // Cleanup.
                if (cleanupRequired)
                {
                    // This runs even if reading a column throws, so a temporarily loaded table
                    // never stays resident.
                    burstsTable.Unload();
                }
            }

            // Calculate min/max values (ignoring NaN).
            if (CellCount > 0)
            {
                DepthMin = GlobalUtilities.NaNDoubleToNullDouble(GetCellDepth(0));
                DepthMax = GlobalUtilities.NaNDoubleToNullDouble(GetCellDepth(CellCount-1));

                // NaN samples become null, and LINQ Min and Max over nullable doubles skip nulls.
                // So a field made entirely of NaN gives null rather than NaN.
                FieldMin = (from a in FieldValues select a == null ? null : a.Min(d => GlobalUtilities.NaNDoubleToNullDouble(d))).ToArray();
                FieldMax = (from a in FieldValues select a == null ? null : a.Max(d => GlobalUtilities.NaNDoubleToNullDouble(d))).ToArray();
            }
        }

        /// <summary>
        /// Gets the depth of the center of a cell.
        /// </summary>
        /// <param name="cellIndex">The zero-based index of the cell. The surface of the water is cellIndex -1.</param>
        /// <returns>The depth to the center of the cell.</returns>
        public double GetCellDepth(int cellIndex)
        {
            // depth = blanking + (cellIndex * cellSize) + (cellSize / 2));
            // Use fewer operators, to minimize rounding error.
            return BlankingDistance + ((double)cellIndex + 0.5) * CellSize;
        }
    }
}
