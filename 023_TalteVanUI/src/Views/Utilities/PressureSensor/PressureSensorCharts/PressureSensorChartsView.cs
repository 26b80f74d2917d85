/*
 * Shows four chart pages (pressure, instrument depth, total depth, temperature) and a parameter
 * table, all filled from a new view model; the table strings are formatted once at construction.
 * Each new sample redraws the view until the temperature series reaches 300 points. At that point
 * the view replaces itself with a fresh view and model, which restarts the charts.
 */
using System;
using System.Collections.Generic;
using TalteVan.Globals;
using TalteVan.UI.Core;
using TalteVan.UI.Controls;
using TalteVan.UI.FormsX;
using TalteVan.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.Localization;
using TalteVan.Units;
using TalteVan.Framework;
using TalteVan.Framework.Utilities;

namespace TalteVan.UI.Views.Utilities.PressureSensor.PressureSensorCharts
{
    public class PressureSensorChartsView : ViewWithModelBase<PressureSensorChartsViewModel>
    {
        public PressureSensorChartsView()
            : base(Lang.HH_Utilities_PressureSensorCharts_Title)
        {
            var viewModel = new PressureSensorChartsViewModel();
            InitializeComponent(viewModel);
            ViewModel = viewModel;
        }

        public void InitializeComponent(PressureSensorChartsViewModel viewModel)
        {
            var scrollBox = AddChild(new ScrollBox());
            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(0, viewModel.Pressure)));
            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(1, viewModel.InstrumentDepth)));
            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(2, viewModel.TotalDepth)));
            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithChart(3, viewModel.Temperature)));
            FocusManager.Add(scrollBox.AddChild(new FocusablePageWithTable(4, 
                                                new []
                                                    {
                                                        new KeyValuePair<string, string>(Lang.HH_Utilities_PressureSensorCharts_AirPressure, Measurements.Pressure.ConvertToDisplayUnitAndFormatWithUnitName(viewModel.AirPressure)),
                                                        new KeyValuePair<string, string>(Lang.HH_Configuration_DataCollection_Salinity, Measurements.Salinity.ConvertToDisplayUnitAndFormatWithUnitName(viewModel.Salinity)),
                                                        new KeyValuePair<string, string>(Lang.SS_Common_Latitude, viewModel.GpsPosition==null? "" : LatitudeLongitudeConverter.NumberToString(viewModel.GpsPosition.Latitude, true, false, LatitudeLongitudeFormat.DegreesDecimalMinutesDirection)),
                                                        new KeyValuePair<string, string>(Lang.SS_Common_Altitude, viewModel.GpsPosition==null? "" : Measurements.Distance.ConvertToDisplayUnitAndFormatWithUnitName(viewModel.GpsPosition.Altitude)),
                                                        new KeyValuePair<string, string>(Lang.HH_Utilities_PressureSensorCharts_ProbeOffsetFromWadingRodBottom, Measurements.Distance.ConvertToDisplayUnitAndFormatWithUnitName(FrameworkSettings.ProbeOffsetFromWadingRodBottom))
                                                    },
                                                new KeyValuePair<string, string>(Lang.SS_Common_Parameter, Lang.SS_Common_Value))));

            LeftSoftButton = AddChild(new Button(Lang.HH_Utilities_Title, ButtonType.SoftLeftWithArrow, delegate { Navigator.PopView(); }));
        }

        protected override void ViewModelPropertyChanged(string propertyName)
        {
            // Notifications for other properties, and any that arrive before a sample exists, are
            // ignored.
            if (!UIUtilities.IsNullOrValue(propertyName, "Sample") || ViewModel.Sample == null) return;

            if (ViewModel.Temperature.Data.Length < 300)
            {
                NotifyChanged();
                return;
            }
            Navigator.PopView(false);
            Navigator.PushNormalView(new PressureSensorChartsView(), false);
        }
    }
}
