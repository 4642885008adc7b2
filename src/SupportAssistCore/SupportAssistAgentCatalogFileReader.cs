using System;
using System.IO;
using System.Xml.Serialization;

using Torritix.Services.SupportAssist.AutoUpgradeHelper;
using Torritix.Services.SupportAssist.CommonUtilities;
using Torritix.Services.SupportAssist.DomainModel.Generated;
using Torritix.Services.SupportAssist.Logger;
using Torritix.Services.SupportAssist.SupportAssistCore;

namespace Torritix.Services.SupportAssist.SupportAssistCore
{
    /// <summary>
    /// Each public method reads and deserializes the catalog file again on every call. A caller
    /// asking for several values parses the file once per value, and the values can disagree if the
    /// file changes between calls.
    /// </summary>
    public class SupportAssistAgentCatalogFileReader : ISupportAssistAgentCatalogFileReader
    {
        private static readonly ILogger Logger = LogManager.GetLogger(typeof(SupportAssistAgentCatalogFileReader), "");

        private TorritixSoftwareBundle _currentTorritixSoftwareBundle;

        /// <summary>
        /// For reading the Product Version from catalog file
        /// </summary>
        /// <returns>version of the latest Support Assist module</returns>
        public TorritixSoftwareBundleProductVersion GetVersionOfLatestSupportAssistAgent(string fileName)
        {
            try
            {
                // Unlike the other readers, this method tolerates a missing bundle or product and
                // returns null instead of throwing.
                TorritixSoftwareBundle torritixSoftwareBundle = LoadSAAgentCatalogFile(fileName);
                return torritixSoftwareBundle != null && torritixSoftwareBundle.Product != null ? torritixSoftwareBundle.Product.Version : null;
            }
            catch (Exception e)
            {
                Logger.Error(string.Format(Resources.ErrorInReadingLatestSupportAssistAgentVersion, fileName), e);
                throw;
            }
        }
        /// <summary>
        /// For getting the URL where the new SAAgent installer EXE is hosted
        /// </summary>
        /// <returns>URL, Null if the element is not found in catalog file.</returns>
        public string GetLatestsupportAssistAgentDownloadLocation(string fileName)
        {
            try
            {
                // A catalog without a Bundle element makes the property access below throw a
                // NullReferenceException, which is logged and rethrown.
                TorritixSoftwareBundle torritixSoftwareBundle = LoadSAAgentCatalogFile(fileName);
                string downLoadURL = null;

                if (torritixSoftwareBundle.Product != null && torritixSoftwareBundle.Product.TargetOSes != null && torritixSoftwareBundle.Product.TargetOSes.Length > 0)
                {

                    // TargetOSes is read by position, with index 1 for a 64-bit machine and index
                    // 0 otherwise. A catalog with a single entry gives index 0 on every machine.
                    if (SystemUtility.Is64Bit && torritixSoftwareBundle.Product.TargetOSes.Length > 1)
                    {
                        downLoadURL = torritixSoftwareBundle.Product.TargetOSes[1] != null ?
                            torritixSoftwareBundle.Product.TargetOSes[1].DownloadPathURL : null;
                    }
                    else
                    {
                        downLoadURL = torritixSoftwareBundle.Product.TargetOSes[0] != null ?
                            torritixSoftwareBundle.Product.TargetOSes[0].DownloadPathURL : null;
                    }

                    if (!String.IsNullOrEmpty(downLoadURL))
                    {
                        var baseUri = torritixSoftwareBundle.BaseLocation;
                        if (!String.IsNullOrEmpty(baseUri))
                        {
                            return new Uri(new Uri(baseUri), downLoadURL).AbsoluteUri;
                        }
                    }
                }
                // Without a base location, or with an empty path, the raw catalog value is
                // returned unchanged. That value may be null, empty or relative.
                return downLoadURL;
            }
            catch (Exception e)
            {

                Logger.Error(string.Format(Resources.ErrorReadingLatestAgentDownloadURL, fileName), e);
                throw;
            }
        }

