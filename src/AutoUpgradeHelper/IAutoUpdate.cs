/*
 * Declares the upgrade contract: checking for a higher agent version per project type, triggering
 * an update, updating antivirus hash databases and building a catalog cab file. Most methods
 * return a bool, and configuration and hash database details come back through out parameters.
 */
using Torritix.Services.SupportAssist.DomainModel;
using Torritix.Services.SupportAssist.DomainModel.Generated;
namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    public interface IAutoUpdate
    {
        /// <summary>
        /// Hands back the periodic configuration; the next overload takes the same inputs without
        /// it.
        /// </summary>
        bool TriggerAutoUpdate(string installedVersionValue, string silentAutoUpdate, EProjectType projectType, out SupportAssistAgentConfiguration periodicConfig);
        bool TriggerAutoUpdate(string installedVersionValue, string silentAutoUpdate, EProjectType projectType);
        bool IsSREEnabled(string installedVersion);
        bool IsBradburyEnabled();
        string GenerateCatalogCabFile(string catalogFile, string stateManagementDir);
        bool UpdateHashDb(string baseHashDbVersion, string updateHashDbVersion, out AntiVirusHashDb baseHashDb, out AntiVirusHashDb updateHashDb, out SupportAssistAgentConfiguration configuration, string url = "");
        bool DownloadExtractDriverModelCabFile();
        /// <summary>
        /// Also yields both hash database records, while installing is a separate call.
        /// </summary>
        bool TriggerMSPDownload(string installedVersionValue, string silentAutoUpdate, EProjectType projectType, out SupportAssistAgentConfiguration periodicConfig, out AntiVirusHashDb baseDbDetails, out AntiVirusHashDb updateDbDetails, string baseHashDbVersion, string updateHashDbVersion);
        bool TriggerMSPInstall(string silentAutoUpdate, EProjectType projectType);
        bool CheckForHigherVersion(string installedVersionValue, EProjectType projectType);


    }
}
