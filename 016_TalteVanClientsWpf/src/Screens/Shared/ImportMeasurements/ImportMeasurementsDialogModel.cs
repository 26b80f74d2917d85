/*
 * Exposes the display names of a session's ADCP measurements as a fixed list, along with the
 * subset the user has selected, which raises change notification through SetProperty.
 */
using System.Collections.ObjectModel;
using System.Linq;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.Clients.Wpf.Screens.Shared.ImportMeasurements
{
    public class ImportMeasurementsDialogModel : ScreenModelBase
    {
        public ImportMeasurementsDialogModel(DataSession dataSession) : base(Lang.SharedEditing_ImportMeasurementsFromAnotherSession)
        {
            // The names are copied once at construction, so later changes to the session are not
            // reflected.
            Measurements = new ReadOnlyCollection<string>(dataSession.ListAdcpMeasurements().Select(m => m.DisplayName).ToArray());
        }

        public ReadOnlyCollection<string> Measurements { get; }

        /// <summary>
        /// Starts as an empty collection rather than null, so readers can enumerate it before any
        /// selection is made.
        /// </summary>
        private ReadOnlyCollection<string> _selectedMeasurements = new ReadOnlyCollection<string>(new string[0]);
        public ReadOnlyCollection<string> SelectedMeasurements
        {
            get => _selectedMeasurements;
            set => SetProperty(ref _selectedMeasurements, value);
        }
    }
}
