using System;
using TalteVan.Framework.Tools;
using System.Collections.ObjectModel;
using System.Globalization;
using CALDAREX.Processing;
using TalteVan.Globals.Persistence;
using TalteVan.Units.MeasurementTypeImplementations;
using CALDAREX.SessionModel;
using static TalteVan.Framework.HardwareDriver.C4Lib.C4Helper;
using CALDAREX;

namespace TalteVan.Framework.Calculations
{
    /// <summary>
    /// This class provides extraction of, and conversion between, 
    /// various coordinate systems. For example, getting data from a
    /// session, seven beam solution extraction and coordinate conversions.
    /// </summary>
    public class RiverSystem
    {
        /// <summary>
        /// Construct a RiverSystem object for specific hardware from the ADCP session.
        /// </summary>
        /// <param name="session">The ADCP session to read from.</param>
        public RiverSystem(DataSession session) : this(ParseAdcpRawSessionInfo(session))
        {
        }
        /// <summary>
        /// Construct a RiverSystem object for specific hardware from the ADCP raw session info.
        /// </summary>
        /// <param name="rawSessionInfo">The ADCP raw session info.</param>
        public RiverSystem(PropertyBag rawSessionInfo)
        {
            // Always three beam sets; the instrument matrix layout below depends on this count.
            Beam2XyzMatrix = new Matrix[3];
            PropertyBag sensorConfiguration = rawSessionInfo.GetPropertyBag("SensorConfiguration");
            PropertyBag sensorConfigurationInfo = sensorConfiguration.GetPropertyBag("Info");

            GetHasCompassHasAccelerometer(sensorConfiguration, out bool hasCompass, out bool hasAccelerometer);

            HasCompass = hasCompass;
            HasAccelerometer = hasAccelerometer;

            // A matrix stored in the rivr file takes priority; beam angles are then not read at
            // all.
            if (sensorConfigurationInfo.ContainsValueWithUnits("BeamSetFrequenciesFromRivrFile", MeasurementTypes.Frequency) &&
                sensorConfigurationInfo.Contains("InstrumentMatrixFromRivrFile"))
            {
                BeamSetFrequencies = new ReadOnlyCollection<double>(sensorConfigurationInfo.GetValueWithUnitsArray("BeamSetFrequenciesFromRivrFile", MeasurementTypes.Frequency));

                InstrumentMatrix = sensorConfigurationInfo.GetDoubleArray("InstrumentMatrixFromRivrFile");

                for (int beamSetIndex = 0; beamSetIndex < Beam2XyzMatrix.Length; beamSetIndex++)
                {
                    Matrix transform = new Matrix(4, 4);
                    int k = 0;
                    for (int i = 0; i < 4; i++)
                    {
                        for (int j = 0; j < 4; j++)
                        {
                            // Row-major slice of 16 values per beam set; for example, set 2 starts
                            // at index 32.
                            transform[i, j] = InstrumentMatrix[k + (4 * 4) * (beamSetIndex)];
                            k = k + 1;
                        }
                    }

                    Beam2XyzMatrix[beamSetIndex] = transform;
                }

                // Returns early, so BeamSetFrequencies and InstrumentMatrix come straight from the
                // file values.
                return;
            }

            int[] beamCount = new int[3];
            float[][] beamElevations = new float[3][];
            float[][] beamAzimuths = new float[3][];
            PropertyBag beamSetInfo = sensorConfigurationInfo.GetPropertyBag("beamSetInfo");
            double[] sonarFrequencies = new double[beamElevations.Length];

            for (int beamSetIndex = 0; beamSetIndex < beamElevations.Length; beamSetIndex++)
            {
                // Beam set keys are culture-invariant index strings, so a comma decimal locale
                // cannot change them.
                PropertyBag beamSetInfoIndex = beamSetInfo.GetPropertyBag(beamSetIndex.ToString(NumberFormatInfo.InvariantInfo));
                PropertyBag beamElevation = beamSetInfoIndex.GetPropertyBag("beamElevation");
                PropertyBag beamAzimuth = beamSetInfoIndex.GetPropertyBag("beamAzimuth");
                sonarFrequencies[beamSetIndex] = beamSetInfoIndex.GetDouble("systemFrequency (Hz)");

                beamCount[beamSetIndex] = beamSetInfoIndex.GetInt("beamCount");
                beamElevations[beamSetIndex] = new float[beamCount[beamSetIndex]];
                beamAzimuths[beamSetIndex] = new float[beamCount[beamSetIndex]];

                // Sets with zero or one beam get an all-default 4x4 matrix, and the angle reads
                // are skipped.
                if (beamCount[beamSetIndex] <= 1)
                {
                    Beam2XyzMatrix[beamSetIndex] = new Matrix(4, 4); // single beam doesn't need transformation matrix
                    continue;
                }

                for (int beamIndex = 0; beamIndex < beamCount[beamSetIndex]; ++beamIndex)
                {
                    beamElevations[beamSetIndex][beamIndex] =
                        (float)beamElevation.GetDouble(beamIndex.ToString(NumberFormatInfo.InvariantInfo) + " (rad)");

                    beamAzimuths[beamSetIndex][beamIndex] =
                        (float)beamAzimuth.GetDouble(beamIndex.ToString(NumberFormatInfo.InvariantInfo) + " (rad)");
                }

                Beam2XyzMatrix[beamSetIndex] =
                    CoordinateSystems.SetupBeamToXyzMatrix(beamCount[beamSetIndex], beamElevations[beamSetIndex], beamAzimuths[beamSetIndex], SystemOrientation.Down);
            }

            // Flattened in the same row-major, 16-per-set order used when reading from the file,
            // so the two paths match.
            InstrumentMatrix = new double[4 * 4 * 3];
            for (int beamSetIndex = 0; beamSetIndex < Beam2XyzMatrix.Length; beamSetIndex++)
            {
                Matrix transform = Beam2XyzMatrix[beamSetIndex];
                int k = 0;
                for (int i = 0; i < 4; i++)
                {
                    for (int j = 0; j < 4; j++)
                    {
                        InstrumentMatrix[k + (4 * 4) * (beamSetIndex)] = transform[i, j];
                        k = k + 1;
                    }
                }
            }
            // Sets skipped as single beam still report their read frequency.
            BeamSetFrequencies = new ReadOnlyCollection<double>(sonarFrequencies);
        }

