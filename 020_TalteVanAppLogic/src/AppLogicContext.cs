/*
 * Holds process-wide shared state: the last system test performed, plus one connection model and
 * one network RTK connection model, each created once when the class is first used.
 */
using TalteVan.AppLogic.Screens.Shared.Connection;
using TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Utilities;

namespace TalteVan.AppLogic
{
    public static class AppLogicContext
    {
        /// <summary>
        /// Starts as SystemTest.Blank.
        /// </summary>
        public static SystemTest LastSystemTestPerformed { get; set; } = SystemTest.Blank;

        public static readonly ConnectionModel Connection = new ConnectionModel();

        public static readonly NetworkRtkConnectionModel NetworkRtkConnection = new NetworkRtkConnectionModel();
    }
}
