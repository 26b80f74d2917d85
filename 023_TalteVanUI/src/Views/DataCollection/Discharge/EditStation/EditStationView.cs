using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;
using TalteVan.UI.Views.Common;
using TalteVan.UI.Views.DataCollection.Discharge.SupplementalData;
using TalteVan.UI.Views.DataCollection.General.AddGeneralStation;
using TalteVan.UI.Views.DataCollectionConfiguration.VelocityMethods;
using TalteVan.UI.Views.Utilities.PressureSensor;

namespace TalteVan.UI.Views.DataCollection.Discharge.EditStation
{
	/// <summary>
	/// Screen for adding or editing one discharge station. Controls are created lazily and rebuilt
	/// in RecreateEditingControls whenever station type or velocity method changes, so every
	/// control field may be null at any time.
	/// </summary>
	public class EditStationView : ViewWithModelBase<EditStationViewModel>
	{
		private readonly Station _station;
		private ScrollBox _scrollBox;
		private TextBox _location;
		private TextBox _depth;
		private TextBox _depth1;
		private TextBox _depth2;
		private ComboBox<StationType> _stationType;
		private TextBox _iceThickness;
		private TextBox _waterSurfaceToBottomOfIce;
		private TextBox _waterSurfaceToBottomOfSlush;
		private ComboBox<VelocityMethod> _openWaterVelocityMethod;
		private ComboBox<VelocityMethod> _iceVelocityMethod;
		private TextBox _manualVelocity;
		private TextBox _correctionFactor;
		private TextBox _comment;
		private Button _addSupplementalData;
		private Button _getGps;
		//need to keep track of this to determine if we should recreate view after page changes due to open water velocity method changing in SV-10145
		private bool _openWaterVelocityMethodsChangedAfterVelocityMethodControlCreated;
	 
		private readonly IList<StationType> _availableStationTypes;

		/// <summary>
		/// Edits <paramref name="station"/>, or adds a new station when it is null; a new station
		/// starts as the first type its position allows.
		/// </summary>
		public EditStationView(Station station)
			: base(station == null ? Lang.HH_DataCollection_EditStation_AddStation_Title : Lang.HH_DataCollection_EditStation_Title)
		{
			_station = station ?? new Station();
			_availableStationTypes = EditStationHelper.GetAvailableStationTypes(_station);
			if (station == null)
				_station.StationType = _availableStationTypes.First();
			if (!_availableStationTypes.Contains(_station.StationType))
			{
				CreateInvalidStationTypeView();
				return;
			}
			InitializeComponent();
			ViewModel = new EditStationViewModel(_station, station == null);
			RecreateEditingControls();
		}