        /// <summary>
        /// Gets the raw array of the instrument matrix defined as a 4x4x3 array.
        /// <para>This array is in the same format as the InstrumentMatrix from the
        /// rivr file to make exporting to the rivr file easier without parsing.</para>
        /// The format is as follows:
        /// <para>Beam set 1, beam 1 4 elements (x, y, z, and w(used for some processing)).</para>
        /// <para>Beam set 1, beam 2 4 elements (x, y, z, and w(used for some processing)).</para>
        /// <para>Beam set 1, beam 3 4 elements (x, y, z, and w(used for some processing)).</para>
        /// <para>Beam set 1, beam 4 4 elements (x, y, z, and w(used for some processing)).</para>
        /// Then the same for Beam sets 2 and 3.
        /// </summary>
        public double[] InstrumentMatrix { get; }

        /// <summary>
        /// Gets the beam to Xyz matrix.
        /// </summary>
        public Matrix[] Beam2XyzMatrix { get;  }

        /// <summary>
        /// Gets the sonar frequencies array.
        /// </summary>
        public ReadOnlyCollection<double> BeamSetFrequencies { get; }

        /// <summary>
        /// Gets the value indicating whether the
        /// hardware has an accelerometer.
        /// </summary>
        public bool HasAccelerometer { get; }

        /// <summary>
        /// Gets a value indicating whether the 
        /// hardware has a compass.
        /// </summary>
        public bool HasCompass { get; }
    }
}
