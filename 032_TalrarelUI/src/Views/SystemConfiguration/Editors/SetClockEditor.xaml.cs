/*
 * Dialog for setting the instrument clock. SetClockEditorModel reads the instrument's time over
 * the app connection, captures the PC time and a manual time, and shows the difference between the
 * PC and instrument clocks. The window only validates and closes with DialogResult true. The
 * caller then reads GetDateTime to get either the manual value or the current PC time.
 */
using System;
using System.Windows;
using Talrarel.Framework.UI;
using Talrarel.Framework.Units;
using Talrarel.Globals;
using Talrarel.Globals.Localization;
using Talrarel.UI.Utilities.Validation;

namespace Talrarel.UI.Views.SystemConfiguration.Editors
{
    public sealed partial class SetClockEditor : MvvmWindow<SetClockEditorModel>
    {
        public SetClockEditor(MainWindowModel mainWindowModel)
        {
            this.InitializeComponent();
            this.ViewModel = new SetClockEditorModel(mainWindowModel);
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            if (!this.ViewModel.CheckIsValid())
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // A true DialogResult tells the caller to read GetDateTime; the close button does not
            // set it.
            this.DialogResult = true;
            this.Close();
        }

        public DateTime GetDateTime
        {
            get
            {
                // With PC time selected, the result is DateTime.Now at the moment this getter
                // runs, not the PC time captured when the dialog opened.
                var result = this.ViewModel.ManualDateTime.Value;
                if (this.ViewModel.IsPcTimeSelected)
                {
                    result = DateTime.Now;
                }

                return result;
            }
        }
    }

    public class SetClockEditorModel : ControlModelBase
    {
        private DateTime _iqTime;
        private DateTime _pcTime;
        private DateTime _manualTime;
        private string _diffPcAndIqTime;

        /// <summary>
        /// PC time is the default choice when the dialog opens.
        /// </summary>
        private bool _isPcTimeSelected = true;

        public SetClockEditorModel(MainWindowModel mainWindowModel)
            : base(mainWindowModel.Resolver)
        {
            this.AdpDateTime = new ValidatedDateTime();
            this.PcDateTime = new ValidatedDateTime();
            this.ManualDateTime = new ValidatedDateTime();

            // If reading the instrument time fails, AdpDateTime keeps the value its constructor
            // gave it, and the difference computed below uses that value.
            if (mainWindowModel.AppContext.Connection.GetIqTime(out _iqTime))
            {
                this.AdpDateTime.Value = _iqTime;
            }

            _pcTime = DateTime.Now;
            _manualTime = DateTime.Now;

            this.PcDateTime.Value = _pcTime;
            this.ManualDateTime.Value = _manualTime;

            // TimeSpan.ToString yields [-][d.]hh:mm:ss[.fffffff]. For example, a PC at 10:00:05
            // and an instrument at 10:00:00 give 00:00:05 plus any fraction of a second, and a PC
            // behind the instrument gives a leading minus.
            var diff = (this.PcDateTime.Value - this.AdpDateTime.Value);
            this.DiffPcAndIqDateTime = diff.ToString();
        }

        public ValidatedDateTime AdpDateTime { get; private set; }
        public ValidatedDateTime PcDateTime { get; private set; }
        public ValidatedDateTime ManualDateTime { get; private set; }

        public bool IsPcTimeSelected
        {
            get { return _isPcTimeSelected; }
            set
            {
                if (_isPcTimeSelected == value)
                {
                    return;
                }

                _isPcTimeSelected = value;
                this.NotifyPropertyChanged("IsPcTimeSelected");
            }
        }

        public string DiffPcAndIqDateTime
        {
            get { return _diffPcAndIqTime; }
            set
            {
                if (_diffPcAndIqTime == value)
                {
                    return;
                }

                _diffPcAndIqTime = value;
                this.NotifyPropertyChanged("DiffPcAndIqDateTime");
            }
        }

        public bool CheckIsValid()
        {
            // All three fields must pass, even when PC time is selected and GetDateTime ignores
            // the manual value.
            return this.AdpDateTime.IsValid && this.PcDateTime.IsValid && this.ManualDateTime.IsValid;
        }
    }
}
