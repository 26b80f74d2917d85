/*
 * Helpers for the text protocol spoken between the desktop software and the handheld: fixed
 * protocol limits and timeouts, a 16-bit checksum, and a matching pair of parameter encoder and
 * decoder. EscapeString and EncodeObject turn values into tokens, and SplitParameters turns a
 * request line back into its parameters, so any change to the escape rules must be made on both
 * sides. Paths sent by the desktop go through GetFinalPath, which normalises slashes and, outside
 * admin mode, rejects absolute paths and ".." before resolving the path under the storage card
 * root.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TalteVan.Globals;

namespace TalteVan.Framework.Communication
{
    public static partial class CommunicationUtilities
    {
        public const int ProtocolVersion = 1;
        public const string ProtocolApplicationId = "FlowTracker2";
        public const string ProtocolLoaderApplicationId = "FlowTracker2-Loader";

        /// <summary>
        /// Max packet size limit, imposed by the Hardware communication
        /// </summary>
        public const int MaxPacketSize = 32000;

        /// <summary>
        /// Recommended packet size for transfering data
        /// </summary>
        public const int RecommendedPacketSize = 16000;

        /// <summary>
        /// Max size for a binary data parameter sent in a packet
        /// </summary>
        public const int RecommendedBinaryDataParameterMaxSize = 11850;

        /// <summary>
        /// The bluetooth name of a handheld
        /// BluetoothDeviceNameHeader + $"D{serialNumber}" and the handheld bluetooth connection should have this property set to this + $"H{serialNumber}"
        /// </summary>
        public const string BluetoothDeviceNameHeader = "TalteVan:";

        /// <summary>
        /// The startup serial number of a handheld = HandheldSerialNumberHeader + $"{serialNumber}"
        /// </summary>
        public const string HandheldSerialNumberHeader = "FT2H";

        /// <summary>
        /// Max amount of time needed for a big packet to be transfered
        /// </summary>
        internal static readonly TimeSpan MaxPacketTransferTime = TimeSpan.FromSeconds(10);

        /// <summary>
        /// Max time a handheld should take in order to respond to a command
        /// </summary>
        internal static readonly TimeSpan MaxTimeForHandheldResponse = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Max packet wait time
        /// </summary>
        internal static readonly TimeSpan MaxResponseWaitTime = MaxPacketTransferTime + MaxTimeForHandheldResponse;

        /// <summary>
        /// Maximum interval that desktop should send "PING" request
        /// </summary>
        internal static readonly TimeSpan KeepAliveMaxInterval = TimeSpan.FromSeconds(15);

        internal const string BusyMessage = "BUSY";

        internal const string ErrorInvalidData = "Invalid data";
        internal const string ErrorInvalidParameters = "Invalid parameters";
        internal const string ErrorInvalidPath = "Invalid path";

        private const string ErrorInvalidParameterEncoding = "Invalid parameter encoding";

        /// <summary>
        /// XORs each character's low byte into the sum, shifting it left by 8 at odd positions, so
        /// the result stays within 0 to 0xFFFF. An empty string gives 0. For example, "AB" gives
        /// 0x41 ^ (0x42 &lt;&lt; 8) = 0x4241.
        /// </summary>
        internal static int GetChecksum(string message)
        {
            int sum = 0;
            for (int index = 0; index < message.Length; index++)
            {
                // The (byte) cast keeps only the low 8 bits, so characters above 255 lose their
                // high byte before they are mixed in.
                sum ^= (byte)message[index] << (((index % 2) == 0) ? 0 : 8);
            }
            return sum;
        }

        /// <summary>
        /// Relative paths in GetFinalPath are combined with this folder.
        /// </summary>
        public static readonly string UserAccessRootFolder = GlobalPaths.StorageCardPath;

        /// <summary>
        /// Returns the value unchanged when it contains only printable ASCII other than '"' and
        /// '+'. Otherwise it wraps the value in double quotes and escapes it so that
        /// SplitParameters can decode it. Null and empty both become "" (two quote characters),
        /// which SplitParameters reads back as an empty parameter.
        /// </summary>
        public static string EscapeString(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return "\"" + (value ?? "") + "\"";
            }

            bool needsEscaping = false;
            foreach (var ch in value)
            {
                // A space (32) also forces quoting. A backslash alone does not, so it is written
                // raw unless some other character forces quoting.
                if (ch <= 32 || ch > 127 || ch == '"' || ch == '+')
                {
                    needsEscaping = true;
                    break;
                }
            }
            if (!needsEscaping)
            {
                return value;
            }

            StringBuilder retVal = new StringBuilder("\"");
            foreach (var ch in value)
            {
                if (ch == '"')
                {
                    retVal.Append(@"\""");
                }
                else if (ch == '\\')
                {
                    retVal.Append(@"\\");
                }
                else if (ch == '+')
                {
                    retVal.Append(@"\+");
                }
                else if ((ch >= ' ') && (ch <= 127))
                {
                    retVal.Append(ch);
                }
                else
                {
                    // Control characters and anything above 127 become \U+ followed by four
                    // uppercase hex digits. For example, 'é' (U+00E9) becomes \U+00E9. A surrogate
                    // pair is written as two separate escapes, one per UTF-16 char.
                    retVal.Append(@"\U+" + ((ushort)ch).ToString("X4", NumberFormatInfo.InvariantInfo));
                }
            }
            retVal.Append('\"');
            return retVal.ToString();
        }

        /// <summary>
        /// Only int, string and byte[] are supported. A null value matches none of the checks and
        /// throws. Ints use invariant culture, so they carry no group separators.
        /// </summary>
        public static string EncodeObject(object value)
        {
            if (value is int)
            {
                return ((int)value).ToString(NumberFormatInfo.InvariantInfo);
            }
            var strValue = value as string;
            if (strValue != null)
            {
                return EscapeString(strValue);
            }
            var byteArrayValue = value as byte[];
            if (byteArrayValue != null)
            {
                // Base64 output can contain '+', which forces quoting, with '+' written as \+.
                return EscapeString(Convert.ToBase64String(byteArrayValue));
            }
            throw new Exception("Unsupported Type");
        }
        /// <summary>
        /// Inverse of EscapeString: splits a request on spaces into parameters and decodes quoted
        /// ones. For example, `GET "my file.txt" 5` gives ["GET", "my file.txt", "5"]. Failing
        /// checks throw ArgumentException, and most messages carry a numeric suffix that identifies
        /// the check.
        /// </summary>
        public static string[] SplitParameters(string request)
        {
            // This is done for increased performance (escaped parameters decoder is more performance intensive)
            if (!request.Contains(@""""))
            {
                // Without quotes the request only needs splitting; runs of spaces give empty
                // pieces, which are dropped.
                return request.Split(' ').Where(s => !string.IsNullOrEmpty(s)).Select(s => s.Trim()).ToArray();
            }
            var list = new List<string>();
            var currentParameter = new StringBuilder();
            bool isEscaped = false;
            for (int charIndex = 0; charIndex < request.Length; charIndex++)
            {
                char currentChar = request[charIndex];
                if (!isEscaped)
                {
                    if (currentChar == ' ')
                    {
                        if (currentParameter.Length > 0)
                        {
                            list.Add(currentParameter.ToString());
                            currentParameter = new StringBuilder();
                        }
                        continue;
                    }
                    if (currentChar == '"')
                    {
                        // A quote may only start a parameter; one inside an unquoted token such as
                        // a"b is rejected.
                        if (currentParameter.Length > 0)
                        {
                            throw new ArgumentException("Invalid parameter encoding" + 1);
                        }
                        isEscaped = true;
                        continue;
                    }
                    // Unquoted tokens may not contain characters that EscapeString would have
                    // quoted: control characters, non-ASCII characters and '+'.
                    if ((currentChar <= 32) || (currentChar > 127) || (currentChar == '"') || (currentChar == '+'))
                    {
                        throw new ArgumentException(ErrorInvalidParameterEncoding + " - " + charIndex + " - " + (int)currentChar);
                    }
                    currentParameter.Append(currentChar);
                }
                else
                {
                    if (currentChar == '"')
                    {
                        // The closing quote must be followed by a space or by the end of the
                        // request. The parameter is added even when empty, so "" yields an empty
                        // string.
                        charIndex++;
                        if ((charIndex < request.Length) && (request[charIndex] != ' '))
                        {
                            throw new ArgumentException(ErrorInvalidParameterEncoding + 3);
                        }
                        list.Add(currentParameter.ToString());
                        currentParameter = new StringBuilder();
                        isEscaped = false;
                        continue;
                    }
                    if (currentChar == '\\')
                    {
                        charIndex++;
                        if (charIndex >= request.Length)
                        {
                            throw new ArgumentException(ErrorInvalidParameterEncoding + 4);
                        }
                        currentChar = request[charIndex];
                        switch (currentChar)
                        {
                            case '"':
                            case '\\':
                            case '+':
                                currentParameter.Append(currentChar);
                                break;
                            case 'U':
                            case 'u':
                                charIndex++;
                                if (charIndex >= request.Length)
                                {
                                    throw new ArgumentException(ErrorInvalidParameterEncoding + 6);
                                }
                                currentChar = request[charIndex];
                                if (currentChar != '+')
                                {
                                    throw new ArgumentException(ErrorInvalidParameterEncoding + 7);
                                }
                                string unicodeCode = "";
                                for (int i = 0; i < 4; i++)
                                {
                                    charIndex++;
                                    if (charIndex >= request.Length)
                                    {
                                        throw new ArgumentException(ErrorInvalidParameterEncoding + 8);
                                    }
                                    currentChar = char.ToUpper(request[charIndex], CultureInfo.InvariantCulture);
                                    if (((currentChar < '0') || (currentChar > '9')) && ((currentChar < 'A') || (currentChar > 'F')))
                                    {
                                        throw new ArgumentException(ErrorInvalidParameterEncoding + 9);
                                    }
                                    unicodeCode += currentChar;
                                }
                                currentParameter.Append((char)ushort.Parse(unicodeCode, NumberStyles.HexNumber, NumberFormatInfo.InvariantInfo));
                                break;
                            default:
                                throw new ArgumentException(ErrorInvalidParameterEncoding + 5);
                        }
                        continue;
                    }
                    // Inside quotes, spaces and a plain '+' are accepted literally; only control
                    // and non-ASCII characters are rejected.
                    if ((currentChar < 32) || (currentChar > 127)) // Fastest condition
                    {
                        throw new ArgumentException(ErrorInvalidParameterEncoding + 10);
                    }
                    currentParameter.Append(currentChar);
                }
            }
            // A request that ends while still inside quotes is rejected.
            if (isEscaped)
            {
                throw new ArgumentException(ErrorInvalidParameterEncoding);
            }
            if (currentParameter.Length > 0)
            {
                list.Add(currentParameter.ToString());
            }
            return list.ToArray();
        }

        public static string NormalizePath(string path)
        {
            return path.Replace(@"\", "/");
        }

        /// <summary>
        /// Does a sanity check for user-provided paths
        /// </summary>
        /// <param name="path">Normalised path</param>
        public static void VerifyUserPathAccessRights(string path)
        {
            if (path.StartsWith("/") || path.StartsWith(@"\"))
            {
                throw new ArgumentException(ErrorInvalidPath);
            }
            if (path.Replace("....ft", ".ft").Replace("...ft", ".ft").Replace("..ft", ".ft").Contains(".."))
            {
                throw new ArgumentException(ErrorInvalidPath);
            }
        }

        /// <summary>
        /// Outside admin mode the path check rejects a leading slash, so only admin requests can
        /// reach an absolute path. Every other path is resolved under UserAccessRootFolder, for
        /// example "data/a.txt" becomes that root combined with "data/a.txt".
        /// </summary>
        public static string GetFinalPath(string requestPath, bool isAdminModeOn)
        {
            requestPath = NormalizePath(requestPath);
            if (!isAdminModeOn)
            {
                VerifyUserPathAccessRights(requestPath);
            }
            return
                requestPath.StartsWith("/") ?
                    requestPath
                :
                    GlobalUtilities.PathCombine(UserAccessRootFolder, requestPath);
        }
    }
}
