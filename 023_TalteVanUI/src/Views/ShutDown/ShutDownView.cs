/*
 * Asks the user to confirm powering off. Choosing Ok starts the hardware power-off and then shows
 * a please-wait popup, while Cancel does nothing.
 */
using TalteVan.Localization;
using TalteVan.UI.Core;
using TalteVan.UI.FormsX;
using System;

namespace TalteVan.UI.Views.ShutDown
{
    public sealed class ShutDownView : MessageBox
    {

        public ShutDownView()
            : base(
                Lang.HH_Other_PowerOffConfirm, Lang.SS_Common_Confirmation,
                MessageBoxButtonType.Cancel, MessageBoxButtonType.Ok, delegate(object sender1, MessageBoxEventArgs e1)
                {
                   
                    if (e1.ButtonType == MessageBoxButtonType.Ok)
                    {
                        // Power-off is requested before the popup is pushed, and the popup is
                        // created with both button types set to None.
                        AppContext.HardwareManager.PowerOff();
                        View.Navigator.PushPopupView(new FormsX.MessageBox(Lang.HH_Other_ShuttingDown, Lang.HH_Other_PleaseWait, MessageBoxButtonType.None, MessageBoxButtonType.None));
                    }
                }
            )
        {
        }
    }
}
