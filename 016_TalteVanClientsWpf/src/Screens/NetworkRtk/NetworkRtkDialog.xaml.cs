/*
 * Code-behind for a dialog that downloads an NTRIP caster's source table, lists its data streams
 * and streams corrections from a chosen mount point through the NtripClient held by the connection
 * model's driver. Get Streams copies the validated host, port and username plus the password box
 * into that client, resolves the host to an IPv4 endpoint and fetches the table; when a GPS fix
 * under 30 minutes old exists, it sorts the streams nearest first. Start awaits the client for the
 * whole session, while Stop only sets the client's stop flag and a status. Saved caster logins
 * live in the view model's list, with passwords AES-encrypted under a key hashed from the user and
 * machine names, and each add, delete or move calls SaveSettings.
 */
using TalteVan.AppLogic;
using TalteVan.AppLogic.Ntrip;
using TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection;
using TalteVan.Clients.Wpf.Controls;
using TalteVan.Clients.Wpf.Controls.SmartDialog;
using TalteVan.Framework.UI.InputFields;
using TalteVan.Globals;
using TalteVan.Localization;
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Input;
using System.Collections.Generic;
using Geodesy;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Globalization;

namespace TalteVan.Clients.Wpf.Screens.NetworkRtk
{
    public partial class NetworkRtkDialog
    {
        #region Properties

        /// <summary>
        /// Holds the most recently downloaded table, replaced on each successful fetch; its
        /// DataStreams list may be replaced by a distance-sorted copy.
        /// </summary>
        public SourceTable NtripSourceTable { get; set; } = new SourceTable();

        #endregion

        #region Initialization

        /// <summary>
        /// The send-GGA checkbox appears when beta options are requested or the app setting is on,
        /// while the mount point count appears only with beta options. MyNtripClient is the
        /// driver's own client, so every setting written here reaches that same object.
        /// </summary>
        public NetworkRtkDialog(NetworkRtkConnectionModel networkRtkConnectionModel, bool isBetaOptionsVisible = false)
        {
            InitializeComponent();
            NetworkRtkConnectionModel = networkRtkConnectionModel;
            MyNtripClient = NetworkRtkConnectionModel.NetworkRtkConnectionDriver.NtripClient;

            ViewModel = new NetworkRtkDialogModel
            {
                IsSendGgaCheckboxVisible = isBetaOptionsVisible || AppLogicSettings.NetworkRtkSendGga,
                IsMountPointCountVisible = isBetaOptionsVisible
            };
        }

        #endregion

        #region Properties

        public NetworkRtkConnectionModel NetworkRtkConnectionModel { get; set; }
        public NtripClient MyNtripClient { get; set; }

        #endregion

        #region Events

        private async void GetStreams_OnClick(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returns only when validation fails and also supplies a message; a failure
                // without a message carries on and reads the LastValidation values below.
                if (!ViewModel.Validate() && ViewModel.LastContextValidationErrorMessage != null)
                {
                    await WpfUtilities.ShowErrorMessageBox(this, ViewModel.LastContextValidationErrorMessage);
                    return;
                }

                // The button stays disabled for the whole fetch; each later exit path, including
                // every catch, turns it back on.
                ViewModel.IsGetStreamsButtonEnabled = false;
                ViewModel.SelectedDataStreamIndex = -1;
                ViewModel.DataStreams.Clear();
                // Clears the flag that Stop_OnClick sets to true.
                MyNtripClient.StopNtrip = false;
                MyNtripClient.CasterHost = ViewModel.CasterHost.LastValidation.Value;
                MyNtripClient.CasterPort = ViewModel.CasterPort.LastValidation.Value;
                MyNtripClient.CasterUserName = ViewModel.CasterUsername.LastValidation.Value;
                MyNtripClient.CasterPassword = _txtPassword.Password;
            }
            catch (Exception exception) when (PlatformUtilities.IsCommonException(exception))
            {
                // A common exception while copying the settings re-enables the button and ends
                // silently, with nothing logged.
                ViewModel.IsGetStreamsButtonEnabled = true;
                return;
            }

