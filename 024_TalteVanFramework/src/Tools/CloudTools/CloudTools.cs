using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using TalteVan.Globals;

namespace TalteVan.Framework.Tools.CloudTools
{
    /// <summary>
    /// Static helpers for reading the online software configuration and downloading manuals.
    /// </summary>
    public class CloudTools
    {
        private static int _downloadPercent;

        /// <summary>
        /// Fetches and parses the configuration JSON. Exceptions from the request or from parsing
        /// reach the caller, and the client is then left undisposed.
        /// </summary>
        public static async Task<TalteVanSoftwareConfigurationInformation> GetLatestSoftwareConfigurationInformation(string jsonFileUrl)
        {
            HttpClient client = new HttpClient();
            // NoCache asks intermediaries for a fresh copy, so a newly published version is seen
            // without waiting for a cached response to expire.
            client.DefaultRequestHeaders.CacheControl = new CacheControlHeaderValue
            {
                NoCache = true
            };

            try
            {
                var config = await client.GetStringAsync(jsonFileUrl);
                var talteVanInfo = JsonConvert.DeserializeObject<TalteVanSoftwareConfigurationInformation>(config);
                client.Dispose();

                return talteVanInfo;
            }
            catch
            {
                throw; //this exception is handled by calling functions so just re-throw it
            }
        }

        /// <summary>
        /// This method will download the manual pdf from the cloud and save the file.
        /// </summary>
        /// <param name="manualUrl">Url of the manual to download.</param>
        /// <param name="saveTo">Full local file path of where to save the manual, including directories and the extension (.pdf).</param>
        /// <returns>Returns true if the manual download was successful, otherwise, returns false.</returns>
        public static async Task<bool> DownloadManualFromCloud(string manualUrl, string saveTo)
        {
            try
            {
                // Any failure in download, validation or write gives false rather than an
                // exception, so one bad manual does not stop a loop over several.
                using (WebClient web = new WebClient())
                {
                    var pdfData = await web.DownloadDataTaskAsync(manualUrl);
                    // Only data that starts with the PDF signature is written, so an HTML error
                    // page returned with a success status never replaces a saved manual.
                    if (!IsValidPdfFile(pdfData))
                    {
                        return false;
                    }
                    else
                    {
                        // The target folder may not exist on first use; File.WriteAllBytes would
                        // throw without it.
                        PortableIO.CreateDirectoryIfMissing(Path.GetDirectoryName(saveTo));
                        File.WriteAllBytes(saveTo, pdfData);
                        return true;
                    }
                }
            }
            catch
            {
                return false; //if manual cannot be downloaded, just return false as we don't want to stop the cloud browser from processing other manuals in the list
            }
        }

        /// <summary>
        /// Checks only the first five bytes. Data shorter than five bytes yields a shorter string
        /// and fails the check.
        /// </summary>
        private static bool IsValidPdfFile(IEnumerable<byte> downloadedDataBytes)
        {
            var header = System.Text.Encoding.ASCII.GetString(downloadedDataBytes.Take(5).ToArray());
            return header.StartsWith("%PDF-");
        }

        /// <summary>
        /// Stores the latest percentage reported by a WebClient progress event in shared static
        /// state.
        /// </summary>
        private static void DownloadProgressCallback(object sender, DownloadProgressChangedEventArgs e)
        {
            var previousDownloadProgress = _downloadPercent;

            _downloadPercent = e.ProgressPercentage;
        }
    }
}
