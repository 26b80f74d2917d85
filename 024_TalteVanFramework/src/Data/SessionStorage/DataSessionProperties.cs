using System;
using System.Linq;
using System.Text;
using TalteVan.Framework.Tools;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.Globals.Tools;

namespace TalteVan.Framework.Data.SessionStorage
{
    /// <summary>
    /// Properties associated with a DataSession.
    /// </summary>
    [Immutable]
    public class DataSessionProperties : IPropertyBagSerializable
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="process">Data collection process.</param>
        /// <param name="isOriginalDataCollectionSession">True if the session data was never edited.  This is a
        ///     strong guarantee that the raw data was not edited in any way.</param>
        /// <param name="isLocked">True if the user intentionally locked the session data from edits
        ///     made through the UI.  This should not be used as a guarantee that edits have not
        ///     been made.  Use IsOriginalDataCollectionSession to determine whether edits have
        ///     definitively not been made.</param>
        /// <param name="applicationCreatedWith">The application that created the session.</param>
        /// <param name="creationTime">The session creation time.</param>
        /// <param name="dataCollectionCompletionTime">The time that data collection completed.</param>
        /// <param name="dataCollectionLocalTimeUtcOffset">The UTC offset at the time of data collection completion.</param>
        /// <param name="applicationLastEditedWith">The last application to edit the session.</param>
        /// <param name="lastEditTime">The time of the last edit.</param>
        public DataSessionProperties(DataCollectionProcess process, bool isOriginalDataCollectionSession,
            bool isLocked, string applicationCreatedWith, DateTime creationTime,
            DateTime dataCollectionCompletionTime, TimeSpan dataCollectionLocalTimeUtcOffset,
            string applicationLastEditedWith, DateTime lastEditTime)
        {
            Process = process;
            IsOriginalDataCollectionSession = isOriginalDataCollectionSession;
            // An original session is always reported as locked, whatever isLocked says, so a
            // deserialized or cloned original can never come back unlocked.
            IsLocked = IsOriginalDataCollectionSession || isLocked;
            ApplicationCreatedWith = applicationCreatedWith;
            CreationTime = creationTime;
            DataCollectionCompletionTime = dataCollectionCompletionTime;
            DataCollectionLocalTimeUtcOffset = dataCollectionLocalTimeUtcOffset;
            ApplicationLastEditedWith = applicationLastEditedWith;
            LastEditTime = lastEditTime;
        }

        /// <summary>
        /// Construct from PropertyBag.
        /// </summary>
        /// <summary>
        /// Properties of a session made now by the running program: an original data collection
        /// session when isDataCollection is set. The UTC offset is this computer's unless given.
        /// </summary>
        public DataSessionProperties(DataCollectionProcess process, bool isDataCollection, TimeSpan? dataCollectionLocalTimeUtcOffset = null)
            : this(process, isDataCollection, false, PlatformUtilities.GetRunningApplicationInfo(), DateTime.UtcNow, DateTime.UtcNow,
                dataCollectionLocalTimeUtcOffset ?? TimeZoneInfo.Local.GetUtcOffset(DateTime.Now),
                PlatformUtilities.GetRunningApplicationInfo(), DateTime.UtcNow)
        {
        }

        public DataSessionProperties(PropertyBag propertyBag)
            : this(
                propertyBag.GetEnum<DataCollectionProcess>("Process"),
                propertyBag.GetBool("IsOriginalDataCollectionSession"),
                propertyBag.GetBool("IsLocked"),
                propertyBag.GetString("ApplicationCreatedWith"),
                propertyBag.GetDateTime("CreationTime"),
                propertyBag.GetDateTime("DataCollectionCompletionTime"),
                propertyBag.GetTimeSpan("DataCollectionLocalTimeUtcOffset"),
                propertyBag.GetString("ApplicationLastEditedWith"),
                propertyBag.GetDateTime("LastEditTime"))
        {
        }

        /// <summary>
        /// Data collection process.
        /// </summary>
        public DataCollectionProcess Process { get; }

        /// <summary>
        /// True if the session data was never edited.  This is a strong guarantee that the raw data was not edited in any way.
        /// </summary>
        public bool IsOriginalDataCollectionSession { get; }

        /// <summary>
        /// True if the user intentionally locked the session data from edits made through the UI.  This should
        /// not be used as a guarantee that edits have not been made.  Use IsOriginalDataCollectionSession to determine
        /// whether edits have definitively not been made.
        /// </summary>
        public bool IsLocked { get; }

        /// <summary>
        /// The application that created the session.
        /// </summary>
        public string ApplicationCreatedWith { get; }

        /// <summary>
        /// The session creation time.
        /// </summary>
        public DateTime CreationTime { get; }

        /// <summary>
        /// The time that data collection completed.
        /// </summary>
        public DateTime DataCollectionCompletionTime { get; }

        /// <summary>
        /// The UTC offset at the time of data collection completion.
        /// </summary>
        public TimeSpan DataCollectionLocalTimeUtcOffset { get; }

        /// <summary>
        /// The last application to edit the session.
        /// </summary>
        public string ApplicationLastEditedWith { get; }

        /// <summary>
        /// The time of the last edit.
        /// </summary>
        public DateTime LastEditTime { get; }

        /// <summary>
        /// Writes every property under the same key the PropertyBag constructor reads, so a round
        /// trip gives an equal object; renaming a key here breaks reading of stored sessions.
        /// </summary>
        public PropertyBag Serialize()
        {
            var retval = new PropertyBag();
            retval.SetEnum("Process", Process);
            retval.SetBool("IsOriginalDataCollectionSession", IsOriginalDataCollectionSession);
            retval.SetBool("IsLocked", IsLocked);
            retval.SetString("ApplicationCreatedWith", ApplicationCreatedWith);
            retval.SetDateTime("CreationTime", CreationTime);
            retval.SetDateTime("DataCollectionCompletionTime", DataCollectionCompletionTime);
            retval.SetTimeSpan("DataCollectionLocalTimeUtcOffset", DataCollectionLocalTimeUtcOffset);
            retval.SetString("ApplicationLastEditedWith", ApplicationLastEditedWith);
            retval.SetDateTime("LastEditTime", LastEditTime);
            return retval;
        }

        public static DataSessionProperties Deserialize(PropertyBag propertyBag)
        {
            return new DataSessionProperties(propertyBag);
        }

        /// <summary>
        /// Returns a copy with only the given values replaced; a null argument keeps the current
        /// value, so a string can't be cleared to null this way. Process can't be changed.
        /// </summary>
        public DataSessionProperties CloneWithChanges(
            bool? isOriginalDataCollectionSession = null,
            bool? isLocked = null,
            string applicationCreatedWith = null,
            DateTime? creationTime = null,
            DateTime? dataCollectionCompletionTime = null,
            TimeSpan? dataCollectionLocalTimeUtcOffset = null,
            string applicationLastEditedWith = null,
            DateTime? lastEditTime = null)
        {
            // Passing isLocked false has no effect while the session stays original, because the
            // constructor forces IsLocked true.
            return new DataSessionProperties(
                Process,
                isOriginalDataCollectionSession ?? IsOriginalDataCollectionSession,
                isLocked ?? IsLocked,
                applicationCreatedWith ?? ApplicationCreatedWith,
                creationTime ?? CreationTime,
                dataCollectionCompletionTime ?? DataCollectionCompletionTime,
                dataCollectionLocalTimeUtcOffset ?? DataCollectionLocalTimeUtcOffset,
                applicationLastEditedWith ?? ApplicationLastEditedWith,
                lastEditTime ?? LastEditTime);
        }
    }
}
