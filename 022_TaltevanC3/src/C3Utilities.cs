using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Interop;

namespace Taltevan.C3
{
    public static class C3Utilities
    {
        /// <summary>
        /// Shows a terminal on the session's port until the user closes it: the instrument's text
        /// output appears as it comes, and each line typed is sent with a carriage return. Outside
        /// service mode the session's YCP master is detached first so the terminal alone reads the
        /// port (the caller reconnects afterwards); in service mode the session stays as it is.
        /// </summary>
        public static void ShowConsole(RealtimeSession session, bool isServiceModeEnabled, WindowInteropHelper owner)
        {
            var port = session.Port;
            if (!isServiceModeEnabled && session.ycp != null)
            {
                session.ycp.Init(null);
            }

            using (var form = new Form { Text = "Terminal", Size = new Size(700, 450), StartPosition = FormStartPosition.CenterParent })
            using (var output = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill, Font = new Font(FontFamily.GenericMonospace, 9) })
            using (var input = new TextBox { Dock = DockStyle.Bottom })
            using (var timer = new Timer { Interval = 50 })
            {
                form.Controls.Add(output);
                form.Controls.Add(input);
                input.KeyDown += (s, e) =>
                {
                    if (e.KeyCode != Keys.Enter)
                    {
                        return;
                    }

                    foreach (var c in input.Text + "\r")
                    {
                        port.WriteByte((byte)c);
                    }

                    port.FlushWriteBuffer();
                    input.Clear();
                    e.SuppressKeyPress = true;
                };
                timer.Tick += (s, e) =>
                {
                    var text = new StringBuilder();
                    for (var n = port.BytesInReadBuffer; n > 0; n--)
                    {
                        var c = (char)port.ReadByte();
                        text.Append(c == '\r' ? Environment.NewLine : c == '\n' ? "" : c.ToString());
                    }

                    if (text.Length > 0)
                    {
                        output.AppendText(text.ToString());
                    }
                };
                form.Shown += (s, e) => input.Focus();
                timer.Start();
                var ownerWindow = new NativeWindow();
                ownerWindow.AssignHandle(owner.Handle);
                try
                {
                    form.ShowDialog(ownerWindow);
                }
                finally
                {
                    ownerWindow.ReleaseHandle();
                }
            }
        }
    }
}
