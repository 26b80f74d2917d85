/*
 * View model for the beam-switching dialog. It holds the measurement, the editable table of
 * disabled-beam rows with a snapshot for Cancel, and two charts of that measurement. The
 * constructor raises a NonfatalApplicationException with a localized message for a null
 * measurement or for fewer than two samples, loading samples first if they are not loaded. Both
 * charts share one configuration with a sample-number axis and a depth axis. One plots per-beam
 * bottom-track range and vertical-beam range as lines; the other shows speed as a colour map.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Framework;
using TalteVan.Framework.Data;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Reports;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Control.FrameElements;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Layers;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.BeamSwitching
{
    public class BeamSwitchingDialogModel : ScreenModelBase
    {
        /// <summary>
        /// The current rows. The dialog applies every change to this collection to the samples.
        /// </summary>
        public ObservableCollection<DisabledBeamInfo> DisabledBeams { get; set; } = new ObservableCollection<DisabledBeamInfo>();

        /// <summary>
        /// The dialog replaces this with a copy of the rows it built on opening.
        /// </summary>
        public ObservableCollection<DisabledBeamInfo> SavedDisabledBeams { get; set; } = new ObservableCollection<DisabledBeamInfo>();

        public BeamSwitchingDialogModel(MovingBoatAdcpMeasurementModel measurement)
            : base(Lang.MovingBoat_PostProcessing_BeamSwitching)
        {
            Measurement = measurement ?? throw new NonfatalApplicationException(Lang.Common_NoData); ;
            // Samples are loaded here because the dialog and its charts read them straight away.
            if(!Measurement.SamplesLoaded)
            {
                Measurement.LoadSamples();
            }
            // This check also guarantees that the add/edit form receives a non-empty sample list.
            if (Measurement.Samples.Count < 2)
            {
                throw new NonfatalApplicationException(Lang.MovingBoat_PostProcessing_BeamSwitching_NotEnoughSamples);
            }

            // One configuration serves both charts. The sample-number axis takes a flag that is
            // true when the transect's start edge is the right bank.
            ChartConfiguration chartConfiguration = new ChartConfiguration(
                new AxisConfiguration(
                    Lang.Common_SampleNumber,
                    true,
                    TalteVan.Framework.UI.Charting.Visibility.Visible,
                    TalteVan.Framework.UI.Charting.Visibility.Visible,
                    null,
                    measurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.RightBank,
                    1
                ),
                new AxisConfiguration(
                    Lang.Measurements_Depth,
                    true,
                    TalteVan.Framework.UI.Charting.Visibility.Visible,
                    TalteVan.Framework.UI.Charting.Visibility.Visible,
                    Measurements.Distance,
                    true,
                    double.NaN),
                false,
                true);
            
            BeamDepthChart = new ChartModel(
                chartConfiguration,
                IntSize.Zero,
                new Range(0, 100),
                new Range(0, 10),
                new Range(0, 100));

            // Bottom-track beam ranges: the same series the dialog's auto-populate heuristic
            // reads.
            BeamDepthChart.AddLayer(new MovingBoatLineChartLayer(
                BeamDepthChart,
                measurement.DisplayData,
                null,
                measurement.DisplayData.Parameters.BottomTrackBeamRange,
                VerticalAxisSide.Left,
                null,
                false));
            BeamDepthChart.AddLayer(new MovingBoatLineChartLayer(
                BeamDepthChart,
                measurement.DisplayData,
                null,
                measurement.DisplayData.Parameters.VerticalBeamRange,
                VerticalAxisSide.Left,
                0xFF000000,
                false));

            BeamDepthChart.AddFrameElement(new Legend(BeamDepthChart));

            SpeedSummaryChart = new ChartModel(
                chartConfiguration,
                IntSize.Zero,
                new Range(0, 100),
                new Range(0, 5),
                new Range(0, 100));

            // Colour map of the measurement's speed parameter, drawn with the shared axis
            // configuration.
            SpeedSummaryChart.AddLayer(new MovingBoatColorMapChartLayer(
                SpeedSummaryChart,
                measurement.DisplayData,
                null,
                measurement.DisplayData.Parameters.Speed,
                0,
                VerticalAxisSide.Left,
                false));

            SpeedSummaryChart.AddFrameElement(new Legend(SpeedSummaryChart));
        }

        public MovingBoatAdcpMeasurementModel Measurement { get; }

        public ChartModel BeamDepthChart { get; }
        
        public ChartModel SpeedSummaryChart { get; }

        public int SelectedDisabledBeamIndex { get; set; }

        /// <summary>
        /// One table row: a 1-based beam number and an inclusive sample-number range whose ends may
        /// come in either order. ApplyConfiguration subtracts 1 from the beam number to get the
        /// samples' 0-based index.
        /// </summary>
        public class DisabledBeamInfo
        {
            public int BeamNumber { get; private set; }
            public int DisableFromSampleNumber { get; private set; }
            public int DisableToSampleNumber { get; private set; }
            public DisabledBeamInfo(int beamNumber, int disableFromSampleNumber, int disableToSampleNumber)
            {
                BeamNumber = beamNumber;
                DisableFromSampleNumber = disableFromSampleNumber;
                DisableToSampleNumber = disableToSampleNumber;
            }
            /// <summary>
            /// Beam -1 with sample numbers 0 is the incomplete shape the parent dialog discards
            /// after Add.
            /// </summary>
            public DisabledBeamInfo()
            {
                BeamNumber = -1;
            }
            /// <summary>
            /// Changes the row in place. An ObservableCollection raises no CollectionChanged for
            /// this, so the change alone does not reprocess the samples.
            /// </summary>
            public void SetValues(int beamNumber, int disableFromSampleNumber, int disableToSampleNumber)
            {
                BeamNumber = beamNumber;
                DisableFromSampleNumber = disableFromSampleNumber;
                DisableToSampleNumber = disableToSampleNumber;
            }
        }
    }
}
