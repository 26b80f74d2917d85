/*
 * Builds the station-measurements screen for the in-progress station. The scroll box shows one
 * button per fractional depth still to measure, or a depth text box and an add button for vertical
 * velocity curve methods, plus a Done button. The soft-right menu holds tools and one discard
 * entry per recorded depth. RecreatePointMeasurementButtons rebuilds both from
 * AppContext.DataCollectionModel.InProgressStation after every add, discard or velocity-method
 * change. During each rebuild it resets and may set _singleMeasurementAction and
 * _doneAndReviewAction, which the Automatically... methods invoke so callers and measurement
 * callbacks can move on without a key press.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Validation;
using TalteVan.UI.Views.DataCollection.PointMeasurement;
using TalteVan.UI.Views.Utilities.PressureSensor;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.Utilities.AutomatedBeamCheck;
using TalteVan.UI.Views.DataCollection.Discharge.SupplementalData;
using TalteVan.UI.Views.DataCollectionConfiguration;
using TalteVan.Framework.Configuration;
using TalteVan.Framework;
using TalteVan.Framework.FlowCalculations;

namespace TalteVan.UI.Views.DataCollection.Discharge.EditStation
{
	using PointMeasurement = TalteVan.Framework.Data.PointMeasurement;

	public class StationMeasurementsView : ViewWithModelBase<StationMeasurementsViewModel>
	{
		/// <summary>
		/// Holds the measurement, text box, label and Done controls; emptied and refilled on every
		/// rebuild.
		/// </summary>
		private ScrollBox _scrollBox;
		/// <summary>
		/// Only created in the vertical-velocity-curve branch when no fixed depths are missing;
		/// ViewModelPropertyChanged checks it for null because other layouts never create it.
		/// </summary>
		private TextBox _instrumentDepth;
		/// <summary>
		/// Set only when exactly one depth is missing and the velocity method has exactly one valid
		/// depth; it is then the same action as pressing that button.
		/// </summary>
		private Action _singleMeasurementAction;
		/// <summary>
		/// Holds the Done action when Done is shown and the method is not BottomTrackVelocity; null
		/// otherwise, so automatic navigation does nothing.
		/// </summary>
		private Action _doneAndReviewAction;
		/// <summary>
		/// Once the user answers No to the unusual-profile warning, Done skips the warning for the
		/// rest of this view's life.
		/// </summary>
		private bool _unusualPointTwoPointSixProfileFixDeclined = false;
		/// <summary>
		/// Static, so the preference survives across instances of this view; its starting value 0
		/// favours the missing depth nearest 0.
		/// </summary>
		private static double _lastFractionalDepthClicked;
		/// <summary>
		/// The EditStationView that opened this view; its velocity method is switched when the user
		/// accepts the unusual-profile change.
		/// </summary>
		readonly EditStationView _editStationView;

		/// <summary>
		/// The title comes from a static method because it is needed before the instance exists;
		/// the first rebuild inside InitializeComponent reads only AppContext, and ViewModel is
		/// used later from click handlers.
		/// </summary>
		public StationMeasurementsView(EditStationView editStationView) : base(GetTitle())
		{
			_editStationView = editStationView;
			
			InitializeComponent();

			ViewModel = new StationMeasurementsViewModel();
		}

		/// <summary>
		/// Does nothing when the last rebuild did not leave a single-measurement action.
		/// </summary>
		public void AutomaticallyNavigateToSingleMeasurement()
		{
			if (_singleMeasurementAction != null)
				_singleMeasurementAction();
		}

		/// <summary>
		/// Does nothing when the last rebuild showed no Done button or the method is
		/// BottomTrackVelocity.
		/// </summary>
		public void AutomaticallyNavigateToDoneAndReview()
		{
			if (_doneAndReviewAction != null)
				_doneAndReviewAction();
		}

		/// <summary>
		/// Shows the station location converted to the display unit with its unit name.
		/// </summary>
		private static string GetTitle()
		{
			return Localization.Lang.HH_DataCollection_StationMeasurements_Title
					+ " ("
					+ Localization.Lang.HH_DataCollection_StationMeasurements_Title_Location
					+ " "
					+ EditStationValidation.LocationValidation.ConvertToDisplayUnitAndFormatWithUnitName(AppContext.DataCollectionModel.InProgressStation.Location)
					+ ")";
		}

		/// <summary>
		/// Menu must exist before the rebuild, which fills it; Previous pops this view and
		/// refreshes the point list of the EditStationView that is then on top.
		/// </summary>
		public void InitializeComponent()
		{
			_scrollBox = AddChild(new ScrollBox());
			LeftSoftButton = AddChild(new Button(Localization.Lang.SS_Common_Previous, ButtonType.SoftLeftWithArrow, (a, b) =>
			{
				Navigator.PopView();
				((EditStationView)Navigator.TopView).ViewModel.UpdatePointMeasurementsListFromGlobalStationModel();
			}));
			Menu = new Menu(this, ButtonType.SoftRight);
			RecreatePointMeasurementButtons();
		}

		/// <summary>
		/// Rebuilds the whole screen and menu from the current station, so it must be called after
		/// any change to its point measurements or velocity method.
		/// </summary>
		private void RecreatePointMeasurementButtons()
		{
			// Cleared first so actions from an earlier layout never outlive it; they are set again
			// below only when their conditions hold.
			_singleMeasurementAction = null;
			_doneAndReviewAction = null;

			//Delete all buttons inside scrollbox
			foreach (Control control in _scrollBox.GetListOfChildren())
			{
				// Focusable children are removed from the focus manager as well as from the scroll
				// box, so focus cannot move to a deleted button.
				IFocusableControl focusableControl = control as IFocusableControl;
				if (focusableControl != null)
					FocusManager.Remove(focusableControl);
				_scrollBox.RemoveChild(control);
			}
			// Supplies the Y position and shortcut key for each row in turn.
			ControlPositionIncrementer menuPositionIncrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);

			bool hasVerticalVelocityCurve = AppContext.DataCollectionModel.InProgressStation.VelocityMethod.IsVerticalVelocityCurve();
			double[] missingFractionalPointMeasurements = StationHelper.GetMissingFractionalPointMeasurements(
				AppContext.DataCollectionModel.InProgressStation,
				AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation,
				hasVerticalVelocityCurve);
			double[] validFractionalDepths = AppContext.DataCollectionModel.InProgressStation.VelocityMethod.GetFractionalDepthsForVelocityMethod();

			if (missingFractionalPointMeasurements.Any())
			{
				// With a pressure sensor the last missing depth gets focus; otherwise the nearest
				// to the last clicked depth, with ties keeping the earlier one because the compare
				// is strict. Example: missing {0.2, 0.8}, last clicked 0.6: distances 0.4 and 0.2,
				// so 0.8 gets focus.
				double fractionalDepthToFocus = missingFractionalPointMeasurements[0];

				if (FrameworkSettings.UsePressureSensor)
					fractionalDepthToFocus = missingFractionalPointMeasurements.Last();
				else
				{
					for (int i = 1; i < missingFractionalPointMeasurements.Length; i++)
						if (Math.Abs(_lastFractionalDepthClicked - missingFractionalPointMeasurements[i]) < Math.Abs(_lastFractionalDepthClicked - fractionalDepthToFocus)) //Prefer the depth closest to the last one measured
							fractionalDepthToFocus = missingFractionalPointMeasurements[i];
				}

				foreach (double fractionalDepth in missingFractionalPointMeasurements)
				{
					Func<PointMeasurement, bool> filterIfFractionalDepthIsReplicateMeasurement = null;
					{
						//Cached copy of the loop value for the closures below
						double fractionalDepthCached = fractionalDepth;

						string buttonLabel = GetMeasurementDepthLabel(fractionalDepthCached);

						if (AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.ISO748)
						{
							// Under ISO748 the count is the points already at this exact depth
							// plus the one about to be taken, and the total is rounded up to even.
							// Example: 0 existing gives "1 of 2", 1 gives "2 of 2", 2 gives "3 of
							// 4".
							int measurementCount = 1 + AppContext.DataCollectionModel.InProgressStation.PointMeasurements.Count(filterIfFractionalDepthIsReplicateMeasurement = (PointMeasurement pm) => pm.FractionalDepth == fractionalDepthCached);
							buttonLabel += " [" + measurementCount.ToString(CultureInfo.InvariantCulture) + " " + Localization.Lang.HH_DataCollection_StationMeasurements_Of + " " + (measurementCount + ((measurementCount % 2 == 0) ? 0 : 1)).ToString(CultureInfo.InvariantCulture) + "]";
						}

						// Kept as one action so automatic navigation and a key press run the same
						// path.
						Action buttonClickAction = new Action(delegate
						{
							// Recorded on click, before calibration or measuring, so the next
							// rebuild focuses the depth nearest this one.
							_lastFractionalDepthClicked = fractionalDepthCached;

							PressureSensorOperations.CalibratePressureSensorIfRequired(true, () =>
								{
									// The measurement popup is pushed from the calibration
									// callback; it gets the fraction, total depth and ice or slush
									// offset, and reports back through the delegate below.
									Navigator.PushPopupView(new PointMeasurementView(GetMeasurementDepthViewTitle(fractionalDepthCached),
										fractionalDepthCached,
										StationHelper.GetLastDepth(AppContext.DataCollectionModel.InProgressStation),
										StationHelper.GetWaterSurfaceToBottomOfIceOrSlush(AppContext.DataCollectionModel.InProgressStation),
										AppContext.DataCollectionModel.DataFile,
										AppContext.DataCollectionModel.InProgressStation,
										delegate(PointMeasurement pointMeasurement, PointMeasurementDetails pointMeasurementDetails)
										{
											// Order matters: raw data is saved, the point added,
											// then the rebuild sets a fresh Done action only if no
											// depths remain, so the automatic navigation below
											// fires only when the station is complete.
											using (new SlowOperation())
											{
												//Save the raw bin data
												AppContext.DataCollectionModel.PointMeasurementsSaveData(pointMeasurementDetails);

												AppContext.DataCollectionModel.InProgressStationAddPointMeasurement(pointMeasurement);
												RecreatePointMeasurementButtons();

												//Navigate up to Done & Review if the automatic 'Measure' buttons are gone after clicking on one of them
												AutomaticallyNavigateToDoneAndReview();
											}
										})
									);
								}
							);
						});

						// Each depth button gets the next row position and shortcut key.
						Button button = _scrollBox.AddChild(new Button(buttonLabel, ButtonType.Large, menuPositionIncrementer.ControlY, menuPositionIncrementer.ShortcutKey,
							delegate(object sender, EventArgs args)
							{
								buttonClickAction();
							})
						);
						FocusManager.Add(button);

						//Focus the button of the preferred depth
						if (fractionalDepth == fractionalDepthToFocus)
							FocusManager.FocusedControl = button;

						//Only a single depth to measure: remember its action for automatic navigation
						if (missingFractionalPointMeasurements.Length == 1 && validFractionalDepths != null && validFractionalDepths.Length == 1)
							_singleMeasurementAction = buttonClickAction;
					}
					
					menuPositionIncrementer.Increment();
				}
			}
			else
			{
				// All depths measured for a fixed-depth method: show a completion message and skip
				// three rows so Done sits lower.
				if (!hasVerticalVelocityCurve)
				{
					_scrollBox.AddChild(new Label(new Rectangle(10, 10, (_scrollBox.Frame.Width - 20), (_scrollBox.Frame.Height - 66)))
						{
							Text = Localization.Lang.HH_DataCollection_StationMeasurements_AllMeasurementsCompleted,
							VerticalAlignment = VerticalAlignment.Top,
						}
					);

					//Bump the Controly to be left over the bottom for the 'Done' button
					menuPositionIncrementer.IncrementPositionOnly();
					menuPositionIncrementer.IncrementPositionOnly();
					menuPositionIncrementer.IncrementPositionOnly();
				}
				else
				{
					// The text box writes into ViewModel.InstrumentDepth on change;
					// ViewModelPropertyChanged handles the opposite direction.
					FocusManager.Add(_scrollBox.AddChild(_instrumentDepth = new TextBox(StationMeasurementsValidation.InstrumentDepthValidation, menuPositionIncrementer.ControlY, 0, (a, b) => { ViewModel.InstrumentDepth = _instrumentDepth.Value; })));
					menuPositionIncrementer.Increment();

					FocusManager.Add(_scrollBox.AddChild(new Button(Localization.Lang.HH_DataCollection_StationMeasurements_AddNewPointMeasurement, ButtonType.Large, menuPositionIncrementer.ControlY, 0, (a, b) =>
					{
						// A non-null result means invalid input: the error is shown and nothing is
						// measured.
						IValidationResult validationResult = ViewModel.ValidateInput();
						if (validationResult != null)
						{
							SetErrorControl(validationResult);
						}
						else
						{
							PressureSensorOperations.CalibratePressureSensorIfRequired(true, () =>
								{
									// Same flow as the fixed-depth buttons, but the fraction is
									// the validated entered depth, and _lastFractionalDepthClicked
									// is not updated.
									Navigator.PushPopupView(new PointMeasurementView(GetMeasurementDepthViewTitle(ViewModel.ValidatedInstrumentDepth),
										ViewModel.ValidatedInstrumentDepth,
										StationHelper.GetLastDepth(AppContext.DataCollectionModel.InProgressStation),
										StationHelper.GetWaterSurfaceToBottomOfIceOrSlush(AppContext.DataCollectionModel.InProgressStation),
										AppContext.DataCollectionModel.DataFile,
										AppContext.DataCollectionModel.InProgressStation,
										delegate(PointMeasurement pointMeasurement, PointMeasurementDetails pointMeasurementDetails)
										{
											using (new SlowOperation())
											{
												//Save the raw bin data
												AppContext.DataCollectionModel.PointMeasurementsSaveData(pointMeasurementDetails);

												AppContext.DataCollectionModel.InProgressStationAddPointMeasurement(pointMeasurement);
												RecreatePointMeasurementButtons();

												//Navigate up to Done & Review if the automatic 'Measure' buttons are gone after clicking on one of them
												AutomaticallyNavigateToDoneAndReview();
											}
										})
									);
								}
							);
						}
					})));
					menuPositionIncrementer.Increment();

					//Bump the Controly to be left over the bottom for the 'Done' button
					menuPositionIncrementer.IncrementPositionOnly();
				}

				// Done is offered when fixed-depth measuring is finished, or for a vertical curve
				// once at least one point exists.
				if (!hasVerticalVelocityCurve || AppContext.DataCollectionModel.InProgressStation.PointMeasurements.Any())
				{
					Action doneButtonAction = () =>
					{
						// Completes the station and reopens it from the station list.
						Action openEditStationView = () =>
						{
							using (new SlowOperation())
							{
								//Update the GPS to the best estimate
								if (FrameworkSettings.GpsMode == GpsMode.Averaging)
								{
									// Only when the view under this one is an EditStationView for
									// a station not yet in the data file; a null best estimate
									// keeps the current GPS, and the station is saved before
									// completion.
									EditStationView gpsView = Navigator.UnderTopView as EditStationView;
									if (gpsView != null && !gpsView.ViewModel.StationPresentInDataFile)
									{
										gpsView.ViewModel.Gps = gpsView.ViewModel.GpsAveraging.GetBestEstimate() ?? gpsView.ViewModel.Gps;
										AppContext.DataCollectionModel.InProgressStation.Gps = gpsView.ViewModel.Gps;
										AppContext.DataCollectionModel.InProgressStationSave();
									}
								}

								AppContext.DataCollectionModel.InProgressStationComplete();
								// Assumes the view left on top is DischargeDataCollectionView; the
								// cast fails otherwise.
								Navigator.PopView(true, 2); //Go back to the first view of the station card - simulates as if the station was opened from outside (not in progress)
								((DischargeDataCollectionView)Navigator.TopView).OpenSelectedStation(true);
							}
						};

						// Warns only if not declined before, the method is
						// FourTenthsPointSixProfile, and the flow check reports an unusual
						// profile.
						if (!_unusualPointTwoPointSixProfileFixDeclined && AppContext.DataCollectionModel.InProgressStation.VelocityMethod == VelocityMethod.FourTenthsPointSixProfile
							&& FlowCalculationsUtil.CheckStationHasUnusualPointTwoPointEightProfile(AppContext.DataCollectionModel.InProgressStation))
						{
							Navigator.PushPopupView(new MessageBox(
								Localization.Lang.HH_DataCollection_StationMeasurements_UnusualPointTwoPointEightProfileDetected,
								Localization.Lang.SS_Common_Warning,
								MessageBoxButtonType.Yes,
								MessageBoxButtonType.No,
								delegate(object sender, MessageBoxEventArgs e)
								{
									// No: the declined flag makes the re-run Done action go
									// straight to completion, since the action is stored for this
									// method.
									if (e.ButtonType == MessageBoxButtonType.No)
									{
										_unusualPointTwoPointSixProfileFixDeclined = true;
										AutomaticallyNavigateToDoneAndReview();
									}
									else
									{
										// Yes: the method becomes
										// FourTenthsPointSixAndPointEightProfile on both the edit
										// view model, chosen by station type, and the station,
										// which is saved and rebuilt.
										if (_editStationView.ViewModel.StationType == StationType.OpenWater)
											_editStationView.ViewModel.OpenWaterVelocityMethod = VelocityMethod.FourTenthsPointSixAndPointEightProfile;
										else if (_editStationView.ViewModel.StationType == StationType.Ice)
											_editStationView.ViewModel.IceVelocityMethod = VelocityMethod.FourTenthsPointSixAndPointEightProfile;

										AppContext.DataCollectionModel.InProgressStation.VelocityMethod = VelocityMethod.FourTenthsPointSixAndPointEightProfile;
										AppContext.DataCollectionModel.InProgressStationSave();
										RecreatePointMeasurementButtons();

										//Navigate up to the first/single 'Measure' button if the 'Unusual' status was removed
										AutomaticallyNavigateToSingleMeasurement();
									}
								})
							);
						}
						else
						{
							openEditStationView();
						}
					};

					FocusManager.Add(_scrollBox.AddChild(new Button(Localization.Lang.HH_DataCollection_StationMeasurements_Done, ButtonType.Large, menuPositionIncrementer.ControlY, 0,
						delegate(object sender, EventArgs args)
						{
							doneButtonAction();
						})
					));
					menuPositionIncrementer.Increment();

					//Remember the 'Done' action for automatic navigation after a measurement
					if (AppContext.DataCollectionModel.InProgressStation.VelocityMethod != VelocityMethod.BottomTrackVelocity)
						_doneAndReviewAction = doneButtonAction;
				}
			}

			//Delete all buttons inside menu
			foreach (Control control in Menu.GetListOfChildren())
			{
				IFocusableControl focusableControl = control as IFocusableControl;
				if (focusableControl != null)
					Menu.FocusManager.Remove(focusableControl);
				Menu.RemoveChild(control);
			}

			// A fresh incrementer, so menu positions and shortcut keys restart from the top.
			menuPositionIncrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.Menu);

			Menu.FocusManager.Add(Menu.AddChild(new Button(Localization.Lang.HH_Configuration_Title, ButtonType.MenuButton, menuPositionIncrementer.ControlY, menuPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/Configuration.png"),
				delegate(object a, EventArgs b)
				{
					// Changes made in the configuration view are written back by saving the data
					// file in its callback.
					Navigator.PushNormalView(new DataCollectionConfigurationView(Localization.Lang.HH_Configuration_Title, Localization.Lang.HH_DataCollection_BackButton, false, AppContext.DataCollectionModel.DataFile,
						() =>
					{
						AppContext.DataCollectionModel.DataFileSave();
					})
					);
				})));
			menuPositionIncrementer.Increment();

			Menu.FocusManager.Add(Menu.AddChild(new Button(Localization.Lang.HH_AutomatedBeamCheck_Title, ButtonType.MenuButton, menuPositionIncrementer.ControlY, menuPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/AutomatedBeamCheck.png"), (a, b) =>
			{
				Navigator.PushPopupView(new AutomatedBeamCheckView());
			})));
			menuPositionIncrementer.Increment();
			
			// Supplemental data is only offered in Discharge collection mode.
			if (AppContext.DataCollectionModel.DataFile.Configuration.DataCollectionMode == DataCollectionMode.Discharge)
			{
				Menu.FocusManager.Add(Menu.AddChild(new Button(Localization.Lang.HH_DataCollection_SupplementalData_Title, ButtonType.MenuButton, menuPositionIncrementer.ControlY, menuPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/SupplementalData.png"),
					delegate(object a, EventArgs b)
					{
						Navigator.PushNormalView(new SupplementalDataView());
					})));
				menuPositionIncrementer.Increment();
			}
			
			if (FrameworkSettings.UsePressureSensor)
			{
				Menu.FocusManager.Add(Menu.AddChild(new Button(Localization.Lang.HH_Utilities_PressureSensorInstantReading_Calibration_Title, ButtonType.MenuButton, menuPositionIncrementer.ControlY, menuPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/PressureSensor.png"), (a, b) =>
				{
					PressureSensorOperations.CalibratePressureSensor(false);
				})));
				menuPositionIncrementer.Increment();
			}
			
			// One discard entry per distinct fractional depth, grouped by exact value. Example:
			// two points at 0.2 give "0.2 (2 ...)", and Delete removes both.
			foreach (IGrouping<double, PointMeasurement> ptGroup in AppContext.DataCollectionModel.InProgressStation.PointMeasurements.GroupBy(pm => pm.FractionalDepth))
			{
				//Cached so that the FractionalDepth property is captured and not 'ptGroup'
				double fractionalDepthCached = ptGroup.Key;

				string label = fractionalDepthCached.ToString(CultureInfo.InvariantCulture) + (ptGroup.Count() == 1? "" : " (" + ptGroup.Count().ToString(CultureInfo.InvariantCulture) + " " + Localization.Lang.HH_DataCollection_StationMeasurements_Measurements + ")");
				Menu.FocusManager.Add(Menu.AddChild(new Button(Localization.Lang.SS_Common_Discard + " " + label, ButtonType.MenuButton, menuPositionIncrementer.ControlY, menuPositionIncrementer.ShortcutKey,
					delegate(object a, EventArgs b)
					{
						Navigator.PushPopupView(new MessageBox(Localization.Lang.HH_DataCollection_StationMeasurements_DeleteMeasurementConfirmation + ": " + label, Localization.Lang.SS_Common_Confirmation, MessageBoxButtonType.Cancel, MessageBoxButtonType.Delete,
							delegate(object sender, MessageBoxEventArgs e)
							{
								if (e.ButtonType == MessageBoxButtonType.Delete)
								{
									// After removal the rebuild can show that depth again as a
									// button still to measure.
									AppContext.DataCollectionModel.InProgressStationRemovePointMeasurements(fractionalDepthCached);

									RecreatePointMeasurementButtons();
								}
							})
						);
					})));
				menuPositionIncrementer.Increment();
			}

			// Home pops three views and is bound to the Home key rather than a numbered shortcut.
			Menu.FocusManager.Add(Menu.AddChild(new Button(Localization.Lang.HH_Home_MenuItem, ButtonType.MenuButton, menuPositionIncrementer.ControlY, KeypadKey.Home, UIUtilities.LoadGlobalImage("Icons/Home.png"),
				delegate(object a, EventArgs b)
				{
					Navigator.PopView(true, 3);
				})
			));
			menuPositionIncrementer.Increment();
		}

		protected override void ViewModelPropertyChanged(string propertyName)
		{
			// Copies the view-model depth into the text box only when the box exists and the value
			// differs.
			if (_instrumentDepth != null && propertyName.IsNullOrValue("InstrumentDepth") && _instrumentDepth.Value != ViewModel.InstrumentDepth)
				_instrumentDepth.Value = ViewModel.InstrumentDepth;
		}
		
		/// <summary>
		/// depthFromSurface = ice offset + fraction × (total depth − offset), or 0 when total depth
		/// is 0. Example: depth 2.0, offset 0.5, fraction 0.2 gives 0.8 from the top and 1.2 from
		/// the bottom; the wading rod setting picks which is shown.
		/// </summary>
		private string GetMeasurementDepthLabel(double fractionalDepth)
		{
			Station station = AppContext.DataCollectionModel.InProgressStation;
			double lastDepth = StationHelper.GetLastDepth(station);
			double waterSurfaceToBottomOfIceOrSlush = StationHelper.GetWaterSurfaceToBottomOfIceOrSlush(station);
			double depthFromSurface = lastDepth == 0 ? 0 : (waterSurfaceToBottomOfIceOrSlush + fractionalDepth * (lastDepth - waterSurfaceToBottomOfIceOrSlush));

			if (AppSettings.WadingRod == TalteVan.Framework.Handheld.WadingRod.DepthFromBottom)
				return EditStationValidation.Depth1Validation.ConvertToDisplayUnitAndFormatWithUnitName(lastDepth - depthFromSurface) + " " + Localization.Lang.HH_DataCollection_StationMeasurements_FromBottom + " (" + fractionalDepth.ToString(CultureInfo.InvariantCulture) + ")";

			if (AppSettings.WadingRod == TalteVan.Framework.Handheld.WadingRod.DepthFromTop)
				return EditStationValidation.Depth1Validation.ConvertToDisplayUnitAndFormatWithUnitName(depthFromSurface) + " " + Localization.Lang.HH_DataCollection_StationMeasurements_FromTop + " (" + fractionalDepth.ToString(CultureInfo.InvariantCulture) + ")";

			return fractionalDepth.ToString(CultureInfo.InvariantCulture) + " (" + EditStationValidation.Depth1Validation.ConvertToDisplayUnitAndFormatWithUnitName(lastDepth) + " " + Localization.Lang.HH_DataCollection_StationMeasurements_TotalDepth + ")";
		}

		/// <summary>
		/// The station number is the 1-based position of the station Id in the data file, or count
		/// + 1 when absent. Example: three stations, not including this one, give "#4".
		/// </summary>
		private string GetMeasurementDepthViewTitle(double fractionalDepth)
		{
			Station station = AppContext.DataCollectionModel.InProgressStation;

			return fractionalDepth.ToString(CultureInfo.InvariantCulture)
			+ " "
			+ Localization.Lang.SS_Measurements_Depth
			+ " / "
			+ Localization.Lang.SS_Common_Station
			+ " #"
			+
			(AppContext.DataCollectionModel.DataFile.Stations.Any(s => s.Id == station.Id) ?
				(1 + Array.IndexOf(AppContext.DataCollectionModel.DataFile.Stations.Select(s => s.Id).ToArray(), station.Id)).ToString(CultureInfo.InvariantCulture)
				: (1 + AppContext.DataCollectionModel.DataFile.Stations.Count).ToString(CultureInfo.InvariantCulture)
			);
		}
	}
}
