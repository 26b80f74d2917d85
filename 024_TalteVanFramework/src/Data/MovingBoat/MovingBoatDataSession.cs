/*
 * Manages a moving-boat measurement session on top of DataSession. The factory methods choose
 * between creating a real-time session, reopening one, and opening one for post-processing. On
 * creation the constructor writes a blank transect setup template; on reopening it reads the
 * stored template back. When a stored measurement configuration has blank system information or
 * compass calibration, reading it fills those fields from the measurement's raw YDFF data, or from
 * its JSON log if that fails. Export and both import builders work through temporary storage: a
 * session is saved to a temporary file, reopened for post-processing, and then edited.
 */
using TalteVan.Framework.Calculations;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools.TemporaryStorage;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using G4CompassMath.Calculations;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.HardwareDriver.Connection;

namespace TalteVan.Framework.Data.MovingBoat
{
	public sealed class MovingBoatDataSession : DataSession
	{
		private const string TransectSetupTemplateFile = "/TransectSetupTemplate.json";
		private const string SummaryFile = "/Summary.json";
		/// <summary>
		/// Creates a new data-collection session at path. The constructor stores a blank transect
		/// setup template in it.
		/// </summary>
		public static MovingBoatDataSession CreateRealTimeSession(string path)
		{
			return new MovingBoatDataSession(path, true, true);
		}
		/// <summary>
		/// Reopens an existing data-collection session. The constructor reads the stored template,
		/// so a session whose template cannot be loaded fails here.
		/// </summary>
		public static MovingBoatDataSession OpenRealTimeSession(string path)
		{
			return new MovingBoatDataSession(path, true, false);
		}
		/// <summary>
		/// Opens an existing session for post-processing (not data collection) without creating
		/// anything.
		/// </summary>
		public static MovingBoatDataSession OpenPostProcessingSession(string path)
		{
			return new MovingBoatDataSession(path, false, false);
		}
        /// <summary>
        /// Same as the one-argument overload, but forwards a local-time UTC offset override to the
        /// base class. Passing null matches the shorter overload, because null is the constructor's
        /// default.
        /// </summary>
        public static MovingBoatDataSession CreateRealTimeSession(string path, TimeSpan? dataCollectionLocalTimeUtcOffsetOverride)
        {
            return new MovingBoatDataSession(path, true, true, dataCollectionLocalTimeUtcOffsetOverride);
        }
        private MovingBoatDataSession(string path, bool isDataCollection, bool createNew, TimeSpan? newDataCollectionLocalTimeUtcOffsetOverride = null)
			: base(path, DataCollectionProcess.MovingBoat, isDataCollection, createNew, newDataCollectionLocalTimeUtcOffsetOverride)
		{
			// The base session already exists when the template step runs. If that step throws,
			// Dispose releases the session before the exception is rethrown, because the caller
			// never receives an object it could dispose.
			try
			{
				if (createNew)
				{
					SetTransectSetupTemplate(TransectSetup.Blank);
				}
				else
				{
					// The result is discarded. The call only proves that the stored template can
					// be read and deserialized.
					GetTransectSetupTemplate();
				}
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		public TransectSetup GetTransectSetupTemplate()
		{
			return new TransectSetup(GetPropertyBag("/TransectSetupTemplate.json"));
		}
		public void SetTransectSetupTemplate(TransectSetup transectSetup)
		{
			// Before the template is stored, its system configuration is cloned with only the
			// moving bed correction argument set, to MovingBedCorrection.None. A saved template
			// therefore never carries the caller's moving bed correction.
			transectSetup = transectSetup.CloneWithChanges(null, null, null, null, null, transectSetup.SystemConfiguration.CloneWithChanges(null, null, null, null, null, null, null, null, null, null, null, null, null, null, MovingBedCorrection.None), null, null, null, null, null);
			PutPropertyBag("/TransectSetupTemplate.json", transectSetup.Serialize());
		}
		public void SaveSummaryFile(PropertyBag summary)
		{
			// Stores the summary bag under /Summary.json inside the session.
			PutPropertyBag("/Summary.json", summary);
		}
		/// <summary>
		/// Hides the base method so that callers on this type must pass a
		/// MovingBoatAdcpMeasurementConfiguration.
		/// </summary>
		public new void SaveAdcpMeasurementConfiguration(string adcpMeasurementId, MovingBoatAdcpMeasurementConfiguration configuration)
		{
			base.SaveAdcpMeasurementConfiguration(adcpMeasurementId, configuration);
		}
		/// <summary>
		/// Passes false as the base's forceGetOriginalConfigurationOnly flag, then repairs blank
		/// hardware fields as described below.
		/// </summary>
		public MovingBoatAdcpMeasurementConfiguration GetAdcpMeasurementConfiguration(string adcpMeasurementId)
		{
			return GetAdcpMeasurementConfigurationWithFixForPreviouslyCollectedFiles(adcpMeasurementId, false);
		}
		/// <summary>
		/// Passes true as the base's forceGetOriginalConfigurationOnly flag; the same blank-field
		/// repair applies.
		/// </summary>
		public MovingBoatAdcpMeasurementConfiguration GetAdcpMeasurementOriginalFieldConfiguration(string adcpMeasurementId)
		{
			return GetAdcpMeasurementConfigurationWithFixForPreviouslyCollectedFiles(adcpMeasurementId, true);
		}
		/// <summary>
		/// Loads the configuration through the base class, then, if needed, fills blank system
		/// information and compass calibration from the measurement's raw data. The repaired
		/// configuration is only returned, never written back, so the raw data is read again on
		/// every call while the stored fields stay blank.
		/// </summary>
		private MovingBoatAdcpMeasurementConfiguration GetAdcpMeasurementConfigurationWithFixForPreviouslyCollectedFiles(string adcpMeasurementId, bool forceGetOriginalConfigurationOnly)
		{
			MovingBoatAdcpMeasurementConfiguration config = base.GetAdcpMeasurementConfiguration<MovingBoatAdcpMeasurementConfiguration>(adcpMeasurementId, new Func<PropertyBag, MovingBoatAdcpMeasurementConfiguration>(MovingBoatAdcpMeasurementConfiguration.Deserialize), forceGetOriginalConfigurationOnly);
			if (config.Setup.SystemInformation.IsBlank || config.Setup.CompassCalibration.IsBlank)
			{
				AdcpData data;
				// YDFF data is tried first. Exceptions accepted by
				// PlatformUtilities.IsCommonException switch to the JSON log. Any other exception,
				// or a failure while reading the JSON log, propagates to the caller.
				try
				{
					using (Stream stream = GetAdcpMeasurementYdffDataStream(adcpMeasurementId))
					{
						data = AdcpDataReader.LoadFromYdff(stream, false, ProfileType.Invalid);
					}
				}
				catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
				{
					using (Stream stream = GetAdcpMeasurementJsonLogDataStream(adcpMeasurementId))
					{
						data = AdcpDataReader.LoadFromJsonLog(stream, false);
					}
				}
				SystemInformation systemInformation = data.AdcpSessionInfo.SystemInfo;
				CompassCalibrationInfo compassCalibrationInfo = C4Helper.GetCompassCalibrationInfoFromAdcpSessionInfo(data.AdcpSessionInfo, true);
				// Both fields are replaced from the raw data, even when only one was blank. All
				// remaining configuration values are copied over unchanged.
				config = new MovingBoatAdcpMeasurementConfiguration(config.AdcpMeasurementId, config.Setup.CloneWithChanges(null, systemInformation, null, null, compassCalibrationInfo, null, null, null, null, null, null), config.IsEnabledInSessionSummary, config.Summary, config.SampleConfigurations, config.IsInternalBleConnectionUsed);
			}
			return config;
		}
		/// <summary>
		/// Rejects any Preview sample, and any sample whose type is lower in enum order than the
		/// one before it, so the types must be non-decreasing. An empty sample list passes. Only
		/// then is the measurement added through the base class.
		/// </summary>
		public void AddNewMovingBoatAdcpMeasurement(string adcpMeasurementId, MovingBoatAdcpMeasurementConfiguration adcpMeasurementConfiguration, AdcpDataPaths dataPaths)
		{
			for (int i = 0; i < adcpMeasurementConfiguration.SampleConfigurations.Count; i++)
			{
				if (adcpMeasurementConfiguration.SampleConfigurations[i].SampleType == MovingBoatSampleType.Preview)
				{
					throw new InvalidDataException("Invalid sample type");
				}
				if (i > 0 && adcpMeasurementConfiguration.SampleConfigurations[i - 1].SampleType > adcpMeasurementConfiguration.SampleConfigurations[i].SampleType)
				{
					throw new InvalidDataException("Invalid sample type");
				}
			}
			AddNewAdcpMeasurement(adcpMeasurementId, adcpMeasurementConfiguration, dataPaths);
		}
		/// <summary>
		/// Writes a new session file holding only the measurements listed in measurementIds, or
		/// every measurement when it is null. An empty list exports a session with no measurements.
		/// </summary>
		public void ExportToNewSessionFile(string destinationPath, IList<string> measurementIds = null)
		{
			using (TemporaryStorageFile temporaryStorageFile = TemporaryStorageManager.GetTemporaryFile(null))
			{
				// The current session is saved into a temporary file and reopened, so the
				// deletions below change only that copy and never this session.
				SaveToInternal(temporaryStorageFile, true);
				using (MovingBoatDataSession movingBoatDataSession = OpenPostProcessingSession(temporaryStorageFile))
				{
					foreach (AdcpMeasurementStorageInfo current in movingBoatDataSession.ListAdcpMeasurements())
					{
						if (measurementIds != null && !measurementIds.Contains(current.MeasurementId))
						{
							movingBoatDataSession.DeleteAdcpMeasurement(current.MeasurementId);
						}
					}
					movingBoatDataSession.SaveAs(destinationPath);
				}
			}
		}
		/// <summary>
		/// Builds a temporary post-processing session from old files. .ccal files are copied in as
		/// calibration files. Every other path is read as an old YDFF file and, when it has
		/// samples, becomes a new measurement.
		/// </summary>
		public static MovingBoatDataSession CreateFromOldRiverSurveyorFiles(params string[] oldRiverSurveyorFilePaths)
		{
			// This file is not disposed here. It backs the returned session, which is marked
			// temporary.
			TemporaryStorageFile temporaryStorageFile = TemporaryStorageManager.GetTemporaryFile(DataCollectionProcessExtensions.GetPackedFileExtension(DataCollectionProcess.MovingBoat));
			using (TemporaryStorageFolder temporaryStorageFolder = TemporaryStorageManager.GetTemporaryFolder(null))
			{
				// An empty real-time session is created in a temporary folder only to produce a
				// packed empty session file; the folder is discarded afterwards.
				using (MovingBoatDataSession movingBoatDataSession = MovingBoatDataSession.CreateRealTimeSession(temporaryStorageFolder))
				{
					movingBoatDataSession.SaveAsInternal(temporaryStorageFile, true);
				}
			}
			MovingBoatDataSession movingBoatDataSession2 = MovingBoatDataSession.OpenPostProcessingSession(temporaryStorageFile);
			movingBoatDataSession2.IsTemporarySession = true;
			// The suggested save folder is the directory of the first input path, or null when no
			// paths are given.
			movingBoatDataSession2.TemporarySessionSuggestedSaveAsDestinationFolder = (oldRiverSurveyorFilePaths.Any<string>() ? Path.GetDirectoryName(oldRiverSurveyorFilePaths.FirstOrDefault<string>()) : null);
			string[] array = oldRiverSurveyorFilePaths;
			for (int i = 0; i < array.Length; i++)
			{
				string path = array[i];
				if (Path.GetExtension(path).Equals(".ccal", StringComparison.OrdinalIgnoreCase))
				{
					// The CompassCalibration instance is built from the file and not kept. Its
					// bytes are stored only if no file with the same name is already in the
					// session, so for duplicate file names the first one wins.
					new CompassCalibration(path);
					string calibrationFilePath = DataSessionUtilities.GetCalibrationFilePath(Path.GetFileName(path));
					if (!movingBoatDataSession2.FileExists(calibrationFilePath))
					{
						movingBoatDataSession2.PutBinary(calibrationFilePath, File.ReadAllBytes(path));
					}
				}
				else
				{
					TransectSetup transectSetup;
					List<MovingBoatSampleConfiguration> list;
					AdcpData adcpData = AdcpDataReader.LoadOldRiverSurveyorYdff(path, out transectSetup, out list);
					// Files without samples are skipped, with no measurement and no template
					// change.
					if (adcpData.Samples.Any<RiverSample>())
					{
						string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(path);
						// The type comes from the file-name prefix, ignoring case, and the unique
						// id is the text after the last underscore. For example, "LOOP_0003" gives
						// Loop with "0003", and "river_0012" gives Transect with "0012". A name
						// without an underscore is used whole as the id.
						AdcpMeasurementType type = fileNameWithoutExtension.StartsWith("LOOP_", StringComparison.OrdinalIgnoreCase) ? AdcpMeasurementType.Loop : (fileNameWithoutExtension.StartsWith("SMBA_", StringComparison.OrdinalIgnoreCase) ? AdcpMeasurementType.Smba : AdcpMeasurementType.Transect);
						string uniqueId = fileNameWithoutExtension.Split(new char[]
						{
							'_'
						}).LastOrDefault<string>();
						if (type != AdcpMeasurementType.Transect)
						{
							// For Loop and SMBA files, TransectSection samples are relabelled Loop
							// or Smba; other sample types are kept. Every rebuilt configuration
							// gets an empty disabled-beam list.
							list = (from sc in list 
							        let sampleType = sc.SampleType 
							        select new { sc, sampleType }).Select(
							       @t => new MovingBoatSampleConfiguration(@t.sc.SampleNumber, (@t.sampleType == MovingBoatSampleType.TransectSection) ? ((type == AdcpMeasurementType.Loop) ? MovingBoatSampleType.Loop : MovingBoatSampleType.Smba) : @t.sampleType, @t.sc.UseBottomTrack, new int[0])).ToList<MovingBoatSampleConfiguration>();
						}
						// The id is generated from the measurement type, the first sample's time
						// and the file's unique id.
						string newIdForOldFile = movingBoatDataSession2.GenerateNewAdcpMeasurementId(type, adcpData.Samples.First<RiverSample>().SampleTime, uniqueId);
						// The template is overwritten for each imported file, so the session ends
						// with the setup of the last file that had samples.
						movingBoatDataSession2.SetTransectSetupTemplate(transectSetup);
						AdcpDataPaths adcpDataPaths = AdcpDataPaths.CreateInTemporaryStorage(true, true);
						MovingBoatAdcpMeasurementConfiguration adcpMeasurementConfiguration;
						try
						{
							MovingBoatCalculationsHelper movingBoatCalculationsHelper = new MovingBoatCalculationsHelper(transectSetup, adcpData.AdcpSessionInfo.RiverSystem);
							using (AdcpJsonLogDataWriter adcpJsonLogDataWriter = new AdcpJsonLogDataWriter(adcpDataPaths.JsonLogDataPath))
							{
								for (int j = 0; j < adcpData.Samples.Count; j++)
								{
									adcpJsonLogDataWriter.WriteSample(new SampleDetails(adcpData.AdcpSessionInfo, adcpData.Samples[j]));
									// Sample j is paired with configuration j by position, so the
									// configuration list must have at least as many entries as
									// there are samples.
									movingBoatCalculationsHelper.AddSample(new RiverData(adcpData.Samples[j], list[j].SampleType.ToMovingBoatStepType()));
								}
							}
							// Only transects are enabled in the session summary. The summary comes
							// from the calculation helper after all samples have been added.
							adcpMeasurementConfiguration = new MovingBoatAdcpMeasurementConfiguration(newIdForOldFile, transectSetup, type == AdcpMeasurementType.Transect, movingBoatCalculationsHelper.TransectSummary, list, false);
							// The original old file is stored unchanged as the measurement's YDFF
							// data, next to the JSON log written above.
							PortableIO.FileCopy(path, adcpDataPaths.YdffDataPath);
							movingBoatDataSession2.AddNewMovingBoatAdcpMeasurement(newIdForOldFile, adcpMeasurementConfiguration, adcpDataPaths);
						}
						finally
						{
							// Runs whether or not adding succeeded. The session keeps only what
							// AddNewAdcpMeasurement stored from these paths.
							adcpDataPaths.DiscardFiles(true);
						}
					}
				}
			}
			return movingBoatDataSession2;
		}
		/// <summary>
		/// Builds a temporary post-processing session from YDFF test files. Each file with samples
		/// becomes one transect with bottom track on, using a blank setup with an Xyz coordinate
		/// system and a bottom-track depth reference.
		/// </summary>
		public static MovingBoatDataSession CreateFromTestData(params string[] testDataYdffFilePaths)
		{
			TemporaryStorageFile temporaryStorageFile = TemporaryStorageManager.GetTemporaryFile(DataCollectionProcessExtensions.GetPackedFileExtension(DataCollectionProcess.MovingBoat));
			using (TemporaryStorageFolder temporaryStorageFolder = TemporaryStorageManager.GetTemporaryFolder(null))
			{
				using (MovingBoatDataSession movingBoatDataSession = MovingBoatDataSession.CreateRealTimeSession(temporaryStorageFolder))
				{
					movingBoatDataSession.SaveAsInternal(temporaryStorageFile, true);
				}
			}
			MovingBoatDataSession movingBoatDataSession2 = MovingBoatDataSession.OpenPostProcessingSession(temporaryStorageFile);
			movingBoatDataSession2.IsTemporarySession = true;
			movingBoatDataSession2.TemporarySessionSuggestedSaveAsDestinationFolder = (testDataYdffFilePaths.Any<string>() ? Path.GetDirectoryName(testDataYdffFilePaths.FirstOrDefault<string>()) : null);
			string[] array = testDataYdffFilePaths;
			for (int i = 0; i < array.Length; i++)
			{
				string path = array[i];
				AdcpData adcpData = AdcpDataReader.LoadFromYdff(path, true);
				if (adcpData.Samples.Any<RiverSample>())
				{
					string sideATransectIdSuffix = "";
					// The id suffix is empty, so ids differ only by measurement type and first
					// sample time.
					string newIdForOldFile = movingBoatDataSession2.GenerateNewAdcpMeasurementId(AdcpMeasurementType.Transect, adcpData.Samples.First<RiverSample>().SampleTime, sideATransectIdSuffix);
					TransectSetup transectSetup = TransectSetup.Blank.CloneWithChanges(null, null, null, null, null, SystemConfiguration.Blank.CloneWithChanges(null, null, null, null, null, null, null, null, null, null, CoordinateSystem.Xyz, DepthReference.BottomTrack, null, null, null), null, null, null, null, null);
					movingBoatDataSession2.SetTransectSetupTemplate(transectSetup);
					// The first sample is StartEdge, the last is EndEdge, and the rest are
					// TransectSection. For example, four samples give StartEdge, TransectSection,
					// TransectSection, EndEdge. A single sample gives only StartEdge, because
					// index 0 is checked first.
					MovingBoatSampleConfiguration[] sampleConfigurations = adcpData.Samples.Select((s, ix) =>
						new MovingBoatSampleConfiguration(s.SampleNumber, (ix == 0) ? MovingBoatSampleType.StartEdge : ((ix == adcpData.Samples.Count - 1) ? MovingBoatSampleType.EndEdge : MovingBoatSampleType.TransectSection), true, new int[0])).ToArray<MovingBoatSampleConfiguration>();
					AdcpDataPaths adcpDataPaths = AdcpDataPaths.CreateInTemporaryStorage(true, true);
					MovingBoatAdcpMeasurementConfiguration adcpMeasurementConfiguration;
					try
					{
						MovingBoatCalculationsHelper movingBoatCalculationsHelper = new MovingBoatCalculationsHelper(transectSetup, adcpData.AdcpSessionInfo.RiverSystem);
						using (AdcpJsonLogDataWriter adcpJsonLogDataWriter = new AdcpJsonLogDataWriter(adcpDataPaths.JsonLogDataPath))
						{
							for (int j = 0; j < adcpData.Samples.Count; j++)
							{
								adcpJsonLogDataWriter.WriteSample(new SampleDetails(adcpData.AdcpSessionInfo, adcpData.Samples[j]));
								movingBoatCalculationsHelper.AddSample(new RiverData(adcpData.Samples[j], sampleConfigurations[j].SampleType.ToMovingBoatStepType()));
							}
						}
						// Test transects are always enabled in the session summary.
						adcpMeasurementConfiguration = new MovingBoatAdcpMeasurementConfiguration(newIdForOldFile, transectSetup, true, movingBoatCalculationsHelper.TransectSummary, sampleConfigurations, false);
						PortableIO.FileCopy(path, adcpDataPaths.YdffDataPath);
						movingBoatDataSession2.AddNewMovingBoatAdcpMeasurement(newIdForOldFile, adcpMeasurementConfiguration, adcpDataPaths);
					}
					finally
					{
						adcpDataPaths.DiscardFiles(true);
					}
				}
			}
			return movingBoatDataSession2;
		}
	}
}
