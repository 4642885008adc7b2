/*
 * Runs an auto-upgrade of the SupportAssist agent and its hash databases from signed cab and
 * package files kept in one temporary download folder. Catalog cabs are downloaded, checked for
 * signature and subject, and unpacked, and the catalog is then read to compare the installed
 * version with the catalog products, whose WMI or registry dependency rules decide which product
 * applies. The chosen product and the installer path are kept in instance fields. The version
 * check must therefore run before the package download, and the download must run before its
 * certificate check, hash check and launch. Hash database packages follow a similar path, but
 * their signature and hash are verified inside the download call itself.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Linq;

namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    using Torritix.Services.SupportAssist.ApplicationSettings;
    using Torritix.Services.SupportAssist.CommonUtilities;
    using Torritix.Services.SupportAssist.DomainModel;
    using Torritix.Services.SupportAssist.DomainModel.Generated;
    using Logger;
    using Microsoft.Win32;
    #region SupportAssistInstallerPackage

    /// <summary>
    /// Implements the interface ISupportAssistInstallerPackage which provides method to install SRE.
    /// </summary>
    public class SupportAssistInstallerPackage : ISupportAssistInstallerPackage
    {
        #region Private Static Members

        /// <summary>
        /// Trace object to log traces
        /// </summary>
        private static readonly ILogger logger = LogManager.GetLogger(typeof(SupportAssistInstallerPackage), "");

        /// <summary>
        /// Name of the periodic update cab file.
        /// </summary>
        private const string supportAssistAgentPeriodicUpdateCabName = "SupportAssistAgentPeriodicUpdate.cab";

        #endregion

        #region Private Members

        /// <summary>
        /// core product SRE installer package.
        /// </summary>
        private TorritixSoftwareBundleProduct4 commercialProductFromCatalogFile;

        /// <summary>
        /// Latest HashDb product.
        /// </summary>
        private HashDBProduct latestBaseHashDBProduct;

        /// <summary>
        /// Latest HashDb product.
        /// </summary>
        private HashDBProduct2 latestUpdateHashDBProduct;

        /// <summary>
        /// core product SRE installer package.
        /// </summary>
        private TorritixSoftwareBundleProduct2 consumerProductFromCatalogFile;

        #endregion

        #region Dependency Properties

        /// <summary>
        /// Gets or sets the configuration reader writer dependency.
        /// </summary>
        [Unity.Dependency]
        public IConfigurationReaderWriter ConfigurationReaderWriter { get; set; }

        /// <summary>
        /// Gets or Sets the SupportAssistAgentHashDbFileReader dependency
        /// </summary>
        [Unity.Dependency]
        public ISupportAssistAgentHashDbFileReader SupportAssistAgentHashDbFileReader { get; set; }

        /// <summary>
        /// Gets or Sets the SupportAssistAgentCatalogFileReader dependency
        /// </summary>
        [Unity.Dependency]
        public ISupportAssistAgentCatalogFileReader SupportAssistAgentCatalogFileReader { get; set; }

        /// <summary>
        /// Gets or Sets the download manager dependency.
        /// </summary>
        [Unity.Dependency]
        public DownloadManager.IDownloadManager DownloadManager { get; set; }

        /// <summary>
        /// Gets or sets the auto update settings dependency.
        /// </summary>
        [Unity.Dependency]
        public IAutoUpdateSettings AutoUpdateSettings { get; set; }

        /// <summary>
        /// Gets or sets the common configuration reader.
        /// </summary>
        [Unity.Dependency]
        public DomainModel.ISupportAssistAgentCommonConfigurationReader CommonConfigurationReader { get; set; }

        #endregion Dependency Properties

        #region Properties

        /// <summary>
        /// Gets or sets the DownloadApplicationPath.
        /// </summary>
        private string DownloadApplicationPath { get; set; }

        /// <summary>
        /// Format: FTPServerBasePath DriversLogFiles/SupportAssistAgentCatalogCompressed.cab"
        /// </summary>
        private string PkgResourceCatalogFileLocation
        {
            get
            {
                // The URL is rebuilt from AutoUpdateSettings on every read, so a changed
                // FtpServerUrl or CompressedCatalogFileName takes effect on the next call.
                // DownloadCatalogFile uses it only when no url argument is given and the driver
                // model flag is false.
                return AutoUpdateSettings.FtpServerUrl + SupportAssistConstants.HttpForwardSlash + AutoUpdateSettings.CompressedCatalogFileName;
            }
        }

        /// <summary>
        /// Format: FTPServerBasePath DriversLogFiles/SupportAssistAgentDriverModel.cab"
        /// </summary>
        private string PkgResourceCatalogFileLocationForDriverModelCabFile
        {
            get
            {
                // This is the remote source DownloadCatalogFile picks when
                // downloadDriverModelCabFile is true and no explicit url is passed. It is joined
                // the same way as the catalog URL: base URL, then
                // SupportAssistConstants.HttpForwardSlash, then the file name from settings.
                return AutoUpdateSettings.FtpServerUrl + SupportAssistConstants.HttpForwardSlash + AutoUpdateSettings.CompressedDriverModellogFileName;
            }
        }

        /// <summary>
        /// Format: FTPServerBasePath "AutoUpdate"
        /// </summary>
        private string FTPServerAutoUpdatePath
        {
            get
            {
                // DownloadPeriodicUpdateFiles downloads from this folder-style address itself, not
                // from a file named inside it. The response is stored locally under the periodic
                // update cab name.
                return AutoUpdateSettings.FtpServerUrl + SupportAssistConstants.HttpForwardSlash + "AutoUpdate";
            }
        }

        /// <summary>
        /// Periodic update path in TemporaryDownload Path
        /// </summary>
        private string LocalDownloadedPeriodicUpdateCabFile
        {
            get
            {
                // Both DownloadPeriodicUpdateFiles and ValidatePeriodicUpdateFileCertificate use
                // this path, so the certificate check always examines the file the download wrote,
                // inside the temporary download folder.
                return Path.Combine(AutoUpdateSettings.TemporaryDownloadPath, supportAssistAgentPeriodicUpdateCabName);
            }
        }


        /// <summary>
        /// Local File Path to which file has to be downloaded for "DriversLogFiles/SupportAssistAgentCatalogCompressed.cab"
        /// Format: CSIDLApplicationDataPath + SRE_SUPPORTASSIST_FILE_PATH + "SupportAssistAgentCatalogCompressed.cab"
        /// </summary>
        private string LocalDownloadedCatalogFile
        {
            get
            {
                // DownloadCatalogFile, ValidateCatalogFileCertificate and DeCompressCatalogFile
                // choose this path when their driver model flag is false. A caller must pass the
                // same flag to all three so that they work on one file.
                return Path.Combine(AutoUpdateSettings.TemporaryDownloadPath, AutoUpdateSettings.CompressedCatalogFileName);
            }
        }

        /// <summary>
        /// Local File Path to which file has to be downloaded for "DriversLogFiles/SupportAssistAgentCatalog.xml"
        /// Format: CSIDLApplicationDataPath + SRE_SUPPORTASSIST_FILE_PATH + "SupportAssistAgentCatalog.xml"
        /// </summary>
        private string LocalDownloadedUncompressedCatalogFile
        {
            get
            {
                // The catalog is expected here after DeCompressCatalogFile unpacks the cab into
                // the same folder. The version check, the package download and the agent hash
                // check all read it, so the cab must contain a file named
                // AutoUpdateSettings.CatalogFileName.
                return Path.Combine(AutoUpdateSettings.TemporaryDownloadPath, AutoUpdateSettings.CatalogFileName);
            }
        }

        /// <summary>
        /// Local File Path to which file has to be downloaded for "DriversLogFiles/SupportAssistAgentCatalogCompressed.cab"
        /// Format: CSIDLApplicationDataPath + SRE_SUPPORTASSIST_FILE_PATH + "SupportAssistAgentCatalogCompressed.cab"
        /// </summary>
        private string LocalDownloadedDriverModelCabFile
        {
            get
            {
                // This is the local target for the driver model cab, chosen by the three catalog
                // methods when their flag is true. It shares the temporary folder with the
                // ordinary catalog cab.
                return Path.Combine(AutoUpdateSettings.TemporaryDownloadPath, AutoUpdateSettings.CompressedDriverModellogFileName);
            }
        }

        /// <summary>
        /// Gets the local downloaded hash db file.
        /// </summary>
        private string LocalDownloadedHashDbFile
        {
            get
            {
                // Both hash DB checks and DownloadSupportAssistAgentHashDb read this file from the
                // temporary folder, the checks to pick a product and the download to get the base
                // URL. It has to be present there before either check runs.
                return Path.Combine(AutoUpdateSettings.TemporaryDownloadPath, AutoUpdateSettings.HashDbCatalogFileName);
            }
        }

        /// <summary>
        /// Gets the local downloaded common configuration file.
        /// </summary>
        private string LocalDownloadedCommonConfigurationFile
        {
            get
            {
                // IsPremiumPlusEnabled reads this file; a missing or unreadable file only leads to
                // the default out values there.
                return Path.Combine(AutoUpdateSettings.TemporaryDownloadPath, AutoUpdateSettings.CommonConfigurationFileName);
            }
        }

        /// <summary>
        /// Local Path to which file has to be downloaded (CSIDLApplicationDataPath + SRE_SUPPORTASSIST_FILE_PATH)
        /// </summary>
        private string SystemDownloadPath
        {
            get
            {
                // This is the same folder as TemporaryDownloadPath. DownloadSupportAssistAgent
                // joins the installer file name to it, so the installer lands beside the catalogs
                // that DeleteTemporaryDownloadFolder later passes for deletion.
                return AutoUpdateSettings.TemporaryDownloadPath;
            }
        }

        /// <summary>
        /// Gets the local Supportassist agent ExeFile path
        /// </summary>
        private string SupportAssistAgentExeFilePath
        {
            get
            {
                // In the single-agent catalog layout, DownloadSupportAssistAgent downloads to a
                // file with this same name in the same folder, so this path and
                // DownloadApplicationPath then coincide.
                return Path.Combine(AutoUpdateSettings.TemporaryDownloadPath, AutoUpdateSettings.SupportAssistAgentExeFileName);
            }
        }

        /// <summary>
        /// Path where sre agent will download the antivirus DbFiles
        /// </summary>
        public string LocalSupportAssistAgentHashDbPath
        {
            get
            {
                // Path.Combine with a single argument returns it unchanged, so this is just the
                // common application data folder.
                string solutionPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                // The commercial flag is tested before the Promanage flag, so if both are set the
                // commercial path wins. If neither is set, the consumer path below is used.
                if (ApplicationConfiguration.AppSettings.IsCommercial)
                {
                    // Each constant is appended to the folder by plain concatenation, so any
                    // separator between them must come from the constant. Guid.NewGuid runs on
                    // every read, so two reads of this property give two different folders and a
                    // caller must read it once and keep the value.
                    return Path.Combine(solutionPath + SupportAssistConstants.LocalAntiVirusDbPath_SRC, Guid.NewGuid().ToString());
                }
                else if (ApplicationConfiguration.AppSettings.IsPromanage)
                {
                    return Path.Combine(solutionPath + SupportAssistConstants.LocalAntiVirusDbPath_Pro, Guid.NewGuid().ToString());
                }

                // This is the fallback for every setup that is neither commercial nor Promanage.
                return Path.Combine(solutionPath + SupportAssistConstants.LocalAntiVirusDbPath_Consumer, Guid.NewGuid().ToString());
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// CreateSreFolderForDb
        /// </summary>
        /// <returns></returns>
        public bool CreateSreFolderForDb(string path)
        {
            // Any exception from DirectoryUtility.CreateDirectory becomes a false result instead
            // of propagating. Only a fixed message is logged, so the cause is not recorded here.
            try
            {
                DirectoryUtility.CreateDirectory(path);
                return true;
            }
            catch (System.Exception)
            {
                logger.Error("Error in creating sre folder for hashdb.");
                return false;
            }
        }

        /// <summary>
        /// Download Periodic update file
        /// </summary>
        /// <returns></returns>
        public bool DownloadPeriodicUpdateFiles()
        {
            bool IsPeriodicUpdateFileDownloadStarted = false;            
            try
            {
                logger.Info("Started downloading Periodic update cab");
                // Only WebExceptionStatus.Success counts as success. Any other status gives false
                // without an exception, while thrown exceptions are logged and rethrown, so
                // callers must handle both outcomes.
                IsPeriodicUpdateFileDownloadStarted = (this.DownloadManager.DownLoad(FTPServerAutoUpdatePath, LocalDownloadedPeriodicUpdateCabFile) == WebExceptionStatus.Success);
                if (IsPeriodicUpdateFileDownloadStarted)
                {
                    logger.Info(string.Format("Downloaded method invoked successfully for Periodic update cab from path {0}",LocalDownloadedPeriodicUpdateCabFile));
                }
                else
                {
                    logger.Error("Initiation of downloading Periodic update cab failed");
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred during downloading periodic update cab. Exception thrown: {0}", exception.Message));
                // A bare throw keeps the original stack trace for the caller.
                throw;
            }
            return IsPeriodicUpdateFileDownloadStarted;
        }

        /// <summary>
        /// Validate certificate subject and signature 
        /// </summary>
        /// <returns></returns>
        public bool ValidatePeriodicUpdateFileCertificate()
        {
            try
            {
                logger.Info("Started certificate validation for periodic update cab.");

                // A false result means the signature or subject check failed on the file the
                // periodic download wrote. A CryptographicException is logged with the file path
                // by the first catch and rethrown, and any other exception is logged by the second
                // catch.
                bool isSubjectAndSignatureValid = CertificateUtility.ValidateCertificateSignatureAndSubject(LocalDownloadedPeriodicUpdateCabFile, null);
                if (isSubjectAndSignatureValid)
                {
                    logger.Info("Successfully completed certificate validation for periodic update cab.");
                }
                else
                {
                    logger.Error("Certificate validation for periodic update cab failed.");
                }

                return isSubjectAndSignatureValid;
            }
            catch (CryptographicException)
            {
                logger.Error(string.Format("Unable to get certificate or certificate not available for file: {0}", LocalDownloadedPeriodicUpdateCabFile));
                throw;
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Cab certificate validation failed with error: {0}", exception.Message));
                throw;
            }
        }

        /// <summary>
        /// Decompress the downloaded periodic update 
        /// </summary>
        /// <returns></returns>
        public SupportAssistAgentConfiguration DeCompressPeriodicUpdateFile()
        {
            // This default-constructed object is the fallback result, so the method returns a
            // configuration object even when reading fails.
            SupportAssistAgentConfiguration supportAssistAgentConfiguration = new SupportAssistAgentConfiguration();            
            try
            {
                // The method does not itself unpack the periodic cab. It passes the temporary
                // folder, not the cab path, to ConfigurationReaderWriter.Read, so whatever Read
                // needs must already be in that folder.
                string appProfileFilePath = AutoUpdateSettings.TemporaryDownloadPath;
                logger.Info("Started reading SupportAssist agent app profile.");
                logger.Info(string.Format("File path of app profile is {0}",appProfileFilePath));
                try
                {
                    logger.Info("Started reading SupportAssist agent app profile.");
                    supportAssistAgentConfiguration = this.ConfigurationReaderWriter.Read(appProfileFilePath);
                }
                catch (Exception exception)
                {
                    // This inner catch swallows read failures, so the fallback object is returned.
                    // The outer catch only sees exceptions raised outside the Read call, such as
                    // from the logging lines.
                    logger.Error("Error occurred while reading Supportassist agent app profile" ,exception);
                }
             
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred while populating SupportAssist app profile. Exception thrown: {0}", exception.Message));
                throw;
            }

            return supportAssistAgentConfiguration;
        }

        /// <summary>
        /// Delete files if exists and create empty directory for downloading
        /// new files.
        /// </summary>
        /// <returns></returns>
        public bool CreateTemporaryDownloadDirectory()
        {
            try
            {
                string directoryPath = this.AutoUpdateSettings.TemporaryDownloadPath;
                // A null or empty setting is turned into an exception, which the catch below logs
                // and rethrows. Callers therefore see an exception here, and the method never
                // returns false.
                if (string.IsNullOrEmpty(directoryPath))
                {
                    throw new System.Exception("Invalid download path");
                }
                else
                {
                    logger.Info("Path is " + directoryPath);
                    // A missing folder is created and the method returns true at once. An existing
                    // folder is emptied instead, and that path also returns true.
                    if (!Directory.Exists(directoryPath))
                    {
                        DirectoryUtility.CreateDirectory(directoryPath);
                        logger.Info(string.Format("{0} is created successfully", directoryPath));
                        return true;
                    }
                    else
                    {
                        logger.Info("Directory already exists, going to delete its contents");
                        // Emptying matters because DeCompressCatalogFile unpacks into this folder
                        // and later steps read files back by fixed names. Without it, a file left
                        // from an earlier run could be read if the new cab lacked it.
                        DirectoryUtility.DeleteFilesInDirectory(directoryPath);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred while creating temporary directory.Exception thrown: {0}", exception.Message));
                throw;
            }

            return true;
        }

        /// <summary>
        /// download Catalog file
        /// </summary>
        /// <returns></returns>
        public bool DownloadCatalogFile(string url = "", bool downloadDriverModelCabFile = false)
        {
            bool IsCatalogFileDownloadStarted = false;
            string pkgResourceFileLocation = string.Empty;
            try
            {
                // The flag picks the local target here and also the default remote source below.
                // An explicit url replaces only the source: with a url and the flag true, that url
                // is saved as the driver model cab.
                string catalogFile = downloadDriverModelCabFile ? this.LocalDownloadedDriverModelCabFile : this.LocalDownloadedCatalogFile;
                logger.Info("Started downloading catalog cab");

                // The empty default for url means the address is taken from AutoUpdateSettings.
                if (!string.IsNullOrEmpty(url))
                {
                    pkgResourceFileLocation = url;
                }
                else
                {
                    pkgResourceFileLocation = downloadDriverModelCabFile ? this.PkgResourceCatalogFileLocationForDriverModelCabFile : this.PkgResourceCatalogFileLocation;
                }
                // As with the periodic download, only WebExceptionStatus.Success gives true. Other
                // statuses return false, and exceptions are logged and rethrown.
                IsCatalogFileDownloadStarted = (this.DownloadManager.DownLoad(pkgResourceFileLocation, catalogFile) == WebExceptionStatus.Success);
                if (IsCatalogFileDownloadStarted)
                {
                    logger.Info(string.Format("Downloaded method invoked successfully for catalog cab from path {0}",catalogFile));
                }
                else
                {
                    logger.Error("Initiation of downloading catalog cab failed");
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred during downloading catalog.Exception thrown: {0}", exception.Message));
                throw;
            }

            return IsCatalogFileDownloadStarted;
        }

        /// <summary>
        /// validate Catalog file certificate subject and signature 
        /// </summary>
        /// <returns></returns>
        public bool ValidateCatalogFileCertificate(bool downloadDriverModelCabFile = false)
        {
            // The path is declared outside the try so the CryptographicException handler can log
            // which file failed.
            string catalogFile = string.Empty;
            try
            {
                // The flag must match the one given to DownloadCatalogFile, or the check looks at
                // a different cab than the one just downloaded.
                catalogFile = downloadDriverModelCabFile ? this.LocalDownloadedDriverModelCabFile : this.LocalDownloadedCatalogFile;
                logger.Info("Started certificate validation for catalog cab.");

                bool isSubjectAndSignatureValid = CertificateUtility.ValidateCertificateSignatureAndSubject(catalogFile, null);
                if (isSubjectAndSignatureValid)
                {
                    logger.Info("Successfully completed certificate validation for catalog cab.");
                }
                else
                {
                    logger.Error("Certificate validation for catalog cab failed.");
                }

                return isSubjectAndSignatureValid;
            }

            catch (CryptographicException)
            {
                logger.Error(string.Format("Unable to get certificate or certificate not available for file: {0}", catalogFile));
                throw;
            }

            catch (Exception exception)
            {
                logger.Error(string.Format("Cab certificate validation failed with error: {0}", exception.Message));
                throw;
            }
        }

        /// <summary>
        /// DeCompress Catalog File
        /// </summary>
        /// <returns></returns>
        public bool DeCompressCatalogFile(bool downloadDriverModelCabFile = false)
        {
            bool IsSuccess = false;
            try
            {
                // The same flag chooses which downloaded cab is unpacked.
                string sourceFilePath = downloadDriverModelCabFile ? this.LocalDownloadedDriverModelCabFile : this.LocalDownloadedCatalogFile;
                logger.Info("Started decompressing catalog cab");
                // The cab is unpacked into the folder that holds it. The result of
                // CabUtility.Decompress is returned as is, and a false result is logged rather
                // than thrown.
                IsSuccess = CabUtility.Decompress(sourceFilePath, AutoUpdateSettings.TemporaryDownloadPath);
                if (IsSuccess)
                {
                    logger.Info(string.Format("File is decompressed successfully at: {0}", AutoUpdateSettings.TemporaryDownloadPath));
                }
                else
                {
                    logger.Error("Decompression of catalog is failed.");
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred during decompression of catalog cab. Exception thrown: {0}", exception.Message));
                throw;
            }

            return IsSuccess;
        }

        /// <summary>
        /// Check higher version of SREAgent version available in Catalog.xml
        /// </summary>
        /// <param name="installedversionvalue"></param>
        /// <returns></returns>
        public bool CheckHigherVersionOfSupportAssistAgentAvailable(string installedVersionValue, EProjectType projectType)
        {
            bool higherVersionAvailable = false;

            try
            {
                logger.Info(string.Format("Current running supportassist agent version is: {0}", installedVersionValue));

                // The catalog version decides the layout. A null or empty value, or one equal to
                // SupportAssistConstants.SupportAssistAgentCabVersion, means the single-agent
                // layout; any other value means the product-list layout.
                // DownloadSupportAssistAgent and ValidateSupportAssistAgentFileHash make the same
                // test, so all three take the same branch for a given catalog.
                string versionFromCatlogFile = this.SupportAssistAgentCatalogFileReader.GetCatalogVersionFromCatalogFile(this.LocalDownloadedUncompressedCatalogFile);
                if (string.IsNullOrEmpty(versionFromCatlogFile) || versionFromCatlogFile.Equals(SupportAssistConstants.SupportAssistAgentCabVersion))
                {
                    // An empty installed version gives false in this branch without reading the
                    // catalog's agent version.
                    if (!string.IsNullOrEmpty(installedVersionValue))
                    {
                        // Four dot-separated parts are expected. For "1.2.3" the array has three
                        // items, so reading index 3 throws IndexOutOfRangeException, which the
                        // catch logs and rethrows. Parts after the fourth are ignored.
                        string[] Split_Array = installedVersionValue.Split('.');
                        TorritixSoftwareBundleProductVersion currentrunningVersion = new TorritixSoftwareBundleProductVersion()
                        {
                            MajorVersion = Split_Array[0],
                            MinorVersion = Split_Array[1],
                            BuildNumber = Split_Array[2],
                            Revision = Split_Array[3]
                        };

                        logger.Info("Started reading Supportassistagent details from catalog file.");
                        TorritixSoftwareBundleProductVersion supportassistlatestversion = this.SupportAssistAgentCatalogFileReader.GetVersionOfLatestSupportAssistAgent(this.LocalDownloadedUncompressedCatalogFile);
                        logger.Info(string.Format("Latest supportassist agent version as per catalog is: {0}", supportassistlatestversion.MajorVersion + '.' + supportassistlatestversion.MinorVersion + '.' + supportassistlatestversion.BuildNumber + '.' + supportassistlatestversion.Revision));

                        if ((IsHigherVersionIsAvailable(currentrunningVersion, supportassistlatestversion)))
                        {
                            logger.Info("Higher version of SupportAssistAgent is available.");
                            higherVersionAvailable = true;
                        }
                        else
                        {
                            logger.Info("Higher version of SupportAssistAgent is not available.");
                        }
                    }
                }
                else
                {
                    // SRC_2_0 uses the commercial rules. Every other project type uses the
                    // consumer rules here, although DownloadSupportAssistAgent handles only
                    // SRC_1_0 for consumer products.
                    if (projectType == EProjectType.SRC_2_0)
                    {
                        higherVersionAvailable = CheckLatestCommercialVersionFromCatalogue(installedVersionValue);
                    }
                    else
                    {
                        higherVersionAvailable = CheckLatestConsumerVersionFromCatalogue(installedVersionValue);
                    }
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred while checking higher version. Exception thrown: {0}", exception.Message));
                throw;
            }

            return higherVersionAvailable;
        }

        /// <summary>
        /// CheckLatestCommercialVersionFromCatalogue
        /// </summary>
        /// <param name="installedVersionValue"></param>
        /// <returns></returns>
        private bool CheckLatestCommercialVersionFromCatalogue(string installedVersionValue)
        {
            bool higherVersionAvailable = false;
            // An empty installed version gives false before the catalog is read, and the product
            // field is left unchanged.
            if (string.IsNullOrEmpty(installedVersionValue))
            {
                return false;
            }

            logger.Info("Started reading products details from catalog file.");
            TorritixSoftwareBundleProduct4[] torritixSoftwareBundleProducts = this.SupportAssistAgentCatalogFileReader.GetCommercialProductsDetailFromCatalogFile(this.LocalDownloadedUncompressedCatalogFile);
            // A null or empty product list gives false, and the product field keeps whatever value
            // it had before.
            if(torritixSoftwareBundleProducts == null || torritixSoftwareBundleProducts.Length == 0)
            {
                logger.Info("Product details are not available in catalog.");
                return false;
            }

            List<TorritixSoftwareBundleProduct4> productList = torritixSoftwareBundleProducts.ToList();
            // The field is first seeded with the first product. The loop replaces it with an
            // accepted product, or clears it to null when a product's version is not higher or a
            // group fails after its first condition.
            this.commercialProductFromCatalogFile = productList.FirstOrDefault();

            // The same four-part split as in the single-agent branch applies, with the same
            // exception for fewer parts.
            string[] Split_Array = installedVersionValue.Split('.');
            TorritixSoftwareBundleProductVersion currentrunningVersion = new TorritixSoftwareBundleProductVersion()
            {
                MajorVersion = Split_Array[0],
                MinorVersion = Split_Array[1],
                BuildNumber = Split_Array[2],
                Revision = Split_Array[3]
            };

            // Products are scanned in catalog order and the first accepted one wins, because both
            // acceptance paths break out of this loop. The order in the catalog therefore sets the
            // priority.
            foreach (TorritixSoftwareBundleProduct4 torritixSoftwareBundleProduct in productList)
            {
                TorritixSoftwareBundleProductVersion2 supportassistlatestversion = torritixSoftwareBundleProduct.Version;
                TorritixSoftwareBundleProductVersion latestAvailableversion = new TorritixSoftwareBundleProductVersion()
                {
                    MajorVersion = supportassistlatestversion.MajorVersion,
                    MinorVersion = supportassistlatestversion.MinorVersion,
                    BuildNumber = supportassistlatestversion.BuildNumber,
                    Revision = supportassistlatestversion.Revision
                };

                logger.Info(string.Format("Latest Product agent version as per catalog is: {1} for {0}", torritixSoftwareBundleProduct.DisplayName, latestAvailableversion.MajorVersion + '.' + latestAvailableversion.MinorVersion + '.' + latestAvailableversion.BuildNumber + '.' + latestAvailableversion.Revision));
                bool itemFoundToExclude = false;
                bool validate = true;
                logger.Info(string.Format("Validating product : {0}", torritixSoftwareBundleProduct.DisplayName));
                // The version gate runs before any WMI query, so a product whose version is not
                // higher than the installed one never has its rules evaluated.
                if ((IsHigherVersionIsAvailable(currentrunningVersion, latestAvailableversion)))
                {
                    // A product without DependsOn is accepted at once. A non-null but empty
                    // DependsOn is also accepted: the group loop never runs, the flags keep false
                    // and true, and the result below becomes true.
                    if (torritixSoftwareBundleProduct.DependsOn == null)
                    {
                        logger.Info(string.Format("{0} has no depends on, skipping depends on work, proceeding with product ID: {1}", torritixSoftwareBundleProduct.DisplayName, torritixSoftwareBundleProduct.ID));
                        higherVersionAvailable = true;
                        commercialProductFromCatalogFile = torritixSoftwareBundleProduct;
                        break;
                    }
                    // Each entry in DependsOn is a group of conditions that must all pass. Groups
                    // are tried in order until one passes, and the flags are reset at the start of
                    // each group.
                    foreach (TorritixSoftwareBundleProductCategoriesCategory1[] categories in torritixSoftwareBundleProduct.DependsOn.ToList())
                    {
                        itemFoundToExclude = false;
                        validate = true;
                        foreach (TorritixSoftwareBundleProductCategoriesCategory1 category in categories.ToList())
                        {
                            // This test at the top of each condition stops the group once an
                            // earlier condition has failed, and clears the selected product. A
                            // failure of the group's last condition is caught after the loop
                            // instead.
                            if (itemFoundToExclude || !validate)
                            {
                                commercialProductFromCatalogFile = null;
                                break;
                            }
                            string property = category.Property;
                            string className = category.Class;
                            string where = category.Where;

                            // The query is WQL assembled from catalog text. For example, Property
                            // "Version", Class "Win32_Thing" and Where "Name like '%x%'" give
                            // select Version from Win32_Thing where Name like '%x%'.
                            StringBuilder queryToSearch = new StringBuilder("select ");
                            queryToSearch.Append(property);
                            queryToSearch.Append(" from ");
                            queryToSearch.Append(className);

                            if (!string.IsNullOrEmpty(where))
                            {
                                queryToSearch.Append(" where ");
                                queryToSearch.Append(where);
                            }

                            logger.Info(string.Format("Query formed to get product details : {0}", queryToSearch));

                            ManagementObjectSearcher commonWMIManagementObjectSearcher = new ManagementObjectSearcher(queryToSearch.ToString());
                            ManagementObjectCollection managementObjectCollection = commonWMIManagementObjectSearcher.Get();
                            string propertyValue = "";
                            // The registry is read only when the class is
                            // SupportAssistConstants.WMIResultClass, the property equals
                            // SupportAssistConstants.WMPropertyMarvell ignoring case, and the
                            // lower-cased where text contains "_x64_". Every other combination
                            // uses the WMI result.
                            if (className == SupportAssistConstants.WMIResultClass)
                            {
                                if (property.Equals(SupportAssistConstants.WMPropertyMarvell, StringComparison.OrdinalIgnoreCase))
                                {
                                    if (!string.IsNullOrEmpty(where))
                                    {
                                        if (where.ToLower().Contains("_x64_"))
                                        {
                                            // For commercial builds the WOW6432Node key is tried
                                            // first, then the native key. If both are absent the
                                            // value stays empty, and the WMI result is not
                                            // consulted on this path.
                                            if (ApplicationConfiguration.AppSettings.IsCommercial)
                                            {
                                                // A using without braces covers the statement that
                                                // follows it, so the key is disposed once that if or
                                                // else finishes.
                                                using (RegistryKey localMachine64 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Modular Enterprise Backup\config"))
                                                if (localMachine64 != null)
                                                {
                                                    // GetValue returns null for a missing value, which
                                                    // is turned into an empty string below. A value that
                                                    // is not a string makes the cast throw
                                                    // InvalidCastException, which reaches the outer
                                                    // catch and is rethrown.
                                                    propertyValue = (string)localMachine64.GetValue(property);
                                                }
                                                else
                                                {
                                                    using (RegistryKey localMachine32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Modular Enterprise Backup\config"))
                                                    if (localMachine32 != null)
                                                    {
                                                        propertyValue = (string)localMachine32.GetValue(property);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // For non-commercial builds the order is reversed:
                                                // the native key first, then WOW6432Node, and only
                                                // if both are absent the WMI result.
                                                using (RegistryKey localMachine32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Modular Enterprise Backup\config"))
                                                if (localMachine32 != null)
                                                {
                                                    propertyValue = (string)localMachine32.GetValue(property);
                                                }
                                                else
                                                {
                                                    using (RegistryKey localMachine64 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Modular Enterprise Backup\config"))
                                                    if (localMachine64 != null)
                                                    {
                                                        propertyValue = (string)localMachine64.GetValue(property);
                                                    }
                                                    else
                                                    {
                                                        foreach (ManagementObject managementObject in managementObjectCollection)
                                                        {
                                                            // Each pass overwrites the value, so the last object
                                                            // returned by the query decides it. No objects
                                                            // leaves it empty, and Convert.ToString turns a null
                                                            // property into an empty string.
                                                            propertyValue = Convert.ToString(managementObject[property]);
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            foreach (ManagementObject managementObject in managementObjectCollection)
                                            {
                                                propertyValue = Convert.ToString(managementObject[property]);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        foreach (ManagementObject managementObject in managementObjectCollection)
                                        {
                                            propertyValue = Convert.ToString(managementObject[property]);
                                        }
                                    }
                                }
                                else
                                {
                                    foreach (ManagementObject managementObject in managementObjectCollection)
                                    {
                                        propertyValue = Convert.ToString(managementObject[property]);
                                    }
                                }
                            }
                            else
                            {
                                // Classes other than WMIResultClass always use the WMI result: the
                                // last returned object's value, or empty if the query returns no
                                // objects.
                                foreach (ManagementObject managementObject in managementObjectCollection)
                                {
                                    propertyValue = Convert.ToString(managementObject[property]);
                                }
                            }
                            // Only a registry read can leave null here. Making it empty keeps the
                            // ToLower calls in the pattern checks from throwing.
                            if (propertyValue == null)
                            {
                                propertyValue = string.Empty;
                            }

                            logger.Info(string.Format("Product return Value : {0} for query {1}", queryToSearch, propertyValue));

                            // itemFoundToExclude is set when an exclude pattern matches the
                            // value. A match rejects this condition, and so the whole group.
                            // Patterns and values are both lower-cased, which makes matching
                            // case-insensitive. Empty patterns are skipped.
                            if (category.Exclude != null && category.Exclude.Length > 0)
                            {
                                List<string> excludeList = category.Exclude.ToList();
                                if (excludeList != null && excludeList.Any())
                                {
                                    foreach (string item in excludeList)
                                    {
                                        if (!string.IsNullOrEmpty(item))
                                        {
                                            Regex regexToMatch = new Regex(item.ToLower());
                                            if (regexToMatch.IsMatch(propertyValue.ToLower()))
                                            {
                                                itemFoundToExclude = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // The flag starts false and stays false when the value was excluded or
                            // Include is null or empty. So a condition passes only if some include
                            // pattern matches. IsMatch finds a pattern anywhere in the value
                            // unless it is anchored with ^ or $.
                            bool includeChecker = false;
                            if (!itemFoundToExclude && category.Include != null && category.Include.Length > 0)
                            {
                                List<string> includeItems = category.Include.ToList();
                                if (includeItems != null)
                                {
                                    if(includeItems.Any())
                                    { 
                                        foreach(string item in includeItems)
                                        {
                                            if (!string.IsNullOrEmpty(item))
                                            {
                                                // Example: value "abc 2.1", exclude "^abc 1",
                                                // include "abc 2". The exclude pattern does not
                                                // match and the include pattern does, so this
                                                // condition passes.
                                                Regex regexToMatch = new Regex(item.ToLower());
                                                if (regexToMatch.IsMatch(propertyValue.ToLower()))
                                                {
                                                    includeChecker = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            // This result is carried into the next condition's top-of-loop test,
                            // and into the group test after the loop.
                            validate = includeChecker;
                        }
                      
                        // The non-short-circuit & gives the same result as && here, since both
                        // sides are plain bools. A passing group ends the search over groups.
                        if (!itemFoundToExclude & validate)
                        {
                            break;
                        }
                    }

                    // The result is that of the last group evaluated: the first group that passed,
                    // or else the final group.
                    higherVersionAvailable = ((!itemFoundToExclude) & validate);
                }
                else
                {
                    // A product whose version is not higher clears the selected product, so a
                    // later product in the list can still be chosen on the next pass.
                    higherVersionAvailable = false;
                    commercialProductFromCatalogFile = null;
                }

                if (higherVersionAvailable)
                {
                    // The accepted product is stored for DownloadSupportAssistAgent,
                    // ValidateSupportAssistAgentFileHash and UpgradeSupportAssistAgent, which read
                    // it later.
                    commercialProductFromCatalogFile = torritixSoftwareBundleProduct;
                    logger.Info(string.Format("{0} has include & exclude rule, validated and Product ID to take this update is {1}", torritixSoftwareBundleProduct.DisplayName, torritixSoftwareBundleProduct.ID));
                    break;
                }            
            }

            if (!higherVersionAvailable)
            {
                logger.Info("Valid product details not available in catalog for the installed supportassist agent.");
            }

            return higherVersionAvailable;
        }


        /// <summary>
        /// CheckLatestConsumerVersionFromCatalogue
        /// </summary>
        /// <param name="installedVersionValue"></param>
        /// <returns></returns>
        private bool CheckLatestConsumerVersionFromCatalogue(string installedVersionValue)
        {
            bool higherVersionAvailable = false;
            // This mirrors the commercial check over consumer catalog products and stores its
            // choice in consumerProductFromCatalogFile. It differs only in how registry-backed
            // values are read.
            if (string.IsNullOrEmpty(installedVersionValue))
            {
                return false;
            }

            logger.Info("Started reading products details from catalog file.");
            // A null or empty consumer product list gives false and leaves the consumer field
            // unchanged.
            TorritixSoftwareBundleProduct2[] torritixSoftwareBundleProducts = this.SupportAssistAgentCatalogFileReader.GetConsumerProductsDetailFromCatalogFile(this.LocalDownloadedUncompressedCatalogFile);
            if(torritixSoftwareBundleProducts == null || torritixSoftwareBundleProducts.Length == 0)
            {
                logger.Info("Product details are not available in catalog.");
                return false;
            }

            List<TorritixSoftwareBundleProduct2> productList = torritixSoftwareBundleProducts.ToList();
            // As in the commercial check, the field is seeded with the first product and later
            // replaced or cleared by the loop.
            this.consumerProductFromCatalogFile = productList.FirstOrDefault();

            string[] Split_Array = installedVersionValue.Split('.');
            TorritixSoftwareBundleProductVersion currentrunningVersion = new TorritixSoftwareBundleProductVersion()
            {
                MajorVersion = Split_Array[0],
                MinorVersion = Split_Array[1],
                BuildNumber = Split_Array[2],
                Revision = Split_Array[3]
            };

            // Catalog order sets the priority: the first product that passes the version gate and
            // its rules is taken.
            foreach (TorritixSoftwareBundleProduct2 torritixSoftwareBundleProduct in productList)
            {
                TorritixSoftwareBundleProductVersion1 supportassistlatestversion = torritixSoftwareBundleProduct.Version;
                TorritixSoftwareBundleProductVersion latestAvailableversion = new TorritixSoftwareBundleProductVersion()
                {
                    MajorVersion = supportassistlatestversion.MajorVersion,
                    MinorVersion = supportassistlatestversion.MinorVersion,
                    BuildNumber = supportassistlatestversion.BuildNumber,
                    Revision = supportassistlatestversion.Revision
                };

                logger.Info(string.Format("Latest Product agent version as per catalog is: {1} for {0}", torritixSoftwareBundleProduct.DisplayName, latestAvailableversion.MajorVersion + '.' + latestAvailableversion.MinorVersion + '.' + latestAvailableversion.BuildNumber + '.' + latestAvailableversion.Revision));
                bool itemFoundToExclude = false;
                bool validate = true;
                logger.Info(string.Format("Validating product : {0}", torritixSoftwareBundleProduct.DisplayName));
                if ((IsHigherVersionIsAvailable(currentrunningVersion, latestAvailableversion)))
                {
                    // A product with no DependsOn is taken at once, and an empty DependsOn is
                    // taken as well, because the flags keep their starting values.
                    if (torritixSoftwareBundleProduct.DependsOn == null)
                    {
                        logger.Info(string.Format("{0} has no depends on, skipping depends on work, proceeding with product ID: {1}", torritixSoftwareBundleProduct.DisplayName, torritixSoftwareBundleProduct.ID));
                        higherVersionAvailable = true;
                        consumerProductFromCatalogFile = torritixSoftwareBundleProduct;
                        break;
                    }
                    foreach (TorritixSoftwareBundleProductCategoriesCategory[] categories in torritixSoftwareBundleProduct.DependsOn.ToList())
                    {

                        itemFoundToExclude = false;
                        validate = true;
                        foreach (TorritixSoftwareBundleProductCategoriesCategory category in categories.ToList())
                        {
                            // An earlier failed condition ends the group and clears the consumer
                            // product, as in the commercial check.
                            if(itemFoundToExclude || !validate)
                            {
                                consumerProductFromCatalogFile = null;
                                break;
                            }
                            string property = category.Property;
                            string className = category.Class;
                            string where = category.Where;

                            StringBuilder queryToSearch = new StringBuilder("select ");
                            queryToSearch.Append(property);
                            queryToSearch.Append(" from ");
                            queryToSearch.Append(className);

                            if (!string.IsNullOrEmpty(where))
                            {
                                queryToSearch.Append(" where ");
                                queryToSearch.Append(where);
                            }

                            string propertyValue = "";
                            // The four registry conditions are tested together here. When all
                            // hold, the WMI query is neither logged nor run.
                            if (className == SupportAssistConstants.WMIResultClass &&
                                property.Equals(SupportAssistConstants.WMPropertyMarvell, StringComparison.OrdinalIgnoreCase) &&
                                !string.IsNullOrEmpty(where) &&
                                where.ToLower().Contains("_x64_"))
                            {
                                // Unlike the commercial check, the WOW6432Node key is always tried
                                // first, then the native key. With neither key present the value
                                // stays empty, and WMI is not used as a fallback.
                                using (RegistryKey localMachine64 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Modular Enterprise Backup\config"))
                                if (localMachine64 != null)
                                {
                                    propertyValue = (string)localMachine64.GetValue(property);
                                }
                                else
                                {
                                    using (RegistryKey localMachine32 = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Modular Enterprise Backup\config"))
                                    if (localMachine32 != null)
                                    {
                                        propertyValue = (string)localMachine32.GetValue(property);
                                    }
                                }
                            }
                            else
                            {
                                logger.Info(string.Format("Query formed to get product details : {0}", queryToSearch));

                                ManagementObjectSearcher commonWMIManagementObjectSearcher = new ManagementObjectSearcher(queryToSearch.ToString());
                                ManagementObjectCollection managementObjectCollection = commonWMIManagementObjectSearcher.Get();
                                // The last returned object's value is kept, and an empty result
                                // leaves the value empty.
                                foreach (ManagementObject managementObject in managementObjectCollection)
                                {
                                    propertyValue = Convert.ToString(managementObject[property]);
                                }
                            }

                            // A null from the registry cast is made empty so the lower-casing in
                            // the pattern checks cannot throw.
                            if (propertyValue == null)
                            {
                                propertyValue = string.Empty;
                            }

                            logger.Info(string.Format("Product return Value : {0} for query {1}", queryToSearch, propertyValue));

                            // An exclude match fails this condition, and the rest of the group is
                            // then skipped at the next condition's top-of-loop test.
                            if (category.Exclude != null && category.Exclude.Length > 0)
                            {
                                List<string> excludeList = category.Exclude.ToList();
                                if (excludeList != null && excludeList.Any())
                                {
                                    foreach (string item in excludeList)
                                    {
                                        if (!string.IsNullOrEmpty(item))
                                        {
                                            Regex regexToMatch = new Regex(item.ToLower());
                                            if (regexToMatch.IsMatch(propertyValue.ToLower()))
                                            {
                                                itemFoundToExclude = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            // Without a matching include pattern a condition fails, which also
                            // covers a condition that has no include list.
                            bool includeChecker = false;
                            if (!itemFoundToExclude && category.Include != null && category.Include.Length > 0)
                            {
                                List<string> includeItems = category.Include.ToList();
                                if (includeItems != null && includeItems.Any())
                                {
                                    foreach (string item in includeItems)
                                    {
                                        if (!string.IsNullOrEmpty(item))
                                        {
                                            Regex regexToMatch = new Regex(item.ToLower());
                                            if (regexToMatch.IsMatch(propertyValue.ToLower()))
                                            {
                                                includeChecker = true;
                                                break;
                                            }
                                        }
                                    }
                                }
                            }

                            validate = includeChecker;
                        }

                        // A passing group stops the search over groups. Otherwise the next group
                        // starts with fresh flags.
                        if (!itemFoundToExclude & validate)
                        {
                            break;
                        }
                    }

                    // The result reflects the last group evaluated for this product.
                    higherVersionAvailable = (!itemFoundToExclude) & (validate);
                }
                else
                {
                    // The consumer field is cleared so that a stale choice is not kept for a
                    // product that fails the version gate.
                    higherVersionAvailable = false;
                    consumerProductFromCatalogFile = null;
                }

                if (higherVersionAvailable)
                {
                    // The chosen product is stored for the download, the hash check and the
                    // installer launch.
                    consumerProductFromCatalogFile = torritixSoftwareBundleProduct;
                    logger.Info(string.Format("{0} has include & exclude rule, validated and Product ID to take this update is {1}", torritixSoftwareBundleProduct.DisplayName, torritixSoftwareBundleProduct.ID));
                    break;
                }
            }

            if (!higherVersionAvailable)
            {
                logger.Info("Valid product details not available in catalog for the installed supportassist agent.");
            }

            return higherVersionAvailable;
        }


        /// <summary>
        /// Checks whether Higher version is available or not for installed supportassist agent.
        /// </summary>
        /// <param name="currentrunningVersion"></param>
        /// <param name="supportassistlatestversion"></param>
        /// <returns></returns>
        private static bool IsHigherVersionIsAvailable(TorritixSoftwareBundleProductVersion currentrunningVersion, TorritixSoftwareBundleProductVersion supportassistlatestversion)
        {
            if (!string.Equals(supportassistlatestversion.MajorVersion, currentrunningVersion.MajorVersion))
            {
                // Convert.ToInt32 turns a null part into 0 and throws FormatException for
                // non-numeric text. Callers let that exception reach their catch blocks, where it
                // is logged and rethrown.
                return Convert.ToInt32(supportassistlatestversion.MajorVersion) > Convert.ToInt32(currentrunningVersion.MajorVersion);
            }

            if (!string.Equals(supportassistlatestversion.MinorVersion, currentrunningVersion.MinorVersion))
            {
                return Convert.ToInt32(supportassistlatestversion.MinorVersion) > Convert.ToInt32(currentrunningVersion.MinorVersion);
            }

            if (!string.Equals(supportassistlatestversion.BuildNumber, currentrunningVersion.BuildNumber))
            {
                return Convert.ToInt32(supportassistlatestversion.BuildNumber) > Convert.ToInt32(currentrunningVersion.BuildNumber);
            }

            // Reached only when the first three parts are textually equal. Equal revisions give
            // false, so an identical version never counts as higher.
            return Convert.ToInt32(supportassistlatestversion.Revision) > Convert.ToInt32(currentrunningVersion.Revision);
        }

        /// <summary>
        /// Download New SRE agent If higher version available.
        /// </summary>
        /// <returns></returns>
        public bool DownloadSupportAssistAgent(EProjectType projectType)
        {
            bool IsAgentInstallationpackageDownloadStarted = false;
            string DownloadApplicationFileName = string.Empty;
            try
            {
                // The fixed agent file name is deleted in both layouts before any catalog read.
                FileUtility.DeleteFile(this.SupportAssistAgentExeFilePath);
                // The same layout test as in the version check chooses how the download URL and
                // file name are found.
                string versionFromCatlogFile = this.SupportAssistAgentCatalogFileReader.GetCatalogVersionFromCatalogFile(this.LocalDownloadedUncompressedCatalogFile);
                string packagepath = string.Empty;
                if (string.IsNullOrEmpty(versionFromCatlogFile) || versionFromCatlogFile.Equals(SupportAssistConstants.SupportAssistAgentCabVersion))
                {
                    logger.Info("Start reading Downloadpath from catalog file.");
                    packagepath = this.SupportAssistAgentCatalogFileReader.GetLatestsupportAssistAgentDownloadLocation(this.LocalDownloadedUncompressedCatalogFile);
                    // The single agent is downloaded to the file deleted above.
                    DownloadApplicationFileName = this.AutoUpdateSettings.SupportAssistAgentExeFileName;
                }
                else
                {
                    logger.Info("Start reading Downloadpath from catalog file.");
                    // This needs the product field set by
                    // CheckHigherVersionOfSupportAssistAgentAvailable. With a null field the
                    // branch is skipped and the method returns false below.
                    if (projectType == EProjectType.SRC_2_0 && commercialProductFromCatalogFile != null)
                    {
                        string packageName = commercialProductFromCatalogFile.DownloadPathURL;
                        // Path.GetFileName keeps only the last segment, so a DownloadPathURL of
                        // "packages/agent.exe" is saved as "agent.exe" in the temporary folder.
                        DownloadApplicationFileName = Path.GetFileName(packageName);
                        if (!string.IsNullOrEmpty(packageName))
                        {
                            string baseUrl = this.SupportAssistAgentCatalogFileReader.GetBaseURLFromCatalogFile(this.LocalDownloadedUncompressedCatalogFile);
                            if (!string.IsNullOrEmpty(baseUrl))
                            {
                                // Relative URI resolution applies. A base ending in /a/b/ with
                                // "x.exe" gives /a/b/x.exe, while a base ending in /a/b gives
                                // /a/x.exe, and an absolute package name replaces the base
                                // entirely.
                                packagepath = new Uri(new Uri(baseUrl), packageName).AbsoluteUri;
                            }
                        }
                    }
                    else if (projectType == EProjectType.SRC_1_0 && consumerProductFromCatalogFile != null)
                    {
                        string packageName = consumerProductFromCatalogFile.DownloadPathURL;
                        DownloadApplicationFileName = Path.GetFileName(packageName);
                        if (!string.IsNullOrEmpty(packageName))
                        {
                            string baseUrl = this.SupportAssistAgentCatalogFileReader.GetBaseURLFromCatalogFile(this.LocalDownloadedUncompressedCatalogFile);
                            if (!string.IsNullOrEmpty(baseUrl))
                            {
                                packagepath = new Uri(new Uri(baseUrl), packageName).AbsoluteUri;
                            }
                        }
                    }
                    else
                    {
                        // This is reached for any project type other than SRC_2_0 and SRC_1_0, or
                        // when no product was selected for the given type.
                        logger.Info("Neither consumer product or commercial product details are available in the catalog.");
                        return false;
                    }
                }

                // The installer path is stored before the URL is checked. Later certificate, hash
                // and launch steps therefore use this path even when this method returns false.
                this.DownloadApplicationPath = Path.Combine(this.SystemDownloadPath, DownloadApplicationFileName);

                if (string.IsNullOrEmpty(packagepath))
                {
                    logger.Info("Download path is not available in the catalog.");
                    return false;
                }

                logger.Info(string.Format("Downloadpath detail as per catalog is as follows : {0}", packagepath));

                logger.Info("Removing the existing installtion pakage if any.");
                // Removing the old file first means the checks that follow cannot pass on a
                // package left from a previous run if this download fails to write.
                FileUtility.DeleteFile(this.DownloadApplicationPath);

                logger.Info("Start downloading SRE package.");
                // Only WebExceptionStatus.Success counts as a successful download, and other
                // statuses return false.
                IsAgentInstallationpackageDownloadStarted = (this.DownloadManager.DownLoad(packagepath, this.DownloadApplicationPath) == WebExceptionStatus.Success);
                if (IsAgentInstallationpackageDownloadStarted)
                {
                    logger.Info(string.Format("Download of Installation package is successful at {0}",this.DownloadApplicationPath));
                }
                else
                {
                    logger.Error("Download of Installation package is failed.");
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred while downloading supportassist agent. Exception thrown: {0}", exception.Message));
                throw;
            }

            return IsAgentInstallationpackageDownloadStarted;
        }

        /// <summary>
        /// Validating Certificate subject and signature of supportAssist agent .cab file
        /// </summary>
        /// <returns></returns>
        public bool ValidateSupportAssistAgentCertificate()
        {
            try
            {
                logger.Info("Started certificate validation for supportAssistAgent package.");
                // The file checked is the one DownloadSupportAssistAgent wrote, so that method
                // must run first on this instance. CryptographicException and other exceptions are
                // logged by separate handlers and rethrown.
                bool isCertificateSubjectAndSignatureValid = CertificateUtility.ValidateCertificateSignatureAndSubject(DownloadApplicationPath, null);
                if (isCertificateSubjectAndSignatureValid)
                {
                    logger.Info("Successfully completed certificate validation for supportAssistAgent package.");                    
                }
                else
                {
                    logger.Error("Certificate validation for supportAssistAgent package failed.");
                }

                return isCertificateSubjectAndSignatureValid;
            }

            catch (CryptographicException)
            {
                logger.Error(string.Format("Unable to get certificate or certificate not available for file: {0}", DownloadApplicationPath));               
                throw;
            }

            catch (Exception exception)
            {
                logger.Error(string.Format("Cab certificate validation failed with error: {0}", exception.Message));                
                throw;
            }
        }

        /// <summary>
        /// Validate supportassist agent exe file hash
        /// </summary>
        /// <returns></returns>
        public bool ValidateSupportAssistAgentFileHash(EProjectType projectType)
        {
  
             try
            {
                logger.Info("Start calculating the hash of downloaded supportassist agent file.");
                // The hash is computed from the downloaded installer at DownloadApplicationPath.
                string hashvaluefordownloadedpackage = HashUtility.GetHashFromFile(this.DownloadApplicationPath);
                logger.Info(string.Format("Hash of downloaded package as per catalog is {0}",hashvaluefordownloadedpackage));

                logger.Info("Started reading the hash of downloaded supportassist agent file from catalog file");
                string versionFromCatlogFile = this.SupportAssistAgentCatalogFileReader.GetCatalogVersionFromCatalogFile(this.LocalDownloadedUncompressedCatalogFile);
                string cabsupportassistagentExeHash = string.Empty;
                // The same layout test picks the expected hash. In the single-agent layout it
                // comes from the catalog reader; in the product-list layout it comes from the
                // product chosen earlier.
                if (string.IsNullOrEmpty(versionFromCatlogFile) || versionFromCatlogFile.Equals(SupportAssistConstants.SupportAssistAgentCabVersion))
                {
                    cabsupportassistagentExeHash = this.SupportAssistAgentCatalogFileReader.GetSupportAssistAgentExeHashFromCatalogFile(this.LocalDownloadedUncompressedCatalogFile);
                    logger.Info(string.Format("Hash of downloaded supportassist agent file as per Catalog:{0}",hashvaluefordownloadedpackage));
                }
                else
                {
                    // If neither branch applies, the expected hash stays empty and a non-empty
                    // computed hash cannot match, so the method returns false.
                    if (projectType == EProjectType.SRC_2_0 && commercialProductFromCatalogFile != null)
                    {
                        cabsupportassistagentExeHash = commercialProductFromCatalogFile.DownloadFilehash;
                    }
                    else if (projectType == EProjectType.SRC_1_0 && consumerProductFromCatalogFile != null)
                    {
                        cabsupportassistagentExeHash = consumerProductFromCatalogFile.DownloadFilehash;
                    }

                    logger.Info(string.Format("Hash of downloaded supportassist agent file as per Catalog:{0}",hashvaluefordownloadedpackage));
                }

                // The comparison ignores letter case, so hash texts that differ only in the case
                // of their letters still match.
                if (string.Compare(hashvaluefordownloadedpackage, cabsupportassistagentExeHash, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    logger.Info("Hash of downloaded Supportassist agent file and Catalog are same");
                    return true;
                }
                else
                {
                    logger.Error("Hash of downloaded Supportassist agent file and Catalog are not same");                 
                }
            }

            catch (Exception exception)
            {
                logger.Error(string.Format("Unable to get hash due to following exception: {0}", exception.Message));               
                throw;
            }

            return false;
        }

        /// <summary>
        /// Upgrade supportassist agent executable
        /// </summary>
        public bool UpgradeSupportAssistAgent(string silentAutoUpdate, EProjectType projectType)
        {
            try
            {
                // A null or empty setting means a silent upgrade. Otherwise bool.Parse accepts
                // "true" or "false" in any letter case; other text throws FormatException, which
                // is logged and rethrown.
                if (string.IsNullOrEmpty(silentAutoUpdate) || bool.Parse(silentAutoUpdate))
                {
                    // Both product fields are passed, and the consumer product is preferred when
                    // it is set. A zero code means only that the process started.
                    int returnCode = this.StartProcessForSupportAssistAgent(this.consumerProductFromCatalogFile, this.commercialProductFromCatalogFile);
                    if (returnCode == 0)
                    {
                        logger.Info("Supportassist agent upgrade completed successfully.");
                        return true;
                    }
                    else
                    {
                        logger.Error(string.Format("Supportassist agent upgrade failed with return code: {0}",returnCode));
                    }
                }
                else
                {
                    logger.Info("Going to open .EXE to manual upgrade");
                    // The downloaded installer is opened without arguments for a manual upgrade.
                    // The method still returns false on this path, because only a silent start
                    // returns true.
                    var popup = Process.Start(new ProcessStartInfo() { FileName = this.DownloadApplicationPath }); // user wants, start .EXE instead of ./silent command line
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("Failed to upgrade supportassist agent {0}", ex));
                throw ex;
            }
            return false;
        }       

        /// <summary>
        /// IsPremiumPlusEnabled
        /// </summary>
        /// <param name="isPremiumPlusEnabled"></param>
        public void IsPremiumPlusEnabled(out bool isPremiumPlusEnabled, out string premiumPlusUpgradeUrl)
        {
            // The out values are assigned before the try, so they are set even when reading fails.
            isPremiumPlusEnabled = false;
            premiumPlusUpgradeUrl = string.Empty;
            try
            {
                SupportAssistAgentCommonConfiguration supportAssistAgentCommonConfiguration = this.CommonConfigurationReader.ReadSupportAssistAgentCommonConfiguration(this.LocalDownloadedCommonConfigurationFile);
                // A null setting means disabled, and a null URL becomes empty.
                isPremiumPlusEnabled = supportAssistAgentCommonConfiguration.IsPremimumPlusEnabled ?? false;
                premiumPlusUpgradeUrl = supportAssistAgentCommonConfiguration.UpgradeToPremiumPlusUrl ?? string.Empty;
            }
            catch(Exception ex)
            {
                logger.Error("Failed to read IsPremiumPlusEnabled from config. " + ex.Message);
            }
        }
        /// <summary>
        /// CheckHigherVersionOfBaseHashDbIsAvailable
        /// </summary>
        /// <param name="installedVersionValue"></param>
        /// <returns></returns>
        public bool CheckHigherVersionOfBaseHashDbIsAvailable(string installedVersionValue)
        {
            try
            {
                logger.Info(string.Format("Installed hashdb version: {0}", installedVersionValue));

                // An empty installed version gives false before the hash DB catalog is read.
                if (string.IsNullOrEmpty(installedVersionValue))
                {
                    return false;
                }

                logger.Info("Started reading hashdb details from catalog.");
                HashDB hashDbDetails = this.SupportAssistAgentHashDbFileReader.ReadSupportAssistAgentHashDbDetails(this.LocalDownloadedHashDbFile);
                // A null result from the reader gives false.
                if (hashDbDetails == null)
                {
                    logger.Info("Hashdb is empty.");
                    return false;
                }

                HashDBProduct[] hashDbProducts = hashDbDetails.BaseHashDBProduct;
                // Missing base products give false and leave latestBaseHashDBProduct unchanged.
                if (hashDbProducts == null || hashDbProducts.Length == 0)
                {
                    logger.Info("Hashdb products are empty.");
                    return false;
                }

                List<HashDBProduct> productList = hashDbProducts.ToList();
                // As in the agent checks, the field is seeded with the first product and later
                // replaced by the accepted product or cleared.
                this.latestBaseHashDBProduct = productList.FirstOrDefault();
                bool higherVersionAvailable = false;

                foreach (HashDBProduct hashDBProduct in productList)
                {
                    // Hash DB versions are single whole numbers. Example: catalog "1250" against
                    // installed "1200" passes the gate. Non-numeric text throws FormatException,
                    // which is logged and rethrown.
                    long latestVersion = Convert.ToInt64(hashDBProduct.Version);
                    logger.Info(string.Format("Latest Product agent version as per catalog is: {1} for {0}", hashDBProduct.DisplayName, latestVersion));

                    bool isExcluded = false;
                    bool validate = true;
                    logger.Info(string.Format("Validating product : {0}",hashDBProduct.DisplayName));

                    if (latestVersion > Convert.ToInt64(installedVersionValue))
                    {
                        // No DependsOn means immediate acceptance, and an empty DependsOn is also
                        // accepted because the flags keep false and true.
                        if (hashDBProduct.DependsOn == null)
                        {
                            logger.Info(string.Format("{0} has no depends on, skipping depends on work, proceeding with product ID: {1}", hashDBProduct.DisplayName, hashDBProduct.ID));
                            higherVersionAvailable = true;
                            latestBaseHashDBProduct = hashDBProduct;
                            break;
                        }
                        // Same AND-group and OR-across-groups rule as the agent checks, but every
                        // condition here is answered by WMI only. Here isExcluded is set when an
                        // exclude pattern matches.
                        foreach (HashDBProductCategoriesCategory[] categories in hashDBProduct.DependsOn.ToList())
                        {
                            isExcluded = false;
                            validate = true;
                            foreach (HashDBProductCategoriesCategory category in categories.ToList())
                            {
                                // An earlier failed condition ends the group and clears
                                // latestBaseHashDBProduct.
                                if (isExcluded || !validate)
                                {
                                    latestBaseHashDBProduct = null;
                                    break;
                                }
                                string property = category.Property;
                                string className = category.Class;
                                string where = category.Where;

                                StringBuilder queryToSearch = new StringBuilder("select ");
                                queryToSearch.Append(property);
                                queryToSearch.Append(" from ");
                                queryToSearch.Append(className);

                                if (!string.IsNullOrEmpty(where))
                                {
                                    queryToSearch.Append(" where ");
                                    queryToSearch.Append(where);
                                }
                                logger.Info(string.Format("Query formed to get product details : {0}", queryToSearch));

                                ManagementObjectSearcher commonWMIManagementObjectSearcher = new ManagementObjectSearcher(queryToSearch.ToString());

                                string propertyValue = "";
                                // The last returned object's value is kept, and an empty result
                                // leaves the value empty.
                                foreach (ManagementObject managementObject in commonWMIManagementObjectSearcher.Get())
                                {
                                    propertyValue = Convert.ToString(managementObject[property]);
                                }
                                logger.Info(string.Format("Product return Value : {0} for query {1}", queryToSearch, propertyValue));

                                if (category.Exclude != null && category.Exclude.Length > 0)
                                {
                                    List<string> excludeList = category.Exclude.ToList();
                                    if (excludeList != null && excludeList.Any())
                                    {
                                        foreach (string item in excludeList)
                                        {
                                            if (!string.IsNullOrEmpty(item))
                                            {
                                                Regex regexToMatch = new Regex(item.ToLower());
                                                if (regexToMatch.IsMatch(propertyValue.ToLower()))
                                                {
                                                    isExcluded = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                // A condition passes only when an include pattern matches and no
                                // exclude pattern did.
                                bool includeChecker = false;
                                if (!isExcluded && category.Include != null && category.Include.Length > 0)
                                {
                                    List<string> includeItems = category.Include.ToList();
                                    if (includeItems != null && includeItems.Any())
                                    {
                                        foreach (string item in includeItems)
                                        {
                                            if (!string.IsNullOrEmpty(item))
                                            {
                                                Regex regexToMatch = new Regex(item.ToLower());
                                                if (regexToMatch.IsMatch(propertyValue.ToLower()))
                                                {
                                                    includeChecker = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                validate = includeChecker;
                            }
                         
                            // The first passing group ends the group search.
                            if (!isExcluded & validate)
                            {
                                break;
                            }
                        }

                        // The result is that of the last evaluated group.
                        higherVersionAvailable = ((!isExcluded) & validate);
                    }
                    else
                    {
                        higherVersionAvailable = false;
                        latestBaseHashDBProduct = null;
                    }

                    if (higherVersionAvailable)
                    {
                        // The chosen product is what DownloadSupportAssistAgentHashDb uses when
                        // its base flag is true.
                        latestBaseHashDBProduct = hashDBProduct;
                        logger.Info(string.Format("{0} has include & exclude rule, validated and Product ID to take this update is {1}",hashDBProduct.DisplayName, hashDBProduct.ID));
                        break;
                    }
                }

                return higherVersionAvailable;
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred while reading hashdb catalog. Exception thrown: {0}", exception.Message));
                throw;
            }       
        }
       
        /// <summary>
        /// DownloadAntivirusDb
        /// </summary>
        /// <param name="isBaseDb"></param>
        /// <returns></returns>
        public bool DownloadAntiVirusDb(string installedVersion, bool isBaseDb)
        {
            return false;
        }

        /// <summary>
        /// CheckHigherVersionOfUpdateHashDbIsAvailable
        /// </summary>
        /// <param name="installedVersionValue"></param>
        /// <returns></returns>
        public bool CheckHigherVersionOfUpdateHashDbIsAvailable(string installedVersionValue)
        {
            try
            {
                logger.Info(string.Format("Installed hashdb version: {0}", installedVersionValue));
                // An empty installed version gives false before reading the catalog. This check
                // reads the same hash DB catalog file as the base check, but its
                // UpdateHashDBProduct list.
                if (string.IsNullOrEmpty(installedVersionValue))
                {
                    return false;
                }

                logger.Info("Started reading hashdb details from catalog");
                HashDB hashDbDetails = this.SupportAssistAgentHashDbFileReader.ReadSupportAssistAgentHashDbDetails(this.LocalDownloadedHashDbFile);
                if (hashDbDetails == null)
                {
                    logger.Info("Hashdb is empty.");
                    return false;
                }

                HashDBProduct2[] hashDbProducts = hashDbDetails.UpdateHashDBProduct;
                // Missing update products give false and leave latestUpdateHashDBProduct
                // unchanged.
                if(hashDbProducts == null || hashDbProducts.Length == 0)
                {
                    logger.Info("Hashdb products are empty.");
                    return false;
                }

                List<HashDBProduct2> productList = hashDbProducts.ToList();
                // The field is seeded with the first update product and later replaced by an
                // accepted product or cleared.
                this.latestUpdateHashDBProduct = productList.FirstOrDefault();
                bool higherVersionAvailable = false;

                foreach (HashDBProduct2 hashDBProduct in productList)
                {
                    // Example: catalog "310" against installed "300" passes the gate and leads to
                    // rule evaluation, while an equal value does not.
                    long latestVersion = Convert.ToInt64(hashDBProduct.Version);
                    logger.Info(string.Format("Latest Product agent version as per catalog is: {1} for {0}", hashDBProduct.DisplayName, latestVersion));

                    bool isExcluded = false;
                    bool validate = true;
                    logger.Info(string.Format("Validating product : {0}",hashDBProduct.DisplayName));

                    if (latestVersion > Convert.ToInt64(installedVersionValue))
                    {
                        // A product with a null or empty DependsOn is accepted without any WMI
                        // query.
                        if (hashDBProduct.DependsOn == null)
                        {
                            logger.Info(string.Format("{0} has no depends on, skipping depends on work, proceeding with product ID: {1}", hashDBProduct.DisplayName, hashDBProduct.ID));
                            higherVersionAvailable = true;
                            latestUpdateHashDBProduct = hashDBProduct;
                            break;
                        }
                        foreach (HashDBProductCategoriesCategory1[] categories in hashDBProduct.DependsOn.ToList())
                        {
                            isExcluded = false;
                            validate = true;
                            foreach (HashDBProductCategoriesCategory1 category in categories.ToList())
                            {
                                // An earlier failed condition ends the group and clears
                                // latestUpdateHashDBProduct.
                                if (isExcluded || !validate)
                                {
                                    latestUpdateHashDBProduct = null;
                                    break;
                                }
                                string property = category.Property;
                                string className = category.Class;
                                string where = category.Where;

                                StringBuilder queryToSearch = new StringBuilder("select ");
                                queryToSearch.Append(property);
                                queryToSearch.Append(" from ");
                                queryToSearch.Append(className);

                                if (!string.IsNullOrEmpty(where))
                                {
                                    queryToSearch.Append(" where ");
                                    queryToSearch.Append(where);
                                }
                                logger.Info(string.Format("Query formed to get product details : {0}", queryToSearch));

                                ManagementObjectSearcher commonWMIManagementObjectSearcher = new ManagementObjectSearcher(queryToSearch.ToString());

                                string propertyValue = "";
                                // The last returned object's value is kept, and an empty result
                                // leaves the value empty.
                                foreach (ManagementObject managementObject in commonWMIManagementObjectSearcher.Get())
                                {
                                    propertyValue = Convert.ToString(managementObject[property]);
                                }
                                logger.Info(string.Format("Product return Value : {0} for query {1}", queryToSearch, propertyValue));

                                if (category.Exclude != null && category.Exclude.Length > 0)
                                {
                                    List<string> excludeList = category.Exclude.ToList();
                                    if (excludeList != null && excludeList.Any())
                                    {
                                        foreach (string item in excludeList)
                                        {
                                            if (!string.IsNullOrEmpty(item))
                                            {
                                                Regex regexToMatch = new Regex(item.ToLower());
                                                if (regexToMatch.IsMatch(propertyValue.ToLower()))
                                                {
                                                    isExcluded = true;
                                                    break;
                                                }
                                            }
                                        }
                                    }
                                }

                                bool includeChecker = false;
                                // A condition with no matching include pattern fails, even when
                                // Include is absent.
                                if (!isExcluded && category.Include != null && category.Include.Length > 0)
                                {
                                    List<string> includeItems = category.Include.ToList();
                                    if (includeItems != null)
                                    {
                                        if(includeItems.Any())
                                        {
                                            foreach (string item in includeItems)
                                            {
                                                if (!string.IsNullOrEmpty(item))
                                                {
                                                    Regex regexToMatch = new Regex(item.ToLower());
                                                    if (regexToMatch.IsMatch(propertyValue.ToLower()))
                                                    {
                                                        includeChecker = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                validate = includeChecker;
                            }
                         
                            if (!isExcluded & validate)
                            {
                                break;
                            }
                        }

                        // The result is that of the last group evaluated.
                        higherVersionAvailable = ((!isExcluded) & validate);
                    }
                    else
                    {
                        higherVersionAvailable = false;
                        latestUpdateHashDBProduct = null;
                    }

                    if (higherVersionAvailable)
                    {
                        // The chosen product is what DownloadSupportAssistAgentHashDb uses when
                        // its base flag is false.
                        latestUpdateHashDBProduct = hashDBProduct;
                        logger.Info(string.Format("{0} has include & exclude rule, validated and Product ID to take this update is {1}", hashDBProduct.DisplayName, hashDBProduct.ID));
                        break;
                    }
                }

                return higherVersionAvailable;
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred while reading hashdb catalog. Exception thrown: {0}", exception.Message));
                throw;
            }
        }

        /// <summary>
        /// Delete Temporary Download Folder
        /// </summary>
        public void DeleteTemporaryDownloadFolder()
        {
            try
            {
                logger.Info("Started deletion of temp download folder.");
                // The folder passed here also holds the catalogs and the downloaded agent
                // installer. Failures are logged and swallowed, so callers are not told whether
                // deletion succeeded.
                DirectoryUtility.DeleteDirectory(this.AutoUpdateSettings.TemporaryDownloadPath);
            }
            catch(Exception exception)
            {
                logger.Error(string.Format("Exception occurred during deletion of temp download folder : {0}", exception.Message));
            }
        }

        /// <summary>
        /// DownloadSupportAssistAgentHashDb
        /// </summary>
        /// <param name="isBaseHashDbDownload"></param>
        /// <param name="downloadFolderPath"></param>
        /// <param name="dbDetails"></param>
        /// <returns></returns>
        public bool DownloadSupportAssistAgentHashDb(bool isBaseHashDbDownload, string downloadFolderPath, out AntiVirusHashDb dbDetails)
        {
            bool IsAgentHashDbPackageDownloadStarted = false;
            string DownloadedHashDbFileName = string.Empty;
            string CatalogHashDbFileHash = string.Empty;
            try
            {
                string packagepath = string.Empty;
                // A default object is created so the out value is assigned on every return path.
                // Early returns for a missing product, a missing URL or a failed download leave it
                // non-null, while a certificate or hash failure sets it to null, so callers must
                // rely on the return value.
                dbDetails = new AntiVirusHashDb();
                dbDetails.Path = downloadFolderPath; // default

                logger.Info("Reading the download path from catalog file for HashDb package.");
                // The base branch needs latestBaseHashDBProduct set by
                // CheckHigherVersionOfBaseHashDbIsAvailable, and the update branch needs the field
                // set by the update check.
                if (isBaseHashDbDownload && latestBaseHashDBProduct != null)
                {
                    // The base branch replaces the default object. The update branch keeps the
                    // default one, whose Path was already set to downloadFolderPath.
                    dbDetails = new AntiVirusHashDb();
                    dbDetails.Version = latestBaseHashDBProduct.Version;
                    dbDetails.Path = downloadFolderPath;
                    dbDetails.DbType = EHashEbType.BaseHashDb;
                    // The expected file hash from the catalog. It is compared with the downloaded
                    // file below.
                    CatalogHashDbFileHash = latestBaseHashDBProduct.DownloadFilehash;

                    logger.Info("Reading the download path from catalog file for HashDb package.");
                    string packageName = latestBaseHashDBProduct.DownloadPathURL;
                    DownloadedHashDbFileName = Path.GetFileName(packageName);
                    if (!string.IsNullOrEmpty(packageName))
                    {
                        // The base URL comes from the hash DB catalog in the temporary folder, not
                        // from the agent catalog.
                        string baseUrl = this.SupportAssistAgentHashDbFileReader.GetBaseUrlFromHashDbCatalogFile(this.LocalDownloadedHashDbFile);
                        if (!string.IsNullOrEmpty(baseUrl))
                        {
                            // Relative resolution applies: a base ending in /db/ with "base.cab"
                            // gives /db/base.cab, while a base ending in /db gives /base.cab.
                            packagepath = new Uri(new Uri(baseUrl), packageName).AbsoluteUri;
                        }
                    }
                }
                else if (!isBaseHashDbDownload && latestUpdateHashDBProduct != null)
                {
                    dbDetails.Version = latestUpdateHashDBProduct.Version;
                    string packageName = latestUpdateHashDBProduct.DownloadPathURL;
                    DownloadedHashDbFileName = Path.GetFileName(packageName);
                    CatalogHashDbFileHash = latestUpdateHashDBProduct.DownloadFilehash;
                    dbDetails.DbType = EHashEbType.UpdateHashDb;
                    if (!string.IsNullOrEmpty(packageName))
                    {
                        string baseUrl = this.SupportAssistAgentHashDbFileReader.GetBaseUrlFromHashDbCatalogFile(this.LocalDownloadedHashDbFile);
                        if (!string.IsNullOrEmpty(baseUrl))
                        {
                            packagepath = new Uri(new Uri(baseUrl), packageName).AbsoluteUri;
                        }
                    }
                }
                else
                {
                    logger.Info("Hashdb package not available in the catalog.");
                    return false;
                }

                if (string.IsNullOrEmpty(packagepath))
                {
                    logger.Info("Package path of hashdb not avaailable in the catalog.");
                    return false;
                }

                logger.Info(string.Format("hashdb package path is {0}",packagepath));
                if (isBaseHashDbDownload)
                {
                    logger.Info("Start downloading the Base HashDb file.");
                }
                else
                {
                    logger.Info("Start downloading the update HashDb file.");
                }

                // The package goes into the caller's folder, not the temporary download folder.
                string hashdbDownloadPath = Path.Combine(downloadFolderPath, DownloadedHashDbFileName);
                IsAgentHashDbPackageDownloadStarted = (this.DownloadManager.DownLoad(packagepath, hashdbDownloadPath) == WebExceptionStatus.Success);
                if (IsAgentHashDbPackageDownloadStarted)
                {
                    if (isBaseHashDbDownload)
                    {
                        logger.Info(string.Format("Downloaded Base HashDb file at {0} .", downloadFolderPath));
                    }
                    else
                    {
                        logger.Info(string.Format("Downloaded Update HashDb file at {0}.",downloadFolderPath));
                    }
                }
                else
                {
                    logger.Error("Download of Installation package is failed.");
                    // A download failure returns false without deleting the destination file.
                    return false;
                }

                // validate cab certificate of downloaded hashDb package
                if (!CertificateUtility.ValidateCertificateSignatureAndSubject(hashdbDownloadPath, null))
                {
                    if (isBaseHashDbDownload)
                    {
                        logger.Info("Downloaded BaseHashdb package is not contained required signature/subject.");
                    }
                    else
                    {
                        logger.Info("Downloaded UpdateHashb package is not contained required signature/subject.");
                    }

                    // A package that fails the signature check is deleted and the details are
                    // cleared, so no details of an unverified file are returned.
                    dbDetails = null;
                    FileUtility.DeleteFile(hashdbDownloadPath);
                    return false;
                }

                // validate hash of downloaded files
                logger.Info("Validating the hash of downloaded hash db file.");
                // The hash is computed only after the signature check has passed.
                string hashvaluefordownloadedpackage = HashUtility.GetHashFromFile(hashdbDownloadPath);
                if (isBaseHashDbDownload)
                {
                    logger.Info("Hash of downloaded Basehashdb package is " + hashvaluefordownloadedpackage + " and hash from catalog is " + CatalogHashDbFileHash);
                }
                else
                {
                    logger.Info("Hash of downloaded updatehashdb package is " + hashvaluefordownloadedpackage + " and hash from catalog is " + CatalogHashDbFileHash);
                }

                // Hash texts are compared ignoring letter case, and a mismatch deletes the package
                // just like a signature failure.
                if (String.Compare(hashvaluefordownloadedpackage, CatalogHashDbFileHash, StringComparison.OrdinalIgnoreCase) != 0)
                {
                    if (isBaseHashDbDownload)
                    {
                        logger.Info("Hash of downloaded hashDB file and catalog did not match for Base hashdb package.");
                    }
                    else
                    {
                        logger.Info("Hash of downloaded hashDB file and catalog did not match for update hashdb package.");
                    }

                    dbDetails = null;
                    FileUtility.DeleteFile(hashdbDownloadPath);
                    return false;
                }

                logger.Info("Hash of downloaded hash db file and catalog are same.");
            }
            catch (Exception exception)
            {
                logger.Error(string.Format("Exception occurred while downloading supportassist agent. Exception thrown: {0}",exception.Message));
                throw;
            }

            // True is returned only after the download, the signature check and the hash check
            // have all passed.
            return IsAgentHashDbPackageDownloadStarted;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Starts the upgrade process of the supportassist agent.
        /// </summary>
        /// <param name="torritixSoftwareBundleProduct2">for download URL and install param.</param>
        /// <returns>Return 0 when the process was started, -1 on failure</returns>
        private int StartProcessForSupportAssistAgent(TorritixSoftwareBundleProduct2 torritixSoftwareBundleProduct2, TorritixSoftwareBundleProduct4 torritixSoftwareBundleProduct4)
        {
            try
            {
                // This value never changes, so the method returns 0 whenever Start does not throw.
                // It does not wait for the process to exit, so the installer's own exit code is
                // not seen.
                int returnCode = 0;
                Process exeProcess = new Process();
                // The consumer product is tested first, so it is used whenever it is set, even if
                // a commercial product is also set.
                if (torritixSoftwareBundleProduct2 != null)
                {
                    // Without a Command, the downloaded installer itself is started. Example:
                    // InstallParams "/s" and InstallParams2 "/x" give the arguments " /s /x".
                    if (string.IsNullOrEmpty(torritixSoftwareBundleProduct2.Command))
                    {
                        exeProcess.StartInfo.FileName = this.DownloadApplicationPath;
                        string parameter = string.Empty;
                        if (!string.IsNullOrEmpty(torritixSoftwareBundleProduct2.InstallParams))
                        {
                            parameter = " " + torritixSoftwareBundleProduct2.InstallParams;
                        }

                        if (!string.IsNullOrEmpty(torritixSoftwareBundleProduct2.InstallParams2))
                        {
                            parameter = parameter + " " + torritixSoftwareBundleProduct2.InstallParams2;
                        }

                        // Empty or whitespace-only arguments are not assigned, so the installer
                        // then starts without arguments.
                        if (!string.IsNullOrWhiteSpace(parameter))
                        {
                            exeProcess.StartInfo.Arguments = parameter;
                        }
                    }
                    else
                    {
                        // With a Command, that program is started and receives the installer path
                        // in quotes between the two parameter sets. Example: "-a" and "-b" give -a
                        // "path" -b, with a leading space and two spaces before -b.
                        exeProcess.StartInfo.FileName = torritixSoftwareBundleProduct2.Command;
                        string parameter1 = string.Empty;
                        string parameter2 = string.Empty;
                        if (!string.IsNullOrEmpty(torritixSoftwareBundleProduct2.InstallParams))
                        {
                            parameter1 = " " + torritixSoftwareBundleProduct2.InstallParams;
                        }

                        if (!string.IsNullOrEmpty(torritixSoftwareBundleProduct2.InstallParams2))
                        {
                            parameter2 = " " + torritixSoftwareBundleProduct2.InstallParams2;
                        }
                        exeProcess.StartInfo.Arguments = parameter1 + " \"" + this.DownloadApplicationPath + "\" " + parameter2;
                    }

                    // The process is started directly rather than through the shell, with no
                    // window.
                    exeProcess.StartInfo.UseShellExecute = false;
                    exeProcess.StartInfo.Verb = SupportAssistConstants.RunAsVerb;
                    exeProcess.StartInfo.CreateNoWindow = true;
                    exeProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    exeProcess.Start();
                }
                else if (torritixSoftwareBundleProduct4 != null)
                {
                    // The commercial product is handled exactly like the consumer product above,
                    // and is used only when no consumer product is set.
                    if (string.IsNullOrEmpty(torritixSoftwareBundleProduct4.Command))
                    {
                        exeProcess.StartInfo.FileName = this.DownloadApplicationPath;
                        string parameter = string.Empty;
                        if (!string.IsNullOrEmpty(torritixSoftwareBundleProduct4.InstallParams))
                        {
                            parameter = " " + torritixSoftwareBundleProduct4.InstallParams;
                        }

                        if (!string.IsNullOrEmpty(torritixSoftwareBundleProduct4.InstallParams2))
                        {
                            parameter = parameter + " " + torritixSoftwareBundleProduct4.InstallParams2;
                        }

                        if (!string.IsNullOrWhiteSpace(parameter))
                        {
                            exeProcess.StartInfo.Arguments = parameter;
                        }
                    }
                    else
                    {
                        exeProcess.StartInfo.FileName = torritixSoftwareBundleProduct4.Command;
                        string parameter1 = string.Empty;
                        string parameter2 = string.Empty;
                        if (!string.IsNullOrEmpty(torritixSoftwareBundleProduct4.InstallParams))
                        {
                            parameter1 = " " + torritixSoftwareBundleProduct4.InstallParams;
                        }

                        if (!string.IsNullOrEmpty(torritixSoftwareBundleProduct4.InstallParams2))
                        {
                            parameter2 = " " + torritixSoftwareBundleProduct4.InstallParams2;
                        }
                        exeProcess.StartInfo.Arguments = parameter1 + " \"" + this.DownloadApplicationPath + "\" " + parameter2;
                    }

                    exeProcess.StartInfo.UseShellExecute = false;
                    exeProcess.StartInfo.Verb = SupportAssistConstants.RunAsVerb;
                    exeProcess.StartInfo.CreateNoWindow = true;
                    exeProcess.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
                    exeProcess.Start();
                }
                else
                {
                    // The single-agent catalog selects no product: the downloaded agent itself
                    // is started.
                    exeProcess.StartInfo.FileName = this.DownloadApplicationPath;
                    // Only direct start is set here; no arguments or window settings are applied.
                    exeProcess.StartInfo.UseShellExecute = false;
                    exeProcess.Start();
                }

                

                return returnCode;
            }
            catch (Exception ex)
            {
                // A failure to start the process, such as a missing file, is logged with the
                // exception and reported as -1 instead of being thrown.
                logger.Error("Fail to start process.", ex);
                return -1;
            }
        }
        #endregion Private Methods
    }
    #endregion
}
