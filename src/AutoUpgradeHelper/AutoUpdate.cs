/*
 * Runs the update workflow for an installed agent. Every download flow first gets a catalog: it
 * creates the temporary download directory, downloads the catalog, validates its certificate and
 * decompresses it. Only then does it read the periodic configuration, compare versions, download
 * and validate the agent or hash databases, and install. All of this is delegated to the injected
 * installer package, with steps chained by && so that the first false skips every later step.
 * Errors inside the guarded steps are logged and turned into a return value rather than thrown.
 * The same catalog phase also backs the feature-flag checks and a CSV refresh, and a separate
 * method builds a compressed catalog from a local file.
 */
using System;
using Torritix.Services.SupportAssist.DomainModel.Generated;
using Unity;
using Torritix.Services.SupportAssist.Logger;
using Torritix.Services.SupportAssist.DomainModel;
using Torritix.Services.SupportAssist.ApplicationSettings;
using Torritix.Services.SupportAssist.CommonUtilities;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;

namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    public class AutoUpdate : IAutoUpdate
    {
        public const string ConfigurationFileName = "SupportAssistAgentConfiguration.xml";
        public const string PolicyFileName = "Policy.xml";
        public const string DiagnosticPolicyFileName = "DiagnosticPolicy.xml";

        /// <summary>
        /// A single static logger is shared by all instances, so every log line from any instance
        /// goes through the same logger.
        /// </summary>
        private static readonly ILogger logger = LogManager.GetLogger(typeof(AutoUpdate));

        /// <summary>
        /// Unity fills this by property injection, so it stays null unless the container builds the
        /// object. Every download, validation and upgrade step in this class goes through it.
        /// </summary>
        [Dependency]
        public ISupportAssistInstallerPackage SupportAssitInstallerPackage { get; set; }

        /// <summary>
        /// Supplies the temporary download path and the catalog file names used for cleanup, CSV
        /// moves and catalog cab generation.
        /// </summary>
        [Dependency]
        public IAutoUpdateSettings AutoUpdateSettings { get; set; }

        /// <summary>
        /// Delete the existing files before install or update.
        /// </summary>
        /// <returns>Return true if successfully delete else false</returns>
        public bool DeleteExistingFileBeforeUpdate()
        {
            // Each delete targets a fixed file name under the same temporary folder, so leftovers
            // from an earlier run are removed before new downloads land there.
            try
            {
                string tempDownloadPath = AutoUpdateSettings.TemporaryDownloadPath;
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, SR_Constants.TempCompressedSAInstallerCabFileName));
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, SR_Constants.TempSARegistryPatchCabFileName));
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, SR_Constants.TempForceUpdateCabFileName));
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, AutoUpdateSettings.CatalogFileName));
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, AutoUpdateSettings.HashDbCatalogFileName));
                // Unlike the cleanup in GetPeriodicConfig, this one also removes the compressed
                // SRE file.
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, SR_Constants.CompressedSRE));

                return true;
            }

            catch (System.Exception expection) {
                // If one delete throws, the deletes after it are skipped and the failure is only
                // logged.
                logger.Error("Exception during  Delete existing cab file- " + expection.Message);
            }

            // Both paths return true.
            return true;
        }

        /// <summary>
        /// Function to trigger auto update using SupportAssistAutoupgradeHelper 
        /// </summary>
        /// <param name="installedVersionValue">installed version value</param>
        /// <param name="silentAutoUpdate">silent auto update</param>
        /// <param name="projectType">project type</param>
        /// <param name="periodicConfig">periodic configuration</param>
        /// <returns>Return true on auto update success or false</returns>
        public bool TriggerAutoUpdate(string installedVersionValue, string silentAutoUpdate, EProjectType projectType, out SupportAssistAgentConfiguration periodicConfig)
        {
            bool successStatus = DeleteExistingFileBeforeUpdate();
            // The out parameter must be assigned before any return. Callers get this empty
            // configuration when the catalog phase fails.
            periodicConfig = new SupportAssistAgentConfiguration();
            try
            {
                // Short-circuit order matters: the certificate is validated only for a downloaded
                // catalog, and decompression happens only after validation. The first false leaves
                // successStatus false and skips the block below.
                successStatus = SupportAssitInstallerPackage.CreateTemporaryDownloadDirectory() && SupportAssitInstallerPackage.DownloadCatalogFile(string.Empty) && SupportAssitInstallerPackage.ValidateCatalogFileCertificate() && SupportAssitInstallerPackage.DeCompressCatalogFile();

                // The periodic configuration is read only after a successful catalog phase.
                if (successStatus)
                {
                    // Get the configuration information from the periodic update file
                    periodicConfig = SupportAssitInstallerPackage.DeCompressPeriodicUpdateFile();
                    // The install step runs only after the version check, the download, and both
                    // the certificate and hash checks return true. A false result can therefore
                    // also mean no newer version was found.
                    successStatus = SupportAssitInstallerPackage.CheckHigherVersionOfSupportAssistAgentAvailable(installedVersionValue, projectType) &&
                           SupportAssitInstallerPackage.DownloadSupportAssistAgent(projectType) && SupportAssitInstallerPackage.ValidateSupportAssistAgentCertificate()
                           && SupportAssitInstallerPackage.ValidateSupportAssistAgentFileHash(projectType) && SupportAssitInstallerPackage.UpgradeSupportAssistAgent(silentAutoUpdate, projectType);
                }
            }
            catch (Exception exception)
            {
                // Any exception, including one from reading the periodic configuration, yields
                // false. periodicConfig keeps whatever was last assigned to it.
                successStatus = false;
                logger.Error(string.Format(TraceLogConstant.AutoUpgradeHelper + TraceLogConstant.Exception_Message, exception.Message));
            }
            finally
            {
                // Runs on every path, so the outcome is logged even when an exception was caught.
                logger.Info(successStatus ? TraceLogConstant.AutoUpgradeHelper_Auto_Update_Success : TraceLogConstant.AutoUpgradeHelper_Auto_Update_Failure);
            }

            return successStatus;
        }

        /// <summary>
        /// Unlike the overload above, this overload does no cleanup first and reads no periodic
        /// configuration. The catalog phase and the version check both come from
        /// CheckForHigherVersion.
        /// </summary>
        public bool TriggerAutoUpdate(String installedVersionValue, string silentAutoUpdate, EProjectType projectType)
        {
            bool successStatus = false;
            try
            {
                // CheckForHigherVersion logs and swallows its own catalog errors and returns
                // false. Here, that stops the chain exactly as if no newer version existed.
                if (CheckForHigherVersion(installedVersionValue, projectType) && SupportAssitInstallerPackage.DownloadSupportAssistAgent(projectType) && SupportAssitInstallerPackage.ValidateSupportAssistAgentCertificate()
                       && SupportAssitInstallerPackage.ValidateSupportAssistAgentFileHash(projectType) && SupportAssitInstallerPackage.UpgradeSupportAssistAgent(silentAutoUpdate, projectType))
                {
                    successStatus = true;
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format(TraceLogConstant.AutoUpgradeHelper + TraceLogConstant.Exception_Message, exception.Message));
            }
            finally
            {
                logger.Info(successStatus ? TraceLogConstant.AutoUpgradeHelper_Auto_Update_Success : TraceLogConstant.AutoUpgradeHelper_Auto_Update_Failure);
            }

            return successStatus;
        }

        /// <summary>
        /// To check if higher version is available
        /// </summary>
        public bool CheckForHigherVersion(String installedVersionValue, EProjectType projectType)
        {
            // Directory creation sits outside the try, so an exception from it reaches the caller
            // instead of being logged here.
            bool isHigherVersionAvailable = false;
            bool isTemporaryDirectoryCreated = false;

            // Create a temp directory
            isTemporaryDirectoryCreated = SupportAssitInstallerPackage.CreateTemporaryDownloadDirectory();

            try
            {
                // Download catalog file
                if (isTemporaryDirectoryCreated && SupportAssitInstallerPackage.DownloadCatalogFile(string.Empty) && SupportAssitInstallerPackage.ValidateCatalogFileCertificate() && SupportAssitInstallerPackage.DeCompressCatalogFile())
                {
                    // Only compares versions. No agent package is downloaded in this method.
                    isHigherVersionAvailable = SupportAssitInstallerPackage.CheckHigherVersionOfSupportAssistAgentAvailable(installedVersionValue, projectType);
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format(TraceLogConstant.AutoUpgradeHelper + TraceLogConstant.Exception_Message, exception.Message));
            }

            // False covers a failed catalog phase, a caught exception and an already-current
            // install alike.
            return isHigherVersionAvailable;
        }

        /// <summary>
        /// Function to trigger MSP download using SupportAssistAutoupgradeHelper 
        /// </summary>
        /// <param name="installedVersionValue">installed version value</param>
        /// <param name="silentAutoUpdate">silent auto update</param>
        /// <param name="projectType">project type</param>
        /// <param name="periodicConfig">periodic configuration</param>
        /// <returns>Return true on auto update success or false</returns>
        public bool TriggerMSPDownload(string installedVersionValue, string silentAutoUpdate, EProjectType projectType, out SupportAssistAgentConfiguration periodicConfig, out AntiVirusHashDb baseDbDetails, out AntiVirusHashDb updateDbDetails, string baseHashDbVersion, string updateHashDbVersion)
        {
            // Both hash database outputs are assigned only here, so this method always returns
            // them as null. Hash databases are fetched through UpdateHashDb.
            baseDbDetails = null;
            updateDbDetails = null;

            bool successStatus = DeleteExistingFileBeforeUpdate();
            periodicConfig = new SupportAssistAgentConfiguration();
            try
            {
                // Same catalog phase and cleanup as the first TriggerAutoUpdate overload.
                successStatus = SupportAssitInstallerPackage.CreateTemporaryDownloadDirectory() && SupportAssitInstallerPackage.DownloadCatalogFile(string.Empty)
                    && SupportAssitInstallerPackage.ValidateCatalogFileCertificate() && SupportAssitInstallerPackage.DeCompressCatalogFile();

                // Logged whether or not the catalog phase succeeded.
                logger.Info("Started MSP download");
                if (successStatus)
                {
                    logger.Info("SRE Updates");
                    // Get the configuration information from the periodic update file
                    periodicConfig = SupportAssitInstallerPackage.DeCompressPeriodicUpdateFile();
                    // Stops after the hash validation without calling UpgradeSupportAssistAgent.
                    // Installing is a separate call, TriggerMSPInstall.
                    successStatus = SupportAssitInstallerPackage.CheckHigherVersionOfSupportAssistAgentAvailable(installedVersionValue, projectType) &&
                           SupportAssitInstallerPackage.DownloadSupportAssistAgent(projectType) && SupportAssitInstallerPackage.ValidateSupportAssistAgentCertificate()
                           && SupportAssitInstallerPackage.ValidateSupportAssistAgentFileHash(projectType);
                }
            }
            catch (Exception exception)
            {
                successStatus = false;
                logger.Error(string.Format("Exception during auto update- {0}", exception.Message));
            }
            finally
            {
                logger.Info(successStatus ? "Auto Update Success" : "Auto Update Fail");
            }

            return successStatus;
        }

        /// <summary>
        /// Performs only the upgrade call, with no download or validation of its own. Those are
        /// done by TriggerMSPDownload.
        /// </summary>
        public bool TriggerMSPInstall(string silentAutoUpdate, EProjectType projectType)
        {
            bool successStatus = false;
            try
            {
                logger.Info("Triggered Auto Update");
                successStatus = SupportAssitInstallerPackage.UpgradeSupportAssistAgent(silentAutoUpdate, projectType);
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception during auto update- {0}", exception.Message));
            }
            finally
            {
                logger.Info(successStatus ? "Auto Update Success" : "Auto Update Fail");
            }

            return successStatus;
        }

        /// <summary>
        /// url is passed straight to DownloadCatalogFile. The default empty string matches what the
        /// other flows pass. No stale-file cleanup runs first.
        /// </summary>
        public bool UpdateHashDb(string baseHashDbVersion, string updateHashDbVersion, out AntiVirusHashDb baseHashDb, out AntiVirusHashDb updateHashDb, out SupportAssistAgentConfiguration configuration, String url = "")
        {
            baseHashDb = null;
            updateHashDb = null;
            configuration = null;
            bool successStatus = false;
            bool isTemporaryDirectoryCreated = false;
            // Directory creation has its own try, so a failure here only logs and leaves
            // isTemporaryDirectoryCreated false, which skips the catalog phase below.
            try
            {
                // Create a temp directory
                isTemporaryDirectoryCreated = SupportAssitInstallerPackage.CreateTemporaryDownloadDirectory();
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception in AutoUpgradeHelper.TriggerInProcessUpdate- {0}", exception.Message));
            }

            try
            {
                // Download catalog file
                if (isTemporaryDirectoryCreated && SupportAssitInstallerPackage.DownloadCatalogFile(url) && SupportAssitInstallerPackage.ValidateCatalogFileCertificate()
                    && SupportAssitInstallerPackage.DeCompressCatalogFile())
                {
                    successStatus = true;
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format(TraceLogConstant.AutoUpgradeHelper + TraceLogConstant.Exception_Message, exception.Message));
            }

            // The steps in this block sit outside both try blocks. DownloadSREHashDBFile catches
            // its own errors, but the configuration read here is not guarded in this method.
            if (successStatus)
            {
                // Get the configuration information from the periodic update file
                configuration = SupportAssitInstallerPackage.DeCompressPeriodicUpdateFile();

                // The project type comes from application settings, not from a parameter. For
                // example, IsCommercial true selects Commercial.
                EProjectType projectType = ApplicationConfiguration.AppSettings.IsCommercial ? EProjectType.Commercial : EProjectType.Consumer;
                // Download the SRE hash DB file if higher version of SRE HashDB file is available
                DownloadSREHashDBFile(baseHashDbVersion, updateHashDbVersion, projectType, out baseHashDb, out updateHashDb);
            }
            if(baseHashDb!=null)
                logger.Info("Base Hash Downloaded");
            if(updateHashDb!=null)
                logger.Info("Update Hash Downloaded");

            // Success means at least one database was downloaded. For example, if the base version
            // is current but a newer update database is downloaded, baseHashDb is null,
            // updateHashDb is set, and the result is true. configuration may be set even when this
            // returns false.
            return baseHashDb != null || updateHashDb != null;
        }

        public bool DownloadExtractDriverModelCabFile()
        {
            bool successStatus = false;
            try
            {
                // Unlike the other flows, this passes true as an extra argument to the catalog
                // download, certificate validation and decompression calls.
                if (SupportAssitInstallerPackage.CreateTemporaryDownloadDirectory()
                    && SupportAssitInstallerPackage.DownloadCatalogFile(string.Empty, true)
                    && SupportAssitInstallerPackage.ValidateCatalogFileCertificate(true)
                    && SupportAssitInstallerPackage.DeCompressCatalogFile(true))
                {
                    // Reached only after all four catalog steps return true. Otherwise the result
                    // stays false.
                    successStatus = DownlaodExtractCSV();
                }
            }
            catch (Exception exp)
            {
                logger.Error(string.Format("Failed to download or extract CSV file. Reason: {0}", exp.Message));
            }
            return successStatus;
        }

        private bool DownlaodExtractCSV()
        {
            // Takes the first .csv found in the temporary download folder. An empty name means
            // nothing is moved, yet the method still returns true.
            string csvFile = GetCsvFile(AutoUpdateSettings.TemporaryDownloadPath);
            if (!string.IsNullOrEmpty(csvFile))
            {
                // Only one existing .csv in the destination is removed. Any other .csv files there
                // remain.
                string oldcsvFile = GetCsvFile(ApplicationConstant.CsvLogFilePath);
                if (!string.IsNullOrEmpty(oldcsvFile))
                {
                    //Delete the old file and move the new one
                    FileUtility.DeleteFile(Path.Combine(ApplicationConstant.CsvLogFilePath, oldcsvFile));
                }
                // The old file is deleted before the move, so a destination with the same name is
                // already gone. For example, with temp holding a.csv and the destination holding
                // b.csv, b.csv is deleted and a.csv is moved into the destination folder.
                FileUtility.MoveFile(Path.Combine(AutoUpdateSettings.TemporaryDownloadPath, csvFile), Path.Combine(ApplicationConstant.CsvLogFilePath, csvFile));
            }
            return true;
        }

        /// <summary>
        /// Returns the bare file name, or an empty string when the folder is missing or holds no
        /// .csv file.
        /// </summary>
        private string GetCsvFile(string dir)
        {
            string csvFile = string.Empty;
            if (Directory.Exists(dir))
            {
                // Directory.GetFiles does not guarantee ordering, so with several matches the
                // chosen file is not fixed.
                string[] files = Directory.GetFiles(dir, "*.csv");
                if (files.Length > 0)
                {
                    // Length is already known to be above zero, so FirstOrDefault yields a path
                    // here.
                    string firstMatchingFile = files.FirstOrDefault();
                    if (!string.IsNullOrEmpty(firstMatchingFile))
                    {
                        csvFile = Path.GetFileName(firstMatchingFile);
                    }
                }
            }
            return csvFile;
        }

        /// <summary>
        /// The base and update databases are handled independently: each is version-checked, its
        /// folder is prepared, and it is downloaded. An exception in the base part skips the update
        /// part, leaving updateHashDb null.
        /// </summary>
        private bool DownloadSREHashDBFile(string baseHashDbVersion, string updateHashDbVersion, EProjectType projectType, out AntiVirusHashDb baseHashDb, out AntiVirusHashDb updateHashDb)
        {
            baseHashDb = null;
            updateHashDb = null;
            try
            {
                logger.Info("Started downloading SRE HashDB file.");

                string sreInstallationPath = SupportAssitInstallerPackage.LocalSupportAssistAgentHashDbPath;
                if (SupportAssitInstallerPackage.CheckHigherVersionOfBaseHashDbIsAvailable(baseHashDbVersion))
                {
                    SupportAssitInstallerPackage.CreateSreFolderForDb(sreInstallationPath);
                    // The first argument selects base (true) or update (false). A failed download
                    // forces the out value back to null, so callers can test for null alone.
                    if (!SupportAssitInstallerPackage.DownloadSupportAssistAgentHashDb(true, sreInstallationPath, out baseHashDb))
                        baseHashDb = null;
                }

                if (SupportAssitInstallerPackage.CheckHigherVersionOfUpdateHashDbIsAvailable(updateHashDbVersion))
                {

                    // The folder is prepared again for the update database, so this branch works
                    // even when the base branch was skipped.
                    SupportAssitInstallerPackage.CreateSreFolderForDb(sreInstallationPath);
                    if (!SupportAssitInstallerPackage.DownloadSupportAssistAgentHashDb(false, sreInstallationPath, out updateHashDb))
                        updateHashDb = null;
                }
            }
            catch (Exception exception)
            {
                logger.Error(TraceLogConstant.AutoUpgradeHelper_Downloading_SRE_HASHDB_File_Exception + exception.Message);
            }

            // Returns true on every path. Results are reported only through the out parameters.
            return true;
        }

        /// <summary>
        /// Check whether SRE feature is enabled
        /// </summary>
        /// <param name="installedVersion">installed version</param>
        /// <returns>return true if SRE is enabled else false</returns>
        public bool IsSREEnabled(string installedVersion)
        {
            // Each call runs a full catalog download through GetPeriodicConfig. When no
            // configuration is obtained, or anything throws, including a null installedVersion in
            // the overload below, SRE counts as enabled.
            try
            {
                SupportAssistAgentConfiguration periodicConfig = GetPeriodicConfig();
                if (periodicConfig != null && periodicConfig.PeriodicConfiguration != null)
                {
                    return IsSREEnabled(periodicConfig, installedVersion);
                }

            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception during periodic config download- {0}", exception.Message));
            }

            return true;
        }

        private bool IsSREEnabled(SupportAssistAgentConfiguration periodicConfig, string installedVersion)
        {
            // A missing or empty exclusion list means no installed version is excluded.
            if (periodicConfig.PeriodicConfiguration.SreExcludeVersions == null || periodicConfig.PeriodicConfiguration.SreExcludeVersions.Length == 0)
                return true;

            foreach (String regexString in periodicConfig.PeriodicConfiguration.SreExcludeVersions.ToList())
            {
                // Each entry is a regex. Both the pattern and the version are lowercased, and
                // IsMatch succeeds on a match anywhere in the string. For example, the entry
                // ^3\.2\. excludes version 3.2.1 (returns false) but not 3.20.0 or 13.2.1.
                Regex reg = new Regex(regexString.ToLower());
                if (reg.IsMatch(installedVersion.ToLower()))
                    return false;
            }

            return true;
        }

        private SupportAssistAgentConfiguration GetPeriodicConfig()
        {
            try
            {
                SupportAssistAgentConfiguration periodicConfig = new SupportAssistAgentConfiguration();
                string tempDownloadPath = AutoUpdateSettings.TemporaryDownloadPath;
                // Clears the same cached downloads as DeleteExistingFileBeforeUpdate, except the
                // compressed SRE file, so the catalog below is freshly downloaded.
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, SR_Constants.TempCompressedSAInstallerCabFileName));
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, SR_Constants.TempSARegistryPatchCabFileName));
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, SR_Constants.TempForceUpdateCabFileName));
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, AutoUpdateSettings.CatalogFileName));
                FileUtility.DeleteFile(System.IO.Path.Combine(tempDownloadPath, AutoUpdateSettings.HashDbCatalogFileName));
                // Returns the decompressed configuration only if the whole catalog phase succeeds.
                // Otherwise it falls through to return null.
                if (SupportAssitInstallerPackage.CreateTemporaryDownloadDirectory() && SupportAssitInstallerPackage.DownloadCatalogFile(string.Empty) && SupportAssitInstallerPackage.ValidateCatalogFileCertificate()
                    && SupportAssitInstallerPackage.DeCompressCatalogFile())
                {
                    // Get the configuration information from the periodic update file
                    periodicConfig = SupportAssitInstallerPackage.DeCompressPeriodicUpdateFile();

                    return periodicConfig;
                }
            }
            catch (Exception exception)
            {
                // Exceptions propagate to the caller. Both public callers, IsSREEnabled and
                // IsBradburyEnabled, catch and log them.
                throw exception;
            }
            return null;
        }

        /// <summary>
        /// The default here is false when no configuration is obtained or anything throws. This is
        /// the opposite of IsSREEnabled, which defaults to true.
        /// </summary>
        public bool IsBradburyEnabled()
        {
            try
            {
                SupportAssistAgentConfiguration periodicConfig = GetPeriodicConfig();
                if (periodicConfig != null && periodicConfig.PeriodicConfiguration != null)
                {
                    return periodicConfig.PeriodicConfiguration.IsBradburyEnabled;
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception on checking Bradbury enabled or not- {0}", exception.Message));
            }
            return false;
        }

        /// <summary>
        /// Generate catalog cab file
        /// </summary>
        /// <param name="catalogFile">catalog file to be compressed</param>
        /// <param name="stateManagementDir">sa directory to generate new catalog cab file</param>
        /// <returns>completion status</returns>
        public string GenerateCatalogCabFile(string catalogFile, string stateManagementDir)
        {
            // Returns a status string instead of throwing: a validation message, the result of
            // CabUtility.Compress, or a formatted exception message.
            try
            {
                // Inputs are rejected in order: an empty path, a file that does not exist, then a
                // zero-length file.
                if (string.IsNullOrEmpty(catalogFile))
                {
                    return ApplicationMessage.CatalogFileRequired;
                }
                else if (!File.Exists(catalogFile))
                {
                    return ApplicationMessage.CatalogFileInvalid;
                }
                else if (new FileInfo(catalogFile).Length <= 0)
                {
                    return ApplicationMessage.CatalogFileInvalid;
                }

                string dependentCompressedCatalogFile = Path.Combine(stateManagementDir, AutoUpdateSettings.CompressedCatalogFileName);

                // An existing compressed catalog in stateManagementDir is never overwritten. The
                // caller gets a message naming its path instead.
                if (File.Exists(dependentCompressedCatalogFile))
                {
                    return string.Format(ApplicationMessage.CatalogCabFileExists, dependentCompressedCatalogFile);
                }

                FileInfo fileInfo = new FileInfo(catalogFile);
                string catlogFileDirectory = fileInfo.DirectoryName;
                if (string.IsNullOrEmpty(catlogFileDirectory))
                {
                    return ApplicationMessage.CatalogDirectoryError;
                }

                // The input is copied under the configured catalog file name beside the source, so
                // the cab entry carries that name whatever the input file was called.
                string targetCatalogFile = Path.Combine(catlogFileDirectory, AutoUpdateSettings.CatalogFileName);

                FileUtility.CopyFile(catalogFile, targetCatalogFile);
                string generateStatus = CabUtility.Compress(new string[] { targetCatalogFile }, dependentCompressedCatalogFile);
                // The renamed copy is removed once compression returns.
                FileUtility.DeleteFile(targetCatalogFile);

                return generateStatus;
            }
            catch (Exception exception)
            {
                // The formatted message is both logged and returned as the result.
                string exceptionMsg = string.Format(ApplicationMessage.CatalogCabFileException, exception.Message);
                logger.Error(exceptionMsg);
                return exceptionMsg;
            }
        }
    }
}
