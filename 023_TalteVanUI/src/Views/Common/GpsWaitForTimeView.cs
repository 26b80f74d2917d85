/*
 * Shows a wait screen until the GPS driver reports a time, then closes itself and passes that time
 * to the caller's callback. Cancel closes it and passes null instead. The constructor subscribes
 * to the driver's GPS event and sets IsGpsNeeded, and Dispose undoes both, so the driver is
 * released when the view goes away. In both close paths the view is popped before the callback
 * runs.
 */
using System;
using System.Drawing;
using TalteVan.Framework;
using TalteVan.Framework.Device;
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using TalteVan.UI.Tools;

namespace TalteVan.UI.Views.Common
{
    public class GpsWaitForTimeView : View
    {
        /// <summary>
        /// Receives the GPS time, or null when the user cancels. It is invoked after
        /// Navigator.PopView in each close path.
        /// </summary>
        private readonly Action<DateTime?> _closeAction;
        private Label _waitLabel;

        public GpsWaitForTimeView(Action<DateTime?> closeAction) : base(Lang.HH_Other_PleaseWait)
        {
            _closeAction = closeAction;
            Initialize();
            AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent += GpsEvent;
            // Dispose resets this flag to false and unsubscribes, so the two lines above must stay
            // paired with the two in Dispose.
            AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded = true;
        }

        private void Initialize()
        {
            AddChild(_waitLabel = new Label(new Rectangle(10, 44, Frame.Width - 20, Frame.Height - 34 - 34 - 20))
            {
                Text = Lang.HH_GpsWaitView_WaitingForGpsTime, 
                Font = Fonts.GetFont(FontStyle.Bold), 
                VerticalAlignment = VerticalAlignment.Top
            });

            LeftSoftButton = AddChild(new Button(Lang.SS_Common_Cancel, ButtonType.SoftLeft, UIUtilities.LoadGlobalImage("Icons/Cancel.png"), (a, b) =>
                                                                                                                                                   {
                                                                                                                                                       Navigator.PopView();
                                                                                                                                                       // Null tells the caller that no time was obtained.
                                                                                                                                                       _closeAction.Invoke(null);
                                                                                                                                                   }));
        }

        private void GpsEvent(object sender, GpsDriverEventArgs e)
        {
            // Events that arrive after disposal are dropped.
            if (IsDisposed) return;
            AppContext.SafeInvoke(delegate
                                  {
                                      // Events without a GpsTime are ignored. The first one
                                      // carrying a value pops the view and passes that time on,
                                      // through a second SafeInvoke queued from the first.
                                      if (e.GpsTime.HasValue)
                                          AppContext.SafeInvoke(() =>
                                                                {
                                                                    Navigator.PopView();
                                                                    _closeAction.Invoke(e.GpsTime);
                                                                });
                                  });
        }

        protected override void Dispose(bool disposing)
        {
            // The guard keeps a repeated Dispose from touching the driver a second time.
            if (IsDisposed) return;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded = false;
            AppContext.HardwareManager.PowerModuleAndGpsDriver.GpsEvent -= GpsEvent;
            base.Dispose(disposing);
        }
    }
}
