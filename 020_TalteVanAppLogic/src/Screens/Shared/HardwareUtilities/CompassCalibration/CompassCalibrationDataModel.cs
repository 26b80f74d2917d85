/*
 * Gathers one instrument's compass calibration results and builds the three charts that show them:
 * pitch coverage, roll coverage and a polar error distribution. The public constructors all feed a
 * private one, whose optional arguments pick the source. Device calibration info wins if present,
 * then full calibration data; with neither, the model is an empty real-time one with undefined
 * ranges and a NaN error. Each chart layer keeps a reference back to this model and subscribes to
 * its PropertyChanged, watching SampleCount or CalibrationErrorExaggeration. Dispose disposes the
 * charts once.
 */
using TalteVan.Framework.Data;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;
using TalteVan.Units;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities.CompassCalibration
{
    public class CompassCalibrationDataModel : ModelBase, IDisposable
    {
        public CompassCalibrationDataModel(string instrumentSerialNumber)
            : this(instrumentSerialNumber, null, null)
        {
        }

        /// <summary>
        /// Reads the calibration info from the session through C4Helper and takes the session's
        /// serial number. This is the only constructor that can produce FromDevice data, and it
        /// does so whenever the helper returns info.
        /// </summary>
        public CompassCalibrationDataModel(AdcpSessionInfo adcpSessionInfo)
            : this(adcpSessionInfo.SystemInfo.SerialNumber, 
                   C4Helper.GetCompassCalibrationInfoFromAdcpSessionInfo(adcpSessionInfo, true), null)
        {
        }

        public CompassCalibrationDataModel(string instrumentSerialNumber, G4CompassMath.Calculations.CompassCalibration fullCalibrationData)
            : this(instrumentSerialNumber, null, fullCalibrationData)
        {
        }

        private CompassCalibrationDataModel(string instrumentSerialNumber, CompassCalibrationInfo compassCalibrationInfo, G4CompassMath.Calculations.CompassCalibration fullCalibrationData)
        {
            InstrumentSerialNumber = instrumentSerialNumber;

            if (compassCalibrationInfo != null)
            {
                DataType = CompassCalibrationDataType.FromDevice;
                CalibrationTime = compassCalibrationInfo.CalibrationTime;
                CalibrationDuration = compassCalibrationInfo.CalibrationDuration;
                MeanMagneticField = compassCalibrationInfo.MeanMagneticField;
                CalibrationError = compassCalibrationInfo.CalibrationError;
                CalibrationErrorDistribution = compassCalibrationInfo.CalibrationErrorDistribution;
                PitchRange = compassCalibrationInfo.PitchRange;
                RollRange = compassCalibrationInfo.RollRange;
                SampleCount = compassCalibrationInfo.SampleCount;
                // From device info only the ranges are taken, and the coverage maps receive them
                // together with GoodCoveragePoints through SetBandValues rather than point by
                // point.
                PitchCoverage.SetBandValues(PitchRange, CompassCalibrationCoverageMapLayer.GoodCoveragePoints);
                RollCoverage.SetBandValues(RollRange, CompassCalibrationCoverageMapLayer.GoodCoveragePoints);
            }
            else if (fullCalibrationData != null)
            {
                DataType = CompassCalibrationDataType.FullCalibrationData;
                var calStatistics = fullCalibrationData.MasterPass.Statistics;
                // SpecifyKind labels the stored time as UTC without shifting its value.
                CalibrationTime = DateTime.SpecifyKind(fullCalibrationData.CalibrationTime, DateTimeKind.Utc);
                CalibrationDuration = fullCalibrationData.CalibrationDuration;
                MeanMagneticField = calStatistics.MeanMagnitude;
                CalibrationError = calStatistics.CalErrorInDegrees;
                // For validation purposes
                CalibrationErrorDistribution = new ReadOnlyCollection<double>(fullCalibrationData.MagneticErrorCheckLine.CheckPlotPolyLineList.Select((p, ix) =>
                {
                    // Entry ix must be the error at heading ix × 10 degrees (0, 10, 20 and so on),
                    // which is the angle CompassCalibrationErrorLayer assigns to each index. Any
                    // mismatch raises IOException, and ToArray forces this check to run inside the
                    // constructor.
                    if (p.HeadingInDegrees != ix * 10)
                        throw new System.IO.IOException("Unexpected data");
                    return (double)p.ErrorInDegrees;
                }).ToArray());
                PitchRange = new Range(fullCalibrationData.TiltScore.PitchBandMinInDegrees, fullCalibrationData.TiltScore.PitchBandMaxInDegrees);
                RollRange = new Range(fullCalibrationData.TiltScore.RollBandMinInDegrees, fullCalibrationData.TiltScore.RollBandMaxInDegrees);
                // SampleCount counts the raw samples, while the coverage maps are filled from the
                // corrected heading, pitch and roll values, one point per entry in each map.
                SampleCount = fullCalibrationData.RawData.Count;
                foreach (var h in fullCalibrationData.CorrectedHpr)
                {
                    PitchCoverage.AddPoint(h.HeadingDeg, h.PitchDeg);
                    RollCoverage.AddPoint(h.HeadingDeg, h.RollDeg);
                }
            }
            else
            {
                // Real-time models start empty. Undefined ranges mean no good-band lines, and a
                // NaN error makes IsCalibrationGood false, because every comparison with NaN is
                // false.
                DataType = CompassCalibrationDataType.RealTime;
                CalibrationTime = DateTime.UtcNow;
                PitchRange = Range.Undefined;
                RollRange = Range.Undefined;
                CalibrationError = double.NaN;
            }
            // Fixed once at construction: an error of 0.3 gives true, while 0.5 or NaN gives
            // false.
            IsCalibrationGood = CalibrationError < 0.5;

            var pitchConfig = new ChartConfiguration(new AxisConfiguration(Lang.Parameters_System_Heading, true, Visibility.Visible, Visibility.Visible, Measurements.Angle, false, 30),
                                                     new AxisConfiguration(Lang.Parameters_System_Pitch, true, Visibility.Visible, Visibility.Visible, Measurements.Angle, false, 5),
                                                     null, false);
            // Heading from 0 to 360 and tilt from -90 to 90 match the extent the coverage layer
            // reports.
            PitchChart = new ChartModel(pitchConfig, IntSize.Zero, new Range(0, 360), new Range(-90, 90), new Range(0, 100));
            // Raw points are drawn only for real-time data; the layer gets this model instance so
            // it can follow SampleCount.
            PitchChart.AddLayer(new CompassCalibrationCoverageMapLayer(Lang.Parameters_System_Pitch, this, PitchCoverage, PitchRange,
                                                                       DataType == CompassCalibrationDataType.RealTime /* Draw data points */));
            
            var rollConfig = new ChartConfiguration(new AxisConfiguration(Lang.Parameters_System_Heading, true, Visibility.Visible, Visibility.Visible, Measurements.Angle, false, 30),
                                                    new AxisConfiguration(Lang.Parameters_System_Roll, true, Visibility.Visible, Visibility.Visible, Measurements.Angle, false, 5),
                                                    null, false);
            RollChart = new ChartModel(rollConfig, IntSize.Zero, new Range(0, 360), new Range(-90, 90), new Range(0, 100));
            RollChart.AddLayer(new CompassCalibrationCoverageMapLayer(Lang.Parameters_System_Roll, this, RollCoverage, RollRange,
                                                                      DataType == CompassCalibrationDataType.RealTime /* Draw data points */));

            var errorConfig = new ChartConfiguration(new AxisConfiguration(Lang.Calibration_ErrorDistribution, true, Visibility.Visible, Visibility.Visible, Measurements.Angle, false, 10000),
                                                     new AxisConfiguration("", false, Visibility.Visible, Visibility.Visible, (Measurement) null, false, 10000),
                                                     null, false);
            // The error layer computes its geometry from the renderer's width and height rather
            // than from these ranges.
            CalibrationErrorChart = new ChartModel(errorConfig, IntSize.Zero, new Range(100, 1000), new Range(100, 1000), new Range(0, 100));
            CalibrationErrorChart.AddLayer(new CompassCalibrationErrorLayer("", this));
        }

        public CompassCalibrationDataType DataType { get; }

        /// <summary>
        /// The instrument already holds a calibration, shown here as read from it.
        /// </summary>
        public bool IsPrecalibrated => DataType == CompassCalibrationDataType.FromDevice && CalibrationTime > TalteVan.Framework.FrameworkConstants.MinSensibleDate;
        public string InstrumentSerialNumber { get; }
        public DateTime CalibrationTime { get; }
        /// <summary>
        /// Only CalibrationDuration, SampleCount and CalibrationErrorExaggeration have setters, and
        /// all three go through SetProperty; every other value is fixed by the constructor.
        /// </summary>
        public TimeSpan CalibrationDuration { get => _calibrationDuration; set => SetProperty(ref _calibrationDuration, value); }
        public int SampleCount { get => _sampleCount; set => SetProperty(ref _sampleCount, value); }
        public double MeanMagneticField { get; }
        public double CalibrationError { get; }
        public ReadOnlyCollection<double> CalibrationErrorDistribution { get; }

        public Range PitchRange { get; }
        public Range RollRange { get; }

        /// <summary>
        /// Auto-property initializers run before the constructor body, so both maps exist by the
        /// time the constructor fills them and hands them to the layers.
        /// </summary>
        public CompassCalibrationCoverageMap PitchCoverage { get; } = new CompassCalibrationCoverageMap(90, 15, 5, null);

        public CompassCalibrationCoverageMap RollCoverage { get; } = new CompassCalibrationCoverageMap(90, 15, 5, null);

        public ChartModel PitchChart { get; }
        public ChartModel RollChart { get; }

        public ChartModel CalibrationErrorChart { get; }

        /// <summary>
        /// The error layer scales each error by this value before adding it to its circle radius.
        /// At the default of 100, an error of 0.2 pushes the curve 20 pixels outward. That layer
        /// listens for changes to this property.
        /// </summary>
        private double _calibrationErrorExaggeration = 100;
        public double CalibrationErrorExaggeration
        {
            get => _calibrationErrorExaggeration;
            set => SetProperty(ref _calibrationErrorExaggeration, value);
        }

        public bool IsCalibrationGood { get; }

        private bool _isDisposed;
        private TimeSpan _calibrationDuration;
        private int _sampleCount;

        /// <summary>
        /// Repeat calls return early through _isDisposed, and only the three charts are disposed
        /// here.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            PitchChart.Dispose();
            RollChart.Dispose();
            CalibrationErrorChart.Dispose();
        }
    }
}
