/*
 * Screen model that lists a moving-boat session's ADCP measurements by display name and holds the
 * user's chosen subset for export into a new session.
 */
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;
using System.Collections.ObjectModel;
using System.Linq;

namespace TalteVan.AppLogic.Screens.Shared.ExportToNewSession
{
    public class ExportToNewSessionScreenModel : ScreenModelBase
    {
        public BusyStatusModel BusyStatus { get; } = new();
        public MovingBoatDataSession DataSession { get; }

        public ExportToNewSessionScreenModel(MovingBoatDataSession dataSession) : base(Lang.Exports_ExportToNewSession)
        {
            DataSession = dataSession;
            // The names are captured once, at construction. Measurements added to the session
            // later are not shown.
            Measurements = new ReadOnlyCollection<string>(DataSession.ListAdcpMeasurements().Select(m => m.DisplayName).ToArray());
        }

        public ReadOnlyCollection<string> Measurements { get; }

        /// <summary>
        /// Starts empty. The selection is replaced as a whole collection, and the setter raises
        /// notification through SetProperty.
        /// </summary>
        private ReadOnlyCollection<string> _selectedMeasurements = new(new string[] { });
        public ReadOnlyCollection<string> SelectedMeasurements
        {
            get { return _selectedMeasurements; }
            set { SetProperty(ref _selectedMeasurements, value); }
        }
    }
}
