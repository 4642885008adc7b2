/*
 * Runs one WebClient download per call and turns a WebException into its status after logging it,
 * so callers branch on the returned value instead of catching.
 */
using System;
using System.Net;
using Torritix.Services.SupportAssist.Logger;

namespace Torritix.Services.SupportAssist.DownloadManager
{
    /// <summary>
    /// Downloads with WebClient.
    /// </summary>
    public class WebDownloadManager : IDownloadManager
    {
        private static readonly ILogger logger = LogManager.GetLogger(typeof(WebDownloadManager));

        public WebExceptionStatus DownLoad(string url, string filePath)
        {
            // Exceptions other than WebException are not caught here and reach the caller.
            try
            {
                using (WebClient webClient = new WebClient())
                {
                    webClient.DownloadFile(url, filePath);
                }
                return WebExceptionStatus.Success;
            }
            catch (WebException exception)
            {
                logger.Error(string.Format("Download of {0} to {1} failed with status {2}", url, filePath, exception.Status), exception);
                return exception.Status;
            }
        }
    }
}
