/*
 * Builds the form for adding a station to the open data file, titled with the next station number,
 * which is the current count plus one. Each text box writes its value into the view model as it
 * changes. ViewModelPropertyChanged writes view-model values back only when they differ, so
 * unchanged values are not rewritten. A GPS button goes below the last field when GPS is manual or
 * a fix already exists. Measure validates input, calibrates the pressure sensor if needed and
 * opens a point measurement; once that completes, it saves the measurement and the file, adds and
 * selects the station and closes the view.
 */
using System;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;
using TalteVan.UI.Views.Common;
using TalteVan.UI.Views.DataCollection.PointMeasurement;
using TalteVan.UI.Views.Utilities.PressureSensor;

namespace TalteVan.UI.Views.DataCollection.General.AddGeneralStation
{
    public class AddGeneralStationView : ViewWithModelBase<AddGeneralStationViewModel>
    {
        #region Private Variables - Initialize on Create

        private ScrollBox _scrollBox;
        private TextBox _locationX;
        private TextBox _locationY;
        private TextBox _waterDepth;
        private TextBox _instrumentDepth;
        private TextBox _comment;
        private Button _getGps;

        #endregion

        public AddGeneralStationView()
            : base(Lang.HH_DataCollection_EditStation_AddStation_Title + " #" + (1 + AppContext.DataCollectionModel.DataFile.Stations.Count).ToString(System.Globalization.NumberFormatInfo.InvariantInfo))
        {
            InitializeComponent();
            ViewModel = new AddGeneralStationViewModel();

            // InitializeComponent ran before ViewModel existed, so the GPS button is placed here
            // instead; its Y is stepped row by row until it clears the bottom of the last field.
            var lastChild = _scrollBox.GetListOfChildren().LastOrDefault();
            if (lastChild != null)
            {
                var ci = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
                while (ci.ControlY <= lastChild.Frame.Bottom) ci.Increment();
                RecreatedGetGpsControl(ci);
            }
        }

        public void InitializeComponent()
        {
            _scrollBox = AddChild(new ScrollBox());
            var ci = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
            FocusManager.Add(_locationX = _scrollBox.AddChild(new TextBox(AddGeneralStationValidation.LocationXValidation, ci.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.LocationX = _locationX.Value)));
            ci.Increment();
            FocusManager.Add(_locationY = _scrollBox.AddChild(new TextBox(AddGeneralStationValidation.LocationYValidation, ci.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.LocationY = _locationY.Value)));
            ci.Increment();
            FocusManager.Add(_waterDepth = _scrollBox.AddChild(new TextBox(AddGeneralStationValidation.WaterDepthValidation, ci.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.WaterDepth = _waterDepth.Value)));
            ci.Increment();
            if (FrameworkSettings.UsePressureSensor)
            {
                _waterDepth.Label += " (" + Lang.HH_DataCollection_EditStation_PushForPressureSensor + ")";
                _waterDepth.SelectButtonPressed += (a, b) => PressureSensorOperations.GetDepthFromPressureSensor(true, true, d => ViewModel.WaterDepth = AddGeneralStationValidation.WaterDepthValidation.ConvertToDisplayUnitAndFormat(d));
            }
            FocusManager.Add(_instrumentDepth = _scrollBox.AddChild(new TextBox(AddGeneralStationValidation.InstrumentDepthValidation, ci.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.InstrumentDepth = _instrumentDepth.Value)));
            ci.Increment();
            if (FrameworkSettings.UsePressureSensor)
            {
                _instrumentDepth.Label += " (" + Lang.HH_DataCollection_EditStation_PushForPressureSensor + ")";
                _instrumentDepth.SelectButtonPressed += (a, b) => PressureSensorOperations.GetDepthFromPressureSensor(false, true, d => ViewModel.InstrumentDepth = AddGeneralStationValidation.WaterDepthValidation.ConvertToDisplayUnitAndFormat(d));
            }
            FocusManager.Add(_comment = _scrollBox.AddChild(new TextBox(AddGeneralStationValidation.Comment, ci.ControlY, ControlWithLabelConfiguration.Left, null, (a, b) => ViewModel.Comment = _comment.Value)));
            ci.Increment();

            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/Cancel.png"), (a, b) => View.Navigator.PopView()));
            RightSoftButton = AddChild(new Button(Lang.HH_Other_Measure, ButtonType.SoftRight, (a, b) =>
                {
                    Station station;
                    double instrumentDepth;
                    var result = ViewModel.ValidateInput(true, out station, out instrumentDepth);
                    if (result != null)
                    {
                        SetErrorControl(result);
                        return;
                    }

                    PressureSensorOperations.CalibratePressureSensorIfRequired(true, () =>
                    {
                        View.Navigator.PushPopupView(new PointMeasurementView(
                                                            AddGeneralStationValidation.InstrumentDepthValidation.ConvertToDisplayUnitAndFormatWithUnitName(instrumentDepth) + " " +
                                                            Lang.HH_DataCollection_StationMeasurements_Of + " " +
                                                            AddGeneralStationValidation.WaterDepthValidation.ConvertToDisplayUnitAndFormatWithUnitName(station.Depth),
                                                            station.Depth == 0d ? 0d : instrumentDepth / (double)station.Depth,
                                                            station.Depth, 0, AppContext.DataCollectionModel.DataFile, station, (pointMeasurement, pointMeasurementDetails) =>
                                                                {
                                                                    using (new SlowOperation())
                                                                    {
                                                                        AppContext.DataCollectionModel.PointMeasurementsSaveData(pointMeasurementDetails);
                                                                        station.PointMeasurements.Add(pointMeasurement);
                                                                        if (FrameworkSettings.GpsMode == GpsMode.DuringDataCollection) ViewModel.Gps = ViewModel.GpsAveraging.GetBestEstimate() ?? ViewModel.Gps;
                                                                        station.Gps = ViewModel.Gps;
                                                                        AppContext.DataCollectionModel.DataFile.Stations.Add(station);
                                                                        AppContext.DataCollectionModel.DataFileSave();
                                                                        AppContext.DataCollectionModel.SelectedStation = station;
                                                                        View.Navigator.PopView();
                                                                    }
                                                                }));
                    });
                })
            );
        }

