/*
 * Declares reads that take a hash database catalog file name and return its full HashDB record,
 * catalog version or base URL.
 */
using Torritix.Services.SupportAssist.DomainModel.Generated;

namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    public interface ISupportAssistAgentHashDbFileReader
    {
        HashDB ReadSupportAssistAgentHashDbDetails(string fileName);

        string GetCatalogVersionFromHashDbCatalogFile(string fileName);

        string GetBaseUrlFromHashDbCatalogFile(string fileName);
    }
}
