/*
 * Builds and maintains the columns of a samples data grid from the view model's
 * SamplesTableParameters list, where each entry pairs a parameter index with an element index. The
 * DataContextChanged handler moves the PropertyChanged subscription from the old model to the new
 * one and caches the time-zone label used in time-column headers. After that, property
 * notifications either rebuild every column or scroll to and focus the selected sample. User
 * column reordering is written back into SamplesTableParameters, and clipboard copying walks the
 * same list to produce tab-separated text with one header row.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.MeasurementDisplayData;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Parameters;
using TalteVan.AppLogic.Screens.Shared.DataSession;
using TalteVan.Clients.Wpf.Mvvm;
using TalteVan.Globals;
using TalteVan.Units;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.Session.Table
{
    public partial class SamplesTable : UserControlBase<MovingBoatAdcpMeasurementModel>
    {
        /// <summary>
        /// Time-zone label shown in parentheses in the header of Time columns; it stays empty until
        /// a model arrives and is recomputed for each new data context.
        /// </summary>
        private string _sampleTimeHeaderUnits = string.Empty;

        public SamplesTable()
        {
            InitializeComponent();

            DataContextChanged += (sender, args) =>
            {
                // unhook from the old model and hook up to get a reference to the new.
                if (args.OldValue is MovingBoatAdcpMeasurementModel oldValue)
                {
                    // The old model holds a reference to this handler, so without detaching it
                    // would keep pushing notifications into this control.
                    oldValue.PropertyChanged -= ViewModelPropertyChanged;
                }

                if (args.NewValue is MovingBoatAdcpMeasurementModel newValue)
                {
                    newValue.PropertyChanged += ViewModelPropertyChanged;

                    // Update the time header units
                    _sampleTimeHeaderUnits =
                        UnitsUtilities.GetDisplayTimeZoneName(newValue.DataSession.RawSession.Properties.DataCollectionLocalTimeUtcOffset, true);
                }

                // The rebuild also runs when the new context is not a model, which leaves the grid
                // with no columns instead of stale ones.
                AdjustFields();
            };

            AdjustFields();
        }

        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A subscription left on a model that is no longer the ViewModel removes itself on its
            // first event and does nothing else.
            if (sender != ViewModel)
            {
                ((INotifyPropertyChanged)sender).PropertyChanged -= ViewModelPropertyChanged;
                return;
            }

            // adjust the fields if the display has requested to.
            if (GlobalUtilities.IsNullOrValue(e.PropertyName, "DisplayData"))
            {
                AdjustFields();
            }

            // Scroll to the selected sample - this is mainly for the TrackControl.SelectionHistoryTable

            if (!GlobalUtilities.IsNullOrValue(e.PropertyName, "SelectedSampleIndex")
                || ViewModel.SelectedSampleIndex < 0 || ViewModel.SelectedSampleIndex >= ViewModel.Samples.Count)
            {
                return;
            }

            _table.ScrollIntoView(ViewModel.Samples[ViewModel.SelectedSampleIndex]);
            
            // also update the selected row, optionally specifying a column. Note setting the CurrentCell will also set CurrentColumn.
            var currentColumn = (_table.CurrentCell.Column ?? _table.CurrentColumn) ?? _table.Columns.FirstOrDefault();
            if (currentColumn == null)
            {
                return;
            }

            var cellInfo = new DataGridCellInfo(ViewModel.Samples[ViewModel.SelectedSampleIndex], currentColumn);
            try
            {
                _table.CurrentCell = cellInfo;
            }
            catch (ArgumentOutOfRangeException)
            {
                // Not sure why this happens sometimes. Ignore and move on as updating the row selection is really just extra.
            }
        }

        /// <summary>
        /// Rebuilds all columns from scratch, in SamplesTableParameters order. UseBottomTrack
        /// parameters become checkbox template columns, and every other entry becomes a read-only
        /// text column. Columns are cleared before the null check, so missing display data yields
        /// an empty grid.
        /// </summary>
        private void AdjustFields()
        {
            // start with an empty set of columns
            _table.Columns.Clear();

            if (ViewModel?.DisplayData == null)
            {
                return;
            }

            // loop through display data and build columns
            foreach (var dataDisplayParameterInfo in ViewModel.DisplayData.SamplesTableParameters)
            {
                // ParameterIndex selects the parameter definition; ElementIndex picks one element
                // of it and is used for the header and the binding below.
                var parameter = ViewModel.DisplayData.Parameters[dataDisplayParameterInfo.ParameterIndex];

                // handle checkbox columns
                if (parameter.TextParameterType == MovingBoatTextParameterType.UseBottomTrack)
                {
                    // The cell's visual tree is built in code because the columns only exist at
                    // runtime.
                    var checkBox = new FrameworkElementFactory(typeof(CheckBox));
                    checkBox.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);

                    // Use property depends on type of sample (regular vs. stationary summary)
                    if (!ViewModel.IsStationarySummary)
                    {
                        // Regular samples bind the check state to their own UseBottomTrack
                        // property, and each toggle is written straight back to the sample.
                        checkBox.SetBinding(ToggleButton.IsCheckedProperty, new Binding("UseBottomTrack")
                        {
                            UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                        });
                    }
                    else
                    {
                        // Stationary summary rows bind to the row's station flag instead of a
                        // per-sample flag.
                        checkBox.SetBinding(ToggleButton.IsCheckedProperty,
                            new Binding("StationaryStation.UseStation")
                            {
                                UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged
                            });
                        
                        // Disable editing if in data collection
                        if (ViewModel.StationarySession.IsDataCollection)
                        {
                            checkBox.SetValue(UIElement.IsEnabledProperty, false);
                        }
                    }
                    
                    var cellTemplate = new DataTemplate {VisualTree = checkBox};

                    _table.Columns.Add(new DataGridTemplateColumn()
                    {
                        Header = parameter.Name + "\r\n", // extra new line helps line up with other columns with 2-line headers (name + units)
                        CellTemplate = cellTemplate
                    });

                    continue;
                }

                // The header is a template rather than a plain string so that the two-line name
                // and units text can be centered and top-aligned.
                var textBlock = new FrameworkElementFactory(typeof(TextBlock));
                textBlock.SetValue(TextBlock.TextProperty, GetColumnHeader(parameter, dataDisplayParameterInfo.ElementIndex));
                textBlock.SetValue(TextBlock.TextAlignmentProperty, TextAlignment.Center);
                textBlock.SetValue(VerticalAlignmentProperty, VerticalAlignment.Top);

                var headerTemplate = new DataTemplate {VisualTree = textBlock};
                // The binding path calls the sample's two-argument indexer, e.g. "[3,0]" for
                // parameter 3, element 0. The invariant culture keeps the digits in a form the
                // path parser reads regardless of UI culture.
                _table.Columns.Add(new DataGridTextColumn
                {
                    Binding = new Binding($"[{dataDisplayParameterInfo.ParameterIndex.ToString(CultureInfo.InvariantCulture)},{dataDisplayParameterInfo.ElementIndex.ToString(CultureInfo.InvariantCulture)}]")
                    {
                        Mode = BindingMode.OneWay
                    },
                    IsReadOnly = true,
                    HeaderTemplate = headerTemplate
                });
            }
        }

        /// <summary>
        /// Returns the element name, CRLF, then the unit in parentheses, e.g. "Depth\r\n(m)". When
        /// the parameter has no measurement or its abbreviation is empty, nothing follows the
        /// newline. Time columns show the cached time-zone label instead of the unit abbreviation.
        /// </summary>
        private string GetColumnHeader(MovingBoatParameter parameter, int elementIndex)
        {
            return
                $"{parameter.FullElementNames[elementIndex]}\r\n" +
                (string.IsNullOrEmpty(parameter.Measurement?.DisplayUnit.Abbreviation) ? string.Empty : $"({(parameter.Measurement == Measurements.Time ? _sampleTimeHeaderUnits : parameter.Measurement.DisplayUnit.Abbreviation)})");
        }

        /// <summary>
        /// The dialog writes any accepted changes into DisplayData.SamplesTableParameters itself
        /// through its model's SaveConfiguration.
        /// </summary>
        private async void SelectParameters(object sender, RoutedEventArgs e)
        {
            var dialog = new SamplesTableConfigurationDialog(ViewModel.DisplayData);
            await dialog.ShowAsync(Window.GetWindow(this));
        }

        private void ResetParameters(object sender, RoutedEventArgs e)
        {
            ViewModel.DisplayData.ResetDefaultSamplesTableParameters();
        }

        /// <summary>
        /// Columns keep their creation order, which matches SamplesTableParameters; dragging only
        /// changes DisplayIndex. Each column's position therefore indexes the old list, and sorting
        /// by DisplayIndex gives the new order. For example, DisplayIndex values 0,2,1 produce
        /// old[0], old[2], old[1].
        /// </summary>
        private void ColumnReordered(object sender, DataGridColumnEventArgs e)
        {
            // update the configuration based on the new column order
            ViewModel.DisplayData.SamplesTableParameters = _table.Columns
                .Select((c, ix) => new { Index = ix, DisplayIndex = c.DisplayIndex })
                .OrderBy(ci => ci.DisplayIndex)
                .Select(ci => new MovingBoatTableDataDisplayParameterInfo(ViewModel.DisplayData.SamplesTableParameters[ci.Index].ParameterIndex,
                    ViewModel.DisplayData.SamplesTableParameters[ci.Index].ElementIndex))
                .ToList()
                .AsReadOnly();
        }
        
        /// <summary>
        /// Produces tab-separated text in SamplesTableParameters order: one header row from
        /// GetColumnHeader with line breaks flattened to spaces, then one line per sample read
        /// through the same indexer the grid binds to. Each field goes through
        /// QuoteCsvFieldValueIfNeeded.
        /// </summary>
        private void CopyToClipboard(object sender, RoutedEventArgs e)
        {
            var sb = new StringBuilder();

            // Add headers first.
            foreach (var di in ViewModel.DisplayData.SamplesTableParameters)
            {
                // A tab goes before every field except the first entry, which is recognised by
                // reference comparison.
                if (!ReferenceEquals(di, ViewModel.DisplayData.SamplesTableParameters.First()))
                {
                    sb.Append("\t");
                }

                // remove any stray new lines.
                sb.Append(GlobalUtilities.QuoteCsvFieldValueIfNeeded(GetColumnHeader(ViewModel.DisplayData.Parameters[di.ParameterIndex], di.ElementIndex)
                    .Replace("\r\n", " ").Replace("\r", " ").Replace("\n", " ")));
            }

            sb.AppendLine();

            // With no samples collection, only the header row is copied.
            if (ViewModel.Samples != null)
            {
                foreach (var sample in ViewModel.Samples)
                    {
                    foreach (var di in ViewModel.DisplayData.SamplesTableParameters)
                    {
                        if (!ReferenceEquals(di, ViewModel.DisplayData.SamplesTableParameters.First()))
                        {
                            sb.Append("\t");
                        }

                        sb.Append(GlobalUtilities.QuoteCsvFieldValueIfNeeded(sample[di.ParameterIndex, di.ElementIndex]));
                    }

                    sb.AppendLine();
                }
            }

            Clipboard.SetText(sb.ToString());
        }

        // Handle stationary operations with the main window so they can be re-used by both the context menu and main tool bar.
        private void StationaryEditStation(object sender, RoutedEventArgs e) => WpfContext.MainWindow.StationaryEditStation();

        private void StationaryDeleteStation(object sender, RoutedEventArgs e) => WpfContext.MainWindow.StationaryDeleteStation();

        // handle double-clicking on sample to edit station
        private void SampleDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Double-click editing applies only to stationary summary rows and is blocked while
            // real-time data collection is active.
            if (ViewModel.IsStationarySummary && !ViewModel.StationarySession.IsRealTimeDataCollectionActive)
            {
                WpfContext.MainWindow.StationaryEditStation();
            }
        }
    }
}
