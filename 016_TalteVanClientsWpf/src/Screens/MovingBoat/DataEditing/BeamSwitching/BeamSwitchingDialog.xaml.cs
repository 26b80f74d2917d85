/*
 * Beam-switching editor: a table of rows, each marking one beam as disabled over a sample-number
 * range, kept in step with the measurement. The constructor rebuilds the table from each sample's
 * disabled-beam index and snapshots it for Cancel. It then subscribes, so every later add, insert,
 * remove or clear on DisabledBeams runs ApplyConfiguration, which rewrites the samples' indexes
 * and reprocesses the measurement. Rows come from the child add/edit dialog or from a bottom-track
 * heuristic that looks for one beam reading shallower than the other three at the start or end of
 * the transect. Rows can also be deleted from the grid.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching.AddDisabledBeam;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Reports;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching
{
    public partial class BeamSwitchingDialog : SmartDialogWithModel<BeamSwitchingDialogModel>
    {
        public BeamSwitchingDialog(MovingBoatAdcpMeasurementModel measurement)
            : base()
        {
            InitializeComponent();

            ViewModel = new BeamSwitchingDialogModel(measurement);
            // Groups consecutive samples with the same disabled beam into one row. For example,
            // indexes -1, 2, 2, 2, -1 on samples 1 to 5 give one row for beam 3 covering samples 2
            // to 4; the inner loop advances p to the last sample of the run.
            for (int p = 0; p < ViewModel.Measurement.Samples.Count; p++)
            {
                int beamNumber = -1;
                int disableFromSample = 0;
                int disableToSample = 0;
                if (ViewModel.Measurement.Samples[p].DisabledBeamIndex != -1)
                {
                    if (p < ViewModel.Measurement.Samples.Count)
                    {
                        beamNumber = ViewModel.Measurement.Samples[p].DisabledBeamIndex + 1;
                        disableFromSample = ViewModel.Measurement.Samples[p].SampleNumber;
                        while (p + 1 < ViewModel.Measurement.Samples.Count && ViewModel.Measurement.Samples[p + 1].DisabledBeamIndex + 1 == beamNumber)
                        {
                            p++;
                        }
                        disableToSample = ViewModel.Measurement.Samples[p].SampleNumber;
                    }
                }
                if(beamNumber != -1)
                {
                    ViewModel.DisabledBeams.Add(new BeamSwitchingDialogModel.DisabledBeamInfo(beamNumber, disableFromSample, disableToSample));
                }
            }
            // The snapshot is taken before subscribing, so Cancel can reapply the table as it
            // stood on opening.
            ViewModel.SavedDisabledBeams = new System.Collections.ObjectModel.ObservableCollection<BeamSwitchingDialogModel.DisabledBeamInfo>(ViewModel.DisabledBeams);
            // Subscribing only after the table is built means building it does not reprocess. From
            // here on, each change to the collection reprocesses all samples.
            ViewModel.DisabledBeams.CollectionChanged += (sender, args) =>
            {
                ApplyConfiguration(ViewModel.DisabledBeams);
            };
            _beamDepthChartContextMenu.Items.Add(ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());
            _beamDepthChartContextMenu.Items.Add(new Separator());
            _beamDepthChartContextMenu.Items.Add(ChartContextMenuLegendItem.NewChartContextMenuLegendItem());

            _speedSummaryChartContextMenu.Items.Add(ZoomToAllContextMenuItem.GetZoomToAllContextMenuItem());
            _speedSummaryChartContextMenu.Items.Add(new Separator());
            _speedSummaryChartContextMenu.Items.Add(ChartContextMenuLegendItem.NewChartContextMenuLegendItem());
        }

        private void AttemptToAutoPopulateTable()
        {
            // Per-beam bottom-track depths, indexed [beam][sample index]. With fewer than 10
            // samples the heuristic adds nothing.
            double[][] bottomTrackDepths = Enumerable.Range(0, 4).Select((ix) => ViewModel.Measurement.Samples.Select((s) => ViewModel.Measurement.DisplayData.Parameters.BottomTrackBeamRange.GetTimeSeriesData(s, ix)).ToArray()).ToArray();
            if(bottomTrackDepths[0].Length < 10)
            {
                return;
            }
            // Returns the one beam at a section position whose depth is below all three others
            // while those three agree. It returns -1 when no beam or more than one beam qualifies.
            // Positions count from the first sample for the start section and from the last sample
            // for the end section.
            Func<bool, int, double, int> failure = (isStartSection, sampleIndexInSection, tolerance) =>
            {
                int sampleIndex = isStartSection ? sampleIndexInSection : (bottomTrackDepths[0].Length - sampleIndexInSection - 1);
                int failedBeam = -1;
                try
                {
                    for (int i = 0; i < 4; i++)
                    {
                        double depth = bottomTrackDepths[i][sampleIndex];
                        double min = Enumerable.Range(0, 4).Where((b) => b != i).Min((b) => bottomTrackDepths[b][sampleIndex]);
                        double max = Enumerable.Range(0, 4).Where((b) => b != i).Max((b) => bottomTrackDepths[b][sampleIndex]);
                        // Example with depths 10, 10.5, 10.2 and 6: for beam 3, the others span
                        // (10.5-10)/10.5 ≈ 0.05, which is under 0.15. It falls short by
                        // (10-6)/10.5 ≈ 0.38, which is above a 0.3 tolerance, so beam index 3 is
                        // flagged.
                        if (depth < min && (max - min) / max < 0.15 && (min - depth) / max > tolerance)
                        {
                            if (failedBeam >= 0)
                            {
                                throw new InvalidDataException();
                            }
                            else
                            {
                                failedBeam = i;
                            }
                        }
                    }
                }
                catch (InvalidDataException)
                {
                    failedBeam = -1;
                }
                return failedBeam;
            };
            // Handles the end section (i = 0) before the start section (i = 1). Each row found is
            // inserted at index 0, so a start row lands above an end row. An InvalidDataException
            // abandons only the current section.
            for (int i = 0; i < 2; i++)
            {
                bool isStartSection = i == 1;
                try
                {
                    // A failure must show at position 0 or 1 under the strict 0.3 tolerance, or
                    // the section gets no row.
                    int failedBeam = failure(isStartSection, 0, 0.3);
                    if (failedBeam < 0)
                    {
                        failedBeam = failure(isStartSection, 1, 0.3);
                        if (failedBeam < 0)
                        {
                            continue;
                        }
                    }
                    int discrepancies = 0, i2 = 1;
                    // Positions 1 to 4 must repeat the same beam as the tolerance eases from 0.27
                    // to 0.18. failedBeam is non-negative here, so any mismatch abandons the
                    // section.
                    for (; i2 < 5; i2++)
                    {
                        if (failedBeam != failure(isStartSection, i2, 0.3 - i2 * 0.03))
                        {
                            if (failedBeam >= 0)
                            {
                                throw new InvalidDataException();
                            }
                            discrepancies++;
                        }
                    }
                    if (discrepancies > 2)
                    {
                        throw new InvalidDataException();
                    }
                    // The run then extends under a 0.05 tolerance until the third consecutive
                    // mismatch, or until two positions short of the end. Each match resets the
                    // count.
                    for (; i2 < bottomTrackDepths[0].Length - 2; i2++)
                    {
                        if (failedBeam != failure(isStartSection, i2, 0.05))
                        {
                            discrepancies++;
                            if (discrepancies > 2)
                            {
                                break;
                            }
                        }
                        else
                        {
                            discrepancies = 0;
                        }
                    }
                    // Steps back one from where the scan stopped. For example, a start section
                    // with mismatches at 10, 11 and 12 stops at 12, so its row runs from sample
                    // number 1 to the sample at index 11.
                    i2--;
                    if (isStartSection)
                    {
                        ViewModel.DisabledBeams.Insert(0, new BeamSwitchingDialogModel.DisabledBeamInfo(failedBeam + 1, 1, ViewModel.Measurement.Samples[i2].SampleNumber));
                    }
                    else
                    {
                        // For the end section, position i2 maps to sample index Count - i2 here,
                        // and the row ends at the last sample's number.
                        ViewModel.DisabledBeams.Insert(0, new BeamSwitchingDialogModel.DisabledBeamInfo(failedBeam + 1, ViewModel.Measurement.Samples[ViewModel.Measurement.Samples.Count - i2].SampleNumber, ViewModel.Measurement.Samples[ViewModel.Measurement.Samples.Count - 1].SampleNumber));
                    }
                    
                }
                catch (InvalidDataException) { }
            }
        }

        /// <summary>
        /// First clears every sample's disabled-beam index to -1, so rows removed from the table
        /// leave no trace, then marks each row's range inclusively. A row whose From exceeds its To
        /// is applied with the bounds swapped: beam 2 from 50 to 40 marks samples 40 to 50 with
        /// index 1. Where rows overlap, the later row wins. Reprocessing and the change
        /// notification run once, after all rows are applied.
        /// </summary>
        private void ApplyConfiguration(System.Collections.ObjectModel.ObservableCollection<BeamSwitchingDialogModel.DisabledBeamInfo> disabledBeams)
        {
            foreach(MovingBoatSampleModel sampleModel in ViewModel.Measurement.Samples)
            {
                sampleModel.RiverData.DisabledBeamIndex = -1;
            }
            foreach(BeamSwitchingDialogModel.DisabledBeamInfo disabledBeamInfo in disabledBeams)
            {
                if(disabledBeamInfo.DisableFromSampleNumber <= disabledBeamInfo.DisableToSampleNumber)
                {
                    foreach (MovingBoatSampleModel sampleModel in ViewModel.Measurement.Samples)
                    {
                        if (sampleModel.SampleNumber >= disabledBeamInfo.DisableFromSampleNumber && sampleModel.SampleNumber <= disabledBeamInfo.DisableToSampleNumber)
                        {
                            sampleModel.RiverData.DisabledBeamIndex = disabledBeamInfo.BeamNumber - 1;
                        }
                    }
                }
                else
                {
                    foreach (MovingBoatSampleModel sampleModel in ViewModel.Measurement.Samples)
                    {
                        if (sampleModel.SampleNumber <= disabledBeamInfo.DisableFromSampleNumber && sampleModel.SampleNumber >= disabledBeamInfo.DisableToSampleNumber)
                        {
                            sampleModel.RiverData.DisabledBeamIndex = disabledBeamInfo.BeamNumber - 1;
                        }
                    }
                }
            }
            
            ViewModel.Measurement.ReprocessAllSamples();
            ViewModel.Measurement.NotifyConfigurationDataChanged();
        }

        private async void Add(object sender, RoutedEventArgs e)
        {
            AddDisabledBeamDialog addDialog = new AddDisabledBeamDialog(this);
            await addDialog.ShowAsync(App.ActiveWindow);
            // Cancel appends no row, and the table may be empty.
            if (ViewModel.DisabledBeams.Count == 0)
                return;

            // A row still in the incomplete shape (a sample number of 0 or beam -1) is removed
            // instead of applied.
            if(ViewModel.DisabledBeams[ViewModel.DisabledBeams.Count - 1].DisableFromSampleNumber == 0 || ViewModel.DisabledBeams[ViewModel.DisabledBeams.Count - 1].DisableToSampleNumber == 0 || ViewModel.DisabledBeams[ViewModel.DisabledBeams.Count - 1].BeamNumber == -1)
            {
                ViewModel.DisabledBeams.RemoveAt(ViewModel.DisabledBeams.Count - 1);
            }
            else
            {
                ApplyConfiguration(ViewModel.DisabledBeams);
            }
        }
        private void AutoPopulateDataGrid(object sender, RoutedEventArgs e)
        {
            // Clearing first makes the heuristic's rows replace the table rather than add to it.
            // The clear and each insert each trigger a reapply.
            ViewModel.DisabledBeams.Clear();
            AttemptToAutoPopulateTable();
        }
        private void Ok(object sender, RoutedEventArgs e)
        {
            // Keeps the last applied state, since every change to the table was applied as it
            // happened.
            Close();
        }

        private void Cancel(object sender, RoutedEventArgs e)
        {
            // Restores the samples' disabled-beam indexes to the snapshot taken on opening.
            ApplyConfiguration(ViewModel.SavedDisabledBeams);
            Close();
        }

        private void ClearAllDisabledBeams(object sender, RoutedEventArgs e)
        {
            // Clearing raises the collection change, so every sample goes back to no disabled beam
            // and is reprocessed.
            ViewModel.DisabledBeams.Clear();
        }

        private void DeleteDisabledBeamSection(object sender, RoutedEventArgs e)
        {
            // Does nothing when no row is selected or the selection is out of range.
            if(_dataGrid.SelectedIndex >= 0 && _dataGrid.SelectedIndex < ViewModel.DisabledBeams.Count)
            {
                ViewModel.DisabledBeams.RemoveAt(_dataGrid.SelectedIndex);
            }
        }

        private async void EditSelected(object sender, RoutedEventArgs e)
        {
            if (_dataGrid.SelectedIndex >= 0 && _dataGrid.SelectedIndex < ViewModel.DisabledBeams.Count)
            {
                var originalDisabledBeamInfo = ViewModel.DisabledBeams[_dataGrid.SelectedIndex];
                int originalIndex = _dataGrid.SelectedIndex;
                // The row is removed before the dialog opens, so the samples are reprocessed
                // without it during editing. A saved edit is appended at the end of the table
                // rather than at its old index.
                ViewModel.DisabledBeams.RemoveAt(_dataGrid.SelectedIndex);
                int rowCount = ViewModel.DisabledBeams.Count;
                AddDisabledBeamDialog addDialog = new AddDisabledBeamDialog(this, originalDisabledBeamInfo);
                await addDialog.ShowAsync(App.ActiveWindow);
                // Cancel appends no row, so the original row goes back in its place.
                if (ViewModel.DisabledBeams.Count == rowCount)
                {
                    ViewModel.DisabledBeams.Insert(originalIndex, originalDisabledBeamInfo);
                }
                else
                {
                    ApplyConfiguration(ViewModel.DisabledBeams);
                }
            }
        }

        private async void _dataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Only double-clicks raised by a grid row open the editor.
            if (sender as System.Windows.Controls.DataGridRow == null)
            {
                return;
            }
            EditSelected(sender, null);
        }
    }
}
