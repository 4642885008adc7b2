using Torritix.Services.SupportAssist.DomainModel;
using Torritix.Services.SupportAssist.DomainModel.Generated;

namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    /// <summary>
    /// Steps of one upgrade run over a temporary download directory; create it first and delete it
    /// once the run is over.
    /// </summary>
    public interface ISupportAssistInstallerPackage
    {
        /// <summary>
        /// Must succeed before any download step, since downloads are written into this directory.
        /// </summary>
        bool CreateTemporaryDownloadDirectory();

        /// <summary>
        /// Local path of the downloaded agent hash database.
        /// </summary>
        string LocalSupportAssistAgentHashDbPath { get; }

        //Instructs AutoUpgradeHelper to download the Periodic Update files
        bool DownloadPeriodicUpdateFiles();

        //Instructs AutoUpgradeHelper to DeCompress the downloaded Periodic Update File containing the info - Supported Devices & Drivers
        SupportAssistAgentConfiguration DeCompressPeriodicUpdateFile();

        //Instructs AutoUpgradeHelper to Validate the Certificate Details of the downloaded Periodic Update
        bool ValidatePeriodicUpdateFileCertificate();

        /// <summary>
        /// An empty url is the default, so callers may omit it; the flag selects the driver model
        /// cab instead of the agent catalog, and the same flag should be passed to the matching
        /// decompress and validate calls.
        /// </summary>
        bool DownloadCatalogFile(string url = "", bool downloadDriverModelCabFile = false);

        //Supportassist catalog Extract
        bool DeCompressCatalogFile(bool downloadDriverModelCabFile = false);

        //Instructs AutoUpgradeHelper to Validate the Certificate Details of the Support Assist Catalog 
        bool ValidateCatalogFileCertificate(bool downloadDriverModelCabFile = false);

        //Checks whether the any Higher version of Support Assist Agent is available
        bool CheckHigherVersionOfSupportAssistAgentAvailable(string installedVersionValue, EProjectType projectType);

        //Instructs AutoUpgradeHelper to Download the Higher version of Support Assist Agent 
        bool DownloadSupportAssistAgent(EProjectType projectType);
     
        //Instructs AutoUpgradeHelper to Validate the Certificate Details of the Downloaded Support Assist Agent
        bool ValidateSupportAssistAgentCertificate(); 

        //Instructs AutoUpgradeHelper to Validate the DownloadHash of the Support Assist Agent with the one from the Catalog
        bool ValidateSupportAssistAgentFileHash(EProjectType projectType);      

        //Instructs AutoUpgradeHelper to invoke the UpgradeHelpers Silent Upgrade
        bool UpgradeSupportAssistAgent(string silentAutoUpdate, Torritix.Services.SupportAssist.DomainModel.EProjectType projectType);

        //Instructs AutoUpgradeHelper to remove the Temporary Download folder
        void DeleteTemporaryDownloadFolder();

        //Checks whether the any Higher version of Base HashDb File is available
        bool CheckHigherVersionOfBaseHashDbIsAvailable(string installedVersionValue);

        /// <summary>
        /// isBaseDb chooses the base database over the update database.
        /// </summary>
        bool DownloadAntiVirusDb(string installedVersion, bool isBaseDb);

        //Checks whether the any Higher version of Update HashDb File is available
        bool CheckHigherVersionOfUpdateHashDbIsAvailable(string installedVersionValue);

        /// <summary>
        /// Creates the folder for the database at the given path.
        /// </summary>
        bool CreateSreFolderForDb(string path);

        //Instructs AutoUpgradeHelper to Download the HashDb From the Catalog
        bool DownloadSupportAssistAgentHashDb(bool isBaseHashDbDownload, string downloadFolderPath, out AntiVirusHashDb DbDetails);

        //Check if Premium Plus is enabled or not
        void IsPremiumPlusEnabled(out bool isPremiumPlusEnabled, out string premiumPlusUpgradeUrl);
    }
}
