/*
 * Runs one point velocity measurement at a fractional depth of a station and passes the result to
 * a caller-supplied save action. While the measurement is being prepared, the view shows probe
 * depth, tilt and diagnostics. ViewModelPropertyChanged then follows the view model through
 * starting and countdown, swapping in charts once a countdown exists and offering a stop button
 * after enough samples. When the mode reaches Done, ReviewData builds the measurement, runs the
 * calculations and opens a report. In that report, Redo replaces this view with a fresh one and
 * Accept saves.
 */
using System;
using System.Drawing;
using System.Linq;
using TalteVan.UI.FormsX;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Controls;
using TalteVan.UI.Views.DataCollectionConfiguration.DataCollectionSettings;
using TalteVan.UI.Views.Utilities.PressureSensor;
using TalteVan.UI.Views.Common;
using static TalteVan.UI.Views.Common.Reports;
using TalteVan.Framework;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Handheld;
using TalteVan.Localization;

namespace TalteVan.UI.Views.DataCollection.PointMeasurement
{
    public class PointMeasurementView : ViewWithModelBase<PointMeasurementViewModel>
    {
        private readonly DataFile _dataFile;
        private readonly Station _station;
        private readonly Action<Framework.Data.PointMeasurement, PointMeasurementDetails> _saveAction;
        private readonly double _fractionalDepth;
        private readonly double _stationTotalDepth;
        /// <summary>
        /// Top of the measurable water column. The probe's target depth is this value plus the
        /// fractional depth times the rest, e.g. 0.5 + 0.6 * (3.0 - 0.5) = 2.0.
        /// </summary>
        private readonly double _stationWaterSurfaceToBottomOfIceOrSlush; 

        private ProbeDepthControl _probeDepth;
        private TiltBubbleAndFlowDirectionControl _tiltBubbleAndFlowDirection;
        private DiagnosticsControl _diagnostics;
        private ScrollBox _chartsScrollBox;
        private Button _startButton;
        /// <summary>
        /// Shares the start button's frame and shows connecting or starting status in its place
        /// until the countdown begins.
        /// </summary>
        private Label _statusTextInButtonArea; 
        private Button _stopSamplingButton; 
            
        public PointMeasurementView(string title, double fractionalDepth, double stationTotalDepth, double stationWaterSurfaceToBottomOfIceOrSlush, DataFile dataFile, Station station,
                                                        Action<Framework.Data.PointMeasurement, PointMeasurementDetails> saveAction) : base(title)
        {
            // In UI test mode the constructor returns before storing its inputs, building controls
            // or assigning a view model.
            if (UITesting.IsInTestMode) { return; }
            var viewModel = new PointMeasurementViewModel();
            _dataFile = dataFile;
            _station = station;
            _saveAction = saveAction;
            _fractionalDepth = fractionalDepth;
            _stationTotalDepth = stationTotalDepth;
            _stationWaterSurfaceToBottomOfIceOrSlush = stationWaterSurfaceToBottomOfIceOrSlush;
            // This call must come before the view model is assigned, because
            // ViewModelPropertyChanged dereferences the controls it creates.
            InitializeComponent(viewModel);
            ViewModel = viewModel;
        }

