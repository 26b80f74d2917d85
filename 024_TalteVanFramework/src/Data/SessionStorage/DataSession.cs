/*
 * Wraps one session store behind a reader-writer chosen when the session opens. Data collection
 * sessions use an unpacked store that can be created or opened, and other sessions open a packed
 * store with cached writes. Every file call goes to that reader-writer, and the property-bag,
 * binary and serializable helpers are built on GetData and PutData. Session properties are read
 * from or written to /DataSessionProperties.json on open and replaced with a new copy on each
 * save. ADCP measurements live under /AdcpData/<id> as raw data files plus an original and an
 * optional updated configuration, and SaveAs swaps the store for a packed one at the new path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalteVan.Framework.Data.SessionStorage.SessionIO;
using TalteVan.Framework.HardwareDriver.Data;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools.TemporaryStorage;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.Framework.Data.SessionStorage
{
    public class DataSession : IDisposable
    {
        /// <summary>
        /// Replaced by SaveAsInternal and set to null by Dispose; every delegating member
        /// dereferences it, so none of them may be used after Dispose.
        /// </summary>
        private IDataSessionReaderWriter _sessionReaderWriter;

        /// <summary>
        /// Set once by Dispose so that repeated calls return early.
        /// </summary>
        public bool IsDisposed;

        public DataSession(string path, DataCollectionProcess process, bool isDataCollection, bool createNew, TimeSpan? newDataCollectionLocalTimeUtcOffsetOverride = null)
        {
            IsDataCollection = isDataCollection;
            // Only data collection sessions can be created new; asking to create any other kind
            // throws before any storage is touched.
            if (createNew && !IsDataCollection) throw new ArgumentException();
            try
            {
                // Data collection picks the unpacked reader-writer, created or opened according to
                // createNew; every other session opens the packed reader with cached writer, which
                // is never created here.
                _sessionReaderWriter = IsDataCollection ? createNew ? UnpackedSessionReaderWriter.Create(path) : UnpackedSessionReaderWriter.Open(path) : (IDataSessionReaderWriter)PackedSessionReaderCachedWriter.Open(path);
                SessionPath = path;
                if (!createNew)
                {
                    // A session without a properties file gets default properties with the
                    // collection flag false, whatever isDataCollection says.
                    Properties = FileExists("/DataSessionProperties.json") ? this.GetSerializable("/DataSessionProperties.json", DataSessionProperties.Deserialize) : new DataSessionProperties(process, false);
                }
                else
                {
                    Properties = new DataSessionProperties(process, isDataCollection, newDataCollectionLocalTimeUtcOffsetOverride);
                    // A new session writes its properties at once, so the file exists for later
                    // opens.
                    PutSerializable("/DataSessionProperties.json", Properties);
                }
            }
            catch
            {
                // Dispose tolerates a null reader-writer, so this cleanup also works when the open
                // itself failed; the original exception is then rethrown.
                Dispose();
                throw;
            }
        }

        public string SessionPath { get; private set; }
        public bool IsDataCollection { get; }
        public bool HasUnsavedChanges => _sessionReaderWriter.HasUnsavedChanges;
        public DataSessionProperties Properties { get; private set; }

        /// <summary>
        /// Read through Properties, so it follows the new properties after each save.
        /// </summary>
        public DataCollectionProcess Process => Properties.Process;


        // File access properties

        public bool FileExists(string file)
        {
            return _sessionReaderWriter.FileExists(file);
        }


        public IList<string> ListFiles(string directory)
        {
            return _sessionReaderWriter.ListFiles(directory);
        }

        public IList<string> ListDirectories(string directory)
        {
            return _sessionReaderWriter.ListDirectories(directory);
        }


        public Stream GetData(string path)
        {
            return _sessionReaderWriter.GetData(path);
        }

        public void PutData(string path, Stream data)
        {
            _sessionReaderWriter.PutData(path, data);
        }


        public void MoveTempFileToSessionData(string sourcePath, string destinationPath)
        {
            _sessionReaderWriter.MoveTempFileToSessionData(sourcePath, destinationPath);
        }

        public void DeleteFile(string path)
        {
            _sessionReaderWriter.DeleteFile(path);
        }

        public void DeleteDirectory(string path)
        {
            _sessionReaderWriter.DeleteDirectory(path);
        }


        /// <summary>
        /// Deletes the store's unpacked data and disposes the reader-writer, but leaves IsDisposed
        /// false and the field set; SaveAsInternal makes the same call just before it replaces the
        /// store.
        /// </summary>
        public void DeleteUnpackedDataAndDispose()
        {
            _sessionReaderWriter.DeleteUnpackedDataAndDispose();
        }


        /// <summary>
        /// Cleared only by SaveAsInternal here; while it is true, Save throws and SaveAs must be
        /// used.
        /// </summary>
        public bool IsTemporarySession { get; protected set; }
        public string TemporarySessionSuggestedSaveAsDestinationFolder { get; protected set; }


        public PropertyBag GetPropertyBag(string path)
        {
            using Stream dataStream = GetData(path);
            return new PropertyBag(dataStream);
        }

        public T GetSerializable<T>(string path, Func<PropertyBag, T> constructor)
            where T : IPropertyBagSerializable
        {
            return constructor(GetPropertyBag(path));
        }

        public byte[] GetBinary(string path)
        {
            using Stream dataStream = GetData(path);
            return PortableIO.ReadAllBytes(dataStream);
        }

        public void PutBinary(string path, byte[] data)
        {
            // A MemoryStream over the array starts at position 0, so PutData sees all of data.
            using var mem = new MemoryStream(data);
            PutData(path, mem);
        }

        public void PutPropertyBag(string path, PropertyBag data)
        {
            using var mem = new MemoryStream();
            data.Save(mem);
            // Writing leaves the position at the end of the data; without the rewind PutData would
            // read from the end and get nothing.
            mem.Seek(0, SeekOrigin.Begin);
            PutData(path, mem);
        }

        public void PutSerializable(string path, IPropertyBagSerializable serializable)
        {
            PutPropertyBag(path, serializable.Serialize());
        }


        public DateTime ToDisplayTime(DateTime utcTime)
        {
            return UnitsUtilities.ConvertUtcTimeToDisplayTime(utcTime, Properties.DataCollectionLocalTimeUtcOffset);
        }

        public DateTime? ToDisplayTime(DateTime? utcTime)
        {
            // Null passes through as null; otherwise the same conversion as the non-nullable
            // overload is used, with the session's recorded UTC offset.
            return utcTime == null
                ? (DateTime?)null
                : UnitsUtilities.ConvertUtcTimeToDisplayTime((DateTime)utcTime, Properties.DataCollectionLocalTimeUtcOffset);
        }


        // Save methods

        public void Save(bool isLocked)
        {
            // The checks run in this order: data collection, temporary session, read-only file,
            // then nothing to save.
            if (IsDataCollection)
                throw new InvalidOperationException(
                    "Save is not supported for data collection session. Use SaveAs instead...");
            if (IsTemporarySession)
                throw new InvalidOperationException(
                    "Save is not supported for temporary sessions. Use SaveAs instead...");
            if (PortableIO.IsFileReadOnly(SessionPath)) throw new IOException("File is read-only");
            // Returns without writing when nothing changed and the lock state already matches. For
            // example, Save(true) on an unchanged, unlocked session still writes, only to set the
            // lock.
            if (!_sessionReaderWriter.HasUnsavedChanges && Properties.IsLocked == isLocked)
                return;

            var readerWriter = _sessionReaderWriter as PackedSessionReaderCachedWriter;
            // Only the packed reader with cached writer supports saving in place.
            if (readerWriter == null) throw new InvalidOperationException();

            DataSessionProperties newProperties = Properties.CloneWithChanges(
                isLocked: isLocked,
                applicationLastEditedWith: PlatformUtilities.GetRunningApplicationInfo(),
                lastEditTime: DateTime.UtcNow);

            readerWriter.Save(newProperties);
            // Properties is replaced only after the write returns, so a failed save leaves the old
            // properties in place.
            Properties = newProperties;
        }

        public void SaveAs(string path)
        {
            SaveAsInternal(path, false);
        }


        // Used internally once the validation checks are passed in both Save and SaveAs cases. Returns new DataSessionProperties.
        protected DataSessionProperties SaveToInternal(string path, bool isTemporaryFile)
        {
            // update some properties
            DataSessionProperties newProperties;
            // Saving a data collection session to a permanent file marks it original, created by this
            // program, completed now, with the local UTC offset at save time.
            if (IsDataCollection && !isTemporaryFile)
                newProperties = Properties.CloneWithChanges(true, null,
                    PlatformUtilities.GetRunningApplicationInfo(), null, DateTime.UtcNow,
                    TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));
            else
                newProperties = Properties.CloneWithChanges(isLocked: false,
                    applicationLastEditedWith: PlatformUtilities.GetRunningApplicationInfo(), lastEditTime: DateTime.UtcNow);

            using TemporaryStorageFile destination = TemporaryStorageManager.GetTemporaryFile();
            // The session is written to a temporary file first and then moved onto path, so path
            // is not touched until the copy has completed.
            _sessionReaderWriter.CopyDataWithEditsTo(destination, newProperties);
            PortableIO.FileMove(destination, path, true, true);
            return newProperties;
        }


        protected void SaveAsInternal(string path, bool isTemporaryFile)
        {
            DataSessionProperties p = SaveToInternal(path, isTemporaryFile);
            // The old store's unpacked data is deleted and the store disposed before the new file
            // at path is opened packed. IsDataCollection is get-only and keeps its value, so Save
            // still throws for a session that began as data collection.
            _sessionReaderWriter.DeleteUnpackedDataAndDispose();
            _sessionReaderWriter = PackedSessionReaderCachedWriter.Open(path);
            SessionPath = path;
            // The properties come from what was just written and are not read back from the file.
            Properties = p;
            IsTemporarySession = false;
            TemporarySessionSuggestedSaveAsDestinationFolder = null;
        }


        // adcp measurement access methods

        private string GetAdcpMeasurementDirectory(string adcpMeasurementId)
        {
            return PortableIO.PathCombine("/AdcpData", adcpMeasurementId);
        }

        private string GetAdcpMeasurementYdffPath(string adcpMeasurementId)
        {
            return PortableIO.PathCombine(GetAdcpMeasurementDirectory(adcpMeasurementId), "RawData.ydff");
        }

        private string GetAdcpMeasurementJsonLogPath(string adcpMeasurementId)
        {
            return PortableIO.PathCombine(GetAdcpMeasurementDirectory(adcpMeasurementId), "RawData.jsonlog");
        }

        private string GetAdcpMeasurementOriginalConfigurationPath(string adcpMeasurementId)
        {
            return PortableIO.PathCombine(GetAdcpMeasurementDirectory(adcpMeasurementId), "Configuration.json");
        }

        private string GetAdcpMeasurementUpdatedConfigurationPath(string adcpMeasurementId)
        {
            return PortableIO.PathCombine(GetAdcpMeasurementDirectory(adcpMeasurementId), "Configuration_Updated.json");
        }


        public IList<AdcpMeasurementStorageInfo> ListAdcpMeasurements()
        {
            // Each directory name under /AdcpData is parsed as a measurement ID; a name that does
            // not parse makes the AdcpMeasurementStorageInfo constructor throw ArgumentException.
            return ListDirectories("/AdcpData").Select(d => new AdcpMeasurementStorageInfo(Path.GetFileName(d))).ToArray();
        }

        public string GenerateNewAdcpMeasurementId(AdcpMeasurementType measurementType, DateTime measurementStartTime, string localTimeTag)
        {
            // The new index is one above the highest existing index, or 1 when there are none;
            // gaps are not reused, so existing indices 1 and 4 give 5.
            int index = 1;
            foreach (AdcpMeasurementStorageInfo m in ListAdcpMeasurements())
                if (index <= m.MeasurementIndex) index = m.MeasurementIndex + 1;
            return new AdcpMeasurementStorageInfo(index, measurementStartTime, measurementType, localTimeTag).MeasurementId;
        }

        protected void AddNewAdcpMeasurement(string adcpMeasurementId, IPropertyBagSerializable adcpMeasurementConfiguration, AdcpDataPaths dataPaths)
        {
            // IDs are compared case-insensitively, so an ID that differs only in letter case
            // counts as a duplicate.
            if (ListAdcpMeasurements().Any(m => m.MeasurementId.Equals(adcpMeasurementId, StringComparison.OrdinalIgnoreCase))) throw new IOException("Measurement already exists");
            try
            {
                // Each raw data file is optional and is moved in only when its temp path is given;
                // the original configuration is always written.
                if (dataPaths.YdffDataPath != null) MoveTempFileToSessionData(dataPaths.YdffDataPath, GetAdcpMeasurementYdffPath(adcpMeasurementId));
                if (dataPaths.JsonLogDataPath != null) MoveTempFileToSessionData(dataPaths.JsonLogDataPath, GetAdcpMeasurementJsonLogPath(adcpMeasurementId));
                PutSerializable(GetAdcpMeasurementOriginalConfigurationPath(adcpMeasurementId), adcpMeasurementConfiguration);
            }
            catch
            {
                // Any failure removes the whole measurement directory, including files already
                // moved, and then rethrows.
                DeleteAdcpMeasurement(adcpMeasurementId);
                throw;
            }
        }

        protected void SaveAdcpMeasurementConfiguration(string adcpMeasurementId, IPropertyBagSerializable configuration)
        {
            // Writes only the updated configuration and leaves the original file as it was, so
            // RevertAdcpMeasurementToOriginalConfiguration can fall back to it.
            PutSerializable(GetAdcpMeasurementUpdatedConfigurationPath(adcpMeasurementId), configuration);
        }

        private PropertyBag GetAdcpMeasurementConfigurationData(string adcpMeasurementId, bool forceGetOriginalConfigurationOnly)
        {
            // The updated configuration is used when it exists, unless the caller forces the
            // original.
            if (!forceGetOriginalConfigurationOnly)
            {
                string updatedConfigPath = GetAdcpMeasurementUpdatedConfigurationPath(adcpMeasurementId);
                if (FileExists(updatedConfigPath))
                    return GetPropertyBag(updatedConfigPath);
            }
            return GetPropertyBag(GetAdcpMeasurementOriginalConfigurationPath(adcpMeasurementId));
        }

        protected T GetAdcpMeasurementConfiguration<T>(string adcpMeasurementId, Func<PropertyBag, T> constructor, bool forceGetOriginalConfigurationOnly)
        {
            return constructor(GetAdcpMeasurementConfigurationData(adcpMeasurementId, forceGetOriginalConfigurationOnly));
        }

        public void RevertAdcpMeasurementToOriginalConfiguration(string adcpMeasurementId)
        {
            // Once the updated file is gone, configuration reads fall back to the original.
            DeleteFile(GetAdcpMeasurementUpdatedConfigurationPath(adcpMeasurementId));
        }


        public void DeleteAdcpMeasurement(string adcpMeasurementId)
        {
            // Removes the whole measurement folder, with its raw data and both configurations.
            DeleteDirectory(PortableIO.PathCombine("/AdcpData", adcpMeasurementId));
        }

        // getting the raw data for export
        public Stream GetAdcpMeasurementYdffDataStream(string adcpMeasurementId)
        {
            return GetData(GetAdcpMeasurementYdffPath(adcpMeasurementId));
        }

        public Stream GetAdcpMeasurementJsonLogDataStream(string adcpMeasurementId)
        {
            return GetData(GetAdcpMeasurementJsonLogPath(adcpMeasurementId));
        }


        public void CopyAdcpMeasurementFromAnotherSession(DataSession sourceSession, string sourceAdcpMeasurementId,
            string destinationMeasurementId)
        {
            List<string> sourcePathsToCopy = new List<string>();
            List<string> destinationPathsToCopy = new List<string>();

            // Source and destination paths are gathered in parallel lists, paired by index. All
            // checks finish before any data is written, so a missing source file throws with
            // nothing copied.
            string sourceYdffPath = sourceSession.GetAdcpMeasurementYdffPath(sourceAdcpMeasurementId);
            if (sourceSession.FileExists(sourceYdffPath))
            {
                sourcePathsToCopy.Add(sourceYdffPath);
                destinationPathsToCopy.Add(GetAdcpMeasurementYdffPath(destinationMeasurementId));
            }
            else
            {
                sourceYdffPath = null;
            }

            string sourceJsonLogPath = sourceSession.GetAdcpMeasurementJsonLogPath(sourceAdcpMeasurementId);
            if (sourceSession.FileExists(sourceJsonLogPath))
            {
                sourcePathsToCopy.Add(sourceJsonLogPath);
                destinationPathsToCopy.Add(GetAdcpMeasurementJsonLogPath(destinationMeasurementId));
            }
            else
            {
                sourceJsonLogPath = null;
            }

            // At least one raw data file, YDFF or JSON log, must exist in the source.
            if (string.IsNullOrEmpty(sourceYdffPath) && string.IsNullOrEmpty(sourceJsonLogPath))
                throw new IOException(Lang.Common_FileReadError);

            var sourceOriginalConfigurationPath = sourceSession.GetAdcpMeasurementOriginalConfigurationPath(sourceAdcpMeasurementId);
            // The original configuration is required; the updated one is copied only when it is
            // present.
            if (!sourceSession.FileExists(sourceOriginalConfigurationPath))
                throw new IOException(Lang.Common_FileReadError);
            sourcePathsToCopy.Add(sourceOriginalConfigurationPath);
            destinationPathsToCopy.Add(GetAdcpMeasurementOriginalConfigurationPath(destinationMeasurementId));


            string sourceUpdatedConfigurationPath = sourceSession.GetAdcpMeasurementUpdatedConfigurationPath(sourceAdcpMeasurementId);
            if (sourceSession.FileExists(sourceUpdatedConfigurationPath))
            {
                sourcePathsToCopy.Add(sourceUpdatedConfigurationPath);
                destinationPathsToCopy.Add(GetAdcpMeasurementUpdatedConfigurationPath(destinationMeasurementId));
            }

            // do the copy
            try
            {
                // Each file is streamed from the source session into this one; any failure deletes
                // the destination measurement directory and rethrows.
                for (int i = 0; i < sourcePathsToCopy.Count; i++)
                    using (Stream dataStream = sourceSession.GetData(sourcePathsToCopy[i]))
                        PutData(destinationPathsToCopy[i], dataStream);
            }
            catch
            {
                DeleteAdcpMeasurement(destinationMeasurementId);
                throw;
            }
        }


        public void Dispose()
        {
            // Repeated calls return early.
            if (IsDisposed) return;
            IsDisposed = true;

            if (_sessionReaderWriter != null)
            {
                _sessionReaderWriter.Dispose();
                _sessionReaderWriter = null;
            }
        }

    }
}
