/*
 * Picks the view model for a stored data session by its runtime type. A moving-boat session is
 * wrapped in a MovingBoatDataSessionModel and a stationary one in a StationaryDataSessionModel.
 */
using System;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.AppLogic.Screens.Stationary.DataSession;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.Data.Stationary;

namespace TalteVan.Clients.Wpf.Screens.Main
{
    /// <summary>
    /// Makes the view model that matches the type of a stored data session.
    /// </summary>
    public static class DataSessionFactory
    {
        public static IDataSessionModel NewDataSessionModel(DataSession session)
        {
            switch (session)
            {
                case MovingBoatDataSession movingBoat:
                    return new MovingBoatDataSessionModel(movingBoat);
                case StationaryDataSession stationary:
                    return new StationaryDataSessionModel(stationary);
                // Type patterns never match null, so this case is needed; without it, null would
                // reach the default branch, whose GetType call would throw a
                // NullReferenceException instead.
                case null:
                    throw new ArgumentNullException(nameof(session));
                default:
                    // Any other session type is rejected, with its type name as the message.
                    throw new NotSupportedException(session.GetType().Name);
            }
        }
    }
}
