/*
 * Loads the application's persisted settings into static properties the first time the class is
 * used. Any missing or invalid value falls back to a built-in default. Callers change the
 * properties directly or through the update methods. Changing display units, the downloaded-files
 * folder, the data-management defaults or the language marks a restart as required. Save writes
 * the settings into a new property bag at the settings path and then raises SettingsUpdated. Two
 * separate helpers read and write string values under a fixed subtree of the current user's
 * registry.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Authentication;
using System.Windows;
using Microsoft.Win32;
using Talrarel.BusinessLogic.Devices;
using Talrarel.Globals;
using Talrarel.Globals.Persistence;
using Talrarel.Globals.Utilities;
using Talrarel.UI.Views.DataManagement;
using Talrarel.UI.Views.SystemConfiguration;

namespace Talrarel.UI
{
	/// <summary>
	/// A static class which stores and manages a collection of application settings, which control
	/// things such as default baud rates, folder locations, and so forth.
	/// </summary>
	internal static class AppSettings
	{
		#region Public Properties

		/// <summary>
		/// Gets a value indicating whether this instance requires a restart of the application
		/// because one or more settings was changed.
		/// </summary>
		/// <value><c>true</c> if this instance is restart required; otherwise, <c>false</c>.
		/// Default value is <c>false</c>.</value>
		public static bool IsRestartRequired { get; private set; }

		/// <summary>
		/// The current display units.
		/// </summary>
		private static UnitsConfiguration _displayUnits = PresentationConstants.DisplayUnits;

		/// <summary>
		/// Gets or sets the downloaded files folder.
		/// </summary>
		/// <value>The downloaded files folder.</value>
		public static String DownloadedFilesFolder { get; private set; }

		/// <summary>
		/// Gets or sets the select files folder.
		/// </summary>
		/// <value>The select files folder.</value>
		public static String SelectedFilesFolder { get; private set; }

		/// <summary>
		/// Sets the exact length of the chart-visibility list and of the default left and right
		/// graph-field lists. A stored field list with fewer valid entries than this is replaced by
		/// defaults on load.
		/// </summary>
		public const int MaxNumberOfGraphs = 6;

		#region System Configuration Settings

		/// <summary>
		/// Clamped on load to the range 9600 to 460800. The setter itself does not clamp.
		/// </summary>
		public static Int32 ConnectionMaxBaudRate { get; set; }
		public static ScanBaudRatesBelow57600 ScanBaudRatesBelow57600 { get; set; }
		public static ProfileDataExport ProfileDataExport { get; set; }
		public static Boolean IsVerifySystemClockChecked { get; set; }
		public static Double MaximumTimeDifference { get; set; }
		public static Boolean IsVerifySiteMemoryChecked { get; set; }
		public static Double MaximumIdleTime { get; set; }
		public static Boolean IsCheckPressureCalibrationChecked { get; set; }

		#endregion System Configuration Settings

		#region Miscellaneous Settings

		public static WindowConfiguration MainWindowConfiguration { get; set; }
		public static Int32 ChannelShapeEditorImportFileFilterIndex { get; set; }
		public static Int32 CsvImportWizardUnitsIndex { get; set; }
		public static Boolean CsvImportWizardIsPipeImport { get; set; }
		public static SystemConfigurationViewBackground SystemConfigurationBackground { get; set; }

		#endregion Miscellaneous Settings

		#region Data Management Settings

		public static Boolean DataManagementIsSampleNumberXAxis { get; set; }
		public static DataDisplayOrganization DataManagementDisplayOrganization { get; set; }
		public static ReadOnlyCollection<Boolean> DataManagementGridFieldsVisibility { get; set; }
		public static ReadOnlyCollection<Boolean> DataManagementChartVisibility { get; set; }
		public static ReadOnlyCollection<DisplayField> DataManagementLeftGraphFields { get; set; }
		public static ReadOnlyCollection<DisplayField> DataManagementRightGraphFields { get; set; }
		public static ProfileDisplayField DataManagementProfileField { get; set; }
		public static Boolean IsSetDefaultGraphicalAndTabularSettings { get; set; }

		#endregion Data Management Settings

		#region Open Previous Session Feature

		public static ReadOnlyCollection<String> PreviouslyOpenFiles { get; set; }

		#endregion Open Previous Session Feature

		#region Last File Loaded

		public static Boolean LastDataViewWasDatabase { get; set; }

		#endregion

		#endregion Public Properties

		#region static constructor

		/// <summary>
		/// Runs once, before the first use of any member. Every property is filled here, so reads
		/// never see unloaded values.
		/// </summary>
		static AppSettings()
		{
			// This folder is not read from the settings file and Save does not write it, so it is
			// always the global constant at startup.
			SelectedFilesFolder = GlobalConstants.MainApplicationSelectedFilesCache;

			PropertyBag root;
			try
			{
				root = PropertyBag.OpenExisting(PresentationConstants.SettingsPath);
			}
			catch (Exception ex)
			{
				// Only exceptions that GlobalUtilities classifies as common fall back to an empty
				// bag. Any other exception escapes the static constructor as a
				// TypeInitializationException, and the class cannot be used for the rest of the
				// run.
				if (!GlobalUtilities.IsCommonException(ex)) throw;
				// The fallback bag is built from an empty string so that the reads below still
				// have a bag to query and take their stated defaults.
				root = PropertyBag.DeserializeFromString("");
			}
			DownloadedFilesFolder = root.GetString("DownloadedFilesFolder", null);
			// A blank or whitespace-only stored path is turned into null, so later code only has
			// to test for null.
			if (String.IsNullOrWhiteSpace(DownloadedFilesFolder)) DownloadedFilesFolder = null;
			// The units come from a nested bag. Save writes them back under the same key.
			_displayUnits = new UnitsConfiguration(root.GetPropertyBag("DisplayUnitsAll", null));

			#region Configuration Tab Variables

			// System configuration settings
			ConnectionMaxBaudRate = root.GetInt32("ConnectionMaxBaudRate", 460800);
			// Example: a stored value of 1000000 becomes 460800, and 4800 becomes 9600.
			if (ConnectionMaxBaudRate > 460800)
				ConnectionMaxBaudRate = 460800;
			else if (ConnectionMaxBaudRate < 9600)
				ConnectionMaxBaudRate = 9600;
			ScanBaudRatesBelow57600 = root.GetEnum("ScanBaudRatesBelow57600",
				ScanBaudRatesBelow57600.AskIfNoDevicesFound);
			ProfileDataExport = root.GetEnum("ProfileDataExport", ProfileDataExport.AllCells);
			IsVerifySystemClockChecked = root.GetBoolean("IsVerifySystemClockChecked", true);
			MaximumTimeDifference = root.GetDouble("MaximumTimeDifference", 120.0);
			IsVerifySiteMemoryChecked = root.GetBoolean("IsVerifySiteMemoryChecked", true);
			MaximumIdleTime = root.GetDouble("MaximumIdleTime", 30.0);
			IsCheckPressureCalibrationChecked = root.GetBoolean("IsCheckPressureCalibrationChecked", true);

			// Miscellaneous settings
			MainWindowConfiguration = new WindowConfiguration(root.GetPropertyBag("MainWindowConfiguration", null));
			// Import dialog indexes and flags are stored as given, with no range check against the
			// lists they index.
			ChannelShapeEditorImportFileFilterIndex = root.GetInt32("ChannelShapeEditorImportFileFilterIndex", 0);
			CsvImportWizardUnitsIndex = root.GetInt32("CsvImportWizardUnitsIndex", 0);
			CsvImportWizardIsPipeImport = root.GetBoolean("CsvImportWizardIsPipeImport", false);
			SystemConfigurationBackground = root.GetEnum("SystemConfigurationBackground",
				SystemConfigurationViewBackground.Image);

			#endregion Configuration Tab Variables

			#region Data Management Tab Variables

			// Graphical and Tabular settings
			DataManagementIsSampleNumberXAxis = root.GetBoolean("DataManagementIsSampleNumberXAxis", false);
			DataManagementDisplayOrganization = root.GetEnum("DataManagementDisplayOrganization",
				UI.Views.DataManagement.DataDisplayOrganization.ByFileName);
			// The stored flags are padded with false and cut to exactly AllDisplayFields.Count
			// entries. With 10 fields and 3 stored flags, the result is those 3 flags followed by
			// 7 false. Extra stored flags are dropped. The default shows sample number, sample
			// time and every field marked ShowInStatistics.
			DataManagementGridFieldsVisibility = new ReadOnlyCollection<Boolean>(root.GetBooleanList(
				"DataManagementGridFieldsVisibility", DisplayFields.AllDisplayFields
					.Select(f => f == DisplayFields.SampleNumberField || f == DisplayFields.SampleTimeField
						|| f.ShowInStatistics).ToArray())
				.Concat(new Boolean[DisplayFields.AllDisplayFields.Count]).Take(DisplayFields.AllDisplayFields.Count)
				.ToArray());
			// The default shows only the first two charts. With MaxNumberOfGraphs at 6 it becomes
			// true, true, false, false, false, false.
			DataManagementChartVisibility = new ReadOnlyCollection<Boolean>(
				root.GetBooleanList("DataManagementChartVisibility", new[] { true, true })
				.Concat(new Boolean[MaxNumberOfGraphs]).Take(MaxNumberOfGraphs).ToArray());
			// The same loading logic runs for the left list and then the right list. Only the key
			// suffix and the fallback differ.
			foreach (var isLeft in new Boolean[] { true, false })
			{
				ReadOnlyCollection<DisplayField> fields;
				try
				{
					// Indexes that match no graph display field are removed before the length
					// check, so unknown fields count as missing.
					Int32[] fieldIndexes = root.GetIntArray(
						"DataManagement" + ( isLeft ? "Left" : "Right" ) + "GraphFields")
						.Where(i => DisplayFields.GraphDisplayFields.Any(f => f.FieldIndex == i)).ToArray();
					// Fewer than MaxNumberOfGraphs valid indexes is treated as corrupt and sends
					// control to the defaults in the catch block. Longer lists are kept as they
					// are.
					if (fieldIndexes.Length < MaxNumberOfGraphs) throw new PersistenceException();
					fields = new ReadOnlyCollection<DisplayField>(
						fieldIndexes.Select(i => DisplayFields.GraphDisplayFields.First(f => f.FieldIndex == i))
							.ToArray());
				}
				catch (PersistenceException)
				{
					// The left fallback is the first six non-system fields. The right fallback is
					// six NoneField entries, meaning no second series.
					if (isLeft)
						fields = new ReadOnlyCollection<DisplayField>(
							DisplayFields.AllDisplayFieldsNoSystemFields.Take(MaxNumberOfGraphs).ToArray());
					else
						fields = new ReadOnlyCollection<DisplayField>(
							Enumerable.Range(0, MaxNumberOfGraphs).Select(i => DisplayFields.NoneField).ToArray());
				}
				if (isLeft)
					DataManagementLeftGraphFields = fields;
				else
					DataManagementRightGraphFields = fields;
			}
			var profileFieldIndex = root.GetInt32("DataManagementProfileField",
				ProfileDisplayFields.NoneProfileField.FieldIndex);
			// A stored index that is not among the profile combo fields falls back to
			// NoneProfileField rather than failing.
			DataManagementProfileField = ProfileDisplayFields.ProfileComboDisplayFields.FirstOrDefault(
				f => f.FieldIndex == profileFieldIndex) ?? ProfileDisplayFields.NoneProfileField;
			// This is cleared on every load. Only SetDefaultGraphicalAndTabularSettings sets it.
			IsSetDefaultGraphicalAndTabularSettings = false;

			#endregion Data Management Tab Variables

			#region Open Previous Session Feature

			// Unlike the settings file load above, any exception here is caught. Both failure and
			// the default give a list holding one empty string.
			try
			{ PreviouslyOpenFiles = new ReadOnlyCollection<String>( root.GetStringList("PreviouslyOpenFiles",
				new ReadOnlyCollection<String>(new[] { "" }) )); }
			catch (Exception)
			{
				PreviouslyOpenFiles = new ReadOnlyCollection<String>(new[] { "" });
			}

			#endregion Open Previous Session Feature

			#region Last File Loaded

			// This is not persisted, so it starts as false on every run.
			LastDataViewWasDatabase = false;

			#endregion
		}

		#endregion static constructor

		#region Public Methods

		/// <summary>
		/// Compares all eight unit kinds one by one. If they are identical, nothing changes and no
		/// restart is flagged. Otherwise the new configuration replaces the old one and a restart
		/// is required.
		/// </summary>
		public static void UpdateDisplayUnits(UnitsConfiguration newDisplayUnitsConfiguration)
		{
			if (_displayUnits.AreaUnits == newDisplayUnitsConfiguration.AreaUnits
					&& _displayUnits.DepthUnits == newDisplayUnitsConfiguration.DepthUnits
					&& _displayUnits.FlowUnits == newDisplayUnitsConfiguration.FlowUnits
					&& _displayUnits.PressureUnits == newDisplayUnitsConfiguration.PressureUnits
					&& _displayUnits.TemperatureUnits == newDisplayUnitsConfiguration.TemperatureUnits
					&& _displayUnits.VelocityUnits == newDisplayUnitsConfiguration.VelocityUnits
					&& _displayUnits.VolumeUnits == newDisplayUnitsConfiguration.VolumeUnits
					&& _displayUnits.SoundSpeedUnits == newDisplayUnitsConfiguration.SoundSpeedUnits) return;
			_displayUnits = newDisplayUnitsConfiguration;
			IsRestartRequired = true;
		}

		public static void UpdateDownloadedFilesFolder(String folderPath)
		{
			// Uses ordinal string equality, so a path differing only in case or a trailing slash
			// still counts as a change and flags a restart.
			if (DownloadedFilesFolder == folderPath) return;
			DownloadedFilesFolder = folderPath;
			IsRestartRequired = true;
		}

		/// <summary>
		/// Sets the default graphical and tabular settings for the Data Management.
		/// </summary>
		public static void SetDefaultGraphicalAndTabularSettings()
		{
			// These values mirror the fallbacks used by the static constructor. Keep the two in
			// step when changing either.
			DataManagementIsSampleNumberXAxis = false;
			DataManagementDisplayOrganization = UI.Views.DataManagement.DataDisplayOrganization.ByFileName;
			DataManagementGridFieldsVisibility = new ReadOnlyCollection<Boolean>(
				DisplayFields.AllDisplayFields.Select(f => f == DisplayFields.SampleNumberField
					|| f == DisplayFields.SampleTimeField || f.ShowInStatistics).ToArray()
				.Concat(new Boolean[DisplayFields.AllDisplayFields.Count]).Take(DisplayFields.AllDisplayFields.Count)
				.ToArray());
			DataManagementChartVisibility = new ReadOnlyCollection<Boolean>(
				( new[] { true, true }).Concat(new Boolean[MaxNumberOfGraphs]).Take(MaxNumberOfGraphs).ToArray());
			foreach (var isLeft in new Boolean[] { true, false })
			{
				ReadOnlyCollection<DisplayField> fields = isLeft ? new ReadOnlyCollection<DisplayField>(
					DisplayFields.AllDisplayFieldsNoSystemFields.Take(MaxNumberOfGraphs).ToArray()) :
					new ReadOnlyCollection<DisplayField>(
					Enumerable.Range(0, MaxNumberOfGraphs).Select(i => DisplayFields.NoneField).ToArray());
				if (isLeft)
					DataManagementLeftGraphFields = fields;
				else
					DataManagementRightGraphFields = fields;
			}
			var profileFieldIndex = ProfileDisplayFields.NoneProfileField.FieldIndex;
			DataManagementProfileField = ProfileDisplayFields.ProfileComboDisplayFields.FirstOrDefault(
				f => f.FieldIndex == profileFieldIndex) ?? ProfileDisplayFields.NoneProfileField;
			// Records that defaults were applied, then flags a restart.
			IsSetDefaultGraphicalAndTabularSettings = true;
			IsRestartRequired = true;
		}

		/// <summary>
		/// SelectedFilesFolder, LastDataViewWasDatabase, the defaults flag and the restart flag are
		/// not written here.
		/// </summary>
		public static void Save()
		{
			var root = new PropertyBag();

			root.AddValue("DisplayUnitsAll", _displayUnits.Serialize());
			root.AddValue("DownloadedFilesFolder", DownloadedFilesFolder);

			#region Configuration Tab Variables

			// System configuration settings
			root.AddValue("ConnectionMaxBaudRate", ConnectionMaxBaudRate);
			root.AddValue("ScanBaudRatesBelow57600", ScanBaudRatesBelow57600);
			root.AddValue("ProfileDataExport", ProfileDataExport);
			root.AddValue("IsVerifySystemClockChecked", IsVerifySystemClockChecked);
			root.AddValue("MaximumTimeDifference", MaximumTimeDifference);
			root.AddValue("IsVerifySiteMemoryChecked", IsVerifySiteMemoryChecked);
			root.AddValue("MaximumIdleTime", MaximumIdleTime);
			root.AddValue("IsCheckPressureCalibrationChecked", IsCheckPressureCalibrationChecked);

			// Miscellaneous settings
			root.AddValue("MainWindowConfiguration", MainWindowConfiguration.Serialize());
			root.AddValue("ChannelShapeEditorImportFileFilterIndex", ChannelShapeEditorImportFileFilterIndex);
			root.AddValue("CsvImportWizardUnitsIndex", CsvImportWizardUnitsIndex);
			root.AddValue("CsvImportWizardIsPipeImport", CsvImportWizardIsPipeImport);
			root.AddValue("SystemConfigurationBackground", SystemConfigurationBackground);

			#endregion Configuration Tab Variables

			#region Data Management Tab Variables

			// Graphical and Tabular settings
			root.AddValue("DataManagementIsSampleNumberXAxis", DataManagementIsSampleNumberXAxis);
			root.AddValue("DataManagementDisplayOrganization", DataManagementDisplayOrganization);
			root.AddValue("DataManagementGridFieldsVisibility", DataManagementGridFieldsVisibility);
			root.AddValue("DataManagementChartVisibility", DataManagementChartVisibility);
			// Graph fields are stored as FieldIndex arrays, which the static constructor reads
			// back with GetIntArray and validates.
			root.AddValue("DataManagementLeftGraphFields", DataManagementLeftGraphFields
				.Select(f => f.FieldIndex).ToArray());
			root.AddValue("DataManagementRightGraphFields", DataManagementRightGraphFields
				.Select(f => f.FieldIndex).ToArray());
			root.AddValue("DataManagementProfileField", DataManagementProfileField.FieldIndex);

			#endregion Data Management Tab Variables

			#region Open Previous Session Feature

			root.AddValue("PreviouslyOpenFiles", PreviouslyOpenFiles);

			#endregion Open Previous Session Feature

			// Creates the folder first so that the first save on a machine without the folder can
			// write the file.
			CommonUtilities.CreateFolderForFileIfNeeded(PresentationConstants.SettingsPath);
			root.SaveToFile(PresentationConstants.SettingsPath);
			// Subscribers are notified only after the file is written. If saving throws, the event
			// is not raised.
			NotifySettingsUpdated();
		}

		public static event EventHandler SettingsUpdated;

		private static void NotifySettingsUpdated()
		{
			// Copies the delegate to a local so the handler list cannot change between the null
			// check and the call. The sender is the current Application.
			var h = SettingsUpdated;
			if (h != null) h(Application.Current, new EventArgs());
		}

		/// <summary>
		/// The path is taken relative to a fixed base key under HKEY_CURRENT_USER, and its last
		/// segment is the value name. Example: "A\B" reads value "B" of the base key's subkey "A".
		/// A missing key, a missing value or a non-string value returns defaultValue.
		/// </summary>
		public static String GetRegistrySetting(String path, String defaultValue)
		{
			path = @"SOFTWARE\TalteVan\IQ\00\" + path;

			int lastSlash = path.LastIndexOf('\\');
			var key = path.Substring(lastSlash + 1);
			path = path.Substring(0, lastSlash);

			var registryKey = Registry.CurrentUser.OpenSubKey(path);
			if (registryKey == null) return defaultValue;

			try
			{
				var value = registryKey.GetValue(key) as String;
				if (value == null) return defaultValue;

				return value;
			}
			finally
			{
				// The key is closed even if reading the value throws.
				registryKey.Close();
			}
		}

		public static void SetRegistrySetting(String path, String registryValue)
		{
			path = @"SOFTWARE\TalteVan\IQ\00\" + path;

			int lastSlash = path.LastIndexOf('\\');
			var key = path.Substring(lastSlash + 1);
			path = path.Substring(0, lastSlash);

			// Opens the key writable and creates it, including any missing parents, when it is
			// absent. The value is written as a string.
			var registryKey = Registry.CurrentUser.OpenSubKey(path, true);
			if (registryKey == null)
			{
				registryKey = Registry.CurrentUser.CreateSubKey(path);

				// Throws only if the key can neither be opened nor created.
				if (registryKey == null)
					throw new InvalidCredentialException("Cannot save setting to registry.");
			}

			registryKey.SetValue(key, registryValue);
			registryKey.Close();
		}

		/// <summary>
		/// The language lives in the registry, not in the settings file, and takes effect only
		/// after a restart.
		/// </summary>
		public static void SetLanguageFile(String languageFile)
		{
			AppSettings.SetRegistrySetting("LanguageFile", languageFile);
			AppSettings.IsRestartRequired = true;
		}

		#endregion Public Methods

	}
}
