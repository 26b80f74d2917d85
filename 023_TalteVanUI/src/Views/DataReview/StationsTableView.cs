using System.Globalization;
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.Common;

namespace TalteVan.UI.Views.DataReview
{
    /// <summary>A look at a saved data file that puts all stations in a table.</summary>
    public class StationsTableView : View
    {
        /// <summary>Constructs a StationsTableView.</summary>
        /// <param name="dataFile">Data file to display.</param>
        /// <param name="backButton">
        /// Back button text. Often "Discharge", "Velocity", "Depth", "Estimated QRev", "Moving-Bed", "Advanced Settings",
        /// "Data Files", etc.
        /// </param>
        public StationsTableView(DataFile dataFile, string backButton) : base(Lang.HH_StationsTable_Title)
        {
            InitializeComponent(dataFile, backButton);
        }

        /// <summary>
        /// Row 0 of the stations table is the header. The remaining rows follow the order of
        /// dataFile.Stations, so Enter on row n opens station n, titled with n + 1.
        /// </summary>
        public void InitializeComponent(DataFile dataFile, string backButton)
        {
            var stationsTable = Reports.GetStationsTable(dataFile);
            var st = AddChild(new Table(stationsTable.Skip(1).ToArray(), true, stationsTable[0]));
            FocusManager.Add(st);
            st.TableRowKeyPressed += delegate (object sender, TableRowKeyPressedEventArgs e)
            {
                if (e.Key == KeypadKey.Select)
                    AppContext.Navigator.PushNormalView(new ReportView(Lang.HH_Reports_StationReview_Title + " #" + (e.Row + 1).ToString(NumberFormatInfo.InvariantInfo),
                        Reports.GetStationReviewData(dataFile, dataFile.Stations[e.Row], true), null, dataFile.Stations[e.Row],
                        Lang.HH_StationsTable_BackButton));
            };
            LeftSoftButton = AddChild(new Button(backButton, ButtonType.SoftLeftWithArrow, delegate { Navigator.PopView(); }));
        }
    }
}
