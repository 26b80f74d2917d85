/*
 * Modal WPF dialog that lets the user pick one of the supplied custom tile layer configurations
 * from a combo box; the caller reads SelectedMap after ShowDialog returns true.
 */
using System.Windows;
using System.Windows.Controls;
using Talrarel.Ctd.Map;

namespace Talrarel.Ctd.Dialogs.Maps
{
    /// <summary>
    ///     Interaction logic for CopyMapSettingsDialog.xaml
    /// </summary>
    public sealed partial class CopyMapSettingsDialog : Window
    {
        public TileLayerConfiguration SelectedMap { get; private set; }

        public CopyMapSettingsDialog(TileLayerConfiguration[] customMaps)
        {
            InitializeComponent();
            _comboBox.ItemsSource = customMaps;
            // Preselects the first entry, so the array must hold at least one configuration or
            // this indexing throws.
            _comboBox.SelectedItem = customMaps[0];
        }

        private void CloseButtonClick(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void OkButtonClick(object sender, RoutedEventArgs e)
        {
            SelectedMap = (TileLayerConfiguration)_comboBox.SelectedItem;
            // Setting DialogResult closes the dialog with a true result; the close button leaves
            // SelectedMap unset and the result false.
            DialogResult = true;
        }
    }
}
