using System.Net;

namespace Torritix.Services.SupportAssist.DownloadManager
{
    /// <summary>
    /// Downloads a file from the update server.
    /// </summary>
    public interface IDownloadManager
    {
        /// <summary>
        /// Saves url at filePath; Success, or the status of the failure.
        /// </summary>
        WebExceptionStatus DownLoad(string url, string filePath);
    }
}
