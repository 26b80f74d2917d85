/*
 * Main window view model that mirrors application settings into bindable properties, owns the
 * current data session model and derives the window title from it. The constructor copies the
 * settings, subscribes to the static settings-changed event and wraps any session the files
 * manager already holds; every later settings change re-runs the same copy. Assigning DataSession
 * moves the PropertyChanged subscription to the new session, disposes the previous one and
 * refreshes the title. Dispose removes the static subscription, disposes the session and clears
 * the shared connection's driver.
 */
using System;
using System.ComponentModel;
using TalteVan.AppLogic;
using TalteVan.AppLogic.DataCollection;
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.AppLogic.Screens.Shared.Connection;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection;
using TalteVan.Framework.Data;
using TalteVan.Globals;

namespace TalteVan.Clients.Wpf.Screens.Main
{
	public class MainWindowModel : TalteVan.Framework.UI.Mvvm.ModelBase, IDisposable
	{
		private bool _isMovingBoatEnabled;
		private bool _isStationaryEnabled;
		private bool _isOnlyOneDataCollectionProcessEnabled;
		private bool _isToolboxPanelVisible;
		private bool _movingBoatShowMeasurementTabs = WpfSettings.MovingBoatShowMeasurementTabsWhenSummaryIsVisible;
		private int _movingBoatVisibleTimeSeriesChartCount = WpfSettings.MovingBoatVisibleTimeSeriesChartCount;
		private bool _movingBoatShowSummaryPanel = AppLogicSettings.MovingBoatShowSummaryPanel;
		private bool _movingBoatShowQCPanel = AppLogicSettings.MovingBoatShowQCWarnings;
		private int _stationaryVisibleTimeSeriesChartCount = WpfSettings.StationaryVisibleTimeSeriesChartCount;
		private TalteVan.AppLogic.Screens.Shared.DataSession.IDataSessionModel _dataSession;
		private string _windowTitle;
		private bool _isDisposed;

		public BusyStatusModel BusyStatus { get; } = new();

		public MainWindowModel()
		{
			CopyAppSettingsPropertiesToModel();
			AppLogicSettings.SettingsChanged += AppSettingsChanged;
			if (DataCollectionSessionFilesManager.DataSession != null)
			{
				// If the stored session cannot be wrapped, it is discarded, so the window starts
				// with no session instead of failing to construct.
				try
				{
					DataSession = DataSessionFactory.NewDataSessionModel(DataCollectionSessionFilesManager.DataSession);
				}
				catch (Exception)
				{
					DataCollectionSessionFilesManager.DiscardDataCollectionSession();
				}
			}
			// Needed when no session was restored: the DataSession setter then never ran and the
			// title would otherwise stay null.
			UpdateWindowTitle();
		}

		public ConnectionModel Connection => AppLogicContext.Connection;

		public NetworkRtkConnectionModel NetworkRtkConnection => AppLogicContext.NetworkRtkConnection;

		public bool IsDataCollectionAllowed => DataCollectionSessionFilesManager.IsDataCollectionAllowed;

		public bool IsOnlyOneDataCollectionProcessEnabled
		{
			get => _isOnlyOneDataCollectionProcessEnabled;
			set => SetProperty(ref _isOnlyOneDataCollectionProcessEnabled, value);
		}

		public bool IsMovingBoatEnabled
		{
			get => _isMovingBoatEnabled;
			set => SetProperty(ref _isMovingBoatEnabled, value);
		}

		public bool IsStationaryEnabled
		{
			get => _isStationaryEnabled;
			set => SetProperty(ref _isStationaryEnabled, value);
		}

		public string WindowTitle
		{
			get => _windowTitle;
			private set => SetProperty(ref _windowTitle, value);
		}

		public bool MovingBoatShowMeasurementTabs
		{
			get => _movingBoatShowMeasurementTabs;
			private set => SetProperty(ref _movingBoatShowMeasurementTabs, value);
		}

		public int MovingBoatVisibleTimeSeriesChartCount
		{
			get => _movingBoatVisibleTimeSeriesChartCount;
			private set => SetProperty(ref _movingBoatVisibleTimeSeriesChartCount, value);
		}

		public bool MovingBoatShowSummaryPanel
		{
			get => _movingBoatShowSummaryPanel;
			private set => SetProperty(ref _movingBoatShowSummaryPanel, value);
		}