            try
            {
                var ipAddresses = await Dns.GetHostAddressesAsync(MyNtripClient.CasterHost);
                var i = 0;
                var ipV6AddressExists = false;
                // Skips leading non-IPv4 addresses and logs each one, leaving i at the first IPv4
                // address. For example, an IPv6 address followed by an IPv4 one logs one warning
                // and uses index 1.
                while (ipAddresses.Length > i && ipAddresses[i].AddressFamily != AddressFamily.InterNetwork)
                {
                    AddToLog($"{Lang.NetworkRtk_IpV6ProtocolNotSupported} ({ipAddresses[i]})");
                    if (ipAddresses[i].AddressFamily == AddressFamily.InterNetworkV6)
                    {
                        ipV6AddressExists = true;
                    }
                    i++;
                }

                // Reached when the loop ran past the end having seen IPv6. If the array was empty,
                // or held only other families, ipAddresses[i] below throws instead and the catch
                // logs host not found.
                if (ipAddresses.Length <= i && ipV6AddressExists)
                {
                    AddToLog(Lang.NetworkRtk_IpV6ProtocolNotSupported + ". " + Lang.NetworkRtk_UseIpV4Address + ".");
                    ViewModel.IsGetStreamsButtonEnabled = true;
                    return;
                }

                MyNtripClient.CasterIpEndPoint = new IPEndPoint(ipAddresses[i], MyNtripClient.CasterPort);
            }
            catch (Exception)
            {
                AddToLog(Lang.NetworkRtk_HostAddressNotFound);
                ViewModel.IsGetStreamsButtonEnabled = true;
                return;
            }

            try
            {
                // The resolved address is added in brackets only when the user typed a host name;
                // a literal IP matches its own string form and adds nothing.
                var extraIpInfo = MyNtripClient.CasterHost == MyNtripClient.CasterIpEndPoint.Address.ToString()
                    ? ""
                    : $"({MyNtripClient.CasterIpEndPoint.Address})";

                AddToLog(Lang.NetworkRtk_AttemptingToRetrieveSourceTableFrom + " " + MyNtripClient.CasterHost + " " + extraIpInfo);
                // ConfigureAwait(true) resumes on the UI thread, which the view model and log
                // updates below need.
                NtripSourceTable = await MyNtripClient.GetSourceTableAsync().ConfigureAwait(true);
            }
            catch (TimeoutException)
            {
                AddToLog(Lang.NetworkRtk_TimeoutWhileWaitingForSourceTable + ". " + Lang.NetworkRtk_CheckHostnamePortFirewallVpn + ".");
                ViewModel.IsGetStreamsButtonEnabled = true;
                return;
            }
            catch (SocketException ex)
            {
                AddToLog(Lang.NetworkRtk_ConnectionFailed + ": " + ex.Message);
                ViewModel.IsGetStreamsButtonEnabled = true;
                return;
            }
            catch (Exception ex)
            {
                AddToLog(Lang.NetworkRtk_ErrorRetrievingSourceTable);
                AddToLog("Exception: " + ex.Message);
                ViewModel.IsGetStreamsButtonEnabled = true;
                return;
            }

            AddToLog(Lang.NetworkRtk_DownloadComplete);
            ViewModel.DataStreams.Clear();
            // A null table is taken as a login problem and logged with a hint to check the
            // username and password.
            if (NtripSourceTable != null)
            {
                // Add distance calculations
                var connectionDriver = AppLogicContext.Connection.ConnectionDriver;
                // Distances are computed only when a fix exists and its time is within 30 minutes
                // of UtcNow. For example, a fix stamped 12:00 UTC is used until 12:30 UTC;
                // otherwise streams keep source-table order.
                if (connectionDriver != null && connectionDriver.GetLastGpsLocation(out DateTime locationTime, out double lat, out double lon) && locationTime.AddMinutes(30) > DateTime.UtcNow)
                {
                    var calc = new GeodeticCalculator(Ellipsoid.WGS84);
                    for (int i = 0; i < NtripSourceTable.DataStreams.Count; i++)
                    {
                        // The element is read, changed and written back by index, so the new
                        // distance ends up in the list even if the element type is a struct.
                        var dataStream = NtripSourceTable.DataStreams[i];
                        var instrumentLocation = new GlobalCoordinates(lat, lon);
                        var mountPointLocation = new GlobalCoordinates(dataStream.Latitude, dataStream.Longitude);
                        // Geodesic distance on the WGS84 ellipsoid between the instrument fix and
                        // the mount point's listed coordinates.
                        dataStream.DistanceFromCurrentLocation = calc.CalculateGeodeticCurve(instrumentLocation, mountPointLocation).EllipsoidalDistance;
                        NtripSourceTable.DataStreams[i] = dataStream;
                    }

                    // OrderBy is a stable sort, so streams at equal distance keep their
                    // source-table order.
                    NtripSourceTable.DataStreams = NtripSourceTable.DataStreams.OrderBy(s => s.DistanceFromCurrentLocation).ToList();
                }

                foreach (var dataStream in NtripSourceTable.DataStreams)
                {
                    ViewModel.DataStreams.Add(dataStream);
                }

                ViewModel.DataStreamCount = ViewModel.DataStreams.Count;
            }
            else
            {
                AddToLog(Lang.NetworkRtk_NoDataReturnedCheckUsernameAndPassword);
            }

