/*
 * Checks the serial number form. It shows the serial from the factory settings file, rejects input
 * that is too short or has disallowed characters, and trims and upper-cases an accepted serial
 * before storing it where the handheld info reads it.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalteVan.Framework;
using TalteVan.Globals;
using Xunit;

namespace TalteVan.BoardTest.Tests
{
    public class SetSerialViewTests
    {
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "TalteVanBoardTestTests-" + Guid.NewGuid().ToString("N"));

        static SetSerialViewTests()
        {
            // The device folders (GlobalPaths) are rooted here on a PC.
            Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", Root);
            EventHandler delete = (s, e) => { if (Directory.Exists(Root)) Directory.Delete(Root, true); };
            AppDomain.CurrentDomain.DomainUnload += delete;
            AppDomain.CurrentDomain.ProcessExit += delete;
        }

        [Fact]
        public void TheSerialIsCheckedAndStoredWhereTheFirmwareReadsIt()
        {
            // The folder and the factory settings file must exist before the form is built, since
            // its text box starts with the serial read from there.
            Directory.CreateDirectory(GlobalPaths.FlashDiskPath);
            File.WriteAllText(GlobalPaths.FactoryConfigurationSettingsFile, "SerialNumber: FTH-1\r\n");
            var type = Type.GetType("TalteVan.BoardTest.Core.SetSerialView, TalteVan.BoardTest", true);
            using (var view = (Form)Activator.CreateInstance(type, true))
            {
                var label = view.Controls.OfType<Label>().Single();
                var textBox = view.Controls.OfType<TextBox>().Single();
                var keyPress = type.GetMethod("TextBoxKeyDown", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<string, string> enter = text =>
                {
                    textBox.Text = text;
                    // A carriage return as the key char acts as Enter, when the form validates;
                    // the label text is the outcome.
                    keyPress.Invoke(view, new object[] { textBox, new KeyPressEventArgs('\r') });
                    return label.Text;
                };
                Assert.Equal("FTH-1", textBox.Text);

                Assert.Equal("Serial too short", enter("fth1"));
                Assert.Equal("Invalid characters", enter("fth 12345"));
                // After two rejected entries no serial has been accepted.
                Assert.Null(type.GetProperty("Serial").GetValue(view));

                // Surrounding spaces are dropped and letters upper-cased: " fth-12_345 " becomes
                // "FTH-12_345".
                enter(" fth-12_345 ");
                Assert.Equal("FTH-12_345", type.GetProperty("Serial").GetValue(view));
                FrameworkSettings.UpdateHandheldInfo(null);
                Assert.Equal("FTH-12_345", FrameworkSettings.GetHandheldInfo().SerialNumber);
            }
        }
    }
}
