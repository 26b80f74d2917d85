/*
 * Holds the application-wide objects (hardware manager, navigator, data collection model, desktop
 * and probe communicators) as static properties that Init creates once and DeInit disposes. It
 * routes system notifications and battery-level changes to the Navigator through its Invoke and
 * BeginInvoke. It also decides what a power press does: wake the device, refuse while GPS or
 * either communicator is busy, open the shutdown view on a long press, or sleep on a short press.
 * Init must run before any property is read, and the _initialized flag turns repeated Init or
 * DeInit calls into no-ops.
 */
using System;
using TalteVan.Framework;
using TalteVan.Framework.Communication.Desktop;
using TalteVan.Framework.Communication.Probe;
using TalteVan.Framework.Data;
using TalteVan.Framework.Device;
using TalteVan.Globals;
using TalteVan.Globals.Common;
using TalteVan.Localization;
using TalteVan.UI.SharedModels;
using TalteVan.UI.Views.ShutDown;

namespace TalteVan.UI.Core
{
    public static class AppContext
    {
        /// <summary>
        /// Set by Init and cleared by DeInit; PowerButtonPressed and queued battery checks read it
        /// to ignore work that arrives before setup or after teardown.
        /// </summary>
        private static bool _initialized;

        public static void Init()
        {
            if (_initialized)
            {
                return;
            }
            _initialized = true;

            // HardwareManager is created first because the communicators and the battery
            // subscription below all take its drivers.
            HardwareManager = new HardwareManager();
            FrameworkSettings.UpdateHandheldInfo(AppSettings.GetSettings);
            DataCollectionModel = new DataCollectionModel();
            Navigator = new Navigator();

            // Notifications raised anywhere through GlobalHardwareControl end up as Navigator
            // popups via ShowSystemMessage.
            GlobalHardwareControl.SystemNotificationEvent += ShowSystemMessage;
            DesktopCommunicator = new DesktopCommunicator(HardwareManager.CpuSpeedDriver, GlobalConstants.IsRunningOnDesktop);
            ProbeCommunicator = new ProbeCommunicator(new ProbeCommunicatorPlatformDependencies(HardwareManager.CpuSpeedDriver));
            // DeInit removes this subscription before any object is disposed.
            HardwareManager.PowerModuleAndGpsDriver.BatteryLevelChanged += BatteryLevelChanged;
        }

        public static Navigator Navigator
        {
            get;
            private set;
        }

        public static DesktopCommunicator DesktopCommunicator
        {
            get;
            private set;
        }

        public static ProbeCommunicator ProbeCommunicator
        {
            get;
            private set;
        }

        public static HardwareManager HardwareManager
        {
            get;
            private set;
        }

        public static DataCollectionModel DataCollectionModel
        {
            get;
            private set;
        }

        public static void PowerButtonPressed(bool isLongPress)
        {
            // Throws InvalidOperationException when called off the form's thread, because this
            // method pushes views and changes the sleep state.
            VerifyOnUIThread();
            if (!_initialized)
            {
                return;
            }
            // While asleep, any press only wakes the device and restores the GPS power setup; it
            // never leads to shutdown.
            if (GlobalHardwareControl.IsAsleep)
            {
                GlobalHardwareControl.IsAsleep = false;
                HardwareManager.PowerModuleAndGpsDriver.EnsureGpsPowerProperlyConfigured();
            }
            else
            {
                // Presses are ignored once power-off has started or when the shutdown view is
                // already on top, so a second one is never stacked.
                if (GlobalHardwareControl.IsPoweringOffGlobalIndicator || Navigator.TopView is ShutDownView)
                {
                    return;
                }
                // The device will not sleep or shut down while GPS is needed or either
                // communicator is active; the user is told to finish first.
                if (HardwareManager.PowerModuleAndGpsDriver.IsGpsNeeded ||
                    ProbeCommunicator.Mode != ProbeOperationMode.Off ||
                    DesktopCommunicator.Mode != DesktopCommunicatorMode.Off)
                {
                    GlobalHardwareControl.SendSystemNotification(Lang.HH_Other_FinishTheCurrentOperationToPowerOff);
                    return;
                }
                // A long press asks for confirmation through ShutDownView, while a short press
                // forces GPS power off and puts the device to sleep.
                if (isLongPress)
                {
                    Navigator.PushPopupView(new ShutDownView());
                }
                else
                {
                    HardwareManager.PowerModuleAndGpsDriver.ForceGpsPowerOff();
                    GlobalHardwareControl.IsAsleep = true;
                }
            }
        }

