/*
 * View model for the data view. It holds the map, files, selection and charts control models
 * passed to its constructor, and tracks which data tab is current. PropertyChanged is raised when
 * the tab index changes. The index is a plain int, with MapDataTabIndex and FilesDataTabIndex
 * naming the first two tabs.
 */
using System.ComponentModel;
using Talrarel.Ctd.UserControls.Charts;
using Talrarel.Ctd.UserControls.Files;
using Talrarel.Ctd.UserControls.Map;
using Talrarel.Ctd.UserControls.Selection;
using Talrarel.Framework.Ioc;

namespace Talrarel.Ctd.Views.Data
{
    [Component]
    public class DataViewModel : INotifyPropertyChanged, Talrarel.Framework.UI.IControlModel
    {
        /// <summary>Handed in by the container; the view base classes ask for it.</summary>
        [Unity.Dependency]
        public Talrarel.Framework.Ioc.IResolver Resolver { get; set; }

        /// <summary>
        /// The backing field's default of 0 makes the map tab current until something assigns
        /// another index.
        /// </summary>
        public const int MapDataTabIndex = 0;
        public const int FilesDataTabIndex = 1;

        private int _currentDataTabIndex;

        public DataViewModel(MapControlModel mapControlModel, FilesControlModel filesControlModel, SelectionControlModel selectionControlModel, ChartsControlModel chartsControlModel)
        {
            MapControlModel = mapControlModel;
            FilesControlModel = filesControlModel;
            SelectionControlModel = selectionControlModel;
            ChartsControlModel = chartsControlModel;
        }

        public MapControlModel MapControlModel { get; private set; }
        public FilesControlModel FilesControlModel { get; private set; }
        public SelectionControlModel SelectionControlModel { get; private set; }
        public ChartsControlModel ChartsControlModel { get; private set; }

        public int CurrentDataTabIndex
        {
            get
            {
                return _currentDataTabIndex;
            }
            set
            {
                // Any int is stored. Writing the current value again raises no notification, so
                // bound tab controls are not refreshed needlessly.
                if (_currentDataTabIndex != value)
                {
                    _currentDataTabIndex = value;
                    NotifyPropertyChanged("CurrentDataTabIndex");
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            // Nothing is raised when no handler is subscribed.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
