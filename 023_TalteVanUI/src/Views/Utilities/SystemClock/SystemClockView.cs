/*
 * Shows local date, local time and UTC time, refreshed once a second by a background thread that
 * stops after disposal. The back button refuses to leave while the UTC clock is earlier than
 * GlobalConstants.MinAcceptableCurrentDate. The menu opens a manual change popup or waits for GPS
 * time; a non-null GPS time sets the system clock and then the power board time.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.Threading;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;
using TalteVan.UI.Views.Common;

namespace TalteVan.UI.Views.Utilities.SystemClock
{
    public sealed class SystemClockView : View
    {
        private Label _dateLabel;
        private Label _timeLabel;
        private Label _utcTimeLabel;

        public SystemClockView(string backButtonText)
            : base(Lang.HH_Utilities_SystemClock_Title)
        {
            InitializeComponent(backButtonText);
            // Fills the labels at once so they aren't empty until the thread's first pass.
            UpdateLabels();

            var updateTime = new Thread(delegate()
                                        {
                                            while (!IsDisposed)
                                            {
                                                AppContext.SafeInvoke(() => UpdateLabels());
                                                Thread.Sleep(1000);
                                            }
                                        }) { IsBackground = true };
            updateTime.Start();
        }

        public void InitializeComponent(string backButtonText)
        {
            // Labels.
            AddChild(_dateLabel = new Label(new Rectangle(0, 70, Frame.Width, 30)) { Font = Fonts.GetFont(20) });
            AddChild(_timeLabel = new Label(new Rectangle(0, 115, Frame.Width, 30)) { Font = Fonts.GetFont(20) });
            AddChild(_utcTimeLabel = new Label(new Rectangle(0, 163, Frame.Width, 20)) { Color = System.Drawing.Color.Red});

            // Soft buttons.
            LeftSoftButton = AddChild(new Button(backButtonText, ButtonType.SoftLeftWithArrow,
                                                 (a, b) =>
                                                    {
                                                        // If set past, don't allow this view to be exited.
                                                        if (DateTime.UtcNow < GlobalConstants.MinAcceptableCurrentDate)
                                                            Navigator.PushPopupView(new MessageBox(Lang.HH_Utilities_SystemClock_NotValidPleaseChange, Lang.SS_Common_Error));
                                                        else
                                                            Navigator.PopView();
                                                    }));

            // Menu items.
            Menu = new Menu(this, ButtonType.SoftRight);
            var controlX = new ControlPositionIncrementer(ControlPositionIncrementerType.Menu);

            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.SS_Common_Change, ButtonType.MenuButton, controlX.ControlY, controlX.ShortcutKey,
                                                           (a, b) => Navigator.PushPopupView(new ChangeSystemClockView()))));
            controlX.Increment();
            Menu.FocusManager.Add(Menu.AddChild(new Button(Lang.HH_Utilities_SystemClock_SyncWithGpsTime, ButtonType.MenuButton,
                                                           controlX.ControlY, controlX.ShortcutKey,
                                                           (a, b) =>
                                                           Navigator.PushPopupView(new GpsWaitForTimeView(gpsTime =>
                                                                                                            {
                                                                                                                if (gpsTime != null)
                                                                                                                {
                                                                                                                    GlobalHardwareControl.SetSystemTime((DateTime)gpsTime);
                                                                                                                    AppContext.HardwareManager.PowerModuleAndGpsDriver.PowerBoardUpdateBoardTime();
                                                                                                                }
                                                                                                            })))));
            controlX.Increment();
        }

        /// <summary>
        /// A single UtcNow reading feeds every label, so the local and UTC times always agree to
        /// the second.
        /// </summary>
        private void UpdateLabels()
        {
            DateTime utcTime = DateTime.UtcNow;
            DateTime displayTime = UIUtilities.UtcToLocalTime(utcTime);

            // Invariant formats give a 24-hour clock and ISO-style date whatever the device
            // culture.
            _dateLabel.Text = displayTime.ToString("yyyy-MM-dd", DateTimeFormatInfo.InvariantInfo);
            _timeLabel.Text = displayTime.ToString("HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
            _utcTimeLabel.Text = Lang.SS_Common_UtcTime + ": " + utcTime.ToString("HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
        }
    }
}
