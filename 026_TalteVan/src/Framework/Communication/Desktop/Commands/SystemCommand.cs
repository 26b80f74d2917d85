/*
 * Handles SYSCMD requests from the desktop link. A shared ten-second rate limit applies first,
 * then the first parameter picks admin mode, diagnostics, ProbeDirect or board test, and the
 * remaining parameters go to that handler. Admin mode is a challenge-response exchange:
 * GETCHALLENGE creates and stores a random challenge valid for 30 minutes, and a later hex
 * response is checked as an RSA SHA-1 signature over it with an embedded public key. The static
 * fields hold this state for the whole process, across every communicator.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using TalteVan.Globals;

namespace TalteVan.Framework.Communication.Desktop.Commands
{
    public static class SystemCommand
    {
        /// <summary>
        /// Time of the latest SYSCMD; the default MinValue lets the first call through.
        /// </summary>
        private static DateTime _lastSystemCommandTime;
        /// <summary>
        /// Challenge text most recently issued; it is only checked while its validity time lies in
        /// the future.
        /// </summary>
        private static string _adminModeChallenge;
        /// <summary>
        /// End of the challenge's validity. MinValue means no usable challenge, so a response sent
        /// before any GETCHALLENGE fails.
        /// </summary>
        private static DateTime _adminModeChallengeValidity;

        public static void ProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            if (_lastSystemCommandTime.AddSeconds(10) > DateTime.UtcNow)
                throw new ArgumentException("Please wait 10 seconds between system commands");

            // The time is stored before the parameters are validated, so even a rejected command
            // starts the ten-second wait.
            _lastSystemCommandTime = DateTime.UtcNow;

            // validate parameters
            if (parameters.Length < 1)
                throw new ArgumentException("Invalid parameters");

            var type = GlobalUtilities.ToUpperInvariant(parameters[0]);
            // Handlers receive only the parameters after the subcommand; for example, SYSCMD
            // DIAGNOSTICS ON passes [ON].
            var tempParams = parameters.Skip(1).ToArray();

            switch (type)
            {
                case "ADMINMODE":
                    AdminModeProcessCommand(communicator, tempParams);
                    return;

                case "DIAGNOSTICS":
                    DiagnosticsProcessCommand(communicator, tempParams);
                    return;

                case "PROBEDIRECT":
                    ProbeDirectProcessCommand(communicator, tempParams);
                    return;

                case "BOARDTEST":
                    BoardTestProcessCommand(communicator, tempParams);
                    return;
            }

            // Reached only when the subcommand matched no case.
            throw new ArgumentException("Invalid parameters");
        }

        private static void AdminModeValidateChallengeResponse(string challenge, string response)
        {
            try
            {
                // Decodes the response as hex pairs, so "0aFF" becomes {0x0A, 0xFF}. An odd
                // trailing character is ignored, and non-hex text throws, which the catch below
                // maps to the common error.
                var responseData = Enumerable.Range(0, response.Length / 2).Select(x => Convert.ToByte(response.Substring(x * 2, 2), 16)).ToArray();

                using (var csp = new RSACryptoServiceProvider(1024) {PersistKeyInCsp = false})
                {
                    csp.ImportParameters(new RSAParameters
                    {
                        Exponent = Convert.FromBase64String("AQAB"),
                        Modulus = Convert.FromBase64String("t0jMW8gk3A50A2Fgt5iuVIVrfy99bhZB3cjLQdXbQe2htiZl79tJYrgvCcb2NWSHTowKjMwM2jhqiAf14nKI715xdHqgMKk/+elVkzD7oUVm7i07mGHcevek4hZIbB58HjiQ97Kfuye0AcdiOcrs+49Kku1hVHkL/aco7rZqd+s=")
                    });

                    // Checks responseData as a signature over the SHA-1 hash of the challenge's
                    // ASCII bytes.
                    if (!csp.VerifyHash(new SHA1Managed().ComputeHash(Encoding.ASCII.GetBytes(challenge)), CryptoConfig.MapNameToOID("SHA1"), responseData))
                        throw new Exception();
                }
            }
            catch
            {
                // Every failure, whether bad hex, a key error or a mismatch, is reported with the
                // same message.
                throw new ArgumentException("Challenge response not valid");
            }
        }

        private static int NextRandom(RandomNumberGenerator random, int maxExclusive)
        {
            var data = new byte[4];
            random.GetBytes(data);
            // Takes four random bytes as an unsigned value modulo the limit; for example, 50 with
            // the 24-letter alphabet gives 50 % 24 = 2, which is 'C'.
            return (int)(BitConverter.ToUInt32(data, 0) % (uint)maxExclusive);
        }

        private static void AdminModeProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            if (parameters.Length > 1)
                throw new ArgumentException("Invalid parameters");

            if (parameters.Any())
            {
                var mode = parameters[0];
                if (string.Equals(mode, "OFF", StringComparison.OrdinalIgnoreCase))
                {
                    communicator.IsAdminModeOn = false;
                }
                else if (string.Equals(mode, "GETCHALLENGE", StringComparison.OrdinalIgnoreCase))
                {
                    // A new challenge is made only when fewer than five minutes of validity
                    // remain, so repeated requests within about 25 minutes return the same one.
                    if (_adminModeChallengeValidity < DateTime.UtcNow.AddMinutes(5))
                    {
                        var random = new RNGCryptoServiceProvider();
                        _adminModeChallenge = "АМ_" + FrameworkSettings.GetHandheldInfo().SerialNumber +
                                              "_" + "ABCDEFGHJKLMNPQRSTUVWXYZ"[NextRandom(random, "ABCDEFGHJKLMNPQRSTUVWXYZ".Length)] + DateTime.UtcNow.Millisecond.ToString(NumberFormatInfo.InvariantInfo) +
                                              "ABCDEFGHJKLMNPQRSTUVWXYZ"[NextRandom(random, "ABCDEFGHJKLMNPQRSTUVWXYZ".Length)] + NextRandom(random, int.MaxValue).ToString(NumberFormatInfo.InvariantInfo) +
                                              "ABCDEFGHJKLMNPQRSTUVWXYZ"[NextRandom(random, "ABCDEFGHJKLMNPQRSTUVWXYZ".Length)];
                        _adminModeChallengeValidity = DateTime.UtcNow.AddMinutes(30);
                    }

                    // Replies with the challenge only, without the ON/OFF state.
                    communicator.SendResponse("CHALLENGE", _adminModeChallenge);
                    return;
                }
                else
                {
                    // Any other text counts as a response and needs an unexpired challenge.
                    if (_adminModeChallengeValidity < DateTime.UtcNow)
                        throw new ArgumentException("Challenge response not valid");
                    AdminModeValidateChallengeResponse(_adminModeChallenge, parameters[0]);
                    // Ends the challenge after one success, so the same response fails next time
                    // and GETCHALLENGE makes a fresh one.
                    _adminModeChallengeValidity = DateTime.MinValue;
                    communicator.IsAdminModeOn = true;
                }
            }

            // Reached after OFF, after a valid response, or with no parameter, which only queries
            // the state.
            communicator.SendResponse(communicator.IsAdminModeOn ? "ON" : "OFF");
        }

        private static void DiagnosticsProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            if (parameters.Length > 1)
                throw new ArgumentException("Invalid parameters");

            if (parameters.Any())
            {
                // With no parameter the diagnostics state is just reported.
                switch (parameters[0].ToUpperInvariant())
                {
                    case "ON":
                        FrameworkSettings.EnableDiagnostics = true;
                        break;

                    case "OFF":
                        FrameworkSettings.EnableDiagnostics = false;
                        break;

                    default:
                        throw new ArgumentException("Invalid parameter");
                }
            }

            communicator.SendResponse(FrameworkSettings.EnableDiagnostics ? "ON" : "OFF");
        }

        private static void ProbeDirectProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            // validate parameters
            if (parameters.Any())
                throw new ArgumentException("Invalid parameters");

            // The reply goes out while the communicator is still in its current mode.
            communicator.SendResponse("DONE");

            // turn ProbeDirect on
            if (communicator.Mode != DesktopCommunicatorMode.Off)
                communicator.Mode = DesktopCommunicatorMode.BluetoothToProbeDirectOn;

            GlobalHardwareControl.SendSystemNotification("ProbeDirect is now ON");
        }

        private static void BoardTestProcessCommand(DesktopCommunicator communicator, string[] parameters)
        {
            // validate parameters
            if (parameters.Any())
                throw new ArgumentException("Invalid parameters");

            communicator.SendResponse("DONE");

            GlobalHardwareControl.SendSystemNotification("Starting BoardTest application", 10000);
            // The flag is set before the pause and close, so it is in place when the application
            // shuts down.
            FrameworkSettings.RunBoardTestOnClose = true;
            System.Threading.Thread.Sleep(2000);
            GlobalUtilities.CloseApplication();
        }
    }
}
