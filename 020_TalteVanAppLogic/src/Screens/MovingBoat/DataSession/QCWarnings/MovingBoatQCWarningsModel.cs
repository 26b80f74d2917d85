/*
 * Builds the QC warning list of one ADCP measurement by walking its samples in order and storing
 * the result in the measurement's display data. For each sample it first checks for a gap in
 * sample numbers. Unless the sample is missing, it then checks battery, valid cells and the
 * configured track reference, using the status window's classification methods. The selected
 * warning index lives here and falls back to -1 when it would point past the new list, or on
 * dispose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using TalteVan.AppLogic.Screens.MovingBoat.DataSession.StatusWindow;
using TalteVan.Framework.Data;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Localization;

namespace TalteVan.AppLogic.Screens.MovingBoat.DataSession.QCWarnings
{
    /// <summary>
    /// Builds the QC warnings of a measurement from its samples and keeps the selected warning.
    /// Warnings are listed in sample order; a measurement without findings gets a single None row.
    /// </summary>
    public class MovingBoatQCWarningsModel : ModelBase, IDisposable
    {
        private readonly MovingBoatAdcpMeasurementModel _measurement;
        /// <summary>
        /// -1 means no warning is selected; CreateQCWarnings and Dispose both fall back to it.
        /// </summary>
        private int _selectedQCWarningIndex = -1;

        public MovingBoatQCWarningsModel(MovingBoatAdcpMeasurementModel measurement)
        {
            _measurement = measurement;
        }

        public int SelectedQCWarningIndex
        {
            get => _selectedQCWarningIndex;
            set => SetProperty(ref _selectedQCWarningIndex, value);
        }

        /// <summary>
        /// Replaces the warnings of the measurement's display data. The track-reference checks follow
        /// the measurement's configured track reference.
        /// </summary>
        public void CreateQCWarnings()
        {
            var displayData = _measurement.DisplayData;
            var samples = _measurement.Samples;
            // Without display data or samples nothing is built, and the previously stored list
            // stays in place.
            if (displayData == null || samples == null)
                return;

            var status = displayData.StatusWindow;
            var trackReference = _measurement.TransectSetup.SystemConfiguration.TrackReference;
            var items = new List<MovingBoatQCWarningsItemModel>();
            MovingBoatSampleModel previous = null;
            for (var i = 0; i < samples.Count; i++)
            {
                var sample = samples[i];
                // A gap is reported on the sample after it. Previous number 10 and current 14 give
                // a MissingSamples row on sample 14 with the count 3. The first sample has no
                // predecessor, so no gap is checked for it.
                if (previous != null && sample.SampleNumber > previous.SampleNumber + 1)
                {
                    items.Add(new MovingBoatQCWarningsItemModel(sample.SampleNumber, MovingBoatQCWarningsType.MissingSamples, MovingBoatQCWarningsLevel.Warning,
                        Lang.QCWarnings_MissingSamples + ": " + (sample.SampleNumber - previous.SampleNumber - 1).ToString(CultureInfo.CurrentCulture)));
                }
                // previous advances before the IsMissing check, so a missing sample still serves
                // as the base for detecting the next gap.
                previous = sample;

                if (sample.IsMissing)
                    continue;

                // Only the lowest band, Percent10, raises a warning; NotAvailable and higher bands
                // do not.
                if (status.GetBatteryVoltageStatus(sample) == BatteryVoltageStatusType.Percent10)
                    items.Add(new MovingBoatQCWarningsItemModel(sample.SampleNumber, MovingBoatQCWarningsType.BatteryVoltage, MovingBoatQCWarningsLevel.Warning, Lang.QCWarnings_LowBatteryVoltage));

                if (sample.RiverData.RiverMoving.PResult.Extrapolation.ValidCellCount == 0)
                    items.Add(new MovingBoatQCWarningsItemModel(sample.SampleNumber, MovingBoatQCWarningsType.NumberOfCells, MovingBoatQCWarningsLevel.Warning, Lang.QCWarnings_NoValidCells));

                // A track reference other than these three adds no track warning.
                switch (trackReference)
                {
                    case TrackReference.BottomTrack:
                        // Bottom track is checked only for samples that use it. This row and the
                        // two GPS rows are errors with InvalidBottomTrackOrGps set.
                        if (sample.UseBottomTrack && status.GetBottomTrackStatus(sample) != BottomTrackStatusType.Valid)
                            items.Add(new MovingBoatQCWarningsItemModel(sample.SampleNumber, MovingBoatQCWarningsType.BottomTrack, MovingBoatQCWarningsLevel.Error, Lang.QCWarnings_InvalidBottomTrack, true));
                        break;
                    case TrackReference.Gga:
                        // The comparison goes by enum order, so any status ordered at or below
                        // Invalid raises the error; the same holds for VTG below.
                        if (status.GetGpsGgaStatus(sample) <= GpsGgaStatusType.Invalid)
                            items.Add(new MovingBoatQCWarningsItemModel(sample.SampleNumber, MovingBoatQCWarningsType.GpsGga, MovingBoatQCWarningsLevel.Error, Lang.QCWarnings_InvalidGpsGga, true));
                        break;
                    case TrackReference.Vtg:
                        if (status.GetGpsVtgStatus(sample) <= GpsVtgStatusType.Invalid)
                            items.Add(new MovingBoatQCWarningsItemModel(sample.SampleNumber, MovingBoatQCWarningsType.GpsVtg, MovingBoatQCWarningsLevel.Error, Lang.QCWarnings_InvalidGpsVtg, true));
                        break;
                }
            }

            // The None row has no sample number and keeps the list from ever being empty.
            if (items.Count == 0)
                items.Add(new MovingBoatQCWarningsItemModel(null, MovingBoatQCWarningsType.None, MovingBoatQCWarningsLevel.None, Lang.QCWarnings_NoWarnings));

            displayData.QCWarningsItems = new ObservableCollection<MovingBoatQCWarningsItemModel>(items);
            // An index that is still inside the new list is kept, even though it may now point at
            // a different warning.
            if (SelectedQCWarningIndex >= items.Count)
                SelectedQCWarningIndex = -1;
        }

        public void Dispose()
        {
            SelectedQCWarningIndex = -1;
        }
    }
}
