/*
 * Configuration file names. The agent configuration name is taken from the constant
 * AutoUpdate.ConfigurationFileName, so the two names never differ.
 */
using Torritix.Services.SupportAssist.AutoUpgradeHelper;

namespace Torritix.Services.SupportAssist.CommonUtilities
{
    /// <summary>
    /// Names of the configuration files.
    /// </summary>
    public static class Constants
    {
        public const string SupportAssistAgentConfigurationFileName = AutoUpdate.ConfigurationFileName;
        public const string SupportAssistOOPConfigurationFileName = "SupportAssistOutofPlanConfiguration.xml";
        public const string SupportAssistFeatureConfigurationFileName = "SupportAssistFeatureSettings.xml";
    }
}
