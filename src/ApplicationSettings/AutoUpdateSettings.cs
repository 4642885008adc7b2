/*
 * Default settings of the update flows. The constructor fills in the download folder and the
 * expected file names, and every value can be replaced through its setter before the object is
 * handed to the classes that read it through the interface.
 */
using System;
using System.IO;

namespace Torritix.Services.SupportAssist.ApplicationSettings
{
    /// <summary>
    /// Settings of the update flows; the host sets FtpServerUrl, the update server's base URL.
    /// </summary>
    public class AutoUpdateSettings : IAutoUpdateSettings
    {
        public AutoUpdateSettings()
        {
            // The folder lies under the machine-wide application data folder, not the user's
            // profile, so the path does not depend on which account runs the process.
            TemporaryDownloadPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Torritix", "SupportAssistAgent", "Download");
            CatalogFileName = "SupportAssistAgentCatalog.xml";
            CompressedCatalogFileName = "SupportAssistAgentCatalogCompressed.cab";
            CompressedDriverModellogFileName = "SupportAssistAgentDriverModel.cab";
            HashDbCatalogFileName = "SupportAssistAgentHashDbCatalog.xml";
            CommonConfigurationFileName = "SupportAssistAgentCommonConfiguration.xml";
            SupportAssistAgentExeFileName = "SupportAssistAgent.exe";
        }

        public string TemporaryDownloadPath { get; set; }

        /// <summary>
        /// This has no default, so it stays null until the host sets it.
        /// </summary>
        public string FtpServerUrl { get; set; }

        public string CatalogFileName { get; set; }

        public string CompressedCatalogFileName { get; set; }

        public string CompressedDriverModellogFileName { get; set; }

        public string HashDbCatalogFileName { get; set; }

        public string CommonConfigurationFileName { get; set; }

        public string SupportAssistAgentExeFileName { get; set; }
    }
}
