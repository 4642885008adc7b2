using Torritix.Services.SupportAssist.DomainModel.Generated;

namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    // Interface that specifies method signature related to reading & Writing Configuration data
    public interface IConfigurationReaderWriter
    {
        //Reads the Configuration from the config file
        SupportAssistAgentConfiguration Read(string configFilePath);

        //Writes the Configuration into the config file
        void Write(SupportAssistAgentConfiguration configuration, string directoryPath);

        /// <summary>
        /// Reads the out-of-plan configuration from the given file path.
        /// </summary>
        SupportAssistOutofPlanConfiguration ReadOOPConfiguration(string configFilePath);

        /// <summary>
        /// Reads feature settings from the given file path.
        /// </summary>
        SupportAssistFeatureSettings ReadFeatureSettings(string configFilePath);

    }
}
