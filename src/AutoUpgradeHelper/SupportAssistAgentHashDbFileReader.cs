using Torritix.Services.SupportAssist.DomainModel;
using Torritix.Services.SupportAssist.DomainModel.Generated;
using Torritix.Services.SupportAssist.Logger;
using System;
using System.IO;
using System.Xml.Serialization;

namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    /// <summary>
    /// This class reads the details from HashDB Catalog file
    /// </summary>
    public class SupportAssistAgentHashDbFileReader : ISupportAssistAgentHashDbFileReader
    {
        private static readonly ILogger logger = LogManager.GetLogger(typeof(SupportAssistAgentHashDbFileReader), String.Empty);
        /// <summary>
        /// Cached catalog from the first successful read; later calls return it whatever fileName
        /// they pass.
        /// </summary>
        private HashDB hashdb;

        /// <summary>
        /// Read details from hashdb catalogs
        /// </summary>
        /// <param name="fileName">hashdb catalog file path</param>
        public HashDB ReadSupportAssistAgentHashDbDetails(string fileName)
        {
            // The file is read only once per instance; a change to the catalog on disk, or a
            // different path, is not picked up until a new reader is created.
            if (hashdb != null)
            {
                return hashdb;
            }
            try
            {
                logger.Info(string.Format(ApplicationConstants.SupportAssistAgentHashDbFileReadInfoText, fileName));
                using (StreamReader reader = new StreamReader(File.OpenRead(fileName)))
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(HashDB));
                    // The cache is assigned only after deserialization succeeds, so a failed read
                    // leaves it null and the next call tries the file again.
                    hashdb = (HashDB)serializer.Deserialize(reader);
                    // This is set to make sure that InMemory caching is properly done while performing multiple health scans(if there is no cached value it will read from the file)
                    logger.Info(string.Format(ApplicationConstants.SupportAssistAgentHashDbFileReadCompletedInfoText, fileName));
                    return hashdb;
                }
            }
            catch (Exception exception)
            {
                logger.Error(string.Format(ApplicationConstants.SupportAssistAgentHashDbFileReadErrorText, fileName), exception);
                // Unlike the configuration reader, errors are logged and rethrown, so callers must
                // handle missing or malformed catalogs.
                throw;
            }
        }

        /// <summary>
        /// read the catalog version from a HashDB catalog file
        /// </summary>
        /// <param name="fileName">hashdb catalog file path</param>
        /// <returns>returns the catalog version</returns>
        public string GetCatalogVersionFromHashDbCatalogFile(string fileName)
        {
            try
            {
                // Convert.ToString turns a null CatalogVersion into an empty string rather than
                // null.
                return Convert.ToString(ReadSupportAssistAgentHashDbDetails(fileName).CatalogVersion);
            }
            catch (Exception exception)
            {
                logger.Error(string.Format(ApplicationConstants.SupportAssistAgentHashDbFileReadCatalogVersionNotFoundErrorText, fileName), exception);
                throw;
            }
          
        }

        /// <summary>
        /// read the base url of a hashdb catalog file
        /// </summary>
        /// <param name="fileName">hashdb catalog file path</param>
        /// <returns>returns the base url of torritix repository</returns>
        public string GetBaseUrlFromHashDbCatalogFile(string fileName)
        {
            try
            {
	            // May return null if the catalog has no BaseLocation; only read or deserialization
	            // failures reach the catch.
	            return ReadSupportAssistAgentHashDbDetails(fileName).BaseLocation;
            }
            catch (Exception exception)
            {
                logger.Error(string.Format(ApplicationConstants.SupportAssistAgentHashDbFileReadBaseUrlNotFoundErrorText, fileName), exception);
                throw; 
            }            
        }
    }
}
