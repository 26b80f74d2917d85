/*
 * Talks to an NTRIP caster over an IPv4 TCP socket, either once to download and parse the source
 * table or in a loop to stream correction data to the connection driver. Both public entry points
 * take the same path: a new socket per attempt, then ConnectToServerAsync, then SendDataAsync with
 * a request from CreateRequestMessage, then ReceiveDataAsync until the peer closes, StopNtrip is
 * set or a receive times out. These methods share the StopNtrip and _isRtcmData flags. They also
 * share the static _response text, which every instance sees. Status and log lines go to the
 * shared NetworkRtkConnection model through PlatformUtilities.DispatcherInvoke.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TalteVan.AppLogic.Screens.Shared.NetworkRtkConnection;
using TalteVan.Framework.UI.Mvvm;
using TalteVan.Globals;

namespace TalteVan.AppLogic.Ntrip
{
    public class NtripClient : ModelBase
    {
        /// <summary>
        /// Caster name used only in the HTTP Host header and in log text; the socket connects to
        /// CasterIpEndPoint instead.
        /// </summary>
        private string _casterHost;
        private string _casterMountPoint;
        private int _byteCount;

        /// <summary>
        /// Holds the resulting source table string
        /// </summary>
        private static string _response = string.Empty;
        /// <summary>
        /// Set once the caster answers 'ICY 200 OK'; while it is true, each received chunk is
        /// forwarded to the driver as corrections. It is reset at the end of ReceiveDataAsync and
        /// in StartNtripAsync's finally block.
        /// </summary>
        private bool _isRtcmData;

        // Define a buffer to hold the response
        private const int ReceiveBufferSize = 2048;

        /// <summary>
        /// Limit for each single receive, not for the whole session: each ReceiveAsync is raced
        /// against a delay of this length. With the default 20000, 20 s of silence raises
        /// TimeoutException, and the reconnect log shows it as 20000 / 1000 = 20s.
        /// </summary>
        public int TimeoutInMilliseconds { get; set; } = 20000;

        /// <summary>
        /// Only IPv4 endpoints work here, because the sockets are created with
        /// AddressFamily.InterNetwork.
        /// </summary>
        public IPEndPoint CasterIpEndPoint { get; set; }

        public string CasterHost
        {
            get => _casterHost;
            set => SetProperty(ref _casterHost, value);
        }

        public int CasterPort { get; set; }

        /// <summary>
        /// When this is null or empty, no Authorization header is sent and CasterPassword is not
        /// used.
        /// </summary>
        public string CasterUserName { get; set; }

        public string CasterPassword { get; set; }

        public string CasterMountPoint
        {
            get => _casterMountPoint;
            set => SetProperty(ref _casterMountPoint, value);
        }

        /// <summary>
        /// Counts bytes received in the current ReceiveDataAsync call; each call resets it to 0.
        /// </summary>
        public int ByteCount
        {
            get => _byteCount;
            set => SetProperty(ref _byteCount, value);
        }

        /// <summary>
        /// Loop flag for ReceiveDataAsync and StartNtripAsync. It is checked once per receive, so a
        /// stop set from outside takes effect only after the pending receive finishes or times out.
        /// A zero-byte receive also sets it.
        /// </summary>
        public bool StopNtrip { get; set; }

        /// <summary>
        /// Set to true when a reply contains 'Bad Password' or '401 Unauthorized'; nothing in this
        /// class sets it back to false.
        /// </summary>
        public bool IsConnectionUnauthorized { get; set; }

        /// <summary>
        /// When true, a GGA sentence is sent right after 'ICY 200 OK' and then again at most every
        /// 30 s while corrections arrive.
        /// </summary>
        public bool SendGgaMessage { get; set; }

        /// <summary>
        /// Builds the HTTP GET request. An empty mount point gives 'GET / HTTP/1.1', which
        /// GetSourceTableAsync uses for the source table; mount point 'MP1' gives 'GET /MP1
        /// HTTP/1.1'.
        /// </summary>
        private string CreateRequestMessage(string mountPoint)
        {
            var stringBuilderHttpMessage = new StringBuilder();
            stringBuilderHttpMessage.Append("GET /" + mountPoint + " HTTP/1.1\r\n");

            // The Basic authorization header is only sent when a user name is set.
            stringBuilderHttpMessage.Append("Host: " + CasterHost + "\r\n");
            stringBuilderHttpMessage.Append("User-Agent: NTRIP TalteVan-RSQ/1.0 TalteVan.com\r\n");
            if (!string.IsNullOrEmpty(CasterUserName))
            {
                // Credentials are user:password in ASCII, then Base64 encoded; for example, user
                // 'a' and password 'b' give 'a:b', which becomes 'YTpi'.
                string encodedPassword = EncodeStringToBase64(CasterUserName + ":" + CasterPassword);
                stringBuilderHttpMessage.Append("Authorization: Basic " + encodedPassword + "\r\n");
            }

            stringBuilderHttpMessage.Append("Accept: */*\r\n");
            // A close by the caster is what ends ReceiveDataAsync normally, because a 0-byte
            // receive sets StopNtrip.
            stringBuilderHttpMessage.Append("Connection: close\r\n");
            // This empty line ends the header block; the request is complete only after it.
            stringBuilderHttpMessage.Append("\r\n");

            return stringBuilderHttpMessage.ToString();
        }

        /// <summary>
        /// Request a connection with the ip/port address and send
        /// a request to get particular mount point or for entire table.
        /// </summary>
        public async Task<SourceTable> GetSourceTableAsync()
        {
            // Parsing uses the static _response, which is cleared here so only text from this
            // request is parsed.
            ByteCount = 0;
            // Clearing StopNtrip lets ReceiveDataAsync run until the caster closes, and it also
            // cancels any stop that was requested earlier.
            StopNtrip = false;
            _response = string.Empty;

            var sourceTableResult = new SourceTable();

            try
            {
                // Create a new Socket to connect with the Caster
                using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                {
                    // A failed connect throws into the catch below, which logs the error and
                    // rethrows it.
                    await ConnectToServerAsync(socket);
                    
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        AppLogicContext.NetworkRtkConnection.AddToLog(Localization.Lang.Enums_NetworkRtkConnectionState_Connected ?? "");
                    });

                    // Send information to start
                    await SendDataAsync(socket, CreateRequestMessage(""));

                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        AppLogicContext.NetworkRtkConnection.AddToLog(Localization.Lang.NetworkRtk_RequestSentSuccessfully ?? "");
                    });

                    // Receive the response until complete
                    await ReceiveDataAsync(socket);
                }

                // A reply that does not start with the source table status line is only logged.
                // Parsing still runs on whatever text arrived.
                if (!_response.StartsWith("SOURCETABLE 200 OK"))
                {
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        AppLogicContext.NetworkRtkConnection.AddToLog(Localization.Lang.NetworkRtk_ImproperResponseFromServer_AttemptingToParseReceivedData ?? "");
                    });
                }

                // Parse data for data streams and caster information here
                var lines = _response.Split('\n');
                // Only STR lines become data streams; CAS and NET lines are skipped, so Casters
                // stays empty. A status line such as 'SOURCETABLE 200 OK\r' is logged with its
                // trailing carriage return trimmed.
                foreach (var line in lines)
                {
                    if (line.StartsWith("STR"))
                    {
                        // Splitting on '\n' leaves a trailing '\r' on each line; ParseFromString
                        // trims it before it splits the fields.
                        var sourceData = SourceTable.ParseFromString(line);
                        sourceTableResult.DataStreams.Add(sourceData);
                    }
                    else if (line.StartsWith("CAS"))
                    {

                    }
                    else if (line.StartsWith("NET"))
                    {

                    }
                    else if (line.Contains("200 OK"))
                    {
                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            AppLogicContext.NetworkRtkConnection.AddToLog(line.Trim('\r') ?? "");
                        });
                    }
                }
            }
            catch (Exception ex)
            {
                // The error is written to the console and rethrown to the caller; the finally
                // block still sets the status to Disconnected.
                Console.WriteLine("NetworkRTK:  Exception: " + ex.Message);
                throw;
            }
            finally
            {
                PlatformUtilities.DispatcherInvoke(() =>
                {
                    // Runs on success and on failure, so the shared status ends as Disconnected
                    // after every source table request.
                    AppLogicContext.NetworkRtkConnection.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected);
                });
            }

            // If there are no STR lines, the method returns null rather than an empty table, so
            // callers must check for null.
            if (sourceTableResult.DataStreams.Count < 1)
            {
                return null;
            }
            
            return sourceTableResult;
        }

        /// <summary>
        /// Both callers pass a new, unconnected socket, so this reports Connecting and then
        /// connects to CasterIpEndPoint. Connect errors propagate to the caller.
        /// </summary>
        private async Task ConnectToServerAsync(Socket socket)
        {
            if (!socket.Connected)
            {
                PlatformUtilities.DispatcherInvoke(() =>
                {
                    AppLogicContext.NetworkRtkConnection.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Connecting);
                });

                await socket.ConnectAsync(CasterIpEndPoint);
            }
        }

        /// <summary>
        /// Starts an NTRIP session and provides NTRIP corrections to the driver
        /// </summary>
        public async Task StartNtripAsync(string mountPoint, bool reconnectOnTimeout = false)
        {
            ByteCount = 0;
            StopNtrip = false;
            // MinValue lies far more than 60 s in the past, so the first timeout always qualifies
            // for a reconnect.
            var lastTimeoutTime = DateTime.MinValue;

            // Each pass uses a new socket. The loop ends when StopNtrip becomes true, which a
            // 0-byte receive also causes. It also ends when an exception other than a retried
            // timeout leaves the method.
            while (!StopNtrip)
            {
                try
                {
                    using (var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp))
                    {
                        await ConnectToServerAsync(socket);

                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            AppLogicContext.NetworkRtkConnection.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Connected);
                            AppLogicContext.NetworkRtkConnection.AddToLog(Localization.Lang.Enums_NetworkRtkConnectionState_Connected + " (" + CasterHost + ")");
                        });

                        // Send information to start
                        await SendDataAsync(socket, CreateRequestMessage(mountPoint));

                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            AppLogicContext.NetworkRtkConnection.AddToLog(Localization.Lang.NetworkRtk_RequestSentSuccessfully ?? "");
                        });

                        // Receive the response until complete
                        await ReceiveDataAsync(socket);

                        // This is reached only when ReceiveDataAsync returns normally, which means
                        // StopNtrip is now true.
                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            AppLogicContext.NetworkRtkConnection.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnecting);
                            AppLogicContext.NetworkRtkConnection.AddToLog(Localization.Lang.Enums_NetworkRtkConnectionState_Disconnecting);

                        });
                    }
                }
                catch (TimeoutException)
                {
                    // Timeouts are retried at most once per 60 s. The first timeout waits 3 s and
                    // then loops again. With the default 20 s limit, another silent period right
                    // after the reconnect ends roughly 20 s later, which is under 60 s, so that
                    // timeout is rethrown. Without reconnectOnTimeout, every timeout is rethrown.
                    if (reconnectOnTimeout && (DateTime.Now - lastTimeoutTime).TotalSeconds > 60)
                    {
                        await Task.Delay(3000);
                        lastTimeoutTime = DateTime.Now;

                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            AppLogicContext.NetworkRtkConnection.AddToLog(
                                $"{Localization.Lang.NetworkRtk_TimeoutWhileWaitingForCorrectionData} ({TimeoutInMilliseconds / 1000}s). {Localization.Lang.Enum_ConnectionStatus_AttemptingToReconnect}");
                            AppLogicContext.NetworkRtkConnection.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Reconnecting);
                        });
                    }
                    else
                        throw;
                }
                finally
                {
                    // Runs after every pass, including one that rethrows, so the next connection
                    // waits for a new 'ICY 200 OK' before it forwards any data.
                    _isRtcmData = false;

                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        AppLogicContext.NetworkRtkConnection.Status = new NetworkRtkConnectionStatus(NetworkRtkConnectionState.Disconnected);
                    });
                }
            }
        }

        /// <summary>
        /// By default this sends the driver's last GGA string, or only logs a message when there is
        /// no driver. With customGgaMessage it builds a sentence from the current UTC time and a
        /// fixed position. The calls in this class pass only the socket, so they always take the
        /// driver path.
        /// </summary>
        private async Task SendGgaDataToConnectedCaster(Socket socket, bool customGgaMessage = false)
        {
            if (!customGgaMessage)
            {
                if (AppLogicContext.Connection.ConnectionDriver != null)
                {
                    string lastGpsGgaString = AppLogicContext.Connection.ConnectionDriver?.GetLastGpsGgaString();
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        AppLogicContext.NetworkRtkConnection.AddToLog(Localization.Lang.NetworkRtk_SendingGgaMessageToCaster);
                    });
                    await SendDataAsync(socket, lastGpsGgaString);
                }
                else
                {
                    PlatformUtilities.DispatcherInvoke(() =>
                    {
                        AppLogicContext.NetworkRtkConnection.AddToLog(Localization.Lang.NetworkRtk_NoGpsDataAvailable + ". " +
                            Localization.Lang.NetworkRtk_UnableToSendGgaMessageToCaster);
                    });
                }
            }
            else
            {
                // Uses the HHmmss.fff format; for example, 13:05:09.250 UTC becomes '130509.250'.
                string timeUtc = DateTime.UtcNow.ToString("HHmmss.fff");
                var customGgaSentence = $"$GPGGA,{timeUtc},3746.2600,N,12639.4470,E,1,12,0.6,135.548,M,-33.679,M,,";
                string customGpsGgaString = customGgaSentence;
                var checksum = CalculateChecksum(customGpsGgaString);
                // Appends '*' and the checksum as two uppercase hex digits; for example, a
                // checksum of 10 becomes '*0A'.
                customGpsGgaString = $"{customGpsGgaString}*{checksum:X2}";

                PlatformUtilities.DispatcherInvoke(() =>
                {
                    AppLogicContext.NetworkRtkConnection.AddToLog(Localization.Lang.NetworkRtk_SendingCustomGgaMessageToCaster + ": " + customGpsGgaString);
                });
                await SendDataAsync(socket, customGpsGgaString);
            }

        }

        /// <summary>
        /// XORs every character after '$' up to, but not including, '*'. For '$AB*' the result is
        /// 0x41 ^ 0x42 = 0x03. A '$' is skipped wherever it appears, and a string with no '*' is
        /// XORed to its end.
        /// </summary>
        private static byte CalculateChecksum(string lastGpsGgaString)
        {
            byte xorValue = 0;

            // XOR all byte values of the character values between the '$' and '*'
            foreach (var ch in lastGpsGgaString)
            {
                if (ch == '$')
                {
                    continue;
                }
                else if (ch == '*')
                {
                    break;
                }

                xorValue ^= (byte)ch;
            }

            return xorValue;
        }

        /// <summary>
        /// Receives data from the caster until stopped, forwarding correction
        /// data to the driver once the stream has started.
        /// </summary>
        /// <param name="clientSocket"></param>
        private async Task ReceiveDataAsync(Socket clientSocket)
        {
            // ByteCount and stringBuilderMessage both start over in every call, so _response later
            // holds only this call's text.
            ByteCount = 0;
            var stringBuilderMessage = new StringBuilder();
            var receivedMessage = string.Empty;
            var buffer = new byte[ReceiveBufferSize];
            // MinValue means no GGA has been sent yet; it is set when the ICY reply triggers the
            // first GGA.
            var ggaSentTime = DateTime.MinValue;

            while (!StopNtrip)
            {
                // The receive is raced against a delay, and whichever finishes first decides what
                // this pass does.
                var receiveAsyncTask = clientSocket.ReceiveAsync(new ArraySegment<byte>(buffer), SocketFlags.None);
                var timeoutTask = Task.Delay(TimeoutInMilliseconds);

                var firstFinishedTask = await Task.WhenAny(receiveAsyncTask, timeoutTask);
                if (firstFinishedTask == receiveAsyncTask)
                {
                    // Zero bytes means the caster closed the connection. Setting StopNtrip ends
                    // this loop and also the reconnect loop in StartNtripAsync.
                    if (receiveAsyncTask.Result == 0)
                        StopNtrip = true;

                    int bytesRead = receiveAsyncTask.Result;

                    // ASCII decoding is used for the text checks below; any byte above 127 becomes
                    // '?'.
                    receivedMessage = Encoding.ASCII.GetString(buffer, 0, bytesRead);

                    // This test runs before the 'ICY 200 OK' test below, so when the flag starts
                    // false, the chunk that carries that reply is not forwarded; only later chunks
                    // are.
                    if (_isRtcmData)
                    {
                        // Copies exactly bytesRead bytes, because buffer is reused and may hold
                        // older data after that count.
                        var setBuffer = new byte[bytesRead];
                        Array.Copy(buffer, setBuffer, setBuffer.Length);
                        AppLogicContext.Connection.ConnectionDriver?.NetworkRtkEnqueueCorrections(setBuffer);

                        // Send a new GGA message periodically
                        var timeSpan = TimeSpan.FromSeconds(30);

                        // Resends GGA when more than 30 s have passed since the last one; this is
                        // checked only when a corrections chunk arrives.
                        if (SendGgaMessage && (DateTime.UtcNow - ggaSentTime) > timeSpan)
                        {
                            await SendGgaDataToConnectedCaster(clientSocket);
                            ggaSentTime = DateTime.UtcNow;
                        }
                    }

                    // The 0-byte close case has already set StopNtrip, so it adds nothing here.
                    if (bytesRead > 0 && !StopNtrip)
                    {
                        stringBuilderMessage.Append(receivedMessage);

                        PlatformUtilities.DispatcherInvoke(() =>
                        {
                            ByteCount += bytesRead;
                        });
                    }

                    // The streaming reply switches the session into correction mode. If
                    // SendGgaMessage is set, it sends the first GGA at once, and the 30 s timing
                    // starts from here.
                    if (receivedMessage.Contains("ICY 200 OK"))
                    {
                        _isRtcmData = true;

                        if (SendGgaMessage)
                        {
                            ggaSentTime = DateTime.UtcNow;
                            await SendGgaDataToConnectedCaster(clientSocket);
                        }
                    }
                    // Check for authentication failure or login failure
                    else if (receivedMessage.Contains("Bad Password") || receivedMessage.Contains("401 Unauthorized"))
                    {
                        // The flag is only recorded; the loop keeps receiving until the caster
                        // closes or a receive times out.
                        IsConnectionUnauthorized = true;
                    }
                }
                else if (firstFinishedTask == timeoutTask)
                {
                    // StartNtripAsync retries this when reconnectOnTimeout allows it;
                    // GetSourceTableAsync logs it and rethrows it.
                    throw new TimeoutException();
                }

                // After each pass, _response is overwritten with all text received so far in this
                // call, so after the loop it holds the whole reply.
                if (stringBuilderMessage.Length > 1)
                    _response = stringBuilderMessage.ToString();
            }

            // Reached only when the loop ends normally; a thrown timeout skips this reset.
            _isRtcmData = false;
        }

        /// <summary>
        /// This method uses the socket to send data to the server
        /// </summary>
        /// <param name="clientSocket"></param>
        /// <param name="data"></param>
        private static async Task SendDataAsync(Socket clientSocket, string data)
        {
            // Encodes the string as ASCII, so non-ASCII characters become '?', and adds no line
            // terminator.
            var byteData = Encoding.ASCII.GetBytes(data);
            await clientSocket.SendAsync(new ArraySegment<byte>(byteData), SocketFlags.None);
        }

        private static string EncodeStringToBase64(string stringToEncode)
        {
            return Convert.ToBase64String(Encoding.ASCII.GetBytes(stringToEncode));
        }
    }
}
