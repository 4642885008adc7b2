using System;
using System.Xml.Serialization;

// XML classes of the agent configuration (SupportAssistAgentConfiguration.xml), in the form
// xsd.exe gives.
namespace Torritix.Services.SupportAssist.DomainModel.Generated
{
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class SupportAssistAgentConfiguration
    {
        public SupportAssistAgentConfigurationPeriodicConfiguration PeriodicConfiguration { get; set; }
    }

    [Serializable]
    [XmlType(AnonymousType = true)]
    public partial class SupportAssistAgentConfigurationPeriodicConfiguration
    {
        /// <summary>
        /// Regular expressions of the installed versions for which SRE is off.
        /// </summary>
        [XmlArrayItem("Version", IsNullable = false)]
        public string[] SreExcludeVersions { get; set; }

        public bool IsBradburyEnabled { get; set; }
    }
}
