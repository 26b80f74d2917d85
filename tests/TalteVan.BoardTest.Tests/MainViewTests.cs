/*
 * Drives the board test form through its private key handler by reflection and reads the text log
 * after each press, following the sequence from the first key to the beeper prompt with no power
 * board detected. Each press returns the whole log, so the checks look for the newest line.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TalteVan.Globals.HardwareLibraryMappings;
using Xunit;

namespace TalteVan.BoardTest.Tests
{
    public class MainViewTests
    {
        /// <summary>
        /// A GUID per run keeps the device folders of separate runs apart.
        /// </summary>
        private static readonly string Root = Path.Combine(Path.GetTempPath(), "TalteVanBoardTestTests-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Sets the root before any test in the class builds a view, and removes the folder when
        /// the domain unloads or the process exits.
        /// </summary>
        static MainViewTests()
        {
            // The device folders (GlobalPaths) are rooted here on a PC.
            Environment.SetEnvironmentVariable("TALTEVAN_FT2_ROOT", Root);
            EventHandler delete = (s, e) => { if (Directory.Exists(Root)) Directory.Delete(Root, true); };
            AppDomain.CurrentDomain.DomainUnload += delete;
            AppDomain.CurrentDomain.ProcessExit += delete;
        }

        [Fact]
        public void TheBoardChecksRunOnTheBoardStandIns()
        {
            var type = Type.GetType("TalteVan.BoardTest.Core.MainView, TalteVan.BoardTest", true);
            // Passing true lets Activator use a constructor that is not public; disposing the form
            // releases its controls.
            using (var view = (Form)Activator.CreateInstance(type, true))
            {
                // The overload is picked by its exact parameter types, object and
                // KeyPressEventArgs, the shape of a key event handler.
                var onKeyPress = type.GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(object), typeof(KeyPressEventArgs) }, null);
                var log = type.GetField("_textLogger", BindingFlags.NonPublic | BindingFlags.Instance);
                Func<char, string> press = key =>
                {
                    onKeyPress.Invoke(view, new object[] { view, new KeyPressEventArgs(key) });
                    // The log is trimmed at the end, so EndsWith checks against the newest prompt
                    // rather than trailing whitespace.
                    return log.GetValue(view).ToString().TrimEnd();
                };

                // Any key starts the sequence; the serial number check runs by itself.
                var text = press('x');
                Assert.Contains("PowerMonitorBoard NOT DETECTED", text);
                Assert.Contains("Toradex Serial Number: EmulatorCPU_v1.6.7", text);
                Assert.EndsWith("Screen Test (press 'S' to start, 'P' to skip or 'Q' to quit)", press('a'));

                // Skipping the colours runs the brightness checks, each on accepting the last.
                Assert.Contains("ScreenBrightness: Maximum", press('p'));
                Assert.Contains("ScreenBrightness: Medium", press('a'));
                Assert.Equal(30u, HardwareBridge.MainboardLcdBrightness); // duty cycle 20000 of 65536 is 30 %
                Assert.Contains("ScreenBrightness: Minimum", press('a'));
                press('a');
                Assert.Contains("Verify that the white frame is visible", press('a'));
                Assert.Equal(4, view.Controls.OfType<Panel>().Count());

                // Without the power board the battery and GPS checks are left out.
                Assert.EndsWith("Keypad Test (press 'S' to start, 'P' to skip or 'Q' to quit)", press('a'));
                Assert.EndsWith("Beeper Test (press 'S' to start, 'P' to skip or 'Q' to quit)", press('p'));
            }
        }
    }
}
