/*
 * Keeps the list of files chosen for charting and lays out between one and six chart panels in a
 * WPF Grid, using the rows, columns and common-axis orientation from AppSettings. A
 * BackgroundWorker polls that list for files that are not ready for drawing, reads each file from
 * processed storage, and hands the result to the UI thread, which gives it to every active
 * ChartElementModel. The file list is shared with the worker thread and is guarded by _syncRoot.
 * When one chart's visible area changes, the other charts follow after a 250 ms debounce. Settings
 * changes can update the axis label and rebuild the layout.
 */
namespace Talrarel.Ctd.UserControls.Charts
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Threading;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Threading;
    using Talrarel.Ctd.CtdFiles;
    using Talrarel.Ctd.CtdMeasurements;
    using Talrarel.Ctd.Settings;
    using Talrarel.Ctd.SharedModels.Files;
    using Talrarel.Ctd.UserControls.Charts.Colors;
    using Talrarel.Framework.Ioc;
    using Talrarel.Framework.Units;
    using Microsoft.Research.DynamicDataDisplay;

    [Component]
    public sealed class ChartsControlModel : INotifyPropertyChanged, IDisposable, Talrarel.Framework.UI.IControlModel
    {
        /// <summary>Handed in by the container; the view base classes ask for it.</summary>
        [Unity.Dependency]
        public Talrarel.Framework.Ioc.IResolver Resolver { get; set; }

        #region Fields

        /// <summary>
        /// Written on the UI thread and read by the background worker, so additions, removals and
        /// the worker's scan all take _syncRoot.
        /// </summary>
        private readonly List<FileModel> _files;
        private Grid _chartsGrid;
        private readonly BackgroundWorker _backgroundFileParser;
        private int _layoutRows = AppSettings.ChartsLayoutRows;
        private int _layoutCols = AppSettings.ChartsLayoutCols;
        private bool _isCommonAxisHorizontal = AppSettings.ChartsCommonAxisIsHorizontal;
        private ICtdMeasurement _commonCtdMeasurement;
        private IUnitOfMeasurement _commonUnit;
        private DispatcherTimer _updateAxesTimer;
        /// <summary>
        /// Holds the most recent visible-area change and the chart it came from. The debounce timer
        /// applies only this last value.
        /// </summary>
        private KeyValuePair<ChartElementModel, DataRect>? _updateAxesInfo;

        /// <summary>
        /// Six fixed slots in row-major order: the chart at row j, column i uses slot j * columns +
        /// i, so in a 2x3 layout row 1, column 0 is slot 3. Slots beyond rows * columns are kept
        /// null.
        /// </summary>
        private readonly ChartElementModel[] _chartElementModels = new ChartElementModel[6];
        private FileListModel _fileListModel;
        private readonly object _syncRoot = new object();

        #endregion

        #region Constructors

        public ChartsControlModel(CtdFileManager ctdFileManager, FileListModel fileListModel)
        {
            CtdFileManager = ctdFileManager;
            _fileListModel = fileListModel;
            _files = new List<FileModel>();
            _commonCtdMeasurement = AppSettings.ChartsCommonAxisCtdMeasurement;
            _commonUnit = AppSettings.ChartsCommonAxisCtdMeasurement.DisplayUnit;

            _fileListModel.DisplayedChartsSelectionChanged += FileListModelDisplayedChartsSelectionChanged;

            // No grid has been assigned yet, so this returns at once. The real layout is built
            // when SetChartsGrid is called.
            UpdateChartsLayout();

            AppSettings.SettingsUpdated += AppSettingsUpdated;

            _backgroundFileParser = CreateBackgroundFileParser();
            // The worker starts polling right away and keeps running until Dispose cancels it.
            _backgroundFileParser.RunWorkerAsync();
        }

        private void FileListModelDisplayedChartsSelectionChanged(object sender, FileSelectionChangedEventArgs e)
        {
            switch (e.SelectionChangeType)
            {
                case FileSelectionChangeType.FileSelected:
                    int fileColor;
                    // A file marked as deleted always gets the fixed deleted color and does not
                    // take a palette slot.
                    if (e.FileModel.IsMarkedAsDeleted)
                    {
                        fileColor = FileColors.FileMarkedAsDeletedColorIndex;
                    }
                    else
                    {
                        // Get available color, which is the first color not used by a currently displayed file.
                        var inUse = new bool[FileColors.ChartColors.Length];
                        foreach (var f in _files)
                        {
                            inUse[f.ChartColorIndex] = true;
                        }
                        // Picks the lowest palette index not used by a displayed file. For
                        // example, if files use 0 and 2, inUse begins [T,F,T,…] and the result is
                        // 1. If every index is in use, the result stays 0.
                        fileColor = 0;
                        for (var i = 0; i < inUse.Length; i++)
                        {
                            if (!inUse[i])
                            {
                                fileColor = i;
                                break;
                            }
                        }
                    }
                    e.FileModel.ChartColorIndex = fileColor;

                    lock (_syncRoot)
                    {
                        _files.Add(e.FileModel);
                    }
                    break;
                case FileSelectionChangeType.FileUnselected:
                    lock (_syncRoot)
                    {
                        _files.Remove(e.FileModel);
                    }
                    // Also removes the file from every active chart so that its data stops being
                    // drawn.
                    foreach (var model in _chartElementModels)
                    {
                        if (model != null)
                        {
                            model.RemoveFile(e.FileModel);
                        }
                    }
                    break;
                case FileSelectionChangeType.SelectionCleared:
                    // Charts are cleared before the list itself, because this loop walks the same
                    // list that Clear empties.
                    foreach (var f in Files)
                    {
                        foreach (var model in _chartElementModels)
                        {
                            if (model != null)
                            {
                                model.RemoveFile(f);
                            }
                        }
                    }
                    lock (_syncRoot)
                    {
                        _files.Clear();
                    }
                    break;
            }
        }

        #endregion

        #region Properties

        public CtdFileManager CtdFileManager { get; private set; }

        public string CommonAxisLabel
        {
            // Formats the label as measurement name followed by the unit abbreviation in
            // parentheses. The label is refreshed through NotifyPropertyChanged whenever either
            // value changes.
            get { return _commonCtdMeasurement.Name + " (" + _commonUnit.Abbreviation + ")"; }
        }

        public List<FileModel> Files
        {
            // Returns the live list, not a copy, so callers see changes made under _syncRoot as
            // they happen.
            get { return _files; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Passing null detaches the grid. A second non-null grid can be assigned only after the
        /// first has been detached, otherwise this throws.
        /// </summary>
        public void SetChartsGrid(Grid chartsGrid)
        {
            if (chartsGrid == null)
            {
                _chartsGrid = null;
                return;
            }
            if (_chartsGrid != null)
            {
                throw new InvalidOperationException("ChartsGrid already assigned.");
            }
            _chartsGrid = chartsGrid;
            UpdateChartsLayout();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Rebuilds the grid from scratch each time. Chart models in slots that are still in use
        /// are kept, and only models beyond rows * columns are disposed. When no grid is assigned,
        /// nothing is done.
        /// </summary>
        private void UpdateChartsLayout()
        {
            if (_chartsGrid == null)
            {
                return;
            }

            // unhook charts being removed to prevent memory leaks
            foreach (var child in _chartsGrid.Children)
            {
                var chartElement = child as ChartElement;
                if (chartElement != null)
                {
                    chartElement.DataContext = null;
                }
            }

            // Clearing must come after the loop above, which still needs the old children to
            // release their DataContext.
            _chartsGrid.Children.Clear();
            for (var i = 0; i < 6; i++)
            {
                if (i < _layoutRows * _layoutCols)
                {
                    if (_chartElementModels[i] == null)
                    {
                        _chartElementModels[i] = new ChartElementModel(this, i);
                    }
                }
                else
                {
                    if (_chartElementModels[i] != null)
                    {
                        _chartElementModels[i].Dispose();
                        _chartElementModels[i] = null;
                    }
                }
            }

            _chartsGrid.ColumnDefinitions.Clear();
            // With a vertical common axis, a leading Auto column holds the rotated axis labels, so
            // the chart columns shift right by one.
            if (!AppSettings.ChartsCommonAxisIsHorizontal)
            {
                _chartsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            }
            for (var j = 0; j < _layoutCols; j++)
            {
                if (j > 0)
                {
                    // A 3-pixel spacer column sits between star columns. For example, two columns
                    // with a vertical axis give Auto, Star, 3px, Star, and the charts land in grid
                    // columns 1 and 3 (i * 2 + 1).
                    _chartsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(3, GridUnitType.Pixel) });
                }
                _chartsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            }

            _chartsGrid.RowDefinitions.Clear();
            for (var j = 0; j < _layoutRows; j++)
            {
                if (j > 0)
                {
                    // Rows follow the same pattern. Two rows give Star, 3px, Star, so the charts
                    // land in rows 0 and 2 (j * 2).
                    _chartsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(3, GridUnitType.Pixel) });
                }
                _chartsGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });
            }
            if (AppSettings.ChartsCommonAxisIsHorizontal)
            {
                // With a horizontal axis, a trailing Auto row holds the labels. For two rows its
                // index is 3, matching _layoutRows * 2 - 1 below.
                _chartsGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            }

            for (var j = 0; j < _layoutRows; j++)
            {
                if (!AppSettings.ChartsCommonAxisIsHorizontal)
                {
                    var axisLabelTextBlock = new TextBlock
                        {
                            TextAlignment = TextAlignment.Center,
                            LayoutTransform = new RotateTransform(-90)
                        };
                    Grid.SetRow(axisLabelTextBlock, j * 2);
                    Grid.SetColumn(axisLabelTextBlock, 0);
                    // The binding path is resolved against the text block's inherited DataContext.
                    axisLabelTextBlock.SetBinding(TextBlock.TextProperty, new Binding("CommonAxisLabel"));
                    _chartsGrid.Children.Add(axisLabelTextBlock);
                }

                for (var i = 0; i < _layoutCols; i++)
                {
                    var chartElement = new ChartElement();
                    Grid.SetRow(chartElement, j * 2);
                    // The orientation is read from AppSettings here rather than from
                    // _isCommonAxisHorizontal. Both hold the same value after AppSettingsUpdated.
                    Grid.SetColumn(chartElement, i * 2 + (AppSettings.ChartsCommonAxisIsHorizontal ? 0 : 1));
                    chartElement.DataContext = _chartElementModels[j * _layoutCols + i];
                    _chartsGrid.Children.Add(chartElement);
                }
            }

            if (AppSettings.ChartsCommonAxisIsHorizontal)
            {
                for (var i = 0; i < _layoutCols; i++)
                {
                    var axisLabelTextBlock = new TextBlock
                        {
                            FontWeight = FontWeights.Bold,
                            TextAlignment = TextAlignment.Center
                        };
                    Grid.SetColumn(axisLabelTextBlock, i * 2);
                    Grid.SetRow(axisLabelTextBlock, _layoutRows * 2 - 1);
                    axisLabelTextBlock.SetBinding(TextBlock.TextProperty, new Binding("CommonAxisLabel"));
                    _chartsGrid.Children.Add(axisLabelTextBlock);
                }
            }

            // Fills every active chart, both new and kept, with the files that are already loaded.
            // Files that are still loading are added later by the progress handler.
            foreach (var model in _chartElementModels)
            {
                if (model != null)
                {
                    foreach (var f in _files)
                    {
                        if (f.IsReadyForDrawing)
                        {
                            model.AddFile(f);
                        }
                    }
                }
            }
        }

        #region Events

        private void AppSettingsUpdated(object sender, EventArgs e)
        {
            // Raises the label notification only when the measurement or its display unit has
            // changed, compared with == against the cached values.
            if (_commonCtdMeasurement != AppSettings.ChartsCommonAxisCtdMeasurement || _commonUnit != AppSettings.ChartsCommonAxisCtdMeasurement.DisplayUnit)
            {
                _commonCtdMeasurement = AppSettings.ChartsCommonAxisCtdMeasurement;
                _commonUnit = AppSettings.ChartsCommonAxisCtdMeasurement.DisplayUnit;
                NotifyPropertyChanged("CommonAxisLabel");
            }

            bool requiresUpdate = false;
            // A full rebuild happens only when the row count, column count or axis orientation
            // differs from the cached values.
            if (_layoutRows != AppSettings.ChartsLayoutRows || _layoutCols != AppSettings.ChartsLayoutCols || _isCommonAxisHorizontal != AppSettings.ChartsCommonAxisIsHorizontal)
            {
                _layoutRows = AppSettings.ChartsLayoutRows;
                _layoutCols = AppSettings.ChartsLayoutCols;
                _isCommonAxisHorizontal = AppSettings.ChartsCommonAxisIsHorizontal;
                requiresUpdate = true;
            }

            if (requiresUpdate)
            {
                UpdateChartsLayout();
            }
        }

        #endregion

        #region ChartElements

        public void ChartVisibleAreaUpdated(ChartElementModel chartElementModel, DataRect visibleArea)
        {
            // Must run on the UI thread; VerifyAccess throws otherwise.
            Application.Current.Dispatcher.VerifyAccess();
            if (AppSettings.ChartsAxisSynchronization == ChartsAxisSynchronizationType.None)
            {
                return;
            }
            // A later call overwrites an earlier one, so several changes within 250 ms collapse
            // into the last one.
            _updateAxesInfo = new KeyValuePair<ChartElementModel, DataRect>(chartElementModel, visibleArea);
            if (_updateAxesTimer == null)
            {
                // The timer is created once, on first use, and runs its tick at Background
                // priority on the application dispatcher.
                _updateAxesTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(250), DispatcherPriority.Background, UpdateCharts, Application.Current.Dispatcher);
            }
            // if enabled, then it is already scheduled to be updated
            if (_updateAxesTimer.IsEnabled)
            {
                return;
            }
            _updateAxesTimer.Start();
        }

        private void UpdateCharts(object sender, EventArgs e)
        {
            Application.Current.Dispatcher.VerifyAccess();
            // Stopping first makes each Start fire only once, so the next change schedules a new
            // tick.
            _updateAxesTimer.Stop();
            for (var i = 0; i < _layoutRows * _layoutCols; i++)
            {
                // The chart that reported the change is skipped; only the other active slots are
                // moved to its area.
                if (_chartElementModels[i] != _updateAxesInfo.Value.Key)
                {
                    _chartElementModels[i].ExternalChangeVisible(_updateAxesInfo.Value.Value);
                }
            }
        }

        #endregion

        #region BackgroundFileParser

        private BackgroundWorker CreateBackgroundFileParser()
        {
            var backgroundFileParser = new BackgroundWorker
            {
                WorkerReportsProgress = true,
                WorkerSupportsCancellation = true
            };
            backgroundFileParser.ProgressChanged += BackgroundFileParserProgressChanged;
            backgroundFileParser.DoWork += BackgroundFileParserDoWork;
            return backgroundFileParser;
        }

        /// <summary>
        /// DoWork calls this handler through Dispatcher.Invoke, so it runs on the UI thread even
        /// though it is also attached to ProgressChanged.
        /// </summary>
        private void BackgroundFileParserProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            var userState = (KeyValuePair<FileModel, CtdDiskFileInfo>)e.UserState;

            lock (_syncRoot)
            {
                // Ignore if this file has been closed.
                if (!_files.Contains(userState.Key))
                {
                    return;
                }
            }

            var file = userState.Key;
            var fileInfo = userState.Value;

            // Only a file not yet ready is given its info and added to the charts.
            if (!file.IsReadyForDrawing)
            {
                file.SetFileInfo(fileInfo);
                foreach (var model in _chartElementModels)
                {
                    if (model != null)
                    {
                        model.AddFile(file);
                    }
                }
            }
        }

        private void BackgroundFileParserDoWork(object sender, DoWorkEventArgs e)
        {
            var worker = (BackgroundWorker)sender;
            // CancelAsync only sets CancellationPending. The loop ends at its next check, which
            // can come up to one 250 ms sleep later.
            while (!worker.CancellationPending)
            {
                FileModel file;
                lock (_syncRoot)
                {
                    // Takes the first file in list order that is still not ready, under the same
                    // lock that guards list changes.
                    file = _files.FirstOrDefault(f => !f.IsReadyForDrawing);
                }
                if (file == null)
                {
                    Thread.Sleep(250);
                }
                else
                {
                    CtdDiskFileInfo fileInfo;
                    try
                    {
                        fileInfo = new CtdDiskFileInfo(CtdFileManager.GetProcessedFileStoragePath(file.FileName));
                    }
                    catch (Exception)
                    {
                        // A read failure still gives the file an info object, the shared
                        // read-error value, so the file is not left waiting for data.
                        fileInfo = Constants.ReadErrorFileInfo;
                    }

                    // Invoke is synchronous, so the worker waits until the UI thread has handled
                    // this file before it polls again.
                    Application.Current.Dispatcher.Invoke(() => BackgroundFileParserProgressChanged(worker, new ProgressChangedEventArgs(0, new KeyValuePair<FileModel, CtdDiskFileInfo>(file, fileInfo))));
                }
            }
        }

        #endregion

        #endregion

        #region INotifyPropertyChanged Implementation

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String name)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a null call.
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region IDisposable Methods

        /// <summary>
        /// Unhooks both event sources so this instance is no longer called back, then asks the
        /// worker to stop.
        /// </summary>
        public void Dispose()
        {
            AppSettings.SettingsUpdated -= AppSettingsUpdated;
            _fileListModel.DisplayedChartsSelectionChanged -= FileListModelDisplayedChartsSelectionChanged;
            _backgroundFileParser.CancelAsync();
        }

        #endregion
    }
}
