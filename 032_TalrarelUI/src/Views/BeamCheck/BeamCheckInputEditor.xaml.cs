/*
 * Dialog for choosing a range of sample numbers. The two properties pass straight through to the
 * view model's first and last sample values, so they can be set before the dialog is shown and
 * read after it returns. OK closes it only when the view model reports valid input.
 */
using System.Windows;
using Talrarel.Framework.Ioc;
using Talrarel.Framework.UI;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Views.BeamCheck
{
    /// <summary>
    /// Interaction logic for BeamCheckInputEditor.xaml: asks for the range of pings to average.
    /// </summary>
    public sealed partial class BeamCheckInputEditor : MvvmWindow<BeamCheckInputEditorModel>
    {
        public BeamCheckInputEditor(IResolver resolver, int sampleCount)
        {
            InitializeComponent();
            ViewModel = new BeamCheckInputEditorModel(resolver, sampleCount);
        }

        public int FirstSampleNumber
        {
            get { return ViewModel.FirstSample.Value; }
            set { ViewModel.FirstSample.Value = value; }
        }

        public int LastSampleNumber
        {
            get { return ViewModel.LastSample.Value; }
            set { ViewModel.LastSample.Value = value; }
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            // On invalid input the window stays open with a warning. Setting DialogResult to true
            // closes a window shown with ShowDialog and makes ShowDialog return true.
            if (!ViewModel.CheckIsValid())
            {
                MessageBox.Show(this, Lang.Common_FixValidationErrors, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            DialogResult = true;
        }
    }
}
