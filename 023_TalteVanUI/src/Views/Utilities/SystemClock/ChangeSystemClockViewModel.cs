/*
 * Lets the user set the system clock as local date, time and UTC offset: the constructor shows the
 * current local time, changing the offset refreshes the date and time fields, and ValidateInput
 * parses them and, when saving, stores the offset and sets the system and power board clocks.
 */
using System;
using TalteVan.Globals;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Tools;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.Utilities.SystemClock
{
    public class ChangeSystemClockViewModel : ModelBase
    {
        private readonly TimeSpan _offsetFromUtcSaved;

        private string _date;
        private string _time;
        private TimeSpan _offsetFromUtc;

        public ChangeSystemClockViewModel()
        {
            var currentTime = UIUtilities.UtcToLocalTime(DateTime.UtcNow);

            _offsetFromUtc = AppSettings.LocalTimeOffsetFromUtc;

            _date = ChangeSystemClockValidation.Date.Format(currentTime.Date);
            _time = ChangeSystemClockValidation.Time.Format(currentTime.TimeOfDay);

            _offsetFromUtcSaved = _offsetFromUtc;
        }

        public TimeSpan OffsetFromUtc
        {
            get { return _offsetFromUtc; }
            // Choosing an offset replaces any typed date and time with now plus that offset; at
            // 10:00 UTC an offset of +2 hours shows 12:00.
            set
            {
                SetProperty(ref _offsetFromUtc, value);

                var newTime = DateTime.UtcNow.Add(_offsetFromUtc);

                Date = ChangeSystemClockValidation.Date.Format(newTime.Date);
                Time = ChangeSystemClockValidation.Time.Format(newTime.TimeOfDay);
            }
        }

        public string Date
        {
            get { return _date; }
            set { SetProperty(ref _date, value); }
        }

        public string Time
        {
            get { return _time; }
            set { SetProperty(ref _time, value); }
        }

        public IValidationResult ValidateInput(bool saveIfValid)
        {
            /*
             * You need to validate everything before saving anything.
             * We don't want to save anything if it's all not valid.
             */

            ValidationResult<DateTime> date = ChangeSystemClockValidation.Date.Validate(_date);
            // Date is checked before time, and either failure returns before anything is changed.
            if (!date.IsValid)
            {
                return date;
            }

            ValidationResult<TimeSpan> time = ChangeSystemClockValidation.Time.Validate(_time);
            if (!time.IsValid)
            {
                return time;
            }

            if (saveIfValid)
            {
                // Settings are saved only if the offset differs from the stored one.
                if (AppSettings.LocalTimeOffsetFromUtc != _offsetFromUtc)
                {
                    AppSettings.LocalTimeOffsetFromUtc = _offsetFromUtc;
                    AppSettings.Save();
                }

                // The entered local moment minus the offset gives UTC; 12:00 entered with +2 hours
                // sets 10:00.
                GlobalHardwareControl.SetSystemTime(date.Value + time.Value - _offsetFromUtc);

                // Runs after the system time is set, on each save.
                AppContext.HardwareManager.PowerModuleAndGpsDriver.PowerBoardUpdateBoardTime();
            }

            return null;
        }
    }
}
