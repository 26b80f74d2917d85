/*
 * Runs the discharge data collection screen over the shared AppContext.DataCollectionModel: a
 * scroll box stacks a discharge chart and a velocity chart of the stations, and a soft button and
 * a menu act on the current data file. The constructor subscribes to the model's PropertyChanged
 * so any model change redraws the view, and Dispose removes that subscription. Both charts send
 * their key presses to StationsActionKeyPressed, which opens the selected station's review or
 * deletes the station. Finishing a measurement with no stations discards the file, while a file
 * with stations goes through warnings, recalculation and a summary report first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.Calculations;
using TalteVan.Framework.Device;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Controls;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.SharedModels;
using TalteVan.UI.Views.DataCollection.Discharge.EditStation;
using TalteVan.UI.Views.DataReview;
using TalteVan.UI.Views.DataCollectionConfiguration;
using TalteVan.UI.Views.Common;
using TalteVan.UI.Views.Utilities.AutomatedBeamCheck;
using TalteVan.UI.Views.Utilities.PressureSensor;
using TalteVan.UI.Views.DataCollection.Discharge.SupplementalData;
using TalteVan.Framework;

namespace TalteVan.UI.Views.DataCollection.Discharge
{
    public class DischargeDataCollectionView : View
    {
        #region Private Members
        private bool _isDisposed;
        #endregion

        #region Constructors
        public DischargeDataCollectionView()
            : base(Lang.HH_DataCollection_Title)
        {
            InitializeComponent();
            // The shared model holds this handler, so the view stays referenced until Dispose
            // unsubscribes it.
            AppContext.DataCollectionModel.PropertyChanged += DataCollectionModelPropertyChanged;
        }
        #endregion

        #region Private Methods
        private void DataCollectionModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            NotifyChanged();
        }
        #endregion

        #region Components
        /// <summary>
        /// The velocity chart copies the discharge chart's frame and sits 10 pixels below it.
        /// Finish with OK either clears the in-progress station and the file and pops the view (no
        /// stations), or warns unless there are exactly two bank stations, validation passed and a
        /// beam check exists. After any warning is accepted, it sets EndTime in UTC, recalculates
        /// everything and shows the summary, where only the soft-right button completes the file.
        /// The pressure sensor item is added only when FrameworkSettings.UsePressureSensor is set.
        /// </summary>
        public void InitializeComponent()
        {
            ScrollBox scrollBox = AddChild(new ScrollBox());

            DischargeStationsControl dischargeCSC;
            FocusManager.Add(dischargeCSC = scrollBox.AddChild(new DischargeStationsControl(DischargeStationsControlChartType.Discharge, AppContext.DataCollectionModel, StationsActionKeyPressed)));
            FocusManager.Add(dischargeCSC = scrollBox.AddChild(new DischargeStationsControl(DischargeStationsControlChartType.Velocity, AppContext.DataCollectionModel, StationsActionKeyPressed)
            {
                Frame = new Rectangle(dischargeCSC.Frame.Left, dischargeCSC.Frame.Bottom + 10, dischargeCSC.Frame.Width, dischargeCSC.Frame.Height),
            }));

            LeftSoftButton = AddChild(new Button(Lang.HH_DataCollection_EditStation_AddStation_Title, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/AddStation.png"),
                (sender, e) =>
                {
                    Navigator.PushPopupView(new EditStationView(null));
                }));

            #region Menu
            Menu = new Menu(this, ButtonType.SoftRight);
            var ipsi = new Tools.ControlPositionIncrementer(Tools.ControlPositionIncrementerType.Menu);

            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_DataCollection_FinishMeasurement, ButtonType.MenuButton, ipsi.ControlY, KeypadKey.Undefined, UIUtilities.LoadGlobalImage("Icons/FinishDataCollection.png"),
                (sender, e) =>
                {
                    bool hasData = AppContext.DataCollectionModel.DataFile.Stations.Any();
                    Navigator.PushPopupView(new MessageBox(hasData
                            ? Lang.HH_DataCollection_FinishMeasurement_Confirmation
                            : Lang.HH_DataCollection_FinishMeasurementEmptyFile_Confirmation,
                            Lang.SS_Common_Confirmation, MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok,
                           (_, me) =>
                            {
                                if (me.ButtonType == MessageBoxButtonType.Ok)
                                {
                                    if (AppContext.DataCollectionModel.InProgressStation != null)
                                    {
                                        GlobalUtilities.SaveAssertReport(new InvalidOperationException("Finish Measurement with (InProgressStation != null)"));
                                    }

                                    if (!hasData)
                                    {
                                        #region Without Data
                                        
                                        using (new SlowOperation())
                                        {
                                            AppContext.DataCollectionModel.InProgressStation = null;
                                            AppContext.DataCollectionModel.DataFile = null;

                                            Navigator.PopView();
                                        }
                                        #endregion
                                    }
                                    else
                                    {
                                        #region With Data

                                        var completeAction = new Action(() =>
                                        {
                                            AppContext.DataCollectionModel.DataFile.Properties.EndTime = DateTime.UtcNow;
                                            CalculationsHelper.DataFileRecalculateAll(AppContext.DataCollectionModel.DataFile, true);

                                            Navigator.PushPopupView(new ReportView(Lang.HH_DataFileReview_Title,
                                                Reports.GetDataFileSummary(AppContext.DataCollectionModel.DataFile, true),
                                                null, Lang.SS_Common_Cancel, false, UIUtilities.LoadGlobalImage("Icons/Cancel.png"),
                                                Lang.HH_DataCollection_FinishMeasurement_Short, UIUtilities.LoadGlobalImage("Icons/FinishDataCollection.png"),
                                                buttonType =>
                                                {
                                                    if (buttonType != ButtonType.SoftRight)
                                                        return;
                                                    
                                                    DataCollectionSharedViewOperations.CompleteDataFile();
                                                }));
                                        });

                                        List<string> warnings = new List<string>();
                                        if (AppContext.DataCollectionModel.DataFile.Stations.Count(st => st.StationType.IsBank()) != 2 || AppContext.DataCollectionModel.DataFile.Calculations.Warnings.ValidationFailed())
                                        {
                                            warnings.Add(Lang.HH_DataCollection_FinishMeasurementValidationFailedError);
                                        }

                                        if (!AppContext.DataCollectionModel.DataFile.BeamChecks.Any())
                                        {
                                            warnings.Add(Lang.HH_DataCollection_FinishMeasurementNoAutomatedBeamCheckError);
                                        }

                                        if (warnings.Any())
                                        {
                                            Navigator.PushPopupView(new MessageBox(string.Join("\r\n\r\n", warnings.ToArray()), 
                                                Lang.SS_Common_Warning, MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok,
                                               (_1, me1) =>
                                               {
                                                   if (me1.ButtonType == MessageBoxButtonType.Ok)
                                                       completeAction();
                                               }));
                                        }
                                        else
                                            completeAction();

                                        #endregion
                                    }
                                }
                            }));
                })));
            ipsi.IncrementPositionOnly();

            // Configuration Button
            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_Configuration_Title, ButtonType.MenuButton, ipsi.ControlY, ipsi.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/Configuration.png"),
                (sender, e) =>
                {
                    Navigator.PushNormalView(new DataCollectionConfigurationView(Lang.HH_Configuration_Title, Lang.HH_DataCollection_BackButton, false,
                        AppContext.DataCollectionModel.DataFile,
                        () =>
                        {
                            AppContext.DataCollectionModel.DataFileSave();
                        }));
                })));
            ipsi.Increment();

            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_DataCollection_SupplementalData_Title, ButtonType.MenuButton, ipsi.ControlY, ipsi.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/SupplementalData.png"),
                (sender, e) =>
                {
                    Navigator.PushNormalView(new SupplementalDataView());
                })));
            ipsi.Increment();

            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_DataFileReview_Title_DischargeSummary, ButtonType.MenuButton, ipsi.ControlY, ipsi.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/Report.png"),
                (sender, e) =>
                {
                    Navigator.PushNormalView(new ReportView(Lang.HH_DataFileReview_Title_DischargeSummary, Lang.HH_DataCollection_BackButton, Reports.GetDataFileSummary(AppContext.DataCollectionModel.DataFile, false), null));
                })));
            ipsi.Increment();

            // Stations Button
            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_StationsTable_Title, ButtonType.MenuButton, ipsi.ControlY, ipsi.ShortcutKey, UIUtilities.LoadLocalImage(this, "Stations.png"),
                (sender, e) =>
                {
                    Navigator.PushNormalView(new StationsTableView(AppContext.DataCollectionModel.DataFile, Lang.HH_DataCollection_BackButton));
                })));
            ipsi.Increment();

            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_AutomatedBeamCheck_Title, ButtonType.MenuButton, ipsi.ControlY, ipsi.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/AutomatedBeamCheck.png"),
                (sender, e) =>
                {
                    Navigator.PushPopupView(new AutomatedBeamCheckView());
                })));
            ipsi.Increment();
            
            if (FrameworkSettings.UsePressureSensor)
            {
                #region FWS Pressure Sensor Calibration
                Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_Utilities_PressureSensorInstantReading_Calibration_Title, ButtonType.MenuButton, ipsi.ControlY, ipsi.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/PressureSensor.png"),
                    (sender, e) =>
                    {
                        PressureSensorOperations.CalibratePressureSensor(false);
                    })));
                ipsi.Increment();
                #endregion
            }

            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_Home_MenuItem, ButtonType.MenuButton, ipsi.ControlY, KeypadKey.Home, UIUtilities.LoadGlobalImage("Icons/Home.png"),
                (sender, e) =>
                {
                    Navigator.PopView();
                })));
            ipsi.Increment();

            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_DataCollection_DiscardMeasurement, ButtonType.MenuButton, ipsi.ControlY, KeypadKey.Undefined, UIUtilities.LoadGlobalImage("Icons/Delete.png"),
                (sender, e) =>
                {
                    Navigator.PushPopupView(new MessageBox(Lang.HH_DataCollection_DiscardMeasurement_Confirmation, Lang.SS_Common_Warning, MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok,
                        (_, me) =>
                        {
                            if (me.ButtonType != MessageBoxButtonType.Ok)
                                return;

                            if (AppContext.DataCollectionModel.InProgressStation != null)
                            {
                                GlobalUtilities.SaveAssertReport(new InvalidOperationException("Finish Measurement with (InProgressStation != null)"));
                            }

                            using (new SlowOperation())
                            {
                                AppContext.DataCollectionModel.InProgressStation = null;
                                AppContext.DataCollectionModel.DataFile = null;
                            }
                            Navigator.PopView();
                        }));
                })));
            ipsi.Increment();
            #endregion
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// The title number is the 1-based position, so a station at index 2 shows "#3". The left
        /// button edits the selected station, or opens a new station when addNewStationOption is
        /// true.
        /// </summary>
        public void OpenSelectedStation(bool addNewStationOption)
        {
            if (AppContext.DataCollectionModel.SelectedStation == null)
                return;

            AppContext.Navigator.PushPopupView(new ReportView(Lang.HH_Reports_StationReview_Title + " #" + (AppContext.DataCollectionModel.DataFile.Stations.IndexOf(AppContext.DataCollectionModel.SelectedStation) + 1).ToString(NumberFormatInfo.InvariantInfo),
                Reports.GetStationReviewData(AppContext.DataCollectionModel.DataFile, AppContext.DataCollectionModel.SelectedStation, true),
                null, AppContext.DataCollectionModel.SelectedStation, addNewStationOption ? Lang.HH_DataCollection_EditStation_AddStation_Title : Lang.HH_DataCollection_EditStation_Title,
                false, null, Lang.SS_Common_Close, null, buttonType =>
                {
                    if (buttonType.IsLeft())
                        AppContext.Navigator.PushPopupView(new EditStationView(addNewStationOption ? null : AppContext.DataCollectionModel.SelectedStation));
                }));
        }
        #endregion

        #region Private Methods
        private void StationsActionKeyPressed(KeypadKey key)
        {
            switch (key)
            {
                // Open
                case KeypadKey.Select:
                    OpenSelectedStation(false);
                    break;

                // Delete
                case KeypadKey.Backspace:
                    // With three stations and the first one selected, deletion is refused. A lone
                    // first station can still be deleted.
                    if (AppContext.DataCollectionModel.DataFile.Stations.Count > 1 && AppContext.DataCollectionModel.DataFile.Stations.FirstOrDefault() == AppContext.DataCollectionModel.SelectedStation)
                    {
                        Navigator.PushPopupView(new MessageBox(Lang.HH_DataCollection_DeleteStation_CannotRemoveStartEdge, Lang.SS_Common_Error));
                        return;
                    }

                    Navigator.PushPopupView(new MessageBox(Lang.HH_DataCollection_DeleteStation_Confirmation, Lang.SS_Common_Confirmation,
                        MessageBoxButtonType.Cancel, MessageBoxButtonType.Delete, (sender, e) =>
                        {
                            if (e.ButtonType == MessageBoxButtonType.Delete)
                            {
                                // The station is removed only when the Delete button is chosen;
                                // Cancel leaves the file unchanged.
                                AppContext.DataCollectionModel.DataFileRemoveStation(AppContext.DataCollectionModel.SelectedStation);
                            }
                        }
                    ));
                    break;
            }
        }
        #endregion

        #region Dispose
        protected override void Dispose(bool disposing)
        {
            // The guard makes the unsubscribe and base disposal run once even if Dispose is called
            // again.
            if (_isDisposed)
            {
                return;
            }

            _isDisposed = true;
            AppContext.DataCollectionModel.PropertyChanged -= DataCollectionModelPropertyChanged;
            base.Dispose(disposing);
        }
        #endregion
    }
}
