/*
 * Holds the formats for the catalog load steps and one error text per value read from the catalog:
 * agent version, download URL, hash, consumer products, commercial products, catalog version and
 * base URL. These are the same seven values the catalog reader tests fetch.
 */
namespace Torritix.Services.SupportAssist.SupportAssistCore
{
    /// <summary>
    /// Message formats of the catalog reader; {0} is the catalog file.
    /// </summary>
    public static class Resources
    {
        /// <summary>
        /// Each format has exactly one placeholder, so string.Format needs one argument; with none
        /// it throws FormatException.
        /// </summary>
        public const string LoadingCatalogFile = "Loading the catalog file {0}.";
        public const string LoadedCatalogFile = "Loaded the catalog file {0}.";
        public const string LoadingCatalogFileFailed = "Loading the catalog file {0} failed.";
        public const string ErrorInReadingLatestSupportAssistAgentVersion = "Error in reading the latest agent version from {0}.";
        public const string ErrorReadingLatestAgentDownloadURL = "Error in reading the latest agent download URL from {0}.";
        public const string ErrorInReadingLatestSupportAssistAgentHash = "Error in reading the latest agent hash from {0}.";
        public const string ErrorInReadingConsumerProductDetailFromCatalogfile = "Error in reading the consumer products from {0}.";
        public const string ErrorInReadingCommercialProductDetailFromCatalogfile = "Error in reading the commercial products from {0}.";
        public const string ErrorInReadingCatalogFileVersion = "Error in reading the catalog version from {0}.";
        public const string ErrorInReadingCatalogFileBaseURL = "Error in reading the base URL from {0}.";
    }
}
