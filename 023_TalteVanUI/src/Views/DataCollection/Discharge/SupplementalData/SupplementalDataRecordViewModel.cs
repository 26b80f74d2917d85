/*
 * Edits one supplemental discharge data record through text fields: the constructor turns the
 * stored UTC time and measurements into display strings, the bound properties hold the user's
 * edits, and ValidateInput parses them back. The record is changed only when every field parses
 * and the caller asks for a save, so a failed check leaves it exactly as it was.
 */
using TalteVan.Framework.Data;
using TalteVan.UI.Core;
using TalteVan.UI.Mvvm;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.UI.Validation;

namespace TalteVan.UI.Views.DataCollection.Discharge.SupplementalData
{
    public class SupplementalDataRecordViewModel : ModelBase
    {
        /// <summary>
        /// The record being edited; it is written to only inside ValidateInput when saving, never
        /// by the property setters.
        /// </summary>
        private readonly SupplementalDataRecord _record;

        private string _date;
        private string _time;
        private string _gaugeHeight;
        private string _ratedDischarge;
        private string _temperature;
        private string _salinity;
        private string _comment;

        public SupplementalDataRecordViewModel(SupplementalDataRecord record)
        {
            _record = record;

            // The record stores UTC; the local time is split into separate date and time strings
            // that ValidateInput later rejoins.
            var localTime = UIUtilities.UtcToLocalTime(_record.Time);
            _date = SupplementalDataRecordValidation.Date.Format(localTime.Date);
            _time = SupplementalDataRecordValidation.Time.Format(localTime.TimeOfDay);

            // Each measurement is converted from its stored unit into the display unit and
            // formatted as text for editing.
            _gaugeHeight =
                SupplementalDataRecordValidation.GaugeHeight.ConvertToDisplayUnitAndFormat(_record.GaugeHeight);
            _ratedDischarge =
                SupplementalDataRecordValidation.RatedDischarge.ConvertToDisplayUnitAndFormat(_record.RatedDischarge);
            _temperature =
                SupplementalDataRecordValidation.Temperature.ConvertToDisplayUnitAndFormat(_record.Temperature);
            _salinity = SupplementalDataRecordValidation.Salinity.ConvertToDisplayUnitAndFormat(_record.Salinity);
            _comment = _record.Comment;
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

        public string GaugeHeight
        {
            get { return _gaugeHeight; }
            set { SetProperty(ref _gaugeHeight, value); }
        }

        public string RatedDischarge
        {
            get { return _ratedDischarge; }
            set { SetProperty(ref _ratedDischarge, value); }
        }

        public string Temperature
        {
            get { return _temperature; }
            set { SetProperty(ref _temperature, value); }
        }

        public string Salinity
        {
            get { return _salinity; }
            set { SetProperty(ref _salinity, value); }
        }

        public string Comment
        {
            get { return _comment; }
            set { SetProperty(ref _comment, value); }
        }

        /// <summary>
        /// Checks the fields in a fixed order, date first and comment last, and returns the first
        /// failing result so the view can point at that field; a null return means all passed.
        /// </summary>
        public IValidationResult ValidateInput(bool saveIfValid)
        {
            var date = SupplementalDataRecordValidation.Date.Validate(_date);
            if (!date.IsValid)
            {
                return date;
            }

            var time = SupplementalDataRecordValidation.Time.Validate(_time);
            if (!time.IsValid)
            {
                return time;
            }

            var gaugeHeight = SupplementalDataRecordValidation.GaugeHeight.Validate(_gaugeHeight);
            if (!gaugeHeight.IsValid)
            {
                return gaugeHeight;
            }

            var ratedDischarge = SupplementalDataRecordValidation.RatedDischarge.Validate(_ratedDischarge);
            if (!ratedDischarge.IsValid)
            {
                return ratedDischarge;
            }

            var temperature = SupplementalDataRecordValidation.Temperature.Validate(_temperature);
            if (!temperature.IsValid)
            {
                return temperature;
            }

            var salinity = SupplementalDataRecordValidation.Salinity.Validate(_salinity);
            if (!salinity.IsValid)
            {
                return salinity;
            }

            var comment = SupplementalDataRecordValidation.Comment.Validate(_comment);
            if (!comment.IsValid)
            {
                return comment;
            }

            // Writes only after all seven checks passed, so the record never ends up with some
            // fields updated and others not.
            if (saveIfValid)
            {
                // The parsed date and time of day are added into one local moment and converted
                // back to UTC; a date at midnight plus 14:30 gives 14:30 local that day.
                _record.Time = UIUtilities.LocalToUtcTime(date.Value + time.Value);
                _record.GaugeHeight = gaugeHeight.Value;
                _record.RatedDischarge = ratedDischarge.Value;
                _record.Temperature = temperature.Value;
                _record.Salinity = salinity.Value;
                _record.Comment = comment.Value;
            }

            return null;
        }
    }
}
