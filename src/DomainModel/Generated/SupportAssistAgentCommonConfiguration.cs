using System;
using System.Xml.Serialization;

// XML class of the common configuration that comes with the catalog, in the form xsd.exe gives.
namespace Torritix.Services.SupportAssist.DomainModel.Generated
{
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class SupportAssistAgentCommonConfiguration
    {
        public bool? IsPremimumPlusEnabled { get; set; }

        public string UpgradeToPremiumPlusUrl { get; set; }
    }
}
