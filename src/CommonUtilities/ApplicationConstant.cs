using System;
using System.IO;

namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Folders of the agent.
    /// </summary>
    public static class ApplicationConstant
    {
        /// <summary>
        /// Folder that holds the driver model list (CSV).
        /// </summary>
        public static readonly string CsvLogFilePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "SupportAssistAgent", "DriverModel");
    }
}
