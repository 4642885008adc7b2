/*
 * Declares queries that each take a catalog file name and return one part of it: the latest agent
 * version, download location, executable hash, catalog version or base URL.
 */
using Torritix.Services.SupportAssist.DomainModel.Generated;

namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    public interface ISupportAssistAgentCatalogFileReader
    {
        TorritixSoftwareBundleProductVersion GetVersionOfLatestSupportAssistAgent(string fileName);

        string GetLatestsupportAssistAgentDownloadLocation(string fileName);

        string GetSupportAssistAgentExeHashFromCatalogFile(string fileName);

        string GetCatalogVersionFromCatalogFile(string fileName);

        /// <summary>
        /// Consumer and commercial product details come back as arrays of different generated
        /// types.
        /// </summary>
        TorritixSoftwareBundleProduct2[] GetConsumerProductsDetailFromCatalogFile(string fileName);

        TorritixSoftwareBundleProduct4[] GetCommercialProductsDetailFromCatalogFile(string fileName);

        string GetBaseURLFromCatalogFile(string fileName);
    }
}
