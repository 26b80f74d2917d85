/*
 * Lists the detected port numbers as "COM n" entries and reports the chosen entry through
 * CurrentSelection. That value is an index into the list passed in, not a port number.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using Talrarel.Globals.Localization;

namespace Talrarel.UI.Dialogs.ComportList
{
    /// <summary>
    /// Window for selecting a communications port.
    /// </summary>
    public partial class ComportListDialog
    {
        public ComportListDialog(IList<ushort> portNumbers)
        {
            InitializeComponent();

            _detectedPortNumbers = portNumbers;
            foreach (var port in _detectedPortNumbers)
            {
                listBox_Ports.Items.Add("COM " + port);
            }

            // Preselects the first entry so OK works without a click.
            listBox_Ports.SelectedIndex = 0;
        }

        private readonly IList<ushort> _detectedPortNumbers;

        private int _currentSelection;

        public int CurrentSelection
        {
            get { return _currentSelection; }
            set
            {
                if (_currentSelection == value) return;
                _currentSelection = value;
            }
        }

        /// <summary>
        /// With ports 3 and 7 and the second entry chosen, CurrentSelection becomes 1, and
        /// portNumbers[1] is 7. An index of -1 means nothing is selected, so a warning is shown and
        /// the window stays open.
        /// </summary>
        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            CurrentSelection = listBox_Ports.SelectedIndex;
            if (CurrentSelection == -1)
            {
                MessageBox.Show(this, Lang.ComportList_Title, "TalteVan IQ: Intelligent Flow", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            else
            {
                DialogResult = true;
                Close();
            }
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        /// <summary>
        /// Forwards to OkButtonClick, which reads the list's selected index again.
        /// </summary>
        private void ListDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (CurrentSelection >= 0)
                OkButtonClick(sender, new RoutedEventArgs());
        }

    }
}
