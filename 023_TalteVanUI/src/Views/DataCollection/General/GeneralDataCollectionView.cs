/*
 * Shows the current data file's stations as a table, plus a menu to finish, configure, review,
 * beam check, calibrate the pressure sensor (when enabled), go home or discard. The constructor
 * builds the controls and subscribes to the data collection model, whose every property change
 * rebuilds the table; Dispose removes that subscription. Finishing a file that has stations warns
 * when it has no beam checks, sets the end time, shows a summary and completes on the soft-right
 * button; finishing an empty file or discarding clears InProgressStation and DataFile, then pops
 * the view.
 */
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Configuration;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Controls;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.Common;
using TalteVan.UI.Views.DataCollection.General.AddGeneralStation;
using TalteVan.UI.Views.DataCollectionConfiguration;
using TalteVan.UI.Views.Utilities.AutomatedBeamCheck;
using TalteVan.UI.Views.Utilities.PressureSensor;

namespace TalteVan.UI.Views.DataCollection.General
{
	/// <summary>
	/// Data collection view
	/// </summary>
	public class GeneralDataCollectionView : View
	{
		#region Private Fields
		/// <summary>
		/// The table with the data collection summary
		/// </summary>
		private Table _table;
		#endregion

		#region Constructors
		/// <summary>
		/// Constructor
		/// </summary>
		public GeneralDataCollectionView()
			: base(Lang.HH_DataCollection_Title)
		{
			// In test mode the view is left without controls and without the model subscription.
			if (UITesting.IsInTestMode)
			{
				return;
			}

			InitializeComponent();
			// This handler must be removed in Dispose, or the model keeps calling RefreshData on a
			// closed view.
			AppContext.DataCollectionModel.PropertyChanged += DataCollectionModelPropertyChanged;
		}
		#endregion

