/*
 * Full-screen form that collects a device serial number. The text box is prefilled from the first
 * line of the factory configuration file when that line holds a "SerialNumber:" entry, and shows
 * "FTH" otherwise. Pressing Enter validates the text. On success the file is rewritten with that
 * single line, the value is stored in Serial and the form closes.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using TalteVan.Globals;
using TalteVan.UI.Tools;
using Label = System.Windows.Forms.Label;
using TextBox = System.Windows.Forms.TextBox;

namespace TalteVan.BoardTest.Core
{
    sealed class SetSerialView : System.Windows.Forms.Form
    {
        private static readonly string FilePath = GlobalPaths.FactoryConfigurationSettingsFile;
        private const string DefaultLabel = "Set the Handheld Serial Number (hit enter when done)";
        private readonly Label _label;
        private readonly TextBox _textBox;

        public string Serial { get; private set; }

        public SetSerialView()
        {
            FullScreen.StartFullScreen(this);
            Controls.Add(_label = new Label { Text = DefaultLabel, Bounds = new Rectangle(10, 10, 300, 40) });
            Controls.Add(_textBox = new TextBox { Text = "FTH", Bounds = new Rectangle(10, 50, 300, 40) });
            _textBox.KeyPress += TextBoxKeyDown;
            // Any failure while reading is swallowed and the prefilled text stays, including a
            // missing file or an empty one, where ReadLine returns null and StartsWith throws.
            try
            {
                using (var reader = new StreamReader(FilePath))
                {
                    string line = reader.ReadLine();
                    if (line.StartsWith("SerialNumber:", StringComparison.OrdinalIgnoreCase))
                    {
                        _textBox.Text = line.Remove(0, "SerialNumber:".Length).Trim();
                    }
                }
            }
            catch { }
            // Places the caret after the prefilled text so that typing appends to it.
            _textBox.SelectionStart = _textBox.Text.Length;
        }

        private void TextBoxKeyDown(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Any key other than Enter only restores the default prompt, which clears an earlier
            // error message.
            if (e.KeyChar != '\r')
            {
                _label.Text = DefaultLabel;
                return;
            }

            string serialValue = GlobalUtilities.ToUpperInvariant(_textBox.Text).Trim();
            if (string.IsNullOrEmpty(serialValue))
            {
                return;
            }
            if (serialValue.Length < 5)
            {
                _label.Text = "Serial too short";
                return;
            }
            // After upper-casing, only A–Z, 0–9, '-' and '_' are accepted. For example, "ab-12"
            // becomes "AB-12" and passes, while a value with an inner space fails.
            if (serialValue.Any(c => !((c >= 'A' && c <= 'Z') || (c >= '0' && c <= '9') || c == '-' || c == '_')))
            {
                _label.Text = "Invalid characters";
                return;
            }
            // Replaces the whole file with the one SerialNumber line.
            using (var writer = new StreamWriter(FilePath))
            {
                writer.WriteLine("SerialNumber:" + serialValue);
            }
            Serial = serialValue;
            Close();
        }
    }
}