        private void RecreatedGetGpsControl(ControlPositionIncrementer ci)
        {
            // Returns early while ViewModel is unset, because the button's presence and text
            // depend on its Gps.
            if (ViewModel == null) return;
            // Any earlier button is removed first, so repeated calls leave at most one GPS button.
            if (_getGps != null)
            {
                FocusManager.Remove(_getGps);
                _scrollBox.RemoveChild(_getGps);
                _getGps = null;
            }
            if (FrameworkSettings.GpsMode == GpsMode.Manual || ViewModel.Gps != null)
            {
                FocusManager.Add(_getGps = _scrollBox.AddChild(new Button(ViewModel.Gps == null ? Lang.HH_GpsWaitView_RecordGpsLocation : Lang.HH_GpsWaitView_UpdateGpsLocation, ButtonType.Normal, ci.ControlY, KeypadKey.Numeric0,
                    (a, b) => View.Navigator.PushPopupView(new GpsWaitForPositionView(gpsRecord =>
                    {
                        // A null record leaves both the stored fix and the button text unchanged.
                        if (gpsRecord != null)
                        {
                            ViewModel.Gps = gpsRecord;
                            _getGps.Text = Lang.HH_GpsWaitView_UpdateGpsLocation;
                        }
                    })))));
                ci.Increment();
            }
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (propertyName.IsNullOrValue("LocationX") && _locationX.Value != ViewModel.LocationX) _locationX.Value = ViewModel.LocationX;
            if (propertyName.IsNullOrValue("LocationY") && _locationY.Value != ViewModel.LocationY) _locationY.Value = ViewModel.LocationY;
            if (propertyName.IsNullOrValue("WaterDepth") && _waterDepth.Value != ViewModel.WaterDepth) _waterDepth.Value = ViewModel.WaterDepth;
            if (propertyName.IsNullOrValue("InstrumentDepth") && _instrumentDepth.Value != ViewModel.InstrumentDepth) _instrumentDepth.Value = ViewModel.InstrumentDepth;
            if (propertyName.IsNullOrValue("Comment") && _comment.Value != ViewModel.Comment) _comment.Value = ViewModel.Comment;

            // Adds the button the first time a fix arrives through the view model, for example in
            // a non-manual GPS mode where the constructor placed none.
            if (_getGps == null && propertyName.IsNullOrValue("Gps") && ViewModel.Gps != null)
            {
                var lastChild = _scrollBox.GetListOfChildren().LastOrDefault();
                if (lastChild != null)
                {
                    var ci = new ControlPositionIncrementer(ControlPositionIncrementerType.ScrollBox);
                    while (ci.ControlY <= lastChild.Frame.Bottom) ci.Increment();
                    RecreatedGetGpsControl(ci);
                }
            }
        }
    }
}
