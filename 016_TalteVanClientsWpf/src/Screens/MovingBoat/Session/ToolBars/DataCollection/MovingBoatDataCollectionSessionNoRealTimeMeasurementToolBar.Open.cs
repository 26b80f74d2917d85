using System;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.Clients.Wpf.Screens.Main;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.ToolBars.DataCollection
{
    public partial class MovingBoatDataCollectionSessionNoRealTimeMeasurementToolBar
    {
        /// <summary>
        /// Opens a finished session file for post-processing in the main window. False when the file cannot be opened.
        /// </summary>
        private static bool OpenPostProcessingSession(MainWindowModel viewModel, string sessionPath)
        {
            try
            {
                viewModel.DataSession = new MovingBoatDataSessionModel(Framework.Data.MovingBoat.MovingBoatDataSession.OpenPostProcessingSession(sessionPath));
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
