/*
 * Runs a cast through drift correction, conductivity despiking and binning, and defines
 * MatlabArray, the 1-based wrapper those steps share. ProcessSamples wraps the raw arrays and
 * calls PressureCorrectionLinear for corrected pressure, maximum depth and rate. It passes these
 * to FilterCtdData, hands everything to BinCtdData and copies the results back to plain arrays. A
 * cast that is too short or too shallow, or any exception on the way, returns false.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Talrarel.Globals.Processing
{
    public class SampleProcessing
    {
        public static bool ProcessSamples(
            double latitude, double altitude, double samplesPerSecond,
            int[] rawSampleNumber, double[] rawConductivity, double[] rawTemperature, double[] rawPressure,
            double[] rawHousingTemperature,
            out double[] downConductivity, out double[] downTemperature, out double[] downPressure,
            out double[] upConductivity, out double[] upTemperature, out double[] upPressure,
            out double[] processedConductivity, out double[] processedTemperature, out double[] processedPressure)
        {
            // The outputs are nulled first, so both early returns leave them all null.
            downConductivity = null;
            downTemperature = null;
            downPressure = null;
            upConductivity = null;
            upTemperature = null;
            upPressure = null;
            processedConductivity = null;
            processedTemperature = null;
            processedPressure = null;

            try
            {
                // It appears that this algorithm does not work well with less than 5 samples.  I arbitrarily chose 5 as the limit.
                if (rawSampleNumber.Length < 5)
                {
                    // Only the sample-number array's length is checked; shorter measurement arrays
                    // fail later with index exceptions and so also end as false.
                    return false;
                }

                const double minimumDepthInMeters = 0.025;
                const double minimumVelocityInMeterPerSecond = 0.3;
                const double filterMinimumDepthInMeters = 0.15;
                const double minimumDepthForDynamicCorrectionInMeter = 0.5;

                // Seconds per sample; PressureCorrectionLinear divides pressure steps by this
                // value to get the rate.
                var dt = 1.0/samplesPerSecond;

                // The MatlabArray constructor clones its input, so no processing step can change
                // the caller's raw arrays.
                var calculatedRawConductivity = new MatlabArray<double>(rawConductivity);
                var calculatedRawTemperature = new MatlabArray<double>(rawTemperature);
                var calculatedRawPressure = new MatlabArray<double>(rawPressure);
                var calculatedHousingTemperature = new MatlabArray<double>(rawHousingTemperature);

                MatlabArray<double> correctedPressure;
                double maximumDepth;
                int maxDepthSample;
                MatlabArray<double> dpdt;
                PressureCorrectionLinear.PerformCalculation(calculatedRawPressure, dt, minimumDepthInMeters,
                                                    out correctedPressure, out maximumDepth, out maxDepthSample, out dpdt);

                // A cast whose drift-corrected maximum never reaches half a meter is rejected
                // before filtering.
                if (maximumDepth < minimumDepthForDynamicCorrectionInMeter)
                {
                    return false;
                }

                var filteredConductivity = FilterCtdData.PerformCalculation(calculatedRawConductivity,
                                                                            correctedPressure, filterMinimumDepthInMeters,
                                                                            maxDepthSample);

                MatlabArray<double> downPressureMa;
                MatlabArray<double> processedTemperatureMa;
                MatlabArray<double> processedConductivityMa;
                MatlabArray<double> downTemperatureMa;
                MatlabArray<double> downConductivityMa;
                MatlabArray<double> upTemperatureMa;
                MatlabArray<double> upConductivityMa;
                // BinCtdData receives the corrected pressure, filtered conductivity, raw
                // temperature and housing temperature, plus the maximum depth, rate and thresholds
                // computed above.
                BinCtdData.PerformCalculation(correctedPressure, calculatedRawTemperature, filteredConductivity,
                                              calculatedHousingTemperature, maximumDepth, maxDepthSample,
                                              minimumVelocityInMeterPerSecond, minimumDepthInMeters, dpdt, 
                                              out downPressureMa, out processedTemperatureMa, out processedConductivityMa,
                                              out downTemperatureMa, out downConductivityMa,
                                              out upTemperatureMa, out upConductivityMa);

                // ToArray returns a fresh copy on every call, so the three pressure outputs taken
                // from downPressureMa are separate arrays with equal values.
                downConductivity = downConductivityMa.ToArray();
                downTemperature = downTemperatureMa.ToArray();
                downPressure = downPressureMa.ToArray();
                upConductivity = upConductivityMa.ToArray();
                upTemperature = upTemperatureMa.ToArray();
                upPressure = downPressureMa.ToArray();
                processedConductivity = processedConductivityMa.ToArray();
                processedTemperature = processedTemperatureMa.ToArray();
                processedPressure = downPressureMa.ToArray();
                return true;
            }
            catch (Exception)
            {
                // Catching every exception turns any failure in the steps above into a plain false
                // result.
                return false;
            }
        }
    }

    /// <summary>
    /// Fixed-size array indexed from 1 to Length; index 0 or Length + 1 throws
    /// IndexOutOfRangeException.
    /// </summary>
    public class MatlabArray<T>
    {
        private readonly T[] _values;

        // ReSharper disable once UnusedMember.Global
        public MatlabArray(int size)
        {
            _values = new T[size];
        }

        /// <summary>
        /// Fills every slot with the same value; a size of 0 gives an empty array.
        /// </summary>
        public MatlabArray(int size, T value)
        {
            _values = new T[size];
            for (var i = 0; i < size; i++)
            {
                _values[i] = value;
            }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public MatlabArray(T[] values)
        {
            // Takes a shallow copy, so the wrapper never shares its storage with the caller.
            _values = (T[])values.Clone();
        }

        // ReSharper disable once UnusedMember.Global
        public T[] ToArray()
        {
            // Returns a copy rather than the backing array, so callers cannot change the wrapper
            // through it.
            return (T[])_values.Clone();
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public int Length
        {
            get { return _values.Length; }
        }

        /// <summary>
        /// Index 1 maps to element 0, and Length maps to the last element.
        /// </summary>
        public T this[int index]
        {
            get { return _values[index - 1]; }
            set { _values[index - 1] = value; }
        }

        // ReSharper disable once MemberCanBePrivate.Global
        public MatlabArray<T> Clone()
        {
            // The constructor clones _values, so the copy has its own storage.
            return new MatlabArray<T>(_values);
        }
    }
}