        /// <summary>
        /// For getting the Hash of the new SAAgent installer EXE
        /// </summary>
        /// <returns>Hash string, Null if the element is not found in catalog file.</returns>
        public string GetSupportAssistAgentExeHashFromCatalogFile(string fileName)
        {
            try
            {
                TorritixSoftwareBundle torritixSoftwareBundle = LoadSAAgentCatalogFile(fileName);
                string hash = null;

                if (torritixSoftwareBundle.Product != null && torritixSoftwareBundle.Product.TargetOSes != null && torritixSoftwareBundle.Product.TargetOSes.Length > 0)
                {
                    // This uses the same index rule as the download location, so the hash always
                    // belongs to the same TargetOS entry as the URL for this machine.
                    if (SystemUtility.Is64Bit && torritixSoftwareBundle.Product.TargetOSes.Length > 1)
                    {
                        hash = torritixSoftwareBundle.Product.TargetOSes[1] != null ?
                            torritixSoftwareBundle.Product.TargetOSes[1].DownloadFilehash : null;
                    }
                    else
                    {
                        hash = torritixSoftwareBundle.Product.TargetOSes[0] != null ?
                            torritixSoftwareBundle.Product.TargetOSes[0].DownloadFilehash : null;
                    }
                }
                return hash;
            }
            catch (Exception e)
            {

                Logger.Error(string.Format(Resources.ErrorInReadingLatestSupportAssistAgentHash, fileName), e);
                throw;
            }

        }
        /// <summary>
        /// Method to read the catalog file
        /// </summary>
        /// <param name="CatalogFile">Name of the catalog file</param>
        /// <returns>TorritixSoftwareBundle</returns>
        private TorritixSoftwareBundle LoadSAAgentCatalogFile(string CatalogFile)
        {
            try
            {
                Logger.Info(string.Format(Resources.LoadingCatalogFile, CatalogFile));

                // The file is opened before the using block. If the constructor of the serializer
                // or the deserialization throws, the reader is still disposed. If File.OpenRead
                // itself throws, nothing is opened.
                StreamReader streamReader = new StreamReader(File.OpenRead(CatalogFile));

                using (streamReader)
                {
                    XmlSerializer xmlSerializer = new XmlSerializer(typeof(TorritixSoftware));
                    TorritixSoftware torritixSoftware = (TorritixSoftware)xmlSerializer.Deserialize(streamReader);
                    Logger.Info(string.Format(Resources.LoadedCatalogFile, CatalogFile));
                    // The bundle is cached in a field, but every public method reloads the file.
                    // The field only holds the result of the most recent load, so sharing one
                    // instance across threads can mix up results.
                    _currentTorritixSoftwareBundle = torritixSoftware.Bundle;
                }

                return _currentTorritixSoftwareBundle;
            }
            catch (Exception e)
            {

                // Load failures are logged here and then logged again by the public caller with
                // its own message, so one failure produces two error entries.
                Logger.Error(string.Format(Resources.LoadingCatalogFileFailed, CatalogFile), e);
                throw;
            }
        }

        /// <summary>
        /// Method to get the the Consumer Products Element
        /// </summary>
        /// <param name="fileName">Catalog file name</param>
        /// <returns>TorritixSoftwareBundleProduct2[]</returns>
        public TorritixSoftwareBundleProduct2[] GetConsumerProductsDetailFromCatalogFile(string fileName)
        {
            try
            {
                // Returns null when the catalog has no consumer product list. A missing bundle
                // throws instead.
                return LoadSAAgentCatalogFile(fileName).ConsumerProducts;
            }
            catch (Exception e)
            {

                Logger.Error(string.Format(Resources.ErrorInReadingConsumerProductDetailFromCatalogfile, fileName), e);
                throw;
            }
        }

        /// <summary>
        /// Method to get the Business Products Element
        /// </summary>
        /// <param name="fileName">Catalog file name</param>
        /// <returns>TorritixSoftwareBundleProduct4[]</returns>
        public TorritixSoftwareBundleProduct4[] GetCommercialProductsDetailFromCatalogFile(string fileName)
        {
            try
            {
                // Returns null when the catalog has no commercial product list. A missing bundle
                // throws instead.
                return LoadSAAgentCatalogFile(fileName).CommercialProducts;

            }
            catch (Exception e)
            {

                Logger.Error(string.Format(Resources.ErrorInReadingCommercialProductDetailFromCatalogfile, fileName), e);
                throw;
            }
        }

        /// <summary>
        /// Methos used to get the value of the attribute "CatalogVersion" in tag "TorritixSoftware"
        /// </summary>
        /// <returns>Catalog file version. Null if the attribute is not found.</returns>
        public string GetCatalogVersionFromCatalogFile(string fileName)
        {
            try
            {
                // Convert.ToString returns an empty string rather than null when given a null
                // string. If CatalogVersion is not a string, the result depends on its own
                // conversion.
                return Convert.ToString(LoadSAAgentCatalogFile(fileName).CatalogVersion);
            }
            catch (Exception e)
            {
                Logger.Error(string.Format(Resources.ErrorInReadingCatalogFileVersion, fileName), e);
                throw;
            }
        }
        /// <summary>
        /// Method used to get the value of the attribute "baseLocation" in tag "TorritixSoftware"
        /// </summary>
        /// <returns>BaseURL</returns>
        public string GetBaseURLFromCatalogFile(string fileName)
        {
            try
            {
                return LoadSAAgentCatalogFile(fileName).BaseLocation;


            }
            catch (Exception e)
            {

                Logger.Error(string.Format(Resources.ErrorInReadingCatalogFileBaseURL, fileName), e);
                throw;
            }
        }
    }
}
