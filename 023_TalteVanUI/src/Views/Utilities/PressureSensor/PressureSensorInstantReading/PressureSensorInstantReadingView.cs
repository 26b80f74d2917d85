/*
 * Runs one pressure-sensor reading (calibration, instrument depth or total depth) and shows its
 * progress by reacting to the view model's InstantReadingStage. Start moves the stage to
 * Connecting, and each later stage change updates the message. On Done, when no done action was
 * given, the result is shown with a Close button. Otherwise the result is passed to the done
 * action after the view is popped, with a warning popup first for suspicious calibrations. An
 * overdue automatic calibration may be skipped with the Decimal key, which finishes with an
 * all-NaN result.
 */
using System;
using System.Drawing;
using System.Globalization;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Appearance;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Core;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.DataCollection.PointMeasurement;
using TalteVan.Units;
using MeasurementTypeImplementations = TalteVan.Units.MeasurementTypeImplementations;

namespace TalteVan.UI.Views.Utilities.PressureSensor.PressureSensorInstantReading
{
	public sealed class PressureSensorInstantReadingView : ViewWithModelBase<PressureSensorInstantReadingViewModel>
	{
		private readonly InstantReadingType _readingType;
		private readonly bool _isAutomaticallyTriggered;
		private Action<PressureSensorMeasurementDetails> _doneAction;
		private readonly bool _canSkip;
		private Label _message;
		private Label _skipLabel;
		private TiltBubbleAndFlowDirectionControl _tiltBubble;
		private bool _doneStateProcessed;

		public PressureSensorInstantReadingView(InstantReadingType readingType, bool isAutomaticallyTriggered, bool autoStart, Action<PressureSensorMeasurementDetails> doneAction)
			: base(readingType.GetViewTitle())
		{
			_readingType = readingType;
			_isAutomaticallyTriggered = isAutomaticallyTriggered;
			_doneAction = doneAction;
			// Skipping is offered only for a calibration the app started on its own, and only when
			// the framework settings allow it.
			_canSkip = _readingType == InstantReadingType.Calibration && _isAutomaticallyTriggered && FrameworkSettings.CanSkipPressureCalibration();

			InitializeComponent();

			ViewModel = new PressureSensorInstantReadingViewModel(_readingType);

			if (autoStart)
				Start();
		}