            ViewModel.IsGetStreamsButtonEnabled = true;
        }

        private async void Start_OnClick(object sender, RoutedEventArgs e)
        {
            if (!ViewModel.Validate() && ViewModel.LastContextValidationErrorMessage != null)
            {
                await WpfUtilities.ShowErrorMessageBox(this, ViewModel.LastContextValidationErrorMessage);
                return;
            }

            // Only Stop is usable while a session runs; the finally block restores the idle button
            // states.
            ViewModel.IsStartButtonEnabled = false;
            ViewModel.IsGetStreamsButtonEnabled = false;
            ViewModel.IsStopButtonEnabled = true;

            MyNtripClient.IsConnectionUnauthorized = false;
            MyNtripClient.StopNtrip = false;
            // The mount point comes from the row selected in the list that GetStreams_OnClick
            // fills.
            MyNtripClient.CasterMountPoint = ViewModel.DataStreams[ViewModel.SelectedDataStreamIndex].MountPoint;
            MyNtripClient.SendGgaMessage = ViewModel.SendGgaMessage.LastValidation.Value;
            AppLogicContext.NetworkRtkConnection.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Connecting);

            try
            {
                MyNtripClient.CasterHost = ViewModel.CasterHost.LastValidation.Value;
                MyNtripClient.CasterPort = ViewModel.CasterPort.LastValidation.Value;
                MyNtripClient.CasterUserName = ViewModel.CasterUsername.LastValidation.Value;
                MyNtripClient.CasterPassword = _txtPassword.Password;

                // Unlike Get Streams, this takes the first resolved address whatever its family.
                var ipAddresses = await Dns.GetHostAddressesAsync(MyNtripClient.CasterHost);
                MyNtripClient.CasterIpEndPoint = new IPEndPoint(ipAddresses[0], MyNtripClient.CasterPort);
                var mountPoint = ViewModel.DataStreams[ViewModel.SelectedDataStreamIndex].MountPoint;
                AddToLog(Lang.NetworkRtk_ConnectingToMountPoint + ": " + mountPoint);
                // Awaited for the whole session. Stop_OnClick sets StopNtrip on this same client
                // while it runs, and the lines after it run once the call completes.
                await MyNtripClient.StartNtripAsync(mountPoint, true).ConfigureAwait(true);
                NetworkRtkConnectionModel.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected);

                // The flag was reset before connecting, so a true value here comes from this
                // session.
                if (MyNtripClient.IsConnectionUnauthorized)
                {
                    AddToLog(Lang.NetworkRtk_Error401Unauthorized + " - " + Lang.NetworkRtk_PleaseEnterProperCredentials);
                }

