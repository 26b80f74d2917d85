/*
 * Shows discharge and velocity charts inside a scroll box. Both charts are driven by one display
 * model, so they share the selected station, and any model property change redraws the view.
 * ArrowDown in either chart opens a report for the selected station, numbered from 1 by its
 * position in the station list.
 */
using System;
using TalteVan.Framework.Data;
using TalteVan.Localization;
using TalteVan.UI.Controls;
using TalteVan.UI.FormsX;
using TalteVan.UI.SharedModels;
using View = TalteVan.UI.FormsX.View;

namespace TalteVan.UI.Views.DataReview
{
	public class StationsChartsView : View
	{
        private readonly GenericDataFileDisplayModel _dataFileDisplayModel;

        public StationsChartsView(DataFile dataFile)
            : base(Lang.HH_DataReview_StationsCharts_Title)
        {
            _dataFileDisplayModel = new GenericDataFileDisplayModel(dataFile);

            InitializeComponent();

            _dataFileDisplayModel.PropertyChanged += (a, b) => NotifyChanged();
        }

        /// <summary>
        /// The velocity chart copies the discharge chart's frame, moved down by its height plus
        /// DischargeStationsControlMargin.
        /// </summary>
        public void InitializeComponent()
        {
            var scroll = AddChild<ScrollBox>(new ScrollBox());

            DischargeStationsControl dischargeStationsControl;
            FocusManager.Add(dischargeStationsControl = scroll.AddChild<DischargeStationsControl>(new DischargeStationsControl(DischargeStationsControlChartType.Discharge, _dataFileDisplayModel, StationsActionKeyPressed)));

            FocusManager.Add(scroll.AddChild<DischargeStationsControl>(new DischargeStationsControl(DischargeStationsControlChartType.Velocity, _dataFileDisplayModel, StationsActionKeyPressed)
                                                                         {
                                                                             Frame = new System.Drawing.Rectangle(dischargeStationsControl.Frame.Left, dischargeStationsControl.Frame.Bottom + UIConstants.DischargeStationsControlMargin, dischargeStationsControl.Frame.Width, dischargeStationsControl.Frame.Height)
                                                                         }));

            LeftSoftButton = AddChild<Button>(new Button(Lang.HH_DataFileReview_BackButton, ButtonType.SoftLeftWithArrow, (a, b) => View.Navigator.PopView()));
		}

        private void StationsActionKeyPressed(Framework.Device.KeypadKey key)
	    {
	        if (key == Framework.Device.KeypadKey.ArrowDown)
	        {
                Core.AppContext.Navigator.PushNormalView(new Common.ReportView(Lang.HH_Reports_StationReview_Title + " #" + (_dataFileDisplayModel.DataFile.Stations.IndexOf(_dataFileDisplayModel.SelectedStation) + 1).ToString(System.Globalization.NumberFormatInfo.InvariantInfo), Common.Reports.GetStationReviewData(_dataFileDisplayModel.DataFile, _dataFileDisplayModel.SelectedStation, true), null, _dataFileDisplayModel.SelectedStation, Lang.SS_Common_Back, true));
	        }
	    }
	}
}
