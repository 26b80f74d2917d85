/*
 * Dialog that shows a station's results and returns a bool: true when the user confirms with OK,
 * false when the user chooses to repeat.
 */
using System.Windows; 
using TalteVan.AppLogic.Screens.Stationary.DataSession; 
using TalteVan.AppLogic.Screens.Stationary.DataSession.StationResult; 
using TalteVan.Clients.Wpf.Controls.SmartDialog; 
using TalteVan.Localization; 
using TalteVan.Units; 

namespace TalteVan.Clients.Wpf.Screens.Stationary.Session.StationResult
{ 
    public partial class StationResultDialog 
    : SmartDialogWithModelAndResult<StationResultScreenModel, bool>
    { 
        public StationResultDialog(StationModel stationModel)
        { 
            InitializeComponent(); 
            ViewModel = new StationResultScreenModel(stationModel); 
        } 
 
        private void Ok(object sender, RoutedEventArgs e)
        { 
            Close(true); 
        } 
 
        private void Repeat(object sender, RoutedEventArgs e)
        { 
            Close(false); 
        } 
    } 
}
