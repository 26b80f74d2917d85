/*
 * Builds a dialog model for choosing a left-bank and a right-bank range of sample numbers in a
 * moving-boat measurement, plus the distance to each bank, and previews the ranges as markers on a
 * speed chart and a beam-depth chart. The constructor loads samples and creates the fields and
 * charts. For transect measurements it then pre-fills the ranges from the samples' edge types, and
 * only after that does it attach change handlers. Every accepted edit to a sample-number field
 * rebuilds the markers on both charts through UpdateChartEdgeSamplesLayer. ValidateAndSaveInternal
 * rejects ranges that touch, overlap or come in the wrong order for the transect's start edge.
 */
#region using

using TalteVan.AppLogic.Screens.MovingBoat.DataSession;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.Chart;
using TalteVan.Framework.Data.MovingBoat;
using TalteVan.Framework.Data.SessionStorage;
using TalteVan.Framework.UI.Charting;
using TalteVan.Framework.UI.Charting.Control;
using TalteVan.Framework.UI.Charting.Frame;
using TalteVan.Framework.UI.Charting.Tools;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Units;
using System;

#endregion

namespace TalteVan.Clients.Wpf.Screens.MovingBoat.DataEditing.ExtractSubsection
{
    public partial class ExtractSubsectionDialogModel : ScreenModelBase
    {
        /// <summary>
        /// Takes the measurement whose samples are split into edge ranges. The base constructor
        /// receives the localized dialog title.
        /// </summary>
        public ExtractSubsectionDialogModel(MovingBoatAdcpMeasurementModel measurement) : base(Lang.MovingBoat_PostProcessing_ExtractSubsection)
        {
            // A null measurement raises a nonfatal exception, so no fields or charts are ever
            // built without data.
            Measurement = measurement ?? throw new NonfatalApplicationException(Lang.Common_NoData);

            // Samples are loaded on demand because everything below reads Measurement.Samples.
            if (!Measurement.SamplesLoaded)
            {
                Measurement.LoadSamples();
            }
            // At least two samples are required. The field bounds and range checks all read both
            // Samples[0] and the last sample, and the validation needs room for a gap between the
            // two bank ranges.
            if (Measurement.Samples.Count < 2)
            {
                throw new NonfatalApplicationException(Lang.MovingBoat_PostProcessing_BeamSwitching_NotEnoughSamples);
            }

            #region Input Fields

            // The bank distance accepts values from 0 to 1000 in the Distance measurement's unit.
            // It is filled from the edge configuration further down.
            LeftBankDistance = new MeasurementValueTextField(Lang.MovingBoat_PostProcessing_ExtractSubsectionToNewTransect_LeftBankDistance, Measurements.Distance, 
                true, 0, 1000);

            // Each sample-number field is bounded by the first sample's number as the minimum and
            // the last sample's number as the maximum. The handlers and
            // UpdateChartEdgeSamplesLayer use these same two numbers as the valid range.
            LeftBankFirstSampleNumber = new IntTextField(Lang.MovingBoat_PostProcessing_ExtractSubsectionToNewTransect_LeftBankFirstSampleNumber, Measurement.Samples[0].SampleNumber, Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber);
            
            LeftBankLastSampleNumber = new IntTextField(Lang.MovingBoat_PostProcessing_ExtractSubsectionToNewTransect_LeftBankLastSampleNumber, Measurement.Samples[0].SampleNumber, Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber);

            RightBankDistance = new MeasurementValueTextField(Lang.MovingBoat_PostProcessing_ExtractSubsectionToNewTransect_RightBankDistance,
                Measurements.Distance, true, 0, 1000);

            RightBankFirstSampleNumber = new IntTextField(Lang.MovingBoat_PostProcessing_ExtractSubsectionToNewTransect_RightBankFirstSampleNumber, Measurement.Samples[0].SampleNumber, Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber);

            RightBankLastSampleNumber = new IntTextField(Lang.MovingBoat_PostProcessing_ExtractSubsectionToNewTransect_RightBankLastSampleNumber, Measurement.Samples[0].SampleNumber, Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber);

            #endregion
            #region Charts

            // One configuration is shared by both charts. The horizontal axis shows sample
            // numbers, and its boolean argument is true only when the transect starts at the right
            // bank. The vertical axis shows depth in the Distance unit.
            ChartConfiguration movingBoatChartConfiguration = new ChartConfiguration(
                new AxisConfiguration(Lang.Common_SampleNumber, true, TalteVan.Framework.UI.Charting.Visibility.Visible, TalteVan.Framework.UI.Charting.Visibility.Visible, null,
                    Measurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.RightBank, 1d),
                new AxisConfiguration(Lang.Measurements_Depth, true, TalteVan.Framework.UI.Charting.Visibility.Visible, TalteVan.Framework.UI.Charting.Visibility.Visible,
                    Measurements.Distance, true, double.NaN), false, true);

            // The speed chart draws the measurement's speed parameter as a colour map over the
            // display data.
            SpeedSummaryChart = new ChartModel(movingBoatChartConfiguration, IntSize.Zero, new Range(0, 100),
                new Range(0, 10), new Range(0, 100));

            SpeedSummaryChart.AddLayer(new MovingBoatColorMapChartLayer(SpeedSummaryChart, Measurement.DisplayData, null,
                Measurement.DisplayData.Parameters.Speed, 0, VerticalAxisSide.Left, false));

            // The depth chart draws two line layers over the same display data: the bottom-track
            // beam range and the vertical beam range. Only the second line passes an explicit
            // colour value.
            BeamDepthChart = new ChartModel(movingBoatChartConfiguration, IntSize.Zero, new Range(0, 100), new Range(0, 10), new Range(0, 100));

            BeamDepthChart.AddLayer(new MovingBoatLineChartLayer(BeamDepthChart, Measurement.DisplayData, null,
                Measurement.DisplayData.Parameters
                    .BottomTrackBeamRange, VerticalAxisSide.Left, null, false));
            BeamDepthChart.AddLayer(new MovingBoatLineChartLayer(BeamDepthChart, Measurement.DisplayData, null,
                Measurement.DisplayData.Parameters
                    .VerticalBeamRange, VerticalAxisSide.Left,
                0xFF000000, false));

            // Edge fields are prefilled and marked only for transect measurements. Otherwise the
            // fields start blank and no markers appear until the user enters the numbers.
            if (Measurement.AdcpMeasurementType == AdcpMeasurementType.Transect)
            {
                // Pre-filling must run before the change handlers below are attached. Otherwise
                // each SetNativeValue inside it could trigger a chart rebuild while the other
                // fields are still unset.
                GetEdgeDataSampleNumbers();
                // Draws the markers for the pre-filled ranges on the speed chart. The depth chart
                // follows, so EdgeSamplesLayer ends up holding the depth chart's layer.
                UpdateChartEdgeSamplesLayer(SpeedSummaryChart);
                UpdateChartEdgeSamplesLayer(BeamDepthChart);
            }



            // The bank distances are copied from the edge configuration for every measurement
            // type, not only for transects.
            LeftBankDistance.SetNativeValue(Measurement.TransectSetup.EdgeConfiguration.LeftBank.DistanceToBank);
            RightBankDistance.SetNativeValue(Measurement.TransectSetup.EdgeConfiguration.RightBank.DistanceToBank);

            #endregion
            #region Event Handlers

            // Redraws the markers only when the change concerns Text and the text is either empty
            // or an integer within the sample range. For example, with samples numbered 1 to 500,
            // "250" and "" both redraw, but "600" and "abc" leave the old markers in place. An
            // empty field clears the markers, because UpdateChartEdgeSamplesLayer removes them
            // before bailing out.
            LeftBankFirstSampleNumber.PropertyChanged += (sender, e) =>
            {
                if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(LeftBankFirstSampleNumber.Text))
                 && (int.TryParse(LeftBankFirstSampleNumber.Text, out int firstSampleNumber) || LeftBankFirstSampleNumber.Text == "")
                 && (firstSampleNumber >= Measurement.Samples[0].SampleNumber && firstSampleNumber <= Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber || LeftBankFirstSampleNumber.Text == ""))
                {
                    UpdateChartEdgeSamplesLayer(SpeedSummaryChart);
                    UpdateChartEdgeSamplesLayer(BeamDepthChart);
                }

            };