		#region Initialization Methods
		/// <summary>
		/// Initialize the controls
		/// </summary>
		public void InitializeComponent()
		{
			RefreshData();

			LeftSoftButton = AddChild(new Button(Lang.HH_DataCollection_EditStation_AddStation_Title, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/AddStation.png"), delegate
			{
				Navigator.PushPopupView(new AddGeneralStationView());
			}));
			Menu = new Menu(this, ButtonType.SoftRight);

			var buttonPositionIncrementer = new ControlPositionIncrementer(ControlPositionIncrementerType.Menu);
			Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_DataCollection_FinishMeasurement, ButtonType.MenuButton, buttonPositionIncrementer.ControlY, KeypadKey.Menu, UIUtilities.LoadGlobalImage("Icons/FinishDataCollection.png"), delegate
			{
				var hasData = AppContext.DataCollectionModel.DataFile.Stations.Any();
				Navigator.PushPopupView(new MessageBox(hasData ? Lang.HH_DataCollection_FinishMeasurement_Confirmation : Lang.HH_DataCollection_FinishMeasurementEmptyFile_Confirmation, Lang.SS_Common_Confirmation, MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok, delegate(object sender, MessageBoxEventArgs e)
				{
					if (e.ButtonType == MessageBoxButtonType.Ok)
					{
						if (AppContext.DataCollectionModel.InProgressStation!=null)
							GlobalUtilities.SaveAssertReport(new System.InvalidOperationException("Finish Measurement with (InProgressStation != null)"));

						if (!hasData)
						{
							// empty data file: nothing to complete, just go back
							using (new SlowOperation())
							{
								AppContext.DataCollectionModel.InProgressStation = null;
								AppContext.DataCollectionModel.DataFile = null;
								Navigator.PopView();
							}
						}
						else
						{
							var completeAction = new System.Action(() =>
							{
								// Update the end time
								AppContext.DataCollectionModel.DataFile.Properties.EndTime = System.DateTime.UtcNow;

								// Display the summary
								Navigator.PushPopupView(new ReportView(Lang.HH_DataFileReview_Title, Reports.GetDataFileSummary(AppContext.DataCollectionModel.DataFile, true), null, Lang.SS_Common_Cancel, false, UIUtilities.LoadGlobalImage("Icons/Cancel.png"), Lang.HH_DataCollection_FinishMeasurement_Short, UIUtilities.LoadGlobalImage("Icons/FinishDataCollection.png"), delegate(ButtonType buttonType)
								{
									if (buttonType != ButtonType.SoftRight)
									{
										return;
									}
									// Attempt to complete the file
									DataCollectionSharedViewOperations.CompleteDataFile();
								}));
							});

							if (AppContext.DataCollectionModel.DataFile.BeamChecks.Any())
							{
								completeAction();
							}
							else
							{
								Navigator.PushPopupView(new MessageBox(Lang.HH_DataCollection_FinishMeasurementNoAutomatedBeamCheckError, Lang.SS_Common_Warning, MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok, delegate (object sender1, MessageBoxEventArgs e1)
								{
									if (e1.ButtonType == MessageBoxButtonType.Ok)
									{
										completeAction();
									}
								}));
							}
						}
					}
				}));
			})));
			buttonPositionIncrementer.IncrementPositionOnly();

			Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_Configuration_Title, ButtonType.MenuButton, buttonPositionIncrementer.ControlY, buttonPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/Configuration.png"), delegate
			{
				Navigator.PushNormalView(new DataCollectionConfigurationView(Lang.HH_Configuration_Title, Lang.HH_DataCollection_BackButton, false, AppContext.DataCollectionModel.DataFile, delegate
				{
					AppContext.DataCollectionModel.DataFileSave();
				}));
			})));
			buttonPositionIncrementer.Increment();

			Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_DataFileReview_Title_GeneralSummary, ButtonType.MenuButton, buttonPositionIncrementer.ControlY, buttonPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/Report.png"), delegate
			{
				Navigator.PushNormalView(new ReportView(Lang.HH_DataFileReview_Title_GeneralSummary, Lang.HH_DataCollection_BackButton, Reports.GetDataFileSummary(AppContext.DataCollectionModel.DataFile, false), null));
			})));
			buttonPositionIncrementer.Increment();

			Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_AutomatedBeamCheck_Title, ButtonType.MenuButton, buttonPositionIncrementer.ControlY, buttonPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/AutomatedBeamCheck.png"), delegate
			{
				Navigator.PushPopupView(new AutomatedBeamCheckView());
			})));
			buttonPositionIncrementer.Increment();

			if (FrameworkSettings.UsePressureSensor)
			{
				Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_Utilities_PressureSensorInstantReading_Calibration_Title, ButtonType.MenuButton, buttonPositionIncrementer.ControlY, buttonPositionIncrementer.ShortcutKey, UIUtilities.LoadGlobalImage("Icons/PressureSensor.png"), delegate
				{
					PressureSensorOperations.CalibratePressureSensor(false);
				})));
				buttonPositionIncrementer.Increment();
			}

			Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_Home_MenuItem, ButtonType.MenuButton, buttonPositionIncrementer.ControlY, KeypadKey.MenuCancel, UIUtilities.LoadGlobalImage("Icons/Home.png"), delegate
			{
				Navigator.PopView();
			})));
			buttonPositionIncrementer.Increment();

			Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_DataCollection_DiscardMeasurement, ButtonType.MenuButton, buttonPositionIncrementer.ControlY, KeypadKey.Menu, UIUtilities.LoadGlobalImage("Icons/Delete.png"), delegate
			{
				Navigator.PushPopupView(new MessageBox(Lang.HH_DataCollection_DiscardMeasurement_Confirmation, Lang.SS_Common_Warning, MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok, delegate(object sender, MessageBoxEventArgs e)
				{
					if (e.ButtonType != MessageBoxButtonType.Ok)
					{
						return;
					}

					using (new SlowOperation())
					{
						AppContext.DataCollectionModel.InProgressStation = null;
						AppContext.DataCollectionModel.DataFile = null;
					}
					Navigator.PopView();
				}));
			})));
			buttonPositionIncrementer.Increment();
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Update the data collection summary
		/// </summary>
		public void RefreshData()
		{
			RefreshData(null);
		}

		/// <summary>
		/// Update the data collection summary
		/// </summary>
		/// <param name="selectedStation">Select this station</param>
		public void RefreshData(Station selectedStation)
		{
			// The previous table is dropped from focus and children first, so each refresh
			// replaces it instead of stacking tables.
			if (_table != null)
			{
				FocusManager.Remove(_table);
				RemoveChild(_table);
			}
			
			var dataFile = AppContext.DataCollectionModel.DataFile;

			// Check if data collection was stopped
			if (dataFile == null)
			{
				// After a finish or discard the data file is null, so the view is left with no
				// table.
				return;
			}

			// Get the data
			var stationsData = Reports.GetStationsTable(dataFile);
			// Row 0 holds the column titles; the remaining rows are indexed the same way as
			// dataFile.Stations, which the selection and e.Row lookups rely on.
			var data = stationsData.Skip(1).ToArray();
			var titles = stationsData[0];
			var selectedRow = selectedStation == null ? -1 : dataFile.Stations.IndexOf(selectedStation);
			// IndexOf gives -1 for a station not in the file, and an index past the last row is
			// also turned into -1, meaning no row is selected.
			if (selectedRow >= data.Length)
			{
				selectedRow = -1;
			}

			// Create the table
			FocusManager.Add(_table = AddChild(new Table(data, true, titles)
			{
				TableRowKeyPressed = delegate(object sender, TableRowKeyPressedEventArgs e)
				{
					if (e.Key == KeypadKey.Select)
					{
						// Rows are shown 1-based, so row 0 is titled with "#1".
						AppContext.Navigator.PushNormalView(new ReportView(string.Format("{0} #{1}", Lang.HH_Reports_StationReview_Title, (e.Row + 1).ToString(NumberFormatInfo.InvariantInfo)), Title, Reports.GetStationReviewData(dataFile, dataFile.Stations[e.Row], true), null));
					}
					else if (e.Key == KeypadKey.Backspace)
					{
						Navigator.PushPopupView(
							new MessageBox(Lang.HH_DataCollection_DeleteStation_Confirmation, Lang.SS_Common_Confirmation, MessageBoxButtonType.Delete, MessageBoxButtonType.Cancel,
							               delegate (object sender1, MessageBoxEventArgs e1)
							               {
								               if (e1.ButtonType != MessageBoxButtonType.Delete)
								               {
									               return;
								               }
								               // Remove the station
								               AppContext.DataCollectionModel.DataFile.Stations.Remove(AppContext.DataCollectionModel.DataFile.Stations[e.Row]);
								               // After saving, selection goes to the previous
								               // station when e.Row > 1, otherwise to the station
								               // now at e.Row, otherwise none: deleting row 3 of 5
								               // selects index 2, and deleting the only row selects
								               // nothing.
								               AppContext.DataCollectionModel.DataFileSave();

								               // Refresh
								               RefreshData(e.Row > 1
									                                                 ? AppContext.DataCollectionModel.DataFile.Stations[e.Row - 1]
									                                                 : e.Row < AppContext.DataCollectionModel.DataFile.Stations.Count
										                                                 ? AppContext.DataCollectionModel.DataFile.Stations[e.Row]
										                                                 : null);
							               }));
					}
				}
			}));

			if (selectedRow >= 0)
			{
				_table.SetSelectedRow(selectedRow);
			}
		}

		/// <summary>
		/// Called when a property changes on the data collection model
		/// </summary>
		private void DataCollectionModelPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Any property change, whatever its name, rebuilds the table.
			RefreshData(AppContext.DataCollectionModel.SelectedStation);
		}
		#endregion

		
		/// <summary>
		/// Releases resources used by this control
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// The handler is removed only on the first dispose; base.Dispose runs every time.
			if (!IsDisposed)
			{
				AppContext.DataCollectionModel.PropertyChanged -= DataCollectionModelPropertyChanged;
			}
			base.Dispose(disposing);
		}
	}
}
