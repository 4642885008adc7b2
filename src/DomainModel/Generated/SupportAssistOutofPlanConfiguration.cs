using System;
using System.Xml.Serialization;

// XML class of the out-of-plan configuration, in the form xsd.exe gives.
namespace Torritix.Services.SupportAssist.DomainModel.Generated
{
    [Serializable]
    [XmlType(AnonymousType = true)]
    [XmlRoot(Namespace = "", IsNullable = false)]
    public partial class SupportAssistOutofPlanConfiguration
    {
    }
}
