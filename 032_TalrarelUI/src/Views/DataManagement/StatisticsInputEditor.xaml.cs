/*
 * Dialog window where the user picks a sample-number range and a date range for statistics, backed
 * by StatisticsInputEditorModel. Callers set and read the four range properties, which pass
 * straight through to the model's validated values. OK closes with DialogResult true only after
 * both range checks pass. Otherwise it shows a warning and stays open.
 */
using System;
using System.Windows;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.DataManagement
{
    public sealed partial class StatisticsInputEditor : MvvmWindow<StatisticsInputEditorModel>
    {
        #region Constructor

        public StatisticsInputEditor(IResolver resolver)
        {
            InitializeComponent();
            // The range properties below all go through ViewModel, so they depend on this
            // assignment having run.
            ViewModel = new StatisticsInputEditorModel(resolver);
        }

        /// <summary>
        /// Closing without setting DialogResult leaves it unset, so ShowDialog returns false.
        /// </summary>
        private void CloseButtonClick(object sender, RoutedEventArgs e) => Close();

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // Each check passes when its range option is unchecked, so only ranges the user
            // selected can block closing.
            if (ViewModel.CheckIsSamplesSelectedValid() == false)
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow",
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            if (ViewModel.CheckIsDateRangeSelectedValid() == false)
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow",
                                MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Setting DialogResult on a dialog shown with ShowDialog closes it. The Close call
            // follows it.
            DialogResult = true;
            Close();
        }

        #endregion

        #region Public Properties

        public int MinimumSampleNumber
        {
            get { return ViewModel.MinSampleNumber.Value; }

            set { ViewModel.MinSampleNumber.Value = value; }
        }

        public int MaximumSampleNumber
        {
            get { return ViewModel.MaxSampleNumber.Value; }

            set { ViewModel.MaxSampleNumber.Value = value; }
        }

        public DateTime MinDateTime
        {
            get
            {
                DateTime dateTime = ViewModel.MinDateTime.Value;
                return dateTime;
            }


            set { ViewModel.MinDateTime.Value = value; }
        }

        public DateTime MaxDateTime
        {
            get
            {
                DateTime dateTime = ViewModel.MaxDateTime.Value;
                return dateTime;
            }

            set { ViewModel.MaxDateTime.Value = value; }
        }

        #endregion
    }
}