		/// <summary>
		/// Fallback screen when the station type cannot be edited here. Its only action is Cancel,
		/// which drops the in-progress station without asking.
		/// </summary>
		private void CreateInvalidStationTypeView()
		{
			AddChild(new Label(UIConstants.DefaultScrollArea) { Text = Lang.HH_DataCollection_EditStation_AddStation_InvalidStation });

			LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/Cancel.png"), (a, b) =>
			{
				using (new SlowOperationNoWaitIcon())
				{
					// Cleared before popping so the previous screen does not resume this station.
					AppContext.DataCollectionModel.InProgressStation = null;
					Navigator.PopView();
				}
			}));
		}

		public void InitializeComponent()
		{
			_scrollBox = AddChild(new ScrollBox());
			LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/Cancel.png"), (a, b) =>
			{
				if (AppContext.DataCollectionModel.InProgressStation != null)
				{
					Navigator.PushPopupView(new MessageBox(Lang.HH_Other_ChangesWillBeLost, Lang.SS_Common_Confirmation,
						MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok,
						(sender, e) =>
						{
							if (e.ButtonType == MessageBoxButtonType.Ok)
							{
								using (new SlowOperationNoWaitIcon())
								{
									AppContext.DataCollectionModel.InProgressStation = null;
									Navigator.PopView();
								}
							}
						}));
				}
				else
				{
					Navigator.PopView();
				}
			}));
		}

		/// <summary>
		/// Order is validation errors, then loss of incompatible point measurements, then quality
		/// warnings, then save. Each step can stop the chain.
		/// </summary>
		private void DoneClick()
		{
			//first validate
			var result = ViewModel.ValidateInput(true);
			// A non-null result is the first failing input; focus goes to it and nothing is saved.
			if (result != null)
			{
				SetErrorControl(result);
				return;
			}

			// Captured once, before the popup, so the measurements removed on OK are exactly the
			// ones the warning covered.
			Framework.Data.PointMeasurement[] incompatiblePointMeasurements = _station.GetIncompatiblePointMeasurements();
			//if there are no incompatible point measurements, no warnings to show
			if (!incompatiblePointMeasurements.Any())
			{
				DoneCheckWarnings();
				return;
			}

			//else there are incompatible point measurements.  Show warning about it before removing point measurements
			Navigator.PushPopupView(new MessageBox(Lang.HH_DataCollection_EditStation_VelocityMethodChangedAndPointMeasurementsWillBeLost
				, Lang.SS_Common_Confirmation, MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok, (sender, e) =>
				{
					// On Cancel the station keeps all its point measurements and is not saved.
					if (e.ButtonType != MessageBoxButtonType.Ok)
					{
						return;
					}
					foreach (Framework.Data.PointMeasurement pm in incompatiblePointMeasurements)
					{
						_station.PointMeasurements.Remove(pm);
					}
					DoneCheckWarnings();
				}));
		}

		/// <summary>
		/// Calls DoneSaveStation while checking for warnings first.
		/// </summary>
		private void DoneCheckWarnings()
		{
			// The warnings are flags, so 0 means none; any set flag opens the report.
			QualityControlWarnings warnings = CalculationsHelper.GetDischargeStationComputePreStationWarnings(AppContext.DataCollectionModel.DataFile, _station);
			//if no warnings, save station and return
			if (warnings == 0)
			{
				DoneSaveStation();
				return;
			}
			//else open warning page
			Navigator.PushPopupView(new ReportView(Lang.SS_Common_Warnings,
				warnings.ToList().Select((w, ix) => new KeyValuePair<string, string>(Lang.SS_Common_Warning + " " + (ix + 1).ToString(NumberFormatInfo.InvariantInfo), w.Translate())).ToArray(), null, Lang.SS_Common_Cancel, false, UIUtilities.LoadGlobalImage("Icons/Cancel.png"),
				Lang.SS_Common_Continue, UIUtilities.LoadGlobalImage("Icons/Ok.png"), button =>
				{
					//if ok pressed, save station
					//we don't need to reverify errors, warnings will not prevent us from saving the station
					if (button.IsRight())
					{
						DoneSaveStation();
					}
				}));
		}
		
		/// <summary>
		/// Finally saves station after checking validation, checking stuff, etc.
		/// </summary>
		private void DoneSaveStation()
		{
			//if the fractional depths for velocity method are not null that means we need to blind edit
			if (_station.VelocityMethod.GetFractionalDepthsForVelocityMethod() != null)
			{
				// The blind-edit methods leave this screen for the measuring screen instead of
				// saving here.
				using (new SlowOperationNoWaitIcon())
				{
					//save the in progress station before changing view
					AppContext.DataCollectionModel.InProgressStation = _station.Clone();
					//create stationMeasurementsView that should execute once added to page
					var stationMeasurementView = new StationMeasurementsView(this);
					// The view is pushed before AutomaticallyNavigateToSingleMeasurement so that
					// call runs on a view already on the page.
					Navigator.PushNormalView(stationMeasurementView);
					//we don't want a slow operation visible at this point, it needs to open view to do blind edit
					stationMeasurementView.AutomaticallyNavigateToSingleMeasurement();
				}
			}
			else
			{
				Action onLeaveMeasurements = () =>
				{
					using (new SlowOperation())
					{
						AppContext.DataCollectionModel.DataFileAddOrUpdateStation(_station);
						AppContext.DataCollectionModel.InProgressStation = null;
						Navigator.PopView();
						// Bank and island stations have no measurements to open, so only other
						// types reopen the selected station on the screen below.
						if (!StationTypeExtensions.IsBankOrIsland(ViewModel.StationType))
						{
							((DischargeDataCollectionView)Navigator.TopView).OpenSelectedStation(true);
						}
					}
				};

				//automatically record a gps only if in auto mode
				//if a station with new gps added to df and then program deleted & stations added will be < 3 ft apart - bad
				//if a station with new gps changed to a normal station and gps not updated then go to a previously edited station - bad
				if (FrameworkSettings.GpsMode == GpsMode.Auto)
				{
					// Only stations not yet in the data file get an automatic position. Existing
					// stations keep theirs unless it is updated by hand.
					if (!ViewModel.StationPresentInDataFile)
					{
						// If averaging has no estimate, the previously recorded position is kept
						// rather than cleared.
						ViewModel.Gps = ViewModel.GpsAveraging.GetBestEstimate() ?? ViewModel.Gps;
					}
				}
				// Runs in every GPS mode, so a position recorded by hand with the button is also
				// saved.
				_station.Gps = ViewModel.Gps;
				onLeaveMeasurements();
			}
		}

		//removes a menu control, safe in the instance it is null
		private void RemoveEditControl<T>(ref T control) where T : Control
		{
			if (control == null)
			{
				return;
			}
			// The control must leave the focus chain as well as the scroll box, or focus could
			// move to a control that is no longer shown.
			FocusManager.Remove((IFocusableControl)control);
			_scrollBox.RemoveChild(control);
			// Nulling the field through ref is what makes the next RecreateEditingControls create
			// the control again.
			control = default(T);
		}

		/// <summary>
		/// Builds the controls top to bottom. Controls that depend on no setting are kept if they
		/// already exist. The incrementer still advances past them so each later control lands in
		/// the same slot.
		/// </summary>
		protected void RecreateEditingControls()
		{
			var incrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
			//always create location control
			if (_location == null)
			{
				FocusManager.Add(_location = _scrollBox.AddChild(new TextBox(EditStationValidation.LocationValidation, incrementer.ControlY, 0, property: (a, b) => ViewModel.Location = _location.Value)));
			}
			// Advanced whether or not the control was just created, so the positions stay
			// consistent.
			incrementer.Increment();

			//create depth control unless in double index
			if (AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation != DischargeEquation.DoubleIndex)
			{
				if (_depth == null)
				{
					FocusManager.Add(_depth = _scrollBox.AddChild(new TextBox(EditStationValidation.DepthValidation, incrementer.ControlY, 0, property: (a, b) => ViewModel.Depth = _depth.Value)));
					if (FrameworkSettings.UsePressureSensor)
					{
						_depth.Label = _depth.Label + " (" + Lang.HH_DataCollection_EditStation_PushForPressureSensor + ")";
						_depth.SelectButtonPressed += (a, b) =>  PressureSensorOperations.GetDepthFromPressureSensor(true, true, d => ViewModel.Depth = AddGeneralStationValidation.WaterDepthValidation.ConvertToDisplayUnitAndFormat(d));
					}
				}
				incrementer.Increment();

			}
			else //in double index, create depth1 and depth2 instead.  Don't need to verify against surface mode, dependent on velocity method which is independent of surface mode
			{
				if (_depth1 == null)
				{
					// Depth 1 writes to the same Depth property as the single depth box; only one
					// of them exists at a time.
					FocusManager.Add(_depth1 = _scrollBox.AddChild(new TextBox(EditStationValidation.Depth1Validation, incrementer.ControlY, 0, property: (a, b) => ViewModel.Depth = _depth1.Value)));
					if (FrameworkSettings.UsePressureSensor)
					{
						_depth1.Label = _depth1.Label + " (" + Lang.HH_DataCollection_EditStation_PushForPressureSensor + ")";
						_depth1.SelectButtonPressed += (a, b) => PressureSensorOperations.GetDepthFromPressureSensor(true, true, d => ViewModel.Depth = AddGeneralStationValidation.WaterDepthValidation.ConvertToDisplayUnitAndFormat(d));
					}
				}
				incrementer.Increment();
				if (_depth2 == null)
				{
					FocusManager.Add(_depth2 = _scrollBox.AddChild(new TextBox(EditStationValidation.Depth2Validation, incrementer.ControlY, 0, property: (a, b) => ViewModel.Depth2 = _depth2.Value)));
					if (FrameworkSettings.UsePressureSensor)
					{
						_depth2.Label = _depth2.Label + " (" + Lang.HH_DataCollection_EditStation_PushForPressureSensor + ")";
						_depth2.SelectButtonPressed += (a, b) => PressureSensorOperations.GetDepthFromPressureSensor(true, true, d => ViewModel.Depth2 = AddGeneralStationValidation.WaterDepthValidation.ConvertToDisplayUnitAndFormat(d));
					}
				}
				incrementer.Increment();
			}

			// Location and depth boxes are still created when there is no view model; everything
			// below reads it.
			if (ViewModel == null) //if view model class is null, reestablishing controls will cause errors
				return;

			//regardless of if this station is pre existing or edited, user can change type
			if (_stationType == null)
			{
				FocusManager.Add(_stationType = _scrollBox.AddChild(new ComboBox<StationType>(Lang.HH_DataCollection_EditStation_StationType, incrementer.ControlY, 0,
					_availableStationTypes.Select(st => st.Translate()),
					_availableStationTypes,
					click:(a, b) =>
					{
						// The equality check stops a loop: RecreateEditingControls calls
						// ViewModelPropertyChanged, which sets SelectedKey back.
						if (ViewModel.StationType != _stationType.SelectedKey)
						{
							ViewModel.StationType = _stationType.SelectedKey;
							RecreateEditingControls();
						}
					})));
			}
			incrementer.Increment();

			//station types only have an open water velocity method
			if (_openWaterVelocityMethodsChangedAfterVelocityMethodControlCreated || (ViewModel.StationType != StationType.OpenWater && _openWaterVelocityMethod != null))
			{
				// After the velocity method list is edited, the open-water combo is dropped even
				// for open stations so it is rebuilt with the new list.
				this.RemoveEditControl(ref _openWaterVelocityMethod);
			}

			if (ViewModel.StationType == StationType.OpenWater)
			{
				if (_openWaterVelocityMethod == null)
				{
					//list of currently supported velocity methods
					var velocityMethods = ViewModel.GetAvailableVelocityMethods();

					FocusManager.Add(_openWaterVelocityMethod = _scrollBox.AddChild(new ComboBox<VelocityMethod>(Lang.HH_DataCollection_EditStation_VelocityMethod + " (" + Lang.HH_DataCollection_EditStation_VelocityMethod_PushForOptions + ")", incrementer.ControlY, 0,
																	velocityMethods.Select(vm => vm.Translate()),
																	velocityMethods,
																	click: (a, b) =>
																	{
																		if (ViewModel.OpenWaterVelocityMethod != _openWaterVelocityMethod.SelectedKey)
																		{
																			ViewModel.OpenWaterVelocityMethod = _openWaterVelocityMethod.SelectedKey;
																			RecreateEditingControls();
																		}
																	})));

					// The new combo replaces one that had focus; focus is moved to it so its value
					// still applies on focus events.
					if (_openWaterVelocityMethodsChangedAfterVelocityMethodControlCreated)
					{
						//comboBoxes handle properties on focus received, so if we don't change focus back or force the property to update
						//we can change the control type and create a new control to take the old one's place and the old one will not respond to focus events
						FocusManager.FocusedControl = _openWaterVelocityMethod;
					}

					//the select button press moves to the method's view
					_openWaterVelocityMethod.SelectButtonPressed += (sender, e) => Navigator.PushNormalView(new VelocityMethodsView(Title, AppContext.DataCollectionModel.DataFile.Configuration,
					                                           () =>
					                                           {
																   //save the settings as the velocity method stuff will be recalled from file.
					                                               AppContext.DataCollectionModel.DataFileSave();

					                                               // Set before RecreateEditingControls so that call
					                                               // rebuilds the open-water combo.
					                                               _openWaterVelocityMethodsChangedAfterVelocityMethodControlCreated = true;

					                                               //if current velocity method no longer supported, reset to none
					                                               if (!ViewModel.GetAvailableVelocityMethods(false).Contains(ViewModel.OpenWaterVelocityMethod))
					                                               {
						                                               // A method removed from the configuration cannot
						                                               // stay selected.
						                                               ViewModel.OpenWaterVelocityMethod = VelocityMethod.None;
					                                               }

					                                               //recreate the controls
					                                               RecreateEditingControls();
					                                           }));

				}
				incrementer.Increment();
				// Cleared once the combo is rebuilt so later rebuilds keep the existing control.
				_openWaterVelocityMethodsChangedAfterVelocityMethodControlCreated = false;
			}

			//ice thickness, w.s. to bottom of slush and ice, and ice velocity method only exist when type is ice
			if (ViewModel.StationType != StationType.Ice)
			{
				// Leaving the ice type removes all four ice controls; returning creates them
				// fresh.
				if (_iceThickness != null)
				{
					this.RemoveEditControl(ref _iceThickness);
				}
				if (_waterSurfaceToBottomOfIce != null)
				{
					this.RemoveEditControl(ref _waterSurfaceToBottomOfIce);
				}
				if (_waterSurfaceToBottomOfSlush != null)
				{
					this.RemoveEditControl(ref _waterSurfaceToBottomOfSlush);
				}
				if (_iceVelocityMethod != null)
				{
					this.RemoveEditControl(ref _iceVelocityMethod);
				}
			}
			else
			{
				//ice thickness and w.s. to bottom of ice are required, w.s. to bottom of slush is optional
				//ice velocity method also required

				if (_iceThickness == null)
				{
					FocusManager.Add(_iceThickness = _scrollBox.AddChild(new TextBox(EditStationValidation.IceThicknessValidation, incrementer.ControlY, 0, property: (a, b) => ViewModel.IceThickness = _iceThickness.Value)));
				}
				incrementer.Increment();

				if (_waterSurfaceToBottomOfIce == null)
				{
					FocusManager.Add(_waterSurfaceToBottomOfIce = _scrollBox.AddChild(new TextBox(EditStationValidation.WaterSurfaceToBottomOfIceValidation, incrementer.ControlY, 0, property: (a, b) => ViewModel.WaterSurfaceToBottomOfIce = _waterSurfaceToBottomOfIce.Value)));
				}
				incrementer.Increment();


				if (_waterSurfaceToBottomOfSlush == null)
				{
					FocusManager.Add(_waterSurfaceToBottomOfSlush = _scrollBox.AddChild(new TextBox(EditStationValidation.WaterSurfaceToBottomOfSlushValidation, incrementer.ControlY, 0, Lang.HH_DataCollection_EditStation_NoSlush, (a, b) => ViewModel.WaterSurfaceToBottomOfSlush = _waterSurfaceToBottomOfSlush.Value)));
				}
				incrementer.Increment();

				if (_iceVelocityMethod == null)
				{
					//list of currently supported velocity methods
					var velocityMethods = ViewModel.GetAvailableVelocityMethods();

					FocusManager.Add(_iceVelocityMethod = _scrollBox.AddChild(new ComboBox<VelocityMethod>(Lang.HH_DataCollection_EditStation_VelocityMethod, incrementer.ControlY, 0,
																	 velocityMethods.Select(vm => vm.Translate()),
																	 velocityMethods,
																	 click: (a, b) =>
																	 {
																		 if (ViewModel.IceVelocityMethod != _iceVelocityMethod.SelectedKey)
																		 {
																			 ViewModel.IceVelocityMethod = _iceVelocityMethod.SelectedKey;
																			 RecreateEditingControls();
																		 }
																	 })));
				}
				incrementer.Increment();
			}

			//manual velocity only when necessary
			this.RemoveEditControl(ref _manualVelocity);
			if (ViewModel.GetCurrentVelocityMethod() == VelocityMethod.ManualEntry)
			{
				FocusManager.Add(_manualVelocity = _scrollBox.AddChild(new TextBox(EditStationValidation.ManualVelocityValidation, incrementer.ControlY, 0, property: (a, b) => ViewModel.ManualVelocity = _manualVelocity.Value)));
				incrementer.Increment();
			}

			//correction factor for all but banks and islands, unless there is no discharge equation
			this.RemoveEditControl(ref _correctionFactor);
			// Banks and islands get a correction factor only when there is no discharge equation;
			// every other type always gets one.
			if (!StationTypeExtensions.IsBankOrIsland(ViewModel.StationType)
					|| AppContext.DataCollectionModel.DataFile.Configuration.Discharge.DischargeEquation == DischargeEquation.None)
			{
				FocusManager.Add(_correctionFactor = _scrollBox.AddChild(new TextBox(EditStationValidation.CorrectionFactorValidation, incrementer.ControlY, 0, property: (a, b) => ViewModel.CorrectionFactor = _correctionFactor.Value)));
				incrementer.Increment();
			}

			//rest of stuff never changes or is always visible
			this.RemoveEditControl(ref _comment);
			FocusManager.Add(_comment = _scrollBox.AddChild(new TextBox(EditStationValidation.Comment, incrementer.ControlY, ControlWithLabelConfiguration.Left, property: (a, b) => ViewModel.Comment = _comment.Value)));
			incrementer.Increment();

			this.RemoveEditControl(ref _addSupplementalData);

			//button to go to supplemental data view since defaults are created based on whether supplemental data exists
			FocusManager.Add(_addSupplementalData = _scrollBox.AddChild(new Button(Lang.HH_DataCollection_SupplementalData_Add_Title, ButtonType.Large, incrementer.ControlY, shortcutKey: KeypadKey.Undefined,
			 click: (a, b) =>
				 {
					 Navigator.PushPopupView(new SupplementalDataRecordView(null, (SupplementalDataRecord r) => { }));
				 })));
			incrementer.Increment();

			RecreateGetGpsControl(incrementer);

			// The right soft button is replaced on every rebuild because its text, style and icon
			// depend on the current velocity method.
			if (this.RightSoftButton != null)
			{
				this.RemoveChild(this.RightSoftButton);
			}

			//if velocity method is blind edit, command text is measure else is are done
			bool velocityMethodBlindEdit = ViewModel.GetCurrentVelocityMethod().GetFractionalDepthsForVelocityMethod() != null;

			// Blind-edit methods show Measure, because DoneClick leads on to the measuring screen
			// for them.
			RightSoftButton = AddChild(new Button(velocityMethodBlindEdit ? Lang.HH_Other_Measure : Lang.SS_Common_Done, velocityMethodBlindEdit ? ButtonType.Large : ButtonType.SoftRight,
												  velocityMethodBlindEdit ? null : UIUtilities.LoadGlobalImage("Icons/Ok.png"), (a, b) => { DoneClick(); }));
			incrementer.Increment();

			//get values into controls
			ViewModelPropertyChanged(null);
		}

		/// <summary>
		/// Adds the GPS button at the incrementer's current slot and advances it only when the
		/// button is added.
		/// </summary>
		private void RecreateGetGpsControl(ControlPositionIncrementer ci)
		{
			this.RemoveEditControl(ref _getGps);

			//don't create button in GPS disabled mode
			if (FrameworkSettings.GpsMode == GpsMode.Disabled)
				return;

			//in manual mode the button always displays, otherwise only when gps exists or the station exists in data file
			bool showGpsButton = FrameworkSettings.GpsMode == GpsMode.Manual || ViewModel.Gps != null || ViewModel.StationPresentInDataFile;

			if (showGpsButton)
			{
				FocusManager.Add(_getGps = _scrollBox.AddChild(new Button((ViewModel.Gps == null ? Lang.HH_GpsWaitView_RecordGpsLocation : Lang.HH_GpsWaitView_UpdateGpsLocation), 0, ci.ControlY, KeypadKey.Undefined, (a, b) =>
				{
					// A null record means no position was taken; the existing position and button
					// text are kept.
					Navigator.PushPopupView(new GpsWaitForPositionView(gpsRecord => { if (gpsRecord != null) { ViewModel.Gps = gpsRecord; _getGps.Text = Lang.HH_GpsWaitView_UpdateGpsLocation; } }));
				})));
				ci.Increment();
			}
		}

		/// <summary>
		/// A null propertyName refreshes every control. Each control is written only when its value
		/// differs, to avoid redundant change events.
		/// </summary>
		protected override void ViewModelPropertyChanged(string propertyName)
		{
			//set values in controls based on property that has changed
			if (_location != null && UIUtilities.IsNullOrValue(propertyName, "Location") && _location.Value != ViewModel.Location)
			{
				_location.Value = ViewModel.Location;
			}
			if (_depth != null && UIUtilities.IsNullOrValue(propertyName, "Depth") && _depth.Value != ViewModel.Depth)
			{
				_depth.Value = ViewModel.Depth;
			}
			// Depth 1 is bound to Depth, so it updates on the same property name as the single
			// depth box.
			if (_depth1 != null && UIUtilities.IsNullOrValue(propertyName, "Depth") && _depth1.Value != ViewModel.Depth) //Depth is property for this as well
			{
				_depth1.Value = ViewModel.Depth;
			}
			if (_depth2 != null && UIUtilities.IsNullOrValue(propertyName, "Depth2") && _depth2.Value != ViewModel.Depth2)
			{
				_depth2.Value = ViewModel.Depth2;
			}
			if (_stationType != null && UIUtilities.IsNullOrValue(propertyName, "StationType") && _stationType.SelectedKey != ViewModel.StationType)
			{
				_stationType.SelectedKey = ViewModel.StationType;
			}
			if (_iceThickness != null && UIUtilities.IsNullOrValue(propertyName, "IceThickness") && _iceThickness.Value != ViewModel.IceThickness)
			{
				_iceThickness.Value = ViewModel.IceThickness;
			}
			if (_waterSurfaceToBottomOfIce != null && UIUtilities.IsNullOrValue(propertyName, "WaterSurfaceToBottomOfIce") && _waterSurfaceToBottomOfIce.Value != ViewModel.WaterSurfaceToBottomOfIce)
			{
				_waterSurfaceToBottomOfIce.Value = ViewModel.WaterSurfaceToBottomOfIce;
			}
			if (_waterSurfaceToBottomOfSlush != null && UIUtilities.IsNullOrValue(propertyName, "WaterSurfaceToBottomOfSlush") && _waterSurfaceToBottomOfSlush.Value != ViewModel.WaterSurfaceToBottomOfSlush)
			{
				_waterSurfaceToBottomOfSlush.Value = ViewModel.WaterSurfaceToBottomOfSlush;
			}
			if (_openWaterVelocityMethod != null && UIUtilities.IsNullOrValue(propertyName, "OpenWaterVelocityMethod") && _openWaterVelocityMethod.SelectedKey != ViewModel.OpenWaterVelocityMethod)
			{
				_openWaterVelocityMethod.SelectedKey = ViewModel.OpenWaterVelocityMethod;
			}
			if (_iceVelocityMethod != null && UIUtilities.IsNullOrValue(propertyName, "IceVelocityMethod") && _iceVelocityMethod.SelectedKey != ViewModel.IceVelocityMethod)
			{
				_iceVelocityMethod.SelectedKey = ViewModel.IceVelocityMethod;
			}
			if (_manualVelocity != null && UIUtilities.IsNullOrValue(propertyName, "ManualVelocity") && _manualVelocity.Value != ViewModel.ManualVelocity)
			{
				_manualVelocity.Value = ViewModel.ManualVelocity;
			}
			if (_correctionFactor != null && UIUtilities.IsNullOrValue(propertyName, "CorrectionFactor") && _correctionFactor.Value != ViewModel.CorrectionFactor)
			{
				_correctionFactor.Value = ViewModel.CorrectionFactor;
			}
			if (_comment != null && UIUtilities.IsNullOrValue(propertyName, "Comment") && _comment.Value != ViewModel.Comment)
			{
				_comment.Value = ViewModel.Comment;
			}
			// A position can arrive after the rebuild, for example in auto mode. The button is
			// then added now instead of waiting for the next rebuild.
			if (_getGps == null && UIUtilities.IsNullOrValue(propertyName, "Gps") && ViewModel.Gps != null)
			{
				var lastControl = _scrollBox.GetListOfChildren().LastOrDefault();
				//set control incrementer y value to last control Y+height
				if (lastControl != null)
				{
					var ci = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
					// Steps the incrementer slot by slot until it is past the bottom of the last
					// control, giving the first free slot below it.
					while (ci.ControlY <= lastControl.Frame.Bottom)
					{
						ci.Increment();
					}
					RecreateGetGpsControl(ci);
				}
			}

		}
	}
}
