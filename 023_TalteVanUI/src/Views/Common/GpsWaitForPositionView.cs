/*
 * Shows a waiting screen that collects GPS records and hands an averaged position back to the
 * caller. The constructor subscribes to the driver's GPS event and switches the GPS on, first
 * remembering whether it was already requested; Dispose undoes both. Each non-null record is added
 * to the averaging object inside SafeInvoke and the label is refreshed. Cancel pops the view and
 * reports null; Accept, added once data exists, pops it and reports the best estimate.
 */
using System;
using System.Drawing;
using System.Globalization;
using TalteVan.Framework.Data.Probe;
using TalteVan.Framework.Device;
using TalteVan.Framework.Utilities;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Views.Common
{
    public class GpsWaitForPositionView : View
    {
        /// <summary>
        /// Receives null when the user cancels, or the best averaged estimate when the user
        /// accepts.
        /// </summary>
        private readonly Action<GpsRecord> _closeAction;
        private readonly GpsAveraging _gpsAveraging = new GpsAveraging();
        private Label _waitLabel;
        /// <summary>
        /// Lets Dispose switch the GPS need flag off only when this view was the one that raised
        /// it.
        /// </summary>
        private readonly bool _gpsAlreadyNeededAtStart;

        public GpsWaitForPositionView(Action<GpsRecord> closeAction)
            : base(Lang.HH_Other_PleaseWait)
        {
            _closeAction = closeAction;
            Initialize();
            AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent += GpsEvent;
            // Must be read before the next line sets the flag, or the earlier state would be lost.
            _gpsAlreadyNeededAtStart = AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded = true;
        }

        private void Initialize()
        {
            // The height leaves space for the title and soft buttons: with a 300-pixel frame it is
            // 300 - 34 - 34 - 20 = 212 pixels, starting at y = 44.
            AddChild(_waitLabel = new Label(new Rectangle(10, 44, Frame.Width - 20, Frame.Height - 34 - 34 - 20))
                       {
                           Font = Fonts.GetFont(FontStyle.Bold),
                           VerticalAlignment = VerticalAlignment.Top
                       });
            // Fills the label with a zero count so the screen isn't blank before the first record
            // arrives.
            UpdateWaitLabel();

            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/Cancel.png"),
                                                 (sender, e) =>
                                                    {
                                                        Navigator.PopView();
                                                        _closeAction(null);
                                                    }));
        }

        private void UpdateWaitLabel()
        {
            // The high-quality part is left out while nothing is collected: a count of 0 shows
            // only the total line, while 5 records with 3 of high quality append "(3 ...)".
            _waitLabel.Text = Lang.HH_GpsWaitView_CollectingGpsData + "\r\n\r\n" +
                              _gpsAveraging.Count.ToString(NumberFormatInfo.InvariantInfo) + " " +
                              Lang.HH_GpsWaitView_CollectingGpsData_RecordsTotal + "\r\n" +
                              (_gpsAveraging.Count == 0 ? "" : "(" +
                                _gpsAveraging.GetHighQualityRecordCount().ToString(NumberFormatInfo.InvariantInfo) + " " +
                                Lang.HH_GpsWaitView_CollectingGpsData_HighQuality + ")");
        }

        private void GpsEvent(object sender, GpsDriverEventArgs e)
        {
            // Events that still arrive once the view is disposed are ignored.
            if (IsDisposed)
                return;

            if (e.GpsRecord == null)
                return;

            // Averaging and control updates are done through AppContext.SafeInvoke rather than
            // directly in the event handler.
            AppContext.SafeInvoke(() =>
                                    {
                                        _gpsAveraging.AddRecord(e.GpsRecord);
                                        UpdateWaitLabel();

                                        // Accept is created on the first collected record and only
                                        // once, so it can't ask for an estimate from an empty set.
                                        if (RightSoftButton == null)
                                            RightSoftButton = AddChild(new Button(Lang.SS_Common_Accept, ButtonType.SoftRight,
                                                                                  UIUtilities.LoadGlobalImage("Icons/Ok.png"), (a, b) =>
                                                                                                                                {
                                                                                                                                    Navigator.PopView();
                                                                                                                                    _closeAction(_gpsAveraging.GetBestEstimate());
                                                                                                                                }));

                                    });
        }

        protected override void Dispose(bool disposing)
        {
            if (IsDisposed)
                return;
            // Leaves the GPS on if it was already needed before this view opened.
            if (!_gpsAlreadyNeededAtStart)
                AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded = false;
            // Unsubscribing stops the driver from calling back into the disposed view.
            AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent -= GpsEvent;
            base.Dispose(disposing);
        }
    }
}
