using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Talrarel.Ctd.CtdFiles;
using Talrarel.Ctd.Data;
using Talrarel.Ctd.Map.CoordinateConversions;

namespace Talrarel.Ctd.SharedModels.Files
{
    /// <summary>
    /// One file of the file list: the database record's values, its selection and chart state,
    /// and (once loaded for the charts) the parsed file.
    /// </summary>
    public sealed class FileModel : INotifyPropertyChanged
    {
        private bool _isSelected;
        private bool _isChartDisplayed;
        private int _chartColorIndex = -1;
        private CtdDiskFileInfo _fileInfo;

        public FileModel(FileListModel filesListModel, CtdFile dbFile)
        {
            FilesListModel = filesListModel;
            Id = dbFile.Id;
            InitializePropertiesFromDbFile(dbFile);
        }

        public FileListModel FilesListModel { get; private set; }
        public Guid Id { get; private set; }
        public string FileName { get; private set; }
        public string DeviceSerialNumber { get; private set; }
        public DateTime CastTime { get; private set; }
        public CastTypes CastType { get; private set; }
        public bool IsMarkedAsDeleted { get; set; }
        public string Projects { get; private set; }
        public double? Latitude { get; private set; }
        public double? Longitude { get; private set; }

        /// <summary>Map position of the cast (the manual location if there is one), or null.</summary>
        public Point? D3Location1 { get; private set; }

        /// <summary>Map position where the up cast ended, or null.</summary>
        public Point? D3Location2 { get; private set; }

        /// <summary>True when the cast has a position on the map.</summary>
        public bool IsMapped
        {
            get { return D3Location1.HasValue; }
        }

        /// <summary>Only casts the device recorded no position for can be placed by hand.</summary>
        public bool CanUserAssignCoordinate { get; private set; }

        public void InitializePropertiesFromDbFile(CtdFile dbFile)
        {
            FileName = dbFile.FileName;
            var device = dbFile.Device;
            DeviceSerialNumber = device == null ? "" : device.SerialNumber;
            CastTime = dbFile.CastTime;
            CastType = (CastTypes)dbFile.CastType;
            IsMarkedAsDeleted = dbFile.IsMarkedAsDeleted;
            Projects = string.Join(", ", dbFile.ProjectCtdFiles.Select(pf => dbFile.Connector.ProjectsTable.Where(p => p.Id == pf.ProjectId).Select(p => p.Name).FirstOrDefault()));
            CanUserAssignCoordinate = !dbFile.StartLatitude.HasValue || !dbFile.StartLongitude.HasValue;

            Latitude = dbFile.UserLatitude ?? dbFile.StartLatitude;
            Longitude = dbFile.UserLongitude ?? dbFile.StartLongitude;
            D3Location1 = Latitude.HasValue && Longitude.HasValue
                              ? D3Mercator.GeographicToD3Mercator(new Point(Longitude.Value, Latitude.Value))
                              : (Point?)null;
            D3Location2 = dbFile.EndLatitude.HasValue && dbFile.EndLongitude.HasValue
                              ? D3Mercator.GeographicToD3Mercator(new Point(dbFile.EndLongitude.Value, dbFile.EndLatitude.Value))
                              : (Point?)null;

            // A changed file is read again before it is drawn.
            _fileInfo = null;
            NotifyPropertyChanged(string.Empty);
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                _isSelected = value;
                NotifyPropertyChanged("IsSelected");
                if (FilesListModel != null)
                    FilesListModel.NotifySelectionChanged(value ? FileSelectionChangeType.FileSelected : FileSelectionChangeType.FileUnselected, this);
                if (!value)
                    IsChartDisplayed = false;
            }
        }

        public bool IsChartDisplayed
        {
            get { return _isChartDisplayed; }
            set
            {
                if (_isChartDisplayed == value)
                    return;
                _isChartDisplayed = value;
                NotifyPropertyChanged("IsChartDisplayed");
                if (FilesListModel != null)
                    FilesListModel.NotifyDisplayedChartsSelectionChanged(value ? FileSelectionChangeType.FileSelected : FileSelectionChangeType.FileUnselected, this);
            }
        }

        /// <summary>Index into FileColors.ChartColors; -1 while the file is not charted.</summary>
        public int ChartColorIndex
        {
            get { return _chartColorIndex; }
            set
            {
                if (_chartColorIndex == value)
                    return;
                _chartColorIndex = value;
                NotifyPropertyChanged("ChartColorIndex");
            }
        }

        #region Parsed file (charts)

        public bool IsReadyForDrawing
        {
            get { return _fileInfo != null; }
        }

        /// <summary>The parsed file; set and read on the UI thread only.</summary>
        public CtdDiskFileInfo FileInfoNotThreadSafe
        {
            get { return _fileInfo; }
        }

        public CastProperties CastPropertiesNotThreadSafe
        {
            get { return _fileInfo == null ? null : _fileInfo.CastProperties; }
        }

        public void SetFileInfo(CtdDiskFileInfo fileInfo)
        {
            _fileInfo = fileInfo;
        }

        #endregion

        /// <summary>Display units or the sample list changed: bound values are read again.</summary>
        public void NotifyDisplayValuesChanged()
        {
            NotifyPropertyChanged(string.Empty);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }
    }
}
