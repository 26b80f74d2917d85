/*
 * Shows live GPS readings in ten text boxes on two focusable pages. Page 0 holds dates, times,
 * satellite count and HDOP; page 1 holds position, altitude and fix quality.
 * ViewModelPropertyChanged reacts to GpsTime and GpsRecord changes and formats each value into
 * text with invariant culture.
 */
using System;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using View = TalteVan.UI.FormsX.View;

namespace TalteVan.UI.Views.Utilities.GpsData
{
    public class GpsDataView : ViewWithModelBase<GpsDataViewModel>
    {
        private TextBox _deviceDate;
        private TextBox _satelliteDate;
        private TextBox _deviceTime;
        private TextBox _satelliteTime;
        private TextBox _numberOfSatellites;
        private TextBox _hdop;
        private TextBox _latitude;
        private TextBox _longitude;
        private TextBox _altitude;
        private TextBox _fixQuality;

        public GpsDataView()
            : base(Lang.HH_Utilities_GpsData_Title)
        {
            InitializeComponent();
            ViewModel = new GpsDataViewModel();
        }

        /// <summary>
        /// Boxes are 160 by 50 in two columns at x 0 and 160, stacked at y 6, 56 and 106; each gets
        /// a null initial value and an empty change handler.
        /// </summary>
        public void InitializeComponent()
        {
            ScrollBox scrollBox = AddChild(new ScrollBox());
            FocusablePage page;
            FocusManager.Add(scrollBox.AddChild(page = new FocusablePage(0)));
            page.AddChild(_deviceDate = new TextBox(Lang.HH_Utilities_GpsData_DeviceDate, new System.Drawing.Rectangle(0, 6, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            page.AddChild(_satelliteDate = new TextBox(Lang.HH_Utilities_GpsData_SatelliteDate, new System.Drawing.Rectangle(160, 6, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            page.AddChild(_deviceTime = new TextBox(Lang.HH_Utilities_GpsData_DeviceTime, new System.Drawing.Rectangle(0, 56, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            page.AddChild(_satelliteTime = new TextBox(Lang.HH_Utilities_GpsData_SatelliteTime, new System.Drawing.Rectangle(160, 56, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            page.AddChild(_numberOfSatellites = new TextBox(Lang.HH_Utilities_GpsData_NumberOfSatellites, new System.Drawing.Rectangle(0, 106, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            page.AddChild(_hdop = new TextBox(Lang.HH_Utilities_GpsData_Hdop, new System.Drawing.Rectangle(160, 106, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            FocusManager.Add(scrollBox.AddChild(page = new FocusablePage(1)));
            page.AddChild(_latitude = new TextBox(Lang.SS_Common_Latitude, new System.Drawing.Rectangle(0, 6, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            page.AddChild(_longitude = new TextBox(Lang.SS_Common_Longitude, new System.Drawing.Rectangle(160, 6, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            page.AddChild(_altitude = new TextBox(Lang.SS_Common_Altitude, new System.Drawing.Rectangle(0, 56, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            page.AddChild(_fixQuality = new TextBox(Lang.HH_Utilities_GpsData_FixQuality, new System.Drawing.Rectangle(160, 56, 160, 50), ControlWithLabelConfiguration.TopCentered, null, (s, e) => { }));
            LeftSoftButton = AddChild(new Button(Lang.HH_Utilities_Title, ButtonType.SoftLeftWithArrow, (a, b) => View.Navigator.PopView()));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            if (UIUtilities.IsNullOrValue(propertyName, "GpsTime"))
            {
                // Satellite date and time come from GpsTime; when GpsTime has no value, all four
                // date and time boxes are cleared.
                _satelliteDate.Value = !ViewModel.GpsTime.HasValue ? null : ViewModel.GpsTime.Value.ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                // Device date and time use the record's DeviceTime, or the current UTC clock when
                // there is no record, and refresh only when GpsTime changes.
                _deviceDate.Value = !ViewModel.GpsTime.HasValue ? null : (ViewModel.GpsRecord == null ? DateTime.UtcNow : ViewModel.GpsRecord.DeviceTime).ToString("yyyy-MM-dd", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                _satelliteTime.Value = !ViewModel.GpsTime.HasValue ? null : ViewModel.GpsTime.Value.ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
                _deviceTime.Value = !ViewModel.GpsTime.HasValue ? null : (ViewModel.GpsRecord == null ? DateTime.UtcNow : ViewModel.GpsRecord.DeviceTime).ToString("HH:mm:ss", System.Globalization.DateTimeFormatInfo.InvariantInfo);
            }
            if (UIUtilities.IsNullOrValue(propertyName, "GpsRecord"))
            {
                // The first flag is true for latitude and false for longitude; both use the
                // degrees, minutes, decimal seconds and direction format.
                _latitude.Value = ViewModel.GpsRecord == null ? null : LatitudeLongitudeConverter.NumberToString(ViewModel.GpsRecord.Latitude, true, false, LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection);
                _longitude.Value = ViewModel.GpsRecord == null ? null : LatitudeLongitudeConverter.NumberToString(ViewModel.GpsRecord.Longitude, false, false, LatitudeLongitudeFormat.DegreesMinutesDecimalSecondsDirection);
                // Invariant formatting keeps "." as the decimal separator whatever the device
                // culture, so 12.5 stays 12.5; a null record clears every box in this block.
                _altitude.Value = ViewModel.GpsRecord == null ? null : ViewModel.GpsRecord.Altitude.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                _hdop.Value = ViewModel.GpsRecord == null ? null : ViewModel.GpsRecord.Hdop.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                _numberOfSatellites.Value = ViewModel.GpsRecord == null ? null : ViewModel.GpsRecord.NumberOfSatellites.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
                _fixQuality.Value = ViewModel.GpsRecord == null ? null : ViewModel.GpsRecord.FixQuality.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
            }
        }
    }
}
