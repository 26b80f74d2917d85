/*
 * Tracks recording status for the info panel: the start time, fixed when the model is built, plus
 * a running sample count and the local time of the newest sample, both updated by AddData. Finish
 * marks the recording finished. The first change of IsFinished disposes the shared
 * LabAdvViewModel, so that view model must not be used afterwards.
 */
using System;
using TalteVan.Framework.Data.Probe;
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.LabAdv.DocumentView.Info
{
    public class InfoControlModel : ModelBase
    {
        private bool _isVisible = true;
        private int _totalNumberOfSamples;
        private DateTime? _lastSampleTime;
        private bool _isFinished;

        public InfoControlModel(LabAdvViewModel labAdvViewModel)
        {
            LabAdvViewModel = labAdvViewModel;

            StartTime = DateTime.Now;
        }

        public LabAdvViewModel LabAdvViewModel { get; private set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set { SetProperty(ref _isVisible, value); }
        }

        public int TotalNumberOfSamples
        {
            get { return _totalNumberOfSamples; }
            set { SetProperty(ref _totalNumberOfSamples, value); }
        }

        public DateTime StartTime { get; set; }

        public DateTime? LastSampleTime
        {
            get { return _lastSampleTime; }
            set { SetProperty(ref _lastSampleTime, value); }
        }

        public bool IsFinished
        {
            get { return _isFinished; }
            private set
            {
                // SetProperty reports whether the value changed, so calling Finish repeatedly
                // disposes only once.
                if (!SetProperty(ref _isFinished, value)) return;

                LabAdvViewModel.Dispose();
            }
        }

        public void Finish()
        {
            IsFinished = true;
        }

        public void AddData(Sample sample)
        {
            TotalNumberOfSamples++;
            // Sample time is converted to local time for display.
            LastSampleTime = sample.Time.ToLocalTime();
        }
    }
}
