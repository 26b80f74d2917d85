/*
 * Marks the bound tab model's configuration as changed when the user edits settings text boxes.
 * Typing sets the flag at once. When the salinity, temperature or sound-speed box loses focus, its
 * text is parsed and compared with the matching raw configuration value. The code here only ever
 * sets ConfigurationHasChanged to true and never clears it.
 */
using TalteVan.UI.Mvvm;

namespace TalteVan.UI.Views.Files
{
    using System;
    using System.Windows.Input;

    public partial class FilesViewSettingsControlDataCollection : UserControlBase<FilesViewTabModel>
    {
        public FilesViewSettingsControlDataCollection()
        {
            InitializeComponent();
        }

        // Need to add this to any textbox that should be checking for 'Has the configuration changed'
        private void UIElement_OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            ViewModel.ConfigurationHasChanged = true;
        }

        private void UIElement_OnPreviewLostKeyboardFocus_Salinity(object sender, KeyboardFocusChangedEventArgs e)
        {
            var salinityBox = sender as System.Windows.Controls.TextBox;
            if (salinityBox != null)
            {
                CheckForChange(salinityBox.Text, ViewModel.RawConfiguration.Salinity);
            }
        }

        private void UIElement_OnPreviewLostKeyboardFocus_Temperature(object sender, KeyboardFocusChangedEventArgs e)
        {
            var salinityBox = sender as System.Windows.Controls.TextBox;
            if (salinityBox != null)
            {
                CheckForChange(salinityBox.Text, ViewModel.RawConfiguration.Temperature);
            }
        }

        private void UIElement_OnPreviewLostKeyboardFocus_SoundSpeed(object sender, KeyboardFocusChangedEventArgs e)
        {
            var soundSpeedBox = sender as System.Windows.Controls.TextBox;
            if (soundSpeedBox != null)
            {
                CheckForChange(soundSpeedBox.Text, ViewModel.RawConfiguration.SoundSpeed);
            }
        }

        /// <summary>
        /// Compares entered text with a stored setting, where a NaN setting means the setting has
        /// no value. Null text always counts as a change.
        /// </summary>
        private void CheckForChange(string textBox, double configSetting)
        {
            if (textBox == null)
            {
                ViewModel.ConfigurationHasChanged = true;
                return;
            }

            var value = 0.0;
            // Empty text counts as unchanged only when the stored setting is also NaN.
            if (textBox == "")
            {
                value = Double.NaN;
                if (!double.IsNaN(configSetting))
                {
                    ViewModel.ConfigurationHasChanged = true;
                    return;
                }

                return;
            }

            try
            {
                value = Convert.ToDouble(textBox);
            }
            catch (Exception)
            {
                // If parsing throws, value stays 0.0 and the flag is already set, so the
                // comparison below cannot undo it.
                ViewModel.ConfigurationHasChanged = true;
            }

            if (!double.IsNaN(configSetting))
            {
                // Compares within a 0.001 tolerance. Text "35" against a stored 35.0004 differs by
                // 0.0004 and is unchanged, while against 35.01 it differs by 0.01 and is a change.
                if (Math.Abs(value - configSetting) > .001)
                {
                    ViewModel.ConfigurationHasChanged = true;
                }
            }
            else
            {
                ViewModel.ConfigurationHasChanged = true;
            }
        }
    }
}
