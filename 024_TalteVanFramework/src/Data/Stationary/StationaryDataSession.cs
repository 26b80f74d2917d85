/*
 * Stores a stationary survey session as named JSON property bags and per-station ADCP measurements
 * on top of DataSession. Three factories pick between creating a real-time session, reopening one,
 * and opening one for post-processing. A further factory imports old RiverSurveyor .STA and .CCAL
 * files. It builds a temporary real-time session, packs it into a temporary file, and reopens that
 * file as a post-processing session marked as temporary. Station data is read from the YDFF stream
 * and falls back to the JSON log.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using G4CompassMath.Calculations;
using TalteVan.Framework.Data.RawSample.River;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools.TemporaryStorage;
using TalteVan.Localization;

namespace TalteVan.Framework.Data.Stationary
{
    public sealed class StationaryDataSession : DataSession
    {
        /// <summary>
        /// Each session-relative path below holds one property bag, written with PutPropertyBag and
        /// read with GetPropertyBag.
        /// </summary>
        private const string StationarySetupFile = "/StationarySetup.json";
        private const string OriginalFieldStationarySetupFile = "/OriginalFieldStationarySetup.json";
        private const string SummaryFile = "/Summary.json";
        private const string RawAdcpSessionInfoFilePath = "/RawAdcpSessionInfo.json";


        public static StationaryDataSession CreateRealTimeSession(string path, AdcpSessionInfo adcpSessionInfo)
        {
            return new StationaryDataSession(path, true, true, adcpSessionInfo);
        }

        public static StationaryDataSession OpenRealTimeSession(string path)
        {
            return new StationaryDataSession(path, true, false, null);
        }

        public static StationaryDataSession OpenPostProcessingSession(string path)
        {
            return new StationaryDataSession(path, false, false, null);
        }

        /// <summary>
        /// The factories pass (true, true), (true, false) and (false, false) for isDataCollection
        /// and createNew. When createNew is true, newAdcpSessionInfo must not be null, because its
        /// SystemInfo and RawData are read.
        /// </summary>
        private StationaryDataSession(string path, bool isDataCollection, bool createNew, AdcpSessionInfo newAdcpSessionInfo) : base(path, DataCollectionProcess.Stationary, isDataCollection, createNew, null)
        {
            try
            {
                if (createNew)
                {
                    // A new setup starts from Blank and takes the current software info, the
                    // system info and the compass calibration derived from the session info. Every
                    // other slot is null.
                    StationarySetup stationarySetup = StationarySetup.Blank.CloneWithChanges(
                        SoftwareInformation.CreateWithCurrentInfo(),
                        newAdcpSessionInfo.SystemInfo,
                        null,
                        null,
                        C4Helper.GetCompassCalibrationInfoFromAdcpSessionInfo(newAdcpSessionInfo, false),
                        null,
                        null,
                        null,
                        null,
                        null
                    );

                    SetStationarySetup(stationarySetup);
                    SetRawAdcpSessionInfo(newAdcpSessionInfo.RawData);
                }
                else
                {
                    // The result is thrown away. The call is there so that an unreadable or
                    // missing setup throws inside the try block.
                    GetStationarySetup();
                }
            }
            catch
            {
                // The caller never receives the half-built object, so it is disposed here before
                // the exception is rethrown.
                Dispose();
                throw;
            }
        }

        public StationarySetup GetStationarySetup()
        {
            return new StationarySetup(GetPropertyBag(StationarySetupFile));
        }

        public void SetStationarySetup(StationarySetup stationarySetup)
        {
            PutPropertyBag(StationarySetupFile, stationarySetup.Serialize());

            // During data collection every save also overwrites the original-field copy, so that
            // copy holds the last setup saved while collecting. Post-processing saves change only
            // StationarySetupFile.
            if (IsDataCollection)
                PutPropertyBag(OriginalFieldStationarySetupFile, stationarySetup.Serialize());
        }

        public StationarySetup GetOriginalFieldStationarySetup()
        {
            return new StationarySetup(GetPropertyBag(OriginalFieldStationarySetupFile));
        }

        public void SaveSummaryFile(PropertyBag summary)
        {
            PutPropertyBag(SummaryFile, summary);
        }

        public void AddStationData(string adcpMeasurementId, StationaryAdcpMeasurementConfiguration stationaryAdcpMeasurementConfiguration, AdcpDataPaths dataPaths)
        {
            AddNewAdcpMeasurement(adcpMeasurementId, stationaryAdcpMeasurementConfiguration, dataPaths);
        }

        public void DeleteStationData(string adcpMeasurementId)
        {
            // Measurements can only be removed from sessions opened with isDataCollection true.
            if (!IsDataCollection)
                throw new InvalidOperationException("DeleteStationData not allowed in post-processing");

            DeleteAdcpMeasurement(adcpMeasurementId);
        }

        public AdcpData LoadStationData(string adcpMeasurementId)
        {
            try
            {
                StationaryAdcpMeasurementConfiguration adcpMeasurementConfiguration = GetAdcpMeasurementConfiguration(adcpMeasurementId);

                using (Stream ydffStream = GetAdcpMeasurementYdffDataStream(adcpMeasurementId))
                {
                    // The YDFF stream is read first, with the configuration's profile type lock. A
                    // common exception from the configuration lookup or from this read switches to
                    // the JSON log below.
                    return AdcpDataReader.LoadFromYdff(ydffStream, true, adcpMeasurementConfiguration.ProfileTypeLock);
                }
            }
            catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
            {
                // The fallback gets no profile type lock.
                using (var jsonLogStream = GetAdcpMeasurementJsonLogDataStream(adcpMeasurementId))
                {
                    return AdcpDataReader.LoadFromJsonLog(jsonLogStream, true);
                }
            }
        }

        public StationaryAdcpMeasurementConfiguration GetAdcpMeasurementConfiguration(string adcpMeasurementId)
        {
            try
            {
                return GetAdcpMeasurementConfiguration<StationaryAdcpMeasurementConfiguration>(adcpMeasurementId, StationaryAdcpMeasurementConfiguration.Deserialize, true);
            }
            catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
            {
                // A common exception while reading the stored configuration yields Blank. Callers
                // then see a NaN depth and ProfileType.Invalid instead of an error.
                return StationaryAdcpMeasurementConfiguration.Blank;
            }
        }

        public void SetRawAdcpSessionInfo(PropertyBag rawAdcpSessionInfo)
        {
            PutPropertyBag(RawAdcpSessionInfoFilePath, rawAdcpSessionInfo);
        }

        public PropertyBag GetRawAdcpSessionInfo()
        {
            return GetPropertyBag(RawAdcpSessionInfoFilePath);
        }

        /// <param name="oldRiverSurveyorStationaryAndCompassFilePaths">Session file paths of .STA and .CCAL files.</param>
        public static StationaryDataSession CreateFromOldRiverSurveyorFiles(params string[] oldRiverSurveyorStationaryAndCompassFilePaths)
        {
            // Matching by extension ignores case, so ".sta" counts too.
            var staFiles = oldRiverSurveyorStationaryAndCompassFilePaths.Where(fn => fn.EndsWith(".STA", StringComparison.OrdinalIgnoreCase)).ToArray();

            if (staFiles.Length > 1)
                throw new IOException(Lang.Stationary_OpenOldRiverSurveyorFiles_PleaseSelectSingleStationaryFile);

            // With exactly one STA file, any .RIV or .RIVR file in the list is rejected with the
            // same message as for several STA files.
            if (staFiles.Length == 1)
                if (oldRiverSurveyorStationaryAndCompassFilePaths.Any(fn => fn.EndsWith(".RIV", StringComparison.OrdinalIgnoreCase) || fn.EndsWith(".RIVR", StringComparison.OrdinalIgnoreCase)))
                    throw new IOException(Lang.Stationary_OpenOldRiverSurveyorFiles_PleaseSelectSingleStationaryFile);

            // Reached only with zero or one STA file. Zero means an ArgumentException.
            string staFilePath = staFiles.FirstOrDefault() ?? throw new ArgumentException("No Stationary (STA) files in list");

            OldRiverSurveyorStationaryDataReader.LoadOldRiverSurveyorStationaryYdff(staFilePath, out var newAdcpSessionInfo, out var stationarySetup, out var stationSamplesKvps);

            // Equivalent to Any(): an STA file with no stations is treated as a read error.
            if (!stationSamplesKvps.Any(x => true))
                throw new IOException(Lang.Common_FileReadError);

            // Allocated before the temporary folder. It must outlive the using block, because the
            // packed session is reopened from it afterwards.
            TemporaryStorageFile intermediateSessionTempFile = TemporaryStorageManager.GetTemporaryFile(DataCollectionProcess.Stationary.GetPackedFileExtension());

            using (var tempFolder = TemporaryStorageManager.GetTemporaryFolder())
            using (var temporaryStationarySession = StationaryDataSession.CreateRealTimeSession(tempFolder, newAdcpSessionInfo))
            {
                foreach (var staKvp in stationSamplesKvps)
                {
                    Station station = staKvp.Key;

                    // Bank stations get no stored measurement.
                    if (station.StationType.IsBank())
                        continue;

                    IList<RiverSample> samples = staKvp.Value;

                    AdcpDataPaths dataPaths = AdcpDataPaths.CreateInTemporaryStorage(false, true);

                    try
                    {
                        using (var jsonLog = new AdcpJsonLogDataWriter(dataPaths.JsonLogDataPath))
                        {
                            for (int index = 0; index < samples.Count; index++)
                            {
                                jsonLog.WriteSample(new SampleDetails(newAdcpSessionInfo, samples[index]));
                            }
                        }

                        // Imported stations carry the Blank configuration, so their depth lock is
                        // NaN and their profile type is Invalid.
                        temporaryStationarySession.AddStationData(station.AdcpDataId, StationaryAdcpMeasurementConfiguration.Blank, dataPaths);
                    }
                    finally
                    {
                        // Runs whether AddStationData returns or throws, so each station's
                        // temporary files are discarded either way.
                        dataPaths.DiscardFiles(true);
                    }
                }

                foreach (string oldCompassFilePath in oldRiverSurveyorStationaryAndCompassFilePaths)
                {
                    if (Path.GetExtension(oldCompassFilePath).Equals(".ccal", StringComparison.OrdinalIgnoreCase))
                    {
                        // The object is discarded. Only an exception from constructing it has an
                        // effect: it stops the import before this file is copied.
                        new CompassCalibration(oldCompassFilePath);

                        string intermediateCompassFilePath = DataSessionUtilities.GetCalibrationFilePath(Path.GetFileName(oldCompassFilePath));

                        // A calibration file already at that path is kept. Among several .ccal
                        // files with the same file name, only the first is stored.
                        if (!temporaryStationarySession.FileExists(intermediateCompassFilePath))
                        {
                            temporaryStationarySession.PutBinary(intermediateCompassFilePath, File.ReadAllBytes(oldCompassFilePath));
                        }
                    }
                }

                // The source STA file is kept verbatim inside the session under /Original_STA.
                temporaryStationarySession.PutBinary(PortableIO.PathCombine("/Original_STA", Path.GetFileName(staFilePath)), File.ReadAllBytes(staFilePath));
                // Set after the stations are added. The temporary session was created for data
                // collection, so this also writes the original-field setup.
                temporaryStationarySession.SetStationarySetup(stationarySetup);

                // Packs the session into the temporary file before the using block disposes the
                // session and its folder.
                temporaryStationarySession.SaveAsInternal(intermediateSessionTempFile, true);
            }

            // Reopened for post-processing, so DeleteStationData is refused on the returned
            // session.
            var intermediateSession = StationaryDataSession.OpenPostProcessingSession(intermediateSessionTempFile);

            // Flagged as temporary, with the STA file's folder suggested as the place to save it.
            intermediateSession.IsTemporarySession = true;
            intermediateSession.TemporarySessionSuggestedSaveAsDestinationFolder = Path.GetDirectoryName(staFilePath);

            return intermediateSession;
        }
    }
}
