using System;
using System.IO;
using System.Linq;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Framework.Utilities;
using TalteVan.Globals;
using TalteVan.Globals.Persistence;
using TalteVan.UI.SharedModels;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Core
{
    /// <summary>
    /// The measurement being taken: the open data file, the station being measured and the
    /// selected station. Until it is finished, the data file lives in the in-progress folder
    /// (kept in several versions), with the samples of each point measurement and beam check in
    /// files beside it, so that a restart continues where it stopped.
    /// </summary>
    public sealed class DataCollectionModel : ModelBase, IDataFileDisplayModel, IDisposable
    {
        private static readonly string InProgressFolder = Path.Combine(GlobalPaths.RootDataFolder, "InProgress");
        private static readonly string DataFileVersionsFolder = Path.Combine(InProgressFolder, "DataFile");
        private static readonly string PointMeasurementsFolder = Path.Combine(InProgressFolder, "PointMeasurements");
        private static readonly string BeamChecksFolder = Path.Combine(InProgressFolder, "BeamChecks");

        private readonly SafeStorageVersionManager _dataFileVersions = new SafeStorageVersionManager(DataFileVersionsFolder);
        private DataFile _dataFile;
        private Station _inProgressStation;
        private Station _selectedStation;

        public DataCollectionModel()
        {
            _dataFile = _dataFileVersions.LoadFile(true, propertyBag => new DataFile(propertyBag));
        }

        /// <summary>
        /// Setting a data file starts a measurement with it; setting null discards the
        /// measurement in progress.
        /// </summary>
        public DataFile DataFile
        {
            get { return _dataFile; }
            set
            {
                if (value == null)
                {
                    ClearInProgressFolder();
                }
                if (SetProperty(ref _dataFile, value) && value != null)
                {
                    DataFileSave();
                }
            }
        }

        public Station InProgressStation
        {
            get { return _inProgressStation; }
            set { SetProperty(ref _inProgressStation, value); }
        }

        public Station SelectedStation
        {
            get { return _selectedStation; }
            set { SetProperty(ref _selectedStation, value); }
        }

        public void DataFileSave()
        {
            // The results so far (discharge, each station's share, quality control) follow every
            // change; the section is ended only when the measurement is completed.
            CalculationsHelper.DataFileRecalculateAll(_dataFile, false);
            _dataFileVersions.SaveNewVersion(_dataFile);
            NotifyPropertyChanged("DataFile");
        }

        /// <summary>
        /// Adds the station, or replaces the one with its id, keeping the stations in order of
        /// location.
        /// </summary>
        public void DataFileAddOrUpdateStation(Station station)
        {
            var index = _dataFile.Stations.FindIndex(s => s.Id == station.Id);
            if (index >= 0)
            {
                _dataFile.Stations[index] = station;
            }
            else
            {
                _dataFile.Stations.Add(station);
            }
            var ordered = _dataFile.Stations.OrderBy(s => s.Location).ToList();
            _dataFile.Stations.Clear();
            _dataFile.Stations.AddRange(ordered);
            SelectedStation = station;
            DataFileSave();
        }

        public void DataFileRemoveStation(Station station)
        {
            var index = _dataFile.Stations.IndexOf(station);
            _dataFile.Stations.Remove(station);
            SelectedStation = _dataFile.Stations.Count == 0 ? null : _dataFile.Stations[Math.Max(0, Math.Min(index, _dataFile.Stations.Count - 1))];
            DataFileSave();
        }

        public void PointMeasurementsSaveData(PointMeasurementDetails pointMeasurementDetails)
        {
            GlobalUtilities.CreateFolderIfMissing(PointMeasurementsFolder);
            pointMeasurementDetails.Serialize().Save(Path.Combine(PointMeasurementsFolder, pointMeasurementDetails.GetFileName()));
        }

        /// <summary>
        /// Stores the beam check beside the data file; the caller lists it in the data file and
        /// saves the data file.
        /// </summary>
        public void BeamChecksSaveData(BeamCheck beamCheck)
        {
            GlobalUtilities.CreateFolderIfMissing(BeamChecksFolder);
            beamCheck.Serialize().Save(Path.Combine(BeamChecksFolder, beamCheck.GetFileName()));
        }

        public void InProgressStationSave()
        {
            DataFileSave();
        }

        public void InProgressStationAddPointMeasurement(PointMeasurement pointMeasurement)
        {
            _inProgressStation.PointMeasurements.Add(pointMeasurement);
            NotifyPropertyChanged("InProgressStation");
        }

        public void InProgressStationRemovePointMeasurements(double fractionalDepth)
        {
            _inProgressStation.PointMeasurements.RemoveAll(pm => pm.FractionalDepth == fractionalDepth);
            NotifyPropertyChanged("InProgressStation");
        }

        /// <summary>
        /// The measured station goes into the data file.
        /// </summary>
        public void InProgressStationComplete()
        {
            var station = _inProgressStation;
            InProgressStation = null;
            DataFileAddOrUpdateStation(station);
        }

        /// <summary>
        /// Writes the finished data file with its samples into the data files folder and ends the
        /// measurement.
        /// </summary>
        public void DataFileMoveToCompleted(Action<int> progressUpdate)
        {
            _dataFile.Properties.EndTime = DateTime.UtcNow;
            var folder = AppSettings.DataFoldersOrganization.GetFolderName(_dataFile);
            var fileName = AppSettings.FileNamingConvention.GetFileName(_dataFile);
            var existing = Directory.Exists(DataFileManager.GetFullPath(folder)) ? DataFileManager.GetFiles(folder) : new string[0];
            var path = DataFileManager.GetFullPath(folder, (fileName + DataFileManager.DataFileExtension).GetUniqueFileName(existing, false));
            int total = Math.Max(1, _dataFile.Stations.Sum(s => s.PointMeasurements.Count));
            int done = 0;
            DataFileComplete.Create(path, _dataFile,
                pointMeasurement =>
                {
                    progressUpdate(100 * done++ / total);
                    var file = Path.Combine(PointMeasurementsFolder, pointMeasurement.GetFileName());
                    return File.Exists(file) ? new PointMeasurementDetails(new PropertyBag(file)) : null;
                },
                beamCheck =>
                {
                    var file = Path.Combine(BeamChecksFolder, beamCheck.GetFileName());
                    return File.Exists(file) ? new BeamCheck(new PropertyBag(file)) : null;
                });
            InProgressStation = null;
            SelectedStation = null;
            DataFile = null;
        }

        private static void ClearInProgressFolder()
        {
            if (Directory.Exists(InProgressFolder))
            {
                Directory.Delete(InProgressFolder, true);
            }
        }

        public void Dispose()
        {
        }
    }
}