        /// <summary>
        /// Creates every control up front. The chart scroll box is built hidden and not yet
        /// attached to the view. The start button is also hidden until a sample arrives during
        /// preparation. Clicking start hides it, clears the right soft button, shows the status
        /// label, drops focus and calls Start.
        /// </summary>
        public void InitializeComponent(PointMeasurementViewModel viewModel)
        {
            _chartsScrollBox = new ScrollBox(new Rectangle(0, UIConstants.DefaultScrollArea.Top, 242, UIConstants.DefaultScrollArea.Height)) {IsVisible = false};
            var index = 0;
            foreach (var item in viewModel.ChartFields)
            {
                _chartsScrollBox.AddChild(new FocusablePageWithChart(index++, new Rectangle(3, 3, 233, 153), item));
            }

            var drawingDisplayValue = AppSettings.WadingRod.GetDrawingDisplayValue(AppSettings.Units, _stationTotalDepth, _stationWaterSurfaceToBottomOfIceOrSlush, _fractionalDepth);

            double absoluteDepth = _stationWaterSurfaceToBottomOfIceOrSlush + (_fractionalDepth * (_stationTotalDepth - _stationWaterSurfaceToBottomOfIceOrSlush));

            FocusManager.Add(this.AddChild(_probeDepth = new ProbeDepthControl(drawingDisplayValue, absoluteDepth)));
            AddChild(_tiltBubbleAndFlowDirection = new TiltBubbleAndFlowDirectionControl(AppContext.DataCollectionModel.DataFile.Configuration.QualityControl.TiltAngleForWarning, AppContext.DataCollectionModel.DataFile.Configuration.QualityControl.VelocityAngleForWarning));
            AddChild(_diagnostics = new DiagnosticsControl());

            LeftSoftButton = this.AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage(@"Icons/Cancel.png"), (o, e) => View.Navigator.PopView()));
            RightSoftButton = this.AddChild(_startButton = new Button(Lang.HH_Other_Start, ButtonType.SoftRight, UIUtilities.LoadLocalImage(this, "Start.png"), (o, e) => 
                                                                                                                                                                {
                                                                                                                                                                    _startButton.IsVisible = false;
                                                                                                                                                                    RightSoftButton = null;
                                                                                                                                                                    _statusTextInButtonArea.IsVisible = true;
                                                                                                                                                                    FocusManager.FocusedControl = null;
                                                                                                                                                                    viewModel.Start();
                                                                                                                                                                }));
            _startButton.IsVisible = false;
            _stopSamplingButton = this.AddChild(new Button(Lang.HH_DataCollection_PointMeasurement_StopSampling, ButtonType.SoftRight, (o, e) =>
                                                                                                                                        { 
                                                                                                                                            viewModel.RequestStopSampling();
                                                                                                                                            RightSoftButton = null; 
                                                                                                                                        }) { IsVisible = false});
            _statusTextInButtonArea = AddChild(new Label(_startButton.Frame));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // Update Data Display
            if (UIUtilities.IsNullOrValue(propertyName, "TimeLeft") || 
                UIUtilities.IsNullOrValue(propertyName, "OperationMode"))
            {
                // Done is terminal: the view hides the status text, beeps and moves straight to
                // the review report.
                if (ViewModel.OperationMode == OperationMode.Done)
                {
                    _statusTextInButtonArea.IsVisible = false;
                    AppContext.HardwareManager.Beep(true);
                    ReviewData();
                }
                else
                {
                    // The status label and the stop button occupy the same soft-button area, so
                    // only one of them is visible at a time.
                    _statusTextInButtonArea.IsVisible = !_stopSamplingButton.IsVisible;
                    // A TimeLeft of int.MaxValue means no countdown yet. The label then reads
                    // connecting when the mode is Running and starting otherwise.
                    if (ViewModel.TimeLeft == int.MaxValue)
                    {
                        _statusTextInButtonArea.Text = ViewModel.OperationMode == OperationMode.Running ? Lang.HH_Other_Connecting : Lang.HH_Other_Starting;
                    }
                    else
                    {
                        _probeDepth.IsVisible = false;
                        _diagnostics.IsVisible = false;
                        // The chart box's IsVisible acts as a once-only guard, so the box is
                        // attached and its focusable pages are registered with the FocusManager a
                        // single time.
                        if (!_chartsScrollBox.IsVisible)
                        {
                            _chartsScrollBox.IsVisible = true;
                            AddChild(_chartsScrollBox);
                            foreach (var item in _chartsScrollBox.GetListOfChildren().OfType<IFocusableControl>()) { FocusManager.Add(item); }
                        }

                        if (_statusTextInButtonArea.IsVisible)
                        {
                            _statusTextInButtonArea.IsVisible = false;
                            _statusTextInButtonArea.Text = null;
                        }

                        _tiltBubbleAndFlowDirection.SetTimeLeft(ViewModel.TimeLeft);

                        // Stop is offered only after the collected sample count reaches the
                        // minimum averaging time, and it is promoted to the right soft button just
                        // once.
                        if (!_stopSamplingButton.IsVisible && ViewModel.Data.Count >= DataCollectionSettingsValidation.AveragingTime.MinValue)
                        {
                            _stopSamplingButton.IsVisible = true;
                            RightSoftButton = _stopSamplingButton;
                        }
                    }

                    NotifyChanged();
                }
            }