		public bool MovingBoatShowQCPanel
		{
			get => _movingBoatShowQCPanel;
			private set => SetProperty(ref _movingBoatShowQCPanel, value);
		}

		public bool IsToolboxPanelVisible
		{
			get => _isToolboxPanelVisible;
			set => SetProperty(ref _isToolboxPanelVisible, value);
		}

		public int StationaryVisibleTimeSeriesChartCount
		{
			get => _stationaryVisibleTimeSeriesChartCount;
			private set => SetProperty(ref _stationaryVisibleTimeSeriesChartCount, value);
		}

		/// <summary>
		/// The packed file written when data collection is finished; it is opened for post-processing afterwards.
		/// </summary>
		public string SessionPathToOpenAfterDataCollection { get; set; }

		public IDataSessionModel DataSession
		{
			get => _dataSession;
			set
			{
				// Reassigning the same instance returns here, so a live session is never disposed
				// by a redundant set.
				if (_dataSession == value)
				{
					return;
				}
				// The old session is unsubscribed and disposed before the new value is stored;
				// assigning null therefore ends the current session and leaves the title as the
				// bare prefix.
				if (_dataSession != null)
				{
					_dataSession.PropertyChanged -= DataSessionOnPropertyChanged;
				}
				(_dataSession as IDisposable)?.Dispose();
				SetProperty(ref _dataSession, value);
				if (_dataSession != null)
				{
					_dataSession.PropertyChanged += DataSessionOnPropertyChanged;
				}
				UpdateWindowTitle();
			}
		}

		private void DataSessionOnPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// The title depends on the session name and its unsaved flag, so only
			// HasUnsavedChanges notifications, as matched by the helper, rebuild it.
			if (GlobalUtilities.IsNullOrValue(e.PropertyName, "HasUnsavedChanges"))
			{
				UpdateWindowTitle();
			}
		}

		public void UpdateWindowTitle()
		{
			// Example: a session named Survey1 with unsaved changes gives the prefix followed by "
			// - Survey1*"; once it is saved the asterisk drops.
			WindowTitle = "RSQ" + ((DataSession == null) ? "" : (" - " + DataSession.GetSessionDisplayName() + (DataSession.HasUnsavedChanges ? "*" : "")));
		}

		private void AppSettingsChanged(object sender, EventArgs eventArgs)
		{
			CopyAppSettingsPropertiesToModel();
		}

		private void CopyAppSettingsPropertiesToModel()
		{
			// Example: with only MovingBoat enabled, IsOnlyOneDataCollectionProcessEnabled and
			// IsMovingBoatEnabled become true and IsStationaryEnabled false; with both enabled the
			// first is false. Each setter goes through SetProperty, so bindings are notified.
			IsOnlyOneDataCollectionProcessEnabled = AppLogicSettings.EnabledDataCollectionProcesses.Count == 1;
			IsMovingBoatEnabled = AppLogicSettings.EnabledDataCollectionProcesses.Contains(DataCollectionProcess.MovingBoat);
			IsStationaryEnabled = AppLogicSettings.EnabledDataCollectionProcesses.Contains(DataCollectionProcess.Stationary);
			MovingBoatShowMeasurementTabs = WpfSettings.MovingBoatShowMeasurementTabsWhenSummaryIsVisible;
			MovingBoatVisibleTimeSeriesChartCount = WpfSettings.MovingBoatVisibleTimeSeriesChartCount;
			MovingBoatShowSummaryPanel = AppLogicSettings.MovingBoatShowSummaryPanel;
			MovingBoatShowQCPanel = AppLogicSettings.MovingBoatShowQCWarnings;
			StationaryVisibleTimeSeriesChartCount = WpfSettings.StationaryVisibleTimeSeriesChartCount;
		}

		public void Dispose()
		{
			// The flag turns repeated Dispose calls into no-ops.
			if (_isDisposed)
			{
				return;
			}
			_isDisposed = true;
			// The settings event is static, so without this unsubscribe it would keep this model
			// reachable and keep calling it after disposal.
			AppLogicSettings.SettingsChanged -= AppSettingsChanged;
			(_dataSession as IDisposable)?.Dispose();
			// Connection comes from the shared AppLogicContext, so clearing its driver affects the
			// application-wide connection.
			Connection.ConnectionDriver = null;
		}
	}
}