		/// <summary>
		/// The tilt bubble warns at the data file's tilt limit, or at 5 when no data file is open,
		/// and is hidden during calibration. The minutes shown in the skip hint are how far the
		/// last air reading is past the calibration period, rounded up: for example, a reading 70
		/// minutes old with a 60-minute period gives 10.
		/// </summary>
		private void InitializeComponent()
		{
			AddChild(_tiltBubble = new TiltBubbleAndFlowDirectionControl(AppContext.DataCollectionModel.DataFile == null ? 5 : AppContext.DataCollectionModel.DataFile.Configuration.QualityControl.TiltAngleForWarning, 999)
			{
				IsBubbleOnly = true,
				IsVisible = _readingType != InstantReadingType.Calibration
			});

			_message = AddChild(new Label(new Rectangle(10, 44, Frame.Width - 20, Frame.Height - 34 - 34 - 20))
			{
				Font = Fonts.GetFont(FontStyle.Bold),
				VerticalAlignment = VerticalAlignment.Top
			});

			if (_canSkip)
			{
				int minutesOverdue = (int)Math.Ceiling((DateTime.UtcNow - FrameworkSettings.LastAirPressureReading.Time - FrameworkSettings.AirPressureCalibrationPeriod).TotalMinutes);
				_skipLabel = AddChild(new Label(new Rectangle(0, Frame.Height - 34 - 35, Frame.Width, 35))
				{
					Text = Lang.HH_Utilities_PressureSensorInstantReading_Calibration_PressDecimalToSkip + " (" + minutesOverdue.ToString(NumberFormatInfo.InvariantInfo) + " " + MeasurementTypeImplementations.TimeSpanMeasurementType.MinuteUnit.Abbreviation + " " + Lang.HH_Utilities_PressureSensorInstantReading_Calibration_Overdue + ")",
					Color = Color.Red
				});
			}

			LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel,
				ButtonType.SoftLeft,
				delegate { ViewModel.InstantReadingStage = InstantReadingStage.Cancelled; }));
			RightSoftButton = AddChild(new Button(Lang.HH_Other_Start,
				ButtonType.SoftRight,
				delegate { Start(); }));
		}

		/// <summary>
		/// Hides Start and the skip hint so neither can be used once the reading has begun.
		/// </summary>
		private void Start()
		{
			ViewModel.InstantReadingStage = InstantReadingStage.Connecting;
			RightSoftButton.IsVisible = false;
			if (_skipLabel != null)
				_skipLabel.IsVisible = false;
		}

		public override bool HandleKeypadKey(KeypadKey key, KeypadKeyState state)
		{
			// A Decimal key press skips only while the hint is visible, that is before Start, and
			// only before Done has been handled.
			if (_canSkip && _skipLabel != null && _skipLabel.IsVisible && !_doneStateProcessed && key == KeypadKey.Decimal && state == KeypadKeyState.Down)
			{
				// The NaN pressure and water speed make the Done branch report Skip and finish
				// without the confirmation popup.
				ViewModel.Result = new PressureSensorMeasurementDetails(DateTime.MinValue, double.NaN, double.NaN, double.NaN, double.NaN, null, XyzData.UndefinedValue, double.NaN, null, double.NaN);
				ViewModel.InstantReadingStage = InstantReadingStage.Done;
				return true;
			}
			
			return base.HandleKeypadKey(key, state);
		}

		protected override void ViewModelPropertyChanged(string propertyName)
		{
			if (UIUtilities.IsNullOrValue(propertyName, "LastAccelerometer") && _tiltBubble.IsVisible && !ViewModel.LastAccelerometer.IsUndefined)
				_tiltBubble.SetAccelerometerAndVelocity(ViewModel.LastAccelerometer, XyzData.UndefinedValue);

			if (UIUtilities.IsNullOrValue(propertyName, "InstantReadingStage"))
			{
				switch (ViewModel.InstantReadingStage)
				{
					case InstantReadingStage.Preparing:
						_message.Text = (_isAutomaticallyTriggered && _readingType == InstantReadingType.Calibration ? Lang.HH_Utilities_PressureSensorInstantReading_Calibration_AutomaticallyTriggeredCalibrationMessages + "\r\n\r\n" : "") +
										_readingType.GetPrepareMessage();
						break;
					case InstantReadingStage.Connecting:
						_message.Text = Lang.HH_Other_Connecting;
						break;
					case InstantReadingStage.CollectingData:
						_message.Text = _readingType.GetDataCollectionMessage();
						break;
					case InstantReadingStage.Cancelled:
						_message.Text = Lang.SS_Common_Cancelled;
						View.Navigator.PopView();
						// The done action receives null on cancel and is cleared, so it runs at
						// most once from here.
						if (_doneAction != null)
						{
							_doneAction(null);
							_doneAction = null;
						}
						break;
					case InstantReadingStage.Done:
						// Repeated Done notifications do nothing after the first has been handled.
						if (_doneStateProcessed)
							break;
						_doneStateProcessed = true;

						// With no done action the view only displays the measured value and swaps
						// Cancel for a Close button.
						if (_doneAction == null)
						{
							switch (_readingType)
							{
								case InstantReadingType.Calibration:
									_message.Text = Measurements.Pressure.ConvertToDisplayUnitAndFormatWithUnitName(ViewModel.Result.Pressure);
									break;
								case InstantReadingType.InstrumentDepth:
									_message.Text = Measurements.Depth.ConvertToDisplayUnitAndFormatWithUnitName(ViewModel.Result.ComputedProbeDepth);
									break;
								case InstantReadingType.TotalDepth:
									_message.Text = Measurements.Depth.ConvertToDisplayUnitAndFormatWithUnitName(ViewModel.Result.ComputedTotalDepth);
									break;
							}
							LeftSoftButton.IsVisible = false;
							RightSoftButton = AddChild(new Button(Lang.SS_Common_Close,
								ButtonType.SoftRight,
								(a, b) => View.Navigator.PopView()));
						}
						else
						{
							bool shouldConfirm = false;
							bool nan = false;
							if (_readingType == InstantReadingType.Calibration)
							{
								nan = double.IsNaN(ViewModel.Result.Pressure);
								// A calibration is questioned when a previous air reading exists
								// from the last two hours, not in the future, and differs from the
								// new pressure by more than .1. For example, an hour-old 101.3
								// against a new 101.5 triggers it.
								shouldConfirm = !nan
										? FrameworkSettings.LastAirPressureReading != null &&
										  FrameworkSettings.LastAirPressureReading.Time > DateTime.UtcNow.AddHours(-2) &&
										  FrameworkSettings.LastAirPressureReading.Time < DateTime.UtcNow &&
										  Math.Abs(FrameworkSettings.LastAirPressureReading.Pressure - ViewModel.Result.Pressure) > .1
										: false;

								// A measurable water speed during calibration also triggers the
								// warning.
								shouldConfirm |= _readingType == InstantReadingType.Calibration && !double.IsNaN(ViewModel.Result.WaterSpeed);
							}

							_message.Text = nan ? Lang.SS_Common_Skip : Lang.SS_Common_Done;

							// Pops this view first, then hands the result to the done action.
							Action completeAction = () =>
							{
								View.Navigator.PopView();
								_doneAction(ViewModel.Result);
							};

							if (!shouldConfirm)
							{
								completeAction();
							}
							else
							{
								_message.Text = "";
								View.Navigator.PushPopupView(new MessageBox(Lang.HH_Utilities_PressureSensorInstantReading_Calibration_SuspiciousAirMeasurement,
									Lang.SS_Common_Warning,
									MessageBoxButtonType.ContinueRedo,
									MessageBoxButtonType.Continue,
									(sender, args) =>
									{
										if (args.ButtonType == MessageBoxButtonType.Continue)
										{
											completeAction();
											return;
										}

										// Redo replaces this view with a fresh one that starts at
										// once and reuses the same done action. It is marked as
										// not automatically triggered, so it offers no skip and no
										// automatic-calibration text.
										View.Navigator.PopView(false);
										View.Navigator.PushPopupView(new PressureSensorInstantReadingView(_readingType, false, true, _doneAction), false);
									}));
							}
						}

						break;
				}
			}
		}
	}
}
