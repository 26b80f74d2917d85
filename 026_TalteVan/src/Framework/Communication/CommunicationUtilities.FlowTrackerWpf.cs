using TalteVan.Globals;

namespace TalteVan.Framework.Communication
{
    public static partial class CommunicationUtilities
    {
        /// <summary>
        /// The handheld's data folder as the desktop program browses it (a user path, relative to
        /// the storage card).
        /// </summary>
        public const string DataFilesFolderPath = HandheldDataFolderOrganization.FlowTrackerRootDataFolderName;
    }
}