            // Update Diagnostics Display
            if (UIUtilities.IsNullOrValue(propertyName, "CurrentSample") || UIUtilities.IsNullOrValue(propertyName, "Diagnostics"))
            {
                // A live sample takes priority, and diagnostics are the fallback when no current
                // sample exists.
                var sample = (ISampleBase)ViewModel.CurrentSample ?? ViewModel.Diagnostics;
                if (sample != null)
                {
                    // The start button appears only while preparing, so it shows up once the probe
                    // delivers its first data.
                    _startButton.IsVisible = ViewModel.OperationMode == OperationMode.Preparing;
                    _statusTextInButtonArea.IsVisible = ViewModel.OperationMode == OperationMode.Running && !_stopSamplingButton.IsVisible;

                    _tiltBubbleAndFlowDirection.SetAccelerometerAndVelocity(sample.Sensors.Accelerometer, sample.Adv.Velocity);

                    // Need to determine if any warning conditions exist for the sample, which will turn on the beep
                    if (ViewModel.CurrentSample != null)
                    {
                        // Only a real current sample with a defined accelerometer reading can
                        // trigger the tilt warning beep; diagnostics alone never do.
                        if (!sample.Sensors.Accelerometer.IsUndefined)
                        {
                            // Calculate the tilt angle and beep if it reaches the warning threshold
                            double tiltAngle = FrameworkUtilities.ComputeTilt(sample.Sensors.Accelerometer);
                            if (tiltAngle >= AppContext.DataCollectionModel.DataFile.Configuration.QualityControl.TiltAngleForWarning)
                            {
                                AppContext.HardwareManager.Beep(true);
                            }
                        }
                    }
                }

                if (UIUtilities.IsNullOrValue(propertyName, "Diagnostics"))
                {
                    _diagnostics.SetData(ViewModel.Diagnostics, AppContext.ProbeCommunicator.GetProbeInfo());
                }
            }

            // Depth readings are applied only while the depth control is visible, which means
            // before the charts replace it.
            if (_probeDepth.IsVisible && UIUtilities.IsNullOrValue(propertyName, "ProbeDepth"))
            {
                _probeDepth.CurrentDepth = ViewModel.ProbeDepth;
            }
        }

        /// <summary>
        /// Needs at least one collected sample, because First() and Last() supply the start and end
        /// times and throw on an empty list.
        /// </summary>
        public void ReviewData()
        {
            var uniqueIdentifier = Guid.NewGuid();
            var deployment = new PointMeasurementDetails(
                uniqueIdentifier,
                AppContext.ProbeCommunicator.SamplingRate,
                ViewModel.Data,
                ViewModel.Diagnostics,
                FrameworkSettings.GetHandheldInfo(),
                ViewModel.ProbeInfo,
                AppContext.DataCollectionModel.DataFile.Configuration,
                FrameworkSettings.LastAirPressureOrNan,
                PressureSensorOperations.GetSiteLocationForRealtimePressureToDepthConversion());

            // The second argument is the depth from the probe to the bottom, e.g. (1 - 0.6) * (3.0
            // - 0.5) = 1.0.
            var newMeasurement = new Framework.Data.PointMeasurement(
                _fractionalDepth,
                (1 - _fractionalDepth) * (_stationTotalDepth - _stationWaterSurfaceToBottomOfIceOrSlush),
                ViewModel.Data.First().Time,
                ViewModel.Data.Last().Time,
                deployment,
                new HandheldInfoSummary(deployment.HandheldInfo.SoftwareVersion, AppSettings.WadingRod, AppSettings.Units));

            // Fills in the computed results on the measurement before the review report reads
            // them.
            CalculationsHelper.PointMeasurementCalculate(_dataFile, newMeasurement);

            var data = Reports.GetPointMeasurementReviewData(newMeasurement, AppContext.DataCollectionModel.DataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge);

            View.Navigator.PushPopupView(new ReportView(Lang.HH_DataCollection_PointMeasurement_Review_Title, data, ViewModel.ChartFields.Select(cf => new SimpleChartDisplayInfo(cf.Name, cf.Measurement, cf.MinRange, 0, cf.ElementNames, cf.Data)),
                                        Lang.SS_Common_Redo, false, UIUtilities.LoadGlobalImage(@"Icons/Redo.png"),
                                        Lang.SS_Common_Accept, UIUtilities.LoadGlobalImage(@"Icons/Ok.png"),
                                        button =>
                                        {
                                            // Redo pushes a fresh view built from the same inputs,
                                            // then removes the invisible view at index 1 from the
                                            // stack, and nothing is saved.
                                            if (button.IsLeft())
                                            {
                                                View.Navigator.PushPopupView(new PointMeasurementView(Title, _fractionalDepth, _stationTotalDepth, _stationWaterSurfaceToBottomOfIceOrSlush, _dataFile, _station, _saveAction), false);
                                                View.Navigator.RemoveInvisibleView(1);
                                            }
                                            else
                                            {
                                                // Accept pops the view before handing the
                                                // measurement and its details to the save action.
                                                View.Navigator.PopView();
                                                _saveAction(newMeasurement, deployment);
                                            }
                                        }));
        }
    }
}