                AddToLog(Lang.NetworkRtk_DisconnectedFromMountPoint + " " + mountPoint);
            }
            catch (TimeoutException)
            {
                AddToLog(Lang.NetworkRtk_TimeoutWhileWaitingForCorrectionData + ". " + Lang.NetworkRtk_DisconnectedFromMountPoint + ".");
                return;
            }
            catch (SocketException ex)
            {
                AddToLog(Lang.NetworkRtk_ConnectionFailed + ": " + ex.Message);
                return;
            }
            catch (Exception exception)
            {
                // Only common exceptions are shown in a message box; any other is dropped, and the
                // finally block still runs.
                if (PlatformUtilities.IsCommonException(exception))
                {
                    await WpfUtilities.ShowErrorMessageBox(Window.GetWindow(this), exception);
                }

                return;
            }
            finally
            {
                // Runs on every exit from the try, including the catch returns, so status and
                // buttons always go back to idle.
                NetworkRtkConnectionModel.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected);
                ViewModel.IsStartButtonEnabled = true;
                ViewModel.IsGetStreamsButtonEnabled = true;
                ViewModel.IsStopButtonEnabled = false;
            }
        }

        /// <summary>
        /// The log text lives in the connection model. Removing the handler before adding it keeps
        /// exactly one subscription, however often this runs, so the box scrolls to the end once
        /// per change.
        /// </summary>
        private void AddToLog(string message)
        {
            NetworkRtkConnectionModel.AddToLog(message);
            _textBoxLog.TextChanged -= _textBoxLog_TextChanged;
            _textBoxLog.TextChanged += _textBoxLog_TextChanged;
        }

        /// <summary>
        /// Does not wait for the session to end; Start_OnClick's finally re-enables the buttons
        /// when the awaited call returns.
        /// </summary>
        private void Stop_OnClick(object sender, RoutedEventArgs e)
        {
            ViewModel.IsStopButtonEnabled = false;
            MyNtripClient.StopNtrip = true;
            AppLogicContext.NetworkRtkConnection.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnecting);
        }

        private void _textBoxLog_TextChanged(object sender, System.Windows.Controls.TextChangedEventArgs e)
        {
            _textBoxLog.ScrollToEnd();
        }

        private async void AddCasterLoginInfo_OnClick(object sender, RoutedEventArgs e)
        {
            // Here any validation failure stops the save; the message box appears only when there
            // is a message.
            if (!ViewModel.Validate())
            {
                if (ViewModel.LastContextValidationErrorMessage != null)
                {
                    await WpfUtilities.ShowErrorMessageBox(this, ViewModel.LastContextValidationErrorMessage);
                }

                return;
            }

            try
            {
                // The display name starts as the host. The username is read from the text box
                // rather than from LastValidation, and an empty password is stored as null by
                // EncryptPassword.
                var info = new CasterLoginInfo
                {
                    DisplayName = ViewModel.CasterHost.LastValidation.Value,
                    CasterHost = ViewModel.CasterHost.LastValidation.Value,
                    CasterPort = ViewModel.CasterPort.LastValidation.Value,
                    CasterUserName = _usernameValidatedTextBox.TextBox?.Text ?? "",
                    CasterPassword = EncryptPassword(_txtPassword?.Password ?? "")
                };

                var i = 0;
                // Appends a counter until the name is unused. For example, with "host" and
                // "host-1" already saved, i goes to 1 and then 2, giving "host-2".
                while (ViewModel.SavedCasterLoginInfos.Any(a => a.DisplayName == info.DisplayName))
                {
                    i++;
                    info.DisplayName = $"{info.CasterHost}-{i}";
                }

                ViewModel.SavedCasterLoginInfos.Add(info);
                ViewModel.SaveSettings();
            }
            catch (Exception ex) when (PlatformUtilities.IsCommonException(ex))
            { }
        }

        /// <summary>
        /// Fills the fields from every saved entry whose display name matches the selection. If
        /// decryption throws, for example for an entry saved under another user or machine name and
        /// so another key, the password box is left empty.
        /// </summary>
        private void LoadCasterLoginInfo_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SelectedCasterLoginInfo != null)
            {
                foreach (var item in ViewModel.SavedCasterLoginInfos)
                {
                    if (item.DisplayName == ViewModel.SelectedCasterLoginInfo)
                    {
                        ViewModel.CasterHost.Text = item.CasterHost;
                        ViewModel.CasterPort.Text = item.CasterPort.ToString();
                        ViewModel.CasterUsername.Text = item.CasterUserName;
                        try
                        {
                            _txtPassword.Password = DecryptPassword(item.CasterPassword);
                        }
                        catch
                        {
                            _txtPassword.Password = "";
                        }
                    }
                }
            }
        }

        private void _casterLoginInfosListView_OnMouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            LoadCasterLoginInfo_OnClick(sender, e);
        }

        private async void DeleteCasterLoginInfo_OnClick(object sender, RoutedEventArgs e)
        {
            var answer = await Controls.MessageBox.MessageBoxEx.ShowAsync(this, Lang.Common_AreYouSure, Lang.NetworkRtk_DeleteHost);
            if (answer.ButtonText != Lang.Common_Yes) return;
            if (ViewModel.SelectedCasterLoginInfo != null)
            {
                // Single needs exactly one entry with the selected name, which the numbering in
                // AddCasterLoginInfo_OnClick keeps for entries added there.
                ViewModel.SavedCasterLoginInfos.Remove(ViewModel.SavedCasterLoginInfos.Single(i => i.DisplayName == ViewModel.SelectedCasterLoginInfo));
            }

            ViewModel.SaveSettings();
        }

        private void MoveUp_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SelectedCasterLoginInfo != null)
            {
                // An entry already at the top stays put; settings are saved whether or not
                // anything moved.
                var index = ViewModel.SavedCasterLoginInfos.IndexOf(ViewModel.SavedCasterLoginInfos.Single(i => i.DisplayName == ViewModel.SelectedCasterLoginInfo));
                if (index > 0)
                {
                    ViewModel.SavedCasterLoginInfos.Move(index, index - 1);
                }
            }

            ViewModel.SaveSettings();
        }

        private void MoveDown_OnClick(object sender, RoutedEventArgs e)
        {
            if (ViewModel.SelectedCasterLoginInfo != null)
            {
                // An entry already at the bottom stays put; as with Move Up, settings are saved
                // regardless.
                var index = ViewModel.SavedCasterLoginInfos.IndexOf(ViewModel.SavedCasterLoginInfos.Single(i => i.DisplayName == ViewModel.SelectedCasterLoginInfo));
                if (index < ViewModel.SavedCasterLoginInfos.Count - 1)
                {
                    ViewModel.SavedCasterLoginInfos.Move(index, index + 1);
                }
            }

            ViewModel.SaveSettings();
        }

        /// <summary>
        /// Returns lowercase hex of the IV followed by the ciphertext, two characters per byte.
        /// Aes.Create picks a random IV and uses CBC with PKCS7 padding by default, so a 5-byte
        /// password gives 16 IV bytes plus one 16-byte block, 64 hex characters in all. Empty input
        /// yields null.
        /// </summary>
        private static string EncryptPassword(string password)
        {
            if (string.IsNullOrEmpty(password)) return null;

            using (var aes = Aes.Create())
            {
                aes.Key = GetUniqueUserKey();
                using (var ms = new MemoryStream())
                {
                    ms.Write(aes.IV, 0, aes.IV.Length);
                    // Disposing the CryptoStream before ms.ToArray writes out the final padded
                    // block.
                    using (var cs = new CryptoStream(ms, aes.CreateEncryptor(), CryptoStreamMode.Write))
                    {
                        var arrayText = Encoding.UTF8.GetBytes(password);
                        cs.Write(arrayText, 0, arrayText.Length);
                    }

                    return string.Join("", ms.ToArray().Select(b => b.ToString("x2", NumberFormatInfo.InvariantInfo)));
                }
            }
        }

        /// <summary>
        /// Reverses EncryptPassword by turning hex pairs into bytes, taking the first IV-length
        /// bytes (16) as the IV and decrypting the rest with the same derived key. Integer division
        /// drops a trailing odd character.
        /// </summary>
        private static string DecryptPassword(string encryptedPassword)
        {
            if (string.IsNullOrEmpty(encryptedPassword)) return null;

            using (var aes = Aes.Create())
            {
                aes.Key = GetUniqueUserKey();
                var arrayCipherText = Enumerable.Range(0, encryptedPassword.Length / 2).Select(ix => byte.Parse(encryptedPassword.Substring(ix * 2, 2), NumberStyles.HexNumber)).ToArray();
                aes.IV = arrayCipherText.Take(aes.IV.Length).ToArray();
                arrayCipherText = arrayCipherText.Skip(aes.IV.Length).ToArray();

                using (var cs = new CryptoStream(new MemoryStream(arrayCipherText), aes.CreateDecryptor(), CryptoStreamMode.Read))
                {
                    // The plaintext is never longer than the ciphertext, so a buffer of that size
                    // is large enough for it.
                    var arrayText = new byte[arrayCipherText.Length];
                    var count = cs.Read(arrayText, 0, arrayText.Length);
                    return Encoding.UTF8.GetString(arrayText, 0, count);
                }
            }
        }

        /// <summary>
        /// The key is the first 16 bytes of the SHA-256 of the UTF-8 user name joined to the
        /// machine name, giving AES-128. It is the same on every call for one user on one machine,
        /// so saved passwords decrypt only there.
        /// </summary>
        private static byte[] GetUniqueUserKey()
        {
            var uniqueKeyBytes = new byte[16];
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.UserName + Environment.MachineName));
                Array.Copy(hash, uniqueKeyBytes, uniqueKeyBytes.Length);
            }
            return uniqueKeyBytes;
        }

        #endregion

        private void Close_OnClick(object sender, RoutedEventArgs e)
        {
            // Saves the saved-login list before closing.
            ViewModel.SaveSettings();
            this.Close();
        }

        private void RenameHost_OnClick(object sender, RoutedEventArgs e)
        { }
    }
}
