using Torritix.Services.SupportAssist.DomainModel.Generated;

namespace Torritix.Services.SupportAssist.DomainModel
{
    /// <summary>
    /// Reads the common configuration file that comes with the catalog.
    /// </summary>
    public interface ISupportAssistAgentCommonConfigurationReader
    {
        SupportAssistAgentCommonConfiguration ReadSupportAssistAgentCommonConfiguration(string fileName);
    }
}