        public static void ShowSystemMessage(object sender, SystemNotificationEventArgs e)
        {
            var message = e.Message;
            // This one framework message arrives as fixed English text and is swapped for its
            // localized version only on an exact match; any other text is shown unchanged.
            if (message == "Probe disconnect detected. Please connect the probe securely and restart/redo the current operation if needed.")
            {
                message = Lang.HH_ProbeCommunication_ProbeDisconnectDetected;
            }

            SafeInvoke(() => Navigator.ShowPopupMessage(message, e.ExpectedDurationMs));
        }

        /// <summary>
        /// Hands the action to Navigator.Invoke, and does nothing while Navigator is null, for
        /// example before Init.
        /// </summary>
        public static void SafeInvoke(Action action)
        {
            Navigator?.Invoke(action);
        }

        /// <summary>
        /// Same as SafeInvoke but uses Navigator.BeginInvoke, and is likewise silent when Navigator
        /// is null.
        /// </summary>
        public static void SafeBeginInvoke(Action action)
        {
            Navigator?.BeginInvoke(action);
        }

        private static void BatteryLevelChanged(object sender, BatteryDriverEventArgs e)
        {
            // The check is queued, so DeInit may run before it executes; hence _initialized is
            // checked again inside.
            SafeBeginInvoke(() =>
            {
                if (!_initialized)
                {
                    return;
                }

                // Readings of 5000 mV or below are ignored. Above that, the reading is converted
                // with the battery type's MillivoltsToPercentFull, and a result of 0 or less
                // starts shutdown.
                if (e.Millivolts > 5000)
                {
                    if (AppSettings.BatteryType.MillivoltsToPercentFull(e.Millivolts, 8) <= 0)
                    {
                        // Only the first critical reading starts a power-off; later readings
                        // return here.
                        if (GlobalHardwareControl.IsPoweringOffGlobalIndicator)
                        {
                            return;
                        }
                        // The powering-off flag is set before the warning and PowerOff, so
                        // HandleKey and PowerButtonPressed ignore input from this point on.
                        GlobalHardwareControl.SetIsPoweringOff();
                        Navigator.PushPopupView(new FormsX.MessageBox(Lang.HH_Other_BatteryLevelCriticallyLowShuttingDown, Lang.SS_Common_Warning, FormsX.MessageBoxButtonType.None, FormsX.MessageBoxButtonType.None));
                        HardwareManager.PowerOff();
                    }
                }
            });
        }

        public static void VerifyOnUIThread()
        {
            // InvokeRequired true means the caller is on another thread; with no Navigator the
            // check is skipped.
            if (Navigator?.GetHostForm().InvokeRequired ?? false)
            {
                throw new InvalidOperationException();
            }
        }

        public static void DeInit()
        {
            if (!_initialized)
            {
                return;
            }
            _initialized = false;

            // Disposal order: the data model, then both communicators, then the navigator, and
            // HardwareManager last, after the communicators that were given its CpuSpeedDriver.
            HardwareManager.PowerModuleAndGpsDriver.BatteryLevelChanged -= BatteryLevelChanged;

            DataCollectionModel?.Dispose();
            ProbeCommunicator?.Dispose();
            DesktopCommunicator?.Dispose();
            Navigator?.Dispose();
            HardwareManager?.Dispose();
        }
    }
}
