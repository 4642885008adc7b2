/*
 * Fixed log texts. The ones with {0} are composite format strings that take one argument through
 * string.Format; the others are written as they stand.
 */
namespace Torritix.Services.SupportAssist.AutoUpgradeHelper
{
    /// <summary>
    /// Log texts of the configuration and hash database catalog readers.
    /// </summary>
    public static class ApplicationConstants
    {
        /// <summary>
        /// An AbandonedMutexException arises when a thread ends while it still owns a mutex; the
        /// wait still acquires the mutex, which is why this text is a warning.
        /// </summary>
        public const string AbandonedMutexExceptionWarningText = "The configuration lock was abandoned by another thread or process.";
        public const string SupportAssistConfigurationFileReadErrorText = "Error while reading the agent configuration file.";
        public const string SupportAssistAgentSettingsFileWriteErrorText = "Error while writing the agent configuration file.";
        public const string SupportAssistOOPConfigurationFileReadErrorText = "Error while reading the out-of-plan configuration file.";
        public const string SupportAssistFeatureSettingsConfigurationFileReadErrorText = "Error while reading the feature settings file.";
        /// <summary>
        /// The info, completed and error texts share one placeholder, so the same argument marks
        /// the start, end or failure of one read.
        /// </summary>
        public const string SupportAssistAgentHashDbFileReadInfoText = "Reading the hash database catalog {0}.";
        public const string SupportAssistAgentHashDbFileReadCompletedInfoText = "Read the hash database catalog {0}.";
        public const string SupportAssistAgentHashDbFileReadErrorText = "Error while reading the hash database catalog {0}.";
        public const string SupportAssistAgentHashDbFileReadCatalogVersionNotFoundErrorText = "Catalog version not found in the hash database catalog {0}.";
        public const string SupportAssistAgentHashDbFileReadBaseUrlNotFoundErrorText = "Base URL not found in the hash database catalog {0}.";
    }
}
