/*
 * Holds an editable copy of the application settings for the settings window. The constructor
 * reads values from AppSettings and the current display units, and builds the language list from
 * .lang files on disk. Each bound setter ignores unchanged values, raises a change notification
 * and sets HasChanges. Nothing reaches AppSettings until SaveSettings runs, which the dialog calls
 * after its folder check and CheckIsValid pass, or directly when the language changed. The
 * connection speed and baud-rate scanning settings are coupled: lowering the maximum rate below
 * 57600 forces scanning on and disables its control.
 */
namespace Talrarel.UI.Dialogs.Settings
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text;
	using Talrarel.BusinessLogic;
	using Talrarel.BusinessLogic.Devices;
	using Talrarel.Framework.UI;
	using Talrarel.Framework.Units;
	using Talrarel.Globals;
	using Talrarel.Globals.Localization;
	using Talrarel.UI.UserControls;
	using Talrarel.UI.Utilities.Validation;
	using Talrarel.UI.Views.SystemConfiguration;

	public sealed class SettingsDialogModel : ControlModelBase
	{
		/// <summary>
		/// Only ever set to true in this class; nothing resets it after a save.
		/// </summary>
		private bool _hasChanges;
		/// <summary>
		/// Set by SetDefaultGraphicslAndTabularSettings and acted on only inside SaveSettings.
		/// </summary>
		private bool _setDefaultSettings;
		/// <summary>
		/// Language stored when the dialog opened: the key is the .lang file path, or null for the
		/// built-in default, and the value is the display text.
		/// </summary>
		private readonly KeyValuePair<string, string> _generalLanguageSaved;
		private KeyValuePair<string, string> _generalSelectedLanguage;
		private string _downloadedFilesFolder;
		private SystemConfigurationViewBackground _systemConfigurationViewBackground;
		private int _connectionMaxBaudRate;
		private ScanBaudRatesBelow57600 _scanBaudRatesBelow57600;
		private ProfileDataExport _profileDataExport;
		private bool _isScanBaudRatesBelow57600Enabled;
		private bool _isVerifySystemClockChecked;
		private bool _isVerifySiteMemoryChecked;
		private bool _isCheckPressureCalibrationChecked;
		private IUnitOfMeasurement _unitsDepth;
		private IUnitOfMeasurement _unitsVelocity;
		private IUnitOfMeasurement _unitsFlow;
		private IUnitOfMeasurement _unitsVolume;
		private IUnitOfMeasurement _unitsArea;
		private IUnitOfMeasurement _unitsTemperature;
		private IUnitOfMeasurement _unitsSoundSpeed;
		private IUnitOfMeasurement _unitsPressure;

		public SettingsDialogModel( MainWindowModel mainWindowModel )
			: base( mainWindowModel.Resolver )
		{
			this.AppContext = mainWindowModel.AppContext;

			// A stored folder that no longer exists becomes null, so the OK handler makes the user
			// pick a new one before saving.
			this._downloadedFilesFolder = AppSettings.DownloadedFilesFolder;
			if( this._downloadedFilesFolder != null )
			{
				if( !Directory.Exists( this._downloadedFilesFolder ) )
				{
					this._downloadedFilesFolder = null;
				}
			}

			this._systemConfigurationViewBackground = AppSettings.SystemConfigurationBackground;

			this._connectionMaxBaudRate = AppSettings.ConnectionMaxBaudRate;

			this._scanBaudRatesBelow57600 = AppSettings.ScanBaudRatesBelow57600;
			this._profileDataExport = AppSettings.ProfileDataExport;

			this._isVerifySystemClockChecked = AppSettings.IsVerifySystemClockChecked;
			// Constructed with 1 and 24*60*60/2 = 43200 (integer arithmetic); CheckIsValid later
			// reads IsValid from this object.
			this.MaximumTimeDifference = new ValidatedDouble( "F0", true, 1D, 24 * 60 * 60 / 2 );
			this.MaximumTimeDifference.Value = AppSettings.MaximumTimeDifference;

			this._isVerifySiteMemoryChecked = AppSettings.IsVerifySiteMemoryChecked;
			this.MaximumIdleTime = new ValidatedDouble( "F0", true, 1D, 365 );
			this.MaximumIdleTime.Value = AppSettings.MaximumIdleTime;

			this._isCheckPressureCalibrationChecked = AppSettings.IsCheckPressureCalibrationChecked;

			// Runs after _connectionMaxBaudRate is loaded, because the enabled state is derived
			// from it.
			this.UpdateIsScanBaudRatesBelow57600EnabledEnabled();

			this._unitsDepth = PresentationConstants.DisplayUnits.DepthUnits;
			this._unitsVelocity = PresentationConstants.DisplayUnits.VelocityUnits;
			this._unitsFlow = PresentationConstants.DisplayUnits.FlowUnits;
			this._unitsVolume = PresentationConstants.DisplayUnits.VolumeUnits;
			this._unitsArea = PresentationConstants.DisplayUnits.AreaUnits;
			this._unitsTemperature = PresentationConstants.DisplayUnits.TemperatureUnits;
			this._unitsSoundSpeed = PresentationConstants.DisplayUnits.SoundSpeedUnits;
			this._unitsPressure = PresentationConstants.DisplayUnits.PressureUnits;

			this._setDefaultSettings = false;

			// Fill languages
			string selectedLanguageFile = AppSettings.GetRegistrySetting( "LanguageFile", "" ).ToLowerInvariant();
			this.GeneralLanguages = new List<KeyValuePair<string, string>>();
			// The default entry has a null key. If the current translation renders Common_Default
			// differently from its original text, "/Default" is appended so the entry stays
			// recognisable, e.g. "Standard/Default"; when untranslated, the text is shown alone.
			this._generalLanguageSaved = new KeyValuePair<string, string>( null, Lang.Common_Default + ( Lang.Common_Default == Lang.CurrentTranslation.GetOriginalValue( Lang.Common_Default ) ? "" : "/Default" ) );
			this.GeneralLanguages.Add( this._generalLanguageSaved );

			// Union merges in the custom folder's files and drops exact duplicate paths; the
			// custom folder is optional, while the main folder is read unconditionally.
			string[] filenames = Directory.GetFiles( Constants.LanguagesFolder, "*.lang" );
			if( Directory.Exists( Constants.CustomLanguagesFolder ) )
			{
				filenames = filenames.Union( Directory.GetFiles( Constants.CustomLanguagesFolder, "*.lang" ) ).ToArray();
			}

			foreach( string filename in filenames )
			{
				try
				{
					// Only InvalidDataException is caught, so such a file is skipped while any
					// other exception leaves the constructor.
					Translation translation = Lang.ParseTranslationData( File.ReadAllText( filename, Encoding.UTF8 ) );

					string name = LangOperations.GetCultureNativeName( translation.CultureName );
					// Files whose culture has no native name are left out of the list.
					if( name == null )
					{
						continue;
					}

					// Example: a custom file de.lang whose culture's native name is Deutsch is
					// shown as "Deutsch/Custom de"; the same file in the main folder shows as
					// "Deutsch/de".
					string display = name + "/" + ( filename.StartsWith( Constants.CustomLanguagesFolder, StringComparison.OrdinalIgnoreCase ) ? "Custom " : "" ) + Path.GetFileNameWithoutExtension( filename );

					// Add the translation to the collection
					KeyValuePair<string, string> file = new KeyValuePair<string, string>( filename, display );
					this.GeneralLanguages.Add( file );
					// Both sides are lowercased, so the registry path matches regardless of case;
					// with no match the default entry stays the saved one.
					if( filename.ToLowerInvariant() == selectedLanguageFile )
					{
						this._generalLanguageSaved = file;
					}
				}
				catch( InvalidDataException )
				{
					// Ignore translations with invalid data
				}
			}

			// Selection starts equal to the saved entry, so IsLanguageUpdated is false until the
			// user picks another.
			this._generalSelectedLanguage = this._generalLanguageSaved;
		}

		public AppContextModel AppContext { get; private set; }

		public bool IsLanguageUpdated
		{
			get
			{
				// Compares keys only, so the default entry (null key) against another default
				// counts as unchanged.
				return this._generalSelectedLanguage.Key != this._generalLanguageSaved.Key;
			}
		}

		public string LanguageLabel
		{
			get
			{
				string value = "Language/Lenguaje/Langage/Sprache";
				// Prefixes the current translation's word for Language unless the fixed text
				// already contains it, ignoring case: "Sprache" leaves it unchanged, while
				// "Lingua" gives "Lingua/Language/Lenguaje/Langage/Sprache".
				if( !value.ToUpperInvariant().Contains( Lang.Common_Language.ToUpperInvariant() ) )
				{
					value = Lang.Common_Language + "/" + value;
				}

				return value;
			}
		}

		public KeyValuePair<string, string> GeneralSelectedLanguage
		{
			get
			{
				return this._generalSelectedLanguage;
			}

			set
			{
				// Matches on key, so choosing the entry already selected neither notifies nor
				// marks changes.
				if( this._generalSelectedLanguage.Key != value.Key )
				{
					this._generalSelectedLanguage = value;
					this.NotifyPropertyChanged( "GeneralSelectedLanguage" );
					this.HasChanges = true;
				}
			}
		}

		public List<KeyValuePair<string, string>> GeneralLanguages { get; private set; }
		public ValidatedDouble MaximumTimeDifference { get; private set; }
		public ValidatedDouble MaximumIdleTime { get; private set; }

		public bool HasChanges
		{
			get{ return this._hasChanges; }
			private set
			{
				if( this._hasChanges == value )
				{
					return;
				}

				this._hasChanges = value;
				this.NotifyPropertyChanged( "HasChanges" );
			}
		}

		public string DownloadedFilesFolder
		{
			get
			{
				return this._downloadedFilesFolder;
			}

			set
			{
				if( this._downloadedFilesFolder == value )
				{
					return;
				}

				this._downloadedFilesFolder = value;
				this.NotifyPropertyChanged( "DownloadedFilesFolder" );
				this.HasChanges = true;
			}
		}

		public SystemConfigurationViewBackground SystemConfigurationViewBackground
		{
			get
			{
				return this._systemConfigurationViewBackground;
			}

			set
			{
				if( this._systemConfigurationViewBackground == value )
				{
					return;
				}

				this._systemConfigurationViewBackground = value;
				this.NotifyPropertyChanged( "SystemConfigurationViewBackground" );
				this.HasChanges = true;
			}
		}

		public int ConnectionMaxBaudRate
		{
			get
			{
				return this._connectionMaxBaudRate;
			}

			set
			{
				if( this._connectionMaxBaudRate == value )
				{
					return;
				}

				this._connectionMaxBaudRate = value;
				this.NotifyPropertyChanged( "ConnectionMaxBaudRate" );
				this.HasChanges = true;

				// Below 57600, a Never scan setting is changed to Always through the
				// property, so the change is notified and marked.
				if( this._connectionMaxBaudRate < 57600 && this._scanBaudRatesBelow57600 == ScanBaudRatesBelow57600.Never )
				{
					this.ScanBaudRatesBelow57600 = ScanBaudRatesBelow57600.Always;
				}

				// Recomputed after any forced change: 38400 with Never yields Always and disables
				// the control, while exactly 57600 keeps it enabled.
				this.UpdateIsScanBaudRatesBelow57600EnabledEnabled();
			}
		}

		public ScanBaudRatesBelow57600 ScanBaudRatesBelow57600
		{
			get
			{
				return this._scanBaudRatesBelow57600;
			}

			set
			{
				if( this._scanBaudRatesBelow57600 == value )
				{
					return;
				}

				this._scanBaudRatesBelow57600 = value;
				this.NotifyPropertyChanged( "ScanBaudRatesBelow57600" );
				this.HasChanges = true;
			}
		}

		public ProfileDataExport ProfileDataExport
		{
			get
			{
				return this._profileDataExport;
			}

			set
			{
				if( this._profileDataExport == value )
				{
					return;
				}

				this._profileDataExport = value;
				this.NotifyPropertyChanged( "ProfileDataExport" );
				this.HasChanges = true;
			}
		}

		/// <summary>
		/// No HasChanges here because this is derived display state, not a saved setting.
		/// </summary>
		public bool IsScanBaudRatesBelow57600Enabled
		{
			get
			{
				return this._isScanBaudRatesBelow57600Enabled;
			}

			set
			{
				if( this._isScanBaudRatesBelow57600Enabled == value )
				{
					return;
				}

				this._isScanBaudRatesBelow57600Enabled = value;
				this.NotifyPropertyChanged( "IsScanBaudRatesBelow57600Enabled" );
			}
		}

		public bool IsVerifySystemClockChecked
		{
			get
			{
				return this._isVerifySystemClockChecked;
			}
			
			set
			{
				if( this._isVerifySystemClockChecked == value )
				{
					return;
				}

				this._isVerifySystemClockChecked = value;
				this.NotifyPropertyChanged( "IsVerifySystemClockChecked" );
				this.HasChanges = true;
			}
		}

		public bool IsVerifySiteMemoryChecked
		{
			get
			{
				return this._isVerifySiteMemoryChecked;
			}

			set
			{
				if( this._isVerifySiteMemoryChecked == value )
				{
					return;
				}

				this._isVerifySiteMemoryChecked = value;
				this.NotifyPropertyChanged( "IsVerifySiteMemoryChecked" );
				this.HasChanges = true;
			}
		}

		public bool IsCheckPressureCalibrationChecked
		{
			get
			{
				return this._isCheckPressureCalibrationChecked;
			}

			set
			{
				if( this._isCheckPressureCalibrationChecked == value )
				{
					return;
				}

				this._isCheckPressureCalibrationChecked = value;
				this.NotifyPropertyChanged( "IsCheckPressureCalibrationChecked" );
				this.HasChanges = true;
			}
		}

		/// <summary>
		/// == on an interface type compares references, so a different object describing the same
		/// unit still counts as a change.
		/// </summary>
		public IUnitOfMeasurement UnitsDepth
		{
			get{ return this._unitsDepth; }
		
			set
			{
				if( this._unitsDepth == value )
				{
					return;
				}

				this._unitsDepth = value;
				this.NotifyPropertyChanged( "UnitsDepth" );
				this.HasChanges = true;
			}
		}

		public IUnitOfMeasurement UnitsVelocity
		{
			get{ return this._unitsVelocity; }
		
			set
			{
				if( this._unitsVelocity == value )
				{
					return;
				}

				this._unitsVelocity = value;
				this.NotifyPropertyChanged( "UnitsVelocity" );
				this.HasChanges = true;
			}
		}

		public IUnitOfMeasurement UnitsFlow
		{
			get{ return this._unitsFlow; }
		
			set
			{
				if( this._unitsFlow == value )
				{
					return;
				}

				this._unitsFlow = value;
				this.NotifyPropertyChanged( "UnitsFlow" );
				this.HasChanges = true;
			}
		}

		public IUnitOfMeasurement UnitsVolume
		{
			get{ return this._unitsVolume; }
		
			set
			{
				if( this._unitsVolume == value )
				{
					return;
				}

				this._unitsVolume = value;
				this.NotifyPropertyChanged( "UnitsVolume" );
				this.HasChanges = true;
			}
		}

		public IUnitOfMeasurement UnitsArea
		{
			get{ return this._unitsArea; }
		
			set
			{
				if( this._unitsArea == value )
				{
					return;
				}

				this._unitsArea = value;
				this.NotifyPropertyChanged( "UnitsArea" );
				this.HasChanges = true;
			}
		}

		public IUnitOfMeasurement UnitsTemperature
		{
			get{ return this._unitsTemperature; }
		
			set
			{
				if( this._unitsTemperature == value )
				{
					return;
				}

				this._unitsTemperature = value;
				this.NotifyPropertyChanged( "UnitsTemperature" );
				this.HasChanges = true;
			}
		}

		public IUnitOfMeasurement UnitsSoundSpeed
		{
			get{ return this._unitsSoundSpeed; }
		
			set
			{
				if( this._unitsSoundSpeed == value )
				{
					return;
				}

				this._unitsSoundSpeed = value;
				this.NotifyPropertyChanged( "UnitsSoundSpeed" );
				this.HasChanges = true;
			}
		}

		public IUnitOfMeasurement UnitsPressure
		{
			get{ return this._unitsPressure; }
		
			set
			{
				if( this._unitsPressure == value )
				{
					return;
				}

				this._unitsPressure = value;
				this.NotifyPropertyChanged( "UnitsPressure" );
				this.HasChanges = true;
			}
		}

		/// <summary>
		/// Each list comes straight from its measurement type's IqUnits, the same source
		/// SetDefaultUnits picks from in the dialog.
		/// </summary>
		public IEnumerable<IUnitOfMeasurement> UnitsDepthList
		{
			get{ return LengthMeasurementType.Instance.IqUnits; }
		}

		public IEnumerable<IUnitOfMeasurement> UnitsVelocityList
		{
			get{ return VelocityMeasurementType.Instance.IqUnits; }
		}

		public IEnumerable<IUnitOfMeasurement> UnitsFlowList
		{
			get{ return FlowMeasurementType.Instance.IqUnits; }
		}

		public IEnumerable<IUnitOfMeasurement> UnitsVolumeList
		{
			get{ return VolumeMeasurementType.Instance.IqUnits; }
		}

		public IEnumerable<IUnitOfMeasurement> UnitsAreaList
		{
			get{ return AreaMeasurementType.Instance.IqUnits; }
		}

		public IEnumerable<IUnitOfMeasurement> UnitsTemperatureList
		{
			get{ return TemperatureMeasurementType.Instance.IqUnits; }
		}

		public IEnumerable<IUnitOfMeasurement> UnitsSoundSpeedList
		{
			get{ return SoundSpeedMeasurementType.Instance.IqUnits; }
		}

		public static IEnumerable<IUnitOfMeasurement> UnitsPressureList
		{
			get{ return PressureMeasurementType.Instance.IqUnits; }
		}

		private void UpdateIsScanBaudRatesBelow57600EnabledEnabled()
		{
			// The scan choice is only editable when the maximum rate is 57600 or higher.
			this.IsScanBaudRatesBelow57600Enabled = this._connectionMaxBaudRate >= 57600;
		}

		/// <summary>
		/// Writes every edited value into AppSettings, then persists them with Save. The language
		/// is handled last, after Save, and only when its key changed from the one loaded at open.
		/// </summary>
		public void SaveSettings()
		{
			// Download Folder
			AppSettings.UpdateDownloadedFilesFolder( this._downloadedFilesFolder );
			
			// SystemConfig Background
			AppSettings.SystemConfigurationBackground = this._systemConfigurationViewBackground;

			// Display Units
			AppSettings.UpdateDisplayUnits( new UnitsConfiguration( this._unitsDepth, this._unitsVelocity, this._unitsFlow, this._unitsVolume, this._unitsArea, this._unitsTemperature, this._unitsSoundSpeed, this._unitsPressure ) );

			// Communication Settings
			AppSettings.ConnectionMaxBaudRate = this._connectionMaxBaudRate;
			AppSettings.ScanBaudRatesBelow57600 = this._scanBaudRatesBelow57600;

			// Profile Settings
			AppSettings.ProfileDataExport = this._profileDataExport;

			// Information Validation
			AppSettings.IsVerifySystemClockChecked = this._isVerifySystemClockChecked;
			// With the check turned off the limit is not written, so the previously stored value
			// is kept.
			if( this._isVerifySystemClockChecked )
			{
				AppSettings.MaximumTimeDifference = this.MaximumTimeDifference.Value;
			}

			// Same rule as the clock check: the idle limit is written only while site memory
			// verification is on.
			AppSettings.IsVerifySiteMemoryChecked = this._isVerifySiteMemoryChecked;
			if( this._isVerifySiteMemoryChecked )
			{
				AppSettings.MaximumIdleTime = this.MaximumIdleTime.Value;
			}

			AppSettings.IsCheckPressureCalibrationChecked = this._isCheckPressureCalibrationChecked;

			// Set default settings of the graphical and tabular if user has selected
			if( this._setDefaultSettings )
			{
				// Runs before Save, so the reset defaults are persisted together with the other
				// values.
				AppSettings.SetDefaultGraphicalAndTabularSettings();
			}

			// Save
			AppSettings.Save();

			// Language
			if( this._generalLanguageSaved.Key != this._generalSelectedLanguage.Key )
			{
				// The default entry's null key is passed on as an empty string.
				AppSettings.SetLanguageFile( this._generalSelectedLanguage.Key ?? "" );
			}
		}

		public void SetDefaultGraphicslAndTabularSettings()
		{
			// Only flags the reset; closing without OK drops it because SaveSettings never runs.
			this.HasChanges = true;
			this._setDefaultSettings = true;
		}

		public void MaximumTimeDifferenceChanged()
		{
			// Called on every key down and key up in the dialog, since edits to the
			// ValidatedDouble bypass the model's setters.
			this.HasChanges = true;
		}

		public void MaximumIdleTimeChanged()
		{
			this.HasChanges = true;
		}

		public bool CheckIsValid()
		{
			// A value is checked only while its checkbox is on: with the clock check off, an
			// invalid time difference still passes, provided the idle-time part is valid or
			// unchecked.
			return ( !this.IsVerifySystemClockChecked || this.MaximumTimeDifference.IsValid ) && ( !this.IsVerifySiteMemoryChecked || this.MaximumIdleTime.IsValid );
		}
	}
}
