/*
 * Holds the statistics dialog's choices: an all-samples flag, flags for a selected sample range
 * and a selected date range, and validated minimum and maximum values for each range. Each min/max
 * pair shares a change handler that puts the same error on both fields when the minimum is not
 * below the maximum. The two check methods validate a range only when its option is selected.
 */
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Views.DataManagement
{
    public class StatisticsInputEditorModel : ControlModelBase
    {
        #region Constructor

        public StatisticsInputEditorModel(IResolver resolver)
            : base(resolver)
        {
            // Only the minimum sample number has a bound, at least 1. The maximum and both dates
            // have no bounds here, so the cross-field check is their only limit.
            MinSampleNumber = new ValidatedInt32(1, null, MinMaxSampleNumberChanged);
            MaxSampleNumber = new ValidatedInt32(null, null, MinMaxSampleNumberChanged);

            MinDateTime = new ValidatedDateTime(null, null, MinMaxDateTimeChanged);
            MaxDateTime = new ValidatedDateTime(null, null, MinMaxDateTimeChanged);
        }

        #endregion

        #region Public Fields

        public ValidatedInt32 MinSampleNumber { get; private set; }
        public ValidatedInt32 MaxSampleNumber { get; private set; }

        public ValidatedDateTime MinDateTime { get; private set; }
        public ValidatedDateTime MaxDateTime { get; private set; }

        #endregion

        #region Public Properties

        /// <summary>
        /// Unlike the two flags below, this property raises no change notification. Neither check
        /// method reads it.
        /// </summary>
        public bool IsAllSamplesChecked { get; set; }

        // ---

        private bool _isSelectedSamplesChecked;

        public bool IsSelectedSamplesChecked
        {
            get { return _isSelectedSamplesChecked; }

            set
            {
                // Returning early when the value is unchanged avoids raising redundant change
                // notifications.
                if (_isSelectedSamplesChecked == value)
                {
                    return;
                }

                _isSelectedSamplesChecked = value;
                NotifyPropertyChanged("IsSelectedSamplesChecked");
            }
        }

        // ---

        private bool _isSelectedDateRangeChecked;

        public bool IsSelectedDateRangeChecked
        {
            get { return _isSelectedDateRangeChecked; }

            set
            {
                if (_isSelectedDateRangeChecked == value)
                {
                    return;
                }

                _isSelectedDateRangeChecked = value;
                NotifyPropertyChanged("IsSelectedDateRangeChecked");
            }
        }

        #endregion

        #region Private Methods

        private void MinMaxSampleNumberChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            string errorMsg = null;
            // The values are compared only when both pass their own bounds. For example, min 10
            // and max 10 put the error on both fields, while min 9 and max 10 clear it by passing
            // null.
            if (MinSampleNumber.IsValidStandalone && MaxSampleNumber.IsValidStandalone &&
                MinSampleNumber.Value >= MaxSampleNumber.Value)
            {
                errorMsg = Lang.ValidationError_MinMaxSampleNumber;
            }

            MinSampleNumber.SetGlobalErrorMessage(errorMsg);
            MaxSampleNumber.SetGlobalErrorMessage(errorMsg);
        }

        private void MinMaxDateTimeChanged(object sender, ValidatedValueChangedEventArgs e)
        {
            string errorMsg = null;
            // The same rule applies to dates: equal start and end times count as an error, so the
            // range must have a positive length.
            if (MinDateTime.IsValidStandalone && MaxDateTime.IsValidStandalone &&
                MinDateTime.Value >= MaxDateTime.Value)
            {
                errorMsg = Lang.ValidationError_MinMaxDateTime;
            }

            MinDateTime.SetGlobalErrorMessage(errorMsg);
            MaxDateTime.SetGlobalErrorMessage(errorMsg);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns true when the sample-range option is unchecked, whatever values the fields hold.
        /// </summary>
        public bool CheckIsSamplesSelectedValid() =>
            IsSelectedSamplesChecked == false || (MinSampleNumber.IsValid && MaxSampleNumber.IsValid);

        /// <summary>
        /// Same rule for the date range: its values matter only when its option is checked.
        /// </summary>
        public bool CheckIsDateRangeSelectedValid() =>
            IsSelectedDateRangeChecked == false || (MinDateTime.IsValid && MaxDateTime.IsValid);

        #endregion
    }
}
