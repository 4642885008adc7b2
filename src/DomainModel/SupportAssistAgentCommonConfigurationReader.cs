/*
 * Deserializes the whole common configuration file in one call and returns the object. Nothing is
 * cached, so each call reopens and rereads the file.
 */
using System.IO;
using System.Xml.Serialization;
using Torritix.Services.SupportAssist.DomainModel.Generated;

namespace Torritix.Services.SupportAssist.DomainModel
{
    /// <summary>
    /// Reads the common configuration XML; a missing or malformed file throws.
    /// </summary>
    public class SupportAssistAgentCommonConfigurationReader : ISupportAssistAgentCommonConfigurationReader
    {
        public SupportAssistAgentCommonConfiguration ReadSupportAssistAgentCommonConfiguration(string fileName)
        {
            using (StreamReader reader = new StreamReader(File.OpenRead(fileName)))
            {
                // The root element must be SupportAssistAgentCommonConfiguration in no namespace;
                // an absent IsPremimumPlusEnabled element stays null.
                XmlSerializer serializer = new XmlSerializer(typeof(SupportAssistAgentCommonConfiguration));
                return (SupportAssistAgentCommonConfiguration)serializer.Deserialize(reader);
            }
        }
    }
}
