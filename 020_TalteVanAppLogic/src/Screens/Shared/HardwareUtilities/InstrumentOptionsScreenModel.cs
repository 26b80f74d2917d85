/*
 * Reads and changes instrument options over a YcpMaster line protocol: whether the NMEA option is
 * installed, which GPS mode is set, and the RTK base serial number. EnableDisableControls parses
 * the session info on the thread pool and updates the fields. The constructor starts it without
 * awaiting, so the first values arrive asynchronously. ApplyOption and SendCommand follow the same
 * pattern: drain pending lines, write a command, then scan the replies for "ok". Dispose runs the
 * finished callback once.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using CALDAREX.Systems.Taltevan;
using CALDAREX.Ycp;
using TalteVan.AppLogic.Screens.Controls;
using TalteVan.Framework.HardwareDriver.C4Lib;
using TalteVan.Framework.HardwareDriver.Connection;
using TalteVan.Framework.UI.InputFields.Text;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;
using TalteVan.Localization;
using TalteVan.Globals.Persistence;

namespace TalteVan.AppLogic.Screens.Shared.HardwareUtilities
{
    public sealed class InstrumentOptionsScreenModel : ScreenModelBase, IDisposable
    {
        private readonly YcpMaster _ycpMaster;
        private readonly Action _finishedCallback;
        private bool _isNmeaSelected;
        public BusyStatusModel BusyStatus { get; } = new BusyStatusModel();

        public StringTextField EnableNmea { get; } = new StringTextField(Lang.HardwareUtilities_InstrumentOptions_NmeaOption, 8, 8);

        private bool _isTalteVanRtkSelected;
        public StringTextField TalteVanRtkBaseSerialNumber { get; } = new StringTextField(Lang.HardwareUtilities_ConfigureGps_TalteVanRtkBaseSerialNumber, 0, 20);

        private bool _isDisposed;

        public InstrumentOptionsScreenModel(YcpMaster ycpMaster, Action finishedCallback) :
            base(Lang.HardwareUtilities_InstrumentOptions_Title)
        {
            _ycpMaster = ycpMaster;
            _finishedCallback = finishedCallback;

            EnableDisableControls();
        }

        public bool IsNmeaSelected
        {
            get => _isNmeaSelected;
            private set => SetProperty(ref _isNmeaSelected, value);
        }

        public bool IsTalteVanRtkSelected
        {
            get => _isTalteVanRtkSelected;
            private set => SetProperty(ref _isTalteVanRtkSelected, value);
        }

        /// <summary>
        /// A missing enableNmea entry reads as disabled. A missing gpsType becomes -1, which
        /// matches neither mode, so both flags end false. Any exception, including a null nested
        /// property bag, shows a communication error and clears the GPS state.
        /// </summary>
        public async Task EnableDisableControls()
        {
            using var block = new UIBlockingOperation(BusyStatus, Lang.Common_PleaseWait);

            try
            {
                bool enableNmea = false;
                int gpsType = (int)GpsMode.None;
                string? baseSerial = null;

                await Task.Run(() =>
                {
                    PropertyBag pb = C4Helper.ParseAdcpRawSessionInfo(_ycpMaster);
                    PropertyBag info = pb.GetPropertyBag("SensorConfiguration")!.GetPropertyBag("Info")!;

                    PropertyBag applicationOptions = info.GetPropertyBag("applicationOptions")!;
                    enableNmea = applicationOptions.GetInt("enableNmea", 0) != 0;

                    PropertyBag gpsInfo = info.GetPropertyBag("gpsInfo")!;
                    gpsType = gpsInfo.GetInt("gpsType", -1);
                    baseSerial = gpsInfo.GetString("baseSerial", null);
                });

                // When the option is already installed, the field shows a note instead of a code
                // and is locked.
                if (enableNmea)
                {
                    EnableNmea.Text = Lang.HardwareUtilities_InstrumentOptions_AlreadyEnabled;
                    EnableNmea.IsEnabled = false;
                }
                else
                {
                    EnableNmea.Text = "";
                    EnableNmea.IsEnabled = true;
                }

                IsNmeaSelected = (GpsMode)gpsType is GpsMode.Nmea;
                IsTalteVanRtkSelected = (GpsMode)gpsType is GpsMode.TalteVanRtk;

                TalteVanRtkBaseSerialNumber.SetNativeValue(baseSerial.EmptyToNull());
            }
            catch (Exception)
            {
                EnableNmea.Text = Lang.Common_CommunicationError;
                EnableNmea.IsEnabled = false;

                IsNmeaSelected = false;
                IsTalteVanRtkSelected = false;
                TalteVanRtkBaseSerialNumber.SetNativeValue(null);
            }
        }

        public async Task<string> ApplyOption(string optionName, string optionCode)
        {
            bool success = false;

            using var block = new UIBlockingOperation(BusyStatus, Lang.Common_PleaseWait);
            try
            {
                await Task.Run(() =>
                {
                    // Drains lines already waiting, reading with zero timeout until nothing comes
                    // back, so stale output is not taken as the reply.
                    do { } while (!_ycpMaster.ReadLineOrNull(0).IsNullOrEmpty());

                    _ycpMaster.WriteLine("installoption " + optionName + "=" + optionCode + ";");

                    // Always reads ten lines at 200 ms each, up to about two seconds. It succeeds
                    // if any trimmed line equals "ok" in any case; an "ok" does not end the wait.
                    for (int i = 0; i < 10; i++)
                    {
                        string? s = _ycpMaster.ReadLineOrNull(200);
                        if (!string.IsNullOrEmpty(s))
                            success |= s!.Trim().Equals("ok", StringComparison.OrdinalIgnoreCase);
                    }

                    return;
                });
            }
            catch (Exception)
            {
                // A communication failure returns early without refreshing the controls.
                EnableNmea.Text = Lang.Common_CommunicationError;
                EnableNmea.IsEnabled = false;

                return Lang.Common_CommunicationError;
            }

            // The controls are refreshed even when no "ok" arrived, so the fields show the state
            // the instrument reports.
            await EnableDisableControls();
            return success ? Lang.Common_OperationCompletedSuccessfully : Lang.Common_OperationFailed;
        }

        public async Task ConfigureGps(bool isTalteVanRtk)
        {
            await SendCommand("gps init " + (isTalteVanRtk ? "rtk" : "nmea"));
        }

        /// <summary>
        /// The first attempt's failure is only written to the console. After a 4 second pause a
        /// second attempt runs, and its failure propagates to the caller.
        /// </summary>
        public async Task PairTalteVanRtkBase(string baseSerialNumber)
        {
            bool success = false;

            try
            {
                await SendCommand("gps init base " + baseSerialNumber);
                success = true;
            }
            catch (Exception x)
            {
                Console.WriteLine(x);
            }

            if (!success)
            {
                await Task.Delay(4000);
                await SendCommand("gps init base " + baseSerialNumber);
            }
        }

        public async Task RemovePairingTalteVanRtkBase()
        {
            // The base command with no serial number is sent to remove the pairing.
            await SendCommand("gps init base");
        }

        /// <summary>
        /// Waits for up to 50 reads at 200 ms each, about ten seconds, and stops at the first "ok"
        /// or at a line starting with "error". Blank reads are skipped but still use up a read.
        /// Afterwards ten 100 ms reads discard trailing output so it does not reach the next
        /// command. Throws IOException unless "ok" arrived.
        /// </summary>
        private async Task SendCommand(string command)
        {
            bool success = false;

            await Task.Run(() =>
            {
                do { } while (!_ycpMaster.ReadLineOrNull(0).IsNullOrEmpty());

                _ycpMaster.WriteLine(command);

                for (int i = 0; i < 50; i++)
                {
                    string? s = _ycpMaster.ReadLineOrNull(200);

                    if (s.IsNullOrEmpty()) continue;
                    if (s!.Trim().Equals("ok", StringComparison.OrdinalIgnoreCase))
                    {
                        success = true;
                        break;
                    }

                    if (s.Trim().StartsWith("error", StringComparison.OrdinalIgnoreCase)) break;
                }

                for (int i = 0; i < 10; i++) _ycpMaster.ReadLineOrNull(100);

                return;
            });

            if (!success) throw new IOException(Lang.Common_OperationFailed);
        }

        /// <summary>
        /// Only the first call runs the finished callback.
        /// </summary>
        public void Dispose()
        {
            if (_isDisposed) return;
            _isDisposed = true;
            _finishedCallback?.Invoke();
        }
    }
}