            // Same rule as the left-bank first field, applied to the left-bank last field.
            LeftBankLastSampleNumber.PropertyChanged += (sender, e) =>
            {
                if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(LeftBankLastSampleNumber.Text))
                    && (int.TryParse(LeftBankLastSampleNumber.Text, out int lastSampleNumber) || LeftBankLastSampleNumber.Text == "")
                    && (lastSampleNumber >= Measurement.Samples[0].SampleNumber && lastSampleNumber <= Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber || LeftBankLastSampleNumber.Text == ""))
                {
                    UpdateChartEdgeSamplesLayer(SpeedSummaryChart);
                    UpdateChartEdgeSamplesLayer(BeamDepthChart);
                }
            };

            // Same rule as the left-bank first field, applied to the right-bank first field.
            RightBankFirstSampleNumber.PropertyChanged += (sender, e) =>
            {
                if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(RightBankFirstSampleNumber.Text))
                    && (int.TryParse(RightBankFirstSampleNumber.Text, out int firstSampleNumber) || RightBankFirstSampleNumber.Text == "")
                    && (firstSampleNumber >= Measurement.Samples[0].SampleNumber && firstSampleNumber <= Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber || RightBankFirstSampleNumber.Text == ""))
                {
                    UpdateChartEdgeSamplesLayer(SpeedSummaryChart);
                    UpdateChartEdgeSamplesLayer(BeamDepthChart);
                }
            };

            // Same rule as the left-bank first field, applied to the right-bank last field.
            RightBankLastSampleNumber.PropertyChanged += (sender, e) =>
            {
                if (GlobalUtilities.IsNullOrValue(e.PropertyName, nameof(RightBankLastSampleNumber.Text))
                    && (int.TryParse(RightBankLastSampleNumber.Text, out int lastSampleNumber) || RightBankLastSampleNumber.Text == "")
                    && (lastSampleNumber >= Measurement.Samples[0].SampleNumber && lastSampleNumber <= Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber || RightBankLastSampleNumber.Text == ""))
                {
                    UpdateChartEdgeSamplesLayer(SpeedSummaryChart);
                    UpdateChartEdgeSamplesLayer(BeamDepthChart);
                }
            };

            #endregion
        }

        #region Methods

        /// <summary>
        /// Rebuilds the edge markers on one chart. It clears the chart, then draws a new layer only
        /// when all four fields parse, lie within the sample range and put the bank ranges in the
        /// order the start edge requires. Any failed check leaves the chart with no frame elements
        /// at all.
        /// </summary>
        public void UpdateChartEdgeSamplesLayer(ChartModel chart)
        {
            // Removes every frame element on the chart, not just a previous edge layer, so the new
            // layer is the chart's only frame element.
            while (chart.FrameElements.Count >= 1)
            {
                chart.RemoveFrameElement(chart.FrameElements[0]);
            }

            if (IsAnyTextFieldNullOrEmpty())
            {
               return;
            }

            // A field that is empty or not an integer ends the rebuild here, with the markers
            // already cleared.
            if (!int.TryParse(LeftBankFirstSampleNumber.Text, out int leftBankFirstSampleNumber)
                || !int.TryParse(LeftBankLastSampleNumber.Text, out int leftBankLastSampleNumber)
                || !int.TryParse(RightBankFirstSampleNumber.Text, out int rightBankFirstSampleNumber)
                || !int.TryParse(RightBankLastSampleNumber.Text, out int rightBankLastSampleNumber))
            {
                return;
            }

            // Every one of the four numbers must lie between the first and last sample numbers.
            // The handlers check only the edited field, so this catches an out-of-range value
            // still sitting in another field.
            if (leftBankFirstSampleNumber < Measurement.Samples[0].SampleNumber
                || leftBankFirstSampleNumber > Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber
                || leftBankLastSampleNumber < Measurement.Samples[0].SampleNumber
                || leftBankLastSampleNumber > Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber
                || rightBankFirstSampleNumber < Measurement.Samples[0].SampleNumber
                || rightBankFirstSampleNumber > Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber
                || rightBankLastSampleNumber < Measurement.Samples[0].SampleNumber
                || rightBankLastSampleNumber > Measurement.Samples[Measurement.Samples.Count - 1].SampleNumber)
            {
                return;
            }

            // Each bank's pair may be typed in either order, so Min and Max are used. When the
            // transect starts at the left bank, the whole left range must lie below the whole
            // right range: left 1–5 with right 100–110 passes, since 5 < 100. When it starts at
            // the right bank, the left range must lie above the right range. Overlapping or
            // touching ranges draw nothing.
            if (Measurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank)
            {
                if (Math.Max(leftBankFirstSampleNumber, leftBankLastSampleNumber) >=
                    Math.Min(rightBankFirstSampleNumber, rightBankLastSampleNumber))
                {
                    return;
                }
            }
            else
            {
                if (Math.Min(leftBankFirstSampleNumber, leftBankLastSampleNumber) <=
                    Math.Max(rightBankFirstSampleNumber, rightBankLastSampleNumber))
                {
                    return;
                }
            }

            // The pairs go to the layer as left first, left last, right first, right last. Each
            // pair is ascending when the transect starts at the left bank and descending
            // otherwise.
            if (Measurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank)
            {
                EdgeSamplesLayer = new MovingBoatEdgeSamplesLayer(
                    chart,
                    Measurement,
                    Math.Min(leftBankFirstSampleNumber, leftBankLastSampleNumber),
                    Math.Max(leftBankFirstSampleNumber, leftBankLastSampleNumber),
                    Math.Min(rightBankFirstSampleNumber, rightBankLastSampleNumber),
                    Math.Max(rightBankFirstSampleNumber, rightBankLastSampleNumber),
                    false);
            }
            else
            {
                EdgeSamplesLayer = new MovingBoatEdgeSamplesLayer(
                    chart,
                    Measurement,
                    Math.Max(leftBankFirstSampleNumber, leftBankLastSampleNumber),
                    Math.Min(leftBankFirstSampleNumber, leftBankLastSampleNumber),
                    Math.Max(rightBankFirstSampleNumber, rightBankLastSampleNumber),
                    Math.Min(rightBankFirstSampleNumber, rightBankLastSampleNumber),
                    false);
            }

            // The shared EdgeSamplesLayer property is overwritten on every call, so it refers to
            // whichever chart was updated last.
            chart.AddFrameElement(EdgeSamplesLayer);
        }

        private bool IsAnyTextFieldNullOrEmpty()
        {
            return string.IsNullOrEmpty(LeftBankFirstSampleNumber.Text) && string.IsNullOrEmpty(LeftBankLastSampleNumber.Text)
                && string.IsNullOrEmpty(RightBankFirstSampleNumber.Text) && string.IsNullOrEmpty(RightBankLastSampleNumber.Text);
        }

        /// <summary>
        /// Walks the samples once to fill the edge fields from runs of edge-data samples. A null
        /// Text marks a field as not yet filled. The first edge sample of a type sets the First
        /// field. A following sample of the same type skips to the end of its run and sets the Last
        /// field. For example, start edge data at indices 0–4 gives a first index of 0 and a last
        /// index of 4. A single-sample run sets only First.
        /// </summary>
        private void GetEdgeDataSampleNumbers()
        {
            // Maps sample edge types to banks. With a left start, start-edge samples fill the left
            // fields and end-edge samples fill the right fields; with a right start, the mapping
            // is swapped. For example, with a left start and sample types start, start, start,
            // other, other, end, end at indices 0–6, left first is index 0, left last is index 2,
            // right first is index 5 and right last is index 6.
            bool startLeft = Measurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank;
            for (int i = 0; i < Measurement.Samples.Count; i++)
            {
                switch (Measurement.Samples[i].SampleType)
                {
                    case MovingBoatSampleType.StartEdge:
                        if (startLeft && LeftBankFirstSampleNumber.Text == null)
                        {
                            LeftBankFirstSampleIndex = i;
                            LeftBankFirstSampleNumber.SetNativeValue(Measurement.Samples[LeftBankFirstSampleIndex].SampleNumber);
                        }
                        else if (startLeft && LeftBankFirstSampleNumber.Text != null)
                        {
                            // Advances the loop index itself to the last sample of this run, so
                            // the for loop resumes after the run. A later, separate run of the
                            // same edge type reaches this branch again and overwrites the Last
                            // field.
                            while (i + 1 < Measurement.Samples.Count && Measurement.Samples[i + 1].SampleType == MovingBoatSampleType.StartEdge)
                            {
                                i++;
                            }

                            LeftBankLastSampleIndex = i;
                            LeftBankLastSampleNumber.SetNativeValue(Measurement.Samples[LeftBankLastSampleIndex].SampleNumber);
                        }
                        else if (!startLeft && RightBankFirstSampleNumber.Text == null)
                        {
                            RightBankFirstSampleIndex = i;
                            RightBankFirstSampleNumber.SetNativeValue(Measurement.Samples[RightBankFirstSampleIndex].SampleNumber);
                        }
                        else if (!startLeft && RightBankFirstSampleNumber.Text != null)
                        {
                            while (i + 1 < Measurement.Samples.Count && Measurement.Samples[i + 1].SampleType == MovingBoatSampleType.StartEdge)
                            {
                                i++;
                            }
                            RightBankLastSampleIndex = i;
                            RightBankLastSampleNumber.SetNativeValue(Measurement.Samples[RightBankLastSampleIndex].SampleNumber);
                        }
                        break;

                    case MovingBoatSampleType.EndEdge:
                        if (startLeft && RightBankFirstSampleNumber.Text == null)
                        {
                            RightBankFirstSampleIndex = i;
                            RightBankFirstSampleNumber.SetNativeValue(Measurement.Samples[RightBankFirstSampleIndex].SampleNumber);
                        }
                        else if (startLeft && RightBankFirstSampleNumber.Text != null)
                        {
                            while (i + 1 < Measurement.Samples.Count && Measurement.Samples[i + 1].SampleType == MovingBoatSampleType.EndEdge)
                            {
                                i++;
                            }

                            RightBankLastSampleIndex = i;
                            RightBankLastSampleNumber.SetNativeValue(Measurement.Samples[RightBankLastSampleIndex].SampleNumber);
                        }
                        else if (!startLeft && LeftBankFirstSampleNumber.Text == null)
                        {
                            LeftBankFirstSampleIndex = i;
                            LeftBankFirstSampleNumber.SetNativeValue(Measurement.Samples[LeftBankFirstSampleIndex].SampleNumber);
                        }
                        else if (!startLeft && LeftBankFirstSampleNumber.Text != null)
                        {
                            while (i + 1 < Measurement.Samples.Count && Measurement.Samples[i + 1].SampleType == MovingBoatSampleType.EndEdge)
                            {
                                i++;
                            }
                            LeftBankLastSampleIndex = i;
                            LeftBankLastSampleNumber.SetNativeValue(Measurement.Samples[LeftBankLastSampleIndex].SampleNumber);
                        }
                        break;
                    // Samples that are neither start edge nor end edge do not change any field.
                    default:
                        break;
                }
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Data measurement.
        /// </summary>
        public MovingBoatAdcpMeasurementModel Measurement { get; }

        /// <summary>
        /// Distance to the left bank. It is filled from the edge configuration in the constructor.
        /// </summary>
        public MeasurementValueTextField LeftBankDistance { get; set; }

        /// <summary>
        /// Index into Measurement.Samples, set only by GetEdgeDataSampleNumbers. It stays 0 for
        /// non-transect measurements or when no matching edge sample exists. The other index
        /// properties follow the same rule.
        /// </summary>
        public int LeftBankFirstSampleIndex { get; set; }
        /// <summary>
        /// Text stays null until a value is set, which GetEdgeDataSampleNumbers reads as not yet
        /// filled.
        /// </summary>
        public IntTextField LeftBankFirstSampleNumber { get; set; }

        public int LeftBankLastSampleIndex { get; set; }
        public IntTextField LeftBankLastSampleNumber { get; set; }

        public MeasurementValueTextField RightBankDistance { get; set; }

        public int RightBankLastSampleIndex { get; set; }
        public IntTextField RightBankLastSampleNumber { get; set; }

        public int RightBankFirstSampleIndex { get; set; }
        public IntTextField RightBankFirstSampleNumber { get; set; }

        /// <summary>
        /// Speed colour-map chart that receives the edge markers.
        /// </summary>
        public ChartModel SpeedSummaryChart { get; set; }
        /// <summary>
        /// Beam-range line chart that receives the edge markers.
        /// </summary>
        public ChartModel BeamDepthChart { get; set; }

        public MovingBoatEdgeSamplesLayer BeamDepthChartEdgeSamplesLayer { get; set; }
        public MovingBoatEdgeSamplesLayer SpeedSummaryChartEdgeSamplesLayer { get; set; }

        /// <summary>
        /// MovingBoatChartEdgeSamplesLayer to draw for a screen
        /// </summary>
        public MovingBoatEdgeSamplesLayer EdgeSamplesLayer { get; set; }
        #endregion

        #region ScreenModelBase

        /// <summary>
        /// Runs the fields' own validation first, then two cross-field checks on the validated
        /// sample numbers. The save flag is not read here.
        /// </summary>
        protected override ValidationResult ValidateAndSaveInternal(bool save)
        {
            ValidationResult result = base.ValidateInputFields();
            if (!result.IsSuccessful)
            {
                return result;
            }

            // Rejects any left value equal to a right value, or exactly one below it. For example,
            // left last 10 with right first 11 fails here with the no-samples message, since
            // nothing would lie between the sections.
            if (LeftBankFirstSampleNumber.LastValidation.Value == RightBankFirstSampleNumber.LastValidation.Value
                || LeftBankFirstSampleNumber.LastValidation.Value == RightBankLastSampleNumber.LastValidation.Value
                || LeftBankLastSampleNumber.LastValidation.Value == RightBankFirstSampleNumber.LastValidation.Value
                || LeftBankLastSampleNumber.LastValidation.Value == RightBankLastSampleNumber.LastValidation.Value
                || LeftBankFirstSampleNumber.LastValidation.Value == RightBankFirstSampleNumber.LastValidation.Value - 1
                || LeftBankFirstSampleNumber.LastValidation.Value == RightBankLastSampleNumber.LastValidation.Value - 1
                || LeftBankLastSampleNumber.LastValidation.Value == RightBankFirstSampleNumber.LastValidation.Value - 1
                || LeftBankLastSampleNumber.LastValidation.Value == RightBankLastSampleNumber.LastValidation.Value - 1)
            {
                return new ValidationResult(ValidationType.Context, false,
                    Lang.MovingBoat_PostProcessing_ExtractSubsectionToNewTransect_NoSamplesIncludedInTransectError, this);
            }

            // Requires a gap of at least one sample in start-edge order: with a left start, every
            // left value must be at most each right value minus 2. Left last 10 with right first
            // 12 passes, because 10 > 10 is false. Left 12 against right 10 passes the check above
            // but fails here. With a right start the roles swap, so right 1–5 with left 20–30
            // passes.
            if ((Measurement.TransectSetup.EdgeConfiguration.StartEdge == EdgeType.LeftBank
                && (LeftBankFirstSampleNumber.LastValidation.Value > RightBankFirstSampleNumber.LastValidation.Value - 2
                    || LeftBankFirstSampleNumber.LastValidation.Value > RightBankLastSampleNumber.LastValidation.Value - 2
                    || LeftBankLastSampleNumber.LastValidation.Value > RightBankFirstSampleNumber.LastValidation.Value - 2
                    || LeftBankLastSampleNumber.LastValidation.Value > RightBankLastSampleNumber.LastValidation.Value - 2))
                || (Measurement.TransectSetup.EdgeConfiguration.StartEdge != EdgeType.LeftBank
                    && (RightBankFirstSampleNumber.LastValidation.Value > LeftBankFirstSampleNumber.LastValidation.Value - 2
                        || RightBankFirstSampleNumber.LastValidation.Value > LeftBankLastSampleNumber.LastValidation.Value - 2
                        || RightBankLastSampleNumber.LastValidation.Value > LeftBankFirstSampleNumber.LastValidation.Value - 2
                        || RightBankLastSampleNumber.LastValidation.Value > LeftBankLastSampleNumber.LastValidation.Value - 2)))
            {
                return new ValidationResult(ValidationType.Context, false,
                    Lang.MovingBoat_PostProcessing_ExtractSubsectionToNewTransect_InvalidSections, this);
            }

            // Both cross-field checks passed, so the standard successful context result is
            // returned.
            return ValidationResult.DefaultSuccessContextValidation;
        }

        #endregion
    }
}
