/*
 * Wraps a DataFile for display and tracks which of its stations is selected. It raises a ModelBase
 * property-change notification only when the selection actually changes to null or to a station in
 * that file.
 */
using System.Linq;
using TalteVan.Framework.Data;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;

namespace TalteVan.UI.SharedModels
{
    public class GenericDataFileDisplayModel : ModelBase, IDataFileDisplayModel
    {
        private Station _selectedStation;

        public GenericDataFileDisplayModel(DataFile dataFile)
        {
            DataFile = dataFile;
            // Starts on the first station, or null if the file has none.
            _selectedStation = DataFile.Stations.FirstOrDefault();
        }

        public DataFile DataFile { get; private set; }

        public Station SelectedStation
        {
            get { return _selectedStation; }
            set
            {
                if (_selectedStation == value)
                    return;
                // A station not in this file is ignored silently; null clears the selection.
                if (value != null && !DataFile.Stations.Contains(value))
                    return;
                _selectedStation = value;
                NotifyPropertyChanged("SelectedStation");
            }
        }
    }
}
